/*
 * Drives five sub-screens of the same form: the research menu grid, the equipment-investment list,
 * the mail box, a single opened mail, and the researcher level-up screen that feeds items. Each
 * screen has Init, Update and Draw parts. Init fills shared fields such as scrollList_, ary1_,
 * array1_ and value1_. Update reads key pulses, settles pending dialog results, and pushes or pops
 * sub-forms. Draw renders the state and registers touch areas. The shared fields carry a different
 * meaning on each screen, so a value set by one screen's Init is only read by that screen's Update
 * and Draw.
 */
using UnityEngine;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.graph;
using main;

namespace form {


public partial class SubForm : MyFormBase {

		/// <summary>
		/// Lays out a 2x2 grid of 80x80 cells at 95 px horizontal and 87 px vertical spacing. For
		/// example, j=1 and i=1 gives type 3 at (123,122).
		/// </summary>
		protected void DrawResearchMenu(
			Graphics g
		) {
			int x = 0, y = 0;

			DrawWindow(g, "研究投資", 1);

			x = 28;
			y = 35;
			string[] texts = {
				AppData.ResearchStrs[0],
				AppData.ResearchStrs[1],
				AppData.ResearchStrs[2],
				"ﾚﾍﾞﾙｱｯﾌﾟ"
			};

			for (int j = 0 ; j < 2 ; j++) {
				for (int i = 0 ; i < 2 ; i++) {
					int x2 = x + i * 95, y2 = y + j * 87;
					int type = i + j * 2;

					apdat_.resCom2_.DrawSeb(g, x2,y2, 63);

					// Only the three research categories, types 0 to 2, get a badge with the
					// unlocked count. The fourth cell is the level-up entry.
					if (type != 3) {
						game.ResearchManager manager = game.ResearchManager.GetInstance();
						apdat_.DrawNumberCircle(g, (x2-6),y2-6, manager.GetNumUnlockedResearchOf((type)));
					}

					g.SetColor(AppData.ColorBlack);
					g.DrawString(texts[type], x2+40,y2+11, 2);
					apdat_.resCom2_.DrawSebAnchor(g, (x2+40),(y2+46), 115,type, 34);

					if (type == 3) {
						apdat_.DrawHuman(g, x2+40,y2+62, 2, loopCounter_, researcher_.GetCharacter(), 100, -1);
					}
					// The touch code is 131072 with the cell type in its low bits, so the four
					// cells report 131072 to 131075. The two buttons below continue the sequence
					// at 131076 and 131077.
					surface.GameView.AddTouch(g, 3,
				x2,y2,80,80, 131072|type
					);
				}
			}
			DrawButton(g, "入れ替える", 28, 208,80, 3, 131076, null);
			DrawButton(g, "解雇", 123,208,80, 3, 131077, null);

			DrawSkillBox(g, 6,241, researcher_);
		}

