/*
 * Implements several small SubForm screens, each as a Create factory with Init, Update and Draw
 * methods, plus the touch routing and teardown shared by every form type. Factories stash their
 * arguments in the generic value1_ to value4_ fields, whose meaning differs per form type. Update
 * methods return true to keep the form alive, or the result of Pop or Push to close it or stack
 * another form. Draw methods register touch areas through GameView.AddTouch. Touch values pack a
 * category in the upper 16 bits and an index in the lower 16 bits, and GetTouchValue and
 * SetTouchValue map each category onto fields such as select_ and page_.
 */
using System.Linq;
using System.Collections.Generic;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using data;
using ext.util;
using game;
using main;
using surface;

namespace form{
    public partial class SubForm : MyFormBase, JRunnable{
        /// <summary>
        /// Reads value1_ as the season event index, value2_ as the walking character, value3_ as
        /// the number of walkers and value4_ as an optional second character (-1 for none);
        /// processStep_, frame2_ and frame3_ drive the later animation stages.
        /// </summary>
        private void DrawSeasonEvent(Graphics g){
            data.SeasonEventData ev = apdat_.seasonEventData_[value1_];
            Character charaBase = apdat_.characters_[value2_];
            
            // Both easings read loopCounter2_, so the panel fades in from fully transparent while
            // its vertical offset shrinks from 15 to 0, sliding it up into place.
            int alpha = Graph.Easing(0, 0xff, 5, loopCounter2_, 80);
            int offsetY = Graph.Easing(15, 0, 5, loopCounter2_, 80);
            g.SetRenderMode(Graphics.RENDERMODE_TRANS, alpha);

            AppData.SetOffsetPosCenter(g, 240, 140, offsetY);
            
            Lib.FillBox(g, 0, 0, 240, 140, Color(32, 57, 110, 255));
            resEvent_.DrawSeb(g, 5, 5, 1);

            // Walkers start at x around 250, beyond the 5..235 inner area, so this clip hides them
            // until they walk in; the matching PopClip must come before the header is drawn
            // outside it.
            g.ClipRect(5, 5, 230, 130);

            int randomEventNum = value3_;
            int deltaX = randomEventNum * 12;

            // Iterates from the last walker down to index 0, so the leading walker is drawn last
            // and overlaps the ones behind it.
            for (int i = randomEventNum - 1; i >= 0; i--){
                // The scroll grows 2 px per tick and is capped so the group stops once about half
                // of background width plus group width has passed; with value3_ = 3 the group
                // width is 36 px.
                int deltaX2 = loopCounter2_ * 2;
                if (deltaX2 > (EventBgWidth + deltaX) / 2 + 8)
                    deltaX2 = (EventBgWidth + deltaX) / 2 + 8;

                // Walkers trail each other by 12 px; at loopCounter2_ = 10 walker 2 sits at 250 -
                // 20 + 24 = 254, still clipped.
                int x = 250 - deltaX2 + i * 12;
                int y = 85;

                apdat_.DrawHuman(g, x, y, 6, loopCounter2_ + i, value2_);
                // Only the leading walker speaks, and only while loopCounter2_ is between 31 and
                // 59; loopCounter2_ % 20 / 10 alternates 0 and 1 every 10 ticks to bob the bubble
                // by one pixel.
                if (i == 0){
                    if (loopCounter2_ > 30 && loopCounter2_ < 60){
                        DrawFukidashi(g, "たのしみ", x, y-26+loopCounter2_%20/10, AppData.ColorBlack);
                    }
                }
            }

            // The second figure appears only in processStep_ 1, slides in by 2 px per frame3_ tick
            // and stops after 123 px, at x = 127.
            if (value4_ != -1){
                if (processStep_ == 1){
                    int deltaX2 = frame3_ * 2;
                    if (deltaX2 > 123)
                        deltaX2 = 123;

                    int x = 250 - deltaX2;
                    int y = 97;

                    apdat_.DrawHuman(g, x, y, 6, loopCounter2_, value4_);
                }
            }

            g.PopClip();

            Lib.FillBox(g, 18, 8, 204, 22, new int[]{
              Color(71, 133, 61, 255), 
              Color(65, 250, 37, 255)});

            textLay_.Draw(g, 18, 8);

            // The font depends on Jp(); the PopFont further down must stay paired with this push.
            g.PushFont(Jp() ? FONT_12 : FONT_10);

            Lib.FillBox(g, 18, 101, 204, 32, new int[]{
              Color(71, 87, 72, 255), 
              Color(217, 254, 211, 255)});

            int dx = Graph.Easing(0, value3_, 30, frame2_ - 10, 100);
            // The message slides from 32 px above down to its resting position as frame2_
            // advances, and the clip keeps it inside the text box while it moves.
            int dy = Graph.Easing(-32, 0, 30, frame2_, 0);
            g.ClipRect(19, 102, 202, 30);
            g.SetColor(AppData.ColorBlack);
            g.DrawString(text_, 120, 117 + dy, 34);
            g.PopClip();

            g.PopFont();

            // frame2_ = 40 is the threshold both for showing the continue icon and for switching
            // the touch registration below from 6 to 2.
            if (frame2_ >= 40){
                apdat_.resCom_.DrawSeb(g, 208, 124, 47);
            }

            // Restores the normal render mode; without it, later drawing would inherit this
            // panel's translucency.
            g.SetRenderMode();

            if (frame2_ < 40){
                GameView.AddTouch(6);
            } else {
                GameView.AddTouch(2);
            }


        }
        #region FORM_LOBI





