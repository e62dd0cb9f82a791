/*
 * Renders the main game screen for this partial form class each frame and chooses the day-phase
 * tint and background music. Draw registers the view touch area, refreshes VIEW_W and VIEW_H,
 * clamps the zoom scale and then calls _draw. _draw paints the offscreen map image first and then
 * layers each overlay in a fixed order, so later calls cover earlier ones. After drawing, Draw
 * registers the touches that were queued in touchQueue_. Most overlays depend on shared state such
 * as state_, IsTopForm and loopCounter_, and the floor-button layout is tied to the VIP button
 * through GetFloorButtonScale.
 */
namespace form {
    using System;
    using kairo.common.cfg;
    using kairo.unity.form;
    using kairo.unity.graph;
    using kairo.unity.graphics;
    using kairo.unity.surface;
    using kairo.unity.ui;
    using kairo.unity.util;
    using main;
    using java;
    using game;
    using java.util;
    using data;
    using ext.util;
    using surface;
using Object = System.Object;

    public partial class GameForm : MyFormBase {
        /// <summary>
        /// Blends each entry of timeZoneColors_ between the four RGB rows (0 to 3) of its
        /// TIME_ZONE_COLORS table. ints[13] holds the seconds of the day, as DrawTopBar's hour
        /// arithmetic shows. Each easing zone subtracts its start hour (6, 7, 16 or 19) and eases
        /// over a 3600-second span. For example, 6:30 gives 23400 - 21600 = 1800, halfway from row
        /// 3 to row 0.
        /// </summary>
        private void UpdateTimeZoneColor() {
            // Starts at full strength, so time zone 5, which never assigns lightAlpha_, keeps it
            // at 255.
            lightAlpha_ = 255;
            int timeZone = apdat_.GetTimeZone();
            for (int i = 0; i < timeZoneColors_.Length; i++) {
                int[][] table = TIME_ZONE_COLORS[i];
                if (timeZone == 0) {
                    int sec = apdat_.save_.ints[13];
                    sec -= (6*3600);
                    int r = Graph.Easing(table[3][0],table[0][0],3600,sec,0);
                    int g = Graph.Easing(table[3][1],table[0][1],3600,sec,0);
                    int b = Graph.Easing(table[3][2],table[0][2],3600,sec,0);
                    timeZoneColors_[i] = Color(r,g,b);
                    // Fades the light from 255 down to 0 across the hour starting at 6:00. Zone 4
                    // reverses this fade from 19:00.
                    lightAlpha_ = Graph.Easing(255, 0, 3600, sec, 0);
                } else if (timeZone == 1) {
                    int sec = apdat_.save_.ints[13];
                    sec -= (7*3600);
                    int r = Graph.Easing(table[0][0],table[1][0],3600,sec,0);
                    int g = Graph.Easing(table[0][1],table[1][1],3600,sec,0);
                    int b = Graph.Easing(table[0][2],table[1][2],3600,sec,0);
                    timeZoneColors_[i] = Color(r,g,b);
                    lightAlpha_ = 0;
                } else if (timeZone == 2) {
                    // Zones 2 and 5 are static and use rows 1 and 3 directly with no easing.
                    timeZoneColors_[i] = Color(table[1][0],table[1][1],table[1][2]);
                    lightAlpha_ = 0;
                } else if (timeZone == 3) {
                    int sec = apdat_.save_.ints[13];
                    sec -= (16*3600);
                    int r = Graph.Easing(table[1][0],table[2][0],3600,sec,0);
                    int g = Graph.Easing(table[1][1],table[2][1],3600,sec,0);
                    int b = Graph.Easing(table[1][2],table[2][2],3600,sec,0);
                    timeZoneColors_[i] = Color(r,g,b);
                    lightAlpha_ = 0;
                } else if (timeZone == 4) {
                    int sec = apdat_.save_.ints[13];
                    sec -= (19*3600);
                    int r = Graph.Easing(table[2][0],table[3][0],3600,sec,0);
                    int g = Graph.Easing(table[2][1],table[3][1],3600,sec,0);
                    int b = Graph.Easing(table[2][2],table[3][2],3600,sec,0);
                    timeZoneColors_[i] = Color(r,g,b);
                    lightAlpha_ = Graph.Easing(0, 255, 3600, sec, 0);
                } else if (timeZone == 5) {
                    timeZoneColors_[i] = Color(table[3][0],table[3][1],table[3][2]);
                }
            }
        }
        
