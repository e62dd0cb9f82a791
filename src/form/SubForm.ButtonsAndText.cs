/*
 * Draws the reusable pieces of the sub-form's screens: list rows for ranking bonuses, station
 * profits, season events, chip affinities and facilities, plus buttons, icons, arrows, a generic
 * scroll list and string helpers. Row renderers take an index and look up their entry in the
 * shared ary1_ (facilities go through page_ first), then paint boxes, sprites and text at the
 * given position. Many of them finish by registering a touch area with GameView.AddTouch, so they
 * must run inside the frame's drawing pass. Animated details such as bobbing icons are derived
 * from loopCounter_, and DrawScrollList lays out elements and hands each visible one to
 * ScrollListElementRender.
 */
using System;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.util;
using kairo.unity.graph;
using ext.util;
using data;
using game;
using main;
using java.lang;
using Integer = System.Int32;
using Math = System.Math;
using Thread = java.lang.Thread;
using Runnable = java.lang.JRunnable;
using Runtime = java.lang.Runtime;
using System.Text.RegularExpressions;
using java.util;
using System.Runtime.CompilerServices;

namespace form {
	public partial class SubForm : MyFormBase, Runnable {

		private void DrawRankingBonusBox(Graphics g, int x, int y, int type, int value) {
			Lib.FillBox(g, x, y, 121, 31, new int[]{Color(77, 63, 31, 255), Color(101, 81, 46, 255)});
			DrawRankingBonusIcon(g, x + 5, y, type, value);
			DrawRankingBonusName(g, x + 5 + 72, y + 15, type, value);
		}

		/// <summary>
		/// Type 1 treats value as an index into apdat_.itemData_ and draws that item's icon; every
		/// other type draws a plain box with the sprite RANKING_BONUS_ICON_SEBS[type].
		/// </summary>
		private void DrawRankingBonusIcon(Graphics g, int x, int y, int type, int value) {
			if (type == 1){
				data.ItemData itemData = apdat_.itemData_[value];
				DrawItemIcon(g, itemData, x, y, false, false, false, true);
			} else {
				Lib.FillBox(g, x, y, 31, 31, new int[]{Color(255, 236, 181, 255), Color(225, 194, 108, 255)});
				apdat_.resCom_.DrawSebAnchor(g, x + 10 + 5, y + 15, RANKING_BONUS_ICON_SEBS[type], 34);
			}
		}

		/// <summary>
		/// Type 1 shows the item's name; type 0 formats value through YEN with the "万" unit; any
		/// other type draws the bare number.
		/// </summary>
		private void DrawRankingBonusName(Graphics g, int x, int y, int type, int value) {
			if (type == 1){
				data.ItemData itemData = apdat_.itemData_[value];
				g.SetColor(AppData.ColorWhite);
				g.DrawString(itemData.name_, x, y, 34);
			} else {
				string str = string.Empty + value;
				if (type == 0) {
					str = YEN("万", value);
				}
				apdat_.DrawNumImage(g, str, 26, x, y, 34, false, 100);
			}
		}

		/// <summary>
		/// ary1_ holds boxed map indices here, so index picks a map, not a list slot.
		/// </summary>
		private void StationProfitsListRender(Graphics g, int index, int x, int y) {
			Integer mapIndex = (Integer)ary1_.ElementAt(index);
			MapData mapData = apdat_.mapList_[mapIndex];
			Lib.FillBox(g, x, y, 200, 44, new int[]{Color(138, 138, 138, 255), Color(255, 243, 235, 255)});
			int mx = x + 1;
			int my = y + 1;
			g.ClipRect(mx, my, 45, 42, true);
			g.DrawImage(apdat_.resCom2_.img[mapData.imgId_], mx, my, 1, 25, 45, 42);
			g.PopClip();
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(mapData.name_, x + 51, y + 10);
			g.DrawString(apdat_.GetStationName(mapIndex), x + 139, y + 10);
			// The number is drawn first because its returned width places the sprite just left of
			// it; maps without save data get a placeholder line and a darkened box instead.
			if (apdat_.SaveDataExists(mapIndex)) {
				int w = apdat_.DrawNumImage(g, YEN("万", apdat_.GetMapLastProfits(mapIndex)), 26, x + 193, y + 28, 4, false, 100);
				apdat_.resCom_.DrawSebAnchor(g, x + 193 - w - 2, y + 27, 34, 4);
			} else {
				g.DrawString("まだ開発していません…", x + 45 + 76, y + 27, 2);
				Lib.FillAlpha(g, Lib.BLACK, x, y, 200, 44);
			}
			g.PopFont();
		}

