/*
 * Implements several SubForm screens, each chosen by the form type passed to the constructor:
 * drawing a train-set composition, confirming a car swap, placing a train set on a platform,
 * choosing a route for a platform, and managing research slots and a researcher's menu. Each
 * screen has an Init/Update/Draw trio. Init fills shared fields such as ary1_, array1_,
 * scrollList_, doubleArray_, tripleArray_ and textTable_. Update reacts to key pulses and soft
 * labels by pushing or popping forms, and Draw renders from that state. A dialog is kept in
 * dialog_ when pushed. The next Update takes it, clears the field, and branches on its type or
 * dialogId_ and result_.
 */
using System;
using System.Linq;

using kairo.unity;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.form;

using java.util;

using data;
using game;
using surface;
using main;
using ext.util;

using CostPayer = main.AppData.CostPayer;

using Color = kairo.unity.ui.Color;
using Image = kairo.unity.ui.Image;
using GameView = surface.GameView;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Renders the composition screen from ary1_, a list of CarModel entries that may end in an
        /// IdDummy placeholder. value2_ is the car limit, value3_ the first visible index, select_
        /// the focused entry and select3_ the car/train parameter view.
        /// </summary>
        private void DrawTrainSet(Graphics g) {
            int x = 0, y = 0;
            int len = ary1_.Size();
            // isEmpty starts true once the list has reached the limit. emptyNum assumes one
            // trailing placeholder entry, hence len-1. Example: value2_=6 and len=4 gives isEmpty
            // false and 6-3=3 remaining.
            bool isEmpty = (len >= value2_);
            int emptyNum = (value2_ - (len-1));
            // At the limit, a real last car means no placeholder was appended, so one more is
            // subtracted. Example: value2_=6, len=6 with a real last car gives 6-5-1=0. A dummy
            // last car clears isEmpty and leaves 1.
            if (isEmpty) {
                CarModel car = ary1_.LastElement() as CarModel;
                if (car.id_ == CarModel.IdDummy) {
                    isEmpty = false;
                }
                else {
                    emptyNum --;
                }
            }
            DrawWindow(g, LT("車両の編成") + " " + LT("(残り<0>両)", emptyNum), 1);
            if (apdat_.IsCostSale(AppData.SeasonCategory.Summer)) { DrawSeb(g, 4, 5, 3, 107); }
            x = 5; y = 29;
            Lib.FillBox(g, x + 1, y + 1, 224, 148, Color(198, 209, 138));
            g.PushClip(x+1, y+1, 224, 148);
            // Tiles the ground in a diagonal band of 2 rows by 11 steps, each step 24 right and 12
            // down. Starting j at -1 pushes the first tile left of the clip so the band has no gap
            // at the left edge.
            for (int i=0; i<2; i++) {
                for (int j=-1; j<10; j++) {
                    int _x = x + j * 24, _y = y + 32 + j * 12 - i * 24;
                    apdat_.resCom_.DrawSeb(g, _x, _y, 73);
                }
            }
            for (int i=0; i<len; i++) {
                // Cars step 43 right and 22 down per index, measured from value3_, so entry
                // value3_ sits at (x+56, y+56). Earlier entries move up and left out of the clip.
                int xx = x + 56 + (i - value3_) * 43, yy = y + 56 + (i - value3_) * 22;
                int facing = 1;
                CarModel car = ary1_.ElementAt(i) as CarModel;
                bool isPowerCar = car.Check(4);
                // isEmpty picks the length handed to GetPlaceInTrainSet. The full len is used when
                // no trailing placeholder counts, and len-1 when the last entry is a dummy slot.
                if (isEmpty) {
                    facing = Car.GetPlaceInTrainSet(i, len, 3, isPowerCar);
                }
                else {
                    facing = Car.GetPlaceInTrainSet(i, len-1, 3, isPowerCar);
                }
                apdat_.DrawCar(g, xx, yy, car.seb_, facing, car);
                apdat_.DrawNumImage(g, i+1, 77, xx - 42, yy - 20, 1, false);
                // (loopCounter_ / 10) % 2 toggles between 0 and 1 every 10 frames, which makes the
                // cursor bob by one pixel.
                if (i == select_) { apdat_.resGame2_.DrawSeb(g, xx - 10, yy - 34 + (loopCounter_ / 10) % 2, 5, 0); }
                if (i == 0) { apdat_.resCom_.DrawSeb(g, xx - 37, yy - 13, 108); }
                apdat_.resCom_.DrawSeb(g, xx - 19, yy - 21+ (loopCounter_ / 10) % 2, 128, this.array1_[car.id_]);
                // The car index is ORed into the touch id, so each car's hit area reports its own
                // position.
                GameView.AddTouch(g, 24, xx - 43, yy - 49, 40, 52, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
            }
            g.PopClip();
            // Scroll arrows and their touch areas appear only when the list has more than 4
            // entries. Their wide margins enlarge the hit areas beyond the drawn arrow.
            if (len > 4) {
                apdat_.resCom_.DrawSeb(g, x + 20 + 10 - (loopCounter_ / 10) % 2* 2, y + 72 - (loopCounter_ / 10) % 2, 72, 0);
                apdat_.resCom_.DrawSeb(g, x + 162 + (loopCounter_ / 10) % 2* 2, y + 30 + 10 + (loopCounter_ / 10) % 2, 72, 1);

                GameView.AddTouch(g, 6, x + 20 + 10, y + 72, 32, 19, 65552, TouchOption.Create().Margin(120, 20, 20, 30));
                GameView.AddTouch(g, 6, x + 162, y + 30 + 10, 32, 19, 65554, TouchOption.Create().Margin(20, 120, 30, 20));
            }
            g.PushFont((Jp()) ? 12 : 10);
            Lib.FillBox(g, x + 76, y, 150, 21, new int[] { Color(207, 192, 163), Color(231, 237, 231)});
            {
                g.SetColor(AppData.ColorBlack);
                x += 76;
                y += 5;
                // A floor and platform label needs both platformNo_ and floor_ to be set (not -1).
                // platformNo_ is stored zero-based, so +1 is shown.
                if (trainSet_ != null && trainSet_.platformNo_ != -1 && trainSet_.floor_ != -1) {
                    g.DrawString(MakeFloorStr(apdat_.map_, trainSet_.floor_, "B", "F"), x + 4, y);
                    g.DrawString(LT("<0>番線", trainSet_.platformNo_ + 1), x + 21, y);
                }
                else {
                    g.DrawString("未配置", x + 4, y);
                }
                {
                    string name = "";
                    if (trainSet_ != null) {
                        name = trainSet_.name_;
                    }
                    else {
                        // A composition without a TrainSet yet shows the name TrainManager would
                        // give a new set.
                        TrainManager mana = TrainManager.GetInstance();
                        name = mana.MakeTrainSetName();
                    }
                    g.DrawString(name, x + 4 + 67, y);
                }
            }
            g.PopFont();

            // focus is read at select_ and is used below even when it is a placeholder. The
            // parameter panel only shows for a real car.
            CarModel focus = ary1_.ElementAt(select_) as CarModel;
            if (focus.id_ != CarModel.IdDummy) {
                x = 5; y = 29 + 111;
                Lib.FillBox(g, x, y, 150, 39, new int[] { Color(207, 192, 163), Color(231, 237, 231)});
                {
                    // select3_ 0 shows the focused car's own figures, any other value shows totals
                    // for the whole list.
                    if (select3_ == 0){
                        DrawCarParams(g, x + 4, y + 3, focus, this.array1_[focus.id_]);
                    }
                    else {
                        DrawTrainParams(g, x + 4, y + 3, ary1_, true, this.trainSet_);
                    }
                    DrawCarParamSwitchBox(g, x + 1, y - 14);
                }
            }

            g.SetColor(184, 184, 184);
            g.DrawRect2(5, 29, 226, 150);

            ///// 車両リスト
            x = 5; y = 180;
            int frame = GetSelectCarFrame(focus);
            DrawCarBox(g, x, y, focus, true, frame);
            x = 56; y = 180;
            ///// 編成リスト
            DrawScrollList(g, x, y);
            DrawButton(g, "外す", 22, 242, 94, 5, 65564);
            DrawButton(g, "編成完了", 126, 242, 94, 5, 65561);
        }
        /// <summary>
        /// Packs the swap request into the generic fields. value1_ holds the old model id, value2_
        /// the new one, value3_ the car limit and value5_ the list position being replaced. value2_
        /// and value3_ carry different meanings here than in DrawTrainSet.
        /// </summary>
        public static SubForm CreateTrainSetConfirm(int beforeCarModelId, int afterCarModelId, int maxCarsNum, Vector cars, int changeIndex, TrainSet trainSet)
        {
            return new SubForm(25) {
                value1_ = beforeCarModelId,
                value2_ = afterCarModelId,
                value3_ = maxCarsNum,
                ary1_ = cars,
                value5_ = changeIndex,
                trainSet_ = trainSet
            };
        }
        #region TrainSetConfirm
        /// <summary>
        /// Precomputes everything DrawTrainSetConfirm shows. Row 0 of doubleArray_ and tripleArray_
        /// holds the new car alone, row 1 the whole resulting train. select3_ later picks between
        /// them.
        /// </summary>
        private void InitTrainSetConfirm()
        {
            CarModel oldModel = apdat_.carModels_[value1_];
            CarModel newModel = apdat_.carModels_[value2_];
            // With no TrainSet or no platform, -1 is passed as the platform number when looking up
            // each model's ground affinity.
            int currPlatformNo = (this.trainSet_ == null)? -1: this.trainSet_.platformNo_;
            int oldGroundAffinity = this.apdat_.GetGroundUnderAffinity(this.value1_, currPlatformNo);
            int newGroundAffinity = this.apdat_.GetGroundUnderAffinity(this.value2_, currPlatformNo);
            int diffSpeed = newModel.GetSpeed(newGroundAffinity) - oldModel.GetSpeed(oldGroundAffinity);
            int diffSeats = newModel.GetCapacity(true, newGroundAffinity)
                            - oldModel.GetCapacity(true, oldGroundAffinity);
            // Builds the composition as it would be after the swap. Example: with 3 cars and
            // value5_=1, the second car is replaced. With value5_=3 all 3 are copied and the new
            // model is appended, giving 4.
            Vector<CarModel> newArry1 = new Vector<CarModel>();
            for (int i=0; i<ary1_.Size(); i++) {
                if (i == this.value5_) {
                    newArry1.Add(newModel);
                }
                else {
                    CarModel model = ary1_.ElementAt(i) as CarModel;
                    newArry1.Add(model);
                }
            }
            if (this.value5_ >= ary1_.Size()) {
                newArry1.Add(newModel);
            }
            int speed = 0;
            int seats = 0;
            // Models with Check(1) add nothing to the totals. A first car with Check(4) adds its
            // speed but not its seats.
            for (int i=0; i<newArry1.Size(); i++) {
                CarModel model = newArry1.ElementAt(i);
                if (model.Check(1)) continue;
                int groundAffinity = apdat_.GetGroundUnderAffinity(model.id_, currPlatformNo);
                speed += model.GetSpeed(groundAffinity);
                if (model.Check(4) && i == 0) continue;
                seats += model.GetCapacity(true, groundAffinity);
            }
            // Starts from a 3x2 zero table. When the set has a platform, that route's affinities
            // from the map are added first, then every counted car's customer affinity.
            int[][] groundAffinityList = Lib.CreateDoubleArray<int>(3, 2, 0);
            if (this.trainSet_ != null && this.trainSet_.platformNo_ != -1) {
                int[][] list = this.apdat_.map_.GetRouteAffiniies(this.trainSet_.platformNo_);
                if (list != null) {
                    for (int i=0; i<list.Length; i++) {
                        for (int j=0; j<list[i].Length; j++) {
                            groundAffinityList[i][j] += list[i][j];
                        }
                    }
                }
            }
            foreach(CarModel model in newArry1){
                if (model.Check(1)) continue;
                int groundAffinity = apdat_.GetGroundUnderAffinity(model.id_, currPlatformNo);
                int[][] list = model.GetCustomerAffinity(groundAffinity);
                // Loops over the 3x2 table's bounds, so each model's customer affinity list must
                // be at least 3 by 2.
                for (int i=0; i<groundAffinityList.Length; i++) {
                    for (int j=0; j<groundAffinityList[i].Length; j++) {
                        groundAffinityList[i][j] += list[i][j];
                    }
                }
            }
            doubleArray_ = new int[][]{
                new int[]{
                    newModel.GetSpeed(newGroundAffinity),
                    newModel.GetCapacity(true, newGroundAffinity)
                },
                new int[]{
                    speed,
                    seats,
                }
            };
            tripleArray_ = new int[][][] { 
                newModel.GetCustomerAffinity(newGroundAffinity),
                groundAffinityList
            };
            // Row 0 holds labels and row 1 templates that DrawTrainSetConfirm fills from
            // doubleArray_[select3_]. Row 2 holds signed differences. "+#;-#;#" turns 5 into "+5"
            // and -3 into "-3", while 0 becomes an empty string.
            textTable_ = new string[][]{
                new string[]{"速度", "最大乗客数"},
                new string[]{"<0>", "<0>人"},
                new string[]{diffSpeed.ToString("+#;-#;#"), diffSeats.ToString("+#;-#;#")}
            };
        }
        /// <summary>
        /// Key pulse 1048576 commits the swap, and the two other pulses switch select3_ between the
        /// car and train views. Soft label 3 pops with result 1, while committing pops with result
        /// 0.
        /// </summary>
        private bool UpdateTrainSetConfirm()
        {
            apdat_.resCom_.seb[107].Frame();

            // With stock left, the form pops at once. With none, PayCost runs and the form stays
            // until its callback runs. The callback adds one stock and records the amount in
            // value4_ and the payment kind in value6_: 1 for money, 2 for the proxy coin amount.
            // Then it pops.
            if (canvas_.CheckKeyPulse(1048576)) {
                CarModel model = apdat_.carModels_[this.value2_];
                int stock = model.GetStock();
                if (stock <= 0) {
                    apdat_.PayCost(model.GetPrice(), 1, delegate(bool paid){
                        model.AddStock(1);
                        if (paid) {
                            this.value4_ = model.GetPrice();
                            this.value6_ = 1;
                        }
                        else {
                            this.value4_ = apdat_.GetMoneyProxyCoin(model.GetPrice());
                            this.value6_ = 2;
                        }
                        Pop(0);
                    });
                    return true;
                }
                return Pop(0);
            }
            else if (canvas_.CheckKeyPulse(67108864)) {
                select3_ = 0;
            }
            else if (canvas_.CheckKeyPulse(134217728)) {
                select3_ = 1;
            }
            else if (apdat_.IsPushSoftLabel(3)) {
                return Pop(1);
            }
            return true;
        }
        private void DrawTrainSetConfirm(Graphics g) {
            int x = 0, y = 0;
            int len = ary1_.Size();
            bool isEmpty = (len >= value3_);
            int emptyNum = (value3_ - (len-1));
            if (isEmpty) {
                CarModel car = ary1_.ElementAt(len-1) as CarModel;
                if (car.id_ != CarModel.IdDummy) {
                    emptyNum --;
                }
            }
            DrawWindow(g, "車両の入替え", 1);
            if (apdat_.IsSeason(AppData.SeasonCategory.Summer)) {
                apdat_.resCom_.DrawSeb(g, 5, 6, 107);
            }
            g.PushFont(10);
            CarModel oldModel = apdat_.carModels_[value1_];
            CarModel newModel = apdat_.carModels_[value2_];
            {
                apdat_.DrawCar(g, 70, 82, oldModel.seb_, 2, oldModel);
                g.SetColor(AppData.ColorWhite);
                g.DrawStringBold(LT("Lv<0>", oldModel.level_), x + 54, y + 79, AppData.ColorBlack, 2);
                apdat_.DrawCar(g, x + 193, y + 82, newModel.seb_, 2, newModel);
                g.SetColor(AppData.ColorWhite);
                g.DrawStringBold(LT("Lv<0>", newModel.level_), x + 182, y + 79, AppData.ColorBlack, 2);
            }

            // 在庫
            int stock = newModel.GetStock();
            // Number image style 111 marks an empty stock, and 78 is used otherwise.
            int numImgType = (stock <= 0)? 111: 78;
            apdat_.DrawNumImage(g, "×"+stock, numImgType, x + 199, y + 34, 1, false);
            for (int i=0; i<3; i++) {
                apdat_.resCom_.DrawSeb(g, x + 100 + i * 12, y + 49, 68);
            }
            {
                DrawCarParamSwitchBox(g, 13 + ((Jp())? 74: 64), 84);
            }
            Lib.FillBox(g, 13, 97, 210, 110, new int[]{Color(185, 185, 185), AppData.ColorWhite});
            {
                int[] colors = new int[]{AppData.ColorBlue, AppData.ColorBlack, AppData.ColorBlue};
                int[][] positions = new int[][]{
                    new int[]{67, 2},
                    new int[]{113, 1},
                    new int[]{154, 2},
                };
                // Draws textTable_ as three columns, each row of the table giving one column's
                // color and anchor. A negative difference is redrawn in red, and the middle
                // column's templates are filled from the currently selected doubleArray_ row.
                for (int i=0; i<textTable_.Length; i++) {
                    string[] labels = textTable_[i];
                    int[] pos = positions[i];
                    for (int j=0; j<labels.Length; j++) {
                        g.SetColor(colors[i]);
                        if (labels[j].StartsWith("-")) {
                            g.SetColor(AppData.ColorRed);
                        }
                        string str = labels[j];
                        if (i == 1) {
                            str = LT(str, doubleArray_[select3_][j]);
                        }
                        g.DrawString(str, 13 + pos[0], 103 + j * 16, pos[1]);
                    }
                }
            }

            g.SetColor(AppData.ColorBlue);
            g.DrawString("相性", 19, 136);
            {
                // Ground affinities are recomputed here the same way as in InitTrainSetConfirm, so
                // both must stay in step.
                int currPlatformNo = (this.trainSet_ == null)? -1: this.trainSet_.platformNo_;
                int oldGroundAffinity = this.apdat_.GetGroundUnderAffinity(this.value1_, currPlatformNo);
                int newGroundAffinity = this.apdat_.GetGroundUnderAffinity(this.value2_, currPlatformNo);
                int[][] list = tripleArray_[select3_];
                for (int j=0; j<3; j++) {
                    int _x = 41, _y = 134 + j * 23;
                    int[] t = list[j];
                    // The difference is new minus old per customer row. When the old model has
                    // Check(1), nothing is subtracted and the new model's full value is shown.
                    int diff1 = newModel.GetCustomerAffinity(newGroundAffinity)[j][0];
                    int diff2 = newModel.GetCustomerAffinity(newGroundAffinity)[j][1];
                    if (!oldModel.Check(1)){
                        diff1 -= oldModel.GetCustomerAffinity(oldGroundAffinity)[j][0];
                        diff2 -= oldModel.GetCustomerAffinity(oldGroundAffinity)[j][1];
                    }
                    DrawAffinityListBox(g, _x + 1, _y + 1, j, 0, t[0], diff1);
                    DrawAffinityListBox(g, _x + 1 + 84, _y + 1, j, 1, t[1], diff2);
                    g.SetColor(156, 183, 219);
                    g.DrawRect2(_x, _y, 170, 24);
                }
            }
            g.PopFont();
            // An out-of-stock model gets a wider buy button showing its price, and otherwise a
            // plain confirm button. Both register touch id 3 over the drawn button.
            if (newModel.GetStock() <= 0) {
                x = 41; y = 210;
                DrawButtonBase(g, x, y, 156);
                apdat_.resCom_.DrawSeb(g, x + 9, y + 5, 34);
                apdat_.DrawNumImage(g, YEN("万", newModel.GetPrice()), 26, x+25, y+7, 1, false);
                g.SetColor(50, 50, 50);
                g.DrawStringBold(LF(", -15"), "購入", x + 122, y + 12, Lib.GetColorOfRGB(215, 215, 215), 32);
                GameView.AddTouch(g, 3, x, y, 156, 24);
            }
            else {
                x = 71; y = 210;
                DrawButton(g, "決定", x, y, 94, 0);
                GameView.AddTouch(g, 3, x, y, 94, 24);
            }
            apdat_.DrawChara(g, 24, 235, 38, loopCounter_, 34);
            apdat_.DrawChara(g, 213, 235, 39, loopCounter_, 34);
            if (apdat_.IsSeason(AppData.SeasonCategory.Summer)) {
                DrawSaleBox(g, 7, 241);
            }
        }
        #endregion
        public static SubForm CreateTrainPlace(TrainSet trainSet) {
            return new SubForm(26) {
                trainSet_ = trainSet
            };
        }
        /// <summary>
        /// Lists every platform of maps_[0] and looks up the train set bound to each one; entries
        /// with no set stay null. array1_ is derived from those sets, and the scroll list is sized
        /// to the platform count.
        /// </summary>
        private void InitTrainPlace()
        {
            game.Map map = apdat_.maps_[0];
            TrainManager mana = TrainManager.GetInstance();
            ary1_ = new Vector();
            foreach(Platform platform in map.platforms_){
                ary1_.Add(platform);
            }
            TrainSet[] sets = new TrainSet[ary1_.Size()];
            for (int i=0; i<sets.Length; i++) {
                Platform platform = ary1_.ElementAt(i) as Platform;
                sets[i] = TrainManager.GetInstance().SearchTrainSet(platform.platformNo_);
            }
            this.array1_ = MakeTrainSetUpperUnderAffinities(sets);
            int size = ary1_.Size();
            this.scrollList_ = new ScrollList(1, 3, size, size, 60, 1,
                                              131072, 0, true)
                               .SetElementSize(220, 60).SetScrollBarOffset(2).SetListAreaHeightMax(131);
            this.ScrollListElementRender = DrawTrainPlaceListBoxRender;
        }
        /// <summary>
        /// Platforms with Route -1 and the set's current platform are ignored. A platform held by
        /// another set is first unbound from it, so a platform never ends up with two sets. Fares
        /// are then recalculated before the form pops and a confirmation message is pushed.
        /// </summary>
        private bool UpdateTrainPlace()
        {
            scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(1048576)) {
                Platform platform = ary1_.ElementAt(select_) as Platform;
                if (platform.Route == -1) {
                    return true;
                }
                TrainManager mana = TrainManager.GetInstance();
                TrainSet set = mana.SearchTrainSet(platform.platformNo_);
                if (set == null) {
                    this.trainSet_.BindPlatform(platform);
                }
                else {
                    if (set == this.trainSet_) {
                        return true;
                    }
                    set.UnbindPlatform();
                    this.trainSet_.BindPlatform(platform);
                }
                apdat_.UpdateFareRange();
                Pop();
                return Push(CreateMessageBox(LT("<0>を<1>番線に配置しました。\n次の発車から反映されます。", trainSet_.name_ +"\t"+ (platform.platformNo_ + 1))));
            } else if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }
        private void DrawTrainPlace(Graphics g)
        {
            int x = 0;
            int y = 0;
            DrawWindow(g, "車両の配置", 0);
            g.PushFont(10);
            {
                x = 5; y = 29;
                this.DrawTrainSetBox(g, x, y, -1, this.trainSet_, Color(98, 213, 209));
                int width = this.scrollList_.GetElementWidth();
                {
                    string txt = LT("入替え先");
                    g.SetColor(53, 49, 247);
                    g.DrawString(txt, x + width/2, 90, 2);
                    int strWidth = g.GetFont().StringWidth(txt);
                    int lineWidth = (width - strWidth - (5+5)) / 2;
                    g.DrawLine(5, 95, 5 + lineWidth, 95, 1);
                    g.DrawLine(5 + lineWidth + 5 + strWidth + 5, 95, 5 + lineWidth + 5 + strWidth + 5 + lineWidth, 95, 1);
                }
            }
            {
                x = 5; y = 101;
                this.DrawScrollList(g, x, y);
            }
            g.PopFont();
            x = 18; y = 242;
            apdat_.DrawFukidashi(g, "何番線に配置しましょう", Color(117, 116, 116), x, y, 202, 19, 158, 34, false);
            apdat_.DrawChara(g, x + 166, y + 41, 39, loopCounter_, 28);
        }
        public static SubForm CreateRouteSelect(Platform platform) {
            return new SubForm(TYPE_ROUTE_SELECT){
                platform_ = platform,
            };
        }
        /// <summary>
        /// Routes with state_ 0 are listed only if they have found points on the current map.
        /// bool1_ remembers whether a platform came with the form, so a declined confirmation can
        /// tell whether to forget a platform picked later.
        /// </summary>
        private void InitRouteSelect()
        {
            int currMapId = apdat_.map_.GetMapData().id_;
            ary1_ = new Vector();
            foreach(RouteData route in apdat_.routeData_) {
                if (route.state_ == 0 && route.foundRoutePoints_[currMapId] == 0) continue;
                ary1_.Add(route);
            }
            this.bool1_ = (this.platform_ != null);
            int size = ary1_.Size();
            this.scrollList_ = new ScrollList(1, 5, size, size, 40, 1,
                                              131072, 0, true)
                               .SetElementSize(218, 40);
            this.ScrollListElementRender = DrawRouteSelectListBoxRender;
            if (platform_ == null) {
                apdat_.ExecEvent(52);
            }
            else {
                apdat_.ExecEvent(117);
            }
        }
        /// <summary>
        /// Each dialog result is handled once because dialog_ is cleared before branching.
        /// </summary>
        private bool UpdateRouteSelect()
        {
            apdat_.resCom_.seb[65].Frame();
            if (dialog_ != null) {
                var dialog = dialog_;
                dialog_ = null;
                // After a platform is picked, a synthetic 1048576 click makes the selection branch
                // below run again. With platform_ now set, that run opens the yes/no confirmation
                // instead of the platform picker.
                if (dialog.type_ == TYPE_PLATFORM_SELECT)
                {
                    if (dialog.result_ != -1) {
                        this.platform_ = apdat_.map_.GetPlatform(dialog.result_);
                        canvas_.KeyClick(1048576);
                    }
                }
                else
                {
                // On confirmation the route is bound to the platform. A platform with no train set
                // gets a new set made of carModels_[0]. When no slot is free, event 18 fires and
                // the method returns before fares, forms or rendering change, although the route
                // has already been assigned.
                if (dialog.result_ == 0) {
                    RouteData route = ary1_.ElementAt(this.select_) as RouteData;
                    route.new_ = false;
                    route.ResetPeriodMonth();
                    this.platform_.Route = route.id_;
                    TrainManager mana = TrainManager.GetInstance();
                    if (mana.SearchTrainSet(platform_.platformNo_) == null) {
                        game.Map gameMap = apdat_.maps_[0];
                        int setNo = mana.SearchEmptyTrainSetSlot();
                        if (setNo == -1) {
                            apdat_.ExecEvent(18);
                            return true;
                        }
                        TrainSet trainSet = mana.CreateTrainSet(setNo, new CarModel[] { apdat_.carModels_[0] });
                        trainSet.BindPlatform(this.platform_);
                    }
                    apdat_.UpdateFareRange();
                    apdat_.PopAllSubForms();
                    this.apdat_.frmGame_.UpdateStaticRender();
                    Push(MakeEvent(5, route.name_));
                    apdat_.ExecEvent(53);
                    return true;
                }
                else {
                    // Declining clears a platform chosen inside this form, so the next pick asks
                    // for a platform again. A platform supplied at creation is kept.
                    if (!this.bool1_) {
                        this.platform_ = null;
                    }
                }
                }
            }
            scrollList_.Update(true);
            // Locked routes (state_ 0) and routes already on some platform are ignored. Otherwise
            // a known platform leads to confirmation and an unknown one to the platform picker.
            if (canvas_.CheckKeyPulse(1048576)) {
                RouteData route = ary1_.ElementAt(this.select_) as RouteData;
                if (route.state_ == 0) return true;
                int platformNo = TrainManager.GetInstance().SearchPlatformNoOfRoute(route.id_);
                if (platformNo != -1) {
                    return true;
                }
                if (this.platform_ != null) {
                    this.dialog_ = MakeDialog(LT("<0>を設定しますか？", route.name_), "はい\tいいえ", 1, "確認");
                    return Push(this.dialog_);
                }
                else {
                    this.dialog_ = new SubForm(TYPE_PLATFORM_SELECT);
                    return Push(this.dialog_);
                }
            }
            else if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }
        private void DrawRouteSelect(Graphics g)
        {
            int x = 0;
            int y = 0;
            // The title also shows save_.ints[29] after the route-point label.
            DrawWindow(g, LT("接続する路線")+"    "+ LT("路線ﾎﾟｲﾝﾄ")+" "+ apdat_.save_.ints[29], 0);
            x = 6; y = 30;
            this.DrawScrollList(g, x, y);
            x = 44; y = 241;
            g.PushFont(10);
            for (int i=0; i<3; i++) {
                this.DrawGenerationBox(g, x + i * 48, y, i);
            }
            g.PopFont();
        }
        /// <summary>
        /// Refreshes the research list first. The scroll list always has 10 rows, whatever the
        /// number of open slots, and UpdateResearch treats the rows past the open slots
        /// differently.
        /// </summary>
        private void InitResearch()
        {
            ResearchManager mana = ResearchManager.GetInstance();
            mana.UpdateResearchList(false);
            int num = 10;
            this.scrollList_ = new ScrollList(1, 4, num, num, 50, 1,
                                              131072, 0, true)
                .SetElementSize(222, 50).SetScrollBarOffset(1).SetListAreaHeightMax(179);
            this.ScrollListElementRender = ResearchListBoxRender;
            apdat_.ExecEvent(54);
        }
        private bool UpdateResearch()
        {
            if (dialog_ != null) {
                var dialog = dialog_;
                dialog_ = null;
                // Dialog 95 completes the stored researcher's work for 5 coins. The same amount is
                // written separately into the dialog text at coinCost, so both must change
                // together. A short balance triggers the coin not-enough event.
                if (dialog.dialogId_ == 95) {
                    if (dialog.result_ == 0) {
                        if (apdat_.CheckCoin(5)) {
                            apdat_.SubCoin(5);
                            apdat_.ExecEvent(19);
                            ResearchManager mana = ResearchManager.GetInstance();
                            mana.CompleteResearch(dialog.researcher_);
                            return true;
                        }
                        else {
                            apdat_.ExecNotEnoughEvent(CostPayer.Coin);
                            return true;
                        }
                    }
                }
                else if (dialog.dialogId_ == 94) {
                    // Dialog 94 opens one more slot at the cost reported by GetOpenSlotCoinCost,
                    // read again here rather than taken from the dialog text.
                    if (dialog.result_ == 0) {
                        ResearchManager mana = ResearchManager.GetInstance();
                        int cost = mana.GetOpenSlotCoinCost();
                        if (apdat_.CheckCoin(cost)) {
                            apdat_.SubCoin(cost);
                            mana.AddSlot();
                        }
                        else {
                            apdat_.ExecNotEnoughEvent(CostPayer.Coin);
                            return true;
                        }
                    }
                }
            }
            scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(1048576)) {
                // OpenResearcherRecruitBox is checked first, and when it returns true nothing else
                // happens on this press.
                if (this.OpenResearcherRecruitBox()) {
                    return true;
                }
                ResearchManager mana = ResearchManager.GetInstance();
                int openNum = mana.GetOpenSlotsNum();
                Researcher researcher = mana.GetResearcher(this.select_);
                // Rows below openNum are usable slots, the row equal to openNum offers a new slot,
                // and rows beyond it do nothing. Example: 3 open slots means rows 0-2 are slots,
                // row 3 offers expansion and rows 4-9 do nothing.
                if (select_ == openNum) {
                    dialog_ = MakeDialog("研究員枠を増やしますか？", "["+"c"+ mana.GetOpenSlotCoinCost() +"]"+ LT("追加"), 0, "確認");
                    dialog_.dialogId_ = 94;
                    return Push(dialog_);
                }
                else if (this.select_ > openNum) {
                    return true;
                }
                else {
                    // In an open slot, an empty slot opens recruiting. A newly hired character's
                    // first press only clears newEmploy_. A running researcher offers instant
                    // completion, and an idle one opens the research menu.
                    if (researcher == null) {
                        return Push(CreateRecruitSelect(this.select_));
                    }
                    else {
                        Character chara = researcher.GetCharacter();
                        if (chara.newEmploy_) {
                            chara.newEmploy_ = false;
                            return true;
                        }
                        if (researcher.IsRunning()) {
                            int coinCost = 5;
                            ResearchData data = researcher.GetResearch();
                            dialog_ = MakeDialog(5, LT("研究中の「<0>」を\nすぐ完成させますか？", data.name_),
                                                 "[c" + coinCost + "]"+ LT("すぐ完成"), 0, "確認", null);
                            dialog_.dialogId_ = 95;
                            dialog_.researcher_ = researcher;
                            return Push(dialog_);
                        }
                        else {
                            return Push(CreateResearchMenu(this.select_));
                        }
                    }
                }
            }
            else if (apdat_.IsPushSoftLabel(3) && !this.OpenResearcherRecruitBox()) {
                return Pop();
            }
            return true;
        }
        private void DrawResearch(Graphics g)
        {
            string title = "研究投資";
            int x = 0;
            int y = 0;
            DrawWindow(g, title, 0);
            x = 7; y = 28;
            // Three research type boxes are laid out 74px apart.
            for (int i=0; i<3; i++) {
                int _x = x + i * 74, _y = y;
                this.DrawResearchTypeNumBox(g, _x, _y, i);
            }
            x = 4; y = 57;
            this.DrawScrollList(g, x, y);
            this.DrawTotalSalary(g, 6, 241);
        }
        public static SubForm CreateResearchMenu(int slotIndex) {
            return new SubForm(TYPE_RESEARCH_MENU){value1_ = slotIndex};
        }
        /// <summary>
        /// UpdateResearch pushes this menu only for a slot whose researcher is non-null, and
        /// GetCharacter is called here without a null check.
        /// </summary>
        private void InitResearchMenu()
        {
            ResearchManager mana = ResearchManager.GetInstance();
            this.researcher_ = mana.GetResearcher(this.value1_);
            apdat_.ExecEvent(56, null, string.Empty, this.researcher_.GetCharacter().id_);
        }
        private bool UpdateResearchMenu() {
            if (dialog_ != null) {
                var dialog = dialog_;
                dialog_ = null;
                // Result 1 of the dismissal dialog removes the researcher from slot value1_.
                // researcher_ still holds the removed researcher, so its character's name and
                // third talk can be used for the farewell after the menu pops.
                if (dialog.dialogId_ == 93 && dialog.result_ == 1) {
                    ResearchManager mana = ResearchManager.GetInstance();
                    mana.RemoveResearcher(value1_);
                    Pop();
                    var chara = this.researcher_.GetCharacter();
                    apdat_.ExecEvent(20, (int[])null, chara.name_);
                    return Push(MakeTalkForm(chara.talks_[2], chara.id_, ""));
                }
            }
            if (canvas_.CheckKeyPulse(1048576)) {
                // The first three menu entries open forms that are blocked once 8 or more popups
                // exist. In that case event 133 fires instead.
                if (select_ == 0 || select_ == 1 || select_ == 2) {
                    PopupSystem ps = PopupSystem.GetInstance();
                    if (ps.GetPopupsNum() >= 8) {
                        this.apdat_.ExecEvent(133);
                        return true;
                    }
                }
                if (select_ == 0) {
                    return Push(CreateTrainDevelop(value1_));
                }
                if (select_ == 1) {
                    return Push(CreateBuildInvest(value1_));
                }
                if (select_ == 2) {
                    return Push(CreateTownDevelop(value1_));
                }
                // Entry 3 levels up this researcher, entry 4 recruits into the same slot, and
                // entry 5 asks before dismissing, tagged 93 for the dialog branch above.
                if (select_ == 3) {
                    return Push(CreateResearcherLevelUp(this.researcher_));
                }
                if (select_ == 4) {
                    return Push(CreateRecruitSelect(value1_));
                }
                if (select_ == 5) {
                    this.apdat_.ExecEvent(97);
                    dialog_ = MakeDialog(LT("<0>を\n解雇しますか?", this.researcher_.GetCharacter().name_), ButtonHaiIIe, 0, "確認");
                    dialog_.dialogId_ = 93;
                    return Push(dialog_);
                }
            } else if (apdat_.IsPushSoftLabel(3)) {
                return Pop();
            }
            return true;
        }
    }
}
