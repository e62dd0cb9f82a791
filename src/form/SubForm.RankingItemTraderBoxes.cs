/*
 * Drawing helpers for the SubForm screens: ranking rows and a scrolling tiled background, item and
 * trader lists, map select boxes, researcher slots and the main-menu status box under the menu.
 * They share form state: loopCounter_ drives every blink, bob and scroll, select_ marks the
 * highlighted entry, and ary1_ holds the list data each list renderer reads by index. Some calls
 * depend on earlier ones. CreateBgOffscreen must fill offscreen_ before DrawRankingBg draws it.
 * MakeTraderParamStrs must build ary2_ from ary1_ before DrawTraderBox reads it. UseItem pushes
 * follow-up forms rather than drawing anything.
 */
using System;
using kairo.unity;
using kairo.unity.graphics;
using kairo.unity.ui;
using surface;
using data;
using ext.util;
using game;
using main;
using java.lang;
using java.util;
using Object = java.lang.Object;
using String = System.String;
using Log = kairo.unity.util.Log;
using Property = kairo.unity.util.Property;
using TouchOption = kairo.unity.surface.TouchOption;

namespace form
{
    /*****************************************************************************
        
        その他のフォーム

    *****************************************************************************/
    public partial class SubForm : MyFormBase, JRunnable
    {
        /* 車モデル一つを描画する */
        void DrawCarModelBox(Graphics g, int x, int y, CarModel model)
        {
            // Outer 220x60 box; every other element below is placed relative to x,y.
            Lib.FillBox(g, x, y, 220, 60, Color(167, 171, 163, 255), Color(231, 231, 231, 255));

            // Inset by one pixel so the 70x58 image panel sits inside the outer frame's border.
            int a = x + 1, b = y + 1;
            Lib.FillBox(g, a, b, 70, 58, Color(141, 225, 122, 255));
            apdat_.DrawCar(g, a + 48, b + 51, model.seb_, 2, model);
            if (model.new_)
                apdat_.resCom_.DrawSeb(g, a, b, 65);

            // The text column starts just right of the image panel (x + 1 + 70 = x + 71).
            int c = x + 71, d = y + 1;
            g.SetColor(AppData.ColorBlack);
            g.DrawString(model.name_, c + 3, d + 5);
            DrawCarParams(g, c + 3, d + 20, model, 0);

            // Only deleteNew_ is set here and new_ is left alone, so the badge above keeps drawing
            // on later frames while new_ stays true.
            model.deleteNew_ = true;    // 新規フラグを削除する
        }


        /* 施設発展結果のボーナス表示のボックス描画 */
        void DrawMapLevelUpBonusBox(Graphics g, String str, int x, int y, bool coin)
        {
            // A 229x22 strip; the label below is drawn at (x+114, y+11), near the strip's centre.
            Lib.FillBox(g, x, y, 229, 22,
                Color(121, 150, 130, 255),
                Color(28, 32, 32, 255));

            // The flag only picks which icon is drawn and where; the label position is the same
            // either way.
            if (coin)
            {
                apdat_.resCom_.DrawSeb(g, x + 20, y + 11, 46);
            }
            else
            {
                apdat_.resCom_.DrawSeb(g, x + 7, y + 6, 65);
            }

            g.SetColor(AppData.ColorWhite);
            g.DrawString(str, x + 114, y + 11, 34);
        }


        /* ランキング画面の共通の背景画像オフスクリーンを作成する */
        void CreateBgOffscreen()
        {
            // The previous image is disposed before being replaced, so calling this again, e.g.
            // after a size change, does not keep the old offscreen.
            if (offscreen_ != null)
                offscreen_.Dispose();

            // The image is 32 pixels larger than the game area in each direction because
            // DrawRankingBg shifts it by up to 31 pixels, and it must still cover the screen.
            int offW = view_.GetGameWidth() + 32, offH = view_.GetGameHeight() + 32;
            offscreen_
                = Image.CreateImage(offW, offH, Image.Format.RGBA8888);

            // オフスクリーンの作成
            Offscreen.Render(offscreen_, (g, offscreen) =>
            {
                // Tile counts with a margin. For offW = 272, horzNum = 272/33 + 1 = 9 tiles (288
                // px). For offH = 432, vertNum = 432/32 + 4 = 17 tiles.
                int horzNum = offW / 33 + 1, vertNum = offH / 32 + 4;
                for (int iy = 0; iy < vertNum; iy++)
                    for (int ix = 0; ix < horzNum; ix++)
                        apdat_.resCom_.DrawSeb(g, ix * 32, iy * 32, 94);

                return true;
            });
        }


