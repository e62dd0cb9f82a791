/*
 * Runs one frame of the station-building game and the player's map edits. UpdateMain advances the
 * clock through ProgressTime, updates popups, managers, queued update delegates, delayed scripts,
 * customers, buildings and effects, and handles key presses that open forms or switch modes. The
 * build, road, replace and destroy paths share buildNo_, buildDir_, state_ and selectedMapChip_,
 * charge money or coins, then adjust the model's build stock and count. MoveCursor turns keys,
 * edge touches and decaying touch inertia into cursor or camera movement. ProgressTime rolls the
 * counters in apdat_.save_.ints when the time value passes 86400 and fires events on each new
 * hour.
 */
using System;
using game;
using ext.util;

namespace form
{
	/// <summary>
	/// ゲームフォーム.
	/// </summary>
	public partial class GameForm : MyFormBase
	{
		/// <summary>更新処理.</summary>
		private bool UpdateMain(int frameCount)
		{
			// Time runs first so that everything after it in this frame sees the new clock and any
			// counters it rolled over.
			ProgressTime(apdat_.GetAddTime(), frameCount);
		
			apdat_.UpdateCustomerLevelUpPopup();
			apdat_.UpdateFareUpPopup();
			apdat_.UpdatePresentPopup();
		
			TrainManager.GetInstance().UpdateMaxPassengers();
		
			MissionManager.GetInstance().Update();
		
			TutorialManager.GetInstance().Update();

			// Delegates that return true are collected first and removed after the loop, because
			// removing from updateMethods_ inside the foreach would break the enumeration.
			var hideMethods = new java.util.Vector<UpdateMethod>();
			foreach (var method in updateMethods_) {
				var b = method();
				if (b) hideMethods.Add(method);
			}
			foreach (var method in hideMethods) updateMethods_.Remove(method);
			hideMethods.RemoveAllElements();
		
			if (canvas_.CheckKeyPulse(KEY_BUILDING_MOVE_BUTTON)) { // Gボタン
				// If the selected chip has flag 8388608 set, the G key does nothing and the frame
				// goes on.
				if (selectedMapChip_ != null && !selectedMapChip_.Check(8388608))
				{
					// Returning true here skips the rest of this frame's update once the replace
					// mode has started.
					ReplaceMode(selectedMapChip_.GetParent());
					return true;
				}
			} else if (canvas_.CheckKeyPulse(KEY_BUILDING_INFO_BUTTON)) { // Fボタン
				if (selectedMapChip_ != null) {
					Push(SubForm.CreateBuildInfo(selectedMapChip_));
					// The selection is cleared so the info form is not opened again for the same
					// chip.
					selectedMapChip_ = null;
					return true;
				}
			}
		
			apdat_.UpdateCollectFukidashi();
		
			game.EffectManager.GetInstance().Update();
		
			kairo.unity.form.FormBase form = apdat_.ExecEvent();
			// An event that yields a form ends the frame here, and Push's result becomes the
			// return value.
			if (form != null) return Push(form);
		
			// Every pending event loses one wait tick per frame; when one runs out it is removed
			// and i and count are both stepped back, so the element that moves into slot i is
			// still visited in this pass.
			for (int count = apdat_.delayEvents_.Size(), i = 0; i < count; i++) { // ディレイイベント
				DelayEvent e = apdat_.delayEvents_.ElementAt(i);
				e.wait_--;
				if (e.wait_ <= 0)
				{
					apdat_.delayEvents_.RemoveElementAt(i);
					i--;
					count--;
				
					apdat_.ExecuteScript(e.script_, e.argi_, e.line_, string.Empty, -1);
				}
			}
		
			if (canvas_.CheckKeyPulse(int.MinValue))
			{
				apdat_.game_.Fever();
			}
		
			// カーソル
			bool cursorMoved = MoveCursor();
			
			// カメラ

			Map map = apdat_.maps_[0];
			
			// Tracking keeps the cursor 10 units above the focused human's top; tracking switches
			// off when the focus is gone.
			if (trackingFocus_)
			{
				if (focus_ == null) trackingFocus_ = false;
				else {
					SetCursor((int)focus_.x_, (int)(focus_.y_ - focus_.GetHeight() - 10));
				}
			}
		
			if (canvas_.CheckKeyPulse(1048576)) // (key & KEY_CENTER) != 0
			{
				MapChip sel = GetCursorChip(true);
				if (sel != null)
				{
					// Only chips with flag 512 or model type 9 react to the center key, and models
					// 63 and 64 are left out.
					if (sel.Check(512) || sel.GetModelType() == 9)
					{
						if(sel.GetModelId() != 63 && sel.GetModelId() != 64)
						{
							Building building = sel.building_;
							// The checks run in order of priority: a trader-select form, then
							// collecting a present, then building info.
							if (sel.IsWanted() && building.GetAppliedNum() > 0) // 商人選択ファーム
							{
								return Push(SubForm.CreateTraderSelect(building));
							}
							else if (building.present_ != -1)
							{
								PickUpPresent(building);
							}
							else
							{
								ShowBuildingInfo(sel);
							
								if (building.IsStockEmpty()) building.CreateNoStockFukidashi();
							}
						
							return true;
						}
					}
				}
			}

			// Rush mode spawns a customer every frame, up to 9999; otherwise one spawns every 40
			// frames up to Human.NUM_MAX. For example, with frame2_ at 80 outside rush, 80 % 40 ==
			// 0, so AppearPassenger runs if the map is below the cap.
			int newCustomerCycle = apdat_.game_.rush_ ? 1 : 40;
			int newCustomerMax = (apdat_.game_.rush_ ? 9999 : Human.NUM_MAX);
		
			if (frame2_ % newCustomerCycle == 0)
			{
				if (map.allHumans_.Size() < newCustomerMax) AppearPassenger(); // フレーム数
			}
		
			// The index lives outside the try so the catch can log the id of the human that threw
			// before rethrowing.
			int _i_ = -1;
			try {
				for (_i_ = map.allHumans_.Size() - 1; _i_ >= 0; _i_--)
				{
					Human human = map.allHumans_.ElementAt(_i_);
					human.Control();
				}
			} catch (System.Exception e) {
				if (kairo.common.cfg.Config.PRINT)
				{
					kairo.unity.util.Log.Info(e);
					kairo.unity.util.Log.Info("human.control [" + map.allHumans_.ElementAt(_i_).id_ + "] でエラーが発生。", null);
				}
				throw e;
			}
			// Humans whose Update returns false are only gathered here; they are taken off the map
			// after the loop so the index loop stays valid.
			java.util.Vector<Human> updateRemoveHumans = new java.util.Vector<Human>();
			try {
				for (_i_ = map.allHumans_.Size() - 1; _i_ >= 0; _i_--)
				{
					Human human = map.allHumans_.ElementAt(_i_);
					if (!human.Update())
					{
						updateRemoveHumans.Add(human);
					}
				}
			} catch (System.Exception e) {
				if (kairo.common.cfg.Config.PRINT)
				{
					kairo.unity.util.Log.Info(e);
					kairo.unity.util.Log.Info("human.update [" + map.allHumans_.ElementAt(_i_).id_ + "] でエラーが発生。", null);
				}
				throw e;
			}

			foreach (Human human in updateRemoveHumans)
			{
				try {
					// References to a removed human are dropped, so focus tracking and the catch
					// state don't point at a human no longer on the map; a catch falls back to
					// STATE_MAIN.
					if (human == focus_)
					{
						focus_ = null;
						trackingFocus_ = false;
					}

					if (human == catchHuman_)
					{
						catchHuman_ = null;
						ChangeState(STATE_MAIN);
					}
	
					map.allHumans_.Remove(human);
				} catch (System.Exception) {
					// 何もしない
				}
			}

			TrainManager.GetInstance().Update();

			foreach (Building building in map.buildings_) building.Update();
		
			map.UpdateElevators();
		
			map.UpdateExpandConstruct();
		
			// Buildings flagged isInvalidAroundParams_ get their bonus parameters recomputed; the
			// list is then emptied so they are not handled again next frame.
			java.util.Vector<Building> invalidBuildings = map.invalidBuildings_;
			foreach (Building building in invalidBuildings) {
				if (building.isInvalidAroundParams_) {
					building.UpdateBonusParams(true, true, 30);
				}
			}
			if (!invalidBuildings.IsEmpty()) {
				invalidBuildings.RemoveAllElements();
			}
			if (!map.updatesFareRangeBuildings_.IsEmpty()) {
				apdat_.UpdateFareRange();
			}
		
			FukidashiSystem.GetInstance().Update();
		
			ParticleSystem.GetInstance().Update();
		
			return false;
		}
	
