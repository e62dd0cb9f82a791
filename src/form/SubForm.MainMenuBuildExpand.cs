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
		private bool UpdateMainMenu()
		{

			this.apdat_.resCom_.seb[65].Frame();
			this.apdat_.resCom_.seb[107].Frame();
			if (this.dialog_ != null)
			{
				SubForm subForm = this.dialog_;
				this.dialog_ = null;
				if (subForm.dialogId_ == DLGID_PURCHASE_HIGHSPEED_MODE)
				{
					if (subForm.result_ == 0)
					{
						this.dialog_ = MakeDialog(1, "ゲームを再起動するまで\n高速モードをレンタルします。\n※ｹﾞｰﾑ中断で効果が切れます。", MyFormBase.LT("[c<0>]レンタル", (long)this.apdat_.GetHighspeedModeRentalPrice()), 0, "確認", null);
						this.dialog_.dialogId_ = DLGID_HIGHSPEED_MODE_RENTAL;
						this.dialog_.fontSize_ = 10;
						return base.Push(this.dialog_);
					}
					if (subForm.result_ == 1)
					{
						MyFormBase target = null;
						if (Config.APPLI_TYPE == 2)
						{
							MyBilling instance = MyBilling.GetInstance();
							target = new BillingForm(3)
							{
								item_ = instance.GetItem(1)
							};
							this.bool1_ = true;
						}
						if (Config.APPLI_TYPE == 3)
						{
							this.dialog_ = MakeDialog("高速モードを購入しますか?", ButtonHaiIIe, 0, "メッセージ");
							this.dialog_.dialogId_ = DLGID_IOS_HIGHSPEED_MODE_BUY;
							target = this.dialog_;
						}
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
					if (subForm.dialogId_ == DLGID_HIGHSPEED_MODE_RENTAL)
					{
						if (subForm.result_ == 0)
						{
							this.apdat_.PayCost(this.apdat_.GetHighspeedModeRentalPrice(), 2, delegate(bool paid)
							{
								this.apdat_.RentHighspeedMode();
							});
							return true;
						}
					}
					else
					{
						if (subForm.dialogId_ == DLGID_IOS_HIGHSPEED_MODE_BUY)
						{
							if (subForm.result_ == 1)
							{
								this.apdat_.PayCost(500, 2, delegate(bool paid)
								{
									this.apdat_.sysSave_.ints[TYPE_CAMERA_MOVE] = 0;
									this.apdat_.ExecEvent(121, null, string.Empty);
									this.apdat_.OnSaveGame(true);
								});
								return true;
							}
						}
						else
						{
							if (subForm.dialogId_ == DLGID_EXIT && subForm.result_ == 1)
							{
								this.apdat_.OnSaveGame(true);
								return this.formMan_.RemoveAllForms();
							}
						}
					}
				}
			}
			if (this.bool1_)
			{
				this.bool1_ = false;
				try
				{
					BillingManager instance3 = BillingManager.GetInstance();
					instance3.UpdateApplyTask(true);
				}
				catch (System.Exception exception)
				{
					Log.Info(exception);
				}
				finally
				{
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
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				int num = this.subMenus_[this.select2_];
				if (!this.apdat_.IsMenuOpen(num))
				{
					this.apdat_.ExecEvent(13, null, string.Empty);
				}
				else
				{
					if (num != 13 && num != 14)
					{
						this.apdat_.DeleteSubMenuNew(num);
					}
					if (this.select_ == 0)
					{
						if (num == 4)
						{
							this.Pop();
							return base.Push(new SubForm(12));
						}
						if (num == 5)
						{
							if (this.apdat_.map_.GetExpandableAreaNum() == 0)
							{
								this.apdat_.ExecEvent(82, null, string.Empty);
							}
							else
							{
								this.apdat_.ExecEvent(40, null, string.Empty);
								this.apdat_.frmGame_.ExpandMode(0);
								game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, TYPE_RESEARCH, "場所を選んでください", true, string.Empty, new object[0]);
								return this.Pop();
							}
						}
						else
						{
							if (num == 6)
							{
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
										this.apdat_.ExecEvent(TYPE_MAP_LEVEL_UP, null, string.Empty);
										game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, TYPE_RESEARCH, "場所を選んでください", true, string.Empty, new object[0]);
									}));
								}
							}
						}
					}
					else
					{
						if (this.select_ == 1)
						{
							if (num == 7)
							{
								return base.Push(new SubForm(TYPE_RESEARCH));
							}
							if (num == 8)
							{
								return base.Push(new SubForm(23));
							}
							if (num == 9)
							{
								return base.Push(SubForm.CreateRouteSelect(null));
							}
							if (num == 10)
							{
								return base.Push(new SubForm(TYPE_TARGET_CUSTOMER_SELECT));
							}
						}
						else
						{
							if (this.select_ == 2)
							{
								if (num == 11)
								{
									return base.Push(SubForm.CreateItemBox(0));
								}
								if (num == 12)
								{
									return base.Push(new SubForm(TYPE_SHOP_SELECT));
								}
								if (num == 13)
								{
									this.apdat_.ExecEvent(TYPE_FACILITY_LIST, null, string.Empty);
									if (BririlinPlugin.IsInstalledApplication(kairo.unity.system.KairoClub.PACKAGE_NAME))
									{
										this.apdat_.DeleteSubMenuNew(num);
									}
									return base.Push(new system.form.InstallForm(0));
								}
								if (num == 14)
								{
									this.apdat_.ExecEvent(69, null, string.Empty);
									if (BririlinPlugin.IsInstalledApplication(kairo.unity.system.KairoClub.PACKAGE_NAME))
									{
										this.apdat_.DeleteSubMenuNew(num);
									}
									return base.Push(SubForm.CreateLobi(0, MyLobi.CHAT_NUMBER_GENERAL));
								}
								if (num == 21)
								{
									this.apdat_.sysSave_.ints[TYPE_RESEARCH] = 1;
									return base.Push(new SubForm(TYPE_HIGHSCORE));
								}
							}
							else
							{
								if (this.select_ == 3)
								{
									if (num == 15)
									{
										return base.Push(new SubForm(20));
									}
									if (num == 16)
									{
										return base.Push(new SubForm(40));
									}
									if (num == 25)
									{
										return base.Push(new SubForm(TYPE_FACILITY_LIST));
									}
									if (num == 17)
									{
										return base.Push(new SubForm(TYPE_BALANCE_REPORT));
									}
									if (num == 18)
									{
										return base.Push(new SubForm(6));
									}
									if (num == 19)
									{
										return base.Push(new SubForm(4));
									}
									if (num == 20)
									{
										return base.Push(new SubForm(5));
									}
									if (num == 22)
									{
										this.apdat_.OnSaveGame(true);
										this.apdat_.reservedAllInit_ = true;
										return this.formMan_.ChangeCurrentForm(this.apdat_.frmTitle_);
									}
									if (num == 23)
									{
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
				if (this.canvas_.CheckKeyPulse(33554432))
				{
					if (!this.apdat_.IsMenuOpen(24))
					{
						this.apdat_.ExecEvent(13, null, string.Empty);
					}
					else
					{
						game.MissionManager instance4 = game.MissionManager.GetInstance();
						if (instance4.IsSuspended())
						{
							instance4.ResumeMission();
						}
						else
						{
							this.apdat_.ExecEvent(SHOP_SELECT_MENU_SIZE, null, string.Empty);
							instance4.StartMission();
						}
					}
				}
				else
				{
					if (this.canvas_.CheckKeyRepeat(524288))
					{
						this.select_ = (this.select_ + 1) % this.menus_.Length;
						this.AddSubMenu(SubForm.SUB_MENU[this.select_], true);
						this.UpdateSoftLabel();
					}
					else
					{
						if (this.canvas_.CheckKeyRepeat(131072))
						{
							this.select_ = (this.select_ - 1 + this.menus_.Length) % this.menus_.Length;
							this.AddSubMenu(SubForm.SUB_MENU[this.select_], true);
							this.UpdateSoftLabel();
						}
						else
						{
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
		private void UpdateSoftLabel()
		{
			if (this.type_ == 2)
			{
				if (SubForm.MAIN_MENU[this.select_] == 3)
				{
					base.SetSoftLabel(AppData.softLabels_[11], AppData.softLabels_[3], null, null);
					return;
				}
				base.SetSoftLabel(AppData.softLabels_[7], AppData.softLabels_[3], null, null);
			}
		}
		private void DrawMainMenu(kairo.unity.ui.Graphics g)
		{
			this.apdat_.DrawMailIcon(g, true);

			int[] array = main.AppData.SetOffsetPos(g, 0, 264, 0, this.view_.GetGameHeight(), ext.util.Lib.ANCHOR_HEIGHT_CENTER);
			if (array[1] < TYPE_TRAIN_DEVELOP_CONFIRM)
			{
				g.SetOrigin(array[0], TYPE_TRAIN_DEVELOP_CONFIRM);
			}
			int[] sprite = this.apdat_.resCom_.seb[14].GetSprite(0, 0);
			int num = sprite[4];
			sprite = this.apdat_.resCom_.seb[15].GetSprite(0, 0);
			int num2 = sprite[4];
			int num3 = sprite[5];
			sprite = this.apdat_.resCom_.seb[13].GetSprite(0, 0);
			int num4 = sprite[4];
			int num5 = sprite[5];
			sprite = this.apdat_.resCom_.seb[12].GetSprite(0, 0);
			int num6 = sprite[4];
			int num7 = sprite[5];
			this.apdat_.resCom_.DrawSeb(g, 0f, 0f, 14);
			this.apdat_.resCom_.DrawSeb(g, (float)(num - 1), 0f, 11);
			int num8 = TYPE_ITEM_EQUIP;
			this.apdat_.resCom_.DrawSeb(g, 0f, (float)(this.select_ * num8), 15);
			game.TutorialManager instance = game.TutorialManager.GetInstance();
			for (int i = 0; i < this.menus_.Length; i++)
			{
				int num9 = 0;
				int num10 = i * num8;
				int num11 = this.menus_[i];
				if (i == this.select_)
				{
					g.SetColor(main.AppData.DEF_COLOR_BLACK);
					g.DrawString(MyFormBase.LF(", +10, , 2"), SubForm.MENU_STR[num11], (float)(num9 + TYPE_RESEARCHER_LEVEL_UP), num10 + 21f);
				}
				else
				{
					g.SetColor(main.AppData.DEF_COLOR_WHITE);
					g.DrawStringBold(MyFormBase.LF(", +10, , 2"), SubForm.MENU_STR[num11], num9 + 30f, num10 + 21f, ext.util.Lib.GetColorOfRGB(70, 70, 70));
				}
				this.apdat_.DrawSebScale(g, num9, num10 + 12, this.apdat_.resCom_.seb[13], i, num4 / 2, num5 / 2);
				int subMenuNewNum = this.apdat_.GetSubMenuNewNum(i);
				if (subMenuNewNum > 0)
				{
					this.apdat_.DrawNumberCircle(g, num9 + 1, num10 + 8, subMenuNewNum);
				}
				if (this.apdat_.IsMainMenuNew(i))
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(num9 + 1), (float)(num10 + TYPE_TOWN_DEVELOP), 65);
				}
				surface.GameView.AddTouch(g, 3, num9, num10, num2, num3, 131072 | i, kairo.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
			}
			int num14 = num + 9;
			int num15 = 9;
			int elementHeight = this.scrollList_.GetElementHeight();
			int num16 = num6;
			this.scrollList_.DrawScrollBar(g, num14 + num16 + 2, num15);
			this.scrollList_.AddAreaTouch(g, num14, num15, num16);
			this.scrollList_.ClipRect(g, num14, num15, num16);
			int scroll = this.scrollList_.GetScroll();
			int width = this.scrollList_.GetWidth();
			int areaHeight = this.scrollList_.GetAreaHeight();
			for (int j = 0; j < this.subMenus_.Length; j++)
			{
				int num17 = num14;
				int num18 = num15 + elementHeight * (j / width) + scroll;
				if (num18 + elementHeight >= num15)
				{
					if (num18 <= num15 + areaHeight)
					{
						int num19 = this.subMenus_[j];
						this.apdat_.resCom_.DrawSeb(g, (float)num17, (float)num18, 12);
						if (!this.apdat_.IsMenuOpen(num19))
						{
							ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, num17, num18, num6, num7);
							g.SetColor(201, 218, 255);
							g.DrawString("? ? ? ?", (float)(num17 + num6 / 2), (float)(num18 + num7 / 2), 34);
						}
						else
						{
							g.SetColor(TYPE_SHOP_SELECT, TYPE_SHOP_SELECT, TYPE_SHOP_SELECT);
							if (num19 == 5 || num19 == 6)
							{
								g.DrawString(SubForm.MENU_STR[num19], (float)(num17 + ((!MyFormBase.Jp()) ? 3 : 20)), (float)(num18 + num7 / 2), TYPE_MAIL);
								int cost2;
								if (num19 == 5)
								{
									cost2 = this.apdat_.map_.GetExpandCost();
								}
								else
								{
									cost2 = this.apdat_.map_.GetAddAreaCost();
								}
								int num20 = this.apdat_.DrawNumImage(g, MyFormBase.YEN("万", (long)cost2) + "～", 26, num17 + num6 - ((!MyFormBase.Jp()) ? 4 : 6), num18 + num7 / 2, TYPE_TOWN_DEVELOP, false, SHOP_SELECT_MENU_SIZE);
								this.apdat_.resCom_.DrawSebAnchor(g, (float)(num17 + num6 - num20 - ((!MyFormBase.Jp()) ? 6 : 8)), (float)(num18 + num7 / 2), 34, TYPE_TOWN_DEVELOP);
								if (num19 == 5 && this.apdat_.map_.GetExpandableAreaNum() == 0)
								{
									ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, num17, num18, 152, TYPE_TOWN_DEVELOP);
								}
								else
								{
									if (num19 == 6 && this.apdat_.map_.GetAddableAreaNum() == 0)
									{
										ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, num17, num18, 152, TYPE_TOWN_DEVELOP);
									}
								}
							}
							else
							{
								if (num19 == 7)
								{
									if (MyFormBase.Jp())
									{
										g.DrawString(SubForm.MENU_STR[num19], (float)(num17 + 5), (float)(num18 + num7 / 2), TYPE_MAIL);
									}
									else
									{
										this.apdat_.resCom_.DrawSebAnchor(g, (float)(num17 + 1), (float)(num18 + num7 / 2), 149, TYPE_MAIL);
									}
									this.DrawMiniResearcherList(g, num17 + ((!MyFormBase.Jp()) ? 34 : TYPE_MAIL), num18 + 3);
								}
								else
								{
									g.DrawString(SubForm.MENU_STR[num19], (float)(num17 + num6 / 2), (float)(num18 + num7 / 2), 34);
								}
							}
							int num21 = 0;
							if (num19 == 11)
							{
								foreach (data.ItemData itemData in this.apdat_.itemData_)
								{
									if (itemData.category_ == 0 && itemData.type_ != 0 && itemData.state_ == 1)
									{
										if (itemData.GetStock() > 0)
										{
											num21++;
										}
									}
								}
							}
							else
							{
								if (num19 == 13)
								{
									system.install.MyInstall install = system.install.MyInstall.GetInstance();
									long lastReceivedTimeMillis_ = install.lastReceivedTimeMillis_;
									int realDay = this.apdat_.GetRealDay(lastReceivedTimeMillis_);
									int realDay2 = this.apdat_.GetRealDay();
									if (lastReceivedTimeMillis_ == 0L || realDay2 != realDay)
									{
										num21 = 1;
									}
								}
								else
								{
									if (num19 == 21)
									{
										if (this.apdat_.sysSave_.ints[TYPE_RESEARCH] == 0)
										{
											num21 = 1;
										}
									}
									else
									{
										if (num19 == 15)
										{
											foreach (data.Character character in this.apdat_.characters_)
											{
												if (character.state_ == 1 && character.type_ == 1 && character.new_)
												{
													num21++;
												}
											}
										}
										else
										{
											if (num19 == 16)
											{
												foreach (data.CarModel carModel in this.apdat_.carModels_)
												{
													if (carModel.state_ == 1 && carModel.new_)
													{
														num21++;
													}
												}
											}
										}
									}
								}
							}
							if (num21 > 0)
							{
								this.apdat_.DrawNumberCircle(g, num17 + 123, num18 + 6, num21);
							}
							if (this.apdat_.IsSubMenuNew(num19))
							{
								this.apdat_.resCom_.DrawSeb(g, (float)(num17 + 1), (float)(num18 + 1), 65);
							}
							if (this.apdat_.IsSubMenuSale(num19))
							{
								this.apdat_.resCom_.DrawSeb(g, (float)(num17 + 109), (float)(num18 - 1), 107);
							}
							game.TutorialManager instance2 = game.TutorialManager.GetInstance();
							if (instance2.IsTutoring() && num19 == instance2.GetTargetMenu())
							{
								this.apdat_.resCom_.DrawSeb(g, (float)(num17 + 119 + this.loopCounter_ / 10 % 2), (float)(num18 + 9), 139);
							}
						}
						this.scrollList_.AddElementTouch(g, num17, num18, num6, num7, num15, areaHeight, j, 1);
					}
				}
			}
			this.scrollList_.PopClip(g);
			if (instance.IsTutoring())
			{
				int mainMenu = this.apdat_.GetMainMenu(instance.GetTargetMenu());
				if (mainMenu != -1)
				{
					int num22 = 0;
					int num23 = mainMenu * num8;
					int num24 = this.menus_[mainMenu];
					if (mainMenu != this.select_ && num24 == mainMenu)
					{
						this.apdat_.resCom_.DrawSeb(g, (float)(num22 + 57 + this.loopCounter_ / 10 % 2), (float)(num23 + 18), 139);
					}
				}
			}
			this.DrawMainMenuUnderBox(g, 2, 209);
			this.apdat_.DrawGameSpeedButton(g);
		}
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
					var i = cm.category_;
					if (i < 0 || i >= 4)
					{
						Log.Println("[SubForm.InitBuild] チップモデルのカテゴリが不正です。 id = " + cm.id_ + ", name = " + cm.name_);
					}
					else
					{
						((java.util.Vector<object>)this.aryList_[cm.category_]).Add(cm.id_);
					}
				}
			}
			this.boolArray_ = this.aryList_.Select<Vector, bool>((Vector v) => v.Count<int>(delegate(int x)
			{
				return this.apdat_.chipModels_[x].new_;
			}) > 0).ToArray<bool>();
			var j = ((java.util.Vector<object>)this.aryList_[this.select_]).Size();
			this.scrollList_ = new ScrollList(2, 4, j, j, 57, 1, 786432, 6, true).SetElementSize(BUILD_BUTTON_WIDTH, 57).SetListAreaHeightMax(186).SetTouchOptionFlag(17);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.DrawBuildListBoxRender);
			var flag = true;
			foreach (Vector vector in this.aryList_)
			{
				foreach (object obj in vector)
				{
					int num = (int)obj;
					if (this.apdat_.chipModels_[num].GetBuildStock() > 0)
					{
						flag = false;
						break;
					}
				}
				if (!flag)
				{
					break;
				}
			}
			if (flag)
			{
				this.apdat_.ExecEvent(116, null, string.Empty);
				return;
			}
			this.apdat_.ExecEvent(TYPE_TRAIN_DEVELOP_CONFIRM, null, string.Empty);
		}
		private bool UpdateBuild()
		{
			this.apdat_.resCom_.seb[107].Frame();
			this.apdat_.resCom_.seb[65].Frame();
			this.scrollList_.Update(true);
			if (this.canvas_.CheckKeyPulse(1048576) && !((java.util.Vector<object>)this.aryList_[this.select_]).IsEmpty())	// 「まだ発見されていません」のタブでは選べない
			{
				int num = (int)((java.util.Vector<object>)this.aryList_[this.select_]).ElementAt(this.select2_);
				data.ChipModel chipModel = this.apdat_.chipModels_[num];
				chipModel.new_ = false;
				if (num == this.apdat_.destructChip_)
				{
					this.apdat_.frmGame_.DestructMode();
				}
				else
				{
					this.apdat_.frmGame_.BuildMode(num);
					this.apdat_.frmGame_.ShowBuildingInfo();
					if (chipModel.sizeWidth_ == 1 && chipModel.sizeHeight_ == 1)
					{
						this.apdat_.ExecEvent(DLGID_IOS_HIGHSPEED_MODE_BUY, null, string.Empty);
					}
					else
					{
						if (chipModel.sizeWidth_ == 2 && chipModel.sizeHeight_ == 2)
						{
							this.apdat_.ExecEvent(DLGID_24H_AD, null, string.Empty);
						}
					}
				}
				if (num == TYPE_TRADER_SELECT)
				{
					this.apdat_.ExecEvent(6, null, string.Empty);
				}
				this.formMan_.PushTmpStack(this);
				game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, TYPE_RESEARCH, chipModel.explain_, false, string.Empty, new object[0]);
				return this.Pop();
			}
			if (this.apdat_.IsPushSoftLabel(19))
			{
				this.bool1_ = !this.bool1_;
			}
			else
			{
				if (this.apdat_.IsPushSoftLabel(3))
				{
					if (this.apdat_.sysSave_.ints[TYPE_TOWN_DEVELOP] == 0)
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
				this.DrawSeb(g, 4, 5, 3, 107);
			}
			this.DrawBuildTabs(g, TYPE_RESEARCH, TYPE_RESEARCH);
			if (((java.util.Vector<object>)this.aryList_[this.select_]).IsEmpty())
			{
				this.DrawAssistFukidashi(g, "まだ発見されていません…", 40, 113, 164, 24, 34, 0);
			}
			else
			{
				this.DrawScrollList(g, 12, TYPE_ITEM_EQUIP);
			}
			if (this.apdat_.IsSeason(0))
			{
				this.DrawSaleBox(g, 7, 241);
			}
		}
		public static SubForm CreateExpand(game.MapChip mapchip)
		{
			return SubForm.CreateExpand(mapchip.floor_, mapchip.expandableAreaId_, false);
		}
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
		private bool UpdateExpand()
		{
			if (this.dialog_ != null)
			{
				SubForm subForm = this.dialog_;
				this.dialog_ = null;
				if (subForm.result_ == 0 && this.select_ == 1)
				{
					game.Map map = this.apdat_.maps_[0];
					int num = map.GetAddAreaCost();
					if (this.bool1_)
					{
						num += map.GetAddFloorCost();
					}
					this.apdat_.PayCost(num, 1, delegate(bool paid)
					{
						if (this.bool1_)
						{
							this.apdat_.OpenFloor(this.value2_);
						}
						game.ConstructArea constructArea = map.AddFloorArea(this.value1_, this.value2_);
						this.apdat_.frmGame_.visibleFloor_[this.value2_] = true;
						this.apdat_.frmGame_.ChangeState(0);
						this.apdat_.save_.ints[24]++;
						if (this.bool1_)
						{
							game.MailManager.RemoveMailCategoryOf(0);
						}
						this.apdat_.PopAllSubForms();
						if (this.bool1_)
						{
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
			this.frame_ = (this.frame_ + 1) % 2147483647;
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				game.Map map = this.apdat_.maps_[0];
				if (this.select_ == 0)
				{
					if (map.GetAddablePlatformNum() <= 0)
					{
						this.apdat_.ExecEvent(14, null, string.Empty);
						return true;
					}
					this.apdat_.frmGame_.PlatformMode(this.value1_, this.value2_, this.bool1_);
					return this.apdat_.PopAllSubForms();
				}
				else
				{
					if (this.select_ == 1)
					{
						this.dialog_ = MakeDialog(MyFormBase.LT("フロアを追加します") + "\n" + MyFormBase.LT("費用") + " <pic=money>" + MyFormBase.YEN("万", (long)(map.GetAddAreaCost() + (this.bool1_ ? map.GetAddFloorCost() : 0))), "決定", 0, "確認");
						return base.Push(this.dialog_);
					}
				}
			}
			else
			{
				if (this.canvas_.CheckKeyRepeat(262144))
				{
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
							this.apdat_.frmGame_.ChangeState(0);
							return this.Pop();
						}
					}
				}
			}
			return true;
		}
		private void DrawExpand(kairo.unity.ui.Graphics g)
		{
			this.DrawWindow(g, "駅の拡張", 0);
			int num = 6;
			int num2 = TYPE_RESEARCHER_LEVEL_UP;
			ext.util.Lib.FillBox(g, num, num2, 224, TYPE_TRAIN_SET_APPLY, new int[]
			{
				ext.util.Lib.GetColorOfRGB(174, 173, 172),
				ext.util.Lib.GetColorOfRGB(234, 234, 234)
			});
			this.apdat_.DrawFukidashi(g, "駅を拡張しましょう。\nどちらの拡張工事を行いますか？", ext.util.Lib.GetColorOfRGB(DialogBoxHeight, DialogBoxHeight, DialogBoxHeight), num + 2, num2 - 4, 220, TYPE_BALANCE_REPORT, 203, TYPE_MAIL, false, 0);
			this.apdat_.DrawChara(g, num + 212, num2 + TYPE_MAP_LOAD, TYPE_CAMERA_MOVE, this.frame_, TYPE_RESEARCH, SHOP_SELECT_MENU_SIZE);
			game.Map map = this.apdat_.maps_[0];
			num = 14;
			num2 = DLGID_RENEW_PAY;
			for (int i = 0; i < 2; i++)
			{
				int num3 = num + 108 * i;
				int num4 = num2;
			    ext.util.Lib.FillBox(g, num3, num4, SHOP_SELECT_MENU_SIZE, 70, new int[]
				{
					ext.util.Lib.GetColorOfRGB(241, 242, 242),
					ext.util.Lib.GetColorOfRGB(132, 132, 132)
				});
				this.apdat_.resCom2_.DrawSeb(g, (float)(num3 + 2), (float)(num4 + 2), TYPE_ROUTE_SELECT, i);
				ext.util.Lib.FillBox(g, num3 + 1, num4 + 70 - 16 - 1, DLGID_EXIT, 16, ext.util.Lib.GetColorOfRGB(TYPE_MAP_LOAD, TYPE_MAP_LOAD, TYPE_MAP_LOAD));
				g.SetColor(main.AppData.DEF_COLOR_WHITE);
				g.DrawString(SubForm.EXPAND_TYPE_NAMES[i], num3 + TYPE_MAP_LOAD, num4 + 70 - 16 - 1 + 8, 34);
				if (i == this.select_)
				{
					this.apdat_.DrawCursorRect(g, num3, num4, SHOP_SELECT_MENU_SIZE, 70, this.frame_);
				}
				int num5 = map.expandableAreas_.Size();
				if (i == 0)
				{
					num5 = map.GetAddablePlatformNum();
				}
				this.apdat_.DrawNumberCircle(g, num3 - 7, num4 - 7, num5);
				surface.GameView.AddTouch(g, 3, num3, num4, SHOP_SELECT_MENU_SIZE, 70, 131072 | i);
			}
			num = 6;
			num2 = 163;
			ext.util.Lib.FillBox(g, num, num2, 224, 71, new int[]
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
				MyFormBase.YEN("万", (long)(map.GetAddAreaCost() + (this.bool1_ ? map.GetAddFloorCost() : 0)))
			}), num + 112, num2 + 11, 2);
			int num6 = num + 3;
			int num7 = num2 + TYPE_RESEARCHER_LEVEL_UP;
			ext.util.Lib.DrawRepeatSeb(g, apdat_.resCom_.seb[30], num6, num7, 218, TYPE_TRAIN_DEVELOP_CONFIRM);
			g.SetColor(main.AppData.DEF_COLOR_WHITE);
			ext.util.Lib.DrawString2(g, SubForm.EXPAND_EXPLAINS[this.select_], num6, num7, 218, TYPE_TRAIN_DEVELOP_CONFIRM, 34, 4);
		}
		public static SubForm CreateAddFloor(int mode)
		{
			return new SubForm(15)
			{
				mode_ = mode
			};
		}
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
			if (this.mode_ == 0)
			{
				this.apdat_.ExecEvent(44, null, string.Empty);
				return;
			}
		}
	}
}
