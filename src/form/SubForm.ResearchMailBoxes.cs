using data;
using ext.util;
using game;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using main;
using System;
using surface;
using UnityEngine;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		private void DrawResearchBox(kairo.unity.ui.Graphics g, int x, int y, int index)
		{
			int num = x + 2;
			int num2 = y + 2;
			ResearchManager instance = ResearchManager.GetInstance();
			Researcher researcher = instance.GetResearcher(index);
			int openSlotsNum = instance.GetOpenSlotsNum();
			g.PushFont(10);
			if (index == openSlotsNum)
			{
				Lib.FillBox(g, x, y, 222, TYPE_MAP_LOAD, new int[]
				{
					MyFormBase.Color(112, 112, ItemShopBoxWidth, 255),
					AppData.ColorGray
				});
				Lib.FillBox(g, num, num2, TYPE_ITEM_BUY, TYPE_ITEM_BUY, MyFormBase.Color(BUILD_BUTTON_WIDTH, BUILD_BUTTON_WIDTH, DLGID_HIGHSPEED_MODE_RENTAL, 255));
				this.apdat_.resCom_.DrawSebAnchor(g, (float)(num + 23), (float)(num2 + 23), TYPE_PAY_COST, 34);
				this.apdat_.resCom_.DrawSeb(g, (float)(x + 65), (float)(y + 17), TYPE_PLATFORM_SELECT);
				this.apdat_.DrawNumImage(g, (long)instance.GetOpenSlotCoinCost(), 26, x + 83, y + 20, 1, false, SHOP_SELECT_MENU_SIZE);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("研究員枠の追加", (float)(x + CoinShopBoxWidth), (float)(y + 25), TYPE_MAIL);
			}
			else if (index > openSlotsNum)
			{
				Lib.FillBox(g, x, y, 222, TYPE_MAP_LOAD, new int[]
				{
					MyFormBase.Color(112, 112, ItemShopBoxWidth, 255),
					AppData.ColorGray
				});
				Lib.FillBox(g, num, num2, TYPE_ITEM_BUY, TYPE_ITEM_BUY, MyFormBase.Color(BUILD_BUTTON_WIDTH, BUILD_BUTTON_WIDTH, DLGID_HIGHSPEED_MODE_RENTAL, 255));
				Lib.FillAlpha(g, Lib.BLACK, x, y, 222, TYPE_MAP_LOAD);
				this.apdat_.resCom_.DrawSebAnchor(g, (float)(num + 23), (float)(num2 + 23), TYPE_PAY_COST, 34);
			}
			else if (researcher == null)
			{
				Lib.FillBox(g, x, y, 222, TYPE_MAP_LOAD, new int[]
				{
					MyFormBase.Color(112, 112, ItemShopBoxWidth, 255),
					AppData.ColorGray
				});
				Lib.FillBox(g, num, num2, TYPE_ITEM_BUY, TYPE_ITEM_BUY, MyFormBase.Color(BUILD_BUTTON_WIDTH, BUILD_BUTTON_WIDTH, DLGID_HIGHSPEED_MODE_RENTAL, 255));
				g.SetColor(AppData.ColorWhite);
				g.DrawString("研究員を募集する", (float)(x + 111), (float)(y + 25), 34);
			}
			else
			{
				Character character = researcher.GetCharacter();
				if (character.newEmploy_)
				{
					Lib.FillBox(g, x, y, 222, TYPE_MAP_LOAD, new int[]
					{
						MyFormBase.Color(EventBgHeight, 154, 255, 255),
						AppData.ColorWhite,
						MyFormBase.Color(TYPE_ITEM_EQUIP, DLGID_TRAIN_SET_CONFIRM, 199, 255)
					});
					this.DrawStringBold(g, MyFormBase.LT("<0>さんを採用しました", researcher.GetCharacter().name_), x, y, 222, TYPE_MAP_LOAD, AppData.ColorBlack, 34, AppData.ColorWhite);
				}
				else
				{
					Lib.FillBox(g, x, y, 222, TYPE_MAP_LOAD, new int[]
					{
						MyFormBase.Color(224, 224, 212, 255),
						AppData.ColorWhite
					});
					Lib.FillBox(g, num, num2, TYPE_ITEM_BUY, TYPE_ITEM_BUY, MyFormBase.Color(204, 204, 176, 255));
					this.apdat_.DrawHuman(g, num + 22, num2 + 44, 1, this.loopCounter_, character, SHOP_SELECT_MENU_SIZE, -1);
					if (researcher.IsRunning())
					{
						this.apdat_.resCom_.DrawSeb(g, (float)(num + 2), (float)(num2 + 2), 83);
						if (MyFormBase.Jp())
						{
							this.apdat_.resCom_.DrawSeb(g, (float)num, (float)(num2 + TYPE_TOWN_DEVELOP), 84);
						}
						int num3 = AppData.ClampMin(researcher.GetRemainingTime() / TYPE_LOBI / TYPE_LOBI, 1);
						this.apdat_.DrawNumImage(g, (long)num3, 77, num + 44 - 4, num2 + TYPE_TOWN_DEVELOP_CONFIRM, 4, false, SHOP_SELECT_MENU_SIZE);
						this.apdat_.resCom_.DrawSebAnchor(g, (float)(num + 44), (float)(num2 + TYPE_TOWN_DEVELOP_CONFIRM), 77, TYPE_ROUTE_SELECT, 4);
					}
					int x2;
					string str;
					if (researcher.IsRunning())
					{
						x2 = 189;
						ResearchData research = researcher.GetResearch();
						str = MyFormBase.LT("現在 <0>を実施中", research.name_);
					}
					else
					{
						x2 = 119;
						str = "何をしましょう？";
					}
					this.apdat_.DrawFukidashi(g, str, AppData.ColorBlack, x + TYPE_ROUTE_SELECT, y + 2, x2, 25, 11, 34, true, 0);
					if (researcher.IsDelay() && this.loopCounter_ / 20 % 2 == 0)
					{
						g.SetColor(AppData.ColorRed);
						g.DrawStringBold("遅延中…", (float)(x + 211), (float)(y + 8), AppData.ColorWhite, 4);
					}
					if (!researcher.IsRunning())
					{
						Lib.FillBox(g, x + 159, y + 4, TYPE_TOWN_DEVELOP_COMPLETE, 16, new int[]
						{
							MyFormBase.Color(236, 240, 227, 255),
							MyFormBase.Color(212, 218, 201, 255)
						});
						g.SetColor(AppData.ColorBlack);
						g.DrawString("指示を出す", (float)(x + 159 + 30), (float)(y + 4 + 8), 34);
					}
					g.SetColor(AppData.ColorLightGray);
					if (this.loopCounter_ / 40 % 2 == 0)
					{
						g.DrawString(MyFormBase.LT("得意:<0>", character.GetSkill().name_), (float)(x + TYPE_TRADER_SELECT), (float)(y + 34));
						bool flag = researcher.IsLevelMax();
						string str2 = flag ? "MAX" : ("" + researcher.GetLevel());
						g.DrawString("Lv", (float)(x + 216 - Lib.StringWidth(g, str2) - 1), (float)(y + 34), 4);
						g.SetColor(flag ? AppData.ColorRed : AppData.ColorLightGray);
						g.DrawString(str2, (float)(x + 216), (float)(y + 34), 4);
					}
					else
					{
						g.DrawString(character.name_, (float)(x + TYPE_TRADER_SELECT), (float)(y + 34));
						g.DrawString("月給", (float)(x + (MyFormBase.Jp() ? 172 : 157)), (float)(y + 34));
						g.DrawString("<pic=money>" + MyFormBase.YEN("万", (long)researcher.GetSalary()), (float)(x + 216), (float)(y + 34), 4);
					}
				}
			}
			g.PopFont();
		}

		private void DrawTotalSalary(kairo.unity.ui.Graphics g, int x, int y)
		{
			int totalSalary = ResearchManager.GetInstance().TotalSalary();
			Lib.FillBox(g, x, y, 224, 18, new int[]
			{
				MyFormBase.Color(TYPE_BACKGROUND_LOAD, ItemShopBoxWidth, 125, 255),
				AppData.ColorWhite,
				MyFormBase.Color(112, 151, 163, 255)
			});
			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			g.DrawString("合計月給", (float)(x + 112 - 8), (float)(y + 9), TYPE_TOWN_DEVELOP);
			g.DrawString("<pic=money>" + MyFormBase.YEN("万", (long)totalSalary), (float)(x + 112 + 8), (float)(y + 9), TYPE_MAIL);
			g.PopFont();
		}

		private string[][] CreateInvestTermStringTable(ResearchData research)
		{
			int[][] termScript_ = research.termScript_;
			string[][] array = new string[termScript_.Length][];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = new string[2];
				int[] array2 = termScript_[i];
				Script.Type type = (Script.Type)array2[0];
				if (type == Script.Type.TownLevel)
				{
					array[i][0] = MyFormBase.LT("ﾀｳﾝﾚﾍﾞﾙが<0>になる", (long)array2[1]);
					array[i][1] = MyFormBase.LT("解放条件", (long)1);
				}
				else if (type == Script.Type.ItemTypeNum)
				{
					array[i][0] = MyFormBase.LT("ｱｲﾃﾑを<0>種類集める", (long)array2[1]);
					array[i][1] = MyFormBase.LT("解放条件", (long)1);
				}
				else if (type == Script.Type.ItemNum)
				{
					ItemData itemData = this.apdat_.itemData_[array2[1]];
					array[i][0] = MyFormBase.LT("ｱｲﾃﾑ:<0>を<1>個集める", itemData.name_ + "\t" + array2[2]);
					array[i][1] = MyFormBase.LT("解放条件", (long)1);
				}
			}
			return array;
		}

		private void BuildInvestListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			if (this.page_ == 0)
			{
				ResearchData data = this.ary1_.ElementAt(index) as ResearchData;
				this.DrawBuildInvestBox(g, x, y, data);
			}
			else
			{
				ResearchData data2 = this.ary2_.ElementAt(index) as ResearchData;
				this.DrawInvestTermBox(g, index, x, y, data2);
			}
		}

		private void DrawBuildInvestBox(kairo.unity.ui.Graphics g, int x, int y, ResearchData research)
		{
			research.deleteNew_ = true;
			ChipModel chipModel = this.apdat_.chipModels_[research.dataId_];
			Lib.FillBox(g, x, y, 216, TYPE_TOWN_DEVELOP, new int[]
			{
				MyFormBase.Color(193, 193, 193, 255),
				AppData.ColorWhite
			});
			int num = x + 2;
			int num2 = y + 2;
			Lib.FillBox(g, num, num2, TYPE_MAP_LOAD, TYPE_MAIL, MyFormBase.Color(184, 204, 185, 255));
			g.ClipRect((float)num, (float)num2, 50f, 32f, true);
			int num3 = SHOP_SELECT_MENU_SIZE;
			if (chipModel.sizeWidth_ > 1 || chipModel.sizeHeight_ > 1)
			{
				num3 = TYPE_MAP_LOAD;
			}
			this.DrawScaledChipModel(g, chipModel, num + 25 - 30 * num3 / SHOP_SELECT_MENU_SIZE, num2 + TYPE_MAIL - TYPE_RESEARCH_MENU * num3 / SHOP_SELECT_MENU_SIZE, num3);
			g.PopClip();
			if (chipModel.state_ == 1)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("所有済み", (float)(num + 25), (float)(num2 + 21), 2);
				g.PopFont();
			}
			if (research.new_)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(num + 1), (float)(num2 + 21), 65);
			}
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MyFormBase.LF("8, -10, +1, 4"), MyFormBase.LT("#<0>", (long)research.number_), (float)(x + 78), (float)(y + 6), 4);
			g.DrawString(MyFormBase.LF("8, -10, +1"), research.name_, (float)(x + 85), (float)(y + 6));
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(MyFormBase.LT("所要:<0>", MyFormBase.LT("<0>時間", (long)research.periodHour_)), (float)(x + TYPE_RANKING_BONUS), (float)(y + 21));
			g.PopFont();
			int num4 = this.apdat_.CheckPoint(research.cost_) ? 26 : 112;
			int num5 = this.apdat_.DrawNumImage(g, MyFormBase.Comma(research.cost_), num4, x + 209, y + 22, 4, false, SHOP_SELECT_MENU_SIZE);
			this.DrawCurrencyIcon(g, research.currency_, x + 209 - num5 - 2, y + 20, 4);
		}

		private void DrawInvestTermBox(kairo.unity.ui.Graphics g, int index, int x, int y, ResearchData research)
		{
			Lib.FillBox(g, x, y, 216, TYPE_TOWN_DEVELOP, new int[]
			{
				MyFormBase.Color(164, 164, 164, 255),
				MyFormBase.Color(210, 215, 217, 255)
			});
			this.apdat_.resCom_.DrawSeb(g, (float)(x + 10), (float)(y + 8), TYPE_PAY_COST);
			g.PushFont(10);
			this.DrawString(g, MyFormBase.LT("#<0>", (long)research.number_), x + 17, y + 25, 2, AppData.ColorBlack);
			g.PopFont();
			string[][] array = this.textTables_[index];
			for (int i = 0; i < array.Length; i++)
			{
				int x2 = x + TYPE_TRAIN_DEVELOP_CONFIRM;
				int y2 = y + 4 + i * 16;
				g.PushFont(MyFormBase.Jp() ? 12 : 10);
				this.DrawString(g, array[i][0], x2 + (MyFormBase.Jp() ? 0 : -5), y2, 1, AppData.ColorBlack);
				g.PopFont();
				g.PushFont(10);
				this.DrawString(g, array[i][1], x2 + 177, y2 + 18, 4, AppData.ColorBlue);
				g.PopFont();
			}
		}

		private SubForm MakeInvestUnlockDialog(ResearchData research)
		{
			return MakeDialog("ロックを解除しますか?", "[c" + research.unlockCost_ + "]" + MyFormBase.LT("解除"), 0, "メッセージ");
		}

		private void UnlockResearch()
		{
			ResearchData researchData = this.ary2_.ElementAt(this.select_) as ResearchData;
			if (this.apdat_.CheckCoin(researchData.unlockCost_))
			{
				this.apdat_.SubCoin(researchData.unlockCost_);
				ResearchManager.GetInstance().UnlockResearch(researchData);
				if (this.type_ == 34)
				{
					this.InitTrainDevelop();
				}
				else if (this.type_ == TYPE_TOWN_DEVELOP)
				{
					this.InitTownDevelop();
				}
				else if (this.type_ == 30)
				{
					this.InitBuildInvest();
				}
				this.scrollList_.SetElementsNum(this.ary2_.Size());
				this.scrollList_.SetElementsMaxNum(this.ary2_.Size());
				this.scrollList_.ResetScroll();
				base.Push(CreateMessageBox(MyFormBase.LT("#<0> <1> ロック解除!\n研究できるようになりました", researchData.number_ + "\t" + researchData.name_)));
			}
			else
			{
				this.apdat_.ExecNotEnoughEvent(2);
			}
		}

		private int[] GetMailsNumEachType()
		{
			int[] array = new int[3];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = MailManager.GetMailsNumTypeOf(i);
			}
			return array;
		}

		private void DrawMailsNumBox(kairo.unity.ui.Graphics g, int x, int y, int mailType, int num)
		{
			g.SetColor(AppData.ColorLightGray);
			g.DrawRect2((float)(x + 1), (float)(y + 1), 62f, 22f);
			Lib.FillBox(g, x, y, TYPE_PAY_COST, 22, new int[]
			{
				AppData.ColorLightGray,
				MyFormBase.Color(232, 232, 232, 255)
			});
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MailData.MailStrs[mailType], (float)(x + TYPE_MAIL_BOX), (float)(y + 11), 34);
			if (num > 0)
			{
				this.apdat_.DrawNumberCircle(g, x - 7, y - 1, num);
			}
		}

		private void DrawMailsNumBoxList(kairo.unity.ui.Graphics g, int x, int y)
		{
			for (int i = 0; i < 3; i++)
			{
				int num = x + i * 70;
				int num2 = y;
				this.DrawMailsNumBox(g, num, num2, i, MailManager.GetMailsNumTypeOf(i));
			}
		}

		private void MailBoxListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			this.DrawMailListBox(g, index, x, y);
		}

		private void DrawMailListBox(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			Mail mail = MailManager.GetMail(index);
			if (mail == null)
			{
				return;
			}
			MailData mailData_ = mail.mailData_;
			int num = mail.year_ + 1;
			int num2 = mail.month_ + 1;
			Lib.FillBox(g, x, y, 218, 22, new int[]
			{
				MyFormBase.Color(196, 196, 196, 255),
				AppData.ColorWhite
			});
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(MyFormBase.LT("<0>年<1>月", num + "\t" + num2), (float)(x + 8), (float)(y + 6));
			if (mailData_.type_ == 0)
			{
				g.ClipRect((float)(x + (MyFormBase.Jp() ? TYPE_TOWN_DEVELOP_COMPLETE : TYPE_TOWN_DEVELOP)), (float)(y + 1), 30f, 20f, true);
				Character c_ = mail.charaData_;
				if (c_.id_ == 0)
				{
					this.apdat_.DrawChara(g, x + (MyFormBase.Jp() ? 77 : TYPE_TRAIN_SET_APPLY), y + TYPE_ROUTE_SELECT, TYPE_TARGET_CUSTOMER_SELECT, this.loopCounter_, TYPE_RESEARCH, SHOP_SELECT_MENU_SIZE);
				}
				else if (c_.imgId_ != -1)
				{
					this.apdat_.DrawEventChara(g, x + (MyFormBase.Jp() ? 77 : TYPE_TRAIN_SET_APPLY), y + TYPE_ROUTE_SELECT, c_, false);
				}
				else
				{
					this.apdat_.DrawHuman(g, x + (MyFormBase.Jp() ? 77 : TYPE_TRAIN_SET_APPLY), y + TYPE_ROUTE_SELECT, 1, this.loopCounter_, c_, SHOP_SELECT_MENU_SIZE, -1);
				}
				g.PopClip();
			}
			else if (mailData_.type_ == 1)
			{
				g.ClipRect((float)(x + (MyFormBase.Jp() ? TYPE_ITEM_BUY_NUM_SELECT : TYPE_BALANCE_REPORT)), (float)(y + 1), 20f, 20f, true);
				this.apdat_.DrawHuman(g, x + (MyFormBase.Jp() ? 77 : TYPE_TRAIN_SET_APPLY), y + TYPE_ROUTE_SELECT, 1, this.loopCounter_, mail.charaData_, SHOP_SELECT_MENU_SIZE, -1);
				g.PopClip();
			}
			else if (mailData_.type_ == 2)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(x + (MyFormBase.Jp() ? 65 : 40)), (float)(y + 1), DLGID_RENEW_PAY);
			}
			string title;
			if (mailData_.type_ == 2)
			{
				int num3 = mailData_.script_[0][1];
				title = this.apdat_.news_[num3].title_;
				g.SetColor(AppData.ColorBlue);
			}
			else
			{
				title = mailData_.name_;
				g.SetColor(AppData.ColorBlack);
			}
			g.PushFont(10);
			g.ClipRect(x + (MyFormBase.Jp() ? DLGID_INVEST_UNLOCK : TYPE_ITEM_USE_NUM_SELECT), y + 1, (float)(MyFormBase.Jp() ? 123 : 148), 20f, true);
			g.DrawString(title, (float)(x + (MyFormBase.Jp() ? DLGID_INVEST_UNLOCK : TYPE_ITEM_USE_NUM_SELECT)), (float)(y + 11), TYPE_MAIL);
			g.PopClip();
			g.PopFont();
			if (this.frame2_ > 0 && index == this.select_)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(x + 198), (float)(y + 8), 2);
			}
			if (mail.read_ && mailData_.category_ != 0)
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, 218, 22);
			}
		}

		private void OnMailButtonClicked(Mail mail)
		{
			MailData mailData_ = mail.mailData_;
			if (mailData_.category_ == 2)
			{
				ResearchData researchData_ = mail.researchData_;
				int num = -1;
				if (mailData_.script_.Length > 0)
				{
					int[] array = mailData_.script_[0];
					if (array[0] == 15)
					{
						num = array[1];
					}
				}
				mail.itemReceived_ = true;
				if (researchData_.type_ == 1)
				{
					this.apdat_.ExecuteScript(new int[]
					{
						TYPE_RESEARCH_MENU,
						researchData_.id_,
						num
					}, string.Empty, -1);
				}
				else if (researchData_.type_ == 0)
				{
					this.apdat_.ExecuteScript(new int[]
					{
						TYPE_RESEARCH,
						researchData_.id_,
						num
					}, string.Empty, -1);
				}
				else if (researchData_.type_ == 2)
				{
					int num2 = researchData_.bonusValues_[0];
					int num3 = researchData_.bonusValues_[6];
					int num4 = researchData_.bonusValues_[3];
					foreach (Character current in this.apdat_.characters_)
					{
						if (current.state_ == 1)
						{
							current.AddExtraProperty(num2);
						}
					}
					int num5 = this.apdat_.save_.ints[18];
					this.apdat_.AddPopulation(num3, false);
					this.apdat_.AddRoutePoint(num4);
					this.apdat_.Push(CreateTownDevelopComplete(num2, num3, num4, num5));
					int num6 = researchData_.bonusValues_[2];
					if (num6 != -1)
					{
						this.apdat_.ExecuteScript(new int[]
						{
							TYPE_ROUTE_SELECT,
							num6
						}, string.Empty, -1);
					}
					if (num != -1)
					{
						this.apdat_.Push(MakeGetEvent(5, num, 1, false));
					}
				}
				MailManager.RemoveMail(mail);
				return;
			}
			if (mailData_.category_ == 3)
			{
				MailManager.ExecScript(mail, true);
				if (mailData_.Check(1))
				{
					MailManager.RemoveMail(mail);
				}
			}
		}

		private void DrawResearcherLevelUpItemIcon(kairo.unity.ui.Graphics g, int x, int y, int itemId, bool addable)
		{
			if (itemId == -1)
			{
				Lib.FillBox(g, x, y, TYPE_MAIL, TYPE_MAIL, new int[]
				{
					MyFormBase.Color(TYPE_LOBI, 133, 78, 255),
					MyFormBase.Color(167, 229, 181, 255)
				});
				if (addable)
				{
					g.SetColor(AppData.ColorWhite);
					g.DrawString("追加", (float)(x + 16), (float)(y + 16), 34);
				}
				Lib.FillAlpha(g, Lib.BLACK, x, y, TYPE_MAIL, TYPE_MAIL);
				return;
			}
			ItemData data = this.apdat_.itemData_[itemId];
			this.DrawItemIcon(g, data, x, y, false, false, false, false);
		}

		private void ResearcherLevelUpItemListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			this.DrawItemIcon(g, this.ary1_.ElementAt(index) as ItemData, x, y, true, true, false, true);
		}

		private void TrainDevelopListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			if (this.page_ == 0)
			{
				ResearchData data = this.ary1_.ElementAt(index) as ResearchData;
				this.DrawTrainDevelopBox(g, x, y, data);
			}
			else
			{
				ResearchData data2 = this.ary2_.ElementAt(index) as ResearchData;
				this.DrawInvestTermBox(g, index, x, y, data2);
			}
		}

		private void DrawTrainDevelopBox(kairo.unity.ui.Graphics g, int x, int y, ResearchData research)
		{
			research.deleteNew_ = true;
			CarModel carModel = this.apdat_.carModels_[research.dataId_];
			Lib.FillBox(g, x, y, 216, TYPE_TOWN_DEVELOP, new int[]
			{
				MyFormBase.Color(193, 193, 193, 255),
				AppData.ColorWhite
			});
			int num = x + 2;
			int num2 = y + 2;
			Lib.FillBox(g, num, num2, TYPE_MAP_LOAD, TYPE_MAIL, MyFormBase.Color(184, 204, 185, 255));
			g.ClipRect((float)num, (float)num2, 50f, 32f, true);
			this.apdat_.DrawCar(g, num + TYPE_MAIL, num2 + TYPE_ROUTE_SELECT, carModel.seb_, 2, carModel, 25);
			g.PopClip();
			if (carModel.state_ == 1)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("所有済み", (float)(num + 25), (float)(num2 + 21), 2);
				g.PopFont();
			}
			if (research.new_)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(num + 1), (float)(num2 + 21), 65);
			}
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MyFormBase.LF("8, -10, +1, 4"), MyFormBase.LT("#<0>", (long)research.number_), (float)(x + 78), (float)(y + 6), 4);
			g.DrawString(MyFormBase.LF("8, -10, +1"), research.name_, (float)(x + 85), (float)(y + 6));
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(MyFormBase.LT("所要:<0>", MyFormBase.LT("<0>時間", (long)research.periodHour_)), (float)(x + TYPE_RANKING_BONUS), (float)(y + 21));
			g.PopFont();
			int num3 = this.apdat_.CheckPoint(research.cost_) ? 26 : 112;
			int num4 = this.apdat_.DrawNumImage(g, MyFormBase.Comma(research.cost_), num3, x + 209, y + 22, 4, false, SHOP_SELECT_MENU_SIZE);
			this.DrawCurrencyIcon(g, research.currency_, x + 209 - num4 - 2, y + 20, 4);
		}

		private void TownDevelopListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			if (this.page_ == 0)
			{
				ResearchData data = this.ary1_.ElementAt(index) as ResearchData;
				this.DrawTownDevelopBox(g, x, y, data, true);
			}
			else
			{
				ResearchData data2 = this.ary2_.ElementAt(index) as ResearchData;
				this.DrawInvestTermBox(g, index, x, y, data2);
			}
		}

		private void DrawTownDevelopBox(kairo.unity.ui.Graphics g, int x, int y, ResearchData research, bool rect = true)
		{
			research.deleteNew_ = true;
			Lib.FillBox(g, x, y, 216, TYPE_TOWN_DEVELOP, AppData.ColorWhite);
			if (rect)
			{
				g.SetColor(193, 193, 193);
				g.DrawRect2((float)x, (float)y, 216f, 36f);
			}
			Character character = this.apdat_.characters_[research.chara_];
			this.apdat_.DrawHuman(g, x + 17, y + TYPE_TRAIN_DEVELOP_CONFIRM, 1, this.loopCounter_, character, SHOP_SELECT_MENU_SIZE, -1);
			if (research.new_)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(x + 4), (float)(y + 24), 65);
			}
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MyFormBase.LT("#<0>", (long)research.number_), (float)(x + TYPE_ITEM_BOX), (float)(y + 6), 4);
			g.DrawString(research.name_, (float)(x + TYPE_PLATFORM_SELECT), (float)(y + 6));
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(MyFormBase.LT("所要:<0>", MyFormBase.LT("<0>時間", (long)research.periodHour_)), (float)(x + 34), (float)(y + 24));
			g.PopFont();
			int num = this.apdat_.CheckMoney(research.cost_) ? 26 : 112;
			int num2 = this.apdat_.DrawNumImage(g, MyFormBase.YEN("万", (long)research.cost_), num, x + (MyFormBase.Jp() ? 209 : 199), y + 24, 4, false, SHOP_SELECT_MENU_SIZE);
			this.DrawCurrencyIcon(g, research.currency_, x + (MyFormBase.Jp() ? 209 : 199) - num2 - 2, y + 22, 4);
		}

		private void DrawTownDevelopEffectBox(kairo.unity.ui.Graphics g, int x, int y, string effect)
		{
			if (effect == null)
			{
				Lib.FillBox(g, x, y, 107, 15, MyFormBase.Color(112, DLGID_RENEW, 78, 255));
			}
			else
			{
				Lib.FillBox(g, x, y, 107, 15, new int[]
				{
					MyFormBase.Color(235, 189, 167, 255),
					MyFormBase.Color(255, 205, 151, 255),
					MyFormBase.Color(255, 189, 116, 255)
				});
				g.SetColor(AppData.ColorBrown);
				g.DrawString(effect, (float)(x + TYPE_MESSAGE_BOX), (float)(y + 7 + 1), 34);
			}
		}

		private void DrawTargetCustomerSelectListRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			int targetCustomerId = this.apdat_.GetTargetCustomerId(index);
			Character c_ = null;
			if (targetCustomerId != -1)
			{
				c_ = this.apdat_.characters_[targetCustomerId];
			}
			int num = 0;
			if (this.processStep_ == 1)
			{
				int num2 = this.frame2_ - index * 2;
				int alpha;
				if (num2 < 5)
				{
					alpha = Graph.Easing(255, 0, 5, num2, 80);
					num = Graph.Easing(0, 10, 5, num2, 80);
				}
				else
				{
					int num3 = num2 - 5;
					alpha = Graph.Easing(0, 255, 5, num3, 80);
					num = Graph.Easing(10, 0, 5, num3, 80);
				}
				g.SetRenderMode(1, alpha);
			}
			this.DrawCustomerListBox(g, index, x, y + num, c_);
			if (this.processStep_ == 1)
			{
				g.SetRenderMode();
			}
		}

		private void DrawTargetCustomerAutoSelectButton(kairo.unity.ui.Graphics g, int x, int y)
		{
			DrawButtonBase(g, x, y, 94);
			this.apdat_.resCom_.DrawSeb(g, (float)(x + 3), (float)(y + 5), TYPE_MAP_LOAD);
			this.apdat_.DrawNumImage(g, 5L, 26, x + 21, y + 11, 4, false, SHOP_SELECT_MENU_SIZE);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MyFormBase.LF("8, -5"), "おまかせ", (float)(x + TYPE_ITEM_BOX), (float)(y + 12), 34);
			g.ClipRect((float)(x + 76), (float)(y + 1), 17f, 20f, true);
			this.apdat_.DrawChara(g, x + 83, y + TYPE_RESEARCH_MENU, TYPE_CAMERA_MOVE, this.loopCounter_, TYPE_RESEARCH, SHOP_SELECT_MENU_SIZE);
			g.PopClip();
			GameView.AddButton(g, 0, x, y, 94, 24, 3, 147, 0, 0, 67108864, null);
		}

		private void CarPictureBookListRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			CarModel data = this.aryList_[this.page_].ElementAt(index) as CarModel;
			this.DrawCarModelBox(g, x, y, data);
		}
	}
}
