/*
 * These are the trader selection, train-set completion notice, message box, shop selection,
 * boarding platform selection, ranking bonus, other stations' sales, seasonal event selection and
 * seasonal event result screens of SubForm, each made of an Init, an Update and a Draw method.
 * Init fills shared fields such as ary1_, array1_, array2_, scrollList_, processStep_ and the
 * value*_ slots. Update runs once per frame and returns true to stay open, or the result of
 * Pop/Push to close or switch screens. Draw renders only from that state, so Init must run first,
 * and a shared field means something different on each screen.
 */
using data;
using game;
using main;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using ext.util;
using System;
using System.Collections.Generic;
using java.util;
using java.lang;

namespace form
{
  /// <summary>
  /// サブ画面
  /// </summary>
  public partial class SubForm : MyFormBase, JRunnable
  {
    // トレーダー選択
    void InitTraderSelect() {
      // Only traders whose type matches the building model's trader type are kept, in order; ary1_
      // then backs the scroll list rows, so select_ indexes it directly.
      ary1_ = new Vector();
      foreach (data.TraderData td in apdat_.traders_) {
        if (td.type_ == building_.model_.traderType_) {
          ary1_.Add(td);
        }
      }
      MakeTraderParamStrs();
      int count = ary1_.Size();
      // One row per trader, each 39 px high, matching the 219x39 element size set next.
      scrollList_ = new ScrollList(1, 3, count, count, 39, 1, 131072, 0, true).
        SetElementSize(219, 39).
        SetScrollBarOffset(1);
      // Adds the handler with +=, unlike the other list screens here, which replace it with =.
      ScrollListElementRender += TraderSelectListRender;
      apdat_.ExecEvent(38);
    }
    bool UpdateTraderSelect() {
      scrollList_.Update(true);
      if (canvas_.CheckKeyPulse(1048576)) {
        TraderData td = ary1_.ElementAt(select_) as TraderData;
        // Only a trader whose id is in appliedTraders_ can be chosen; tapping any other row leaves
        // the screen open and changes nothing.
        if (!building_.appliedTraders_.Contains(td.id_)) {
          return true;
        }
        building_.trader_ = td;
        // Both the maximum and the current build wait restart from the model's buildWait_, and
        // then every other application is discarded.
        building_.buildMaxWait_ = building_.model_.buildWait_;
        building_.buildWait_ = building_.model_.buildWait_;
        building_.appliedTraders_.RemoveAllElements();
        // Redraws the static layer so the new trader shows on the map.
        apdat_.frmGame_.UpdateStaticRender();
        return Pop();
      }
      if (apdat_.IsPushSoftLabel(3)) {
        return Pop();
      }
      return true;
    }
    void DrawTraderSelect(Graphics g) {
      DrawWindow(g, "業者の選択", 1);
      int x = 3;
      int y = 29;
      ext.util.Lib.FillBox(g, x, y, 230, 85, new int[]{ 
        MyFormBase.Color(169,169,157,255),
        MyFormBase.Color(235,234,215,255)});
      int w, h;
      data.ChipModel cm = building_.model_;
      // Clips to the inside of the 230x85 box so a large chip model cannot spill over its border.
      g.ClipRect(x + 1, y + 1, 228, 83, true);
      // Models one cell wide are drawn at size 100 and wider ones at 50.
      int size = cm.sizeWidth_ == 1 ? 100 : 50;
      DrawScaledChipModel(g, cm, x + 115 - 15, y + 58, size);
      g.PopClip();
      g.SetColor(AppData.ColorWhite);
      g.DrawStringBold(cm.name_, x + 115, y + 5, AppData.ColorBlack, 2);
      g.SetColor(AppData.ColorWhite);
      g.DrawStringBold(LT("申請 <0>件", building_.appliedTraders_.Size()), x + 115, y + 69, AppData.ColorBlack, 2);
      DrawScrollList(g, 7, 116);
    }