		/// <summary>
		/// ary1_ holds SeasonEventData and the parallel arrays array1_ and array2_ hold, per row,
		/// the value tested for emptiness and the check-box animation frame.
		/// </summary>
		private void DrawSeasonEventSelectListBox(Graphics g, int x, int y, int index) {
			SeasonEventData seData = ((SeasonEventData)ary1_.ElementAt(index));
			bool empty = array1_[index] == 0;
			Lib.FillBox(g, x, y, 212, 38, new int[]{Color(228, 228, 228, 255), AppData.ColorWhite});
			DrawCheckBox(g, x + 5, y + 12, index, array2_[index], empty);
			g.PushFont(10);
			// Only events with state_ 1 show month, name and cost; any other state shows a
			// question-mark placeholder.
			if (seData.state_ == 1) {
				g.SetColor(97, 97, 97);
				g.DrawString(LT("<0>月", seData.month_ + 1), x + (Jp() ? 65 : 80), y + 5, 4);
				g.SetColor(empty ? Color(184, 184, 184, 255) : Color(97, 97, 97, 255));
				g.DrawString(seData.name_, x + (Jp() ? 69 : 84), y + 5);
				if (empty) {
					// The cost is drawn at half alpha for empty rows, and the render mode is
					// restored right after so later drawing is unaffected.
					g.SetRenderMode(0, 128);
				}
				int cost = SeasonEventManager.GetInstance().GetCost(seData);
				int w = DrawCostNumImage(g, seData.costType_, cost, 26, x + 206, y + 23, 4);
				if (empty) {
					g.SetRenderMode();
				}
				// The warning sprite sits left of the cost number and bobs one pixel:
				// (loopCounter_ / 10) % 2 gives 0 for ten ticks, then 1 for ten.
				if (!apdat_.CheckCost(cost, seData.costType_)) {
					apdat_.resCom_.DrawSebAnchor(g, x + 206 - w - 2 - 9, y + 23 - 7 + (loopCounter_ / 10) % 2, 138, 2);
				}
			} else {
				g.SetColor(97, 97, 97);
				g.DrawString("？？？？", x + 122, y + 19, 34);
			}
			g.PopFont();
			// 131072 | index packs the row index into the touch value, so a row-3 tap yields
			// 131075.
			surface.GameView.AddTouch(g, 11, x, y, 212, 38, 131072 | index, TouchOption.Create().Margin(0, 0, 0, 0));
		}
		/// <summary>
		/// The caller passes its empty flag as isChecked; the knob eases between offsets 16 and -1
		/// and alpha between 128 and 255, in opposite directions for the two states, as frame
		/// advances.
		/// </summary>
		private void DrawCheckBox(Graphics g, int x, int y, int index, int frame, bool isChecked) {
			Lib.FillBox(g, x, y, 38, 14, new int[]{Color(151, 152, 183, 255), Color(84, 84, 113, 255)});
			int xOffset;
			int alpha;
			if (isChecked) {
				xOffset = Graph.Easing(16, -1, 5, frame, 80);
				alpha = Graph.Easing(128, 255, 5, frame, 80);
			} else {
				xOffset = Graph.Easing(-1, 16, 5, frame, 80);
				alpha = Graph.Easing(255, 128, 5, frame, 80);
			}
			g.SetRenderMode(0, alpha);
			apdat_.resGame2_.DrawSeb(g, x + xOffset, y - 5, 13, 0);
			g.SetRenderMode();
		}

		/// <summary>
		/// Chooses a state-dependent random line for the researcher level-up dialog and stores it
		/// with two fixed sub-texts in textAry_.
		/// </summary>
		private void UpdateResearcherLevelUpTexts() {
			bool noItem = true;
			// ary1_ is assumed to hold ItemData; noItem stays true when the list is empty or every
			// stock is zero.
			foreach (ItemData itemData in (Vector<object>)ary1_) {
				if (itemData.GetStock() > 0) {
					noItem = false;
					break;
				}
			}
			int stateIndex;
			// Being at maximum level takes priority over having no items.
			if (researcher_.IsLevelMax()) {
				stateIndex = 1;
			} else if (noItem) {
				stateIndex = 2;
			} else {
				stateIndex = 0;
			}
			string[] textsA = RESEARCHER_LEVEL_UP_TEXTS[0][stateIndex];
			// One of the texts for the chosen state is picked at random, then the level maximum is
			// substituted into it.
			string text = textsA[Lib.Random(textsA.Length)];
			text = LT(text, researcher_.GetLevelMax());
			string subText1 = RESEARCHER_LEVEL_UP_TEXTS[1][0][0];
			string subText2 = RESEARCHER_LEVEL_UP_TEXTS[2][0][0];
			textAry_ = new string[]{text, subText1, subText2};
		}

