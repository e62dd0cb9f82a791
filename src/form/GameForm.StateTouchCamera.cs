/*
 * Draws per-building overlays and handles state changes, touch input, floor visibility and camera
 * or zoom control for the map view. OnTouchEvent dispatches on the touched component's id, and
 * camera-area touches go to OnTouchCamera. OnTouchCamera turns screen coordinates into world
 * coordinates with camX_, camY_ and the percentage scale_, then pans, moves the cursor, starts
 * catches or opens expansion dialogs, depending on state_. The cursor lives in
 * apdat_.save_.ints[1] and [2], which GetCursorChip, GetHuman, SetCameraPosition and drag handling
 * all read or write. Most visible changes end with UpdateStaticRender.
 */
namespace form {
    using data;
    using ext.util;
    using game;
    using java.util;
    using kairo.common.cfg;
    using kairo.unity.form;
    using kairo.unity.math;
    using kairo.unity.surface;
    using kairo.unity.ui;
    using kairo.unity.util;
    using main;
    using form;
    using System;
    using UnityEngine;

    public partial class GameForm : MyFormBase {

        /// <summary>
        /// Queues an icon above a building with an attached item: type 3 uses frame 0, 5 uses frame
        /// 1 and 4 uses frame 2; chips without a building or item, and any other item type, draw
        /// nothing.
        /// </summary>
        private void DrawItemLabel(MapChip chip, int x, int y) {
            Building building = chip.building_;
            if (building == null) {
                return;
            }
            ItemData attachedItem = building.GetAttachedItem();
            if (attachedItem == null) {
                return;
            }
            ChipModel model = building.model_;
            int labelX = x + 30;
            // The label rises 13 pixels for each height unit above 1 and bobs one pixel every 10
            // loops; for example sizeHeight_ 3 at loopCounter_ 15 gives y - 20 - 26 + 1.
            int labelY = ((y - 20) - (13 * (model.sizeHeight_ - 1))) + (loopCounter_ / 10) % 2;
            int iconFrame;
            if (attachedItem.type_ == 3) {
                iconFrame = 0;
            } else if (attachedItem.type_ == 5) {
                iconFrame = 1;
            } else if (attachedItem.type_ == 4) {
                iconFrame = 2;
            } else {
                return;
            }
            // Blinking depends on the item time: at or below the 10-minute value the icon is
            // skipped on every even loop, and at or below the 30-minute value it is hidden for 5
            // loops out of each 10.
            int itemTime = building.GetAttachedItemTime();
            if (itemTime <= Lib.ConvertMinuteToTime(10)) {
                if ((loopCounter_ % 2) == 0) {
                    return;
                }
            } else if ((itemTime <= Lib.ConvertMinuteToTime(30)) && (((loopCounter_ / 5) % 2) == 0)) {
                return;
            }
            // Depth is offset from the chip's depth_ so the icon sorts relative to that chip.
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 993, 0x31, iconFrame, labelX, labelY);
        }