        /// <summary>
        /// Reports whether the tint is still changing. Setting ints[3] to 1 turns this off. Each
        /// hour limit matches the start hour that UpdateTimeZoneColor subtracts for that zone, so
        /// the result is true only during the hour being eased. For example, zone 3 is true at
        /// 16:xx and false from 17:00 on.
        /// </summary>
        public Boolean IsBackColorChangeTimeZone() {
            if (apdat_.save_.ints[3] == 1) {
                return false;
            }
            int timeZone = apdat_.GetTimeZone();
            if (timeZone == 0) {
                return (apdat_.GetHour() > 5);
            } else if (timeZone == 1) {
                return (apdat_.GetHour() < 8);
            } else if (timeZone == 2) {
                return false;
            } else if (timeZone == 3) {
                return (apdat_.GetHour() < 17);
            } else if (timeZone == 4) {
                return (apdat_.GetHour() < 20);
            } else if (timeZone == 5) {
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Fever has priority over season. Seasons 0 and 1 share track 3, and every other season
        /// uses track 2.
        /// </summary>
        public void PlayBgm() {
            if (apdat_.game_.IsFever()) {
                apdat_.PlayBgm(1);
            } else if (apdat_.GetSeason() == 0 || apdat_.GetSeason() == 1) {
                apdat_.PlayBgm(3);
            } else {
                apdat_.PlayBgm(2);
            }
        }
        
        /// <summary>
        /// Returns a percentage that callers apply as value * scale / 100. With sysSave ints[29] at
        /// 0, a 14-pixel row becomes 14 * 150 / 100 = 21.
        /// </summary>
        private int GetFloorButtonScale() {
            if (apdat_.sysSave_.ints[29] == 0) {
                return 150;
            }
            return 100;
        }
        
        public override void Draw(kairo.unity.ui.Graphics g) {
            base.Draw(g);
            // On the first touch of id 19, the touch area grows to a 2000x2000 square, so a drag
            // that started on the map keeps tracking outside the view. Otherwise only the view
            // rectangle is registered, using the VIEW_W and VIEW_H from the previous call, because
            // they are refreshed just below.
            if (view_.CheckFirstTouch(19)) {
                GameView.AddTouch(g, 19, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
            } else {
                GameView.AddTouch(g, 19, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Drag(1, 1));
            }
            VIEW_W = view_.GetGameWidth()-VIEW_X;
            VIEW_H = view_.GetGameHeight()-VIEW_Y;
            // errFunc_ and errLine_ locate a failure inside _draw. errFunc_ returns to -1 only
            // when drawing finishes without an exception.
            errFunc_ = 2;
            errLine_ = 0;
            // The upper limit is 40 above GetScaleMax. SetScale runs only when clamping actually
            // changed the value.
            int localScale = AppData.Clamp(scale_, GetScaleMin(), GetScaleMax()+40);
            if (localScale != scale_) {
                SetScale(localScale);
            }
            try {
                this._draw(g);
            } catch (Exception e) {
                // In debug builds, logs the last recorded errLine_ before rethrowing the exception
                // to the caller.
                if (Config.DEBUG) {
                    Log.Info("errLine = "+errLine_);
                }
                throw e;
            }
            // Each queued entry is an eight-element array: a Graphics (null means use g), touch
            // id, x, y, width, height, parameter and TouchOption. These are registered after _draw
            // so they sit on top of everything drawn this frame. The queue is then emptied so
            // nothing is registered twice.
            foreach (Object[] touchParam in touchQueue_) {
                GameView.AddTouch(touchParam[0] == null ? g : (Graphics)touchParam[0],
                    (int)touchParam[1],
                    (int)touchParam[2],
                    (int)touchParam[3],
                    (int)touchParam[4],
                    (int)touchParam[5],
                    (int)touchParam[6],
                    (TouchOption)touchParam[7]);
            }
            touchQueue_.Clear();
            Shortcut.RegisterTouches();
            g.SetOrigin(0, 0);
            errFunc_ = -1;
        }
        
        /// <summary>
        /// Order is the layering: the offscreen map is drawn first as the background, the delegates
        /// in drawMethods_ come after the built-in overlays, and debug info is drawn last so it is
        /// never covered.
        /// </summary>
        private void _draw(Graphics g) {
            g.BeginGLRender(true);
            this.DrawOffscreen(g);
            this.DrawTopBar(g);
            this.DrawVisibleFloorButtons(g);
            this.DrawMailIcon(g);
            this.DrawMiniMenu(g);
            this.DrawBuildModeButtons(g);
            this.DrawTutorialFrame(g);
            this.DrawPopup(g);
            this.DrawMissionFrame(g);
            this.DrawCustomerLevelUp(g);
            this.DrawFareUpPopup(g);
            this.DrawFeverGauge(g);
            this.DrawFeverButton(g);
            this.DrawFeverMeter(g);
            this.DrawVipButton(g);
            this.DrawFrontCutButton(g);
            this.DrawBuildingInfo(g);
            this.DrawParticles(g);
            this.DrawCaptureButton(g);
            foreach(DrawMethod drawMethod in drawMethods_) {
                drawMethod(g);
            }
            this.DrawDebugInfo(g);
            g.EndGLRender(false);
        }
        
        /// <summary>
        /// Stretches a region of the prerendered map image to the game size at VIEW_X, VIEW_Y. The
        /// image's dimensions come from GetLayoutMethod.
        /// </summary>
        private void DrawOffscreen(Graphics g) {
            g.DrawScaledImage(offscreen_.Image,
                VIEW_X,VIEW_Y,VIEW_W,VIEW_H,
                VIEW_X,VIEW_Y,
                GetGameWidth(), GetGameHeight());
        }
        
        private void DrawTopBar(Graphics g) {
            // A form stacked above this one pushes the bar up by 20 pixels. The matching PopOrigin
            // at the end tests the same condition.
            if (!apdat_.IsTopForm(this)) {
                g.PushOrigin(0, -20, false);
            }
            apdat_.DrawSebScale(g, VIEW_W, 0, apdat_.resCom_.seb[5], 0, 128, 50);
            int timeSec = apdat_.save_.ints[13];
            int hour = timeSec / 60 / 60;
            int minute = timeSec / 60 % 60;
            Matrix wheelMatrix = new Matrix();
            // The minute hand turns 6 degrees per minute. The hour hand below turns half a degree
            // per minute of the day, modulo the dial. For example, 3:30 gives 180 degrees and 210
            // * 6 / 12 = 105 degrees. Both hands pivot at (1.5, 9).
            wheelMatrix.SetRotate(minute*6, 1.5f, 9f);
            g.PushMatrix(wheelMatrix);
            apdat_.DrawSebScale(g, VIEW_W - 114, 10, apdat_.resCom_.seb[57], 0, 50);
            g.PopMatrix();
            wheelMatrix.SetRotate(((hour*60)+minute)*6 / 12, 1.5f, 9f);
            g.PushMatrix(wheelMatrix);
            apdat_.DrawSebScale(g, VIEW_W - 114, 10, apdat_.resCom_.seb[57], 1, 50);
            g.PopMatrix();
            apdat_.DrawNumImage(g, hour+":"+StringUtil.FormatString(""+minute, 2, '0'), 23, VIEW_W - 76, 1, 4, false, 50);
            apdat_.DrawNumImage(g, LT("<0>人", apdat_.map_.TotalCustomers()), 143, VIEW_W - 74, 11, 4, false, 50);
            // The year and ints[10] are stored zero-based, so both are shown plus 1.
            apdat_.DrawNumImage(g, (apdat_.GetYear()+1), 22, VIEW_W - 50, 4, 4, false, 50);
            apdat_.DrawNumImage(g, (apdat_.save_.ints[10]+1), 22, VIEW_W - 23, 4, 4, false, 50);
            apdat_.DrawSebScale(g, VIEW_W - 1 - 15, 2, apdat_.resCom_.seb[120], apdat_.save_.ints[9], 50);
            long money = apdat_.GetMoney();
            // A negative balance moves the number 121 pixels from the right edge instead of 6. The
            // width returned by DrawNumImage then places the currency icon just left of the
            // digits.
            int offsetX = (money>=0 ? 6 : 55+55+11);
            int digit = apdat_.DrawNumImage(g, (Jp()?YEN("万", money):YEN("万", money)), offsetX, VIEW_W - 1, 22, 4, true, 50);
            apdat_.DrawSebScale(g, VIEW_W - 3 - digit - 11, 22, apdat_.resCom_.seb[21], 0, 11, 11);
            apdat_.DrawNumImage(g, Comma(apdat_.GetPoint()), 6, VIEW_W - 51, 37, 4, false, 50);
            apdat_.DrawNumImage(g, Comma(apdat_.sysSave_.ints[16]), 6, VIEW_W - 1, 37, 4, false, 50);
            if (!apdat_.IsTopForm(this)) {
                g.PopOrigin();
            }
        }
        
        /// <summary>
        /// Lists toggles from the highest floor index down. Only floors whose state is 2 get a row,
        /// and each row advances y by 14 scaled, which is 21 at scale 150. With three such floors
        /// the closing line and button 2 land at y = 93 + 63 = 156.
        /// </summary>
        private void DrawVisibleFloorButtons(Graphics g) {
            if (state_ == STATE_CAPTURE) {
                return;
            }
            Map map = apdat_.map_;
            int floorNum = map.floor_.Length;
            int scale = GetFloorButtonScale();
            int y = 93;
            int step = 14 * scale / 100;
            for (int i = floorNum-1; i >= 0; i--) {
                if (map.GetFloorState(i) == 2) {
                    DrawVisibleFloorToggleButton(g, i, VIEW_W, y);
                    y += step;
                }
            }
            apdat_.resGame_.DrawSebScaleLine(g, VIEW_W, y, 12, 7, 1, scale);
            GameView.AddButton(g, 2, VIEW_W - 25, y, 25, 14, 9, 12, 7, 0, -1, new int[] { 20, 0, 0, 10 });
        }
        
        private void DrawVisibleFloorToggleButton(Graphics g, int floor, int x, int y) {
            Map map = apdat_.map_;
            MapData mapData = apdat_.mapList_[map.dataId_];
            // The sprite frame is offset by the map's bottom floor plus 2. The checked flag picks
            // between the two variants of that frame.
            int state = mapData.bottomFloor_+floor+2;
            int scale = GetFloorButtonScale();
            Boolean checked_ = visibleFloor_[floor];
            apdat_.resGame_.DrawSebScaleLine(g, x, y, 12, state, (checked_ ? 1 : 0), scale);
            if (state_ == STATE_EXPAND) {
                int w = (checked_ ? 25 : 18);
                w = w * scale / 100;
                int bw = 28 * scale / 100;
                // The badge sits left of a toggle that is 25 pixels wide when checked or 18 when
                // not, before scaling. (loopCounter_ / 10) % 2 alternates 0 and 1 every ten
                // frames, making the badge bob by one pixel.
                int bx = x - w - bw + 4 + (loopCounter_/10)%2;
                int by = y;
                apdat_.resGame_.DrawSebScale(g, bx, by, 57, 0, scale);
                int offsetX = -9 * scale / 100;
                int offsetY = 2 * scale / 100;
                // expandMode_ 0 shows expandable areas and 1 shows addable areas. Any other mode
                // draws the badge with no number.
                if (expandMode_ == 0) {
                    apdat_.DrawNumImage(g, map.GetExpandableAreaNum(floor), 26, bx + bw + offsetX, by + offsetY, 4, false, scale);
                } else if (expandMode_ == 1) {
                    apdat_.DrawNumImage(g, map.GetAddableAreaNum(floor), 26, bx + bw + offsetX, by + offsetY, 4, false, scale);
                }
            }
            TutorialManager tutorialManager = TutorialManager.GetInstance();
            // A tutorial that targets type 3 draws an animated pointer beside each floor toggle.
            if (tutorialManager.IsTutoring() && (tutorialManager.GetTargetType() == 3)) {
                int offsetX = -33 * scale / 100;
                int offsetY = 7 * scale / 100;
                apdat_.resCom_.DrawSebScale(g, x + offsetX, y + offsetY, 4, loopCounter_, scale);
            }
            // The parameter packs 23 in the upper 16 bits and the floor index in the lower bits.
            // For example, floor 2 gives 1507328 + 2 = 1507330.
            GameView.AddTouch(g, 3, x-30 * scale / 100, y, 30 * scale / 100, 14 * scale / 100, (23 << 16) | floor);
        }
        
        private void DrawBuildModeButtons(Graphics g) {
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            // Shown only on the top form in the four build-related states.
            if (state_ != STATE_BUILD && state_ != STATE_BUILD_ROAD && state_ != STATE_REPLACE && state_ != STATE_DESTRUCT) {
                return;
            }
            g.PushOrigin(0, 0, false);
            Seb seb = apdat_.resGame2_.seb[2];
            int frame = seb.GetMaxFrame();
            int[] w = new int[seb.GetMaxFrame()];
            int[] h = new int[seb.GetMaxFrame()];
            for (int n = 0; n < frame; n++) {
                // Each frame's size is taken from sprite entries 4 and 5, halved. The widths are
                // summed to centre the row. For example, three 40-pixel buttons in a 320-wide view
                // start at (320 - 120) / 2 = 100.
                w[n] = seb.GetSprite(n, 0)[4] / 2;
                h[n] = seb.GetSprite(n, 0)[5] / 2;
            }
            int maxWidth = 0;
            for (int n = 0; n < frame; n++) {
                maxWidth += w[n];
            }
            int left = (VIEW_W - maxWidth) / 2;
            int y = VIEW_H - h[0] - 25;
            int[][] buttonFunc = {
                new int[] {0, 2},
                new int[] {1, 1},
                new int[] { 2, 20 },
            };
            ChipModel currentChipModel = apdat_.chipModels_[buildNo_];
            // Frame n maps to row n of buttonFunc, which gives the shortcut type and its
            // parameter. The buttons are placed left to right using each frame's width.
            for (int n = 0; n < frame; n++) {
                int width = w[n];
                int height = h[n];
                int type = buttonFunc[n][0];
                Shortcut.AddShortcut(g, (Shortcut.Type)type, left, y, buttonFunc[n][1], false, null);
                left += width;
            }
            g.PopOrigin();
        }
        
        private void DrawPopup(Graphics g) {
            if (state_ == STATE_CAPTURE) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            // Popups stack upward from this baseline. The building-info offset moves it, and an
            // active mission lifts it by 32, which is the mission frame's height. Road building
            // overrides both adjustments with a fixed VIEW_H - 65.
            int popupY = VIEW_H;
            if (this.IsBuildingInfoShow()) {
                popupY += GetBuildingInfoOffsetY();
            }
            if (state_ == STATE_MAIN && MissionManager.GetInstance().IsChallenging()) {
                popupY -= 32;
            }
            if (state_ == STATE_BUILD_ROAD) {
                popupY = VIEW_H - 65;
            }
            PopupSystem.GetInstance().Draw(g, popupY);
        }
        
        public void DrawMissionFrame(Graphics g) {
            if (state_ != STATE_MAIN) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            MissionManager missionManager = MissionManager.GetInstance();
            if (!missionManager.IsChallenging()) {
                return;
            }
            int gameGrahicOffsetX = 8;
            // The frame occupies the bottom 32 pixels and follows the building-info offset in the
            // same way as DrawPopup. This keeps popups sitting just above it.
            int gameGrahicOffsetY = view_.GetGameHeight()-32;
            if (this.IsBuildingInfoShow()) {
                gameGrahicOffsetY += GetBuildingInfoOffsetY();
            }
            apdat_.resCom_.DrawSeb(g, gameGrahicOffsetX, gameGrahicOffsetY, 131);
            g.PushFont(10);
            missionManager.DrawProgressGauge(g, gameGrahicOffsetX + 15, gameGrahicOffsetY + 4);
            // DrawNumImage returns the width of the drawn date, which places the next sprite one
            // pixel after it.
            int dateWidth = apdat_.DrawNumImage(g, apdat_.GetRealMonth()+"/"+apdat_.GetRealDay(), 133, gameGrahicOffsetX+5, gameGrahicOffsetY+1, 1, false, 100);
            apdat_.resCom_.DrawSeb(g, gameGrahicOffsetX+5+dateWidth+1, gameGrahicOffsetY+1, 132);
            g.SetColor(AppData.ColorWhite);
            g.DrawString(missionManager.MakeTodayMissionTermText(), gameGrahicOffsetX + 113, gameGrahicOffsetY + 18, 2);
            g.PopFont();
            apdat_.resCom_.DrawSeb(g, gameGrahicOffsetX + 222, gameGrahicOffsetY - 3, 134);
            // Registers a touch (button id 0) at the corner sprite drawn just above it.
            GameView.AddButton(g, 0, gameGrahicOffsetX + 222, gameGrahicOffsetY - 3, 7, 7, 3, 134, 0, 0, -1, null);
        }
        
        private void DrawTutorialFrame(Graphics g) {
            if (state_ != STATE_MAIN) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            TutorialManager tutorialManager = TutorialManager.GetInstance();
            if (!tutorialManager.IsTutoring()) {
                return;
            }
            int x = 10;
            int y = view_.GetGameHeight()-56;
            // Without an active mission, one popup is not counted, with a floor of zero. For
            // example, three popups give two, so y = height - 56 - 48.
            int popupNum = PopupSystem.GetInstance().GetPopupsNum();
            if (!MissionManager.GetInstance().IsChallenging()) {
                popupNum = AppData.ClampMin(popupNum-1, 0);
            }
            if (this.IsBuildingInfoShow()) {
                y += GetBuildingInfoOffsetY();
            }
            y -= (popupNum * 24);
            tutorialManager.Draw(g, x, y);
        }
        
        private void DrawCustomerLevelUp(Graphics g) {
            if (state_ != STATE_MAIN) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            apdat_.DrawCustomerLevelUpPopup(g);
        }
        
        private void DrawFareUpPopup(Graphics g) {
            if (state_ != STATE_MAIN) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            apdat_.DrawFareUpPopup(g);
        }

        public void DrawFeverGauge(Graphics g) {
            if (state_ == STATE_CAPTURE) {
                return;
            }
            int gameGrahicOffsetX = view_.GetGameWidth();
            int gameGrahicOffsetY = 50;
            apdat_.game_.DrawFeverGauge(g, gameGrahicOffsetX, gameGrahicOffsetY);
        }
        
        public void DrawFeverButton(Graphics g) {
            if (state_ == STATE_CAPTURE) {
                return;
            }
            // The button sits 51 pixels in from the right edge. During the fever time zone it bobs
            // by one pixel every ten frames, the same as the expand badge.
            int gameGrahicOffsetX = view_.GetGameWidth() - 58 + 7;
            int gameGrahicOffsetY = 50 + 10;
            if (apdat_.game_.IsFeverTimeZone()) {
                gameGrahicOffsetY += (loopCounter_/10)%2;
            }
            apdat_.game_.DrawFeverButton(g, gameGrahicOffsetX, gameGrahicOffsetY);
        }
        
        public void DrawFeverMeter(Graphics g) {
            if (state_ != STATE_MAIN) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            // Centres a 100-pixel-wide meter horizontally.
            int gameGrahicOffsetX = (view_.GetGameWidth() - 100)/2;
            int gameGrahicOffsetY = 55;
            apdat_.game_.DrawFeverMeter(g, gameGrahicOffsetX, gameGrahicOffsetY);
        }
        
        public void DrawParticles(Graphics g) {
            if (state_ != STATE_MAIN) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            ParticleSystem.GetInstance().Draw(g);
        }
        
        public void DrawCaptureButton(Graphics g) {
            // Hidden once captured_ is set, so the shutter button shows only until a capture has
            // been taken in capture state.
            if (captured_) {
                return;
            }
            if (state_ != STATE_CAPTURE) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            int offsetX = (view_.GetGameWidth() - 94) / 2;
            int offsetY = view_.GetGameHeight() - 24 - 2;
            SubForm.DrawButton(g, "撮影", offsetX, offsetY, 94, 5, 65536 + 20, TouchOption.Create().Margin(10, 10, 10, 10));
        }
        
        private void DrawVipButton(Graphics g) {
            if (state_ != STATE_MAIN) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            Map map = apdat_.map_;
            Human human = map.SearchVip();
            if (human == null) {
                return;
            }
            int floorNum = map.floor_.Length;
            int scale = GetFloorButtonScale();
            int step = 14 * scale / 100;
            // Uses the total floor count rather than only visible floors, so the button stays put
            // when floors are toggled. For example, four floors at scale 150 give 93 + 21 * 5 + 5
            // = 203.
            int offsetY = 93 + step * (floorNum + 1) + 5;
            apdat_.resGame_.DrawSebAnchor(g, VIEW_W, offsetY, 68, 4);
            // The character is drawn 28 pixels below the button top. Clipping to a 40x23 box shows
            // only its upper part inside the frame.
            g.ClipRect(VIEW_W-15-25, offsetY, 40, 23, true);
            apdat_.DrawHuman(g, VIEW_W - 9, offsetY+28, 2, 0, human.GetCharacter(), 100, -1);
            g.PopClip();
            GameView.AddButton(g, 3, VIEW_W-40, offsetY, 40, 26, 9, 68, 0, 0, -1, new int[]
            {
                                       10, 0, 0, 10
                                   });
        }
        
        private void DrawFrontCutButton(Graphics g) {
            if (state_ != STATE_BUILD && state_ != STATE_BUILD_ROAD && state_ != STATE_REPLACE && state_ != STATE_DESTRUCT) {
                return;
            }
            if (!apdat_.IsTopForm(this)) {
                return;
            }
            // Frame 1 marks front-cut mode as on. Button id 4 covers the 32x32 sprite at the
            // top-left corner.
            int frame = (isFrontCut_ ? 1 : 0);
            g.PushOrigin(0, 0, false);
            apdat_.resGame2_.DrawSeb(g, 2, 2, 69, frame);
            GameView.AddButton(g, 4, 2, 2, 32, 32, 19, 69, frame, 0, -1, null);
            g.PopOrigin();
        }
        
        /* Pinch */
        
        private void DrawPinchScaleForDebug(Graphics g) {
            if (formMan_.IsPause()) {
                return;
            }
            if (GamePad.GetInstance().hide_) {
                return;
            }
            if (!Config.DEBUG) {
                return;
            }
            // Shows the scale while a pinch is flagged, and otherwise only until pinchScaleFrame_
            // reaches 40. isPinch_ is cleared on every draw, so the pinch handler must set it
            // again each frame.
            if (!isPinch_ && pinchScaleFrame_ >= 40) {
                return;
            }
            isPinch_ = false;
            g.ClearClip();
            // Draws a half-transparent black box behind the percentage label.
            g.SetRenderMode(1, 128, 128);
            g.SetColor(0, 0, 0);
            g.FillRect(0, 14, 25, 14);
            g.SetRenderMode();
            g.SetColor(255, 255, 255);
            g.DrawString(scale_+"%", 25, 15, 4);
        }
        
        private void DrawTouchedPosForDebug(Graphics g) {
            if (!Config.DEBUG) {
                return;
            }
            if (touchedChip_ == null) {
                return;
            }
            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            // Prints the touched chip's floor, grid position, land id and model name in bold
            // white, 20 pixels above the bottom.
            g.DrawStringBold(touchedChip_.floor_+", ("+touchedChip_.xi_+", "+touchedChip_.yi_+"), "+touchedChip_.landId_+", "+touchedChip_.GetModel().name_, 0, view_.GetGameHeight()-20, AppData.ColorBlack);
            g.PopFont();
        }
        
        public void UpdateStaticRender() {
            // Only raises the flag. No rendering happens in this method.
            isUpdateStaticRender_ = true;
        }
        
        private void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode) {
            // Sizes the image to cover the view at minimum zoom, plus one pixel. For example, a
            // 320-wide game with a minimum scale of 50 gives 320 * 100 / 50 + 1 = 641.
            width = view_.GetGameWidth() * 100 / GetScaleMin() + 1;
            height = view_.GetGameHeight() * 100 / GetScaleMin() + 1;
            // RGB_565 drops alpha and halves memory versus 32-bit. NEAREST filtering keeps scaled
            // pixels sharp.
            format = Image.Format.RGB_565;
            filterMode = Image.Filter.NEAREST;
        }
    }
}
