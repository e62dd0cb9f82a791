/*
 * A ranking screen with four states: a top summary, a period menu, a paged ranking list and a
 * personal-rank view. Init registers the stored high score with the server if one exists. Connect
 * starts a JThread whose Run sets connected_ and clears th_. Update ignores input while th_ is
 * set, then calls Connected exactly once to parse recv_ according to the current state_. Draw
 * routines read the same fields, and they show a busy message instead of data while a request is
 * pending. page_ picks the score kind: 0 is points, 1 is money.
 */
using System;
using java.lang;
using kairo.common;
using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity;
using kairo.unity.surface;
using ext.util;
using main;

namespace form
{
    public class RankForm : MyFormBase , JRunnable 
    {
        /// <summary>
        /// The key codes sit above the low 16 bits, so the touch handlers can mask off small
        /// offsets added to KEY_UP.
        /// </summary>
        private const int KEY_UP = 131072;
        private const int KEY_DOWN = 524288;
        private const int KEY_SELECT = 1048576;

        private static int STATE_TOP = 0;
        private static int STATE_RANK_MENU = 1;
        private static int STATE_RANK = 2;
        private static int STATE_MY_RANK = 3;
        private int frame_;
        private int page_;
        private int state_;
        private int topMenuSelect_;
        /// <summary>
        /// One row per state value (0–3), indexed by state_ in SetSoftLabel; each row holds indices
        /// for the left and right labels in AppData.softLabels_.
        /// </summary>
        private static int[][] softLabels_ = new int[][]{new int[]{(0), (3)}, new int[]{(0), (3)}, new int[]{(12),(3)},new int[]{(0), (3)}};
        private static string [] TOP_MENU = new string []{
"自分の順位を表示",
"ランキングを表示",
};
        private static int TOPMENU_MY_RANK = 0;
        private static int TOPMENU_RANK = 1;
        
        private int rankMenuSelect_;
        private static string [] RANK_MENU = new string []{
"1週間",
"歴代",
};
        private string [] myRank_;

        /// <summary>
        /// Signed rank movement for the weekly and all-time rankings, in RANK_MENU order; a
        /// positive value means the rank number got smaller.
        /// </summary>
        private long [] rankChanges_;

        private static int MYRANK_TODAY = 0;
        private static int MYRANK_WEEK = 1;
        private static int MYRANK_MONTH = 2;
        private static int MYRANK_ALL = 3;
        private static int MYRANK_END = 4;
        private int rankPage_;
        private int rankPageNext_;
        private string [][] rankData_;
        private int rankFocus_;
        private int nextRankFocus_;
        private static int RANKFOCUS_MY = 0;
        private static int RANKFOCUS_HIGH = 1;
        
        private string url_;
        
        private byte[] recv_;
        private JThread th_;
        private bool connected_;
        public bool isDraw_;
        
        private bool darken_;
        public bool registered_;
        public bool rankUp_;
 
        /// <summary>
        /// Base constructor argument is passed through unchanged.
        /// </summary>
        public RankForm () : base (3)
        {
        }

		public override string ToString()
		{
			return "RankForm:" + state_;
		}

		public override bool Init()
        {
			base.Init();
            
            topMenuSelect_ = (0);
            rankMenuSelect_ = (0);
        
            connected_ = (false);
            registered_ = (false);
            rankUp_ = (false);
            
            // Sized by MYRANK_ALL (3), so index 3 is out of range until a server reply replaces
            // the array; DrawStateTop falls back to a placeholder for that case.
            myRank_ = new string[MYRANK_ALL];
            for (int i = (0);i < myRank_.Length;i++)
            {
                myRank_[i] = (LT("<0>位/<1>位", "---\t---"));
            }
            
            rankChanges_ = new long[RANK_MENU.Length];
            for (int i = 0; i < rankChanges_.Length; i++)
            {
                rankChanges_[i] = 0L;
            }            
            ChangeState(STATE_TOP);
 
            
            // A positive stored high score is sent as soon as the form opens; the reply is parsed
            // by the STATE_TOP branch of Connected.
            long highScore = apdat_.GetHighScore();
            if (highScore > 0)
            {
                Connect(apdat_.CgiRegistScoreURL(JString.ValueOf(page_), JString.ValueOf(highScore), "0"));
            }
            
            return (true);
        }
		
