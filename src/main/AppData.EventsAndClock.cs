/*
 * Handles the in-game event system together with several timed on-screen popups and clock helpers.
 * Condition lines (int arrays whose first element is a Script.Type) are checked by the CheckTerm
 * overloads. ExecEvent and ExecuteScript then run an event's script line by line, pushing forms,
 * updating model state and queueing DelayEvent objects that resume a script later. The level-up,
 * fare-up and present popups each keep their own queue of int[] records with a fixed index layout,
 * where Add fills a record, Update advances its counters every tick and Draw renders from them.
 * The rest reads or stores time, date and error-log values in save_ and sysSave_.
 */
using System;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using ext.util;
using data;
using form;
using game;

namespace main {
	public partial class AppData
	: SaveRecorder {
		//========================================
		// ゲームスピードボタンの描画。
		//========================================
		public void DrawGameSpeedButton(Graphics g) {
			// The button frame st depends on ACTIVE_GAME_SPEED only while high-speed mode is open.
			// There, 0 maps to frame 2 and 1 maps to frame 1, and any other stored value, or a
			// closed mode, leaves frame 0.
			int fst = sysSave_.ints[(int)PropertyKey.ACTIVE_GAME_SPEED];
			int st = 0;
			if( IsHighspeedModeOpen()) {
				if( fst == 0) {
					st = 2;
				} else if( fst == 1) {
					st = 1;
				}
			}

			// Shifts the origin to 19 pixels above the bottom of the game view, so the sprite and
			// touch box below use coordinates local to that strip. The PopOrigin at the end must
			// stay paired with this push.
			g.PushOrigin( 0, surface.GameView.GetInstance().GetGameHeight() - 19, false);

			DrawSebScale( g, 0, 0, resGame_.seb[ 20], st, 50);

			// The touch box matches the 46 by 19 button, and the Margin option enlarges the hit
			// area beyond the drawn bounds on three sides.
			surface.GameView.AddTouch( g, 5, 0, 0, 46, 19, 1638405, TouchOption.Create().Margin( 0, 20, 20, 20));
			
			
			g.PopOrigin();
		}


		//========================================
		// 条件チェック。
		//========================================
		/** 条件をチェックする。 */
		private bool CheckTerm( int id) {
			// Fails for an id outside eventData_ or a null entry. It also fails once a one-shot
			// event (onceLimit_ 0) has run, so such events never match again in the ExecEvent
			// scan.
			if( !Lib.CheckLength( eventData_, id)) {
				return false;
			}
			EventData data = eventData_[ id];
			if( data == null) {
				return false;
			}
			if( data.onceLimit_ == 0 && data.execNum_ > 0) {
				return false;
			}
			return CheckTerm( data.termScript_);
		}

		/** 条件をチェックする。 */
		private bool CheckTerm( int[][] script) {
			// A null or empty condition list fails. An event with no conditions therefore never
			// fires from the scan and can only be started by id. Lines are ANDed, and the first
			// failing line stops the check.
			if( script == null || script.Length <= 0) {
				return false;
			}
			for( int i = 0; i < script.Length; i++) {
				if( !CheckTerm( script[i])) {
					return false;
				}
			}
			return true;
		}

		/** 1行の条件のチェック。
		 * スクリプトバッファのサイズは2以上あることを保證してください。*/
		public bool CheckTerm( int[] scr) {
			// scr[0] selects the check and scr[1] is usually the threshold. The caller must supply
			// at least two elements, while a few checks read scr[2] as well. Any command not
			// listed falls through to false at the end.
			Script.Type command = (Script.Type)scr[0];
			if( command == Script.Type.Year) {
				// The stored year is zero-based, so one is added before comparing. When scr[2] is
				// 1 the test becomes "this year or later". For example, {Year, 3, 1} passes once
				// GetYear() reaches 2, while {Year, 3} passes only while GetYear() is exactly 2.
				if( scr.Length >= 3 && scr[2] == 1) {
					return GetYear() + 1 >= scr[1];
				} else {
					return GetYear() + 1 == scr[1];
				}
			} else if( command == Script.Type.Month) {
				// MONTH is stored zero-based, so scr[1] uses 1 to 12.
				return save_.ints[(int)PropertyKey.MONTH] + 1 == scr[1];
			} else if( command == Script.Type.Time) {
				// TIME holds seconds of the day, so dividing twice by 60 gives the hour. For
				// example, 30600 gives 8, and the line matches only during that hour.
				return save_.ints[(int)PropertyKey.TIME] / 60 / 60 == scr[1];
			} else if( command == Script.Type.RideNum) {
				return save_.ints[(int)PropertyKey.RIDE_NUM] >= scr[1];
			} else if( command == Script.Type.PassengerNum) {
				return map_.TotalCustomers() >= scr[1];
			} else if( command == Script.Type.Population) {
				return save_.ints[(int)PropertyKey.POPULATION] >= scr[1];
			} else if( command == Script.Type.TownLevel) {
				return save_.ints[(int)PropertyKey.TOWN_LEVEL] >= scr[1];
			} else if( command == Script.Type.ItemTypeNum) {
				return CountItemTypeNum() >= scr[1];
			} else if( command == Script.Type.ItemNum) {
				// scr[1] is an index into itemData_ and scr[2] is the required stock. The Item
				// check at the next branch needs only a nonzero stock.
				return itemData_[scr[1]].GetStock() >= scr[2];
			} else if( command == Script.Type.CustomerNum) {
				return map_.TotalCustomers() >= scr[1];
			} else if( command == Script.Type.FoundTrainNum) {
				return sysSave_.ints[(int)PropertyKey.TRAIN_FOUND] >= scr[1];
			} else if( command == Script.Type.RunningTrainNum) {
				return TrainManager.GetInstance().CountRunningCarTypes() >= scr[1];
			} else if( command == Script.Type.AddAreaNum) {
				return map_.GetAddAreaCount() >= scr[1];
			} else if( command == Script.Type.BuildNum) {
				// Facilities still under construction are skipped, so only finished buildings
				// count toward scr[1].
				int i = 0;
				foreach( Building f in map_.facilities_) {
					if( f.IsConstructing()) {
						continue;
					}
					i++;
				}
				return i >= scr[1];
			} else if( command == Script.Type.FloorAddNum) {
				return apdat_.map_.GetFloorAddCount() >= scr[1];
			} else if( command == Script.Type.Item) {
				return itemData_[scr[1]].GetStock() > 0;
			} else if( command == Script.Type.Coin) {
				// For Coin, Point and Money, a third element of 2 flips the test to "at most
				// scr[1]". Any other value keeps "at least". The Year check uses flag 1 instead.
				if(scr.Length >= 3 && scr[2] == 2) {
					return sysSave_.ints[(int)PropertyKey.COIN] <= scr[1];
				} else {
					return sysSave_.ints[(int)PropertyKey.COIN] >= scr[1];
				}
			} else if( command == Script.Type.Point) {
				if( scr.Length >= 3 && scr[2] == 2) {
					return GetPoint() <= scr[1];
				} else {
					return GetPoint() >= scr[1];
				}

			} else if( command == Script.Type.Ranking) {
				// Passes when the rank for map scr[1] is numerically no greater than scr[2].
				return GetMapRank( scr[1]) <= scr[2];
			} else if( command == Script.Type.Map) {
				return map_.GetMapData().id_ == scr[1];
			} else if( command == Script.Type.PlatformAddNum) {
				return map_.GetAddPlatformCount() >= scr[1];
			} else if( command == Script.Type.FloorAreaAddNum) {
				return map_.GetAddFloorAreaCount() >= scr[1];
			} else if( command == Script.Type.ExpandNum) {
				return map_.GetExpandCount() >= scr[1];
			} else if( command == Script.Type.EntranceNum) {
				return map_.GetEntranceNum() >= scr[1];
			} else if( command == Script.Type.AddUpperFloor) {
				// These two checks test the floor one above and one below the ground-floor index
				// for having been added.
				return apdat_.map_.IsFloorAdded( map_.GetGroundFloorIndex() + 1);
			} else if( command == Script.Type.AddUnderGround) {
				return apdat_.map_.IsFloorAdded( map_.GetGroundFloorIndex() - 1);
			} else if( command == Script.Type.FoundResearcherNum) {
				return sysSave_.ints[(int)PropertyKey.RESEARCHER_FOUND] >= scr[1];
			} else if( command == Script.Type.FoundCharacterNum) {
				return save_.ints[(int)PropertyKey.CHARA_FOUND] >= scr[1];
			} else if( command == Script.Type.FoundBuildingNum) {
				return sysSave_.ints[(int)PropertyKey.BUILDING_FOUND] >= scr[1];
			} else if( command == Script.Type.FoundItemNum) {
				return save_.ints[(int)PropertyKey.ITEM_FOUND] >= scr[1];
			} else if( command == Script.Type.FoundMapNum) {
				return save_.ints[(int)PropertyKey.MAP_FOUND] >= scr[1];
			} else if( command == Script.Type.FoundRouteNum) {
				return save_.ints[(int)PropertyKey.ROUTE_FOUND] >= scr[1];
			} else if( command == Script.Type.CustomerMaxLevel) {
				return GetCustomerMaxLevel() >= scr[1];
			} else if( command == Script.Type.EventExeced) {
				// Indexes eventData_ directly without a range check, so scr[1] must be a valid
				// event id.
				return eventData_[scr[1]].execNum_ > 0;
		    } else if( command == Script.Type.MoveNum) {
				return CountResidents() >= scr[1];
		    } else if( command == Script.Type.TotalExitNum) {
				return save_.ints[(int)PropertyKey.TOTAL_EXIT_NUM] >= scr[1];
			} else if( command == Script.Type.TotalProperty) {
				return TotalProperty() >= scr[1];
			} else if( command == Script.Type.NarrowNum) {
				return save_.ints[(int)PropertyKey.NARROW_NUM] >= scr[1];
			} else if( command == Script.Type.TotalUsers) {
				return save_.ints[(int)PropertyKey.TOTAL_CUSTOMER] >= scr[1];
			} else if( command == Script.Type.RouteSet) {
				return map_.GetPlatformByRoute( scr[1]) != null;
			} else if( command == Script.Type.Build) {
				return chipModels_[scr[1]].buildCount_ >= scr[2];
			} else if( command == Script.Type.Money) {
				if( scr.Length >= 3 && scr[2] == 2) {
					return GetMoney() <= scr[1];
				} else {
					return GetMoney() >= scr[1];
				}
			} else if( command == Script.Type.SeasonEvent) {
				return seasonEventData_[scr[1]].execNum_ >= scr[2];
		    } else if( command == Script.Type.PlayedMapNum) {
			    // Counts the maps in mapList_ that have save data. The current map is added once
			    // more when it has no save data yet, so a first, unsaved play still counts.
			    int count = 0;
			    foreach (MapData m in mapList_)
			    {
			    	if(SaveDataExists(m.id_)) count++;
			    }
				if(!SaveDataExists(map_.GetMapData().id_)) count++;
			    return count >= scr[1];
		    }
			return false;
		}


		//========================================
		// イベント実行。
		//========================================
		/** 指定IDのイベントがまだ未実行かを判定する。
		 * @retval true・・・未実行
		 * @retval false・・・実行済みまたは存在しない */
		public bool IsFirstExecEvent( int id) {
			// Only the range is checked here. An in-range entry is then dereferenced, so it must
			// not be null.
			if( !Lib.CheckLength( eventData_, id)) {
				return false;
			}
			return eventData_[id].execNum_ == 0;
		}

		/** 指定IDのイベントが実行済みかを判定する。
		 * @retval true・・・実行済み
		 * @retval false・・・未実行または存在しない */
		public bool IsExecutedEvent( int id) {
			// Because this negates IsFirstExecEvent, an id outside eventData_ yields true here.
			return !IsFirstExecEvent( id);
		}

		/** イベント・・・条件を満たしたイベントを実行する。
		 * @return フォーム */
		public FormBase ExecEvent() {
			// Events are scanned in index order. Each one whose conditions pass is executed. If
			// its script ends without a form, for example a mail or a menu line, the scan keeps
			// going, so several events can run in one call. Only the first one returning a form
			// stops the scan.
			for( int i = 0; i < eventData_.Length; i++) {
				if( !CheckTerm( i)) {
					continue;
				}
				FormBase form = ExecEvent( i);
				if( form != null) {
					return form;
				}
			}
			return null;
		}

		/** 指定IDのイベントを実行する。
		 * @return フォーム */
		public FormBase ExecEvent( int id, int[] argi=null, string arg="", int charaIndex = -1) {
			if( !Lib.CheckLength( eventData_, id)) {
				return null;
			}
			EventData data = eventData_[id];
			if( data == null) {
				Log.Println( "ID[" + id + "] のイベントは、null です。");
				return null;
			}
			// When Config.APPLI_TYPE is 3 and the event has flag 1 set, the event is logged and
			// skipped without counting an execution.
			if( Config.APPLI_TYPE == 3 && data.Check( 1)) {
				Log.Println( "ID[" + id + "] のイベントは、iOS 未対応です。");
				return null;
			}
			if( data.onceLimit_ == 0 && data.execNum_ > 0) {
				return null;
			}

			// 実行回数の更新。
			data.execNum_ = ClampMax( data.execNum_ + 1, int.MaxValue);

			int[][] script = data.execScript_;
			// A missing script is only logged. ExecuteScript returns null for null, and an empty
			// array simply loops zero times.
			if( script == null || script.Length == 0) {
				Log.Println( "ID[" + id + "] の実行イベントは存在しません。");
			}
			return ExecuteScript( script, argi, 0, arg, charaIndex);
		}

		/** イベントスクリプトを実行する。 */
		public FormBase ExecuteScript( int[][] script, int[] argi = null, int line = 0, string arg = "", int charaIndex = -1) {
			if( script == null) {
				return null;
			}
			// eventParam_ is cleared at the start of every script run. A FindMap line sets it to
			// the map id, and a later EventMessage line in the same run passes it on as the form
			// parameter. A nested Event line clears it again, because that line reaches this
			// method too.
			eventParam_ = -1;
			FormBase resultForm = null;
			for( int i = line; i < script.Length; i++) {
				int[] args = script[i];
				int type = args[0];
				// When argi is given and its first element equals this line's command, the line's
				// arguments are replaced by argi[1..]. For example, line {Talk, 5} with argi
				// {Talk, 9} runs as {Talk, 9}. Every matching line is replaced, Delay lines
				// included.
				if( argi != null && argi[0] == type) {
					args = new int[ argi.Length];
					args[0] = script[i][0];
					java.lang.JSystem.Arraycopy( argi, 1, args, 1, argi.Length - 1);
				}
				
				// ディレイ。
				if( type == (int)Script.Type.Delay) {
					// The lines after the delay are queued with delay length args[1] and the same
					// argi, and execution stops here. The caller gets the form from the line
					// before the delay, which may be null.
					DelayEvent delay = new DelayEvent( script, i + 1, args[1], argi);
					delayEvents_.AddElement( delay);
					return resultForm;
				}

				// resultForm is overwritten by every line, null results included. The script
				// therefore returns only the last line's form, and that is what decides whether
				// the ExecEvent scan stops.
				FormBase form = ExecuteScript( args, arg, charaIndex);
				resultForm = form;
			}
			return resultForm;
		}

		/** スクリプトを実行する。 */
		public FormBase ExecuteScript( int[] scr, string arg = "", int charaIndex = -1) {
			if( scr == null || scr.Length == 0) {
				return null;
			}

			FormBase resultForm = null;
			Script.Type command = (Script.Type)scr[0];
			// セリフ。
			if( command == Script.Type.Talk) {
				// A charaIndex of -1 selects the overload that takes no character index.
				if( charaIndex == -1)
					resultForm = SubForm.MakeTalkForm( scr[1], arg);
				else
					resultForm = SubForm.MakeTalkForm(scr[1], charaIndex, arg);
				Push( resultForm);
				return resultForm;
			// ウェイト。
			} else if( command == Script.Type.Wait) {
				resultForm = SubForm.CreateWait( scr[1]);
				Push( resultForm);
				return resultForm;
			// 文章を表示。
			} else if( command == Script.Type.EventMessage) {
				int[] parami = null;
				// Passes the map id left by an earlier FindMap line in the same run, or no
				// parameter when none was set.
				if( eventParam_ != -1) {
					parami = new int[]{ eventParam_};
				}
				resultForm = SubForm.MakeEvent( scr[1], arg, parami, false);
				Push( resultForm);
				return resultForm;
			// 調査依頼に対する報告。
			} else if( command == Script.Type.FindCharacter) {
				Character chara = characters_[scr[1]];
				int eventId = -1;
				if( scr.Length >= 3) {
					eventId = scr[2];
				}
				// A character already in state 1 produces nothing, and the line returns null.
				// Otherwise the talk from talks_[0] and event kind 2 are pushed. The returned form
				// is non-null only when a reward event id is present in scr[2].
				if( chara.state_ == 1) {
					return null;
				}
				chara.ChangeState( 1);
				Push( SubForm.MakeTalkForm( chara.talks_[0], chara.id_, string.Empty));
				Push( SubForm.MakeEvent( 2, chara.name_, new int[]{ chara.id_}, false));
				if( eventId != -1) {
					resultForm = SubForm.MakeGetEvent( 5, eventId, 1, false);
					Push( resultForm);
				}
				return resultForm;
			// 調査依頼に対する報告。
			} else if( command == Script.Type.FindBuilding) {
				ChipModel chip;
				int eventId = -1;
				// With three or more elements, scr[1] indexes researchData_, which supplies the
				// chip model and the quantity. Otherwise scr[1] is the chip index itself and the
				// quantity is one. Stock is added before the state test, so repeat finds still add
				// stock.
				if( scr.Length >= 3) {
					ResearchData data = researchData_[scr[1]];
					chip = chipModels_[data.dataId_];
					eventId = scr[2];
					chip.AddBuildStock( data.num_);
				} else {
					chip = chipModels_[scr[1]];
					chip.AddBuildStock( 1);
				}
				// A first find (state 0) moves the model to state 1 and uses event kind 8. Later
				// finds use kind 19. The second parameter, 0 or 1, passes the same distinction to
				// the form.
				bool first = chip.state_ == 0;
				int eventKind;
				if( first) {
					chip.ChangeState( 1);
					eventKind = 8;
				} else {
					eventKind = 19;
				}
				Push( SubForm.MakeEvent( eventKind, chip.name_, new int[]{ chip.id_, first ? 0 : 1}, false));
				if( eventId != -1) {
					resultForm = SubForm.MakeGetEvent( 5, eventId, 1, false);
					Push( resultForm);
				}
				return resultForm;
			// 調査依頼に対する報告。
			} else if( command == Script.Type.FindTrain) {
				CarModel train;
				int eventId = -1;
				// Follows the same pattern as FindBuilding, using carModels_ and event kinds 9 for
				// a first find and 20 for later finds.
				if( scr.Length >= 3) {
					ResearchData data = researchData_[scr[1]];
					train = carModels_[data.dataId_];
					eventId = scr[2];
					train.AddStock( data.num_);
				} else {
					train = carModels_[scr[1]];
					train.AddStock( 1);
				}
				bool first = train.state_ == 0;
				int eventKind;
				if( first) {
					train.ChangeState( 1);
					eventKind = 9;
				} else {
					eventKind = 20;
				}
				Push( SubForm.MakeEvent( eventKind, train.name_, new int[]{ train.id_, first ? 0 : 1}, false));
				if( eventId != -1) {
					resultForm = SubForm.MakeGetEvent( 5, eventId, 1, false);
					Push( resultForm);
				}
				return resultForm;
			// 調査依頼に対する報告。
			} else if( command == Script.Type.FindRoute) {
				RouteData data = routeData_[scr[1]];
				// A route that is already found is skipped. Otherwise it moves to state 1 and
				// shows event kind 21.
				if( data.state_ == 1) {
					return null;
				}
				data.ChangeState( 1);
				resultForm = SubForm.MakeEvent( 21, data.name_, null, false);
				Push( resultForm);
				return resultForm;
			// メール。
			} else if( command == Script.Type.Mail) {
				MailData data = apdat_.mailData_[scr[1]];
				// Mail only creates a popup and returns null, so it does not end the ExecEvent
				// scan.
				PopupSystem.GetInstance().CreatePopup(
					Popup.Type.Mail, data.chara_, data.popup_, false, string.Empty, data);
				return null;
			// メニュー表示。
			} else if( command == Script.Type.Menu) {
				// The menu parameter is read from scr[2], so a Menu line needs at least three
				// elements. scr[1] is not read here.
				int addParam = scr[2];
				OpenMenu( addParam, true);
				return null;
			// 発見報告。
			} else if( command == Script.Type.FindMap) {
				MapData data = mapList_[scr[1]];
				// A map that is already open returns null and leaves eventParam_ unchanged.
				if( data.IsOpen()) {
					return null;
				}
				data.ChangeState(1);
				eventParam_ = data.id_;
				resultForm = SubForm.MakeEvent( 7, string.Empty, new int[]{ data.id_ }, false);
				Push( resultForm);
				return resultForm;
			// アイテム。
			} else if( command == Script.Type.Item) {
				ItemData data = itemData_[scr[1]];
				// A third element names the presenting character. On the event-cut path the stock
				// is added here and a customer popup replaces both forms. Otherwise the present
				// event is pushed ahead of the get-item form, and this method changes no stock.
				if( scr.Length >= 3) {		// プレゼントアイテムだった。
					int presenter = scr[2];
					Character chara = characters_[presenter];
					if( IsEventCut()) {
						data.AddStock(1);
						PopupSystem.GetInstance().CreatePopup(
							Popup.Type.Customer, 
							presenter, 
							LT("ｱｲﾃﾑ「<0>」をﾌﾟﾚｾﾞﾝﾄ", data.name_),
							false);
						return null;
					} else {
						Push( SubForm.MakeEvent( 1, chara.name_, new int[]{ presenter}, false));
					}
				}
				resultForm = SubForm.MakeGetEvent( 5, data.id_, 1, false);
				Push( resultForm);
				return resultForm;
			// お金。
			} else if( command == Script.Type.Money) {
				// Money, Coin and Point share MakeGetEvent with kinds 0, 1 and 2. Each passes id
				// -1 and the amount from scr[1].
				resultForm = SubForm.MakeGetEvent( 0, -1, scr[1], false);
				Push( resultForm);
				return resultForm;
			// お金(コイン)。
			} else if( command == Script.Type.Coin) {
				resultForm = SubForm.MakeGetEvent( 1, -1, scr[1], false);
				Push( resultForm);
				return resultForm;
			// ポイント。
			} else if( command == Script.Type.Point) {
				resultForm = SubForm.MakeGetEvent( 2, -1, scr[1], false);
				Push( resultForm);
				return resultForm;
			// 人口。
			} else if( command == Script.Type.PopulationUp) {
				// The popup appears only when population actually rose and a presenter is given in
				// scr[2]. The line always returns null.
				int addNum = AddPopulation( scr[1], false);
				if( addNum > 0 && scr.Length >= 3) {
					int presenter = scr[2];
					PopupSystem.GetInstance().CreatePopup( 
						Popup.Type.Customer,
						presenter,
						LT("人口が<0>人増えました!", addNum),
						false);
				}
				return null;
			} else if( command == Script.Type.Resident) {				// 永住。
				if( scr.Length >= 2) {
					int charaId = scr[1];
					Character resident = characters_[charaId];
					// The flag is set before the message is built, so CountResidents in the event
					// text already includes this character. The name and the count are joined by a
					// tab.
					resident.isResidents_ = true;
					if( IsEventCut()) {
						PopupSystem.GetInstance().CreatePopup( 
							Popup.Type.Customer,
							charaId,
							"今日から移住します!",
							false);
						return null;
					} else {
						resultForm = SubForm.MakeEvent( 16,
							string.Empty + resident.name_ + "\t" + apdat_.CountResidents(),
							new int[]{ charaId}, false);
						Push( resultForm);
						return resultForm;
					}
				} else {
					return null;
				}
			// 調査員。
			} else if( command == Script.Type.Staff) {
				if( scr.Length >= 2) {
					int charaId = scr[1];
					Character chara = characters_[charaId];
					
					// すでにスタッフだったら・・・アイテム合成イベント発生。
					if( chara.IsRecruit()) {					// スタッフの場合。
						int itemRank = Lib.Random( 1, 3);
						java.util.Vector<ItemData> itemList = new java.util.Vector<ItemData>();
						foreach( ItemData item in itemData_) {
							if( item.rank_ == itemRank) {
								itemList.Add( item);
							}
						}
						int itemDataId = Lib.RandomElement( itemList).id_;		// ランダムに改良アイテムを選択。
						// 生成したアイテムで流れを作る。
						ExecuteScript( new int[]{ 15, itemDataId, charaId});
						return null;
						
					} else {
						// For a character not yet recruited, the talk from talks_[3] is pushed,
						// followed by event kind 14, which names the character at
						// researcherCharaId_.
						chara.FindResearcher();								// 調査員情報に報告。
						Push( SubForm.MakeTalkForm( chara.talks_[3], chara.id_, string.Empty));
						Character researcher = characters_[chara.researcherCharaId_];
						resultForm = SubForm.MakeEvent( 14, researcher.name_, new int[]{ researcher.id_}, false);
						Push( resultForm);
						return resultForm;
					}
				} else {
					return null;
				}
			// イベント。
			} else if( command == Script.Type.Event) {
				// The nested event's form is discarded, so this line always returns null.
				ExecEvent( scr[1]);
				return null;
			} else if( command == Script.Type.OpenAddArea) {
				// Bit 2 is set only once, and the line has no visible output.
				if( Check( 2)) {
					return null;
				}
				BitOn( 2);
				return null;
			} else if( command == Script.Type.FindSeasonEvent) {
				SeasonEventData data = seasonEventData_[scr[1]];
				if( data.state_ == 1) {
					return null;
				}
				data.ChangeState(1);
				return null;
			}
			return null;
		}

		/** ディレイイベントを実行する。 */
		public void ExecDelayEvent( int id) {
			if( !Lib.CheckLength( eventData_, id)) {
				return;
			}
			EventData data = eventData_[id];
			if( data.onceLimit_ == 0 && data.execNum_ > 0) {
				return;
			}
			
			// 実行回数の更新。
			data.execNum_ = ClampMax( data.execNum_ + 1, int.MaxValue);

			int[][] script = data.execScript_;
			if( script == null || script.Length == 0) {
				Log.Println( "ID[" + id + "] の実行イベントは存在しません。");
			}
			delayEvents_.Add( new DelayEvent( script, 0, 0, null));
		}


		//========================================
		// 路線図関連。
		//========================================
		/** 指定したフロア値から、ディスプレイ用のフロアを取得する。
		 * @param floor 実際のフロア値
		 * @param prefix 例：「M」
		 * @param suffix 例：「F」 */
		public string MakeFloorStr( Map map, int floor, string prefix, string suffix) {
			// The map's bottomFloor_ is added to turn the index into a signed floor. Non-negative
			// results move up by one, so no floor 0 exists, and the minus sign is replaced by the
			// prefix. With bottomFloor_ -2, prefix "M" and suffix "F", index 0 gives "M2F" and
			// index 3 gives "2F".
			MapData data = mapList_[map.dataId_];
			floor = data.bottomFloor_ + floor;
			if( floor >= 0) {
				floor++;
			}
			return StringUtil.Replace( "" + floor, "-", prefix) + suffix;
		}


		//========================================
		// 利用者のレベルアップポップアップ関連。
		//========================================
		/** 利用者のレベルアップポップアップバッファにデータを追加する。
		 * @param charaDataId 利用者のデータID */
		public void AddCustomerLevelUpPopup( int charaDataId) {
			// A record holds character id, phase, phase wait, light frame and displayed level. The
			// displayed level starts at level_ - 1, so the character's level must already be
			// raised. Update adds one when the light animation finishes.
			Character chara = characters_[ charaDataId];
			int TYPE_LITE = 0;
			int waitCounter = 0;
			int liteCounter = 0;
			int nextLevel = chara.level_ - 1;
			customerLevelUpPopupBuffer_.Add(
				new int[]{ 
							charaDataId,
							TYPE_LITE,
							waitCounter,
							liteCounter,
							nextLevel });
		}

		/** 利用者のレベルアップポップアップを更新する。 */
		public void UpdateCustomerLevelUpPopup() {
			if( customerLevelUpPopupBuffer_.IsEmpty()) {
				return;
			}

			int TYPE_LITE = 0;		// 光る。
			int TYPE_UP = 1;		// レベルアップ。
			int TYPE_APPEAR = 2;	// 出現数に変化なし。
			int INDEX_CHARA_DATA_ID = 0;
			int INDEX_TYPE = 1;
			int INDEX_WAIT = 2;
			int INDEX_LITE = 3;
			int INDEX_INCL = 4;

			// Only the first record advances, and later ones wait their turn. The light phase
			// lasts 30 ticks. In the up phase the light frame steps toward the last sprite frame,
			// adding one to the displayed level on reaching it, and the phase lasts 90 ticks.
			// After 20 ticks in the appear phase, the character's event for the displayed level
			// runs and the record is dequeued.
			int[] buf = customerLevelUpPopupBuffer_.FirstElement();
			if( buf[INDEX_TYPE] == TYPE_LITE) {
				buf[INDEX_WAIT] ++;
				if( buf[INDEX_WAIT] >= 30) {		// カウンターがたまったら。
					buf[INDEX_WAIT] = 0;		// カウンターをリセット。
					buf[INDEX_TYPE] = TYPE_UP;	// ポップアップ行動をアップに。
				}
			} else if( buf[INDEX_TYPE] == TYPE_UP) {
				int maxFrame = resBody_.seb[(int)AssetId.EFF17].GetMaxFrame();
				if( buf[INDEX_LITE] < maxFrame - 1) {
					buf[INDEX_LITE]++;				// フレーム数（ライトカウンター）を進める。
					if( buf[INDEX_LITE] == maxFrame - 1) {		// 目標値に達した時に
						buf[INDEX_INCL]++;			// レベルアップで増えた出現数を進める。
					}
				}
				buf[INDEX_WAIT]++;
				if( buf[INDEX_WAIT] >= 90) {
					buf[INDEX_WAIT] = 0;
					buf[INDEX_TYPE] = TYPE_APPEAR;
				}
			} else if( buf[INDEX_TYPE] == TYPE_APPEAR) {
				buf[INDEX_WAIT]++;
				if( buf[INDEX_WAIT] >= 20) {
					Character chara = characters_[buf[INDEX_CHARA_DATA_ID]];
					CharaEventData.ExecEvent( buf[INDEX_INCL], chara.charaEvent_, chara.id_);
					customerLevelUpPopupBuffer_.RemoveElementAt( 0);
				}
			}
		}

		/** 利用者のレベルアップポップアップを描画する。 */
		public void DrawCustomerLevelUpPopup( Graphics g) {
			int TYPE_LITE = 0;		// 光る。
			int TYPE_UP = 1;		// レベルアップ。
			int TYPE_APPEAR = 2;	// 出現数に変化なし。
			int INDEX_CHARA_DATA_ID = 0;
			int INDEX_TYPE = 1;
			int INDEX_WAIT = 2;
			int INDEX_LITE = 3;
			int INDEX_INCL = 4;

			// Every queued record is drawn at the same place, but only the first one moves. In the
			// light phase the panel drops from y -47 to 13 over 20 ticks. In the appear phase it
			// slides left to x -109.
			for( int i = 0; i < customerLevelUpPopupBuffer_.Size(); i++) {
				int[] buf = customerLevelUpPopupBuffer_.ElementAt( i);
				Character chara = characters_[ buf[INDEX_CHARA_DATA_ID]];
				int x = 0;
				int y = 0;
				if( buf[INDEX_TYPE] == TYPE_LITE) {
					x = 0;
					y = Graph.Easing( -47, 13, 20, buf[INDEX_WAIT], 80);
				} else if( buf[INDEX_TYPE] == TYPE_UP) {
					x = 0;
					y = 13;
				} else if( buf[INDEX_TYPE] == TYPE_APPEAR) {
					x = Graph.Easing( 0, -109, 20, buf[INDEX_WAIT], 100);
					y = 13;
				}
				apdat_.resGame_.DrawSeb( g, x, y, (int)AssetId.EFF7);			// 記事本体。
				g.PushFont( 10);
				g.SetColor( ColorDarkGray);
				g.DrawString( chara.name_, x + 3, y + 4);
				apdat_.resGame_.DrawSeb( g, x + 60, y + 2, (int)AssetId.EFF23);		// ライトフレーム。
				apdat_.DrawHuman( g, x + 19, y + 43, (int)AssetId.EFF17, buf[INDEX_LITE], chara, 
					100, -1);		// 利用者。
				// Centers the level badge and its number on x + 19, the character's position. The
				// badge is 14 pixels wider than the number image.
				int lvWidth = 14 + apdat_.GetNumImageWidth( chara.level_, 52, 100);
				apdat_.resGame_.DrawSeb( g, x + 19 - lvWidth / 2, y + 35, (int)AssetId.EFF22);
				apdat_.DrawNumImage( g, buf[INDEX_INCL], 52, 
					x + 19 - lvWidth / 2 + 12 + 2, y + 34, 1, false, 100);
				if( chara.IsLevelLocked()) {						// 利用者にレベル固定がある場合
					// loopCounter_ / 10 % 2 toggles every 10 ticks. The lock icon also needs the
					// light animation to have reached its last frame.
					if( (frmGame_.loopCounter_ / 10) % 2 == 0) {	// 0.5秒感覚で点滅。
						// 行動データが、最大時（レベルアップが止まった時）なら、
						int maxFrame = resBody_.seb[(int)AssetId.EFF17].GetMaxFrame();
						if( buf[INDEX_LITE] >= maxFrame - 1) {
							resCom_.DrawSeb( g, x + 17, y + 28, 62);
						}
					}
				}
				// Phase waits restart at 0, so in the up phase the background slides in from wait
				// 41 on. The text follows 20 ticks later, and the number change 30 ticks later.
				int slideX = Graph.Easing( 107, 43, 10, buf[INDEX_WAIT] - 41, 100);
				g.ClipRect( x + 29, y + 16, 78, 29, true);		// 記事背景を切り取る。
				apdat_.resCom_.DrawSeb( g, x + slideX, y + 19, (int)AssetId.MAP122, 0);		// 記事背景。
				apdat_.resCom_.DrawSeb( g, x + 11 + slideX, y + 19, (int)AssetId.MAP122, 1);
				apdat_.resGame_.DrawSeb( g, x + 24 + slideX, y + 23, 51);
				slideX = Graph.Easing( 107, 36, 10, buf[INDEX_WAIT] - 41 - 20, 100);
				g.SetColor( 116, 116, 116);
				// Compares appear counts at the previous and the current level. When the count
				// rose, the old value is drawn in gray, an arrow is revealed by a widening clip,
				// and the new value eases in while its color moves from gray 197 to (0, 106, 255).
				int newMax = Character.GetAppearNumMax( chara.level_ - 1, chara.generation_);
				int currentMax = Character.GetAppearNumMax( chara.level_, chara.generation_);
				if( currentMax > newMax) {		// 出現数が上がった時。
					g.DrawString( "出現数", x + slideX, y + 33);
					g.SetColor( 197, 197, 197);
					g.DrawString( newMax, x + 35 + slideX, y + 33);
					int shownNum = Graph.Easing( newMax, currentMax, 10, buf[INDEX_WAIT] - 41 - 30, -100);
					int numSlideX = Graph.Easing( 0, 15, 10, buf[INDEX_WAIT] - 41 - 30, 100);
					int arrowClipWidth = Graph.Easing( 0, 10, 10, buf[INDEX_WAIT] - 41 - 32, 100);
					g.ClipRect( x + 40 + slideX, y + 36, arrowClipWidth, 9, true);
					g.DrawString( "→", x + 40 + slideX, y + 33);
					g.PopClip();
					int red = Graph.Easing( 197, 0, 10, buf[INDEX_WAIT] - 41 - 30, -100);
					int green = Graph.Easing( 197, 106, 10, buf[INDEX_WAIT] - 41 - 30, -100);
					int blue = Graph.Easing( 197, 255, 10, buf[INDEX_WAIT] - 41 - 30, -100);
					g.SetColor( red, green, blue);
					g.DrawString( shownNum, x + 35 + slideX + numSlideX, y + 33);
				} else {						// 出現数が上がらない時。
					g.DrawString( "出現変化なし…", x + slideX, y + 33);
				}

			
				// Closes the background clip opened above. The arrow's inner clip was already
				// popped.
				g.PopClip();
				
				g.PopFont();
			}
		}


		//========================================
		// 運賃UPポップアップ関連。
		//========================================
		/** 運賃UPポップアップバッファにデータを追加する。 */
		public void AddFareUpPopup( int platformNo, int fare) {
			// Always looks up the platform on maps_[0]. A missing platform, or one with no route
			// (-1), adds no popup. A record holds platform, fare, route minimum, route maximum,
			// phase, phase wait and a total counter.
			Map map = maps_[0];
			Platform platform = map.GetPlatform( platformNo);
			if( platform == null || platform.Route == -1) {
				return;
			}
			RouteData route = routeData_[platform.Route];
			int fareMin = route.GetFareMin();
			int fareMax = route.GetFareMax();
			fareUpPopupBuffer_.Add( 
				new int[]{	platformNo,
							fare,
							fareMin,
							fareMax,
							0,
							0,
							0});
		}

		/** 運賃UPポップアップを更新する。 */
		public void UpdateFareUpPopup() {
			if( fareUpPopupBuffer_.IsEmpty()) {
				return;
			}

			int TYPE_SLIDE_IN = 0;		// 入ってくる。
			int TYPE_CUT_IN = 1;		// 運賃アップ。
			int TYPE_WAIT_16KO = 2;		// 出て行く。
			int INDEX_TYPE = 4;
			int INDEX_WAIT = 5;
			int INDEX_FARE_UP_COUNTER = 6;

			int[] buf = fareUpPopupBuffer_.FirstElement();
			// The total counter advances in every phase and is never reset. Draw uses it to count
			// the fare up over 40 ticks. The phases last 20, 50 and 10 ticks, so a record is
			// dequeued 80 ticks after it reaches the front.
			buf[INDEX_FARE_UP_COUNTER]++;
			if( buf[INDEX_TYPE] == TYPE_SLIDE_IN) {
				buf[INDEX_WAIT]++;
				if( buf[INDEX_WAIT] >= 20) {
					buf[INDEX_WAIT] = 0;
					buf[INDEX_TYPE] = TYPE_CUT_IN;
				}
			} else if( buf[INDEX_TYPE] == TYPE_CUT_IN) {		
				buf[INDEX_WAIT]++;
				if( buf[INDEX_WAIT] >= 50) {
					buf[INDEX_WAIT] = 0;
					buf[INDEX_TYPE] = TYPE_WAIT_16KO;
				}
			} else if( buf[INDEX_TYPE] == TYPE_WAIT_16KO) {
				buf[INDEX_WAIT]++;
				if( buf[INDEX_WAIT] >= 10) {
					fareUpPopupBuffer_.RemoveElementAt( 0);
				}
			}
		}

		/** 運賃UPポップアップを描画する。 */
		public void DrawFareUpPopup( Graphics g) {
			foreach( int[] buf in fareUpPopupBuffer_) {
				int INDEX_PLATFORM_NO = 0;
				int INDEX_FARE = 1;
				int INDEX_FARE_MIN = 2;
				int INDEX_FARE_MAX = 3;
				int INDEX_TYPE = 4;
				int INDEX_WAIT = 5;
				int INDEX_FARE_UP_COUNTER = 6;

				int platformNo = buf[INDEX_PLATFORM_NO];
				int fare = buf[INDEX_FARE];
				int fareMin = buf[INDEX_FARE_MIN];
				int fareMax = buf[INDEX_FARE_MAX];
				int intype = buf[INDEX_TYPE];
				int wait = buf[INDEX_WAIT];
				int fareUpCounter = buf[INDEX_FARE_UP_COUNTER];

				int TYPE_SLIDE_IN = 0;
				int TYPE_CUT_IN = 1;
				int TYPE_WAIT_10KO = 2;
				int x = 0;
				int y = 0;
				// The slide-in eases y from -47 to 13 over 20 ticks, and the last phase slides x
				// to -110 over 10 ticks.
				if( intype == TYPE_SLIDE_IN) {
					x = 0;
					y = Graph.Easing( -47, 13, 20, wait, 80);
				} else if( intype == TYPE_CUT_IN) {
					x = 0;
					y = 13;
				} else if( intype == TYPE_WAIT_10KO) {
					x = Graph.Easing( 0, -110, 10, wait, 100);
					y = 13;
				}
				resGame_.DrawSeb( g, x, y, (int)AssetId.EFF45);			// 記事本体。

				g.PushFont( Language.Japanese() ? 10 : 10);
				g.SetColor( ColorWhite);
				g.DrawString( LT( "<0>番線", platformNo + 1), x + 3, y + 3);			// 番線表示。

				g.SetColor( ColorYellow);
				// The displayed increase counts from 0 to the fare. The range's upper end eases
				// from fareMax - fare up to fareMax on the same 40-tick counter.
				int fareIncrement = Graph.Easing( 0, fare, 40, fareUpCounter, 100);
				g.DrawString( LT( "運賃+<0>円UP", Comma( fareIncrement)),
					x + (Language.Japanese() ? 38 : 45), y + 3);		// 運賃表示。
				g.PopFont();

				g.ClipRect( x, y + 14, 107, 30, true);
				ChipModel model = chipModels_[60];
				int sebId = model.seb_;
				// Draws the sprite of chip model 60 inside a 107 by 30 clip, with the platform
				// number image drawn over it.
				resChip_.DrawSeb( g, x - 17, y + 42, sebId);

				DrawNumImage( g, resGame_, platformNo + 1,
					34,
					x + 7, y + 30,
					0,
					17,
					0,
					0,
					1,
					100);

				// 運賃レンジ。
				g.PushFont( 10);
				g.SetColor( ColorBlack);
				int fareRange = Graph.Easing( fareMax - fare, fareMax, 40, fareUpCounter, 100);
				g.DrawString( LT( "<0>円～", Comma( fareMin))
								+ (Language.Japanese() ? "" : " ")
								+ LT( "<0>円", Comma( fareRange)),
							x + 30, y + 24);
				g.PopClip();
				g.PopFont();
			}
		}


		//========================================
		// 建物プレゼントポップアップ関連。
		//========================================
		/** 建物プレゼントポップアップバッファにデータを追加する。
		 * @param building 建物 */
		public void AddPresentPopup( Building building) {
			int floor = building.mapchip_.floor_;
			int xi = building.mapchip_.xi_;
			int yi = building.mapchip_.yi_;
			int itemId = building.present_;
			int part = 0;
			// Raises the popup 50 pixels, plus 13 more for each height unit beyond one. For
			// example, sizeHeight_ 3 gives -76. The record holds floor, xi, yi, item id, wait, an
			// unused part slot and this adjustment.
			int heightAdjust = -(50 + 13 * (building.model_.sizeHeight_ - 1));
			presentPopups_.Add( new int[]{ floor, xi, yi, itemId, 0, part, heightAdjust});
		}

		/** 建物プレゼントポップアップを更新する。 */
		public void UpdatePresentPopup() {
			int INDEX_WAIT = 4;

			// Unlike the other queues, every present popup advances each tick. Each is removed
			// once its wait passes 50, and i-- keeps the following record from being skipped.
			for( int i = 0; i < presentPopups_.Size(); i++) {
				int[] buf = presentPopups_.ElementAt( i);
				buf[INDEX_WAIT]++;
				if( buf[INDEX_WAIT] > 50) {
					presentPopups_.RemoveElementAt( i);
					i--;
				}
			}
		}

		/** 建物プレゼントポップアップを描画する。 */
		public void DrawPresentPopup( Graphics g, int offX, int offY) {
			if( presentPopups_.IsEmpty()) {
				return;
			}
			foreach( int[] buf in presentPopups_) {
				int INDEX_FLOOR = 0;
				int INDEX_XI = 1;
				int INDEX_YI = 2;
				int INDEX_ITEM_ID = 3;
				int INDEX_WAIT = 4;
				int INDEX_HEIGHT_ADJUST = 6;

				int floor = buf[INDEX_FLOOR];
				int xi = buf[INDEX_XI];
				int yi = buf[INDEX_YI];
				int itemId = buf[INDEX_ITEM_ID];
				int wait = buf[INDEX_WAIT];
				int heightAdjust = buf[INDEX_HEIGHT_ADJUST];
				// The tile position is converted to screen coordinates, shifted by the view offset
				// and lifted by the floor height. The popup then rises from 15 pixels down over 6
				// ticks.
				int x = GetIsometricX( xi, yi) + offX;
				int y = GetIsometricY( xi, yi) + offY - Map.GetFloorHeight( floor);
				x += 30;
				y += Graph.Easing( 15, 0, 6, wait, 80);
				y += heightAdjust;

				// Fades in over 6 ticks and fades out over 5 ticks from wait 45. SetRenderMode()
				// at the end restores normal drawing.
				int fade = Graph.Easing( 0, 255, 6, wait, 80);
				if( wait >= 45) {
					fade = Graph.Easing( 255, 0, 5, wait - 45, -100);
				}
				g.SetRenderMode( 1, fade, 255 - fade);
				resGame_.DrawSebAnchor( g, x, y, (int)AssetId.EFF41, 2);
				resGame_.DrawSebAnchor( g, x, y - 12, (int)AssetId.EFF40, 2);
				ItemData itemData = itemData_[itemId];
				g.SetColor( 42, 97, 28);		// 濃い緑色。
				g.DrawString( itemData.name_, x, y + 3, 2);
				g.SetRenderMode();
			}
		}


		//========================================
		// エラーログ。
		//========================================
		/** ローカルにログを作成する。 */
		public void AddErrorLog( string log) {
			// Appends the text and keeps only the last 1024 characters. Any exception from
			// SaveSystem is swallowed, so writing a log never throws to the caller.
			sysSave_.strs[(int)SysStr.ERROR_LOG] += log;
			if( java.lang.StringEx.Length(sysSave_.strs[(int)SysStr.ERROR_LOG]) > 1024) {
				sysSave_.strs[(int)SysStr.ERROR_LOG] = java.lang.StringEx.SubstringJ( sysSave_.strs[(int)SysStr.ERROR_LOG], java.lang.StringEx.Length(sysSave_.strs[(int)SysStr.ERROR_LOG]) - 1024);
			}
			try {
				SaveSystem();
			} catch( System.Exception) {}
		}

		//========================================
		// 日時関連。
		//========================================
		/** 夜間かどうか。 */
		public bool IsNight() {
			int zone = GetTimeZone();
			// Time zones 0, 4 and 5 count as night.
			return zone == 0 || zone == 4 || zone == 5;
		}
		
		/** 営業時間かどうか。 */
		public bool IsBusinessHour() {
			// True from 6:00 through 21:59 of game time.
			return GetHour() >= 6 && GetHour() < 22;
		}
		
		/** 月を取得する。 */
		public int GetMonth() {
			return save_.ints[(int)PropertyKey.MONTH];
		}
		
		/** 時間を取得する。 */
		public int GetHour() {
			return (save_.ints[(int)PropertyKey.TIME] / 60 / 60);
		}
		
		/**  分を取得する。 */
		public int GetMinute() {
			return (save_.ints[(int)PropertyKey.TIME] / 60 % 60);
		}
		
		/** サーバから現在日時を取得する。 */
		public void FetchServerTime( string host) {
			try {
				// The first line of the response is read as seconds and multiplied by 1000 to give
				// milliseconds for ClockTime. Any network or parse exception is only logged, and
				// the clock is left unchanged.
				byte[] bytes = Http.Connect( "http://" + host + "/android/gm" + Config.PID + "/cgi/get_time.php", null, false);
				string[] strs = StringUtil.Split( java.lang.JString.New(bytes), "\n");
				long time = long.Parse( strs[0]) * 1000;
				ClockTime.SetTime( time, 10);
			} catch( System.Exception e) {
				Log.Info( e);
			}
		}
		
		/** 現実の週間を取得する。 */
		public int GetRealDayOfWeek() {
			// Reads ClockTime, so after FetchServerTime these real-date values follow the
			// server-supplied time rather than the device.
			java.util.JCalendar cal = java.util.JCalendar.GetInstance();
			cal.SetTime( new java.util.JDate( ClockTime.GetTime()));
			return cal.Get( java.util.JCalendar.DAY_OF_WEEK);
		}

		/** 現実の月を取得する。 */
		public int GetRealMonth() {
			java.util.JCalendar cal = java.util.JCalendar.GetInstance();
			cal.SetTime( new java.util.JDate( ClockTime.GetTime()));
			// Adds one to the calendar's MONTH field before returning it.
			return cal.Get( java.util.JCalendar.MONTH) + 1;
		}

		/** 現実の日を取得する。 */
		public int GetRealDay() {
			return GetRealDay( ClockTime.GetTime());
		}

		/** 指定した時間から日を取得する。 */
		public int GetRealDay( long timeMillis) {
			java.util.JCalendar cal = java.util.JCalendar.GetInstance();
			cal.SetTime( new java.util.JDate( timeMillis));
			return cal.Get( java.util.JCalendar.DAY_OF_MONTH);
		}


		//========================================
		// リソース、音楽関連など。
		//========================================
		/** 時短イベントで増える時間（分）を取得する。 */
		public int GetAddTime() {
			int per = GetAddTimeRate();
			// Scales 14 minutes by the rate percentage using integer division, with a minimum of
			// 1. A rate of 50 gives 7, and a rate of 5 gives 0, which is raised to 1.
			int add = 14 * per / 100;
			return ClampMin( add, 1);
		}
	}
}