		/// <summary>
		/// Each row shows two chip models side by side, the first labelled with the effect and
		/// value, the second with its name only when its state_ is 1.
		/// </summary>
		private void AffinityListRender(Graphics g, int index, int x, int y) {
			data.AffinityData affinityData = ((data.AffinityData)ary1_.ElementAt(index));
			data.ChipModel chipModel1 = apdat_.chipModels_[affinityData.chipModel1_];
			data.ChipModel chipModel2 = apdat_.chipModels_[affinityData.chipModel2_];
			bool negative = data.AffinityData.GetValue(affinityData, 1) < 0;
			string color1 = string.Empty;
			string color2 = string.Empty;
			// A negative value is wrapped in a red color tag for the text renderer.
			if (negative) {
				color1 = "<co=ff0000>";
				color2 = "</co>";
			}
			string value = data.AffinityData.GetEffect(affinityData) +"  "+ color1 + data.AffinityData.GetValueStr(affinityData, 1) + color2;
			DrawAffinityListBox(g, chipModel1, value, x, y);
			string name = chipModel2.state_ == 1 ? chipModel2.name_ : "????";
			DrawAffinityListBox(g, chipModel2, name, x + 108, y);
			// The link sprite bobs between 0 and 1; for a negative affinity it is half transparent
			// and bobs between 0 and -1 instead.
			int plusFrame = (loopCounter_ / 10) % 2;
			if (negative) {
				g.SetRenderMode(0, 128);
				plusFrame *= -1;
			}
			apdat_.resCom_.DrawSebAnchor(g, x + 104, y + 31 + plusFrame, 148, 34);
			if (negative) {
				g.SetRenderMode();
			}
		}

		/// <summary>
		/// A model with state_ 0 is hidden behind a dark box with a placeholder; otherwise the
		/// model is drawn centered in the 100x64 box.
		/// </summary>
		private void DrawAffinityListBox(Graphics g, data.ChipModel model, string text, int x, int y) {
			if (model.state_ == 0) {
				Lib.FillBox(g, x, y, 100, 64, Color(81, 81, 81, 255));
				g.SetColor(211, 211, 211);
				g.DrawString("????", x + 50, y + 32, 34);
			} else {
				Lib.FillBox(g, x, y, 100, 64, Color(211, 211, 211, 255));
				DrawChipModel(g, x + 50, y, 100, 64, y, model);
			}
			g.PushFont(10);
			g.SetRenderMode(1, 192);
			Lib.DrawTextBox2(g, text, AppData.ColorBlack, x + 5, y + 49, 90, 14, new int[]{Color(199, 199, 156, 255), Color(238, 235, 213, 255)});
			g.SetRenderMode();
			g.PopFont();
		}

		/// <summary>
		/// ary1_ holds one vector of buildings per page, so page_ selects the page and index the
		/// building on it.
		/// </summary>
		private void FacilityListBoxRender(Graphics g, int index, int x, int y) {
			Vector<Building> facilities = (Vector<Building>)ary1_.ElementAt(page_);
			Building facility = facilities.ElementAt(index);
			DrawFacilityBox(g, x, y, facility);
		}