		/// <summary>
		/// Stores the type in value1_ and the number in value2_ for UpdateLobi.
		/// </summary>
		public static SubForm CreateLobi(int type, int number){
			return new SubForm(TYPE_LOBI){value1_=type, value2_=number};
		}
		private void InitLobi(){

		}
		/// <summary>
		/// Opens the external screen on the first update and pops straight away, so this form has
		/// no lifetime of its own; Init and Draw are empty.
		/// </summary>
		private bool UpdateLobi(){
			lobi.MyLobi.GetInstance().Open(value1_, value2_);
			return Pop();
		}
		private void DrawLobi(Graphics g){

		}
        #endregion
        #region FORM_TOWN_DEVELOP_COMPLETE

		/// <summary>
		/// value4_ holds the population before the bonus; the other three arguments are the bonuses
		/// applied.
		/// </summary>
		public static SubForm CreateTownDevelopComplete(int propertyBonus, int populationBonus, int routePointBonus, int oldPopulation){
			return new SubForm(TYPE_TOWN_DEVELOP_COMPLETE){value1_=propertyBonus, value2_=populationBonus, value3_=routePointBonus, value4_=oldPopulation};
		}
		private void InitTownDevelopComplete(){
            // Save slot 29 is read as the route point total after the bonus, so subtracting
            // value3_ below recovers the earlier value.
            int population = apdat_.save_.ints[AppData.SAVEI_POP];
            int routePoint = apdat_.save_.ints[29];

            // array1_ holds the before values and array2_ the after values, index-aligned with the
            // labels; with routePoint 120 and bonus 20 the route row shows 100 → 120.
            array1_ = new int[]{value4_, routePoint - value3_};
            array2_ = new int[]{population, routePoint};   

            textAry_ = new string[]{"人口", "路線Pt"};   
            // Each format string substitutes its row's number at <0>.
            textAry2_ = new string[]{"<0>人", "<0>"};    

            jingle_ = 9;         
		}
		private bool UpdateTownDevelopComplete(){
            
            // Holding select runs the loop four times per update, so the reveal reaching frame_ 40
            // takes 10 updates instead of 40.
            int fast = (canvas_.CheckKeyState(Canvas.SELECT_PRESSED)) ? 4 : 1;

            for (int i = 0; i < fast; i++){
                // Advancing sprite 47 inside the loop makes its animation speed up along with the
                // reveal.
                apdat_.resCom_.seb[47].Frame();
                if (frame_ < 40){
                    frame_++;
                } else if (canvas_.CheckKeyPulse(Canvas.SELECT_PRESSED)){
                    return Pop();
                }
            }

            return true;
		}
		private void DrawTownDevelopComplete(Graphics g){
            DrawWindow(g, "研究完了", 0);            

            apdat_.resCom2_.DrawSeb(g, 3, 28, 141);
            apdat_.DrawChara(g, 38, 146, 41, loopCounter_, 34, 200);
            apdat_.DrawChara(g, 198, 146, 41, loopCounter_, 28, 200);

            Lib.DrawTextBox(g, "周辺への投資完了!!", AppData.ColorWhite, 37, 44, 161, 30, new int[]{
                Color(78, 78, 78, 255), 
                AppData.ColorWhite, 
                Color(63, 194, 251, 255)});

            Lib.FillBox(g, 4, 161, 228, 74, AppData.ColorWhite);
            
            // The clip height eases from 0 to 74, the full box height, as frame_ goes to 40,
            // revealing the result text top-down.
            int dy = Graph.Easing(0, 74, 40, frame_, 0);
            g.ClipRect(4, 161, 228, dy);
            g.SetColor(65,65,65);
            g.DrawString(apdat_.map_.GetMapData().name_, 118, 166, HCENTER);
            g.DrawString(LT("お客の財産+<0>万UP", value1_), 118, 184, HCENTER);

            DrawStringArray(g, textAry_, 9, 200, 16, Color(65,65,65,255), 1, 12);
            DrawValueStrArray(g, array1_, textAry2_, 140, 200, 16, Color(159,159,159,255), 4);
            // Places one arrow per row between the before and after columns, using the same 16 px
            // row pitch as DrawValueStrArray.
            for (int i = 0; i < 2; i++){
                g.DrawString("→", 147, 200+i*16);
            }

            DrawValueStrArray(g, array2_, textAry2_, 165, 200, 16, Color(65,65,65,255), 1);

            g.PopClip();
                

            if (frame_ >= 40){
                apdat_.resCom_.DrawSeb(g, 219, 227, 47);
            }

            if (frame_ < 40){
                GameView.AddTouch(6);
            } else {
                GameView.AddTouch(2);
            }
		}
        #endregion
        #region FORM_PAY_COST

