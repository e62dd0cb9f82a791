/*
 * Provides the drawing helpers a SubForm screen uses for its window frame, sale banners, speech
 * bubbles, price and currency icons, cursor rectangles, item boxes and equipment slots. Most
 * helpers forward to the shared AppData instance apdat_ and its resource managers, and the two
 * static helpers fetch that instance through AppData.GetInstance(). Several read the form's
 * loopCounter_ to animate: window types 0 to 2 slide and fade in, and the cursor and assist bubble
 * alternate every ten ticks. OpenResearcherRecruitBox is the one helper that changes state: it
 * clears each researcher's newEmploy_ flag as it reports it, so an immediate second call returns
 * false.
 */
using java.lang;
using java.util;
using game;
using ext.util;
using main;
using data;

namespace form
{
    /// <summary>
    /// メインのフォーム<see cref="form.MainForm"/>の上にモーダルで表示される画面の基底クラス.
    /// </summary>
    public partial class SubForm : MyFormBase, JRunnable
    {
        public delegate void CameraMovedMethod();

        private delegate void DialogRenderMethod(kairo.unity.ui.Graphics g, int x, int y);
        private delegate void EventInitMethod();

        private delegate void EventRenderMethod(kairo.unity.ui.Graphics g, int x, int y);
        private delegate bool EventUpdateMethod();

        public delegate void PaidCostMethod(bool paid);

        private delegate void ScrollListElementRenderMethod(kairo.unity.ui.Graphics g, int index, int x, int y);

        /// <summary>
        /// 枠を描画.
        /// </summary>
        private void DrawWindow(kairo.unity.ui.Graphics g, string title, int flag = 0)
        {
            // For window types 0, 1 and 2, Graph.Easing gets 15 and 0 for the offset and 0 and
            // 0xff for the alpha, with loopCounter_ as its time argument, so the frame animates as
            // the counter advances; other types draw with no offset and full alpha.
            int dy = 0;
            int alpha = 0xff;
            if (winType_ == 0 || winType_ == 1 || winType_ == 2)
            {
                dy = kairo.unity.graph.Graph.Easing(15, 0, 5, loopCounter_, 80);
                alpha = kairo.unity.graph.Graph.Easing(0, 0xff, 5, loopCounter_, 80);
            }
            apdat_.DrawWindow(g, winType_, title, dy, alpha, flag);
        }

        /// <summary>
        /// Picks the resource manager by index res and draws sprite seb from it; the overloads
        /// below add a frame, an anchor, or both.
        /// </summary>
        private void DrawSeb(kairo.unity.ui.Graphics g, int x, int y, int res, int seb)
        {
            apdat_.GetResourceManager(res).DrawSeb(g, x, y, seb);
        }
        private void DrawSeb(kairo.unity.ui.Graphics g, int x, int y, int res, int seb, int frame)
        {
            apdat_.GetResourceManager(res).DrawSeb(g, x, y, seb, frame);
        }