		/// <summary>
		/// value1_ keeps the researcher index, which UpdateBuildInvest later passes to
		/// StartResearch and CompleteResearch.
		/// </summary>
		public static SubForm CreateBuildInvest(int researcherIndex) {
			return new SubForm(30) {
				value1_ = researcherIndex
			};
		}
		/// <summary>
		/// ary1_ holds the unlocked (available) category-1 research and ary2_ the locked one. The
		/// scroll list is first sized to ary1_, the list shown on page 0.
		/// </summary>
		protected void InitBuildInvest() {
			var manager = game.ResearchManager.GetInstance();
			ary1_ = (java.util.Vector)manager.GetUnlockedResearchList(1);
			ary2_ = (java.util.Vector)manager.GetLockedResearchList(1);
			textTables_ = manager.MakeTermTexts(1);

			scrollList_ = new ext.util.ScrollList(1, 5, ary1_.Size(),ary1_.Size(), 36, 1, 131072, 0, true)
				.SetElementSize(216, 36);
			ScrollListElementRender = BuildInvestListBoxRender;
			apdat_.ExecEvent(58, null, string.Empty, -1);
		}
		/// <summary>
		/// Handles any dialog result before normal input. dialog_ is copied and cleared first, so
		/// each result is consumed exactly once. An unlock dialog with result 0 unlocks research.
		/// The confirm dialog's result 0 pays the cost and starts the research. Result 1 also needs
		/// 5 coins, and it starts the research and completes it at once.
		/// </summary>
		protected bool UpdateBuildInvest() {

			apdat_.resCom_.seb[65].Frame();

			if (dialog_ != null) {
				var sub = dialog_;
				dialog_ = null;

				if (sub.dialogId_ == DLGID_INVEST_UNLOCK) {
					if (sub.result_ == 0) {
						UnlockResearch();
					}
				} else {

				// research_ was attached when the confirm dialog was built on page 0.
				var research = sub.research_;
				if (sub.result_ == 0) {
					apdat_.PayCost(
							research.cost_,
							research.currency_,
							paid => {
								BackTo(TYPE_RESEARCH);
								game.ResearchManager.GetInstance().StartResearch(value1_, research.id_);
								apdat_.ExecEvent(120, null, string.Empty, -1);
								Push(CreateMessageBox(BUILD_DEVELOP_START_MESSAGE));
							}
							);
					return true;
				} else if (sub.result_ == 1) {
					// The 5-coin check matches the "[c5]" price shown on the second dialog button.
					if (apdat_.CheckCoin(5)) {
						apdat_.PayCost(
							research.cost_,
							research.currency_,
							paid => {
								BackTo(TYPE_RESEARCH);
								apdat_.SubCoin(5);
								// StartResearch must come before CompleteResearch so that there is
								// a running research for this researcher index to complete.
								game.ResearchManager.GetInstance().StartResearch(value1_, research.id_);
								game.ResearchManager.GetInstance().CompleteResearch(value1_);
								apdat_.ExecEvent(21, null, string.Empty, -1);
								apdat_.ExecEvent(120, null, string.Empty, -1);
								Push(CreateMessageBox(BUILD_DEVELOP_START_MESSAGE));

							}
						);
					} else {
						apdat_.ExecNotEnoughEvent(2);
					}
					return true;
				}

				}
			}

			scrollList_.Update();

			if (this.canvas_.CheckKeyPulse(1048576)) {
				if (page_ == 0) {
					var research = ary1_.ElementAt(select_) as data.ResearchData;
					var message = LT("設備の投資")
                                        +"\n"+research.name_
                                        +"\n"+LT("費用 <pic=lamp><0>",Comma( research.cost_ ));
					dialog_ = MakeDialog(
								4,
								message,
								LT("決定")+"\t"+"[c"+5+"]"+LT("すぐ完成"),
								0,
								"確認",
								null
					);
					dialog_.research_ = research;
					return Push(dialog_);
				} else {
					if (!ary2_.IsEmpty()) {
						// Clamps the selection to the locked list. For example, with 3 locked
						// entries and select_ at 5, the selection becomes 2.
						if (select_ >= ary2_.Size()) {
							select_ = ary2_.Size()-1;
						}
						var research = ary2_.ElementAt(select_) as data.ResearchData;
						dialog_ = MakeInvestUnlockDialog(research);
						dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
						Push(dialog_);
					}
				}
			} else if (this.canvas_.CheckKeyPulse(33554432)) {
				// Each tab key resets the selection and resizes the scroll list to that page's
				// list, because both pages share one scroll list.
				page_ = 0;
				select_ = 0;
				scrollList_.SetElementsNum(ary1_.Size());
				scrollList_.SetElementsMaxNum(ary1_.Size());
				scrollList_.ResetScroll();
			} else if (this.canvas_.CheckKeyPulse(67108864)) {
				page_ = 1;
				select_ = 0;
				scrollList_.SetElementsNum(ary2_.Size());
				scrollList_.SetElementsMaxNum(ary2_.Size());
				scrollList_.ResetScroll();
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}
		/// <summary>
		/// On page 0 an empty unlocked list shows a speech bubble instead of the list. The count
		/// circle always shows the number of unlocked entries, whichever page is open.
		/// </summary>
		protected void DrawBuildInvest(Graphics g) {
			int x = 0, y = 0;

			var SbWindow = new string[] { "実施可能", "条件を見る" };
			DrawWindow(g, "設備の投資", 0);

			if (page_ == 0 && ary1_.IsEmpty()) {
				DrawNoInvestFukidashi(g, 8,106);
			} else {
				x = 8;
				y = 39;

				DrawScrollList(g, x, y);
			}

			x = 15;
			y = 241;
			DrawInvestButton(g, SbWindow[0], x,y,page_==0, 7, 65561);

			var manager = game.ResearchManager.GetInstance();
			apdat_.DrawNumberCircle(g, x-4,y-4, ary1_.Size());

			DrawInvestButton(g, SbWindow[1], x+109,y,page_==1, 7, 65562);

			if (page_ == 1) {
				g.PushOrigin(0,0);
				g.PushFont(10);
					// Centers the 202-px hint horizontally. For example, a game width of 240 gives
					// x = 19.
					DrawAssistFukidashi(g, INVEST_CHECK_TIMING_TEXT,
						(view_.GetGameWidth()-202)/2, view_.GetGameHeight()-19, 202,17, 34, -4);
				g.PopFont();
				g.PopOrigin();
			}
		}
		/// <summary>
		/// value1_ stores the mail count so that Update can notice changes. frame2_ starts a
		/// 50-frame countdown.
		/// </summary>
		protected void InitMailBox() {
			array1_ = GetMailsNumEachType();
			frame2_ = 50;
			value1_ = game.MailManager.GetAllMailsNum();

			scrollList_ = new ext.util.ScrollList(1, 8, value1_,value1_, 22, 1, 131072, 0, true)
				.SetElementSize(218, 22);
			ScrollListElementRender = MailBoxListBoxRender;

			apdat_.ExecEvent(63, null, string.Empty, -1);
		}
		protected bool UpdateMailBox() {
			apdat_.resCom_.seb[2].Frame();

			int maxnum = game.MailManager.GetAllMailsNum();
			// Resyncs the list when mails are added or removed while the box is open. For example,
			// going from 5 mails to 4 with select_ at 4 moves the selection to 3.
			if (value1_ != maxnum) {
				value1_ = maxnum;

				scrollList_.SetElementsNum(maxnum);
				scrollList_.SetElementsMaxNum(maxnum);

				if (select_ > maxnum-1) {
					select_ = maxnum - 1;
				}
			}

			scrollList_.Update();

			if (this.canvas_.CheckKeyPulse(1048576)) {
				var mail = game.MailManager.GetMail(select_);
				if (mail == null) {
					return true;
				}
				// The mail is marked read before dispatch. Type 2 mails run their script in place,
				// and the other types open the mail view.
				mail.read_ = true;

				var mailData = mail.mailData_;

				if (mailData.type_ == 2) {
					game.MailManager.ExecScript(mail, true);
				} else {
					return Push(CreateMail(mail));
				}
			}
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}

			// Counts down once per frame and holds at 0.
			if (frame2_ > 0) {
				frame2_--;
			}

			return true;
		}
		protected void DrawMailBox(Graphics g) {
			int x = 0, y = 0;

			DrawWindow(g, LT("メール")+" "+LT("<0>通", game.MailManager.GetAllMailsNum()), 0);

			x = 16;
			y = 29;

			DrawMailsNumBoxList(g,
				x, y
			);

			x = 4;
			y = 54;

			DrawScrollList(g,
				x, y
			);
		}
		public static SubForm CreateMail(game.Mail mail) {
			return new SubForm(TYPE_MAIL) {
				mail_ = mail
			};
		}

