/*
 * Implements several modal screens of one form: target-customer selection, an eased camera move, a
 * car catalogue, a balance report, a map level-up banner, a yearly report, a national ranking and
 * a researcher recruit picker. Each screen has an Init method that fills shared fields, an Update
 * method that reads keys or soft labels once per frame and returns Push, Pop or true, and a Draw
 * method that renders only from those fields. The generic fields value1_–value3_, array1_, bool1_,
 * textTable_ and scrollList_ mean different things per screen. The static Create methods store
 * their arguments in those fields, where the matching Init and Update read them.
 */
using System;
using main;
using ext.util;
using data;
using kairo.unity.graph;
using kairo.unity.form;
using kairo.unity.ui;
using java.util;
using surface;
using text;
using game;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Prepares the six-slot target list, fires the intro event, and caches the recommended
        /// assignment so the screen can tell whether the current one already matches it.
        /// </summary>
        private void InitTargetCustomerSelect()
        {
            // Six elements, one per target slot, which matches the six-iteration loop below and
            // the slot index used as select_.
            scrollList_ = new ext.util.ScrollList(2, 3, 6, 6, 56, 0, 131072, 0, true).SetElementSize(109, 56).SetDrawsScrollBar(false);
            ScrollListElementRender = new ScrollListElementRenderMethod(DrawTargetCustomerSelectListRender);
            apdat_.ExecEvent(64);
            // Fires event 108 at most once, for the first assigned target that is level-locked;
            // the break stops it repeating for later slots.
            for (int i = 0; i < 6; i++)
            {
                int charaIndex = apdat_.GetTargetCustomerId(i);
                // -1 marks an empty slot, which has no character to inspect.
                if (charaIndex == -1)
                {
                    continue;
                }
                Character chara = apdat_.characters_[charaIndex];
                if (chara.IsLevelLocked())
                {
                    apdat_.ExecEvent(108);
                    break;
                }
            }
            // array1_ holds the recommended character index per slot; the auto-assign animation in
            // UpdateTargetCustomerSelect later copies it slot by slot.
            array1_ = apdat_.MakeRecommendedTargetCustomerIds();
            // bool1_ is true when the current targets equal the recommendation; it blocks paying
            // for auto-assign again and dims its button in the draw method.
            bool1_ = apdat_.CompareTargetCustomerIds(array1_);
            // Step 0 is normal input handling; step 1 is the auto-assign animation.
            processStep_ = 0;
        }

        /// <summary>
        /// Handles one frame: it first consumes any result of a closed child dialog, then runs the
        /// auto-assign animation if active, and otherwise reacts to the confirm, unlock and
        /// auto-assign keys and the soft labels.
        /// </summary>
        private bool UpdateTargetCustomerSelect()
        {
            apdat_.resCom_.seb[65].Frame();
            if (dialog_ != null)
            {
                // The dialog is detached before its result is handled, so each result is processed
                // once and a new child can be stored in dialog_.
                SubForm dialog = dialog_;
                dialog_ = null;
                // A type 19 dialog answered with 0 leads straight into the customer list, so the
                // choice continues into picking a customer.
                if (dialog.type_ == 19)
                {
                    if (dialog.result_ == 0)
                    {
                        dialog_ = CreateCustomerList(1);
                        return Push(dialog_);
                    }
                }
                else if (dialog.type_ == 20)
                {
                    // ターゲット客一覧から選択
                    if (dialog.result_ != -1)
                    {
                        // Puts the chosen character into the slot under the cursor, then rechecks
                        // against the recommendation because the assignment changed.
                        apdat_.AttachTargetCustomer(dialog.result_, select_);
                        bool1_ = apdat_.CompareTargetCustomerIds(array1_);
                    }
                }
                else if (dialog.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK && dialog.result_ == 0)
                {
                    // 指名レベルアンロックチケットを使う
                    int charaIndex = apdat_.GetTargetCustomerId(select_);
                    // An empty slot has nothing to unlock, so a confirmed unlock dialog does
                    // nothing there.
                    if (charaIndex != -1)
                    {
                        UnlockCharaLevel(charaIndex, true);
                    }
                }
            }
            // Auto-assign animation: slot i is filled when frame2_ - 2*i equals 5, so slot 0 at
            // frame 5, slot 1 at 7, up to slot 5 at 15. With six slots l is 24, and the step ends
            // once frame2_ reaches 25.
            if (processStep_ == 1)
            {
                int l = 4 * array1_.Length;
                for (int i = 0; i < array1_.Length; i++)
                {
                    int step = frame2_ - i * 2;
                    if (step == 5)
                    {
                        int charaIndex = array1_[i];
                        apdat_.AttachTargetCustomer(charaIndex, i);
                    }
                }
                frame2_++;
                if (frame2_ > l)
                {
                    processStep_ = 0;
                    // Restores the soft labels that were cleared with SetSoftLabel(0, 0) when the
                    // animation started.
                    SetSoftLabel(18, 3);
                }
                // All other input is ignored until the animation finishes.
                return true;
            }
            // Wraps to 0 at int.MaxValue, so the counter never overflows.
            frame_ = (frame_ + 1) % int.MaxValue;
            int result = scrollList_.Update();
            // Confirm on an empty slot opens the customer list to fill it; on a filled slot it
            // opens that customer's info.
            if (canvas_.CheckKeyPulse(1048576))
            {
                int charaIndex = apdat_.GetTargetCustomerId(select_);
                if (charaIndex == -1)
                {
                    dialog_ = CreateCustomerList(1);
                    return Push(dialog_);
                }
                Character chara = apdat_.characters_[charaIndex];
                dialog_ = CreateCustomerInfo(chara, 1);
                return Push(dialog_);
            }
            else
            {
                if (canvas_.CheckKeyPulse(33554432))
                {
                    // ターゲットキャラをレベルアンロックする
                    int charaIndex = apdat_.GetTargetCustomerId(select_);
                    if (charaIndex != -1)
                    {
                        dialog_ = MakeCharaLevelUnlockDialog(charaIndex);
                        return Push(dialog_);
                    }
                }
                else
                {
                    // Auto-assign: if the targets already match the recommendation, event 126 runs
                    // instead of charging again.
                    if (canvas_.CheckKeyPulse(67108864))
                    {
                        // 自動補正
                        if (bool1_ == true)
                        {
                            // 既に最適化済み
                            apdat_.ExecEvent(126);
                        }
                        else
                        {
                            // The callback switches to step 1 with frame2_ at 0, sets bool1_ ahead
                            // of time because the animation applies the recommendation, and clears
                            // the soft labels during playback.
                            apdat_.PayCost(5, 0, delegate (bool paid)
                            {
                                apdat_.ExecEvent(125);
                                bool1_ = true;
                                loopCounter_ = 10;
                                frame2_ = 0;
                                processStep_ = 1;
                                SetSoftLabel(0, 0);
                            }
                            );
                        }
                        return true;
                    }
                    else if (apdat_.IsPushSoftLabel(18))
                    {
                        // 削除
                        apdat_.DetachTargetCustomer(select_);
                        // Removing a target can break the match with the recommendation, so bool1_
                        // is recomputed.
                        bool1_ = apdat_.CompareTargetCustomerIds(array1_);
                    }
                    else if (apdat_.IsPushSoftLabel(3))
                    {
                        // Saves before closing only when sysSave_.ints[36] is 0.
                        if (apdat_.sysSave_.ints[36] == 0)
                        {
                            apdat_.OnSaveGame(true);
                        }
                        return Pop();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Draws the hint bubble, the slot list and the auto-assign button, centred by subtracting
        /// the 94-pixel button width from the game width and halving.
        /// </summary>
        private void DrawTargetCustomerSelect(Graphics g)
        {
            int px1_ = 0;
            int py1_ = 0;
            DrawWindow(g, "動向調査ターゲット");
            px1_ = 6;
            py1_ = 27;
            g.PushFont(text.TextMan.ID.M);
            apdat_.DrawFukidashi(g, "設定したターゲットの心をつかみやすくなります。\nさらにレベルが上昇するようになります。",
                main.AppData.ColorBlack, px1_, py1_, 222, 31, 201, 34, false);
            g.PopFont();
            apdat_.DrawChara(g, px1_ + 209, py1_ + 47, 39, loopCounter_, 28, 100);
            px1_ = 9;
            py1_ = 67;
            DrawScrollList(g, px1_, py1_);
            px1_ = (view_.GetGameWidth() - 94) / 2;
            py1_ = 241;
            DrawTargetCustomerAutoSelectButton(g, px1_, py1_);
            // The translucent black box has the same 94x24 size as the button, so it covers it
            // exactly while bool1_ marks the targets as optimized.
            if (bool1_ == true)
            {
                // 最適化済みの場合は色を変える
                Lib.FillAlpha(g, Lib.BLACK, px1_, py1_, 94, 24);
            }
        }

        /// <summary>
        /// Takes the target as a two-element array, x at index 0 and y at index 1.
        /// </summary>
        public static global::form.SubForm CreateCameraMove(int[] cursorTargetPos, SubForm.CameraMovedMethod cameraMovedMethod = null)
        {
            return CreateCameraMove(cursorTargetPos[0], cursorTargetPos[1], cameraMovedMethod);
        }

        /// <summary>
        /// Stores the cursor target in value1_ and value2_; OnCameraMoved is optional and runs once
        /// the move ends.
        /// </summary>
        public static global::form.SubForm CreateCameraMove(int cursorTargetX, int cursorTargetY, SubForm.CameraMovedMethod cameraMovedMethod = null)
        {
            return new global::form.SubForm(TYPE_CAMERA_MOVE)
            {value1_ = cursorTargetX, value2_ = cursorTargetY, OnCameraMoved = cameraMovedMethod};
        }

        private void InitCameraMove()
        {
            // Keeps the game screen drawing while this form is open; UpdateCameraMove clears the
            // flag at the end.
            apdat_.frmGame_.shouldDraw_ = true;
        }

        /// <summary>
        /// Moves the cursor over 15 frames with ease 80 from the position in save_.ints[1] and [2]
        /// toward value1_ and value2_, then stops drawing, runs the callback and pops.
        /// </summary>
        private bool UpdateCameraMove()
        {
            // Blur stays off on every frame of the move.
            apdat_.frmGame_.blur_.enabled = false;
            frame_++;
            const int DURATION = 15;
            // frame_ starts counting from 1 here, so frames 1 to 15 are eased and frame 16 ends
            // the move.
            if (frame_ > DURATION)
            {
                apdat_.frmGame_.shouldDraw_ = false;
                if (OnCameraMoved != null)
                {
                    OnCameraMoved();
                }
                return Pop();
            }

            // The start position is read from the save on each frame, not cached once at Init.
            int x1 = apdat_.save_.ints[1];
            int y1 = apdat_.save_.ints[2];
            const int EASE_NO = 80;
            x1 = Graph.Easing(x1, value1_, DURATION, frame_, EASE_NO);
            y1 = Graph.Easing(y1, value2_, DURATION, frame_, EASE_NO);
            apdat_.frmGame_.SetCursor(x1, y1);
            return true;
        }

        private void DrawCameraMove(Graphics g)
        {
        }

        /// <summary>
        /// Groups catalogue car models into eight pages by type_, counts models with state 1, and
        /// sizes the list for page 0.
        /// </summary>
        private void InitCarPictureBook()
        {
            // One vector per car type; type_ is used directly as the index, so it must be in 0..7.
            aryList_ = Lib.CreateVectorArray(8);
            foreach (var carModel in apdat_.carModels_)
            {
                // The dummy model and models with state 0 are left out of the pages.
                if (carModel.id_ == CarModel.IdDummy || carModel.state_ == 0)
                {
                    continue;
                }
                aryList_[carModel.type_].Add(carModel);
            }
            pagesNum_ = aryList_.Length;
            // Counts models with state_ 1 over the whole list, dummy included; the draw method
            // shows the count beside the label 発見.
            value1_ = 0;
            foreach (var carModel in apdat_.carModels_)
            {
                if (carModel.state_ == 1)
                {
                    value1_++;
                }
            }
            // value2_ is shown as the 運行 count.
            value2_ = game.TrainManager.GetInstance().CountRunningCarTypes();

            // The page starts at 0, so the list is first sized for page 0; page changes resize it.
            int size = aryList_[0].Size();
            scrollList_ = new ext.util.ScrollList(1, 3, size, size, 59, 0, 131072, 0, true)
                .SetElementSize(220, 59).SetScrollBarOffset(2);
            ScrollListElementRender = new ScrollListElementRenderMethod(CarPictureBookListRender);

            apdat_.ExecEvent(71);
        }

        /// <summary>
        /// Left and right change the page with wrap-around and refit the list to the new page's
        /// size.
        /// </summary>
        private bool UpdateCarPictureBook()
        {
            apdat_.resCom_.seb[65].Frame();
            scrollList_.Update();

            bool refreshesScrollList_ = false;
            if (canvas_.CheckKeyRepeat(262144))
            {
                page_ = (page_ + 1) % pagesNum_;
                refreshesScrollList_ = true;
            }
            else if (canvas_.CheckKeyRepeat(65536))
            {
                // Adding pagesNum_ before the modulo keeps the index non-negative: from page 0 of
                // 8, (0 - 1 + 8) % 8 is 7.
                page_ = (page_ - 1 + pagesNum_) % pagesNum_;
                refreshesScrollList_ = true;
            }

            if (refreshesScrollList_)
            {
                // Both counts are reset and the scroll goes back to the top, so no stale offset
                // from the previous page remains.
                scrollList_.SetElementsNum(aryList_[page_].Size());
                scrollList_.SetElementsMaxNum(aryList_[page_].Size());
                scrollList_.ResetScroll();
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        private void DrawCarPictureBook(Graphics g)
        {
            DrawWindow(g, MyFormBase.LT("車両一覧") + " " + (page_ + 1) + "/" + pagesNum_);
            DrawArrowLR(g, 14, 178, 18, 16, 16, 18, 0);
            g.SetColor(main.AppData.ColorBlack);
            g.DrawString(CarModel.TYPE_NAMES[page_], (winW_ / 2), 31f, 2);

            // An empty type shows a bubble instead of the list.
            if (aryList_[page_].IsEmpty() == true)
            {
                DrawAssistFukidashi(g, "まだ発見されていません…", 40, 113, 164, 24, 34);
            }
            else
            {
                DrawScrollList(g, 5, 46);
            }

            g.PushFont(text.TextMan.ID.M);
            g.SetColor(main.AppData.ColorBlack);
            g.DrawString(MyFormBase.LF(", -20"), "発見", 66f, 227f);
            g.DrawString(MyFormBase.LT(":<0>", value1_), 93f, 227f);
            g.DrawString("運行", 121f, 227f);
            g.DrawString(MyFormBase.LF(", +40"), MyFormBase.LT(":<0>", value2_), 148f, 227f);
            g.PopFont();
        }

        /// <summary>
        /// Builds an income and expense table per balance period, with a subtotal row and a total,
        /// from BalanceRecordManager.
        /// </summary>
        private void InitBalanceReport()
        {
            // PERIOD_NAMES slot 0 has no page; page p maps to period enum p+1 and to
            // PERIOD_NAMES[p+1].
            int maxPeriods = PERIOD_NAMES.Length - 1;
            // Class 0 holds income and class 1 holds expenses.
            int maxExpenseClasses = 2;
            int maxRecordTypes = BALANCE_RECORD_NAMES.Length;
            game.BalanceRecordManager manager = game.BalanceRecordManager.GetInstance();

            longTripleArray_ = Lib.CreateLongTripleArray(maxPeriods, maxExpenseClasses, maxRecordTypes);
            for (int from = 0; from < maxPeriods; from++)
            {
                // All record types except the last are read from the manager; the last index is
                // kept for the subtotal. With five names, types 0–3 are filled here and index 4
                // gets the subtotal.
                for (int j = 0; j < maxRecordTypes - 1; j++)
                {
                    longTripleArray_[from][0][j] = manager.GetIncome((game.BalanceRecordPeriod)(from + 1), (game.BalanceRecordType)j);
                    longTripleArray_[from][1][j] = manager.GetExpense((game.BalanceRecordPeriod)(from + 1), (game.BalanceRecordType)j);
                }
            }

            int subtotalIndex = maxRecordTypes - 1;
            for (int from = 0; from < maxPeriods; from++)
            {
                longTripleArray_[from][0][subtotalIndex] = manager.ComputeIncomeSubtotal((game.BalanceRecordPeriod)(from + 1));
                longTripleArray_[from][1][subtotalIndex] = manager.ComputeExpenseSubtotal((game.BalanceRecordPeriod)(from + 1));
            }

            // One total per period, shown in the 合計 row.
            longArray1_ = new long[maxPeriods];
            for (int from = 0; from < maxPeriods; from++)
            {
                longArray1_[from] = manager.ComputeTotal((game.BalanceRecordPeriod)(from + 1));
            }
            pagesNum_ = maxPeriods;
            apdat_.ExecEvent(73);
        }

        private bool UpdateBalanceReport()
        {
            // Same wrap-around paging as the car catalogue, over periods.
            if (canvas_.CheckKeyRepeat(262144))
            {
                page_ = (page_ + 1) % pagesNum_;
            }
            else if (canvas_.CheckKeyRepeat(65536))
            {
                page_ = (page_ - 1 + pagesNum_) % pagesNum_;
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        /// <summary>
        /// Draws the ruled table for the current period: record names, income in blue and expenses
        /// in red, then the total, then a small fixed legend box below.
        /// </summary>
        private void DrawBalanceReport(Graphics g)
        {
            int px1_ = 0;
            int py1_ = 0;
            DrawWindow(g, MyFormBase.LT("収支一覧") + " " + (page_ + 1) + "/" + pagesNum_);
            DrawArrowLR(g, 14, 178, 18, 16, 16, 18, 0);
            px1_ = 8;
            py1_ = 32;
            Lib.FillBox(g, px1_, py1_, 220, 163, main.AppData.ColorWhite, MyFormBase.Color(206, 206, 206, 255));
            g.SetColor(182, 185, 193);
            g.DrawLine(px1_ + 1, py1_ + 20, px1_ + 1 + 220 - 2, py1_ + 20);
            g.DrawLine(px1_ + 1, py1_ + 142, px1_ + 1 + 220 - 2, py1_ + 142);
            g.DrawLine(px1_ + 44, py1_ + 1, px1_ + 44, py1_ + 1 + 163 - 2);
            g.DrawLine(px1_ + 130, py1_ + 1, px1_ + 130, py1_ + 1 + 142 - 2);
            g.SetColor(main.AppData.ColorWhite);
            g.DrawStringBold(PERIOD_NAMES[page_ + 1], px1_ + 9, py1_ + 4, main.AppData.ColorBlack);
            g.SetColor(13, 78, 241);
            g.DrawString("収入", px1_ + 87, py1_ + 4, 2);
            g.SetColor(255, 30, 19);
            g.DrawString("支出", px1_ + 175, py1_ + 4, 2);
            DrawStringArray(g, BALANCE_RECORD_NAMES, px1_ + 21, py1_ + 25, 20, main.AppData.ColorBlack, 2, 12);
            DrawValueStrArray(g, longTripleArray_[page_][0], "<0>万", px1_ + 127, py1_ + 25, 20, MyFormBase.Color(13, 78, 241, 255), MyFormBase.Color(13, 78, 241, 255), 4);
            DrawValueStrArray(g, longTripleArray_[page_][1], "<0>万", px1_ + 217, py1_ + 25, 20, MyFormBase.Color(255, 30, 19, 255), MyFormBase.Color(255, 30, 19, 255), 4);
            g.SetColor(main.AppData.ColorBlack);
            g.DrawString("合計", px1_ + 21, py1_ + 145, 2);
            long value = longArray1_[page_];
            // Zero or a positive total is drawn in blue, a negative one in red.
            if (value >= 0)
            {
                g.SetColor(13, 78, 241);
            }
            else
            {
                g.SetColor(255, 30, 19);
            }
            g.DrawString(MyFormBase.YEN("万", value), px1_ + 206, py1_ + 145, 4);

            px1_ = 8;
            py1_ = 197;
            Lib.FillBox(g, px1_, py1_, 220, 39, main.AppData.ColorWhite, MyFormBase.Color(187, 244, 212, 255));
            g.SetColor(main.AppData.ColorWhite);
            g.DrawLine(px1_ + 1, py1_ + 20, px1_ + 1 + 220 - 2, py1_ + 20);
            g.DrawLine(px1_ + 44, py1_ + 1, px1_ + 44, py1_ + 1 + 39 - 2);
            g.DrawLine(px1_ + 130, py1_ + 1, px1_ + 130, py1_ + 1 + 39 - 2);
            apdat_.resCom_.DrawSeb(g, px1_ + 15, py1_ + 2, 55);
            apdat_.resCom_.DrawSeb(g, px1_ + 15, py1_ + 23, 50);
            g.SetColor(13, 78, 241);
            // Fixed values 100 and 500 are drawn beside the two icons in both columns and do not
            // depend on the page.
            DrawValueStrArray(g, new long[] { 100L, 500L }, "<0>", px1_ + 84, py1_ + 4, 19, MyFormBase.Color(13, 78, 241, 255), MyFormBase.Color(13, 78, 241, 255), 2);
            g.SetColor(255, 30, 19);
            DrawValueStrArray(g, new long[] { 100L, 500L }, "<0>", px1_ + 175, py1_ + 4, 19, MyFormBase.Color(255, 30, 19, 255), MyFormBase.Color(255, 30, 19, 255), 2);
        }

        /// <summary>
        /// value1_ is the map data id, value2_ an index into popEventData_, value3_ the count of
        /// added building kinds.
        /// </summary>
        public static global::form.SubForm CreateMapLevelUp(int mapDataId, int popEventId, int addChipModelNum)
        {
            return new global::form.SubForm(TYPE_MAP_LEVEL_UP)
            {value1_ = mapDataId, value2_ = popEventId, value3_ = addChipModelNum};
        }

        private void InitMapLevelUp()
        {
            // Sets jingle 9 for the map level-up.
            jingle_ = 9; // マップレベルアップ
            popEvent_ = apdat_.popEventData_[value2_];
        }

        private bool UpdateMapLevelUp()
        {
            // Input is ignored for five frames; the post-increment leaves loopCounter2_ at 6 once
            // the wait ends.
            if (loopCounter2_++ < 5)
            {
                return true;
            }

            apdat_.resCom_.seb[65].Frame();

            if (canvas_.CheckKeyPulse(1048576))
            {
                // Confirm grants 5 coins, the amount the banner shows, then closes.
                apdat_.AddCoin(5);
                return Pop();
            }
            return true;
        }

        private void DrawMapLevelUp(Graphics g)
        {
            // Fades from 0 to 255 and slides from 15 to 0 over the same five steps that
            // UpdateMapLevelUp waits.
            int alpha = Graph.Easing(0, 255, 5, loopCounter2_, 80);
            int py = Graph.Easing(15, 0, 5, loopCounter2_, 80);
            g.SetRenderMode(1, alpha);
            main.AppData.SetOffsetPosCenter(g, 240, 111, py);
            int px1_ = 0;
            int py1_ = 0;
            Lib.FillGradationRectV(g, px1_, py1_, 240, 111, MyFormBase.Color(255, 255, 245, 255), MyFormBase.Color(255, 239, 158, 255), 2);
            int px2 = px1_ + 10;
            int py2 = py1_ + 6;
            apdat_.resCom2_.DrawSeb(g, px2, py2, 89, value1_);
            int px3 = px2 + 25;
            int py3 = py2 + 24;
            Lib.FillBox(g, px3, py3, 170, 34, MyFormBase.Color(255, 255, 255, 192), MyFormBase.Color(192, 192, 192, 224));
            int result = apdat_.save_.ints[22];
            // value1_ indexes the event's population table and also selects the sprite frame drawn
            // above.
            int addValue = popEvent_.population_[value1_];
            g.SetColor(main.AppData.ColorBlack);
            game.Map map = apdat_.maps_[0];
            g.DrawString(map.GetMapData().name_, px3 + 85, py3 + 4, 2);
            g.DrawString(MyFormBase.LT("人口<0>人達成", addValue), px3 + 85, py3 + 19, 2);
            apdat_.DrawChara(g, px2 + 22, py2 + 80, 41, loopCounter_, 34, 100);
            apdat_.DrawChara(g, px2 + 199, py2 + 80, 41, loopCounter_, 28, 100);
            g.DrawString(MyFormBase.LT("Lv<0>", result), px1_ + 120, py1_ + 86, 2);
            apdat_.resCom2_.DrawSebAnchor(g, px1_ + 120, py1_ - 13, 87, 2);
            px1_ = 5;
            py1_ = 114;
            // An extra bonus row appears only when building kinds were added, and it pushes the
            // coin row 24 pixels down.
            if (value3_ > 0)
            {
                DrawMapLevelUpBonusBox(g, MyFormBase.LT("建物<0>種類のｽﾄｯｸが増えた", value3_), px1_, py1_, false);
                py1_ += 24;
            }
            DrawMapLevelUpBonusBox(g, MyFormBase.LT("ｺｲﾝ<0>枚ゲット!", 5), px1_, py1_, true);
            g.SetRenderMode();
            surface.GameView.AddTouch(2);
        }

        /// <summary>
        /// results is read by index: 0 sales, 1 expenses, 2 profit, 3 station users, 4 population
        /// growth, 5 total satisfaction, 6 total assets.
        /// </summary>
        public static global::form.SubForm CreateYearlyReport(int[] results)
        {
            return new global::form.SubForm(TYPE_YEARLY_REPORT)
            {array1_ = results};
        }

        /// <summary>
        /// Turns the year's results into points, stores the sum and equipment counts in the map's
        /// game data, updates high scores, and builds the three table columns.
        /// </summary>
        private void InitYearlyReport() // 年間報告書.
        {
            CreateBgOffscreen();

            game.BalanceRecordManager manager = game.BalanceRecordManager.GetInstance();
            long total = array1_[0];
            long expenses = array1_[1];
            long profit = array1_[2];

            int persons = array1_[3];
            int addPopulations = array1_[4];

            int maxSatisfaction = array1_[5];
            int maxAssets = array1_[6];
            // Nine rows, one per table line; rows 0, 1, 3 and 6 score 0. Profit counts as is and
            // may be negative; the rest are divided and clamped to at least 1. For example, 2345
            // users give 234 and 50 satisfaction gives 1.
            int[] values = new int[]{
                0, 
                0, 
                (int)profit,
                0, 
                main.AppData.ClampMin(persons / 10, 1), 
                main.AppData.ClampMin(addPopulations / 1, 1),
                0,
                main.AppData.ClampMin(maxSatisfaction / 100, 1),
                main.AppData.ClampMin(maxAssets / 100, 1)
            };

            value1_ = Lib.Sum(values);
            int mapId = apdat_.map_.GetMapData().id_;
            // Stores the point total in the current map's game data slot 8.
            apdat_.GetSysGame(mapId).ints[8] = value1_;

            int max_equipment = 0;
            int remaining_slots = 0;
            // Sums the maximum equipment and the empty equipment slots over all facilities; totals
            // go to slots 10 and 9.
            foreach (var facility in apdat_.map_.facilities_)
            {
                max_equipment += facility.GetEquipmentMax();
                remaining_slots += facility.GetEmptyEquipSlotsNum();
            }
            // カウント用.
            apdat_.GetSysGame(mapId).ints[10] = max_equipment;
            apdat_.GetSysGame(mapId).ints[9] = remaining_slots;

            // The global high score is checked only when the map high score is beaten, because a
            // lower map score cannot beat the global one.
            if (value1_ > apdat_.GetMapHighscore(mapId))
            {
                apdat_.UpdateMapHighscore(mapId, value1_);
                if (value1_ > apdat_.GetHighScore())
                {
                    apdat_.SetHighScore(value1_);
                    // Resets sysSave_.ints[28] whenever a new global high score is set.
                    apdat_.sysSave_.ints[28] = 0;
                }
            }

            // Columns are row labels, values and points; an empty points cell marks a row that
            // gets no points box.
            textTable_ = new string[][] {
                new string[]{"売上", "経費", "利益", "", "駅利用", "人口増加", "", "合計満足", "合計財産"},
                new string[]{"<pic=money>" + MyFormBase.YEN("万", total), "<pic=money>" + MyFormBase.YEN("万", expenses),
                    "<pic=money>" + MyFormBase.YEN("万", profit), "",
                    MyFormBase.LT("<0>人", MyFormBase.Comma(persons)), MyFormBase.LT("<0>人", MyFormBase.Comma(addPopulations)),
                    "", MyFormBase.Comma(maxSatisfaction), MyFormBase.Comma(maxAssets)},
                new string[]{"", "",
                    MyFormBase.LT("<0>pt", values[2]), "", 
                    MyFormBase.LT("<0>pt", values[4]), MyFormBase.LT("<0>pt", values[5]), "",
                    MyFormBase.LT("<0>pt", values[7]), MyFormBase.LT("<0>pt", values[8])}
            };
            // array1_ now holds a color per row, and the results are not read again. Only profit
            // turns red when negative.
            array1_ = new int[]{main.AppData.ColorBlack, main.AppData.ColorBlack, profit >= 0L ? main.AppData.ColorBlack : main.AppData.ColorRed, 0, main.AppData.ColorBlack, main.AppData.ColorBlack, 0, main.AppData.ColorBlack, main.AppData.ColorBlack};

            apdat_.PlayBgm(0);

            Lib.GC();
        }

        /// <summary>
        /// Confirm pushes form type 44 and then pops this report, so form 44 follows it.
        /// </summary>
        private bool UpdateYearlyReport()
        {
            if (canvas_.CheckKeyPulse(1048576))
            {
                Push(new SubForm(44));
                return Pop();
            }
            return true;
        }

        /// <summary>
        /// Draws the ranking background outside the window clip, then the table, points boxes,
        /// point total, bubble and character inside it.
        /// </summary>
        private void DrawYearlyReport(Graphics g)
        {
            const int DLGW = 240;
            // The background is drawn with the window ended and the origin at 0,0 so it fills the
            // screen; BeginWindow restores clipping for the content.
            g.PushOrigin(0, 0, false);
            view_.EndWindow();
            DrawRankingBg(g);
            view_.BeginWindow(g);
            DrawRankingTitleBox(g, MyFormBase.LT("<0>年目の年間報告書", apdat_.GetYear()), 9, 37);
            Lib.FillBox(g, 4, 70, 232, 200, MyFormBase.Color(140, 140, 140, 255), MyFormBase.Color(255, 255, 255, 255));
            int numLines = textTable_[0].Length;
            DrawLines(g, numLines, 5, 81, 230, 16, MyFormBase.Color(213, 245, 255, 255));
            DrawStringArray(g, textTable_[0], 10, 76, 16, main.AppData.ColorBlue, 1, 10);
            DrawStringArray(g, textTable_[1], 174, 74, 16, array1_, 4, 12);
            for (int i = 0; i < numLines; i++)
            {
                // Rows with no points text get no dark box behind them.
                if (textTable_[2][i].Length == 0)
                {
                    continue;
                }
                int tx = 176;
                int ty = 72 + i * 16;
                Lib.FillBox(g, tx, ty, 59, 15, MyFormBase.Color(60, 60, 60, 255));
            }
            DrawStringArray(g, textTable_[2], DLGW - 13, 74, 16, MyFormBase.Color(255, 198, 44, 255), 4, 12);
            Lib.FillBox(g, 6, 234, 228, 34, MyFormBase.Color(220, 224, 175, 255), MyFormBase.Color(248, 255, 182, 255));
            g.PushFont(text.TextMan.ID.M);
            g.SetColor(main.AppData.ColorBlue);
            g.DrawString("合計ポイント", 10f, 253f);
            g.PopFont();
            g.PushFont(text.TextMan.ID.L);
            g.SetColor(83, 246, 62);
            g.DrawStringBold(MyFormBase.LT("<0>pt", value1_), DLGW - 11, 246, main.AppData.ColorBlack, 4);
            g.PopFont();
            apdat_.DrawFukidashi(g, "今年もおつかれさまでした。", main.AppData.ColorBlack, 9, view_.GetGameHeight() - 42, 222, 25, 210, 34, false);
            apdat_.DrawChara(g, DLGW - 13, view_.GetGameHeight() - 2, 39, loopCounter_, 28, 100);
            surface.GameView.AddTouch(2);
            g.PopOrigin();
        }

        /// <summary>
        /// Updates the ranking, notes whether the player's rank improved, and builds the list rows
        /// and a footer for the player's own entry.
        /// </summary>
        private void InitNationalRanking() // 年間ランキング.
        {
            const int ELEM_SIZE_H = 26;
            CreateBgOffscreen();

            // The rank is read before UpdateRanking so it can be compared with the new one.
            int currentRank = apdat_.GetCurrentMapRank();
            apdat_.UpdateRanking();

            value1_ = apdat_.GetCurrentMapRank();
            // A smaller number is a better rank, so bool1_ is set when the rank improved and the
            // badge then appears in the footer.
            if (value1_ < currentRank)
            {
                bool1_ = true;
            }
            value2_ = apdat_.GetCurrentMapHighscore();
            ranking_ = apdat_.GetRankingData(value1_);

            int elementsNum = apdat_.ranking_.Length;
            textTable_ = Lib.CreateDoubleArray<string>(3, elementsNum);

            for (int index = 0; index < elementsNum; index++)
            {
                // Record layout: 0 kind, 1 map id, 2 score, 3 rank. Kind 0 takes a station name,
                // kind 1 a name from rankingData_, and any other kind shows ---.
                int[] record = apdat_.ranking_[index];
                int rank = record[3];
                int mapId = record[1];
                int score = record[2];
                string name = "---";
                if (record[0] == 0)
                {
                    name = apdat_.GetStationName(mapId);
                }
                else if (record[0] == 1)
                {
                    name = apdat_.rankingData_[mapId].name_;
                }

                textTable_[0][index] = MyFormBase.LT("<0>位", rank);
                textTable_[1][index] = name;
                textTable_[2][index] = MyFormBase.LT("<0>pt", MyFormBase.Comma(score));
            }

            string mapName;

            // Outside the ranked range the footer wraps the saved name in an out-of-range message.
            if (apdat_.IsRankIn(value1_) == true)
            {
                mapName = apdat_.save_.strs[main.AppData.SAVES_NAME];
            }
            else
            {
                mapName = MyFormBase.LT("<0>が圏外だった", apdat_.save_.strs[main.AppData.SAVES_NAME]);
            }
            textAry_ = new string[]{MyFormBase.LT("<0>位", value1_), mapName, MyFormBase.LT("<0>pt", MyFormBase.Comma(value2_))};

            int size = apdat_.rankingData_.Length;
            scrollList_ = new ext.util.ScrollList(1, 10, size, size, ELEM_SIZE_H, 1, 131072, 0, true)
                .SetElementSize(212, ELEM_SIZE_H).SetScrollBarOffset(2);
            ScrollListElementRender = new ScrollListElementRenderMethod(NationalRankingListRender);
        }

        /// <summary>
        /// Soft label 21 closes the screen; a ranked player with ranking data first gets a bonus
        /// form pushed, then ExecEvent runs.
        /// </summary>
        private bool UpdateNationalRanking()
        {
            apdat_.resCom_.seb[86].Frame();
            scrollList_.Update();

            if (apdat_.IsPushSoftLabel(21))
            {
                if (apdat_.IsRankIn(value1_) == false || ranking_ == null)
                {
                    return Pop();
                }
                Push(CreateRankingBonus(value1_, ranking_));
                apdat_.ExecEvent();
                return Pop();
            }
            return true;
        }

        /// <summary>
        /// Draws the background unclipped, then the title, the list, and the footer bar with the
        /// player's rank, name and score.
        /// </summary>
        private void DrawNationalRanking(Graphics g)
        {
            g.PushOrigin(0, 0, false);
            view_.EndWindow();
            DrawRankingBg(g);
            view_.BeginWindow(g);
            DrawRankingTitleBox(g, "年間全国ランキング", 9, 7);
            DrawScrollList(g, 14, 39);

            int px1_ = 0;
            int py1_ = view_.GetGameHeight() - 25;
            apdat_.DrawSebScale(g, px1_, py1_, apdat_.resCom2_.seb[97], 0, view_.GetGameWidth(), 25);
            g.PushFont(text.TextMan.ID.M);
            g.SetColor(main.AppData.ColorYellow);
            g.DrawString(textAry_[0], px1_ + 10, py1_ + 7);
            g.DrawString(textAry_[1], px1_ + 53, py1_ + 7);
            g.DrawString(textAry_[2], px1_ + 230, py1_ + 7, 4);
            g.PopFont();

            if (bool1_ == true)
            {
                apdat_.resCom_.DrawSeb(g, px1_ + 4, py1_ - 8, 86);
            }
            g.PopOrigin();
        }

        public static global::form.SubForm CreateRecruitSelect(int slotIndex)
        {
            return new global::form.SubForm(TYPE_RECRUIT_SELECT)
            {value1_ = slotIndex};
        }

        /// <summary>
        /// Lists the researcher of each recruitable character, skipping researchers with state 2 or
        /// already in the research manager; slot value1_ decides between hiring and replacing.
        /// </summary>
        private void InitRecruitSelect()
        {
            game.ResearchManager manager = game.ResearchManager.GetInstance();
            ary1_ = new java.util.Vector();
            foreach (Character chara in apdat_.characters_)
            {
                // The characters array can contain null entries, which are skipped.
                if (chara == null || chara.IsRecruit() == false)
                {
                    continue;
                }
                Character researcher = apdat_.characters_[chara.researcherCharaId_];
                if (researcher.state_ == 2)
                {
                    continue;
                }
                if (manager.SearchResearcher(researcher.id_) != null)
                {
                    continue;
                }
                // Each listed researcher is switched to state 1 while the list is built, not when
                // one is picked.
                researcher.ChangeState(1);
                ary1_.Add(researcher);
            }
            pagesNum_ = ary1_.Size();
            // An empty slot means hiring (mode 0); an occupied slot means replacing its researcher
            // (mode 1).
            if (game.ResearchManager.GetInstance().GetResearcher(value1_) == null)
            {
                mode_ = 0; // 雇う.
            }
            else
            {
                mode_ = 1; // 入れ替え.
            }

            // With no candidates, event 15 runs and the form pops.
            if (ary1_.IsEmpty() == true)
            {
                apdat_.ExecEvent(15);
                Pop();
            }

            if (mode_ == 0)
            {
                apdat_.ExecEvent(55);
            }
            else if (mode_ == 1)
            {
                apdat_.ExecEvent(61);
            }
        }

        /// <summary>
        /// Cycles through candidates with left and right; confirm pays the recruit cost and hires
        /// or swaps in the callback.
        /// </summary>
        private bool UpdateRecruitSelect()
        {
            apdat_.resCom_.seb[65].Frame();

            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }

            // Returns before paging when the list is empty, so the modulo by pagesNum_ never
            // divides by zero.
            if (ary1_.IsEmpty() == true)
            {
                return true;
            }

            if (canvas_.CheckKeyRepeat(262144))
            {
                page_ = (page_ + 1) % pagesNum_;
            }
            else if (canvas_.CheckKeyRepeat(65536))
            {
                page_ = (page_ - 1 + pagesNum_) % pagesNum_;
            }

            if (canvas_.CheckKeyPulse(1048576))
            {
                Character chara = ary1_.ElementAt(page_) as Character;
                // The callback hires into value1_ or swaps, shows the candidate's talks_[1],
                // clears its new_ flag and closes the picker.
                apdat_.PayCost(chara.recruitCost_, 1, delegate (bool paid)
                {
                    if (mode_ == 0) // 雇う.
                    {
                        game.ResearchManager.GetInstance().AddResearcher(value1_, chara.id_);
                    }
                    else if (mode_ == 1) // 入れ替え.
                    {
                        // When swapping, the research menu form is removed before the researcher
                        // changes.
                        apdat_.RemoveSubForm(TYPE_RESEARCH_MENU);
                        game.ResearchManager.GetInstance().ChangeResearcher(value1_, chara.id_);
                    }
                    Push(MakeTalkForm(chara.talks_[1], chara.id_, string.Empty));
                    chara.new_ = false;
                    Pop();
                }
                );
                return true;
            }
            return true;
        }
    }
}
