using cfg;
using data;
using ext.util;
using game;
using java.util;
using kairo.unity.m3d4.util3d;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;

namespace form;

public partial class GameForm : MyFormBase
{
    public void MakeZMapChips(Graphics g, global::game.Map map, bool @dynamic)
    {
        int num = (@dynamic ? (VIEW_X - camX_) : 0);
        int num2 = (@dynamic ? (VIEW_Y - camY_) : 0);
        int num3 = VIEW_X - camX_;
        int num4 = VIEW_Y - camY_;
        int num5 = 0;
        int num6 = 0;
        int num7 = num5 + GetGameWidth();
        int num8 = num6 + GetGameHeight();
        global::java.util.Vector<global::game.MapChip> vector = (@dynamic ? dynamicMapChips_ : staticMapChips_);
        viewMapChips_.RemoveAllElements();
        int num10;
        for (int i = 0; i < vector.Size(); i++)
        {
            global::game.MapChip mapChip = vector.ElementAt(i);
            if (mapChip.Check(16384) && (state_ == 0 || state_ == 4 || state_ == 6 || state_ == 9))
            {
                continue;
            }
            if (mapChip.floor_ != map.GetGroundFloorIndex() && (mapChip.GetModelType() == 1 || mapChip.GetModelId() == 58) && (state_ == 1 || state_ == 7))
            {
                continue;
            }
            global::data.ChipModel chipModel;
            Seb seb;
            int num9 = num3 + mapChip.drawX_;
            num10 = num4 + mapChip.drawY_;
            int num11;
            int num12;
            int num13;
            int num14;
            if (mapChip.building_ == null)
            {
                chipModel = mapChip.GetModel();
                seb = apdat_.resChip_.seb[chipModel.seb_];
                int[] bRectSeb = apdat_.GetBRectSeb(seb, num9, num10, mapChip.GetFrame());
                num11 = bRectSeb[0];
                num12 = bRectSeb[1];
                num13 = bRectSeb[2];
                num14 = bRectSeb[3];
            }
            else
            {
                chipModel = mapChip.GetModel();
                seb = apdat_.resChip_.seb[chipModel.seb_];
                int[] bRectSeb2 = apdat_.GetBRectSeb(seb, num9, num10, mapChip.GetFrame());
                num11 = bRectSeb2[0];
                num12 = bRectSeb2[1];
                num13 = bRectSeb2[2];
                num14 = bRectSeb2[3];
                if (mapChip.groundModel_ != -1)
                {
                    chipModel = apdat_.chipModels_[mapChip.groundModel_];
                    seb = apdat_.resChip_.seb[chipModel.seb_];
                    bRectSeb2 = apdat_.GetBRectSeb(seb, num9, num10, mapChip.groundFrame_);
                    num14 += bRectSeb2[3];
                }
            }
            num12 -= 44;
            num14 += 44;
            if (num11 <= num7 && num11 + num13 >= num5 && num12 <= num8 && num12 + num14 >= num6)
            {
                viewMapChips_.Add(mapChip);
            }
        }
        foreach (global::game.Stair stair in map.stairs_)
        {
            global::data.ChipModel model = stair.GetModel();
            if (stair.GetModel().type_ != 6)
            {
                continue;
            }
            if (model.Check(262144) && !@dynamic)
            {
                continue;
            }
            global::game.MapChip mapChipAt = map.GetMapChipAt(stair.floor_, stair.xi_, stair.yi_);
            if (mapChipAt == null)
            {
                continue;
            }
            global::game.MapChip mapChip2;
            if (model.Check(262144))
            {
                switch (stair.dir_)
                {
                    case 0:
                        mapChip2 = stair.downStairEndChip_;
                        break;
                    case 1:
                        mapChip2 = stair.downStairEndChip_;
                        break;
                    case 2:
                        mapChip2 = map.GetNeighborChip(stair.downStairEndChip_, 1, 0);
                        break;
                    case 3:
                        mapChip2 = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
                        break;
                    default:
                        continue;
                }
            }
            else
            {
                switch (stair.dir_)
                {
                    case 0:
                        mapChip2 = stair.downStairEndChip_;
                        break;
                    case 1:
                        mapChip2 = map.GetNeighborChip(stair.downStairEndChip_, stair.dir_);
                        break;
                    case 2:
                        mapChip2 = map.GetNeighborChip(stair.downStairEndChip_, 1, 1);
                        break;
                    case 3:
                        mapChip2 = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
                        break;
                    default:
                        continue;
                }
            }
            if (mapChip2 == null)
            {
                continue;
            }
            int floor_ = mapChipAt.floor_;
            num10 = mapChip2.floor_;
            if (visibleFloor_[floor_] || visibleFloor_[num10])
            {
                if (!viewMapChips_.Contains(mapChipAt))
                {
                    viewMapChips_.Add(mapChipAt);
                }
                if (!viewMapChips_.Contains(mapChip2))
                {
                    viewMapChips_.Add(mapChip2);
                }
            }
        }
        if (state_ == 1 || state_ == 7)
        {
            global::data.ChipModel arg = apdat_.chipModels_[buildNo_];
            int type_ = arg.type_;
            if (type_ == 6 || type_ == 8)
            {
                DrawUpperFloorBackChips(GetCursorChip(ignoreViewFlag: true), viewMapChips_);
            }
        }
        num10 = viewMapChips_.Size();
        for (int j = 0; j < num10; j++)
        {
            global::game.MapChip mapChip3 = viewMapChips_.ElementAt(j);
            int num15 = num + mapChip3.drawX_;
            int num16 = num2 + mapChip3.drawY_;
            int alpha_ = 255;
            global::data.ChipModel model2 = mapChip3.GetModel(building: false);
            bool flag = map.IsUnderground(mapChip3.floor_);
            int num17 = -1;
            if ((state_ == 1 || state_ == 2 || state_ == 7) && !IsBuildPossibleOn(mapChip3, buildNo_, null, -1, isUpperFloor: false) || (state_ == 0 && mapChip3.CheckView(2)))
            {
                alpha_ = 128;
            }
            if ((state_ == 1 || state_ == 2 || state_ == 7) && !IsVisible(mapChip3.floor_))
            {
                num17 = Lib.GetColorOfRGB(160, 160, 160);
            }
            if (apdat_.GetPriority() == 0 && (state_ == 0 || state_ == 9) && model2.Check(65536) && !flag)
            {
                num17 = timeZoneColors_[0];
            }
            if (mapChip3.color_ != 0)
            {
                num17 = mapChip3.color_;
            }
            bool flag2 = !model2.IsEmptyChip();
            if (!IsVisible(mapChip3.floor_) && mapChip3.GetModelType() == 6)
            {
                flag2 = false;
            }
            if (flag2)
            {
                int floor_2 = mapChip3.floor_;
                int num18 = model2.seb_;
                int num19 = mapChip3.GetFrame(building: false);
                bool flag3 = true;
                bool flag4 = state_ == 5 && mapChip3.CheckView(1) && ((expandMode_ == 1 && model2.id_ == apdat_.expandableChip_) || (expandMode_ == 0 && (model2.id_ == apdat_.hideChip_ || model2.id_ == 54 || model2.id_ == 59)));
                if (flag4)
                {
                    global::data.ChipModel chipModel2 = apdat_.chipModels_[apdat_.hideChip_];
                    num18 = chipModel2.seb_;
                    num19 = 0;
                }
                else if (model2.id_ == apdat_.hideChip_ || model2.id_ == apdat_.expandableChip_)
                {
                    if (floor_2 == map.GetGroundFloorIndex())
                    {
                        global::data.ChipModel chipModel3 = apdat_.chipModels_[apdat_.wildChip_];
                        num18 = chipModel3.seb_;
                        num19 = (mapChip3.xi_ + mapChip3.yi_) % 3;
                    }
                    else
                    {
                        if (floor_2 >= map.GetGroundFloorIndex())
                        {
                            continue;
                        }
                        global::data.ChipModel chipModel4 = apdat_.chipModels_[10];
                        num18 = chipModel4.seb_;
                    }
                }
                else if (model2.id_ == 54 && !map.IsExpandedArea(mapChip3.expandableAreaId_, floor_2))
                {
                    global::data.ChipModel chipModel5 = apdat_.chipModels_[apdat_.wildChip_];
                    num18 = chipModel5.seb_;
                    num19 = (mapChip3.xi_ + mapChip3.yi_) % 3;
                    flag3 = false;
                }
                if (mapChip3.Check(1024) && mapChip3.building_ == null)
                {
                    num19 = frame_ % apdat_.resChip_.seb[num18].GetMaxFrame();
                }
                if (global::kairo.common.cfg.Config.DEBUG && MyConfig.DEBUG_GAME_FORM)
                {
                    apdat_.InsertZSortObject((int)mapChip3.landId_, 3, mapChip3.depth_ + 1, 77, (int)mapChip3.landId_, num15 + 30, num16 - 15, 0, alpha_, num17);
                    if (BitUtil.Check(mapChip3.flag_, 2))
                    {
                        num17 = Color(255, 0, 0, 255);
                    }
                }
                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_, num18, num19, num15, num16, 0, alpha_, num17);
                if (apdat_.GetPriority() == 0 && flag3 && model2.sebLight_ != -1 && lightAlpha_ > 0)
                {
                    apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + 1, model2.sebLight_, num19, num15, num16, 0, lightAlpha_ + 1000);
                }
                global::game.MapChip[][] mapChips = map.floor_[floor_2].mapchips_;
                if (apdat_.save_.ints[47] == 0)
                {
                    if (Extensions.IsAny(model2.type_, new int[] { 7, 2 }))
                    {
                        int num20 = (flag ? 301 : 300);
                        global::game.MapChip mapChipAt2 = map.GetMapChipAt(floor_2, mapChip3.xi_, mapChip3.yi_ - 1);
                        if (apdat_.CheckWall(mapChip3, mapChipAt2, 0))
                        {
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + 1, num20, 0, num15, num16, 0, 255, num17);
                        }
                        else if (mapChipAt2.GetModelId(building: false) == 0 && mapChipAt2.GetModelType() == 6)
                        {
                            int num21 = mapChip3.depth_;
                            if (mapChip3.CheckChild())
                            {
                                num21 = mapChip3.GetParent().depth_;
                            }
                            if (mapChipAt2.GetParent().xi_ - 1 == mapChip3.xi_)
                            {
                                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num21 + 1, num20, 8, num15, num16, 0, 255, num17);
                            }
                            else
                            {
                                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num21 + 1, num20, 9, num15, num16, 0, 255, num17);
                            }
                        }
                        mapChipAt2 = map.GetMapChipAt(floor_2, mapChip3.xi_ - 1, mapChip3.yi_);
                        if (apdat_.CheckWall(mapChip3, mapChipAt2, 3))
                        {
                            int num22 = 1;
                            if (mapChipAt2.GetModelType() == 15)
                            {
                                num22 = 16;
                            }
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + 1, num20, num22, num15, num16, 0, 255, num17);
                        }
                        else if (mapChipAt2.GetModelId(building: false) == 0 && mapChipAt2.GetModelType() == 6)
                        {
                            int num24;
                            if (mapChipAt2.GetParent().yi_ == mapChip3.yi_)
                            {
                                num24 = 10;
                            }
                            else
                            {
                                num24 = 11;
                            }
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + 1, num20, num24, num15, num16, 0, 255, num17);
                        }
                        mapChipAt2 = map.GetMapChipAt(floor_2, mapChip3.xi_, mapChip3.yi_ + 1);
                        if (apdat_.CheckWall(mapChip3, mapChipAt2, 2))
                        {
                            int num25 = mapChip3.depth_;
                            if (mapChip3.CheckChild())
                            {
                                num25 = mapChip3.GetParent().depth_;
                            }
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num25 + 999, num20, 2, num15, num16, 0, 255, num17);
                        }
                        else if (mapChipAt2.GetModelId(building: false) == 0 && mapChipAt2.GetModelType() == 6)
                        {
                            int num26 = mapChip3.depth_;
                            if (mapChip3.CheckChild())
                            {
                                num26 = mapChip3.GetParent().depth_;
                            }
                            if (mapChipAt2.GetParent().xi_ - 1 == mapChip3.xi_)
                            {
                                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num26 + 999, num20, 12, num15, num16, 0, 255, num17);
                            }
                            else
                            {
                                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num26 + 999, num20, 13, num15, num16, 0, 255, num17);
                            }
                        }
                        mapChipAt2 = map.GetMapChipAt(floor_2, mapChip3.xi_ + 1, mapChip3.yi_);
                        if (apdat_.CheckWall(mapChip3, mapChipAt2, 1))
                        {
                            int num27 = mapChip3.depth_;
                            if (mapChip3.CheckChild())
                            {
                                num27 = mapChip3.GetParent().depth_;
                            }
                            int num28 = 3;
                            if (mapChipAt2.GetModelType() == 15)
                            {
                                num28 = 16;
                            }
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num27 + 999, num20, num28, num15, num16, 0, 255, num17);
                        }
                        else if (mapChipAt2.GetModelId(building: false) == 0 && mapChipAt2.GetModelType() == 6)
                        {
                            int num29 = mapChip3.depth_;
                            if (mapChip3.CheckChild())
                            {
                                num29 = mapChip3.GetParent().depth_;
                            }
                            int num24;
                            if (mapChipAt2.GetParent().yi_ == mapChip3.yi_)
                            {
                                num24 = 14;
                            }
                            else
                            {
                                num24 = 15;
                            }
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num29 + 999, num20, num24, num15, num16, 0, 255, num17);
                        }
                    }
                    if (model2.type_ == 2)
                    {
                        global::game.MapChip mapChipAt2 = map.GetMapChipAt(floor_2, mapChip3.xi_ + 1, mapChip3.yi_);
                        if (CheckPlatformFence(mapChipAt2))
                        {
                            int num30 = mapChip3.depth_;
                            if (mapChip3.CheckChild())
                            {
                                num30 = mapChip3.GetParent().depth_;
                            }
                            int num31 = (flag ? 304 : 302);
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num30 + 998, num31, 1, num15, num16, 0, 255, num17);
                        }
                        mapChipAt2 = map.GetMapChipAt(floor_2, mapChip3.xi_ - 1, mapChip3.yi_);
                        if (CheckPlatformFence(mapChipAt2))
                        {
                            int num31 = (flag ? 304 : 302);
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + 1, num31, 3, num15, num16, 0, 255, num17);
                        }
                    }
                    if (model2.Check(4) && model2.Check(32))
                    {
                        int id = 25;
                        if (num19 == 1)
                        {
                            id = 306;
                        }
                        global::game.MapChip neighborChip = map.GetNeighborChip(mapChip3, 0);
                        global::game.MapChip neighborChip2 = map.GetNeighborChip(mapChip3, 1);
                        global::game.MapChip neighborChip3 = map.GetNeighborChip(mapChip3, 2);
                        global::game.MapChip neighborChip4 = map.GetNeighborChip(mapChip3, 3);
                        if (neighborChip == null || (!neighborChip.GetModel(building: false).Check(32) && neighborChip.GetModelType(building: false) != 7))
                        {
                            int num32 = 0;
                            if (neighborChip2 == null || !neighborChip2.GetModel(building: false).Check(32))
                            {
                                num32 = 4;
                            }
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + 1, id, num32, num15, num16);
                        }
                        if (neighborChip2 == null || !neighborChip2.GetModel(building: false).Check(32))
                        {
                            int num33 = mapChip3.depth_;
                            if (mapChip3.CheckChild())
                            {
                                num33 = mapChip3.GetParent().depth_;
                            }
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num33 + 998, id, 1, num15, num16);
                        }
                        if (neighborChip3 == null || (!neighborChip3.GetModel(building: false).Check(32) && neighborChip3.GetModelType(building: false) != 7))
                        {
                            int num34 = mapChip3.depth_;
                            if (mapChip3.CheckChild())
                            {
                                num34 = mapChip3.GetParent().depth_;
                            }
                            int num35 = 2;
                            if (neighborChip4 == null || !neighborChip4.GetModel(building: false).Check(32))
                            {
                                num35 = 6;
                            }
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num34 + 997, id, num35, num15, num16);
                        }
                        if (neighborChip4 == null || !neighborChip4.GetModel(building: false).Check(32))
                        {
                            apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + 2, id, 3, num15, num16);
                        }
                    }
                }
            }
            if (mapChip3.CheckChild() || mapChip3.building_ == null)
            {
                continue;
            }
            global::data.ChipModel chipModel = mapChip3.GetModel();
            if (isFrontCut_ && (state_ == 1 || state_ == 2 || state_ == 7 || state_ == 3))
            {
                global::game.MapChip cursorChip = GetCursorChip(ignoreViewFlag: true);
                if (cursorChip != null)
                {
                    global::game.MapChip mapChip4 = mapChip3.building_.mapchips_[0][0];
                    if (cursorChip.floor_ == mapChip3.floor_ && (mapChip4.xi_ > cursorChip.xi_ || mapChip4.yi_ > cursorChip.yi_))
                    {
                        continue;
                    }
                }
            }
            if (mapChip3.IsConstructing())
            {
                int buildFrame = mapChip3.GetBuildFrame();
                for (int k = 0; k < chipModel.sizeHeight_; k++)
                {
                    for (int l = 0; l < chipModel.sizeWidth_; l++)
                    {
                        global::game.MapChip mapChip5 = mapChip3.map_.floor_[mapChip3.floor_].mapchips_[mapChip3.yi_ - (chipModel.sizeHeight_ - 1) + k][mapChip3.xi_ - (chipModel.sizeWidth_ - 1) + l];
                        num15 = mapChip5.drawX_ + num;
                        num16 = mapChip5.drawY_ + num2 - model2.height_;
                        apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + k * 10 + l + 2 - 1, 400, buildFrame, num15, num16);
                        apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + k * 10 + l + 2, 400, buildFrame, num15, num16, 1);
                        apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + k * 10 + l + 2 + 1, 400, buildFrame, num15, num16, 2);
                    }
                }
                continue;
            }
            if (mapChip3.IsWanted())
            {
                if (chipModel.sizeWidth_ == 2)
                {
                    chipModel = apdat_.chipModels_[401];
                }
                else
                {
                    if (chipModel.sizeWidth_ != 4)
                    {
                        continue;
                    }
                    chipModel = apdat_.chipModels_[402];
                }
                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, mapChip3.depth_ + 1, chipModel.seb_, 0, num15, num16, 0, alpha_, num17);
                continue;
            }
            num16 -= model2.height_;
            int num36 = mapChip3.depth_ + 2;
            int num37 = chipModel.seb_;
            int num38 = mapChip3.GetFrame();
            bool flag5 = true;
            if (state_ == 5 && expandMode_ == 0 && mapChip3.CheckView(1))
            {
                global::data.ChipModel chipModel6 = apdat_.chipModels_[apdat_.hideChip_];
                num37 = chipModel6.seb_;
                num38 = 0;
                flag5 = false;
            }
            else if (chipModel.id_ == 59 && !map.IsExpandedArea(mapChip3.expandableAreaId_, mapChip3.floor_))
            {
                global::data.ChipModel chipModel7 = apdat_.chipModels_[apdat_.wildChip_];
                num37 = chipModel7.seb_;
                num38 = (mapChip3.xi_ + mapChip3.yi_) % 3;
                flag5 = false;
            }
            if (!Extensions.IsAny(chipModel.type_, new int[] { 10, 9, 6 }) && chipModel.id_ != 120 && (num38 == 0 || num38 == 3))
            {
                num36 += 990;
            }
            if (mapChip3.Check(1024))
            {
                num38 = frame_ % apdat_.resChip_.seb[num37].GetMaxFrame();
            }
            global::game.Building building = mapChip3.building_;
            if (building.sebFrame_ != -1)
            {
                num38 = building.sebFrame_;
            }
            if (chipModel.Check(16) && building.GetStockMax() > 0 && building.GetStock() <= 0)
            {
                num17 = Color(128, 128, 128, 255);
            }
            if (state_ == 1 || state_ == 3 || state_ == 7)
            {
                if (chipModel.type_ == 6)
                {
                    alpha_ = 1064;
                }
            }
            int num39 = 0;
            if (chipModel.Check(262144))
            {
                int num40 = num38 / 2;
                num39 = ((num40 != 2) ? (frame_ / 2 % 4) : (3 - frame_ / 2 % 4));
                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num36 + 500, num37, num38, num15, num16, 4, alpha_, num17);
                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num36 + 996, num37, num38, num15, num16, 5, alpha_, num17);
            }
            if (chipModel.type_ == 8)
            {
                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num36++, num37, num38, num15, num16, 0, alpha_, num17);
                num36++;
                int num41 = num38;
                int num42 = 0;
                int num43 = 352 + num41 * 2;
                global::game.Elevator elevator = building.elevator_;
                if (elevator != null)
                {
                    num42 = elevator.GetFrame();
                    switch (elevator.GetState())
                    {
                        case 0:
                            num43 = 352 + num41 * 2;
                            break;
                        case 1:
                            num43 = -1;
                            break;
                        case 2:
                            num43 = 353 + num41 * 2;
                            break;
                    }
                }
                if (num43 != -1)
                {
                    apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num36++, num43, num42, num15, num16, num39, alpha_, num17);
                }
                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num36++, num37, num38, num15, num16, 2, alpha_, num17);
                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num36, num37, num38, num15, num16, 3, alpha_, num17);
            }
            else
            {
                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num36, num37, num38, num15, num16, num39, alpha_, num17);
            }
            if (chipModel.type_ == 14)
            {
                if (num38 == 0 || num38 == 3)
                {
                    apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num36 + 4, 303, num38, num15, num16, 0, alpha_, num17);
                }
            }
            if (chipModel.id_ == 60)
            {
                foreach (global::game.Platform platform in map.platforms_)
                {
                    if (platform.floor_ == mapChip3.floor_ && platform.RectLeftUpBase.Contains(mapChip3.xi_, mapChip3.yi_))
                    {
                        apdat_.InsertZSortObject((int)mapChip3.landId_, 9, num36 + 1, 34, platform.platformNo_ + 1, num15 + 23, num16 - 12, 0, alpha_, num17);
                        break;
                    }
                }
            }
            if (apdat_.GetPriority() == 0 && flag5 && chipModel.sebLight_ != -1 && lightAlpha_ > 0)
            {
                apdat_.InsertZSortObject((int)mapChip3.landId_, 4, num36 + 3, chipModel.sebLight_, num38, num15, num16, 0, lightAlpha_ + 1000);
            }
        }
    }

    private void DrawBuildingChipInfo(Graphics g, global::game.MapChip chip, int x, int y, int frame, int depth)
    {
        DrawWantedGauge(chip, x, y);
        DrawEventCornerChara(chip, x, y, frame, depth);
        DrawItemLabel(chip, x, y);
        if (apdat_.save_.ints[50] == 0 && (chip.building_.GetRewardValue() > 0 || chip.building_.GetRewardFrame() < 15))
        {
            DrawRewardGauge(chip, x, y);
        }
        DrawPresent(g, chip, x, y);
        DrawBadLocationMark(chip, x, y);
        DrawNarrowMark(chip, x, y);
        DrawWicketBoard(chip, x, y);
        DrawVisitorList(g, x, y, chip);
    }

    private void DrawEventCornerChara(global::game.MapChip chip, int x, int y, int frame, int depth)
    {
        if (chip.GetModelId() != 172 || chip.building_.IsConstructing() || chip.building_.IsWanted())
        {
            return;
        }
        int num = 46;
        Seb seb = apdat_.resBody_.seb[num];
        int maxFrame = seb.GetMaxFrame();
        int num2 = ((frame == 2) ? 70 : (-10));
        int num3 = -54;
        for (int i = 0; i < seb.GetLayersNum(); i++)
        {
            apdat_.InsertZSortObject(chip.building_.eventCornerChara_, 5, depth + 1 + i, 46, frame_ % maxFrame, x + num2, y + num3, i);
        }
    }

    private void DrawWantedGauge(global::game.MapChip chip, int x, int y)
    {
        if (chip.IsWanted())
        {
            global::game.Building building = chip.building_;
            int x2 = x - 11;
            int num = y - 36 - 18 * (building.model_.sizeHeight_ - 1);
            if (building.applyFrame_ >= 0)
            {
                apdat_.InsertZSortGauge(0, 9, chip.depth_ + 2, 38, x2 + 21, num + 10, building.GetWantedProgressRate(), horizontal: true);
            }
            if (building.GetAppliedNum() > 0)
            {
                num += loopCounter_ / 10 % 2;
                apdat_.InsertZSortObject(0, 3, chip.depth_ + 2, 109, 0, x2, num);
                apdat_.InsertZSortNum(0, 3, chip.depth_ + 3, 26, x2 + (Jp() ? 48 : 62), num + (Jp() ? 5 : 4), "" + building.GetAppliedNum(), 2);
            }
        }
    }

    private void DrawPresent(Graphics g, global::game.MapChip chip, int x, int y)
    {
        if (chip.building_.present_ != -1)
        {
            ChipModel model = chip.GetModel();
            int num = x + 30;
            int num2 = y - 20 - 13 * (model.sizeHeight_ - 1) + (int)(FastMath.Sin(loopCounter_ * 6) * 6f);
            if (apdat_.GetPriority() == 0)
            {
                apdat_.InsertZSortObject(0, 9, chip.depth_ + 998, 10, 0, num, num2);
            }
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 8, 0, num, num2);
            global::game.MapChip mapChip = chip.building_.mapchip_;
            AddTouch(g, 3, num - 16, num2 - 16, 32, 32, 1835008, TouchOption.Create(new int[] { mapChip.floor_, mapChip.xi_, mapChip.yi_ }).Flag(4));
        }
    }

    private void DrawBadLocationMark(global::game.MapChip chip, int x, int y)
    {
        global::game.Building building = chip.building_;
        if (building.Check(2) && apdat_.save_.ints[50] != 1)
        {
            global::data.ChipModel model = building.model_;
            int num = x + 30;
            int num2 = y - 8 - 13 * (model.sizeHeight_ - 1) + loopCounter_ / 10 % 2;
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 56, model.goodLocation_, num, num2);
        }
    }

    private void DrawNarrowMark(global::game.MapChip chip, int x, int y)
    {
        global::game.Building building = chip.building_;
        if (building.Check(1) && apdat_.save_.ints[50] != 1)
        {
            global::data.ChipModel model = building.model_;
            int num = x + 30;
            int num2 = y - 8 - 13 * (model.sizeHeight_ - 1) + loopCounter_ / 10 % 2;
            if (building.Check(2))
            {
                num2 -= 20;
            }
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 42, 0, num, num2);
        }
    }

    private void DrawWicketBoard(global::game.MapChip chip, int x, int y)
    {
        if (chip.GetModel().type_ != 10)
        {
            return;
        }
        if (apdat_.GetHour() == 6 && apdat_.GetMinute() < 20)
        {
            Seb seb = apdat_.resGame_.seb[52];
            int maxFrame = seb.GetMaxFrame();
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 52, loopCounter_ % maxFrame, x + 5, y - 15);
        }
        else if (apdat_.GetHour() == 0)
        {
            Seb seb2 = apdat_.resGame_.seb[53];
            int maxFrame2 = seb2.GetMaxFrame();
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 53, loopCounter_ % maxFrame2, x + 5, y - 15);
        }
    }

    private void DrawUpperFloorBackChips(global::game.MapChip chip, global::java.util.Vector<global::game.MapChip> viewMapChips)
    {
        if (chip == null)
        {
            return;
        }
        global::game.Map map = apdat_.map_;
        global::game.MapChip parent = chip.GetParent();
        int num = parent.floor_ + 1;
        if (num >= map.GetFloorsNum() || IsVisible(num))
        {
            return;
        }
        global::data.ChipModel chipModel3 = apdat_.chipModels_[buildNo_];
        int[] upFloorStairOffset = global::game.Map.GetUpFloorStairOffset(chipModel3, buildDir_);
        int num4 = parent.xi_ + upFloorStairOffset[0];
        int num5 = parent.yi_ + upFloorStairOffset[1];
        int num2 = 0;
        int num3 = 0;
        switch (chipModel3.type_)
        {
            case 6:
                if (chipModel3.Check(262144))
                {
                    switch (buildDir_)
                    {
                        case 0:
                            num2 = num4 + 2;
                            num3 = num5 + 3;
                            break;
                        case 1:
                            num2 = num4 + 2;
                            num3 = num5 + 2;
                            break;
                        case 2:
                            num2 = num4 + 2;
                            num3 = num5 + 2;
                            break;
                        case 3:
                            num2 = num4 + 3;
                            num3 = num5 + 2;
                            break;
                    }
                }
                else
                {
                    switch (buildDir_)
                    {
                        case 0:
                            num2 = num4 + 2;
                            num3 = num5 + 3;
                            break;
                        case 1:
                            num2 = num4 + 2;
                            num3 = num5 + 2;
                            break;
                        case 2:
                            num2 = num4 + 2;
                            num3 = num5 + 2;
                            break;
                        case 3:
                            num2 = num4 + 3;
                            num3 = num5 + 2;
                            break;
                    }
                }
                break;
            case 8:
                num2 = num4 + 2;
                num3 = num5 + 2;
                break;
        }
        for (int i = 0; i < num3; i++)
        {
            for (int j = 0; j < num2; j++)
            {
                global::game.MapChip mapChipAt = map.GetMapChipAt(num, j, i);
                if (IsInScreen(mapChipAt))
                {
                    viewMapChips.Add(mapChipAt);
                }
            }
        }
    }

    private bool IsInScreen(global::game.MapChip chip)
    {
        if (chip == null || chip.IsEmptyChip())
        {
            return false;
        }
        int num = VIEW_X - camX_;
        int num2 = VIEW_Y - camY_;
        int num3 = 0;
        int num4 = 0;
        int num5 = num3 + GetGameWidth();
        int num6 = num4 + GetGameHeight();
        int floor_ = chip.floor_;
        global::game.Map map = apdat_.map_;
        map.GetWidthNum(floor_);
        map.GetHeightNum(floor_);
        map.GetMapChips(floor_);
        int num7 = num + chip.drawX_;
        int num8 = num2 + chip.drawY_;
        int[] array;
        int num9;
        int num10;
        int num11;
        int num12;
        if (chip.building_ == null)
        {
            ChipModel chipModel = chip.GetModel();
            Seb seb = apdat_.resChip_.seb[chipModel.seb_];
            array = apdat_.GetBRectSeb(seb, num7, num8, chip.GetFrame());
            num9 = array[0];
            num10 = array[1];
            num11 = array[2];
            num12 = array[3];
        }
        else
        {
            ChipModel chipModel = chip.GetModel();
            Seb seb = apdat_.resChip_.seb[chipModel.seb_];
            array = apdat_.GetBRectSeb(seb, num7, num8, chip.GetFrame());
            num9 = array[0];
            num10 = array[1];
            num11 = array[2];
            num12 = array[3];
            if (chip.groundModel_ != -1)
            {
                chipModel = apdat_.chipModels_[chip.groundModel_];
                seb = apdat_.resChip_.seb[chipModel.seb_];
                array = apdat_.GetBRectSeb(seb, num7, num8, chip.groundFrame_);
                num12 += array[3];
            }
        }
        num10 -= 44;
        num12 += 44;
        if (num9 <= num5 && num9 + num11 >= num3 && num10 <= num6 && num10 + num12 >= num4)
        {
            return true;
        }
        return false;
    }

    private void DrawVisitorList(Graphics g, int x, int y, global::game.MapChip chip)
    {
        if (state_ == 9 || !chip.GetModel().Check(16) || !chip.GetModel().Check(131072))
        {
            return;
        }
        int num = chip.GetModel().capacity_;
        if (num <= 0)
        {
            return;
        }
        int num2 = chip.building_.CountVisitingHumans();
        if (num2 <= 0)
        {
            return;
        }
        int num3 = 4;
        int num4 = -50;
        int frame_ = 0;
        if (num > 4)
        {
            num3 = -13;
            num4 = -73;
            frame_ = 1;
        }
        Vector<int> visitingHumanIndices = chip.building_.GetVisitingHumanIndices();
        int num5 = -1;
        for (int i = 0; i < num2; i++)
        {
            int characterIndex_ = visitingHumanIndices.ElementAt(i);
            global::game.Human human = null;
            foreach (global::game.Human allHuman in apdat_.map_.allHumans_)
            {
                if (allHuman.id_ == characterIndex_)
                {
                    human = allHuman;
                    break;
                }
            }
            if (human != null && human.Check(8))
            {
                num5++;
                int num6 = x + num3 + num5 % 6 * 14;
                int num7 = y + num4 + num5 / 6 * 19;
                apdat_.InsertZSortObject(human.characterIndex_, 5, chip.depth_ + 996, 14, 0, num6, num7);
            }
        }
        if (num5 >= 0)
        {
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 995, 21, frame_, x, y);
        }
    }
}