        /* ランキング画面の背景画像を描画する */
        void DrawRankingBg(Graphics g)
        {
            // loopCounter_ % 32 runs 0..31, so the image moves left and down and wraps every 32
            // frames. Because the tile is 32 px, the wrap is seamless. E.g. counter 40 gives 8,
            // and the image is drawn at (-8, -24).
            g.DrawImage(offscreen_, -(loopCounter_ % 32), loopCounter_ % 32 - 32);
        }


        /// <summary>
        /// Title box of 222x30; the title is drawn at its centre point (x+111, y+15).
        /// </summary>
        void DrawRankingTitleBox(Graphics g, String title, int x, int y)
        {
            Lib.FillBox(g, x, y, 222, 30,
                Color(153, 169, 179, 255),
                Color(255, 255, 255, 255),
                Color(56, 81, 238, 255));

            // ランキングのタイトル
            g.SetColor(AppData.ColorWhite);
            g.DrawString(title, x + 111, y + 15, 34);
        }


        /// <summary>
        /// Draws one national ranking row. The three textTable_ columns (rank number, name, score)
        /// are indexed by the same row index, so each must have at least index+1 entries.
        /// </summary>
        void NationalRankingListRender(
            Graphics g, int index, int x, int y)
        {
            // The frame is drawn first so the white text sits on top of it.
            DrawRankingListFrame(g, x, y);
            String num = textTable_[0][index];
            String name = textTable_[1][index];
            String score = textTable_[2][index];

            // 数字
            g.SetColor(AppData.ColorWhite);
            g.DrawString(num, x + 9, y + 7);

            // 名前
            g.DrawString(name, x + (MyFormBase.Jp() ? 43 : 58), y + 7);

            // 得点
            g.DrawString(score, x + 202, y + 7, 4);
        }

        /// <summary>
        /// Three-piece frame: the left cap, a middle piece stretched to 196x26 starting at x+8, and
        /// the right cap at x+8+196, so the whole row spans about 212 px.
        /// </summary>
        void DrawRankingListFrame(Graphics g, int x, int y)
        {
            // 左部分
            apdat_.resCom2_.DrawSeb(g, x, y, 96, 0);
            apdat_.DrawSebScale(g, x + 8, y, apdat_.resCom2_.seb[96], 1, 196, 26);

            // 右部分
            apdat_.resCom2_.DrawSeb(g, x + 8 + 196, y, 96, 2);
        }


        /* アイテム情報アイコン所持数相当の文字列配列作成 */
        static String[] MakeItemParamStrs(ItemData item)
        {
            // tmpItemParamStrs_ is static and shared, so it is emptied at the start of every call.
            // Only non-zero parameters produce a line, in the order quality, stock, charge, rent.
            // With all four zero the result is empty. E.g. quality 5 and rent 3 give two strings.
            tmpItemParamStrs_.RemoveAllElements();
            if (item.paramQualityRate_ != 0)
                tmpItemParamStrs_.Add(LT("品質") + " " + LT("+<0>%", item.paramQualityRate_));
            if (item.paramStock_ != 0)
                tmpItemParamStrs_.Add(LT("在庫") + " " + LT("+<0>", item.paramStock_));
            if (item.paramChargeRate_ != 0)
                tmpItemParamStrs_.Add(LT("利用料") + " " + LT("+<0>%", item.paramChargeRate_));
            if (item.paramRentRate_ != 0)
                tmpItemParamStrs_.Add(LT("賃料") + " " + LT("+<0>%", item.paramRentRate_));

            return tmpItemParamStrs_.ToArray();
        }


        /* アイテムボックスリストレンダリング */
        void ItemBoxListRender(Graphics g, int index, int x, int y)
        {
            // ary1_ must hold ItemData for this renderer; the icon is drawn before the selection
            // frame so the frame lies over it.
            ItemData item = ary1_.ElementAt(index) as ItemData;
            DrawItemIcon(g, item, x, y, true, true, false);


            // 選択中なら白枠描画
            if (index == select_)
            {
                // i toggles between 0 and 1 every 10 frames. At i=0 the frame is 34x34 at (x-1,
                // y-1); at i=1 it is 36x36 at (x-2, y-2), giving a pulsing outline around the
                // selected icon.
                int i = loopCounter_ / 10 % 2;
                int ix = x - 1 - i, iy = y - 1 - i;
                int w = 34 + i * 2, h = 34 + i * 2;
                Lib.FillBox(g, ix, iy, w, h,
                    Color(64, 140, 255, 255),
                    Color(148, 191, 255, 255), 0);
            }
        }