        public override bool Update()
        {
			base.Update();
            // While a request thread is running, no input is processed.
            if (th_ != null)
            {
                return (true);
            }
            // The completed request is handled once, then recv_ and the flag are reset so the next
            // frame resumes normal input.
            if (connected_)
            {
                Connected();
                recv_ = null;
                connected_ = false;
                return (true);
            }
            if (dialog_ != null)
            {
                dialog_ = null;
            }
            darken_ = false;
			
			// Wraps before overflow: at int.MaxValue - 1 the next value is int.MaxValue %
			// int.MaxValue = 0.
			frame_ = (frame_ + (1)) % (int.MaxValue);
            if (state_ == STATE_TOP)
            {
				UpdateStateTop();
            }
            else if (state_ == STATE_RANK_MENU)
            {
                if (canvas_.CheckKeyRepeat(KEY_UP))
                {
					// Adding the length keeps the result non-negative: from 0 with two entries, (0
					// - 1 + 2) % 2 = 1.
					rankMenuSelect_ = (rankMenuSelect_ - (1) + RANK_MENU.Length) % RANK_MENU.Length;
                }
                if (canvas_.CheckKeyRepeat(KEY_DOWN))
                {
					rankMenuSelect_ = (rankMenuSelect_ + (1)) % RANK_MENU.Length;
                }
                if (canvas_.CheckKeyPulse(KEY_SELECT))
                {
					// Menu entry 0 requests the weekly ranking; any other entry requests the
					// all-time one. The ranking starts at page "0".
					int mode = (rankMenuSelect_ == 0) ? (MYRANK_WEEK) : (MYRANK_ALL);
					nextRankFocus_ = RANKFOCUS_HIGH;
					Connect(apdat_.CgiRankingURL(JString.ValueOf(page_), JString.ValueOf(mode), "0"));
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
					ChangeState(STATE_TOP);
                }
            }
            else if (state_ == STATE_MY_RANK)
			{
                if (apdat_.IsPushSoftLabel(3))
                {
					ChangeState(STATE_TOP);
                }
			}
            else if (state_ == STATE_RANK)
            {
                UpdateStateRank();
			}
            return (true);
        }
		
	
		public void Connected()
		{
			// Restores the soft labels that Connect blanked, whether or not the request succeeded.
			SetSoftLabel();
			if (Http.PopErrorCode() != 0)
			{
				Push(Http.PopErrorText());
				return;
			}
			
			try
			{
				if (state_ == STATE_TOP)
				{
					// The first reply line holds comma-separated "a|b" pairs, and each becomes one
					// myRank_ entry. The array length follows the reply, not MYRANK_ALL.
					string only = StringUtil.Split(JString.New(recv_), "\n")[(0)];
					string[] strs = StringUtil.Split(only, ",");
					
					myRank_ = new string[strs.Length];
					for (int i = (0); i < myRank_.Length; i++)
					{
                        string[] t = StringUtil.Split(JString.New(strs[i]), "|");
                        myRank_[i] = (LT("<0>位/<1>位", t[(0)] + "\t" + t[(1)]));
					}
					
					// The second reply line is the server's score, stored as the network high
					// score for the current page_ kind.
					long newScore = JLong.ParseLong(StringUtil.Split(JString.New(recv_), "\n")[(1)]);
					if (page_ == 0)
					{
						apdat_.SetNetHighScore(newScore);
                        // If the server holds a better score than the local one, the local score
                        // is raised and the stored name string for that kind is overwritten.
                        if (apdat_.GetHighScore() < newScore)
                        {
                            apdat_.SetHighScore(newScore);
                            apdat_.sysSave_.strs[0] = "[以前のスコア]";
                        }
					}
					else if (page_ == 1)
					{
						apdat_.SettMoneyNetHighScore(newScore);
						if (apdat_.GetMoneyHighScore() < newScore)
						{
							apdat_.SetMoneyHighScore(newScore);
							apdat_.sysSave_.strs[1] = "[以前のスコア]";
						}
					}
					
					// Reply entries 1 and 3 feed the two displayed rankings, and their rank
					// numbers are kept in save slots 4 and 5.
					int[] index = new int[]{(1), (3)};
					int[] rankVal = new int[]{4, 5};
					for (int i = (0); i < index.Length; i++)
					{
                        string[] w = StringUtil.Split(JString.New(strs[index[i]]), "|");
						
						long val = JLong.ParseLong(w[(0)]);
						// Zero means no previous rank was stored, so the first value is recorded
						// without reporting a change.
						if (apdat_.sysSave_.lngs[rankVal[i]] == 0)
						{
							apdat_.sysSave_.lngs[rankVal[i]] = val;
						}
                        else if (val != apdat_.sysSave_.lngs[rankVal[i]])
                        {
                            // The change is old minus new: rank 120 becoming 95 gives +25 and sets
                            // rankUp_, while 95 becoming 120 gives −25.
                            rankChanges_[i] = apdat_.sysSave_.lngs[rankVal[i]] - val;
                            if (rankChanges_[i] > 0)
                            {
                                rankUp_ = true;
                            }
                            Log.Info("ランク変動 = " + rankChanges_[i]);
							apdat_.sysSave_.lngs[rankVal[i]] = val;
						}
					}

					registered_ = true;

					apdat_.SaveSystem();
				}
				else if (state_ == STATE_RANK_MENU || state_ == STATE_RANK)
				{
					// Ranking replies hold "currentPage,nextPage" on the first line and
					// comma-separated "rank|score|name" records on the second.
					string [] strs = StringUtil.Split(JString.New(recv_), "\n");
					string [] st = StringUtil.Split(strs[(0)], ",");
					rankPage_ = JInteger.ParseInt(st[(0)]);
					rankPageNext_ = JInteger.ParseInt(st[(1)]);
					strs = StringUtil.Split(strs[(1)], ",");
					rankData_ = new string[strs.Length][];
					for (int i = (0); i < rankData_.Length; i++)
					{
						rankData_[i] = StringUtil.Split(strs[i], "|");
						// The score is reformatted with thousands separators for display, and the
						// name field is Base64-decoded into text.
						rankData_[i][(1)] = Comma(JLong.ParseLong(rankData_[i][(1)]));
                        rankData_[i][(2)] = JString.New(Base64.Decode(rankData_[i][(2)]));
					}
					// The focus requested before the call takes effect only once data has arrived.
					rankFocus_ = nextRankFocus_;	
					ChangeState(STATE_RANK);
				}
			}
			catch (Exception e)
			{
				// Any parse failure, such as a missing line or field, is logged and reported
				// through a dialog that the next Update clears.
				Log.Info(e);
				dialog_ = MakeDialog("エラーが発生しました", "了解", 0, "メッセージ");
				Push(dialog_);
			}
		}
		
