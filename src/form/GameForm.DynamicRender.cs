/*
 * Draws the per-frame dynamic layer of the game view over the offscreen static layer.
 * DynamicRender is the entry point. It clears the background, positions and refreshes the statics,
 * then fills apdat_'s z-sort list: the selection frames go in first, then MakeZObjects adds more,
 * and the list is sorted and drawn. After that it draws overlays that depend on state_. In the
 * build, road and replace states it previews the model being placed with affinity lines, area
 * frames, a stair or elevator upper part, a location icon, the stock count and a direction arrow.
 * The other helpers draw expansion costs, construction gauges and cursors, and each one registers
 * touch regions through AddTouch in the same pass.
 */
using data;
using ext.util;
using game;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.math;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using System;

namespace form {
    public partial class GameForm : MyFormBase {
        /// <summary>
        /// Returns false without drawing only when all three hold: no redraw was requested, the
        /// offscreen already has content and the form is not active. Every other path draws and
        /// returns true.
        /// </summary>
        bool DynamicRender(Graphics g, Offscreen offscreen) {
            if (!shouldDraw_ && !offscreen.IsEmpty && !Active()) {
                return false;
            }

            g.SetClipEnable(false);
            // Camera offsets that convert map pixel positions to screen positions. For example,
            // VIEW_X 0 and camX_ 100 give deltaX -100, so a chip at drawX_ 150 appears at x 50.
            // Every helper below receives these values as offX/offY.
            int deltaX = VIEW_X - camX_;
            int deltaY = VIEW_Y - camY_;
            DrawBackground(g, offscreen);
            // The static layer gets the same translation at scale 1, so static and dynamic drawing
            // stay aligned while the camera moves.
            offscreen.SetStaticsTransform(deltaX, deltaY, 0, 1f, 1f);
            // The flag is cleared before RenderStatics, so each request rebuilds the statics once
            // rather than on every frame.
            if (isUpdateStaticRender_) {
                isUpdateStaticRender_ = false;
                offscreen.RenderStatics();
            }

            // VIEW_W/VIEW_H are replaced by the game size while this frame draws, and the finally
            // block puts the old values back even if a draw call throws. Culling tests and the top
            // overlay below read the replaced values.
            int viewWSave = VIEW_W;
            int viewHSave = VIEW_H;
            try {
                VIEW_W = GetGameWidth();
                VIEW_H = GetGameHeight();
                // The flag passed to GetCursorChip is true only in the build, destruct, replace
                // and chip-select states. A null result means there is no cursor chip, and
                // everything keyed on selChip is then skipped.
                MapChip selChip = GetCursorChip(state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT);
                bool isBuildable = selChip != null;
                if (isBuildable) {
                    if (state_ == STATE_BUILD) {
                        // Both counters run 0..19 and advance only while building with a cursor
                        // chip. Because buildBlinkWait_ < 10 gates the preview sprites, the
                        // preview shows for 10 frames and hides for 10.
                        buildBlinkWait_ = (buildBlinkWait_ + 1) % 20;
                        buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
                    }
                }

                // The z-sort list must be emptied before the selection frame below inserts into
                // it, and both must happen before MakeZObjects, Zsort and DrawZSortObjects, or
                // stale or unsorted entries would be drawn.
                apdat_.ClearZSortObjects();
                if (selChip != null) {
                    data.ChipModel selModel = selChip.GetModel();
                    int selFloor = selChip.floor_;
                    int selWidth = selModel.sizeWidth_;
                    int selHeight = selModel.sizeHeight_;
                    // When the chip belongs to a building, the whole building footprint is framed.
                    // The rows of mapchips_ give the height, and the length of row 0 gives the
                    // width.
                    MapChip selParent = selChip;
                    if (selChip.building_ != null) {
                        selParent = selChip.building_.mapchip_;
                        selWidth = selChip.building_.mapchips_[0].Length;
                        selHeight = selChip.building_.mapchips_.Length;
                    }
                    // The parent chip sits at the largest x/y corner, so the start cell is found
                    // by stepping back. For example, a parent at xi 5 with width 3 gives xi 3,
                    // which covers cells 3, 4 and 5.
                    int xi = selParent.xi_ - selWidth + 1;
                    int yi = selParent.yi_ - selHeight + 1;
                    // isBuildable always equals selChip != null, so it is true here. This overload
                    // queues z-sort objects instead of drawing at once.
                    DrawSelectFrame(g, selFloor, xi, yi, selWidth, selHeight, isBuildable, deltaX, deltaY);
                }

                MakeZObjects(g);
                apdat_.Zsort();
                apdat_.DrawZSortObjects(g);
                // With this save setting equal to 1, the mesh depth layer moves past
                // apdat_.depthLayerMax_ before the overlays that follow are drawn.
                if (apdat_.sysSave_.ints[35] == 1) {
                    MeshManager meshManager = g.GetMeshManager();
                    meshManager.SetDepthLayer(apdat_.depthLayerMax_ + 1);
                }

                // The full-screen overlay is drawn only when GetPriority() returns 0.
                if (apdat_.GetPriority() == 0)
                {
                    DrawOverlayTopAlpha(g);
                }

                Map map = apdat_.maps_[0];
                if (state_ == STATE_MAIN) {
                    if (selChip != null) {
                        DrawBuildingButtons(g, selChip, false, deltaX, deltaY);
                    }
                }
                else if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE) {
                    if (selChip != null) {
                        data.ChipModel buildModel = apdat_.chipModels_[buildNo_];
                        // The default frame is buildDir_, clamped so it is never below 0. Type 6
                        // models use two frames per direction, so direction 3 becomes frame 6 and
                        // the upper part later uses frame 7. Type 7 models take the frame of the
                        // floor under the cursor.
                        int buildChipFrame = main.AppData.ClampMin(buildDir_, 0);
                        if (buildModel.type_ == 6) {
                            buildChipFrame = buildDir_ * 2;
                        }
                        else if (buildModel.type_ == 7) {
                            buildChipFrame = map.GetFloorChipFrame(selChip.floor_);
                        }

                        int chipHeight = selChip.GetModel(false).height_;
                        // Collects buildings around the planned footprint with a range of 2. Both
                        // affinity passes below iterate this same list.
                        java.util.Vector<Building> aroundBuildings = map.GetAroundBuildings(selChip.floor_, selChip.xi_, selChip.yi_, buildModel.sizeWidth_, buildModel.sizeHeight_, 2, false);
                        // First pass: each neighbour's affinity toward the new model. Good
                        // affinity draws frame 3 on the neighbour and ball-line frame 1; bad
                        // affinity draws frame 4 and line frame 2. In replace state the building
                        // being replaced is skipped, so it never counts as its own neighbour.
                        foreach (Building aroundBuilding in aroundBuildings) {
                            if (state_ != STATE_REPLACE || aroundBuilding != replaceBuilding_) {
                                AffinityData affinityData = apdat_.SearchChipModelAffinity(aroundBuilding.model_.id_, buildModel.id_);
                                if (affinityData != null) {
                                    bool isGood = AffinityData.GetValue(affinityData, 2) > 0;
                                    MapChip mapChip = aroundBuilding.mapchip_;
                                    DrawSelectFrame(g, mapChip.floor_, mapChip.xi_, mapChip.yi_, isGood ? 3 : 4, deltaX, deltaY - mapChip.GetModel(false).height_);
                                    // Both line ends use the same +30/+15 offsets that
                                    // DrawSelectFrame subtracts from a cell center, each raised by
                                    // its chip's model height.
                                    DrawBallLine(g, selChip.drawX_ + 30, selChip.drawY_ + 15 - chipHeight, mapChip.drawX_ + 30, mapChip.drawY_ + 15 - mapChip.GetModel(false).height_, deltaX, deltaY, isGood ? 1 : 2);
                                }
                            }
                        }

                        // Second pass, in the opposite direction: the new model's affinity toward
                        // each neighbour. Bit 1 records at least one good pairing and bit 2 at
                        // least one bad one, whatever the variable name suggests.
                        int badAffinity = 0;
                        foreach (Building aroundBuilding in aroundBuildings) {
                            if (state_ != STATE_REPLACE || aroundBuilding != replaceBuilding_) {
                                AffinityData affinityData2 = apdat_.SearchChipModelAffinity(buildModel.id_, aroundBuilding.model_.id_);
                                if (affinityData2 != null) {
                                    bool isGood = AffinityData.GetValue(affinityData2, 2) > 0;
                                    if (isGood) {
                                        badAffinity |= 1;
                                    }
                                    else {
                                        badAffinity |= 2;
                                    }

                                    MapChip mapchipLine = aroundBuilding.mapchip_;
                                    DrawBallLine(g, selChip.drawX_ + 30, selChip.drawY_ + 15 - chipHeight, mapchipLine.drawX_ + 30, mapchipLine.drawY_ + 15 - mapchipLine.GetModel(false).height_, deltaX, deltaY, isGood ? 0 : 2);
                                }
                            }
                        }

                        // The cursor marker reflects the mix of results: frame 12 when both good
                        // and bad pairings exist, 11 for only good, 8 for only bad, and nothing
                        // when no affinity entry matched.
                        if (badAffinity != 0) {
                            int selectFrame;
                            if (BitUtil.Check(badAffinity, 1) && BitUtil.Check(badAffinity, 2)) {
                                selectFrame = 12;
                            }
                            else if (BitUtil.Check(badAffinity, 1)) {
                                selectFrame = 11;
                            }
                            else {
                                selectFrame = 8;
                            }

                            DrawSelectFrame(g, selChip.floor_, selChip.xi_, selChip.yi_, selectFrame, deltaX, deltaY - chipHeight + 35);
                        }

                        // Models with this property frame each adjacent cell at range 1. Frame 2
                        // marks a neighbour building that passes flags 16 and 2048 and is not the
                        // building being replaced; every other adjacent cell gets frame 6.
                        if (buildModel.IsAroundParamUp()) {
                            java.util.Vector<MapChip> aroundMapChips = map.GetAroundMapChips(selChip.floor_, selChip.xi_, selChip.yi_, buildModel.sizeWidth_, buildModel.sizeHeight_, 1);
                            foreach (MapChip aroundChip in aroundMapChips) {
                                Building aroundBuilding = aroundChip.building_;
                                int selectFrame2;
                                if (aroundBuilding != null && aroundBuilding != replaceBuilding_ && aroundBuilding.model_.Check(16) && aroundBuilding.model_.Check(2048)) {
                                    selectFrame2 = 2;
                                }
                                else {
                                    selectFrame2 = 6;
                                }

                                DrawSelectFrame(g, aroundChip.floor_, aroundChip.xi_, aroundChip.yi_, selectFrame2, deltaX, deltaY - aroundChip.GetModel(false).height_);
                            }
                        }

                        // isBuild stays false while the blink hides the preview, and also when
                        // DrawBuildChipModel declines to draw. Either way the stair upper part
                        // below is skipped.
                        bool isBuild = false;
                        if (buildBlinkWait_ < 10) {
                            isBuild = DrawBuildChipModel(g, selChip, buildModel, deltaX, deltaY, chipHeight, buildChipFrame);
                        }

                        int selectFrame3 = 9;
                        int[] buildArea = GetBuildArea(selChip, buildModel);
                        // Index 0 is the cursor floor and index 1 is the floor above. The upper
                        // floor defaults to true, so for ordinary models only index 0 affects the
                        // build button. Elevators (type 8) compute both entries together, and
                        // stairs (type 6) also check floor + 1 over the upper-floor area.
                        bool[] buildPossible = new bool[] { false, true };
                        if (buildModel.type_ == 8) {
                            buildPossible = IsBuildElevatorPossible(selChip.floor_, buildArea);
                        }
                        else {
                            buildPossible[0] = IsBuildPossible(buildNo_, selChip.floor_, buildArea, false);
                            if (buildModel.type_ == 6) {
                                int[] buildArea2 = GetBuildArea(selChip, buildModel, true);
                                buildPossible[1] = IsBuildPossible(buildNo_, selChip.floor_ + 1, buildArea2, true);
                            }
                        }

                        // Area frame 9 marks a buildable area and 10 a blocked one.
                        if (!buildPossible[0]) {
                            selectFrame3 = 10;
                        }

                        if (state_ == STATE_BUILD || state_ == STATE_REPLACE) {
                            DrawSelectFramesInArea(g, buildArea, selChip.floor_, selectFrame3, deltaX, deltaY - chipHeight);
                        }
                        else if (state_ == STATE_BUILD_ROAD) {
                            // In road state the footprint is not framed. Instead every planned
                            // road cell gets frame 5, lifted by the height of the chip where the
                            // road started, or by 0 if no chip exists there.
                            java.util.Vector<int[]> buildRoadLocations = GetBuildRoadLocations(selChip);
                            if (buildRoadLocations != null) {
                                MapChip mapChipAt = map.GetMapChipAt(buildRoadStartFloor_, buildRoadStartX_, buildRoadStartY_);
                                int height = (mapChipAt == null) ? 0 : mapChipAt.GetModel(false).height_;
                                foreach (int[] location in buildRoadLocations) {
                                    DrawSelectFrame(g, selChip.floor_, location[0], location[1], 5, deltaX, deltaY - height);
                                }
                            }
                        }

                        // Stairs draw their upper part only when the lower preview was drawn this
                        // frame. Elevators always enter this block, but their sprites still follow
                        // the blink. The upper area frames are checked against buildPossible[1].
                        if ((isBuild && buildModel.type_ == 6) || buildModel.type_ == 8) {
                            int[] stairOffset = Map.GetUpFloorStairOffset(buildModel, buildDir_);
                            int offsetXi = stairOffset[0];
                            int offsetYi = stairOffset[1];
                            int[] cellCenter = map.GetCellCenter(selChip.xi_ + offsetXi, selChip.yi_ + offsetYi);
                            if (buildBlinkWait_ < 10) {
                                if (buildModel.type_ == 6) {
                                    // The y offset drops by floorHeight_ × (floor + 1) to reach
                                    // the floor above. Stairs draw frame + 1 there, while
                                    // elevators draw layers 0 and 2 of the same frame.
                                    apdat_.resChip_.DrawSeb(g, cellCenter[0] - 30 + deltaX, cellCenter[1] - 15 + deltaY - Map.floorHeight_ * (selChip.floor_ + 1) + (12 - chipHeight), buildModel.seb_, buildChipFrame + 1);
                                }
                                else if (buildModel.type_ == 8) {
                                    apdat_.resChip_.DrawSeb(g, cellCenter[0] - 30 + deltaX, cellCenter[1] - 15 + deltaY - Map.floorHeight_ * (selChip.floor_ + 1) + (12 - chipHeight), buildModel.seb_, buildChipFrame, 0);
                                    apdat_.resChip_.DrawSeb(g, cellCenter[0] - 30 + deltaX, cellCenter[1] - 15 + deltaY - Map.floorHeight_ * (selChip.floor_ + 1) + (12 - chipHeight), buildModel.seb_, buildChipFrame, 2);
                                }
                            }

                            buildArea = GetBuildArea(selChip, buildModel, true);
                            selectFrame3 = 9;
                            if (!buildPossible[1]) {
                                selectFrame3 = 10;
                            }

                            DrawSelectFramesInArea(g, buildArea, selChip.floor_ + 1, selectFrame3, deltaX, deltaY - chipHeight);
                        }

                        // The warning icon appears only when Map.IsGoodLocation fails and the chip
                        // under the cursor has model type 2 or 7. The icon index comes from
                        // buildModel.goodLocation_.
                        bool isBadLocation = !Map.IsGoodLocation(selChip, buildModel) && selChip.GetModelType(false).IsAny(new int[] { 2, 7 });
                        if (isBadLocation) {
                            int iconX = selChip.drawX_ + 30 + deltaX;
                            // loopCounter_ / 10 % 2 alternates between 0 and 1 every 10 frames,
                            // making the icon bob by one pixel. The icon rises 13 pixels per row
                            // of model height.
                            int iconY = selChip.drawY_ + 29 - selChip.GetModel(false).height_ - 5 - buildModel.sizeHeight_ * 13 + deltaY + loopCounter_ / 10 % 2;
                            apdat_.resGame_.DrawSeb(g, iconX, iconY, 56, buildModel.goodLocation_);
                        }

                        DrawFloorLabel(g, selChip.floor_, selChip.drawX_ + 30 + deltaX, selChip.drawY_ + 29 - selChip.GetModel(false).height_ - 5 + deltaY);
                        DrawBuildingButtons(g, selChip, buildPossible[0] && buildPossible[1], deltaX, deltaY);
                        // The remaining stock is shown only in build state for models that are not
                        // infinite. It shifts right by 10 pixels when the warning icon occupies
                        // its spot and rises 29 pixels for each row beyond the first.
                        if (state_ == STATE_BUILD && !buildModel.IsInifinity()) {
                            int buildStock = buildModel.GetBuildStock();
                            int stockX = selChip.drawX_ - 7 + 60 + deltaX + (isBadLocation ? 10 : 0);
                            int stockY = selChip.drawY_ - 8 - selChip.GetModel(false).height_ - (buildModel.sizeHeight_ - 1) * 29 + deltaY;
                            apdat_.DrawNumImage(g, MyFormBase.LT("×<0>", buildStock), 78, stockX, stockY, 2, false, 100);
                        }

                        // Models with flag 8192 get no direction arrow, and DrawBuildingButtons
                        // omits their third button for the same flag. Worked example for direction
                        // 0 on a 2×2 model: arrowX = drawX_ + 30 + 15 + 15 and arrowY = drawY_ +
                        // 15 − 7 − 22, before the camera offset and chip height are applied.
                        if (!buildModel.Check(8192)) {
                            int arrowX = selChip.drawX_ + 30;
                            int arrowY = selChip.drawY_ + 15;
                            if (buildDir_ == 0) {
                                arrowX += 15;
                                arrowY -= 7;
                                arrowX += (buildModel.sizeWidth_ - 1) * 30 / 2;
                                arrowY -= (buildModel.sizeHeight_ - 1) * 22;
                            }
                            else if (buildDir_ == 1) {
                                arrowX += 15;
                                arrowY += 7;
                                arrowX += (buildModel.sizeWidth_ - 1) * 30 / 2;
                                arrowY -= (buildModel.sizeHeight_ - 1) * 15 / 2;
                            }
                            else if (buildDir_ == 2) {
                                arrowX -= 15;
                                arrowY += 7;
                                arrowX -= (buildModel.sizeWidth_ - 1) * 30 / 2;
                                arrowY -= (buildModel.sizeHeight_ - 1) * 15 / 2;
                            }
                            else if (buildDir_ == 3) {
                                arrowX -= 15;
                                arrowY -= 7;
                                arrowX -= (buildModel.sizeWidth_ - 1) * 30 / 2;
                                arrowY -= (buildModel.sizeHeight_ - 1) * 22;
                            }

                            arrowX += deltaX;
                            arrowY += deltaY;
                            arrowY -= selChip.GetModel(false).height_;
                            apdat_.resGame_.DrawSeb(g, arrowX, arrowY, 55, buildDir_);
                        }
                    }
                }

                // Each remaining helper checks its own state and conditions, so calling all of
                // them on every frame is harmless.
                DrawRouteSelectionMessage(g, deltaX, deltaY);
                DrawExpandableAreas(g, deltaX, deltaY);
                DrawPlatformExpandableAreas(g, deltaX, deltaY);
                DrawFloorExpandableAreas(g, deltaX, deltaY);
                DrawExpandConstructGauge(g, deltaX, deltaY);
                DrawPlatformDirSelection(g, deltaX, deltaY);
                DrawFingerCursor(g, selChip, deltaX, deltaY);
                DrawPresentPopup(g, deltaX, deltaY);
            } finally {
                VIEW_W = viewWSave;
                VIEW_H = viewHSave;
            }

