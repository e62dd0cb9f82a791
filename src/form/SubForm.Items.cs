/*
 * Builds and runs several modal SubForm screens: the researcher recruit card, the slide-in banners
 * shown after buying or equipping an item, the item box with its item-use logic, the high score
 * window and the fade-out, load and fade-in sequence for a save slot. Each static factory
 * constructs a SubForm with a type constant and seeds shared fields such as item_, building_,
 * mode_, value1_, array1_ and the bool flags, which the matching Init, Update and Draw methods
 * then read. Update methods return a bool and often end by returning the result of Pop or Push.
 * Animated screens step through processStep_ and use frame_ as a per-step counter. ary1_, select_
 * and textAry_ hold the current list, the highlighted index and the cached detail strings.
 */
using System.Collections.Generic;
using System;

using kairo;
using kairo.common;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using ext.util;
using game;
using java.util;
using main;
using data;
using surface;

namespace form {

#region SubForm

    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        #region ★[研究員採用選択]

        /// <summary>
        /// Draws one recruit candidate per page: a speech bubble with the character's text, the
        /// character figure, the recruit cost, then a detail box with name, an optional new badge,
        /// monthly salary, skill, level meter and skill description, and finally a confirm or swap
        /// button chosen by mode_.
        /// </summary>
        private void DrawRecruitSelect(Graphics g)
        {
            // An empty ary1_ draws nothing, so ElementAt(page_) is never reached with no
            // candidates.
            if (ary1_.IsEmpty())
            {
                return;
            }

            // タイトル
            DrawWindow(g, LT("研究員") + " " + (page_ + 1) + "/" + pagesNum_, 0);

            int x = 3;
            int y = 28;

            // page_ is a zero-based index into ary1_, and the title shows it one-based against
            // pagesNum_. For example, page_ 0 with pagesNum_ 3 reads "1/3".
            Character character = ary1_.ElementAt(page_) as data.Character;
            // The left and right arrows appear only when there is more than one candidate to flip
            // through.
            if (ary1_.Size() > 1)
            {
                DrawArrowLR(g, 14, 178, 18, 16, 16, 18, 0x00);
            }

            apdat_.resCom2_.DrawSeb(g, x, y, 80);

            g.PushFont(10);
            apdat_.DrawFukidashi(g, character.text_, MyFormBase.Color(65, 109, 166, 255), x + 6, y, 219, 34, 125, 32, true, 0);
            g.PopFont();

            apdat_.DrawHuman(g, x + 117, y + 82, 1, loopCounter_, character, 200, -1);

            // 採用費
            x = 64;
            y = 110;
            Lib.FillBox(g, x, y, 113, 18, new int[]{ AppData.ColorWhite, MyFormBase.Color(5, 9, 128, 255) });
            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            g.DrawString("獲得", x + 7, y + 9, 32);
            g.PopFont();
            // DrawNumImage returns the drawn width, and the number is right-anchored at x+107. The
            // icon on the next line goes 3 pixels left of the number's left edge. For example, a
            // width of 40 puts the icon anchor at x+64.
            int costWidth = apdat_.DrawNumImage(g, YEN("万", character.recruitCost_), 26, x + 107, y + 9, 36, false, 100);
            apdat_.resCom_.DrawSebAnchor(g, x + 107 - costWidth - 3, y + 9, 34, 36);

            x = 11;
            y = 129;
            Lib.FillBox(g, x, y, 206, 80, new int[]{ MyFormBase.Color(121, 142, 158, 255), AppData.ColorWhite });

            // 名前
            g.SetColor(67, 112, 167);
            DrawString(g, character.name_, x + 7, y + 5, 0);

            // New
            if (character.new_)
            {
                apdat_.resCom_.DrawSeb(g, x + 7, y + 20, 65);
            }
            
            // 月給
            DrawString(g, "月給", x + 127, y + 5, 0);
            // The salary string is right-aligned at x+209, and its icon is placed 5 pixels left of
            // the string's measured width. The string is built first so that both lines use the
            // same text.
            string str = YEN("万", character.GetSalaryMin());
            apdat_.resCom_.DrawSebAnchor(g, x + 209 - Lib.StringWidth(g, str) - 5, y + 4, 34, 4);
            DrawString(g, str, x + 209, y + 5, 4);

            // スキル情報
            DrawString(g, "得意", x + 46, y + 28, 0);
            DrawString(g, character.GetSkill().name_, x + 120, y + 28, 2);   
            DrawString(g, LT("Lv<0>", character.level_), x + 46, y + 44, 0);

            // Lvメーター
            apdat_.DrawHorizontalMeter(g, 81, x + 72, y + 44, Researcher.GetExpRate(character));
            g.PushFont(10);
            g.DrawString(character.GetSkill().explain_, x + 107, y + 61, 2);
            g.PopFont();

            // ボタン
            y = 212;
            // mode_ 0 shows a plain confirm button. Any other mode treats value1_ as the
            // researcher being replaced and puts that researcher's character and name on a swap
            // button.
            if (mode_ == 0)
            {
                DrawButton(g, "決定", 71, y, 94, 3, 0, null);
            }
            else
            {
                // GetResearcher(value1_) must return a researcher for non-zero modes, because its
                // character is read on the next line.
                Researcher subject = ResearchManager.GetInstance().GetResearcher(value1_);
                Character subCharacter = subject.GetCharacter();
                DrawButtonWithChara(g, LT("<0>と入替", subCharacter.name_), 28, y, 175, subCharacter, 3, 0, null);                
            }
        }

