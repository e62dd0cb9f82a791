/*
 * Partial SubForm screens for adding floors, the item shop, the coin shop and building info, each
 * as an Init/Update/Draw trio keyed on the form's mode and selection fields. Update methods return
 * the result of a Push or Pop, or true to stay open. Child dialogs are stored in dialog_ and read
 * back on the next Update, which clears the field before acting on the result. Several coin-shop
 * actions set a bool flag that a later Update consumes, so the follow-up runs one frame after the
 * push that set it. Progress and reward markers live in the persisted sysSave_ int and long
 * arrays.
 */
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.common.cfg;
using game;
using data;
using ext.util;
using ext;
using system;
using system.form;
using system.panel;
using main;
using kfw;
using kairo.unity;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Runs the floor list. dialog_ holds the add-floor confirmation from an earlier frame; a
		/// result of 0 pushes the expansion form for the floor that is still selected.
		/// </summary>
		private bool UpdateAddFloor()
		{
			// The modulus wraps the animation counter before it overflows: at 2147483646, adding 1
			// gives 2147483647 % 2147483647 = 0.
			this.frame_ = (this.frame_ + 1) % 2147483647;
			if (this.dialog_ != null)
			{
				SubForm dialog = this.dialog_;
				this.dialog_ = null;
				if (dialog.result_ == 0)
				{
					// Rows are listed from the top floor down, so row select_ maps to floor
					// max-1-select_; with 10 floors, row 0 is floor 9.
					int floor = this.apdat_.map_.GetFloorsMaxNum() - 1 - this.select_;
					return base.Push(CreateExpand(floor, 0, true));
				}
			}
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				int floor = this.apdat_.map_.GetFloorsMaxNum() - 1 - this.select_;
				int floorState = this.apdat_.map_.GetFloorState(floor);
				// Mode 0 confirms adding a floor in state 1, with its cost. Mode 1 picks a floor
				// in state 2, stores it in value1_ and pops with result 0. Cancelling in mode 1
				// pops with 1 so the caller can tell the two apart.
				if (this.mode_ == 0)
				{
					if (floorState == 1)
					{
						string msg = form.MyFormBase.MakeFloorStr2(floor);
						this.dialog_ = MakeDialog(1, form.MyFormBase.LT("<0>を追加します", msg) + "\n" + form.MyFormBase.LT("費用") + " <pic=money>" + form.MyFormBase.YEN("万", this.apdat_.map_.GetAddFloorCost()), "決定", 0, "確認", null);
						return base.Push(this.dialog_);
					}
				}
				else
				{
					if (this.mode_ == 1 && floorState == 2)
					{
						this.value1_ = floor;
						return Pop(0);
					}
				}
			}
			else
			{
				if (this.apdat_.IsPushSoftLabel(3))
				{
					if (this.mode_ == 1)
					{
						return Pop(1);
					}
					return Pop();
				}
			}
			return true;
		}

		/// <summary>
		/// Draws one 26-pixel row per floor on a 27-pixel pitch, then a footer with cost or map
		/// name and an explanation. Touch regions are registered only for rows the current mode can
		/// act on.
		/// </summary>
		private void DrawAddFloor(Graphics g)
		{
			this.DrawWindow(g, SubForm.ADD_FLOOR_TITLES[this.mode_], 0);
			int listX = 14;
			int listY = 30;
			int x = listX;
			int y = listY;
			int listWidth = 208;
			int rowPitch = 27;
			TouchOption option = TouchOption.Create().Margin(0, 0, 0, 0);
			for (int i = 0; i < this.apdat_.map_.floor_.Length; i++)
			{
				int rowX = x;
				int rowY = y + i * rowPitch;
				int floorIndex = this.apdat_.map_.GetFloorsMaxNum() - 1 - i;
				int floorState = this.apdat_.map_.GetFloorState(floorIndex);
				int rowW = listWidth;
				int rowH = 26;
				int[] colors = SubForm.AddFloorListBoxColors[floorState];
				Lib.FillBox(g, rowX, rowY, rowW, rowH, colors);
				// State-0 floors get only the background box: no label, cursor or touch region.
				if (floorState == 0)
				{
					continue;
				}
				g.SetColor(SubForm.AddFloorStrColors[floorState]);
				string msg = form.MyFormBase.MakeFloorStr(this.apdat_.map_, floorIndex, "B", "F");
				g.DrawString(msg, rowX + 25, rowY + 7, 2);
				if (floorState == 1)
				{
					if (this.mode_ == 0)
					{
						// A state-1 floor is offered for expansion only when the floor directly
						// above or below is in state 2; otherwise the row is dimmed.
						if (this.apdat_.map_.GetFloorState(floorIndex + 1) == 2 || this.apdat_.map_.GetFloorState(floorIndex - 1) == 2)
						{
							int labelX = rowX + 104 + 1;
							int labelY = rowY + 1;
							this.apdat_.resCom2_.DrawSebAnchor(g, labelX, labelY, 35, 3, 2);
							g.SetColor(47, 47, 47);
							int buttonTextX = rowX + 104 + 1;
							int buttonTextY = rowY + 13 - 1;
							int font = 34;
							g.DrawStringBold("拡張する", buttonTextX, buttonTextY, Lib.GetColorOfRGB(255, 255, 255), font);
							int arrowX = rowX + 184;
							int arrowY = rowY + 2;
							this.apdat_.resCom_.DrawSeb(g, arrowX, arrowY, 36);
							// The row index is ORed into the touch code so the handler can recover
							// which row was touched.
							surface.GameView.AddTouch(g, 11, rowX, rowY, rowW, rowH, 131072 | i, option);
						}
						else
						{
							Lib.FillAlpha(g, form.MyFormBase.Color(64, 64, 64, 255), rowX + 1, rowY + 1, 206, 24);
							this.DrawString(g, "まだできません", rowX, rowY, 208, 26, 34, form.MyFormBase.Color(70, 71, 104, 255));
						}
					}
				}
				else
				{
					MapData mapData = this.apdat_.mapList_[this.apdat_.map_.dataId_];
					int topFloor = mapData.topFloor_;
					// Picks the label frame from the row's distance to the map's topFloor_: with
					// topFloor_ 3, row 2 gives 2 (frame 0), row 3 gives 1 (frame 1), row 4 gives 0
					// (frame 2).
					int num23 = topFloor + 1 - i;
					int labelFrame;
					if (num23 >= 2)
					{
						labelFrame = 0;
					}
					else
					{
						if (num23 == 1)
						{
							labelFrame = 1;
						}
						else
						{
							labelFrame = 2;
						}
					}
					int labelX = rowX + 104 + 1;
					int labelY = rowY + 1;
					this.apdat_.resCom2_.DrawSebAnchor(g, labelX, labelY, 35, labelFrame, 2);
					if (this.mode_ == 1)
					{
						surface.GameView.AddTouch(g, 11, rowX, rowY, rowW, rowH, 131072 | i, option);
					}
				}
				// When bool1_ is set, the cursor is hidden and the footer shows the map name
				// instead of costs.
				if (!this.bool1_)
				{
					if (i == this.select_)
					{
						int cursorX = rowX - 4;
						int cursorY = rowY + 12;
						this.apdat_.resCom_.DrawSeb(g, cursorX, cursorY, 4);
					}
				}
			}
			x = 6;
			y = 166;
			Lib.FillBox(g, x, y, 224, 71, new int[]
			{
				Lib.GetColorOfRGB(174, 174, 174),
				Lib.GetColorOfRGB(231, 231, 231),
				Lib.GetColorOfRGB(255, 255, 255)
			});
			if (this.mode_ == 0)
			{
				if (this.bool1_)
				{
					g.SetColor(AppData.ColorBlack);
					string mapName = this.apdat_.map_.GetMapData().name_;
					g.DrawString(mapName, x + 112, y + 11, 2);
				}
				else
				{
					int addFloorCost = this.apdat_.map_.GetAddFloorCost();
					int addAreaCost = this.apdat_.map_.GetAddAreaCost();
					// The cost line turns red when money can't cover the floor cost plus the area
					// cost together.
					if (this.apdat_.CheckMoney(addFloorCost + addAreaCost))
					{
						g.SetColor(AppData.ColorBlack);
					}
					else
					{
						g.SetColor(AppData.ColorRed);
					}
					g.DrawString(string.Concat(new string[]
					{
						form.MyFormBase.LT("費用"),
						": <pic=money>",
						form.MyFormBase.YEN("万", addFloorCost),
						"+",
						form.MyFormBase.LT("増設"),
						": <pic=money>",
						form.MyFormBase.YEN("万", addAreaCost)
					}), x + 112, y + 11, 2);
				}
			}
			this.apdat_.DrawChara(g, x + 16, y + 31, 38, this.frame_, 34, 100);
			this.apdat_.DrawChara(g, x + 208, y + 31, 39, this.frame_, 34, 100);
			int explainX = x + 3;
			int explainY = y + 33;
			Lib.DrawRepeatSeb(g, this.apdat_.resCom_.seb[30], explainX, explainY, 218, 35);
			string floorName = form.MyFormBase.MakeFloorStr2(this.apdat_.map_.GetFloorsMaxNum() - 1 - this.select_);
			string explain;
			if (this.mode_ == 0)
			{
				if (this.bool1_)
				{
					explain = "全ての階を追加しました。\n他のマップも経営してみてね。";
				}
				else
				{
					explain = form.MyFormBase.LT("<0>を追加します", floorName);
				}
			}
			else
			{
				explain = form.MyFormBase.LT("<0>の施設の在庫を回復します", floorName);
			}
			g.SetColor(AppData.DEF_COLOR_WHITE);
			Lib.DrawString2(g, explain, explainX, explainY, 218, 35, 34, 4);
		}

		/// <summary>
		/// Lists items with shopType_ 0 and a positive price. dayOfWeek_ 0 means always listed; any
		/// other value lists the item only on the matching real weekday.
		/// </summary>
		private void InitItemShop()
		{
			int realDayOfWeek = this.apdat_.GetRealDayOfWeek();
			this.itemList_ = new java.util.Vector<ItemData>();
			foreach (ItemData itemData in this.apdat_.itemData_)
			{
				if (itemData.shopType_ == 0)
				{
					if (itemData.GetPrice() > 0)
					{
						if (itemData.dayOfWeek_ == 0 || itemData.dayOfWeek_ == realDayOfWeek)
						{
							this.itemList_.Add(itemData);
						}
					}
				}
			}
			this.scrollList_ = new ScrollList(2, 4, this.itemList_.Size(), this.itemList_.Size(), 40, 1, 131072, 0, true);
			this.apdat_.ExecEvent(66, null, string.Empty, -1);
		}

		/// <summary>
		/// Advances the two animated sprites and the scroll list each frame before reading input.
		/// The row at select_ is read without a bounds check, so the list is assumed to be
		/// non-empty.
		/// </summary>
		private bool UpdateItemShop()
		{
			this.apdat_.resCom_.seb[107].Frame();
			this.apdat_.resCom_.seb[65].Frame();
			this.scrollList_.Update(true);
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				ItemData item = this.itemList_.ElementAt(this.select_);
				if (item.currency_ == 0)
				{
					if (!this.apdat_.CheckCost(item.GetPrice(), 0))
					{
						// The payment callback adds one unit of stock, shows the purchase result
						// and fires event 112.
						this.apdat_.PayCost(item.GetPrice(), 0, delegate(bool paid)
						{
							item.AddStock(1);
							this.apdat_.Push(CreateItemBuy(item));
							this.apdat_.ExecEvent(112, null, string.Empty, -1);
						});
					}
					else
					{
						return base.Push(CreateItemBuyNumSelect(item));
					}
				}
			}
			else
			{
				if (this.apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			return true;
		}

		private void DrawItemShop(Graphics g)
		{
			this.DrawWindow(g, "アイテムショップ", 0);
			if (this.apdat_.IsSeason(1))
			{
				this.DrawSeb(g, 4, 5, 3, 107);
			}
			int startX = 7;
			int startY = 31;
			int x = startX;
			int y = startY;
			int boxW = 106;
			int boxH = 34;
			int boxSpace = 1;
			// Boxes are placed in a grid with width columns: item i sits in column i % width and
			// row i / width, offset by the scroll. With width 2, item 5 lands at x = 7 + 107 and y
			// = 31 + 2 * elementHeight + scroll.
			int boxPitch = boxW + boxSpace;
			int elementHeight = this.scrollList_.GetElementHeight();
			int width = this.scrollList_.GetWidth();
			// With width 2 this gives 107*2 - 1 + 4 = 217, the same width as the stripe fill
			// below.
			int listWidth = boxPitch * width - boxSpace + 4;
			int areaHeight = this.scrollList_.GetAreaHeight();
			this.scrollList_.DrawScrollBar(g, x + listWidth + 3, y);
			this.scrollList_.AddAreaTouch(g, x, y, listWidth);
			this.scrollList_.ClipRect(g, x, y, listWidth);
			int scroll = this.scrollList_.GetScroll();
			for (int i = 0; i < this.itemList_.Size(); i++)
			{
				int boxX = x + i % width * boxPitch;
				int boxY = y + i / width * elementHeight + scroll;
				// Only boxes that overlap the clipped area are drawn and given touch regions.
				if (boxY + elementHeight >= y)
				{
					if (boxY <= y + areaHeight)
					{
						if (i % 2 == 0)
						{
							Lib.FillBox(g, boxX, boxY, 217, 40, Lib.GetColorOfRGB(235, 241, 241));
						}
						this.DrawItemShopBox(g, this.itemList_.ElementAt(i), boxX + 2, boxY + 3);
						if (i == this.select_)
						{
							this.DrawCursorRect(g, boxX + 2, boxY + 3, boxW, boxH);
						}
						this.scrollList_.AddElementTouch(g, boxX, boxY, boxW, boxH, y, areaHeight, i, 17);
					}
				}
			}
			this.scrollList_.PopClip(g);
			if (!this.itemList_.IsEmpty())
			{
				this.DrawItemExpainBox(g, 7, 196, this.itemList_.ElementAt(this.select_));
			}
			bool isSale = this.apdat_.IsSeason(1);
			if (isSale)
			{
				this.DrawSaleBox(g, 7, 241);
			}
			// The buy button moves down to 266 when the sale box takes the 241 slot.
			int buttonY = isSale ? 266 : 241;
			TouchOption option = TouchOption.Create().Margin(10, 10, 10, 10);
			DrawButton(g, "買う", 70, buttonY, 96, 5, 65556, option);
		}

		/// <summary>
		/// Builds the coin list with the first type-16 item at the head, then every shopType_ 1
		/// item that is not type 16. Type-14 items are also left out when Config.APPLI_TYPE is 3. A
		/// billing form is pushed on top right after the list is built.
		/// </summary>
		private void InitCoinShop()
		{
			this.itemList_ = new java.util.Vector<ItemData>();
			foreach (ItemData itemData in this.apdat_.itemData_)
			{
				if (itemData.type_ == 16)
				{
					this.itemList_.Add(itemData);
					break;
				}
			}
			foreach (ItemData itemData2 in this.apdat_.itemData_)
			{
				if (itemData2.type_ != 16)
				{
					if (Config.APPLI_TYPE != 3 || itemData2.type_ != 14)
					{
						if (itemData2.shopType_ == 1)
						{
							this.itemList_.Add(itemData2);
						}
					}
				}
			}
			this.scrollList_ = new ScrollList(2, 3, this.itemList_.Size(), this.itemList_.Size(), 65, 0, 131072, 0, true);
			base.Push(new BillingForm(6));
			this.apdat_.ExecEvent(67, null, string.Empty, -1);
		}

		/// <summary>
		/// threadState_ drives background work. State 1 only counts frames and blocks input. State
		/// 2 resets to 0 and, for threadType_ 0, queues the enabled apply tasks from gift_ (walked
		/// from last to first), saves, then runs them. State 3 resets and pushes a billing form.
		/// </summary>
		private bool UpdateCoinShop()
		{
			if (this.threadState_ != 0)
			{
				if (this.threadState_ == 1)
				{
					this.threadFrame_++;
					return true;
				}
				if (this.threadState_ == 2)
				{
					this.threadState_ = 0;
					if (this.threadType_ == 0)
					{
						system.billing.ui.BillingManager instance = system.billing.ui.BillingManager.GetInstance();
						for (int num = this.gift_.Length - 1; num >= 0; num--)
						{
							system.billing.ui.ApplyTask applyTask = new system.billing.ui.ApplyTask(this.gift_[num]);
							if (applyTask.Enable())
							{
								instance.AddApplyTask(applyTask);
							}
						}
						BririlinService.GetInstance().SaveAll();
						instance.UpdateApplyTask(true);
						return true;
					}
				}
				else
				{
					if (this.threadState_ == 3)
					{
						this.threadState_ = 0;
						return base.Push(new BillingForm(1));
					}
				}
			}
			if (this.dialog_ != null)
			{
				SubForm subForm = this.dialog_;
				this.dialog_ = null;
				// Result 1 from dialog 87 only sets bool1_ and fires event 80. The reward itself
				// is granted by the bool1_ block on the next Update.
				if (subForm.dialogId_ == 87)
				{
					if (subForm.result_ == 1)
					{
						this.bool1_ = true;
						this.apdat_.ExecEvent(80, null, string.Empty, -1);
						return true;
					}
				}
			}
			if (this.bool1_)
			{
				this.bool1_ = false;
				// Clears sysSave_ ints 20 and 34, stores the current play time in lngs[6], then
				// grants item_.num_ and drops the item reference.
				this.apdat_.sysSave_.ints[20] = 0;
				this.apdat_.sysSave_.ints[34] = 0;
				this.apdat_.sysSave_.lngs[6] = this.apdat_.GetPlayTime();
				base.Push(MakeGetEvent(1, -1, this.item_.num_, false));
				this.item_ = null;
				return true;
			}
			// bool2_ is set by the currency-4 branch. Here it clears ints[18] and opens the store
			// review page.
			if (Config.APPLI_TYPE == 2 && this.bool2_)
			{
				this.bool2_ = false;
				this.apdat_.sysSave_.ints[18] = 0;
				Lib.OpenGooglePlayBrowser(this.app_.GetPackageName(), this.app_.GetPackageName(), "review");
				return true;
			}
			// Once a review is recorded but its coin reward has not been taken, ints[19] is
			// cleared and a get event is pushed for the first type-14 item.
			if (Config.APPLI_TYPE == 2 && this.apdat_.IsReviewed() && !this.apdat_.HasReviewedCoinGotten())
			{
				this.apdat_.sysSave_.ints[19] = 0;
				foreach (ItemData itemData in this.apdat_.itemData_)
				{
					if (itemData.type_ == 14)
					{
						return base.Push(MakeGetEvent(1, -1, itemData.num_, true));
					}
				}
			}
			// bool3_ is set by the currency-6 branch. Its handler clears ints[37] and returns, so
			// the type-17 reward below is granted no earlier than the next Update.
			if (this.bool3_)
			{
				this.bool3_ = false;
				this.apdat_.sysSave_.ints[37] = 0;
				Canvas.OpenBrowser("https://twitter.com/example_studio");
				return true;
			}
			// The type-17 item is granted once, when ints[37] is 0 and ints[38] is 1. Clearing
			// ints[38] first prevents a repeat grant.
			if (this.apdat_.sysSave_.ints[37] == 0 && this.apdat_.sysSave_.ints[38] == 1)
			{
				this.apdat_.sysSave_.ints[38] = 0;
				foreach (ItemData itemData2 in this.apdat_.itemData_)
				{
					if (itemData2.type_ == 17)
					{
						return base.Push(MakeGetEvent(1, -1, itemData2.num_, true));
					}
				}
			}
			this.apdat_.resCom_.seb[107].Frame();
			this.apdat_.resCom_.seb[65].Frame();
			this.scrollList_.Update(true);
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				ItemData itemData3 = this.itemList_.ElementAt(this.select_);
				// currency_ selects how an entry is obtained. 1 pays a coin price and adds num_
				// coins, also adding num_ to the total in ints[40]. 2 opens billing for a key
				// built from the price: a price of 120 gives "item_120_case0". 3 asks through
				// dialog 87. 4 arms the review flag. 5 closes all sub-forms, saves and enters
				// capture mode. 6 saves and opens a page, or arms bool3_ when ints[38] is nonzero.
				if (itemData3.currency_ == 1)
				{
					if (this.apdat_.PayCost(this.apdat_.GetCoinPrice(itemData3.num_), 1))
					{
						this.apdat_.AddCoin(itemData3.num_);
						this.apdat_.sysSave_.ints[40] += itemData3.num_;
						// The confirmation shows the new balance read back from sysSave_ ints[16].
						string msg = form.MyFormBase.LT("<0> を購入した", itemData3.name_) + "\n" + form.MyFormBase.LT("現在 <0>枚", form.MyFormBase.Comma(this.apdat_.sysSave_.ints[16]));
						this.apdat_.Push(CreateMessageBox(msg));
						this.apdat_.ExecEvent(113, null, string.Empty, -1);
						return true;
					}
				}
				else
				{
					if (itemData3.currency_ == 2)
					{
						system.billing.MyBilling instance2 = system.billing.MyBilling.GetInstance();
						BillingForm billingForm = new BillingForm(3);
						billingForm.item_ = instance2.GetBillingItem("item_" + itemData3.GetPrice() + "_case0");
						return this.formMan_.Push(billingForm);
					}
					if (itemData3.currency_ == 3)
					{
						if (this.apdat_.IsAdEnabled())
						{
							return true;
						}
						this.item_ = itemData3;
						this.dialog_ = MakeDialog("ｹﾞｰﾑﾌﾟﾚｲ24時間\n広告を表示しますか？", "いいえ\tはい", 0, "確認");
						this.dialog_.dialogId_ = 87;
						return base.Push(this.dialog_);
					}
					if (itemData3.currency_ == 4)
					{
						if (Config.APPLI_TYPE == 2)
						{
							if (this.apdat_.HasReviewedCoinGotten() || this.apdat_.IsReviewed())
							{
								return true;
							}
							this.bool2_ = true;
							this.apdat_.ExecEvent(81, null, string.Empty, -1);
						}
						return true;
					}
					else if (itemData3.currency_ == 5)
					{
						this.apdat_.PopAllSubForms();
						this.apdat_.OnSaveGame(true);
						this.apdat_.frmGame_.CaptureMode();
						return true;
					}
					else
					{
						if (itemData3.currency_ == 6)
						{
							if (this.apdat_.sysSave_.ints[38] == 0)
							{
								this.apdat_.OnSaveGame(true);
								Canvas.OpenBrowser("https://twitter.com/example_studio");
								return true;
							}
							this.bool3_ = true;
						}
					}
				}
			}
			else
			{
				if (this.apdat_.IsPushSoftLabel(11))
				{
					Canvas.OpenBrowser(Config.URL_SITE);
				}
				else if (!this.apdat_.IsPushSoftLabel(24))
				{
					if (this.apdat_.IsPushSoftLabel(23))
					{
						// Labels are cleared while the code input panel is open. The finally block
						// restores this form type's configured labels even though the try returns
						// true.
						this.SetSoftLabel(0, 0, -1, -1);
						this.canvas_.UpdateSoftLabel();
						try
						{
							new InputPanel(BririlinText.LT("サポート専用\nｼｮｯﾌﾟｺｰﾄﾞを入力して下さい"), string.Empty, 12, 0, BririlinText.LT("ｼｮｯﾌﾟｺｰﾄﾞ")).Show(this.canvas_, delegate(string password)
							{
								// Only a non-null, non-empty code is stored in password_ and
								// starts background work of type 0.
								if (password != null)
								{
									if (java.lang.StringEx.Length(password) > 0)
									{
										this.password_ = password;
										ThreadStart(0);
									}
								}
							});
							return true;
						}
						finally
						{
							base.SetSoftLabel(AppData.softLabels_[SubForm.configData_[this.type_][0]], AppData.softLabels_[SubForm.configData_[this.type_][1]], null, null);
						}
					}
					if (this.apdat_.IsPushSoftLabel(3))
					{
						return Pop();
					}
				}
			}
			return true;
		}

		private void DrawCoinShop(Graphics g)
		{
			this.DrawWindow(g, "コインショップ", 0);
			if (this.apdat_.IsSeason(3))
			{
				this.DrawSeb(g, 4, 5, 3, 107);
			}
			int startX = 4;
			int startY = 34;
			int x = startX;
			int y = startY;
			int boxW = 110;
			int boxH = 65;
			int boxSpace = 1;
			int boxPitch = boxW + boxSpace;
			int elementHeight = this.scrollList_.GetElementHeight();
			int width = this.scrollList_.GetWidth();
			// With width columns, the list spans 111*width - 1 pixels and the scroll bar sits 2
			// pixels to the right.
			int listWidth = boxPitch * width - boxSpace;
			int areaHeight = this.scrollList_.GetAreaHeight();
			this.scrollList_.DrawScrollBar(g, x + listWidth + 2, y);
			this.scrollList_.AddAreaTouch(g, x, y, listWidth);
			this.scrollList_.ClipRect(g, x, y, listWidth);
			int scroll = this.scrollList_.GetScroll();
			for (int i = 0; i < this.itemList_.Size(); i++)
			{
				int boxX = x + i % width * boxPitch;
				int boxY = y + i / width * elementHeight + scroll;
				if (boxY + elementHeight >= y)
				{
					if (boxY <= y + areaHeight)
					{
						this.DrawCoinShopBox(g, this.itemList_.ElementAt(i), boxX, boxY);
						this.scrollList_.AddElementTouch(g, boxX, boxY, boxW, boxH, y, areaHeight, i, 17);
					}
				}
			}
			this.scrollList_.PopClip(g);
			if (this.apdat_.IsSeason(3))
			{
				this.DrawSaleBox(g, 7, 241);
			}
		}

		/// <summary>
		/// Both the Building and MapChip overloads create a type-18 form from the map chip.
		/// InitBuildInfo then derives the model and building from that chip.
		/// </summary>
		public static SubForm CreateBuildInfo(Building building)
		{
			return SubForm.CreateBuildInfo(building.mapchip_);
		}

		public static SubForm CreateBuildInfo(MapChip chip)
		{
			SubForm buildInfo = new SubForm(18);
			buildInfo.mapchip_ = chip;
			return buildInfo;
		}

		/// <summary>
		/// Only the model is set here, so building_ is not filled in by InitBuildInfo for this
		/// overload.
		/// </summary>
		public static SubForm CreateBuildInfo(ChipModel model)
		{
			SubForm buildInfo = new SubForm(18);
			buildInfo.chipModel_ = model;
			return buildInfo;
		}

		/// <summary>
		/// Fixes the map to maps_[0], sets two pages and refreshes the combination and equipment
		/// strings. The list is then sized from ary1_, and DrawBuildInfoListBox is registered as
		/// the row renderer.
		/// </summary>
		private void InitBuildInfo()
		{
			this.map_ = this.apdat_.maps_[0];
			if (this.mapchip_ != null)
			{
				this.chipModel_ = this.mapchip_.GetModel();
				this.building_ = this.mapchip_.building_;
			}
			this.pagesNum_ = 2;
			this.UpdateBuildInfoCombinationStrs();
			this.UpdateBuildInfoEquipmentParamStrs();
			int size = this.ary1_.Size();
			this.scrollList_ = new ScrollList(1, 9, size, size, 12, 6, 131072, 0, true).SetElementSize(188, 12).SetScrollBarOffset(12);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.DrawBuildInfoListBox);
		}

		/// <summary>
		/// A non-(-1) dialog result is the item id picked for the selected slot. Six building
		/// values and the attribute value are captured before EquipItem so the equip result form
		/// can compare old against new. The item's stock then drops by one.
		/// </summary>
		private bool UpdateBuildInfo()
		{
			if (this.dialog_ != null)
			{
				SubForm dialog = this.dialog_;
				this.dialog_ = null;
				if (dialog.result_ != -1)
				{
					int itemId = dialog.result_;
					int[] oldValues = new int[]
					{
						this.building_.GetQuality(true),
						this.building_.GetStockMax(),
						this.building_.GetCharge(),
						this.building_.GetFare(),
						this.building_.GetEquipmentMax(),
						this.building_.GetRent()
					};
					int attributeValue = this.building_.GetAttributeValue();
					this.building_.EquipItem(this.select_, itemId);
					ItemData itemData = this.apdat_.itemData_[itemId];
					itemData.SubStock(1);
					this.UpdateBuildInfoEquipmentParamStrs();
					this.apdat_.ExecEvent(107, null, string.Empty, -1);
					return base.Push(CreateItemEquip(itemData, this.building_, oldValues, attributeValue));
				}
			}
			// Paging, equipping and trader actions are handled only for models where Check(16)
			// holds; for other models only the close label below works.
			if (this.chipModel_.Check(16))
			{
				int page = this.page_;
				if (page != 0)
				{
					if (page == 1)
					{
						this.scrollList_.Update(false);
					}
				}
				if (this.canvas_.CheckKeyRepeat(524288))
				{
					this.page_ = (this.page_ + 1) % this.pagesNum_;
					if (this.page_ == 1)
					{
						this.scrollList_.ResetScroll();
					}
				}
				else
				{
					if (this.canvas_.CheckKeyRepeat(131072))
					{
						// Adding pagesNum_ before the modulus keeps the page non-negative: from
						// page 0 it gives (0 - 1 + 2) % 2 = 1.
						this.page_ = (this.page_ - 1 + this.pagesNum_) % this.pagesNum_;
						if (this.page_ == 1)
						{
							this.scrollList_.ResetScroll();
						}
					}
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					if (this.building_ != null)
					{
						int slotItemId = this.building_.equipmentSlots_[this.select_];
						// A slot value of -1 means the slot is empty, so the item picker opens. A
						// filled slot shows that item's stats and offers soft label 18 to remove
						// it.
						if (slotItemId == -1)
						{
							this.item_ = null;
							this.dialog_ = CreateItemBox(1);
							base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
							return base.Push(this.dialog_);
						}
						this.item_ = this.apdat_.itemData_[slotItemId];
						this.UpdateItemParamStrs(this.item_);
						base.SetSoftLabel(AppData.softLabels_[18], AppData.softLabels_[3], null, null);
					}
				}
				else
				{
					if (this.canvas_.CheckKeyPulse(33554432) && this.building_ != null && this.building_.IsRent() && !this.building_.IsWanted() && !this.building_.IsConstructing())
					{
						java.util.Vector<int> traderIds = this.apdat_.MakeAppliedTraderIds(this.building_);
						// With at most one applied trader, only event 128 fires. Otherwise 50 is
						// paid, and the callback starts the wanted trader, refreshes the static
						// render and closes the form.
						if (traderIds.Size() <= 1)
						{
							this.apdat_.ExecEvent(128, null, string.Empty, -1);
						}
						else
						{
							this.apdat_.PayCost(50, 0, delegate(bool paied)
							{
								this.building_.StartWantedTrader();
								this.apdat_.frmGame_.UpdateStaticRender();
								this.Pop();
							});
						}
					}
				}
				if (this.apdat_.IsPushSoftLabel(18))
				{
					// Removing an equipped item returns one unit to its stock and refreshes the
					// parameter strings.
					int slotItemId = this.building_.equipmentSlots_[this.select_];
					if (slotItemId != -1)
					{
						this.building_.RemoveItem(this.select_);
						this.apdat_.itemData_[slotItemId].AddStock(1);
						this.UpdateBuildInfoEquipmentParamStrs();
						this.item_ = null;
					}
					base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
				}
			}
			if (this.apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}
	}
}
