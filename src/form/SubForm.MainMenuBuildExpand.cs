/*
 * Runs the in-game main menu, the build list, the station expansion chooser and the add-floor
 * setup, all as modes of one SubForm type. Each mode has an Update method called once per frame
 * that reads key pulses, touches and soft labels. It answers by pushing a child form or dialog,
 * popping itself, or returning true to stay open. Dialog answers come back a frame later: the
 * dialog is kept in dialog_, and the next Update takes it, clears the field and branches on
 * dialogId_ and result_. The fields select_, select2_, bool1_, value1_ and value2_ are shared by
 * every mode, and what they mean depends on the form type.
 */
namespace form
{
	using ext.util;
	using kairo.common;
	using kairo.common.cfg;
	using kairo.unity.form;
	using kairo.unity.native;
	using kairo.unity.net;
	using kairo.unity.ui;
	using kairo.unity.util;
	using main;
	using surface;
	using java.lang;
	using java.util;
	using System.Linq;
	using system;
	using system.billing;
	using system.billing.ui;
	using system.form;
	using system.install;
	using lobi;
	using System;
	using UnityEngine;

	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Per-frame handler for the main menu. It returns the result of Push, Pop or a
		/// form-manager call when it opens or leaves a screen, and true otherwise. Dialog results
		/// are handled first, then a pending billing apply, then input.
		/// </summary>
		private bool UpdateMainMenu()
		{

			// Advances the animations of the markers DrawMainMenu draws on buttons (seb 65 for new
			// items, seb 107 for sale items), so they move even when nothing else changes.
			this.apdat_.resCom_.seb[65].Frame();
			this.apdat_.resCom_.seb[107].Frame();
			if (this.dialog_ != null)
			{
				// The field is cleared before branching so each dialog result is handled exactly
				// once; a branch that opens a follow-up dialog stores it back in dialog_.
				SubForm dialog = this.dialog_;
				this.dialog_ = null;
				if (dialog.dialogId_ == DLGID_PURCHASE_HIGHSPEED_MODE)
				{
					if (dialog.result_ == 0)
					{
						// Result 0 opens a second confirmation that shows the rental price. Its
						// own result is handled under DLGID_HIGHSPEED_MODE_RENTAL on a later
						// frame.
						this.dialog_ = MakeDialog(1, "ゲームを再起動するまで\n高速モードをレンタルします。\n※ｹﾞｰﾑ中断で効果が切れます。", MyFormBase.LT("[c<0>]レンタル", this.apdat_.GetHighspeedModeRentalPrice()), 0, "確認", null);
						this.dialog_.dialogId_ = DLGID_HIGHSPEED_MODE_RENTAL;
						this.dialog_.fontSize_ = 10;
						return base.Push(this.dialog_);
					}
					if (dialog.result_ == 1)
					{
						MyFormBase target = null;
						// With APPLI_TYPE 2 a billing form for item 1 is pushed, and bool1_ is set
						// so that the next call runs the billing apply task below.
						if (Config.APPLI_TYPE == 2)
						{
							MyBilling myBilling = MyBilling.GetInstance();
							target = new BillingForm(3)
							{
								item_ = myBilling.GetItem(1)
							};
							this.bool1_ = true;
						}
						// With APPLI_TYPE 3 a yes/no purchase dialog is pushed instead, and its
						// answer is handled under DLGID_IOS_HIGHSPEED_MODE_BUY.
						if (Config.APPLI_TYPE == 3)
						{
							this.dialog_ = MakeDialog("高速モードを購入しますか?", ButtonHaiIIe, 0, "メッセージ");
							this.dialog_.dialogId_ = DLGID_IOS_HIGHSPEED_MODE_BUY;
							target = this.dialog_;
						}
						// If APPLI_TYPE is neither 2 nor 3, nothing is pushed and the menu simply
						// stays open.
						if (target != null)
						{
							return base.Push(target, delegate(int result)
							{
							});
						}
						return true;
					}
				}
				else
				{
					if (dialog.dialogId_ == DLGID_HIGHSPEED_MODE_RENTAL)
					{
						if (dialog.result_ == 0)
						{
							// PayCost is handed a callback that runs RentHighspeedMode. The menu
							// returns at once and does not wait for the payment.
							this.apdat_.PayCost(this.apdat_.GetHighspeedModeRentalPrice(), 2, delegate(bool paid)
							{
								this.apdat_.RentHighspeedMode();
							});
							return true;
						}
					}
					else
					{
						if (dialog.dialogId_ == DLGID_IOS_HIGHSPEED_MODE_BUY)
						{
							if (dialog.result_ == 1)
							{
								// Charges a fixed cost of 500. The callback clears system save
								// slot 39, runs event 121 and saves.
								this.apdat_.PayCost(500, 2, delegate(bool paid)
								{
									this.apdat_.sysSave_.ints[39] = 0;
									this.apdat_.ExecEvent(121, null, string.Empty);
									this.apdat_.OnSaveGame(true);
								});
								return true;
							}
						}
						else
						{
							// Exit is confirmed only on result 1. The game is saved before every
							// form is removed.
							if (dialog.dialogId_ == DLGID_EXIT && dialog.result_ == 1)
							{
								this.apdat_.OnSaveGame(true);
								return this.formMan_.RemoveAllForms();
							}
						}
					}
				}
			}
			// Set in the APPLI_TYPE 2 billing branch. The flag is cleared first so the apply task
			// runs only on the frame after the billing form is pushed.
			if (this.bool1_)
			{
				this.bool1_ = false;
				try
				{
					BillingManager billingMan = BillingManager.GetInstance();
					billingMan.UpdateApplyTask(true);
				}
				catch (System.Exception exception)
				{
					Log.Info(exception);
				}
				finally
				{
					// The finally block always sets ConnectForm.close_ and clears th_, even when
					// UpdateApplyTask throws. The exception is only logged.
					ConnectForm.close_ = true;
					this.th_ = null;
				}
				try
				{
					JThread.Sleep(20L);
				}
				catch (System.Exception)
				{
				}
				if (this.th_ != null)
				{
					base.Push(new ConnectForm());
				}
				return true;
			}
			int result2 = this.scrollList_.Update(true);
			// The confirm key acts on the sub-menu button picked in the scroll list. select2_
			// indexes subMenus_, the button list of the current tab.
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				int subMenu = this.subMenus_[this.select2_];
				// A locked sub-menu does not open. Event 13 runs instead.
				if (!this.apdat_.IsMenuOpen(subMenu))
				{
					this.apdat_.ExecEvent(13, null, string.Empty);
				}
				else
				{
					// Sub-menus 13 and 14 keep their new marker here. Their branches below clear
					// it only when the KairoClub package is installed.
					if (subMenu != 13 && subMenu != 14)
					{
						this.apdat_.DeleteSubMenuNew(subMenu);
					}
					// select_ is the main tab index. Each tab tests only its own sub-menu ids, so
					// an id that does not match leaves the menu open.
					if (this.select_ == 0)
					{
						if (subMenu == 4)
						{
							// This menu pops itself before pushing the build form, so the build
							// form replaces it instead of stacking above it.
							this.Pop();
							return base.Push(new SubForm(TYPE_BUILD));
						}
						if (subMenu == 5)
						{
							// With no expandable area, event 82 runs and the menu stays. Otherwise
							// the game enters expand mode 0, shows the place-selection popup and
							// closes the menu.
							if (this.apdat_.map_.GetExpandableAreaNum() == 0)
							{
								this.apdat_.ExecEvent(82, null, string.Empty);
							}
							else
							{
								this.apdat_.ExecEvent(40, null, string.Empty);
								this.apdat_.frmGame_.ExpandMode(0);
								game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, "場所を選んでください", true, string.Empty, new object[0]);
								return this.Pop();
							}
						}
						else
						{
							if (subMenu == 6)
							{
								// Adding an area aims at the youngest addable area. Its floor is
								// made visible first, then the camera moves to the area center,
								// and event 42 and the popup run only when that move ends.
								game.Area youngestAddableArea = this.apdat_.map_.GetYoungestAddableArea();
								if (youngestAddableArea == null)
								{
									this.apdat_.ExecEvent(83, null, string.Empty);
								}
								else
								{
									this.Pop();
									this.apdat_.frmGame_.ExpandMode(1);
									if (!this.apdat_.frmGame_.IsVisible(youngestAddableArea.floor_))
									{
										this.apdat_.frmGame_.ChangeFloorVisible(youngestAddableArea.floor_, true);
									}
									int[] areaCenter = this.apdat_.map_.GetAreaCenter(youngestAddableArea.floor_, youngestAddableArea.rect_);
									this.apdat_.Push(MyFormBase.CreateCameraMove(areaCenter, delegate
									{
										this.apdat_.ExecEvent(42, null, string.Empty);
										game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, "場所を選んでください", true, string.Empty, new object[0]);
									}));
								}
							}
						}
					}
					else
					{
						if (this.select_ == 1)
						{
							if (subMenu == 7)
							{
								return base.Push(new SubForm(TYPE_RESEARCH));
							}
							if (subMenu == 8)
							{
								return base.Push(new SubForm(23));
							}
							if (subMenu == 9)
							{
								return base.Push(SubForm.CreateRouteSelect(null));
							}
							if (subMenu == 10)
							{
								return base.Push(new SubForm(TYPE_TARGET_CUSTOMER_SELECT));
							}
						}
						else
						{
							if (this.select_ == 2)
							{
								if (subMenu == 11)
								{
									return base.Push(SubForm.CreateItemBox(0));
								}
								if (subMenu == 12)
								{
									return base.Push(new SubForm(TYPE_SHOP_SELECT));
								}
								if (subMenu == 13)
								{
									this.apdat_.ExecEvent(68, null, string.Empty);
									if (BririlinPlugin.IsInstalledApplication(kairo.unity.system.KairoClub.PACKAGE_NAME))
									{
										this.apdat_.DeleteSubMenuNew(subMenu);
									}
									return base.Push(new system.form.InstallForm(0));
								}
								if (subMenu == 14)
								{
									this.apdat_.ExecEvent(69, null, string.Empty);
									if (BririlinPlugin.IsInstalledApplication(kairo.unity.system.KairoClub.PACKAGE_NAME))
									{
										this.apdat_.DeleteSubMenuNew(subMenu);
									}
									return base.Push(SubForm.CreateLobi(0, MyLobi.CHAT_NUMBER_GENERAL));
								}
								if (subMenu == 21)
								{
									// Writing 1 to system save slot 28 removes the badge that
									// DrawMainMenu shows on this button while the slot is 0.
									this.apdat_.sysSave_.ints[28] = 1;
									return base.Push(new SubForm(TYPE_HIGHSCORE));
								}
							}
							else
							{
								if (this.select_ == 3)
								{
									if (subMenu == 15)
									{
										return base.Push(new SubForm(20));
									}
									if (subMenu == 16)
									{
										return base.Push(new SubForm(40));
									}
									if (subMenu == 25)
									{
										return base.Push(new SubForm(TYPE_FACILITY_LIST));
									}
									if (subMenu == 17)
									{
										return base.Push(new SubForm(TYPE_BALANCE_REPORT));
									}
									if (subMenu == 18)
									{
										return base.Push(new SubForm(6));
									}
									if (subMenu == 19)
									{
										return base.Push(new SubForm(4));
									}
									if (subMenu == 20)
									{
										return base.Push(new SubForm(5));
									}
									if (subMenu == 22)
									{
										// Saves and sets reservedAllInit_ before switching the
										// current form to the title form.
										this.apdat_.OnSaveGame(true);
										this.apdat_.reservedAllInit_ = true;
										return this.formMan_.ChangeCurrentForm(this.apdat_.frmTitle_);
									}
									if (subMenu == 23)
									{
										// Only the dialog is pushed here. The exit itself happens
										// when the dialog result is handled at the top of a later
										// call.
										this.dialog_ = MakeDialog("ゲームを終了します", ButtonHaiIIe, 0, "メッセージ");
										this.dialog_.dialogId_ = DLGID_EXIT;
										return base.Push(this.dialog_);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// A second key starts or resumes a mission, gated by menu 24 being open. A
				// suspended mission is resumed; otherwise event 100 runs and a new mission starts.
				if (this.canvas_.CheckKeyPulse(33554432))
				{
					if (!this.apdat_.IsMenuOpen(24))
					{
						this.apdat_.ExecEvent(13, null, string.Empty);
					}
					else
					{
						game.MissionManager missionMan = game.MissionManager.GetInstance();
						if (missionMan.IsSuspended())
						{
							missionMan.ResumeMission();
						}
						else
						{
							this.apdat_.ExecEvent(100, null, string.Empty);
							missionMan.StartMission();
						}
					}
				}
				else
				{
					if (this.canvas_.CheckKeyRepeat(524288))
					{
						// Moves to the next tab and wraps around: with 4 tabs, select_ 3 becomes
						// 0. AddSubMenu reloads the button list for the new tab, and the soft
						// labels are refreshed.
						this.select_ = (this.select_ + 1) % this.menus_.Length;
						this.AddSubMenu(SubForm.SUB_MENU[this.select_], true);
						this.UpdateSoftLabel();
					}
					else
					{
						if (this.canvas_.CheckKeyRepeat(131072))
						{
							// Adding menus_.Length before taking the modulo keeps the result
							// non-negative: with 4 tabs, select_ 0 becomes (0 - 1 + 4) % 4 = 3.
							this.select_ = (this.select_ - 1 + this.menus_.Length) % this.menus_.Length;
							this.AddSubMenu(SubForm.SUB_MENU[this.select_], true);
							this.UpdateSoftLabel();
						}
						else
						{
							// Soft label 3 closes the menu, soft label 7 pushes form type 6, and
							// soft label 11 opens the site URL in a browser.
							if (this.apdat_.IsPushSoftLabel(3))
							{
								return this.Pop();
							}
							if (this.apdat_.IsPushSoftLabel(7))
							{
								return base.Push(new SubForm(6));
							}
							if (this.apdat_.IsPushSoftLabel(11))
							{
								kairo.unity.ui.Canvas.OpenBrowser(Config.URL_SITE);
							}
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Sets the soft labels for the main menu only. The tab whose MAIN_MENU entry is 3 shows
		/// label 11 on the left and every other tab shows label 7; the right side is always label
		/// 3. These match the label numbers UpdateMainMenu checks.
		/// </summary>
		private void UpdateSoftLabel()
		{
			if (this.type_ == TYPE_MENU)
			{
				if (SubForm.MAIN_MENU[this.select_] == 3)
				{
					base.SetSoftLabel(AppData.softLabels_[11], AppData.softLabels_[3], null, null);
					return;
				}
				base.SetSoftLabel(AppData.softLabels_[7], AppData.softLabels_[3], null, null);
			}
		}
		/// <summary>
		/// Draws the main menu: the tab column on the left, then the scrollable sub-menu buttons
		/// with their badges and markers, then the tutorial arrows, the under box and the game
		/// speed button.
		/// </summary>
		private void DrawMainMenu(kairo.unity.ui.Graphics g)
		{
			this.apdat_.DrawMailIcon(g, true);

			// The origin is centered vertically on the game height. If the resulting top is under
			// 35, it is forced to 35 so the menu does not ride up into the top area.
			int[] offsetPos = main.AppData.SetOffsetPos(g, 0, 264, 0, this.view_.GetGameHeight(), ext.util.Lib.ANCHOR_HEIGHT_CENTER);
			if (offsetPos[1] < 35)
			{
				g.SetOrigin(offsetPos[0], 35);
			}
			// Entries 4 and 5 of each sprite record are used as width and height. They size the
			// background, tab, icon and button.
			int[] sprite = this.apdat_.resCom_.seb[14].GetSprite(0, 0);
			int menuBgWidth = sprite[4];
			sprite = this.apdat_.resCom_.seb[15].GetSprite(0, 0);
			int tabW = sprite[4];
			int tabH = sprite[5];
			sprite = this.apdat_.resCom_.seb[13].GetSprite(0, 0);
			int iconW = sprite[4];
			int iconH = sprite[5];
			sprite = this.apdat_.resCom_.seb[12].GetSprite(0, 0);
			int buttonW = sprite[4];
			int buttonH = sprite[5];
			this.apdat_.resCom_.DrawSeb(g, 0f, 0f, 14);
			this.apdat_.resCom_.DrawSeb(g, menuBgWidth - 1, 0f, 11);
			// Tabs are stacked 48 pixels apart: tab 2 sits at y = 96, and the selection highlight
			// (seb 15) is drawn at select_ * 48.
			int tabPitch = 48;
			this.apdat_.resCom_.DrawSeb(g, 0f, this.select_ * tabPitch, 15);
			game.TutorialManager tutorial = game.TutorialManager.GetInstance();
			for (int i = 0; i < this.menus_.Length; i++)
			{
				int tabX = 0;
				int tabY = i * tabPitch;
				int menu = this.menus_[i];
				if (i == this.select_)
				{
					g.SetColor(main.AppData.DEF_COLOR_BLACK);
					// The selected tab draws plain black text at x + 33. The others draw white
					// bold text with a grey outline at x + 30.
					g.DrawString(MyFormBase.LF(", +10, , 2"), SubForm.MENU_STR[menu], tabX + 33, tabY + 21f);
				}
				else
				{
					g.SetColor(main.AppData.DEF_COLOR_WHITE);
					g.DrawStringBold(MyFormBase.LF(", +10, , 2"), SubForm.MENU_STR[menu], tabX + 30f, tabY + 21f, ext.util.Lib.GetColorOfRGB(70, 70, 70));
				}
				this.apdat_.DrawSebScale(g, tabX, tabY + 12, this.apdat_.resCom_.seb[13], i, iconW / 2, iconH / 2);
				int subMenuNewNum = this.apdat_.GetSubMenuNewNum(i);
				// The number circle shows GetSubMenuNewNum for this tab, and seb 65 marks the tab
				// when IsMainMenuNew is true.
				if (subMenuNewNum > 0)
				{
					this.apdat_.DrawNumberCircle(g, tabX + 1, tabY + 8, subMenuNewNum);
				}
				if (this.apdat_.IsMainMenuNew(i))
				{
					this.apdat_.resCom_.DrawSeb(g, tabX + 1, tabY + 36, 65);
				}
				// Each tab registers a touch area whose code is 131072 combined with the tab index
				// i.
				surface.GameView.AddTouch(g, 3, tabX, tabY, tabW, tabH, 131072 | i, kairo.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
			}
			int listX = menuBgWidth + 9;
			int listY = 9;
			int elementHeight = this.scrollList_.GetElementHeight();
			int listWidth = buttonW;
			this.scrollList_.DrawScrollBar(g, listX + listWidth + 2, listY);
			this.scrollList_.AddAreaTouch(g, listX, listY, listWidth);
			this.scrollList_.ClipRect(g, listX, listY, listWidth);
			int scroll = this.scrollList_.GetScroll();
			int width = this.scrollList_.GetWidth();
			int areaHeight = this.scrollList_.GetAreaHeight();
			for (int j = 0; j < this.subMenus_.Length; j++)
			{
				int buttonX = listX;
				// Buttons go in rows of width elements, so j / width is the row. For example, with
				// width 1, an element height of 40 and a scroll of -50, button 3 lands at 9 + 120
				// - 50 = 79.
				int buttonY = listY + elementHeight * (j / width) + scroll;
				// Buttons lying wholly above or below the list area are skipped, so neither
				// drawing nor touch registration happens for them.
				if (buttonY + elementHeight >= listY)
				{
					if (buttonY <= listY + areaHeight)
					{
						int subMenu = this.subMenus_[j];
						this.apdat_.resCom_.DrawSeb(g, buttonX, buttonY, 12);
						// A locked sub-menu is drawn darkened with "? ? ? ?" and gets no badge or
						// marker.
						if (!this.apdat_.IsMenuOpen(subMenu))
						{
							ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, buttonX, buttonY, buttonW, buttonH);
							g.SetColor(201, 218, 255);
							g.DrawString("? ? ? ?", buttonX + buttonW / 2, buttonY + buttonH / 2, 34);
						}
						else
						{
							g.SetColor(54, 54, 54);
							if (subMenu == 5 || subMenu == 6)
							{
								g.DrawString(SubForm.MENU_STR[subMenu], buttonX + ((!MyFormBase.Jp()) ? 3 : 20), buttonY + buttonH / 2, 32);
								int cost;
								if (subMenu == 5)
								{
									cost = this.apdat_.map_.GetExpandCost();
								}
								else
								{
									cost = this.apdat_.map_.GetAddAreaCost();
								}
								// The cost text is drawn right-aligned. DrawNumImage returns its
								// width, which is used to put the money icon just to its left.
								int costWidth = this.apdat_.DrawNumImage(g, MyFormBase.YEN("万", cost) + "～", 26, buttonX + buttonW - ((!MyFormBase.Jp()) ? 4 : 6), buttonY + buttonH / 2, 36, false, 100);
								this.apdat_.resCom_.DrawSebAnchor(g, buttonX + buttonW - costWidth - ((!MyFormBase.Jp()) ? 6 : 8), buttonY + buttonH / 2, 34, 36);
								// Expand (5) and add area (6) are darkened over a 152 x 36 area
								// when no expandable or addable area remains. They stay drawn as
								// open, so their cost still shows.
								if (subMenu == 5 && this.apdat_.map_.GetExpandableAreaNum() == 0)
								{
									ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, buttonX, buttonY, 152, 36);
								}
								else
								{
									if (subMenu == 6 && this.apdat_.map_.GetAddableAreaNum() == 0)
									{
										ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, buttonX, buttonY, 152, 36);
									}
								}
							}
							else
							{
								if (subMenu == 7)
								{
									if (MyFormBase.Jp())
									{
										g.DrawString(SubForm.MENU_STR[subMenu], buttonX + 5, buttonY + buttonH / 2, 32);
									}
									else
									{
										this.apdat_.resCom_.DrawSebAnchor(g, buttonX + 1, buttonY + buttonH / 2, 149, 32);
									}
									// The research button also shows a small researcher list, with
									// a text or image label depending on Jp().
									this.DrawMiniResearcherList(g, buttonX + ((!MyFormBase.Jp()) ? 34 : 32), buttonY + 3);
								}
								else
								{
									g.DrawString(SubForm.MENU_STR[subMenu], buttonX + buttonW / 2, buttonY + buttonH / 2, 34);
								}
							}
							// The badge count depends on the button. Item box counts category-0
							// items with a nonzero type, state 1 and stock. Staff counts new
							// type-1 characters with state 1. Cars counts new car models with
							// state 1.
							int badgeNum = 0;
							if (subMenu == 11)
							{
								foreach (data.ItemData itemData in this.apdat_.itemData_)
								{
									if (itemData.category_ == 0 && itemData.type_ != 0 && itemData.state_ == 1)
									{
										if (itemData.GetStock() > 0)
										{
											badgeNum++;
										}
									}
								}
							}
							else
							{
								if (subMenu == 13)
								{
									system.install.MyInstall install = system.install.MyInstall.GetInstance();
									long lastReceivedTimeMillis_ = install.lastReceivedTimeMillis_;
									int realDay = this.apdat_.GetRealDay(lastReceivedTimeMillis_);
									int realDay2 = this.apdat_.GetRealDay();
									// The install button gets a badge when nothing has been
									// received yet (time 0) or the last receipt fell on a
									// different real day from today.
									if (lastReceivedTimeMillis_ == 0L || realDay2 != realDay)
									{
										badgeNum = 1;
									}
								}
								else
								{
									if (subMenu == 21)
									{
										if (this.apdat_.sysSave_.ints[28] == 0)
										{
											badgeNum = 1;
										}
									}
									else
									{
										if (subMenu == 15)
										{
											foreach (data.Character character in this.apdat_.characters_)
											{
												if (character.state_ == 1 && character.type_ == 1 && character.new_)
												{
													badgeNum++;
												}
											}
										}
										else
										{
											if (subMenu == 16)
											{
												foreach (data.CarModel carModel in this.apdat_.carModels_)
												{
													if (carModel.state_ == 1 && carModel.new_)
													{
														badgeNum++;
													}
												}
											}
										}
									}
								}
							}
							if (badgeNum > 0)
							{
								this.apdat_.DrawNumberCircle(g, buttonX + 123, buttonY + 6, badgeNum);
							}
							if (this.apdat_.IsSubMenuNew(subMenu))
							{
								this.apdat_.resCom_.DrawSeb(g, buttonX + 1, buttonY + 1, 65);
							}
							if (this.apdat_.IsSubMenuSale(subMenu))
							{
								this.apdat_.resCom_.DrawSeb(g, buttonX + 109, buttonY - 1, 107);
							}
							game.TutorialManager instance2 = game.TutorialManager.GetInstance();
							if (instance2.IsTutoring() && subMenu == instance2.GetTargetMenu())
							{
								// The tutorial arrow is offset by loopCounter_ / 10 % 2, which
								// alternates 0 and 1 every 10 frames to make it bob.
								this.apdat_.resCom_.DrawSeb(g, buttonX + 119 + this.loopCounter_ / 10 % 2, buttonY + 9, 139);
							}
						}
						this.scrollList_.AddElementTouch(g, buttonX, buttonY, buttonW, buttonH, listY, areaHeight, j, 1);
					}
				}
			}
			// The clip set by ClipRect is popped before the tutorial arrow is drawn, so the arrow
			// is not clipped to the list.
			this.scrollList_.PopClip(g);
			if (tutorial.IsTutoring())
			{
				int mainMenu = this.apdat_.GetMainMenu(tutorial.GetTargetMenu());
				// GetMainMenu gives the tab holding the tutorial target, or -1 if there is none.
				// The arrow is drawn on that tab only while it is not the selected one.
				if (mainMenu != -1)
				{
					int arrowX = 0;
					int arrowY = mainMenu * tabPitch;
					int targetMenu = this.menus_[mainMenu];
					if (mainMenu != this.select_ && targetMenu == mainMenu)
					{
						this.apdat_.resCom_.DrawSeb(g, arrowX + 57 + this.loopCounter_ / 10 % 2, arrowY + 18, 139);
					}
				}
			}
			this.DrawMainMenuUnderBox(g, 2, 209);
			this.apdat_.DrawGameSpeedButton(g);
		}
		/// <summary>
		/// Builds the chip lists for the four build tabs. Tab 0 starts with the destruct chip, plus
		/// the atrium chip when its state is 1. Every other chip model that is not state 0 and
		/// passes Check(2048) goes into the tab given by its category.
		/// </summary>
		private void InitBuild()
		{

			this.aryList_ = ext.util.Lib.CreateArray<Vector>(4, () => new Vector());
			((java.util.Vector<object>)this.aryList_[0]).Add(this.apdat_.destructChip_);
			if (this.apdat_.chipModels_[this.apdat_.atriumChip_].state_ == 1)
			{
				((java.util.Vector<object>)this.aryList_[0]).Add(this.apdat_.atriumChip_);
			}
			foreach (data.ChipModel cm in this.apdat_.chipModels_)
			{
				if (cm != null && cm.state_ != 0 && cm.Check(2048))
				{
					var category = cm.category_;
					if (category < 0 || category >= 4)
					{
						// A category outside 0–3 is logged and that chip is left out of every tab,
						// so the lists never get an out-of-range index.
						Log.Println("[SubForm.InitBuild] チップモデルのカテゴリが不正です。 id = " + cm.id_ + ", name = " + cm.name_);
					}
					else
					{
						((java.util.Vector<object>)this.aryList_[cm.category_]).Add(cm.id_);
					}
				}
			}
			// boolArray_ holds one flag per tab, true when the tab holds any chip whose model is
			// marked new.
			this.boolArray_ = this.aryList_.Select<Vector, bool>((Vector v) => v.Count<int>(delegate(int x)
			{
				return this.apdat_.chipModels_[x].new_;
			}) > 0).ToArray<bool>();
			var chipCount = ((java.util.Vector<object>)this.aryList_[this.select_]).Size();
			// The scroll list is sized to the chip count of the current tab and uses
			// DrawBuildListBoxRender to draw its elements.
			this.scrollList_ = new ScrollList(2, 4, chipCount, chipCount, 57, 1, 786432, 6, true).SetElementSize(BUILD_BUTTON_WIDTH, 57).SetListAreaHeightMax(186).SetTouchOptionFlag(17);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.DrawBuildListBoxRender);
			var noStock = true;
			// Checks every tab for any chip with build stock, stopping at the first one. Event 116
			// runs when no chip has stock, and event 35 otherwise.
			foreach (Vector vector in this.aryList_)
			{
				foreach (object obj in vector)
				{
					int chipId = (int)obj;
					if (this.apdat_.chipModels_[chipId].GetBuildStock() > 0)
					{
						noStock = false;
						break;
					}
				}
				if (!noStock)
				{
					break;
				}
			}
			if (noStock)
			{
				this.apdat_.ExecEvent(116, null, string.Empty);
				return;
			}
			this.apdat_.ExecEvent(35, null, string.Empty);
		}
		/// <summary>
		/// Per-frame handler for the build list. Confirming a chip hands control to the game form's
		/// build or destruct mode and closes the list.
		/// </summary>
		private bool UpdateBuild()
		{
			this.apdat_.resCom_.seb[107].Frame();
			this.apdat_.resCom_.seb[65].Frame();
			this.scrollList_.Update(true);
			if (this.canvas_.CheckKeyPulse(1048576) && !((java.util.Vector<object>)this.aryList_[this.select_]).IsEmpty())	// 「まだ発見されていません」のタブでは選べない
			{
				// select2_ indexes the current tab's list. Picking a chip clears its new flag,
				// which also clears the tab's new state in boolArray_ the next time InitBuild
				// runs.
				int chipId = (int)((java.util.Vector<object>)this.aryList_[this.select_]).ElementAt(this.select2_);
				data.ChipModel chipModel = this.apdat_.chipModels_[chipId];
				chipModel.new_ = false;
				if (chipId == this.apdat_.destructChip_)
				{
					this.apdat_.frmGame_.DestructMode();
				}
				else
				{
					this.apdat_.frmGame_.BuildMode(chipId);
					this.apdat_.frmGame_.ShowBuildingInfo();
					// After entering build mode, 1 x 1 chips run event 82 and 2 x 2 chips run
					// event 87. Other sizes run neither.
					if (chipModel.sizeWidth_ == 1 && chipModel.sizeHeight_ == 1)
					{
						this.apdat_.ExecEvent(82, null, string.Empty);
					}
					else
					{
						if (chipModel.sizeWidth_ == 2 && chipModel.sizeHeight_ == 2)
						{
							this.apdat_.ExecEvent(87, null, string.Empty);
						}
					}
				}
				if (chipId == 51)
				{
					this.apdat_.ExecEvent(6, null, string.Empty);
				}
				// The form is handed to PushTmpStack before Pop, and the chip's explain text is
				// shown as an assist popup.
				this.formMan_.PushTmpStack(this);
				game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, chipModel.explain_, false, string.Empty, new object[0]);
				return this.Pop();
			}
			if (this.apdat_.IsPushSoftLabel(19))
			{
				// Soft label 19 toggles bool1_.
				this.bool1_ = !this.bool1_;
			}
			else
			{
				if (this.apdat_.IsPushSoftLabel(3))
				{
					// Going back saves only while system save slot 36 is 0.
					if (this.apdat_.sysSave_.ints[36] == 0)
					{
						this.apdat_.OnSaveGame(true);
					}
					return this.Pop();
				}
			}
			return true;
		}
		private void DrawBuild(kairo.unity.ui.Graphics g)
		{
			this.DrawWindow(g, "建築", 0);
			if (this.apdat_.save_.ints[9] == 0)
			{
				// seb 107 is drawn at the header while save slot 9 is 0.
				this.DrawSeb(g, 4, 5, 3, 107);
			}
			this.DrawBuildTabs(g, 28, 28);
			// An empty tab shows a speech balloon instead of the list. UpdateBuild ignores confirm
			// on an empty tab for the same reason.
			if (((java.util.Vector<object>)this.aryList_[this.select_]).IsEmpty())
			{
				this.DrawAssistFukidashi(g, "まだ発見されていません…", 40, 113, 164, 24, 34, 0);
			}
			else
			{
				this.DrawScrollList(g, 12, 48);
			}
			if (this.apdat_.IsSeason(0))
			{
				this.DrawSaleBox(g, 7, 241);
			}
		}
		public static SubForm CreateExpand(game.MapChip mapchip)
		{
			// Uses the map chip's floor and expandable area id and never adds a floor.
			return SubForm.CreateExpand(mapchip.floor_, mapchip.expandableAreaId_, false);
		}
		/// <summary>
		/// Builds an expansion form (type 14). value1_ holds the area id, value2_ the floor, and
		/// bool1_ whether the floor itself must also be opened.
		/// </summary>
		public static SubForm CreateExpand(int floor, int expandAreaId, bool addFloor)
		{
			return new SubForm(14)
			{
				value1_ = expandAreaId,
				value2_ = floor,
				bool1_ = addFloor
			};
		}
		private void InitExpand()
		{
		}
		/// <summary>
		/// Per-frame handler for the expansion chooser. Option 0 starts platform placement; option
		/// 1 asks for confirmation and then pays for the area, plus the floor when bool1_ is set.
		/// </summary>
		private bool UpdateExpand()
		{
			if (this.dialog_ != null)
			{
				SubForm dialog = this.dialog_;
				this.dialog_ = null;
				// Only result 0 while option 1 is selected triggers payment. Any other answer just
				// falls through to normal input.
				if (dialog.result_ == 0 && this.select_ == 1)
				{
					game.Map map = this.apdat_.maps_[0];
					// The price adds the floor cost only when a floor must be opened. For example,
					// an area cost of 300 and a floor cost of 200 make 500. The dialog and
					// DrawExpand show the same sum.
					int cost = map.GetAddAreaCost();
					if (this.bool1_)
					{
						cost += map.GetAddFloorCost();
					}
					this.apdat_.PayCost(cost, 1, delegate(bool paid)
					{
						if (this.bool1_)
						{
							// The floor is opened before AddFloorArea runs, and the floor is then
							// made visible.
							this.apdat_.OpenFloor(this.value2_);
						}
						game.ConstructArea constructArea = map.AddFloorArea(this.value1_, this.value2_);
						this.apdat_.frmGame_.visibleFloor_[this.value2_] = true;
						this.apdat_.frmGame_.ChangeState(GameForm.STATE_MAIN);
						// Counts the expansion in save slot 24. When a floor was added, mails of
						// category 0 are removed.
						this.apdat_.save_.ints[24]++;
						if (this.bool1_)
						{
							game.MailManager.RemoveMailCategoryOf(0);
						}
						this.apdat_.PopAllSubForms();
						if (this.bool1_)
						{
							// After all sub forms are popped, a new floor gets a camera move to
							// the bottom-right anchored area center and then event 3. A plain area
							// addition runs event 104 instead.
							int[] areaCenter = map.GetAreaCenter(constructArea.floor_, constructArea.rect_.ToDownRightAnchor());
							this.apdat_.Push(MyFormBase.CreateCameraMove(areaCenter, delegate
							{
								this.apdat_.ExecEvent(3, null, string.Empty);
							}));
						}
						else
						{
							this.apdat_.ExecEvent(104, null, string.Empty);
						}
					});
					return true;
				}
			}
			// Frame counter for animations. The modulo wraps it back to 0 just below int.MaxValue.
			this.frame_ = (this.frame_ + 1) % 2147483647;
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				game.Map map = this.apdat_.maps_[0];
				if (this.select_ == 0)
				{
					// Platform placement needs at least one addable platform. Otherwise event 14
					// runs and the chooser stays open.
					if (map.GetAddablePlatformNum() <= 0)
					{
						this.apdat_.ExecEvent(14, null, string.Empty);
						return true;
					}
					// The game form enters platform mode with the area, floor and add-floor flag,
					// and every sub form is popped.
					this.apdat_.frmGame_.PlatformMode(this.value1_, this.value2_, this.bool1_);
					return this.apdat_.PopAllSubForms();
				}
				else
				{
					if (this.select_ == 1)
					{
						this.dialog_ = MakeDialog(MyFormBase.LT("フロアを追加します") + "\n" + MyFormBase.LT("費用") + " <pic=money>" + MyFormBase.YEN("万", map.GetAddAreaCost() + (this.bool1_ ? map.GetAddFloorCost() : 0)), "決定", 0, "確認");
						return base.Push(this.dialog_);
					}
				}
			}
			else
			{
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					// Only two choices exist, so both keys toggle select_ between 0 and 1 with
					// wraparound.
					this.select_ = (this.select_ + 1) % 2;
				}
				else
				{
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						this.select_ = (this.select_ - 1 + 2) % 2;
					}
					else
					{
						if (this.apdat_.IsPushSoftLabel(3))
						{
							// Going back restores the game form's main state before closing.
							this.apdat_.frmGame_.ChangeState(GameForm.STATE_MAIN);
							return this.Pop();
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Draws the expansion chooser: a guide balloon and character, two option boxes, the cost
		/// line, and the explanation for the selected option.
		/// </summary>
		private void DrawExpand(kairo.unity.ui.Graphics g)
		{
			this.DrawWindow(g, "駅の拡張", 0);
			int x = 6;
			int y = 33;
			ext.util.Lib.FillBox(g, x, y, 224, 52, new int[]
			{
				ext.util.Lib.GetColorOfRGB(174, 173, 172),
				ext.util.Lib.GetColorOfRGB(234, 234, 234)
			});
			this.apdat_.DrawFukidashi(g, "駅を拡張しましょう。\nどちらの拡張工事を行いますか？", ext.util.Lib.GetColorOfRGB(74, 74, 74), x + 2, y - 4, 220, 41, 203, 32, false, 0);
			this.apdat_.DrawChara(g, x + 212, y + 50, 39, this.frame_, 28, 100);
			game.Map map = this.apdat_.maps_[0];
			x = 14;
			y = 84;
			for (int i = 0; i < 2; i++)
			{
				// The boxes are 108 pixels apart: box 0 at x = 14 and box 1 at x = 122, each 100 x
				// 70.
				int boxX = x + 108 * i;
				int boxY = y;
			    ext.util.Lib.FillBox(g, boxX, boxY, 100, 70, new int[]
				{
					ext.util.Lib.GetColorOfRGB(241, 242, 242),
					ext.util.Lib.GetColorOfRGB(132, 132, 132)
				});
				this.apdat_.resCom2_.DrawSeb(g, boxX + 2, boxY + 2, 27, i);
				ext.util.Lib.FillBox(g, boxX + 1, boxY + 70 - 16 - 1, 80, 16, ext.util.Lib.GetColorOfRGB(50, 50, 50));
				g.SetColor(main.AppData.DEF_COLOR_WHITE);
				g.DrawString(SubForm.EXPAND_TYPE_NAMES[i], boxX + 50, boxY + 70 - 16 - 1 + 8, 34);
				if (i == this.select_)
				{
					this.apdat_.DrawCursorRect(g, boxX, boxY, 100, 70, this.frame_);
				}
				// The count circle shows addable platforms for box 0 and the size of
				// expandableAreas_ for box 1.
				int areaNum = map.expandableAreas_.Size();
				if (i == 0)
				{
					areaNum = map.GetAddablePlatformNum();
				}
				this.apdat_.DrawNumberCircle(g, boxX - 7, boxY - 7, areaNum);
				// Each box registers a touch code of 131072 combined with its index.
				surface.GameView.AddTouch(g, 3, boxX, boxY, 100, 70, 131072 | i);
			}
			x = 6;
			y = 163;
			ext.util.Lib.FillBox(g, x, y, 224, 71, new int[]
			{
				ext.util.Lib.GetColorOfRGB(174, 174, 174),
			    ext.util.Lib.GetColorOfRGB(231, 231, 231),
			    ext.util.Lib.GetColorOfRGB(255, 255, 255)
			});
			g.SetColor(30, 30, 30);
			g.DrawString(string.Concat(new string[]
			{
				MyFormBase.LT("費用"),
				": <pic=money>",
				MyFormBase.YEN("万", map.GetAddAreaCost() + (this.bool1_ ? map.GetAddFloorCost() : 0))
			}), x + 112, y + 11, 2);
			int textX = x + 3;
			int textY = y + 33;
			ext.util.Lib.DrawRepeatSeb(g, apdat_.resCom_.seb[30], textX, textY, 218, 35);
			g.SetColor(main.AppData.DEF_COLOR_WHITE);
			ext.util.Lib.DrawString2(g, SubForm.EXPAND_EXPLAINS[this.select_], textX, textY, 218, 35, 34, 4);
		}
		/// <summary>
		/// Builds an add-floor form (type 15) and stores the mode, which InitAddFloor reads.
		/// </summary>
		public static SubForm CreateAddFloor(int mode)
		{
			return new SubForm(15)
			{
				mode_ = mode
			};
		}
		/// <summary>
		/// Prepares the add-floor form. It builds a label per possible floor, sets bool1_ when
		/// every existing floor is in state 2, and otherwise preselects a floor.
		/// </summary>
		private void InitAddFloor()
		{
			game.Map map = this.apdat_.map_;
			this.textAry_ = new string[map.GetFloorsMaxNum()];
			for (int i = 0; i < this.textAry_.Length; i++)
			{
				this.textAry_[i] = MyFormBase.MakeFloorStr(map, i, "B", "F");
			}
			this.bool1_ = true;
			foreach (game.Floor floor in map.floor_)
			{
				if (map.GetFloorState(floor.floorNo_) != 2)
				{
					this.bool1_ = false;
					break;
				}
			}
			if (!this.bool1_)
			{
				// Preselects the first floor in state 1 that has a state-2 neighbour above or
				// below. If none qualifies, select_ keeps its previous value.
				for (int j = 0; j < map.floor_.Length; j++)
				{
					if (map.GetFloorState(j) == 1)
					{
						if (this.apdat_.map_.GetFloorState(j + 1) == 2 || this.apdat_.map_.GetFloorState(j - 1) == 2)
						{
							this.select_ = j;
							break;
						}
					}
				}
			}
			// Only mode 0 runs event 44.
			if (this.mode_ == 0)
			{
				this.apdat_.ExecEvent(44, null, string.Empty);
				return;
			}
		}
	}
}