            return true;
        }

        /// <summary>
        /// Returns false without drawing when the cursor chip's parent already holds a wanted or
        /// constructing building of the same model (buildNo_) facing the same direction. Type 6
        /// frames are halved first to recover the direction, matching the doubling in
        /// DynamicRender. Otherwise it draws and returns true. Elevators draw layers 0 and 2; other
        /// models draw every layer whose sprite entry at index 1 is not negative.
        /// </summary>
        bool DrawBuildChipModel(Graphics g, MapChip selChip, data.ChipModel buildModel, int offX, int offY, int h, int frame) {
            MapChip mapchip = selChip.GetParent();
            Building mapchipBld = mapchip.building_;
            if (mapchipBld != null) {
                if (mapchipBld.IsWanted() || mapchipBld.IsConstructing()) {
                    int oldBldFrame = mapchipBld.frame_;
                    if (mapchipBld.model_.type_ == 6) {
                        oldBldFrame /= 2;
                    }

                    if (mapchipBld.model_.id_ == buildNo_ && oldBldFrame == buildDir_) {
                        return false;
                    }
                }
            }

            if (buildModel.type_ == 8) {
                apdat_.resChip_.DrawSeb(g, selChip.drawX_ + offX, selChip.drawY_ + offY - h, buildModel.seb_, frame, 0);
                apdat_.resChip_.DrawSeb(g, selChip.drawX_ + offX, selChip.drawY_ + offY - h, buildModel.seb_, frame, 2);
            } else {
                Seb seb = apdat_.resChip_.seb[buildModel.seb_];
                int layersNum = seb.GetLayersNum();
                for (int i = 0; i < layersNum; i++) {
                    int[] sprite = seb.GetSprite(frame, i);
                    if (sprite[1] < 0) {
                        continue;
                    }

                    apdat_.resChip_.DrawSeb(g, selChip.drawX_ + offX, selChip.drawY_ + offY - h, buildModel.seb_, frame, i);
                }
            }

            return true;
        }