		/// <summary>
		/// OnPaidCost gets true when the cost was paid in the requested currency and false when
		/// coins were paid as a substitute.
		/// </summary>
		public static SubForm CreatePayCost(int cost, int currency, PaidCostMethod paidCostMethod){
			return new SubForm(TYPE_PAY_COST){value1_=cost, value2_=currency, OnPaidCost=paidCostMethod};
		}
		private void InitPayCost(){
            
		}
		/// <summary>
		/// Works over two updates when a substitute is offered: the first tries to pay and may push
		/// a coin confirmation dialog, and the next update after that dialog returns handles its
		/// result.
		/// </summary>
		private bool UpdatePayCost(){
            int cost = value1_;
            int currency = value2_;

            // dialog_ is cleared before its result is read, so a returned dialog is handled only
            // once; a result of 0 is taken as accepting the coin payment, and any other result
            // closes without paying.
            if (dialog_ != null) {
                SubForm dialog = dialog_;
                dialog_ = null;

                if (dialog.result_ == 0) {
                    int coin = dialog.value1_;
                    // A successful coin payment reports false to the callback; a failed one still
                    // closes the form without calling it.
                    if (apdat_.PayCost(coin, main.AppData.CostPayer.Coin)) {
                        OnPaidCost(false);
                    }
                    return Pop();
                } else {
                    return Pop();
                }
            }

            if (apdat_.PayCost(cost, currency)){
                OnPaidCost(true);
                return Pop();
            }
            // Coins have no substitute currency, so a coin shortfall simply closes the form.
            if(currency == main.AppData.CostPayer.Coin){
                return Pop();
            }
            if(currency == main.AppData.CostPayer.Money){
                // The coin equivalent is stored on the dialog so that the branch above can charge
                // exactly the amount that was shown.
                int coin = apdat_.GetMoneyProxyCoin(cost);
                dialog_ = MakeDialog(LT("お金が足りません\nコイン<0>枚で支払いますか?", coin), LT("[c<0>]支払う", coin), 0, "メッセージ");
                dialog_.value1_ = coin;
                return Push(dialog_);
            }
            if(currency == main.AppData.CostPayer.Point){
                int coin = apdat_.GetPointProxyCoin(cost);
                dialog_ = MakeDialog(LT("ポイントが足りません\nコイン<0>枚で支払いますか?", coin), LT("[c<0>]支払う", coin), 0, "メッセージ");
                dialog_.value1_ = coin;
                return Push(dialog_);
            }

            
            return true;
		}
		private void DrawPayCost(Graphics g){
            
		}
        #endregion
        #region FORM_BACKGROUND_LOAD

        private void InitBackgroundLoad(){
            // Clears leftover touch effects so nothing from the previous screen animates over the
            // loading panel.
            TouchEffectManager.GetInstance().Clear();
        }
        private bool UpdateBackgroundLoad(){
            // Waits 10 updates before the level call, giving the loading message time on screen
            // before that work runs in this update.
            if (frame_ < 10){
                frame_++;
                return true;
            }

            // The level change runs once, and then the form removes itself.
            apdat_.map_.LevelBackgroundUp();
            return Pop();
        }
        private void DrawBackgroundLoad(Graphics g){
            AppData.SetOffsetPosCenter(g, 180, 80);
            apdat_.resCom2_.DrawSeb(g, 0, 0, 105);
            g.SetColor(AppData.ColorWhite);
            g.DrawStringBold("ただいま読み込み中…", 90, 90, AppData.ColorBlack, HCENTER);
            g.DrawStringBold("しばらくお待ちください", 90, 105, AppData.ColorBlack, HCENTER);
            g.PushFont(FONT_10);
            g.DrawStringBold("※機種によっては1分ほどかかる場合があります。", 90, 120, AppData.ColorBlack, HCENTER);
            g.PopFont();
        }
        #endregion
        #region FORM_ENTRANCE_LOAD

