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
            int num = x + 30;
            int num2 = ((y - 20) - (13 * (model.sizeHeight_ - 1))) + (loopCounter_ / 10) % 2;
            int num3;
            if (attachedItem.type_ == 3) {
                num3 = 0;
            } else if (attachedItem.type_ == 5) {
                num3 = 1;
            } else if (attachedItem.type_ == 4) {
                num3 = 2;
            } else {
                return;
            }
            int num4 = building.GetAttachedItemTime();
            if (num4 <= Lib.ConvertMinuteToTime(10)) {
                if ((loopCounter_ % 2) == 0) {
                    return;
                }
            } else if ((num4 <= Lib.ConvertMinuteToTime(30)) && (((loopCounter_ / 5) % 2) == 0)) {
                return;
            }
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 993, 0x31, num3, num, num2);
        }

        private void DrawRewardGauge(MapChip chip, int x, int y) {
            if (state_ == 9) {
                return;
            }
            ChipModel model = chip.GetModel();
            int num = x + 7 + 3;
            int num2 = (y - 45) - (13 * (model.sizeHeight_ - 1));
            if (model.Check(131072)) {
                num2 -= 13;
            }
            Building building = chip.building_;
            int rewardType = building.GetRewardType();
            apdat_.InsertZSortGauge(0, 9, chip.depth_ + 0x3e2, 0x23, num, num2, building.GetRewardGaugeRate(), true);
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 0x3e4, 0x24, rewardType, num + 3, num2 + 1);
            if ((rewardType == 4) && (apdat_.save_.ints[0x12] >= apdat_.GetNextPopulation())) {
                apdat_.InsertZSortObject(0, 9, chip.depth_ + 0x3e5, 0x41, 0, num + 0x12, num2 + 1);
            } else {
                int val = (rewardType == 3) ? 0 : building.GetRewardNum();
                apdat_.InsertZSortNum(0, 3, chip.depth_ + 0x3e5, KEYID_BUILDING_INFO_BUTTON, num + 0x2c, num2 + 4, string.Empty + val, 4);
            }
            if (building.GetRewardValue() > 0) {
                apdat_.InsertZSortNum(0, 3, chip.depth_ + 0x3e5, DLGID_GET_TIME_FAILED, num + 0x2c, num2 + VISIBLE_FLOOR_BUTTON_STEP, "+" + building.GetRewardValue(), 4);
            }
        }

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

        public override bool Finish() {
            base.Finish();
            this.DisposeOffscreen();
            updateMethods_.RemoveAllElements();
            drawMethods_.RemoveAllElements();
            return true;
        }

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

        public void ChangeState(int state) {
            if ((state_ == 1) || (state_ == 7)) {
                updateMethods_.Remove(new UpdateMethod(UpdateBuildingInfo));
            } else if (state_ == 2) {
                PopupSystem.GetInstance().RemoveAllInfinityPopups();
            } else if (state_ == 6) {
                apdat_.map_.ClearOverwrite(platformArea_.floor_);
                PopupSystem.GetInstance().RemoveAllInfinityPopups();
            } else if (state_ == 8) {
                item_ = null;
                PopupSystem.GetInstance().RemoveAllInfinityPopups();
            } else if (state_ == 5) {
                PopupSystem.GetInstance().RemoveAllInfinityPopups();
            }
            this.SetStateSoftLabel(state);
            this.frame_ = 0;
            dialog_ = null;
            this.state_ = state;
            this.isBuildTrack_ = false;
            UpdateStaticRender();
        }

        public void SetStateSoftLabel(int state) {
            int[] numArray = softLabels_[state];
            if (numArray != null) {
                int index = numArray[0];
                int num2 = numArray[1];
                if (state == 1) {
                    ChipModel model = apdat_.chipModels_[buildNo_];
                    if (model.Check(0x2000)) {
                        index = 0;
                    }
                }
                SetSoftLabel(main.AppData.softLabels_[index], main.AppData.softLabels_[num2], null, null);
            }
        }

        public void ResetOffscreen() {
        }

        public void InitOffscreen() {
        }

        public void StartCatch(Human human) {
            focus_ = human;
            catchHuman_ = human;
            catchMapChip_ = null;
            catchFrame_ = 0;
            this.catchStartCursorX_ = apdat_.save_.ints[1];
            this.catchStartCursorY_ = apdat_.save_.ints[2];
            this.ChangeState(4);
            this.trackingFocus_ = true;
        }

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

        private MapChip GetCursorChip(bool ignoreViewFlag = false) {
            return GetChip(apdat_.save_.ints[1], apdat_.save_.ints[2] + 12, ignoreViewFlag);
        }

        private MapChip GetChip(int x, int y, bool ignoreViewFlag = false) {
            Map map = apdat_.maps_[0];
            for (int i = map.floor_.Length - 1; i >= 0; i--) {
                if (this.visibleFloor_[i]) {
                    int num2 = x;
                    int num3 = y + Map.GetFloorHeight(i);
                    int[] numArray = map.GetCellLocation(num2, num3);
                    if (map.CheckDataRange(i, numArray[0], numArray[1])) {
                        MapChip chip = map.floor_[i].mapchips_[numArray[1]][numArray[0]];
                        if (chip != null) {
                            if (chip.IsEmptyChip()) {
                                continue;
                            }
                            if (chip.Check(0x4000) && (state_ != 1) && (state_ != 7)) {
                                continue;
                            }
                            if (((chip.GetModelType() == 1) || (chip.GetModelId() == 0x3a))
                                && ((state_ == 1) || (state_ == 7))) {
                                continue;
                            }
                            if ((!ignoreViewFlag && (i > map.GetGroundFloorIndex()))
                                && (((chip.GetModelId(false) == apdat_.hideChip_) || (chip.GetModelId(false) == apdat_.expandableChip_)))) {
                                if (state_ == 5) {
                                    if (!chip.CheckView(1)) {
                                        continue;
                                    }
                                }
                                else {
                                    continue;
                                }
                            }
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

        public void AppearPassenger() {
            if ((apdat_.GetHour() >= 6) && (apdat_.GetHour() < 0x15)) {
                Map map = apdat_.map_;
                MapChip chip = map.humanAppearChips_.Random<MapChip>();
                if (chip != null) {
                    Human human = apdat_.CreateHuman(map);
                    if (human != null) {
                        int[] numArray = chip.GetCenter();
                        int direction;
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
                        human.SetPosition(numArray[0], numArray[1], direction);
                        Vector<Building> source = map.ticketMachines_.Where<Building>(b => b.mapchip_.landId_ == chip.landId_);
                        Building building = source.Random<Building>();
                        if (building == null) {
                            Vector<MapChip> vector2 = map.humanAppearChips_.Where<MapChip>(c => (c.landId_ == chip.landId_) && (c.xi_ != chip.xi_));
                            MapChip chip2 = vector2.Random<MapChip>();
                            if (chip2 == null) {
                                human.AddCommandRemove();
                            } else {
                                human.AddCommandMoveRoute(map.GetCellCenter(chip2.xi_, chip2.yi_));
                                human.AddCommandRemove();
                                human.BitOn(0x100);
                            }
                        } else {
                            MapChip chip3 = building.mapchip_;
                            if (chip3 == null) {
                                human.AddCommandRemove();
                            } else {
                                human.SetTarget(map, chip3.floor_, chip3.xi_, chip3.yi_, 0);
                                Vector<Platform> vector3 = map.GetConnectedPlatforms(chip);
                                Platform platform = vector3.Where<Platform>(p => p.Route != -1).Random<Platform>();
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

        public override int GetTouchValue(int type, int index) {
            type = type & -65536;
            switch (type) {
                case 0x180000:
                    return (!this.hideMiniMenu_ ? 0 : 1);

                case 0x190000:
                    return this.miniMenuSelect_;

                case 0x1a0000:
                    return this.platformDir_;
            }
            return base.GetTouchValue(type, index);
        }

        public override void SetTouchValue(int type, int value) {
            type = type & -65536;
            switch (type) {
                case 0x180000:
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

        public override bool OnTouchEvent(TouchEvent e) {
            TouchComponent component = e.component;
            int id = component.id;
            int type = e.type;
            int num3 = component.value;
            if (id == 0x13) {
                this.OnTouchCamera(type, num3, e);
                return false;
            }
            if (id == 3) {
                if ((num3 & -65536) == 0x170000) {
                    if (type == 5) {
                        this.ChangeFloorVisible(num3 & 0xffff, false);
                    }
                    return false;
                }
                if ((num3 & -65536) == 0x1b0000) {
                    if (type == 5) {
                        int num4 = num3 & 0xffff;
                        int num5 = num4 % 0x3e8;
                        int floor = num4 / 0x3e8;
                        Platform platform = apdat_.maps_[0].SearchPlatform(floor, num5);
                        if (platform != null) {
                            delayForms_.Add(SubForm.CreateRouteSelect(platform));
                            return false;
                        }
                    }
                    return false;
                }
                if (((num3 & -65536) == 0x1c0000) && (type == 2)) {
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
                    int num6 = num3 & 0xffff;
                    if (num6 == 0x1d) {
                        int[] numArray3 = component.option.args;
                        int num7 = numArray3[0];
                        int num8 = (num7 == 0) ? apdat_.map_.GetMapData().addAreaCostSkipCoinCost_ : apdat_.map_.GetMapData().expandCostSkipCoinCost_;
                        dialog_ = SubForm.MakeDialog("工事をすぐ完了しますか?", "[c" + num8 + "]" + main.AppData.LT("すぐ完了"), 0, "メッセージ");
                        dialog_.dialogId_ = DLGID_EXPAND_SPEED_UP;
                        dialog_.arg_ = numArray3;
                        Push(dialog_);
                        return false;
                    }
                }
            }
            else if (id == 0x18) {
                if ((type == 2) && (state_ == 6)) {
                    Map map2 = apdat_.maps_[0];
                    if (!map2.IsLastPlatformArea(platformArea_)) {
                        platformDir_ = component.value & 0xffff;
                        map2.PreviewExpandPlatform(platformArea_.id_, platformArea_.floor_, platformDir_);
                        this.CheckPlatformDir();
                    }
                }
            }
            else if ((id == 0x27) && (type == 5)) {
                int num9 = component.value & 0xffff;
                if (num9 == 0) {
                    dialog_ = SubForm.MakeDialog("今日のミッションを中断しますか？", "はい\tいいえ", 1, "メッセージ");
                    dialog_.dialogId_ = DLGID_MISSION_SUSPEND;
                    Push(dialog_);
                } else if (num9 == 1) {
                    Push(new SubForm(0x39));
                } else if (num9 == 2) {
                    apdat_.sysSave_.ints[0x1d] = (apdat_.sysSave_.ints[0x1d] + 1) % 2;
                } else if (num9 == 3) {
                    if (focus_ == null) {
                        Human human = apdat_.map_.SearchVip();
                        if (human != null) {
                            this.SetVisibleOnlyOne(human.floor_);
                            this.StartCatch(human);
                        }
                    }
                } else if (num9 == 4) {
                    this.isFrontCut_ = !this.isFrontCut_;
                    UpdateStaticRender();
                }
            }
            return true;
        }

        public bool IsVisible(int floor) {
            return this.visibleFloor_[floor];
        }

        public void ChangeFloorVisible(int floor, bool auto = true) {
            bool flag = this.visibleFloor_[floor];
            int num = Lib.Count<bool>(this.visibleFloor_, true, 0, -1);
            if ((num <= 1) && flag) {
                return;
            }
            Map map = apdat_.maps_[0];
            int length = map.floor_.Length;
            int index = map.GetGroundFloorIndex();
            bool flag2 = Lib.Count<bool>(this.visibleFloor_, true, 0, index) > 0;
            if (flag2) {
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
            if (floor >= index) {
                this.SetVisible(floor, !flag, auto);
            }
            else {
                for (int k = 0; k < length; k++) {
                    this.SetVisible(k, false, auto);
                }
                this.SetVisible(floor, true, auto);
            }
        }

        private void SetVisible(int floor, bool visible, bool auto) {
            if (apdat_.map_.GetFloorState(floor) == 2) {
                this.visibleFloor_[floor] = visible;
                if (!auto) {
                    if (visible) {
                        apdat_.ExecEvent(0x77, null, string.Empty, -1);
                    }
                    else {
                        apdat_.ExecEvent(0x76, null, string.Empty, -1);
                    }
                }
                UpdateStaticRender();
            }
        }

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

        public void OnTouchCamera(int type, int v, TouchEvent e) {
            TouchComponent component = e.component;
            int[] point = null;
            int x = (this.camX_ + ((e.x * 100) / this.scale_));
            int y = (this.camY_ + (((e.y - VIEW_Y) * 100) / this.scale_));
            float num3 = (e.dx * 100) / this.scale_;
            float num4 = (e.dy * 100) / this.scale_;
            switch (type) {
                case 0:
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
                    if (this.state_ == 0) {
                        apdat_.save_.ints[1] = x;
                        apdat_.save_.ints[2] = y;
                        MapChip chip = this.GetCursorChip(false);
                        Human human = this.GetHuman();
                        if (human == null) {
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
                    else if (((((this.state_ == 1) || (this.state_ == 2)) || (this.state_ == 3)) || (this.state_ == 5)) || ((this.state_ == 7) || (this.state_ == 8))) {
                        this.touchBuildDrag_ = false;
                        MapChip chip3 = this.GetChip(x, y, true);
                        if (chip3 != null) {
                            int xi = chip3.xi_;
                            int yi = chip3.yi_;
                            bool flag = false;
                            int[][] buildRoadLastLocation = this.GetBuildRoadLastLocation();
                            if (buildRoadLastLocation != null) {
                                foreach (int[] numArray3 in buildRoadLastLocation) {
                                    if (((xi == numArray3[0]) && (yi == numArray3[1])) || this.CheckTouchCell(numArray3[2], numArray3[0], numArray3[1], x, y)) {
                                        flag = true;
                                        this.touchOffsetXi_ = buildRoadLastLocation[0][0] - numArray3[0];
                                        this.touchOffsetYi_ = buildRoadLastLocation[0][1] - numArray3[1];
                                        break;
                                    }
                                }
                            }
                            if (flag) {
                                this.touchBuildDrag_ = true;
                                this.touchDragCamera_ = false;
                            }
                        }
                    }
                    break;

                case 1:
                    if ((this.touchCameraPoint_.Size() > 0) && this.touchDragCamera_) {
                        int[] numArray4 = this.touchCameraPoint_.FirstElement();
                        this.touchCameraSpeed_.Set((float)(((int)num3) - numArray4[0]), 0f, (float)(((int)num4) - numArray4[1]));
                        this.touchCameraDecimal_.Set(0f, 0f, 0f);
                    }
                    this.touchDragCamera_ = false;
                    if (this.isPinch_) {
                        this.isPinch_ = false;
                    }
                    break;

                case 5:
                    if (this.touchCameraPoint_.Size() == 0) {
                        if (this.state_ == 0) {
                            if (this.focus_ != null) {
                                if (this.trackingFocus_) {
                                    int num5 = (this.camX_ + ((e.x * 100) / this.scale_));
                                    int num6 = (this.camY_ + (((e.y - VIEW_Y) * 100) / this.scale_));
                                    int num7 = KEYID_BUILDING_INFO_BUTTON;
                                    int num8 = 0x26;
                                    if (BririlinMath.CheckHitPointRect(num5, num6, ((int)this.focus_.x_) - (num7 / 2), (int)(this.focus_.y_ - num8 - this.focus_.GetHeight()), num7, num8)) {
                                        this.canvas_.KeyClick(0x100000);
                                    }
                                } else {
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
                        if (this.touchBuildDrag_) {
                            this.canvas_.KeyClick(0x100000);
                            MapChip mc = this.GetCursorChip(true);
                            if (((this.state_ == 1) || (this.state_ == 7)) && (mc != null)) {
                                surface.TouchEffect effect2 = this.view_.AddEffect(surface.TouchEffect.ID_MAPCHIP, 0, 0, -1, null);
                                effect2.arg_ = new int[] { mc.xi_, mc.yi_, this.buildNo_, mc.floor_, this.buildDir_, mc.GetModel(false).height_ };
                            }
                        } else if ((this.state_ == 3) || (this.state_ == 8)) {
                            int num11 = (this.camX_ + ((e.x * 100) / this.scale_));
                            int num12 = (this.camY_ + (((e.y - VIEW_Y) * 100) / this.scale_));
                            MapChip chip4 = this.GetChip(num11, num12, true);
                            if (chip4 != null) {
                                apdat_.save_.ints[1] = this.camX_ + (this.GetGameWidth() / 2);
                                apdat_.save_.ints[2] = this.camY_ + (this.GetGameHeight() / 2);
                                this.StartCatch2(chip4);
                            }
                        } else if (this.state_ == 5) {
                            int num13 = (this.camX_ + ((e.x * 100) / this.scale_));
                            int num14 = (this.camY_ + (((e.y - VIEW_Y) * 100) / this.scale_));
                            MapChip chip5 = this.GetChip(num13, num14, false);
                            if (chip5 != null) {
                                Map map2 = chip5.map_;
                                int modelId = chip5.GetModelId(false);
                                if (map2.IsExpandableArea(chip5.expandableAreaId_, chip5.floor_) && (map2.GetFloorState(chip5.floor_) != 0)) {
                                    ext.util.Rect rect;
                                    if ((this.expandMode_ == 0) && modelId.IsAny(new int[] { apdat_.hideChip_, 0x36 })) {
                                        Platform platform = map2.LookUpPlatformInExpandableRect(chip5);
                                        if (platform != null) {
                                            ext.util.Rect rect2 = platform.GetExpandableRect(chip5.xi_, chip5.yi_);
                                            rect = new ext.util.Rect((rect2.x + rect2.width) - 1, (rect2.y + rect2.height) - 1, rect2.width, rect2.height);
                                            int[] areaCenter = map2.GetAreaCenter(platform.floor_, rect);
                                            Push(SubForm.CreateCameraMove(areaCenter[0], areaCenter[1], null));
                                            this.dialog_ = MakeExpandPlatformDialog(platform, chip5);
                                            Push(this.dialog_);
                                        } else {
                                            ExpandableArea area = map2.LookUpFloorAreaInExpandableRect(chip5);
                                            if (area != null) {
                                                ext.util.Rect rect3 = area.GetExpandableRect(chip5.xi_, chip5.yi_);
                                                rect = new ext.util.Rect((rect3.x + rect3.width) - 1, (rect3.y + rect3.height) - 1, rect3.width, rect3.height);
                                                int[] numArray6 = map2.GetAreaCenter(area.floor_, rect);
                                                Push(SubForm.CreateCameraMove(numArray6[0], numArray6[1], null));
                                                this.dialog_ = MakeExpandFloorAreaDialog(area, chip5);
                                                Push(this.dialog_);
                                            }
                                        }
                                    }
                                    else if ((this.expandMode_ == 1) && (modelId == apdat_.expandableChip_)) {
                                        apdat_.save_.ints[1] = this.camX_ + (this.GetGameWidth() / 2);
                                        apdat_.save_.ints[2] = this.camY_ + (this.GetGameHeight() / 2);
                                        Area area3 = map2.SearchExpandableArea(chip5.expandableAreaId_, chip5.floor_);
                                        int[] numArray7 = map2.GetAreaCenter(area3.floor_, area3.rect_);
                                        Push(SubForm.CreateCameraMove(numArray7[0], numArray7[1], null));
                                        Push(SubForm.CreateExpand(chip5));
                                    }
                                }
                            }
                        }
                        this.touchCursorRevision_ = true;
                    }
                    break;

                case 8:
                    if (Input.touchCount < 2) {
                        if (this.buildLock_ && (Math.Abs((int)(this.buildDownX_ - e.x)) < 4) && (Math.Abs((int)(this.buildDownY_ - e.y)) < 4)) {
                            break;
                        }
                        this.buildLock_ = false;
                        if (this.touchDragCamera_) {
                            if (this.touchCursorRevision_) {
                                this.SetCursor(this.camX_ + (this.GetGameWidth() / 2), this.camY_ + (this.GetGameHeight() / 2));
                                this.touchCursorRevision_ = false;
                            }
                            if (((num3 * num3) + (num4 * num4)) > 625f) {
                                this.touchSkip_ = true;
                            }
                            this.cursorHideWait_ = 0;
                            if (((((this.state_ == 1) || (this.state_ == 2)) || (this.state_ == 3)) || (this.state_ == 5)) || ((this.state_ == 7) || (this.state_ == 8))) {
                                this.SetCursor(apdat_.save_.ints[1] - ((int)num3), apdat_.save_.ints[2] - ((int)num4));
                            }
                            else {
                                this.SetCameraPosition(this.camX_ - ((int)num3), this.camY_ - ((int)num4));
                            }
                        }
                        if (this.touchBuildDrag_) {
                            apdat_.save_.ints[1] = x;
                            apdat_.save_.ints[2] = y;
                            this.touchCursorRevision_ = true;
                            this.UpdateStaticRender();
                        }
                        if (((this.state_ == 1) || (this.state_ == 2)) || ((this.state_ == 3) || (this.state_ == 5))) {
                            this.cursorHideWait_ = 40;
                        } else if ((this.state_ == 7) || (this.state_ == 8)) {
                            this.cursorHideWait_ = 40;
                        }
                        point = null;
                        if (this.touchCameraPoint_.Size() < 5) {
                            point = new int[] { (int)num3, (int)num4 };
                        } else {
                            point = this.touchCameraPoint_.LastElement();
                            point[0] = (int)num3;
                            point[1] = (int)num4;
                            this.touchCameraPoint_.RemoveElementAt(this.touchCameraPoint_.Size() - 1);
                        }
                        this.touchCameraPoint_.InsertElementAt(point, 0);
                    }
                    break;

                case 12:
                    this.touchBuildDrag_ = false;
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

        public void SetCameraPosition(int x, int y) {
            Map map = apdat_.maps_[0];
            int num = map.viewX_ + map.viewW_;
            int num2 = map.viewY_ + map.viewH_;
            this.camX_ = AppData.Clamp(x, map.viewX_, num - this.GetGameWidth());
            this.camY_ = AppData.ClampMin(y, map.viewY_);
            this.camY_ = AppData.ClampMax(this.camY_, num2 - this.GetGameHeight());
            apdat_.save_.ints[1] = this.camX_ + (this.GetGameWidth() / 2);
            apdat_.save_.ints[2] = this.camY_ + (this.GetGameHeight() / 2);
            this.UpdateStaticRender();
        }

        private int[] GetScaleRange() {
            this.getScaleRange_tmp[0] = this.GetScaleMin();
            this.getScaleRange_tmp[1] = this.GetScaleMax();
            return this.getScaleRange_tmp;
        }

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

        private int GetScaleMin() {
            if (view_.GetGameWidth() > BUILDING_INFO_FRAME_LENGTH) {
                if (apdat_.map_ == null) {
                    return 0x4b;
                }
                return apdat_.map_.GetMapData().pinchScaleMin_;
            }
            if (Config.UNITY_EDITOR) {
                return MINI_MENU_W;
            }
            if (apdat_.map_ == null) {
                return MINI_MENU_W;
            }
            return apdat_.map_.GetMapData().pinchScaleMin_;
        }

        private int GetScaleMax() {
            return 200;
        }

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

        internal Human GetHuman(int x, int y, int px, int py) {
            int num = 0x10 + px;
            int num2 = 0x1c + py;
            Human human = null;
            int num3 = 0x7fffffff;
            Map map = apdat_.maps_[0];
            foreach (Human human2 in map.allHumans_) {
                int num4 = ((int)human2.x_) - (num / 2);
                int num5 = ((int)human2.y_) - human2.GetHeight() - num2;
                bool flag = ((((num4 < x) && (x < (num4 + num))) && (num5 < y)) && (y < (num5 + num2))) ? true : false;
                if (flag && human2.Visible()) {
                    int num6 = (int)(human2.x_ - x);
                    int num7 = (int)((human2.y_ - 15f) - y);
                    int num8 = (num6 * num6) + (num7 * num7);
                    if (num8 < num3) {
                        human = human2;
                        num3 = num8;
                    }
                }
            }
            return human;
        }

        private int[] GetCurCellLocation() {
            int[] numArray = this.GetCellLocation(apdat_.save_.ints[1], apdat_.save_.ints[2]);
            this.getCurCellLocation_tmp[0] = numArray[0];
            this.getCurCellLocation_tmp[1] = numArray[1];
            return this.getCurCellLocation_tmp;
        }

        private int[] GetCellLocation(int x, int y) {
            Map map = apdat_.maps_[0];
            int[] numArray = apdat_.GetCellLocation(x, y - Map.GetFloorHeight(0));
            int num = numArray[0];
            int num2 = numArray[1];
            bool found = false;
            for (int i = map.floor_.Length - 1; (i >= 0) && !found; i--) {
                numArray = apdat_.GetCellLocation(x, y - Map.GetFloorHeight(i));
                num = numArray[0];
                num2 = numArray[1];
                for (int j = 0; j < CHECK.Length; j++) {
                    int num4 = num + CHECK[j][0];
                    int num5 = num2 + CHECK[j][1];
                    if (map.CheckLot(i, num4, num5)) {
                        numArray = apdat_.GetCellLocation(x, y);
                        if ((numArray[0] != num) || (numArray[1] != num2)) {
                            num = numArray[0];
                            num2 = numArray[1];
                            found = true;
                            break;
                        }
                    }
                }
            }
            this.getCellLocation_tmp[0] = num;
            this.getCellLocation_tmp[1] = num2;
            return this.getCellLocation_tmp;
        }

        public bool BuildMode(int no) {
            ChipModel model = apdat_.chipModels_[no];
            this.buildNo_ = no;
            this.buildRoadStartFloor_ = -1;
            this.buildRoadStartX_ = -1;
            this.buildRoadStartY_ = -1;
            if (model.type_ == 9) {
                this.ChangeState(2);
                string text1 = MyFormBase.LT("どこから<0>を敷きますか?", model.name_);
                PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 0x1c, text1, true, string.Empty, new object[0]);
            } else {
                this.ChangeState(1);
            }
            this.buildBlinkWait_ = 0;
            this.focus_ = null;
            this.trackingFocus_ = false;
            this.catchHuman_ = null;
            this.buildTouchFrame_ = 0;
            this.isBuildTrack_ = false;
            this.buildDir_ = 2;
            if (model.Check(0x2000)) {
                Seb seb = apdat_.resChip_.seb[model.seb_];
                if (seb.GetMaxFrame() < 4) {
                    this.buildDir_ = 0;
                }
            }
            return true;
        }

        public bool DestructMode() {
            this.ChangeState(3);
            this.focus_ = null;
            this.trackingFocus_ = false;
            this.catchHuman_ = null;
            return true;
        }
    }
}
