/*
 * Draws the shop, building-info, item and customer boxes and list rows of SubForm, and builds the
 * string lists some of them read. The Update methods rebuild ary1_, ary2_ and ary3_ as Vectors of
 * string arrays from building_ or an item, and DrawBuildInfoListBox and DrawItemParamBox index
 * into them later, so the matching update must run before those rows are drawn. Many draw methods
 * animate by reading loopCounter_, and several register buttons or touch areas with GameView while
 * drawing, so each hit area matches what was painted in the same frame. MakeCharaLevelUnlockDialog
 * shows the unlock cost, and UnlockCharaLevel pays it through PayCost and raises the character's
 * cap in the payment callback.
 */
namespace form
{
	using kairo.unity.form;
	using kairo.unity.ui;
	using kairo.unity.util;
	using kairo.unity.surface;

	using data;
	using ext.util;
	using main;
	using system.billing.ui;
	using system.billing;
	using system;

	using java.lang;
	using java.util;

	using game;

	public partial class SubForm : MyFormBase , JRunnable
	{
		// ---- for TYPE_ITEM_BUY ---- //

		//===========================================================//
		//=== アイテム説明枠
		//===========================================================//
		private void DrawItemExpainBox(Graphics g, int x, int y, ItemData item) {
			Lib.FillBox(g, x, y, 217, 40, new int[]{ Color(157, 157, 157, 255), main.AppData.ColorWhite });
			// The font pushed here is popped after the text, so the size change does not carry
			// over to later drawing.
			g.PushFont( 10 );
			g.SetColor( 90, 90, 90 );
			// The box is 217 by 40, so x + 108 and y + 20 put the text's anchor near its middle.
			g.DrawString(item.explain_, x + 108, y + 20, 34 );
			g.PopFont();
		}