        /// <summary>
        /// Draws six dots from start to end. The loop runs i from 0 to 5 against a count of 5 in
        /// Graph.Easing. The frame selects the dot colour used by callers: 0 or 1 for good
        /// affinity, 2 for bad.
        /// </summary>
        void DrawBallLine(Graphics g, int sx, int sy, int ex, int ey, int offX, int offY, int frame) {
            for (int i = 0; i < 6; i++) {
                int x = Graph.Easing(sx, ex, 5, i, 0);
                int y = Graph.Easing(sy, ey, 5, i, 0);
                apdat_.resGame_.DrawSeb(g, x + offX, y + offY, 59, frame);
            }
        }

        /// <summary>
        /// Returns {xi, yi, width, height} with xi/yi at the largest corner, the form
        /// DrawSelectFramesInArea walks downward from. Non-stairs models return their plain
        /// footprint. Stairs grow by one cell on the side given by buildDir_. For example, a 1×1
        /// stair at (4,4) facing direction 1 gives {5,4,2,1}, which covers x 4 and 5.
        /// </summary>
        int[] GetBuildArea(MapChip chip, data.ChipModel model, bool isUpFloor = false) {
            int xi = chip.xi_;
            int yi = chip.yi_;
            int width = model.sizeWidth_;
            int height = model.sizeHeight_;
            if (model.type_ != 6) {
                return new int[]
                {
                    xi,
                    yi,
                    width,
                    height
                };
            }

            if (buildDir_ == 0) {
                height++;
            }
            else if (buildDir_ == 1) {
                xi++;
                width++;
            }
            else if (buildDir_ == 2) {
                yi++;
                height++;
            }
            else if (buildDir_ == 3) {
                width++;
            }

            // For the upper floor, the origin moves by the stair offset and then one cell back
            // along the direction. With flag 262144 the span along that direction is forced to 2.
            if (isUpFloor) {
                int[] upFloorStairOffset = Map.GetUpFloorStairOffset(model, buildDir_);
                xi += upFloorStairOffset[0];
                yi += upFloorStairOffset[1];
                if (buildDir_ == 0) {
                    yi++;
                }
                else if (buildDir_ == 1) {
                    xi--;
                }
                else if (buildDir_ == 2) {
                    yi--;
                }
                else if (buildDir_ == 3) {
                    xi++;
                }

                if (model.Check(262144)) {
                    if (buildDir_ == 0) {
                        height = 2;
                    }
                    else if (buildDir_ == 1) {
                        width = 2;
                    }
                    else if (buildDir_ == 2) {
                        height = 2;
                    }
                    else if (buildDir_ == 3) {
                        width = 2;
                    }
                }
            }

            return new int[]
            {
                xi,
                yi,
                width,
                height
            };
        }