        #endregion

        /// <summary>
        /// アイテム購入演出
        /// </summary>
        public static SubForm CreateItemBuy(ItemData item)
        {
            // Creates the purchase banner for the given item. DrawItemBuy later shows the item's
            // name and its current stock.
            return new SubForm(TYPE_ITEM_BUY){item_ = item};
        }

        private void InitItemBuy()
        {
            // Starts the banner at step 0, the slide-in phase.
            processStep_ = 0;
        }

        /// <summary>
        /// Runs a three-step banner. Step 0 counts frame_ until it passes 3, then zeroes it and
        /// moves to step 1. Step 1 waits for the 1048576 key pulse. Step 2 counts frame_ again and
        /// pops the form once it passes 3. Every frame before that returns true.
        /// </summary>
        private bool UpdateItemBuy()
        {
            if (processStep_ == 0)
            {
                frame_++;
                if (frame_ > 3)
                {
                    frame_ = 0;
                    processStep_ = 1;
                }
            }
            else if (processStep_ == 1)
            {
                // The banner stays on screen for as long as this pulse does not arrive.
                if (canvas_.CheckKeyPulse(1048576))
                {
                    processStep_ = 2;
                }
            }
            else if (processStep_ == 2)
            {
                frame_++;
                if (frame_ > 3)
                {
                    // Returning Pop's result ends the banner once the fade-out count is over.
                    return Pop();
                }
            }

            return true;
        }

        /// <summary>
        /// Draws a 225x48 banner centred on screen. In step 0 it eases the offset from -10 to 0 and
        /// alpha from 0 to 255; in step 2 it eases toward +10 and alpha 0. In step 1 it uses offset
        /// 0 and full alpha.
        /// </summary>
        private void DrawItemBuy(Graphics g)
        {
            AppData.SetOffsetPosCenter(g, 225, 48);

            int x = 0;
            int alpha = 255;
            if (processStep_ == 0)
            {
                x = Graph.Easing(-10, 0, 3, frame_, -100);
                alpha = Graph.Easing(0, 255, 3, frame_, -100);
            }
            else if (processStep_ == 2)
            {
                x = Graph.Easing(0, 10, 3, frame_, -100);
                alpha = Graph.Easing(255, 0, 3, frame_, -100);
            }

            // The alpha render mode applies to the box and both text lines, and is reset by
            // SetRenderMode() below so that later drawing is not faded.
            g.SetRenderMode(1, alpha);

            Lib.FillBox(g, 0, x, 225, 48, new int[]{ MyFormBase.Color(130, 154, 255, 255), AppData.ColorWhite, MyFormBase.Color(48, 97, 199, 255) });

            // 文字
            g.SetColor(AppData.ColorWhite);
            g.DrawStringBold(LT("<0> を購入した", item_.name_), 112, x + 8, AppData.ColorBlack, 2);
            // GetStock is read at draw time, so the line shows the stock after the purchase has
            // been applied.
            g.DrawStringBold(LT("現在 <0>個", item_.GetStock()), 112, x + 26, AppData.ColorBlack, 2);
            
            g.SetRenderMode();

            GameView.AddTouch(2);
        }

        public static SubForm CreateItemBox(
            int mode
            ){
            // Creates the item box. mode_ 0 lets the player use items from the list. Modes 1 and 2
            // return the selected item's id in result_ and pop.
            return new SubForm(TYPE_ITEM_BOX){mode_ = mode};
        }

        private void InitItemBox()
        {
            // Only mode_ 1 passes true to MakeItemList, so mode 2 gets the same list as mode 0.
            bool opened = mode_ == 1;
            ary1_ = apdat_.MakeItemList(opened);
            if (!ary1_.IsEmpty())
            {
                // リスト項目情報のセット
                textAry_ = MakeItemParamStrs(ary1_.FirstElement() as ItemData);
            }

            // The scroll list is sized from ary1_.Size(), so the list must be built before this
            // line.
            scrollList_ = new ScrollList(6, 4, ary1_.Size(), ary1_.Size(), 40, 1, 131072, 3, true).SetElementSize(32, 32).SetScrollBarOffset(8).SetListAreaOffsetX(-5).SetListAreaOffsetY(-4).SetListAreaWidthMax(217).SetListAreaHeightMax(163);
            // ItemBoxListBgRender is added before ItemBoxListRender, which sets the order in which
            // the two handlers are attached to ScrollListElementRender.
            ScrollListElementRender += ItemBoxListBgRender;
            ScrollListElementRender += ItemBoxListRender;

            apdat_.ExecEvent(72, null);
        }