    // 列車編成申請
    public static SubForm CreateTrainSetApply(game.TrainSet trainSet) {
      // The object initializer sets trainSet_ after the constructor has run.
      return new SubForm(TYPE_TRAIN_SET_APPLY) { trainSet_ = trainSet };
    }
    void InitTrainSetApply() {
      processStep_ = 0;
    }
    bool UpdateTrainSetApply() {
      // Three phases: 0 fades in, 1 waits for a tap, 2 fades out and closes. In phase 0, frame_
      // reads 1, 2, 3, 4; at 4 it resets to 0, so phase 2 counts from 0 again and Pop happens when
      // it reaches 4.
      if (processStep_ == 0) {
        frame_++;
        if (frame_ > 3) {
          frame_ = 0;
          processStep_ = 1;
        }
      } else if (processStep_ == 1) {
        // タッチを待つ
        if (canvas_.CheckKeyPulse(1048576)) {
          processStep_ = 2;
        }
      } else if (processStep_ == 2) {
        frame_++;
        if (frame_ > 3) {
          return Pop();
        }
      }
      return true;
    }
    void DrawTrainSetApply(Graphics g) {
      AppData.SetOffsetPosCenter(g, 225, 48);
      int w, h;
      int y = 0;
      int alpha = 255;
      if (processStep_ == 0) {
        // During fade-in the box slides from 10 px above its place down to 0 while alpha rises
        // from 0 to 255; fade-out continues 10 px further down and back to 0 alpha.
        y = Graph.Easing(-10, 0, 3, frame_, -100);
        alpha = Graph.Easing(0, 255, 3, frame_, -100);
      } else if (processStep_ == 2) {
        y = Graph.Easing(0, 10, 3, frame_, -100);
        alpha = Graph.Easing(255, 0, 3, frame_, -100);
      }
      g.SetRenderMode(1, alpha);
      ext.util.Lib.FillBox(g, 0, y, 225, 48, new int[]{
				MyFormBase.Color(130,154,255,255),
				AppData.ColorWhite,
				MyFormBase.Color(48,97,199,255)
			});

      // 現在の編成
      Map map = apdat_.maps_[0];
      // The floor text is always formatted against the first map, using "B" and "F" as its
      // markers.
      string floorStr = apdat_.MakeFloorStr(map, trainSet_.floor_, "B", "F");
      // platformNo_ is zero-based, so it is shown plus one.
      string platformStr = (trainSet_.platformNo_ + 1) + "";
      g.SetColor(AppData.ColorWhite);
      // A platform number of -1 gets one line centred at y+24 in place of the two-line platform
      // message.
      if (trainSet_.platformNo_ == -1) {
        g.DrawStringBold("未配置の車両の編成が完了しました。", 225 / 2, y + 24, AppData.ColorBlack, 34);
      } else {
        // Floor and platform are joined by a tab into one argument to fill <0> and <1>, the same
        // form used for two-placeholder texts later in this file.
        g.DrawStringBold(LT("<0> <1>番線の編成が完了しました", floorStr + "\t" + platformStr), 225 / 2, y + 8, AppData.ColorBlack, 2);
        g.DrawStringBold("次の発車から反映されます。", 225 / 2, y + 26, AppData.ColorBlack, 2);
      }
      g.SetRenderMode();
      surface.GameView.AddTouch(2);
    }