        /// <summary>
        /// area[0] and area[1] are the largest x/y, so both loops count down. For example,
        /// {5,4,2,1} frames (5,4) and then (4,4). A width or height of zero or less draws nothing.
        /// </summary>
        void DrawSelectFramesInArea(Graphics g, int[] area, int floor, int selectFrame, int offX, int offY) {
            int right = area[0];
            int bottom = area[1];
            int width = area[2];
            int height = area[3];
            for (int i = bottom; i > bottom - height; i--) {
                for (int j = right; j > right - width; j--) {
                    DrawSelectFrame(g, floor, j, i, selectFrame, offX, offY);
                }
            }
        }

        /// <summary>
        /// Converts a cell to screen space: the cell center minus 30/15 gives the sprite origin,
        /// raised by floorHeight_ for each floor. Callers subtract chip heights through offY to
        /// lift frames onto the tops of chips.
        /// </summary>
        void DrawSelectFrame(Graphics g, int floor, int xi, int yi, int selectFrame, int offX, int offY) {
            int[] cellCenter = apdat_.GetCellCenter(xi, yi);
            apdat_.resGame2_.DrawSeb(g, cellCenter[0] - 30 + offX, cellCenter[1] - 15 + offY - Map.floorHeight_ * floor, 0, selectFrame);
        }