        /// <summary>
        /// Same pattern as the background load: clear touch effects, wait 10 updates, run the level
        /// step once, then pop.
        /// </summary>
        private void InitEntranceLoad(){
            TouchEffectManager.GetInstance().Clear();
        }
        private bool UpdateEntranceLoad(){
            if (frame_ < 10){
                frame_++;
                return true;
            }

            apdat_.map_.LevelEntranceUp();
            return Pop();
        }
        private void DrawEntranceLoad(Graphics g){
            AppData.SetOffsetPosCenter(g, 180, 80);
            apdat_.resCom2_.DrawSeb(g, 0, 0, 105);
            g.SetColor(AppData.ColorWhite);
            g.DrawStringBold("ただいま読み込み中…", 90, 90, AppData.ColorBlack, HCENTER);
            g.DrawStringBold("しばらくお待ちください", 90, 105, AppData.ColorBlack, HCENTER);
            g.PushFont(FONT_10);
            g.DrawStringBold("※機種によっては1分ほどかかる場合があります。", 90, 120, AppData.ColorBlack, HCENTER);
            g.PopFont();
        }
        #endregion
        #region FORM_AFFINITY_LIST
        
		/// <summary>
		/// Uses form type 65 directly instead of a named constant.
		/// </summary>
		public static SubForm CreateAffinityList(ChipModel model){
			return new SubForm(65){ 
                chipModel_ = model
            };
		}
        private void InitAffinityList(){
            // The affinity table is keyed by the chip model id and lists keys into affinityData_;
            // the resolved entries become the rows of the list.
            int[] ary = apdat_.affinityTable_[chipModel_.id_];

            ary1_ = new Vector();
            foreach (int key in ary){
                ary1_.Add(apdat_.affinityData_[key]);
            }

            int size = ary1_.Size();
            // The list holds one element per affinity entry, each 208x64, in an area no taller
            // than 206 px.
            scrollList_ = new ScrollList(1, 4, size, size, 64, 2, 131072, 0, true)
                .SetElementSize(208, 64)
                .SetListAreaHeightMax(206)
                .SetScrollBarOffset(4);

            // DrawScrollList calls AffinityListRender for each visible row.
            ScrollListElementRender = AffinityListRender;
        }
		private bool UpdateAffinityList(){
            scrollList_.Update(true);

            if (apdat_.IsPushSoftLabel(3)){
                return Pop();
            }
            return true;
        }
        private void DrawAffinityList(Graphics g){
            DrawWindow(g, LT("<0>の相性の良い施設一覧", chipModel_.name_), 0);

            // An empty list shows a hint bubble in place of the scroll area.
            if (ary1_.IsEmpty()){
                DrawAssistFukidashi(g, "相性はありません…", 40, 113, 164, 24, 34, 0);
            } else {
                Lib.FillBox(g, 10, 28, 210, 208, Color(235, 235, 235, 255));
                DrawScrollList(g, 11, 29);
            }
        }
        #endregion
        #region FORM_ITEM_BUY_NUM_SELECT