		//===========================================================//
		//=== コインショップボックス
		//===========================================================//
		private void DrawCoinShopBox(Graphics g, ItemData item, int x, int y) {
			// x + 55 is the horizontal middle of this 110-wide box and is used as the centre line
			// for everything below.
			int boxWidth = 110;
			Lib.FillBox(g, x, y, boxWidth, 65, new int[]{Lib.GetColorOfRGB(245, 245, 245), Lib.GetColorOfRGB(187, 187, 187)});
			// Category 1 draws a coin count on a stand; category 2 draws a text title instead.
			if (item.category_ == 1) {
				DrawCoinOnStand(g, x + 55, y + 19);
				// When Jp() is true, 13 pixels are added for the suffix sprite drawn next to the
				// number. If the number image is 27 wide, the total is 40, the number starts at x
				// + 36 and the suffix at x + 76, so the pair stays centred.
				int coinImageWidth = apdat_.GetNumImageWidth(item.num_, 52, 100) + (Jp() ? 13 : 0);
				apdat_.DrawNumImage(g, item.num_, 52, x + 55 - coinImageWidth / 2 + 1, y + 14, 1, false, 100);
				if (Jp()) {
					apdat_.resCom_.DrawSebAnchor( g, x + 55 + coinImageWidth / 2 + 1, y + 14, 53, 4 );
				}
				// The badge shows only while loopCounter_ is below 60. loopCounter_ / 10 % 2 moves
				// it by one pixel every 10 ticks: 25 gives 0, 35 gives 1.
				if (loopCounter_ < 60) {
					apdat_.resCom_.DrawSebAnchor(g, x + 55, y + 30 + loopCounter_ / 10 % 2, 144, 0, 2);
				}
			} else if (item.category_ == 2) {
				string tmpTitle = item.name_;
				// For item types 16 and 17, the title is replaced by another message while the
				// save slot checked for that type is still 0.
				if (item.type_ == 16 && apdat_.sysSave_.ints[31] == 0) {
					tmpTitle = LT("自由にシェアしよう");
				} else if (item.type_ == 17 && apdat_.sysSave_.ints[38] == 0) {
					tmpTitle = LT("ツイートもたまに見てね");
				}

				// Both "<br>" and a newline split the title into separate lines.
				string[] titleArray = tmpTitle.Replace("<br>", "\n").Split('\n');
				Font font = g.GetFont(null);
				// The height is read from the font in effect before PushFont(9) below, and each
				// line takes that height plus 3 pixels.
				int titleHeight = font.GetHeight();
				int border = titleHeight + 3;
				// The last line gets no trailing gap. With a height of 12 and two lines, border is
				// 15 and the block is 27, so the lines sit at y + 17 and y + 32 inside the 65-high
				// box.
				int tempTitleHeight = titleArray.Length * border - 3;
				g.PushFont(9);
				g.SetColor(255, 255, 255);
				for (int i = 0; i < titleArray.Length; i++) {
					g.DrawStringBold(titleArray[i], x + 55, y + (65 - tempTitleHeight) / 2 + i * border - 2, Lib.GetColorOfRGB(45, 45, 45), 34 );
				}
				g.PopFont();
				if (item.currency_ == 2 && loopCounter_ < 60) {
					apdat_.resCom_.DrawSebAnchor(g, x + 55, y + 30 + loopCounter_ / 10 % 2, 144, 1, 2);
				}
			}

			// Grey strip along the bottom of the box (y + 44 to y + 64) that holds the price or
			// status.
			Lib.FillBox(g, x + 1, y + 44, 108, 20, Lib.GetColorOfRGB(143, 143, 143));
			// currency_ picks the price display: 1 is a coin price, 2 is a store price, and 3 to 6
			// show a free label under their own conditions.
			if (item.currency_ == 1) {
				int tempPrice = apdat_.GetCoinPrice(item.num_);
				string priceStr = YEN("万", tempPrice);
				int priceFont = GetPriceSeb(tempPrice, 1);
				// 17 pixels are reserved for the icon drawn before the number. With a total of 60,
				// the icon starts at x + 25 and the number is placed at x + 86.
				int priceImageWidth = 17 + apdat_.GetNumImageWidth(priceStr, priceFont, 100);
				apdat_.resCom_.DrawSeb(g, x + (boxWidth - priceImageWidth) / 2, y + 47, 34 );
				apdat_.DrawNumImage(g, priceStr, priceFont, x + (boxWidth + priceImageWidth) / 2 + 1, y + 49, 4, false, 100);
			} else if (item.currency_ == 2) {
				// The store product id is built as "item_" + price + "_case0". If no billing item
				// is found, "￥---" is shown in place of a price.
				BillingItem billingItem = MyBilling.GetInstance().GetBillingItem("item_" + item.GetPrice() + "_case0");
				string priceText = billingItem == null ? "￥---" : billingItem.GetPrice();
				g.SetColor(main.AppData.ColorWhite);
				g.DrawString(priceText, x + 55, y + 53, 34 );
			} else if (item.currency_ == 3 && !apdat_.IsAdEnabled()) {
				g.SetColor(255, 255, 255);
				g.DrawString("無料", x + 55, y + 53, 34 );
			} else if (item.currency_ == 4 && !apdat_.HasReviewedCoinGotten()) {
				g.SetColor(255, 255, 255);
				g.DrawString("無料", x + 55, y + 53, 34 );
			} else if (item.currency_ == 5) {
				g.SetColor(255, 255, 255);
				g.DrawString("無料", x + 55, y + 53, 34 );
			} else if (item.currency_ == 6 && apdat_.sysSave_.ints[38] == 1) {
				g.SetColor(255, 255, 255);
				g.DrawString("無料", x + 55, y + 53, 34 );
			}
			if (item.currency_ == 3) {
				if (apdat_.IsAdEnabled()) {
					Lib.FillAlpha(g, Lib.BLACK, x + 1, y + 1, boxWidth - 2, 63);
					// Remaining time in milliseconds. For example, 3,723,000 gives 1 hour, 2
					// minutes and 3 seconds, each passed to FormatString with width 2 and '0'.
					long tempLag = main.AppData.AD_TIME_MILLIS - apdat_.GetAdElapsedTimeMillis();
					int tempHour = (int)(tempLag / 1000L / 60L / 60L);
					int tempMinute = (int)(tempLag / 1000L / 60L % 60L);
					int tempSec = (int)(tempLag / 1000L % 60L);
					string tempHourStr = StringUtil.FormatString("" + tempHour, 2, '0');
					string tempMinuteStr = StringUtil.FormatString("" + tempMinute, 2, '0');
					string tempSecStr = StringUtil.FormatString("" + tempSec, 2, '0');
					g.PushFont(10);
					g.SetColor(255, 255, 255);
					// The tab-joined values fill the <0>, <1> and <2> placeholders of the
					// translated text, in that order.
					g.DrawString(LT("残り <0>時間<1>分<2>秒", tempHourStr + "\t" + tempMinuteStr + "\t" + tempSecStr), x + 55, y + 54, 34 );
					g.PopFont();
				}
			} else if (item.currency_ == 4) {
				// すでにレビュー済み？
				if (apdat_.IsReviewed()) {
					// Once reviewed, the box is darkened and a thank-you text replaces the free
					// label.
					Lib.FillAlpha(g, Lib.BLACK, x + 1, y + 1, boxWidth - 2, 63);
					g.PushFont(10);
					g.SetColor(255, 255, 255);
					g.DrawString("ありがとうございます", x + 55, y + 54, 34 );
					g.PopFont();
				}
			} else if (item.currency_ == 6 && apdat_.sysSave_.ints[38] == 0) {
				// すでにコイン獲得済み？
				g.PushFont(10);
				// Currency 6 shows the free label when slot 38 is 1, and this thank-you text when
				// it is 0. No dark overlay is drawn in this case.
				g.SetColor(255, 255, 255);
				g.DrawString("ありがとうございます", x + 55, y + 54, 34 );
				g.PopFont();
			}
			// A sale marker is drawn over coin-category boxes only when IsCostSale(3) is true.
			if (item.category_ == 1 && apdat_.IsCostSale( 3 ) ) {
				DrawSeb(g, x, y, 3, 107);
			}
		}