        /// <summary>
        /// Clears to time-zone colour index 1 when time-zone colours are enabled, and otherwise to
        /// the fixed RGB (0,140,220).
        /// </summary>
        void DrawBackground(Graphics g, Offscreen offscreen) {
            if (apdat_.timezoneColorEnable_) {
                g.GLClear(false, true, false, timeZoneColors_[1]);
            }
            else {
                g.GLClear(false, true, false, Lib.GetColorOfRGB(0, 140, 220, 255));
            }
        }

        /// <summary>
        /// Unlike the area version, this one walks upward from the smallest corner, so callers pass
        /// the start cell computed from the parent chip. Cells with no chip are passed through as
        /// null and ignored by the next overload.
        /// </summary>
        void DrawSelectFrame(Graphics g, int floor, int xi, int yi, int width, int height, bool drawsSelectFrame, int offX, int offY) {
            Map map = apdat_.maps_[0];
            for (int i = 0; i < height; i++) {
                for (int j = 0; j < width; j++) {
                    MapChip mapChipAt = map.GetMapChipAt(floor, xi + j, yi + i);
                    DrawSelectFrame(g, mapChipAt, drawsSelectFrame, offX, offY);
                }
            }
        }

        /// <summary>
        /// Queues a highlight for one chip rather than drawing it. Nothing is queued in build,
        /// platform, catch, expand, replace or capture states. Otherwise a highlight is queued only
        /// when drawsSelectFrame is set and either the state is destruct or cursorHideWait_ is
        /// positive.
        /// </summary>
        void DrawSelectFrame(Graphics g, MapChip selChip, bool drawsSelectFrame, int offX, int offY) {
            if (selChip == null) {
                return;
            }

            if (state_ == STATE_BUILD || state_ == STATE_PLATFORM || state_ == STATE_CATCH || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CAPTURE) {
                return;
            }

            if (drawsSelectFrame && (state_ == STATE_DESTRUCT || cursorHideWait_ > 0)) {
                // Outside the destruct and chip-select states, chips that are not selectable get
                // no highlight.
                if (state_ != STATE_DESTRUCT && state_ != STATE_CHIP_SELECT && !IsSelectable(selChip)) {
                    return;
                }

                data.ChipModel model = selChip.GetModel(false);
                int drawY = selChip.drawY_ - model.height_;
                int buttonFrame = 1;
                if (state_ == STATE_DESTRUCT) {
                    buttonFrame = 0;
                }

                // Frame 0 is used for destruct and frame 1 otherwise. The depth is the parent
                // chip's depth plus 999, which places the highlight within the z-sort order
                // relative to that building.
                apdat_.InsertZSortObject(0, 19, selChip.GetParent().depth_ + 999, 0, buttonFrame, selChip.drawX_ + offX, drawY + offY);
            }
        }