        /// <summary>
        /// Queues a building's reward gauge, reward-type icon and count, except during
        /// STATE_CAPTURE. The three depth offsets (0x3e2, 0x3e4, 0x3e5) keep the gauge, icon and
        /// numbers in a fixed stacking order above the chip.
        /// </summary>
        private void DrawRewardGauge(MapChip chip, int x, int y) {
            if (state_ == STATE_CAPTURE) {
                return;
            }
            ChipModel model = chip.GetModel();
            int gaugeX = x + 7 + 3;
            int gaugeY = (y - 45) - (13 * (model.sizeHeight_ - 1));
            // Models with this flag push the gauge up one more 13-pixel height step.
            if (model.Check(131072)) {
                gaugeY -= 13;
            }
            // chip.building_ is dereferenced without a check, so callers must only pass chips that
            // carry a building.
            Building building = chip.building_;
            int rewardType = building.GetRewardType();
            apdat_.InsertZSortGauge(0, 9, chip.depth_ + 0x3e2, 0x23, gaugeX, gaugeY, building.GetRewardGaugeRate(), true);
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 0x3e4, 0x24, rewardType, gaugeX + 3, gaugeY + 1);
            // Reward type 4 shows a fixed icon instead of a number once save_.ints[0x12] reaches
            // GetNextPopulation(); otherwise the number is drawn, forced to 0 for type 3.
            if ((rewardType == 4) && (apdat_.save_.ints[0x12] >= apdat_.GetNextPopulation())) {
                apdat_.InsertZSortObject(0, 9, chip.depth_ + 0x3e5, 0x41, 0, gaugeX + 0x12, gaugeY + 1);
            } else {
                int val = (rewardType == 3) ? 0 : building.GetRewardNum();
                apdat_.InsertZSortNum(0, 3, chip.depth_ + 0x3e5, 26, gaugeX + 0x2c, gaugeY + 4, string.Empty + val, 4);
            }
            // A second line, 10 pixels lower, shows "+value" only when the reward value is
            // positive.
            if (building.GetRewardValue() > 0) {
                apdat_.InsertZSortNum(0, 3, chip.depth_ + 0x3e5, 99, gaugeX + 0x2c, gaugeY + 14, "+" + building.GetRewardValue(), 4);
            }
        }

        /// <summary>
        /// Returns false only for an existing neighbor whose GetModelType(false) is 2 or whose
        /// GetModelType() is 6 or 15; a null neighbor or any other type returns true.
        /// </summary>
        private bool CheckPlatformFence(MapChip neighborChip) {
            if (neighborChip == null) {
                return true;
            }
            if (neighborChip.GetModelType(false) == 2) {
                return false;
            }
            if ((neighborChip.GetModelType() == 6) || (neighborChip.GetModelType() == 15)) {
                return false;
            }
            return true;
        }

        public override bool Resume() {
            base.Resume();
            return true;
        }

        /// <summary>
        /// Releases the offscreen buffers and empties both method lists, so no update or draw
        /// callbacks stay registered after the form finishes.
        /// </summary>
        public override bool Finish() {
            base.Finish();
            this.DisposeOffscreen();
            updateMethods_.RemoveAllElements();
            drawMethods_.RemoveAllElements();
            return true;
        }

        /// <summary>
        /// Each buffer is disposed and then nulled; the null checks make a second call do nothing.
        /// </summary>
        private void DisposeOffscreen() {
            if (apdat_.graOffScreen_ != null) {
                apdat_.graOffScreen_.Dispose(false);
                apdat_.graOffScreen_ = null;
            }
            if (apdat_.imgOffScreen_ != null) {
                apdat_.imgOffScreen_.Dispose();
                apdat_.imgOffScreen_ = null;
            }
            if (offscreen_ != null) {
                offscreen_.Dispose();
                offscreen_ = null;
            }
        }

        /// <summary>
        /// Cleanup is keyed on the old state_, so it must run before state_ is overwritten: build
        /// and replace drop the building-info updater, platform mode clears the map overwrite, chip
        /// select drops item_, and several states clear infinity popups.
        /// </summary>
        public void ChangeState(int state) {
            if ((state_ == STATE_BUILD) || (state_ == STATE_REPLACE)) {
                updateMethods_.Remove(new UpdateMethod(UpdateBuildingInfo));
            } else if (state_ == STATE_BUILD_ROAD) {
                PopupSystem.GetInstance().RemoveAllInfinityPopups();
            } else if (state_ == STATE_PLATFORM) {
                apdat_.map_.ClearOverwrite(platformArea_.floor_);
                PopupSystem.GetInstance().RemoveAllInfinityPopups();
            } else if (state_ == STATE_CHIP_SELECT) {
                item_ = null;
                PopupSystem.GetInstance().RemoveAllInfinityPopups();
            } else if (state_ == STATE_EXPAND) {
                PopupSystem.GetInstance().RemoveAllInfinityPopups();
            }
            // Soft labels are set for the new state before state_ changes; frame_, dialog_ and
            // isBuildTrack_ are reset on every change, which also cancels a tracking started by
            // StartCatch2.
            this.SetStateSoftLabel(state);
            this.frame_ = 0;
            dialog_ = null;
            this.state_ = state;
            this.isBuildTrack_ = false;
            UpdateStaticRender();
        }

        /// <summary>
        /// softLabels_ is indexed by state, so a state outside its range throws. A null entry
        /// leaves the labels unchanged; otherwise entry [0] and [1] index AppData.softLabels_ for
        /// the left and right labels.
        /// </summary>
        public void SetStateSoftLabel(int state) {
            int[] numArray = softLabels_[state];
            if (numArray != null) {
                int index = numArray[0];
                int rightIndex = numArray[1];
                // In state 1 the left label is switched to index 0 when the model chosen by
                // buildNo_ has flag 0x2000, so buildNo_ must already be set.
                if (state == 1) {
                    ChipModel model = apdat_.chipModels_[buildNo_];
                    if (model.Check(0x2000)) {
                        index = 0;
                    }
                }
                SetSoftLabel(main.AppData.softLabels_[index], main.AppData.softLabels_[rightIndex], null, null);
            }
        }

        public void ResetOffscreen() {
        }

        public void InitOffscreen() {
        }

        /// <summary>
        /// Focuses the given human and switches to STATE_CATCH. The cursor position at the start of
        /// the catch is saved, and the camera is set to follow the focus.
        /// </summary>
        public void StartCatch(Human human) {
            focus_ = human;
            catchHuman_ = human;
            catchMapChip_ = null;
            catchFrame_ = 0;
            this.catchStartCursorX_ = apdat_.save_.ints[1];
            this.catchStartCursorY_ = apdat_.save_.ints[2];
            this.ChangeState(STATE_CATCH);
            this.trackingFocus_ = true;
        }

        /// <summary>
        /// A null chip is ignored. Unlike StartCatch, this keeps the current state, clears any
        /// human focus and marks isBuildTrack_ so the chip is tracked instead.
        /// </summary>
        public void StartCatch2(MapChip mc) {
            if (mc != null) {
                focus_ = null;
                catchHuman_ = null;
                catchMapChip_ = mc;
                catchFrame_ = 0;
                this.catchStartCursorX_ = apdat_.save_.ints[1];
                this.catchStartCursorY_ = apdat_.save_.ints[2];
                this.trackingFocus_ = false;
                this.isBuildTrack_ = true;
            }
        }

        /// <summary>
        /// Hit-tests 12 pixels below the cursor position.
        /// </summary>
        private MapChip GetCursorChip(bool ignoreViewFlag = false) {
            return GetChip(apdat_.save_.ints[1], apdat_.save_.ints[2] + 12, ignoreViewFlag);
        }

        /// <summary>
        /// Finds the topmost visible chip under a world point, or null. Each floor's y is shifted
        /// by its floor height before conversion to a cell, and cells outside the floor's data
        /// range are skipped.
        /// </summary>
        private MapChip GetChip(int x, int y, bool ignoreViewFlag = false) {
            Map map = apdat_.maps_[0];
            // Floors are walked from the highest index down, so the first matching chip on the
            // highest visible floor wins.
            for (int i = map.floor_.Length - 1; i >= 0; i--) {
                if (this.visibleFloor_[i]) {
                    int pointX = x;
                    int pointY = y + Map.GetFloorHeight(i);
                    int[] cell = map.GetCellLocation(pointX, pointY);
                    if (map.CheckDataRange(i, cell[0], cell[1])) {
                        MapChip chip = map.floor_[i].mapchips_[cell[1]][cell[0]];
                        if (chip != null) {
                            if (chip.IsEmptyChip()) {
                                continue;
                            }
                            // Chips with flag 0x4000 can be hit only while building or replacing.
                            if (chip.Check(0x4000) && (state_ != STATE_BUILD) && (state_ != STATE_REPLACE)) {
                                continue;
                            }
                            // While building or replacing, chips of model type 1 or id 0x3a are
                            // passed over, so the hit falls through to a lower floor.
                            if (((chip.GetModelType() == 1) || (chip.GetModelId() == 0x3a))
                                && ((state_ == STATE_BUILD) || (state_ == STATE_REPLACE))) {
                                continue;
                            }
                            // Above the ground floor, hide and expandable chips are skipped unless
                            // the form is in expand mode and the chip passes CheckView(1).
                            if ((!ignoreViewFlag && (i > map.GetGroundFloorIndex()))
                                && (((chip.GetModelId(false) == apdat_.hideChip_) || (chip.GetModelId(false) == apdat_.expandableChip_)))) {
                                if (state_ == STATE_EXPAND) {
                                    if (!chip.CheckView(1)) {
                                        continue;
                                    }
                                }
                                else {
                                    continue;
                                }
                            }
                            // With ignoreViewFlag set, hide and expandable chips above ground are
                            // skipped in every state.
                            if ((ignoreViewFlag && (i > map.GetGroundFloorIndex()))
                                && ((chip.GetModelId(false) == apdat_.hideChip_) || (chip.GetModelId(false) == apdat_.expandableChip_))) {
                                continue;
                            }
                            return chip;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Spawns a passenger from 6 up to, but not including, hour 21 (0x15). The passenger starts
        /// at a random appear chip and faces away from the map edge it starts on.
        /// </summary>
        public void AppearPassenger() {
            if ((apdat_.GetHour() >= 6) && (apdat_.GetHour() < 0x15)) {
                Map map = apdat_.map_;
                MapChip chip = map.humanAppearChips_.Random<MapChip>();
                if (chip != null) {
                    Human human = apdat_.CreateHuman(map);
                    if (human != null) {
                        int[] center = chip.GetCenter();
                        int direction;
                        // Direction comes from the edge: left column gives 1, right column gives
                        // 3, top row gives 2, and any other position gives 0.
                        if (chip.xi_ == 0) {
                            direction = 1;
                        } else if (chip.xi_ == (map.GetWidthNum(chip.floor_) - 1)) {
                            direction = 3;
                        } else if (chip.yi_ == 0) {
                            direction = 2;
                        } else {
                            direction = 0;
                        }
                        human.floor_ = chip.floor_;
                        human.flag_ = BitUtil.On(human.flag_, 0x10);
                        human.SetPosition(center[0], center[1], direction);
                        // Only ticket machines on the same land as the spawn chip are candidates.
                        Vector<Building> ticketMachines = map.ticketMachines_.Where<Building>(b => b.mapchip_.landId_ == chip.landId_);
                        Building building = ticketMachines.Random<Building>();
                        if (building == null) {
                            // Without a machine, the passenger walks to another appear chip on the
                            // same land in a different column and is then removed; if there is no
                            // such chip, it is removed at once.
                            Vector<MapChip> otherAppearChips = map.humanAppearChips_.Where<MapChip>(c => (c.landId_ == chip.landId_) && (c.xi_ != chip.xi_));
                            MapChip exitChip = otherAppearChips.Random<MapChip>();
                            if (exitChip == null) {
                                human.AddCommandRemove();
                            } else {
                                human.AddCommandMoveRoute(map.GetCellCenter(exitChip.xi_, exitChip.yi_));
                                human.AddCommandRemove();
                                human.BitOn(0x100);
                            }
                        } else {
                            MapChip machineChip = building.mapchip_;
                            if (machineChip == null) {
                                human.AddCommandRemove();
                            } else {
                                human.SetTarget(map, machineChip.floor_, machineChip.xi_, machineChip.yi_, 0);
                                Vector<Platform> platforms = map.GetConnectedPlatforms(chip);
                                // Only connected platforms with a route (Route != -1) are chosen;
                                // if there is none, the passenger is removed. Otherwise the
                                // passenger is bound to the platform and counted on its character.
                                Platform platform = platforms.Where<Platform>(p => p.Route != -1).Random<Platform>();
                                if (platform == null) {
                                    human.AddCommandRemove();
                                } else {
                                    human.platformNo_ = platform.platformNo_;
                                    human.GetCharacter().AddCurrentNum();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the upper 16 bits of type select the value (-65536 is 0xFFFF0000); for example
        /// 0x190003 becomes 0x190000 and returns miniMenuSelect_. Unmatched types go to the base
        /// with the masked value.
        /// </summary>
        public override int GetTouchValue(int type, int index) {
            type = type & -65536;
            switch (type) {
                case 0x180000:
                    // Returns 1 while the mini menu is hidden and 0 while it is shown.
                    return (!this.hideMiniMenu_ ? 0 : 1);

                case 0x190000:
                    return this.miniMenuSelect_;

                case 0x1a0000:
                    return this.platformDir_;
            }
            return base.GetTouchValue(type, index);
        }

        /// <summary>
        /// Uses the same upper-16-bit masking as GetTouchValue; 0x1c0000 is accepted but has no
        /// effect.
        /// </summary>
        public override void SetTouchValue(int type, int value) {
            type = type & -65536;
            switch (type) {
                case 0x180000:
                    // A value of 0 hides the menu, and any other value shows it; the menu
                    // animation frame restarts either way.
                    this.hideMiniMenu_ = value == 0;
                    this.miniMenuFrame_ = 0;
                    return;

                case 0x190000:
                    this.miniMenuSelect_ = value;
                    return;

                case 0x1a0000:
                    this.platformDir_ = value;
                    return;

                case 0x1c0000:
                    return;
            }
            base.SetTouchValue(type, value);
        }

        /// <summary>
        /// Routes a touch by component id. Handled camera, floor and platform touches return false,
        /// and every other path ends by returning true.
        /// </summary>
        public override bool OnTouchEvent(TouchEvent e) {
            TouchComponent component = e.component;
            int id = component.id;
            int type = e.type;
            int value = component.value;
            if (id == 0x13) {
                this.OnTouchCamera(type, value, e);
                return false;
            }
            if (id == 3) {
                // Component 3 packs a sub-command in the upper 16 bits and its argument in the
                // lower 16; 0x170000 toggles the floor in the low bits when the event type is 5.
                if ((value & -65536) == 0x170000) {
                    if (type == 5) {
                        this.ChangeFloorVisible(value & 0xffff, false);
                    }
                    return false;
                }
                if ((value & -65536) == 0x1b0000) {
                    if (type == 5) {
                        int platformValue = value & 0xffff;
                        // The low half encodes floor * 1000 + area id; for example 2005 gives
                        // floor 2 and area 5.
                        int areaId = platformValue % 0x3e8;
                        int floor = platformValue / 0x3e8;
                        Platform platform = apdat_.maps_[0].SearchPlatform(floor, areaId);
                        if (platform != null) {
                            delayForms_.Add(SubForm.CreateRouteSelect(platform));
                            return false;
                        }
                    }
                    return false;
                }
                // Present pickup needs exactly three args, used as x, y and z for GetMapChipAt.
                if (((value & -65536) == 0x1c0000) && (type == 2)) {
                    int[] args = component.option.args;
                    if ((args != null) && (args.Length == 3)) {
                        int x = args[0];
                        int y = args[1];
                        int z = args[2];
                        Map map = apdat_.maps_[0];
                        MapChip mapChipAt = map.GetMapChipAt(x, y, z);
                        if (mapChipAt != null) {
                            this.PickUpPresent(mapChipAt.building_);
                        }
                    }
                }
            }
            else if (id == 5) {
                main.Shortcut.OnTouchEvent(e);
                if (type == 5) {
                    int buttonId = value & 0xffff;
                    if (buttonId == 0x1d) {
                        int[] constructArgs = component.option.args;
                        int areaType = constructArgs[0];
                        // Area type 0 uses the add-area skip cost, and any other value uses the
                        // expand skip cost.
                        int coinCost = (areaType == 0) ? apdat_.map_.GetMapData().addAreaCostSkipCoinCost_ : apdat_.map_.GetMapData().expandCostSkipCoinCost_;
                        dialog_ = SubForm.MakeDialog("工事をすぐ完了しますか?", "[c" + coinCost + "]" + main.AppData.LT("すぐ完了"), 0, "メッセージ");
                        dialog_.dialogId_ = DLGID_EXPAND_SPEED_UP;
                        // The dialog keeps a reference to the same args array.
                        dialog_.arg_ = constructArgs;
                        Push(dialog_);
                        return false;
                    }
                }
            }
            else if (id == 0x18) {
                if ((type == 2) && (state_ == STATE_PLATFORM)) {
                    Map map2 = apdat_.maps_[0];
                    // The direction of the last platform area cannot be changed; otherwise the
                    // preview is rebuilt for the new direction and checked.
                    if (!map2.IsLastPlatformArea(platformArea_)) {
                        platformDir_ = component.value & 0xffff;
                        map2.PreviewExpandPlatform(platformArea_.id_, platformArea_.floor_, platformDir_);
                        this.CheckPlatformDir();
                    }
                }
            }
            else if ((id == 0x27) && (type == 5)) {
                int buttonIndex = component.value & 0xffff;
                if (buttonIndex == 0) {
                    dialog_ = SubForm.MakeDialog("今日のミッションを中断しますか？", "はい\tいいえ", 1, "メッセージ");
                    dialog_.dialogId_ = DLGID_MISSION_SUSPEND;
                    Push(dialog_);
                } else if (buttonIndex == 1) {
                    Push(new SubForm(0x39));
                } else if (buttonIndex == 2) {
                    // Flips the setting between 0 and 1.
                    apdat_.sysSave_.ints[0x1d] = (apdat_.sysSave_.ints[0x1d] + 1) % 2;
                } else if (buttonIndex == 3) {
                    // The VIP search runs only when nothing is focused; it shows only the VIP's
                    // floor before starting the catch.
                    if (focus_ == null) {
                        Human human = apdat_.map_.SearchVip();
                        if (human != null) {
                            this.SetVisibleOnlyOne(human.floor_);
                            this.StartCatch(human);
                        }
                    }
                } else if (buttonIndex == 4) {
                    // Toggles isFrontCut_ and redraws.
                    this.isFrontCut_ = !this.isFrontCut_;
                    UpdateStaticRender();
                }
            }
            return true;
        }

        public bool IsVisible(int floor) {
            return this.visibleFloor_[floor];
        }

        /// <summary>
        /// Refuses to hide the last visible floor. Floors below the ground index are exclusive. If
        /// any of them is visible, touching a floor at or above ground hides all underground floors
        /// and shows that floor. Touching an underground floor leaves only that floor visible. With
        /// ground index 2 and floors 2 and 3 visible, touching 3 hides it, and touching 0 leaves
        /// only 0.
        /// </summary>
        public void ChangeFloorVisible(int floor, bool auto = true) {
            bool wasVisible = this.visibleFloor_[floor];
            // When this is called from a touch, auto is false, so SetVisible also fires the show
            // or hide events.
            int visibleCount = Lib.Count<bool>(this.visibleFloor_, true, 0, -1);
            if ((visibleCount <= 1) && wasVisible) {
                return;
            }
            Map map = apdat_.maps_[0];
            int length = map.floor_.Length;
            int index = map.GetGroundFloorIndex();
            bool anyUndergroundVisible = Lib.Count<bool>(this.visibleFloor_, true, 0, index) > 0;
            if (anyUndergroundVisible) {
                if (floor >= index) {
                    for (int i = 0; i < length; i++) {
                        if (i < index) {
                            this.SetVisible(i, false, auto);
                        }
                    }
                    this.SetVisible(floor, true, auto);
                    return;
                }
                for (int j = 0; j < length; j++) {
                    this.SetVisible(j, false, auto);
                }
                this.SetVisible(floor, true, auto);
                return;
            }
            // With no underground floor visible, a floor at or above ground simply toggles.
            if (floor >= index) {
                this.SetVisible(floor, !wasVisible, auto);
            }
            else {
                for (int k = 0; k < length; k++) {
                    this.SetVisible(k, false, auto);
                }
                this.SetVisible(floor, true, auto);
            }
        }

        /// <summary>
        /// Only floors whose GetFloorState is 2 change; others are silently ignored, so the loops
        /// above may leave some flags as they were. Each change redraws.
        /// </summary>
        private void SetVisible(int floor, bool visible, bool auto) {
            if (apdat_.map_.GetFloorState(floor) == 2) {
                this.visibleFloor_[floor] = visible;
                if (!auto) {
                    if (visible) {
                        // Event 0x77 is fired on show and 0x76 on hide, only when auto is false.
                        apdat_.ExecEvent(0x77, null, string.Empty, -1);
                    }
                    else {
                        apdat_.ExecEvent(0x76, null, string.Empty, -1);
                    }
                }
                UpdateStaticRender();
            }
        }

        /// <summary>
        /// Passes auto = true, so no show or hide events fire.
        /// </summary>
        public void SetVisibleOnlyOne(int floor) {
            for (int i = 0; i < this.visibleFloor_.Length; i++) {
                if (i == floor) {
                    this.SetVisible(i, true, true);
                }
                else {
                    this.SetVisible(i, false, true);
                }
            }
        }

        /// <summary>
        /// Converts the touch to world coordinates: x = camX_ + e.x * 100 / scale_, and y first
        /// subtracts VIEW_Y. For example, e.x 100 at scale_ 200 gives camX_ + 50. Drag deltas are
        /// scaled the same way. Event types handled are 0 (down), 1 (up), 5 (tap), 8 (move) and 12
        /// (pinch).
        /// </summary>
        public void OnTouchCamera(int type, int v, TouchEvent e) {
            TouchComponent component = e.component;
            int[] point = null;
            int x = (this.camX_ + ((e.x * 100) / this.scale_));
            int y = (this.camY_ + (((e.y - VIEW_Y) * 100) / this.scale_));
            float dx = (e.dx * 100) / this.scale_;
            float dy = (e.dy * 100) / this.scale_;
            switch (type) {
                case 0:
                    // A new touch clears the drag history and fling speed. It also records the
                    // down point for the 4-pixel dead zone checked in the move handler.
                    this.touchCameraPoint_.RemoveAllElements();
                    this.touchCameraSpeed_.Set(0f, 0f, 0f);
                    this.touchDragCamera_ = true;
                    this.touchBuildDrag_ = false;
                    this.cursorHideWait_ = 40;
                    this.buildDownX_ = e.x;
                    this.buildDownY_ = e.y;
                    this.isBuildTrack_ = false;
                    this.buildLock_ = true;
                    this.touchBuildDragFrame_ = 0;
                    // In the main state the cursor jumps to the touch point, so GetCursorChip and
                    // GetHuman test that spot.
                    if (this.state_ == STATE_MAIN) {
                        apdat_.save_.ints[1] = x;
                        apdat_.save_.ints[2] = y;
                        MapChip chip = this.GetCursorChip(false);
                        Human human = this.GetHuman();
                        if (human == null) {
                            // With no human hit, the current focus is dropped if a chip was
                            // touched or focusWait_ has run out.
                            if (this.focus_ != null) {
                                if (chip != null) {
                                    this.focus_ = null;
                                }
                                if (this.focusWait_ <= 0) {
                                    this.focus_ = null;
                                }
                            }
                        }
                        else if (((this.focus_ != human) && Config.DEBUG) && this.catchHumanEnable_) {
                            this.focus_ = human;
                            this.focusWait_ = 6;
                            this.trackingFocus_ = false;
                            surface.TouchEffect effect = this.view_.AddEffect(surface.TouchEffect.ID_HUMAN, 0, 0, -1, null);
                            effect.arg_ = this.focus_;
                        }
                        if (chip != null) {
                            this.touchedChip_ = chip;
                        }
                    }
                    else if (((((this.state_ == STATE_BUILD) || (this.state_ == STATE_BUILD_ROAD)) || (this.state_ == STATE_DESTRUCT)) || (this.state_ == STATE_EXPAND)) || ((this.state_ == STATE_REPLACE) || (this.state_ == STATE_CHIP_SELECT))) {
                        this.touchBuildDrag_ = false;
                        // In the editing states, touching the end of the road being built turns
                        // this gesture into a build drag instead of a camera drag.
                        MapChip downChip = this.GetChip(x, y, true);
                        if (downChip != null) {
                            int xi = downChip.xi_;
                            int yi = downChip.yi_;
                            bool touchedRoadEnd = false;
                            int[][] buildRoadLastLocation = this.GetBuildRoadLastLocation();
                            if (buildRoadLastLocation != null) {
                                foreach (int[] location in buildRoadLastLocation) {
                                    if (((xi == location[0]) && (yi == location[1])) || this.CheckTouchCell(location[2], location[0], location[1], x, y)) {
                                        touchedRoadEnd = true;
                                        // Stores the offset from the first location entry to the
                                        // touched entry.
                                        this.touchOffsetXi_ = buildRoadLastLocation[0][0] - location[0];
                                        this.touchOffsetYi_ = buildRoadLastLocation[0][1] - location[1];
                                        break;
                                    }
                                }
                            }
                            if (touchedRoadEnd) {
                                this.touchBuildDrag_ = true;
                                this.touchDragCamera_ = false;
                            }
                        }
                    }
                    break;

                case 1:
                    // On release, the fling speed is the release delta minus the newest sample
                    // (index 0 holds the newest), with y stored in the vector's z component.
                    if ((this.touchCameraPoint_.Size() > 0) && this.touchDragCamera_) {
                        int[] firstPoint = this.touchCameraPoint_.FirstElement();
                        this.touchCameraSpeed_.Set(((int)dx) - firstPoint[0], 0f, ((int)dy) - firstPoint[1]);
                        this.touchCameraDecimal_.Set(0f, 0f, 0f);
                    }
                    this.touchDragCamera_ = false;
                    if (this.isPinch_) {
                        this.isPinch_ = false;
                    }
                    break;

                case 5:
                    // A tap counts only when no drag samples were recorded during the touch.
                    if (this.touchCameraPoint_.Size() == 0) {
                        if (this.state_ == STATE_MAIN) {
                            if (this.focus_ != null) {
                                if (this.trackingFocus_) {
                                    int touchX = (this.camX_ + ((e.x * 100) / this.scale_));
                                    int touchY = (this.camY_ + (((e.y - VIEW_Y) * 100) / this.scale_));
                                    // The hit box is 26 by 38 pixels, sitting above the focused
                                    // human's feet and raised by its height.
                                    int hitWidth = 26;
                                    int hitHeight = 0x26;
                                    if (BririlinMath.CheckHitPointRect(touchX, touchY, ((int)this.focus_.x_) - (hitWidth / 2), (int)(this.focus_.y_ - hitHeight - this.focus_.GetHeight()), hitWidth, hitHeight)) {
                                        this.canvas_.KeyClick(0x100000);
                                    }
                                } else {
                                    // For a focus that is not yet tracked, the cursor is centered
                                    // in the view, the catch starts, and bit 1 of save_.ints[7] is
                                    // set.
                                    apdat_.save_.ints[1] = this.camX_ + (this.GetGameWidth() / 2);
                                    apdat_.save_.ints[2] = this.camY_ + (this.GetGameHeight() / 2);
                                    this.StartCatch(this.focus_);
                                    if (!BitUtil.Check(apdat_.save_.ints[7], 1)) {
                                        apdat_.save_.ints[7] |= 1;
                                    }
                                }
                            }
                            else {
                                this.canvas_.KeyClick(0x100000);
                            }
                        }
                        // Ending a build drag confirms with a key click; in build or replace mode
                        // it also spawns a placement effect that carries the cell, build number,
                        // floor, direction and model height.
                        if (this.touchBuildDrag_) {
                            this.canvas_.KeyClick(0x100000);
                            MapChip mc = this.GetCursorChip(true);
                            if (((this.state_ == STATE_BUILD) || (this.state_ == STATE_REPLACE)) && (mc != null)) {
                                surface.TouchEffect effect2 = this.view_.AddEffect(surface.TouchEffect.ID_MAPCHIP, 0, 0, -1, null);
                                effect2.arg_ = new int[] { mc.xi_, mc.yi_, this.buildNo_, mc.floor_, this.buildDir_, mc.GetModel(false).height_ };
                            }
                        } else if ((this.state_ == STATE_DESTRUCT) || (this.state_ == STATE_CHIP_SELECT)) {
                            int touchX = (this.camX_ + ((e.x * 100) / this.scale_));
                            int touchY = (this.camY_ + (((e.y - VIEW_Y) * 100) / this.scale_));
                            MapChip touchChip = this.GetChip(touchX, touchY, true);
                            if (touchChip != null) {
                                apdat_.save_.ints[1] = this.camX_ + (this.GetGameWidth() / 2);
                                apdat_.save_.ints[2] = this.camY_ + (this.GetGameHeight() / 2);
                                this.StartCatch2(touchChip);
                            }
                        } else if (this.state_ == STATE_EXPAND) {
                            int touchX = (this.camX_ + ((e.x * 100) / this.scale_));
                            int touchY = (this.camY_ + (((e.y - VIEW_Y) * 100) / this.scale_));
                            MapChip touchChip = this.GetChip(touchX, touchY, false);
                            if (touchChip != null) {
                                Map map2 = touchChip.map_;
                                int modelId = touchChip.GetModelId(false);
                                if (map2.IsExpandableArea(touchChip.expandableAreaId_, touchChip.floor_) && (map2.GetFloorState(touchChip.floor_) != 0)) {
                                    ext.util.Rect rect;
                                    // In expand mode 0, a hide chip or model 0x36 opens a platform
                                    // expansion if a platform owns the rect, and a floor-area
                                    // expansion otherwise. The camera first moves to the area
                                    // center.
                                    if ((this.expandMode_ == 0) && modelId.IsAny(new int[] { apdat_.hideChip_, 0x36 })) {
                                        Platform platform = map2.LookUpPlatformInExpandableRect(touchChip);
                                        if (platform != null) {
                                            ext.util.Rect expandableRect = platform.GetExpandableRect(touchChip.xi_, touchChip.yi_);
                                            // The rect starts at the far corner of the expandable
                                            // rect and keeps its size; for example x 4 with width
                                            // 3 gives 6.
                                            rect = new ext.util.Rect((expandableRect.x + expandableRect.width) - 1, (expandableRect.y + expandableRect.height) - 1, expandableRect.width, expandableRect.height);
                                            int[] areaCenter = map2.GetAreaCenter(platform.floor_, rect);
                                            Push(SubForm.CreateCameraMove(areaCenter[0], areaCenter[1], null));
                                            this.dialog_ = MakeExpandPlatformDialog(platform, touchChip);
                                            Push(this.dialog_);
                                        } else {
                                            ExpandableArea area = map2.LookUpFloorAreaInExpandableRect(touchChip);
                                            if (area != null) {
                                                ext.util.Rect expandableRect = area.GetExpandableRect(touchChip.xi_, touchChip.yi_);
                                                rect = new ext.util.Rect((expandableRect.x + expandableRect.width) - 1, (expandableRect.y + expandableRect.height) - 1, expandableRect.width, expandableRect.height);
                                                int[] areaCenter = map2.GetAreaCenter(area.floor_, rect);
                                                Push(SubForm.CreateCameraMove(areaCenter[0], areaCenter[1], null));
                                                this.dialog_ = MakeExpandFloorAreaDialog(area, touchChip);
                                                Push(this.dialog_);
                                            }
                                        }
                                    }
                                    else if ((this.expandMode_ == 1) && (modelId == apdat_.expandableChip_)) {
                                        apdat_.save_.ints[1] = this.camX_ + (this.GetGameWidth() / 2);
                                        apdat_.save_.ints[2] = this.camY_ + (this.GetGameHeight() / 2);
                                        Area expandableArea = map2.SearchExpandableArea(touchChip.expandableAreaId_, touchChip.floor_);
                                        int[] areaCenter = map2.GetAreaCenter(expandableArea.floor_, expandableArea.rect_);
                                        Push(SubForm.CreateCameraMove(areaCenter[0], areaCenter[1], null));
                                        Push(SubForm.CreateExpand(touchChip));
                                    }
                                }
                            }
                        }
                        // Makes the next camera drag first snap the cursor to the view center.
                        this.touchCursorRevision_ = true;
                    }
                    break;

                case 8:
                    // Only single-finger moves are handled here. While buildLock_ is set, moves
                    // under 4 pixels on both axes from the down point are ignored; for example, a
                    // down at (100,100) ignores (103,102), while (104,100) unlocks the rest of the
                    // touch.
                    if (Input.touchCount < 2) {
                        if (this.buildLock_ && (Math.Abs(this.buildDownX_ - e.x) < 4) && (Math.Abs(this.buildDownY_ - e.y) < 4)) {
                            break;
                        }
                        this.buildLock_ = false;
                        if (this.touchDragCamera_) {
                            if (this.touchCursorRevision_) {
                                this.SetCursor(this.camX_ + (this.GetGameWidth() / 2), this.camY_ + (this.GetGameHeight() / 2));
                                this.touchCursorRevision_ = false;
                            }
                            // Marks a skip when one move exceeds 25 world units, since 625 is 25
                            // squared.
                            if (((dx * dx) + (dy * dy)) > 625f) {
                                this.touchSkip_ = true;
                            }
                            this.cursorHideWait_ = 0;
                            // Editing states move the cursor against the drag, and other states
                            // pan the camera the same way, so the content follows the finger.
                            if (((((this.state_ == STATE_BUILD) || (this.state_ == STATE_BUILD_ROAD)) || (this.state_ == STATE_DESTRUCT)) || (this.state_ == STATE_EXPAND)) || ((this.state_ == STATE_REPLACE) || (this.state_ == STATE_CHIP_SELECT))) {
                                this.SetCursor(apdat_.save_.ints[1] - ((int)dx), apdat_.save_.ints[2] - ((int)dy));
                            }
                            else {
                                this.SetCameraPosition(this.camX_ - ((int)dx), this.camY_ - ((int)dy));
                            }
                        }
                        // During a build drag the cursor follows the finger directly.
                        if (this.touchBuildDrag_) {
                            apdat_.save_.ints[1] = x;
                            apdat_.save_.ints[2] = y;
                            this.touchCursorRevision_ = true;
                            this.UpdateStaticRender();
                        }
                        if (((this.state_ == STATE_BUILD) || (this.state_ == STATE_BUILD_ROAD)) || ((this.state_ == STATE_DESTRUCT) || (this.state_ == STATE_EXPAND))) {
                            this.cursorHideWait_ = 40;
                        } else if ((this.state_ == STATE_REPLACE) || (this.state_ == STATE_CHIP_SELECT)) {
                            this.cursorHideWait_ = 40;
                        }
                        // Keeps at most 5 samples, newest first; once full, the oldest sample's
                        // array is reused for the new one.
                        point = null;
                        if (this.touchCameraPoint_.Size() < 5) {
                            point = new int[] { (int)dx, (int)dy };
                        } else {
                            point = this.touchCameraPoint_.LastElement();
                            point[0] = (int)dx;
                            point[1] = (int)dy;
                            this.touchCameraPoint_.RemoveElementAt(this.touchCameraPoint_.Size() - 1);
                        }
                        this.touchCameraPoint_.InsertElementAt(point, 0);
                    }
                    break;

                case 12:
                    this.touchBuildDrag_ = false;
                    // pinchScaleValue_ accumulates within [min, max + 40]. Values above 100 lose
                    // 40, but not below 100, which gives a 40-unit sticky band at 100%. For
                    // example, 130 maps to 100, 160 to 120 and 240 to 200.
                    this.pinchScaleValue_ = AppData.Clamp(this.pinchScaleValue_ + e.pinch, this.GetScaleMin(), this.GetScaleMax() + 40);
                    int scale = this.pinchScaleValue_;
                    if (scale > 100) {
                        scale = AppData.ClampMin(scale - 40, 100);
                    }
                    this.SetScale(scale);
                    this.touchDragCamera_ = false;
                    this.isPinch_ = true;
                    this.pinchScaleFrame_ = 0;
                    break;
            }
        }

        /// <summary>
        /// Clamps the camera so the view stays inside the map's view rect. Y is clamped to the
        /// minimum first and then to the maximum, so the maximum wins when the view is taller than
        /// the map. The cursor is always reset to the view center.
        /// </summary>
        public void SetCameraPosition(int x, int y) {
            Map map = apdat_.maps_[0];
            int viewRight = map.viewX_ + map.viewW_;
            int viewBottom = map.viewY_ + map.viewH_;
            this.camX_ = AppData.Clamp(x, map.viewX_, viewRight - this.GetGameWidth());
            this.camY_ = AppData.ClampMin(y, map.viewY_);
            this.camY_ = AppData.ClampMax(this.camY_, viewBottom - this.GetGameHeight());
            apdat_.save_.ints[1] = this.camX_ + (this.GetGameWidth() / 2);
            apdat_.save_.ints[2] = this.camY_ + (this.GetGameHeight() / 2);
            this.UpdateStaticRender();
        }

        /// <summary>
        /// Returns a shared buffer, so callers must read it before the next call.
        /// </summary>
        private int[] GetScaleRange() {
            this.getScaleRange_tmp[0] = this.GetScaleMin();
            this.getScaleRange_tmp[1] = this.GetScaleMax();
            return this.getScaleRange_tmp;
        }

        /// <summary>
        /// Zooms around the view center: the half-change in visible size shifts the camera. For
        /// example, going from scale 100 to 200 with width 400 shrinks the width to 200 and moves
        /// camX_ by +100. Nothing happens when the clamped scale is unchanged.
        /// </summary>
        private void SetScale(int scale) {
            int[] scaleRange = this.GetScaleRange();
            scale = AppData.Clamp(scale, scaleRange[0], scaleRange[1]);
            if (scale != this.scale_) {
                int gameWidth = this.GetGameWidth();
                int gameHeight = this.GetGameHeight();
                this.scale_ = scale;
                this.SetCameraPosition(this.camX_ - ((this.GetGameWidth() - gameWidth) / 2), this.camY_ - ((this.GetGameHeight() - gameHeight) / 2));
                this.ResetOffscreen();
                this.UpdateStaticRender();
            }
        }

        /// <summary>
        /// Views wider than 240 use 75 (0x4b) when there is no map, and the map's pinch minimum
        /// otherwise; narrower views use 50 in the editor or when there is no map.
        /// </summary>
        private int GetScaleMin() {
            if (view_.GetGameWidth() > 240) {
                if (apdat_.map_ == null) {
                    return 0x4b;
                }
                return apdat_.map_.GetMapData().pinchScaleMin_;
            }
            if (Config.UNITY_EDITOR) {
                return 50;
            }
            if (apdat_.map_ == null) {
                return 50;
            }
            return apdat_.map_.GetMapData().pinchScaleMin_;
        }

        private int GetScaleMax() {
            return 200;
        }

        /// <summary>
        /// Visible world width is (view width - VIEW_X) * 100 / scale_; a 480-pixel span at scale_
        /// 200 covers 240 units. The height below uses the same formula with VIEW_Y.
        /// </summary>
        public int GetGameWidth() {
            return (((this.view_.GetGameWidth() - VIEW_X) * 100) / this.scale_);
        }

        public int GetGameHeight() {
            return (((this.view_.GetGameHeight() - VIEW_Y) * 100) / this.scale_);
        }

        internal Human GetHuman() {
            return this.GetHuman(apdat_.save_.ints[1], apdat_.save_.ints[2]);
        }

        internal Human GetHuman(int x, int y) {
            return this.GetHuman(x, y, 6, 6);
        }

        /// <summary>
        /// The hit box is (16 + px) by (28 + py), placed above the feet and raised by the human's
        /// height, with strict edges. Among visible hits it returns the human closest to the point,
        /// measured from 15 above the feet, and keeps the earlier one on ties. It returns null if
        /// nothing is hit.
        /// </summary>
        internal Human GetHuman(int x, int y, int px, int py) {
            int hitWidth = 0x10 + px;
            int hitHeight = 0x1c + py;
            Human human = null;
            int minDistance = 0x7fffffff;
            Map map = apdat_.maps_[0];
            foreach (Human candidate in map.allHumans_) {
                int left = ((int)candidate.x_) - (hitWidth / 2);
                int top = ((int)candidate.y_) - candidate.GetHeight() - hitHeight;
                bool hit = ((((left < x) && (x < (left + hitWidth))) && (top < y)) && (y < (top + hitHeight))) ? true : false;
                if (hit && candidate.Visible()) {
                    int dx = (int)(candidate.x_ - x);
                    int dy = (int)((candidate.y_ - 15f) - y);
                    int distance = (dx * dx) + (dy * dy);
                    if (distance < minDistance) {
                        human = candidate;
                        minDistance = distance;
                    }
                }
            }
            return human;
        }

        /// <summary>
        /// Copies into its own buffer because GetCellLocation returns a shared array.
        /// </summary>
        private int[] GetCurCellLocation() {
            int[] cell = this.GetCellLocation(apdat_.save_.ints[1], apdat_.save_.ints[2]);
            this.getCurCellLocation_tmp[0] = cell[0];
            this.getCurCellLocation_tmp[1] = cell[1];
            return this.getCurCellLocation_tmp;
        }

        /// <summary>
        /// Checks floors from the top down, shifting y by each floor's height. If any CHECK
        /// neighbor of that cell has a lot and the unshifted point lands in a different cell, the
        /// unshifted cell is returned. Otherwise the floor-0 cell from the last pass is kept.
        /// </summary>
        private int[] GetCellLocation(int x, int y) {
            Map map = apdat_.maps_[0];
            int[] cell = apdat_.GetCellLocation(x, y - Map.GetFloorHeight(0));
            int cellX = cell[0];
            int cellY = cell[1];
            bool found = false;
            for (int i = map.floor_.Length - 1; (i >= 0) && !found; i--) {
                cell = apdat_.GetCellLocation(x, y - Map.GetFloorHeight(i));
                cellX = cell[0];
                cellY = cell[1];
                for (int j = 0; j < CHECK.Length; j++) {
                    int checkX = cellX + CHECK[j][0];
                    int checkY = cellY + CHECK[j][1];
                    if (map.CheckLot(i, checkX, checkY)) {
                        cell = apdat_.GetCellLocation(x, y);
                        if ((cell[0] != cellX) || (cell[1] != cellY)) {
                            cellX = cell[0];
                            cellY = cell[1];
                            found = true;
                            break;
                        }
                    }
                }
            }
            this.getCellLocation_tmp[0] = cellX;
            this.getCellLocation_tmp[1] = cellY;
            return this.getCellLocation_tmp;
        }

        /// <summary>
        /// buildNo_ is set before ChangeState because SetStateSoftLabel reads it for state 1. Model
        /// type 9 enters road mode with an assist popup, and any other model enters normal build
        /// mode. Road start fields are reset to -1.
        /// </summary>
        public bool BuildMode(int no) {
            ChipModel model = apdat_.chipModels_[no];
            this.buildNo_ = no;
            this.buildRoadStartFloor_ = -1;
            this.buildRoadStartX_ = -1;
            this.buildRoadStartY_ = -1;
            if (model.type_ == 9) {
                this.ChangeState(STATE_BUILD_ROAD);
                string text1 = MyFormBase.LT("どこから<0>を敷きますか?", model.name_);
                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 0x1c, text1, true, string.Empty, new object[0]);
            } else {
                this.ChangeState(STATE_BUILD);
            }
            this.buildBlinkWait_ = 0;
            this.focus_ = null;
            this.trackingFocus_ = false;
            this.catchHuman_ = null;
            this.buildTouchFrame_ = 0;
            this.isBuildTrack_ = false;
            // The default direction is 2; models with flag 0x2000 whose sprite has fewer than 4
            // frames use direction 0.
            this.buildDir_ = 2;
            if (model.Check(0x2000)) {
                Seb seb = apdat_.resChip_.seb[model.seb_];
                if (seb.GetMaxFrame() < 4) {
                    this.buildDir_ = 0;
                }
            }
            return true;
        }

        /// <summary>
        /// Switches to destruct mode and then clears focus, tracking and any caught human.
        /// </summary>
        public bool DestructMode() {
            this.ChangeState(STATE_DESTRUCT);
            this.focus_ = null;
            this.trackingFocus_ = false;
            this.catchHuman_ = null;
            return true;
        }
    }
}