    public static SubForm CreateMessageBox(string text) {
      return new SubForm(TYPE_MESSAGE_BOX) { text_ = text };
    }
    void InitMessageBox() {
      // The text is translated first and then split on both "<br>" and newline, so a translated
      // string may use either as a line break.
      textAry_ = LT(text_).Replace("<br>", "\n").Split('\n');
      processStep_ = 0;
    }
    /// <summary>
    /// Same three-phase fade-in, tap and fade-out cycle as the train-set notice.
    /// </summary>
    bool UpdateMessageBox() {
      if (processStep_ == 0) {
        frame_++;
        if (frame_ > 3) {
          frame_ = 0;
          processStep_ = 1;
        }
      } else if (processStep_ == 1) {
        // タッチを待つ
        if (canvas_.CheckKeyPulse(1048576)) {
          processStep_ = 2;
        }
      } else if (processStep_ == 2) {
        frame_++;
        if (frame_ > 3) {
          return Pop();
        }
      }
      return true;
    }
    void DrawMessageBox(Graphics g) {
      AppData.SetOffsetPosCenter(g, 225, 48);
      int w, h;
      int x = 0;
      int y = 0;
      int alpha = 255;
      if (processStep_ == 0) {
        y = Graph.Easing(-10, 0, 3, frame_, -100);
        alpha = Graph.Easing(0, 255, 3, frame_, -100);
      } else if (processStep_ == 2) {
        y = Graph.Easing(0, 10, 3, frame_, -100);
        alpha = Graph.Easing(255, 0, 3, frame_, -100);
      }
      g.SetRenderMode(1, alpha);
      ext.util.Lib.FillBox(g, 0, y, 225, 48, new int[]{
				MyFormBase.Color(130,154,255,255),
				AppData.ColorWhite,
				MyFormBase.Color(48,97,199,255)
			});

      g.SetColor(AppData.ColorWhite);
      int count = textAry_.Length;
      for (int i = 0; i < count; i++) {
        // Lines are 15 px apart and the block is shifted up 7 px per extra line to stay near y+24:
        // one line sits at y+24, and three lines sit at y+10, y+25 and y+40.
        g.DrawStringBold(LF("10, , +1"), textAry_[i], 225 / 2, y + 24 - 7 * (count - 1) + i * 15, AppData.ColorBlack, 34);
      }
      g.SetRenderMode();
      surface.GameView.AddTouch(2);
    }

    // ショップ選択
    void InitShopSelect() {
      apdat_.ExecEvent(111);
    }
    bool UpdateShopSelect() {
      // select_ 0 is the first shop and 1 the second. The first stays locked until event 207 has
      // run; tapping it then runs event 13 instead. Pop comes before Push, so the shop screen
      // replaces this one.
      if (canvas_.CheckKeyPulse(1048576)) {
        if (select_ == 0) {
          if (!apdat_.IsExecutedEvent(207)) {
            apdat_.ExecEvent(13);
            return true;
          }
          Pop();
          return Push(new SubForm(16));
        } else if (select_ == 1) {
          Pop();
          return Push(new SubForm(17));
        }
      }
      if (apdat_.IsPushSoftLabel(3)) {
        return Pop();
      }
      return true;
    }
    void DrawShopSelect(Graphics g) {
      DrawWindow(g, "ショップへいく", 1);
      int x = 13;
      int y = 35;
      int w, h;
      for (int i = 0; i < 2; i++) {
        // The two tiles sit side by side with a 4 px gap.
        int offsetX = x + i * (SHOP_SELECT_MENU_SIZE + 4);
        int offsetY = y;
        // A locked tile shows only the "？？？？" box, with no icon or character, but its touch area
        // is still registered below.
        if (i == 0 && !apdat_.IsExecutedEvent(207)) {
          // まだ開放されていないショップ
          ext.util.Lib.DrawTextBox(g, "？？？？", AppData.ColorWhite, offsetX, offsetY, SHOP_SELECT_MENU_SIZE, SHOP_SELECT_MENU_SIZE, new int[]{
            Color(135,135,135,255),
            Color(255,255,255,255),
            Color(139,138,146,255)
          });
        } else {
          ext.util.Lib.FillGradationRect3(g, offsetX, offsetY, SHOP_SELECT_MENU_SIZE, SHOP_SELECT_MENU_SIZE,
            Color(135,135,135,255),
            Color(255,255,255,255),
            SHOP_SELECT_GRADE_COLORS[i][0],
            SHOP_SELECT_GRADE_COLORS[i][1]
          );
          g.SetColor(AppData.ColorWhite);
          g.DrawStringBold(SHOP_SELECT_MENU_NAMES[i], offsetX + 50, offsetY + 11, AppData.ColorBlack, 2);
          if (i == 0) {
            DrawItemIcon(g, apdat_.itemData_[0], offsetX + 35, offsetY + 35, false, false, false, false);
          } else if (i == 1) {
            DrawCoinOnStand(g, offsetX + 50, offsetY + 51);
          }
          // The character moves 69 px right on the second tile and gets a different pose and
          // character id.
          apdat_.DrawHuman(g, offsetX + 15 + i * 69, offsetY + 97, 1 + i, loopCounter_, SHOP_SELECT_CHARAS[i]);
        }
        // The tile index is ORed into the touch code, so the list code can tell which tile was
        // touched.
        surface.GameView.AddTouch(g, 3, offsetX, offsetY, SHOP_SELECT_MENU_SIZE, SHOP_SELECT_MENU_SIZE, 131072 | i);
      }
      // Only one sale banner is shown; the item-shop sale is checked first.
      if (apdat_.IsCostSale(1)) {
        DrawSaleBox(g, "アイテムショップでセール中！", 4, winH_ + 1);
      } else if (apdat_.IsCostSale(3)) {
        DrawSaleBox(g, "コインショップでセール中！", 4, winH_ + 1);
      }
    }