		//===========================================================//
		//=== コインスタンド
		//===========================================================//
		private void DrawCoinOnStand(Graphics g, int x, int y) {
			// The stand is drawn first, 25 pixels lower, so the coin sprite drawn next lands on
			// top of it.
			apdat_.resCom_.DrawSebAnchor(g, x, y + 25, 51, 66);
			apdat_.resCom_.DrawSeb(g, x, y, 46);
		}

		// ------------------------ //

		//===========================================================//
		//=== リスト情報作成(建物情報枠)
		//===========================================================//
		private void UpdateBuildInfoCombinationStrs() {
			// ary1_ is reset even when building_ is null, so the list is empty rather than stale.
			// Each row holds four strings: a mark, a source, a parameter name and a value.
			// DrawBuildInfoListBox reads these rows.
			ary1_ = new Vector();
			if (building_ == null) {
				return;
			}
			foreach (int[] affinityData in building_.affinityList_) {
				int affinityId = affinityData[0];
				int value = affinityData[1];
				AffinityData affinity = apdat_.affinityData_[affinityId];
				// Affinities with effect type 5 are listed only for rented buildings. Parameter
				// index 5 follows the same rule in the loops below.
				if (affinity.effectType_ == 5 && !building_.IsRent()) {
					continue;
				}
				ary1_.Add(new string[] {
									AffinityData.GetMark(affinity),
									AffinityData.GetModelName(affinity),
									AffinityData.GetEffect(affinity),
									AffinityData.GetValueStr(affinity, value) });
			}
			foreach (int chipId in building_.aroundParamUpChips_) {
				ChipModel chip = apdat_.chipModels_[chipId];
				// Each of the six around-parameters of a chip becomes a "+N%" row, but only when
				// its value is positive.
				for (int i = 0; i < 6; i++) {
					if (i == 5 && !building_.IsRent()) {
						continue;
					}
					int value = chip.aroundParams_[i];
					if (value <= 0) {
						continue;
					}
					ary1_.Add(new string[] { "○", chip.name_, ChipModel.PARAM_NAMES[i], "+" + value + "%" });
				}
			}
			// Check(1) adds a -90% row for every parameter except 3 and 4 (and 5 unless rented).
			if (building_.Check(1)) {
				for (int i = 0; i < 6; i++) {
					if (i == 3 || i == 4) {
						continue;
					}
					if (i == 5 && !building_.IsRent()) {
						continue;
					}
					ary1_.Add(new string[] { "×", "通りづらい", ChipModel.PARAM_NAMES[i], "-" + 90 + "%" });
				}
			}
			// Check(2) adds a -30% row for every parameter except 1 and 4 (and 5 unless rented).
			// The label depends on whether the model's goodLocation_ is 0.
			if (building_.Check(2)) {
				for (int i = 0; i < 6; i++) {
					if (i == 1 || i == 4) {
						continue;
					}
					if (i == 5 && !building_.IsRent()) {
						continue;
					}
					ary1_.Add(new string[] { "×", building_.model_.goodLocation_ == 0 ? "ホーム相性" : "フロア相性", ChipModel.PARAM_NAMES[i], "-" + 30 + "%" });
				}
			}
			// The season bonus is listed against parameter 0 only, and without a percent sign.
			if (building_.GetSeasonBonus() > 0) {
				ary1_.Add(new string[] { "○", "季節ボーナス", ChipModel.PARAM_NAMES[0], "+" + building_.GetSeasonBonus() });
			}
			for (int i = 0; i < 6; i++) {
				// Trader bonuses of zero are skipped. Each non-zero value is formatted with that
				// parameter's rate format.
				int tempBonusParam = building_.GetTradersParam(i);
				if (tempBonusParam == 0) {
					continue;
				}
				ary1_.Add(new string[] { "○", "業者ボーナス", ChipModel.PARAM_NAMES[i], "+" + LT(ChipModel.PARAM_RATE_FORMATS[i], tempBonusParam) });
			}
			// 属性による施設のパラメータ補正
			int mapAttributeValue = building_.GetMapAttributeValue();
			// The map attribute row leaves the mark and parameter columns empty and puts the map
			// name and attribute into the source column.
			if (mapAttributeValue > 0) {
				ary1_.Add(new string[] { "", LT("<0>の<1>値", apdat_.map_.GetMapData().name_ + "\t" + AppData.AttributeStrs[building_.model_.attribute_]), "", "+" + mapAttributeValue });
			}
		}