		public override void Draw(Graphics g)
        {
            // The origin is reset both before and after drawing, and the finally block restores it
            // even if _draw throws.
            g.SetOrigin(0,0);
			try
			{	
				_draw(g);
			}
			finally {
				g.SetOrigin(0,0);
			}
		}
		
        private void _draw(Graphics g)
        {
            base.Draw(g);

            // While a dialog is shown, only the base drawing runs.
            if (dialog_ != null)
            {
                return;
            }
            
			Font font = g.GetFont(null);

            long netHighScore = apdat_.GetNetHighScore();
            long highScore = apdat_.GetHighScore();
			if (page_ == 1)
			{
				netHighScore = apdat_.GettMoneyNetHighScore();
				highScore = apdat_.GetMoneyHighScore();
			}


			if (state_ == STATE_TOP)
			{
				DrawStateTop(g);
			}
			else if (state_ == STATE_RANK_MENU)
			{
				string str = "現在のﾌﾟﾚｲﾎﾟｲﾝﾄ";
                DrawWindow(g, 180, 180, str, 8, 8, 8, WNDFLAG_BOX);
				int header = 90;

				g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
				g.DrawString(LF(",-20"), "いつのﾗﾝｷﾝｸﾞ", 84, header);
                g.DrawString(LF(",-20"), "を見ますか？", 84, header + 16);

				// The menu is drawn only when no request is running or waiting to be handled.
				if (th_ == null && !connected_)
				{
					header = 138;
					int lm = 10;
					int pad = 6;
                    // Box height works out to 10 + 18 × 2 + 10 − 2 = 54, so the frame spans y 142
                    // to 184.
                    int height = lm + (12 + pad) * RANK_MENU.Length + lm - 2;
                    apdat_.DrawBox(g, 67, header + 4, 174, header + height - 8, 0);

                    for (int i = (0); i < RANK_MENU.Length; i++)
                    {
						int offsetY = header + (12 + pad) * i + lm;
						if (i == rankMenuSelect_)
						{
							g.SetColor(Graphics.GetColorOfRGB(205, 235, 111));
							g.FillRect(72, offsetY - 1, 97, 14);
						}
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
                        g.DrawString(RANK_MENU[i], 120, offsetY, Graphics.HCENTER);
                        // Each touch area reports KEY_UP + i; GetTouchValue and SetTouchValue mask
                        // off i and map the area to rankMenuSelect_.
                        surface.GameView.AddTouch(g, 12, 72, offsetY, 97, 14, KEY_UP + i, TouchOption.Create().Margin(20, 20, 10, 10));
					}
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString("通信中", 120, 156, Graphics.HCENTER);
				}

			}
			else if (state_ == STATE_MY_RANK)
			{

				string str = "現在のﾌﾟﾚｲﾎﾟｲﾝﾄ";
                DrawWindow(g, 180, 180, str, 8, 8, 8, WNDFLAG_BOX);
                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.DrawString("順位", 108, 66);
                g.SetColor(Graphics.GetColorOfRGB(0, 90, 255));
                g.DrawLine(43, 84, 196, 84, 1);

                for (int i = 0; i < RANK_MENU.Length; i++)
				{
                    g.SetColor(Graphics.GetColorOfRGB(0, 90, 255));
                    g.DrawString(RANK_MENU[i], 106 - font.StringWidth(LT(RANK_MENU[i])), 98 + 26 * i + 6 - 12);
                    g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(myRank_[i], 120 - font.StringWidth(myRank_[i]) / 2 + 38, 98 + 26 * i + 6 - 12);
                }
				surface.GameView.AddTouch(5, 22, TouchOption.Create(2));
			}
			else if (state_ == STATE_RANK)
			{
				DrawStateRank(g);
			}
            
            // darken_ is set only by the select branch of UpdateStateTop and is cleared at the
            // start of the next idle Update, so the overlay lasts at most until then.
            if (darken_)
            {            	
				g.SetOffsetPos(0, 0);
                g.ClearClip();
            	g.SetColor(0, 0, 0, 128);
            	g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
            }
        }

		
		private bool UpdateStateTop()
		{
            // An animation from the shared resources is advanced once per top-state update.
            apdat_.resCom_.seb[3].Frame();
			if (canvas_.CheckKeyRepeat(KEY_UP))
			{
				topMenuSelect_ = (topMenuSelect_ - (1) + TOP_MENU.Length) % TOP_MENU.Length;
			}
            else if (canvas_.CheckKeyRepeat(KEY_DOWN))
			{
				topMenuSelect_ = (topMenuSelect_ + (1)) % TOP_MENU.Length;
			}
            // Selecting always opens the weekly ranking at page 0, whatever topMenuSelect_ holds.
            // The state changes first, so the screen shows the busy message while the request
            // runs.
            if (canvas_.CheckKeyPulse(KEY_SELECT))
			{
				darken_ = true;
				rankMenuSelect_ = 0;
				nextRankFocus_ = RANKFOCUS_HIGH;
				ChangeState(STATE_RANK);
                Connect(apdat_.CgiRankingURL(JString.ValueOf(page_), JString.ValueOf(MYRANK_WEEK), "0"));
			}
            else if (apdat_.IsPushSoftLabel(3))
			{
				// The return key leaves the form through Pop.
				return (Pop());
			}
			
			return (true);
		}
		