    // 乗車番線選択
    void InitPlatformSelect() {
      ary1_ = new Vector();
      // Platforms whose Route is -1 are left out of the list.
      foreach (game.Platform pf in apdat_.map_.platforms_) {
        if (pf.Route == -1) continue;
        ary1_.Add(pf);
      }
      // trainSets runs parallel to ary1_ and holds the train set found for each listed platform
      // number; array1_ is built from it for the row renderer.
      game.TrainSet[] trainSets = new game.TrainSet[ary1_.Size()];
      for (int i = 0; i < trainSets.Length; i++) {
        game.Platform pf = ary1_.ElementAt(i) as game.Platform;
        trainSets[i] = game.TrainManager.GetInstance().SearchTrainSet(pf.platformNo_);
      }
      array1_ = MakeTrainSetUpperUnderAffinities(trainSets);
      int count = ary1_.Size();
      scrollList_ = new ScrollList(1, 3, count, count, 60, 1, 131072, 0, true).
        SetElementSize(220, 60).SetScrollBarOffset(2).SetListAreaHeightMax(199);
      // Replaces any earlier row-render handler rather than adding to it.
      ScrollListElementRender = DrawTrainPlaceListBoxRender;
      apdat_.ExecEvent(110);  // セリフ・・・
    }
    bool UpdatePlatformSelect() {
      scrollList_.Update(true);

      if (canvas_.CheckKeyPulse(1048576)) {
        game.Platform pf = ary1_.ElementAt(select_) as game.Platform;
        // Closes and hands the chosen platform number back through Pop.
        return Pop(pf.platformNo_);
      }
      if (apdat_.IsPushSoftLabel(3)) {
        return Pop();
      }

      return true;
    }
    void DrawPlatformSelect(Graphics g) {
      int x = 0;
      int y = 0;

      DrawWindow(g, "番線の選択", 0);
      x = 5; y = 29;
      DrawScrollList(g, x, y);
      // 吹き出し
      x = 18; y = 242;
      apdat_.DrawFukidashi(g, "何番線に設定しましょう",
        Color(117,116,116,255),
        x, y, 202, 19, 158, 34, false,0);
      // キャラ
      apdat_.DrawChara(g, x + 166, y + 41, 39, loopCounter_, 28, 100);
    }