		//===========================================================//
		//=== リスト情報作成(建物情報枠2)
		//===========================================================//
		private void UpdateBuildInfoEquipmentParamStrs() {
			// ary2_ rows have two columns, a label and a value, taken from equipment parameters 0,
			// 1, 2 and 5.
			ary2_ = new Vector();
			if (building_ == null) {
				return;
			}
			int qualityRate = building_.GetEquipmentParam(0);
			int stock = building_.GetEquipmentParam(1);
			int chargeRate = building_.GetEquipmentParam(2);
			int rentRate = building_.GetEquipmentParam(5);
			if (qualityRate > 0) {
				ary2_.Add(new string[] { "品質", LT("+<0>%", qualityRate) });
			}
			// Stock, usage and rent rows appear only when the building has a positive stock max,
			// charge or rent. A bonus on a value the building does not have is not listed.
			if (stock > 0 && building_.GetStockMax() > 0) {
				ary2_.Add(new string[] { "在庫", LT("+<0>", stock) });
			}
			if (chargeRate > 0 && building_.GetCharge() > 0) {
				ary2_.Add(new string[] { "利用", LT("+<0>%", chargeRate) });
			}
			if (rentRate > 0 && building_.GetRent() > 0) {
				ary2_.Add(new string[] { "賃料", LT("+<0>%", rentRate) });
			}
		}

		//===========================================================//
		//=== アイテム情報作成(アイテム情報枠)
		//===========================================================//
		private void UpdateItemParamStrs(ItemData item) {
			// The rows come from the item's own fields, but the list stays empty while building_
			// is null.
			ary3_ = new Vector();
			if (building_ == null) {
				return;
			}
			int qualityRate = item.paramQualityRate_;
			int stock = item.paramStock_;
			int chargeRate = item.paramChargeRate_;
			int rentRate = item.paramRentRate_;
			// The labels use PARAM_NAMES indices 0, 1, 2 and 5, the same order as the equipment
			// rows.
			if (qualityRate > 0) {
				ary3_.Add(new string[] { ChipModel.PARAM_NAMES[0], LT("+<0>%", qualityRate) });
			}
			if (stock > 0) {
				ary3_.Add(new string[] { ChipModel.PARAM_NAMES[1], LT("+<0>", stock) });
			}
			if (chargeRate > 0) {
				ary3_.Add(new string[] { ChipModel.PARAM_NAMES[2], LT("+<0>%", chargeRate) });
			}
			if (rentRate > 0) {
				ary3_.Add(new string[] { ChipModel.PARAM_NAMES[5], LT("+<0>%", rentRate) });
			}
		}


		// ---- draw ---- //
		private void DrawRankStars(Graphics g, int x, int y, int rank, int max, int padding = 0) {
			// Stars are 11 pixels apart plus padding. Frame 0 is used for the first rank stars and
			// frame 1 for the rest, so rank 2 of 5 gives two frame-0 stars and three frame-1
			// stars.
			for (int i = 0; i < max; i++) {
				apdat_.resCom_.DrawSeb(g, x + i * (11 + padding), y, 79, i < rank ? 0 : 1);
			}
		}