        /// <summary>
        /// First finishes any dialog pushed on an earlier frame, then updates the list and handles
        /// the two key pulses. The 33554432 pulse starts item use in mode 0 or returns the
        /// selection in modes 1 and 2. The soft label 3 closes the box.
        /// </summary>
        private bool UpdateItemBox()
        {
            // dialog_ is set only when this form pushed a floor or customer dialog. Once control
            // returns here, that dialog's result_ and value1_ are read together with item_, which
            // was stored when the item was chosen.
            if (dialog_ != null)
            {
                // dialog_ is cleared before its result is handled, so each dialog result is
                // applied once.
                SubForm dialog = dialog_;
                dialog_ = null;

                if (item_ != null)
                {
                    if (item_.type_ == 1)
                    {
                        // A result_ of 0 confirms the floor choice, and value1_ carries the chosen
                        // floor. Any other result leaves the stock untouched.
                        if (dialog.result_ == 0)
                        {
                            item_.SubStock(1);

                            int floor = dialog.value1_;
                            // One roll serves every facility on the floor. For example, a roll of
                            // 30 gives a facility with stockMax 50 an extra 50*30/100 = 15 stock,
                            // and integer division drops any fraction. Facilities with stockMax 0
                            // are skipped.
                            int rate = Lib.Random(item_.value_);
                            foreach (Building building in apdat_.map_.facilities_)
                            {
                                if (building.mapchip_.floor_ != floor)
                                {
                                    continue;
                                }

                                int stockMax = building.GetStockMax();
                                if (stockMax > 0)
                                {
                                    building.AddStock(stockMax * rate / 100);
                                }
                            }

                            Push(MakeEvent(0, "イベント", LT("<0>の施設の在庫が回復しました！", MakeFloorStr(apdat_.map_, floor, "B", "F")), false, string.Empty, null, false));
                            
                        }
                    }
                    else if (item_.type_ == 7)
                    {
                        // For type 7, result_ is an index into apdat_.characters_, and -1 means
                        // nothing was picked. The item is used up only when a character was
                        // chosen.
                        if (dialog.result_ != -1)
                        {
                            item_.SubStock(1);

                            int selected = dialog.result_;
                            Character chara = apdat_.characters_[selected];
                            CharaEventData.ExecEvent(chara.level_, chara.charaEvent_, selected);
                        }
                    }

                    // item_ is reset only here, after a dialog result has been handled.
                    item_ = null;
                }
            }

            apdat_.resCom_.seb[65].Frame();
            scrollList_.Update(true);

            // This pulse rebuilds textAry_ for the item at select_, so the detail box follows the
            // highlighted entry.
            if (canvas_.CheckKeyPulse(1048576))
            {
                if (ary1_.IsEmpty())
                {
                    return true;
                }

                // リスト項目情報のセット
                textAry_ = MakeItemParamStrs(ary1_.ElementAt(select_) as ItemData);
            }
            else if (canvas_.CheckKeyPulse(33554432))
            {
                if (ary1_.IsEmpty())
                {
                    return true;
                }

                if (mode_ == 0)
                {
                    ItemData itemData = ary1_.ElementAt(select_) as ItemData;
                    // item_ is stored before any checks. The type 1 and type 7 paths need it when
                    // their dialog returns.
                    item_ = itemData;

                    // Types 0 and 12 do nothing here. DrawItemBox labels type 0 as equip-only.
                    if (itemData.type_ == 0 || itemData.type_ == 12)
                    {
                        return true;
                    }

                    // Items with no stock fire event 12 and are not used.
                    if (itemData.GetStock() <= 0)
                    {
                        apdat_.ExecEvent(12, null);
                        return true;
                    }

                    // 広告花（PR花）の使用
                    if (itemData.type_ == 1)
                    {
                        // A map with no facilities fires event 31 instead of opening the floor
                        // dialog.
                        if (apdat_.map_.facilities_.IsEmpty())
                        {
                            apdat_.ExecEvent(31, null);
                            return true;
                        }

                        // The floor dialog is stored in dialog_ so that the top of this method can
                        // apply the restock once the dialog closes.
                        dialog_ = CreateAddFloor(1);
                        return Push(dialog_);
                    }
                    // 施設から花の使用
                    else if (itemData.type_ == 2)
                    {
                        if (apdat_.map_.facilities_.IsEmpty())
                        {
                            apdat_.ExecEvent(31, null);
                            return true;
                        }

                        // Type 2 takes one from stock first, then restocks every facility on the
                        // map with one shared roll, using the same formula as the single-floor
                        // case.
                        itemData.SubStock(1);

                        int rate = Lib.Random(itemData.value_);
                        foreach (Building building in apdat_.map_.facilities_)
                        {
                            int stockMax = building.GetStockMax();
                            if (stockMax > 0)
                            {
                                building.AddStock(stockMax * rate / 100);
                            }
                        }

                        Push(MakeEvent(0, "イベント", "全施設の在庫が回復しました！", false, string.Empty, null, false));
                    }
                    // 施設から投票の使用
                    else if (itemData.type_ == 3)
                    {
                        // Types 3 to 6 do not consume the item here. They put the game form into
                        // chip-select mode with this item, show a prompt popup and close every sub
                        // form. Types 3 to 5 also fire events 24, 26 and 28.
                        apdat_.frmGame_.ChipSelectMode(itemData);
                        PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "オススメする施設をタッチしてください");

                        apdat_.PopAllSubForms();
                        apdat_.ExecEvent(24, null);

                        return true;
                    }
                    // 施設からインフレーションの使用
                    else if (itemData.type_ == 4)
                    {    
                        apdat_.frmGame_.ChipSelectMode(itemData);
                        PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "在庫∞にする施設をタッチしてください");

                        apdat_.PopAllSubForms();
                        apdat_.ExecEvent(26, null);

                        return true;
                    }                    
                    // 施設から人気者の使用
                    else if (itemData.type_ == 5)
                    {
                        apdat_.frmGame_.ChipSelectMode(itemData);
                        PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "満足UPする施設をタッチしてください");

                        apdat_.PopAllSubForms();
                        apdat_.ExecEvent(28, null);

                        return true;
                    }
                    // 施設から留学生の使用
                    else if (itemData.type_ == 6)
                    {
                        apdat_.frmGame_.ChipSelectMode(itemData);
                        PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "レベルアップする施設をタッチしてください");