    // ランキングボーナス
    public static SubForm CreateRankingBonus(int rank, data.RankingData rankingData) {
    	return new SubForm(TYPE_RANKING_BONUS) { value1_ = rank, ranking_ = rankingData };
    }
    void InitRankingBonus() {
    	// Without ranking data the screen closes at once and doubleArray_ is never built, so
    	// Update and Draw must not run after this.
    	if (ranking_ == null) {
    		Pop();
    		return;
    	}
    	// value2_ is the base pose passed to the background characters; it switches to 42 once
    	// every reward row is shown.
    	value2_ = 37;
    	// Each row is {type, amount}: 2 adds coins, 0 adds money from prize_, 3 adds points, and 1
    	// treats the amount as an item index and adds one unit of that item.
    	doubleArray_ = new int[][]{
      		new int[]{ 2, ranking_.coin_ },
					new int[]{ 0, ranking_.prize_ },
					new int[]{ 3, ranking_.point_ },
					new int[]{ 1, ranking_.items_[0] },
					new int[]{ 1, ranking_.items_[1] },
					new int[]{ 1, ranking_.items_[2] }
				};
    	jingle_ = 7;
    }
    bool UpdateRankingBonus() {
    	// Rows start 5 frames apart; with six rows the screen is complete at (6+1)*5+10 = 45
    	// frames.
    	int maxFrame = (doubleArray_.Length + 1)* 5 + 10;
    	frame_++; 
    	// frame_ is held at the maximum. The pose switch and the loopCounter_ reset happen only on
    	// the first frame it is reached, and taps are ignored before that point.
    	if (frame_ >= maxFrame) {
				frame_ = maxFrame;
				if (value2_ != 42) {
					value2_ = 42;
					loopCounter_ = 0;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					// Rewards are granted only when the player dismisses the screen, never while
					// they animate in.
					foreach (int[] IDs in doubleArray_) {
						int type = IDs[0];
						int n = IDs[1];
						if (type == 2) {
							apdat_.AddCoin(n);
						} else if (type == 0) {
							apdat_.AddMoney(n);
						} else if (type == 3) {
							apdat_.AddPoint(n);
						} else if (type == 1) {
							data.ItemData id = apdat_.itemData_[n];
							id.AddStock(1);
						}
					}
					data.MapData mapData = apdat_.map_.GetMapData();
					// Only first place (value1_ == 1) grants the map's bonus car, and
					// rankingBonusGotten_ limits that to once per map; a car already past state 0
					// keeps its state, but the acquisition screen is still pushed.
					if (value1_ == 1 && mapData.rankingBonusGotten_ == false) {
						// 金賞の場合
						mapData.rankingBonusGotten_ = true;
						data.CarModel carModel = apdat_.carModels_[mapData.rankingBonusCar_];
						if (carModel.state_ == 0) {
							carModel.ChangeState(1);
						}
						// 車両獲得を表示
						Push(SubForm.MakeGetEvent(3, mapData.rankingBonusCar_, 3, false));
					}
					return Pop();
				}
      }
    	return true;
    }
    void DrawRankingBonus(Graphics g) {
      AppData.SetOffsetPosCenter(g, 220, 227);
      ext.util.Lib.FillGradationRect3(g, 0, 0, 220, 227,
				Color(255,247,220,255),
				Color(99,85,45,255),
				Color(255,226,140,255),
				Color(189,155,53,255)
			);

   		int x, y, w, h;
      x = 9;
      y = -18;
      ext.util.Lib.FillBox(g, x, y, 216-14, 26, new int[]{
      	Color( 159,138,71,255 ),
				Color( 255,255,255,255 ),
				Color( 159,138,71,255 )
			});
			g.SetColor(AppData.ColorWhite);
			g.DrawString(LT("<0>位", value1_), x + 50, y + 7, 4);
			g.DrawString("ランクインボーナス", x + 116, y + 7, 2);
			
			// ボーナス
			g.PushFont(10);
			g.ClipRect(2, 11, 216, 202, true);
			for (int i = 0; i < doubleArray_.Length; i++) {
        // Row i lags i*5 frames and slides from 169 px right to 0 over 10 frames; row 2, for
        // example, starts at frame 10. The stamp appears once the row's own counter passes 11,
        // after its slide has finished.
        int fra = frame_ - i * 5;
        int ofsX = Graph.Easing(169, 0, 10, fra, 80);
        int x2 = 49 + ofsX;
        // Rows are 32 px apart, so six rows end at y 171, inside the clip from y 11 to 213.
        int y2 = 11 + i * 32;
        int[] IDs = doubleArray_[i];
        int type = IDs[0];
        int n = IDs[1];
				DrawRankingBonusBox(g, x2, y2, type, n);
				if (fra > 11) {
					apdat_.resCom_.DrawSeb(g, x2 - 47, y2+5, 124);
				}
			}
			g.PopClip();
			g.PopFont();
			
			// 背景キャラ
			apdat_.DrawChara(g, 14, 223, value2_ + 1, loopCounter_, 37, 100);
			apdat_.DrawChara(g, 33, 223, value2_ + 1, loopCounter_, 34, 100);
			apdat_.DrawChara(g, 186, 223, value2_ + 2, loopCounter_, 38, 100);
			apdat_.DrawChara(g, 205, 223, value2_ + 2, loopCounter_, 28, 100);
			// The closing line and the touch area appear only after every row is in place.
			if (value2_ == 42) {
				g.SetColor(AppData.ColorWhite);
				g.DrawString("来年もがんばりましょう", 110, 215 - 8, 2);
				surface.GameView.AddTouch(2);
			}
    }