        /// <summary>アンカー付き</summary>
        private void DrawSebAnchor(kairo.unity.ui.Graphics g, int x, int y, int res, int seb, int anchor)
        {
            apdat_.GetResourceManager(res).DrawSebAnchor(g, x, y, seb, anchor);
        }
        /// <summary>アンカー付き+フレーム</summary>
        private void DrawSebAnchor(kairo.unity.ui.Graphics g, int x, int y, int res, int seb, int frame, int anchor)
        {
            apdat_.GetResourceManager(res).DrawSebAnchor(g, x, y, seb, frame, anchor);
        }
        /// <summary>
        /// セール情報を描画する.
        /// <param name="x">描画を開始するX座標</param>
        /// <param name="y">描画を開始するY座標</param>
        /// </summary>
        private void DrawSaleBox(kairo.unity.ui.Graphics g, int x, int y)
        {
            // This save slot is used as an index into SEASON_STRS, so it must be within that
            // array's length; the same slot also picks the icon frame drawn below.
            int dayofweek = apdat_.save_.ints[9];

            // LT is given the template and the matching SEASON_STRS entry, which fills the <0>
            // slot of the banner text.
            DrawSaleBox(g, LT("<0>の 50%OFF セール中!", AppData.SEASON_STRS[dayofweek]), x, y);
        }
        /// <summary>
        /// セール情報を描画する.
        /// <param name="str">表示する文字列</param>
        /// <param name="x">描画を開始するX座標</param>
        /// <param name="y">描画を開始するY座標</param>
        /// </summary>
        private void DrawSaleBox(kairo.unity.ui.Graphics g, string str, int x, int y)
        {
            // The banner is a fixed 222 by 24 box; the text is drawn 48 px in, past the icon, at y
            // + 12, which is half the box height.
            ext.util.Lib.FillBox(g, x, y, 222, 24, new int[] { AppData.ColorWhite, Color(235, 134, 51, 255) });
            g.SetColor(AppData.ColorWhite);
            g.DrawString(str, x + 48, y + 12, 32);

            kairo.unity.ui.ResourceManager resMan = apdat_.resCom_;
            // The icon is drawn at the box origin, and its frame comes from the same save slot as
            // the text, so the icon and the label always refer to the same entry.
            resMan.DrawSeb(g, x, y, 106, apdat_.save_.ints[9]);
        }
        /// <summary>
        /// 吹き出しを描画する.
        /// <param name="str">表示する文字列</param>
        /// <param name="x">左上のX座標</param>
        /// <param name="y">左上のY座標</param>
        /// </summary>
        public static void DrawFukidashi(kairo.unity.ui.Graphics g, string str, int x, int y, int color)
        {
            // Being static, this has no form instance and uses the AppData singleton for the
            // bubble sprite; the text is drawn 12 px above y in a 10 pt font, and the font is
            // popped afterwards.
            AppData app = AppData.GetInstance();

            app.resCom_.DrawSeb(g, x, y, 113);
            g.PushFont(10);
            g.SetColor(color);
            g.DrawString(str, x, y - 12, 34);
            g.PopFont();
        }

        /// <summary>
        /// Returns sprite 26 when the player can pay and 112 when they cannot: currency 1 is
        /// checked against money, 0 against points and 2 against coins, with the price cast to int
        /// for that check. Any other currency value returns 26. For example, currency 0 with a
        /// price of 500 that CheckPoint rejects gives 112.
        /// </summary>
        private int GetPriceSeb(long price, int currency)
        {
            if (currency == 1)
            {
                return apdat_.CheckMoney(price) ? 26 : 112;
            }
            if (currency == 0)
            {
                return apdat_.CheckPoint(price) ? 26 : 112;
            }
            if (currency == 2)
            {
                return apdat_.CheckCoin((int)price) ? 26 : 112;
            }
            return 26;
        }

        /// <summary>
        /// カーソル矩形を描画する.
        /// <param name="x">描画を開始するX座標</param>
        /// <param name="y">描画を開始するY座標</param>
        /// <param name="w">幅</param>
        /// <param name="h">高さ</param>
        /// </summary>
        private void DrawCursorRect(kairo.unity.ui.Graphics g, int x, int y, int w, int h)
        {
            // Blinks on a 20-tick cycle: when loopCounter_ / 10 is even (ticks 0 to 9, 20 to 29,
            // and so on) the rectangle grows by one pixel on every side; otherwise it is drawn at
            // its given size.
            if (loopCounter_ / 10 % 2 == 0)
            {
                x -= 1;
                y -= 1;
                w += 2;
                h += 2;
            }
            g.SetColor(70, 255, 15);
            // Two nested outlines, the second inset by one pixel, give a border two pixels thick.
            g.DrawRect2(x, y, w, h);
            g.DrawRect2(x + 1, y + 1, w - 2, h - 2);
        }
        private void DrawCurrencyIcon(kairo.unity.ui.Graphics g, int currency, int x, int y, int anchor = 0)
        {
            // currency is an index into CURRENCY_ICONS and must be a valid position in it.
            apdat_.resCom_.DrawSebAnchor(g, x, y, AppData.CURRENCY_ICONS[currency], anchor);
        }
        /// <summary>
        /// アシスト吹き出しを描画する
        /// <param name="text">テキスト</param>
        /// <param name="x">ふきだし左上のX座標</param>
        /// <param name="y">ふきだし左上のY座標</param>
        /// <param name="w">ふきだしの幅</param>
        /// <param name="h">ふきだしの高さ</param>
        /// <param name="anchor">アシストの足の位置</param>
        /// <param name="assistOfy">アシストの全体表示位置</param>
        /// </summary>
        private void DrawAssistFukidashi(kairo.unity.ui.Graphics g, string text, int x, int y, int w, int h, int anchor, int assistOfy = 0)
        {
            // The bubble bobs by one pixel every ten ticks, and its tail sits 18 px in from the
            // right edge. The character is drawn under the bubble's right end, and assistOfy moves
            // only the character, not the bubble.
            apdat_.DrawFukidashi(g, text, AppData.ColorBlack, x, y + loopCounter_ / 10 % 2, w, h, w - 18, anchor, false, 0);
            apdat_.DrawChara(g, x + w - 11, y + h + 19 + assistOfy, 39, loopCounter_, 28, 100);
        }