        void ItemBoxListBgRender(Graphics g, int index, int x, int y)
        {
            // The background is drawn once per row, only for an index that is a multiple of
            // scrollList_.GetWidth(). With a width of 6, indices 0, 6 and 12 draw it and the rest
            // return. The width must not be zero.
            if (index % scrollList_.GetWidth() != 0)
                return;

            // Offset by (-5, -4) so the 217x40 panel surrounds the row of icons drawn at x,y.
            DrawItemBoxListBg(g, x - 5, y - 4);
        }

        /// <summary>
        /// White 217x40 outer box with a 213x34 inner box inset by 2 and 3 pixels.
        /// </summary>
        void DrawItemBoxListBg(Graphics g, int x, int y)
        {
            // 外側
            Lib.FillBox(g, x, y, 217, 40, AppData.ColorWhite);

            // 内側
            int ix = x + 2, iy = y + 3;
            Lib.FillBox(g, ix, iy, 213, 34,
                Color(130, 190, 185, 255),
                Color(195, 247, 243, 255));
        }


        /// <summary>
        /// Maps an item's type_ to the get-event type passed to MakeGetEvent, e.g. type 15 gives 2
        /// and type 8 gives 3. Any other type returns -1, which UseItem treats as unusable.
        /// </summary>
        int GetGetEventType(ItemData item)
        {
            switch (item.type_)
            {
                case 15: return 2;
                case 11: return 0;
                case 10: return 1;
                case 9: return 4;
                case 8: return 3;
            }

            return -1;
        }

        void UseItem(ItemData item)
        {
            // Items whose type has no mapping are logged and ignored, with no stock change and no
            // form pushed.
            int getEventType = GetGetEventType(item);
            if (getEventType == -1)
            {
                Log.Println("UseItem: 取得イベントの種類が不明");
                return;
            }

            // A single closure serves both the direct path and the callback of the count-selection
            // form, capturing item and getEventType.
            Action<int> useItem = (useNum) =>
            {
                // A count of zero or less returns before touching the stock, so nothing is
                // consumed and no events are pushed.
                if (useNum <= 0) return;
                
                // アイテムを減らす
                item.SubStock(useNum);

                // The use event is pushed before the get event built below, so the two forms are
                // queued in that order.
                Push(MakeEvent(15, item.name_, new int[] { getEventType, item.id_ }, false));

                int value = 0;
                // The total adds useNum independent Lib.Random(item.value_) draws. Using 3 items
                // sums three separate rolls rather than tripling one.
                for (int i = 0; i < useNum; i++)
                    value += Lib.Random(item.value_);

                SubForm serr = MakeGetEvent(getEventType, -1, value, false);
                // These flags are set on the get-event form before it is pushed.
                serr.winFlag_ = 2;
                serr.bool1_ = true;

                Push(serr);
            };

            // With exactly one in stock, or when Check(4) fails, one item is used at once.
            // Otherwise a count-selection form is pushed and its result is passed to useItem.
            if (item.GetStock() == 1 || !item.Check(4))
            {
                useItem(1);
            }
            else
            {
                Push(CreateItemUseNumSelect(item), (_) => useItem(_));
            }
        }

        // サービス評価の内訳を表示するためのボタン(ボックス)を描画
        void DrawHighscoreButton(Graphics g, String str, int x, int y, int index)
        {
            // Button of 74x66; the text layout and the touch area below use the same rectangle.
            Lib.FillBox(g, x, y, 74, 66,
                Color(149, 163, 139, 255),
                Color(238, 238, 238, 255),
                Color(208, 236, 188, 255));

            g.SetColor(AppData.ColorBlack);
            TextLayout.Draw(g, str, x, y, 74, 66, AppData.ColorBlack, 4, 34);

            // The index is ORed into the low bits of the 131072 tag so the touch handler can tell
            // the buttons apart; indices must stay below 131072 to avoid touching that bit.
            surface.GameView.AddTouch(g, 3, x, y, 74, 66, 131072 | index);
        }

        void DrawMapSelectBox(Graphics g, int x, int y, int index)
        {
            // mapList_ is indexed by the box index. maps_[0] is compared with the box to mark the
            // current location and may be null.
            MapData data = apdat_.mapList_[index];
            Map map = apdat_.maps_[0];
            // A locked map gets only a dark overlay and a sprite: no thumbnail, save marker or
            // rank.
            if (!data.IsOpen())
            {
                Lib.FillAlpha(g, Lib.BLACK, x, y, 60, 85);
                apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 42, 62, 34);
            }
            else
            {
                apdat_.resCom2_.DrawSebImg(g, x, y, 64, data.imgId_, 0, -1);

                // Whether this map index has save data decides between the marker sprite and the
                // yearly rank line.
                bool exists = apdat_.SaveDataExists(index);
                if (!exists)
                {
                    apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 4, 65, 2);
                }