		//===========================================================//
		//=== 定型リスト1行
		//===========================================================//
		private void DrawBuildInfoListBox(Graphics g, int index, int x, int y) {
			// index must be within ary1_. Each row is the four-string array built by
			// UpdateBuildInfoCombinationStrs.
			string[] tempStrs = ary1_.ElementAt(index) as string[];
			g.SetColor(50, 50, 50);
			g.DrawString(tempStrs[0], x, y);
			g.DrawString(tempStrs[1], x + 16, y);
			g.SetColor(24, 80, 243);
			g.DrawString(tempStrs[2], x + 112, y);
			g.SetColor(50, 50, 50);
			// The value column is placed at x + 188 with its own alignment argument, unlike the
			// other three columns.
			g.DrawString(tempStrs[3], x + 188, y, 4);
		}

		//===========================================================//
		//=== 定型リスト1行（アイテム情報枠）
		//===========================================================//
		private void DrawItemParamBox(Graphics g, ItemData item, int x, int y) {
			// メニュー
			Lib.FillBox(g, x, y, 221, 52, new int[]{main.AppData.ColorWhite, Color(0, 0, 0, 192)});
			DrawItemIcon(g, item, x + 3, y + 11, false, false, false, true);
			g.PushFont(10);
			g.SetColor(main.AppData.ColorWhite);
			g.DrawString(item.name_, x + 37, y + 26, 32);
			int tempSize = ary3_.Size();
			for (int i = 0; i < tempSize; i++) {
				string[] strArray = ary3_.ElementAt(i) as string[];
				string strKey = strArray[0];
				string strValue = strArray[1];
				int pointX = x + 109;
				// Rows are 14 pixels apart and centred on y + 26. Three rows land at y + 12, y +
				// 26 and y + 40.
				int pointY = y + 26 - (tempSize - 1) * 7 + i * 14;
				g.DrawString(strKey, pointX, pointY, 32);
				g.DrawString(strValue, pointX + 60, pointY, 36);
			}
			g.PopFont();
			// The cancel button sits at the right end of the 221-wide box.
			DrawCancelButton(g, x + 194, y + 16, 21);
		}

		//===========================================================//
		//=== テナント募集ボタン
		//===========================================================//
		private void DrawTenantWantedButton(Graphics g, int x, int y) {
			DrawButtonBase(g, x, y, 94);
			apdat_.resCom_.DrawSeb(g, x + 3, y + 5, 50);
			apdat_.DrawNumImage(g, 50, 52, x + 18, y + 7, 1, false, 100);
			g.PushFont(10);
			g.SetColor(main.AppData.ColorBlack);
			g.DrawString("ﾃﾅﾝﾄ再募集", x + 39, y + 12, 32);
			g.PopFont();
			// The button area matches the 94 by 24 base drawn above, and 0x02000000 is the key
			// reported when it is pressed.
			surface.GameView.AddButton(g, 0, x, y, 94, 24, 3, 147, 0, 0, 0x02000000, null);
		}