        /// <summary>
        /// Draws only when this form is on top and the state is not build, destruct, replace or
        /// capture. A selectable chip with a visible cursor takes precedence. While tracking, the
        /// pointer instead follows the caught human, 40 pixels above its drawY_.
        /// </summary>
        void DrawFingerCursor(Graphics g, MapChip selChip, int offX, int offY) {
            if (!apdat_.IsTopForm(this) || state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE || state_ == STATE_CAPTURE) {
                return;
            }

            if (selChip != null && IsSelectable(selChip) && cursorHideWait_ > 0 && !trackingFocus_ && state_ != STATE_PLATFORM) {
                apdat_.resCom_.DrawSeb(g, selChip.drawX_ + 30 + offX, selChip.drawY_ + 15 + offY - selChip.GetModel(false).height_, 0);
                return;
            }

            if (trackingFocus_ && catchHuman_ != null) {
                apdat_.resCom_.DrawSeb(g, catchHuman_.drawX_, catchHuman_.drawY_ - 30 - 10, 0);
            }
        }

        /// <summary>
        /// The present popup is suppressed only during capture.
        /// </summary>
        void DrawPresentPopup(Graphics g, int offX, int offY) {
            if (state_ == STATE_CAPTURE) {
                return;
            }

            apdat_.DrawPresentPopup(g, offX, offY);
        }

        /// <summary>
        /// Stretches sprite 24 over VIEW_W × VIEW_H, which during DynamicRender hold the game size.
        /// </summary>
        void DrawOverlayTopAlpha(Graphics g) {
            Seb seb = apdat_.resGame2_.seb[24];
            apdat_.DrawSebScale(g, 0, 0, seb, 0, VIEW_W, VIEW_H);
        }

        void DrawFloorLabel(Graphics g, int floor, int x, int y) {
            int floorLabelFrame = apdat_.map_.GetFloorLabelFrame(floor);
            apdat_.resGame_.DrawSebAnchor(g, x, y, 11, floorLabelFrame, 2);
        }

