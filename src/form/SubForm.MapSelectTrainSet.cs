/*
 * Drives four related screens of a sub-form: the regional map picker, the start/continue/restart
 * menu for one map, the list of 30 train set slots, and the car-by-car editor for one train set.
 * Each screen has an Init, an Update and usually a Draw method, and they share the form's generic
 * fields (select_, value1_ to value3_, ary1_, ary2_, ary4_, array1_, scrollList_). A child dialog
 * or form is stored in dialog_ or billingForm_ and pushed. The next Update call takes it, clears
 * the field and acts on its result_, so each child result is handled once. Update methods return
 * true to stay on the current screen, or return the result of Push/Pop when the screen changes.
 */
namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		/// <summary>
		/// Prepares the map picker. It fills in a station name where none is stored and seeds
		/// sysGame ints[11] (shown as population) from the map data when it is zero; for the
		/// currently loaded map it instead takes the value from the save's ints[18]. It then picks
		/// one random resident text per map into ary1_, in mapList_ order, so ary1_[select_] always
		/// matches mapList_[select_].
		/// </summary>
		void InitMapSelect()
		{
			pagesNum_ = apdat_.mapList_.Length;
			ary1_ = new java.util.Vector();
			foreach (data.MapData mapData in apdat_.mapList_) {
				if (apdat_.GetStationName(mapData.id_).Equals(string.Empty)) {
					apdat_.SetStationName(mapData.id_, mapData.stationName_);
				}
				// The ints array is written directly, so the seeded population goes into the
				// property held by apdat_ rather than a local copy.
				int[] sysGame = apdat_.GetSysGame(mapData.id_).ints;
				if (sysGame[11] == 0) {
					sysGame[11] = mapData.population_;
				} else if (apdat_.save_ != null && mapData.id_ == apdat_.map_.GetMapData().id_) {
					sysGame[11] = apdat_.save_.ints[18];
				}
				int saveEventPhase;
				// The text filter gets phase -1 for a map with no save, otherwise the stored phase
				// plus one (for example, stored 2 gives 3).
				if (!apdat_.SaveDataExists(mapData.id_)) {
					saveEventPhase = -1;
				} else { 
					kairo.unity.util.Property stateData = apdat_.GetSysGame(mapData.id_);
					saveEventPhase = stateData.ints[2] + 1;
				}
				java.util.Vector<data.MapTextData> vector = apdat_.MakeMapTextVector(mapData.mapTexts_, saveEventPhase);
				((java.util.Vector<object>) ary1_).Add(ext.util.Lib.RandomElement<data.MapTextData>(vector));
			}
			textLay_ = new kairo.unity.ui.TextLayout();
			textLay_.SetSize(Jp() ? 220 : 206, 29);
			textLay_.SetFontSize(10);
			textLay_.SetAnchor(34);
			textLay_.SetColor(main.AppData.ColorBlack);
			textLay_.SetLineSpace(3);
			textLay_.SetSpeed(Jp() ? 1000 : 1500);
			// Starts on the first map's text, so at least one map must be in mapList_.
			textLay_.SetText(((data.MapTextData) ((java.util.Vector<object>) ary1_).FirstElement()).text_);
			// value1_ here is only the index of the debug text browser, not a map id.
			value1_ = 0;
		}
		private bool UpdateMapSelect()
		{
			// The only dialog this screen opens is the "keep playing the same map" question, and a
			// yes (result 1) closes the picker.
			if (dialog_ != null) {
				SubForm dialog = dialog_;
				dialog_ = null;
				if (dialog.result_ == 1) {
					return Pop();
				}
			}
			apdat_.resCom_.seb[65].Frame();
			textLay_.Frame();
			
			int mapsNum = apdat_.mapList_.Length;
			// scrollNum is the number of start positions for the three-box window. With 5 maps it
			// is 3 (starts 0 to 2). Moving down from scroll 2 and select 2 gives select 3 with
			// scroll clamped back to 2, so the window stays put. Moving down from select 4 wraps
			// both values to 0. Moving up past 0 wraps to the last map with the window at its end.
			int scrollNum = mapsNum - 3 + 1;
			if (canvas_.CheckKeyRepeat(262144)) {
				scrollValue_++;
				select_++;
				if (scrollValue_ >= scrollNum) {
					if (select_ >= mapsNum) {
						scrollValue_ = 0;
						select_ = 0;
					} else {
						scrollValue_ = scrollNum - 1;
					}
				}
			} else if (canvas_.CheckKeyRepeat(65536)) {
				scrollValue_--;
				select_--;
				if (scrollValue_ < 0 ) {
					if (select_ < 0) {
						scrollValue_ = scrollNum - 1;
						select_ = mapsNum - 1;
					} else {
						scrollValue_ = 0;
					}
				}
			}
			// The text restarts only when the selection really changed, so the typing animation is
			// not reset every frame.
			if (select_ != oldSelect_) {
				textLay_.SetText(((data.MapTextData) ((java.util.Vector<object>) ary1_).ElementAt(select_)).text_);
				textLay_.Reset();
			}
			oldSelect_ = select_;
			
			// On confirm, a locked map only runs event 17. The map already loaded asks before
			// continuing. Otherwise a menu of codes is built for UpdateMapSelectMenu: with a save,
			// [2 or 3, 1, 4], where 3 (paid restart) is used when restartCostBilling_ is not -1.
			// Without a save, [0, 4] when bool2_ is set, else [5, 4].
			if (canvas_.CheckKeyPulse(1048576)) {
				data.MapData mapData = apdat_.mapList_[select_];
				game.Map map = apdat_.map_;
				if (!mapData.IsOpen()) {
					apdat_.ExecEvent(17);
					return true;
				}
				if (map != null && map.dataId_ == mapData.id_) {
					dialog_ = MakeDialog("同じマップを\n引き続きプレイしますか?", ButtonHaiIIe, 0, "確認");
					return base.Push(dialog_);
				}
				int[] selectMenu;
				if (apdat_.SaveDataExists(select_)) {
					int renewMenuType = 2;
					if (mapData.restartCostBilling_ != -1) {
						renewMenuType = 3;
					}
					selectMenu = new int[] { renewMenuType, 1, 4 };
				} else {
					if (bool2_) {
						selectMenu = new int[] { 0, 4 };
					} else {
						selectMenu = new int[] { 5, 4 };
					}
				}
				return base.Push(CreateMapSelectMenu(mapData.id_, selectMenu, bool1_, bool2_));
			} else if (canvas_.CheckKeyPulse(33554432)) {
				apdat_.ShowStationNameInputPanel(select_);
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			} 
			// デバッグ操作
			if (kairo.common.cfg.Config.DEBUG) {
				int len = apdat_.mapTextData_.Length;
				if (canvas_.CheckKeyRepeat(268435456)) {
					value1_ = (value1_ + 1) % len;
					textLay_.SetText(apdat_.mapTextData_[value1_].text_);
				} else if (canvas_.CheckKeyRepeat(134217728)) {
					value1_ = (value1_ - 1 + len) % len;
					textLay_.SetText(apdat_.mapTextData_[value1_].text_);
				}
			}
			
			return true;
		}
		/// <summary>
		/// Draws the picker: a header with position "n/pagesNum_", a station-name bar with a rename
		/// button, name and population, a strip of three map boxes, and the resident comment with
		/// its speaker.
		/// </summary>
		private void DrawMapSelect(kairo.unity.ui.Graphics g)
		{
			DrawWindow(g, LT("地域のマップ") + " " + (select_ + 1) + "/" + pagesNum_, 0);
			int x1 = 5;
			int y1 = 28;
			int x2 = 226;
			int y2 = 48;
			ext.util.Lib.FillBox(g, x1, y1, x2, y2, new int[]{(Color(191, 235, 255, 255)), (Color(78, 147, 181, 255))});
			int x3 = x1 + 3;
			int y3 = y1 + 3;
			ext.util.Lib.FillBox(g, x3, y3, 220, 20, new int[]{(Color(53, 74, 87, 255)), (Color(235, 249, 255, 255))});
			data.MapData mapData = apdat_.mapList_[select_];
			g.SetColor(main.AppData.ColorBlack);
			g.DrawString("駅名", x3 + 19, y3 + 4);
			g.DrawString(apdat_.GetStationName(select_), x3 + 112, (y3 + 4), 2);
			apdat_.resCom_.DrawSeb(g, x3 + 174, y3 + 2, 61);
			
			surface.GameView.AddTouch(g, 5, x3 + 174, y3 + 2, 28, 16, 65561, kairo.unity.surface.TouchOption.Create().Margin(20, 20, 10, 20));
			g.SetColor(main.AppData.ColorWhite);
			g.DrawString(LF(", -15"), mapData.name_, x1 + 70, y1 + 29, 2);
			g.DrawString(LF(", -25"), "人口", x1 + 127, y1 + 29);
			g.DrawString(LF(", +5"), LT("<0>人", Comma(apdat_.GetSysGame(mapData.id_).ints[11])), x1 + 157, y1 + 29);
			g.PushClip(x1 + 207, y1 + 25, 14, 22);
			apdat_.DrawChara(g, (x1 + 213), (y1 + 52), 39, loopCounter_, 28, (73 + 27));
			g.PopClip();
			g.PushFont(10);
			x1 = 2;
			y1 = 78;
			g.SetColor(57, 108, 135);
			g.DrawLine(x1, y1 + 1, x1 + 232, y1 + 1, 1);
			ext.util.Lib.FillGradationRectV(g, x1, y1 + 1, 232, 56, (Color(117, 162, 185, 255)), (Color(80, 149, 185, 255)), 3);
			ext.util.Lib.FillBox(g, x1, y1 + 57, 232, 3, (Color(45, 169, 106, 255)));
			ext.util.Lib.FillBox(g, x1, y1 + 60, 232, 24, (Color(129, 90, 38, 255)));
			g.SetColor(57, 108, 135);
			g.DrawLine(x1, y1 + 86 - 1, x1 + 232, y1 + 86 - 1, 1);
			// Boxes start at x 27, 88 and 149 (2 + 25 + i * 61) and show maps scrollValue_ to
			// scrollValue_ + 2.
			for (int i = 0; i < 3; i++) {
				int boxX = x1 + 25 + i * 61;
				int boxY = y1;
				int index = scrollValue_ + i;
				DrawMapSelectBox(g, boxX, boxY, index);
			}
			DrawArrowLR(g, y1 + 43, 200, 86, 32, 16, 18, 0);
			x1 = 5;
			y1 = 165;
			data.MapTextData textData;
			// In debug builds, the speaker and portrait follow the debug text index rather than
			// the selected map's random text.
			if (kairo.common.cfg.Config.DEBUG) {
				textData = apdat_.mapTextData_[value1_];
			} else {
				textData = (((java.util.Vector<object>) ary1_).ElementAt(select_) as data.MapTextData);
			}
			ext.util.Lib.FillBox(g, x1, y1, 226, 48, new int[]{(Color(191, 235, 255, 255)), (Color(78, 147, 181, 255))});
			int x4 = x1 + 3;
			int y4 = y1 - 1;
			
			apdat_.DrawFukidashi(g, x4, y4, 220, 34, 201, 34);
			
			
			textLay_.Draw(g, x4 + (Jp() ? 0 : 3), y4 + 2);
			if (kairo.common.cfg.Config.DEBUG) {
				// The two debug arrows shift by one pixel every 10 frames, because (loopCounter_ /
				// 10) % 2 alternates 0 and 1.
				surface.GameView.AddTouch(g, 25, 10 - (loopCounter_ / 10) % 2 * 1, y4 + 58, apdat_.resCom_.seb[8], 3, 27, kairo.unity.surface.TouchOption.Create().Margin(30, 10, 20, 20));
				surface.GameView.AddTouch(g, 25, 225 + (loopCounter_ / 10) % 2 * 1, y4 + 58, apdat_.resCom_.seb[8], 1, 28, kairo.unity.surface.TouchOption.Create().Margin(10, 20, 20, 20));
				
				g.SetColor(main.AppData.ColorBlack);
				g.DrawString((value1_ + "/" + (apdat_.mapTextData_.Length - 1)), x1 + 20, y4 + 57);
			}
			
			apdat_.DrawHumanImg(g, (x1 + 212), (y1 + 50), 2, loopCounter_, textData.charaImg_, (73 + 27), -1);
			g.SetColor(main.AppData.ColorWhite);
			g.DrawString("住民の声", x1 + 113 - 3, y1 + 35, 4);
			g.DrawString(textData.name_, x1 + 113 + 3, y1 + 35);
			g.PopFont();
			DrawButton(g, "決定", x1 + 66, y1 + 49, 94, 0, 0, null);
			surface.GameView.AddTouch(g, 3, x1 + 66, y1 + 49, 94, 24, 65556); 
			ext.util.Lib.DrawTextBox(g, "ﾏｯﾌﾟﾎﾞｰﾅｽ 条件:年間ﾗﾝｸ1位", main.AppData.ColorWhite, 1, 241, 234, 21, new int[]{(main.AppData.ColorWhite), (Color(207, 138, 57, 255))});
			DrawCarIcon(g, 2, 237, mapData.rankingBonusCar_);
		}
		
		/// <summary>
		/// Builds the type 22 menu form. value1_ carries the map id, menus holds the codes built by
		/// UpdateMapSelect, and the two flags are passed on to CreateMapLoad.
		/// </summary>
		public static SubForm CreateMapSelectMenu(int mapDataId, int[] menus, bool save, bool firstGame)
		{
			return new SubForm(22) {value1_ = mapDataId, selectMenuList_ = menus, bool1_ = save, bool2_ = firstGame};
		}
		
		/// <summary>
		/// With three or more entries (the save menu), the cursor starts on index 1, which is the
		/// continue entry. If a paid-restart entry is present, a BillingForm(6) is pushed once on
		/// entry.
		/// </summary>
		void InitMapSelectMenu()
		{
			if (selectMenuList_.Length >= 3) {
				select_ = 1;
			}
			foreach (int i in selectMenuList_) {
				if (i == 3) {
					base.Push(new system.form.BillingForm(6));
					break;
				}
			}
		}
		
		/// <summary>
		/// Handles a finished purchase first. A type 3 billing form that was bought resets sysGame
		/// ints[1] to -1, saves, clears all sub-forms and loads the map afresh. The restart dialogs
		/// follow: the free one (DLGID_RENEW) reloads directly, and the paid one starts billing or
		/// a coin payment depending on APPLI_TYPE.
		/// </summary>
		bool UpdateMapSelectMenu ()
		{
			if (billingForm_ != null) {
				system.form.BillingForm _billingForm = billingForm_;
				billingForm_ = null;
				if (_billingForm.type_ == 3 && _billingForm.purchased_) {
					apdat_.GetSysGame(value1_).ints[1] = -1;
					apdat_.SaveSystem();
					apdat_.PopAllSubForms();
					return base.Push(CreateMapLoad(value1_, bool1_, true, bool2_));
				}
			}			

			if (dialog_ != null) {
				SubForm dialog = dialog_;
				dialog_ = null;
				if (dialog.dialogId_ == DLGID_RENEW) {
					if (dialog.result_ == 1) {
						apdat_.PopAllSubForms();
						return base.Push(CreateMapLoad(value1_, bool1_, true, bool2_));
					}
				} else if (dialog.dialogId_ == DLGID_RENEW_PAY) {
					if (dialog.result_ == 1) {
						if (kairo.common.cfg.Config.APPLI_TYPE == 2) {
							system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
							billingForm_ = new system.form.BillingForm(3);
							billingForm_.item_ = billing.GetItem(apdat_.GetMapRestartBillingItemId(value1_));
							return base.formMan_.Push(billingForm_); 
						} else if (kairo.common.cfg.Config.APPLI_TYPE == 3) {
							data.MapData mapData = apdat_.mapList_[value1_];
							// The coin payment reports through a callback. It does nothing when
							// unpaid, and when paid it repeats the same reset-save-reload sequence
							// as the billing path. The Push result inside the callback is
							// discarded.
							apdat_.PayCost(mapData.restartCostCoin_, 2, delegate (bool paid) {
								if (!paid) {
									return;
								}
								apdat_.GetSysGame(value1_).ints[1] = -1;
								apdat_.SaveSystem();
								apdat_.PopAllSubForms();
								base.Push(CreateMapLoad(value1_, bool1_, true, bool2_));
							});
						}
					}
				}
			}
			
			// The cursor wraps cyclically. With 3 entries, stepping back from 0 gives (0 - 1 + 3)
			// % 3 = 2.
			if (canvas_.CheckKeyRepeat(262144)) {
				select_ = (select_ + 1) % selectMenuList_.Length;
			} else if (canvas_.CheckKeyRepeat(65536)) {
				select_ = (select_ - 1 + selectMenuList_.Length) % selectMenuList_.Length;
			} 
			// Menu codes are 0 and 5 to start, 1 to continue, 2 for a free restart and 3 for a
			// paid restart, both of which confirm first, and 4 to rename the station. The third
			// CreateMapLoad argument is true for a fresh start and false only for continue.
			// Renaming keeps the menu open.
			if (canvas_.CheckKeyPulse(1048576)) {
				int menu = selectMenuList_[select_];
				if (menu == 0) {
					// このマップを開始する
					apdat_.PopAllSubForms();
					return base.Push(CreateMapLoad(value1_, bool1_, true, bool2_));
				}
				if (menu == 1) {
					// 続ける
					apdat_.PopAllSubForms();
					return base.Push(CreateMapLoad(value1_, bool1_, false, bool2_));
				}
				if (menu == 2) {
					// 最初から遊ぶ
					dialog_ = MakeDialog(LT("<0>を最初から\nつくり直します", apdat_.GetStationName(value1_)), SubForm.ButtonHaiIIe, 0, "メッセージ");
					dialog_.dialogId_ = DLGID_RENEW;
					return base.Push(dialog_);
				}
				if (menu == 3) {
					// 最初から遊ぶ
					dialog_ = MakeDialog(LT("<0>を最初から\nつくり直します", apdat_.GetStationName(value1_)), SubForm.ButtonHaiIIe, 0, "メッセージ");
					dialog_.dialogId_ = DLGID_RENEW_PAY;
					return base.Push(dialog_);
				}
				if (menu == 4) {
					apdat_.ShowStationNameInputPanel(value1_);
				} else if (menu == 5) {
					apdat_.PopAllSubForms();
					return base.Push(CreateMapLoad(value1_, bool1_, true, bool2_));
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}

			return true;
		}
		
		/// <summary>
		/// Lays the entries out centered in a row of 80-pixel tiles. With fewer than 3 entries, a
		/// 14-pixel gap is added: 2 entries give step 94 and width 2 * 94 - 14 = 174, and 3 entries
		/// give step 80 and width 240.
		/// </summary>
		void DrawMapSelectMenu(kairo.unity.ui.Graphics g)
		{
			main.AppData.SetOffsetPosCenter(g, winW_, 80);
			g.PushFont(10);
			int x, y;
			int selectMenuLen = selectMenuList_.Length;
			int pad = selectMenuLen < 3 ? 14 : 0;
			int step = 80 + pad;
			int totalWidth = selectMenuLen * step - pad;
			x = (winW_ - totalWidth) / 2;
			y = 0;
			for (int i = 0; i < selectMenuLen; i++) {
				int x2 = x + i * step;
				int y2 = y;
				int menu = selectMenuList_[i];
				apdat_.resCom2_.DrawSeb(g, x2, y2, 63);
				string text = MapSelectMenuStrs[menu];
				// Codes 4 and 5 insert the station name into their label, and code 3 inserts the
				// price (billing or coin) that matches APPLI_TYPE.
				if (menu == 4 || menu == 5) {
					text = LT(text, apdat_.GetStationName(value1_));
				} else if (menu == 3) {
					if (kairo.common.cfg.Config.APPLI_TYPE == 2) {
						text = LT(text, apdat_.GetMapRestartBillingPrice(value1_));
					} else if (kairo.common.cfg.Config.APPLI_TYPE == 3) {
						text = LT(text, apdat_.GetMapRestartCoinPrice(value1_));
					}
				} else {
					text = LT(text).Replace("<br>", "\n");
				}
				string[] strArray = kairo.unity.util.StringUtil.Split(text.Replace("<br>", "\n"), "\n");
				// Each label line is 18 pixels tall (0x12). The start offset drops by 8 per extra
				// line (32, 24, 16) to keep one to three lines vertically centered.
				int yy = 32;
				switch (strArray.Length) {
				case 2:
					yy = 24;
					break;
				case 3:
					yy = 16;
					break;
				}
				int textHeight = (strArray.Length * 18) - 5;
				g.SetColor(main.AppData.ColorWhite);
				for (int j = 0; j < strArray.Length; j++) {
					ext.util.Extensions.DrawStringBoldStartsWithPictgraph(g, strArray[j], x2 + 40, y2 + yy + (j * 0x12), (Color(0x7c, 0x74, 0x41, 0xff)), 2);
				}
				// The first value of a character entry is -1 when the tile has no character. The
				// others are x and y offsets and an addition to the base 37. Only the selected
				// tile animates its character.
				int[] numArray = MapSelectMenuCharas[menu];
				if (numArray[0] != -1) {
					apdat_.DrawChara(g, (x2 + numArray[1]), (y2 + numArray[2]), 37 + numArray[3],
						i == select_ ? loopCounter_ : 0,
						numArray[0], 100);
				}
				// The selected tile gets a bobbing cursor, and the others are dimmed. Each tile's
				// touch code ORs its index into 131072.
				if (i == select_) {
					apdat_.resCom_.DrawSeb(g, x2 + 40, y2 + 9 + loopCounter_/10 % 2,
						0);
				} else {
					ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, x2, y2, 80, 80);
				}
				surface.GameView.AddTouch(g, 3, x2, y2, 80, 80, 131072 | i);
			}
			g.PopFont();
		}
		
		/// <summary>
		/// Prepares the slot list as a scroll list of 30 entries drawn by
		/// DrawTrainSetListBoxRender. array1_ holds the affinity data computed from the current
		/// slots.
		/// </summary>
		void InitTrainSetSelect()
		{
			array1_ = MakeTrainSetUpperUnderAffinities(game.TrainSetManager.GetInstance().trainSetSlots_);
			int slotsNum = 30;
			scrollList_ = new ext.util.ScrollList(1, 4, slotsNum, slotsNum, 60, 1, 
				131072, 0, true).SetElementSize(220, 60)
					.SetScrollBarOffset(2).SetListAreaHeightMax(199);
			ScrollListElementRender = DrawTrainSetListBoxRender;
			apdat_.ExecEvent(105);
		}
		
		/// <summary>
		/// A type 3 dialog result 0 opens the editor for the slot, and result 1 opens placement.
		/// The editor is kept in dialog_, so when it closes, the type_ 24 branch recomputes array1_
		/// for the changed sets.
		/// </summary>
		bool UpdateTrainSetSelect()
		{
			if (dialog_ != null) {
				SubForm subForm = dialog_;
				dialog_ = null;
				if (subForm.dialogType_ == 3) {
					if (subForm.result_ == 0 ) {
						dialog_ = CreateTrainSet(select_);
						return base.Push(dialog_);
					} else if (subForm.result_ == 1) {
						// 配置
						return base.Push(CreateTrainPlace(game.TrainManager.GetInstance().GetTrainSet(select_)));
					}
				} else if (subForm.type_ == 24) {
					array1_ = MakeTrainSetUpperUnderAffinities(game.TrainSetManager.GetInstance().trainSetSlots_);
				}
			}
			scrollList_.Update(true);
			if (canvas_.CheckKeyPulse(1048576)) {
				game.TrainManager tManager = game.TrainManager.GetInstance();
				game.TrainSet trainSet = tManager.GetTrainSet(select_);
				// An empty slot can start a new set only if it is slot 0 or the slot before it is
				// filled, so sets stay contiguous. Any other empty slot ignores confirm.
				if (trainSet == null) {
					if (select_ == 0 || tManager.GetTrainSet(select_ - 1) != null) {
						// 新規編成
						return base.Push(CreateTrainSet( select_));
					}
					return true;
				} else {
					dialog_ = MakeDialog(3, string.Empty, LT("編成を変える\t配置する"), 0, "確認", trainSet);
					return base.Push(dialog_);
				}
			}
			// Leaving is refused while fewer train sets are running than there are platforms with
			// a route assigned (Route != -1). A notice is shown instead.
			if (apdat_.IsPushSoftLabel(3)) {
				game.Map map = apdat_.maps_[0];
				int usedPlatformsNum = 0;
				foreach (game.Platform platform in map.platforms_) {
					if (platform.Route != -1) {
						usedPlatformsNum++;
					}
				}
				int runningNum = game.TrainManager.GetInstance().CountRunningTrainSets();
				if (runningNum < usedPlatformsNum) {
					return base.Push(MakeDialog(1, "電車がないホームがあります。\n車輌を配置してください。", "了解", 0, "確認", null));
				} else {
					return Pop();
				}
			}
			return true;
		}
		/// <summary>
		/// The header shows the total car stock against the fixed capacity of 30.
		/// </summary>
		void DrawTrainSetSelect(kairo.unity.ui.Graphics g)
		{
			DrawWindow(g, LT("車両の編成") + " " + game.TrainManager.GetInstance().CountTrainStock() + "/" + 30 + " " + LT("車両"), 0);
			int x = 6;
			int y = 29;
			DrawScrollList(g, x, y);
			DrawPlatformSetNumBox(g, 6, 241);
		}
		
		/// <summary>
		/// Builds the type 24 editor, with value1_ holding the slot index used by CreateTrainSet or
		/// GetTrainSet.
		/// </summary>
		public static SubForm CreateTrainSet(int depotIndex)
		{
			return new SubForm(24){value1_ = depotIndex};
		}
		
		/// <summary>
		/// Sets up the editor. value2_ is the map's car limit, and ary1_ is a working copy of the
		/// set's cars plus one placeholder car when below that limit. ary2_ holds the selectable
		/// models, skipping those with Check(1) or state 0. ary4_ logs changes so they can be
		/// undone.
		/// </summary>
		void InitTrainSet()
		{
			game.Map map = apdat_.maps_[0];
			value2_ = map.GetMapData().carNumMax_;
			value3_ = 0;
			game.TrainManager tManager = game.TrainManager.GetInstance();
			ary1_ = new java.util.Vector();
			trainSet_ = tManager.GetTrainSet(value1_);
			if (trainSet_ != null) {
				data.CarModel[] models = trainSet_.ToArray();
				foreach (data.CarModel model in models) {
					((java.util.Vector<object>) ary1_).Add(model);
				}
			}
			if (((java.util.Vector<object>) ary1_).Size() < value2_) {
				((java.util.Vector<object>) ary1_).Add(apdat_.carModels_[data.CarModel.IdDummy]);
			}
			map_ = apdat_.maps_[0];
			ary2_ = new java.util.Vector();
			foreach (data.CarModel carModel in apdat_.carModels_) {
				if (carModel.Check(1)) {
					continue;
				}
				if (carModel.state_ == 0) {
					continue;
				}
				((java.util.Vector<object>) ary2_).Add(carModel);
			}
			ary4_ = new java.util.Vector();
			int platformNo = (trainSet_ == null) ? (-1) : trainSet_.platformNo_;
			int[] carModelIdsOfTrains = new int[apdat_.carModels_.Length];
			for (int i = 0; i < carModelIdsOfTrains.Length; i++) {
				carModelIdsOfTrains[i] = apdat_.carModels_[i].id_;
			}
			array1_ = apdat_.GetGroundUnderAffinities(carModelIdsOfTrains, platformNo, false, true);
			// Selects the last entry and sets the four-wide window so it is visible. For 6
			// entries, select_ is 5 and value3_ is 5 - 4 + 1 = 2, showing 2 to 5.
			select_ = ((java.util.Vector<object>) ary1_).Size() - 1;
			value3_ = main.AppData.ClampMin(select_ - 4 + 1, 0);
			
			int carModelsNum = ((java.util.Vector<object>) ary2_).Size();
			scrollList_ = new ext.util.ScrollList(4, 1, carModelsNum, carModelsNum, 51, 
				0, 0xC0000, 1, true).SetOrientation(1).SetElementSize(50,
					51).SetScrollBarOffset(1)
						.SetListAreaWidthMax(175).SetListAreaOffsetY(-14)
							.SetListAreaHeightMax(65);
			ScrollListElementRender = CarBoxListRender;
			apdat_.ExecEvent(49);
		}
		/// <summary>
		/// A confirmed swap writes ary2_[select2_] into slot select_. When the model actually
		/// changes, one stock returns to the old model, one is taken from the new model, and [new
		/// id, old id, cost, currency] is logged from the dialog's value4_ and value6_.
		/// </summary>
		bool UpdateTrainSet()
		{
			apdat_.resCom_.seb[65].Frame();
			int carsNum = ((java.util.Vector<object>) ary1_).Size();
			int scrollNum = carsNum - 4 + 1;
			bool scrollable = carsNum > 4;
			if (dialog_ != null) {
				SubForm subForm = dialog_;
				dialog_ = null;
				if (subForm.dialogId_ == DLGID_TRAIN_SET_CONFIRM) {
					if (subForm.result_ == 0) {
						data.CarModel oldModel = ((java.util.Vector<object>) ary1_).ElementAt(select_) as data.CarModel;
						data.CarModel newModel = (((java.util.Vector<object>) ary2_).ElementAt(select2_)) as data.CarModel;
						((java.util.Vector<object>) ary1_).SetElementAt(newModel, select_);
						if (newModel.id_ != oldModel.id_) {
							oldModel.AddStock(1);
							newModel.SubStock(1);
							((java.util.Vector<object>) ary4_).Add((new int[]{newModel.id_, oldModel.id_, subForm.value4_, subForm.value6_}));
						}
						// Filling the last slot while under the limit appends a new placeholder
						// and moves onto it. With a limit of 6 and 4 entries, editing index 3
						// gives 5 entries, select 4, scrollNum 2, and value3_ goes from 0 to 1.
						if ((select_ == ((java.util.Vector<object>) ary1_).Size() - 1) && (((java.util.Vector<object>) ary1_).Size() < value2_)) {
							((java.util.Vector<object>) ary1_).Add(apdat_.carModels_[data.CarModel.IdDummy]);
							select_ = ((java.util.Vector<object>) ary1_).Size() - 1;
							carsNum = ((java.util.Vector<object>) ary1_).Size();
							scrollNum = carsNum - 4 + 1;
							scrollable = carsNum > 4;
							if (scrollable) {
								value3_++;
								if (value3_ >= scrollNum) {
									value3_ = scrollNum - 1;
								}
							}
						}
					}
				} else if ((subForm.dialogId_ == 96) && (subForm.result_ == 1)) {
					// Leaving without changes replays the log as undo: the added model gets its
					// stock back and the removed model loses one. When a cost was recorded, money
					// (currency 1) or coin (2) is refunded and one more is taken from the added
					// model. Removal entries are [-1, id, 0, -1], so they only undo the stock
					// returned on removal.
					foreach (int[] change in ((java.util.Vector<object>) ary4_)) {
						int addedModelId = change[0];
						int removedModelId = change[1];
						int cost = change[2];
						int currency = change[3];
						data.CarModel addedModel = (addedModelId != -1) ? apdat_.carModels_[addedModelId] : null;
						data.CarModel removedModel = (removedModelId != -1) ? apdat_.carModels_[removedModelId] : null;
						if (addedModel != null) {
							addedModel.AddStock(1);
						}
						if (removedModel != null) {
							removedModel.SubStock(1);
						}
						if (cost > 0) {
							if (currency == 1) {
								apdat_.AddMoney(cost, false);
							} else if (currency == 2) {
								apdat_.AddCoin(cost);
							}
							if (addedModel != null) {
								addedModel.SubStock(1);
							}
						}
					}
					((java.util.Vector<object>) ary4_).RemoveAllElements();
					return Pop();
				}
			}
			
			apdat_.resCom_.seb[107].Frame();
			scrollList_.Update(true);
			// This is the same wrap-and-clamp scrolling as the map picker, with a four-wide
			// window. It only applies when there are more than four entries.
			if (scrollable) {
				if (canvas_.CheckKeyRepeat(262144)) {
					value3_++;
					select_++;
					if (value3_ >= scrollNum) {
						if (select_ >= carsNum) {
							value3_ = 0;
							select_ = 0;
						} else {
							value3_ = scrollNum - 1;
						}
					}
				} else if (canvas_.CheckKeyRepeat(65536)) {
					value3_--;
					select_--;
					if (value3_ < 0) {
						if (select_ < 0) {
							value3_ = scrollNum - 1;
							select_ = carsNum - 1;
						} else {
							value3_ = 0;
						}
					}
				}
			}
			// Choosing the model already in the slot does nothing. Otherwise the model's new_ flag
			// is cleared and the swap is confirmed through a dialog handled at the top of this
			// method.
			if (canvas_.CheckKeyPulse(1048576)) {
				data.CarModel oldModel = ((java.util.Vector<object>) ary1_).ElementAt(select_) as data.CarModel;
				data.CarModel newModel = (((java.util.Vector<object>) ary2_).ElementAt(select2_)) as data.CarModel;
				if (newModel.id_ == oldModel.id_) {
					return true;
				}
				newModel.new_ = false;
				dialog_ = CreateTrainSetConfirm(oldModel.id_, newModel.id_, value2_, ary1_, select_, trainSet_);
				dialog_.dialogId_ = DLGID_TRAIN_SET_CONFIRM;
				return base.Push(dialog_);
			} else if (canvas_.CheckKeyPulse(33554432)) {
				game.TrainManager tManager = game.TrainManager.GetInstance();
				apdat_.ExecEvent(51);
				if ((((java.util.Vector<object>) ary1_).Size() == 1) && (((data.CarModel) ((java.util.Vector<object>) ary1_).FirstElement()).id_ == data.CarModel.IdDummy)) {
					if (trainSet_ == null) {
						return Pop();
					} else {
						tManager.RemoveTrainSet(trainSet_);
						return Pop();
					}
				}
				foreach (data.CarModel carModel in ((java.util.Vector<object>) ary1_)) {
					if (carModel.id_ == data.CarModel.IdDummy) {
						((java.util.Vector<object>) ary1_).Remove(carModel);
						break;
					}
				}
				data.CarModel[] modelArray = new data.CarModel[((java.util.Vector<object>) ary1_).Size()];
				for (int i = 0; i < modelArray.Length; i++) {
					modelArray[i] = ((java.util.Vector<object>) ary1_).ElementAt(i) as data.CarModel;
				}
				if (trainSet_ == null) {
					trainSet_ = tManager.CreateTrainSet(value1_, modelArray);
				} else {
					trainSet_.ChangeCarModelIds(modelArray);
				}
				apdat_.UpdateFareRange();
				base.Push(CreateTrainSetApply(trainSet_));
				data.CarModel firstModel = (modelArray.Length == 0) ? null : modelArray[0];
				if ((firstModel != null) && firstModel.Check(4)) {
					apdat_.ExecDelayEvent(129);
				}
				return Pop();
			} else if (canvas_.CheckKeyPulse(67108864)) {
				select3_ = 0;
			} else if (canvas_.CheckKeyPulse(134217728)) {
				select3_ = 1;
			} else if (canvas_.CheckKeyPulse(268435456)) {
				data.CarModel model = ((java.util.Vector<object>) ary1_).ElementAt(select_) as data.CarModel;
				if (model.Check(1)) {
					return true;
				}
				bool isFull = (((java.util.Vector<object>) ary1_).Size() == value2_) && !((data.CarModel) ((java.util.Vector<object>) ary1_).ElementAt(value2_ - 1)).Check(1);
				((java.util.Vector<object>) ary1_).RemoveElementAt(select_);
				if (isFull) {
					foreach (data.CarModel carModel in apdat_.carModels_) {
						if (carModel.Check(1)) {
							((java.util.Vector<object>) ary1_).Add(carModel);
							break;
						}
					}
				} else {
					if (select_ >= ((java.util.Vector<object>) ary1_).Size()) {
						select_--;
					}
					if (value3_ > 0) {
						value3_--;
					}
				}
				model.AddStock(1);
				((java.util.Vector<object>) ary4_).Add((new int[]{-1, model.id_, 0, -1}));
			} else if (apdat_.IsPushSoftLabel(20)) {
				dialog_ = MakeDialog("変更せずに戻りますか？", ButtonHaiIIe, 0, "メッセージ");
				dialog_.dialogId_ = 96;
				return base.Push(dialog_);
			}
			return true;
		}
	}
}