		/// <summary>
		/// The header row (thumbnail, floor label, build number, name) is always drawn; mode_ 0
		/// adds visitor count and equipment slots, mode_ 1 adds rent, and other modes add nothing.
		/// </summary>
		private void DrawFacilityBox(Graphics g, int x, int y, Building facility) {
			data.ChipModel chipModel = facility.model_;
			Lib.FillBox(g, x, y, 216, 36, new int[]{Color(193, 193, 193, 255), AppData.ColorWhite});
			int mx = x + 2;
			int my = y + 2;
			Lib.FillBox(g, mx, my, 50, 32, Color(184, 204, 185, 255));
			g.ClipRect(mx, my, 50, 32, true);
			// The model is drawn at half scale inside a clipped 50x32 thumbnail.
			DrawScaledChipModel(g, chipModel, mx + 25 - 15, my + 32 - 14, 50);
			g.PopClip();
			g.SetColor(AppData.ColorBlack);
			Integer floorIndex = facility.mapchip_.floor_;
			apdat_.resGame_.DrawSeb(g, x + 1, y + 24, 11, apdat_.map_.GetFloorLabelFrame(floorIndex));
			g.DrawString(LT("#<0>", facility.GetBuildNo()), x + 78, y + 6, 4);
			g.DrawString(chipModel.name_, x + 85, y + 6);
			if (mode_ == 0) {
				g.PushFont(10);
				g.SetColor(AppData.ColorLightGray);
				g.DrawString("利用", x + 56, y + 25);
				g.DrawString(LT("<0>人", facility.GetVisitorCount()), x + 83, y + 25);
				g.PopFont();
				DrawFacilityEquipmentSlots(g, facility, chipModel, x + 115, y + 25);
			} else if (mode_ == 1) {
				long rent = facility.GetRent();
				int w = apdat_.DrawNumImage(g, YEN("万", rent), 26, x + 213, y + 22, 4, false, 100);
				apdat_.resCom_.DrawSebAnchor(g, x + 213 - w - 3, y + 20, 34, 4);
			}
		}

		/// <summary>
		/// Draws two characters, sprites sebId + 1 and sebId + 2, centered on x and padding apart.
		/// </summary>
		private void DrawSideCharas(Graphics g, int x, int y, int padding, int sebId, Integer frame, Integer imgId) {
			apdat_.DrawChara(g, x - padding/2, y, sebId + 1, frame, imgId, 100);
			apdat_.DrawChara(g, x + padding/2, y, sebId + 2, frame, imgId, 100);
		}

		/// <summary>
		/// Builds a variable-width button from sprite 32: left cap frame 0, middle frame 1
		/// stretched to w - 4, and right cap frame 2 at x + w - 2.
		/// </summary>
		private static void DrawButtonBase(Graphics g, int x, int y, int w) {
			AppData appData = AppData.GetInstance();
			appData.resCom_.DrawSeb(g, x, y, 32, 0);
			appData.DrawSebScale(g, x + 2, y, appData.resCom_.seb[32], 1, w - 4, 24);
			appData.resCom_.DrawSeb(g, x + 2 + w - 4, y, 32, 2);
		}

		/// <summary>
		/// The first tag of the form &lt;...&gt; is drawn separately from the rest of the text; a
		/// touchId of 0 draws the button without a touch area.
		/// </summary>
		public static void DrawButton(Graphics g, string str, int x, int y, int w, int touchId = 0, int touchValue = 0, TouchOption touchOption = null) {
			DrawButtonBase(g, x, y, w);
			g.SetColor(50, 50, 50);
			// The width is measured before the tag is removed, so tag and remaining text are
			// placed as one span centered on the button: the tag from the span's left edge, the
			// rest with anchor 36 from its right edge.
			int width = Lib.StringWidth(g, str);
			System.Text.RegularExpressions.Match series = Regex.Match(str, "<[^>]*>");
			if (series.Success) {
				string tag = series.Value;
				str = str.Replace(tag, string.Empty);
				g.DrawString(tag, x + w/2 - width/2, y + 12, 32);
			}
			g.DrawStringBold(str, x + w/2 + width/2, y + 12, Lib.GetColorOfRGB(215, 215, 215), 36);
			if (touchId != 0) {
				surface.GameView.AddTouch(g, touchId, x, y, w, 24, touchValue, touchOption);
			}
		}

		/// <summary>
		/// Button size comes from the sprite's frame data (entries 4 and 5 of the first sprite),
		/// and the text is laid out inside it with 4 pixels trimmed top and bottom.
		/// </summary>
		private void DrawButton2(Graphics g, string str, int x, int y, int seb, int color, int touchId = 0, int touchValue = 0, TouchOption touchOption = null) {
			Integer[] sprite = apdat_.resCom_.seb[seb].GetSprite(0, 0);
			Integer w = sprite[4];
			Integer h = sprite[5];
			apdat_.resCom_.DrawSeb(g, x, y, seb);
			g.SetColor(50, 50, 50);
			TextLayout.Draw(g, str, x, y + 4, w, h - 8, color, 2, 34);
			if (touchId != 0) {
				surface.GameView.AddTouch(g, touchId, x, y, w, 24, touchValue, touchOption);
			}
		}

