/*
 * Draws, updates and sets up several SubForm screens: the researcher level-up display, and the
 * list and confirmation screens for vehicle development and for local-area development. Each
 * development screen has a static Create factory that stores the researcher index in value1_, plus
 * Init, Update and Draw methods that share ary1_ (unlocked research), ary2_ (locked research),
 * page_, select_ and scrollList_. Update methods hand work to child forms by pushing them. When
 * dialog_ is set, the next Update reads that dialog's result once and then clears it. Confirmation
 * screens pay the cost through a callback that returns to the research form and starts the
 * research.
 */
using java.lang;
using java.util;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using data;
using ext.util;
using game;
using main;
using surface;

namespace form
{
	/// <summary>
	/// サブフォームクラス
	/// </summary>
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// 【専用】研究員のレベルアップを描画する
		/// </summary>
		/// <param name="g"></param>
		private void DrawResearcherLevelUp(Graphics g)
		{
			int x = 0, y = 0;

			DrawWindow(g, "研究員のレベルアップ");

			// Step 1 is item selection. Every other step draws the researcher portrait frame and
			// changes its content by processStep_.
			if (processStep_ == 1) {
				// 最初の処理段階なら使用するアイテムを選択するUIを描画する
				x = 4;
				y = 29;
				Lib.FillBox(g, x, y, 228, 38, AppData.ColorGray);
				x = x + 26;
				y = y + 3;
				int xw = 36;
				// Slots are 36 px apart starting at x 30. For example, slot 2 is drawn at x 102.
				for (int i = 0; i < array1_.Length; i++) {
					int xx = x + i * xw;
					int yy = y;
					DrawResearcherLevelUpItemIcon(g, xx, yy, array1_[i], false);
				}

				// スクロールリスト
				x = 11;
				y = 72; 
				DrawScrollList(g, x, y);

				// アイテムのパラメーター
				ItemData item2 = ary1_.ElementAt(select2_) as ItemData;
				DrawItemParamBox(g, 11, 241, item2, textAry2_);
			} else {

				// 表示フレーム
				x = 8;
				y = 37;
				Lib.FillBox(g, x, y, 220, 170, new int[] {
												Color(207, 207, 207, 255), AppData.ColorWhite
											});

				int x2 = x + 3, y2 = y + 2;
				Lib.FillGradationRect2(g, x2, y2, 206, 80,
									   Color(149, 177, 219), Color(165, 199, 248), Color(229, 239, 255));

				apdat_.DrawHuman(g, x2 + 107, y2 + 71, 1, loopCounter_, chara_, 200);

				// Steps 0 and 6 show a speech balloon. Step 6 replaces the default text with
				// textAry_[2].
				if (processStep_ == 0 || processStep_ == 6) {
					// 成長後
					string text = textAry_[0];
					if (processStep_ == 6) {
						text = textAry_[2];
					}
					g.PushFont(10);
					apdat_.DrawFukidashi(g, text, AppData.ColorBlack, x2 - 1, y2 - 9, 216, 34, 124, 34);
					g.PopFont();
				}

				if (processStep_ == 6) {
					// left is used as a percentage that scales the 74 px slide. For example, left
					// 50 gives dh 37, so the effect starts 37 px left of the portrait centre.
					int left = Graph.Easing(0, 100, 10, frame_, -100);
					int dh = 74 * left / 100;
					apdat_.resCom2_.DrawSebScale(g, x2 + 107 - dh, y2 + 34, 87,
												 0, left);
				}

				// 右ページ：キャラクター情報
				g.SetColor(38, 81, 196);
				g.DrawString(chara_.name_, x + 86, y + 84, Graphics.HCENTER);

				// レベル表記
				bool isMax = researcher_.IsLevelMax();
				g.DrawString("Lv", x + 150, y + 84);
				g.SetColor(isMax ? AppData.ColorRed : Color(38, 81, 196, 255));
				g.DrawString(isMax ? "MAX" : "" + researcher_.GetLevel(), x + 163, y + 84);

				// 経験値ゲージ
				apdat_.DrawHorizontalMeter(g, 81, x + 57, y + 107, researcher_.GetExpRate());

				// 経験値ゲージ用のきらきら
				if (frame2_ >= 0) {
					Seb firework = apdat_.resCom_.seb[125];
					int max = firework.GetMaxFrame();
					if (frame2_ < max - 1) {
						apdat_.resCom_.DrawSeb(g, x + 160, y + 85, 125, frame2_);
					}
				}

				if (processStep_ == 6) {
					g.SetColor(AppData.ColorBlack);
					SkillData skill = researcher_.GetSkill();
					// After the level-up, GetLevel returns the new level and value4_ holds the
					// level before it. lastVal is therefore the old effect value and newVal the
					// new one.
					int oldLv = researcher_.GetLevel(), lv = value4_;

					int lastVal = skill.GetValue(lv);
					int newVal = skill.GetValue(oldLv);
					// Skill type 13 shows the level numbers themselves instead of values from
					// GetValue.
					if (skill.type_ == 13) {
						lastVal = lv;
						newVal = oldLv;
					}

					string msg1 = SkillData.GetEffectText(skill);
					string msg1_2 = LT("Lv<0>", lv) + "→" + LT("Lv<0>", oldLv);
					string msg2 = SkillData.GetEffectChangeText(skill, lastVal, newVal);
					// Each row is centred as a whole. The left text starts at centre minus half
					// the combined width, and the right text is right-aligned at centre plus half
					// of it.
					int w1 = Lib.StringWidth(g, LT(skill.name_) + " " + msg1_2);
					int w2 = Lib.StringWidth(g, msg1 + " " + msg2);
					g.DrawString(skill.name_, winW_ / 2 - w1 / 2, y + 128);
					g.DrawString(msg1_2, winW_ / 2 + w1 / 2, y + 128, Graphics.RIGHT);
					g.DrawString(msg1, winW_ / 2 - w2 / 2, y + 128 + 16);
					g.DrawString(msg2, winW_ / 2 + w2 / 2, y + 128 + 16, Graphics.RIGHT);
				} else {
					// アイテムアイコンと現在使ってる選択時個数
					int ax = x + 19, ay = y + 126;
					// Step 5 draws no item icons. The font push and clip here are undone at the
					// matching step-5 check further down, so both checks must stay in sync.
					if (processStep_ != 5) {
						// Only step 0 registers touches on the icons. Each touch id is 0x20000 OR
						// the slot index.
						bool doTouch = processStep_ == 0;
						g.PushFont(10);
						g.ClipRect(x + 4, y + 1, 22 * 10 - 2, 168);
						for (int i = 0; i < array1_.Length; i++) {
							int xx = ax + i * 37;
							int yy = ay;

							int yy2_next = array2_[i];
							// During step 4, empty slots (-1) are skipped and icons gather at
							// x+85. Each icon vanishes after its staggered frame passes 5. With a
							// 3-frame stagger, slot 2 disappears once frame_ exceeds 11.
							if (processStep_ == 4) {
								// 実行中
								if (array1_[i] == -1) {
									continue;
								}
								int frame3 = frame_ - i * 3;
								xx = x + 85;
								if (frame3 > 5) {
									continue;
								}
							}
							DrawResearcherLevelUpItemIcon(g, xx, yy + yy2_next, array1_[i], doTouch);
							if (doTouch) {
								GameView.AddTouch(g, 11, xx, yy, 32, 32,
										 0x20000 | i,
										 TouchOption.Create().Margin(0, 0, 0, 0));	// タッチの余白を0にしたい
							}
						}
					}

					// シークバー用アニメーション
					if (processStep_ == 4) {
						// The first value5_ slots play the sparkle from the frame their icon
						// disappears. The sparkle runs at animation frame frame3-5 until the last
						// frame.
						for (int i = 0; i < value5_; i++) {
							int xx = x + 85;
							int yy = ay;
							int yy2_next = array2_[i];
							int frame3 = frame_ - i * 3;
							if (frame3 > 5) {
								Seb firework = apdat_.resCom_.seb[125];
								int max = firework.GetMaxFrame();
								if (frame3 - 5 < max - 1) {
									apdat_.resCom_.DrawSeb(g, xx + 16, yy + yy2_next + 16, 125, frame3 - 5);
								}
							}
						}
					}
					if (processStep_ != 5) {
						g.PopClip();
						g.PopFont();
					}

					if (processStep_ == 4) {
						if (value2_ > 0) {
							// The offsets are written after the icons have already read array2_ in
							// this draw, so the new positions take effect on the next draw.
							for (int i = 0; i < array2_.Length; i++) {
								int frame3 = frame_ - i * 3;
								array2_[i] = Graph.Easing(-157, -96, 5, frame3, -50);
							}
							apdat_.resCom_.DrawSeb(g, x2 + 67, y2 + 7, 82);
							apdat_.DrawNumImage(g, value1_, 52, x2 + 86, y2 - 2, 1, false, 200);
						}
					}
				}
			}

			if (processStep_ == 1) {
				// The two buttons are centred in the left and right halves, each nudged 5 px
				// toward the middle. If winW_ is 240: boxW 120, reset at x 18, decide at x 128.
				int boxW = winW_ / 2;
				int x2 = (boxW - 94) / 2 + 5;
				int x3 = winW_ / 2 + (boxW - 94) / 2 - 5;
				y = 212;
				DrawButton(g, "リセット", x2, y, 94, 5, 0x1001A,
						   TouchOption.Create().Margin(10, 10, 10, 10));
				DrawButton(g, "決定", x3, y, 94, 5, 0x10019,
						   TouchOption.Create().Margin(10, 10, 10, 10));
			} else if (processStep_ == 4) {
				x = winW_ / 2;
				y = 217;
				g.SetColor(AppData.ColorBlack);
				g.DrawString(textAry_[1], x, y, Graphics.HCENTER);
				// Step 4 shows only a prompt line and registers touch id 0x10019 without drawing a
				// button.
				GameView.AddTouch(5, 0x10019);
			} else if (processStep_ != 6 || frame_ >= 10) {
				x = 71;
				y = 212;
				// In step 0 at max level, the button is drawn with id 0 and no touch option
				// instead of the decide id.
				if (researcher_.IsLevelMax() && processStep_ == 0) {
					DrawButton(g, "ﾚﾍﾞﾙ最大です", x, y, 94, 0, 0, null);
				} else {
					DrawButton(g, "決定", x, y, 94, 5, 0x10019,
							   TouchOption.Create().Margin(10, 10, 10, 10));
				}
			}
		}

