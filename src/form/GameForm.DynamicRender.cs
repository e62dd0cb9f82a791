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
        bool DynamicRender(Graphics g, Offscreen offscreen) {
            if (!shouldDraw_ && !offscreen.IsEmpty && !Active()) {
                return false;
            }

            g.SetClipEnable(false);
            int deltaX = VIEW_X - camX_;
            int deltaY = VIEW_Y - camY_;
            DrawBackground(g, offscreen);
            offscreen.SetStaticsTransform(deltaX, deltaY, 0, 1f, 1f);
            if (isUpdateStaticRender_) {
                isUpdateStaticRender_ = false;
                offscreen.RenderStatics();
            }

            int viewWSave = VIEW_W;
            int viewHSave = VIEW_H;
            try {
                VIEW_W = GetGameWidth();
                VIEW_H = GetGameHeight();
                MapChip selChip = GetCursorChip(state_ == 1 || state_ == 3 || state_ == 7 || state_ == 8);
                bool isBuildable = selChip != null;
                if (isBuildable) {
                    if (state_ == 1) {
                        buildBlinkWait_ = (buildBlinkWait_ + 1) % 20;
                        buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
                    }
                }

                apdat_.ClearZSortObjects();
                if (selChip != null) {
                    data.ChipModel selModel = selChip.GetModel();
                    int selFloor = (int)selChip.floor_;
                    int selWidth = selModel.sizeWidth_;
                    int selHeight = selModel.sizeHeight_;
                    MapChip selParent = selChip;
                    if (selChip.building_ != null) {
                        selParent = selChip.building_.mapchip_;
                        selWidth = selChip.building_.mapchips_[0].Length;
                        selHeight = selChip.building_.mapchips_.Length;
                    }
                    int xi = selParent.xi_ - selWidth + 1;
                    int yi = selParent.yi_ - selHeight + 1;
                    DrawSelectFrame(g, selFloor, xi, yi, selWidth, selHeight, isBuildable, deltaX, deltaY);
                }

                MakeZObjects(g);
                apdat_.Zsort();
                apdat_.DrawZSortObjects(g);
                if (apdat_.sysSave_.ints[35] == 1) {
                    MeshManager meshManager = g.GetMeshManager();
                    meshManager.SetDepthLayer(apdat_.depthLayerMax_ + 1);
                }

                if (apdat_.GetPriority() == 0)
                {
                    DrawOverlayTopAlpha(g);
                }

                Map map = apdat_.maps_[0];
                if (state_ == 0) {
                    if (selChip != null) {
                        DrawBuildingButtons(g, selChip, false, deltaX, deltaY);
                    }
                }
                else if (state_ == 1 || state_ == 2 || state_ == 7) {
                    if (selChip != null) {
                        data.ChipModel buildModel = apdat_.chipModels_[buildNo_];
                        int buildChipFrame = main.AppData.ClampMin(buildDir_, 0);
                        if (buildModel.type_ == 6) {
                            buildChipFrame = buildDir_ * 2;
                        }
                        else if (buildModel.type_ == 7) {
                            buildChipFrame = map.GetFloorChipFrame(selChip.floor_);
                        }

                        int seb = selChip.GetModel(false).height_;
                        java.util.Vector<Building> aroundBuildings = map.GetAroundBuildings(selChip.floor_, selChip.xi_, selChip.yi_, buildModel.sizeWidth_, buildModel.sizeHeight_, 2, false);
                        foreach (Building building2 in aroundBuildings) {
                            if (state_ != 7 || building2 != replaceBuilding_) {
                                AffinityData affinityData = apdat_.SearchChipModelAffinity(building2.model_.id_, buildModel.id_);
                                if (affinityData != null) {
                                    bool isGood = AffinityData.GetValue(affinityData, 2) > 0;
                                    MapChip mapChip = building2.mapchip_;
                                    DrawSelectFrame(g, (int)mapChip.floor_, (int)mapChip.xi_, (int)mapChip.yi_, isGood ? 3 : 4, deltaX, deltaY - mapChip.GetModel(false).height_);
                                    DrawBallLine(g, selChip.drawX_ + 30, selChip.drawY_ + 15 - seb, mapChip.drawX_ + 30, mapChip.drawY_ + 15 - mapChip.GetModel(false).height_, deltaX, deltaY, isGood ? 1 : 2);
                                }
                            }
                        }

                        int badAffinity = 0;
                        foreach (Building building2 in aroundBuildings) {
                            if (state_ != 7 || building2 != replaceBuilding_) {
                                AffinityData affinityData2 = apdat_.SearchChipModelAffinity(buildModel.id_, building2.model_.id_);
                                if (affinityData2 != null) {
                                    bool isGood = AffinityData.GetValue(affinityData2, 2) > 0;
                                    if (isGood) {
                                        badAffinity |= 1;
                                    }
                                    else {
                                        badAffinity |= 2;
                                    }

                                    MapChip mapchipLine = building2.mapchip_;
                                    DrawBallLine(g, selChip.drawX_ + 30, selChip.drawY_ + 15 - seb, mapchipLine.drawX_ + 30, mapchipLine.drawY_ + 15 - mapchipLine.GetModel(false).height_, deltaX, deltaY, isGood ? 0 : 2);
                                }
                            }
                        }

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

                            DrawSelectFrame(g, (int)selChip.floor_, (int)selChip.xi_, (int)selChip.yi_, selectFrame, deltaX, deltaY - seb + 35);
                        }

                        if (buildModel.IsAroundParamUp()) {
                            java.util.Vector<MapChip> aroundMapChips = map.GetAroundMapChips(selChip.floor_, selChip.xi_, selChip.yi_, buildModel.sizeWidth_, buildModel.sizeHeight_, 1);
                            foreach (MapChip mapChip3 in aroundMapChips) {
                                Building building3 = mapChip3.building_;
                                int selectFrame2;
                                if (building3 != null && building3 != replaceBuilding_ && building3.model_.Check(16) && building3.model_.Check(2048)) {
                                    selectFrame2 = 2;
                                }
                                else {
                                    selectFrame2 = 6;
                                }

                                DrawSelectFrame(g, (int)mapChip3.floor_, (int)mapChip3.xi_, (int)mapChip3.yi_, selectFrame2, deltaX, deltaY - mapChip3.GetModel(false).height_);
                            }
                        }

                        bool isBuild = false;
                        if (buildBlinkWait_ < 10) {
                            isBuild = DrawBuildChipModel(g, selChip, buildModel, deltaX, deltaY, seb, buildChipFrame);
                        }

                        int selectFrame3 = 9;
                        int[] buildArea = GetBuildArea(selChip, buildModel);
                        bool[] array = new bool[] { false, true };
                        if (buildModel.type_ == 8) {
                            array = IsBuildElevatorPossible(selChip.floor_, buildArea);
                        }
                        else {
                            array[0] = IsBuildPossible(buildNo_, selChip.floor_, buildArea, false);
                            if (buildModel.type_ == 6) {
                                int[] buildArea2 = GetBuildArea(selChip, buildModel, true);
                                array[1] = IsBuildPossible(buildNo_, selChip.floor_ + 1, buildArea2, true);
                            }
                        }

                        if (!array[0]) {
                            selectFrame3 = 10;
                        }

                        if (state_ == 1 || state_ == 7) {
                            DrawSelectFramesInArea(g, buildArea, (int)selChip.floor_, selectFrame3, deltaX, deltaY - seb);
                        }
                        else if (state_ == 2) {
                            java.util.Vector<int[]> buildRoadLocations = GetBuildRoadLocations(selChip);
                            if (buildRoadLocations != null) {
                                MapChip mapChipAt = map.GetMapChipAt(buildRoadStartFloor_, buildRoadStartX_, buildRoadStartY_);
                                int height = (mapChipAt == null) ? 0 : mapChipAt.GetModel(false).height_;
                                foreach (int[] array2 in buildRoadLocations) {
                                    DrawSelectFrame(g, (int)selChip.floor_, array2[0], array2[1], 5, deltaX, deltaY - height);
                                }
                            }
                        }

                        if ((isBuild && buildModel.type_ == 6) || buildModel.type_ == 8) {
                            int[] array3 = Map.GetUpFloorStairOffset(buildModel, buildDir_);
                            int num4 = array3[0];
                            int num5 = array3[1];
                            int[] cellCenter = map.GetCellCenter(selChip.xi_ + num4, selChip.yi_ + num5);
                            if (buildBlinkWait_ < 10) {
                                if (buildModel.type_ == 6) {
                                    apdat_.resChip_.DrawSeb(g, (float)(cellCenter[0] - 30 + deltaX), (float)(cellCenter[1] - 15 + deltaY - Map.floorHeight_ * (selChip.floor_ + 1) + (12 - seb)), buildModel.seb_, buildChipFrame + 1);
                                }
                                else if (buildModel.type_ == 8) {
                                    apdat_.resChip_.DrawSeb(g, (float)(cellCenter[0] - 30 + deltaX), (float)(cellCenter[1] - 15 + deltaY - Map.floorHeight_ * (selChip.floor_ + 1) + (12 - seb)), buildModel.seb_, buildChipFrame, 0);
                                    apdat_.resChip_.DrawSeb(g, (float)(cellCenter[0] - 30 + deltaX), (float)(cellCenter[1] - 15 + deltaY - Map.floorHeight_ * (selChip.floor_ + 1) + (12 - seb)), buildModel.seb_, buildChipFrame, 2);
                                }
                            }

                            buildArea = GetBuildArea(selChip, buildModel, true);
                            selectFrame3 = 9;
                            if (!array[1]) {
                                selectFrame3 = 10;
                            }

                            DrawSelectFramesInArea(g, buildArea, (int)(selChip.floor_ + 1), selectFrame3, deltaX, deltaY - seb);
                        }

                        bool flag2 = !Map.IsGoodLocation(selChip, buildModel) && selChip.GetModelType(false).IsAny(new int[] { 2, 7 });
                        if (flag2) {
                            int x3 = selChip.drawX_ + 30 + deltaX;
                            int y3 = selChip.drawY_ + 29 - selChip.GetModel(false).height_ - 5 - buildModel.sizeHeight_ * 13 + deltaY + loopCounter_ / 10 % 2;
                            apdat_.resGame_.DrawSeb(g, (float)x3, (float)y3, 56, buildModel.goodLocation_);
                        }

                        DrawFloorLabel(g, selChip.floor_, selChip.drawX_ + 30 + deltaX, selChip.drawY_ + 29 - selChip.GetModel(false).height_ - 5 + deltaY);
                        DrawBuildingButtons(g, selChip, array[0] && array[1], deltaX, deltaY);
                        if (state_ == 1 && !buildModel.IsInifinity()) {
                            int buildStock = buildModel.GetBuildStock();
                            int x4 = selChip.drawX_ - 7 + 60 + deltaX + (flag2 ? 10 : 0);
                            int y4 = selChip.drawY_ - 8 - selChip.GetModel(false).height_ - (buildModel.sizeHeight_ - 1) * 29 + deltaY;
                            apdat_.DrawNumImage(g, MyFormBase.LT("×<0>", buildStock), 78, x4, y4, 2, false, 100);
                        }

                        if (!buildModel.Check(8192)) {
                            int x5 = selChip.drawX_ + 30;
                            int y5 = selChip.drawY_ + 15;
                            if (buildDir_ == 0) {
                                x5 += 15;
                                y5 -= 7;
                                x5 += (buildModel.sizeWidth_ - 1) * 30 / 2;
                                y5 -= (buildModel.sizeHeight_ - 1) * 22;
                            }
                            else if (buildDir_ == 1) {
                                x5 += 15;
                                y5 += 7;
                                x5 += (buildModel.sizeWidth_ - 1) * 30 / 2;
                                y5 -= (buildModel.sizeHeight_ - 1) * 15 / 2;
                            }
                            else if (buildDir_ == 2) {
                                x5 -= 15;
                                y5 += 7;
                                x5 -= (buildModel.sizeWidth_ - 1) * 30 / 2;
                                y5 -= (buildModel.sizeHeight_ - 1) * 15 / 2;
                            }
                            else if (buildDir_ == 3) {
                                x5 -= 15;
                                y5 -= 7;
                                x5 -= (buildModel.sizeWidth_ - 1) * 30 / 2;
                                y5 -= (buildModel.sizeHeight_ - 1) * 22;
                            }

                            x5 += deltaX;
                            y5 += deltaY;
                            y5 -= selChip.GetModel(false).height_;
                            apdat_.resGame_.DrawSeb(g, (float)x5, (float)y5, 55, buildDir_);
                        }
                    }
                }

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
                apdat_.resChip_.DrawSeb(g, (float)(selChip.drawX_ + offX), (float)(selChip.drawY_ + offY - h), buildModel.seb_, frame, 0);
                apdat_.resChip_.DrawSeb(g, (float)(selChip.drawX_ + offX), (float)(selChip.drawY_ + offY - h), buildModel.seb_, frame, 2);
            } else {
                Seb seb = apdat_.resChip_.seb[buildModel.seb_];
                int layersNum = seb.GetLayersNum();
                for (int i = 0; i < layersNum; i++) {
                    int[] sprite = seb.GetSprite(frame, i);
                    if (sprite[1] < 0) {
                        continue;
                    }

                    apdat_.resChip_.DrawSeb(g, (float)(selChip.drawX_ + offX), (float)(selChip.drawY_ + offY - h), buildModel.seb_, frame, i);
                }
            }

            return true;
        }

        void DrawBallLine(Graphics g, int sx, int sy, int ex, int ey, int offX, int offY, int frame) {
            for (int i = 0; i < 6; i++) {
                int x = Graph.Easing(sx, ex, 5, i, 0);
                int y = Graph.Easing(sy, ey, 5, i, 0);
                apdat_.resGame_.DrawSeb(g, (float)(x + offX), (float)(y + offY), 59, frame);
            }
        }

        int[] GetBuildArea(MapChip chip, data.ChipModel model, bool isUpFloor = false) {
            int xi = chip.xi_;
            int yi = chip.yi_;
            int num = model.sizeWidth_;
            int num2 = model.sizeHeight_;
            if (model.type_ != 6) {
                return new int[]
                {
                    xi,
                    yi,
                    num,
                    num2
                };
            }

            if (buildDir_ == 0) {
                num2++;
            }
            else if (buildDir_ == 1) {
                xi++;
                num++;
            }
            else if (buildDir_ == 2) {
                yi++;
                num2++;
            }
            else if (buildDir_ == 3) {
                num++;
            }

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
                        num2 = 2;
                    }
                    else if (buildDir_ == 1) {
                        num = 2;
                    }
                    else if (buildDir_ == 2) {
                        num2 = 2;
                    }
                    else if (buildDir_ == 3) {
                        num = 2;
                    }
                }
            }

            return new int[]
            {
                xi,
                yi,
                num,
                num2
            };
        }

        void DrawSelectFramesInArea(Graphics g, int[] area, int floor, int selectFrame, int offX, int offY) {
            int num = area[0];
            int num2 = area[1];
            int num3 = area[2];
            int num4 = area[3];
            for (int i = num2; i > num2 - num4; i--) {
                for (int j = num; j > num - num3; j--) {
                    DrawSelectFrame(g, floor, j, i, selectFrame, offX, offY);
                }
            }
        }

        void DrawSelectFrame(Graphics g, int floor, int xi, int yi, int selectFrame, int offX, int offY) {
            int[] cellCenter = apdat_.GetCellCenter(xi, yi);
            apdat_.resGame2_.DrawSeb(g, (float)(cellCenter[0] - 30 + offX), (float)(cellCenter[1] - 15 + offY - Map.floorHeight_ * floor), 0, selectFrame);
        }

        void DrawBackground(Graphics g, Offscreen offscreen) {
            if (apdat_.timezoneColorEnable_) {
                g.GLClear(false, true, false, timeZoneColors_[1]);
            }
            else {
                g.GLClear(false, true, false, Lib.GetColorOfRGB(0, 140, 220, 255));
            }
        }

        void DrawSelectFrame(Graphics g, int floor, int xi, int yi, int width, int height, bool drawsSelectFrame, int offX, int offY) {
            Map map = apdat_.maps_[0];
            for (int i = 0; i < height; i++) {
                for (int j = 0; j < width; j++) {
                    MapChip mapChipAt = map.GetMapChipAt(floor, xi + j, yi + i);
                    DrawSelectFrame(g, mapChipAt, drawsSelectFrame, offX, offY);
                }
            }
        }

        void DrawSelectFrame(Graphics g, MapChip selChip, bool drawsSelectFrame, int offX, int offY) {
            if (selChip == null) {
                return;
            }

            if (state_ == 1 || state_ == 6 || state_ == 4 || state_ == 5 || state_ == 7 || state_ == 9) {
                return;
            }

            if (drawsSelectFrame && (state_ == 3 || cursorHideWait_ > 0)) {
                if (state_ != 3 && state_ != 8 && !IsSelectable(selChip)) {
                    return;
                }

                data.ChipModel model = selChip.GetModel(false);
                int drawY = selChip.drawY_ - model.height_;
                int num = 1;
                if (state_ == 3) {
                    num = 0;
                }

                apdat_.InsertZSortObject(0, 19, selChip.GetParent().depth_ + 999, 0, num, selChip.drawX_ + offX, drawY + offY);
            }
        }

        void DrawFingerCursor(Graphics g, MapChip selChip, int offX, int offY) {
            if (!apdat_.IsTopForm(this) || state_ == 1 || state_ == 3 || state_ == 7 || state_ == 9) {
                return;
            }

            if (selChip != null && IsSelectable(selChip) && cursorHideWait_ > 0 && !trackingFocus_ && state_ != 6) {
                apdat_.resCom_.DrawSeb(g, (float)(selChip.drawX_ + 30 + offX), (float)(selChip.drawY_ + 15 + offY - selChip.GetModel(false).height_), 0);
                return;
            }

            if (trackingFocus_ && catchHuman_ != null) {
                apdat_.resCom_.DrawSeb(g, (float)catchHuman_.drawX_, (float)(catchHuman_.drawY_ - 30 - 10), 0);
            }
        }

        void DrawPresentPopup(Graphics g, int offX, int offY) {
            if (state_ == 9) {
                return;
            }

            apdat_.DrawPresentPopup(g, offX, offY);
        }

        void DrawOverlayTopAlpha(Graphics g) {
            Seb seb = apdat_.resGame2_.seb[24];
            apdat_.DrawSebScale(g, 0, 0, seb, 0, VIEW_W, VIEW_H);
        }

        void DrawFloorLabel(Graphics g, int floor, int x, int y) {
            int floorLabelFrame = apdat_.map_.GetFloorLabelFrame(floor);
            apdat_.resGame_.DrawSebAnchor(g, (float)x, (float)y, 11, floorLabelFrame, 2);
        }

        void DrawBuildingButtons(Graphics g, MapChip selChip, bool isBuildPossible, int offX, int offY) {
            data.ChipModel model;
            if (state_ == 0 && IsSelectable(selChip)) {
                model = selChip.GetModel();
            }
            else if (state_ == 1 || state_ == 7) {
                model = apdat_.chipModels_[buildNo_];
            }
            else {
                return;
            }

            selChip = selChip.GetParent();
            int num = Math.Max(model.sizeWidth_, model.sizeHeight_);
            if (state_ == 1) {
                int num2 = selChip.drawX_ + 30 - 43 + offX;
                int num3 = selChip.drawY_ - num * 29 - 20 + offY;
                apdat_.resGame2_.DrawSeb(g, (float)num2, (float)num3, 13, 2);
                AddTouch(g, 5, num2, num3, 24, 24, 65558, TouchOption.Create().Margin(10, 10, 10, 10));
            }

            if (isBuildPossible) {
                int num4 = selChip.drawX_ + 30 - 12 + offX;
                int num5 = selChip.drawY_ - num * 29 - 20 + offY;
                apdat_.resGame2_.DrawSeb(g, (float)num4, (float)num5, 13, 0);
                AddTouch(g, 5, num4, num5, 24, 24, 65556, TouchOption.Create().Margin(10, 10, 10, 10));
            }

            if (state_ == 1 || state_ == 7) {
                if (!model.Check(8192)) {
                    int num6 = selChip.drawX_ + 30 + 19 + offX;
                    int num7 = selChip.drawY_ - num * 29 - 20 + offY;
                    apdat_.resGame2_.DrawSeb(g, (float)num6, (float)num7, 13, 3);
                    AddTouch(g, 5, num6, num7, 24, 24, 65566, TouchOption.Create().Margin(10, 10, 10, 10));
                }
            }

            if (state_ == 0 && IsSelectable(selChip) && !selChip.IsConstructing() && !model.Check(8388608) && cursorHideWait_ > 0) {
                int num8 = selChip.drawX_ + 30 + 9 + offX;
                int num9 = selChip.drawY_ - num * 29 - 20 + offY;
                apdat_.resGame2_.DrawSeb(g, (float)num8, (float)num9, 13, 4);
                AddTouch(g, 5, num8, num9, 24, 24, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
            }

            if (state_ == 0 && IsSelectable(selChip) && model.Check(512) && model.Check(2048)) {
                if (cursorHideWait_ <= 0) {
                    return;
                }

                int num10 = selChip.drawX_ + 30 - 33 + offX;
                int num11 = selChip.drawY_ - num * 29 - 20 + offY;
                apdat_.resGame2_.DrawSeb(g, (float)num10, (float)num11, 13, 1);
                AddTouch(g, 5, num10, num11, 24, 24, 65562, TouchOption.Create().Margin(10, 10, 10, 10));
            }
        }

        void DrawRouteSelectionMessage(Graphics g, int offX, int offY) {
            if (state_ != 0) {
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
                int[] areaCenter2 = map.GetAreaCenter(platform.floor_, rect);
                int num = areaCenter2[0] + offX;
                int num2 = areaCenter2[1] + offY;
                if (!BririlinMath.CheckHitRect(num - 44, num2 - 12, 88, 24, 0, 0, VIEW_W, VIEW_H)) {
                    continue;
                }

                apdat_.resGame_.DrawSebAnchor(g, (float)num, (float)num2, 14, 34);
                g.SetColor(main.AppData.ColorBlack);
                g.DrawString("路線を選ぶ", (float)(num - 1), (float)(num2 - 3), 34);
                AddTouch(g, 3, num - 44, num2 - 12, 88, 23, 1769472 | platform.areaId_ + platform.floor_ * 1000);
            }
        }

        void DrawExpandableAreas(Graphics g, int offX, int offY) {
            if (state_ != 5 || expandMode_ != 1) {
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
                int num = areaCenter[0] + offX;
                int num2 = areaCenter[1] + offY;
                if (!BririlinMath.CheckHitRect(num - 33, num2 - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) {
                    continue;
                }

                apdat_.resGame2_.DrawSeb(g, (float)num, (float)num2, 5);
                apdat_.resGame_.DrawSebAnchor(g, (float)(num + 1), (float)(num2 - 24 + loopCounter_ / 10 % 2), 6, 1, 66);
                DrawFloorLabel(g, floor.floorNo_, num, num2 - 56 + loopCounter_ / 10 % 2);
                string number = MyFormBase.YEN("万", map.GetAddAreaCost());
                int num3 = apdat_.CheckMoney(map.GetAddAreaCost()) ? 26 : 112;
                int num4 = 16 + apdat_.GetNumImageWidth(number, num3, 100);
                apdat_.resCom_.DrawSeb(g, (float)(num - num4 / 2), (float)(num2 + 3), 34);
                apdat_.DrawNumImage(g, number, num3, num + num4 / 2, num2 + 5, 4);
            }
        }

        void DrawPlatformExpandableAreas(Graphics g, int offX, int offY) {
            if (state_ != 5 || expandMode_ != 0) {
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
                    int num = areaCenter[0] + offX;
                    int num2 = areaCenter[1] + offY;
                    if (!BririlinMath.CheckHitRect(num - 33, num2 - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) {
                        continue;
                    }

                    apdat_.resGame2_.DrawSeb(g, (float)num, (float)num2, 5);
                    apdat_.resGame_.DrawSebAnchor(g, (float)(num + 1), (float)(num2 - 24 + loopCounter_ / 10 % 2), 6, 0, 66);
                    DrawFloorLabel(g, platform.floor_, num, num2 - 56 + loopCounter_ / 10 % 2);
                    string number = MyFormBase.YEN("万", map.GetExpandCost());
                    int num3 = apdat_.CheckMoney(map.GetExpandCost()) ? 26 : 112;
                    int num4 = 16 + apdat_.GetNumImageWidth(number, num3, 100);
                    apdat_.resCom_.DrawSeb(g, (float)(num - num4 / 2), (float)(num2 + 3), 34);
                    apdat_.DrawNumImage(g, number, num3, num + num4 / 2, num2 + 5, 4);
                }
            }
        }

        void DrawFloorExpandableAreas(Graphics g, int offX, int offY) {
            if (state_ != 5 || expandMode_ != 0) {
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
                    int[] areaCenter2 = map.GetAreaCenter(floorArea.floor_, anchor);
                    int num = areaCenter2[0] + offX;
                    int num2 = areaCenter2[1] + offY;
                    if (!BririlinMath.CheckHitRect(num - 33, num2 - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) {
                        continue;
                    }

                    apdat_.resGame2_.DrawSeb(g, (float)num, (float)num2, 5);
                    apdat_.resGame_.DrawSebAnchor(g, (float)(num + 1), (float)(num2 - 24 + loopCounter_ / 10 % 2), 6, 0, 66);
                    DrawFloorLabel(g, floorArea.floor_, num, num2 - 56 + loopCounter_ / 10 % 2);
                    string number = MyFormBase.YEN("万", map.GetExpandCost());
                    int num3 = apdat_.CheckMoney(map.GetExpandCost()) ? 26 : 112;
                    int num4 = 16 + apdat_.GetNumImageWidth(number, num3, 100);
                    apdat_.resCom_.DrawSeb(g, (float)(num - num4 / 2), (float)(num2 + 3), 34);
                    apdat_.DrawNumImage(g, number, num3, num + num4 / 2, num2 + 5, 4);
                }
            }
        }

        void DrawExpandConstructGauge(Graphics g, int offX, int offY) {
            Map map = apdat_.maps_[0];
            foreach (ConstructArea constructArea in map.constructAreas_) {
                if (!visibleFloor_[constructArea.floor_]) {
                    continue;
                }

                int[] areaCenter = map.GetAreaCenter(constructArea.floor_, constructArea.rect_.ToDownRightAnchor());
                int num = areaCenter[0] - 21 + offX;
                int num2 = areaCenter[1] - 21 + offY;
                if (!BririlinMath.CheckHitRect(num, num2, 42, 7, 0, 0, VIEW_W, VIEW_H)) {
                    continue;
                }

                int num3 = constructArea.frame_ * 100 / 2000;
                apdat_.DrawHorizontalMeter(g, apdat_.resGame_, 38, num, num2, num3);
                int num4 = areaCenter[0] + offX;
                int num5 = areaCenter[1] - 51 + offY;
                apdat_.resGame2_.DrawSebAnchor(g, (float)num4, (float)num5, 13, 6, 2);
                int[] meta = new int[]
                {
                    constructArea.type_,
                    constructArea.areaType_,
                    constructArea.floor_,
                    constructArea.areaId_,
                    constructArea.dir_
                };
                AddTouch(g, 5, num4 - 11, num5, 24, 24, 65565, TouchOption.Create(meta).Margin(20, 20, 20, 20));
            }
        }
    }
}
