/*
 * Draws and runs three screens of SubForm: a facility detail panel, one customer's info sheet, and
 * a customer list paged by generation. A factory for a map-select form also lives here. Each
 * screen has a static Create method that sets fields through an object initializer. The Init
 * methods fill shared fields (textTable_, ary1_, ary2_, aryList_, scrollList_,
 * ScrollListElementRender, value1_, value2_). Update methods read those fields each frame and
 * react to key pulses, and Draw methods render from them. A confirmation dialog is stored in
 * dialog_ when pushed, and the next Update call reads its result and clears it.
 */
using ext.util;

namespace form
{
public partial class SubForm : MyFormBase, java.lang.JRunnable
{
    #region 施設情報

    private void DrawBuildInfo(kairo.unity.ui.Graphics g)
    {
        // Detail mode is a flag check on the chip model. It decides the page counter, the split
        // into left and right panels, the equipment grid, and the page touch areas.
        bool detail = chipModel_.Check( 16 );
        string title = LT( "施設の情報" );
        if( detail )
        {
            // Shows a one-based page counter; for example page_ 0 with pagesNum_ 3 gives "1 / 3".
            title = title + " " + (page_+1) + " / " + pagesNum_;
        }
        DrawWindow( g, title, 1 );

        int x, y;
        if( page_ == 0 )
        {
            x = 4; y = 29;
            // Without detail the preview spans the full width, because no right-hand stats panel
            // is drawn.
            int w = detail ? 100 : 228;
            ext.util.Lib.FillGradationRect2( g, x, y, w, 85,
                ext.util.Lib.GetColorOfRGB( 169, 169, 157 ),
                ext.util.Lib.GetColorOfRGB( 247, 246, 233 ),
                ext.util.Lib.GetColorOfRGB( 219, 219, 203 ) );
            // Clips the model preview to the inside of the gradient frame, so large chip models
            // cannot spill outside it.
            g.PushClip( x + 1, y + 1, w - 2, 83 );

            // Chooses scale and lift from the footprint: 1x1 models are raised 5px, 2-wide or
            // 2-high models stay at 100%, and all others are halved.
            int scale = 100;
            int lift = 0;
            if( chipModel_.sizeWidth_ == 1 && chipModel_.sizeHeight_ == 1 )
            {
                scale = 100;
                lift = 5;
            }
            else if( chipModel_.sizeWidth_ == 2 || chipModel_.sizeHeight_ == 2 )
            {
                scale = 100;
            }
            else
            {
                scale = 50;
            }
            // Centres the model on the panel and stands it on the bottom edge. With detail and a
            // 1x1 model at (4,29), x = 4+50-30 = 24 and y = 29+85-29-8 = 77. A scale-50 model
            // gives x = 39 and y = 29+85-14-3 = 97, with integer division.
            DrawScaledChipModel( g, chipModel_,
                x + w/2 - 30 * scale / 100,
                y + 85 - 29 * scale / 100 - (3 + lift),
                scale );
            g.PopClip();

            if( detail )
            {
                DrawAttributeIcon( g, chipModel_.attribute_, x+2, y+2 );
                // Attribute value, trader rank and the charge bubble all need a placed building,
                // so a bare chip model shows only the icon.
                if( building_ != null && building_.GetAttributeValue() > 0 )
                {
                    apdat_.DrawNumImage( g, building_.GetAttributeValue(), 52, x+20, y+5, 1, false, 100 );
                }
                if( building_ != null && building_.trader_ != null )
                {
                    DrawRankStars( g, x + 64, y+4, building_.trader_.rank_, 3, 0 );
                }
                // The charge bubble blinks: it shows while loopCounter_/40 is even, so 40 frames
                // on and 40 off. Inside that window it bobs 1px every 10 frames. At loopCounter_
                // 85 it is visible (85/40 = 2) with bounce 0 (85/10 = 8).
                if( building_ != null && building_.model_.rewardType_ == 1 && building_.GetCharge() > 0 && loopCounter_/40 % 2 == 0 )
                {
                    int bounce = loopCounter_/10 % 2;
                    apdat_.resCom_.DrawSeb( g, x + 50, y + 38 + bounce, 113 );
                    g.PushFont( 10 );
                    g.SetColor( 64, 64, 64 );
                    g.DrawString( LT( "利用<0>円～", Comma( building_.GetCharge() ) ),
                        x + 50 - ( Jp() ? 30 : 33 ),
                        y + 38 - 17 + bounce );
                    g.PopFont();
                }

                // LT fills <0> and <1> from the tab-separated argument, the same pattern the other
                // LT calls here use.
                string lv = LT( "Lv<0>/<1>", chipModel_.level_ + "\t" + chipModel_.levelMax_ );
                g.SetColor( 255, 255, 255 );
                g.DrawStringBold( lv, x + w/2, y + 70,
                    ext.util.Lib.GetColorOfRGB( 67, 68, 67 ), 2 );

                // 右
                x = 105; y = 29;
                ext.util.Lib.FillBox( g, x, y, 120, 85, new int[]{
                    ext.util.Lib.GetColorOfRGB( 210, 211, 211 ),
                    ext.util.Lib.GetColorOfRGB( 82, 82, 82 ),
                } );
                ext.util.Lib.FillBox( g, x+2, y + 63, 116, 20,
                    Color( 64, 64, 64, 255 ) );
                g.SetColor( main.AppData.DEF_COLOR_WHITE );
                g.PushFont( 10 );
                if( mapchip_ != null )
                {
                    g.DrawString( MakeFloorStr( apdat_.map_, mapchip_.floor_, "B", "F" ), x+6, y+8 );
                }
                g.DrawString( chipModel_.name_, x+30, y+8 );
                if( building_ != null )
                {
                    g.DrawString( LT( "#<0>", building_.GetBuildNo() ), x+116, y+8, 4 );
                }

                // Each row is a label and value pair. A placed building gives live values such as
                // stock "current/max"; a bare chip model gives only its base figures.
                string[][] rows;
                if( building_ != null )
                {
                    string full = Comma( building_.GetRewardMax() );
                    // In English, a yen reward type (1) formats the full amount as currency rather
                    // than a plain comma number.
                    if( En() && building_.GetRewardType() == 1 )
                    {
                        full = YEN( "円", building_.GetRewardMax() );
                    }
                    rows = new string[][]{
                        new string[]{ "品質", ""+building_.GetQuality( true ) },
                        new string[]{ "在庫", building_.GetStock() + "/" + building_.GetStockMax() },
                        new string[]{ "賃料/月", YEN( "万", building_.GetRent() ) },
                        new string[]{ "満タン", full },
                    };
                }
                else
                {
                    string full = Comma( chipModel_.rewardMax_ );
                    if( En() && chipModel_.rewardType_ == 1 )
                    {
                        full = YEN( "円", chipModel_.rewardMax_ );
                    }
                    rows = new string[][]{
                        new string[]{ "品質", ""+chipModel_.GetQuality() },
                        new string[]{ "在庫", ""+chipModel_.GetStockMax() },
                        new string[]{ "賃料/月", YEN( "万", chipModel_.GetRent() ) },
                        new string[]{ "満タン", full },
                    };
                }

                g.SetColor( 131, 255, 83 );
                for( int i = 0; i < rows.Length; i++ )
                {
                    int x2 = x + 5;
                    int y2 = y + 22 + i * 14;
                    string label = rows[i][0];
                    string value = rows[i][1];
                    // Row 3 (the full amount) sits 5px lower and has a reward-type icon, so its
                    // label is shifted 17px right.
                    if( i == 3 )
                    {
                        y2 += 5;
                        apdat_.resGame_.DrawSeb( g, x2-1, y2-4, 36, chipModel_.rewardType_ );
                        g.DrawString( label, x2+17, y2-1 );
                    }
                    else
                    {
                        g.DrawString( label, x2, y2 );
                    }
                    // DrawNumImage returns the width it drew. Row 2 uses that width to place its
                    // icon just left of the right-aligned number.
                    int numW = apdat_.DrawNumImage( g, value, 26, x2+111, y2, 4, false, 100 );
                    if( i == 2 )
                    {
                        apdat_.resCom_.DrawSebAnchor( g, x2 + 111 - numW - 3, y2-1, 34, 4 );
                    }
                }
                g.PopFont();
            }

            // 装備
            x = 4; y = 115;
            int w3 = detail ? 221 : 228;
            ext.util.Lib.FillBox( g, x, y, w3, 107, new int[]{
                ext.util.Lib.GetColorOfRGB( 249, 249, 249 ),
                ext.util.Lib.GetColorOfRGB( 221, 221, 221 ),
            } );
            g.PushFont( 10 );
            if( detail )
            {
                // Ten equipment slots in a 5x2 grid, 32px apart across and 33px down. For example,
                // slot 7 lands at column 2, row 1, which is (x+66, y+37).
                for( int i = 0; i < 10; i++ )
                {
                    int x2 = x + 2 + i%5 * 32;
                    int y2 = y + 4 + (i/5) * 33;
                    int itemId = -1;
                    // With no building every slot stays -1 and is drawn empty.
                    if( building_ != null ) itemId = building_.equipmentSlots_[i];

                    if( itemId == -1 )
                    {
                        ext.util.Lib.FillBox( g, x2, y2, 32, 32, ext.util.Lib.GetColorOfRGB( 108, 108, 108 ) );
                        int max = chipModel_.GetEquipmentMax();
                        // The building's equipment limit wins over the chip model's when a
                        // building exists.
                        if( building_ != null ) max = building_.GetEquipmentMax();
                        // Only empty slots below the limit get a frame, a label and a touch area.
                        // Empty slots past the limit are drawn grey and cannot be touched.
                        if( i < max )
                        {
                            g.SetColor( 60, 134, 76 );
                            g.DrawRect2( x2, y2, 32, 32 );
                            g.SetColor( 209, 247, 242 );
                            g.DrawString( "空き", x2+16, y2+16, 34 );
                            // The touch id combines 131072 with the slot index, so the handler can
                            // tell which slot was hit.
                            surface.GameView.AddTouch( g, 11, x2, y2, 32, 32, 131072 | i,
                                kairo.unity.surface.TouchOption.Create().Margin( 0, 0, 0, 0 ) );
                        }
                    }
                    else
                    {
                        DrawItemIcon( g, apdat_.itemData_[ itemId ], x2, y2, false, false, false, false );
                        // building_ is non-null here, because itemId only leaves -1 when a
                        // building supplied it. A filled slot past the current limit is dimmed and
                        // labelled.
                        if( i >= building_.GetEquipmentMax() )
                        {
                            ext.util.Lib.FillAlpha( g, ext.util.Lib.BLACK, x2, y2, 32, 32 );
                            ext.util.Lib.FillBox( g, x2, y2+10, 32, 11, ext.util.Lib.GetColorOfRGB( 156, 169, 175 ) );
                            g.SetColor( main.AppData.DEF_COLOR_BLACK );
                            g.DrawString( "枠不足", x2+16, y2+10+5, 34 );
                        }
                        // The cursor is drawn only while an item is held and this slot is the
                        // selection.
                        if( i == select_ && item_ != null )
                        {
                            DrawCursorRect( g, x2, y2, 32, 32 );
                        }
                        surface.GameView.AddTouch( g, 11, x2, y2, 32, 32, 131072 | i,
                            kairo.unity.surface.TouchOption.Create().Margin( 0, 0, 0, 0 ) );
                    }
                }
                g.PopFont();

                ext.util.Lib.FillBox( g, x+163, y+4, 57, 65, new int[]{
                    ext.util.Lib.GetColorOfRGB( 241, 254, 252 ),
                    ext.util.Lib.GetColorOfRGB( 171, 227, 245 ),
                } );
                g.PushFont( 10 );
                g.SetColor( 0, 0, 0 );
                g.DrawStringBold( "そうび", x + 163 + 28, y+4+3, main.AppData.DEF_COLOR_WHITE, 2 );
                // On this screen ary2_ holds two-string label and value pairs; the customer list
                // stores characters in the same field.
                for( int i = 0; i < ary2_.Size(); i++ )
                {
                    int x2 = x + 163 + 3;
                    int y2 = y + 4 + 16 + i * 12;
                    string[] pair = ary2_.ElementAt( i ) as string[];
                    g.SetColor( 80, 82, 253 );
                    g.DrawString( pair[0], x2, y2 );
                    g.SetColor( 46, 46, 46 );
                    g.DrawString( pair[1], x2 + 51, y2, 4 );
                }

                ext.util.Lib.FillBox( g, x+1, y+70, 219, 33, new int[]{
                    main.AppData.DEF_COLOR_WHITE,
                    ext.util.Lib.GetColorOfRGB( 187, 229, 215 ),
                } );
                // The level-up section appears only for models that can level and that name a
                // character for the condition.
                if( chipModel_.levelMax_ > 1 && chipModel_.levelTermChara_ != -1 )
                {
                    if( chipModel_.level_ >= chipModel_.levelMax_ )
                    {
                        g.SetColor( 45, 45, 45 );
                        g.DrawString( "レベルは最大です。", x+109, y+70+12, 2 );
                    }
                    else
                    {
                        // levelTermChara_ indexes apdat_.characters_ directly; the -1 check above
                        // keeps it from being used as an index.
                        data.Character chara = apdat_.characters_[ chipModel_.levelTermChara_ ];
                        apdat_.DrawHuman( g, x+1+16, y + 70 + 31, 1, loopCounter_, chara, 100, -1 );
                        g.SetColor( 45, 45, 45 );
                        ext.util.Lib.DrawString2( g,
                            LT( "<0> があと<co=ff1e1e><1>回</co>利用でレベルアップ", chara.name_ + "\t" + Comma( chipModel_.remainingUseCountToLevelUp_ ) ),
                            x+1+26, y+70+1, 188, 31, 34 );
                    }
                }
            }
            else
            {
                // The compact layout shows floor, name, build number and a fixed line of text in
                // one grey box.
                int x2 = x + 2, y2 = y + 3;
                ext.util.Lib.FillBox( g, x2, y2, 224, 101, Color( 108, 108, 108, 255 ) );
                g.SetColor( main.AppData.ColorWhite );
                if( mapchip_ != null )
                {
                    g.DrawString( MakeFloorStr( apdat_.map_, mapchip_.floor_, "B", "F" ), x2 + 55, y2+18 );
                }
                g.DrawString( chipModel_.name_, x2+78, y2+18 );
                if( building_ != null )
                {
                    g.DrawString( LT( "#<0>", building_.GetBuildNo() ), x2+154, y2+18 );
                }
                g.DrawString( "レベルは最大です", x2+112, y2 + 55, 2 );
            }
            g.PopFont();

            // The selected item's parameters are drawn last, so they cover the lower part of the
            // equipment area.
            if( item_ != null )
            {
                DrawItemParamBox( g, item_, x, y+70 );
            }
        }
        else if( page_ == 1 )
        {
            g.SetColor( 50, 50, 50 );
            g.DrawString( "周辺設備からの相性", winW_/2, 32, 2 );
            x = 4; y = 48;
            ext.util.Lib.FillBox( g, x, y, 221, 174, new int[]{
                ext.util.Lib.GetColorOfRGB( 255, 255, 255 ),
                ext.util.Lib.GetColorOfRGB( 221, 221, 221 ),
            } );
            // Page 1 draws only the scroll list, whose element renderer was set elsewhere.
            DrawScrollList( g, x+13, y+8 );
        }

        x = winW_/2; y = 224;
        g.SetColor( 45, 45, 45 );
        g.DrawString( chipModel_.explain_, x, y, 2 );

        if( detail )
        {
            // The touch strip on the right edge is created with pagesNum_, which lets a swipe or
            // tap there move between pages.
            surface.GameView.AddTouch( g, 13, 226, 29, 6, 195, 917504,
                kairo.unity.surface.TouchOption.Create( new int[]{ pagesNum_, 1, 917504 } ).Flag( 2 ) );
            apdat_.resCom_.DrawSeb( g, winW_/2, -1, 49, loopCounter_, 0 );
            apdat_.resCom_.DrawSeb( g, winW_/2, winH_+1, 49, loopCounter_, 1 );
            // Both arrow touch zones have wide margins on three sides, so taps near the arrows
            // still count.
            surface.GameView.AddTouch( g, 6, winW_/2 - 14, -11, 28, 11, 65553,
                kairo.unity.surface.TouchOption.Create( 2 ).Margin( 120, 120, 120, 10 ) );
            surface.GameView.AddTouch( g, 6, winW_/2 - 14, winH_+1, 28, 11, 65555,
                kairo.unity.surface.TouchOption.Create( 2 ).Margin( 120, 120, 10, 120 ) );
        }

        // The tenant-wanted button appears only for a rented building that is not already
        // advertising and not under construction.
        if( detail && building_ != null && building_.IsRent() && !building_.IsWanted() && !building_.IsConstructing() )
        {
            DrawTenantWantedButton( g, 0, 241 );
        }
    }

