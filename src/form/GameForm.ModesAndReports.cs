/*
 * Switches the game form into its expand, platform, replace and chip-select modes, and decides
 * whether a building model can be placed on map chips. It also turns a road drag into a list of
 * tiles, hit-tests touches against cells, and draws the mini menu, the monthly report and the
 * building info panel. Placement checks work on a footprint anchored at its largest x and y:
 * IsBuildPossible walks that footprint, calling IsBuildPossibleOn for each chip, which uses
 * IsOverlapStairFront and the CheckMapChips helpers. The report and info panels run through
 * updateMethods_ and drawMethods_: a start method adds their delegates, and the update delegate
 * returns true once it has finished, removing its draw method on the way out.
 */
using System;
using System.Linq;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.surface;
using kairo.unity.ui;
using main;
using data;
using game;
using ext.util;
using Lib = ext.util.Lib;

namespace form {
	public partial class GameForm : MyFormBase {
		/// <summary>
		/// Enters state 5 with the given expand mode and clears focus_, trackingFocus_ and
		/// catchHuman_.
		/// </summary>
		public void ExpandMode(int mode) {
			ChangeState (5);
			expandMode_ = mode;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_ = null;
		}

		/// <summary>
		/// Enters state 6 for choosing a platform's direction. When the floor is below the ground
		/// floor index, every floor is hidden first so that only the target floor shows; otherwise
		/// the target floor is only added to the floors already visible.
		/// </summary>
		public void PlatformMode(int areaId, int floor, bool addFloor) {
			ChangeState (6);
			platformAddFloor_ = addFloor;
			var map = apdat_.maps_ [0];
			var groundFloor = map.GetGroundFloorIndex ();
			if (floor < groundFloor) {
				for (int i = map.floor_.Length, j = 0; j < i; j++) {
					visibleFloor_ [j] = false;
				}
			}
			visibleFloor_ [floor] = true;
			platformArea_ = map.SearchExpandableArea (areaId, floor);
			var isLastPlatformArea = map.IsLastPlatformArea (platformArea_);
			// The last platform area starts at direction 0, matching the popup shown for it below;
			// any other area starts at 2.
			platformDir_ = isLastPlatformArea ? 0 : 2;
			// SearchExpandableArea may find nothing. The cursor and the expansion preview are then
			// skipped, but the popup and CheckPlatformDir still run.
			if (platformArea_ != null) {
				MapChip[][] mapchips = map.floor_ [platformArea_.floor_].mapchips_;
				MapChip mc = mapchips [platformArea_.rect_.y] [platformArea_.rect_.x];
				SetCursor (mc.drawX_ + 30 + 30, mc.drawY_ - 15 - 45 - 13);
				map.PreviewExpandPlatform (platformArea_.id_, floor, platformDir_);
			}
			var ps = PopupSystem.GetInstance ();
			if (isLastPlatformArea) {
				ps.CreatePopup (Popup.Type.Assist, 28,
					"駅の端は後ろ向きに設定してください。", true);
			} else {
				ps.CreatePopup (Popup.Type.Assist, 28,
					"ホームをどちらの向きに設定しますか？", true);
			}
			// Runs after platformDir_ and platformArea_ are set, so it sees the starting
			// direction.
			CheckPlatformDir ();
		}

		/// <summary>
		/// Enters state 7 with the chip's model and building loaded as the build selection, and
		/// resets the blink and touch counters. It always returns true.
		/// </summary>
		public bool ReplaceMode(MapChip chip) {
			var model = chip.GetModel ();
			buildNo_ = model.id_;
			replaceBuilding_ = chip.building_;
			ChangeState (7);
			buildBlinkWait_ = 0;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_ = null;
			buildTouchFrame_ = 0;
			isBuildTrack_ = false;
			buildDir_ = chip.GetFrame ();
			// Stair models (type 6) store direction × 2 plus a parity bit in the frame, as
			// IsOverlapStairFront decodes it. Halving gives the direction: frame 5 becomes
			// buildDir_ 2.
			if (model.type_ == 6) {
				buildDir_ = chip.GetFrame () / 2;
			}
			{
				MapChip mc = chip.GetParent ();
				// Stores the parent chip's drawn position, offset by (30, 15), in save slots 1 and
				// 2.
				apdat_.save_.ints [1] = mc.drawX_ + 30;
				apdat_.save_.ints [2] = mc.drawY_ + 15;
				return true;
			}
		}

		public void ChipSelectMode(ItemData item) {
			item_ = item;
			ChangeState (8);
		}
		