		/// <summary>
		/// The character portrait is placed 10 pixels left of where the centered label starts and
		/// clipped to a 14x15 window so only its head shows.
		/// </summary>
		private void DrawButtonWithChara(Graphics g, string str, int x, int y, int w, data.Character chara, int touchId = 0, int touchValue = 0, TouchOption touchOption = null) {
			DrawButton(g, str, x, y, w, touchId, touchValue, touchOption);
			int width = g.GetFont(null).StringWidth(str);
			int cx = x + (w - width)/2 - 10;
			g.ClipRect(cx - 8, y + 5, 14, 15, true);
			apdat_.DrawHuman(g, cx, y + 30, 1, 0, chara, 100, -1);
			g.PopClip();
		}

		/// <summary>
		/// Same three-piece base as DrawButtonBase with a fixed width of 94, plus a coin sprite and
		/// the count to its right.
		/// </summary>
		private void DrawCoinButton(Graphics g, string str, int coinNum, int x, int y, int touchId = 0, int touchValue = 0) {
			apdat_.resCom_.DrawSeb(g, x, y, 32, 0);
			apdat_.DrawSebScale(g, x + 2, y, apdat_.resCom_.seb[32], 1, 90, 24);
			apdat_.resCom_.DrawSeb(g, x + 2 + 94 - 4, y, 32, 2);
			apdat_.resCom_.DrawSeb(g, x + 5, y + 4, 55);
			apdat_.DrawNumImage(g, coinNum, 26, x + 17, y + 12, 1, false, 100);
			g.SetColor(50, 50, 50);
			g.DrawStringBold(str, x + 60, y + 12, Lib.GetColorOfRGB(215, 215, 215), 34);
			if (touchId != 0) {
				surface.GameView.AddTouch(g, touchId, x, y, 94, 24, touchValue);
			}
		}

		private void DrawCancelButton(Graphics g, int x, int y, int key = 22) {
			apdat_.resCom_.DrawSeb(g, x, y, 33);
			// The 22x22 hit area is widened by a 20-pixel margin on each side; 65536 | key packs
			// the key code into the touch value.
			surface.GameView.AddTouch(g, 5, x, y, 22, 22, 65536 | key, TouchOption.Create().Margin(20, 20, 20, 20));
		}

		/// <summary>
		/// A focused button is drawn half transparent with grey text; focus does not stop the touch
		/// area from being added.
		/// </summary>
		private void DrawInvestButton(Graphics g, string str, int x, int y, bool focus, int touchId = 0, int touchValue = 0) {
			if (focus) {
				g.SetRenderMode(0, 128);
			}
			apdat_.resCom_.DrawSeb(g, x, y, 85);
			if (focus) {
				g.SetRenderMode();
			}
			if (focus){
				g.SetColor(189, 189, 189);
			}else{
				g.SetColor(AppData.ColorBlack);
			}
			g.DrawString(str, x + 48, y + 15, 34);
			if (touchId != 0) {
				surface.GameView.AddTouch(g, touchId, x, y, 96, 30, touchValue, TouchOption.Create().Margin(10, 10, 10, 10));
			}
		}

		/// <summary>
		/// scale is a percentage of the sprite size, so a 100x64 sprite at 50 becomes 50x32; a null
		/// model draws nothing.
		/// </summary>
		private void DrawScaledChipModel(Graphics g, data.ChipModel model, int x, int y, int scale) {
			if (model == null) {
				return;
			}
			Seb seb = apdat_.resChip_.seb[model.seb_];
			Integer[] sprite = seb.GetSprite(0, 0);
			Integer w = sprite[4] * scale / 100;
			Integer h = sprite[5] * scale / 100;
			Integer frame = 0;
			// Without flag 8192 the frame is limited via ClampMax against the last frame; type 7
			// always uses frame 2.
			if (!model.Check(8192)) {
				frame = AppData.ClampMax(2, seb.GetMaxFrame() - 1);
			}
			if (model.type_ == 7) {
				frame = 2;
			}
			// Flag 32768 replaces the model with a fixed 60x29 lock sprite.
			if (model.Check(32768)) {
				Seb chipFacilityLock = apdat_.resGame2_.seb[0];
				apdat_.DrawSebScale(g, x, y, chipFacilityLock, 0, 60, 29);
			} else {
				apdat_.DrawSebScale(g, x, y, seb, frame, w, h);
			}
		}