    #endregion

    #region 情報画面

    /// <summary>
    /// Builds the form with id 19, storing the character and the mode. Mode 1 enables the
    /// target-change action in UpdateCustomerInfo.
    /// </summary>
    public static SubForm CreateCustomerInfo(data.Character chara, int mode)
    {
        return new SubForm(19) { chara_ = chara, mode_ = mode };
    }

    private void InitCustomerInfo()
    {
		// Six label and value pairs, drawn later as three rows of two columns.
		textTable_ = new string[][]{
			new string[]{ "好み", main.AppData.AttributeStrs[ chara_.attribute_ ] },
			new string[]{ "所持金", YEN(chara_.GetMoney()) },
			new string[]{ "EXP", chara_.exp_ + "/" + chara_.GetLevelExp()  },
			new string[]{ "体力", ""+chara_.GetHp() },
			new string[]{ "財産", "<pic=money>" + YEN("万", chara_.GetProperty()) },
			new string[]{ "満足基準", ""+chara_.GetSatisfactionToExp()  },
		};
        {
            // Lists the character's event plan. Empty scripts are skipped, but EVENT_LEVELS is
            // still indexed by the script position i, so the two arrays must stay parallel.
            data.CharaEventData ced = apdat_.charaEventData_[ chara_.charaEvent_ ];
            java.util.Vector<string[]> v = new java.util.Vector<string[]>();
            for( int i = 0; i < ced.script_.Length; i++ )
            {
                if( ced.script_[ i ].Length == 0 ) continue;
                int lv = data.CharaEventData.EVENT_LEVELS[ i ];
                // An entry is marked as achieved once the character's level reaches the level
                // required by that event.
                v.Add( new string[]{ chara_.level_ >= lv ? "達成" : "", LT( "Lv<0>", lv ), ced.GetEventText( i ) } );
            }
            textTable2_ = v.ToArray();
        }
        // The scroll list is sized to the number of plan entries actually kept, not to the script
        // count.
        scrollList_ = new ext.util.ScrollList( 1, 7, textTable2_.Length, textTable2_.Length, 9, 5, 131072, 27, true )
            .SetElementSize( 206, 9 )
            ;
        ScrollListElementRender = DrawCustomerPlan;
    }