		/// <summary>床・ハイウェイ選択の処理.</summary>
		private bool UpdateChipSelect()
		{
			// Returns true whenever the center key was pressed, even if the target was rejected,
			// and false when it was not pressed.
			MoveCursor();
		
			if (canvas_.CheckKeyPulse(1048576)) // (key & KEY_CENTER) != 0
			{
				MapChip sel = GetCursorChip(true);
				if (sel == null) return true;
				// The target must be a chip with flag 512 whose building model has both flag 16
				// and flag 2048.
				if (!sel.Check(512)) return true;
				Building building = sel.building_;
				if (building == null) return true;
				if (!building.model_.Check(16)) return true;
				if (!building.model_.Check(2048)) return true;
				// Item types 3, 4 and 5 attach the item, use up one stock, run their own event
				// (25, 27, 29) and go back to STATE_MAIN; if the attach fails, nothing is used up.
				if (item_.type_ == 3) {
					// 機能付加
					if (!building.AttachItem(item_)) return true;
					
					item_.SubStock(1);
					
					apdat_.ExecEvent(25, null, string.Empty, -1); // スキル習得
					ChangeState(STATE_MAIN);
				} else if (item_.type_ == 4) {
					// 時間加速装置付加
					if (!building.AttachItem(item_)) return true;
					
					item_.SubStock(1);
					
					apdat_.ExecEvent(27, null, string.Empty, -1); // スキル習得
					ChangeState(STATE_MAIN);
				} else if (item_.type_ == 5) {
					// ポイント付加
					if (!building.AttachItem(item_)) return true;
					
					item_.SubStock(1);
					
					apdat_.ExecEvent(29, null, string.Empty, -1); // スキル習得
					ChangeState(STATE_MAIN);
				} else if (item_.type_ == 6) {
				    // レベルアップ
				    data.ChipModel model = building.model_;
				    // Level-up needs a model with more than one level; at the maximum level a
				    // message is pushed and the item is kept.
				    if (model.levelMax_ <= 1) return true;
				    if (model.level_ >= model.levelMax_) {
				        return Push("最大レベルに達しています");
				    }
				    model.LevelUp();
				
				    item_.SubStock(1);
				
				    ChangeState(STATE_MAIN);
				}
				return true;
			}
			return false;
		}