    // 他の駅の売上
    void InitStationProfits() {
      // ここで売上順にソート
      ary1_ = new Vector();
      // Lists the ids of every map except the current one.
      foreach (data.MapData md in apdat_.mapList_) {
      	if (md.id_ == apdat_.map_.GetMapData().id_) continue;
        ary1_.Add(md.id_);
      }
      // b minus a sorts the maps by last profits, highest first.
      ary1_.List.Sort( (a,b)=> {
      	return apdat_.GetMapLastProfits((int)b) - apdat_.GetMapLastProfits((int)a);
      } );
      int count = ary1_.Size();
      scrollList_ = new ScrollList(1, 5, count, count, 44, 1, 131072, 0, true).
        SetElementSize(200, 44).SetListAreaHeightMax(190).SetScrollBarOffset(7);
      ScrollListElementRender = StationProfitsListRender;
    }
    bool UpdateStationProfits() {
      scrollList_.Update(true);
      if (apdat_.IsPushSoftLabel(3)) {
        return Pop();
      }
      return true;
    }
    void DrawStationProfits(Graphics g) {
      DrawWindow(g, "他の駅の売上", 1);
      DrawScrollList(g, 18, 29);
      // ふきだし
      g.PushFont( MyFormBase.Jp() ? 12 : 9 );
      g.SetColor(AppData.ColorBlack);
      g.DrawString("他の駅を開発すると売上UP!", winW_ / 2 + (MyFormBase.Jp()? 0 : -10), MyFormBase.Jp() ? 223 : 225, 2);
      g.PopFont();
      // キャラ
      g.ClipRect(203, 220, 25, 18, true);
      apdat_.DrawChara(g, 213, 246, 39, loopCounter_, 28, 100);
      g.PopClip();
    }