                        // Type 6 returns the result of PopAllSubForms directly and fires no event.
                        return apdat_.PopAllSubForms();
                    }
                    // 美女から美女の使用
                    else if (itemData.type_ == 7)
                    {
                        // The customer list is kept in dialog_, and its result_ picks the
                        // character handled in the type 7 branch above.
                        dialog_ = CreateCustomerList(2);

                        return Push(dialog_);
                    }
                    // 車から車の引換券の使用
                    else if (itemData.type_ == 8)
                    {
                        // Draws useNum random cars and consumes useNum items. A count of zero or
                        // less, such as a cancelled quantity choice, does nothing.
                        Action<int> useItem = delegate(int useNum) {

                            if (useNum <= 0)
                            {
                                return;
                            }

                            // Only car models with state_ 1 can be drawn. The same model can come
                            // up more than once because each draw picks from the full pool.
                            Vector<CarModel> carModels = new Vector<CarModel>();
                            foreach (CarModel carModel in apdat_.carModels_) {
                                if (carModel.state_ == 1) {
                                    carModels.Add(carModel);
                                }
                            }

                            int[] selects = new int[useNum];
                            for (int j = 0; j < useNum; j++)
                            {
                                // The drawn id_ is later used as an index into apdat_.carModels_,
                                // so ids must match positions in that array.
                                selects[j] = Lib.RandomElement<CarModel>(carModels).id_;
                            }

                            // Ten or more draws add the stock directly and show one summary event,
                            // 130. Fewer draws show the item-use notice plus one get-notification
                            // form per car instead of adding stock here.
                            if (useNum >= 10)
                            {                        
                                foreach (int i in selects) {
                                    CarModel carModel = apdat_.carModels_[i];
                                    carModel.AddStock(1);
                                }

                                apdat_.ExecEvent(130, null);
                            }
                            else
                            {
                                // 使用アイテム情報の通知
                                Push(MakeEvent(15, itemData.name_, new int[]{ 3, itemData.id_ }, false));

                                // 獲得通知
                                foreach (int i in selects) {
                                    SubForm gotCarNotfiy = MakeGetEvent(3, i, 1, false);
                                    gotCarNotfiy.winFlag_ = 2;
                                    gotCarNotfiy.bool1_ = true;
                                    Push(gotCarNotfiy);
                                }
                            }

                            // The full useNum is subtracted in both branches.
                            itemData.SubStock(useNum);
                        };

                        // With exactly one in stock, or when Check(4) is false, a single item is
                        // used at once. Otherwise a quantity selector is pushed and its callback
                        // passes the chosen count to useItem.
                        if (itemData.GetStock() == 1 || !itemData.Check(4))
                        {
                            useItem(1);
                        }
                        else
                        {
                            Push(CreateItemUseNumSelect(itemData), delegate(int useNum) {
                                useItem(useNum);
                            });
                        }
                    }
                    // 拡張カード引換券の使用
                    else if(itemData.type_ == 9)
                    {
                        // The draw pool holds chip models that are non-null, have a non-zero
                        // state_, are not infinite and are not at their stock limit.
                        Vector<ChipModel> chipModels = new Vector<ChipModel>();
                        foreach (ChipModel chipModel in apdat_.chipModels_)
                        {
                            if (chipModel == null || chipModel.state_ == 0 || chipModel.IsInifinity() || chipModel.IsStockLimit())
                            {
                                continue;
                            }

                            chipModels.Add(chipModel);
                        }

                        // If every chip is excluded, event 30 is fired and no item is consumed.
                        if (chipModels.IsEmpty())
                        {
                            // 解放し切っている
                            apdat_.ExecEvent(30, null);
                            return true;
                        }

                        Action<int> useItem = delegate(int useNum) {

                            if (useNum <= 0)
                            {
                                return;
                            }

                            // usedItemNum counts the draws actually made. When the pool empties
                            // early it is smaller than useNum, and only that many items are
                            // subtracted at the end.
                            int usedItemNum = 0;

                            if (useNum >= 10)
                            {
                                for (int i = 0; i < useNum; i++)
                                {
                                    // 使用数の増加
                                    usedItemNum++;

                                    int chipModelId = Lib.RandomElement<ChipModel>(chipModels).id_;

                                    ChipModel chipModel = apdat_.chipModels_[chipModelId];
                                    // In the bulk path the stock is added at once, so IsStockLimit
                                    // can drop a chip from the pool as soon as it is full.
                                    chipModel.AddBuildStock(1);

                                    if (chipModel.IsStockLimit())
                                    {
                                        chipModels.Remove(chipModel);
                                    }

                                    if (chipModels.IsEmpty())
                                    {
                                        break;
                                    }
                                }

                                apdat_.ExecEvent(131, null);
                            }
                            else
                            {
                                // 使用アイテム情報の通知
                                Push(MakeEvent(15, itemData.name_, new int[]{ 4, itemData.id_ }, false));

                                // finalCounters is indexed by chip id_ and sized to the full
                                // chipModels_ array. It records how many times each chip has been
                                // drawn in this use.
                                int[] finalCounters = new int[apdat_.chipModels_.Length];

                                for (int i = 0; i < useNum; i++)                            
                                {
                                    // 使用数の増加
                                    usedItemNum++;

                                    // テーブルからランダムにひとつだけ要素を抽出
                                    int randomChipModelId = Lib.RandomElement<ChipModel>(chipModels).id_;
                                    ChipModel randomChipModel = apdat_.chipModels_[randomChipModelId];

                                    // 抽出したチップを数える
                                    finalCounters[randomChipModelId]++;

                                    // 獲得通知の生成
                                    SubForm dialog = MakeGetEvent(4, randomChipModelId, 1, false);
                                    dialog.winFlag_ = 2;
                                    dialog.bool1_ = true;
                                    Push(dialog);

                                    // The small-count path does not add stock itself, so it checks
                                    // the limit with the pending count. For example, if a chip
                                    // would hit its limit after 2 more, its second draw removes it
                                    // from the pool.
                                    if (randomChipModel.IsStockLimitIfAdd(finalCounters[randomChipModelId]))
                                    {
                                        // 在庫が上限に達したら、テーブルから目的のチップを削除する
                                        chipModels.Remove(randomChipModel);
                                    }

                                    if(chipModels.IsEmpty())
                                    {
                                        // もし、テーブルが空だったら抽出処理を終わる
                                        break;
                                    }
                                }
                            }

                            // Subtracts only the items actually drawn in either branch, which can
                            // be fewer than useNum.
                            itemData.SubStock(usedItemNum);
                        };

                        if (itemData.GetStock() == 1 || !itemData.Check(4))
                        {
                            useItem(1);
                        }
                        else
                        {
                            Push(CreateItemUseNumSelect(itemData), delegate(int useNum) {
                                useItem(useNum);
                            });
                        }                    
                    }
                    // スポットパスの使用
                    else if(itemData.type_ == 10)
                    {
                        // Types 10, 11 and 15 are all handed to UseItem with the selected item.
                        UseItem(itemData);
                    }
                    // エレベーターパスの使用
                    else if(itemData.type_ == 11)
                    {
                        UseItem(itemData);
                    }
                    // スーパー広告花の使用
                    else if(itemData.type_ == 15)
                    {
                        UseItem(itemData);
                    }
                    // フィーバーゲージアップの使用
                    else if(itemData.type_ == 18)
                    {
                        // フィーバー中か、「使用したら必ずフィーバーゲージが100%以上になる場合」は使用不可能にする
                        if(apdat_.game_.IsFever() || apdat_.game_.WillFeverGaugeFull())
                        {
                            // During fever, or when WillFeverGaugeFull reports the gauge would be
                            // full, event 132 fires and nothing is used.
                            apdat_.ExecEvent(132, null);
                            return true;
                        }

                        Action<int> useItem = delegate(int useNum) {

                            if (useNum <= 0)
                            {
                                return;
                            }

                            int usedItemNum = 0;
                            int totalRate = 0;

                            // Rolls are added up until they cover the gap to 100 percent. For
                            // example, with the gauge at 70 the gap is 30, and rolls of 12, 15 and
                            // 9 reach 36 on the third roll. The total is then clamped to 30 and
                            // the loop stops with usedItemNum 3, even if useNum was 5.
                            int feverRateNeeded = 100 - apdat_.game_.GetFeverGaugeRate();

                            for (int i = 0; i < useNum; i++)
                            {
                                usedItemNum++;
                                totalRate += Lib.Random(itemData.value_);

                                // フィーバーゲージの値が上限を超えないようにする
                                if(totalRate >= feverRateNeeded)
                                {
                                    totalRate = feverRateNeeded;
                                    break;
                                }
                            }

                            apdat_.game_.AddFeverGaugeByPercentage(totalRate);

                            // Only the items whose rolls were counted are subtracted, so the rest
                            // stay in stock.
                            itemData.SubStock(usedItemNum);

                            // The two message arguments are joined with a tab, which LT appears to
                            // split into <0> and <1>.
                            Push(CreateMessageBox(LT("<0>を<1>個使用しました。", itemData.name_ + "\t" + usedItemNum)));
                        };

                        if (itemData.GetStock() == 1 || !itemData.Check(4))
                        {
                            useItem(1);
                        }
                        else
                        {
                            Push(CreateItemUseNumSelect(itemData), delegate(int useNum) {
                                useItem(useNum);
                            });
                        }
                    }
                }
                else if (mode_ == 2 || mode_ == 1)
                {
                    // In modes 1 and 2 an empty list pops the form. An item with no stock fires
                    // event 12 and keeps the box open.
                    if (ary1_.IsEmpty())
                    {
                        return Pop();
                    }

                    ItemData itemData = ary1_.ElementAt(select_) as ItemData;
                    if (itemData.GetStock() <= 0)
                    {
                        apdat_.ExecEvent(12, null);
                        return true;
                    }

                    // The selected item's id_ is passed back through result_ for whoever pushed
                    // this box.
                    result_ = itemData.id_;
                    return Pop();
                }
            }

            // Soft label 3 closes the box in every mode without changing result_.
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }

            return true;
        }

        private void DrawItemBox(Graphics g)
        {
            // The title shows the number of item kinds in ary1_, not the total quantity.
            DrawWindow(g, LT("アイテム") + " " + LT("全<0>種", ary1_.Size()), 0);

            int x = 12;
            int y = 35;

            // An empty list shows a message and returns before select_ is used to read ary1_.
            if (ary1_.IsEmpty())
            {
                g.SetColor(AppData.ColorBlack);
                g.DrawString("アイテムがありません", 10, 50);
                return;
            }

            DrawScrollList(g, x, y);

            x = 7;
            y = 195;

            Lib.FillBox(g, x, y, 217, 40, AppData.ColorWhite);

            // select_ indexes the highlighted entry. textAry_ holds the detail strings for that
            // entry, built in InitItemBox and refreshed in UpdateItemBox.
            ItemData itemData = ary1_.ElementAt(select_) as ItemData;

            // 選択しているリストの情報表示
            DrawItemParamBox(g, x + 2, y + 3, itemData, textAry_);

            // 決定 or 利用ボタン
            if (mode_ == 1 || mode_ == 2)
            {
                // Modes 1 and 2 label the button for confirming a pick. Mode 0 uses a use label,
                // swapped for an equip-only notice on type 0 items.
                DrawButton(g, "決定", 71, 242, 94, 5, 65561, null);
            }
            else if (mode_ == 0)
            {
                string text = "使う";
                if (itemData.type_ == 0)
                {
                    text = "装備専用です";
                }
                DrawButton(g, text, 71, 242, 94, 5, 65561, null);                
            }
        }

        /// <summary>
        /// アイテム装備演出
        /// </summary>
        public static SubForm CreateItemEquip(ItemData item, Building building, int[] oldParams, int oldAttributeValue)
        {
            // oldParams must hold the building's six parameters from before equipping, in the
            // order used by InitItemEquip. oldAttributeValue is the attribute value from before
            // equipping.
            return new SubForm(TYPE_ITEM_EQUIP){item_ = item, building_ = building, array1_ = oldParams, value1_=oldAttributeValue};
        }

        private void InitItemEquip()
        {
            // Builds the post-equip parameters, compares them with array1_, and keeps a display
            // row for each parameter that rose. If none rose, it falls back to a single
            // attribute-gain line.
            processStep_ = 0;

            // アイテム装備後の施設状態を取得する
            int[] newParams = new int[]{
                    building_.GetQuality(true),
                    building_.GetStockMax(),
                    building_.GetCharge(),
                    0,//アルバイト数にあたるパラメータはないのでゼロ入力
                    0,//装備効果追加予定のパラメータはまだないのでゼロ入力
                    building_.GetRent(),
                };

            // アイテム装備前後の施設状態の差分を数える
            int[] diffParams = new int[6];
            // array1_ must have at least six entries, in the order quality, stock max, charge, two
            // unused slots and rent.
            for (int i = 0; i < 6; i++)
            {
                diffParams[i] = newParams[i] - array1_[i];
            }

            // 装備効果テキストの生成
            ary1_ = new Vector();
            // Rent is skipped for buildings that do not pay rent. Index 2 is shown only when
            // rewardType_ is 1. Any parameter whose difference is zero or less is dropped.
            for (int i = 0; i < 6; i++)
            {
                // 家賃を支払っていない施設ならば、家賃を飛ばす
                if (i == 5 && !building_.IsRent())
                {
                    continue;
                }

                // 得意客専門施設でなければ、「お客有り目安」を飛ばす
                if (i == 2 && building_.model_.rewardType_ != 1)
                {
                    continue;
                }

                // 向上値がゼロ以下の施設値は数えない
                if (diffParams[i] <= 0)
                {
                    continue;
                }

                // 向上値が見つかった施設値は、「施設名」「施設値」「向上値」の順に、ユーザー向け文字列に変換して格納する
                ((Vector)ary1_).Add(new String[]{
                    ChipModel.PARAM_NAMES[i],
                    i == 5 ? ChipModel.PARAM_PREFIXES[i] + YEN("万", newParams[i]) : LT(ChipModel.PARAM_FORMATS[i], newParams[i]),
                    i == 5 ? LT("(+<0>)", YEN("万", diffParams[i])) : LT("(+<0>)", diffParams[i])
                    });
            }

            // 施設値に変化が見られなかったならば、属性値の向上を調べる
            if(((Vector)ary1_).IsEmpty())
            {
                // This fallback runs only when no parameter row was added. It then reports a
                // positive attribute gain for buildings whose attribute is above zero.
                int attribute = building_.model_.attribute_;

                int newAttributeValue = building_.GetAttributeValue();
                int oldAttributeValue = value1_;

                int attributeValueDiff = newAttributeValue - oldAttributeValue;

                if (attribute > 0 && attributeValueDiff > 0)
                {
                    // The attribute icon is inserted as a pic tag using
                    // ATTRIBUTE_PIC_KEYS[attribute], so the attribute must be a valid index into
                    // that array.
                    string attributeName = "<pic=" + main.AppData.ATTRIBUTE_PIC_KEYS[attribute] + ">";
                    ((Vector)ary1_).Add(new String[]{
                        LT("<0> +<1>", attributeName + "\t" + attributeValueDiff)
                        });
                }
            }
        }

        /// <summary>
        /// Uses the same three-step slide-in, wait and slide-out sequence as UpdateItemBuy.
        /// </summary>
        private bool UpdateItemEquip()
        {
            if (processStep_ == 0)
            {
                frame_++;

                if(frame_ > 3)
                {
                    frame_ = 0;
                    processStep_ = 1;
                }
            }
            else if (processStep_ == 1)
            {
                if (canvas_.CheckKeyPulse(1048576))
                {
                    processStep_ = 2;
                }
            }
            else if (processStep_ == 2)
            {
                frame_++;

                if (frame_ > 3)
                {
                    return Pop();
                }
            }

            return true;
        }

        /// <summary>
        /// Draws the equip banner. It shows a no-effect line when ary1_ is empty, the single string
        /// when there is one one-string entry (the attribute fallback), and otherwise a row of
        /// name, value and yellow gain columns.
        /// </summary>
        private void DrawItemEquip(Graphics g)
        {
            AppData.SetOffsetPosCenter(g, 225, 48);

            int x = 0;
            int alpha = 255;
            if (processStep_ == 0)
            {
                x = Graph.Easing(-10, 0, 3, frame_, -100);
                alpha = Graph.Easing(0, 255, 3, frame_, -100);
            }
            else if (processStep_ == 2)
            {
                x = Graph.Easing(0, 10, 3, frame_, -100);
                alpha = Graph.Easing(255, 0, 3, frame_, -100);
            }

            g.SetRenderMode(1, alpha);

            Lib.FillBox(g, 0, x, 225, 48, new int[] { MyFormBase.Color(130, 154, 255, 255), AppData.ColorWhite, MyFormBase.Color(48, 97, 199, 255) });

            // 文字
            g.SetColor(AppData.ColorWhite);
            g.DrawStringBold(LT("<0> をセット", item_.name_), 112, x + 8, AppData.ColorBlack, 2);
            
            Vector items = ary1_;
            int size = items.Size();
            if (size == 0)
            {
                g.DrawStringBold("効果がありませんでした", 112, x + 25, AppData.ColorBlack, 2);
            }
            else
            {
                String[] strs = items.ElementAt(0) as String[];
                // Parameter rows hold three strings, so a single row still uses the column layout.
                // Only the attribute fallback row has one string.
                if (size == 1 && strs.Length == 1)
                {
                    g.DrawStringBold(strs[0], 112, x + 25, AppData.ColorBlack, 2);
                }
                else
                {
                    for (int i = 0; i < size; i++)
                    {
                        String[] item = items.ElementAt(i) as String[];
                        // Centres the columns on 112 with an 89-pixel spacing, shifted 10 more
                        // pixels left per column. For example, with two rows the first column is
                        // at 112-44 = 68 and the second at 68+89-10 = 147.
                        int xx = 112 - (size - 1) * 89 / 2 + i * 89 - i * 10;
                        int yy = x + 25;
                        g.SetColor(AppData.ColorWhite);
                        g.DrawStringBold(item[0], xx, yy, AppData.ColorBlack, 4);
                        g.DrawStringBold(item[1], xx + 5, yy, AppData.ColorBlack);
                        g.SetColor(AppData.ColorYellow);
                        // The yellow gain is placed 2 pixels after the measured width of the value
                        // string, which itself starts 5 pixels right of the name's anchor.
                        g.DrawStringBold(item[2], xx + 5 + Lib.StringWidth(g, item[1]) + 2, yy, AppData.ColorBlack);
                    }
                }
            }
            
            g.SetRenderMode();

            GameView.AddTouch(2);
        }
        #region ★[ハイスコア]
        /// <summary>
        /// The high score screen needs no setup, and its state lives in select_.
        /// </summary>
        private void InitHighscore()
        {
        }
        /// <summary>
        /// When the 1048576 pulse arrives with select_ 0, the score sound fires and SubForm(6) is
        /// pushed below a form created for the play-point ranking number. With select_ 1, or on
        /// soft label 3, the form pops.
        /// </summary>
        private bool UpdateHighscore()
        {
            if (canvas_.CheckKeyPulse(1048576))
            {
                if (select_ == 0)
                {
                    // リザルト終了音（スコア）
                    apdat_.ExecEvent(99, null);

                    // 送信ウィンドウのみ残し
                    Push(new SubForm(6));

                    // 送信処理
                    return Push(CreateLobi(1, lobi.MyLobi.RANKING_NUMBER_PLAY_POINT));
                }
                else if (select_ == 1)
                {
                    return Pop();
                }
            }

            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }

            return true;
        }
        /// <summary>
        /// Draws the yearly high score, formatted with commas and a "pt" suffix, over a background
        /// image, flanked by four animated characters, then the buttons for the current
        /// configuration.
        /// </summary>
        private void DrawHighscore(Graphics g)
        {
            DrawWindow(g, "ハイスコア", 0);

            int x = 3;
            int y = 29;

            apdat_.resCom2_.DrawSeb(g, x, y, 103);

            int xx = x + 18;
            int yy = y + 20;
            Lib.FillBox(g, xx, yy, 194, 48, new int[]{ MyFormBase.Color(170, 170, 170, 192), MyFormBase.Color(255, 255, 255, 192) });
            g.SetColor(AppData.ColorYellow);
            g.DrawStringBold("年間スコア", xx + 97, yy + 5, AppData.ColorDarkGray, 2);
            g.PushFont(16);
            g.SetColor(AppData.ColorBlack);
            g.DrawString(LT("<0>pt", Comma(apdat_.GetHighScore())), xx + 97, yy + 25, 2);
            g.PopFont();

            // キャラクター
            apdat_.DrawChara(g, x + 24, y + 115, 38, loopCounter_, 34, 100);
            apdat_.DrawChara(g, x + 46, y + 115, 38, loopCounter_, 34, 100);
            apdat_.DrawChara(g, x + 182, y + 115, 44, loopCounter_, 37, 100);
            apdat_.DrawChara(g, x + 204, y + 115, 44, loopCounter_, 38, 100);

            // ボタン
            x = 41;
            y = 165;
            // APPLI_TYPE 2 shows the ranking and close buttons. APPLI_TYPE 3 shows only a close
            // button, centred using winW_. Other values draw no buttons.
            if (kairo.common.cfg.Config.APPLI_TYPE == 2)
            {
                DrawHighscoreButton(g, "ランキング\nを見る", x, y, 0);
                DrawHighscoreButton(g, "閉じる", x + 81, y, 1);
            }
            else if (kairo.common.cfg.Config.APPLI_TYPE == 3)
            {
                DrawHighscoreButton(g, "閉じる", (winW_ - 74) / 2, y, 1);
            }
        }
        #endregion
        #region [マップをロード]
        /// <summary>
        /// マップをロード
        /// </summary>
        public static SubForm CreateMapLoad(int mapDataId, bool save, bool newGame, bool firstGame)
        {
            // value1_ is the save slot. bool1_ adds a pushed SubForm(6) before loading. bool2_
            // forces a new game. bool3_ is passed to NewGame.
            return new SubForm(TYPE_MAP_LOAD){
                value1_ = mapDataId,
                bool1_ = save,
                bool2_ = newGame,
                bool3_ = firstGame
                };
        }

        private void InitMapLoad()
        {
            // Without the save flag the sequence starts directly at the fade-out step.
            processStep_ = bool1_ ? 0 : 1;
        }

        /// <summary>
        /// Step 0 pushes SubForm(6). Step 1 fades to black over 10 frames and removes the title
        /// form. Step 2 rebuilds game data and pushes the game form. Step 3 fades back in over 10
        /// frames and pops.
        /// </summary>
        private bool UpdateMapLoad()
        {
            if (processStep_ == 0)
            {
                processStep_ = 1;
                // processStep_ is advanced before the push, so the fade starts when this form
                // updates again.
                return Push(new SubForm(6));
            }
            else if (processStep_ == 1)
            {
                if (++frame_ > 10)
                {
                    formMan_.RemoveForm(apdat_.frmTitle_);
                    processStep_ = 2;
                }
            }
            else if (processStep_ == 2)
            {
                // The old game form is removed before AllInit, so the reload starts from a fresh
                // state.
                formMan_.RemoveForm(apdat_.frmGame_);

                apdat_.AllInit();
                kairo.unity.util.Property pro = apdat_.sysSave_.pros[value1_];

                // A new game starts when bool2_ is set or when ints[1] of the slot's property is
                // -1. Otherwise the saved game in that slot is loaded.
                if (bool2_ || pro.ints[1] == -1)
                {
                    if (!apdat_.NewGame(value1_,bool3_))
                    {
                        formMan_.RemoveAllForms();

                        // On failure every form is removed and only the error message is pushed.
                        return Push("ゲームの開始に失敗しました");
                    }
                }
                else
                {
                    // The chosen slot is written to currentSaveSlot_ and to sysSave_.ints[6], and
                    // the system save is written. LoadGame then reads the slot back from ints[6].
                    AppData.currentSaveSlot_ = value1_;
                    apdat_.sysSave_.ints[6] = value1_;
                    apdat_.SaveSystem();

                    apdat_.AllInit();
                    apdat_.InitGameData();
                    apdat_.LoadGame(apdat_.sysSave_.ints[6], null);

                    apdat_.OnGameLoaded();
                }

                // 季節の反映
                apdat_.ChangeMapChipResource(apdat_.GetSeason());

                // The game form is pushed after the season resources are swapped. frame_ is zeroed
                // so that step 3's fade-in counts from the start.
                formMan_.Push(this, apdat_.frmGame_, true);
                processStep_ = 3;
                frame_ = 0;
            }
            else if (processStep_ == 3)
            {
                if (++frame_ > 10)
                {
                    // After more than 10 frames the loader pops itself, revealing the game form.
                    Pop();
                }
            }

            return true;
        }

        /// <summary>
        /// Only steps 1 to 3 draw, each over the full game area with the origin reset to 0,0. Step
        /// 0 draws nothing.
        /// </summary>
        private void DrawMapLoad(Graphics g)
        {
            if (processStep_ == 1)
            {
                g.SetOrigin(0, 0);
                // The black overlay's alpha eases from 0 to 255 over the 10 counted frames, so the
                // screen fades out.
                int rate = Graph.Easing(0, 255, 10, frame_, -100);
                Lib.FillAlpha(g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), rate);
            }
            else if (processStep_ == 2)
            {
                g.SetOrigin(0, 0);
                // While loading, the screen is solid black with a loading image and text centred
                // in a 180x80 area.
                Lib.FillBox(g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), MyFormBase.Color(0, 0, 0, 255));

                AppData.SetOffsetPosCenter(g, 180, 80);
                apdat_.resCom2_.DrawSeb(g, 0, 0, 105);
                g.SetColor(AppData.ColorWhite);
                g.DrawStringBold("ただいま読み込み中…", 90, 90, AppData.ColorBlack, 2);
            }
            else if (processStep_ == 3)
            {
                g.SetOrigin(0, 0);
                // The overlay eases from 255 back to 0 as frame_ runs toward 10, so the screen
                // fades back in over the game form.
                int rate = Graph.Easing(255, 0, 10, frame_, 80);
                Lib.FillAlpha(g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), rate);
            }
        }
        #endregion
        /// <summary>
        /// 商人一覧画面
        /// </summary>
        public static SubForm CreateTraderSelect(Building building)
        {
            // Creates a trader list screen for the given building, which is stored in building_.
            return new SubForm(TYPE_TRADER_SELECT){building_ = building};
        }
    }

    #endregion
}