        /// <summary>
        /// Returns true only when something was built. Currency 1 pays in money, and a shortfall
        /// opens a coin-payment dialog instead of building. Currency 2 pays the coin price; any
        /// other value charges nothing.
        /// </summary>
        private bool Build(MapChip sel, int currency)
		{
			if (sel == null) return false;

			data.ChipModel model = apdat_.chipModels_[buildNo_];
			// Model 51 placed on a chip that already holds model 51 builds model 9 instead.
			if (buildNo_ == 51 && sel.GetModelId(false) == 51)
			{
				model = apdat_.chipModels_[9];
			}

			int[] area = GetBuildArea(sel, model, false);
			if (!CheckBuild(sel, model, area)) return false;

			// A model with no build stock can't be placed, whatever money the player has.
			if (model.GetBuildStock() == 0)
			{
				game.PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, LT("<0>を持っていません", model.name_));
				return false;
			}
		
			if (currency == 1) {
				if (apdat_.CheckMoney(model.GetPrice())) {
					apdat_.SubMoney(model.GetPrice(), false);
				} else {
					dialog_ = SubForm.MakeDialog(LT("<0>が足りません\nコインで支払いますか?", "お金"), "[c" + main.AppData.GetBuildCoinPrice(model.GetPrice()) + "]" + main.AppData.LT("建てる"), 0, "メッセージ");
					dialog_.dialogId_ = DLGID_BUILD_COIN;
				
					Push(dialog_);
					return false;
				}
			} else if (currency == 2) {
				int price = main.AppData.GetBuildCoinPrice(model.GetPrice());
				if (apdat_.CheckCoin(price)) {
					apdat_.SubCoin(price);
				} else {
					apdat_.ExecNotEnoughEvent(2);
					return false;
				}
			}

			// The fever gauge, build history, stock and count are only updated after payment has
			// gone through.
			apdat_.game_.AddFeverGauge(model);
			apdat_.AddBuildHistory(buildNo_);

			model.SubBuildStock(1);
			model.AddBuildNum(1);
			Build(sel, model, false);
			apdat_.ExecEvent(36, null, string.Empty, -1);
			return true;
		}

		/// <summary>
		/// Builds one road piece at each location returned by GetBuildRoadLocations, on floor
		/// buildRoadStartFloor_, and charges GetPriceSum for the whole length at once. An empty or
		/// null location list builds nothing and returns false.
		/// </summary>
		private bool BuildRoad(MapChip sel, int currency)
		{
			if (sel == null) return false;

			data.ChipModel model = apdat_.chipModels_[buildNo_];
			
			java.util.Vector<int[]> locations = GetBuildRoadLocations(sel); // 座標リストで受け取る
			int length = locations == null ? 0 : locations.Size();

			if (length == 0) return false;

			int cost = model.GetPriceSum(length);

			if (currency == 1) { // 金貨
				if (apdat_.CheckMoney(cost)) {
					apdat_.SubMoney(cost, false);
				} else {
					dialog_ = SubForm.MakeDialog(LT("<0>が足りません\nコインで支払いますか?", "お金"), "[c" + main.AppData.GetBuildCoinPrice(cost) + "]" + LT("建てる"), 0, "メッセージ");
					dialog_.dialogId_ = DLGID_BUILD_COIN;
				
					Push(dialog_);
					return false;
				}
			} else if (currency == 2) { // コイン
				int price = main.AppData.GetBuildCoinPrice(cost);
				if (apdat_.CheckCoin(price)) {
					apdat_.SubCoin(price);
				} else {
					apdat_.ExecNotEnoughEvent(2);
					return false;
				}
			}

			int feverValue = 0;
			// Each piece adds its own fever value and history entry and moves one unit from stock
			// to count; the fever total is applied once after the loop.
			foreach (int[] loc in locations) {
				feverValue += apdat_.game_.GetAddFeverValue(model);
				apdat_.AddBuildHistory(buildNo_);
				model.SubBuildStock(1);
				model.AddBuildNum(1);
				MapChip chip = apdat_.map_.GetMapChipAt(buildRoadStartFloor_, loc[0], loc[1]);
				// Passing update as false delays map updates until UpdateInfo runs once for the
				// floor after the loop.
				Build(chip, model, false, false);
			}
			apdat_.map_.UpdateInfo(buildRoadStartFloor_);

			apdat_.game_.AddFeverGauge(feverValue);
			apdat_.ExecEvent(36, null, string.Empty, -1);
			
			// The start point is reset to -1 and the prompt for a new start point is shown again,
			// ready for the next road.
			buildRoadStartFloor_ = -1;
			buildRoadStartX_ = -1;
			buildRoadStartY_ = -1;
			
			PopupSystem popupSystem = PopupSystem.GetInstance();
			popupSystem.RemoveAllInfinityPopups();
			string message = LT("どこから<0>を敷きますか?", model.name_);
			popupSystem.CreatePopup(Popup.Type.Assist, 28, message, true, string.Empty);
			
			return true;
		}