    // 季節イベントの選択
    void InitSeasonEventSelect() {
      ary1_ = new Vector();
      foreach (data.SeasonEventData sed in apdat_.seasonEventData_) {
        // Keeps only events whose month maps to the season stored in save_.ints[9]; the same value
        // picks the season header frame in Draw.
        if (apdat_.GetSeason(sed.month_ + 1) != apdat_.save_.ints[9]) continue;
        ary1_.Add(sed);
      }

      // array1_ holds one flag per event, and 0 means chosen for the season; every event starts
      // unchosen at 1. array2_ holds per-row animation counters, which start at the end value 5.
      array1_ = ext.util.Lib.CreateArray<int>(ary1_.Size(), 1);
      array2_ = ext.util.Lib.CreateArray<int>(ary1_.Size(), 5);
      // The auto-skip countdown starts at 20 and ticks down once every 20 loopCounter_ steps while
      // bool1_ is true; any tap clears bool1_ and stops it.
      value1_ = 20;
      bool1_ = true;

    }
    bool UpdateSeasonEventSelect() {
    	if (canvas_.CheckKeyPulse(1048576)) {
    		bool1_ = false;
    		data.SeasonEventData sed = ary1_.ElementAt(select_) as data.SeasonEventData;
    		// An undiscovered event (state_ 0) cannot be toggled, though the tap has already
    		// stopped the countdown.
    		if (sed.state_ == 0) {
    			return true;
    		}
    		if (array1_[select_] == 1) {
    			array1_[select_] = 0;
    		} else {
    			array1_[select_] = 1;
    		}
				// Restarting the row's counter plays its toggle animation; the loop below advances
				// it by one each frame and caps it at 5.
				array2_[select_] = 0;
    	} else if (canvas_.CheckKeyPulse(33554432)) {
    		// スキップ
				apdat_.ExecEvent(115);
				return Pop();
    	} else if (canvas_.CheckKeyPulse(67108864)) {
    		// 決定
    		game.SeasonEventManager sem = game.SeasonEventManager.GetInstance();
    		// The first pass only checks that the running total per currency is affordable, for
    		// example 100 and then 300 for two chosen events costing 100 and 200, so nothing is
    		// paid if any check fails. total is indexed by costType_, so cost types must be 0 to
    		// 2.
    		int[] total = new int[3];	// 通貨ごとの合計
    		for (int i = 0; i < array1_.Length; i++) {
    			if (array1_[i] != 0) continue;
    			data.SeasonEventData sed = ary1_.ElementAt(i) as data.SeasonEventData;
	        total[sed.costType_] += sem.GetCost(sed);
	        if (apdat_.CheckCost(total[sed.costType_], sed.costType_) == false) {
	          apdat_.ExecNotEnoughEvent(sed.costType_);
	          return true;
	        }
	      }
	      int count = 0;
    		// The second pass pays for and reserves each chosen event and counts them.
    		for (int i = 0; i < array1_.Length; i++) {
    			if (array1_[i] != 0) continue;
    			data.SeasonEventData sed = ary1_.ElementAt(i) as data.SeasonEventData;
	        apdat_.PayCost(sem.GetCost(sed), sed.costType_);
	        count++;
	    		game.SeasonEventManager.GetInstance().ReserveSeasonEvent(sed.id_);
	    	}
	      // Runs event 115 when nothing was chosen; otherwise runs event 102 with the count as
	      // text.
	      if (count == 0) {
	        apdat_.ExecEvent(115);	// 変化無しを実行
	      } else {
	        apdat_.ExecEvent(102, null, "" + count, -1);	// イベント予定を実行
	      }
	      return Pop();
    	}
			if (bool1_ && loopCounter_ % 20 == 0) {
				value1_--;
				// When the countdown runs out the screen closes without running event 115, unlike
				// the skip button.
				if (value1_ < 0) {
					return Pop();
				}
			}
			for (int i = 0; i < array2_.Length; i++) {
			  array2_[i]++;
			  if (array2_[i] > 5)  array2_[i] = 5;
			}
    	return true;
    }
    void DrawSeasonEventSelect(Graphics g) {
      DrawWindow(g, "季節イベント", 0);
      apdat_.resGame2_.DrawSeb(g, (winW_ - 178) / 2, 27, 17, apdat_.save_.ints[9]);
      
      // The description panel always shows the event under select_.
      data.SeasonEventData sed = ary1_.ElementAt(select_) as data.SeasonEventData;
      int w, h;
			int x = (winW_ - 206)/2;
			int y = 31;
			ext.util.Lib.FillBox(g, x, y, 206,63,  new int[]{
				MyFormBase.Color(119,119,119,255),
				MyFormBase.Color(255,255,255,192)
			 });
			 g.PushFont(10);
			 g.SetColor(97,97,97);
			 if (sed.state_ == 0) {
    			g.DrawString("まだ発見されていません…", x + 214 / 2, y + 31, 34);
    		} else {
					g.DrawString("説明", x + 214 / 2, y + (MyFormBase.Jp()? 6:3), 2);
					TextLayout.Draw(g, sed.explain_, x+(MyFormBase.Jp()? 0:25), y + (MyFormBase.Jp()? 16:8), 206+(MyFormBase.Jp()? 0:-50), 63 - (MyFormBase.Jp()? 16:6) , MyFormBase.Color(97,97, 97, 255), 4, 34);
			}
			g.PopFont();
			apdat_.DrawChara(g, x + (MyFormBase.Jp()? 198: 200), y + 61, 39, loopCounter_, 28, 100);
			

			x = (winW_ - 206)/2;
			y = 99;
			ext.util.Lib.FillBox(g, x, y, 206,116,  AppData.ColorWhite);
			for (int i = 0; i < ary1_.Size(); i++) {
				int x2 = x + 1;
				// Each event row is 38 px tall inside the 116 px list box.
				int y2 = y + 1 + i * 38;
				DrawSeasonEventSelectListBox(g, x2, y2, i);
			} 
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("合計 <0>つ実施", ext.util.Lib.Count(array1_, 0, 0, -1)), 15, 221);
			
			// The remaining seconds appear on the skip button only while the countdown runs.
			string skipText = bool1_ ? LT("スキップ(<0>)",value1_) : "スキップ";
			DrawButton2(g, skipText, 14, 242, 85, MyFormBase.Color(77,77,77,255), 5, 65561, TouchOption.Create().Margin(10,10,10,10));
			DrawButton2(g, "決定", 126, 242, 85, AppData.ColorBlack, 5, 65562, TouchOption.Create().Margin(10,10,10,10));
    }