		private void DrawStateTop(Graphics g)
		{
			int w = 214;

            int lm = 196;
			// Centers a 196-wide area inside 214: 107 − 98 = 9.
			int margin = (w / 2) - (lm / 2);


			long netHighScore = apdat_.GetNetHighScore();
			long highScore = apdat_.GetHighScore();

            string name = apdat_.sysSave_.strs[0 + page_];
            // A local best above the registered one is marked as not yet registered.
            if (netHighScore < highScore)
            {
                name += ((Jp() ? "" : " ") + LT("(未登録)"));
            }
			g.SetColor(AppData.DEF_COLOR_BLACK);
            g.DrawString(LF("10, , +1"), name, (w / 2), 33, Graphics.HCENTER);
			
			g.SetColor(223, 220, 220);
            g.DrawRect2(13, 49, 188, 26);


			g.SetColor(60, 100, 200);
			g.DrawString("ﾊｲｽｺｱ", 45, 56);

			string str = "";
            if (page_ == 0)
			{
                str = LT("<0>pt", Comma(highScore));
			}
            else if (page_ == 1)
			{
                str = YEN(highScore);
			}
			g.SetColor(200, 100, 60);
			g.DrawString(str, 173, 57, Graphics.RIGHT);

			g.SetColor(AppData.DEF_COLOR_BLACK);
			g.DrawString("順位", w / 2, 83, Graphics.HCENTER);
            g.SetColor(0, 89, 255);
            g.DrawLine(15, 101, 199, 101, 1);


			if (th_ == null && !connected_)
			{
                int offsetY = 34;
				for (int i = 0; i < RANK_MENU.Length; i++)
				{
					int idx = 20;
                    int iy = 107 + i * offsetY;

					g.SetColor(0, 89, 255);
                    g.DrawString(RANK_MENU[i], idx, iy);
                    // Row i shows myRank_[1] or myRank_[3], the same reply entries Connected uses
                    // for rank changes.
                    int[] index = new int[]{(1), (3)};
					int rank = index[i];
					string rankStr;
					if (rank < myRank_.Length)
					{
						rankStr = myRank_[rank];
					}
					else
					{
						rankStr = "---位/---位";
					}
					g.SetColor(AppData.DEF_COLOR_BLACK);
                    g.DrawString(rankStr, idx + 109, iy, Graphics.HCENTER);
					if (rankChanges_[i] != 0)
					{
						long ch = rankChanges_[i];
						// Upward moves are drawn with the "<$0>" format in blue, and downward
						// moves with their magnitude in red.
						if (ch > 0)
						{
							g.SetColor(196, 207, 255);
                            g.DrawString(LT("<$0>", ch), idx + 179, iy + 17, Graphics.RIGHT);
						}
						else 
						{
							g.SetColor(255, 183, 183);
                            g.DrawString(LT("前回から <0> ﾀﾞｳﾝ!", -ch), idx + 179, iy + 17, Graphics.RIGHT);
						}
					}
				}
			}
			else
			{
				g.SetColor(AppData.DEF_COLOR_BLACK);
				g.DrawString("通信中", w / 2, 137, Graphics.HCENTER | Graphics.BOTTOM);
			}


			g.SetColor(AppData.DEF_COLOR_BLACK);
		}
		
		
		private bool UpdateStateRank()
		{
			// Previous-page requests are allowed only past page 0; next-page requests only when
			// the server did not report −1 for the next page.
			if (canvas_.CheckKeyPulse(KEY_UP) && rankPage_ > 0)
			{
				Connect(apdat_.CgiRankingURL(JString.ValueOf(page_), JString.ValueOf((rankMenuSelect_ == 0) ? (MYRANK_WEEK) : (MYRANK_ALL)), JString.ValueOf(rankPage_ - 1)));
			}
			else if (canvas_.CheckKeyPulse(KEY_DOWN) && rankPageNext_ != -1)
			{
				Connect(apdat_.CgiRankingURL(JString.ValueOf(page_), JString.ValueOf((rankMenuSelect_ == 0) ? (MYRANK_WEEK) : (MYRANK_ALL)), JString.ValueOf(rankPageNext_)));
			}
            else if (apdat_.IsPushSoftLabel(12))
            {
                // Soft label 12 switches to the all-time ranking, so the left label changes to 13,
                // the key for switching back. Label 13 does the reverse.
                SetSoftLabel(main.AppData.softLabels_[13], main.AppData.softLabels_[3], null, null);
                rankMenuSelect_ = (1);
                Connect(apdat_.CgiRankingURL(JString.ValueOf(page_), JString.ValueOf(MYRANK_ALL), "0"));
            }
            else if (apdat_.IsPushSoftLabel(13))
			{
                SetSoftLabel(main.AppData.softLabels_[12], main.AppData.softLabels_[3], null, null);
                rankMenuSelect_ = (0);
                Connect(apdat_.CgiRankingURL(JString.ValueOf(page_), JString.ValueOf(MYRANK_WEEK), "0"));
            }
            else if (apdat_.IsPushSoftLabel(3))
			{
				// All forms are redrawn before the return to the top state.
				formMan_.DrawAllForms();
				ChangeState(STATE_TOP);
			}
			return (true);
		}
		