		/// <summary>
		/// Attributes are 1-based: attribute 3 draws frame 2, and 0 or below draws nothing.
		/// </summary>
		private void DrawAttributeIcon(Graphics g, int attribute, int x, int y) {
			Integer index = attribute - 1;
			if (index < 0) {
				return;
			}
			apdat_.resCom_.DrawSeb(g, x, y, 56, index);
		}

		private void DrawItemIcon(Graphics g, ItemData item, int x, int y, bool drawsStock = false, bool darkNoStock = true, bool darkNoMoney = false, bool newMark = true) {
			// Icons come from one sheet of 32-pixel cells, ten per row: icon 23 is cut from column
			// 3, row 2 at (96, 64).
			g.DrawImage(apdat_.resCom2_.img[45], x, y, item.icon_ % 10 * 32, item.icon_ / 10 * 32, 32, 32);
			if (drawsStock) {
				apdat_.DrawNumImage(g, "×" + item.GetStock(), 99, x + 31, y + 24, 4, false, 100);
			}
			// && binds tighter than ||, so the icon is darkened when either the out-of-stock test
			// or the can't-afford test applies.
			if (darkNoStock && item.GetStock() == 0 || darkNoMoney && !apdat_.CheckPoint(item.GetPrice())) {
				Lib.FillAlpha(g, Lib.BLACK, x, y, 32, 32);
			}
			if (newMark && item.new_) {
				apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 65);
			}
			// Every call sets deleteNew_, even when newMark is false.
			item.deleteNew_ = true;
		}

		/// <summary>
		/// Lays elements out in a grid that scrolls vertically when Orientation is 0 and
		/// horizontally otherwise, rendering only those overlapping the visible area.
		/// </summary>
		private void DrawScrollList(Graphics g, int x, int y) {
			Integer baseX = x;
			Integer baseY = y;
			Integer boxWidth = scrollList_.elementWidth;
			Integer boxHeight = scrollList_.elementHeight;
			Integer delta = boxWidth + scrollList_.GetColumnSpace();
			Integer deltaV = scrollList_.GetElementHeight();
			Integer numPerColumn = scrollList_.GetWidth();
			Integer numPerRow = scrollList_.GetHeight();
			// Visible width: 2 columns of width 100 with column space 8 and right margin 4 give
			// 108 * 2 - 8 + 4 = 212.
			Integer maxColumn = delta * numPerColumn - scrollList_.GetColumnSpace() + scrollList_.GetMargin()[1];
			Integer maxRow = scrollList_.GetAreaHeight();
			Integer orientation = scrollList_.Orientation;
			if (orientation == 0) {
				scrollList_.DrawScrollBar(g, baseX + maxColumn + scrollList_.scrollBarOffset, baseY);
			} else {
				scrollList_.DrawScrollBar(g, baseX, baseY + maxRow + scrollList_.scrollBarOffset);
			}
			scrollList_.AddAreaTouch(g, baseX, baseY, maxColumn);
			scrollList_.ClipRect(g, baseX, baseY, maxColumn);
			Integer scroll = scrollList_.GetScroll();
			Integer width = scrollList_.GetWidth();
			Integer m = scrollList_.GetWidth() * scrollList_.GetHeight();
			// Vertical mode fills rows left to right: with 3 per row, element 7 lands in column 1,
			// row 2, shifted down by the scroll offset.
			for (Integer i = 0; i < scrollList_.elementsNum; i++) {
				int mx, my;
				if (orientation == 0) {
					mx = baseX + i % numPerColumn * delta;
					my = baseY + i / numPerColumn * deltaV + scroll;
					if (my > baseY + maxRow || my + boxHeight < baseY) {
						continue;
					}
				} else {
					mx = baseX + i / numPerRow * delta + scroll;
					my = baseY + i % numPerRow * deltaV;
					if (mx > baseX + maxColumn || mx + boxWidth < baseX) {
						continue;
					}
				}

				// Each visible element is rendered before its touch area is registered, using the
				// list's clip bounds so touches outside the visible area can be rejected.
				ScrollListElementRender(g, i, mx, my);
				if (orientation == 0) {
					scrollList_.AddElementTouch(g, mx, my, boxWidth, boxHeight, baseY, maxRow, i, scrollList_.GetTouchOptionFlag());
				} else {
					scrollList_.AddElementTouchHorizontal(g, mx, my, boxWidth, boxHeight, baseX, maxColumn, i, scrollList_.GetTouchOptionFlag());
				}
			}
			// Pops the clip pushed by scrollList_.ClipRect above; the two must stay paired.
			scrollList_.PopClip(g);
		}

