/*
 * Runs several modes of the sub form: event popups, the settings list, the manual pages, the save
 * message, news reading, a wait mode and main menu setup. Each mode has an Init, an Update and a
 * Draw method, and each Update returns true to stay open or the result of Pop or Push to leave or
 * stack another form. Event mode picks its init, update and render delegates from tables indexed
 * by eventType_, and loads resources named after that type. The modes share fields such as page_,
 * frame_, select_, textLay_ and scrollList_, and settings are read and written as touch values.
 */
using System;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using game;
using data;
using main;
using ext.util;
using surface;

namespace form
{
	using kairo.unity.graph;
	using Random = System.Random;

	/// <summary>
	/// サブフォーム。
	/// </summary>
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Every table here has 16 entries indexed by eventType_, so eventType_ must lie in 0..15;
		/// a type's row can reuse another type's method, as types 10 and 11 share the same
		/// renderers.
		/// </summary>
		private void InitEvent()
		{
			EventInitMethod[] initMethods = new EventInitMethod[] {
				this.InitEventNormal, this.InitEventNormal, this.InitEventNewCustomer, this.InitEventPresent, this.InitEventRemovalRequest, this.InitEventNormal, this.InitEventOpening, this.InitEventBuildingLevelUp, this.InitEventRankingAchievement, this.InitEventNewBuilding, this.InitEventNewTrain, this.InitEventNormal, this.InitEventNormal, this.InitEventRecruit, this.InitEventUseItem, this.InitEventMove
			};
			EventUpdateMethod[] updateMethods = new EventUpdateMethod[] {
				this.UpdateEventNormal, this.UpdateEventNormal, this.UpdateEventNormal, this.UpdateEventNormal, this.UpdateEventRemovalNormal, this.UpdateEventResearchComplete, this.UpdateEventOpening, this.UpdateEventNormal, this.UpdateEventNormal, this.UpdateEventNewBuilding, this.UpdateEventNewTrain, this.UpdateEventNormal, this.UpdateEventGet, this.UpdateEventNormal, this.UpdateEventUseItem, this.UpdateEventMove
			};
			EventRenderMethod[][] renderMethods = new EventRenderMethod[][] {
				new EventRenderMethod[] {
										this.DrawEventHappy,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventSad,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventNewCustomer,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventPresent,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventRemovalRequest
									},
				new EventRenderMethod[] {
										this.DrawEventResearchCompelte,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventOpening
									},
				new EventRenderMethod[] {
										this.DrawEventBuildingLevelUp,
										this.DrawEventBuildingLevelUpText
									},
				new EventRenderMethod[] {
										this.DrawEventRankingAchievement,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventNewBuilding,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventNewTrain,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventNewTrain,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventGet,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventRecruit,
										this.DrawEventText
									},
				new EventRenderMethod[] {
										this.DrawEventUseItem,
										this.DrawEventUseItemText
									},
				new EventRenderMethod[] {
										this.DrawEventMove,
										this.DrawEventMoveText
									}
			};
			// Renderers are added with += and not assigned, so each one in a row runs in order on
			// every draw, for example the picture and then the text.
			EventInitializer = initMethods[eventType_];
			EventUpdater = updateMethods[eventType_];
			foreach (EventRenderMethod eventRenderMethod in renderMethods[eventType_]) {
				EventRender += eventRenderMethod;
			}
			// Padding the type to two digits with '0' gives names such as "img_07.inf" and
			// "seb_07.inf" for type 7.
			string uri = "img_" + StringUtil.FormatString(string.Empty + eventType_, 2, '0') + ".inf";
			string seUri = "seb_" + StringUtil.FormatString(string.Empty + eventType_, 2, '0') + ".inf";
			resEvent_ = new ResourceManager(uri, seUri, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			resEvent_.Load(RecordStore.ReadRecord(1, 1), 3);
			// DrawEvent uses this per-type value as the background image index drawn under the
			// event in windowed mode.
			array2_ = new int[] {
								2,
								1,
								2,
								2,
								2,
								2,
								2,
								2,
								2,
								2,
								2,
								2,
								2,
								2,
								2,
								1
							};
			// The initializer runs only after resEvent_ and array2_ are set, so it can use both.
			EventInitializer();
			// Types 4 and 14 store -1 here and every other type stores a positive number; the
			// value is kept in jingle_.
			int[] jingles = new int[] {
								9,
								10,
								9,
								9,
								-1,
								9,
								7,
								9,
								9,
								6,
								6,
								7,
								6,
								9,
								-1,
								9
							};
			jingle_ = jingles[eventType_];
		}

		private bool UpdateEvent()
		{
			return EventUpdater();
		}

		/// <summary>
		/// Full-screen events draw at the origin with no window. Otherwise the window, the
		/// background image at (3, 28) and then the renderers are drawn at that same offset.
		/// </summary>
		private void DrawEvent(Graphics g)
		{
			if (eventIsFullScreen_) {
				EventRender(g, 0, 0);
				return;
			}
			DrawWindow(g, eventTitle_, winFlag_);
			int x = 3;
			int y = 28;
			resEvent_.DrawSeb(g, x, y, array2_[eventType_]);
			EventRender(g, x, y);
		}

		/// <summary>
		/// Settings span two pages; DrawConfig shows up to nine rows per page.
		/// </summary>
		private void InitConfig()
		{
			pagesNum_ = 2;
			scrollList_ = new ScrollList(1, 8, 12, 12, 22, 0, 131072).SetElementSize(220, 22).SetScrollBarOffset(2);
			ScrollListElementRender = new ScrollListElementRenderMethod(DrawConfigListRender);
		}

		private bool UpdateConfig()
		{
			// frame_ cycles 0..39 and drives the bobbing of the value arrows in DrawConfig.
			frame_ = (frame_ + 1) % 40;
			scrollList_.Update(true);
			if (canvas_.CheckKeyRepeat(131072)) {
				// Adding the length before the modulo keeps the index non-negative, so moving up
				// from row 0 wraps to the last row.
				select_ = (select_ - 1 + CONFIG_NAMES.Length) % CONFIG_NAMES.Length;
			}
			if (canvas_.CheckKeyRepeat(524288)) {
				select_ = (select_ + 1) % CONFIG_NAMES.Length;
			}
			int value = GetTouchValue(CONFIG_VALUES[select_], 0);
			// Reversed entries are shown flipped, so a stored 0 is handled as 1 here and flipped
			// back before it is written.
			if (CONFIG_VALUE_REVERSE[select_]) {
				value = (value + 1) % 2;
			}
			// Row 13 stores -1 or an orientation value; it is mapped to 0 or 1 so the left and
			// right keys can step it like the other rows.
			if (select_ == 13) {
				if (value == -1) {
					value = 0;
				} else {
					value = 1;
				}
			}
			int previous = value;
			if (canvas_.CheckKeyRepeat(65536)) {
				value = (value - 1 + CONFIG_VALUE_MAX[select_]) % CONFIG_VALUE_MAX[select_];
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				value = (value + 1) % CONFIG_VALUE_MAX[select_];
			}
			// The value is written back only when a key changed it, after the display mapping is
			// undone. Example: a reversed entry storing 0 shows 1; with a maximum of 2, a right
			// press gives 0, which flips back to a stored 1.
			if (previous != value) {
				if (CONFIG_VALUE_REVERSE[select_]) {
					value = (value + 1) % 2;
				}
				if (select_ == 13) {
					if (value == 0) {
						value = -1;
					} else {
						// Choosing the second option of row 13 stores the app's current
						// orientation and not a fixed number.
						value = app_.GetOrientation();
					}
				}
				// Row 3 also loads or releases every image in resFukidashi_ at once, depending on
				// the chosen value.
				if (select_ == 3) {
					if (value == 0) {
						apdat_.resFukidashi_.UseAllImages();
					} else {
						apdat_.resFukidashi_.UnuseAllImages();
					}
				}
				SetTouchValue(CONFIG_VALUES[select_], value);
			}
			if (canvas_.CheckKeyRepeat(33554432)) {
				page_ = (page_ + 1) % pagesNum_;
			} else if (canvas_.CheckKeyRepeat(67108864)) {
				page_ = (page_ - 1 + 2) % pagesNum_;
			}
			// Settings are saved when the form closes. A save exception is only logged, and only
			// when PRINT is set, so the form pops either way.
			if (apdat_.IsPushSoftLabel(3)) {
				try {
					apdat_.SaveSystem();
				}
				catch (Exception ex) {
					if (kairo.common.cfg.Config.PRINT) {
						Log.Info(ex);
					}
				}
				return Pop();
			}
			return true;
		}

		private void DrawConfig(Graphics g)
		{
			DrawWindow(g, "設定", 1);
			DrawArrowLR(g, 14, 84, 18, 16, 25, 26, 2);
			int[] windowRect = new int[10] { 0, 0, 0, 0, 0, 0, 24, 212, 104, 10 };
			int left = windowRect[MyFormBase.WNDRET_BOX_LEFT] + 10;
			int y = windowRect[MyFormBase.WNDRET_BOX_TOP] + 10;
			int valueLeft = left + 65;
			int valueRight = windowRect[MyFormBase.WNDRET_BOX_RIGHT] - 15;
			int labelWidth = 36;
			// Page 0 shows rows 0..8 and page 1 shows rows 9 up to the end of CONFIG_NAMES.
			int index = page_ * 9;
			while (index < CONFIG_NAMES.Length) {
				if (index > page_ * 9 + 8) {
					break;
				}
				if (index == 10 || index == 11) {
					labelWidth = 54;
				} else if (index == 13) {
					labelWidth = 48;
				}
				if (select_ == index) {
					g.SetColor(159, 189, 255);
					if (Jp()) {
						g.FillRect(left - 1, y - 1, labelWidth + 2, 14f);
					} else {
						g.FillRect(left - 1, y - 1, 56f, 14f);
					}
				}
				int valueX = left + 30;
				// A touch area covering the label lets the row be selected by tapping.
				GameView.AddTouch(g, 7, -120, y - 6, 120 + valueX, 22, 131072 | index);
				g.SetColor(30, 30, 30);
				g.DrawString(CONFIG_NAMES[index], left, y);
				int value = GetTouchValue(CONFIG_VALUES[index], 0);
				if (CONFIG_VALUE_REVERSE[index]) {
					value = (value + 1) % 2;
				}
				// Rows 10 and 11 are numeric: they show the number, two step areas on either side
				// and a drag area between valueLeft + 25 and valueRight - 25 bound to the same
				// stored value.
				if (index == 10 || index == 11) {
					g.SetColor(main.AppData.ColorBlack);
					g.DrawString(value, valueLeft - 12, y, 4);
					GameView.AddTouch(g, 23, valueX, y - 6, valueLeft + 20 - valueX, 22, 131072 | index, TouchOption.Create().ExtendValues(65552));
					GameView.AddTouch(g, 22, valueRight - 20, y - 6, 240, 22, 131072 | index, TouchOption.Create().ExtendValues(65554));
					GameView.AddTouch(g, 21, valueLeft + 25, y - 6, valueRight - valueLeft - 50, 22, CONFIG_VALUES[index], TouchOption.Drag(g.GetOriginX() + valueLeft + 25, g.GetOriginY(), valueRight - valueLeft - 50, 0, 6).Flag(4)
						.ExtendValues(131072 | index));
				} else {
					for (int i = 0; i < CONFIG_VALUE_NAMES[index].Length; i++) {
						// ClampMin makes sure there are at least two divisions, so a row with a
						// single option still gets a half-width slot.
						int[] area = apdat_.GetEvenlyDivisionArea(valueLeft, valueRight, 2, i, main.AppData.ClampMin(CONFIG_VALUE_NAMES[index].Length, 2));
						bool selected = false;
						if (index == 13) {
							if (i == 0 && value == -1) {
								selected = true;
							}
							if (i == 1 && value != -1) {
								selected = true;
							}
						} else if (value == i) {
							selected = true;
						}
						if (selected) {
							// Rows with three options get a narrower highlight box, 24 instead of
							// 48 pixels, so the boxes do not overlap.
							int boxWidth = 48;
							if (CONFIG_VALUE_NAMES[index].Length == 3) {
								boxWidth = 24;
							}
							g.SetColor(159, 189, 255);
							g.FillRect(area[0] + (area[1] - area[0]) / 2 - (boxWidth + 4) / 2 - 1, y - 1, boxWidth + 4 + 2, 14f);
						}
						g.SetColor(30, 30, 30);
						// With ADMOB_ENABLE set, the first option of row 13 is drawn grey.
						if (index == 13 && i == 0 && kairo.common.cfg.Config.ADMOB_ENABLE) {
							g.SetColor(128, 128, 128);
						}
						g.DrawString(CONFIG_VALUE_NAMES[index][i], area[0] + (area[1] - area[0]) / 2, y, 2);
						int touchValue;
						if (index == 13) {
							if (i == 0) {
								touchValue = -1;
							} else {
								touchValue = app_.GetOrientation();
							}
						} else {
							touchValue = i;
							// Each tap target carries the stored value, not the shown index, so
							// reversed rows flip it here.
							if (CONFIG_VALUE_REVERSE[index]) {
								touchValue = (touchValue + 1) % 2;
							}
						}
						// The first target stretches back to valueX and the last one runs far to
						// the right, so both edges of the row can be tapped.
						if (i == 0) {
							GameView.AddTouch(g, 7, valueX, y - 6, area[1] + 2 - valueX, 22, Tv(CONFIG_VALUES[index], touchValue), TouchOption.Create().ExtendValues(131072 | index));
						} else if (i == CONFIG_VALUE_NAMES[index].Length - 1) {
							GameView.AddTouch(g, 7, area[0] - 2, y - 6, 240, 22, Tv(CONFIG_VALUES[index], touchValue), TouchOption.Create().ExtendValues(131072 | index));
						} else {
							GameView.AddTouch(g, 7, area[0] - 2, y - 6, area[1] - area[0] + 4, 22, Tv(CONFIG_VALUES[index], touchValue), TouchOption.Create().ExtendValues(131072 | index));
						}
					}
					// frame_ % 40 / 10 gives an offset of 0..3, and the two arrows move in
					// opposite directions.
					apdat_.resCom_.DrawSeb(g, valueLeft - 6 - frame_ % 40 / 10 + 2, y + 4 + 2 - 6, 8, 0, 0);
					apdat_.resCom_.DrawSeb(g, valueRight + frame_ % 40 / 10 + 2, y + 4 + 2 - 6, 8, 0, 1);
				}
				index++;
				y += 22;
			}
		}

		private void InitManual()
		{
			// Picks the text column of each manual entry: column 0 when APPLI_TYPE is 2, otherwise
			// column 1.
			int langReg = kairo.common.cfg.Config.APPLI_TYPE == 2 ? 0 : 1;
			textAry_ = new string[apdat_.manuals_.Length];
			for (int i = 0; i < textAry_.Length; i++) {
				Manual manual = apdat_.manuals_[i];
				textAry_[i] = manual.texts_[langReg];
			}
			textLay_ = new TextLayout();
			textLay_.SetSize(Jp() ? 180 : 200, (Jp() ? 172 : 192));
			textLay_.SetLineSpace(4);
			textLay_.SetColor(main.AppData.ColorBlack);
			textLay_.SetText(textAry_[page_]);
			textLay_.Flush();
			// Each train state holds x, y, speed (positive moves right, negative moves left), a
			// frame counter, a stop flag and a car count. The first train starts off the left edge
			// and the second starts at the right.
			doubleArray_ = new int[2][] {
				new int[6] { -36, 53, ext.util.Lib.Random(3, 10), 0, 0, ext.util.Lib.Random(1, 15) },
				new int[6] { 216, 64, ext.util.Lib.Random(-10, -3), 0, 0, ext.util.Lib.Random(1, 15) }
			};
		}

		private bool UpdateManual()
		{
			// The trains move only while the last page is shown.
			if (page_ == textAry_.Length - 1) {
				foreach (int[] train in doubleArray_) {
					// A stopping train has three 100-frame phases: it eases in to its stop x, bobs
					// one pixel every 10 frames while stopped, then eases out past the far edge.
					if (train[4] == 1) {
						if (train[2] > 0) {
							if (train[3] < 100) {
								train[0] = kairo.unity.graph.Graph.Easing(-36, 56, 100, train[3], 100);
							} else if (train[3] >= 100 && train[3] < 200) {
								train[1] = 53 + train[3] / 10 % 2;
							} else {
								train[0] = kairo.unity.graph.Graph.Easing(56, 216 + train[5] * 36, 100, train[3] - 200, -100);
								train[1] = 53;
							}
						} else if (train[3] < 100) {
							train[0] = kairo.unity.graph.Graph.Easing(216, 150, 100, train[3], 100);
						} else if (train[3] >= 100 && train[3] < 200) {
							train[1] = 64 + train[3] / 10 % 2;
						} else {
							train[0] = kairo.unity.graph.Graph.Easing(150, -36 - train[5] * 36, 100, train[3] - 200, -100);
							train[1] = 64;
						}
					} else {
						train[0] += train[2];
					}
					train[3]++;
					// A train respawns once all its cars are off screen. With 5 cars, a
					// right-moving train resets when x reaches 216 + 5 * 36 = 396, and it gets a
					// new speed, stop flag and car count.
					if (train[0] >= 216 + train[5] * 36 && train[2] > 0) {
						train[0] = -36;
						train[2] = ext.util.Lib.Random(3, 10);
						train[3] = 0;
						train[4] = ext.util.Lib.Choose(20, 1, 0);
						train[5] = ext.util.Lib.Random(1, 15);
					} else if (train[0] <= -36 - train[5] * 36 && train[2] < 0) {
						train[0] = 216;
						train[2] = ext.util.Lib.Random(-10, -3);
						train[3] = 0;
						train[4] = ext.util.Lib.Choose(20, 1, 0);
						train[5] = ext.util.Lib.Random(1, 15);
					}
				}
			}
			frame_ = (frame_ + 1) % 20;
			int prevPage = page_;
			if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1) % apdat_.manuals_.Length;
			} else if (canvas_.CheckKeyRepeat(65536)) {
				page_ = (page_ - 1 + apdat_.manuals_.Length) % apdat_.manuals_.Length;
			}
			// The text is laid out again only when the page actually changed.
			if (prevPage != page_) {
				textLay_.SetText(textAry_[page_]);
				textLay_.Flush();
			}
			if (apdat_.IsPushSoftLabel(3, 1048576)) {
				return Pop();
			}
			return true;
		}

		private void DrawManual(Graphics g)
		{
			DrawWindow(g, string.Concat(LT("遊び方"), " ", page_ + 1, " / ", textAry_.Length));
			DrawArrowLR(g, 14, 184, 18, 16, 16, 18);
			Lib.FillBox(g, 7, 32, 222, 202, Lib.GetColorOfRGB(229, 228, 226));
			if (page_ == textAry_.Length - 1) {
				g.SetColor(main.AppData.ColorBlack);
				g.DrawString("このゲームについて", 120f, 70f, 2);
				g.SetColor(135, 209, 254);
				g.DrawRect2(10f, 89f, 216f, 64f);
				g.ClipRect(11f, 90f, 214f, 62f, true);
				apdat_.resCom2_.DrawSeb(g, 11, 90, 101);
				// Cars are spaced 31 pixels apart and trail behind the lead car, to its left when
				// the train moves right and to its right when it moves left; all drawing stays
				// inside the clip set above.
				foreach (int[] train in doubleArray_) {
					if (train[2] > 0) {
						for (int i = 0; i < train[5]; i++) {
							int x = 10 + train[0] - i * 31;
							int y = 89 + train[1];
							apdat_.resCom2_.DrawSeb(g, x, y, 104, 1);
						}
					} else {
						for (int i = train[5] - 1; i >= 0; i--) {
							int x = 10 + train[0] + i * 31;
							int y = 89 + train[1];
							apdat_.resCom2_.DrawSeb(g, x, y, 104, 2);
						}
					}
				}
				g.PopClip();
				g.SetColor(main.AppData.ColorBlack);
				g.DrawString(LT("箱庭シティ鉄道") + ((!kairo.common.cfg.Config.TRIAL_VERSION) ? string.Empty : (" " + LT("体験版"))), 120f, 162f, 2);
				g.DrawString("(C)サンプルソフト", 120f, 178f, 2);
				GameView.AddTouch(2, TouchOption.Create(2));
			} else {
				textLay_.Draw(g, Jp() ? 28 : 18, (Jp() ? 47 : 37));
				GameView.AddTouch(2, TouchOption.Create(2));
			}
		}

		private void InitSave()
		{
			text_ = "ゲームセーブ中";
			selectButtons_ = new string[] { "了解" };
		}

		private bool UpdateSave()
		{
			// State 0 only advances to 1, so one update pass goes by with the in-progress text
			// before the save is attempted in state 1.
			if (saveState_ == 0) {
				saveState_ = 1;
			} else if (saveState_ == 1) {
				try {
					apdat_.SaveGame();
					text_ = "ゲームセーブ完了";
				}
				catch (Exception ex) {
					if (kairo.common.cfg.Config.PRINT) {
						Log.Error(ex);
					}
					// The failure text includes saveLine_ and the exception so the failing step
					// can be seen.
					text_ = "セーブに失敗しました【" + apdat_.saveLine_ + "】" + ex;
				}
				saveState_ = 2;
			} else if (saveState_ == 2 && apdat_.IsPushSoftLabel(3, 1048576)) {
				return Pop();
			}
			return true;
		}

		private void DrawSave(Graphics g)
		{
			DrawWindow(g, "メッセージ");
			int left = 8;
			int top = 33;
			Lib.FillBox(g, left, top, DialogBoxWidth, DialogBoxHeight, new int[2] { Lib.GetColorOfRGB(197, 205, 219), Lib.GetColorOfRGB(245, 251, 247) });
			DialogTextRender(g, left, top);
			if (saveState_ == 2) {
				int count = selectButtons_.Length;
				// Buttons are 94 wide and 120 apart, so one button gives a total width of 94,
				// centred within the window width.
				int totalWidth = 120 * count - 26;
				left = (main.AppData.WINDOW_SIZES[1][0] - totalWidth) / 2;
				top = 114;
				for (int i = 0; i < count; i++) {
					int x = left + 120 * i;
					int y = top;
					DrawButton(g, selectButtons_[i], x, y, 94, 0, 0);
				}
				GameView.AddTouch(2);
			}
		}

		public static SubForm MakeNews(int id, string arg, Mail mail = null)
		{
			main.AppData instance = main.AppData.GetInstance();
			News news = instance.news_[id];
			// The news text is filled in with arg through Replace before it is laid out.
			string text = instance.Replace(news.text_, arg);
			SubForm form = new SubForm(7) {
				x_ = 0,
				y_ = 0,
				select_ = 0,
				text_ = text,
				newsTitle_ = news.title_,
				textLay_ = new TextLayout(false, false)
			};
			form.textLay_.SetSize(220f, 125f);
			form.textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
			form.textLay_.SetLineSpace(6);
			form.textLay_.SetAnchor(17);
			form.textLay_.SetText(text);
			form.textLay_.Flush();
			form.page_ = 0;
			// Pages hold 7 lines of 18 pixels. Example: a text height of 100 gives (106 / 18 + 6)
			// / 7 = (5 + 6) / 7 = 1 page.
			form.pagesNum_ = ((form.textLay_.GetHeight() + 6) / 18 + 6) / 7;
			form.mail_ = mail;
			return form;
		}

		private void InitNews()
		{
		}

		private bool UpdateNews()
		{
			// dialog_ is set when the delete confirmation is pushed and is checked on the first
			// update after it returns. A result of 1 runs the mail's script, removes the mail and
			// closes the news.
			if (dialog_ != null) {
				SubForm subForm = dialog_;
				dialog_ = null;
				if (subForm.result_ == 1) {
					MailManager.ExecScript(mail_, false);
					MailManager.RemoveMail(mail_);
					return Pop();
				}
			}
			frame_ = (frame_ + 1) % 20;
			if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1 + pagesNum_) % pagesNum_;
			} else if (canvas_.CheckKeyRepeat(65536)) {
				page_ = (page_ - 1 + pagesNum_) % pagesNum_;
			} else if (canvas_.CheckKeyPulse(1048576) || (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))) {
				page_++;
				if (page_ >= pagesNum_) {
					return Pop();
				}
			} else {
				if (canvas_.CheckKeyPulse(33554432)) {
					dialog_ = MakeDialog("ニュースを削除しますか？", ButtonHaiIIe, 0, "確認");
					return Push(dialog_);
				}
				if (apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}
			return true;
		}

		private void DrawNews(Graphics g)
		{
			DrawWindow(g, LT("はこにわ通信") + " " + (page_ + 1) + " / " + pagesNum_);
			if (pagesNum_ > 1) {
				DrawArrowLR(g, 14, 184, 18, 16, 16, 18);
			}
			int x = 11;
			int y = 28;
			apdat_.resCom2_.DrawSeb(g, x, y, 48);
			x = 2;
			y = 73;
			Lib.FillBox(g, x, y, 232, 21, new int[2] { Lib.GetColorOfRGB(195, 195, 195), Lib.GetColorOfRGB(248, 248, 248) });
			g.SetColor(131, 131, 131);
			g.DrawString(newsTitle_, x + 116, y + 10, 34);
			x = 2;
			y = 96;
			Lib.FillBox(g, x, y, 232, 140, new int[2] { Lib.GetColorOfRGB(195, 195, 195), Lib.GetColorOfRGB(248, 248, 248) });
			textLay_.SetGraphicsScale(g.GetScale());
			textLay_.SetFontSize(g.GetFont().GetSize());
			// The vertical offset page_ * 18 * 7 matches the 7-line pagination computed in
			// MakeNews.
			textLay_.Draw(g, x + 6, y + 7, page_ * 18 * 7);
			GameView.AddTouch(2, TouchOption.Create(2));
			DrawButton(g, "削除する", 20, 241, 94, 5, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
			DrawButton(g, "閉じる", 124, 241, 94, 5, 65558, TouchOption.Create().Margin(10, 10, 10, 10));
		}

		public static SubForm CreateWait(int wait)
		{
			return new SubForm(8) {
				wait_ = wait
			};
		}

		private void InitWait()
		{
		}

		private bool UpdateWait()
		{
			// Counts value1_ down once per update and pops when it reaches zero or below.
			value1_--;
			if (value1_ <= 0) {
				return Pop();
			}
			return true;
		}

		private void DrawWait(Graphics g)
		{
		}

		/// <summary>
		/// With clear set to false, the existing menus_ array is overwritten in place, so it must
		/// already be at least as long as menus.
		/// </summary>
		private void AddMainMenu(int[] menus, bool clear = true)
		{
			if (clear) {
				menus_ = new int[menus.Length];
			}
			for (int i = 0; i < menus.Length; i++) {
				menus_[i] = menus[i];
			}
		}

		/// <summary>
		/// Follows the same in-place rule for subMenus_, and also resizes scrollList_ when one
		/// exists.
		/// </summary>
		private void AddSubMenu(int[] menus, bool clear = true)
		{
			if (clear) {
				subMenus_ = new int[menus.Length];
			}
			for (int i = 0; i < menus.Length; i++) {
				subMenus_[i] = menus[i];
			}
			if (scrollList_ != null) {	// タブを替えたら一覧の数も替える
				scrollList_.SetElementsNum(subMenus_.Length);
				scrollList_.SetElementsMaxNum(subMenus_.Length);
			}
		}

		/// <summary>
		/// Grows the array by one, with null treated as empty. The ref parameter replaces the
		/// caller's array with the longer copy.
		/// </summary>
		private void AddMenu(ref int[] menus, int menuId)
		{
			if (menus == null) {
				menus = new int[0];
			}
			int[] newMenus = new int[menus.Length + 1];
			if (menus.Length > 0) {
				java.lang.JSystem.Arraycopy(menus, 0, newMenus, 0, menus.Length);
			}
			newMenus[menus.Length] = menuId;
			menus = newMenus;
		}

		private void InitMainMenu()
		{
			// Totals for customers, property, average quality and the monthly income subtotal are
			// cached once here, not recomputed each frame.
			focus_ = 0;
			value1_ = apdat_.map_.TotalCustomers();
			value2_ = apdat_.TotalProperty();
			value3_ = apdat_.map_.AverageQuality();
			BalanceRecordManager instance = BalanceRecordManager.GetInstance();
			longValue1_ = instance.ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly);
			AddMainMenu(MAIN_MENU);
			// The sub menu is chosen by select_ and filled before the scroll list is built, so the
			// list's element count matches subMenus_.Length.
			AddSubMenu(SUB_MENU[select_]);
			UpdateSoftLabel();
			scrollList_ = new ScrollList(1, 5, subMenus_.Length, subMenus_.Length, 36, 2, 786432);
		}
	}
}