    private bool UpdateCustomerInfo()
    {
        if( dialog_ != null )
        {
            // dialog_ is cleared before its result is read, so one closed dialog is handled only
            // once.
            SubForm dialog = dialog_;
            dialog_ = null;

            // Result 0 from the unlock dialog confirms the unlock for this character.
            if( dialog.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK
                && dialog.result_ == 0 )
            {
                UnlockCharaLevel( chara_.id_, true, null );
            }
        }
        scrollList_.Update( true );

        // 決定キー
		if( canvas_.CheckKeyPulse( 33554432 ) )
        {
            // This key only returns a result in mode 1; in other modes it falls through to the
            // soft-label check.
            if( mode_ == 1 )
            {
                return Pop(0);
            }
        }
        else if( canvas_.CheckKeyPulse( 67108864 ) )
        {
            // The dialog is kept in dialog_ so the next update can read its result.
            dialog_ = MakeCharaLevelUnlockDialog( chara_.id_ );
            return base.Push( (kairo.unity.form.FormBase)dialog_ );
        }

        if( apdat_.IsPushSoftLabel( 3 ) )
        {
            return Pop(1);
        }

        return true;
    }

    private void DrawCustomerInfo(kairo.unity.ui.Graphics g)
    {
        DrawWindow( g, "お客さん情報", 1 );

        int x = 52, y = 31;

        g.SetColor( main.AppData.DEF_COLOR_BLACK );
        g.DrawString( LF( "9, +5, +2" ),
            chara_.name_, x, y, 2 
            );
        
        // The generation icon's x position depends on language: 139 in Japanese, 129 otherwise.
        int w = form.MyFormBase.Jp() ? 139 : 129;
        y = 31;
        apdat_.resCom_.DrawSeb( g, w, y, 58, chara_.generation_ );

        int plus = 14;
        string str = data.Character.GENERATION_STRS[ chara_.generation_ ];
        // Generation 3 shows its name alone and uses a 14px gap. Other generations get the "の客"
        // suffix and a 24px gap.
        if( chara_.generation_ != 3 )
        {
            plus = 24;
            str = form.MyFormBase.LT( "<0>のお客", str );
        }

        g.DrawString( LF( "9, -1, +2" ), str, w + plus, y );

        g.PushFont( 10 );

        // 左
        x = 45; y = 47;
        int w2 = 181; int h = 54; 
        ext.util.Lib.FillBox( g, x, y, w2, h, new int[]{
            ext.util.Lib.GetColorOfRGB( 255, 255, 255 ),
            ext.util.Lib.GetColorOfRGB( 211, 211, 211 ),
        } );

        for( int i = 0; i < textTable_.Length; i++ )
        {
            // Entries fill row by row in two columns 84px apart; for example i = 3 goes to the
            // right column of row 1 at (x+89, y+23).
            int x2 = x + 5 + i%2 * 84;
            int y2 = y + 9 + (i/2) * 14;
            string[] t = textTable_[i];

            g.SetColor( 0, 60, 255 );
            g.DrawString( t[0], x2, y2 );

            // Only the first entry in Japanese skips the 3px shift, because its value follows the
            // attribute icon drawn at x2+23.
            int adj2 = Jp() && i == 0 ? 0 : 3;

            g.SetColor( main.AppData.DEF_COLOR_BLACK );
            // Left-column values are drawn at x2+adj2+50 and right-column values at x2+adj2+81,
            // each with its own alignment flag.
            g.DrawString( t[1], ( i%2 == 0 )? x2 + adj2 + 50 : x2 + adj2 + 81, y2, (i%2 == 0)? 2 : 4 );

            // Entries 0, 1, 3 and 5 get an icon next to their label; entries 2 and 4 have none.
            if( i == 0 ) DrawAttributeIcon( g, chara_.attribute_, x2+23, y2-3 );
            else if( i == 1 ) apdat_.resCom_.DrawSeb( g, x2-14, y2-1, 122, 0);
            else if( i == 3 ) apdat_.resCom_.DrawSeb( g, x2-15, y2-1, 122, 1);
            else if( i == 5 ) apdat_.resCom_.DrawSeb( g, x2-14, y2-1, 50, 0, 0);
        }

        // 右
        x = 6; y = 47;
        DrawCustomerBox( g, x, y, chara_, 0 );

        // 予定
        x = 6; y = 104;
        w2 = 220; h = 120;
        ext.util.Lib.FillBox( g, x, y, w2, h, new int[]{
            ext.util.Lib.GetColorOfRGB( 171, 171, 171 ),
            ext.util.Lib.GetColorOfRGB( 255, 255, 255 ),
        } );
        int x3 = x + 2; int y3 = y + 2; 
        ext.util.Lib.FillBox( g, x3, y3, 216, 16, new int[]{
            ext.util.Lib.GetColorOfRGB( 131, 165, 185 ),
            ext.util.Lib.GetColorOfRGB( 191, 231, 255 ),
        } );
        g.SetColor( main.AppData.DEF_COLOR_BLACK );
        g.DrawString( LT("<0>の予定", chara_.name_), x3 + 108, y3 + 8, 34 );

        int x4 = x + 4, y4 = y + 21;
        DrawScrollList( g, x4, y4 );

        x = winW_/2; y = 230;
        g.SetColor( main.AppData.DEF_COLOR_BLACK );
        g.DrawString2( LF(", , -5"), chara_.text_, x, y, 2 );
        g.PopFont();

        // Button positions depend on which buttons are shown. With both, target change sits at 123
        // and the limit button at 10; either one alone is centred at 67.
        bool decideChara = mode_ == 1;
        bool maxed = chara_.IsLevelLocked();

        if( decideChara )
        {
            int x5 = maxed ? 123 : 67;
            DrawButton( g, "ターゲット変更", x5, 241, 103, 5, 65561,
                kairo.unity.surface.TouchOption.Create().Margin( 10, 10, 10, 10 ) );
        }

        if( maxed )
        {
            int x6 = decideChara ? 10 : 67;
            DrawButton( g, "レベル上限アップ", x6, 241, 103, 5, 65562,
                kairo.unity.surface.TouchOption.Create().Margin( 10, 10, 10, 10 ) );
        }
    }