		//car【専用】車種開発
		public static SubForm CreateTrainDevelop(int researcherIndex)
		{
			// value1_ carries the researcher index. The confirmation screen later uses it to start
			// research.
			return new SubForm(34) { value1_ = researcherIndex };
		}

		private void InitTrainDevelop()
		{
			ResearchManager rm = ResearchManager.GetInstance();
			// Category 0 supplies both lists. textTables_ is built from the same category.
			ary1_ = rm.GetUnlockedResearchList(0);
			ary2_ = rm.GetLockedResearchList(0);
			textTables_ = rm.MakeTermTexts(0);

			int num = ary1_.Size();
			// The list is sized to the unlocked count, which matches page 0. Switching pages in
			// Update resizes it to the other list.
			scrollList_ = new ScrollList(1, 5, num, num,
										 36, 1, 0x20000, 0,
										 true)
				.SetElementSize(216, 36);

			// Each list row is drawn through this delegate.
			ScrollListElementRender = TrainDevelopListBoxRender;

			apdat_.ExecEvent(57);
		}

		private bool UpdateTrainDevelop()
		{
			// Taking dialog_ into a local and clearing it first means a returned dialog's result
			// is handled exactly once.
			if (dialog_ != null) {
				SubForm dialog = dialog_;
				dialog_ = null;
				// Only the unlock-investigation dialog is acted on. Result 0 unlocks research, and
				// any other result or dialog is dropped.
				if (dialog.dialogId_ == DLGID_INVEST_UNLOCK) {
					// 購入ダイアログから
					if (dialog.result_ == 0) {
						UnlockResearch();
					}
				}
			}
			apdat_.resCom_.seb[65].Frame(); // きらきら
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(0x100000)) {
				// 決定
				if (page_ == 0) {
					if (!ary1_.IsEmpty()) {
						ResearchData research = ary1_.ElementAt(select_) as ResearchData;
						// Returning Push's result ends this update once the confirmation form is
						// pushed.
						return Push(CreateTrainDevelopConfirm(value1_, research));
					}
				} else {
					// 調査ダイアログ
					if (!ary2_.IsEmpty()) {
						// select_ is clamped into ary2_'s range before ElementAt, so a stale
						// selection cannot index past the locked list.
						if (select_ >= ary2_.Size()) {
							select_ = ary2_.Size() - 1;
						}
						ResearchData research = ary2_.ElementAt(select_) as ResearchData;
						// dialog_ stays set after the push, so the next Update after the dialog
						// closes can read its result.
						dialog_ = MakeInvestUnlockDialog(research);
						dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
						Push(dialog_);
					}
				}
			} else if (canvas_.CheckKeyPulse(0x2000000)) {
				// 左
				page_ = 0;
				select_ = 0;
				// Switching pages resets the selection and points the scroll list at the new
				// page's list length.
				scrollList_.SetElementsNum(ary1_.Size());
				scrollList_.SetElementsMaxNum(ary1_.Size());
				scrollList_.ResetScroll();
			} else if (canvas_.CheckKeyPulse(0x4000000)) {
				// 右
				page_ = 1;
				select_ = 0;
				scrollList_.SetElementsNum(ary2_.Size());
				scrollList_.SetElementsMaxNum(ary2_.Size());
				scrollList_.ResetScroll();
			} else if (apdat_.IsPushSoftLabel(3)) {
				// 閉じる
				return Pop();
			}
			return true;
		}

		private void DrawTrainDevelop(Graphics g)
		{
			int x = 0, y = 0;

			// ウィンドウ
			DrawWindow(g, "車両の開発");

			// An empty unlocked page shows a balloon instead of a list. An empty locked page still
			// draws the scroll list.
			if (page_ == 0 && ary1_.IsEmpty()) {
				DrawNoInvestFukidashi(g, 8, 110);
			} else {
				// スクロールリスト
				x = 8;
				y = 39;
				DrawScrollList(g, x, y);
			}

			// フッターボタン
			x = 15;
			y = 241;
			DrawInvestButton(g, "実施可能", x, y, page_ == 0, 7, 0x10019);
			// The number circle always shows the unlocked count, on either page.
			apdat_.DrawNumberCircle(g, x - 4, y - 4, ary1_.Size());

			DrawInvestButton(g, "条件を見る", x + 109, y, page_ == 1, 7, 0x1001A);

			if (page_ == 1) {
				// The origin is reset to 0,0 so the balloon is positioned from the game screen
				// size and centred horizontally. For example, a 240-wide screen gives x 19.
				g.PushOrigin(0, 0);
				g.PushFont(10);
				DrawAssistFukidashi(g, INVEST_CHECK_TIMING_TEXT,
									(view_.GetGameWidth() - 202) / 2, view_.GetGameHeight() - 19,
									202, 17, 34, -4);
				g.PopFont();
				g.PopOrigin();
			}
		}

		//car【専用】車種開発確認
		public static SubForm CreateTrainDevelopConfirm(int researcherIndex, ResearchData research)
		{
			return new SubForm(TYPE_TRAIN_DEVELOP_CONFIRM) {
				value1_ = researcherIndex, research_ = research
			};
		}

		private void InitTrainDevelopConfirm() { }

		private bool UpdateTrainDevelopConfirm()
		{
			if (dialog_ != null) {
				SubForm dialog = dialog_;
				dialog_ = null;
				// Result 0 pays the cost and starts research. Result 1 pays, starts and finishes
				// it at once for 5 coins. Any other result falls through to the key handling below
				// in the same update.
				if (dialog.result_ == 0) {
					//【購入する】
					apdat_.PayCost(research_.cost_, research_.currency_, (paid) => {
						BackTo(TYPE_RESEARCH);
						ResearchManager rm = ResearchManager.GetInstance();
						rm.StartResearch(value1_, research_.id_);
						apdat_.ExecEvent(120);
						Push(CreateMessageBox(TRAIN_DEVELOP_START_MESSAGE));
					});
					// true is returned right after calling PayCost, whether or not the callback
					// has run yet.
					return true;
				} else if (dialog.result_ == 1) {
					// 【◯貨で、すぐ完成】
					if (apdat_.CheckCoin(5)) {
						apdat_.PayCost(research_.cost_, research_.currency_, (paid) => {
							BackTo(TYPE_RESEARCH);
							apdat_.SubCoin(5);
							ResearchManager rm = ResearchManager.GetInstance();
							rm.StartResearch(value1_, research_.id_);
							// Starting and then completing right away gives an instant finish for
							// this researcher slot.
							rm.CompleteResearch(value1_);
							apdat_.ExecEvent(21);
							apdat_.ExecEvent(120);
							Push(CreateMessageBox(TRAIN_DEVELOP_START_MESSAGE));
						});
					} else {
						apdat_.ExecNotEnoughEvent(2);
					}
					return true;
				}
			}

			if (canvas_.CheckKeyPulse(0x100000)) {
				// 決定
				dialog_ = MakeDialog(4, LT("新しい車両") + "\n" +
								research_.name_ + "\n" + LT("費用 <pic=lamp><0>", Comma(research_.cost_)),
									 LT("決定") + "\t[c" + 5 + "]" + LT("すぐ完成"), 0, "確認");
				return Push(dialog_);
			} else if (apdat_.IsPushSoftLabel(3)) {
				// 閉じる
				return Pop();
			}

			return true;
		}

		private void DrawTrainDevelopConfirm(Graphics g)
		{
			int x = 0, y = 0;

			//================================
			// 背景上ウィンドウ
			//================================
			DrawWindow(g, "車両の開発", 1);

			//================================
			// 新しい車
			//================================
			x = 6;
			y = 32;
			Lib.FillBox(g, x, y, 224, 177,
						new int[] {
										Color(197, 197, 197, 255), AppData.ColorWhite
									});

			int x1 = x + 3, y1 = y + 4;
			g.SetColor(222, 222, 222);
			g.DrawRect2(x1, y1, 218, 38);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("#<0>", research_.number_), x1 + 15, y1 + 4);
			g.DrawString(research_.name_, x1 + 109, y1 + 4, Graphics.HCENTER);
			g.SetColor(AppData.ColorGray);
			g.DrawString(LT("所要:<0>", LT("<0>時間", research_.periodHour_)), x1 + 9, y1 + 23);

			// コスト
			int c1 = apdat_.CheckPoint(research_.cost_) ? 26 : 112;
			int w1 = apdat_.DrawNumImage(g, Comma(research_.cost_), c1, x1 + 206, y1 + 23, Graphics.RIGHT, false, 100);
			// DrawNumImage returns the drawn width, so the currency icon sits 2 px left of the
			// right-aligned number.
			DrawCurrencyIcon(g, research_.currency_, x1 + 206 - w1 - 2, y1 + 22, Graphics.RIGHT);

			//================================
			// 新しい車と四季ﾊﾟﾈﾙ
			//================================

			// 四季ﾊﾟﾈﾙ
			int x2 = x + 2, y2 = y + 44;
			Lib.FillGradationRect2(g, x2, y2, 220, 87,
								   Color(161, 180, 213), Color(190, 215, 255), Color(119, 171, 255));

			// 右側の車
			g.ClipRect(x2 + 1, y2 + 1, 218, 85);
			// research_.dataId_ must be a valid index into carModels_. The same model feeds the
			// car drawing and the parameter box.
			CarModel cm = apdat_.carModels_[research_.dataId_];
			apdat_.DrawCar(g, x2 + 140, y2 + 84, cm.seb_, 2, cm, 100);

			g.PopClip();

			// キャラ
			apdat_.DrawChara(g, x2 + 18, y2 + 83, 38, loopCounter_, 34, 100);
			apdat_.DrawChara(g, x2 + 18 + 185, y2 + 83, 39, loopCounter_, 34, 100);

			// 車の性能
			int x3 = x + 38, y3 = y + 133;
			Lib.FillBox(g, x3, y3, 147, 41,
						new int[] {
										Color(189, 189, 189, 255), Color(231, 231, 231, 255)
									});
			DrawCarParams(g, x3 + 2, y3 + 3, cm, 0);

			//================================
			// 右の選択肢【決定】
			//================================
			x = 71;
			y = 212;
			// This button has id 0 and no touch option. Confirmation comes from the key pulse
			// checked in UpdateTrainDevelopConfirm.
			DrawButton(g, "決定", x, y, 94, 3, 0, null);
		}

		//town【専用】周辺開発
		public static SubForm CreateTownDevelop(int researcherIndex)
		{

			return new SubForm(TYPE_TOWN_DEVELOP) { value1_ = researcherIndex };
		}

		private void InitTownDevelop()
		{
			ResearchManager rm = ResearchManager.GetInstance();
			// Category 2 supplies the lists for local-area development.
			ary1_ = rm.GetUnlockedResearchList(2);
			ary2_ = rm.GetLockedResearchList(2);
			textTables_ = rm.MakeTermTexts(2);
			int num = page_ == 0 ? ary1_.Size() : ary2_.Size();
			// Page 0 leaves room for the map information panel, so it uses 3 rows capped at 101
			// px. Page 1 uses 5 rows capped at 184 px, the same values UpdateTownDevelop sets when
			// switching pages.
			int rowCount = page_ == 0 ? 3 : 5;
			int h = page_ == 0 ? 101 : 184;
			scrollList_ = new ScrollList(1, rowCount, num, num,
										 36, 1, 0x20000, 0,
										 true)
				.SetElementSize(216, 36)
				.SetListAreaHeightMax(h);
			ScrollListElementRender = TownDevelopListBoxRender;
			apdat_.ExecEvent(59);
		}

		private bool UpdateTownDevelop()
		{
			if (dialog_ != null) {
				SubForm dialog = dialog_;
				dialog_ = null;
				if (dialog.dialogId_ == DLGID_INVEST_UNLOCK) {
					// 購入ダイアログから
					if (dialog.result_ == 0) {
						UnlockResearch();
					}
				}
			}

			apdat_.resCom_.seb[65].Frame(); // きらきら
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(0x100000)) {
				// 決定
				if (page_ == 0) {
					if (!ary1_.IsEmpty()) {
						ResearchData research = ary1_.ElementAt(select_) as ResearchData;
						return Push(CreateTownDevelopConfirm(value1_, research));
					}
				} else {
					// 調査ダイアログ
					if (!ary2_.IsEmpty()) {
						if (select_ >= ary2_.Size()) {
							select_ = ary2_.Size() - 1;
						}
						ResearchData research = ary2_.ElementAt(select_) as ResearchData;
						dialog_ = MakeInvestUnlockDialog(research);
						dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
						Push(dialog_);
					}
				}
			} else if (canvas_.CheckKeyPulse(0x2000000)) {
				// 左
				page_ = 0;
				select_ = 0;
				scrollList_.SetElementsNum(ary1_.Size());
				scrollList_.SetElementsMaxNum(ary1_.Size());
				scrollList_.ResetScroll();
				// Unlike the vehicle screen, page switches here also resize the list, to stay
				// consistent with InitTownDevelop.
				scrollList_.SetHeight(3);
				scrollList_.SetListAreaHeightMax(101);
			} else if (canvas_.CheckKeyPulse(0x4000000)) {
				// 右
				page_ = 1;
				select_ = 0;
				scrollList_.SetElementsNum(ary2_.Size());
				scrollList_.SetElementsMaxNum(ary2_.Size());
				scrollList_.ResetScroll();
				scrollList_.SetHeight(5);
				scrollList_.SetListAreaHeightMax(184);
			} else if (apdat_.IsPushSoftLabel(3)) {
				// 閉じる
				return Pop();
			}
			return true;
		}

		private void DrawTownDevelop(Graphics g)
		{
			int x = 0, y = 0;

			// ウィンドウ
			DrawWindow(g, "周辺の開発");

			g.SetColor(AppData.ColorBlack);
			// The header always describes maps_[0]. The level shown next comes from
			// save_.ints[22].
			game.Map map = apdat_.maps_[0];
			data.MapData md = map.GetMapData();
			g.DrawString(md.name_, x + 10, y + 31);
			g.DrawString(LT("Lv<0>", apdat_.save_.ints[22]), x + 96, y + 31);

			if (page_ == 0) {
				x = 8;
				y = 48;
				apdat_.resCom2_.DrawSebImg(g, x, y, 89, md.imgId_, 0, -1);

				// Japanese layout uses a narrower box shifted further right, and a larger font
				// below.
				int boxw = Jp() ? 165 : 175;
				int x2 = x + (Jp() ? 52 : 42), y2 = y + 1;
				Lib.FillBox(g, x2, y2, boxw, 67,
							new int[] { Color(255, 255, 255, 128), Color(128, 128, 128, 128) });

				// The empty second label leaves that row for the population meter and the
				// remaining-population text.
				string[] values = new string[] {
												"人口", "", "路線", "特産"
											};
				g.PushFont(Jp() ? 12 : 10);
				g.SetColor(AppData.ColorWhite);
				for (int i = 0; i < values.Length; i++) {
					int xx = x2 + 17;
					int yy = y2 + 3 + i * 16;
					g.DrawString(LF(", +17, , 2"), values[i], xx, yy, Graphics.HCENTER);
					if (i == 0) {
						g.DrawString(LT("<0>人", Comma(apdat_.save_.ints[18])), xx + 76, yy, Graphics.HCENTER);
					} else if (i == 1) {
						apdat_.DrawHorizontalMeter(g, 81, xx - 12, yy, apdat_.GetPopulationRate());
						if (Jp()) {
							apdat_.resCom_.DrawSeb(g, xx + 86, yy + 2, 84);
						}
						g.PushFont(10);
						g.DrawString(LF(", -14"), LT("<0>人", apdat_.GetPopulationToTownLevelUp()), xx + 96 + 14, yy + 2);
						g.PopFont();
					} else if (i == 2) {
						g.DrawString(LT("<0>路線", apdat_.map_.GetRoutesNum()), xx + 76, yy, Graphics.HCENTER);
					} else if (i == 3) {
						// Attributes 1 through 6 are laid out 17 px apart, each icon followed by
						// its value right-aligned 15 px after the icon start.
						for (int j = 1; j < 7; ++j) {
							DrawAttributeIcon(g, j, xx + (Jp() ? 76 : 100) - 49 + (j - 1) * 17, yy - 1);
							apdat_.DrawNumImage(g, apdat_.map_.GetAttributeValue(j), 77, xx + (Jp() ? 76 : 100) - 48 + 15 + (j - 1) * 17, yy - 1 + 9, Graphics.RIGHT, false, 100);
						}
					}
				}
				g.PopFont();
			}

			// 左ページ
			if (page_ == 0 && ary1_.IsEmpty()) {
				DrawNoInvestFukidashi(g, 8, 165);
			} else {
				// スクロールリスト
				x = 8;
				y = 135;
				// Page 1 has no information panel, so the list moves up from y 135 to y 49.
				if (page_ == 1) {
					y = 49;
				}
				DrawScrollList(g, x, y);
			}

			//================================
			// 右ボタン
			//================================
			x = 15;
			y = 241;
			DrawInvestButton(g, "実施可能", x, y, page_ == 0, 7, 0x10019);
			apdat_.DrawNumberCircle(g, x - 4, y - 4, ary1_.Size());

			DrawInvestButton(g, "条件を見る", x + 109, y, page_ == 1, 7, 0x1001A);

			if (page_ == 1) {
				g.PushOrigin(0, 0);
				g.PushFont(10);
				DrawAssistFukidashi(g, INVEST_CHECK_TIMING_TEXT,
									(view_.GetGameWidth() - 202) / 2, view_.GetGameHeight() - 19,
									202, 17, 34, -4);
				g.PopFont();
				g.PopOrigin();
			}
		}

		//town【専用】周辺開発確認
		public static SubForm CreateTownDevelopConfirm(int researcherIndex, ResearchData research)
		{

			return new SubForm(TYPE_TOWN_DEVELOP_CONFIRM) {
				value1_ = researcherIndex, research_ = research
			};
		}

		private void InitTownDevelopConfirm()
		{
			textAry_ = new string[] {
										"財産UP", "新しいお客発見", "人口UP", "路線ﾎﾟｲﾝﾄUP"
									};
			// Each label pairs with the bonus value at the same position, using bonusValues_
			// indices 0, 2, 6 and 3.
			int[] values = new int[] {
										research_.bonusValues_[0], research_.bonusValues_[2],
										research_.bonusValues_[6], research_.bonusValues_[3],
									};
			for (int i = 0; i < values.Length; i++) {
				// A bonus of zero or less sets its label to null, and that null is passed on to
				// DrawTownDevelopEffectBox.
				if (values[i] <= 0) {
					textAry_[i] = null;
				}
			}
		}

		private bool UpdateTownDevelopConfirm()
		{
			if (dialog_ != null) {
				SubForm dialog = dialog_;
				dialog_ = null;
				if (dialog.result_ == 0) {
					//【購入する】
					apdat_.PayCost(research_.cost_, research_.currency_, (paid) => {
						BackTo(TYPE_RESEARCH);
						ResearchManager rm = ResearchManager.GetInstance();
						rm.StartResearch(value1_, research_.id_);
						apdat_.ExecEvent(120);
						Push(CreateMessageBox(TOWN_DEVELOP_START_MESSAGE));
					});
					return true;
				} else if (dialog.result_ == 1) {
					// 【◯貨で、すぐ完成】
					if (apdat_.CheckCoin(5)) {
						apdat_.PayCost(research_.cost_, research_.currency_, (paid) => {
							BackTo(TYPE_RESEARCH);
							apdat_.SubCoin(5);
							ResearchManager rm = ResearchManager.GetInstance();
							rm.StartResearch(value1_, research_.id_);
							rm.CompleteResearch(value1_);
							apdat_.ExecEvent(21);
							apdat_.ExecEvent(120);
							Push(CreateMessageBox(TOWN_DEVELOP_START_MESSAGE));
						});
					} else {
						apdat_.ExecNotEnoughEvent(2);
					}
					return true;
				}
			}

			if (canvas_.CheckKeyPulse(0x100000)) {
				// 決定
				game.Map Map = apdat_.maps_[0];
				MapData md = Map.GetMapData();
				dialog_ = MakeDialog(4, LT("<0>の周辺", md.name_) + "\n" +
									 research_.name_ + "\n" + LT("費用") + " <pic=money>" + YEN("万", research_.cost_),
									 LT("決定") + "\t[c" + 5 + "]" + LT("すぐ完成"), 0, "確認");
				return Push(dialog_);
			} else if (apdat_.IsPushSoftLabel(3)) {
				// 閉じる
				return Pop();
			}

			return true;
		}

		private void DrawTownDevelopConfirm(Graphics g)
		{
			int x = 0, y = 0;

			// ウィンドウ
			DrawWindow(g, "周辺の開発");

			g.SetColor(AppData.ColorBlack);
			g.DrawString(apdat_.map_.GetMapData().name_, x + 10, y + 31);
			g.DrawString(LT("Lv<0>", apdat_.save_.ints[22]), x + 96, y + 31);
			apdat_.DrawHorizontalMeter(g, 81, x + 124, y + 31, apdat_.GetPopulationRate());

			//================================
			// 開発された周辺
			//================================
			x = 6;
			y = 46;
			Lib.FillBox(g, x, y, 224, 161,
						new int[] {
										Color(197, 197, 197, 255), AppData.ColorWhite
									});
			DrawTownDevelopBox(g, x + 4, y + 3, research_, false);

			//================================
			// 説明文
			//================================
			int x2 = x + 4, y2 = y + 43;
			int w = 224 - 4 * 2, h = 78;
			g.SetColor(200, 200, 200);
			g.DrawRect2(x2, y2, w, h);
			g.PushFont(10);
			// The description is laid out inside the 216×78 frame with 4 px side padding.
			TextLayout.Draw(g, research_.text_, x2 + 4, y2,
							w - 8, h, AppData.ColorLightGray, Graphics.RIGHT, 34);

			//================================
			// エフェクトと三角アイコン
			//================================
			int ax = x + 4;
			int ay = y + 125;
			for (int i = 0; i < textAry_.Length; i++) {
				// The effects form a two-column grid 108 px wide and 18 px tall. For example,
				// entry 3 lands at ax+108, ay+18.
				int x1 = ax + i % 2 * 108;
				int y1 = ay + i / 2 * 18;

				DrawTownDevelopEffectBox(g, x1, y1, textAry_[i]);
			}
			g.PopFont();

			//================================
			// 右の選択肢【決定】
			//================================
			x = 71;
			y = 211;
			// This decide button uses touch id 0x10014, not the 0x10019 used by the level-up and
			// list screens.
			DrawButton(g, "決定", x, y, 94, 5, 0x10014,
					   TouchOption.Create().Margin(10, 10, 10, 10));
		}
	}
}
