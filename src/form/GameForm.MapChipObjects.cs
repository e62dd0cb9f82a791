/*
 * Builds the list of map chips to render for one pass and queues their sprites into apdat_'s
 * z-sort list; nothing is painted directly. MakeZMapChips first culls the static or dynamic chip
 * list against the screen into viewMapChips_. It then adds both ends of stairs that touch a
 * visible floor, plus upper-floor chips while a stair or elevator is being placed. Finally it
 * walks the list and queues ground, wall, fence, edge, building, elevator and light sprites, each
 * with a depth taken from the chip's depth_ plus an offset. The private helpers queue per-building
 * overlays, and IsInScreen repeats the culling test for single chips.
 */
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
    /// <summary>
    /// The dynamic flag chooses both the source list and the coordinate space of the queued
    /// sprites. Culling always uses camera-adjusted positions, but the sprites are offset by the
    /// camera only when dynamic is true. viewMapChips_ is cleared and rebuilt on every call, so it
    /// holds only this pass's chips.
    /// </summary>
    public void MakeZMapChips(Graphics g, global::game.Map map, bool @dynamic)
    {
        // Draw offset applied to queued sprites. It is zero for the static pass, so static sprites
        // stay in map space. Example: VIEW_X 100 and camX_ 40 place a dynamic chip with drawX_ 10
        // at x 70.
        int offX = (@dynamic ? (VIEW_X - camX_) : 0);
        int offY = (@dynamic ? (VIEW_Y - camY_) : 0);
        // Camera offset used only for culling, so both passes test against where the chip actually
        // appears on screen.
        int viewOffX = VIEW_X - camX_;
        int viewOffY = VIEW_Y - camY_;
        // The visible rectangle runs from (0,0) to the game width and height.
        int screenLeft = 0;
        int screenTop = 0;
        int screenRight = screenLeft + GetGameWidth();
        int screenBottom = screenTop + GetGameHeight();
        global::java.util.Vector<global::game.MapChip> sourceChips = (@dynamic ? dynamicMapChips_ : staticMapChips_);
        viewMapChips_.RemoveAllElements();
        int num10;
        for (int i = 0; i < sourceChips.Size(); i++)
        {
            global::game.MapChip mapChip = sourceChips.ElementAt(i);
            // Chips carrying flag 16384 are left out entirely while in the main, catch, platform
            // or capture states.
            if (mapChip.Check(16384) && (state_ == STATE_MAIN || state_ == STATE_CATCH || state_ == STATE_PLATFORM || state_ == STATE_CAPTURE))
            {
                continue;
            }
            // During build or replace, chips off the ground floor whose model type is 1 or whose
            // model id is 58 are not listed.
            if (mapChip.floor_ != map.GetGroundFloorIndex() && (mapChip.GetModelType() == 1 || mapChip.GetModelId() == 58) && (state_ == STATE_BUILD || state_ == STATE_REPLACE))
            {
                continue;
            }
            global::data.ChipModel chipModel;
            Seb seb;
            // num10 holds the chip's screen Y here. Later it is reused for the stair end floor and
            // then for the list size.
            int chipX = viewOffX + mapChip.drawX_;
            num10 = viewOffY + mapChip.drawY_;
            int left;
            int top;
            int width;
            int height;
            // The bounding box comes from the chip model's seb at the chip's current frame. For a
            // building chip with a ground model, the ground seb's height is added, so the box also
            // reaches down over the ground drawn under the building.
            if (mapChip.building_ == null)
            {
                chipModel = mapChip.GetModel();
                seb = apdat_.resChip_.seb[chipModel.seb_];
                int[] bRectSeb = apdat_.GetBRectSeb(seb, chipX, num10, mapChip.GetFrame());
                left = bRectSeb[0];
                top = bRectSeb[1];
                width = bRectSeb[2];
                height = bRectSeb[3];
            }
            else
            {
                chipModel = mapChip.GetModel();
                seb = apdat_.resChip_.seb[chipModel.seb_];
                int[] bRectSeb2 = apdat_.GetBRectSeb(seb, chipX, num10, mapChip.GetFrame());
                left = bRectSeb2[0];
                top = bRectSeb2[1];
                width = bRectSeb2[2];
                height = bRectSeb2[3];
                if (mapChip.groundModel_ != -1)
                {
                    chipModel = apdat_.chipModels_[mapChip.groundModel_];
                    seb = apdat_.resChip_.seb[chipModel.seb_];
                    bRectSeb2 = apdat_.GetBRectSeb(seb, chipX, num10, mapChip.groundFrame_);
                    height += bRectSeb2[3];
                }
            }
            // The box is grown 44 px upward while its bottom edge stays fixed. Example: top 100
            // and height 50 become top 56 and height 94, so the bottom is still 150.
            top -= 44;
            height += 44;
            // The overlap test is inclusive, so a box that just touches a screen edge still counts
            // as visible.
            if (left <= screenRight && left + width >= screenLeft && top <= screenBottom && top + height >= screenTop)
            {
                viewMapChips_.Add(mapChip);
            }
        }
        // Second pass: stairs whose model type is 6 have their start and end chips listed. These
        // chips are added without the screen test.
        foreach (global::game.Stair stair in map.stairs_)
        {
            global::data.ChipModel model = stair.GetModel();
            if (stair.GetModel().type_ != 6)
            {
                continue;
            }
            // Stair models with flag 262144 are handled only in the dynamic pass.
            if (model.Check(262144) && !@dynamic)
            {
                continue;
            }
            global::game.MapChip mapChipAt = map.GetMapChipAt(stair.floor_, stair.xi_, stair.yi_);
            if (mapChipAt == null)
            {
                continue;
            }
            global::game.MapChip endChip;
            // The end chip is derived from downStairEndChip_ according to dir_. Flagged and
            // unflagged models use different neighbour offsets for some directions. A dir_ outside
            // 0..3 skips the stair.
            if (model.Check(262144))
            {
                switch (stair.dir_)
                {
                    case 0:
                        endChip = stair.downStairEndChip_;
                        break;
                    case 1:
                        endChip = stair.downStairEndChip_;
                        break;
                    case 2:
                        endChip = map.GetNeighborChip(stair.downStairEndChip_, 1, 0);
                        break;
                    case 3:
                        endChip = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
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
                        endChip = stair.downStairEndChip_;
                        break;
                    case 1:
                        endChip = map.GetNeighborChip(stair.downStairEndChip_, stair.dir_);
                        break;
                    case 2:
                        endChip = map.GetNeighborChip(stair.downStairEndChip_, 1, 1);
                        break;
                    case 3:
                        endChip = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
                        break;
                    default:
                        continue;
                }
            }
            if (endChip == null)
            {
                continue;
            }
            int stairFloor = mapChipAt.floor_;
            num10 = endChip.floor_;
            // If either the start floor or the end floor is visible, both chips are listed, so a
            // stair reaching a hidden floor still draws whole. The Contains checks keep a chip
            // from being listed twice when it already passed the screen test.
            if (visibleFloor_[stairFloor] || visibleFloor_[num10])
            {
                if (!viewMapChips_.Contains(mapChipAt))
                {
                    viewMapChips_.Add(mapChipAt);
                }
                if (!viewMapChips_.Contains(endChip))
                {
                    viewMapChips_.Add(endChip);
                }
            }
        }
        // While placing a model of type 6 or 8, chips on the floor above the cursor are appended
        // so they can be drawn around the placement.
        if (state_ == STATE_BUILD || state_ == STATE_REPLACE)
        {
            global::data.ChipModel buildModel = apdat_.chipModels_[buildNo_];
            int buildType = buildModel.type_;
            if (buildType == 6 || buildType == 8)
            {
                DrawUpperFloorBackChips(GetCursorChip(ignoreViewFlag: true), viewMapChips_);
            }
        }
        // The size is read once before the loop, so nothing added to the list during the loop
        // would be visited.
        num10 = viewMapChips_.Size();
        for (int j = 0; j < num10; j++)
        {
            global::game.MapChip viewChip = viewMapChips_.ElementAt(j);
            int drawX = offX + viewChip.drawX_;
            int drawY = offY + viewChip.drawY_;
            // Alpha starts opaque. It is halved when the build mode cannot place buildNo_ on this
            // chip, or in the main state when the chip has view flag 2.
            int alpha = 255;
            global::data.ChipModel groundModel = viewChip.GetModel(building: false);
            bool isUnderground = map.IsUnderground(viewChip.floor_);
            // -1 is the untinted default. The later assignments override earlier ones in order:
            // grey for hidden floors, then the time-zone colour, then the chip's own color_. A
            // nonzero color_ therefore always wins.
            int tint = -1;
            if ((state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE) && !IsBuildPossibleOn(viewChip, buildNo_, null, -1, isUpperFloor: false) || (state_ == STATE_MAIN && viewChip.CheckView(2)))
            {
                alpha = 128;
            }
            if ((state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE) && !IsVisible(viewChip.floor_))
            {
                tint = Lib.GetColorOfRGB(160, 160, 160);
            }
            // The first time-zone colour applies only at priority 0, in the main or capture state,
            // to above-ground chips whose ground model has flag 65536.
            if (apdat_.GetPriority() == 0 && (state_ == STATE_MAIN || state_ == STATE_CAPTURE) && groundModel.Check(65536) && !isUnderground)
            {
                tint = timeZoneColors_[0];
            }
            if (viewChip.color_ != 0)
            {
                tint = viewChip.color_;
            }
            // Ground is skipped for empty ground models. It is also skipped for type-6 chips on
            // floors that are not visible.
            bool hasGround = !groundModel.IsEmptyChip();
            if (!IsVisible(viewChip.floor_) && viewChip.GetModelType() == 6)
            {
                hasGround = false;
            }
            if (hasGround)
            {
                int chipFloor = viewChip.floor_;
                int groundSeb = groundModel.seb_;
                int groundFrame = viewChip.GetFrame(building: false);
                bool drawsGroundLight = true;
                // In expand state, chips with view flag 1 that match the current expand mode are
                // drawn with the hide chip's seb at frame 0. Mode 1 matches expandableChip_; mode
                // 0 matches hideChip_ or ids 54 and 59.
                bool isExpandTarget = state_ == STATE_EXPAND && viewChip.CheckView(1) && ((expandMode_ == 1 && groundModel.id_ == apdat_.expandableChip_) || (expandMode_ == 0 && (groundModel.id_ == apdat_.hideChip_ || groundModel.id_ == 54 || groundModel.id_ == 59)));
                if (isExpandTarget)
                {
                    global::data.ChipModel hideModel = apdat_.chipModels_[apdat_.hideChip_];
                    groundSeb = hideModel.seb_;
                    groundFrame = 0;
                }
                else if (groundModel.id_ == apdat_.hideChip_ || groundModel.id_ == apdat_.expandableChip_)
                {
                    if (chipFloor == map.GetGroundFloorIndex())
                    {
                        global::data.ChipModel wildModel = apdat_.chipModels_[apdat_.wildChip_];
                        groundSeb = wildModel.seb_;
                        groundFrame = (viewChip.xi_ + viewChip.yi_) % 3;
                    }
                    else
                    {
                        if (chipFloor >= map.GetGroundFloorIndex())
                        {
                            continue;
                        }
                        global::data.ChipModel undergroundModel = apdat_.chipModels_[10];
                        groundSeb = undergroundModel.seb_;
                    }
                }
                else if (groundModel.id_ == 54 && !map.IsExpandedArea(viewChip.expandableAreaId_, chipFloor))
                {
                    global::data.ChipModel wildModel = apdat_.chipModels_[apdat_.wildChip_];
                    groundSeb = wildModel.seb_;
                    groundFrame = (viewChip.xi_ + viewChip.yi_) % 3;
                    drawsGroundLight = false;
                }
                // Animated ground (flag 1024, no building) cycles with frame_ modulo the seb's
                // frame count. Example: frame_ 17 with 4 frames gives frame 1.
                if (viewChip.Check(1024) && viewChip.building_ == null)
                {
                    groundFrame = frame_ % apdat_.resChip_.seb[groundSeb].GetMaxFrame();
                }
                if (global::kairo.common.cfg.Config.DEBUG && MyConfig.DEBUG_GAME_FORM)
                {
                    apdat_.InsertZSortObject(viewChip.landId_, 3, viewChip.depth_ + 1, 77, viewChip.landId_, drawX + 30, drawY - 15, 0, alpha, tint);
                    if (BitUtil.Check(viewChip.flag_, 2))
                    {
                        tint = Color(255, 0, 0, 255);
                    }
                }
                // The third argument is the sort depth. Ground sits at depth_, and most overlays
                // below use depth_ plus a small or large offset to sort just after it or in front
                // of it.
                apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_, groundSeb, groundFrame, drawX, drawY, 0, alpha, tint);
                // The light overlay sits one step above the ground. It needs priority 0, a light
                // seb on the model, and a positive lightAlpha_, which is passed plus 1000 in the
                // alpha slot.
                if (apdat_.GetPriority() == 0 && drawsGroundLight && groundModel.sebLight_ != -1 && lightAlpha_ > 0)
                {
                    apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + 1, groundModel.sebLight_, groundFrame, drawX, drawY, 0, lightAlpha_ + 1000);
                }
                global::game.MapChip[][] mapChips = map.floor_[chipFloor].mapchips_;
                // Walls, platform fences and edges are queued only while save slot 47 is zero.
                if (apdat_.save_.ints[47] == 0)
                {
                    // Ground of type 7 or 2 gets walls toward its four neighbours, using seb 301
                    // underground and 300 otherwise. The top (y-1) and left (x-1) walls sit at
                    // depth_+1. The bottom (y+1) and right (x+1) walls sit at +999, so they sort
                    // in front of the chip's own content.
                    if (Extensions.IsAny(groundModel.type_, new int[] { 7, 2 }))
                    {
                        int wallSeb = (isUnderground ? 301 : 300);
                        global::game.MapChip neighbor = map.GetMapChipAt(chipFloor, viewChip.xi_, viewChip.yi_ - 1);
                        // When no plain wall is needed, a neighbour with ground id 0 and type 6
                        // gets a joint piece. Its frame depends on which side of that neighbour's
                        // parent this chip lies. Child chips take the parent's depth so the piece
                        // sorts with the whole structure.
                        if (apdat_.CheckWall(viewChip, neighbor, 0))
                        {
                            apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + 1, wallSeb, 0, drawX, drawY, 0, 255, tint);
                        }
                        else if (neighbor.GetModelId(building: false) == 0 && neighbor.GetModelType() == 6)
                        {
                            int wallDepth = viewChip.depth_;
                            if (viewChip.CheckChild())
                            {
                                wallDepth = viewChip.GetParent().depth_;
                            }
                            if (neighbor.GetParent().xi_ - 1 == viewChip.xi_)
                            {
                                apdat_.InsertZSortObject(viewChip.landId_, 4, wallDepth + 1, wallSeb, 8, drawX, drawY, 0, 255, tint);
                            }
                            else
                            {
                                apdat_.InsertZSortObject(viewChip.landId_, 4, wallDepth + 1, wallSeb, 9, drawX, drawY, 0, 255, tint);
                            }
                        }
                        neighbor = map.GetMapChipAt(chipFloor, viewChip.xi_ - 1, viewChip.yi_);
                        if (apdat_.CheckWall(viewChip, neighbor, 3))
                        {
                            int wallFrame = 1;
                            // A left neighbour of type 15 switches the wall to frame 16. The
                            // right-side check below does the same.
                            if (neighbor.GetModelType() == 15)
                            {
                                wallFrame = 16;
                            }
                            apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + 1, wallSeb, wallFrame, drawX, drawY, 0, 255, tint);
                        }
                        else if (neighbor.GetModelId(building: false) == 0 && neighbor.GetModelType() == 6)
                        {
                            int wallFrame;
                            if (neighbor.GetParent().yi_ == viewChip.yi_)
                            {
                                wallFrame = 10;
                            }
                            else
                            {
                                wallFrame = 11;
                            }
                            apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + 1, wallSeb, wallFrame, drawX, drawY, 0, 255, tint);
                        }
                        neighbor = map.GetMapChipAt(chipFloor, viewChip.xi_, viewChip.yi_ + 1);
                        // Front walls use the parent's depth for child chips, so every tile of a
                        // multi-chip structure puts its front wall at the same depth as the
                        // structure.
                        if (apdat_.CheckWall(viewChip, neighbor, 2))
                        {
                            int wallDepth = viewChip.depth_;
                            if (viewChip.CheckChild())
                            {
                                wallDepth = viewChip.GetParent().depth_;
                            }
                            apdat_.InsertZSortObject(viewChip.landId_, 4, wallDepth + 999, wallSeb, 2, drawX, drawY, 0, 255, tint);
                        }
                        else if (neighbor.GetModelId(building: false) == 0 && neighbor.GetModelType() == 6)
                        {
                            int wallDepth = viewChip.depth_;
                            if (viewChip.CheckChild())
                            {
                                wallDepth = viewChip.GetParent().depth_;
                            }
                            if (neighbor.GetParent().xi_ - 1 == viewChip.xi_)
                            {
                                apdat_.InsertZSortObject(viewChip.landId_, 4, wallDepth + 999, wallSeb, 12, drawX, drawY, 0, 255, tint);
                            }
                            else
                            {
                                apdat_.InsertZSortObject(viewChip.landId_, 4, wallDepth + 999, wallSeb, 13, drawX, drawY, 0, 255, tint);
                            }
                        }
                        neighbor = map.GetMapChipAt(chipFloor, viewChip.xi_ + 1, viewChip.yi_);
                        if (apdat_.CheckWall(viewChip, neighbor, 1))
                        {
                            int wallDepth = viewChip.depth_;
                            if (viewChip.CheckChild())
                            {
                                wallDepth = viewChip.GetParent().depth_;
                            }
                            int wallFrame = 3;
                            if (neighbor.GetModelType() == 15)
                            {
                                wallFrame = 16;
                            }
                            apdat_.InsertZSortObject(viewChip.landId_, 4, wallDepth + 999, wallSeb, wallFrame, drawX, drawY, 0, 255, tint);
                        }
                        else if (neighbor.GetModelId(building: false) == 0 && neighbor.GetModelType() == 6)
                        {
                            int wallDepth = viewChip.depth_;
                            if (viewChip.CheckChild())
                            {
                                wallDepth = viewChip.GetParent().depth_;
                            }
                            int wallFrame;
                            if (neighbor.GetParent().yi_ == viewChip.yi_)
                            {
                                wallFrame = 14;
                            }
                            else
                            {
                                wallFrame = 15;
                            }
                            apdat_.InsertZSortObject(viewChip.landId_, 4, wallDepth + 999, wallSeb, wallFrame, drawX, drawY, 0, 255, tint);
                        }
                    }
                    // Type 2 ground gets fence pieces toward qualifying side neighbours, using seb
                    // 304 underground and 302 otherwise. The right-hand fence goes in front at
                    // +998 and the left-hand one behind at +1.
                    if (groundModel.type_ == 2)
                    {
                        global::game.MapChip neighbor = map.GetMapChipAt(chipFloor, viewChip.xi_ + 1, viewChip.yi_);
                        if (CheckPlatformFence(neighbor))
                        {
                            int fenceDepth = viewChip.depth_;
                            if (viewChip.CheckChild())
                            {
                                fenceDepth = viewChip.GetParent().depth_;
                            }
                            int fenceSeb = (isUnderground ? 304 : 302);
                            apdat_.InsertZSortObject(viewChip.landId_, 4, fenceDepth + 998, fenceSeb, 1, drawX, drawY, 0, 255, tint);
                        }
                        neighbor = map.GetMapChipAt(chipFloor, viewChip.xi_ - 1, viewChip.yi_);
                        if (CheckPlatformFence(neighbor))
                        {
                            int fenceSeb = (isUnderground ? 304 : 302);
                            apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + 1, fenceSeb, 3, drawX, drawY, 0, 255, tint);
                        }
                    }
                    // Ground with flags 4 and 32 gets edge strips on each side whose neighbour
                    // lacks flag 32. For sides 0 and 2, a type-7 neighbour also suppresses the
                    // strip. Sprite 306 replaces 25 when the ground frame is 1.
                    if (groundModel.Check(4) && groundModel.Check(32))
                    {
                        int id = 25;
                        if (groundFrame == 1)
                        {
                            id = 306;
                        }
                        global::game.MapChip neighborChip = map.GetNeighborChip(viewChip, 0);
                        global::game.MapChip neighborChip2 = map.GetNeighborChip(viewChip, 1);
                        global::game.MapChip neighborChip3 = map.GetNeighborChip(viewChip, 2);
                        global::game.MapChip neighborChip4 = map.GetNeighborChip(viewChip, 3);
                        // A missing neighbour counts as an open side. When side 1 is also open,
                        // frame 4 is used instead of 0 to draw the corner.
                        if (neighborChip == null || (!neighborChip.GetModel(building: false).Check(32) && neighborChip.GetModelType(building: false) != 7))
                        {
                            int edgeFrame = 0;
                            if (neighborChip2 == null || !neighborChip2.GetModel(building: false).Check(32))
                            {
                                edgeFrame = 4;
                            }
                            apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + 1, id, edgeFrame, drawX, drawY);
                        }
                        if (neighborChip2 == null || !neighborChip2.GetModel(building: false).Check(32))
                        {
                            int edgeDepth = viewChip.depth_;
                            if (viewChip.CheckChild())
                            {
                                edgeDepth = viewChip.GetParent().depth_;
                            }
                            apdat_.InsertZSortObject(viewChip.landId_, 4, edgeDepth + 998, id, 1, drawX, drawY);
                        }
                        // Side 2 uses frame 2, or the corner frame 6 when side 3 is also open. It
                        // is placed at +997, just behind the side-1 strip at +998.
                        if (neighborChip3 == null || (!neighborChip3.GetModel(building: false).Check(32) && neighborChip3.GetModelType(building: false) != 7))
                        {
                            int edgeDepth = viewChip.depth_;
                            if (viewChip.CheckChild())
                            {
                                edgeDepth = viewChip.GetParent().depth_;
                            }
                            int edgeFrame = 2;
                            if (neighborChip4 == null || !neighborChip4.GetModel(building: false).Check(32))
                            {
                                edgeFrame = 6;
                            }
                            apdat_.InsertZSortObject(viewChip.landId_, 4, edgeDepth + 997, id, edgeFrame, drawX, drawY);
                        }
                        if (neighborChip4 == null || !neighborChip4.GetModel(building: false).Check(32))
                        {
                            apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + 2, id, 3, drawX, drawY);
                        }
                    }
                }
            }
            // Only the root chip of a building draws the building sprite. Child chips and bare
            // ground stop here.
            if (viewChip.CheckChild() || viewChip.building_ == null)
            {
                continue;
            }
            global::data.ChipModel chipModel = viewChip.GetModel();
            // With front cut on in the build, road, replace or destruct states, a building on the
            // cursor's floor whose first chip lies further along x or y than the cursor is hidden.
            // Example: cursor (5,5) and first chip (6,3) hides it.
            if (isFrontCut_ && (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE || state_ == STATE_DESTRUCT))
            {
                global::game.MapChip cursorChip = GetCursorChip(ignoreViewFlag: true);
                if (cursorChip != null)
                {
                    global::game.MapChip firstChip = viewChip.building_.mapchips_[0][0];
                    if (cursorChip.floor_ == viewChip.floor_ && (firstChip.xi_ > cursorChip.xi_ || firstChip.yi_ > cursorChip.yi_))
                    {
                        continue;
                    }
                }
            }
            // A building under construction draws seb 400 over every tile of its footprint, with
            // the root chip at the far corner. A 2x2 root at (10,8) covers columns 9–10 and rows
            // 7–8. Tile k=1, l=1 gets depths depth_+12, +13 and +14 for layers 0, 1 and 2.
            if (viewChip.IsConstructing())
            {
                int buildFrame = viewChip.GetBuildFrame();
                for (int k = 0; k < chipModel.sizeHeight_; k++)
                {
                    for (int l = 0; l < chipModel.sizeWidth_; l++)
                    {
                        global::game.MapChip partChip = viewChip.map_.floor_[viewChip.floor_].mapchips_[viewChip.yi_ - (chipModel.sizeHeight_ - 1) + k][viewChip.xi_ - (chipModel.sizeWidth_ - 1) + l];
                        drawX = partChip.drawX_ + offX;
                        drawY = partChip.drawY_ + offY - groundModel.height_;
                        apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + k * 10 + l + 2 - 1, 400, buildFrame, drawX, drawY);
                        apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + k * 10 + l + 2, 400, buildFrame, drawX, drawY, 1);
                        apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + k * 10 + l + 2 + 1, 400, buildFrame, drawX, drawY, 2);
                    }
                }
                continue;
            }
            // Wanted buildings draw a placeholder, model 401 for width 2 and 402 for width 4;
            // other widths draw nothing. The ground height has not been subtracted yet at this
            // point.
            if (viewChip.IsWanted())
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
                apdat_.InsertZSortObject(viewChip.landId_, 4, viewChip.depth_ + 1, chipModel.seb_, 0, drawX, drawY, 0, alpha, tint);
                continue;
            }
            // The building is raised by the ground model's height and starts two depth steps above
            // its ground.
            drawY -= groundModel.height_;
            int depth = viewChip.depth_ + 2;
            int sebId = chipModel.seb_;
            int frame = viewChip.GetFrame();
            bool drawsLight = true;
            // The expand-mode and unexpanded id 59 cases replace the building sprite and turn its
            // light off, matching the ground handling above.
            if (state_ == STATE_EXPAND && expandMode_ == 0 && viewChip.CheckView(1))
            {
                global::data.ChipModel hideModel = apdat_.chipModels_[apdat_.hideChip_];
                sebId = hideModel.seb_;
                frame = 0;
                drawsLight = false;
            }
            else if (chipModel.id_ == 59 && !map.IsExpandedArea(viewChip.expandableAreaId_, viewChip.floor_))
            {
                global::data.ChipModel wildModel = apdat_.chipModels_[apdat_.wildChip_];
                sebId = wildModel.seb_;
                frame = (viewChip.xi_ + viewChip.yi_) % 3;
                drawsLight = false;
            }
            // Frames 0 and 3 push the building 990 depth steps forward, except for types 10, 9 and
            // 6 and id 120. Example: depth_ 50 becomes 52, then 1042.
            if (!Extensions.IsAny(chipModel.type_, new int[] { 10, 9, 6 }) && chipModel.id_ != 120 && (frame == 0 || frame == 3))
            {
                depth += 990;
            }
            // Animation sets the frame first; a building's sebFrame_ other than -1 then overrides
            // it.
            if (viewChip.Check(1024))
            {
                frame = frame_ % apdat_.resChip_.seb[sebId].GetMaxFrame();
            }
            global::game.Building building = viewChip.building_;
            if (building.sebFrame_ != -1)
            {
                frame = building.sebFrame_;
            }
            // Stock buildings (flag 16) with a positive stock maximum and no stock left are tinted
            // grey, overriding any earlier tint.
            if (chipModel.Check(16) && building.GetStockMax() > 0 && building.GetStock() <= 0)
            {
                tint = Color(128, 128, 128, 255);
            }
            // In build, destruct and replace, type-6 buildings pass 1064 in the alpha slot instead
            // of the computed alpha.
            if (state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE)
            {
                if (chipModel.type_ == 6)
                {
                    alpha = 1064;
                }
            }
            int layer = 0;
            // For flag 262144 the layer cycles with frame_/2 % 4, running backwards when frame/2
            // is 2. Example: frame_ 11 gives 1, or 2 when reversed. Layers 4 and 5 are added at
            // +500 and +996, and the chosen layer is used for the main sprite below.
            if (chipModel.Check(262144))
            {
                int stairDir = frame / 2;
                layer = ((stairDir != 2) ? (frame_ / 2 % 4) : (3 - frame_ / 2 % 4));
                apdat_.InsertZSortObject(viewChip.landId_, 4, depth + 500, sebId, frame, drawX, drawY, 4, alpha, tint);
                apdat_.InsertZSortObject(viewChip.landId_, 4, depth + 996, sebId, frame, drawX, drawY, 5, alpha, tint);
            }
            // Type 8 draws four layers in rising depth: the base (layer 0), the car, then layers 2
            // and 3. The post-increments leave the base at d and the car at d+2, with layers 2 and
            // 3 at d+3 and d+4. If the car is hidden, the layers land on d+2 and d+3 instead.
            if (chipModel.type_ == 8)
            {
                apdat_.InsertZSortObject(viewChip.landId_, 4, depth++, sebId, frame, drawX, drawY, 0, alpha, tint);
                depth++;
                int elevatorFrame = frame;
                int carFrame = 0;
                // The car seb is 352 + 2*frame, or 353 + 2*frame in elevator state 2; state 1
                // hides it. Example: frame 1 gives 354 or 355. Without an elevator, frame 0 and
                // the state-0 seb are used.
                int carSeb = 352 + elevatorFrame * 2;
                global::game.Elevator elevator = building.elevator_;
                if (elevator != null)
                {
                    carFrame = elevator.GetFrame();
                    switch (elevator.GetState())
                    {
                        case 0:
                            carSeb = 352 + elevatorFrame * 2;
                            break;
                        case 1:
                            carSeb = -1;
                            break;
                        case 2:
                            carSeb = 353 + elevatorFrame * 2;
                            break;
                    }
                }
                if (carSeb != -1)
                {
                    apdat_.InsertZSortObject(viewChip.landId_, 4, depth++, carSeb, carFrame, drawX, drawY, layer, alpha, tint);
                }
                apdat_.InsertZSortObject(viewChip.landId_, 4, depth++, sebId, frame, drawX, drawY, 2, alpha, tint);
                apdat_.InsertZSortObject(viewChip.landId_, 4, depth, sebId, frame, drawX, drawY, 3, alpha, tint);
            }
            else
            {
                apdat_.InsertZSortObject(viewChip.landId_, 4, depth, sebId, frame, drawX, drawY, layer, alpha, tint);
            }
            // Type 14 adds seb 303 four steps in front, only for frames 0 and 3.
            if (chipModel.type_ == 14)
            {
                if (frame == 0 || frame == 3)
                {
                    apdat_.InsertZSortObject(viewChip.landId_, 4, depth + 4, 303, frame, drawX, drawY, 0, alpha, tint);
                }
            }
            // Id 60 shows the number of the first platform on this floor whose rectangle contains
            // the chip, drawn as frame platformNo_+1.
            if (chipModel.id_ == 60)
            {
                foreach (global::game.Platform platform in map.platforms_)
                {
                    if (platform.floor_ == viewChip.floor_ && platform.RectLeftUpBase.Contains(viewChip.xi_, viewChip.yi_))
                    {
                        apdat_.InsertZSortObject(viewChip.landId_, 9, depth + 1, 34, platform.platformNo_ + 1, drawX + 23, drawY - 12, 0, alpha, tint);
                        break;
                    }
                }
            }
            // The building light overlay sits at depth+3, above the stacked building layers, under
            // the same conditions as the ground light.
            if (apdat_.GetPriority() == 0 && drawsLight && chipModel.sebLight_ != -1 && lightAlpha_ > 0)
            {
                apdat_.InsertZSortObject(viewChip.landId_, 4, depth + 3, chipModel.sebLight_, frame, drawX, drawY, 0, lightAlpha_ + 1000);
            }
        }
    }

    /// <summary>
    /// Queues every overlay for one building chip; chip.building_ must be non-null because most
    /// helpers dereference it. The reward gauge shows only while save slot 50 is zero and the
    /// building has a positive reward value or a reward frame below 15.
    /// </summary>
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

    /// <summary>
    /// Only for model 172 once it is built and no longer wanted. Each layer of body seb 46 is
    /// queued at its own depth, one step apart, animated by frame_. The x offset is 70 for frame 2
    /// and -10 otherwise.
    /// </summary>
    private void DrawEventCornerChara(global::game.MapChip chip, int x, int y, int frame, int depth)
    {
        if (chip.GetModelId() != 172 || chip.building_.IsConstructing() || chip.building_.IsWanted())
        {
            return;
        }
        int sebIndex = 46;
        Seb seb = apdat_.resBody_.seb[sebIndex];
        int maxFrame = seb.GetMaxFrame();
        int offsetX = ((frame == 2) ? 70 : (-10));
        int offsetY = -54;
        for (int i = 0; i < seb.GetLayersNum(); i++)
        {
            apdat_.InsertZSortObject(chip.building_.eventCornerChara_, 5, depth + 1 + i, 46, frame_ % maxFrame, x + offsetX, y + offsetY, i);
        }
    }

    private void DrawWantedGauge(global::game.MapChip chip, int x, int y)
    {
        if (chip.IsWanted())
        {
            global::game.Building building = chip.building_;
            int iconX = x - 11;
            // The icon rises 18 px for each extra tile of building height. Example: height 3 gives
            // y-72.
            int iconY = y - 36 - 18 * (building.model_.sizeHeight_ - 1);
            if (building.applyFrame_ >= 0)
            {
                apdat_.InsertZSortGauge(0, 9, chip.depth_ + 2, 38, iconX + 21, iconY + 10, building.GetWantedProgressRate(), horizontal: true);
            }
            if (building.GetAppliedNum() > 0)
            {
                // The applied-count icon bobs by 0 or 1 px, switching every 10 loop ticks. The
                // number's offset differs for Jp().
                iconY += loopCounter_ / 10 % 2;
                apdat_.InsertZSortObject(0, 3, chip.depth_ + 2, 109, 0, iconX, iconY);
                apdat_.InsertZSortNum(0, 3, chip.depth_ + 3, 26, iconX + (Jp() ? 48 : 62), iconY + (Jp() ? 5 : 4), "" + building.GetAppliedNum(), 2);
            }
        }
    }

    private void DrawPresent(Graphics g, global::game.MapChip chip, int x, int y)
    {
        if (chip.building_.present_ != -1)
        {
            ChipModel model = chip.GetModel();
            int iconX = x + 30;
            // The icon is lifted 13 px per extra height tile and swings up to 6 px with the sine
            // of loopCounter_*6.
            int iconY = y - 20 - 13 * (model.sizeHeight_ - 1) + (int)(FastMath.Sin(loopCounter_ * 6) * 6f);
            if (apdat_.GetPriority() == 0)
            {
                // The backing sprite is drawn only at priority 0, one depth step behind the icon.
                apdat_.InsertZSortObject(0, 9, chip.depth_ + 998, 10, 0, iconX, iconY);
            }
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 8, 0, iconX, iconY);
            global::game.MapChip mapChip = chip.building_.mapchip_;
            // A 32x32 touch area is centred on the icon. It carries the floor and grid position of
            // the building's main chip.
            AddTouch(g, 3, iconX - 16, iconY - 16, 32, 32, 1835008, TouchOption.Create(new int[] { mapChip.floor_, mapChip.xi_, mapChip.yi_ }).Flag(4));
        }
    }

    private void DrawBadLocationMark(global::game.MapChip chip, int x, int y)
    {
        global::game.Building building = chip.building_;
        // Drawn for building flag 2 unless save slot 50 is 1. The frame comes from the model's
        // goodLocation_.
        if (building.Check(2) && apdat_.save_.ints[50] != 1)
        {
            global::data.ChipModel model = building.model_;
            int markX = x + 30;
            int markY = y - 8 - 13 * (model.sizeHeight_ - 1) + loopCounter_ / 10 % 2;
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 56, model.goodLocation_, markX, markY);
        }
    }

    private void DrawNarrowMark(global::game.MapChip chip, int x, int y)
    {
        global::game.Building building = chip.building_;
        if (building.Check(1) && apdat_.save_.ints[50] != 1)
        {
            global::data.ChipModel model = building.model_;
            int markX = x + 30;
            int markY = y - 8 - 13 * (model.sizeHeight_ - 1) + loopCounter_ / 10 % 2;
            // When the bad-location mark (flag 2) is also shown, this mark moves 20 px higher so
            // the two do not overlap.
            if (building.Check(2))
            {
                markY -= 20;
            }
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 42, 0, markX, markY);
        }
    }

    private void DrawWicketBoard(global::game.MapChip chip, int x, int y)
    {
        // Only type-10 buildings show a board: seb 52 from 6:00 to before 6:20, and seb 53 during
        // hour 0, both looping with loopCounter_.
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

    /// <summary>
    /// Works from the cursor chip's parent. It does nothing when there is no floor above or when
    /// that floor is already visible.
    /// </summary>
    private void DrawUpperFloorBackChips(global::game.MapChip chip, global::java.util.Vector<global::game.MapChip> viewMapChips)
    {
        if (chip == null)
        {
            return;
        }
        global::game.Map map = apdat_.map_;
        global::game.MapChip parent = chip.GetParent();
        // The floor directly above is the one whose chips are appended.
        int upperFloor = parent.floor_ + 1;
        if (upperFloor >= map.GetFloorsNum() || IsVisible(upperFloor))
        {
            return;
        }
        global::data.ChipModel buildModel = apdat_.chipModels_[buildNo_];
        // The scan bounds are the stair offset plus a fixed extent per direction, or 2 by 2 for
        // type 8. Example: for type 8 with the stair at (5,7), the bounds are (7,9).
        int[] upFloorStairOffset = global::game.Map.GetUpFloorStairOffset(buildModel, buildDir_);
        int stairXi = parent.xi_ + upFloorStairOffset[0];
        int stairYi = parent.yi_ + upFloorStairOffset[1];
        int endXi = 0;
        int endYi = 0;
        switch (buildModel.type_)
        {
            case 6:
                if (buildModel.Check(262144))
                {
                    switch (buildDir_)
                    {
                        case 0:
                            endXi = stairXi + 2;
                            endYi = stairYi + 3;
                            break;
                        case 1:
                            endXi = stairXi + 2;
                            endYi = stairYi + 2;
                            break;
                        case 2:
                            endXi = stairXi + 2;
                            endYi = stairYi + 2;
                            break;
                        case 3:
                            endXi = stairXi + 3;
                            endYi = stairYi + 2;
                            break;
                    }
                }
                else
                {
                    switch (buildDir_)
                    {
                        case 0:
                            endXi = stairXi + 2;
                            endYi = stairYi + 3;
                            break;
                        case 1:
                            endXi = stairXi + 2;
                            endYi = stairYi + 2;
                            break;
                        case 2:
                            endXi = stairXi + 2;
                            endYi = stairYi + 2;
                            break;
                        case 3:
                            endXi = stairXi + 3;
                            endYi = stairYi + 2;
                            break;
                    }
                }
                break;
            case 8:
                endXi = stairXi + 2;
                endYi = stairYi + 2;
                break;
        }
        // Every upper-floor chip from (0,0) up to, but not including, the bounds is appended if it
        // passes IsInScreen.
        for (int i = 0; i < endYi; i++)
        {
            for (int j = 0; j < endXi; j++)
            {
                global::game.MapChip mapChipAt = map.GetMapChipAt(upperFloor, j, i);
                if (IsInScreen(mapChipAt))
                {
                    viewMapChips.Add(mapChipAt);
                }
            }
        }
    }

    /// <summary>
    /// Applies the same inflated-bounding-box test as the culling loop. Null and empty chips are
    /// never on screen.
    /// </summary>
    private bool IsInScreen(global::game.MapChip chip)
    {
        if (chip == null || chip.IsEmptyChip())
        {
            return false;
        }
        int viewOffX = VIEW_X - camX_;
        int viewOffY = VIEW_Y - camY_;
        int screenLeft = 0;
        int screenTop = 0;
        int screenRight = screenLeft + GetGameWidth();
        int screenBottom = screenTop + GetGameHeight();
        int floor = chip.floor_;
        global::game.Map map = apdat_.map_;
        map.GetWidthNum(floor);
        map.GetHeightNum(floor);
        map.GetMapChips(floor);
        int chipX = viewOffX + chip.drawX_;
        int chipY = viewOffY + chip.drawY_;
        int[] bRect;
        int left;
        int top;
        int width;
        int height;
        if (chip.building_ == null)
        {
            ChipModel chipModel = chip.GetModel();
            Seb seb = apdat_.resChip_.seb[chipModel.seb_];
            bRect = apdat_.GetBRectSeb(seb, chipX, chipY, chip.GetFrame());
            left = bRect[0];
            top = bRect[1];
            width = bRect[2];
            height = bRect[3];
        }
        else
        {
            ChipModel chipModel = chip.GetModel();
            Seb seb = apdat_.resChip_.seb[chipModel.seb_];
            bRect = apdat_.GetBRectSeb(seb, chipX, chipY, chip.GetFrame());
            left = bRect[0];
            top = bRect[1];
            width = bRect[2];
            height = bRect[3];
            if (chip.groundModel_ != -1)
            {
                chipModel = apdat_.chipModels_[chip.groundModel_];
                seb = apdat_.resChip_.seb[chipModel.seb_];
                bRect = apdat_.GetBRectSeb(seb, chipX, chipY, chip.groundFrame_);
                height += bRect[3];
            }
        }
        top -= 44;
        height += 44;
        if (left <= screenRight && left + width >= screenLeft && top <= screenBottom && top + height >= screenTop)
        {
            return true;
        }
        return false;
    }

    private void DrawVisitorList(Graphics g, int x, int y, global::game.MapChip chip)
    {
        // Needs both model flags 16 and 131072, is off in the capture state, and needs a positive
        // capacity and at least one visitor.
        if (state_ == STATE_CAPTURE || !chip.GetModel().Check(16) || !chip.GetModel().Check(131072))
        {
            return;
        }
        int capacity = chip.GetModel().capacity_;
        if (capacity <= 0)
        {
            return;
        }
        int visitorCount = chip.building_.CountVisitingHumans();
        if (visitorCount <= 0)
        {
            return;
        }
        int listX = 4;
        int listY = -50;
        int panelFrame = 0;
        // Capacity above 4 switches to the larger panel frame with its own origin.
        if (capacity > 4)
        {
            listX = -13;
            listY = -73;
            panelFrame = 1;
        }
        // Expects the index vector to hold at least CountVisitingHumans() entries. Each id is
        // matched by a linear search of allHumans_.
        Vector<int> visitingHumanIndices = chip.building_.GetVisitingHumanIndices();
        int slot = -1;
        for (int i = 0; i < visitorCount; i++)
        {
            int humanId = visitingHumanIndices.ElementAt(i);
            global::game.Human human = null;
            foreach (global::game.Human allHuman in apdat_.map_.allHumans_)
            {
                if (allHuman.id_ == humanId)
                {
                    human = allHuman;
                    break;
                }
            }
            // Only humans with flag 8 take a slot, in rows of six at 14 px across and 19 px down.
            // Example: slot 7 lands at column 1, row 1.
            if (human != null && human.Check(8))
            {
                slot++;
                int iconX = x + listX + slot % 6 * 14;
                int iconY = y + listY + slot / 6 * 19;
                apdat_.InsertZSortObject(human.characterIndex_, 5, chip.depth_ + 996, 14, 0, iconX, iconY);
            }
        }
        // The panel goes one depth step behind the icons and is drawn only when at least one icon
        // was placed.
        if (slot >= 0)
        {
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 995, 21, panelFrame, x, y);
        }
    }
}