		//===========================================================//
		//=== 客ボックス
		//===========================================================//
		private void DrawCustomerBox(Graphics g, int x, int y, Character chara, int index = 0) {
			// A null character gets only an empty box with different colours: no level, figure or
			// touch area.
			if (chara == null) {
				Lib.FillBox(g, x, y, 40, 54, new int[]{Lib.GetColorOfRGB(109, 116, 103), Lib.GetColorOfRGB(84, 99, 82)});
			} else {
				Lib.FillBox(g, x, y, 40, 54, new int[]{Lib.GetColorOfRGB(211, 249, 253), Lib.GetColorOfRGB(74, 174, 255)});
				g.SetColor(main.AppData.DEF_COLOR_WHITE);
				g.PushFont(10);
				if (chara.IsMaxLevel()) {
					// At maximum level, the label switches every 40 ticks. loopCounter_ 0 to 39
					// shows "Lv" plus a sprite, and 40 to 79 shows the numeric level.
					if (loopCounter_ / 40 % 2 == 0) {
						g.DrawString("Lv", x + 3, y + 5);
						apdat_.resCom_.DrawSeb(g, x + 15, y + 5, 83);
					} else {
						g.DrawString("Lv " + chara.level_, x + 20, y + 5, 2);
					}
				} else {
					g.DrawString("Lv " + chara.level_, x + 20, y + 5, 2);
				}
				g.PopFont();
				// A locked level draws a lock and a bobbing marker, and registers a touch area
				// clipped to the visible list area, which starts at y 49 and is
				// scrollList_.GetAreaHeight() tall.
				if (chara.IsLevelLocked()) {
					apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 62);
					apdat_.resCom_.DrawSeb(g, x + 10, y + 3 + loopCounter_ / 10 % 2, 135);
					// 上、下枠外なら抜ける
					int tempHitX = x;
					int tempHitY = y;
					int tempHitWidth = 40;
					int tempHitHeight = 54;
					// If the top edge is hidden, the hit area starts at 49 and shrinks. For
					// example, y = 40 gives height 54 - 9 = 45. With an area height of 300 and y =
					// 320, the bottom check gives a height of 349 - 320 = 29.
					if (tempHitY < 49) {
						tempHitY = 49;
						tempHitHeight = AppData.Clamp(54 - (49 - y), 0, 54);
					} else if (tempHitY > 49 + scrollList_.GetAreaHeight() - tempHitHeight) {
						tempHitY = AppData.Clamp(tempHitY, 49, 49 + scrollList_.GetAreaHeight());
						tempHitHeight = AppData.Clamp(49 + scrollList_.GetAreaHeight() - tempHitY, 0, 54);
					}
					if (tempHitHeight > 0) {
						// The row index is ORed into the touch id next to 0x00020000, so the index
						// must stay below that bit for the handler to tell the row apart from the
						// flag.
						surface.GameView.AddTouch(g, 11, tempHitX, tempHitY, tempHitWidth, tempHitHeight, 0x00020000 | index, TouchOption.Create(8).Keys(0x02000000).Margin(0, 0, 0, 0));
					}
				}
				// The figure is drawn after the lock sprites, so it is layered over them.
				apdat_.DrawHuman(g, x + 20, y + 43, 5, loopCounter_, chara, 100, -1);
				if (chara.isResidents_) {
					apdat_.resCom_.DrawSeb(g, x + 1, y + 31, 114);
				}
				if (chara.IsRecruit()) {
					apdat_.resCom_.DrawSeb(g, x + 1, y + 20, 137);
				}
				DrawCustomerBoxFooter(g, x, y, chara);
				// An in-season character shows a season sprite; otherwise the season name is drawn
				// as text at the box's right side.
				if (apdat_.IsSeason(chara.season_)) {
					apdat_.resCom_.DrawSeb(g, x + (Jp() ? 26 : 25), y + 33, 119, chara.season_);
				} else {
					g.SetColor(main.AppData.ColorWhite);
					g.DrawString(AppData.SEASON_STRS[chara.season_], x + 40 - 3, y + 42, 4);
				}
				if (chara.new_) {
					// 新規アイコン
					apdat_.resCom_.DrawSeb(g, x + 1, y + 43, 65);
				}
			}
		}

		//===========================================================//
		//=== 客ボックス最下
		//===========================================================//
		private void DrawCustomerBoxFooter(Graphics g, int x, int y, Character chara) {
			// The gender mark is drawn only on screens where type_ is 19 or 20.
			if (type_ == 20 || type_ == 19) {
				apdat_.resCom_.DrawSeb(g, x + 2, y + 43, 59, chara.gender_);
			}
		}

		//===========================================================//
		//=== 定型リスト1行(プラン選択画面)
		//===========================================================//
		private void DrawCustomerPlan(Graphics g, int index, int x, int y) {
			// Row columns: [0] is a mark that is empty when not achieved, [1] and [2] are the two
			// values.
			string[] tempStrArray = textTable2_[index];

			bool achieved = (tempStrArray[0].Length > 0);
			if (achieved) {
				g.SetColor(main.AppData.ColorRed);
				g.DrawString(tempStrArray[0], x, y);
				// The render mode set here applies to the next two columns and is reset at the end
				// only when it was set.
				g.SetRenderMode(1, 128);
			}
			g.SetColor(0, 60, 255);
			g.DrawString(LF(", +27"), tempStrArray[1], x + 34, y);
			g.SetColor(main.AppData.ColorBlack);
			g.DrawString(LF(", +7"), tempStrArray[2], x + 80, y);
			if (achieved) {
				g.SetRenderMode();
			}
		}

		//===========================================================//
		//=== 作成したリストを定型配列に渡し、ドロー処理を呼び出す
		//===========================================================//

		private void DrawCustomerListBoxRender(Graphics g, int index, int x, int y) {
			// aryList_ holds one Vector of characters per page. A null entry is drawn as an unset
			// row by DrawCustomerListBox.
			Character tempChara = aryList_[page_].ElementAt(index) as Character;
			DrawCustomerListBox(g, index, x, y, tempChara);
		}