    #endregion

    #region お客さん確認

    // 単一ページ内で、同世代を集めて表示する

    public static SubForm CreateCustomerList(int mode)
    {
        // Builds the form with id 20. The mode decides what confirming a customer does: 0 opens
        // the info sheet, 1 picks a target, 2 levels the customer up.
        return new SubForm(20) { mode_ = mode };
    }

    private void InitCustomerList()
    {
        // Pages match generations 0 to 3. A character whose generation is outside that range is
        // counted in value1_ but shown on no page.
        pagesNum_ = 4;
        // Only characters with state_ 1 and type_ 1 are listed.
        ary2_ = System.Linq.Enumerable.Where( apdat_.characters_, c => c.state_ == 1 && c.type_ == 1 ).ToVector();
        aryList_ = new java.util.Vector[ pagesNum_ ];
        for( int i = 0; i < aryList_.Length; i++ )
        {
            aryList_[i] = new java.util.Vector();
            foreach( data.Character item in ary2_ )
            {
                if( item.generation_ == i ) aryList_[i].Add( item );
            }
        }

        value1_ = ary2_.Size();
        game.Map map = apdat_.maps_[ 0 ];
        // The staying count comes from the first map's customer total, not from the filtered list.
        value2_ = map.TotalCustomers();
        ary1_ = apdat_.MakeLevelUnlockableCharacters( ext.util.Lib.VectorToArray<data.Character>( ary2_ ) );

        // The scroll list starts sized for the current page and is resized whenever the page
        // changes.
        int size = aryList_[page_].Size();
        scrollList_ = new ext.util.ScrollList( 2, 3, size, size, 56, 0, 131072, 0, true )
            .SetElementSize( 109, 56 )
            .SetScrollBarOffset( 2 )
            ;
        ScrollListElementRender = DrawCustomerListBoxRender;

        if( mode_ == 0 )
        {
            apdat_.ExecEvent( 70, null, string.Empty, -1 );
        }
        else if( mode_ == 1 )
        {
            apdat_.ExecEvent( 65, null, string.Empty, -1 );
        }
    }