        /// <summary>
        /// 投資の吹き出しを描画する.
        /// <param name="x">描画を開始するX座標</param>
        /// <param name="y">描画を開始するY座標</param>
        /// </summary>
        private void DrawNoInvestFukidashi(kairo.unity.ui.Graphics g, int x, int y)
        {
            // Uses a fixed 217 by 41 bubble with tail anchor 32 for the two-line message.
            DrawAssistFukidashi(g, "投資のお話しは現在ありません。\n条件を見てみましょう。", x, y, 217, 41, 32, 0);
        }

        /// <summary>
        /// CarModel.Carの番号から車のアイコン画像を描画する.
        /// <param name="x">描画を開始するX座標</param>
        /// <param name="y">描画を開始するY座標</param>
        /// <param name="carId">描画する車のID</param>
        /// </summary>
        private void DrawCarIcon(kairo.unity.ui.Graphics g, int x, int y, int carId)
        {
            // Image 96 of resCom2_ is a grid of 40 by 24 cells, where iconU_ is the column and
            // iconV_ the row; for example, iconU_ 2 and iconV_ 1 take the cell whose source corner
            // is at (80, 24).
            CarModel car = apdat_.carModels_[carId];
            g.DrawImage(apdat_.resCom2_.img[96], x, y, 40 * car.iconU_, 24 * car.iconV_, 40, 24);
        }

        /// <summary>
        /// 数値を描画し、通貨（金額）のアイコンも描画する.
        /// <param name="seb">通貨のアイコンを除いた数値の画像</param>
        /// <param name="x">数値を描画開始するX座標</param>
        /// <param name="y">通貨アイコンと数値を描画するY座標</param>
        /// <returns>数値の横幅 (pixel)</returns>
        /// </summary>
        private int DrawCostNumImage(kairo.unity.ui.Graphics g, int currency, int cost, int seb, int x, int y, int anchor = 17)
        {
            // The cost is drawn with thousands separators and the default anchor 17, and its width
            // in pixels is returned so the caller can lay out what follows.
            int costWidth = apdat_.DrawNumImage(g, "" + Comma(cost), seb, x, y, anchor, false, 100);

            // The currency icon is placed costWidth + 2 px left of x and 3 px higher; a number 30
            // px wide puts the icon at x - 32.
            apdat_.resCom_.DrawSebAnchor(g, x - costWidth - 2, y - 3, AppData.CURRENCY_ICONS[currency], 4);
            return costWidth;
        }