                // 現在地点
                if (map != null && map.dataId_ == data.id_)
                {
                    apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 20, 66, 2);
                }

                if (exists)
                {
                    // The rank is read from slot 5 of that map's saved property ints.
                    Property p = apdat_.sysSave_.pros[index];
                    int rank = p.ints[5];
                    // Ranks above 100 show the 圏外 text instead of a number: 101 gives 圏外 and 100
                    // gives 100位.
                    String rankText = rank > 100 ? "圏外" : LT("<0>位", rank);
                    g.SetColor(AppData.ColorWhite);
                    g.DrawString(LT("年間 <0>", rankText), x + 30, y + 73, 2);
                }
            }

            // 選択
            if (index == select_)
            {
                // The cursor bobs down one pixel every 10 frames.
                apdat_.resCom_.DrawSeb(g,
                    x + 27, y + 17 + loopCounter_ / 10 % 2, 0);
            }


            // No margin, so the touch area is exactly the drawn 60x85 box.
            TouchOption opt = TouchOption.Create().
                Margin(0, 0, 0, 0);
            // Uses the same index-in-low-bits tag scheme as DrawHighscoreButton.
            GameView.AddTouch(g, 24, x, y, 60, 85, 131072 | index, opt);
        }



        /// <summary>
        /// Builds ary2_ as a list parallel to ary1_: one Vector of [label, value] pairs per trader,
        /// in the same order, so DrawTraderBox can read both with the same index. It must run again
        /// whenever ary1_ changes. Only positive values among params_ slots 0, 1, 2 and 5 produce a
        /// pair.
        /// </summary>
        void MakeTraderParamStrs()
        {
            // A new Vector replaces the previous one on every call, so stale entries do not pile
            // up.
            ary2_ = new Vector();
            foreach(TraderData trader in ary1_)
            {
                int[] p = trader.params_;
                int qualityRate = p[0];
                int popRate = p[1];
                int chargeRate = p[2];
                int retentionRate = p[5];

                Vector<String[]> vec = new Vector<String[]>();
                if (qualityRate > 0)
                {
                    vec.Add(new String[] {
                            ChipModel.PARAM_NAMES[0],
                            LT("+<0>%", qualityRate)
                        });
                }
                if (popRate > 0)
                {
                    vec.Add(new String[] {
                            ChipModel.PARAM_NAMES[1],
                            LT("+<0>", popRate)
                        });
                }
                if (chargeRate > 0)
                {
                    vec.Add(new String[] {
                            "利用",
                            LT("+<0>%", chargeRate)
                        });
                }
                if (retentionRate > 0)
                {
                    vec.Add(new String[] {
                            ChipModel.PARAM_NAMES[5],
                            LT("+<0>%", retentionRate)
                        });
                }

                ary2_.Add(vec);
            }
        }


        void TraderSelectListRender(Graphics g, int index, int x, int y)
        {
            // The list renderer simply delegates to DrawTraderBox.
            DrawTraderBox(g, index, x, y);
        }

        void DrawTraderBox(Graphics g, int index, int x, int y)
        {
            TraderData trader = ary1_.ElementAt(index) as TraderData;
            // Whether the building's appliedTraders_ holds this trader's id drives every colour
            // and text choice below, and whether the parameter pairs and the 決定 button appear.
            bool enabled = building_.appliedTraders_.Contains(trader.id_);

            // ボックス
            if (enabled)
            {
                Lib.FillBox(g, x, y, 219, 39,
                    AppData.ColorWhite,
                    Color(170, 223, 192, 255));
            }
            else
            {
                Lib.FillBox(g, x, y, 219, 39,
                    AppData.ColorWhite,
                    Color(114, 145, 135, 255));
            }

            // 画像
            g.PushFont(10);
            int ix = x + 1, iy = y + 1;
            if (enabled)
            {
                Lib.FillBox(g, ix, iy, 34, 37,
                    Color(184, 240, 142, 255),
                    Color(153, 220, 100, 255));
            }
            else
            {
                Lib.FillBox(g, ix, iy, 34, 37,
                    Color(134, 134, 134, 255),
                    Color(74, 89, 84, 255));
            }

            // chara_ indexes characters_. An imgId_ of -1 means the character has no event image,
            // so the generic human drawing is used instead.
            Character chara = apdat_.characters_[trader.chara_];
            if (chara.imgId_ != -1)
            {
                apdat_.DrawEventChara(g,
                    ix + 17, iy + 35, chara, false);
            }
            else
            {
                // DrawHuman gets 5 as its level argument for an enabled trader and 1 otherwise.
                int tradeLv = enabled ? 5 : 1;
                apdat_.DrawHuman(g,
                    ix + 17, iy + 35, tradeLv, loopCounter_, trader.chara_);
            }
            if(enabled)
            {
                g.SetColor(AppData.ColorBlack);
                g.DrawString("ぜひ!", ix + 17, iy + 2, 2);
            }
            else
            {
                g.SetColor(AppData.ColorWhite);
                g.DrawString("うーん", ix + 17, iy + 2, 2);
            }
            DrawRankStars(g, ix + 1, iy + 25, trader.rank_, 3);

            // 取引時補正
            g.SetColor(AppData.ColorBlack);
            // In the Japanese layout the type and name share a line (name at x+87). Otherwise they
            // are stacked, with the name at x+39 one line lower.
            g.DrawString(TraderData.TYPE_NAMES[trader.type_], x + 39, y + (MyFormBase.Jp() ? 5 : 3));
            g.DrawString(trader.name_, x + (MyFormBase.Jp() ? 87 : 39), y + (MyFormBase.Jp() ? 5 : 13));
            // Closes the font pushed before the portrait; the parameter pairs below use the font
            // that was current on entry.
            g.PopFont();

            if (enabled)
            {
                g.SetColor(3, 80, 227);
                Vector<String[]> vec =
                    ary2_.ElementAt(index) as Vector<String[]>;
                for (int pi = 0; pi < vec.Size(); pi++)
                {
                    int px = x + 39 + pi * 70, py = y + (MyFormBase.Jp() ? 22 : 23);
                    String[] str = vec.ElementAt(pi);
				    g.DrawString(str[0], px, py);	// パラメータ名
                    g.DrawString(str[1], px + (MyFormBase.Jp() ? 30 : 35), py);	// + 値
                }
            }
            else
            {
                // 申請がありませんでした…
                g.SetColor(AppData.ColorWhite);
                g.DrawString("申請がありませんでした…", x + 39, y + 22);
            }

            // 決定ボタン
            if (enabled)
            {
                // The 30x30 button ends at x+216, inside the 219-wide box.
                int boxX = x + 186, boxY = y + 4;
                Lib.FillBox(g, boxX, boxY, 30, 30,
                    Color(34, 137, 203, 255),
                    Color(128, 220, 253, 255),
                    Color(57, 168, 244, 255));
                g.PushFont(10);
                g.SetColor(AppData.ColorWhite);
                g.DrawString("決定", boxX + 15, boxY + 15, 34);
                g.PopFont();
            }
        }


        /// <summary>
        /// Centres "得意：name Lv N" on x+112, half of the 224-wide box. The combined string is
        /// measured once and then drawn in pieces, so only the level can be coloured red.
        /// </summary>
        void DrawSkillBox(Graphics g, int x, int y, Researcher researcher)
        {
            Lib.FillBox(g, x, y, 224, 33, AppData.ColorGray, AppData.ColorWhite);
            g.PushFont(10);
            g.SetColor(AppData.ColorGray);

            // 文字列
            bool isMax = researcher.IsLevelMax();
            String skillText = LT("得意：<0>", researcher.GetSkill().name_);
            // MAX replaces the number at the level cap, and only MAX is drawn in red below.
            String lvText = isMax ? "MAX" : "" + researcher.GetLevel();
            String drawText = skillText + " Lv" + lvText;

            // 文字列幅計算...
            int w = Lib.StringWidth(g, drawText);
            g.DrawString(skillText, x + 112 - (w / 2), y + 5);
            // "Lv" and the level text are both placed from the right edge of the measured total:
            // the level ends at that edge and "Lv" ends where the level begins.
            g.DrawString("Lv", x + 112 + (w / 2) - Lib.StringWidth(g, lvText), y + 5, 4);
            if (isMax)
                g.SetColor(AppData.ColorRed);
            g.DrawString(lvText, x + 112 + (w / 2), y + 5, 4);
            // The colour is reset so the explanation line is never red.
            g.SetColor(AppData.ColorGray);

            // スキル説明
            g.DrawString(researcher.GetSkill().explain_, x + 112, y + 19, 2);
            g.PopFont();
        }
        /// <summary>
        /// Ten slots in two rows of five. Boxes are 24x15 but step by 23 and 14 px, so neighbours
        /// share a 1-px border. E.g. i=7 gives dx = x+46 and dy = y+14.
        /// </summary>
        void DrawMiniResearcherList(Graphics g, int x, int y)
        {
            ResearchManager manager = ResearchManager.GetInstance();
            int openSlotNum = manager.GetOpenSlotsNum();

            for (int i = 0; i < 10; i++)
            {
                int dx = x + (i % 5 * 23), dy = y + i / 5 * 14;

                // Slots below GetOpenSlotsNum() are open; the rest are drawn greyed with a
                // padlock.
                if (i < openSlotNum)
                {
                    Lib.FillBox(g, dx, dy, 24, 15,
                        AppData.ColorWhite,
                        Color(167, 205, 222, 255));

                    Researcher researcher = manager.GetResearcher(i);

                    // An open slot with no researcher keeps just its background.
                    if (researcher == null)
                        continue;

                    // キャラ画像描画
                    g.ClipRect(dx + 1, dy + 1, 22, 13, true);
                    apdat_.DrawHuman(g, dx + 8, dy + 26, 1, 0, researcher.GetCharacter());
                    g.PopClip();

                    // 調査中ならマスク描画
                    if (researcher.IsRunning())
                    {
                        Lib.FillAlpha(g, Lib.BLACK, dx + 1, dy + 1, 22, 13);
                        // Remaining hours are clamped to at least 1, so if the conversion yields 0
                        // the mask still shows 1.
                        int hour = AppData.ClampMin(
                            Lib.ConvertTimeToHour(researcher.GetRemainingTime()), 1);
                        apdat_.DrawNumImage(g,
                            hour, 77, dx + 24, dy + 7, 4, false);
                    }
                }
                else
                {
                    Lib.FillBox(g, dx, dy, 24, 15,
                        AppData.ColorWhite,
                        Color(211, 211, 220, 255));

                    // 南京錠
                    apdat_.resCom_.DrawSebAnchor(g, dx + 12, dy + 7, 136, 34);
                }
            }
        }

        

        /* メインメニュー目標ボックスの描画 */
        void DrawMainMenuUnderBox(Graphics g, int x, int y)
        {
            apdat_.resCom_.DrawSeb(g, x, y, 85);
            // The entry selected in MAIN_MENU picks the content: 0 is the population goal, 1 the
            // survey targets, 2 the daily mission, and anything else the facility status.
            int id = MAIN_MENU[select_];

            if (id == 0)
            {
                // == 今月の目標 == //
                g.PushFont(10);
                Lib.DrawTextBox(g, "次の目標", AppData.ColorWhite,
                    x + 82, y + 5, 76, 14,
                    Color(255, 175, 190, 255),
                    Color(237, 69, 99, 255));

                int pop = apdat_.save_.ints[AppData.SAVEI_POP];
                int nextPop = apdat_.GetNextPopulation();
                int gy = y + 23, sy = y + 38;
                // Once the population meets the next target, a waiting message replaces the
                // progress lines.
                if (pop >= nextPop)
                {
                    // 達成済み
                    g.SetColor(79, 79, 79);
                    g.DrawString("達成済み", x + 120, gy, 2);
                    g.DrawString("月末までお待ちください", x + 120, sy, 2);
                }
                else
                {
                    // 人口xxが人を目指そう
                    String[] texts = new String[] {
                        apdat_.map_.GetMapData().name_,
                        "人口",
                        Comma(nextPop),
                        "人を目指そう",
                        "現在",
                        LT("<0>人", Comma(pop)),
                        "あと",
                        LT("<0>人", Comma(apdat_.GetPopulationToTownLevelUp())),
                    };

                    // 各文字列の幅
                    int[] widths = new int[texts.Length];
                    for (int i = 0; i < widths.Length; i++)
                        widths[i] = Lib.StringWidth(g, texts[i]);

                    // 合計
                    int en = widths[0] + widths[1] + widths[2] + widths[3] + 12 + 0;
                    int sc = widths[4] + widths[5] + widths[6] + widths[7] + 12 + 0;

                    g.SetColor(AppData.ColorBlue);
                    g.DrawString(texts[0], x + 120 - (en / 2), gy);    // 地名
                    g.DrawString(texts[1], x + 120 - (en / 2) + widths[0] + 6, gy);    // 人口
                    g.DrawString(texts[3], x + 120 - (en / 2) + widths[0] + widths[1] + widths[2] + 12 + 1, gy);   // 人を目指そう

                    g.SetColor(AppData.ColorWhite);
                    // The target number is drawn bold in white with a black edge, after the blue
                    // pieces around it.
                    g.DrawStringBold(texts[2], x + 120 - (en / 2) + widths[0] + widths[1] + 12, gy, AppData.ColorBlack); // 達成人口

                    g.SetColor(AppData.ColorBlue);
                    g.DrawString(texts[4], x + 120 - (sc / 2), sy);     // 現在
                    g.DrawString(texts[6], x + 120 - (sc / 2) + widths[4] + widths[5] + 12, sy);   // あと

                    g.SetColor(AppData.ColorWhite);
                    g.DrawStringBold(texts[5], x + 120 - (sc / 2) + widths[4] + 6, sy, AppData.ColorBlack);   // 現在人口
                    g.DrawStringBold(texts[7], x + 120 - (sc / 2) + widths[4] + widths[5] + widths[6] + 12, sy, AppData.ColorBlack); // あと足りない人口
                }

                g.PopFont();
            }
            else if(id == 1)
            {
                // == 調査ターゲット == //
                g.SetColor(AppData.ColorBlack);
                g.PushFont(10);
                g.DrawString("調査ターゲット", x + 120, y + 6, 2);
                g.PopFont();

                // Six target slots, 32 px apart starting at x+38. An id of -1 draws a placeholder
                // sprite instead of a character.
                for (int i = 0; i < 6; i++)
                {
                    int dx = x + 29 + 9 + i * 32, dy = y + 46;
                    int targetId = apdat_.GetTargetCustomerId(i);
                    if (targetId == -1)
                    {
                        apdat_.resCom_.DrawSeb(g, dx, dy, 116);
                    }
                    else
                    {
                        Character chara = apdat_.characters_[targetId];

                        apdat_.DrawHuman(g, dx, dy, 1, loopCounter_, chara);

                        // 知名度 //
                        int boxW = 11 + Lib.MeasureNumImageWidth(chara.level_, 77);
                        apdat_.resCom_.DrawSeb(g, dx - boxW / 2, dy - 6, 117);
                        apdat_.DrawNumImage(g, chara.level_, 77,
                            dx + boxW / 2, dy - 6, 4, false);

                        // EXPゲージ
                        Lib.DrawGauge(g,
                            dx - 11, dy + 3, 22, 4,
                            chara.GetExpRate(),
                            Color(27, 209, 42, 255),
                            Color(27, 209, 42, 255));


                        // 住人マーク
                        if (chara.isResidents_)
                            apdat_.resCom_.DrawSeb(g, dx - 14, dy - 28, 114);

                        // 好きな季節タイプ
                        if (apdat_.IsSeason(chara.season_)
                            && loopCounter_ / 20 % 2 == 0)
                        {
                            // The season icon blinks 20 frames on and 20 off, and only while the
                            // character's favourite season is current.
                            apdat_.resCom_.DrawSeb(g, dx + 1, dy - 31,
                                119, chara.season_);
                        }

                        // レベルロック
                        if (chara.IsLevelLocked()
                            && loopCounter_ / 10 % 2 == 0)
                        {
                            // The lock sprite blinks faster, 10 frames on and 10 off.
                            apdat_.resCom_.DrawSebAnchor(g,
                                dx, dy - 8, 62, 2);
                        }
                    }
                }
            }
            else if(id == 2)
            {
                // == 今日のミッション == //
                if (apdat_.IsMenuOpen(24))
                {
                    // Menu 24 must be open for the mission panel; otherwise the locked box in the
                    // else branch is shown.
                    g.PushFont(10);
                    g.SetColor(AppData.ColorBlack);
                    g.DrawStringBold(LT("<0>/<1>",
                            apdat_.GetRealMonth() + "\t"
                            + apdat_.GetRealDay()),
                            x + 34, y + 7, AppData.ColorWhite, 4);
                    g.DrawStringBold("今日のミッション", x + 39, y + 7, AppData.ColorWhite);

                        MissionManager manager = MissionManager.GetInstance();
                        MissionData today = manager.GetTodayMission();

                        // A completed mission takes priority, so only the retry message is shown
                        // and no reward or button.
                        if(manager.IsCompleted())
                        {
                            // 達成メッセージ
                            g.SetColor(79, 79, 79);
                            g.DrawString("また明日挑戦してね。", x + 120, y + 28, 2);
                            g.PopFont();
                        }
                        else if (today != null)
                        {
                            // 獲得ポイント
                            g.DrawString(LT(MissionData.REWARD_TEXTS[today.rewardType_],
                                manager.GetReward()), x + 240 - 23, y+7, 4);
                            
                            // While a mission is being attempted, the progress gauge and term text
                            // are shown; otherwise the start or resume button appears.
                            if (manager.IsChallenging())
                            {
                                // 挑戦中

                                // 進行ゲージ
                                manager.DrawProgressGauge(g, x + 24, y + 22);

                                // 期間
                                g.SetColor(AppData.ColorBlack);
                                g.DrawString(manager.MakeTodayMissionTermText(), x + 120, y + 38, 2);
                                g.PopFont();
                            }
                            else
                            {
                                // 挑戦していない

                                g.PopFont();

                                // The label at (+43, +11) and the 82x23 button area below are both
                                // measured from this corner.
                                int boxx = x + 77, boxy = y + 28;
                                int buttonSebId = 129;

                                // 挑戦する button
                                apdat_.resCom_.DrawSeb(g, boxx, boxy, buttonSebId);
                                g.SetColor(AppData.ColorWhite);

                                // A suspended mission shows 再開する on the same button instead of
                                // 挑戦する.
                                String label = manager.IsSuspended()
                                    ? "再開する" : "挑戦する";
                                g.DrawString(label, boxx + 43, boxy + 11, 34);

                                // ミッションカウント
                                apdat_.DrawNumberCircle(g, boxx + 82 - 5, boxy, manager.GetTodayRemainingMissionNum());

                                // The button is registered with the same 82x23 rectangle as the
                                // sprite drawn above.
                                GameView.AddButton(g, 0, boxx, boxy, 82, 23, 3, buttonSebId, 0, 0,
                                    33554432, null);

                                TutorialManager tm = TutorialManager.GetInstance();

                                // The pointer beside the button appears only while a tutorial
                                // targets menu 24, and it bobs one pixel every 10 frames.
                                if (tm.IsTutoring() && tm.GetTargetMenu() == 24)
                                {
                                    // 挑戦するボタンチュートリアル中
                                    apdat_.resCom_.DrawSeb(g, 
                                        boxx + 82 + 2 + loopCounter_ / 10 % 2, boxy + 2, 139);
                                }
                                
                            }
                        }

                }
                else
                {
                    // ロックされている場合

                    int ix = x + 1, iy = y + 1;
                    // The locked panel covers the inner 234x53 area and gets its own touch region
                    // below.
                    Lib.DrawTextBox(g, "？？？？", AppData.ColorWhite,
                        ix, iy, 234, 53, Color(139, 138, 146, 255));

                    GameView.AddTouch(g, 5, ix, iy, 234, 53, 65561);
                }
            }
            else
            {
                // == 施設ステータス == //
                y += 5;
                // The non-Japanese layout uses the smaller font 9.
                g.PushFont(MyFormBase.Jp() ? 10 : 9);
                g.SetColor(AppData.ColorBlue);
                MapData mapData = apdat_.map_.GetMapData();
                // y was raised by 5 for this header line only and is restored below, so the rows
                // that follow use the original y.
                g.DrawString(LT("Lv<0>", apdat_.save_.ints[AppData.SAVEI_POP_EVENT_PROGPROP]), x + 7, y);
                g.DrawString(mapData.name_, x + 66, y, 2);
                g.DrawString(apdat_.GetStationName(mapData.id_), x + 136, y, 2);
                int rank = apdat_.GetMapRank(mapData.id_);
                // Ranks above 100 are shown as --- instead of a number.
                String rankText = rank <= 100 ? "" + rank : "---";
                g.DrawString(LT("年/<0>位", rankText), x + 172, y);

                y -= 5;
                g.SetColor(AppData.ColorBlack);
                g.DrawString("人口", x + 9, y + 17);
                g.DrawString(LF(", +10"), ":", x + 52, y + 17);
                g.DrawString(LF(", +8"), LT("<0>人", apdat_.save_.ints[AppData.SAVEI_POP]), x + 59, y + 17);

                g.DrawString("合計財産", x + 9, y + 29);
                g.DrawString(LF(", +10"), ":", x + 52, y + 29);
                // value1_, value2_, value3_ and longValue1_ are only read here, so the caller must
                // fill them before this box is drawn.
                g.DrawString("<pic=money>" + YEN("万", value2_), x + (MyFormBase.Jp() ? 59 : 67), y + 29);

                g.DrawString("品質平均", x + 9, y + 41);
                g.DrawString(LF(", +10"), ":", x + 52, y + 41);
                g.DrawString(LF(", +8"), LT("<0>", value3_), x + 59, y + 41);

                // Moves the right-hand column 30 px over, so its labels land at the original x+129
                // and x+172.
                x += 30;
                g.DrawString("現在利用", x + 99, y + 17);
                g.DrawString(LF(", +8"), ":", x + 142, y + 17);
                g.DrawString(LF(", +6"), LT("<0>人", Comma(value1_)), x + 149, y + 17);

                g.DrawString("今月利用", x + 99, y + 29);
                g.DrawString(LF(", +8"), ":", x + 142, y + 29);
                g.DrawString(LF(", +6"), LT("<0>人", Comma(apdat_.save_.ints[26])), x + 149, y + 29);

                g.DrawString("今月売上", x + 99, y + 41);
                g.DrawString(LF(", +8"), ":", x + 142, y + 41);
                g.DrawString("<pic=money>" + YEN("万", longValue1_), x + (MyFormBase.Jp() ? 149 : 155), y + 41);

                g.PopFont();
            }
        }
    }
}
