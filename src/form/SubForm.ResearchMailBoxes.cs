/*
 * Draws the rows and panels of several sub-form screens (researcher slots, research lists for
 * buildings, cars and town development, mail lists, customer and car lists) and handles two
 * actions: unlocking a research and acting on a clicked mail. The list render callbacks choose
 * ary1_ or ary2_ by page_ and pass one element to a box method that fills a background and then
 * draws icon, number, name, period and cost. Animation is driven by the shared counters
 * loopCounter_ and frame2_. Each font push and clip inside a method is popped before it returns,
 * so callers get the graphics state back as they left it. UnlockResearch and OnMailButtonClicked
 * change game state and can push further forms.
 */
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
		/// <summary>
		/// Draws one researcher slot row of 222x50. The kind of row depends on how index compares
		/// with the number of open slots.
		/// </summary>
		private void DrawResearchBox(kairo.unity.ui.Graphics g, int x, int y, int index)
		{
			int iconX = x + 2;
			int iconY = y + 2;
			// The researcher is fetched before the branches, so GetResearcher is called for every
			// index, including locked and purchasable slots.
			ResearchManager researchMan = ResearchManager.GetInstance();
			Researcher researcher = researchMan.GetResearcher(index);
			int openSlotsNum = researchMan.GetOpenSlotsNum();
			g.PushFont(10);
			// With openSlotsNum 3, indices 0 to 2 are open slots, index 3 is the purchasable slot
			// showing its coin cost, and index 4 and above are drawn darkened as locked.
			if (index == openSlotsNum)
			{
				Lib.FillBox(g, x, y, 222, 50, new int[]
				{
					MyFormBase.Color(112, 112, 110, 255),
					AppData.ColorGray
				});
				Lib.FillBox(g, iconX, iconY, 46, 46, MyFormBase.Color(104, 104, 81, 255));
				this.apdat_.resCom_.DrawSebAnchor(g, iconX + 23, iconY + 23, 62, 34);
				this.apdat_.resCom_.DrawSeb(g, x + 65, y + 17, 55);
				this.apdat_.DrawNumImage(g, researchMan.GetOpenSlotCoinCost(), 26, x + 83, y + 20, 1, false, 100);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("研究員枠の追加", x + 112, y + 25, 32);
			}
			else if (index > openSlotsNum)
			{
				Lib.FillBox(g, x, y, 222, 50, new int[]
				{
					MyFormBase.Color(112, 112, 110, 255),
					AppData.ColorGray
				});
				Lib.FillBox(g, iconX, iconY, 46, 46, MyFormBase.Color(104, 104, 81, 255));
				Lib.FillAlpha(g, Lib.BLACK, x, y, 222, 50);
				this.apdat_.resCom_.DrawSebAnchor(g, iconX + 23, iconY + 23, 62, 34);
			}
			else if (researcher == null)
			{
				Lib.FillBox(g, x, y, 222, 50, new int[]
				{
					MyFormBase.Color(112, 112, 110, 255),
					AppData.ColorGray
				});
				Lib.FillBox(g, iconX, iconY, 46, 46, MyFormBase.Color(104, 104, 81, 255));
				g.SetColor(AppData.ColorWhite);
				g.DrawString("研究員を募集する", x + 111, y + 25, 34);
			}
			else
			{
				Character character = researcher.GetCharacter();
				// A newly hired researcher gets a highlighted banner with the name instead of the
				// detail view. The newEmploy_ flag is only read here, never cleared.
				if (character.newEmploy_)
				{
					Lib.FillBox(g, x, y, 222, 50, new int[]
					{
						MyFormBase.Color(130, 154, 255, 255),
						AppData.ColorWhite,
						MyFormBase.Color(48, 97, 199, 255)
					});
					this.DrawStringBold(g, MyFormBase.LT("<0>さんを採用しました", researcher.GetCharacter().name_), x, y, 222, 50, AppData.ColorBlack, 34, AppData.ColorWhite);
				}
				else
				{
					Lib.FillBox(g, x, y, 222, 50, new int[]
					{
						MyFormBase.Color(224, 224, 212, 255),
						AppData.ColorWhite
					});
					Lib.FillBox(g, iconX, iconY, 46, 46, MyFormBase.Color(204, 204, 176, 255));
					// The portrait animates with loopCounter_, so it changes between frames.
					this.apdat_.DrawHuman(g, iconX + 22, iconY + 44, 1, this.loopCounter_, character, 100, -1);
					if (researcher.IsRunning())
					{
						this.apdat_.resCom_.DrawSeb(g, iconX + 2, iconY + 2, 83);
						if (MyFormBase.Jp())
						{
							this.apdat_.resCom_.DrawSeb(g, iconX, iconY + 36, 84);
						}
						// Remaining time is divided by 60 twice, with a floor of 1. For example,
						// 9000 gives 2, and 1800 gives 0, which is clamped to 1, so a running job
						// never shows zero hours.
						int remainingHours = AppData.ClampMin(researcher.GetRemainingTime() / 60 / 60, 1);
						this.apdat_.DrawNumImage(g, remainingHours, 77, iconX + 44 - 4, iconY + 37, 4, false, 100);
						this.apdat_.resCom_.DrawSebAnchor(g, iconX + 44, iconY + 37, 77, 27, 4);
					}
					// The speech bubble is wider for the running-research text than for the idle
					// prompt.
					int fukidashiWidth;
					string str;
					if (researcher.IsRunning())
					{
						fukidashiWidth = 189;
						ResearchData research = researcher.GetResearch();
						str = MyFormBase.LT("現在 <0>を実施中", research.name_);
					}
					else
					{
						fukidashiWidth = 119;
						str = "何をしましょう？";
					}
					this.apdat_.DrawFukidashi(g, str, AppData.ColorBlack, x + 27, y + 2, fukidashiWidth, 25, 11, 34, true, 0);
					// The delay warning blinks: it is drawn while loopCounter_/20 is even, so it
					// stays on for 20 ticks and off for 20.
					if (researcher.IsDelay() && this.loopCounter_ / 20 % 2 == 0)
					{
						g.SetColor(AppData.ColorRed);
						g.DrawStringBold("遅延中…", x + 211, y + 8, AppData.ColorWhite, 4);
					}
					// The instruction button label is drawn only for an idle researcher.
					if (!researcher.IsRunning())
					{
						Lib.FillBox(g, x + 159, y + 4, 61, 16, new int[]
						{
							MyFormBase.Color(236, 240, 227, 255),
							MyFormBase.Color(212, 218, 201, 255)
						});
						g.SetColor(AppData.ColorBlack);
						g.DrawString("指示を出す", x + 159 + 30, y + 4 + 8, 34);
					}
					g.SetColor(AppData.ColorLightGray);
					// The bottom line alternates every 40 ticks between skill plus level and name
					// plus monthly salary.
					if (this.loopCounter_ / 40 % 2 == 0)
					{
						g.DrawString(MyFormBase.LT("得意:<0>", character.GetSkill().name_), x + 51, y + 34);
						bool isLevelMax = researcher.IsLevelMax();
						string levelStr = isLevelMax ? "MAX" : ("" + researcher.GetLevel());
						// The Lv label is shifted left by the measured width of the level text
						// plus one pixel, so the two do not overlap when the level text is drawn
						// at x+216 with the same anchor value.
						g.DrawString("Lv", x + 216 - Lib.StringWidth(g, levelStr) - 1, y + 34, 4);
						// At max level the level text is drawn in red instead of light gray.
						g.SetColor(isLevelMax ? AppData.ColorRed : AppData.ColorLightGray);
						g.DrawString(levelStr, x + 216, y + 34, 4);
					}
					else
					{
						g.DrawString(character.name_, x + 51, y + 34);
						g.DrawString("月給", x + (MyFormBase.Jp() ? 172 : 157), y + 34);
						g.DrawString("<pic=money>" + MyFormBase.YEN("万", researcher.GetSalary()), x + 216, y + 34, 4);
					}
				}
			}
			g.PopFont();
		}

		/// <summary>
		/// Draws a 224x18 bar with the summed salary of all researchers, the label just left and
		/// the amount just right of the centre x+112.
		/// </summary>
		private void DrawTotalSalary(kairo.unity.ui.Graphics g, int x, int y)
		{
			int totalSalary = ResearchManager.GetInstance().TotalSalary();
			Lib.FillBox(g, x, y, 224, 18, new int[]
			{
				MyFormBase.Color(63, 110, 125, 255),
				AppData.ColorWhite,
				MyFormBase.Color(112, 151, 163, 255)
			});
			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			g.DrawString("合計月給", x + 112 - 8, y + 9, 36);
			g.DrawString("<pic=money>" + MyFormBase.YEN("万", totalSalary), x + 112 + 8, y + 9, 32);
			g.PopFont();
		}

		/// <summary>
		/// Builds the unlock-condition text for each entry of the research's termScript_. Each row
		/// is a pair: the condition text, and the text drawn at index 1.
		/// </summary>
		private string[][] CreateInvestTermStringTable(ResearchData research)
		{
			int[][] termScript = research.termScript_;
			string[][] table = new string[termScript.Length][];
			for (int i = 0; i < table.Length; i++)
			{
				table[i] = new string[2];
				int[] term = termScript[i];
				// The first int of a term is its Script.Type. The meaning of the remaining ints
				// depends on that type.
				Script.Type type = (Script.Type)term[0];
				// Any type other than the three handled here leaves both strings of that row null.
				if (type == Script.Type.TownLevel)
				{
					table[i][0] = MyFormBase.LT("ﾀｳﾝﾚﾍﾞﾙが<0>になる", term[1]);
					table[i][1] = MyFormBase.LT("解放条件", 1);
				}
				else if (type == Script.Type.ItemTypeNum)
				{
					table[i][0] = MyFormBase.LT("ｱｲﾃﾑを<0>種類集める", term[1]);
					table[i][1] = MyFormBase.LT("解放条件", 1);
				}
				else if (type == Script.Type.ItemNum)
				{
					// For ItemNum, term[1] indexes itemData_ and term[2] is the count. Both go as
					// one tab-joined argument, the same form used for the other two-placeholder
					// texts in this file.
					ItemData itemData = this.apdat_.itemData_[term[1]];
					table[i][0] = MyFormBase.LT("ｱｲﾃﾑ:<0>を<1>個集める", itemData.name_ + "\t" + term[2]);
					table[i][1] = MyFormBase.LT("解放条件", 1);
				}
			}
			return table;
		}

		/// <summary>
		/// List callback for the building-investment screen. Page 0 draws the investable research
		/// in ary1_; other pages draw the condition rows of ary2_.
		/// </summary>
		private void BuildInvestListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			if (this.page_ == 0)
			{
				ResearchData research = this.ary1_.ElementAt(index) as ResearchData;
				this.DrawBuildInvestBox(g, x, y, research);
			}
			else
			{
				ResearchData research = this.ary2_.ElementAt(index) as ResearchData;
				this.DrawInvestTermBox(g, index, x, y, research);
			}
		}

		/// <summary>
		/// Draws one building research row of 216x36. Drawing it sets deleteNew_, so being shown
		/// marks the entry, while the new_ badge is still drawn this frame.
		/// </summary>
		private void DrawBuildInvestBox(kairo.unity.ui.Graphics g, int x, int y, ResearchData research)
		{
			research.deleteNew_ = true;
			ChipModel chipModel = this.apdat_.chipModels_[research.dataId_];
			Lib.FillBox(g, x, y, 216, 36, new int[]
			{
				MyFormBase.Color(193, 193, 193, 255),
				AppData.ColorWhite
			});
			int iconX = x + 2;
			int iconY = y + 2;
			Lib.FillBox(g, iconX, iconY, 50, 32, MyFormBase.Color(184, 204, 185, 255));
			// The chip model is clipped to the 50x32 icon area.
			g.ClipRect(iconX, iconY, 50f, 32f, true);
			int scale = 100;
			// Models larger than one tile in either dimension are drawn at half scale to fit. At
			// 100 the model origin is iconX-5, iconY+3; at 50 it is iconX+10, iconY+18.
			if (chipModel.sizeWidth_ > 1 || chipModel.sizeHeight_ > 1)
			{
				scale = 50;
			}
			this.DrawScaledChipModel(g, chipModel, iconX + 25 - 30 * scale / 100, iconY + 32 - 29 * scale / 100, scale);
			g.PopClip();
			if (chipModel.state_ == 1)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("所有済み", iconX + 25, iconY + 21, 2);
				g.PopFont();
			}
			if (research.new_)
			{
				this.apdat_.resCom_.DrawSeb(g, iconX + 1, iconY + 21, 65);
			}
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MyFormBase.LF("8, -10, +1, 4"), MyFormBase.LT("#<0>", research.number_), x + 78, y + 6, 4);
			g.DrawString(MyFormBase.LF("8, -10, +1"), research.name_, x + 85, y + 6);
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(MyFormBase.LT("所要:<0>", MyFormBase.LT("<0>時間", research.periodHour_)), x + 56, y + 21);
			g.PopFont();
			// The cost is drawn with image set 26 when CheckPoint passes and 112 otherwise, so the
			// look reflects affordability.
			int costSeb = this.apdat_.CheckPoint(research.cost_) ? 26 : 112;
			// DrawNumImage returns the width it drew, which places the currency icon 2 pixels left
			// of the number.
			int costWidth = this.apdat_.DrawNumImage(g, MyFormBase.Comma(research.cost_), costSeb, x + 209, y + 22, 4, false, 100);
			this.DrawCurrencyIcon(g, research.currency_, x + 209 - costWidth - 2, y + 20, 4);
		}

		/// <summary>
		/// Draws one locked-research row. It expects textTables_[index] to hold the condition table
		/// for the same index, in the shape CreateInvestTermStringTable returns.
		/// </summary>
		private void DrawInvestTermBox(kairo.unity.ui.Graphics g, int index, int x, int y, ResearchData research)
		{
			Lib.FillBox(g, x, y, 216, 36, new int[]
			{
				MyFormBase.Color(164, 164, 164, 255),
				MyFormBase.Color(210, 215, 217, 255)
			});
			this.apdat_.resCom_.DrawSeb(g, x + 10, y + 8, 62);
			g.PushFont(10);
			this.DrawString(g, MyFormBase.LT("#<0>", research.number_), x + 17, y + 25, 2, AppData.ColorBlack);
			g.PopFont();
			string[][] texts = this.textTables_[index];
			for (int i = 0; i < texts.Length; i++)
			{
				int x2 = x + 35;
				// Each condition row is placed 16 pixels below the previous one.
				int y2 = y + 4 + i * 16;
				// Font size and a 5-pixel left shift depend on Jp().
				g.PushFont(MyFormBase.Jp() ? 12 : 10);
				this.DrawString(g, texts[i][0], x2 + (MyFormBase.Jp() ? 0 : -5), y2, 1, AppData.ColorBlack);
				g.PopFont();
				g.PushFont(10);
				this.DrawString(g, texts[i][1], x2 + 177, y2 + 18, 4, AppData.ColorBlue);
				g.PopFont();
			}
		}

		/// <summary>
		/// Builds the unlock confirmation dialog. The button label is prefixed with "[c", the
		/// unlock cost and "]".
		/// </summary>
		private SubForm MakeInvestUnlockDialog(ResearchData research)
		{
			return MakeDialog("ロックを解除しますか?", "[c" + research.unlockCost_ + "]" + MyFormBase.LT("解除"), 0, "メッセージ");
		}

		/// <summary>
		/// Unlocks the ary2_ entry at select_ if enough coins are held, deducting the coins first.
		/// Otherwise it raises the not-enough event with 2.
		/// </summary>
		private void UnlockResearch()
		{
			// The research is taken before the lists are rebuilt, so the success message still
			// names it after ary2_ changes.
			ResearchData researchData = this.ary2_.ElementAt(this.select_) as ResearchData;
			if (this.apdat_.CheckCoin(researchData.unlockCost_))
			{
				this.apdat_.SubCoin(researchData.unlockCost_);
				ResearchManager.GetInstance().UnlockResearch(researchData);
				// The matching Init method rebuilds the lists for the current screen type, so the
				// unlocked entry moves out of ary2_. Any other type_ skips the rebuild but still
				// resizes the scroll list.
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
				// The scroll list is resized to the new ary2_ size and scrolled back to the top,
				// so select_ and the visible rows do not point past the shortened list.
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

		/// <summary>
		/// Returns a 3-element array of mail counts for types 0, 1 and 2.
		/// </summary>
		private int[] GetMailsNumEachType()
		{
			int[] mailsNums = new int[3];
			for (int i = 0; i < mailsNums.Length; i++)
			{
				mailsNums[i] = MailManager.GetMailsNumTypeOf(i);
			}
			return mailsNums;
		}

		/// <summary>
		/// Draws a 62x22 tab for one mail type. The count badge is drawn only for a positive count,
		/// placed 7 pixels left of the box so it overlaps its corner.
		/// </summary>
		private void DrawMailsNumBox(kairo.unity.ui.Graphics g, int x, int y, int mailType, int num)
		{
			g.SetColor(AppData.ColorLightGray);
			g.DrawRect2(x + 1, y + 1, 62f, 22f);
			Lib.FillBox(g, x, y, 62, 22, new int[]
			{
				AppData.ColorLightGray,
				MyFormBase.Color(232, 232, 232, 255)
			});
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MailData.MailStrs[mailType], x + 31, y + 11, 34);
			if (num > 0)
			{
				this.apdat_.DrawNumberCircle(g, x - 7, y - 1, num);
			}
		}

		/// <summary>
		/// Draws the three type tabs 70 pixels apart, reading each count from MailManager directly.
		/// </summary>
		private void DrawMailsNumBoxList(kairo.unity.ui.Graphics g, int x, int y)
		{
			for (int i = 0; i < 3; i++)
			{
				int boxX = x + i * 70;
				int boxY = y;
				this.DrawMailsNumBox(g, boxX, boxY, i, MailManager.GetMailsNumTypeOf(i));
			}
		}

		private void MailBoxListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			this.DrawMailListBox(g, index, x, y);
		}

		/// <summary>
		/// Draws one 218x22 mail row. An index with no mail draws nothing.
		/// </summary>
		private void DrawMailListBox(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			Mail mail = MailManager.GetMail(index);
			if (mail == null)
			{
				return;
			}
			MailData mailData = mail.mailData_;
			// The stored year and month are zero-based and shown plus one, so month_ 0 is shown as
			// 1.
			int year = mail.year_ + 1;
			int month = mail.month_ + 1;
			Lib.FillBox(g, x, y, 218, 22, new int[]
			{
				MyFormBase.Color(196, 196, 196, 255),
				AppData.ColorWhite
			});
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(MyFormBase.LT("<0>年<1>月", year + "\t" + month), x + 8, y + 6);
			// Report mails show a sender portrait chosen in this order: character id 0 uses the
			// fixed DrawChara image, a character with imgId_ other than -1 uses its event image,
			// and any other uses the generated human figure.
			if (mailData.type_ == MailData.TypeReport)
			{
				g.ClipRect(x + (MyFormBase.Jp() ? 61 : 36), y + 1, 30f, 20f, true);
				Character chara = mail.charaData_;
				if (chara.id_ == 0)
				{
					this.apdat_.DrawChara(g, x + (MyFormBase.Jp() ? 77 : 52), y + 27, 38, this.loopCounter_, 28, 100);
				}
				else if (chara.imgId_ != -1)
				{
					this.apdat_.DrawEventChara(g, x + (MyFormBase.Jp() ? 77 : 52), y + 27, chara, false);
				}
				else
				{
					this.apdat_.DrawHuman(g, x + (MyFormBase.Jp() ? 77 : 52), y + 27, 1, this.loopCounter_, chara, 100, -1);
				}
				g.PopClip();
			}
			else if (mailData.type_ == MailData.TypeResearch)
			{
				g.ClipRect(x + (MyFormBase.Jp() ? 66 : 41), y + 1, 20f, 20f, true);
				this.apdat_.DrawHuman(g, x + (MyFormBase.Jp() ? 77 : 52), y + 27, 1, this.loopCounter_, mail.charaData_, 100, -1);
				g.PopClip();
			}
			else if (mailData.type_ == MailData.TypeNews)
			{
				this.apdat_.resCom_.DrawSeb(g, x + (MyFormBase.Jp() ? 65 : 40), y + 1, 84);
			}
			string title;
			// News titles come from news_, indexed by the second int of the mail's first script
			// entry, and are drawn in blue. Other mails use their own name in black.
			if (mailData.type_ == MailData.TypeNews)
			{
				int newsId = mailData.script_[0][1];
				title = this.apdat_.news_[newsId].title_;
				g.SetColor(AppData.ColorBlue);
			}
			else
			{
				title = mailData.name_;
				g.SetColor(AppData.ColorBlack);
			}
			g.PushFont(10);
			// The title is clipped so long titles are cut before the right edge; the clip start
			// and width depend on Jp().
			g.ClipRect(x + (MyFormBase.Jp() ? 83 : 67), y + 1, MyFormBase.Jp() ? 123 : 148, 20f, true);
			g.DrawString(title, x + (MyFormBase.Jp() ? 83 : 67), y + 11, 32);
			g.PopClip();
			g.PopFont();
			// The selection marker appears only while frame2_ is positive and this row is the
			// selected one.
			if (this.frame2_ > 0 && index == this.select_)
			{
				this.apdat_.resCom_.DrawSeb(g, x + 198, y + 8, 2);
			}
			// Read mails are dimmed, except the CategoryAddFloor category.
			if (mail.read_ && mailData.category_ != MailData.CategoryAddFloor)
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, 218, 22);
			}
		}

		/// <summary>
		/// Applies the effect of a clicked mail. Research-complete mails deliver their reward and
		/// are always removed; general mails run their script and are removed only if Check(1)
		/// passes. Mails of any other category are left unchanged.
		/// </summary>
		private void OnMailButtonClicked(Mail mail)
		{
			MailData mailData = mail.mailData_;
			if (mailData.category_ == MailData.CategoryResearchComplete)
			{
				ResearchData researchData = mail.researchData_;
				// The optional reward item is taken from the first script entry when its type is
				// Item; otherwise itemId stays -1.
				int itemId = -1;
				if (mailData.script_.Length > 0)
				{
					int[] script = mailData.script_[0];
					if (script[0] == (int)Script.Type.Item)
					{
						itemId = script[1];
					}
				}
				// The mail is flagged as received before the reward runs.
				mail.itemReceived_ = true;
				// Building and car research pass the item id, or -1, into the find script instead
				// of granting it here.
				if (researchData.type_ == ResearchData.TYPE_BUILDING)
				{
					this.apdat_.ExecuteScript(new int[]
					{
						(int)Script.Type.FindBuilding,
						researchData.id_,
						itemId
					}, string.Empty, -1);
				}
				else if (researchData.type_ == ResearchData.TYPE_CAR)
				{
					this.apdat_.ExecuteScript(new int[]
					{
						(int)Script.Type.FindTrain,
						researchData.id_,
						itemId
					}, string.Empty, -1);
				}
				else if (researchData.type_ == ResearchData.TYPE_TOWN)
				{
					// Town research reads bonusValues_ at 0 for property, 6 for population and 3
					// for route points.
					int propertyBonus = researchData.bonusValues_[0];
					int populationBonus = researchData.bonusValues_[6];
					int routePointBonus = researchData.bonusValues_[3];
					foreach (Character character in this.apdat_.characters_)
					{
						// The property bonus goes only to characters whose state_ is 1.
						if (character.state_ == 1)
						{
							character.AddExtraProperty(propertyBonus);
						}
					}
					// The population is read from save_.ints[18] before AddPopulation, so the
					// completion form can show old and new values.
					int oldPopulation = this.apdat_.save_.ints[18];
					this.apdat_.AddPopulation(populationBonus, false);
					this.apdat_.AddRoutePoint(routePointBonus);
					this.apdat_.Push(CreateTownDevelopComplete(propertyBonus, populationBonus, routePointBonus, oldPopulation));
					// bonusValues_[2] is a character to reveal, with -1 meaning none.
					int characterId = researchData.bonusValues_[2];
					if (characterId != -1)
					{
						this.apdat_.ExecuteScript(new int[]
						{
							(int)Script.Type.FindCharacter,
							characterId
						}, string.Empty, -1);
					}
					// Only town research grants the item directly, through a get event.
					if (itemId != -1)
					{
						this.apdat_.Push(MakeGetEvent(5, itemId, 1, false));
					}
				}
				MailManager.RemoveMail(mail);
				return;
			}
			if (mailData.category_ == MailData.CategoryGeneral)
			{
				MailManager.ExecScript(mail, true);
				if (mailData.Check(1))
				{
					MailManager.RemoveMail(mail);
				}
			}
		}

		/// <summary>
		/// Draws a 32x32 level-up item slot. An empty slot (-1) is always dimmed and shows its add
		/// label only when addable is true.
		/// </summary>
		private void DrawResearcherLevelUpItemIcon(kairo.unity.ui.Graphics g, int x, int y, int itemId, bool addable)
		{
			if (itemId == -1)
			{
				Lib.FillBox(g, x, y, 32, 32, new int[]
				{
					MyFormBase.Color(60, 133, 78, 255),
					MyFormBase.Color(167, 229, 181, 255)
				});
				if (addable)
				{
					g.SetColor(AppData.ColorWhite);
					g.DrawString("追加", x + 16, y + 16, 34);
				}
				Lib.FillAlpha(g, Lib.BLACK, x, y, 32, 32);
				return;
			}
			ItemData data = this.apdat_.itemData_[itemId];
			this.DrawItemIcon(g, data, x, y, false, false, false, false);
		}

		/// <summary>
		/// List callback that draws each ItemData of ary1_ as an icon.
		/// </summary>
		private void ResearcherLevelUpItemListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			this.DrawItemIcon(g, this.ary1_.ElementAt(index) as ItemData, x, y, true, true, false, true);
		}

		/// <summary>
		/// List callback for the car-development screen, with the same page split as the building
		/// screen.
		/// </summary>
		private void TrainDevelopListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			if (this.page_ == 0)
			{
				ResearchData research = this.ary1_.ElementAt(index) as ResearchData;
				this.DrawTrainDevelopBox(g, x, y, research);
			}
			else
			{
				ResearchData research = this.ary2_.ElementAt(index) as ResearchData;
				this.DrawInvestTermBox(g, index, x, y, research);
			}
		}

		/// <summary>
		/// Draws one car research row, in the same layout as a building row but with the car model
		/// in place of the chip model. Drawing it also sets deleteNew_.
		/// </summary>
		private void DrawTrainDevelopBox(kairo.unity.ui.Graphics g, int x, int y, ResearchData research)
		{
			research.deleteNew_ = true;
			CarModel carModel = this.apdat_.carModels_[research.dataId_];
			Lib.FillBox(g, x, y, 216, 36, new int[]
			{
				MyFormBase.Color(193, 193, 193, 255),
				AppData.ColorWhite
			});
			int iconX = x + 2;
			int iconY = y + 2;
			Lib.FillBox(g, iconX, iconY, 50, 32, MyFormBase.Color(184, 204, 185, 255));
			g.ClipRect(iconX, iconY, 50f, 32f, true);
			this.apdat_.DrawCar(g, iconX + 32, iconY + 27, carModel.seb_, 2, carModel, 25);
			g.PopClip();
			if (carModel.state_ == 1)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("所有済み", iconX + 25, iconY + 21, 2);
				g.PopFont();
			}
			if (research.new_)
			{
				this.apdat_.resCom_.DrawSeb(g, iconX + 1, iconY + 21, 65);
			}
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MyFormBase.LF("8, -10, +1, 4"), MyFormBase.LT("#<0>", research.number_), x + 78, y + 6, 4);
			g.DrawString(MyFormBase.LF("8, -10, +1"), research.name_, x + 85, y + 6);
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(MyFormBase.LT("所要:<0>", MyFormBase.LT("<0>時間", research.periodHour_)), x + 56, y + 21);
			g.PopFont();
			int costSeb = this.apdat_.CheckPoint(research.cost_) ? 26 : 112;
			int costWidth = this.apdat_.DrawNumImage(g, MyFormBase.Comma(research.cost_), costSeb, x + 209, y + 22, 4, false, 100);
			this.DrawCurrencyIcon(g, research.currency_, x + 209 - costWidth - 2, y + 20, 4);
		}

		/// <summary>
		/// List callback for the town-development screen, with the same page split.
		/// </summary>
		private void TownDevelopListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			if (this.page_ == 0)
			{
				ResearchData research = this.ary1_.ElementAt(index) as ResearchData;
				this.DrawTownDevelopBox(g, x, y, research, true);
			}
			else
			{
				ResearchData research = this.ary2_.ElementAt(index) as ResearchData;
				this.DrawInvestTermBox(g, index, x, y, research);
			}
		}

		/// <summary>
		/// Draws one town research row with the portrait of the character at research.chara_. The
		/// gray border is drawn only when rect is true.
		/// </summary>
		private void DrawTownDevelopBox(kairo.unity.ui.Graphics g, int x, int y, ResearchData research, bool rect = true)
		{
			research.deleteNew_ = true;
			Lib.FillBox(g, x, y, 216, 36, AppData.ColorWhite);
			if (rect)
			{
				g.SetColor(193, 193, 193);
				g.DrawRect2(x, y, 216f, 36f);
			}
			Character character = this.apdat_.characters_[research.chara_];
			this.apdat_.DrawHuman(g, x + 17, y + 35, 1, this.loopCounter_, character, 100, -1);
			if (research.new_)
			{
				this.apdat_.resCom_.DrawSeb(g, x + 4, y + 24, 65);
			}
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MyFormBase.LT("#<0>", research.number_), x + 47, y + 6, 4);
			g.DrawString(research.name_, x + 55, y + 6);
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(MyFormBase.LT("所要:<0>", MyFormBase.LT("<0>時間", research.periodHour_)), x + 34, y + 24);
			g.PopFont();
			// Town research cost is checked against money instead of points and formatted with
			// YEN. The right edge is 209 or 199 depending on Jp().
			int costSeb = this.apdat_.CheckMoney(research.cost_) ? 26 : 112;
			int costWidth = this.apdat_.DrawNumImage(g, MyFormBase.YEN("万", research.cost_), costSeb, x + (MyFormBase.Jp() ? 209 : 199), y + 24, 4, false, 100);
			this.DrawCurrencyIcon(g, research.currency_, x + (MyFormBase.Jp() ? 209 : 199) - costWidth - 2, y + 22, 4);
		}

		/// <summary>
		/// Draws a 107x15 effect tag. A null effect gives an empty dark box; otherwise a gradient
		/// box with the text centred.
		/// </summary>
		private void DrawTownDevelopEffectBox(kairo.unity.ui.Graphics g, int x, int y, string effect)
		{
			if (effect == null)
			{
				Lib.FillBox(g, x, y, 107, 15, MyFormBase.Color(112, 89, 78, 255));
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
				g.DrawString(effect, x + 53, y + 7 + 1, 34);
			}
		}

		/// <summary>
		/// Draws one target-customer row. A customer id of -1 leaves chara null, which is passed on
		/// to DrawCustomerListBox.
		/// </summary>
		private void DrawTargetCustomerSelectListRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			int targetCustomerId = this.apdat_.GetTargetCustomerId(index);
			Character chara = null;
			if (targetCustomerId != -1)
			{
				chara = this.apdat_.characters_[targetCustomerId];
			}
			int offsetY = 0;
			if (this.processStep_ == 1)
			{
				// During process step 1 each row's animation starts 2 frames after the row above.
				// For example, index 3 at frame2_ 10 gives animFrame 4, still in the first 5-frame
				// phase; at frame2_ 12 it gives 6, one frame into the second phase.
				int animFrame = this.frame2_ - index * 2;
				int alpha;
				if (animFrame < 5)
				{
					// The first phase requests alpha from 255 to 0 and offset from 0 to 10; the
					// second reverses both.
					alpha = Graph.Easing(255, 0, 5, animFrame, 80);
					offsetY = Graph.Easing(0, 10, 5, animFrame, 80);
				}
				else
				{
					int fadeInFrame = animFrame - 5;
					alpha = Graph.Easing(0, 255, 5, fadeInFrame, 80);
					offsetY = Graph.Easing(10, 0, 5, fadeInFrame, 80);
				}
				g.SetRenderMode(1, alpha);
			}
			this.DrawCustomerListBox(g, index, x, y + offsetY, chara);
			// The render mode set for the animation is reset after drawing, so later rows and
			// widgets are not affected.
			if (this.processStep_ == 1)
			{
				g.SetRenderMode();
			}
		}

		/// <summary>
		/// Draws the auto-select button showing the number 5 beside an image, then registers a
		/// 94x24 clickable area at the same position.
		/// </summary>
		private void DrawTargetCustomerAutoSelectButton(kairo.unity.ui.Graphics g, int x, int y)
		{
			DrawButtonBase(g, x, y, 94);
			this.apdat_.resCom_.DrawSeb(g, x + 3, y + 5, 50);
			this.apdat_.DrawNumImage(g, 5L, 26, x + 21, y + 11, 4, false, 100);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MyFormBase.LF("8, -5"), "おまかせ", x + 47, y + 12, 34);
			g.ClipRect(x + 76, y + 1, 17f, 20f, true);
			this.apdat_.DrawChara(g, x + 83, y + 29, 39, this.loopCounter_, 28, 100);
			g.PopClip();
			GameView.AddButton(g, 0, x, y, 94, 24, 3, 147, 0, 0, 67108864, null);
		}

		/// <summary>
		/// Draws each CarModel of the list selected by page_ in aryList_.
		/// </summary>
		private void CarPictureBookListRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			CarModel data = this.aryList_[this.page_].ElementAt(index) as CarModel;
			this.DrawCarModelBox(g, x, y, data);
		}
	}
}