		private void DrawStateRank(Graphics g)
		{
            int[] res = DrawWindow(g, 180, 220, system.BririlinText.LT("<0>のﾗﾝｷﾝｸﾞ", system.BririlinText.LT(RANK_MENU[rankMenuSelect_])), 8, 8, 8, WNDFLAG_BOX);

			if (th_ == null && !connected_ && rankData_ != null)
			{
                if (rankPage_ > 0)
                {
                    // Page-change touch areas are added only when the matching page move is
                    // possible.
                    surface.GameView.AddTouch(g, 5, 0, 0, view_.GetGameWidth(), 66, 17);
                }
                if (rankPageNext_ != -1)
                {
                    surface.GameView.AddTouch(g, 5, 0, 213, view_.GetGameHeight(), view_.GetGameHeight() - 213 + 30, 19);
                }

                Font font = g.GetFont(null);
				int offsetY = 52;
				for (int i = 0; i < rankData_.Length; i++)
				{
					long self = -1;
					if (page_ == 0)
					{
						self = apdat_.sysSave_.lngs[AppData.SAVEDATAL_HIGH_SCORE];
					}
					if (page_ == 1)
					{
						self = apdat_.sysSave_.lngs[AppData.SAVEDATAL_HIGH_SCORE_MONEY];
					}
                    // The player's stored high score is compared with each score after removing
                    // the separators; every matching row is highlighted.
                    if (self == JLong.ParseLong(StringUtil.Replace(rankData_[i][(1)], ",", "")))
					{
						g.SetColor(255, 187, 76);
                        g.FillRect(48, offsetY - 1, 148, 13);
					}
					string str;
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
                    str = LT("<0>位", rankData_[i][(0)]);
					g.DrawString(str, 50, offsetY);
					g.SetColor(Graphics.GetColorOfRGB(0, 90, 255));
					g.DrawString(rankData_[i][(2)], 50 + font.StringWidth(str), offsetY);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					if (page_ == 0)
					{
                        str = LT("<0>pt", rankData_[i][(1)]);
					}
					else if (page_ == 1)
					{
                        str = YEN(JLong.ParseLong(StringUtil.Replace(rankData_[i][(1)], ",", "")));
					}
					g.DrawString(str, 190 - font.StringWidth(str), offsetY);
					offsetY += 13;
				}
			}
			else
			{	
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				// Centers the busy message vertically between the box edges returned by
				// DrawWindow.
				g.DrawString("通信中", 120, res[MyFormBase.WNDRET_BOX_TOP] + (res[MyFormBase.WNDRET_BOX_BOTTOM] - res[MyFormBase.WNDRET_BOX_TOP]) / 2, Graphics.HCENTER | Graphics.BOTTOM);
			}
		}
		