		/// <summary>
		/// Two arrow sprites are drawn w apart around the screen center; touchAnchor bit 16 adds
		/// two 120-wide tap zones along the top, bit 32 adds 24-wide strips at both screen edges
		/// centered on y, and neither adds no touch.
		/// </summary>
		private void DrawArrowLR(Graphics g, int y, int w, int h, int touchAnchor, int leftKey = 16, int rightKey = 18, int touchFlag = 0) {
			Integer screenW = AppData.WINDOW_SIZES[winType_][0];
			apdat_.resCom_.DrawSeb(g, screenW/2 - w/2, y, 40, loopCounter_, 0);
			apdat_.resCom_.DrawSeb(g, screenW/2 + w/2, y, 40, loopCounter_, 1);
			if (BitUtil.Check(touchAnchor, 16)) {
				surface.GameView.AddTouch(g, 6, 0, 0, 120, 27, 65536 | leftKey, TouchOption.Create(touchFlag).Margin(120, 120, 120, 20));
				surface.GameView.AddTouch(g, 6, 120, 0, 120, 27, 65536 | rightKey, TouchOption.Create(touchFlag).Margin(120, 120, 120, 20));
			} else if (BitUtil.Check(touchAnchor, 32)) {
				surface.GameView.AddTouch(g, 6, 0, y - h/2, 24, h, 65536 | leftKey, TouchOption.Create(touchFlag).Margin(120, 20, 0, 0));
				surface.GameView.AddTouch(g, 6, winW_ - 24, y - h/2, 24, h, 65536 | rightKey, TouchOption.Create(touchFlag).Margin(20, 120, 0, 0));
			}
		}

		/// <summary>
		/// The sprite frame is generation * 2 + gender, so generation 1 with gender 1 uses frame 3;
		/// the number is right-aligned at x + 20 with an icon before it.
		/// </summary>
		private void DrawAffinityBox(Graphics g, int x, int y, int generation, int gender, int affinity) {
			apdat_.resCom_.DrawSeb(g, x, y, 71);
			apdat_.resCom_.DrawSeb(g, x, y + 8, 74, generation * 2 + gender);
			int width = apdat_.DrawNumImage(g, affinity, 99, x + 20, y + 1, 4, true, 100);
			apdat_.resCom_.DrawSebAnchor(g, x + 20 - width - 2, y + 1, 69, 4);
		}

		private string MakeFloorStr(Map map, Integer floor, string prefix, string suffix) {
			return apdat_.MakeFloorStr(map, floor, LT(prefix), LT(suffix));
		}

		/// <summary>
		/// Outside Japanese, floor is an index from the map's bottom floor; fl skips zero, so with
		/// bottomFloor_ -2 index 0 gives -2, index 1 gives -1 and index 2 gives 1.
		/// </summary>
		private string MakeFloorStr2(Integer floor) {
			if (Jp()) {
				return MakeFloorStr(apdat_.map_, floor, "地下", "階");
			}
			MapData mapData = apdat_.mapList_[apdat_.map_.dataId_];
			Integer fl = mapData.bottomFloor_ + floor;
			if (fl >= 0) {
				fl++;
			}
			// Whether the floor is above ground is decided by the index against the ground floor
			// index, not by the sign of fl.
			if (floor >= apdat_.map_.GetGroundFloorIndex()) {
				return LT("階") +" "+ fl;
			}
			return LT("地下") +" "+ LT("階") +" "+ Math.Abs(fl);
		}

		/// <summary>
		/// Null or empty strings are skipped but still use up their row, so later lines keep their
		/// spacing.
		/// </summary>
		private void DrawStringArray(Graphics g, string[] strs, int x, int y, int step, int color, int anchor, int fontSize = 12) {
			g.PushFont(fontSize);
			g.SetColor(color);
			for (int i = 0; i < strs.Length; i++) {
				string str = strs[i];
				if (str == null || str.Length == 0) {
					continue;
				}
				g.DrawString(str, x, y + i * step, anchor);
			}
			g.PopFont();
		}

		/// <summary>
		/// colors is indexed in step with strs and must be at least as long.
		/// </summary>
		private void DrawStringArray(Graphics g, string[] strs, int x, int y, int step, int[] colors, int anchor, int fontSize = 12) {
			g.PushFont(fontSize);
			for (int i = 0; i < strs.Length; i++) {
				string str = strs[i];
				if (str == null || str.Length == 0) {
					continue;
				}
				g.SetColor(colors[i]);
				g.DrawString(str, x, y + i * step, anchor);
			}
			g.PopFont();
		}