		public static SubForm CreateItemBuyNumSelect(ItemData item){
			return new SubForm(TYPE_ITEM_BUY_NUM_SELECT){ item_ = item };
        }
        private void InitItemBuyNumSelect(){
            // value2_ is the quantity affordable with current points, held to 99 through ClampMax;
            // with 550 points and a price of 100 it is 5. value1_ is the starting quantity derived
            // from 1 and that maximum.
            value2_ = AppData.ClampMax(apdat_.GetPoint() / item_.GetPrice(), 99);
            value1_ = AppData.ClampMax(1, value2_);
        }
		private bool UpdateItemBuyNumSelect(){
            // Input is ignored for the first 5 updates while the draw side fades the panel in off
            // the same counter.
            if (loopCounter2_++ < 5) return true;

            // DOWN raises the quantity and UP lowers it, and both wrap: with a maximum of 5, DOWN
            // at 5 goes to 1 and UP at 1 goes to 5.
            if (canvas_.CheckKeyRepeat(Canvas.DOWN_PRESSED)){
                if ((value1_ += 1) > value2_){
                    value1_ = 1;
                }
            }
            else if (canvas_.CheckKeyRepeat(Canvas.UP_PRESSED)){
                if ((value1_ -= 1) < 1){
                    value1_ = value2_;
                }
            }

            if (canvas_.CheckKeyPulse(Canvas.SELECT_PRESSED)){
                int price = item_.GetPrice() * value1_;
                // The callback adds the stock, pushes the purchase result form, fires event 112
                // and pops this form, so this branch itself keeps the form alive by returning
                // true.
                apdat_.PayCost(price, item_.currency_ , delegate(bool paid) {
                    item_.AddStock(value1_);
                    apdat_.Push(CreateItemBuy(item_));
                    apdat_.ExecEvent(112, null, string.Empty, -1);
                    Pop();
                });
            } else if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
		}
		private void DrawItemBuyNumSelect(Graphics g){
            int alpha = Graph.Easing( 0 , 0xff , 5 , loopCounter2_ , 80 );
            int offsetY = Graph.Easing( 15 , 0 , 5 , loopCounter2_ , 80 );
            g.SetRenderMode( Graphics.RENDERMODE_TRANS , alpha );
            
			AppData.SetOffsetPosCenter(g, 160, 160, offsetY);
			Lib.FillBox(g, 0, 0, 160, 160, new int[]{
              Color(44, 74, 24, 255), 
              Color(239, 248, 233, 255), 
              Color(123, 224, 109, 255)});
            
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(LT("<0> 所持<1>個", item_.name_ + "\t" + item_.GetStock()), 80, 21, AppData.ColorBlack, HCENTER);
			g.DrawStringBold("いくつ買いますか?", 80, 41, AppData.ColorBlack, HCENTER);
            apdat_.DrawNumImage(g, value1_, 26, 80, 83, 34, false, 100);
            apdat_.resCom_.DrawSeb(g, 35, 83, 40, loopCounter_, 0);
            apdat_.resCom_.DrawSeb(g, 125, 83, 40, loopCounter_, 1);

			// Touch areas for the two arrow sprites, widened by margins so that they are easy to
			// hit.
			GameView.AddTouch(g, 6, 22, 74, 13, 18, 65552, TouchOption.Create().Margin(30, 45, 30, 15));
			GameView.AddTouch(g, 6, 125, 74, 13, 18, 65554, TouchOption.Create().Margin(45, 30, 30, 15));

            // The total is recomputed every frame from the current quantity, so it follows the
            // stepper immediately.
            int totalPrice = item_.GetPrice() * value1_;
            g.SetColor(AppData.ColorWhite);
			g.DrawStringBold("費用", 65, 105, AppData.ColorBlack, 4);            
            DrawCurrencyIcon(g, item_.currency_, 72, 103, 0);
			apdat_.DrawNumImage(g, Comma(totalPrice), 26, 81, 110, 1, false, 100);
			
            DrawTextButton(g, "購入", 33, 131, Canvas.SELECT_PRESSED);

			apdat_.DrawChara(g, 17, 154, 38, loopCounter_, 37, 100 );
			apdat_.DrawChara(g, 144, 154, 39, loopCounter_, 28, 100 );
            g.SetRenderMode(  );//通常に戻す
            
        }
        #endregion
        #region FORM_ITEM_USE_NUM_SELECT

		public static SubForm CreateItemUseNumSelect(ItemData item){
			return new SubForm(TYPE_ITEM_USE_NUM_SELECT){ item_ = item };
		}
        private void InitItemUseNumSelect(){
            // Starts at the full stock, and stepping wraps between 1 and the current stock.
            value1_ = item_.GetStock();
        }
		private bool UpdateItemUseNumSelect(){
            if (loopCounter2_++ < 5) return true;

            if (canvas_.CheckKeyRepeat(Canvas.DOWN_PRESSED)){
                if ((value1_ += 1) > item_.GetStock()){
                    value1_ = 1;
                }
            }
            else if (canvas_.CheckKeyRepeat(Canvas.UP_PRESSED)){
                if ((value1_ -= 1) < 1){
                    value1_ = item_.GetStock();
                }
            }

            if (canvas_.CheckKeyPulse(Canvas.SELECT_PRESSED)){
                // Returns the chosen count to the caller through Pop; cancelling pops with no
                // value.
                return Pop(value1_);
            } else if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
		}
		private void DrawItemUseNumSelect(Graphics g){
            int alpha = Graph.Easing( 0 , 0xff , 5 , loopCounter2_ , 80 );
            int offsetY = Graph.Easing( 15 , 0 , 5 , loopCounter2_ , 80 );
            g.SetRenderMode( Graphics.RENDERMODE_TRANS , alpha );
            
			AppData.SetOffsetPosCenter(g, 160, 160, offsetY);
			Lib.FillBox(g, 0, 0, 160, 160, new int[]{
              Color(44, 74, 24, 255), 
              Color(239, 248, 233, 255), 
              Color(123, 224, 109, 255)});
            
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(item_.name_, 80, 21, AppData.ColorBlack, HCENTER);
			g.DrawStringBold("いくつ使いますか?", 80, 41, AppData.ColorBlack, HCENTER);
            // Shows the selection as chosen/stock.
            apdat_.DrawNumImage(g, value1_ + "/" + item_.GetStock(), 26, 80, 83, 34, false, 100);
            apdat_.resCom_.DrawSeb(g, 35, 83, 40, loopCounter_, 0);
            apdat_.resCom_.DrawSeb(g, 125, 83, 40, loopCounter_, 1);

			GameView.AddTouch(g, 6, 22, 74, 13, 18, 65552, TouchOption.Create().Margin(30, 45, 30, 15));
			GameView.AddTouch(g, 6, 125, 74, 13, 18, 65554, TouchOption.Create().Margin(45, 30, 30, 15));

            DrawTextButton(g, "使う", 33, 131, Canvas.SELECT_PRESSED);

			apdat_.DrawChara(g, 17, 154, 38, loopCounter_, 37, 100 );
			apdat_.DrawChara(g, 144, 154, 39, loopCounter_, 28, 100 );
            g.SetRenderMode(  );//通常に戻す
        }
        #endregion
        #region FORM_FACILITY_LIST

