/*
 * Draws and steps the per-kind event windows of SubForm, plus row renderers for the config list,
 * the build tabs and list, and the item shop. Each event kind follows an Init/Update/Draw pattern
 * over shared fields. Init resolves a model from the array1_ parameters into a field such as
 * chipModel_, carModel_, chara_ or item_. Update advances frame_ by one step per tick, or four
 * while the key tested with code 1048576 is held, and returns the result of Pop() when the form
 * closes. Draw positions sprites relative to the x and y it is given and animates them from frame_
 * and loopCounter_.
 */
using main;
using data;
using ext.util;
using surface;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.graph;
using java.lang;
using java.util;

//-----------------------------------------------------------------------------
// SubForm
//-----------------------------------------------------------------------------
namespace form
{
    public partial class SubForm : MyFormBase, JRunnable
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventBuildingLevelUpText
        /// </summary>
        /// <param name="g"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        //---------------------------------------------------------------------
        private void DrawEventBuildingLevelUpText(
                Graphics g, int x, int y)
        {
            // array1_ holds the event's integer parameters, which MakeEvent stores from its scr
            // argument; element 0 here is an index into chipModels_.
            int ID = array1_[0];
            ChipModel model = apdat_.chipModels_[ID];

            // These offsets move into the 228x76 text panel that sits below the 131-pixel picture
            // area; DrawEventUseItemText and DrawEventMoveText use the same offsets.
            x += 1;
            y += 132;

            Lib.FillBox(g, x, y, 228, 76, AppData.ColorWhite);

            // Easing runs over a 0 to 76 range across 40 frames, with frame_ as the position; the
            // result becomes the clip height, so the text is uncovered from the top as frame_
            // grows.
            int easing = Graph.Easing(0, 76, 40, frame_, 0);
            g.PushClip(x, y, 228, easing); 

            g.PushFont( 10 );
            g.SetColor(AppData.ColorBlack);
            // The name and level are joined with a tab into one argument for the two-placeholder
            // template; the line is centred at 228 / 2 = 114 with anchor 2.
            g.DrawString(LT("<0>がLv<1>になりました！",
                            model.name_ + "\t" + model.level_), 
                         x + 228 / 2, y + 8, 2);

            // Left margin of the two-column stat grid below the heading.
            const int n = 25;
            int sy = y + 28;
            // ary1_ is cast to a Vector of string[] rows; each row must hold at least four
            // strings, in the order name, increase, old value and new value.
            int sz = ((Vector<object>)ary1_).Size();
            for (int i = 0; i < sz; ++i)
            {
                string[] items = ((Vector<object>)ary1_).ElementAt(i) as string[];
                string name = items[0];
                string plus = items[1];
                string old  = items[2];
                string now  = items[3];
                // Even rows go in the left column and odd rows in the right, 105 pixels apart,
                // with a 14-pixel row pitch; for example i = 3 gives tx = 130 and ty = sy + 14.
                int tx = n + (i % 2) * 105;
                int ty = sy + (i / 2) * 14;
                g.SetColor(AppData.ColorBlue);
                g.DrawString(name, tx, ty);
                g.SetColor(AppData.ColorBlack);
                // plus and old are drawn at the same x, tx + 66, and differ only in anchor: plus
                // passes 4, old uses the default.
                g.DrawString(plus, tx + 66, ty, 4);
                g.DrawString(old,  tx + 66, ty);
                g.SetColor(AppData.ColorYellow);
                // The new value is drawn 23 pixels further right, in bold yellow with a black
                // outline and anchor 2.
                g.DrawStringBold(now, tx + 89, ty, AppData.ColorBlack, 2);
            }

            // The pops undo the pushes in reverse order: font first, then clip.
            g.PopFont();
            g.PopClip();

            // During the 40-frame reveal only touch code 6 is registered. After it, sprite 47 is
            // drawn at the panel's lower right and touch code 2 is registered instead.
            if (frame_ < 40)
            {
                GameView.AddTouch(6);
            }
            else
            {
                apdat_.resCom_.DrawSeb(g, 
                    x + 206, y + 68, 47);
                GameView.AddTouch(2);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// InitEventRankingAchievement
        /// </summary>
        //---------------------------------------------------------------------
        private void InitEventRankingAchievement()
        {
            // When array1_ is null or empty, mapData_ is left unchanged.
            // DrawEventRankingAchievement tests mapData_ for null before drawing the map panel.
            if (array1_ != null && array1_.Length > 0)
            {
                mapData_ = apdat_.mapList_[array1_[0]];
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// UpdateEventRankingAchievement
        /// </summary>
        //---------------------------------------------------------------------
        private bool UpdateEventRankingAchievement()
        {
            // This kind never pops from its own update; it has no frame or key handling here.
            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventRankingAchievement
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawEventRankingAchievement(Graphics g, int x, int y)
        {
            // Four people stand in two rows, 104 and 107 pixels down, with kinds 1 and 2; all are
            // animated by loopCounter_.
            apdat_.DrawHuman(g, x + 83, y + 104, 1, loopCounter_, 8);
            apdat_.DrawHuman(g, x + 138, y + 104, 2, loopCounter_, 8);
            apdat_.DrawHuman(g, x + 69, y + 107, 1, loopCounter_, 8);
            apdat_.DrawHuman(g, x + 161, y + 107, 2, loopCounter_, 8);

            // resEvent_ sprite 0 is drawn 50 pixels in from each bottom corner, using frame 0 on
            // the left and frame 1 on the right.
            resEvent_.DrawSeb(g, x + 50, y + EventBgHeight, 0, 0);
            resEvent_.DrawSeb(g, x + EventBgWidth - 50, y + EventBgHeight, 0, 1);

            if (mapData_ != null)
            {
                // The map image comes from resCom2_ sprite 64, with mapData_.imgId_ choosing the
                // picture; it is placed at (85, 12) inside the event area.
                apdat_.resCom2_.DrawSebImg(
                    g, x + 85, y + 12, 64, mapData_.imgId_, 0, -1);

                // Sprite 65 is drawn over the map 17 and 3 pixels inside its corner; DrawBuildBox
                // uses the same sprite for models flagged new_.
                apdat_.resCom_.DrawSeb(g, x + 85 + 17, y + 12 + 3, 65);

                g.SetColor(84, 172, 216);
                // A one-pixel line, 84 pixels tall, runs down the left edge of the map image.
                g.DrawLine(x + 85, y + 12, x + 85, y + 12 + 84, 1.0f);

                const int h = 19;

                int bx = x;
                // The caption bar starts 103 pixels down: a 19-pixel translucent black strip
                // across the full EventBgWidth, with the map name centred 115 pixels in and 3
                // pixels below the strip's top.
                int by = y + 80 + 23;
                Lib.FillAlpha(
                    g, Lib.BLACK, bx, by, EventBgWidth, h);
                g.SetColor(AppData.ColorWhite);
                g.DrawStringBold(LT("新しいマップ <0>", mapData_.name_), 
                    bx + 115, by + 3,
                    AppData.ColorBlack, 2);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// InitEventNewBuilding
        /// </summary>
        //---------------------------------------------------------------------
        private void InitEventNewBuilding()
        {
            // No check is made here, so array1_ must be non-null and element 0 must be a valid
            // chipModels_ index.
            chipModel_ = apdat_.chipModels_[array1_[0]];
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// UpdateEventNewBuilding
        /// </summary>
        //---------------------------------------------------------------------
        private bool UpdateEventNewBuilding()
        {
            // Sprite 47 is stepped every tick, even before it is shown;
            // DrawEventBuildingLevelUpText and DrawEventMoveText draw it once their reveal ends.
            int seb = 47;
            apdat_.resCom_.seb[seb].Frame();

            // Holding the key runs four frame steps per tick, so the 40-frame intro takes 10 ticks
            // instead of 40.
            int steps = 1;
            if (canvas_.CheckKeyState(1048576))
            {
                steps = 4;
            }

            for (int i = 0; i < steps; ++i)
            {
                frame_++;
                // frame_ is clamped at 40, and only once it sits there can a pulse of the key
                // close the form. A pulse during the intro is ignored, and Pop's result is passed
                // back as the update result.
                if (frame_ > 40)
                {
                    frame_ = 40;

                    if (canvas_.CheckKeyPulse(1048576))
                    {
                        return Pop();
                    }
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventNewBuilding
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawEventNewBuilding(Graphics g, int x, int y)
        {
            // resEvent_ sprite 4 is the backdrop, centred 115 pixels in; the new-train, get and
            // recruit events use it too.
            resEvent_.DrawSeb(g, x + 115, y + 9, 4);

            // Models larger than one cell in either direction are drawn at 50% so they fit the
            // 64x64 clip; single-cell models are drawn at 100%.
            int sz = 100;
            if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1)
            {
                sz = 50;
            }

            // The clip is a 64x64 square centred on x + 115, starting 12 pixels down.
            g.ClipRect(x + 115 - 32, y + 9 + 3, 64, 64, true);
            // The 30 and 29 offsets are scaled by sz. With sz = 100 the model is drawn at (x + 85,
            // y + 47); with sz = 50 it is drawn at (x + 100, y + 62), since 29 * 50 / 100
            // truncates to 14.
            DrawScaledChipModel(g, chipModel_, 
                x + 115 - 30 * sz / 100, 
                y + 9 + 3 + 64 - 29 * sz / 100, sz);
            g.PopClip();

            // array1_[1] chooses the speech-bubble label: 0 gives the first literal and any other
            // value the second; MakeGetEvent would put a model id in this slot, so this applies
            // only to events built with their own scr.
            string word = array1_[1] == 0 ? "新発見" : "追加!";
            // loopCounter_ / 10 % 2 alternates between 0 and 1 every 10 ticks, so the bubble bobs
            // by one pixel.
            apdat_.DrawFukidashi(g, word, AppData.ColorBlack, 
                x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, 49,
                34,
                true, 0);

            // Two kind-41 figures stand 35 pixels in from each side edge, 126 pixels down, at
            // scale 200.
            apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
            apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// InitEventNewTrain
        /// </summary>
        //---------------------------------------------------------------------
        private void InitEventNewTrain()
        {
            // array1_[0] must be a valid carModels_ index; the car's own seb_ is then used for
            // drawing.
            carModel_ = apdat_.carModels_[array1_[0]];
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// UpdateEventNewTrain
        /// </summary>
        //---------------------------------------------------------------------
        private bool UpdateEventNewTrain()
        {
            // The frame, clamp and key handling are the same as in UpdateEventNewBuilding.
            int seb = 47;
            apdat_.resCom_.seb[seb].Frame();

            int steps = 1;
            if (canvas_.CheckKeyState(1048576))
            {
                steps = 4;
            }

            for (int i = 0; i < steps; ++i)
            {
                frame_++;
                if (frame_ > 40)
                {
                    frame_ = 40;

                    if (canvas_.CheckKeyPulse(1048576))
                    {
                        return Pop();
                    }
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventNewTrain
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawEventNewTrain(Graphics g, int x, int y)
        {
            resEvent_.DrawSeb(g, x + 115, y + 9, 4);
            // The car is drawn at (x + 130, y + 67), the sums of the offsets written out, at scale
            // 50 and using the model's own seb_.
            apdat_.DrawCar(g, x + 9 + 49 + 72, y + 3 + 62 - 4 + 6, 
                    carModel_.seb_, 2, carModel_, 50);

            // As in DrawEventNewBuilding, array1_[1] picks between the two bubble labels.
            string word = array1_[1] == 0 ? "新発見" : "追加!";
            apdat_.DrawFukidashi(g, word, AppData.ColorBlack, 
                x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, 49,
                34,
                true, 0);

            apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
            apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// UpdateEventGet
        /// </summary> 
        //---------------------------------------------------------------------
        private bool UpdateEventGet()
        {
            // Timing matches the other event kinds; what differs is that the reward is granted
            // only when the form is dismissed.
            int seb = 47;
            apdat_.resCom_.seb[seb].Frame();

            int steps = 1;
            if (canvas_.CheckKeyState(1048576))
            {
                steps = 4;
            }

            for (int i = 0; i < steps; ++i)
            {
                frame_++;
                if (frame_ > 40)
                {
                    frame_ = 40;

                    if (canvas_.CheckKeyPulse(1048576))
                    {
                        // array1_ is {type, id, num}, as built by MakeGetEvent. value indexes a
                        // model table only for types 3 to 5, and amount is the quantity.
                        int type = array1_[0];
                        int value= array1_[1];
                        int amount = array1_[2];

                        // The grant happens once, on the pulse that closes the form, so the reward
                        // is never added while the animation is still running. A type outside 0 to
                        // 5 grants nothing but still closes the form.
                        if (type == 0)
                        {
                            apdat_.AddMoney(amount, false);
                        }
                        else if (type == 1)
                        {
                            apdat_.AddCoin(amount);
                        }
                        else if (type == 2)
                        {
                            apdat_.AddPoint(amount, false);
                        }
                        else if (type == 3)
                        {
                            CarModel model = apdat_.carModels_[value];
                            model.AddStock(amount);
                        }
                        else if (type == 4)
                        {
                            ChipModel model = apdat_.chipModels_[value];
                            model.AddBuildStock(amount);
                        }
                        else if (type == 5)
                        {
                            ItemData model = apdat_.itemData_[value];
                            model.AddStock(amount);
                        }


                        // When save_ is set, a type 6 SubForm is pushed before this one pops; Init
                        // sends type 6 to InitSave.
                        if (save_)
                        {
                            Push(new SubForm(6));
                        }

                        return Pop();
                    }
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventGet
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawEventGet(Graphics g, int x, int y)
        {
            // Only type and value are read for drawing; the amount is not shown by this method.
            int type = array1_[0];
            int value = array1_[1];

            resEvent_.DrawSeb(g, x + 115, y + 9, 4);

            // The reward graphic is centred on the backdrop position (x + 115, y + 9).
            DrawGetObj(g, type, value, x + 115, y + 9);
           
            apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
            apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);

            // bool1_ is shared by several kinds; here it switches on a white overlay across the
            // whole event area. Easing goes from 255 to 0 over 10 frames, driven by frame_.
            if (bool1_)
            {
                int alpha = Graph.Easing(255, 0, 10, frame_, -100);
                Lib.FillAlpha(g, AppData.ColorWhite, x, y, EventBgWidth, EventBgHeight, alpha);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawGetObj
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawGetObj(Graphics g, int type, int value, int x, int y)
        {
            // Types 0 to 2 draw a fixed sprite (34, 55 and 50) with anchor 34, 35 pixels below y.
            // Types 3 to 5 look up a model by value; any other type draws nothing.
            if (type == 0)
            {
                apdat_.resCom_.DrawSebAnchor(g, x, y + 35, 34, 34);
            }
            else if (type == 1)
            {
                apdat_.resCom_.DrawSebAnchor(g, x, y + 35, 55, 34);
            }
            else if (type == 2)
            {
                apdat_.resCom_.DrawSebAnchor(g, x, y + 35, 50, 34);
            }
            else if (type == 3)
            {
                CarModel model = apdat_.carModels_[value];
                // Cars are drawn 15 pixels right of the centre, at scale 50, like
                // DrawEventNewTrain.
                apdat_.DrawCar(g, x + 15, y + 9 + 48, model.seb_, 2, model, 50);
            }
            else if (type == 4)
            {
                ChipModel model = apdat_.chipModels_[value];
                DrawChipModel(g, x, y, model);
            }
            else if (type == 5)
            {
                ItemData model = apdat_.itemData_[value];
                // The item icon is placed 16 pixels left of and above the point where types 0 to 2
                // anchor their sprites.
                DrawItemIcon(g, model, x - 16, y + 35 - 16, 
                        false, false, false, false);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawChipModel
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawChipModel(Graphics g, int x, int y, ChipModel model)
        {
            // The defaults give a 64x64 clip starting 3 pixels below y, which reproduces the
            // layout DrawEventNewBuilding builds by hand when it is called with (x + 115, y + 9).
            DrawChipModel(g, x, y, 64, 64, y + 3, model);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawChipModel
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawChipModel(Graphics g, 
               int x, int y, int w, int h, int clipY, ChipModel model)
        {
            // Same scale rule as DrawEventNewBuilding: 50% for multi-cell models, 100% for
            // single-cell ones.
            int sz = 100;
            if (model.sizeWidth_ > 1 || model.sizeHeight_ > 1)
            {
                sz = 50;
            }

            // The clip is centred horizontally on x. Its top is clipY rather than a value derived
            // from y, so callers can move the clip and the model separately.
            g.ClipRect(x - w / 2, clipY, w, h, true);
            DrawScaledChipModel(g, model, 
                x - 30 * sz / 100, 
                y + 3 + h - 29 * sz / 100, sz);
            g.PopClip();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// InitEventRecruit
        /// </summary>
        //---------------------------------------------------------------------
        private void InitEventRecruit()
        {
            // array1_[0] must be a valid characters_ index.
            chara_ = apdat_.characters_[array1_[0]];
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventRecruit
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawEventRecruit(Graphics g, int x, int y)
        {
            resEvent_.DrawSeb(g, x + 115, y + 9, 4);

            // The recruit is drawn at (x + 140, y + 71) with kind 2 at scale 200; this DrawHuman
            // overload takes the Character itself rather than a numeric kind.
            apdat_.DrawHuman(g, 
                    x + 115 + 25, y + 9 + 62, 2, loopCounter_, chara_, 200, -1);

            // The bubble is fixed text, not eventText_, and bobs one pixel every 10 ticks.
            apdat_.DrawFukidashi(g, "雇ってね", AppData.ColorBlack, 
                x + 115 - 42, y - 1 + loopCounter_ / 10 % 2, 81, 20, 47,
                34, false, 0);

            // Two different figures, kinds 43 and 44, stand at x + 45 and x + 185 at scale 100.
            apdat_.DrawChara(g, x + 45, y + 112, 43, loopCounter_, 28, 100);
            apdat_.DrawChara(g, x + 185, y + 112, 44, loopCounter_, 34, 100);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// InitEventUseItem
        /// </summary>
        //---------------------------------------------------------------------
        private void InitEventUseItem()
        {
            // Unlike the other Init methods, the item index is read from array1_[1]. Sprite 123 is
            // rewound to frame 0 so its animation starts over each time this event opens.
            item_ = apdat_.itemData_[array1_[1]];
            apdat_.resCom_.seb[123].SetCurFrame(0);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// UpdateEventUseItem
        /// </summary>
        //---------------------------------------------------------------------
        private bool UpdateEventUseItem()
        {
            int steps = 1;
            if (canvas_.CheckKeyState(1048576))
            {
                steps = 4;
            }

            // Sprite 123 is held as a reference so its frame can be tested and stepped inside the
            // loop.
            int seb = 123;
            Seb levelup = apdat_.resCom_.seb[seb];

            for (int i = 0; i < steps; ++i)
            {
                // The sprite starts stepping after frame 45 and stops on its last frame,
                // GetMaxFrame() - 1, rather than stepping past it.
                if (frame_ > 45 && levelup.GetCurFrame() < levelup.GetMaxFrame() - 1)
                {
                    levelup.Frame();
                }

                frame_++;
                // This kind closes itself at frame 74 without waiting for a key. With the key held
                // it takes 19 ticks: 18 ticks reach frame 72, and the 19th steps to 74.
                if (frame_ >= 74)
                {
                    frame_ = 74;
                    return Pop();
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventUseItemText
        /// </summary> 
        //---------------------------------------------------------------------
        private void DrawEventUseItemText(Graphics g, int x, int y)
        {
            x += 1;
            y += 132;

            Lib.FillBox(g, x, y, 228, 76, AppData.ColorWhite);

            // eventText_ is laid out in the panel in dark grey (30, 30, 30); no reveal or continue
            // marker is drawn, and only touch code 6 is registered.
            TextLayout.Draw(g, eventText_, x, y, 228, 76, 
                            Lib.GetColorOfRGB(30,30,30), 6, 34);
            GameView.AddTouch(6);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventUseItem
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawEventUseItem(Graphics g, int x, int y)
        {
            // Four figures stand on a row 112 pixels down: two kind 38 on the left and two kind 39
            // on the right.
            apdat_.DrawChara(g, x + 67, y + 112, 38, loopCounter_, 28, 100);

            apdat_.DrawChara(g, x + 85, y + 112, 38, loopCounter_, 34, 100);
            apdat_.DrawChara(g, x + 144, y + 112, 39, loopCounter_, 37, 100);

            apdat_.DrawChara(g, x + 163, y + 112, 39, loopCounter_, 38, 100);
            
            // staOfY eases from 0 to -24 over 20 frames starting at frame 15, lifting the item 24
            // pixels.
            int staOfY = Graph.Easing(0, -24, 20, frame_ - 15, 100);
            // The icon is shown steadily until frame 30 and on even frames from 30 to 44. From
            // frame 45, sprite 123 is drawn at the same position instead.
            if (frame_ < 30 ||
                frame_ < 45 && frame_ % 2 == 0)
            {
                DrawItemIcon(g, item_, 
                        x + 100 + 1, y + 63 + staOfY, 
                        false, false, false, false);
            }
            if (frame_ >= 45)
            {
                int seb = 123;
                apdat_.resCom_.DrawSeb(g, x + 115, 
                                       y + 63 + staOfY, seb);
            }

            // A white overlay fades in from frame 55 over 20 frames and covers the 131-pixel
            // picture area; UpdateEventUseItem pops at frame 74.
            int alpha = Graph.Easing(0, 255, 20, frame_ - 55, 100);
            Lib.FillAlpha(g, AppData.ColorWhite, x, y, EventBgWidth, 131, alpha);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// InitEventMove
        /// </summary>
        //---------------------------------------------------------------------
        private void InitEventMove()
        {
            // value1_ to value4_ and text_ are general-purpose fields; for this kind value2_ is
            // the moving person's DrawHuman kind, value3_ the DrawChara kind of the three
            // onlookers, and text_ the bubble text.
            int ID = array1_[0];
            chara_ = apdat_.characters_[ID];
            value2_ = 6;
            value3_ = 126;
            text_ = string.Empty;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// UpdateEventMove
        /// </summary>
        //---------------------------------------------------------------------
        private bool UpdateEventMove()
        {
            int steps = 1;
            if (canvas_.CheckKeyState(1048576))
            {
                steps = 4;
            }

            for (int i = 0; i < steps; ++i)
            {
                // value4_ is the onlookers' own animation counter and wraps before int.MaxValue.
                frame_++;

                value4_ = (value4_ + 1) % int.MaxValue;
                
                // For the first 20 frames the newcomer's x, value1_, eases from 220 to 147, so it
                // walks in from the right.
                if (frame_ < 20)
                {
                    value1_ = Graph.Easing(220, 147, 20, frame_, 80);
                }
                else if (frame_ == 20)
                {
                    // At frame 20 the newcomer switches to DrawHuman kind 2.
                    value2_ = 2;
                }
                else if (frame_ == 30)
                {
                    // At frame 30 the greeting bubble appears.
                    text_ = "こんにちは";
                }
                else if (frame_ >= 35 && frame_ <= 40)
                {
                    // From frame 35 to 40 value4_ is held at 0, which freezes the onlookers on
                    // their first animation frame.
                    value4_ = 0;
                }
                else if (frame_ == 40)
                {
                    text_ = string.Empty;
                    value3_ = 39;
                }
                else if (frame_ == 45)
                {
                    // The onlookers change kind at frames 45, 50 and 80, and the bubble text
                    // changes at frame 60.
                    value3_ = 127;
                }
                else if (frame_ == 50)
                {
                    value3_ = 38;
                }
                else if (frame_ == 60)
                {
                    text_ = "移住します!";
                }
                else if (frame_ == 80)
                {
                    value3_ = 43;
                }

                // A pulse closes the form at any frame, even mid-sequence. There is no end frame,
                // so the form stays until the key is pulsed.
                if (canvas_.CheckKeyPulse(1048576))
                {
                    return Pop();
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventMove
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawEventMove(Graphics g, int x, int y)
        {
            // The three onlookers share value3_ and value4_ and differ only in x (52, 72 and 85)
            // and in their sixth argument (28, 38 and 37).
            apdat_.DrawChara(g, x + 52, y + 81, value3_, value4_, 28, 100);
            apdat_.DrawChara(g, x + 72, y + 81, value3_, value4_, 38, 100);
            apdat_.DrawChara(g, x + 85, y + 81, value3_, value4_, 37, 100);

            apdat_.DrawHuman(g, x + value1_, y + 81, value2_, 
                             loopCounter_, chara_, 100, -1);

            // The bubble is drawn only while text_ is non-empty, using this class's five-argument
            // DrawFukidashi above the newcomer.
            if (text_.Length > 0)
            {
                DrawFukidashi(g, text_, x + value1_, 
                              y + 61 + loopCounter_ / 10 % 2, AppData.ColorBlue);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawEventMoveText
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawEventMoveText(Graphics g, int x, int y)
        {
            x += 1;
            y += 132;

            g.SetColor(255, 255, 255);
            Lib.FillBox(g, x, y, 228, 76, -1);

            // The text is revealed over 40 frames, the same way as in
            // DrawEventBuildingLevelUpText.
            int easing = Graph.Easing(0, 76, 40, frame_, 0);
            g.PushClip(x, y, 228, easing); 

            TextLayout.Draw(g, eventText_, x, y, 228, 76, Lib.GetColorOfRGB(30,30,30), 6, 34);

            g.PopClip();

            // The continue marker waits until frame 80, the last scripted step in UpdateEventMove,
            // rather than until the end of the 40-frame reveal.
            if (frame_ < 80)
            {
                GameView.AddTouch(6);
            }
            else
            {
                apdat_.resCom_.DrawSeb(g, 
                    x + 206, y + 68, 47);
                GameView.AddTouch(2);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawConfigListRender
        /// </summary>
        //---------------------------------------------------------------------
        private void DrawConfigListRender(Graphics g, 
                                          int i, int x, int y)
        {
            // Only w[WNDRET_BOX_RIGHT] is read from this local table; it fixes x3, the right
            // arrow's x, 15 pixels to its left.
            int[] w = {0, 0, 0,  0, 0, 0,  24, 212, 104, 10};

            // tx is the row's y, not an x.
            int tx = y;
            int x2 = x + 65;
            int x3 = w[WNDRET_BOX_RIGHT] - 15;
            // Highlight width for the row label: 36 by default, 54 for rows 10 and 11, 48 for row
            // 13. It is used only when Jp(); otherwise a fixed width of 56 is drawn.
            int targnetWidth = 36;
            if (i == 10 || i == 11)
            {
                targnetWidth = 54;
            }
            else if (i == 13)
            {
                targnetWidth = 48;
            }

            if (select_ == i)
            {
                g.SetColor(159, 189, 255);
                if (Jp())
                {
                g.FillRect(x - 1, tx - 1, targnetWidth + 2, 14);
                }
                else
                {
                g.FillRect(x - 1, tx - 1, 56, 14);
                }
            }

            int tx2 = x + 30;
            // This touch area spans from 120 pixels left of x to x + 30 and carries 131072 ORed
            // with the row index, for example 131082 for row 10.
            GameView.AddTouch(g, 7, 
                    -120, tx - 6, 120 + tx2, 22, 
                    131072 | i);

            g.SetColor(30,30,30);
            g.DrawString(CONFIG_NAMES[i], x, tx);

            // The current setting is read through GetTouchValue. CONFIG_VALUE_REVERSE rows swap 0
            // and 1, so the stored value and the highlighted option can be in opposite order.
            int confValue = GetTouchValue(CONFIG_VALUES[i], 0);
            if (CONFIG_VALUE_REVERSE[i])
            {
                confValue = (confValue + 1) % 2;
            }

            // Rows 10 and 11 are numeric. The value is drawn left of x2, touch code 23 covers the
            // left side, touch code 22 extends 240 pixels to the right, and a draggable area (code
            // 21) spans the x3 - x2 - 50 pixels between them.
            if (i == 10 || i == 11)
            {
                g.SetColor(AppData.ColorBlack);
                g.DrawString(confValue, x2 - 12, tx, 4);
                GameView.AddTouch(g, 23, 
                    tx2, tx - 6, x2 + 20 - tx2, 22, 131072 | i, 
                    TouchOption.Create().ExtendValues(65552));
                GameView.AddTouch(g, 22, 
                    x3 - 20, tx - 6, 240, 22, 131072 | i, 
                    TouchOption.Create().ExtendValues(65554));
                
                GameView.AddTouch(g, 21, 
                    x2 + 25, tx - 6, x3 - x2 - 50, 22,
                    CONFIG_VALUES[i],
                    TouchOption.Drag(
                        g.GetOriginX() + x2 + 25, g.GetOriginY(), 
                        x3 - x2 - 50, 0, 
                        6, 0).Flag(0x04).ExtendValues(131072 | i));
            }
            else
            {
                // For all other rows, each option gets an evenly divided slot between x2 and x3.
                // The slot count is at least 2, so a row with a single option uses only half the
                // width.
                for (int j = 0; j < CONFIG_VALUE_NAMES[i].Length; ++j)
                {
                    int[] ay = apdat_.GetEvenlyDivisionArea(x2, x3, 2, j, 
                                                     AppData.ClampMin(CONFIG_VALUE_NAMES[i].Length, 2));

                    bool isSelected = false;
                    // Row 13 highlights option 0 when the value is -1 and option 1 for any other
                    // value.
                    if (i == 13)
                    {
                        if (j == 0 && confValue == -1)
                        {
                            isSelected = true;
                        }
                        if (j == 1 && confValue != -1)
                        {
                            isSelected = true;
                        }
                    }
                    else
                    {
                        if (confValue == j)
                        {
                            isSelected = true;
                        }
                    }

                    if (isSelected)
                    {
                        // The highlight is centred on its slot. It is targetWidth + 6 wide: 54
                        // pixels normally and 30 for three-option rows.
                        int targetWidth = 48;
                        if (CONFIG_VALUE_NAMES[i].Length == 3)
                        {
                            targetWidth = 24;
                        }
                        g.SetColor(159, 189, 255);
                        g.FillRect(ay[0] + (ay[1] - ay[0]) / 2 - (targetWidth+4)/ 2 - 1, tx - 1, 
                                targetWidth+4+2, 14);
                    }

                    g.SetColor(30,30,30);
                    // Row 13's first option is drawn in grey when the ADMOB_ENABLE config flag is
                    // set.
                    if (i == 13 && j == 0
                            && kairo.common.cfg.Config.ADMOB_ENABLE)
                    {
                        g.SetColor(128,128,128);
                    }
                    g.DrawString(CONFIG_VALUE_NAMES[i][j], 
                            ay[0] + (ay[1] - ay[0]) / 2, tx, 2);

                    // confValue2 is the value a touch on this option writes. Row 13 writes -1 or
                    // the app's current orientation; other rows write j, flipped by
                    // CONFIG_VALUE_REVERSE so that a touch stores the value matching the option
                    // shown.
                    int confValue2;
                    if (i == 13)
                    {
                        if (j == 0)
                        {
                            confValue2 = -1;
                        }
                        else
                        {
                            confValue2 = app_.GetOrientation();
                        }
                    }
                    else
                    {
                        confValue2 = j;
                        if (CONFIG_VALUE_REVERSE[i])
                        {
                            confValue2 = (confValue2 + 1) % 2;
                        }
                    }

                    // The first option's touch area reaches left to tx2 and the last one's extends
                    // 240 pixels right. Middle options cover their slot plus 2 pixels on each
                    // side, so the whole row responds.
                    if (j == 0)
                    {
                        GameView.AddTouch(g, 7, 
                                tx2, tx - 6, ay[1] + 2 - tx2, 22, 
                                Tv(CONFIG_VALUES[i], confValue2),
                                TouchOption.Create().ExtendValues(131072 | i));
                    }
                    else if (j == CONFIG_VALUE_NAMES[i].Length - 1)
                    {
                        GameView.AddTouch(g, 7, 
                                ay[0] - 2, tx - 6, 240, 22, 
                                Tv(CONFIG_VALUES[i], confValue2),
                                TouchOption.Create().ExtendValues(131072 | i));
                    }
                    else
                    {
                        GameView.AddTouch(g, 7, 
                                ay[0] - 2, tx - 6, 
                                ay[1] - ay[0] + 4, 22, 
                                Tv(CONFIG_VALUES[i], confValue2),
                                TouchOption.Create().ExtendValues(131072 | i));
                    }
                }
                // frame_ % 40 / 10 steps through 0 to 3, pushing the left arrow outward to the
                // left and the right arrow outward to the right, one pixel per 10 frames.
                apdat_.resCom_.DrawSeb(g, 
                       x2 - 6 - frame_ % 40 / 10 + 2, tx + 4 + 2 - 6, 
                                    8, 0, 0);
                apdat_.resCom_.DrawSeb(g, 
                       x3 + frame_ % 40 / 10 + 2, tx + 4 + 2 - 6, 
                                    8, 0, 1);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawBuildTabs
        /// </summary>
        /// <param name="g"></param>
        //---------------------------------------------------------------------
        private void DrawBuildTabs(Graphics g, int dx, int dy)
        {
            // The four tabs are 44x19 and spaced 45 pixels apart. The tab matching select_ uses
            // sprite 17 frame 0 with black text; the others use frame 1 with white text.
            const int w = 44;
            const int h = 19;
            
            g.PushFont(Jp() ? 10 : 9);

            
            for (int i = 0; i < 4; ++i)
            {
                int x = dx + i * 45;
                int y = dy;
                bool isSelect = i == select_;

                apdat_.resCom_.DrawSeb(g, x, y, 17, isSelect ? 0 : 1);
                g.SetColor(isSelect ? AppData.ColorBlack : AppData.ColorWhite);
                g.DrawString(ChipModel.CATEGORY_STR[i], 
                        x + w / 2, y + h / 2 + 1, 34);

                // boolArray_ needs at least four entries; a set entry draws a marker 5 pixels
                // above its tab.
                if (boolArray_[i])
                {
                    DrawSeb(g, x, y - 5, 3, 65);
                }


                // Each tab's touch value is 131072 ORed with the tab index, with a zero margin so
                // adjacent tabs do not overlap.
                GameView.AddTouch(g, 3, x, y, w, h, 
                                  131072 | i, 
                        TouchOption.Create().Margin(0, 0, 0, 0));
            }

            g.PopFont();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawBuildListBoxRender
        /// </summary>
        /// <param name="g"></param>
        /// <param name="index"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        //---------------------------------------------------------------------
        private void DrawBuildListBoxRender(Graphics g, int index, int x, int y)
        {
            // This list-box row callback passes straight through to DrawBuildBox.
            DrawBuildBox(g, index, x, y);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawBuildBox
        /// </summary> 
        //---------------------------------------------------------------------
        private void DrawBuildBox(Graphics g, int index,
                                  int x, int y)
        {
            // aryList_[select_] is the boxed list of model ids for the selected tab, and index is
            // the row within it.
            int modelID = (int)((Vector<object>)aryList_[select_]).ElementAt(index);
            ChipModel model = apdat_.chipModels_[modelID];

            apdat_.resCom_.DrawSeb(g, x, y, 18);
            g.ClipRect(x + 2, y + 2, 98, 44, true);
            // Same scale rule as DrawChipModel, written the other way round: 100% only for 1x1
            // models. The model is clipped to the 98x44 picture area.
            int sz = 50;
            if (model.sizeWidth_ == 1 && model.sizeHeight_ == 1)
            {
                sz = 100;
            }
            DrawScaledChipModel(g, model, 
                x + 51 - 30 * sz / 100, 
                y + 57 - 29 * sz / 100 - 3, sz);
            g.PopClip();
  
            if (model.new_)
            {
                apdat_.resCom_.DrawSeb(g, x + 1, y + 2, 65);
            }

            // The stock count and its limit sprite are shown only for finite models.
            if (!model.IsInifinity())
            {
                apdat_.DrawNumImage(g, "×" + model.GetBuildStock(), 78,
                              x + 100, y + 3, 4, false, 100);

                // 所持数制限
                if (model.IsStockLimit())
                {
                    apdat_.resCom_.DrawSebAnchor(g, x + 101, y + 14, 146, 4);
                }
            }


            // 詳細情報
            if (bool1_)
            {
                // The extra detail lines appear only when bool1_ is set. The level-interval line
                // is drawn only for a positive interval, and the attribute line only for a nonzero
                // attribute, which indexes AttributeStrs.
                g.PushFont(10);
                g.SetColor(AppData.ColorWhite);
                if (model.addNumLevelInterval_ > 0)
                {
                    g.DrawStringBold(LT("ﾀｳﾝLv<0>ずつで1個", model.addNumLevelInterval_), 
                         x + 3, y + 4, Color(87, 87, 87, 255));
                }

                if (model.attribute_ != 0)
                {
                    DrawAttributeIcon(g, model.attribute_, x + 1, y + 31);

                    string attributeStr = AppData.AttributeStrs[model.attribute_];
                    g.DrawStringBold(LT("<0>施設" , attributeStr), 
                         x + 15 + 3, y + 34, 
                         Color(87, 87, 87, 255));
                }

                g.PopFont();
            }

            // 選択中なら建築物名を表示
            if (index == select2_ && GameView.CheckMarker(
                        11, 786432 | index))
            {
                // The name is shown only on the row equal to select2_, and only while the GameView
                // marker with code 11 and value 786432 ORed with index is set.
                g.SetColor(AppData.ColorWhite);
                g.DrawStringBold(model.name_, x + 51, y + 32, 
                    AppData.ColorBlack, 2);
            }

            // 概算価格
            int price = model.GetPrice();
            // The price is formatted by YEN with the literal unit, and GetPriceSeb chooses the
            // number sprite for that price.
            string priceStr = YEN("万", price);
            int priceSeb = GetPriceSeb(price, 1);

            // w is the width of the whole price label, so the icon and the number can be centred
            // on x + 51. For a 40-pixel number, w = 59: the icon sits at x + 22 and the number is
            // drawn at x + 80 with anchor 4.
            int w = 15 + 4
                + apdat_.GetNumImageWidth(priceStr, priceSeb, 100);

            apdat_.resCom_.DrawSeb(g, x + 51 - w / 2, y + 45, 34);
            apdat_.DrawNumImage(g, priceStr, priceSeb, 
                        x + 51 + w / 2 , y + 47, 4, false, 100);

            // 暗転（所持金が足りてない時）
            if (!apdat_.CheckMoney(price) ||
                !model.IsInifinity() && model.GetBuildStock() <= 0)
            {
                // The box is dimmed when CheckMoney fails for the price, or when a finite model
                // has no stock left.
                Lib.FillAlpha(g, Lib.BLACK, x, y, BUILD_BUTTON_WIDTH, 57, 64);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// DrawItemShopBox
        /// </summary>
        /// <param name="g"></param>
        /// <param name="item"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        //---------------------------------------------------------------------
        private void DrawItemShopBox(Graphics g, ItemData item, 
                                     int x, int y)
        {
            // The box is 34 pixels tall with a two-colour fill; the icon sits one pixel inside its
            // corner.
            Lib.FillBox(g, x, y, ItemShopBoxWidth, 34, 
                        new int[]{
                            Lib.GetColorOfRGB(129, 191, 185),
                            Lib.GetColorOfRGB(193, 245, 241)});

            DrawItemIcon(g, item, x + 1, y + 1, true, false, true, true);

            g.PushFont(Jp() ? 10 : 9);
            g.SetColor(66, 66, 66);
            g.DrawString(item.name_, 
                         x + 35, y + 4);
            g.PopFont();

            // resCom2_ sprite 100 shows the item's dayOfWeek_ frame under its name.
            apdat_.resCom2_.DrawSeb(g, x + 35, y + 18, 100, item.dayOfWeek_);

            // The price uses number sprite 26 when CheckPoint passes and 112 otherwise. The
            // returned width places sprite 50, the same sprite DrawGetObj shows for type 2
            // rewards, 3 pixels left of the number.
            int seb = apdat_.CheckPoint(item.GetPrice()) ? 26 : 112;
            int berryWidth = apdat_.DrawNumImage(g, 
                      Comma(item.GetPrice()), seb, 
                              x + 104, y + 21, 4, false, 100);

            apdat_.resCom_.DrawSebAnchor(g, 
                x + 104 - berryWidth - 3, y + 18, 50, 4);
        }

    }  // SubForm
}  // form