        /// <summary>
        /// アイテムの説明ボックスを描画する.
        /// <param name="x">左上のＸ座標</param>
        /// <param name="y">左上のＹ座標</param>
        /// <param name="item">アイテム情報</param>
        /// <param name="paramStrs">アイテムの効果の文字列の配列</param>
        /// </summary>
        private void DrawItemParamBox(kairo.unity.ui.Graphics g, int x, int y, ItemData item, string[] paramStrs)
        {
            // A fixed 213 by 34 two-colour box, with the item icon inset by one pixel at its
            // top-left corner.
            ext.util.Lib.FillBox(g, x, y, 213, 34, new int[] {
					Color(130, 190, 185), Color(195, 247, 243)});

            DrawItemIcon(g, item, x + 1, y + 1, false, false, false, false);

            g.PushFont(10);
            g.SetColor(AppData.ColorBlack);
            g.DrawString(item.name_, x + 36, y + 5);
            // The effect strings start 10 px after the name and run left to right, each followed
            // by a 10 px gap; with a name 40 px wide, the first string starts at x + 86.
            int ix = x + 36 + ext.util.Lib.StringWidth(g, item.name_) + 10;
            int iy = y + 5;
            foreach (string param in paramStrs)
            {
                g.DrawString(param, ix, iy);
                ix += ext.util.Lib.StringWidth(g, param) + 10;
            }

            // In English mode the description uses a smaller 9 pt font. That extra push is popped
            // before the final PopFont, so the font stack ends up as it was on entry.
            if (En())
            {
                g.PushFont(9);
            }
            g.SetColor(130, 195, 186);
            g.DrawString(item.explain_, x + 35 + 89, y + 18, 2);
            if (En())
            {
                g.PopFont();
            }
            g.PopFont();
        }

        /// <summary>
        /// 研究者募集を開くか検査する.
        /// <returns>一人でも新規研究員がいたら、1を返す.</returns>
        /// </summary>
        private bool OpenResearcherRecruitBox()
        {
            // Scans only the slots from 0 to GetOpenSlotsNum() - 1 and skips empty ones. The loop
            // does not stop at the first new hire, so every flagged researcher has newEmploy_
            // cleared in this one call.
            ResearchManager researchMan = ResearchManager.GetInstance();
            int slotNum = researchMan.GetOpenSlotsNum();
            bool openRecoot = false;
            for (int i = 0; i < slotNum; i++)
            {
                Researcher researcher = researchMan.GetResearcher(i);
                if (researcher != null && researcher.GetCharacter().newEmploy_ == true)
                {
                    researcher.GetCharacter().newEmploy_ = false;
                    openRecoot = true;
                }
            }
            return openRecoot;
        }

        /// <summary>
        /// The button base is 94 px wide and the text is centred at x + 47 and y + 12, the middle
        /// of a 94 by 24 area. That same area is registered as a touch button that reports key.
        /// </summary>
        private void DrawTextButton(kairo.unity.ui.Graphics g, string text, int x, int y, int key)
        {
            DrawButtonBase(g, x, y, 94);
            g.SetColor(AppData.ColorBlack);
            g.DrawStringBold(text, x + 47, y + 12, Color(215, 215, 215), 34);
            surface.GameView.AddButton(g, 0, x, y, 94, 24, 3, 0x93, 0, 0, key, null);
        }

        /// <summary>
        /// 設備枠のスロットを描画する.
        /// </summary>
        public static void DrawFacilityEquipmentSlots(kairo.unity.ui.Graphics g, Building facility, ChipModel model, int x, int y)
        {
            // With no facility, the model's equipment maximum is used and every slot is drawn
            // empty; with a facility, its own maximum and slot contents are used.
            AppData app = AppData.GetInstance();
            int length = facility == null ? model.GetEquipmentMax() : facility.GetEquipmentMax();
            int seb = 0;
            for (int i = 0; i < length; i++)
            {
                // Slots are drawn 10 px apart along one row.
                int equipX = x + i * 10;
                int equipY = y;
                seb = 0;
                if (facility != null)
                {
                    // A slot value other than -1 counts as filled and uses frame 1, while an empty
                    // slot uses frame 0; for example, slots {5, -1} draw frames 1 and then 0.
                    if (facility.equipmentSlots_[i] != -1)
                    {
                        seb++;
                    }
                }
                app.resCom_.DrawSeb(g, equipX, equipY, 118, seb);
            }
        }
    }
}