		/// <summary>
		/// Returns true when a stair (type 6) next to this chip has its open side on the chip. Each
		/// of the four neighbours is checked through the frame of the stair building's root chip.
		/// stairDir is frame / 2. With an even frame, the chip is blocked when i is opposite
		/// stairDir, that is stairDir == (i + 2) % 4. With an odd frame, it is blocked when i
		/// equals stairDir. Example: frame 4 gives stairDir 2, which blocks from neighbour 0; frame
		/// 5 also gives stairDir 2 but blocks from neighbour 2.
		/// </summary>
		bool IsOverlapStairFront(MapChip chip) {
			for (int i=0; i<4; i++) {
				var neigh = chip.map_.GetNeighborChip (chip, i);
				if (neigh == null) {
					continue;
				}
				if (neigh.GetModelType () != 6) {
					continue;
				}
				neigh = neigh.building_.mapchip_;
				var frame = neigh.GetFrame ();
				var stairDir = frame / 2;
				if (frame % 2 == 0) {
					if ((i == 0 && stairDir == 2) || (i == 1 && stairDir == 3)
						|| (i == 2 && stairDir == 0) || (i == 3 && stairDir == 1)) {
						return true;
					}
				} else {
					if (i == stairDir) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns two flags, one for placing an elevator on this floor and one for the floor
		/// above. Both start true and the checks clear them, except the type 8 block further down,
		/// which can set them true again. If floor + 1 is outside the floor array, CheckMapChips
		/// returns false for it, so flag 1 is cleared.
		/// </summary>
		bool[] IsBuildElevatorPossible(int floor, int[] area) {
			var possibility = new bool[] { true, true };
			var map = apdat_.maps_ [0];
			if (floor + 1 >= map.GetFloorsNum()) {
				possibility [1] = false;
			}
			var x = area [0];
			var y = area [1];
			var width = area [2];
			var height = area [3];
			if (!CheckMapChips (floor, x, y, width, height, 
				c => !IsOverlapStairFront(c))) {
				possibility[0] = false;
			}
			if (!CheckMapChips (floor + 1, x, y, width, height, 
				c => !IsOverlapStairFront(c))) {
				possibility[1] = false;
			}
            if (CheckMapChipsAny(floor, x, y, width, height,
                c => c.GetModelType(false) == 2 && c.GetFrame(false) != 0))
            {
                possibility[0] = false;
            }
            if (CheckMapChipsAny(floor + 1, x, y, width, height,
                c => c.GetModelType(false) == 2 && c.GetFrame(false) != 0))
            {
                possibility[1] = false;
            }
            if (!CheckMapChips (floor, x, y, width, height, 
				c => c.Check(4096)))
			{
				possibility[0] = false;
			}
			if (!CheckMapChips (floor + 1, x, y, width, height, 
				c => c.Check(4096)))
			{
				possibility[1] = false;
			}
			// If the whole area is already type 8 on both floors, neither floor is allowed.
			if (CheckMapChips (floor, x, y, width, height, 
				c => c.GetModelType() == 8))
			{
				if (CheckMapChips (floor + 1, x, y, width, height, 
					c => c.GetModelType() == 8))
				{
					possibility[0] = false;
					possibility[1] = false;
				}
			}
			// Only the anchor chip (x, y) is inspected here. An existing type 8 building whose
			// frame matches buildDir_ allows stacking, provided that building is rooted there and
			// the other floor's area has flag 4096. A type 8 building facing another way forbids
			// that floor.
			if (floor + 1 < map.floor_.Length) {
				var f1 = map.floor_ [floor].mapchips_;
				var f2 = map.floor_ [floor + 1].mapchips_;
				var cur = f1 [y] [x];
				var upper = f2 [y] [x];
				var curBuild = cur.building_;
				var upperBuild = upper.building_;
				var curModel = curBuild == null ? null : curBuild.model_;
				var upperModel = upperBuild == null ? null : upperBuild.model_;
				if (curModel != null && curModel.type_ == 8) {
					if (cur.GetFrame () == buildDir_) {
						var parent = cur.GetParent ();
						if (curBuild != null && curBuild.mapchip_ == parent) {
							if (CheckMapChips (floor + 1, x, y, width, height, 
								c => c.Check(4096))) 
							{
								possibility [0] = true;
							}
						}
					} else {
						possibility [0] = false;
					}
				}
				if (upperModel != null && upperModel.type_ == 8) {
					if (upper.GetFrame () == buildDir_) {
						if (upperBuild != null && upperBuild.mapchip_ == upper) {
							if (CheckMapChips (floor, x, y, width, height, 
								c => c.Check(4096))) 
							{
								possibility [1] = true;
							}
						}
					} else {
						possibility [1] = false;
					}
				}
			}
			return possibility;
		}

		/// <summary>
		/// Checks every chip in the footprint, stepping back from the anchor to x − width + 1 and y
		/// − height + 1. Example: area {10, 5, 2, 3} covers x 9–10 and y 3–5. CheckLot runs before
		/// GetMapChipAt, and the first failing chip ends the check. The current buildDir_ is passed
		/// along so the stair rules apply.
		/// </summary>
		bool IsBuildPossible(int modelId, int floor, int[] area, bool isUpperFloor = false) {
			var model = apdat_.chipModels_ [modelId];
			var map = apdat_.maps_ [0];
			int xi = area [0];
			int yi = area [1];
			int width = area [2];
			int height = area [3];
			for (int k = 0; k < height; k++) {
				for (int j = 0; j < width; j++) {
					int x = xi - j;
					int y = yi - k;
					if (!map.CheckLot (floor, x, y)) {
						return false;
					}
					var chip = map.GetMapChipAt(floor, x, y);
					if (!IsBuildPossibleOn (chip, modelId, area, buildDir_, isUpperFloor)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Applies the placement rules in a fixed order and stops at the first rejection. On an
		/// occupied chip, a type 8 model may only go onto an existing type 8 chip. Any other model
		/// is allowed there only in STATE_REPLACE, when the chip belongs to the building being
		/// replaced; that case returns true at once and skips all the later rules.
		/// </summary>
		bool IsBuildPossibleOn(MapChip chip, int buildModelId, int[] area = null, int buildDir = -1, bool isUpperFloor = false) {
			if (chip == null) {
				return false;
			}
			var model = apdat_.chipModels_ [buildModelId];
			if (chip.building_ != null) {
				if (model.type_ == 8) {
					if (chip.GetModelType () != 8) {
						return false;
					}
				} else {
					if (state_ == STATE_REPLACE && selectedMapChip_ != null
						&& selectedMapChip_.building_ == chip.building_)
					{
						return true;
					}
					return false;
				}
			}
            if (chip.GetModelType(false) == 2 && chip.GetFrame(false) != 0)
            {
                return false;
            }
            if (!Lib.CheckLength (apdat_.chipModels_, buildModelId)) {
				return false;
			}
			var map = chip.map_;
            // A type 8 model with an area passes when the whole area is already type 8, or else
            // when every chip in it has flag 4096. Without an area, only this chip's flag 4096 is
            // checked.
            if (model.type_ == 8)
            {
                if (area != null)
                {
                    var floor = chip.floor_;
                    var xi = area[0];
                    var yi = area[1];
                    var w = area[2];
                    var h = area[3];
                    if (!CheckMapChips(floor, xi, yi, w, h, c => c.GetModelType() == 8))
                    {
                        if (!CheckMapChips(floor, xi, yi, w, h, c => c.Check(4096)))
                        {
                            return false;
                        }
                    }
                }
                else if (!chip.Check(4096))
                {
                    return false;
                }
            }
            else if (buildModelId == 51)
            {
				if (!chip.Check(16384) &&
					chip.GetModelType(false) != 7)
				{
					return false;
				}
            }
            else
            {
                if (!chip.Check(4096))
                {
                    if (!chip.Check(16384) || model.type_ != 7)
                    {
                        return false;
                    }
                }
			}
			// A type 7 model can never go onto a type 7 or type 2 chip, even when the flag checks
			// above passed.
			if (chip.GetModelType () == 7 
				|| chip.GetModelType () == 2) 
			{
				if (model.type_ == 7) {
					return false;
				}
			} 
			if (IsOverlapStairFront (chip)) {
				return false;
			}
			// The check is skipped when buildDir is −1, as it is for road-drag checks. Example:
			// buildDir 1 gives backDir 3, and the chip two cells away in that direction is tested.
			// On an upper floor the even-frame rule does not apply.
			if (model.type_ == 6 &&
				buildDir != -1)
			{
				// 階段は後ろ側に階段が設置されていると設置不可
				var backDir = (buildDir + 2) % 4;
				var dir = game.Map.DIRECT[backDir];
				var backChip = map.GetNeighborChip (chip, dir [0] * 2, dir [1] * 2);
				if (backChip != null && backChip.GetModelType () == 6) {
					var backFrame = backChip.GetFrame ();
					if (backFrame % 2 == 0 && !isUpperFloor) {
						var stairDir = backFrame / 2;
						if (stairDir == backDir) {
							return false;
						}
					}
				}
			}
			// Models with flag 16384 must sit on a type 7 chip or model 51, and only above the
			// ground floor index.
			if (model.Check (16384)) {
				if (chip.GetModelType() != 7 &&
					chip.GetModelId(false) != 51)
				{
					return false;
				}
				if (chip.floor_ <= apdat_.maps_[0].GetGroundFloorIndex()) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true only if the predicate holds for every chip in the footprint, stepping back
		/// from (xi, yi). An invalid floor gives false, while a zero width or height gives true.
		/// The x and y indexes are not range-checked, so the rectangle must lie inside the floor's
		/// chip array.
		/// </summary>
		bool CheckMapChips(int floor, int xi, int yi, int width, int height, Func<MapChip, bool> predicate) {
			var floors = apdat_.map_.floor_;
			if (floor < 0 || floor >= floors.Length) {
				return false;
			}
			var f = floors [floor].mapchips_;
			for (int i = 0; i < height; i++) {
				for (int j = 0; j < width; j++) {
					var c = f[yi - i][xi - j];
					if (!predicate(c)) {
						return false;
					}
				}
			}
			return true;
		}

        /// <summary>
        /// The any-match counterpart of CheckMapChips. An invalid floor or an empty rectangle gives
        /// false.
        /// </summary>
        bool CheckMapChipsAny(int floor, int xi, int yi, int width, int height, Func<MapChip, bool> predicate)
        {
            var floors = apdat_.map_.floor_;
            if (floor < 0 || floor >= floors.Length)
            {
                return false;
            }
            var f = floors[floor].mapchips_;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    var c = f[yi - i][xi - j];
                    if (predicate(c))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public int GetViewOffsetX() {
			return VIEW_X - camX_;
		}

		public int GetViewOffsetY() {
			return VIEW_Y - camY_;
		}
		
		public MapChip GetBuildRoadLast() {
			return GetCursorChip (true);
		}
		
		/// <summary>
		/// Lists the cells that the selected model's footprint would cover at the cursor chip, in
		/// row-major order (index j + k × w), as {x, y, floor}. Example: a 2×2 model at (5, 7)
		/// gives (5,7), (4,7), (5,6), (4,6). Returns null when there is no cursor chip.
		/// </summary>
		public int[][] GetBuildRoadLastLocation() {
			var last = GetBuildRoadLast();
			if (last != null) {
				int[][] newLocations;
				ChipModel selModel = apdat_.chipModels_[buildNo_];
				int w = selModel.sizeWidth_;
				int h = selModel.sizeHeight_;
				newLocations = new int[w * h][];
				for (int k=0;k<h;k++) {
					for (int j=0;j<w;j++) {
						int locIdx = j + k * w;
						newLocations[locIdx] = new int[3];
						newLocations[locIdx][0] = last.xi_ - j;
						newLocations[locIdx][1] = last.yi_ - k;
						newLocations[locIdx][2] = last.floor_;
					}
				}
				return newLocations;
			}
			return null;
		}

		/// <summary>
		/// Limits a road drag to a straight line along the axis with the larger movement. Example:
		/// start (3, 4) and touch (8, 6) give dx 5 and dy 2, so the line ends at (8, 4). Equal
		/// deltas keep the start tile. Returns null when no drag start is recorded (X is −1) or
		/// when the touch is on another floor.
		/// </summary>
		Vector<int[]> GetBuildRoadLocations(MapChip selChip) {
			if (selChip == null) {
				return null;
			}
			if (buildRoadStartX_ == -1) {
				return null;
			}
			if (buildRoadStartFloor_ != selChip.floor_) {
				return null;
			}
			int deltaXTouch = Math.Abs (selChip.xi_ - buildRoadStartX_);
			int deltaYTouch = Math.Abs (selChip.yi_ - buildRoadStartY_);

			int endTileX = (deltaXTouch > deltaYTouch) ? selChip.xi_ : buildRoadStartX_;
			int endTileY = (deltaYTouch > deltaXTouch) ? selChip.yi_ : buildRoadStartY_;

			return GetBuildRoadLocations(selChip.floor_, buildRoadStartX_, buildRoadStartY_, endTileX, endTileY, buildNo_);
		}

		/// <summary>
		/// Clears and refills the shared buildRoadLocations_tmp vector, so the next call overwrites
		/// the result the caller holds. IsBuildPossibleOn is called without an area or a direction,
		/// so the footprint rule and the stair-back rule are not applied to road tiles.
		/// </summary>
		Vector<int[]> GetBuildRoadLocations(int floor, int startX, int startY, int endX, int endY, int chipModelId) {
			buildRoadLocations_tmp.RemoveAllElements ();
			var startXi = Lib.Min (startX, endX);
			var startYi = Lib.Min (startY, endY);
			var endXi = Lib.Max (startX, endX);
			var endYi = Lib.Max (startY, endY);
			for (int y = startYi; y <= endYi; y++) {
				for (int x = startXi; x <= endXi; x++) {
					var mapChip = apdat_.map_.GetMapChipAt (floor, x, y);
					if (IsBuildPossibleOn (mapChip, chipModelId)) {
						buildRoadLocations_tmp.Add (new int[] { mapChip.xi_, mapChip.yi_ });
					}
				}
			}
			return buildRoadLocations_tmp;	
		}

		/// <summary>
		/// Both the touch point and the cell are moved into top-view space before the hit test. The
		/// cell rectangle starts at its isometric point, shifted 30 right and raised by the floor
		/// height, and is stretched up and down by 2000 / scale_. Example: scale_ 100 adds 20 on
		/// each side.
		/// </summary>
		bool CheckTouchCell(int floor, int xi, int yi, int tx, int ty) {
			int [] pt = apdat_.TransormTopView (tx, ty);
			tx = pt [0];
			ty = pt [1];
			int rx, ry, rw, rh;
			int yOffset = 2000 / scale_;
			pt = apdat_.GetIsometric(xi, yi);
			pt[0] += 30;
			pt[1] -= game.Map.GetFloorHeight(floor);
			int[] rect = apdat_.TransormTopView(pt[0], pt[1] - yOffset);
			rx = rect[0];
			ry = rect[1];
			rect = apdat_.TransormTopView(pt[0], pt[1] + 30 + yOffset);
			rw = rect[0] - rx;
			rh = rect[1] - ry;
			return BririlinMath.CheckHitPointRect (tx, ty, rx, ry, rw, rh);
		}
		
		
		/// <summary>
		/// miniMenuFrame_ stops at 5, so the slide eases over five frames. Once the hide animation
		/// finishes, miniMenuList_ is dropped.
		/// </summary>
		void UpdateMiniMenu() {
			apdat_.resCom_.seb[65].Frame();
			miniMenuFrame_ ++;
			if ( miniMenuFrame_ > 5 ) {
				miniMenuFrame_ = 5;
			}
			if (hideMiniMenu_) {
				miniMenuOffsetX_ = Graph.Easing (0, -MINI_MENU_W, 5, miniMenuFrame_, 80);
				if (miniMenuFrame_ >= 5) {
					miniMenuList_ = null;
				}
			} else {
				miniMenuOffsetX_ = Graph.Easing (-MINI_MENU_W, 0, 5, miniMenuFrame_, 80);
			}
		}

		/// <summary>
		/// Drawn only while this form is on top and in STATE_MAIN. The origin is kept at y 50 or
		/// below, and it is restored before every return.
		/// </summary>
		void DrawMiniMenu(Graphics g) {
			if (!apdat_.IsTopForm (this)) {
				return;
			}
			if (state_ != STATE_MAIN) {
				return;
			}
			var arrowSeb = apdat_.resCom_.seb [13];
			int oldOx = g.GetOriginX ();
			int oldOy = g.GetOriginY ();
			int[] anchorPos = AppData.SetOffsetPos (g, 0, 204, 12, view_.GetGameHeight(), Lib.ANCHOR_HEIGHT_CENTER);
			if (anchorPos [1] < 50) {
				g.SetOrigin (anchorPos [0], 50);
			}
			int[] boxPos = arrowSeb.GetSprite (0, 0);
			int boxW = boxPos[4];
			int boxH = boxPos[5];
			bool canShowMenu = !view_.CheckFirstTouch (19);
			int offsetX = 0;
			int offsetY = 177;
			apdat_.DrawSebScale (g, offsetX, offsetY + 12, arrowSeb, 4, 
				boxW / 2, boxH / 2);
			// The arrow's touch id carries the hidden state in its low bit, which lets the handler
			// tell which way to toggle.
			if (canShowMenu) {
				surface.GameView.AddTouch(g, 5, offsetX, offsetY + 12,
					8, 28, 1572864 | (hideMiniMenu_ ? 1 : 0), kairo.unity.surface.TouchOption.Create(8).Margin(0, 25, 10, 10));
			}
			if (hideMiniMenu_ && miniMenuFrame_ >= 5) {
				g.SetOrigin(oldOx, oldOy);
				return;
			}
			// Icons are spaced 48 apart vertically and slide with miniMenuOffsetX_. The tutorial
			// pointer bobs 1 pixel every 10 frames. Icon touches are added only while the menu is
			// shown.
			for (int i = 0; i < SubForm.MAIN_MENU.Length; i++) {
				int iconX = miniMenuOffsetX_;
				int iconY = i * 48;
				apdat_.DrawSebScale (g, iconX, iconY, arrowSeb, i, 
					boxW / 2, boxH / 2);
				var newNum = apdat_.GetSubMenuNewNum (i);
				if (newNum > 0) {
					apdat_.DrawNumberCircle (g, iconX, iconY - 4, newNum);
				}
				if (apdat_.IsMainMenuNew (i)) {
					apdat_.resCom_.DrawSeb (g, iconX, iconY + 24, 65);
				}
				var tutMan = game.TutorialManager.GetInstance ();
				if (tutMan.IsTutoring ()) {
					if (i == apdat_.GetMainMenu (tutMan.GetTargetMenu ())) {
                        apdat_.resCom_.DrawSeb(g, iconX + 18 + (loopCounter_ / 10 % 2), iconY + 6, 139);
					}
				}
				if (canShowMenu && !hideMiniMenu_) {
					surface.GameView.AddTouch (g, 5,
						iconX, iconY - 10,
						25, 48, 1638400 | i,
						TouchOption.Create(8).Margin(0, 10, 0, 0));
				}
			}
			g.SetOrigin(oldOx, oldOy);
		}

		void DrawMailIcon(Graphics g) {
			if (!apdat_.IsTopForm (this) || state_ != STATE_MAIN) {
				return;
			}
			apdat_.DrawMailIcon (g, false);
		}

		/// <summary>
		/// Loads the bar graph with the profits for months 0 through month (month + 1 values) and
		/// highlights the last one. It gathers the target customers, of up to six slots (skipping
		/// −1), whose season_ matches save slot 9. Then it registers the report's update and draw
		/// methods.
		/// </summary>
		public void StartMonthlyReport(int month) {
			var brm = BalanceRecordManager.GetInstance ();
			var values = new int[month + 1];
			for (int i = 0; i < values.Length; i++) {
				values [i] = brm.GetProfit (i);
			}
			barGraph_.ChangeValues (values);
			barGraph_.SetHighlightValueIndex (month);
			barGraph_.ResetFrame ();
			monthlyReportFrame_ = 0;
			monthlyReportStep_ = 0;
			var season = apdat_.save_.ints [9];
			seasonTargets_.RemoveAllElements ();
			for (int i = 0; i < 6; i++) {
				var charaId = apdat_.GetTargetCustomerId (i);
				if (charaId == -1) {
					continue;
				}
				var chara = apdat_.characters_ [charaId];
				if (chara.season_ == season) {
					seasonTargets_.Add (chara);
				}
			}
			updateMethods_.Add (UpdateMonthlyReport);
			drawMethods_.Add (DrawMonthlyReport);
		}

		/// <summary>
		/// Nothing advances outside STATE_MAIN. In step 0, a key pulse jumps first to frame 120 and
		/// then to 160, and the graph animates after frame 50. Past frame 160 the town levels up
		/// and the report either ends or moves to the season step. The season step is entered only
		/// when the current month and the previous one (wrapping 0 back to 11) fall in different
		/// seasons.
		/// </summary>
		bool UpdateMonthlyReport() {
			if (state_ != STATE_MAIN) {
				return false;
			}
			if (monthlyReportStep_ == 0) {
				if (canvas_.CheckKeyPulse (1048576)) {
					if (monthlyReportFrame_ < 120) {
						monthlyReportFrame_ = 120;
						barGraph_.Flush ();
					} else {
						monthlyReportFrame_ = 160;
						barGraph_.Flush ();
					}
				}
				if (monthlyReportFrame_ > 50) {
					barGraph_.Update ();
				}
				monthlyReportFrame_ ++;
				if (monthlyReportFrame_ > 160) {
					apdat_.LevelTownUp ();
					var currentMonth = apdat_.save_.ints [10];
					var lastMonth = (apdat_.save_.ints [10] - 1 + 12) % 12;
					var season1 = apdat_.GetSeason (currentMonth + 1);
					var season0 = apdat_.GetSeason (lastMonth + 1);
					if (season1 != season0) {
						monthlyReportFrame_ = 0;
						monthlyReportStep_ = 1;
					} else {
						drawMethods_.Remove (DrawMonthlyReport);
						return true;
					}
				}
			} else if (monthlyReportStep_ == 1) {
				apdat_.resCom_.seb [107].Frame ();
				// Setting the frame to 160 makes the check below pass on the same update, because
				// 161 > 100, so a key pulse closes the season step at once.
				if (canvas_.CheckKeyPulse (1048576)) {
					monthlyReportFrame_ = 160;
				}
				monthlyReportFrame_ ++;
				if (monthlyReportFrame_ > 100) {
					monthlyReportFrame_ = 0;
					drawMethods_.Remove (DrawMonthlyReport);
					return true;
				}
			}
			return false;
		}

		/// <summary>
        /// 月報表示・共通なのはパネル
        /// </summary>
        /// <param name="g"></param>
		void DrawMonthlyReport(Graphics g) {
			if (state_ != STATE_MAIN) {
				return;
			}
			int boxX = 0;
			int boxY = 0;
			int[] anchorPos = Lib.GetAnchorPos (190, 117);
			g.PushOrigin (anchorPos [0], anchorPos [1]);
			apdat_.resGame2_.DrawSeb (g, boxX, boxY, 16);
			if (monthlyReportStep_ == 0) {
				g.SetColor(AppData.ColorWhite);
				// Month 0 is shown as 12.
				int month = apdat_.save_.ints[10];
				month = month == 0 ? 12 : month;
				g.DrawString (LT ("<0>月の報告", month), boxX + 95, boxY - 9, 2);
				var rsale = monthlyReports_ [0];
				var rpay = monthlyReports_ [1];
				var rgrow = monthlyReports_ [2];
				// 売上、研究者の月給、街の人口
				int it_1 = monthlyReportFrame_ - 10;
				int iOffsetY = Graph.Easing (-5, 0, 5, it_1, 80);
				int iAlpha = Graph.Easing (0, 0xff, 5, it_1, 80);
				int iPriceAmt = Graph.Easing (0, rsale, 10, it_1 - 5, 80);
				g.SetRenderMode (1, iAlpha);
				g.SetColor(AppData.ColorBlue);
				g.DrawString("売上", boxX + 11, boxY + 9 + iOffsetY);
				g.SetColor(AppData.ColorBlack);
				g.DrawString("<pic=money>" + MyFormBase.YEN("万", iPriceAmt),
					boxX + 181, boxY + 9 + iOffsetY,
					4);
				// レンダ戻す
				g.SetRenderMode ();
				
				it_1 = monthlyReportFrame_ - 20;
				iOffsetY = Graph.Easing (-5, 0, 5, it_1, 80);
				iAlpha = Graph.Easing (0, 0xff, 5, it_1, 80);
				iPriceAmt = Graph.Easing (0, rpay, 10, it_1 - 5, 80);
				g.SetRenderMode (1, iAlpha);
				g.SetColor(AppData.ColorBlue);
				g.DrawString ("研究員月給", boxX + 11, boxY + 25 + iOffsetY);
				g.SetColor(AppData.ColorBlack);
				g.DrawString ("<pic=money>" + MyFormBase.YEN("万", iPriceAmt), 
					boxX + 181, boxY + 25 + iOffsetY, 
					4);
				g.SetRenderMode ();
				
				it_1 = monthlyReportFrame_ - 30;
				iOffsetY = Graph.Easing (-5, 0, 5, it_1, 80);
				iAlpha = Graph.Easing (0, 0xff, 5, it_1, 80);
				iPriceAmt = Graph.Easing (0, rgrow, 10, it_1 - 5, 80);
				g.SetRenderMode (1, iAlpha);
				g.SetColor(AppData.ColorBlue);
				g.DrawString ("街の人口", boxX + 11, boxY + 41);
				var popRate = apdat_.GetPopulationRate ();
				apdat_.DrawHorizontalMeter (g, apdat_.resGame_, 50, boxX + 74, boxY + 43 + iOffsetY,
					popRate);
				var popWidth = apdat_.DrawNumImage (g, LT ("<0>人", MyFormBase.Comma (apdat_.save_.ints [18])),
					26, boxX + 76, boxY + 41,
					1, false, 100);
				apdat_.DrawNumImage (g, "+" + iPriceAmt, 99, boxX + 76 + popWidth + 3, boxY + 44,
					1, false, 100);
				g.SetRenderMode ();
				DrawBalanceGraph (g, boxX + 3, boxY + 55);
				// で、吹き出し
				var profit = rsale - rpay;
				bool exists = profit >= 0;
				int face = 41;
				if ( monthlyReportFrame_ > 120) {
					if (exists) {
						face = 43;
					} else {
						face = 91;
					}
				}
				g.PushClip (boxX + 39, boxY + 98, 17, 17);
				apdat_.DrawChara (g, boxX + 39 + 8, boxY + 123,
								face, 0,
								28, 100);
				g.PopClip ();
				g.PushFont (10);
				g.SetColor(AppData.ColorBlack);
				string msg = "今月は…";
				if ( monthlyReportFrame_ > 120 ) {
					msg = LT ("今月は<0>でした。", exists ? "黒字" : "赤字");
				}
				g.DrawString (msg, boxX + 58, boxY + 104);
				g.PopFont ();
				DrawStationProfitsBox (g, boxX, boxY + 117 + 1);
			} else if (monthlyReportStep_ == 1) {
				g.SetColor(AppData.ColorWhite);
				g.DrawString ("季節", boxX + 95, boxY - 9, 2);
				int panelX = boxX + 4;
				int panelY = boxY + 7;
				Lib.FillBox(g, panelX, panelY, 182, 107, new int[] {MyFormBase.Color(139, 183, 151, 255), MyFormBase.Color(255, 241, 223, 255)});
				var currentSeason = apdat_.save_.ints[9];
				apdat_.resGame2_.DrawSeb (g, panelX + 2, panelY + 2, 17, currentSeason);
				var seasonTargetsL = seasonTargets_.Size();
				if (seasonTargetsL > 0) {
					g.ClipRect (panelX + 2, panelY + 76, 98, 29, true);
					// Centres the season's target customers 16 pixels apart around targetX.
					// Example: with 3 customers, fromX is 32 and the offsets are −16, 0 and 16.
					var fromX = seasonTargetsL * 16 - 16;
					var targetX = panelX + 51;
					var targetY = panelY + 112;
					for (int i = 0; i < seasonTargetsL; i++) {
						var x = targetX - fromX / 2 + i * 16;
						var y = targetY;
						var chara = seasonTargets_.ElementAt (i);
						apdat_.DrawHuman (g, x, y, 1, loopCounter_, chara, 100, -1);
					}
					g.PopClip ();
					SubForm.DrawFukidashi (g, "好きな季節", targetX, targetY - 25 + (loopCounter_ / 10 % 2), MyFormBase.Color(0, 78, 255, 255));
				}
				var dlgSalePanelX = panelX + 101;
				var dlgSalePanelY = panelY + 73;
				Lib.FillBox(g, dlgSalePanelX, dlgSalePanelY, 79, 32, new int[] {MyFormBase.Color(234, 192, 135, 255), MyFormBase.Color(237, 255, 120, 255)});
				apdat_.resCom_.DrawSeb (g, dlgSalePanelX, dlgSalePanelY, 107);
				var dlgSalePanelTextX = dlgSalePanelX + 42;
				var dlgSalePanelTextY = dlgSalePanelY + 18;
				// The season in save slot 9 picks a cost type, and the panel shows that type's
				// name.
				var saleClass = main.Game.SALE_SEASON_COST_TYPES[currentSeason];
				g.PushFont (10);
				g.SetColor (107, 100, 89);
				g.DrawString (main.Game.COST_NAMES [saleClass], dlgSalePanelTextX, dlgSalePanelTextY, 4);
				g.DrawString ("50%OFF", dlgSalePanelTextX + 35, dlgSalePanelTextY, 4);
				g.PopFont ();
			}
			g.PopOrigin ();
		}

		/// <summary>
		/// Drawn only when the other stations' total is positive. Lines of a multi-line message
		/// move up by 12 each, so the last line always sits at y + 12.
		/// </summary>
		void DrawStationProfitsBox(Graphics g, int x, int y) {
			var profitsOth = apdat_.TotalOtherMapLastProfits (40);
			if (profitsOth <= 0) {
				return;
			}
			Lib.FillBox(g, x, y, 191, 45,
				new int[] { MyFormBase.Color(152, 168, 239, 255), AppData.ColorWhite, MyFormBase.Color(48, 97, 199, 255) });
			g.PushFont (10);
			var profitsMsg = LT ("他の駅の売上の<0>割GET!", 4);
			var lines = profitsMsg.Split ('\n');
			var linesL = lines.Length;
			g.SetColor(AppData.ColorWhite);
			for (int i=0; i<linesL; i++) {
				g.DrawStringBold (lines [i],
					x + 6, y + 12 - (linesL - 1) * 12 + i * 12,
					AppData.ColorBlack, 32);
			}
			Lib.DrawButtonBox (g, "詳細",
				x + 160, y + 3, 28, 18, AppData.ColorWhite
				,1
				, new int[] { MyFormBase.Color(11, 164, 172, 255), MyFormBase.Color(42, 213, 222, 255) });
			g.PopFont ();
            var profitOth = MyFormBase.YEN("万", profitsOth);
			// The amount and its 16-pixel-wide icon are centred together on x + 95.
			var width = 16 + apdat_.GetNumImageWidth(profitOth, 26, 100);
			apdat_.DrawNumImage(g, profitOth, 26, x + 95 + width / 2, y + 26,
				2, false, 100);
			apdat_.resCom_.DrawSeb (g, x + 95 - width / 2, y + 25, 34);
		}

		/// <summary>
		/// Removing the update method before adding it keeps it registered only once when the panel
		/// is reopened.
		/// </summary>
		void ShowBuildingInfo(MapChip chip) {
			selectedMapChip_ = chip;
			buildingInfoFrame_ = 0;
			updateMethods_.Remove (UpdateBuildingInfo);
			updateMethods_.Add (UpdateBuildingInfo);
		}

		public void ShowBuildingInfo() {
			buildingInfoFrame_ = 0;
			updateMethods_.Remove (UpdateBuildingInfo);
			updateMethods_.Add (UpdateBuildingInfo);
		}

		/// <summary>
		/// Ends when no building is selected, outside the build and replace states. Outside those
		/// states, the destroy key works unless the chip has flag 16777216, and the info key opens
		/// the sub form when the chip has flag 2048. When the frame count is reached, the panel
		/// closes unless the state is build or replace.
		/// </summary>
		bool UpdateBuildingInfo() {
			if (selectedMapChip_ == null || selectedMapChip_.building_ == null) {
				if (state_ != STATE_BUILD && state_ != STATE_BUILD_ROAD && state_ != STATE_REPLACE) {
					drawMethods_.Remove (DrawBuildingInfo);
					return true;
				}
			}
			if (state_ != STATE_BUILD && state_ != STATE_BUILD_ROAD && state_ != STATE_REPLACE) {
				if (canvas_.CheckKeyPulse (268435456) &&
					!selectedMapChip_.Check (16777216)) {
					Destruct (selectedMapChip_);
					selectedMapChip_ = null;
					return true;
				}
				if ( canvas_.CheckKeyPulse (KEY_BUILDING_INFO_BUTTON)
					&& selectedMapChip_.Check (2048)) {
					Push (SubForm.CreateBuildInfo (selectedMapChip_));
					drawMethods_.Remove (DrawBuildingInfo);
					selectedMapChip_ = null;
					return true;
				}
			}
			buildingInfoFrame_ ++;
			if (buildingInfoFrame_ >= BUILDING_INFO_FRAME_LENGTH) {
				buildingInfoFrame_ = BUILDING_INFO_FRAME_LENGTH;
				if (state_ != STATE_BUILD && state_ != STATE_REPLACE) {
					drawMethods_.Remove (DrawBuildingInfo);
					selectedMapChip_ = null;
					return true;
				}
			}
			return false;
		}

	}
}