        /// <summary>
        /// Chooses the model: the selected chip's own model in main state when that chip is
        /// selectable, the placing model in build or replace state, and otherwise draws nothing.
        /// Buttons sit above the parent chip, raised 29 pixels per cell of the larger model side.
        /// For example, size 2 at drawY_ 300 gives buttonY 222.
        /// </summary>
        void DrawBuildingButtons(Graphics g, MapChip selChip, bool isBuildPossible, int offX, int offY) {
            data.ChipModel model;
            if (state_ == STATE_MAIN && IsSelectable(selChip)) {
                model = selChip.GetModel();
            }
            else if (state_ == STATE_BUILD || state_ == STATE_REPLACE) {
                model = apdat_.chipModels_[buildNo_];
            }
            else {
                return;
            }

            selChip = selChip.GetParent();
            int modelSize = Math.Max(model.sizeWidth_, model.sizeHeight_);
            if (state_ == STATE_BUILD) {
                int buttonX = selChip.drawX_ + 30 - 43 + offX;
                int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
                apdat_.resGame2_.DrawSeb(g, buttonX, buttonY, 13, 2);
                // Every button is a 24×24 sprite whose touch region carries a command code and a
                // margin on each side. The x offsets from drawX_ + 30 (−43, −12, +19, +9, −33)
                // keep buttons that appear together apart.
                AddTouch(g, 5, buttonX, buttonY, 24, 24, 65558, TouchOption.Create().Margin(10, 10, 10, 10));
            }

            // Shown in any state that reaches this point, but DynamicRender passes true only when
            // both floors of the build check succeed.
            if (isBuildPossible) {
                int buttonX = selChip.drawX_ + 30 - 12 + offX;
                int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
                apdat_.resGame2_.DrawSeb(g, buttonX, buttonY, 13, 0);
                AddTouch(g, 5, buttonX, buttonY, 24, 24, 65556, TouchOption.Create().Margin(10, 10, 10, 10));
            }

            if (state_ == STATE_BUILD || state_ == STATE_REPLACE) {
                if (!model.Check(8192)) {
                    int buttonX = selChip.drawX_ + 30 + 19 + offX;
                    int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
                    apdat_.resGame2_.DrawSeb(g, buttonX, buttonY, 13, 3);
                    AddTouch(g, 5, buttonX, buttonY, 24, 24, 65566, TouchOption.Create().Margin(10, 10, 10, 10));
                }
            }

            if (state_ == STATE_MAIN && IsSelectable(selChip) && !selChip.IsConstructing() && !model.Check(8388608) && cursorHideWait_ > 0) {
                int buttonX = selChip.drawX_ + 30 + 9 + offX;
                int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
                apdat_.resGame2_.DrawSeb(g, buttonX, buttonY, 13, 4);
                AddTouch(g, 5, buttonX, buttonY, 24, 24, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
            }

            // This button comes last, so the early return when the cursor is hidden only skips
            // this button.
            if (state_ == STATE_MAIN && IsSelectable(selChip) && model.Check(512) && model.Check(2048)) {
                if (cursorHideWait_ <= 0) {
                    return;
                }

                int buttonX = selChip.drawX_ + 30 - 33 + offX;
                int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
                apdat_.resGame2_.DrawSeb(g, buttonX, buttonY, 13, 1);
                AddTouch(g, 5, buttonX, buttonY, 24, 24, 65562, TouchOption.Create().Margin(10, 10, 10, 10));
            }
        }

        /// <summary>
        /// Only in main state: every platform with Route −1 on a visible floor gets a label, unless
        /// the 88×24 label box lies entirely outside the view.
        /// </summary>
        void DrawRouteSelectionMessage(Graphics g, int offX, int offY) {
            if (state_ != STATE_MAIN) {
                return;
            }

            Map map = apdat_.maps_[0];
            foreach (Platform platform in map.platforms_) {
                if (platform.Route != -1) {
                    continue;
                }

                if (!visibleFloor_[platform.floor_]) {
                    continue;
                }

                ext.util.Rect rect = new ext.util.Rect(platform.xi_, platform.yi_, platform.width_, platform.height_);
                int[] areaCenter = map.GetAreaCenter(platform.floor_, rect);
                int centerX = areaCenter[0] + offX;
                int centerY = areaCenter[1] + offY;
                if (!BririlinMath.CheckHitRect(centerX - 44, centerY - 12, 88, 24, 0, 0, VIEW_W, VIEW_H)) {
                    continue;
                }

                apdat_.resGame_.DrawSebAnchor(g, centerX, centerY, 14, 34);
                g.SetColor(main.AppData.ColorBlack);
                g.DrawString("路線を選ぶ", centerX - 1, centerY - 3, 34);
                // Because + binds tighter than |, the code is 1769472 | (areaId_ + floor_ × 1000).
                // For example, floor 2 with area 3 adds 2003.
                AddTouch(g, 3, centerX - 44, centerY - 12, 88, 23, 1769472 | platform.areaId_ + platform.floor_ * 1000);
            }
        }

        /// <summary>
        /// Runs only in expand mode 1. Areas whose id is not below the floor's openedAreasNum_ are
        /// skipped.
        /// </summary>
        void DrawExpandableAreas(Graphics g, int offX, int offY) {
            if (state_ != STATE_EXPAND || expandMode_ != 1) {
                return;
            }

            Map map = apdat_.maps_[0];
            foreach (Area expandableArea in map.expandableAreas_) {
                if (!visibleFloor_[expandableArea.floor_]) {
                    continue;
                }

                Floor floor = map.floor_[expandableArea.floor_];
                if (expandableArea.id_ >= floor.openedAreasNum_) {
                    continue;
                }

                int[] areaCenter = map.GetAreaCenter(expandableArea.floor_, expandableArea.rect_);
                int centerX = areaCenter[0] + offX;
                int centerY = areaCenter[1] + offY;
                if (!BririlinMath.CheckHitRect(centerX - 33, centerY - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) {
                    continue;
                }

                apdat_.resGame2_.DrawSeb(g, centerX, centerY, 5);
                // The bob offset is shared with the floor label so that both move together.
                apdat_.resGame_.DrawSebAnchor(g, centerX + 1, centerY - 24 + loopCounter_ / 10 % 2, 6, 1, 66);
                DrawFloorLabel(g, floor.floorNo_, centerX, centerY - 56 + loopCounter_ / 10 % 2);
                string number = MyFormBase.YEN("万", map.GetAddAreaCost());
                // Font 26 is used when the cost is affordable and 112 when it is not. costWidth
                // covers a 16-pixel icon plus the number, which centers the pair on centerX.
                int costFont = apdat_.CheckMoney(map.GetAddAreaCost()) ? 26 : 112;
                int costWidth = 16 + apdat_.GetNumImageWidth(number, costFont, 100);
                apdat_.resCom_.DrawSeb(g, centerX - costWidth / 2, centerY + 3, 34);
                apdat_.DrawNumImage(g, number, costFont, centerX + costWidth / 2, centerY + 5, 4);
            }
        }

        /// <summary>
        /// Runs only in expand mode 0. Each platform offers up to four side rectangles; empty
        /// rectangles and sides already under construction (type 0 in SearchConstructArea) are
        /// skipped.
        /// </summary>
        void DrawPlatformExpandableAreas(Graphics g, int offX, int offY) {
            if (state_ != STATE_EXPAND || expandMode_ != 0) {
                return;
            }

            Map map = apdat_.maps_[0];
            foreach (Platform platform in map.platforms_) {
                if (!visibleFloor_[platform.floor_]) {
                    continue;
                }

                for (int i = 0; i < 4; i++) {
                    ext.util.Rect rect = platform.expandableRects_[i];
                    if (rect.width <= 0 || rect.height <= 0) {
                        continue;
                    }

                    if (map.SearchConstructArea(0, platform.floor_, platform.areaId_, i) != null) {
                        continue;
                    }

                    ext.util.Rect anchor = new ext.util.Rect(rect.x + rect.width - 1, rect.y + rect.height - 1, rect.width, rect.height);
                    int[] areaCenter = map.GetAreaCenter(platform.floor_, anchor);
                    int centerX = areaCenter[0] + offX;
                    int centerY = areaCenter[1] + offY;
                    if (!BririlinMath.CheckHitRect(centerX - 33, centerY - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) {
                        continue;
                    }

                    apdat_.resGame2_.DrawSeb(g, centerX, centerY, 5);
                    apdat_.resGame_.DrawSebAnchor(g, centerX + 1, centerY - 24 + loopCounter_ / 10 % 2, 6, 0, 66);
                    DrawFloorLabel(g, platform.floor_, centerX, centerY - 56 + loopCounter_ / 10 % 2);
                    string number = MyFormBase.YEN("万", map.GetExpandCost());
                    int costFont = apdat_.CheckMoney(map.GetExpandCost()) ? 26 : 112;
                    int costWidth = 16 + apdat_.GetNumImageWidth(number, costFont, 100);
                    apdat_.resCom_.DrawSeb(g, centerX - costWidth / 2, centerY + 3, 34);
                    apdat_.DrawNumImage(g, number, costFont, centerX + costWidth / 2, centerY + 5, 4);
                }
            }
        }

        /// <summary>
        /// Mirrors the platform version for floor areas, using construct type 1 and the same
        /// expansion cost.
        /// </summary>
        void DrawFloorExpandableAreas(Graphics g, int offX, int offY) {
            if (state_ != STATE_EXPAND || expandMode_ != 0) {
                return;
            }

            Map map = apdat_.maps_[0];
            foreach (ExpandableArea floorArea in map.floorAreas_) {
                if (!visibleFloor_[floorArea.floor_]) {
                    continue;
                }

                for (int i = 0; i < 4; i++) {
                    ext.util.Rect rect = floorArea.expandableRects_[i];
                    if (rect.width <= 0 || rect.height <= 0) {
                        continue;
                    }

                    if (map.SearchConstructArea(1, floorArea.floor_, floorArea.areaId_, i) != null) {
                        continue;
                    }

                    ext.util.Rect anchor = new ext.util.Rect(rect.x + rect.width - 1, rect.y + rect.height - 1, rect.width, rect.height);
                    int[] areaCenter = map.GetAreaCenter(floorArea.floor_, anchor);
                    int centerX = areaCenter[0] + offX;
                    int centerY = areaCenter[1] + offY;
                    if (!BririlinMath.CheckHitRect(centerX - 33, centerY - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) {
                        continue;
                    }

                    apdat_.resGame2_.DrawSeb(g, centerX, centerY, 5);
                    apdat_.resGame_.DrawSebAnchor(g, centerX + 1, centerY - 24 + loopCounter_ / 10 % 2, 6, 0, 66);
                    DrawFloorLabel(g, floorArea.floor_, centerX, centerY - 56 + loopCounter_ / 10 % 2);
                    string number = MyFormBase.YEN("万", map.GetExpandCost());
                    int costFont = apdat_.CheckMoney(map.GetExpandCost()) ? 26 : 112;
                    int costWidth = 16 + apdat_.GetNumImageWidth(number, costFont, 100);
                    apdat_.resCom_.DrawSeb(g, centerX - costWidth / 2, centerY + 3, 34);
                    apdat_.DrawNumImage(g, number, costFont, centerX + costWidth / 2, centerY + 5, 4);
                }
            }
        }

        /// <summary>
        /// Draws in every state for construction areas on visible floors, each culled by its 42×7
        /// gauge box.
        /// </summary>
        void DrawExpandConstructGauge(Graphics g, int offX, int offY) {
            Map map = apdat_.maps_[0];
            foreach (ConstructArea constructArea in map.constructAreas_) {
                if (!visibleFloor_[constructArea.floor_]) {
                    continue;
                }

                int[] areaCenter = map.GetAreaCenter(constructArea.floor_, constructArea.rect_.ToDownRightAnchor());
                int gaugeX = areaCenter[0] - 21 + offX;
                int gaugeY = areaCenter[1] - 21 + offY;
                if (!BririlinMath.CheckHitRect(gaugeX, gaugeY, 42, 7, 0, 0, VIEW_W, VIEW_H)) {
                    continue;
                }

                // Integer progress out of 100 for a 2000-frame build. For example, frame_ 500
                // gives 25; it reaches 100 at 2000.
                int progress = constructArea.frame_ * 100 / 2000;
                apdat_.DrawHorizontalMeter(g, apdat_.resGame_, 38, gaugeX, gaugeY, progress);
                int buttonX = areaCenter[0] + offX;
                int buttonY = areaCenter[1] - 51 + offY;
                apdat_.resGame2_.DrawSebAnchor(g, buttonX, buttonY, 13, 6, 2);
                // The touch region carries the area's type, area type, floor, id and direction in
                // this order, so the handler for code 65565 can identify which construction was
                // tapped.
                int[] meta = new int[]
                {
                    constructArea.type_,
                    constructArea.areaType_,
                    constructArea.floor_,
                    constructArea.areaId_,
                    constructArea.dir_
                };
                AddTouch(g, 5, buttonX - 11, buttonY, 24, 24, 65565, TouchOption.Create(meta).Margin(20, 20, 20, 20));
            }
        }
    }
}