		//===========================================================//
		//=== 定型リスト1行(客リスト)
		//===========================================================//
		private void DrawCustomerListBox(Graphics g, int index, int x, int y, Character chara) {
			g.PushFont(10);
			int tempX;
			int tempY;
			// The info panel is 68 by 54 and starts at x + 39, overlapping the 40-wide customer
			// box by one pixel.
			int ww = 68;
			int hh = 54;

			// メニュー
			tempX = x + 39;
			tempY = y;
			Lib.FillBox(g, tempX, tempY, ww, hh, new int[]{Lib.GetColorOfRGB(255, 255, 255), Lib.GetColorOfRGB(211, 211, 211)});
			if (chara != null) {
				// When type_ is 20, the name, preference and EXP view is always shown. Other types
				// switch every 40 ticks to a view with month, yearly count and generation.
				if (type_ == 20 || loopCounter_ / 40 % 2 == 0) {
					if (En()) {
						g.PushFont(9);
					}
					g.SetColor(main.AppData.DEF_COLOR_BLACK);
					g.DrawString(chara.name_, tempX + ww / 2, tempY + 4, 2);
					if (En()) {
						g.PopFont();
					}
					g.SetColor(15, 124, 245);
					g.DrawString("好み", tempX + 3, tempY + 23);
					DrawAttributeIcon(g, chara.attribute_, tempX + 31, tempY + 19);
					apdat_.DrawNumImage(g, 2, 52, tempX + 49, tempY + 22, 1, false, 100);
					g.SetColor(15, 124, 245);
					g.DrawString("EXP", tempX + 3, tempY + 39);
					g.SetColor(main.AppData.ColorBlack);
					g.DrawString(chara.exp_ + "/" + chara.GetLevelExp(), tempX + 44, tempY + 39, 2);
				} else {
					// The target month is zero-based, so one is added for display.
					int tempMonth = apdat_.GetTargetCustomerMonth(chara.id_);
					g.SetColor(main.AppData.ColorBlack);
					g.DrawString(LT("設定<0>ヶ月目", tempMonth + 1), tempX + 3, tempY + 4);
					g.SetColor(15, 124, 245);
					g.DrawString("降車", tempX + 3, tempY + 23);
					g.DrawString("/年", tempX + 67, tempY + 23, 4);
					g.SetColor(main.AppData.ColorBlack);
					g.DrawString(LF(", -6"), Comma(chara.getDownNumYearly_), tempX + 52, tempY + 23, 4);
					// 世代
					apdat_.resCom_.DrawSeb(g, tempX + 2, tempY + 37, 58, chara.generation_);
					// Generation 3 shifts its label left by 15 pixels when Jp() is true and by 22
					// otherwise. Other generations are not shifted.
					int tempGenarationX = chara.generation_ == 3 ? Jp() ? -15 : -22 : 0;
					g.SetColor(main.AppData.DEF_COLOR_BLACK);
					g.DrawString(Character.GENERATION_STRS[chara.generation_], tempX + 24 + tempGenarationX, tempY + 40);
				}
			}
			tempX = x;
			// tempY is still y, so the customer box is drawn at the row's left edge, level with
			// the panel.
			DrawCustomerBox(g, tempX, tempY, chara, index);
			if (chara == null) {
				// An empty slot gets a dark band across both parts with an unset label.
				Lib.FillAlpha(g, Lib.BLACK, x, y + 18, 107, 16);
				g.SetColor(main.AppData.ColorWhite);
				g.DrawString("未設定", x + 53, y + 18 + 8, 34 );
			}
			g.SetColor(103, 103, 103);
			g.DrawLine(x, y + 55, x + 108, y + 55, 1f);
			g.DrawLine(x + 107, y + 1, x + 107, y + 54, 1f);
			g.SetColor(130, 130, 130);
			g.DrawLine(x, y + 56, x + 108, y + 56, 1f);
			g.PopFont();
			// On screen 20 in mode 1, characters already chosen as targets are darkened and marked
			// as selected.
			if (type_ == 20 && mode_ == 1 && chara != null && apdat_.IsTargetCustomer(chara.id_)) {
				Lib.FillAlpha(g, Lib.BLACK, x, y, 107, 54);
				g.SetColor(main.AppData.ColorWhite);
				g.DrawStringBold("選択済み", x + 53, y + 27, main.AppData.ColorBlack, 34 );
			}
			if (chara != null) {
				// Drawing a row sets deleteNew_, so every non-null character whose row is drawn
				// gets this flag.
				chara.deleteNew_ = true;
			}
			return;
		}