    private bool UpdateCustomerList()
    {
        if( dialog_ != null )
        {
            SubForm dialog = dialog_;
            dialog_ = null;

			if( dialog.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK
				&& dialog.result_ == 0 )
			{
				data.Character chara = aryList_[page_].ElementAt( select_ ) as data.Character;
				// After a single unlock, the callback rebuilds ary1_ so the bulk-unlock button and
				// cost reflect the new state.
				UnlockCharaLevel( chara.id_, true, () => {
                    ary1_ = apdat_.MakeLevelUnlockableCharacters( ext.util.Lib.VectorToArray<data.Character>( ary2_ ) );
				} );
			}
        }

		// The frame counter wraps to 0 without overflow: at int.MaxValue - 1, adding 1 gives
		// int.MaxValue, and the modulo returns 0.
		frame_ = ( frame_ + 1 ) % int.MaxValue;
        apdat_.resCom_.seb[ (int)game.ResCom.Sebid.SEBID_TREE_CUSTOMER_LIST ].Frame();
        int ret = scrollList_.Update( true );
        bool upd = false;
        if( kairo.unity.util.BitUtil.Check( ret, 262144 ) )
        {
            // Paging wraps both ways: with 4 pages, 3+1 gives 0 and (0-1+4) % 4 gives 3.
            page_ = (page_+1) % pagesNum_;
            upd = true;
        }
        else if( kairo.unity.util.BitUtil.Check( ret, 65536 ) )
        {
            page_ = (page_-1+pagesNum_) % pagesNum_;
            upd = true;
        }
        if( upd )
        {
            // After a page change, both the element count and the maximum are reset and scrolling
            // returns to the top, so the list matches the new page.
            scrollList_.SetElementsNum( aryList_[page_].Size() );
            scrollList_.SetElementsMaxNum( aryList_[page_].Size() );
            scrollList_.ResetScroll();
        }

        // 決定キー
        if( canvas_.CheckKeyPulse( 1048576 ) )
        {
            // An empty page ignores confirm; without this check ElementAt would read outside the
            // list.
            if( aryList_[page_].IsEmpty() ) return true;
            data.Character chara = aryList_[page_].ElementAt( select_ ) as data.Character;

            if( mode_ == 0 ) 
            {
                // Opening a customer's info clears its new flag.
                chara.new_ = false;
                return base.Push( (kairo.unity.form.FormBase)CreateCustomerInfo( chara, 0 ) );
            }
            else if( mode_ == 1 ) 
            {
                // In mode 1 the current target cannot be picked again, so the form stays open.
                if( apdat_.IsTargetCustomer( chara.id_ ) ) return true;
                return Pop( chara.id_ );
            }
            else if( mode_ == 2 )
            {
                // In mode 2 a maxed customer gets a message and a locked one gets the unlock
                // dialog. Only otherwise does LevelUp run, and the form then pops with the id.
                if( chara.IsMaxLevel() ) return Push( "最大レベルに達しています" );
                if( chara.IsLevelLocked() )
                {
                    dialog_ = MakeCharaLevelUnlockDialog(chara.id_);
                    return base.Push( (kairo.unity.form.FormBase)dialog_ );
                }
                chara.LevelUp( false, false );
                // The message box is pushed before Pop, so it is queued as the list closes.
                base.Push( (kairo.unity.form.FormBase)CreateMessageBox( LT( "お客さんがレベルアップ\n<0>がLv<1>になりました！", chara.name_ + "\t" + chara.level_ ) ) );
                return Pop( chara.id_ );
            }
        }
        else if( canvas_.CheckKeyPulse( 33554432 ) )
        {
            if( aryList_[page_].IsEmpty() ) return true;
            data.Character chara = aryList_[page_].ElementAt( select_ ) as data.Character;
            dialog_ = MakeCharaLevelUnlockDialog(chara.id_);
            return base.Push( (kairo.unity.form.FormBase)dialog_ );
        }
        else if( canvas_.CheckKeyPulse( 67108864 ) )
        {
            // The bulk unlock needs at least one eligible customer.
            if( ary1_.IsEmpty() ) return true;
            // The total cost is the sum of GetLevelUnlockCost over each eligible customer's level;
            // for levels 3 and 5 it is GetLevelUnlockCost(3) + GetLevelUnlockCost(5).
            int totalCost = ary1_.Select(c => ((data.Character)c).level_).Sum(data.Character.GetLevelUnlockCost);
            return Push( MakeDialog( LT( "<0>人の上限をUPします。\n費用 <pic=lamp><1>", ary1_.Size() + "\t" + totalCost ), "了解", 0, "メッセージ" ), (result) => {
                if(result == 0)
                {
                    // Each id is unlocked before ary1_ is cleared. Clearing first would leave
                    // nothing to unlock.
                    ary1_.Select(c => ((data.Character)c).id_)
                        .ForEach(id => UnlockCharaLevel(id, false, null));
                    ary1_.RemoveAllElements();
                    base.Push( (kairo.unity.form.FormBase)MakeEvent( 18, string.Empty, null, false ) );
                }
            } );
        }
        else if( apdat_.IsPushSoftLabel( 3 ) )
        {
            // Mode 0 pops with no value. Modes 1 and 2 pop with -1 to mean no selection; any other
            // mode stays open.
            if( mode_ == 0 ) return Pop();
            if( mode_ == 1 ) return Pop(-1);
            if( mode_ == 2 ) return Pop(-1);
        }

        return true;
    }