    // 季節イベント実行
    public static SubForm CreateSeasonEvent(int seasonEventId, int charaId, int num, int specialCharaId) {
      // value1_ is the event id, value2_ the character, value3_ the rider count and value4_ the
      // extra character, or -1 for none.
      return new SubForm(TYPE_SEASON_EVENT) { value1_ = seasonEventId, value2_ = charaId, value3_ = num, value4_ = specialCharaId};
    }
    void InitSeasonEvent() {
      // This screen loads its own image resources into resEvent_.
      resEvent_ = new ResourceManager("img.inf","seb.inf", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
      resEvent_.Load( RecordStore.ReadRecord(1,1), 3);
      jingle_ =9;
      data.SeasonEventData sed = apdat_.seasonEventData_[value1_];
      // When no character is given, character 11 is used.
      if (value2_ == -1) {
        value2_ = 11;
      }
      data.Character cd = apdat_.characters_[value2_];

      // textLay_ types the first line character by character, while text_ holds the second line.
      textLay_ = new TextLayout();
      textLay_.SetSize(204f, 22f);
      textLay_.SetSpeed(400);
      textLay_.SetFontSize( MyFormBase.Jp() ? 12 : 10);
      textLay_.SetAnchor(34);
      textLay_.SetText(LT("<0>開催のおかげで…", sed.name_));
      text_ = LT("<0>が<1>人ご乗車！", cd.name_ + "\t" + value3_);
      processStep_ = 0;
    }
    bool UpdateSeasonEvent() {
      int count = 1;
      // Holding the key runs up to four steps per frame, which speeds up both the typing and the
      // waits; the loop stops once a step returns true.
      if (canvas_.CheckKeyState(1048576)) {
        count  = 4;
      }
      for (int i = 0; i < count; i++) {
        if (_UpdateSeasonEvent()) {
          return true;
        }
      }
      return true;
    }

    /// <summary>
    /// Returns false to keep going and true when the screen closes. Each phase waits for the text
    /// to finish typing, then 30 steps on frame_ and 40 more on frame2_, and only then accepts a
    /// tap.
    /// </summary>
    bool _UpdateSeasonEvent() {
      loopCounter2_++;
      apdat_.resCom_.seb[47].Frame();
      TextLayout tl = textLay_;
      if (processStep_ == 0) {
        tl.Frame();
        if (!tl.IsEnd()) {
          return false;
        }
        // With the post-increment, the check first passes on the 31st call, and frame_ keeps that
        // value afterwards.
        if (frame_++ < 30) {
          return false;
        }
        if (frame2_++ < 40) {
          return false;
        }
        // Without an extra character, the tap after the waits closes the screen.
        if (value4_ == -1) {
          if (canvas_.CheckKeyPulse(1048576)) {
            return Pop();
          }
          return false;
        }
        if (canvas_.CheckKeyPulse(1048576)) {
          // Shows the extra character: counters and layout are reset, the second message is set,
          // and phase 1 starts.
          data.Character cd = apdat_.characters_[value4_];
          frame_ = 0;
          frame2_ = 0;
          tl.Reset();
          tl.SetText("なんとさらに…");
          text_ = LT("<0>が乗っていました！", cd.name_);
          processStep_++;
        }
      } else if (processStep_ == 1) {
        // frame3_ counts every step spent in phase 1, including the waits.
        frame3_++;
        tl.Frame();
        if (!tl.IsEnd()) {
          return false;
        }
        if (frame_++ < 30) {
          return false;
        }
        if (frame2_++ < 40) {
          return false;
        }
        if (canvas_.CheckKeyPulse(1048576)) {
          // On close, an extra character whose state_ is still 0 triggers event 123.
          if (value4_ != -1) {
            data.Character cd = apdat_.characters_[value4_];
            if (cd.state_ == 0) {
              apdat_.ExecEvent(123);
            }
          }
          return Pop();
        }
      }
      return false;
    }
  }
}