		//===================================================//
		//===================== ダイアログ =====================//
		//===================================================//

		//===========================================================//
		//=== 客レベル解放ダイアログ
		//===========================================================//
		private static SubForm MakeCharaLevelUnlockDialog(int charaId) {
			// The method is static, so it reads characters from AppData.GetInstance() instead of
			// apdat_. The message shows the current level and the next lock level, and the cost
			// string is prefixed with a lamp picture tag. Event 109 is run each time the dialog is
			// built.
			Character tempCharacter = AppData.GetInstance().characters_[charaId];
			SubForm dialog = MakeDialog(MyFormBase.LT("レベルの上限をアップします" + "\n" + "Lv<0> → Lv<1>", tempCharacter.level_ + "\t" + tempCharacter.GetNextLockLevel()), "<pic=lamp>" + Character.GetLevelUnlockCost(tempCharacter.level_), 0, "メッセージ");
			dialog.dialogId_ = DLGID_CHARA_LEVEL_UNLOCK;
			AppData.GetInstance().ExecEvent(109,null);
			return dialog;
		}

		private void UnlockCharaLevel(int charaId, bool execEvent = true, System.Action unlockedMethod = null) {
			Character chara = apdat_.characters_[charaId];
			// The cost is computed from the level before the unlock. Inside the payment callback,
			// the unlock runs first, then event 18 when execEvent is true, then unlockedMethod
			// when one was given.
			apdat_.PayCost(Character.GetLevelUnlockCost(chara.level_), 0, new PaidCostMethod((bool paid) => {
				chara.UnlockLevel();
				if (execEvent) {
					Push(MakeEvent(18));
				}
				if (unlockedMethod != null) {
					unlockedMethod();
				}
			}));
		}

		private void DrawCharaLevelPackageUnlockButton(Graphics g, int x, int y, bool enabled) {
			DrawButtonBase(g, x, y, 94);
			apdat_.resCom_.DrawSeb(g, x + 5, y + 5, 50);
			g.SetColor(main.AppData.ColorBlack);
			g.DrawString(LF("8, -5, +2, 32"), "一括", x + 25, y + 12, 32);
			apdat_.resCom_.DrawSeb(g, x + 49, y + 4, 62);
			apdat_.resCom_.DrawSeb(g, x + 59, y + 6 + loopCounter_ / 10 % 2, 135);
			// When disabled, the button is darkened and no button area is registered, so it cannot
			// be pressed.
			if (enabled) {
				surface.GameView.AddButton(g, 0, x, y, 94, 24, 3, 147, 0, 0, 0x04000000, null);
			} else {
				Lib.FillAlpha(g, Lib.BLACK, x, y, 94, 24);
			}
		}

		//===========================================================//
		//=== 列車設定リストボックス描画
		//===========================================================//
		private void DrawTrainSetListBoxRender(Graphics g, int index, int x, int y) {
			DrawTrainSetBox(g, index, x, y, Color(141, 225, 122, 255));
			// 2つ目の列車を未開放のときは、開放を促すメッセージ
			if (index == 0 && game.TutorialManager.GetInstance().GetTargetMenu() == 8) {
				apdat_.resCom_.DrawSeb(g, x + 70 + loopCounter_ / 10 % 2, y + 21, 139);
			}
		}

		//===========================================================//
		//=== 列車設定ボックス描画
		//===========================================================//
		private void DrawTrainSetBox(Graphics g, int index, int x, int y, int trainBgColor) {
			TrainManager tm = TrainManager.GetInstance();
			TrainSet trainSet = tm.GetTrainSet(index);
			bool locked = false;
			if (type_ == 23) {
				// When type_ is 23, an empty slot is locked only if the previous slot is also
				// empty, so only the first empty slot after a filled one stays open. With slot 0
				// filled and slots 1 and 2 empty, slot 1 is open and slot 2 is locked. Slot 0 is
				// never locked.
				if (trainSet == null && index > 0 && tm.GetTrainSet(index - 1) == null) {
					locked = true;
				}
			}
			// The overload takes x and y before index, unlike this method's order.
			DrawTrainSetBox(g, x, y, index, trainSet, trainBgColor, locked);
		}
	}
}