		/// <summary>
		/// The text box is 202x116 with speed 400 in Japanese and 192x110 with speed 600 otherwise.
		/// value1_ is set only for type 1 mails; the category 1 button reads it as the coin price.
		/// </summary>
		protected void InitMail() {
			array1_ = GetMailsNumEachType();

			var mailData = mail_.mailData_;

			string text = LT(mailData.text_, mail_.args_);

			textLay_ = new kairo.unity.ui.TextLayout();
			textLay_.SetAnchor(34);
			textLay_.SetSize(Jp() ? 202 : 192, Jp() ? 116 : 110);

			textLay_.SetFontSize(10);
			textLay_.SetLineSpace(4);
			textLay_.SetSpeed(Jp() ? 400 : 600);
			textLay_.SetColor(AppData.ColorBlack);
			textLay_.SetText(text);

			chara_ = mail_.charaData_;

			if (mailData.type_ == 1) {
				value1_ = mail_.researchData_.GetNumAdditionalCoin();
			}
		}
		/// <summary>
		/// select_ 0 is the first button, which acknowledges and closes. select_ 1 is the second
		/// button, whose action depends on category_: 0 adds a floor, 1 buys off a research delay,
		/// 2 jumps to the research screen. Category 3 has only one button, so select_ 1 has no
		/// action there.
		/// </summary>
		protected bool UpdateMail() {
			textLay_.Frame();

			if (this.canvas_.CheckKeyPulse(1048576)) {
				if (select_ == 0) {
					OnMailButtonClicked(mail_);
					return Pop();
				} else if (select_ == 1) {
					var mailData = mail_.mailData_;
					if (mailData.category_ == 0) {
						// All sub-forms are popped before the add-floor form is pushed, so that
						// form opens with the menus closed.
						apdat_.PopAllSubForms();
						return Push(CreateAddFloor(0));
					} else if (mailData.category_ == 1) {
						// When the coin check fails, a not-enough event runs and the mail stays
						// open.
						if (apdat_.CheckCoin(value1_)) {
							apdat_.SubCoin(value1_);

							var manager = game.ResearchManager.GetInstance();
							var researcher = manager.SearchResearcher(mail_.charaDataId_);
							if (researcher != null) {
								manager.RecoverDelay(researcher);
							}
							game.MailManager.RemoveMail(mail_);

							// The confirmation dialog is pushed before this form pops.
							Push(MakeDialog("遅延が解消されました", "了解", 0, "メッセージ"));

							return Pop();
						} else {
							apdat_.ExecNotEnoughEvent(2);
						}
						return true;
					} else if (mailData.category_ == 2) {
						OnMailButtonClicked(mail_);
						apdat_.Push(new SubForm(TYPE_RESEARCH));
						// The mail box and menu forms are removed so that the research screen
						// replaces them, rather than sitting on top of them.
						apdat_.RemoveSubForm(TYPE_MAIL_BOX);
						apdat_.RemoveSubForm(TYPE_MENU);
						return Pop();
					} else if (mailData.category_ == 3) {
						OnMailButtonClicked(mail_);
						return Pop();
					}
				}
			} else if (this.canvas_.CheckKeyPulse(33554432)) {
				// This key skips the typing animation. Draw registers a touch for it only while
				// the text is still being written.
				textLay_.Flush();
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}
		protected void DrawMail(Graphics g) {
			int x = 0, y = 0;
			var mailData = mail_.mailData_;

			DrawWindow(g, LT("メール")+" "+LT("<0>通", game.MailManager.GetAllMailsNum()), 0);

			x = 16;
			y = 29;

			DrawMailsNumBoxList(g,
				x, y
			);

			x = 8;
			y = 54;

			ext.util.Lib.FillBox(g, x,y,218,147, new int[]{ Color(196, 196, 196, 255),AppData.ColorWhite} );

			int x0 = x + 8;
			int y0 = y + 4;

			apdat_.DrawFukidashi(g, string.Empty, AppData.ColorBlack, x0,y0, 202, 116, 27, 34, true, 0);

			textLay_.SetGraphicsScale(g.GetScale());
			textLay_.Draw(g, x0+(Jp() ? 0 : 5), y0+(Jp() ? 0 : 3));
			if (!textLay_.IsEnd()) {
				surface.GameView.AddTouch(2, kairo.unity.surface.TouchOption.Create().Keys(33554432));
			}

			// A chara id of 0 uses a fixed portrait, an imgId_ other than -1 uses an event image,
			// and anything else falls back to a generic human figure.
			if (chara_.id_ == 0) {
				apdat_.DrawChara(g, x+25,y+143, 38, loopCounter_, 28, 100);
			} else if (chara_.imgId_ != -1){
				apdat_.DrawEventChara(g, x+25,y+143, chara_, false);
			} else {
				apdat_.DrawHuman(g, x+25,y+143, 1, loopCounter_, chara_, 100, -1);
			}

			string tag = LF("10, , +3");
			bool wakuShow = true;

			// Categories 1 and 2 show a role label indexed by type_, which must be 0 or 1. The
			// name is then moved right, beside the label.
			if (mailData.category_ != 3 && mailData.category_ != 0) {
				string[] str = {"秘書","研究員"};
				g.SetColor(AppData.ColorWhite);
				g.DrawStringBold(tag, str[mailData.type_],x+51,y+124, AppData.ColorBlack);
				wakuShow = false;
			}

			g.SetColor(AppData.ColorWhite);
			if (wakuShow) {
				g.DrawStringBold(tag, chara_.name_,x+109,y+124, AppData.ColorBlack,2);
			} else {
				g.DrawStringBold(tag, chara_.name_,x+(Jp()?95:105),y+124, AppData.ColorBlack);
			}

			x = 22;
			y = 207;
			string[][] r = {
				new string[] { "あとで","階を増やす" },
				new string[] { "あとで","追加予算" },
				new string[] { "読み終える","研究開発へ" },
				new string[] { "読み終える" },
			};
			// category_ indexes both this table and strs below, so it must be 0 to 3. A single
			// button is centered at x = 71.
			var labels = r[mailData.category_];
			if (labels.Length == 1) {
				x = 22+49;
			}
			DrawButton(g, labels[0],x,y,94,3, 131072, null);
			if (labels.Length >= 2) {
				if (mailData.category_ == 1) {
					DrawCoinButton(g, labels[1], value1_, x+99, y, 3, 131073);
				} else {
					DrawButton(g, labels[1], x+99,y,94,3, 131073, null);
				}
			}

			// For category 3 the deletion footer appears only when the mail data passes Check(1).
			if (mailData.category_ == 3) {
				if (!mailData.Check(1)) {
					return;
				}
			}

			x = 2;
			y = 241;
			string[] strs = {
				"このメールは階を増やすと削除されます。",
				"このメールは研究終了時に削除されます。",
				"このメールは読み終えると削除されます。",
				"このメールは読み終えると削除されます。",
			};
			apdat_.resGame_.DrawSeb(g, x,y, 4);
			g.PushFont(10);
			g.SetColor(AppData.ColorDarkGray);
			g.DrawString(strs[mailData.category_], x+116,y+12+1, 34);
			g.PopFont();
		}
		public static SubForm CreateResearcherLevelUp(game.Researcher researcher) {
			return new SubForm(TYPE_RESEARCHER_LEVEL_UP) {
				researcher_ = researcher
			};
		}

		/// <summary>
		/// array1_ holds five item slots, where -1 means empty. array2_ holds each slot's animated
		/// offset. The item list scroll list has 6 columns and 4 visible rows.
		/// </summary>
		protected void InitResearcherLevelUp() {
			frame2_ = -1;
			chara_ = researcher_.GetCharacter();
			array1_ = ext.util.Lib.CreateIntArray(5, -1);
			array2_ = new int[array1_.Length];

			ary1_ = apdat_.MakeItemList(false);
			if (!ary1_.IsEmpty()) {
				textAry2_ = MakeItemParamStrs(ary1_.FirstElement() as data.ItemData);
			}

			int size = ary1_.Size();
			scrollList_ = new ext.util.ScrollList(6, 4, size,size, 32, 2, 786432, 4, true)
				.SetElementSize(32, 32).SetScrollBarOffset(4);
			ScrollListElementRender = ResearcherLevelUpItemListBoxRender;

			processStep_ = 0;

			UpdateResearcherLevelUpTexts();

			apdat_.ExecEvent(60, null, string.Empty, -1);
		}
		/// <summary>
		/// Runs a step machine in processStep_. Step 0 is the slot screen and step 1 is picking
		/// items. Steps 2 and 3 slide the empty and then the filled slots. Step 4 consumes the
		/// items and totals their exp. Step 5 drains the exp into the researcher. Step 6 waits on a
		/// level-up, and step 7 slides fresh empty slots back in.
		/// </summary>
		protected bool UpdateResearcherLevelUp() {

			apdat_.resCom_.seb[65].Frame();

			if (processStep_ == 0) {
				if (this.canvas_.CheckKeyPulse(1048576)) {
					select2_ = 0;
					scrollList_.ResetScroll();
					processStep_ = 1;
				}else if (this.canvas_.CheckKeyPulse(33554432)) {

					int setItemsNum = 0;
					for (int i = 0 ; i < array1_.Length ; i++) {
						if (array1_[i] != -1) {
							setItemsNum++;
						}
					}
					// Starting with no items set runs event 22 and stays on step 0.
					if (setItemsNum == 0) {
						apdat_.ExecEvent(22, null, string.Empty, -1);
						return true;
					}
					// value1_ is the total exp, value2_ the number of items consumed, value3_ the
					// remaining exp, value4_ the level before feeding, and value5_ the number of
					// filled slots.
					value1_ = 0;
					value2_ = 0;
					value3_ = 0;
					value4_ = researcher_.GetLevel();
					value5_ = setItemsNum;
					frame_ = 0;
					frame2_ = -1;
					processStep_ = 2;
					SetSoftLabel(0, 0);

				}  else if (apdat_.IsPushSoftLabel(3)) {
					// Leaving the screen returns every slotted item to stock, so nothing is lost.
					for (int i = 0 ; i < array1_.Length ; i++) {
						if (array1_[i] != -1) {
							int itemId = array1_[i];
							var item = apdat_.itemData_[itemId];
							item.AddStock(1);
						}
					}
					return Pop();
				}
			} else if (processStep_ == 1) {
				scrollList_.Update();

				if (this.canvas_.CheckKeyPulse(1048576)) {
					var item = ary1_.ElementAt(select2_) as data.ItemData;
					if (item.GetStock() <= 0) {
						return true;
					}
					bool noEmptySlot = true;
					// An item goes into the first empty slot. Slots are only cleared all at once,
					// so the filled slots are always indices 0 to count-1, which step 4 relies on.
					// When no slot is free, event 23 runs.
					for (int i = 0 ; i < array1_.Length ; i++) {
						if (array1_[i] == -1) {
							array1_[i] = item.id_;
							item.SubStock(1);
							noEmptySlot = false;
							break;
						}
					}
					if (noEmptySlot) {
						apdat_.ExecEvent(23, null, string.Empty, -1);
						return true;
					}
				} else if (apdat_.IsPushSoftLabel(3, 33554432)) {
					processStep_ = 0;
					this.apdat_.DeleteNew(this.apdat_.itemData_);
				} else if (this.canvas_.CheckKeyPulse(67108864)) {
					// Clears every slot and puts each item back into stock.
					for (int i = 0 ; i < array1_.Length ; i++) {
						int itemId = array1_[i];
						if (itemId != -1) {
							var item = apdat_.itemData_[itemId];
							item.AddStock(1);
							array1_[i] = -1;
						}
					}
				}
			} else if (processStep_ == 2) {
				frame_++;

				for (int i = 0 ; i < array2_.Length ; i++) {
					int delayedFrame = frame_ - i * 1;
					if (array1_[i] == -1) {
						array2_[i] = Graph.Easing(0, 43, 5, delayedFrame, 100);
					}
				}
				// Fewer filled slots mean a longer wait. For example, 3 filled slots give t2 = 4,
				// so the step ends at frame 10.
				int t2 = 5 - value5_ + 2;
				if (frame_ > t2 * 1 + 5) {
					frame_ = 0;
					processStep_ = 3;
				}
			} else if (processStep_ == 3) {
				frame_++;
				for (int i = 0 ; i < array2_.Length ; i++) {
					int delayedFrame = frame_ - i * 2;
					if (array1_[i] != -1) {
						array2_[i] = Graph.Easing(0, -157, 5, delayedFrame, -50);
					}
				}
				// Each filled slot is staggered by 2 frames. For example, 3 items end the step
				// after frame 11.
				if (frame_ > value5_ * 2 + 5) {
					frame_ = 0;
					processStep_ = 4;
				}
			} else if (processStep_ == 4) {
				frame_++;
				for (int i = 0 ; i < value5_ ; i++) {
					int delayedFrame = frame_ - i * 3;
					int itemId = array1_[i];
					if (itemId == -1) {
						continue;
					}

					array2_[i] = Graph.Easing(-157, -96, 5, delayedFrame, -50);

					// value2_ <= i counts each slot's exp once, when its delayed animation passes
					// frame 5. A matching attribute doubles the exp, so an item worth 10 gives 20.
					if (delayedFrame > 5 && value2_ <= i) {
						var item = apdat_.itemData_[itemId];
						int exp = item.exp_;
						if (chara_.attribute_ == item.attribute_) {
							exp *= 2;
						}
						value1_ += exp;
						value2_++;
					}
				}
				if (frame_ > value5_ * 3 + 5+20) {
					frame_ = 0;
					value3_ = value1_;
					processStep_ = 5;
				}
			} else if (processStep_ == 5) {
				// frame2_ >= 0 plays the level-up effect (seb 125) through to its last frame.
				// AddExp returning true restarts the effect.
				if (frame2_ >= 0) {
					var seb = apdat_.resCom_.seb[125];
					int maxFrame = seb.GetMaxFrame();
					frame2_++;
					if (frame2_ >= maxFrame) {
						frame2_ = -1;
					}
				}
				frame_++;
				int oldRest = value3_;
				// Each frame adds the drop in remaining exp. The amounts added always sum to
				// value1_ minus the current value3_, so rounding inside the easing loses no exp.
				value3_ = Graph.Easing(value1_, 0, 30, frame_, 0);
				int addExp = oldRest - value3_;
					if (researcher_.AddExp(addExp)) {
						frame2_ = 0;
					}

				// The step ends only after 30 frames and once any level-up effect has finished.
				// The level saved in value4_ decides whether step 6 shows a level-up.
				if (frame_ > 30 && frame2_ == -1) {
					frame_ = 0;
					if (researcher_.GetLevel() > value4_) {
						processStep_ = 6;
					} else {
						ext.util.Lib.InitArray(array1_, -1);
						ext.util.Lib.InitArray(array2_, 43);
						processStep_ = 7;
					}
				}
			} else if (processStep_ == 6) {
				frame_++;
				// The frame counter stops at 10, and the screen waits for the key before resetting
				// the slots.
				if (frame_ >= 10) {
					frame_ = 10;
					if (this.canvas_.CheckKeyPulse(33554432)) {
						frame_ = 0;

						ext.util.Lib.InitArray(array1_, -1);
						ext.util.Lib.InitArray(array2_, 43);
						processStep_ = 7;
					}
				}
			} else if (processStep_ == 7) {
				frame_++;
				for (int i = 0 ; i < array2_.Length ; i++) {
					int delayedFrame = frame_ - i * 1;
					array2_[i] = Graph.Easing(43, 0, 5, delayedFrame, 100);
				}
				// Returns to the slot screen, restores soft label 3, and refreshes the texts for
				// the researcher's new state.
				if (frame_ > array2_.Length * 1 + 5) {
					processStep_ = 0;
					SetSoftLabel(0, 3);
					UpdateResearcherLevelUpTexts();
				}
			}
			return true;
		}
}


}