		/// <summary>
		/// Each value picks the plus color when zero or above and the minus color below zero, and
		/// is comma-formatted into str.
		/// </summary>
		private void DrawValueStrArray(Graphics g, long[] values, string str, int x, int y, int step, int plusColor, int minusColor, int anchor) {
			for (int i = 0; i < values.Length; i++) {
				long value = values[i];
				if (value >= 0) {
					g.SetColor(plusColor);
				} else {
					g.SetColor(minusColor);
				}
				g.DrawString(LT(str, Comma(value)), x, y + i * step, anchor);
			}
		}

		/// <summary>
		/// formats is parallel to values and must have at least as many entries.
		/// </summary>
		private void DrawValueStrArray(Graphics g, int[] values, string[] formats, int x, int y, int step, int color, int anchor) {
			g.SetColor(color);
			for (int i = 0; i < values.Length; i++) {
				g.DrawString(LT(formats[i], Comma(values[i])), x, y + i * step, anchor);
			}
		}

		/// <summary>
		/// Draws numLines horizontal lines of the given width, one every step pixels downward from
		/// y.
		/// </summary>
		private void DrawLines(Graphics g, int numLines, int x, int y, int width, int step, int color) {
			g.SetColor(color);
			for (int i = 0; i < numLines; i++) {
				int mx = x;
				int my = y + i * step;
				g.DrawLine(mx, my, mx + width, my, 1f);
			}
		}

		private void DrawString(Graphics g, string str, int x, int y, int anchor = 0) {
			g.DrawString(str, x, y, anchor);
		}

		private void DrawString(Graphics g, string str, int x, int y, int anchor, int color) {
			g.SetColor(color);
			g.DrawString(str, x, y, anchor);
		}

		private void DrawString(Graphics g, string str, int x, int y, int w, int h, int anchor) {
			Lib.DrawString2(g, str, x, y, w, h, anchor);
		}

		private void DrawString(Graphics g, string str, int x, int y, int w, int h, int anchor, int color) {
			g.SetColor(color);
			Lib.DrawString2(g, str, x, y, w, h, anchor);
		}

		private void DrawStringBold(Graphics g, string str, int x, int y, int outlineColor, int anchor = 0) {
			g.DrawStringBold(str, x, y, outlineColor, anchor);
		}

		private void DrawStringBold(Graphics g, string str, int x, int y, int outlineColor, int anchor, int color) {
			g.SetColor(color);
			g.DrawStringBold(str, x, y, outlineColor, anchor);
		}

		/// <summary>
		/// Moves the origin back by half or all of w when anchor bit 2 or 4 is set, and by half or
		/// all of h for bits 32 or 64, then passes the anchor on unchanged.
		/// </summary>
		private void DrawStringBold(Graphics g, string str, int x, int y, int w, int h, int outlineColor, int anchor = 0) {
			if (BitUtil.Check(anchor, 2)) {
				x -= w/2;
			} else if (BitUtil.Check(anchor, 4)) {
				x -= w;
			}
			if (BitUtil.Check(anchor, 32)) {
				y -= h/2;
			} else if (BitUtil.Check(anchor, 64)) {
				y -= h;
			}
			g.DrawStringBold(str, x, y, outlineColor, anchor);
		}

		/// <summary>
		/// Moves the origin forward by half of w for bit 2, by w less the text width for bit 4, by
		/// half of h for bit 32, and by h less the text width for bit 64, then sets the color.
		/// </summary>
		private void DrawStringBold(Graphics g, string str, int x, int y, int w, int h, int outlineColor, int anchor, int color) {
			if (BitUtil.Check(anchor, 2)) {
				x += w/2;
			} else if (BitUtil.Check(anchor, 4)) {
				x += w - g.GetFont(null).StringWidth(str);
			}
			if (BitUtil.Check(anchor, 32)) {
				y += h/2;
			} else if (BitUtil.Check(anchor, 64)) {
				y += h - g.GetFont(null).StringWidth(str);
			}
			g.SetColor(color);
			g.DrawStringBold(str, x, y, outlineColor, anchor);
		}

		private void FillBox(Graphics g, int x, int y, int w, int h, params int[] colors) {
			Lib.FillBox(g, x, y, w, h, colors);
		}

	}
}