		private bool CheckBuild(MapChip sel, data.ChipModel model, int[] area)
		{
			// Type 8 needs both results from IsBuildElevatorPossible to be true. Type 6 must also
			// fit on the floor above, with the area computed again for that part.
			if (model.type_ == 8) {
				bool[] possibles = IsBuildElevatorPossible(sel.floor_, area);
				if (!possibles[0] || !possibles[1]) {
					game.PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "そこには建てられません");
					return false;
				}
			} else {
				if (!IsBuildPossible(model.id_, sel.floor_, area, false)) {
					game.PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "そこには建てられません");
					return false;
				}
	
				if (model.type_ == 6) {
					area = GetBuildArea(sel, model, true);
					if (!IsBuildPossible(model.id_, sel.floor_ + 1, area, true)) {
						game.PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "そこには建てられません");
						return false;
					}
				}
			}
			return true;
		}
	
		/// <summary>施設選択の処理.</summary>
		private void Build(MapChip sel, data.ChipModel model, bool skip, bool update = true)
		{
			if (sel == null) return;
		
			Map map = sel.map_;
		
			int width = model.sizeWidth_;
			int height = model.sizeHeight_;
		
			// Directions 1 and 3 swap width and height, so a 2x3 model covers 3x2 tiles.
			if (buildDir_ == 1 || buildDir_ == 3)
			{
				width = model.sizeHeight_;
				height = model.sizeWidth_;
			}

			// The footprint reaches toward lower x and y from sel, so sel is the corner with the
			// largest indices.
			for (int y=0; y<height; y++)
			{
				for (int x=0; x<width; x++)
				{
					int xi = sel.xi_ - x;
					int yi = sel.yi_ - y;
					MapChip chip = map.floor_[sel.floor_].mapchips_[yi][xi];
					// Chips with flag 4 keep their current model id and frame on the under stack
					// before being built over, unless the model has flag 16384 or that id is
					// already on the stack.
					if (chip.Check(4) && !model.Check(16384) && !chip.CheckEqualUnderStack(chip.GetModelId()))
					{
						chip.InsertUnderStack(chip.GetModelId(), chip.GetFrame(), 0);
					}
				}
			}
		
			int dir = buildDir_;
		
			if (model.type_ == 7)
			{
				dir = map.GetFloorChipFrame(sel.floor_);
			}

			// A type 6 model is built in two parts: model id+1 on the floor above, using odd
			// direction dir+1, and model id on this floor with the even direction. For example,
			// buildDir_ 2 gives 4 below and 5 above.
			if (model.type_ == 6)
			{
				dir *= 2; // 向きは奇数が下り
			
				data.ChipModel model2 = apdat_.chipModels_[model.id_ + 1];
			
				int width2 = model2.sizeWidth_;
				int height2 = model2.sizeHeight_;
			
				if (buildDir_ == 1 || buildDir_ == 3)
				{
					width2 = model2.sizeHeight_;
					height2 = model2.sizeWidth_;
				}

				// The upper part normally sits two tiles back against the build direction; models
				// with flag 262144 use the fixed offsets below instead.
				int xd = Map.DIRECT[buildDir_][0] * -2;
				int yd = Map.DIRECT[buildDir_][1] * -2;

				// 横の階段は位置をずらす
				if (model2.Check(262144))
				{
					if (buildDir_ == 0) { xd = 0; yd = 1; }
					else if (buildDir_ == 1) { xd = -2; yd = 0; }
					else if (buildDir_ == 2) { xd = 0; yd = -2; }
					else if (buildDir_ == 3) { xd = 1; yd = 0; }
				}

				map.Build(model.id_ + 1, sel.floor_ + 1, sel.xi_ + xd, sel.yi_ + yd, false, dir + 1, state_ == STATE_REPLACE, update);

				map.Build(model.id_, sel.floor_, sel.xi_, sel.yi_, false, dir, state_ == STATE_REPLACE, update);
			}
			else if (model.type_ == 8)
			{
				// x,y,f
				int xi = sel.xi_;
				int yi = sel.yi_;
				
				// 一階ならすでに置かれた座標リストを使う
				MapChip chip0 = map.floor_[sel.floor_].mapchips_[yi][xi];
				// When an elevator already exists at this tile on either floor, its parent's
				// coordinates are used, so every floor lines up on one anchor.
				if (chip0.GetModelType() == 8)
				{
					xi = chip0.GetParent().xi_;
					yi = chip0.GetParent().yi_;
				}
				// 二階ならすでに置かれた座標リストを使う
				else
				{
					MapChip chip1 = map.floor_[sel.floor_+1].mapchips_[yi][xi];
					if (chip1.GetModelType() == 8)
					{
						xi = chip1.GetParent().xi_;
						yi = chip1.GetParent().yi_;
					}
				}

				// 一階に建物を置く、なければ二階にも建物を置く
				for (int floor = sel.floor_; floor < sel.floor_ + 2; floor++) {
					MapChip chip = map.GetMapChipAt(floor, xi, yi);
					if (chip.GetModelType() != 8) {
						map.Build(model.id_, floor, xi, yi, false, dir, state_ == STATE_REPLACE, update);
					}
					// 一階に
					if (floor == sel.floor_) {
						map.RegisterStair(chip.building_);
					}
				}

				// 登録済みならスキップ
				if (map.elevators_.IndexOf(e => e.GetXi() == xi && e.GetYi() == yi) == -1) { 
					map.RegisterElevator(sel.floor_, xi, yi);
				}
			}
			else
			{
				map.Build(model.id_, sel.floor_, sel.xi_, sel.yi_, skip, dir, state_ == STATE_REPLACE, update);
			}

			buildEffectX_ = sel.xi_;
			buildEffectY_ = sel.yi_;
			// The build effect plays at sel for 40 frames.
			buildEffectWait_ = 40;

			UpdateStaticRender();
		}
	
		/// <summary>移設モードの処理.</summary>
		private void Replace(MapChip sel)
		{
			if (sel == null || selectedMapChip_ == null) return;
			
			// The model comes from the selected building, so a move rebuilds that same model at
			// sel.
			data.ChipModel model = selectedMapChip_.building_.model_;
			
			int[] area = GetBuildArea(sel, model, false);
			if (!CheckBuild(sel, model, area)) return;
			
			Building tmp = selectedMapChip_.building_;
			// The old building is destroyed before the new one is built, so its own tiles are free
			// when Build runs.
			bool destructed = Destruct(selectedMapChip_);
			Build(sel, model, true, true);
			// This reverses the stock and count change that Destruct makes outside STATE_REPLACE
			// for types other than 6 and 8, so a move leaves the totals as they were.
			if (destructed && state_ != STATE_REPLACE && model.type_ != 6 && model.type_ != 8) {
				model.SubBuildStock(1);
				model.AddBuildNum(1);
			}
			// The old building's Copy is called with the new building, and the old chip's
			// surrounding bonuses are then updated.
			tmp.Copy(sel.building_);
			selectedMapChip_.UpdateAroundBonusParam();
			selectedMapChip_ = null;
			tmp = null;
			ChangeState(STATE_MAIN);
		}
	
		/// <summary>取り壊しの処理.</summary>
		private bool Destruct(MapChip sel)
		{
			// Returns false without any change for a null or unselectable chip, or a model with
			// flag 16777216.
			if (sel == null || !IsSelectable(sel)) return false;
		
			// All work is done on the parent chip, so selecting any tile of a building removes the
			// whole building.
			MapChip chip = sel.GetParent();
			data.ChipModel model = chip.GetModel();
		
			if (model.Check(16777216)) return false;
		
			Map map = chip.map_;
		
			buildEffectX_ = chip.xi_;
			buildEffectY_ = chip.yi_;
			buildEffectWait_ = 40;
		
			// In STATE_REPLACE the destroy call gets isOpen as true, and the stock and count are
			// left unchanged.
			bool isOpen = state_ == STATE_REPLACE;
		
			if (model.type_ == 6) {
				map.DestructStair(chip, isOpen);
			} else if (model.type_ == 8) {
				map.DestructElevator(chip);
			} else {
				map.Destruct(chip, true, isOpen);
				if (!isOpen) {
					model.AddBuildStock(1);
					model.SubBuildNum(1);
				}
			}

			UpdateStaticRender();
		
			return true;
		}
	
		/// <summary>
		/// The platform and chip are stored on the dialog so that whatever handles
		/// DLGID_EXPAND_PLATFORM can carry out the expansion; the cost shown comes from the map's
		/// GetExpandCost.
		/// </summary>
		private SubForm MakeExpandPlatformDialog(Platform platform, MapChip chip)
		{
			SubForm dialog = SubForm.MakeDialog(1,
				LT("<0> <1>延長工事を行います", apdat_.MakeFloorStr(chip.map_, chip.floor_, "B", "F") + "\t" + main.AppData.LT("ホーム")) + "\n"
				+ LT("費用") + " <pic=money>" + MyFormBase.YEN("万", chip.map_.GetExpandCost()),
				"決定", 0, "確認", null);
			dialog.dialogId_ = DLGID_EXPAND_PLATFORM;
			dialog.platform_ = platform;
			dialog.mapchip_ = chip;

			return dialog;
		}
		
		/// <summary>
		/// Works like MakeExpandPlatformDialog, but stores the expandable floor area under
		/// DLGID_EXPAND_FLOOR_AREA.
		/// </summary>
		private SubForm MakeExpandFloorAreaDialog(ExpandableArea floorArea, MapChip chip)
		{
			SubForm dialog = SubForm.MakeDialog(1,
				LT("<0> <1>延長工事を行います", apdat_.MakeFloorStr(chip.map_, chip.floor_, "B", "F") + "\t" + main.AppData.LT("フロア")) + "\n"
				+ LT("費用") + " <pic=money>" + MyFormBase.YEN("万", chip.map_.GetExpandCost()),
				"決定", 0, "確認", null);
			dialog.dialogId_ = DLGID_EXPAND_FLOOR_AREA;
			dialog.expandableArea_ = floorArea;
			dialog.mapchip_ = chip;

			return dialog;
		}
	
		/// <summary>カーソルを移動します.</summary>
		public bool MoveCursor()
		{
			// Passing true lets held direction keys count as input.
			return MoveCursor(true);
		}
	
		/// <summary>カーソルを移動します.</summary>
		public bool MoveCursor(bool key)
		{
			// Returns true when the saved cursor position changed, or whenever touch inertia moved
			// the cursor or camera this frame.
			int x = 0;
			int y = 0;
		
			int pairVel; // 斜め移動時の速度
			int vel; // 速度
			
			// カーソル
			if (cursorPressCnt_ <= 3) {
				vel = 3;
				pairVel = 4;
			} else if (cursorPressCnt_ <= 20) {
				vel = 6;
				pairVel = 8;
			} else {
				vel = 12;
				pairVel = 10;
			}

			bool up    = key && canvas_.CheckKeyState(1 << 17); // (key & KEY_UP   ) != 0;
			bool down  = key && canvas_.CheckKeyState(1 << 19); // (key & KEY_DOWN ) != 0;
			bool left  = key && canvas_.CheckKeyState(1 << 16); // (key & KEY_LEFT ) != 0;
			bool right = key && canvas_.CheckKeyState(1 << 18); // (key & KEY_RIGHT) != 0;
			
			bool isKeepedTouchBuild = false;
			
			if(!up && !down && !left && !right)
			{
				if(state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT)
				{
					// In build-type states, holding a touch near the view edges while dragging
					// scrolls as if a direction key were pressed; the margin is 24 pixels, and the
					// bottom edge sits 22 pixels higher.
					if(view_.CheckFirstTouch(19) && !isBuildTrack_ && touchBuildDrag_)
					{
						int viewLastTouchX = view_.lastTouchX;
						int viewLastTouchY = view_.lastTouchY;
						int viewW = VIEW_W;
						int viewH = VIEW_H - 22;
						
						if(viewLastTouchY < VIEW_Y + 24) up = true;
						if(viewLastTouchX > VIEW_X + viewW - 24) right = true;
						if(viewLastTouchY > VIEW_Y + viewH - 24) down = true;
						if(viewLastTouchX < VIEW_X + 24) left = true;
						
						isKeepedTouchBuild = (up || right || down || left);
					}
				}
			}

			// Diagonals move the full pairVel across and half of it vertically; for example,
			// pairVel 8 gives (8, 4).
			if(right && up)
			{
				x = pairVel/1;
				y = -pairVel/2;
			}
			else if (right && down)
			{
				x = pairVel/1;
				y = pairVel/2;
			}
			else if (left && up)
			{
				x = -pairVel/1;
				y = -pairVel/2;
			}
			else if (left && down)
			{
				x = -pairVel/1;
				y = pairVel/2;
			}
			else if (up)
			{
				y = -vel;
			}
			else if (down)
			{
				y = vel;
			}
			else if (right)
			{
				x = vel;
			}
			else if (left)
			{
				x = -vel;
			}
		
			// Saved ints 1 and 2 hold the cursor position; the old values are kept so the change
			// can be measured at the end.
			int xLast = apdat_.save_.ints[1];
			int yLast = apdat_.save_.ints[2];
			
			if (x == 0 && y == 0) {
			
				cursorPressCnt_ = 0;
				
				// With no input, the touch speed is added to a fractional sum, then divided by
				// 1.75 and set to zero below 0.5, and only the integer part of the sum is moved.
				// For example, X speed 7 gives moves of 7, 4, 2, 1, 1, after which the speed 0.43
				// drops to 0.
				if (touchCameraSpeed_.GetX() != 0 || touchCameraSpeed_.GetZ() != 0)
				{
					touchCameraDecimal_.Add(touchCameraSpeed_);
					touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / 1.75f, touchCameraSpeed_.GetY() / 1.75f, touchCameraSpeed_.GetZ() / 1.75f);
					if (Math.Abs(touchCameraSpeed_.GetX()) < 0.5) touchCameraSpeed_.SetX(0);
					if (Math.Abs(touchCameraSpeed_.GetZ()) < 0.5) touchCameraSpeed_.SetZ(0);
					
					x = (int)touchCameraDecimal_.GetX();
					y = (int)touchCameraDecimal_.GetZ();
					touchCameraDecimal_.Add(-x, 0, -y);
					
					// Build-type states move the cursor, and other states scroll the camera.
					if(state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT)
					{
						SetCursor(apdat_.save_.ints[1] + x, apdat_.save_.ints[2] + y);
					}
					else SetCameraPosition(camX_ + x, camY_ + y);
					
					// The cursor hide timer goes to 40 when the glide stops, and to 0 while it is
					// still gliding in STATE_MAIN or STATE_CATCH.
					if (touchCameraSpeed_.GetX() == 0 && touchCameraSpeed_.GetZ() == 0)
					{
						cursorHideWait_ = 40;
					}
					else if (state_ == STATE_MAIN || state_ == STATE_CATCH) cursorHideWait_ = 0;
					
					UpdateStaticRender();
					
					return true;
				}
			}
			else {
				cursorPressCnt_++;
			
				if (isKeepedTouchBuild) {
				
					Map map = apdat_.maps_[0];
				
					int mapW = map.viewX_ + map.viewW_;
					int mapH = map.viewY_ + map.viewH_;

					// Edge scrolling moves the cursor and the camera together, each limited to the
					// map's view rectangle; the cursor stays at least 6 units inside the far
					// edges.
					apdat_.save_.ints[1] = main.AppData.Clamp(apdat_.save_.ints[1] + x, map.viewX_, mapW - 6);
					apdat_.save_.ints[2] = main.AppData.Clamp(apdat_.save_.ints[2] + y, map.viewY_, mapH - 6);
					camX_ = main.AppData.Clamp(camX_ + x, map.viewX_, mapW - GetGameWidth());
					camY_ = main.AppData.ClampMin(camY_ + y, map.viewY_);
					camY_ = main.AppData.ClampMax(camY_, mapH - GetGameHeight());
				}
				else {
					// A pending correction first moves the cursor to the screen center, and the
					// key movement is applied from there.
					if (touchCursorRevision_) {
						apdat_.save_.ints[1] = camX_ + GetGameWidth() / 2;
						apdat_.save_.ints[2] = camY_ + GetGameHeight() / 2;
						touchCursorRevision_ = false;
					}
					SetCursor(apdat_.save_.ints[1] + x, apdat_.save_.ints[2] + y);
				}
				
				// Any key or edge movement stops the touch inertia.
				touchCameraSpeed_.Set(0, 0, 0);

				UpdateStaticRender();
			}
		
			bool ret = xLast != apdat_.save_.ints[1] || yLast != apdat_.save_.ints[2];
			if (ret) {
				cursorHideWait_ = 40;
			} else {
				// When the cursor stays still, the hide timer counts down and stops at 0.
				cursorHideWait_ = main.AppData.ClampMin(cursorHideWait_ - 1, 0);
			}
			return ret;
		}
	
		/// <summary>時刻を進めます.</summary>
		public void ProgressTime(int add, int frameCount)
		{
			// errLine_ holds a progress marker for this method.
			errLine_ = 1000;
		
			int timeOld = apdat_.save_.ints[13];
			int yearOld = apdat_.GetYear();
			int monthOld = apdat_.save_.ints[9];
			int monthInTermOld = apdat_.save_.ints[10];

			errLine_ = 1010;
		
			// Saved int 13 is the clock value. The loop below handles every 86400 wrap, so a large
			// add can roll over several times in one call.
			apdat_.save_.ints[13] += add;
		
			BalanceRecordManager record = BalanceRecordManager.GetInstance();
		
			while (apdat_.save_.ints[13] >= 86400) {
				apdat_.save_.ints[13] -= 86400;

				// たーげっと売上自動記録
				if (apdat_.save_.ints[18] < apdat_.save_.ints[52]) {
					apdat_.save_.ints[18] = apdat_.save_.ints[52];
				}
				apdat_.save_.ints[52] = apdat_.save_.ints[18];

				record.ResetIncome(BalanceRecordPeriod.Daily);
				record.ResetExpense(BalanceRecordPeriod.Daily);

				TrainManager.GetInstance().ResetFrame();

				ResearchManager.GetInstance().PaySalary();
				
				// This compares the value ints[10] had when the call started, so every wrap within
				// one call sees the same value.
				if (monthInTermOld == 0) {
					record.ResetProfits();
				}
				
				record.RecordProfit(monthInTermOld);

				monthlyReports_[0] = (int)record.ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly);
				monthlyReports_[1] = (int)record.GetExpense(BalanceRecordPeriod.Monthly, BalanceRecordType.Staff);
				monthlyReports_[2] = apdat_.save_.ints[20];
				
				// Ints 26 and 20 are added into 27 and 21 and then cleared; int 20's value is also
				// put into the monthly report first.
				apdat_.save_.ints[27] += apdat_.save_.ints[26];
				apdat_.save_.ints[21] += apdat_.save_.ints[20];
				apdat_.save_.ints[20] = 0;
				apdat_.save_.ints[26] = 0;

				apdat_.save_.ints[10]++;
			
				record.ResetIncome(BalanceRecordPeriod.Monthly);
				record.ResetExpense(BalanceRecordPeriod.Monthly);
				
				apdat_.AddTargetCustomersMonth(1);
				foreach (data.RouteData route in apdat_.routeData_) {
					if (apdat_.map_.GetPlatformByRoute(route.id_) != null) route.AddPeriodMonth(1);
				}
				
				foreach (data.MapData md in apdat_.mapList_) {
					apdat_.GetSysGame(md.id_).ints[7] = ext.util.Lib.Random(75, 110);
				}
				
				int otherMapLastProfits = apdat_.TotalOtherMapLastProfits(40);
				apdat_.AddMoney(otherMapLastProfits, false);

				MissionManager missionManager = MissionManager.GetInstance();
				if (missionManager.IsChallenging() && missionManager.GetTodayMission().type_ == 2) {
					missionManager.AddValue(otherMapLastProfits);
				}

				// 季節更新
				if ((apdat_.save_.ints[10] + 1) % 3 == 0) {
					apdat_.save_.ints[9]++;
					if (apdat_.save_.ints[9] >= 4) apdat_.save_.ints[9] = 0;

					// マップチップ更新
					apdat_.ChangeMapChipResource(apdat_.save_.ints[9]);
				}

				// 年度報告
				if (apdat_.save_.ints[10] >= 12) {
					Push(SubForm.CreateYearlyReport(new int[] {
						(int)record.ComputeIncomeSubtotal(BalanceRecordPeriod.Yearly),
						(int)record.ComputeExpenseSubtotal(BalanceRecordPeriod.Yearly),
						(int)record.ComputeTotal(BalanceRecordPeriod.Yearly),
						apdat_.save_.ints[27],
						apdat_.save_.ints[21],
						apdat_.save_.ints[28],
						apdat_.TotalProperty(),
					}));
					
					if (apdat_.GetYear() < 1) {
						apdat_.ExecEvent(74, null, string.Empty, -1); // 年度報告説明1
					} else {
						apdat_.ExecEvent(92, null, string.Empty, -1); // 年度報告説明2
					}

					Push(SubForm.CreateMapSelect(true, false));
					apdat_.GetSysGame(apdat_.map_.GetMapData().id_).ints[6] = (int)record.ComputeTotal(BalanceRecordPeriod.Yearly);

					record.ResetIncome(BalanceRecordPeriod.Yearly);
					record.ResetExpense(BalanceRecordPeriod.Yearly);
					
					apdat_.save_.ints[27] = 0;
					apdat_.save_.ints[21] = 0;
					apdat_.save_.ints[28] = 0;

					foreach (data.Character chara in apdat_.characters_) {
						chara.getDownNumYearly_ = 0;
						chara.enterNumYearly_ = 0;
					}

					apdat_.AddYear(1);
					apdat_.save_.ints[10] = 0;
				}
			}
		
			// The monthly report uses the counter value from before this call, however many wraps
			// happened.
			if (apdat_.save_.ints[10] != monthInTermOld) {
				StartMonthlyReport(monthInTermOld);
			}
		
			int timeNew = apdat_.save_.ints[13];
		
			int hourNew = timeNew / 3600;
			int hourOld = timeOld / 3600;
		
			// Hour events run only when the hour goes up, and only for the hour reached. A wrap
			// that lowers the hour runs none, and a jump from 2:50 to 4:10 skips the hour 3
			// restock.
			if (hourNew > hourOld) {
				if (hourNew == 23) {
					apdat_.CollectRent();
				} else if (hourNew == 15 || hourNew == 22) {
					apdat_.CollectReward(1, false);
				} else if (hourNew == 5) {
					apdat_.CollectReward(2, false);
				} else if (hourNew == 3) {
					foreach (Building building in apdat_.map_.facilities_) building.FillStock();
					PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "施設の在庫を補充しました");
				}
			
				if (hourNew == 7) {
					apdat_.UpdateCharacterDebut();
				}
			
				// Hour 12 opens the season event selection when GetMonth()+1 is a multiple of 3,
				// and the owner event runs first unless events are cut.
				if (hourNew == 12 && (apdat_.GetMonth() + 1) % 3 == 0)
				{
					if (!apdat_.IsEventCut())
					{
						apdat_.ExecEvent(101, null, string.Empty, -1); // オーナーの紹介
					}

					Push(new SubForm(SubForm.TYPE_SEASON_EVENT_SELECT));
				}
			
				if (hourNew == 15 && apdat_.IsMenuOpen(7))
				{
				    int number = ResearchManager.GetInstance().UpdateResearchList(true);
				    if (number > 0) {
				        PopupSystem.GetInstance().CreatePopup(Popup.Type.NewFindResearch, 0, string.Empty, false, string.Empty, number);
				    }
				}
			
				if (hourNew == 1)
				{
					autoSave_ = true;
				}
			
				apdat_.UpdateCharasCurrentNum();
			
				UpdateStaticRender();
			}
		
			int minuteNew = (timeNew / 60) % 60;
			int minuteOld = (timeOld / 60) % 60;

			// The hour 23, minute 55 reward needs the minute to have gone up within that hour.
			if (minuteNew > minuteOld && hourNew == 23 && minuteNew == 55) {
				apdat_.CollectReward(4, false);
			}

			// Research and building item timers move by the same add as the clock, even when no
			// hour changed.
			ResearchManager.GetInstance().ProgressAllResearches(add);

			apdat_.map_.SubBuildingsItemTime(add);
			
			UpdateTimeZoneColor();

			if (apdat_.save_.ints[3] == 0 && apdat_.save_.ints[46] >= 200) { // HQ未開放、月収超過
				apdat_.ExecEvent(134, null, string.Empty, -1); // HQ開放
			}
		}
	}
}