        private void InitFacilityList(){
            // value1_ accumulates the rent of every facility, and it is shown when mode_ is 1.
            mode_ = 0;
            value1_ = 0;
            foreach (Building b in apdat_.map_.facilities_){
                value1_ += b.GetRent();
            }
            ary1_ = new Vector();
            // Builds one page per floor that has facilities; empty floors are skipped, so page
            // indices do not match floor numbers.
            for (int floor = 0; floor < apdat_.map_.GetFloorsNum(); floor++){
                Vector<Building> vec = new Vector<Building>();
                foreach (Building b in apdat_.map_.facilities_){
                    if (b.mapchip_.floor_ != floor) continue;
                    vec.Add(b);
                }
                if (vec.IsEmpty()) continue;
                // Sorts each page by ascending model id, using the difference of the ids as the
                // comparison.
                vec.List.Sort((a, b) => (((Building)a).model_.id_ - ((Building)b).model_.id_));
                ary1_.Add(vec);
            }
            pagesNum_ = ary1_.Size();
            // The list starts sized to the first page; page changes resize it in
            // UpdateFacilityList.
            int size = ary1_.IsEmpty() ? 0 : (ary1_.FirstElement() as Vector<Building>).Size();
            scrollList_ = new ScrollList(1, 5, size, size, 36, 1, 131072, 0, true)
                .SetElementSize(216, 36);

            ScrollListElementRender = FacilityListBoxRender;
        }
		private bool UpdateFacilityList(){


            int scrollValue = scrollList_.Update(true);
            bool pageChanged = false;


            // Paging only works with at least two pages and wraps around: with 3 pages, UP on page
            // 0 gives (0 - 1 + 3) % 3 = 2.
            if (ary1_.Size() >= 2){
                if (canvas_.CheckKeyRepeat(Canvas.DOWN_PRESSED)){
                    page_ = (page_ + 1) % pagesNum_;
                    pageChanged = true;
                } else if (canvas_.CheckKeyRepeat(Canvas.UP_PRESSED)){
                    page_ = (page_ - 1 + pagesNum_) % pagesNum_;
                    pageChanged = true;
                }
            }
            // Resizes the list to the new page's element count and resets the scroll so the view
            // matches that page.
            if (pageChanged){
                var page = ary1_.ElementAt(page_) as Vector<Building>;
                scrollList_.SetElementsNum(page.Size());
                scrollList_.SetElementsMaxNum(page.Size());
                scrollList_.ResetScroll();
            }

            // select_ indexes the current page and is set by touch category 0x00020000 in
            // SetTouchValue; the emptiness check keeps ElementAt from running with no pages.
            if (canvas_.CheckKeyPulse(Canvas.SELECT_PRESSED) && !ary1_.IsEmpty()){
                var page = ary1_.ElementAt(page_) as Vector<Building>;
                Building building = page.ElementAt(select_);
                return Push(CreateBuildInfo(building));
            }

			if (apdat_.IsPushSoftLabel(19)){
                // Toggles mode_ between 0 and 1, which picks both the title and whether the
                // summary shows the facility count or the total rent.
                mode_ = ( mode_ + 1 )%2;
			}else if (apdat_.IsPushSoftLabel(3)){
                return Pop();
            }
            return true;
        }
        private void DrawFacilityList(Graphics g){
            string title = LT(FACILITY_LIST_TITLES[mode_]);
            if (pagesNum_ > 0){
                title += " " + (page_ + 1) + "/" + pagesNum_;
            }
            DrawWindow(g, title, 0);

            if (pagesNum_ >= 2){
			    DrawArrowLR(g, 14, 184, 18, 16, 16, 18, 0);
            }

            if (ary1_.IsEmpty()){
                DrawAssistFukidashi(g, "施設がありません…", 40, 113, 164, 24, 34, 0);
            } else {
                g.SetColor(AppData.ColorBlack);

                var page = ary1_.ElementAt(page_) as Vector<Building>;
                // Every building on a page shares a floor, so the first one supplies the floor
                // label.
                Building firstBuilding = page.FirstElement();
                g.DrawString(apdat_.MakeFloorStr(apdat_.map_, firstBuilding.mapchip_.floor_, "B", "F"), 35, 34, Graphics.HCENTER);

                string str = (mode_ == 0) ? LT("全 <0>", apdat_.map_.facilities_.Size()) : LT("合計 <0>万", Comma(value1_));
                g.DrawString(str, winW_ / 2, 34, Graphics.HCENTER);
                DrawScrollList(g, 9, 51);
            }
        }
        #endregion
        public bool IsMenu(){
            // Type 11 counts as a menu alongside TYPE_MENU.
            return type_ == TYPE_MENU || type_ == 11;
        }
        public override int GetTouchValue(int type, int index){
            // Keeps only the category bits, so 0x00020003 becomes 0x00020000 and returns select_;
            // the index in the low bits is ignored here.
            type = (int)(type & 0xffff0000);
            switch (type){
		    case 0x00020000: return select_;
		    case 0x000c0000: return select2_;
		    case 0x001d0000: return select3_;
		    case 0x00160000: return focus_;
		    case 0x00040000: return scrollValue_;
		    case 0x000e0000: return page_;
		    // This category always reports the constant 4, not a stored field.
		    case 0x00190000: return 4;
			default: return base.GetTouchValue(type, index);
            }
        }
        public override void SetTouchValue(int type, int value){
            // Uses the same category masking as GetTouchValue; setting select_ also triggers
            // per-form side effects below.
            type = (int)(type & 0xffff0000);
            switch(type){
            case 0x00020000:
                select_ = value;
                if (type_ == TYPE_MENU){
                    // In the main menu, a tab change rebuilds the submenu and the soft key labels.
                    AddSubMenu(SUB_MENU[select_], true);
                    UpdateSoftLabel();
                } else if (type_ == TYPE_ITEM_BOX){
                    textAry_ = MakeItemParamStrs(ary1_.ElementAt(select_) as ItemData);
                } else if (type_ == TYPE_MAIL_BOX){
                    frame2_ = 50;
                } else if (type_ == TYPE_SEASON_EVENT_SELECT){
                    bool1_ = false;
                } else if (type_ == 24){//car model
                    CarModel model = ary1_.ElementAt(select_) as CarModel;
                    if (model.Check(1)){
                        apdat_.ExecEvent(50, null, string.Empty, -1);
                    }
                }
                break;
            case 0x000c0000:
                select2_ = value;
                if (type_ == TYPE_BUILD){
                    // The chip id comes from the current tab's list at select2_; its new marker is
                    // cleared and at most one tutorial event fires, checked in order, so the
                    // destruct chip match is tested before the id 51 check.
                    int chipId = (int)aryList_[select_].ElementAt(select2_);
                    ChipModel model = apdat_.chipModels_[chipId];
                    model.deleteNew_ = true;
                    if (chipId == apdat_.destructChip_){
                        apdat_.ExecEvent(84, null, string.Empty, -1);
                    } else if (model.id_ == 51){
                        apdat_.ExecEvent(81, null, string.Empty, -1);
                    } else if (model.type_ == 6 && !model.Check(262144)){
                        apdat_.ExecEvent(84, null, string.Empty, -1);
                    } else if (model.type_ == 6 && model.Check(262144)){
                        apdat_.ExecEvent(89, null, string.Empty, -1);
                    } else if (model.type_ == 8){
                        apdat_.ExecEvent(90, null, string.Empty, -1);
                    }
                }
                break;
            case 0x001d0000:
                select3_ = value;
                break;
            case 0x00160000:
                focus_ = value;
                break;
            case 0x00040000:
                scrollValue_ = value;
                break;
            case 0x000e0000:
                page_ = value;
                break;
            case 0x00190000:
                // Value 4 opens the mail box. Value 5 flips system save slot 23 between 0 and 1
                // when high-speed mode is available, and otherwise offers a rental dialog.
                if (value == 4) {
                    Push(new SubForm(TYPE_MAIL_BOX)); 
                } else if (value == 5){
                    if (apdat_.IsHighspeedModeOpen()){
                        apdat_.sysSave_.ints[23]
                          = (apdat_.sysSave_.ints[23] + 1) % 2;
                    } else {
                        string btnText;
                        // The second button's label depends on the configured application type.
                        switch(kairo.common.cfg.Config.APPLI_TYPE){
                        case 2:
                            btnText = "現金で購入";
                            break;
                        case 3:
                            btnText = LT("仮想:開発費Exp500個", 500);
                            break;
                        default:
                            btnText = "---";
                            break;
                        }
                        dialog_ = MakeDialog(
                                          7 // 高速モードのレンタル (DialogHighSpeedModeRender)
                                        , string.Empty
                                        , LT("[c<0>]レンタル", apdat_.GetHighspeedModeRentalPrice()) + "\t" + btnText
                                        , 0
                                        , "確認"
                                    );
                        // The dialog id lets the dialog result handling recognise this purchase
                        // prompt.
                        dialog_.dialogId_ = DLGID_PURCHASE_HIGHSPEED_MODE;
                        Push(dialog_);
                    }
                }
                break;
            // These categories are consumed here and not passed to the base class.
            case 0x00170000:
                break;
            case 0x001c0000:
                break;
            default:
			    base.SetTouchValue(type, value);
                break;
            }
		}
		public override bool OnTouchEvent(TouchEvent e){
            TouchComponent c = e.component;

            if (e.type == TE_UP && view_ != null){
                // Every touch release spawns a button effect offset 24 px left and 10 px up from
                // the last touch point.
                view_.AddEffect(TouchEffect.ID_BUTTON, view_.lastTouchX-24, view_.lastTouchY-10, 13, c);
            }
            // Component 19 forwards to the scroll list's camera handling and 11 to its list
            // handling; the two return different values to the caller.
            if (c.id == 19){
		        if (scrollList_ != null)
                    scrollList_.OnTouchCamera(e.type, c.value, e);
                return false;
            }
            if (c.id == 11){
		        if (scrollList_ != null)
                    scrollList_.OnTouchList(e.type, c.value, e);
                return true;
            }


            //サブメニュー用
            if (type_ == TYPE_MENU){
                bool ret = true;
                int move = 0;
		        switch(c.id){
			    // A tab touch carries the tab index in the low 16 bits, and move is the distance
			    // from the current tab.
			    case TC_HMENU: 
                    if ((c.value & 0xffff0000) == 0x00020000){
                        if (e.type == TE_DOWN || e.type == TE_MOVE){
                            move = (c.value & 0xffff) - select_;
                        }
                        ret = false;
                        break;
                    }
                    break;
                }
                if (move != 0){
                    // Wraps over the menu length: with 5 tabs, going from tab 4 to tab 1 gives
                    // move -3 and (4 - 3 + 5) % 5 = 1.
                    select_ = (select_ + move + MAIN_MENU.Length) % MAIN_MENU.Length;
                    AddSubMenu(SUB_MENU[select_], true);
                    UpdateSoftLabel();

                    // The list is resized to the new submenu's length so that rows from the
                    // previous tab do not remain.
                    scrollList_.SetElementsNum(SUB_MENU[select_].Length);
                    scrollList_.SetElementsMaxNum(SUB_MENU[select_].Length);
                    scrollList_.ResetScroll();
                }
                return ret;
            }
            if (type_ == TYPE_BUILD){
                bool ret = true;
                int move = 0;
		        switch(c.id){
			    case TC_HMENU: 
                    if ((c.value & 0xffff0000) == 0x00020000){
                        if (e.type == TE_DOWN || e.type == TE_MOVE){
                            move = (c.value & 0xffff) - select_;
                        }
                        ret = false;
                        break;
                    }
                    break;
                }
                if (move != 0){
                    // The build form has exactly 4 tabs; switching resets select2_ to 0, so the
                    // chosen row cannot point past the new tab's list.
                    select_ = (select_ + move + 4) % 4;

                    scrollList_.SetElementsNum(aryList_[select_].Size());
                    scrollList_.SetElementsMaxNum(aryList_[select_].Size());
                    scrollList_.ResetScroll();

                    select2_ = 0;

                    // Looks up the tab button by component id 3 and its encoded value to place the
                    // tab effect; nothing is drawn if it is not found.
                    TouchComponent cc = view_.GetComponent(3, 0x00020000 | select_);
                    if (cc != null){
                        view_.AddEffect(TouchEffect.ID_BUILDTAB, cc.paintX, cc.paintY, -1, cc);
                    }

                    // Opening tab 3 fires event 85.
                    if (select_ == 3){
                        apdat_.ExecEvent(85, null, string.Empty, -1);
                    }
                }
                return ret;
            }



            return true;
		}
		public override bool Resume(){
            base.Resume();
			return true;
		}
		public override bool Finish(){
            base.Finish();

			// Each resource is disposed and then set to null, so a second Finish skips it.
			if (resEvent_ != null){
				resEvent_.Dispose();
				resEvent_ = null;
			}
			if (offscreen_ != null){
				offscreen_.Dispose();
				offscreen_ = null;
			}

            
            // Clears the new markers for the data family the form listed, chosen by form type.
            if (type_ == TYPE_BUILD){
                apdat_.DeleteNew(apdat_.chipModels_);
            } else if (type_ == 30 || type_ == 34 || type_ == TYPE_TOWN_DEVELOP){
                apdat_.DeleteNew(apdat_.researchData_);
            } else if (type_ == 16 || type_ == TYPE_ITEM_BOX){
                apdat_.DeleteNew(apdat_.itemData_);
            } else if (type_ == 20 || type_ == TYPE_TARGET_CUSTOMER_SELECT){
                apdat_.DeleteNew(apdat_.characters_);
            } else if (type_ == 40 || type_ == 24){
                apdat_.DeleteNew(apdat_.carModels_);
            } else if (type_ == TYPE_ROUTE_SELECT){
                apdat_.DeleteNew(apdat_.routeData_);
            }
            
			return true;
		}
    }
}