    private void DrawCustomerList(kairo.unity.ui.Graphics g)
    {
        DrawWindow( g, LT( "客一覧" ) + " " + (page_+1) + "/" + pagesNum_, 0 );

        int x = winW_/2, y = 32;
        apdat_.resCom_.DrawSeb( g, x - 66, y, 58, page_ );
        g.SetColor( main.AppData.DEF_COLOR_BLACK );
        string str = data.Character.GENERATION_STRS[ page_ ];
        // As on the info sheet, generation 3 drops the "の客" suffix.
        if( page_ != 3 )
        {
            str = LT( "<0>のお客", str );
        }
        g.DrawString( str, x, y, 2 );
        // pagesNum_ is 4 from InitCustomerList, so the left and right arrows are always drawn
        // here.
        if( pagesNum_ > 1 ) DrawArrowLR( g, y+6, 148, 18, 16, 16, 18, 0 );

        // An empty page shows a speech bubble instead of the scroll list.
        if( aryList_[page_].IsEmpty() )
        {
            DrawAssistFukidashi( g, "まだ発見されていません…", 40, 113, 164, 24, 34, 0 );
        }
        else
        {
            x = 6; y = 49;
            DrawScrollList( g, x, y );
        }

        g.SetColor( main.AppData.DEF_COLOR_BLACK );
        x = 47; y = 222;
        g.DrawString( LF( ", -10" ), "発見", x, y );
        g.DrawString( LF( ", +5" ), LT( "<0>人", value1_ ), x + 55, y, 4 );
        x = 119;
        g.DrawString( LF( ", +10" ), "滞在中", x, y );
        g.DrawString( LT( "<0>人", value2_ ), x + 67, y, 4 );

        // The bulk level-limit button is enabled only while ary1_ has eligible customers.
        DrawCharaLevelPackageUnlockButton( g, 71, 241, !ary1_.IsEmpty() );
    }

    #endregion

    #region マップ選択

    public static SubForm CreateMapSelect(bool save, bool firstGame)
    {
        // Builds the form with id 21, storing the two flags in bool1_ and bool2_.
        return new SubForm(21) { bool1_ = save, bool2_ = firstGame };
    }
    #endregion
}
}