		public override bool Resume()
        {
			base.Resume();
            return (true);
        }
        
        public override bool Finish()
        {
			base.Finish();
            return (true);
        }
		
        /// <summary>
        /// Every state change refreshes the soft labels from the softLabels_ row for the new state.
        /// </summary>
        private void ChangeState(int state)
        {
            state_ = (state);
            SetSoftLabel();
        }
        
        private void SetSoftLabel()
        {
			int[] sl = softLabels_[state_];
            if (sl == null)
            {
            	return;
            }
            int le = sl[(0)];
            int ri = sl[(1)];
            // In the ranking state the left label depends on the focus and period: label 10 when
            // focus is on the player's own rank, otherwise 12 for the weekly list and 13 for the
            // all-time one.
            if (state_ == STATE_RANK)
            {
            	if (rankFocus_ == RANKFOCUS_MY)
	            {
		            le = 10;
	            }
                else if (rankMenuSelect_ == 0)
                {
                    le = 12;
                }
                else if (rankMenuSelect_ == 1)
                {
                    le = 13;
                }
            }

			SetSoftLabel(main.AppData.softLabels_[le], main.AppData.softLabels_[ri], null, null);
        }

		private void Connect(string url)
		{
			// Clearing connected_ and blanking the labels before starting the thread keeps Update
			// from acting on a previous result. It also keeps the soft keys inactive until
			// Connected restores them.
			url_ = (url);
			connected_ = (false);
			SetSoftLabel("", "", null, null);
            th_ = new JThread(this);
            th_.Start();
		}
		
		
		public void Run()
		{
			try
			{
			}
			catch (Exception throwable)
			{
				if (Config.PRINT)
				{
					Log.Info(throwable);
				}
			}
			finally {
				// The finally block always marks the request complete and drops the thread
				// reference, even after an exception, which is what Update waits for.
				connected_ = (true);
				th_ = null;
			}
		}
		
		public override int GetTouchValue(int type, int index)
        {
            // Only the high 16 bits are compared, so areas registered as KEY_UP + i all match
            // KEY_UP. The selection returned is topMenuSelect_ in the top state and
            // rankMenuSelect_ otherwise.
            type = (int)(type & 0xffff0000);
            switch (type)
            {
                case KEY_UP:
					{
						if (state_ == STATE_TOP)
						{
							return topMenuSelect_;
						}
						else
						{
							return rankMenuSelect_;
						}
					}
            }
            return base.GetTouchValue(type, index);
        }
        
        public override void SetTouchValue(int type, int value)
        {
            // Uses the same masking and state split as GetTouchValue, and all other types go to
            // the base class.
            type = (int)(type & 0xffff0000);
            switch (type)
            {
                case KEY_UP:
					{
						if (state_ == STATE_TOP)
						{
							topMenuSelect_ = (value);
						}
						else
						{
    	                	rankMenuSelect_ = (value);
						}
						break;
					}
                default:
					{
		                base.SetTouchValue(type, value);
						break;
					}
            }
        }

		public override int GetHashCode()
		{
        	return base.GetHashCode();
		}
	}
}
