/*
 * Runs every screen of the friend feature from one form class whose type_ picks the screen:
 * nickname entry and rename, the paged friend list, ID search, the apply, approve and refuse
 * dialogs, error reports, and the play-time and new-friend bonus animations. Each frame, Update
 * runs the input branch for type_ and Draw renders the matching branch inside a 240x240 area
 * centred in the game view. Both must handle the same type_ values, and for the friend list they
 * must map rows to friends the same way. Network and save work runs on a JThread held in th_;
 * while it is non-null, input is ignored, the connect indicator is drawn and both soft labels use
 * the waiting pair. Screens chain by pushing new FriendForm instances, with friend_ or value1_ set
 * before the push, and close themselves with Pop.
 */
using System;
using java.lang;
using kairo.unity.ui;
using kairo.unity.io;
using system.friend;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.util;
using kairo.unity.graph;
using form;
using main;
using GameView = surface.GameView;

namespace system.form
{
	/// <summary>
	/// All screens share one instance's fields, and which of them mean anything depends on type_:
	/// friend_ is only set for the apply, approve, refuse and new-friend screens, value1_ only for
	/// TYPE_PLAY_BONUS2, textLay_ only for the error and explanation screens.
	/// </summary>
	public class FriendForm : MyFormBase
	{
		/// <summary>
		/// Form id passed to the base constructor for every instance. The TYPE_ values that follow
		/// index softLabels_ rows and select the Update and Draw branches, so they must stay 0..15
		/// and in step with that table.
		/// </summary>
		public static int FORMID_FRIEND = 901;
		public static int TYPE_INPUT_NAME = 0;
		public static int TYPE_RENAME = 1;
		public static int TYPE_FRIEND_LIST = 2;
		public static int TYPE_SEARCH = 3;
		public static int TYPE_APPLY = 4;
		public static int TYPE_APPLY_CONFIRM = 5;
		public static int TYPE_APPROVE = 6;
		public static int TYPE_APPROVE2 = 7;
		public static int TYPE_REFUSE = 8;
		public static int TYPE_REFUSE2 = 9;
		public static int TYPE_ERROR_MSG = 10;
		public static int TYPE_ABOUT_FRIEND = 11;
		public static int TYPE_PLAY_BONUS1 = 12;
		public static int TYPE_PLAY_BONUS2 = 13;
		public static int TYPE_NEW_FRIEND_BONUS1 = 14;
		public static int TYPE_NEW_FRIEND_BONUS2 = 15;
		/// <summary>
		/// One {left, right} pair of AppData.softLabels_ indices per TYPE_ value, in TYPE_ order.
		/// Only the friend-list row uses 16, which Update checks with IsPushSoftLabel(16) to open
		/// the rename screen; rows written new int[2] are {0,0}.
		/// </summary>
		private static int[][] softLabels_ = new int[][]{new int[]{0,3},new int[]{0,3},new int[]{16,3},new int[]{0,3},new int[]{0,3},new int[]{0,3},new int[]{0,3},new int[2],new int[]{0,3},new int[]{0,3},new int[]{0,3},new int[]{0,3},new int[2],new int[2],new int[2],new int[2]};
		/// <summary>
		/// Frame counts for the timed screens: choices and confirmation are accepted once frame_
		/// reaches 24, and TYPE_PLAY_BONUS2 and TYPE_NEW_FRIEND_BONUS2 wait for 50 unless FIRE
		/// skips ahead.
		/// </summary>
		private static int PLAY_BONUS_END_FRAME = 24;
		private static int PLAY_BONUS2_END_FRAME = 50;
		/// <summary>
		/// Rows per friend-list page. The list cursor has one more position, FRIEND_LIST_MAX
		/// itself, which stands for the two footer buttons chosen by select2_.
		/// </summary>
		private static int FRIEND_LIST_MAX = 5;
		/// <summary>
		/// Screen selector read by Init, Update, Draw and the softLabels_ lookup; TYPE_APPROVE also
		/// reads it on its child form next_.
		/// </summary>
		public int type_;
		/// <summary>
		/// Animation counter advanced once per Update on the timed screens, wrapped with %
		/// int.MaxValue so it stays non-negative.
		/// </summary>
		private int frame_;
		/// <summary>
		/// Cursor within the current screen: 0 or 1 on two-choice screens (field or confirm first,
		/// OK or cancel second), or 0..FRIEND_LIST_MAX on the friend list.
		/// </summary>
		private int select_;
		/// <summary>
		/// Footer button (0 or 1) on the friend list. On TYPE_SEARCH a non-zero value set through
		/// SetTouchValue makes the next FIRE send the introduction mail.
		/// </summary>
		private int select2_;
		/// <summary>
		/// Zero-based friend-list page; a row's overall slot is page_ * FRIEND_LIST_MAX + row.
		/// </summary>
		private int page_;
		/// <summary>
		/// Ticket amount shown and granted by TYPE_PLAY_BONUS2, set by the TYPE_PLAY_BONUS1 form
		/// before it pushes this one.
		/// </summary>
		private int value1_;
		/// <summary>
		/// Frame counter for looping sprite animation and the DrawCommand highlight; unlike frame_
		/// it advances on every screen.
		/// </summary>
		private int loopCounter_;
		/// <summary>
		/// Child pushed by TYPE_APPROVE (TYPE_APPROVE2 after approval, TYPE_REFUSE after
		/// declining). While it is non-null, the next Update handles the return from that child
		/// instead of reading keys.
		/// </summary>
		private FriendForm next_;
		/// <summary>
		/// Depending on type_, the nickname being entered, the friend ID typed on the search
		/// screen, or the sub line of an error form.
		/// </summary>
		private string text_;
		/// <summary>
		/// Search ID with commas removed, read by the search job so that text_ keeps what the user
		/// typed.
		/// </summary>
		private string text2_;
		/// <summary>
		/// Prepared layout for the error message and the about-friend text; other screens leave it
		/// null.
		/// </summary>
		private TextLayout textLay_;
		/// <summary>
		/// FriendData singleton fetched in Init; null until Init runs.
		/// </summary>
		private FriendData friendData_;
		/// <summary>
		/// Friend the dialog is about, set by the form that pushes this one.
		/// </summary>
		public Friend friend_;
		/// <summary>
		/// Background network or save job. Each job sets it before Start and clears it in its
		/// finally, so non-null means work is pending, and Update, Draw and the soft labels switch
		/// to waiting mode.
		/// </summary>
		private JThread th_;
		/// <summary>
		/// Sprite resources shared by all instances, loaded once from friend.dat by LoadResource
		/// and null if loading failed.
		/// </summary>
		internal static ResourceManager resFriend_;
		/// <summary>
		/// Indices into resFriend_.seb for each sprite set drawn below.
		/// </summary>
		internal static int RESFRIEND_SEB_TRIAL = 0;
		internal static int RESFRIEND_SEB_STUDENT = 1;
		internal static int RESFRIEND_SEB_OBJ01 = 2;
		internal static int RESFRIEND_SEB_EXCLAMATION_MARK00 = 3;
		internal static int RESFRIEND_SEB_EFFECT00 = 4;
		internal static int RESFRIEND_SEB_FOUNDATION = 5;
		internal static int RESFRIEND_SEB_JUMP_ASSIST00 = 6;
		internal static int RESFRIEND_SEB_JUMP_ASSIST01 = 7;
		internal static int RESFRIEND_SEB_TALK_ASSIST00D = 8;
		internal static int RESFRIEND_SEB_TALK_ASSIST00R = 9;
		internal static int RESFRIEND_SEB_TALK_ASSIST01D = 10;
		internal static int RESFRIEND_SEB_TALK_ASSIST01R = 11;
		internal static int RESFRIEND_SEB_CLAP_ASSIST00D = 12;
		internal static int RESFRIEND_SEB_CLAP_ASSIST00R = 13;
		internal static int RESFRIEND_SEB_CLAP_ASSIST01D = 14;
		internal static int RESFRIEND_SEB_CLAP_ASSIST01R = 15;
		internal static int RESFRIEND_SEB_TICKET = 16;
		internal static int RESFRIEND_SEB_NUM_TICKET = 17;
		internal static int RESFRIEND_SEB_GET = 18;
		/// <summary>
		/// Packed colours built once through Graphics.GetColorOfRGB.
		/// </summary>
		public static int COLOR_WHITE = Graphics.GetColorOfRGB(255,255,255);
		public static int COLOR_BLACK = Graphics.GetColorOfRGB(0,0,0);
		public static int COLOR_RED = Graphics.GetColorOfRGB(255,0,0);
		public static int COLOR_GREEN = Graphics.GetColorOfRGB(0,255,0);
		public static int COLOR_BLUE = Graphics.GetColorOfRGB(0,0,255);
		public static int COLOR_AQUA = Graphics.GetColorOfRGB(0,128,255);
		/// <summary>
		/// Leaves type_ at 0, which is TYPE_INPUT_NAME; MakeErrorMsgForm uses this constructor and
		/// sets type_ afterwards.
		/// </summary>
		public FriendForm() : base (FORMID_FRIEND) {}
		/// <summary>
		/// select_ starts at 0, so each two-choice dialog opens with the first choice highlighted.
		/// </summary>
		public FriendForm(int type) : base (FORMID_FRIEND) {
			type_ = type;
			select_ = 0;
		}
		public override string ToString () {return "FriendForm:" + type_;}

		/// <summary>
		/// Return buffer reused by DrawRandomFriend: x, y, width, height.
		/// </summary>
		private static int[] drawRandomFriend_result = new int[4];

		/// <summary>
		/// Builds a TYPE_ERROR_MSG form whose main text is laid out in a 140x44 box, with msg_sub
		/// drawn as one grey line beneath. MakeErrorDialog calls it when a message contains an
		/// '&amp;' separator.
		/// </summary>
		public static FriendForm MakeErrorMsgForm(string msg, string msg_sub) {
			FriendForm form = new FriendForm();
			form.type_ = TYPE_ERROR_MSG;
			form.textLay_ = new TextLayout();
			form.textLay_.SetSize(140, 44);
			form.textLay_.SetColor(COLOR_BLACK);
			form.textLay_.SetAnchor(34);
			form.textLay_.SetLineSpace(4);
			form.textLay_.SetText(msg);
			form.textLay_.Flush();
			form.text_ = msg_sub;
			return form;
		}

		/// <summary>
		/// Loads friend.dat into resFriend_ the first time it is called. On any exception
		/// resFriend_ is set back to null, so the next call tries again. Callers that draw with the
		/// resource run it first, as Init and DrawRandomFriend do.
		/// </summary>
		internal static void LoadResource() {
			if(resFriend_ != null) {return;}
			try {
				resFriend_ = new ResourceManager(null, null,
												 null, null, null,
												 null, null).SetRecordNameBits(0);
				resFriend_.Load(Storage.Read(3, false, "friend.dat"), 3);
			}catch(System.Exception) {
				resFriend_ = null;
			}
		}

		/// <summary>
		/// Prepares the screen chosen by type_ before its first Update: blanks the soft labels,
		/// loads sprites, seeds text_ for the name and search screens, starts the refresh job for
		/// the friend list and lays out the about text. The final soft labels depend on whether a
		/// job was started.
		/// </summary>
		public override bool Init() {
			base.Init();
			friendData_ = FriendData.GetInstance();
			// Both labels are blanked first; the matching pair is applied at the end, once it is
			// known whether a job started.
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
			LoadResource();
			// Read before the branches because th_ may be set below; the final SetSoftLabel
			// chooses between these indices and the waiting pair.
			int soft_l = softLabels_[type_][0];
			int soft_r = softLabels_[type_][1];
			if(type_ == TYPE_INPUT_NAME) {
				text_ = string.Empty;
			}else if(type_ == TYPE_RENAME) {
				// Rename starts from the stored nickname, so the input panel opens with it and
				// Update can detect an unchanged name.
				text_ = SecureString.ToString(MyFriend.GetInstance().friSave_.strs[FriendData.FRISAVES_FRIEND_NAME]);
			}else if(type_ == TYPE_FRIEND_LIST) {
				// Friend-list refresh: saves game state, re-registers this player with the server
				// only when the stored play minutes differ from the value last sent, then reloads
				// the friend and application lists. Any failure shows the error dialog and closes
				// the list.
				th_ = new JThread(delegate() {
					try {
						kairo.unity.system.BririlinBase kairo_ = kairo.unity.system.BririlinBase.GetInstance();
						kairo_.Save();
						// previousUpdateMinute_ holds the minutes last sent. It is copied only
						// after CgiRegistFriend returns, so a failed call is repeated on the next
						// visit.
						if(friendData_.previousUpdateMinute_.Get() != friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_MY].Get()) {
							friendData_.CgiRegistFriend(null, friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_MY].Get());
							friendData_.previousUpdateMinute_ = new SecureInt(friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_MY]);
						}
						friendData_.RefreshFriendList();
					}catch(System.Exception e) {
						if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
						Push(MakeErrorDialog());
						Pop();
					}finally{
						th_ = null;
					}
				});
				th_.Start();
				// First visit only: sets FRISAVE_FLAG_ABOUT_FRIEND in the saved flags and pushes
				// the explanation screen over the list while the refresh runs.
				if(!BitUtil.Check(friendData_.friSave_.ints[FriendData.FRISAVEI_FLAG].Get(), FriendData.FRISAVE_FLAG_ABOUT_FRIEND)) {
					friendData_.friSave_.ints[FriendData.FRISAVEI_FLAG] = new SecureInt(BitUtil.On(friendData_.friSave_.ints[FriendData.FRISAVEI_FLAG].Get(), FriendData.FRISAVE_FLAG_ABOUT_FRIEND));
					Push(new FriendForm(TYPE_ABOUT_FRIEND));
				}
			}else if(type_ == TYPE_SEARCH) {
				text_ = string.Empty;
			}else if(type_ == TYPE_ABOUT_FRIEND) {
				// The <0> placeholder is filled with FRIEND_MAX before layout.
				string msg = BririlinText.LT("全国に散らばるユーザーを<br>フレンドとして最大<0>人まで<br>登録できます。<br>フレンドの合計ﾌﾟﾚｲ時間に<br>よって起動時にボーナスが<br>入ります。IDを聞いて友達<br>に申請してみましょう。");
				textLay_ = new TextLayout();
				textLay_.SetSize(204, 128);
				textLay_.SetColor(COLOR_BLACK);
				textLay_.SetAnchor(34);
				textLay_.SetLineSpace(4);
				textLay_.SetText(StringUtil.Replace(msg, JString.ValueOf(friendData_.FRIEND_MAX)));
				textLay_.Flush();
			}
			// While the job runs, both labels use index 0; Update restores the table pair once th_
			// is cleared.
			if(th_ != null) {
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
			}else{
				SetSoftLabel(AppData.softLabels_[soft_l], AppData.softLabels_[soft_r], null, null);
			}
			return true;
		}

		/// <summary>
		/// Runs the screen logic and then, whichever branch returned or threw, resets the soft
		/// labels from softLabels_ or to the waiting pair. This undoes the blank labels set while
		/// an input panel is open.
		/// </summary>
		public override bool Update() {
			try{
				return _update();
			}finally{
				if(th_ != null) {
					SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
				}else{
					SetSoftLabel(AppData.softLabels_[softLabels_[type_][0]], AppData.softLabels_[softLabels_[type_][1]], null, null);
				}
			}
		}
		/// <summary>
		/// Per-frame input handling for type_. It returns early while a background job is running,
		/// so no key can start a second job. Each branch ends in Push, Pop or true, and the results
		/// of Push and Pop are passed straight back to the caller.
		/// </summary>
		private bool _update() {
			base.Update();
			global::form.FormManager fm = global::form.FormManager.GetInstance();
			// Wraps from int.MaxValue - 1 back to 0, so the modulo uses in drawing never see a
			// negative value.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			// Advances two shared animations from the common resource set every frame, on every
			// screen.
			apdat_.resCom_.seb[3].Frame();
			apdat_.resCom_.seb[4].Frame();
			if(th_ != null) {
				return true;
			}
			// Two rows: 0 is the nickname field and 1 is OK. UP and DOWN wrap, e.g. UP from 0
			// gives (0 - 1 + 2) % 2 = 1.
			if(type_ == TYPE_INPUT_NAME) {
				int num = 2;
				if(canvas_.CheckKeyRepeat(Graphics.KEY_UP)) {
					select_ = (select_ - 1 + num) % num;
				}
				if(canvas_.CheckKeyRepeat(Graphics.KEY_DOWN)) {
					select_ = (select_ + 1) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					if(select_ == 0) {
						// Labels are blank while the input panel is shown; the finally restores
						// this screen's pair and redraws all forms whatever the panel does.
						SetSoftLabel(string.Empty,
									 string.Empty, null, null);
						canvas_.UpdateSoftLabel();
						try {
							system.panel.InputPanel panel = new system.panel.InputPanel(BririlinText.LT("ﾆｯｸﾈｰﾑ"), text_, 12, 2, null);
							panel.SetItemName(BririlinText.LT("ﾆｯｸﾈｰﾑ ").Trim());
							// The callback leaves text_ unchanged when the panel returns null or
							// an empty string, so cancelling does not erase a name already typed.
							panel.Show(canvas_, delegate(string ret){
								if(ret != null && StringEx.Length(ret) > 0) {
									text_ = ret;
								}
							});
							return true;
						}finally {
							SetSoftLabel(softLabels_[type_][0], softLabels_[type_][1]);
							formMan_.DrawAllForms();
						}
					}
					if(select_ == 1) {
						// Validation runs in order: empty, whitespace only, then characters
						// rejected by FriendData.IsEffectiveRegistName. The first failure shows a
						// message dialog and nothing is sent.
						if(StringEx.Length(text_) == 0) {
							return Push(SubForm.MakeDialog(BririlinText.LT("ﾆｯｸﾈｰﾑを入力してください"), "了解", 0, "メッセージ"));
						}
						if(StringEx.Length(text_.Trim()) == 0) {
							return Push(SubForm.MakeDialog(BririlinText.LT("空白以外で入力してください"), "了解", 0, "メッセージ"));
						}
						if(!FriendData.IsEffectiveRegistName(text_)) {
							return Push(SubForm.MakeDialog(BririlinText.LT("利用できない文字があります"), "了解", 0, "メッセージ"));
						}
						// Registration job: sends the nickname with the current play minutes,
						// stores it and saves. It then opens the friend list unless a form with id
						// 0 is already in the form manager, and pops this screen. A failure shows
						// the error dialog and leaves this screen open for another try.
						th_ = new JThread(delegate() {
							try {
								friendData_.CgiRegistFriend(text_, friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_MY].Get());
								friendData_.SetFriendName(text_);

								kairo.unity.system.BririlinBase kairo_ = kairo.unity.system.BririlinBase.GetInstance();
								kairo_.Save();
								
								bool exist = false;
								global::form.FormManager formManager = global::form.FormManager.GetInstance();
								for(int ii = 0; ii < formManager.GetFormsNum(); ii++) {
									if(formManager.GetForm(ii).GetId() == 0) {
										exist = true;
										break;
									}
								}
								if(!exist) {
									Push(new FriendForm(TYPE_FRIEND_LIST));
								}
								
								Pop();
							}catch(System.Exception e) {
								if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
								Push(MakeErrorDialog());
							}finally{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}
				}
				// Soft label 3 closes the screen without registering.
				if(apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}else if(type_ == TYPE_RENAME) {
				int num = 2;
				if(canvas_.CheckKeyRepeat(Graphics.KEY_UP)) {
					select_ = (select_ - 1 + num) % num;
				}
				if(canvas_.CheckKeyRepeat(Graphics.KEY_DOWN)) {
					select_ = (select_ + 1) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					if(select_ == 0) {
						SetSoftLabel(string.Empty,
									 string.Empty, null, null);
						canvas_.UpdateSoftLabel();
						try {
							system.panel.InputPanel panel = new system.panel.InputPanel(BririlinText.LT("ﾆｯｸﾈｰﾑ"), text_, 12, 2, null);
							panel.SetItemName(BririlinText.LT("ﾆｯｸﾈｰﾑ ").Trim());
							panel.Show(canvas_, delegate(string ret){
								if(ret != null && StringEx.Length(ret) > 0) {
									text_ = ret;
								}
							});
							return true;
						}finally {
							SetSoftLabel(softLabels_[type_][0], softLabels_[type_][1]);
							formMan_.DrawAllForms();
						}
					}
					if(select_ == 1) {
						if(StringEx.Length(text_) == 0) {
							return Push(SubForm.MakeDialog(BririlinText.LT("ﾆｯｸﾈｰﾑを入力してください"), "了解", 0, "メッセージ"));
						}
						if(StringEx.Length(text_.Trim()) == 0) {
							return Push(SubForm.MakeDialog(BririlinText.LT("空白以外で入力してください"), "了解", 0, "メッセージ"));
						}
						if(!FriendData.IsEffectiveRegistName(text_)) {
							return Push(SubForm.MakeDialog(BririlinText.LT("利用できない文字があります"), "了解", 0, "メッセージ"));
						}
						// Comparing against the saved name avoids a server round trip; Pop closes
						// the screen just as a successful rename would.
						if(text_.Equals(SecureString.ToString(friendData_.friSave_.strs[FriendData.FRISAVES_FRIEND_NAME]))) {
							return Pop();
						}
						// Sends the new name with -1 in place of the play minutes used at first
						// registration, writes it into friSave_ and saves. The write and save are
						// reached only after CgiRegistFriend returns without throwing.
						th_ = new JThread(delegate() {
							try {
								friendData_.CgiRegistFriend(text_, -1);
								friendData_.friSave_.strs[FriendData.FRISAVES_FRIEND_NAME] = SecureString.ValueOf(text_);
								kairo.unity.system.BririlinBase kairo_ = kairo.unity.system.BririlinBase.GetInstance();
								kairo_.Save();
								Pop();
							}catch(System.Exception e) {
								if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
								Push(MakeErrorDialog());
							}finally{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}
				}
				if(apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}else if(type_ == TYPE_FRIEND_LIST) {
				int num = FRIEND_LIST_MAX + 1;
				if(canvas_.CheckKeyPulse(Graphics.KEY_UP)) {
					select_ = (select_ - 1 + num) % num;
					if(select_ < FRIEND_LIST_MAX) {
						if(page_ * FRIEND_LIST_MAX + select_ >= friendData_.FRIEND_MAX) {
							select_ = (friendData_.FRIEND_MAX - 1) % FRIEND_LIST_MAX;
						}
					}
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_DOWN)) {
					// select_ + 1 + num equals select_ + 1 modulo num and cannot go negative.
					select_ = (select_ + 1+ num) % num;
					if(select_ < FRIEND_LIST_MAX) {
						if(page_ * FRIEND_LIST_MAX + select_ >= friendData_.FRIEND_MAX) {
							select_ = FRIEND_LIST_MAX;
						}
					}
				}
				// LEFT and RIGHT change page while the cursor is on a row. max is FRIEND_MAX
				// divided by 5 rounded up, e.g. 8 gives 2 pages. After a page change the row is
				// clamped again, because the new page may be shorter.
				if(select_ < FRIEND_LIST_MAX) {
					int max = (friendData_.FRIEND_MAX + FRIEND_LIST_MAX - 1) / FRIEND_LIST_MAX;
					if(canvas_.CheckKeyPulse(Graphics.KEY_LEFT)) {
						page_ = (page_ - 1 + max) % max;
					}
					if(canvas_.CheckKeyPulse(Graphics.KEY_RIGHT)) {
						page_ = (page_ + 1) % max;
					}
					if(select_ < FRIEND_LIST_MAX) {
						if(page_ * FRIEND_LIST_MAX + select_ >= friendData_.FRIEND_MAX) {
							select_ = (friendData_.FRIEND_MAX - 1) % FRIEND_LIST_MAX;
						}
					}
				}else{
					// On the footer, LEFT and RIGHT toggle select2_ between the explanation button
					// (0) and the send-ID button (1).
					int choiceCount = 2;
					if(canvas_.CheckKeyPulse(Graphics.KEY_LEFT)) {
						select2_ = (select2_ - 1 + choiceCount) % choiceCount;
					}
					if(canvas_.CheckKeyPulse(Graphics.KEY_RIGHT)) {
						select2_ = (select2_ + 1) % choiceCount;
					}
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					if(select_ < FRIEND_LIST_MAX) {
						// Slot-to-content mapping; _draw repeats it exactly, so both must change
						// together. With applications pending and room in the list, one slot shows
						// the first application: the last slot if all slots fit on one page,
						// otherwise slot 0, with friends shifted down by one. For example,
						// FRIEND_MAX 10, three friends and one application give slot 0 the
						// application and slots 1..3 the friends. Without pending applications,
						// slot i is friend i.
						int selectedIndex = page_ * FRIEND_LIST_MAX + select_;
						Friend friend = null;
						bool apply = false;
						if(friendData_.applyList_.Size() > 0 && friendData_.friendList_.Size() < friendData_.FRIEND_MAX) {
							if(friendData_.FRIEND_MAX <= FRIEND_LIST_MAX) {
								if(selectedIndex == friendData_.FRIEND_MAX - 1) {
									apply = true;
								}else if(selectedIndex < friendData_.friendList_.Size()) {
									friend = (Friend)friendData_.friendList_.ElementAt(selectedIndex);
								}
							}else{
								if(selectedIndex == 0) {
									apply = true;
								}else if(selectedIndex - 1 < friendData_.friendList_.Size()) {
									friend = (Friend)friendData_.friendList_.ElementAt(selectedIndex - 1);
								}
							}
						}else{
							if(selectedIndex < friendData_.friendList_.Size()) {
								friend = (Friend)friendData_.friendList_.ElementAt(selectedIndex);
							}
						}
						// A friend opens the refuse/delete dialog, the application slot opens
						// approval for the first applicant, and any other slot below FRIEND_MAX
						// opens the ID search.
						if(friend != null) {
							FriendForm form_ = new FriendForm(TYPE_REFUSE);
							form_.friend_ = friend;
							return Push(form_);
						}else if(apply) {
							FriendForm form_ = new FriendForm(TYPE_APPROVE);
							form_.friend_ = (Friend)friendData_.applyList_.FirstElement();
							return Push(form_);
						}else if(selectedIndex < friendData_.FRIEND_MAX) {
							return Push(new FriendForm(TYPE_SEARCH));
						}
					}else{
						if(select2_ == 0) {
							return Push(new FriendForm(TYPE_ABOUT_FRIEND));
						}else if(select2_ == 1) {
							// Sends the introduction mail with this player's ID substituted into
							// INTRODUCTION_TEXT; any exception from building or sending it shows
							// the generic error dialog.
							try {
								FriendData.ActionSendMail(friendData_.INTRODUCTION_SUBJECT, StringUtil.Replace(friendData_.INTRODUCTION_TEXT, friendData_.GetFriendID()));
							}catch(System.Exception) {
								return Push(MakeErrorDialog());
							}
						}
					}
				}else{
					// The soft labels act only when FIRE was not pressed this frame: 3 closes the
					// list and 16 opens the rename screen.
					if(apdat_.IsPushSoftLabel(3)) {
						return Pop();
					}
					if(apdat_.IsPushSoftLabel(16)) {
						return Push(new FriendForm(TYPE_RENAME));
					}
				}
			}else if(type_ == TYPE_SEARCH) {
				// Rows: 0 is the ID field and 1 is the search button. Here UP and DOWN react to
				// pulses rather than key repeat.
				int num = 2;
				if(canvas_.CheckKeyPulse(Graphics.KEY_UP)) {
					select_ = (select_ - 1 + num) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_DOWN)) {
					select_ = (select_ + 1) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					// On this screen select2_ changes only through SetTouchValue. A touch that
					// sets it makes the next FIRE send the introduction mail once and clear the
					// flag.
					if(select2_ != 0) {
						select2_ = 0;
						try {
							string id = friendData_.GetFriendID();
							FriendData.ActionSendMail(friendData_.INTRODUCTION_SUBJECT, StringUtil.Replace(friendData_.INTRODUCTION_TEXT, id));
						}catch(System.Exception) {
							return Push(MakeErrorDialog());
						}
					}else{
						if(select_ == 0) {
							SetSoftLabel(string.Empty,
										 string.Empty, null, null);
							canvas_.UpdateSoftLabel();
							try {
								system.panel.InputPanel panel = new system.panel.InputPanel(BririlinText.LT("フレンドのID"), text_, 9, 0, BririlinText.LT("フレンドのID ").Trim());
								panel.Show(canvas_, delegate(string ret){
									if(ret != null && StringEx.Length(ret) > 0) {
										text_ = ret;
									}
								});
								return true;
							}finally {
								SetSoftLabel(softLabels_[type_][0], softLabels_[type_][1]);
								formMan_.DrawAllForms();
							}
						}
						if(select_ == 1) {
							// Commas are stripped, so an ID typed in the grouped form shown above
							// the field, e.g. 1,234,567, is sent as 1234567. The empty check runs
							// after stripping.
							text2_ = text_;
							text2_ = StringUtil.Replace(text2_, ",", string.Empty);
							if(StringEx.Length(text2_) == 0) {
								return Push(SubForm.MakeDialog(BririlinText.LT("フレンドIDを入力してください"), "了解", 0, "メッセージ"));
							}
							// Search job: looks the ID up on the server and pushes TYPE_APPLY for
							// the returned friend. On failure the error dialog uses the text from
							// Http.PopErrorText, and MakeErrorDialog falls back to its default
							// message when that is null or empty.
							th_ = new JThread(delegate() {
								try {
									Friend search = friendData_.CgiSearchFriend(text2_);
									FriendForm form_ = new FriendForm(TYPE_APPLY);
									form_.friend_ = search;
									Push(form_);
								}catch(System.Exception e) {
									if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
									Push(MakeErrorDialog(Http.PopErrorText(), null));
								}finally{
									th_ = null;
								}
							});
							th_.Start();
							return true;
						}
					}
				}
				if(apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}else if(type_ == TYPE_APPLY) {
				// LEFT and RIGHT switch between apply (0) and cancel (1).
				int num = 2;
				if(canvas_.CheckKeyPulse(Graphics.KEY_LEFT)) {
					select_ = (select_ - 1 + num) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_RIGHT)) {
					select_ = (select_ + 1) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					if(select_ == 0) {
						// Application job: sends the request, then pushes the confirmation screen
						// for the same friend and pops this one, in that order. The friend's name
						// is passed to MakeErrorDialog as args, to be filled into the server
						// message.
						th_ = new JThread(delegate() {
							try {
								friendData_.CgiApplyFriend(SecureString.ToString(friend_.friendId_));
								FriendForm form_ = new FriendForm(TYPE_APPLY_CONFIRM);
								form_.friend_ = friend_;
								Push(form_);
								Pop();
							}catch(System.Exception e) {
								if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
								Push(MakeErrorDialog(Http.PopErrorText(), SecureString.ToString(friend_.name_)));
							}finally{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}else{
						return Pop();
					}
				}else{
					if(apdat_.IsPushSoftLabel(3)) {
						return Pop();
					}
				}
			}else if(type_ == TYPE_APPLY_CONFIRM) {
				int num = 2;
				if(canvas_.CheckKeyPulse(Graphics.KEY_LEFT)) {
					select_ = (select_ - 1 + num) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_RIGHT)) {
					select_ = (select_ + 1) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					if(select_ == 0) {
						FriendData.ActionSendMail(friendData_.INTRODUCTION_APPLY_SUBJECT, friendData_.INTRODUCTION_APPLY_TEXT);
					}else{
						return Pop();
					}
				}
				if(apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}else if(type_ == TYPE_APPROVE) {
				if(next_ != null) {
					if(next_.type_ == TYPE_REFUSE) {
						// After a TYPE_REFUSE child, the first remaining entry in applyList_
						// becomes friend_; with none left the dialog closes.
						if(friendData_.applyList_.Size() > 0) {
							friend_ = (Friend)friendData_.applyList_.FirstElement();
						}else{
							return Pop();
						}
					}else{ // TYPE_APPROVE2
						// After approval, a job reloads the lists and then either takes the next
						// applicant as friend_ or pops when none remain. The size check below
						// reads applyList_ right after Start, without waiting for the job.
						th_ = new JThread(delegate() {
							try {
								friendData_.RefreshFriendList();
								if(friendData_.applyList_.Size() > 0) {
									friend_ = (Friend)friendData_.applyList_.FirstElement();
								}else{
									Pop();
								}
							}catch(System.Exception e) {
								if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
								Push(MakeErrorDialog(Http.PopErrorText(), null));
							}finally{
								th_ = null;
							}
						});
						th_.Start();
						if(friendData_.applyList_.Size() == 0) {
							return Pop();
						}
					}
					// Cleared so that the following frames return to normal input for the current
					// friend_.
					next_ = null;
					return true;
				}
				int num = 2;
				if(canvas_.CheckKeyPulse(Graphics.KEY_LEFT)) {
					select_ = (select_ - 1 + num) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_RIGHT)) {
					select_ = (select_ + 1) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					if(select_ == 0) {
						// Approval job: on success it stores the TYPE_APPROVE2 child in next_
						// before pushing it, which is what lets the return phase above run.
						th_ = new JThread(delegate() {
							try {
								friendData_.CgiApproveFriend(SecureString.ToString(friend_.friendId_));
								next_ = new FriendForm(TYPE_APPROVE2);
								next_.friend_ = friend_;
								Push(next_);
							}catch(System.Exception e) {
								if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
								Push(MakeErrorDialog(Http.PopErrorText(), SecureString.ToString(friend_.name_)));
							}finally{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}else{
						// Declining goes through the refuse dialog; next_ is set so the return
						// phase can fetch the next applicant.
						next_ = new FriendForm(TYPE_REFUSE);
						next_.friend_ = friend_;
						return Push(next_);
					}
				}else{
					if(apdat_.IsPushSoftLabel(3)) {
						return Pop();
					}
				}
			}else if(type_ == TYPE_APPROVE2) {
				frame_ = (frame_ + 1) % int.MaxValue;
				if(frame_ >= PLAY_BONUS_END_FRAME) {
					// Sprite set 47 of the common resources is advanced here and drawn in _draw
					// only once the wait is over.
					apdat_.resCom_.seb[47].Frame();
					bool next = false;
					if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
						next = true;
					}
					if(apdat_.IsPushSoftLabel(3)) {
						next = true;
					}
					if(next) {
						return Pop();
					}
				}
			}else if(type_ == TYPE_REFUSE) {
				int num = 2;
				if(canvas_.CheckKeyPulse(Graphics.KEY_LEFT)) {
					select_ = (select_ - 1 + num) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_RIGHT)) {
					select_ = (select_ + 1) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					if(select_ == 0) {
						// After TYPE_REFUSE2 is pushed, control falls through to the Pop below,
						// the same Push-then-Pop sequence the apply job uses.
						if(friend_.state_.Get() == 3) {
							FriendForm form_ = new FriendForm(TYPE_REFUSE2);
							form_.friend_ = friend_;
							Push(form_);
						}else{
							// Refuse job: tells the server, reloads both lists so that the friend
							// list and TYPE_APPROVE see the change, then closes.
							th_ = new JThread(delegate() {
								try {
									friendData_.CgiRefuseFriend(SecureString.ToString(friend_.friendId_));
									friendData_.RefreshFriendList();
									Pop();
								}catch(System.Exception e) {
									if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
									Push(MakeErrorDialog(Http.PopErrorText(), SecureString.ToString(friend_.name_)));
								}finally{
									th_ = null;
								}
							});
							th_.Start();
							return true;
						}
					}
					return Pop();
				}else{
					if(apdat_.IsPushSoftLabel(3)) {
						return Pop();
					}
				}
			}else if(type_ == TYPE_REFUSE2) {
				int num = 2;
				if(canvas_.CheckKeyPulse(Graphics.KEY_LEFT)) {
					select_ = (select_ - 1 + num) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_RIGHT)) {
					select_ = (select_ + 1) % num;
				}
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					if(select_ == 0) {
						th_ = new JThread(delegate() {
							try {
								friendData_.CgiRefuseFriend(SecureString.ToString(friend_.friendId_));
								friendData_.RefreshFriendList();
								Pop();
							}catch(System.Exception e) {
								if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
								Push(MakeErrorDialog(Http.PopErrorText(), SecureString.ToString(friend_.name_)));
							}finally{
								th_ = null;
							}
						});
						th_.Start();
						return true;
					}else{
						return Pop();
					}
				}else{
					if(apdat_.IsPushSoftLabel(3)) {
						return Pop();
					}
				}
			}else if(type_ == TYPE_ERROR_MSG) {
				// Advances the close marker that _draw shows in the window corner; FIRE or soft
				// label 3 dismisses the report.
				apdat_.resCom_.seb[47].Frame();
				if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
					return Pop();
				}
				if(apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}else if(type_ == TYPE_ABOUT_FRIEND) {
				// The two-argument IsPushSoftLabel also takes FIRE, so either one closes the
				// explanation.
				if(apdat_.IsPushSoftLabel(3, Graphics.KEY_FIRE)) {
					return Pop();
				}
			}else if(type_ == TYPE_PLAY_BONUS1) {
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();
				if(frame_ >= PLAY_BONUS_END_FRAME) {
					bool pop = false;
					bool bonusGet = false;
					if(canvas_.CheckKeyRepeat(Graphics.KEY_LEFT)) {
						select_ = (select_ - 1 + 2) % 2;
					}else if(canvas_.CheckKeyRepeat(Graphics.KEY_RIGHT)) {
						select_ = (select_ + 1 + 2) % 2;
					}else if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
						if(select_ == 0) {
							bonusGet = true;
						}
						pop = true;
					}
					if(apdat_.IsPushSoftLabel(3)) {
						pop = true;
					}
					if(pop) {
						if(bonusGet) {			
							// The amount is read into value1_ first, then FRISAVEI_MINUTE_DIFF is
							// zeroed and everything is saved. A failed save is ignored and the
							// result screen still opens.
							FriendForm form_ = new FriendForm(TYPE_PLAY_BONUS2);
							form_.value1_ = friendData_.GetPlayBonus();
							friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_DIFF] = new SecureInt(0);
							try {
								kairo.unity.system.BririlinBase kairo_ = kairo.unity.system.BririlinBase.GetInstance();
								kairo_.SaveAll();
							}catch(System.Exception) { }
							Push(form_);
						}else{
							// Declining sets alreadyCheckPlayTimeBonus_ and leaves
							// FRISAVEI_MINUTE_DIFF untouched.
							friendData_.alreadyCheckPlayTimeBonus_ = true;
						}
						return Pop();
					}
				}
			}else if(type_ == TYPE_PLAY_BONUS2) {
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();
				if(frame_ >= PLAY_BONUS2_END_FRAME) {
					apdat_.resCom_.seb[47].Frame();
					bool next = false;
					if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
						next = true;
					}
					if(apdat_.IsPushSoftLabel(3)) {
						next = true;
					}
					if(next) {
						MyFriend myFriend = MyFriend.GetInstance();
						myFriend.PlayBonus(value1_);
						kairo.unity.system.BririlinBase kairo_ = kairo.unity.system.BririlinBase.GetInstance();
						kairo_.SaveAll();
						return Pop();
					}
				}else{
					if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
						frame_ = PLAY_BONUS2_END_FRAME;
					}
				}
			}else if(type_ == TYPE_NEW_FRIEND_BONUS1) {
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();
				if(frame_ >= PLAY_BONUS_END_FRAME) {
					bool pop = false;
					bool bonusGet = false;
					if(canvas_.CheckKeyRepeat(Graphics.KEY_LEFT)) {
						select_ = (select_ - 1 + 2) % 2;
					}else if(canvas_.CheckKeyRepeat(Graphics.KEY_RIGHT)) {
						select_ = (select_ + 1 + 2) % 2;
					}else if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
						if(select_ == 0) {
							bonusGet = true;
						}
						pop = true;
					}
					if(apdat_.IsPushSoftLabel(3)) {
						pop = true;
					}
					if(pop) {
						if(bonusGet) {
							// Accepting pushes three talk forms and then one
							// TYPE_NEW_FRIEND_BONUS2 per entry in newFriendList_. No tickets are
							// granted here; each per-friend screen grants PLAY_NEW_FRIEND_BONUS
							// itself.
							Push(SubForm.MakeTalkForm(0, BririlinText.LT("おめでとうございます!<br>新しい<co=60,100,200>フレンド</co>が登録されボーナスが入りました!"), string.Empty));
							Push(SubForm.MakeTalkForm(0, BririlinText.LT("一緒にプレイしていれば今後もボーナスが入っていきますよ!"), string.Empty));
							Push(SubForm.MakeTalkForm(0, BririlinText.LT("ちなみに<co=255,0,0>アプリは削除しないで</co>下さいね。削除するとフレンドが全部消えて戻せなくなってしまいます。"), string.Empty));
							for(int ii = 0; ii < friendData_.newFriendList_.Size(); ii++) {
								FriendForm form_ = new FriendForm(TYPE_NEW_FRIEND_BONUS2);
								form_.friend_ = (Friend)friendData_.newFriendList_.ElementAt(ii);
								Push(form_);
							}
						}else{
							friendData_.alreadyCheckNewFriendBonus_ = true;
						}
						return Pop();
					}
				}
			}else if(type_ == TYPE_NEW_FRIEND_BONUS2) {
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();
				if(frame_ >= PLAY_BONUS2_END_FRAME) {
					apdat_.resCom_.seb[47].Frame();
					bool next = false;
					if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
						next = true;
					}
					if(apdat_.IsPushSoftLabel(3)) {
						next = true;
					}
					if(next) {
						MyFriend myFriend = MyFriend.GetInstance();
						myFriend.PlayBonus(friendData_.PLAY_NEW_FRIEND_BONUS);
						// The friend is removed from newFriendList_ once its bonus is granted; a
						// save failure is only logged and the screen still closes.
						friendData_.newFriendList_.RemoveElement(friend_);
						try {
							kairo.unity.system.BririlinBase kairo_ = kairo.unity.system.BririlinBase.GetInstance();
							kairo_.SaveAll();
						}catch(System.Exception e) {
							if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
						}
						return Pop();
					}
				}else{
					if(canvas_.CheckKeyPulse(Graphics.KEY_FIRE)) {
						frame_ = PLAY_BONUS2_END_FRAME;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Shifts the origin so the 240x240 layout is centred, e.g. a 320-wide game view gives an x
		/// origin of (320 - 240) / 2 = 40. Drawing exceptions are logged rather than rethrown, and
		/// the origin is always reset.
		/// </summary>
		public override void Draw(Graphics g) {
			base.Draw(g);
			g.SetOrigin( (view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);
			try{
				_draw(g);
			}catch(System.Exception e) {
				if(kairo.common.cfg.Config.PRINT){ Log.Info(e); }
				if(kairo.common.cfg.Config.PRINT){ Log.Info("type_" + type_, null); }
			}finally{
				g.SetOrigin(0, 0);
			}
		}
		/// <summary>
		/// Draws the screen for type_ in the centred 240x240 coordinates. Touch areas registered
		/// with GameView.AddTouch carry ids whose upper 16 bits pick the value group handled by
		/// GetTouchValue and SetTouchValue; their lower bits match the choice index, e.g. 131073
		/// for choice 1 in the select_ group.
		/// </summary>
		public void _draw(Graphics g) {
			bool wifiOn = false;
			// Slot 3 of save_ is read only by the bonus screens, which fill the game view with
			// black first when it is non-zero.
			if(apdat_.save_ != null) {
				wifiOn = (apdat_.save_.ints[3] != 0);
			}
			ResourceManager res = resFriend_;
			// A pending job replaces the whole screen with the connect indicator.
			if(th_ != null) {
				ConnectForm.DrawConnect(g);
			}else if(type_ == TYPE_INPUT_NAME) {
				int x = 12;
				int y = 60;
				int width = 216;
				int height = 128;
				FillRect2(g, x, y, width, height ,
						   Graphics.GetColorOfRGB(149,149,171),
						   Graphics.GetColorOfRGB(204,206,241));
				DrawGradation(g, x + 2, y + 2, 0, 0, width -4, height - 4, 1, 125, 255, 107, 220, 255);
				g.SetColor(Graphics.GetColorOfRGB(164,168,178));
				g.DrawString(BririlinText.LT("ゲームの前に"),
							 120, y + 10, 2);
				g.SetColor(Graphics.GetColorOfRGB(207,245,255));
				g.DrawString(BririlinText.LT("あなたのﾆｯｸﾈｰﾑを入力してね"),
							 120, y + 28, 2);
				FillRect2(g, x + 24, y + 47, 171, 24 ,
						   Graphics.GetColorOfRGB(184,184,184),
						   Graphics.GetColorOfRGB(255,255,255));
				g.SetColor(166, 167, 179);
				string str = BririlinText.LT("ここをタッチ");
				// Placeholder text is shown until a nickname has been entered.
				if(text_ != null && StringEx.Length(text_) > 0) {
					str = text_;
				}
				g.DrawString(str,
							 120, y + 53, 2);
				// Touch id 131072 is the field (choice 0) and 131073 the OK button (choice 1),
				// matching the select_ values Update uses.
				GameView.AddTouch(g, 3, x + 24, y + 47, 171, 24, 131072, TouchOption.Create().Margin(5,5,10,10));
				g.SetColor(Graphics.GetColorOfRGB(207,245,255));
				g.DrawString(BririlinText.LT("※あとで変更できます※"),
							 120, y + 77, 2);
				g.SetColor(Graphics.GetColorOfRGB(70,70,70));
				int[] pos = DrawCommand(g, BririlinText.LT("OK"), 120, y + height - 25, 2, true, 20, select_ == 1);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(40,40,10,20));
				resFriend_.seb[RESFRIEND_SEB_OBJ01].DrawFrame(g, x + 142, y + 109, resFriend_.img, 0);
			}else if(type_ == TYPE_RENAME) {
				int x = 12;
				int y = 60;
				int width = 216;
				int height = 128;
				FillRect2(g, x, y, width, height ,
						   Graphics.GetColorOfRGB(149,149,171),
						   Graphics.GetColorOfRGB(204,206,241));
				DrawGradation(g, x + 2, y + 2, 0, 0, width -4, height - 4, 1, 125, 255, 107, 220, 255);
				g.SetColor(Graphics.GetColorOfRGB(207,245,255));
				g.DrawString(BririlinText.LT("新しいﾆｯｸﾈｰﾑを入力してね"),
							 120, y + 28, 2);
				FillRect2(g, x + 24, y + 47, 171, 24 ,
						   Graphics.GetColorOfRGB(184,184,184),
						   Graphics.GetColorOfRGB(255,255,255));
				g.SetColor(166, 167, 179);
				string str = BririlinText.LT("ここをタッチ");
				if(text_ != null && StringEx.Length(text_) > 0) {
					str = text_;
				}
				g.DrawString(str,
							 120, y + 53, 2);
				GameView.AddTouch(g, 3, x + 24, y + 47, 171, 24, 131072, TouchOption.Create().Margin(5,5,10,10));
				g.SetColor(Graphics.GetColorOfRGB(207,245,255));
				g.DrawString(BririlinText.LT("※あとで変更できます※"),
							 120, y + 77, 2);
				g.SetColor(Graphics.GetColorOfRGB(70,70,70));
				int[] pos = DrawCommand(g, BririlinText.LT("OK"), 120, y + height - 25, 2, true, 20, select_ == 1);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(40,40,10,20));
				resFriend_.seb[RESFRIEND_SEB_OBJ01].DrawFrame(g, x + 142, y + 109, resFriend_.img, 0);
			}else if(type_ == TYPE_FRIEND_LIST) {
				int w = 224;
				int h = 224;
				// Same page count as Update; page numbers are passed to DrawWindow only when there
				// is more than one page.
				int page_max = (friendData_.FRIEND_MAX + FRIEND_LIST_MAX - 1) / FRIEND_LIST_MAX;
				// The title shows the nickname and this player's total play time split into hours
				// and minutes, e.g. 125 minutes gives 2 and 5. As elsewhere in this file, the
				// values go to LT joined by tab characters.
				string title = BririlinText.LT("<0>  <1>時間 <2>分", (friendData_.friSave_.strs[FriendData.FRISAVES_FRIEND_NAME] + "\t")
				                                                  + friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_MY].Get() / 60
				                                                  + "\t"
				                                                  + friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_MY].Get() % 60);
				int[] ret = null;
				if(page_max > 1) {
					ret = DrawWindow(g, w, h, title, 11, 2, 21, WNDFLAG_BOX, page_, page_max);
				}else{
					ret = DrawWindow(g, w, h, title, 11, 2, 21, WNDFLAG_BOX);
				}
				int y = ret[WNDRET_BOX_TOP] + 5;
				int x1 = ret[WNDRET_BOX_LEFT] + 6;
				g.SetColor(COLOR_BLACK);
				g.DrawString(LF("10,,+1"), BririlinText.LT("前回起動時"), x1, y);
				g.SetColor(COLOR_BLUE);
				g.DrawString(LF("10,,+1"), BririlinText.LT("累計"), ret[WNDRET_BOX_LEFT] + 91, y);
				// Right-aligned play minutes saved as FRISAVEI_MINUTE_PREVIOUS.
				int minute = friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_PREVIOUS].Get();
				g.DrawString(LF("10,,+1"), BririlinText.LT("<0>時間<1>分", (minute / 60 + "\t")
				                                                  + (minute % 60))
								, ret[WNDRET_BOX_RIGHT] - 5, y, 4);
				int x2 = ret[WNDRET_BOX_LEFT] + 10;
				int x3 = 120;
				int x4 = ret[WNDRET_BOX_RIGHT] - 10;
				y = ret[WNDRET_BOX_TOP] + 20;
				// Five rows of 32 pixels. Slots at or beyond FRIEND_MAX on the last page are
				// skipped but still advance y.
				for(int ii = 0; ii < FRIEND_LIST_MAX; ii++) {
					int selectedIndex = page_ * FRIEND_LIST_MAX + ii;
					if(selectedIndex < friendData_.FRIEND_MAX) {
						Friend friend = null;
						bool apply = false;
						// Must match the slot mapping in _update, so that the row drawn is the row
						// acted on.
						if(friendData_.applyList_.Size() > 0 && friendData_.friendList_.Size() < friendData_.FRIEND_MAX) {
							if(friendData_.FRIEND_MAX <= FRIEND_LIST_MAX) {
								if(selectedIndex == friendData_.FRIEND_MAX - 1) {
									apply = true;
								}else if(selectedIndex < friendData_.friendList_.Size()) {
									friend = (Friend)friendData_.friendList_.ElementAt(selectedIndex);
								}
							}else{
								if(selectedIndex == 0) {
									apply = true;
								}else if(selectedIndex - 1 < friendData_.friendList_.Size()) {
									friend = (Friend)friendData_.friendList_.ElementAt(selectedIndex - 1);
								}
							}
						}else{
							if(selectedIndex < friendData_.friendList_.Size()) {
								friend = (Friend)friendData_.friendList_.ElementAt(selectedIndex);
							}
						}
						int y1 = y + 2;
						int y2 = y + 18;
						int y3 = y + 10;
						if(friend != null) {
							FillRect2(g, ret[WNDRET_BOX_LEFT] + 3, y, 196, 32 ,
									  Graphics.GetColorOfRGB(31,80,75),
									  Graphics.GetColorOfRGB(255,255,255));
							g.SetColor(COLOR_BLACK);
							g.DrawString(LF("10,,+1"), BririlinText.LT("<0>さん", SecureString.ToString(friend.name_)), x2, y3, 1);
							g.SetColor(COLOR_RED);
							g.DrawString(LF("10,,+1"), BririlinText.LT("<0>時間<1>分", (friend.minute_.Get() / 60 + "\t") + (friend.minute_.Get() % 60)), x4, y3, 4);
						}else if(apply) {
							FillRect2(g, ret[WNDRET_BOX_LEFT] + 3, y, 196, 32 ,
									  Graphics.GetColorOfRGB(31,80,75),
									  Graphics.GetColorOfRGB(255,255,255));
							friend = (Friend)friendData_.applyList_.FirstElement();
							g.SetColor(COLOR_BLACK);
							g.DrawString(LF("10,,+1"), BririlinText.LT("<0>さん", SecureString.ToString(friend.name_)), x2, y1, 1);
							g.DrawString(LF("10,,+1"), BririlinText.LT("<0>時間<1>分", (friend.minute_.Get() / 60 + "\t") + (friend.minute_.Get() % 60)), x4, y1, 4);
							g.DrawString(LF("10,,+1"), BririlinText.LT("から申請があります。"), x2, y2, 1);
							// Pending applications beyond the one shown are counted, e.g. three
							// pending gives a count of 2.
							if(friendData_.applyList_.Size() - 1 > 0) {
								g.DrawString(LF("10,,+1"), BririlinText.LT("他<0>件", friendData_.applyList_.Size() - 1), x4, y2, 4);
							}
						}else{
							FillRect2(g, ret[WNDRET_BOX_LEFT] + 3, y, 196, 32 ,
									  Graphics.GetColorOfRGB(31,80,75),
									  Graphics.GetColorOfRGB(89,167,153));
							g.SetColor(COLOR_WHITE);
							g.DrawString(LF("10,,+1"), BririlinText.LT("フレンドを探す"), x3, y3, 2);
						}
						// 131072|ii makes a touch on row ii set select_ to ii.
						GameView.AddTouch(g, 3, ret[WNDRET_BOX_LEFT] + 3, y, 196, 32, 131072|ii, TouchOption.Create().Margin(5,5,0,0));
					}
					y += 32;
				}
				int leftButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 1 / 3 - 16;
				int rightButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				y = GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);
				int[] pos = DrawCommand(g, BririlinText.LT("ﾌﾚﾝﾄﾞ説明"), leftButtonX, y, 2, select_ == FRIEND_LIST_MAX && select2_ == 0, 10, select_ == FRIEND_LIST_MAX && select2_ == 0);
				// SetTouchValue turns the footer values 5 and 6 into select_ = FRIEND_LIST_MAX
				// with select2_ 0 or 1.
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131072|FRIEND_LIST_MAX, TouchOption.Create().Margin(20,20,10,10));
				pos = DrawCommand(g, BririlinText.LT("IDを教える"), rightButtonX, y, 2, select_ == FRIEND_LIST_MAX && select2_ == 1, 10, select_ == FRIEND_LIST_MAX && select2_ == 1);
				// Addition binds tighter than |, so this id is 131072 | 6.
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131072|FRIEND_LIST_MAX+1, TouchOption.Create().Margin(20,20,10,10));
			}else if(type_ == TYPE_SEARCH) {
				int x = 12;
				int y = 60;
				int width = 216;
				int height = 128;
				FillRect2(g, x, y, width, height ,
						   Graphics.GetColorOfRGB(149,149,171),
						   Graphics.GetColorOfRGB(204,206,241));
				DrawGradation(g, x + 2, y + 2, 0, 0, width -4, height - 4, 1, 125, 255, 107, 220, 255);
				g.SetColor(Graphics.GetColorOfRGB(207,245,255));
				g.DrawString(BririlinText.LT("あなたのIDはこちら(ﾀｯﾁしてね)"),
							 120, y + 10, 2);
				FillRect2(g, x + 24, y + 25, 171, 24 ,
						   Graphics.GetColorOfRGB(106,106,106),
						   Graphics.GetColorOfRGB(152,152,152));
				g.SetColor(Graphics.GetColorOfRGB(255,255,255));
				// Puts a comma before every group of three digits counted from the right, e.g.
				// 1234567 becomes 1,234,567. s is the digit's position from the right, and a comma
				// is prepended after positions 2, 5 and so on, unless the digit is the first one.
				// Any exception leaves the display empty.
				string id = friendData_.GetFriendID();
				string idWithCommas = string.Empty;
				try {
					for(int ii = StringEx.Length(id) - 1; ii >= 0; ii--) {
						idWithCommas = StringEx.SubstringJ(id, ii, ii + 1) + idWithCommas;
						int s = StringEx.Length(id) - 1 - ii;
						if(ii != 0 && s % 3 == 2) {
							idWithCommas = "," + idWithCommas;
						}
					}
				}catch(System.Exception) {
					idWithCommas = string.Empty;
				}
				g.DrawString(idWithCommas,
							 120, y + 32, 2);
				GameView.AddTouch(g, 3, x + 24, y + 25, 171, 24, (Graphics.KEY_LEFT*1000)+1, TouchOption.Create().Margin(40,40,10,10));
				g.SetColor(Graphics.GetColorOfRGB(207,245,255));
				g.DrawString(BririlinText.LT("検索はこちら"),
							 120, y + 56, 2);
				FillRect2(g, x + 24, y + 71, 171, 24 ,
						   Graphics.GetColorOfRGB(184,184,184),
						   Graphics.GetColorOfRGB(255,255,255));
				g.SetColor(166, 167, 179);
				string str = BririlinText.LT("ここに入力");
				if(text_ != null && StringEx.Length(text_) > 0) {
					str = text_;
				}
				g.DrawString(str,
							 120, y + 77, 2);
				// The field and the search button use 131072 and 131073, which set select_ to 0
				// and 1 as Update reads them.
				GameView.AddTouch(g, 3, x + 24, y + 71, 171, 24, 131072, TouchOption.Create().Margin(5,5,20,5));
				g.SetColor(Graphics.GetColorOfRGB(70,70,70));
				int[] pos = DrawCommand(g, BririlinText.LT("検索"), 120, y + height - 25, 2, true, 10, select_ == 1);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(40,40,10,20));
			}else if(type_ == TYPE_APPLY) {
				// Confirmation card: the name, play time split into hours and minutes, a grey
				// note, and two buttons placed a third and two thirds across the box, each shifted
				// 16 pixels outward.
				int w = 212;
				int h = 118;
				int[] ret = DrawWindow(g, w, h, BririlinText.LT("確認"), 5, 6, 7, WNDFLAG_BOX);
				int y = ret[WNDRET_BOX_TOP] + 13;
				int x = ret[WNDRET_BOX_LEFT] + 13;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				x = ret[WNDRET_BOX_RIGHT] - 34;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_TOP] + 11;
				string name = StringUtil.Replace(BririlinText.LT("<0>さん"),  SecureString.ToString(friend_.name_));
				g.DrawString(name, 120, y, 2);
				y = ret[WNDRET_BOX_TOP] + 27;
				string minute = StringUtil.Replace(BririlinText.LT("ﾌﾟﾚｲ <0>時間<1>分"), (friend_.minute_.Get() / 60 + "\t") + (friend_.minute_.Get() % 60));
				g.DrawString(minute, 120, y, 2);
				g.SetColor(Graphics.GetColorOfRGB(181,181,186));
				y = ret[WNDRET_BOX_TOP] + 46;
				g.DrawString(BririlinText.LT("承認まで時間がかかります"), 120, y,  2);
				int leftButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 1 / 3 - 16;
				int rightButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_BOTTOM] - 19;
				int[] pos = DrawCommand(g, BririlinText.LT("申請する"), leftButtonX, y, 2, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131072, TouchOption.Create().Margin(20,20,10,10));
				pos = DrawCommand(g, BririlinText.LT("やめる"), rightButtonX, y, 2, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(20,20,10,10));
			}else if(type_ == TYPE_APPLY_CONFIRM) {
				// The window is wider than the other dialogs, and the buttons are shifted by -8
				// and +24 instead of ±16.
				int w = 232;
				int h = 118;
				int[] ret = DrawWindow(g, w, h, BririlinText.LT("報告"), 4, 6, 7, WNDFLAG_BOX);
				g.SetColor(COLOR_BLACK);
				int y = ret[WNDRET_BOX_TOP] + 11;
				string name = BririlinText.LT("<0>さん", SecureString.ToString(friend_.name_));
				g.DrawString(LF(",,+16"), name, 120, y, 2);
				y = ret[WNDRET_BOX_TOP] + 27;
				g.DrawString(LF(",,-16"), BririlinText.LT("に申請しました。"), 120, y, 2);
				g.SetColor(Graphics.GetColorOfRGB(181,181,186));
				y = ret[WNDRET_BOX_TOP] + 46;
				g.DrawString(BririlinText.LT("許可されるまでお待ちください"),
							 120, y,  2);
				int leftButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 1 / 3 - 8;
				int rightButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 2 / 3 + 24;
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_BOTTOM] - 19;
				int[] pos = DrawCommand(g, BririlinText.LT("友達に知らせよう"), leftButtonX, y, 2, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131072, TouchOption.Create().Margin(20,20,10,10));
				pos = DrawCommand(g, BririlinText.LT("閉じる"), rightButtonX, y, 2, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(20,20,10,10));
			}else if(type_ == TYPE_APPROVE) {
				// Same layout as TYPE_APPLY, with approve and decline buttons.
				int w = 212;
				int h = 118;
				int[] ret = DrawWindow(g, w, h, BririlinText.LT("確認"), 5, 6, 7, WNDFLAG_BOX);
				int y = ret[WNDRET_BOX_TOP] + 13;
				int x = ret[WNDRET_BOX_LEFT] + 13;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				x = ret[WNDRET_BOX_RIGHT] - 34;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_TOP] + 11;
				string name = StringUtil.Replace(BririlinText.LT("<0>さん"),  SecureString.ToString(friend_.name_));
				g.DrawString(name, 120, y, 2);
				y = ret[WNDRET_BOX_TOP] + 27;
				string minute = StringUtil.Replace(BririlinText.LT("ﾌﾟﾚｲ <0>時間<1>分"), (friend_.minute_.Get() / 60 + "\t") + (friend_.minute_.Get() % 60));
				g.DrawString(minute, 120, y, 2);
				g.SetColor(Graphics.GetColorOfRGB(181,181,186));
				y = ret[WNDRET_BOX_TOP] + 46;
				g.DrawString(BririlinText.LT("反映まで時間がかかります"), 120, y,  2);
				int leftButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 1 / 3 - 16;
				int rightButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_BOTTOM] - 19;
				int[] pos = DrawCommand(g, BririlinText.LT("承認する"), leftButtonX, y, 2, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131072, TouchOption.Create().Margin(20,20,10,10));
				pos = DrawCommand(g, BririlinText.LT("拒否する"), rightButtonX, y, 2, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(20,20,10,10));
			}else if(type_ == TYPE_APPROVE2) {
				// Timeline driven by frame_. The jumping sprite holds frame 0 until frame 30, then
				// cycles with frame_ % GetMaxFrame(). The effect plays its frames 0..3 during
				// frames 30..45, one per four frames, with sound 11 at frame 30. The message is
				// revealed one pixel row per frame through the clip height.
				int w = 212;
				int h = 132;
				string title = BririlinText.LT("フレンドの承認");
				int[] ret = DrawWindow(g, w, h, title, 5, 6, 21, WNDFLAG_BOX);
				res.seb[RESFRIEND_SEB_FOUNDATION].DrawFrame(g, ret[WNDRET_BOX_LEFT] + 4, ret[WNDRET_BOX_TOP] + 6, res.img, 0);
				int f = 30;
				int x = ret[WNDRET_BOX_LEFT] + 46;
				int y = ret[WNDRET_BOX_TOP] + 70;
				int f2 = 0;
				if(frame_ >= f) {
					f2 = frame_;
				}
				int fMax2 = res.seb[RESFRIEND_SEB_JUMP_ASSIST01].GetMaxFrame();
				res.seb[RESFRIEND_SEB_JUMP_ASSIST01].DrawFrame(g, x, y, res.img, f2 % fMax2);
				x = ret[WNDRET_BOX_LEFT] + 46;
				y = ret[WNDRET_BOX_TOP] + 15;
				if(frame_ >= f && frame_ < f + 16) {
					f2 = (frame_ - f) / 4;
					res.seb[RESFRIEND_SEB_EFFECT00].DrawFrame(g, x, y + 8, res.img, f2);
					if(frame_ == f) {
						apdat_.PlaySe(11);
					}
				}
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, ret[WNDRET_BOX_LEFT] + 94, ret[WNDRET_BOX_TOP] + 13, res.img, 0);
				g.SetColor(Graphics.GetColorOfRGB(0, 128, 255));
				g.DrawString(BririlinText.LT("フレンド増加"), ret[WNDRET_BOX_LEFT] +124, ret[WNDRET_BOX_TOP]+19, 1);
				y = ret[WNDRET_BOX_TOP] + 41;
				// clipH grows with frame_ and is capped so the clip stays inside the 240-pixel
				// area, e.g. with y at 100 it stops growing at 140.
				int clipH = frame_;
				if(clipH > 240 - y) {
					clipH = 240 - y;
				}
				g.SetClip(0f, y, 240f, clipH);
				string str = BririlinText.LT("<co=0070FF><0>さん</co><br>を承認しました。");
				str = StringUtil.Replace(str, SecureString.ToString(friend_.name_));
				TextLayout.Draw(g, str, ret[WNDRET_BOX_LEFT] + 102, y, 100, 30, COLOR_BLACK, 4, (Jp() ? 1 : 2));
				g.ClearClip();
				if(frame_ >= PLAY_BONUS_END_FRAME) {
					apdat_.resCom_.seb[47].Draw(g, ret[WNDRET_RIGHT] - 8, ret[WNDRET_BOTTOM] - 8, apdat_.resCom_.img);
				}
				g.SetColor(COLOR_BLACK);
				y = GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);
				g.DrawString(BririlinText.LT("ｹﾞｰﾑを進めるとﾎﾞｰﾅｽがあるかも"), 120, y,  2);
				GameView.AddTouch(2);
			}else if(type_ == TYPE_REFUSE) {
				int w = 212;
				int h = 118;
				int[] ret = DrawWindow(g, w, h, BririlinText.LT("確認"), 5, 6, 7, WNDFLAG_BOX);
				int y = ret[WNDRET_BOX_TOP] + 13;
				int x = ret[WNDRET_BOX_LEFT] + 13;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				x = ret[WNDRET_BOX_RIGHT] - 34;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_TOP] + 11;
				string name = StringUtil.Replace(BririlinText.LT("<0>さん"),  SecureString.ToString(friend_.name_));
				g.DrawString(name, 120, y, 2);
				y = ret[WNDRET_BOX_TOP] + 27;
				string minute = StringUtil.Replace(BririlinText.LT("ﾌﾟﾚｲ <0>時間<1>分"), (friend_.minute_.Get() / 60 + "\t") + (friend_.minute_.Get() % 60));
				g.DrawString(minute, 120, y, 2);

				g.SetColor(Graphics.GetColorOfRGB(181,181,186));
				y = ret[WNDRET_BOX_TOP] + 46;

				g.DrawString(BririlinText.LT("※相手には通知されません※"), 120, y,  2);
				int leftButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 1 / 3 - 16;
				int rightButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_BOTTOM] - 19;
				// The left button says delete for state 3 friends, matching the branch in Update
				// that sends them to TYPE_REFUSE2.
				string str = BririlinText.LT("拒否する");
				if(friend_.state_.Get() == 3) {
					str = BririlinText.LT("削除する");
				}
				int[] pos = DrawCommand(g, str, leftButtonX, y, 2, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131072, TouchOption.Create().Margin(20,20,10,10));
				pos = DrawCommand(g, BririlinText.LT("もどる"), rightButtonX, y, 2, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(20,20,10,10));
			}else if(type_ == TYPE_REFUSE2) {
				int w = 212;
				int h = 118;
				int[] ret = DrawWindow(g, w, h, BririlinText.LT("確認"), 5, 6, 7, WNDFLAG_BOX);
				int y = ret[WNDRET_BOX_TOP] + 13;
				int x = ret[WNDRET_BOX_LEFT] + 13;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				x = ret[WNDRET_BOX_RIGHT] - 34;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_TOP] + 11;
				// Two-line confirmation with the name filled into <0>.
				string str = StringUtil.Replace(LT("<0>さん\nを削除しますか?"), SecureString.ToString(friend_.name_));
				TextLayout.Draw(g, str, 30, y, 180, 28, Graphics.GetColorOfRGB(55,55,55), 4, 34);

				g.SetColor(Graphics.GetColorOfRGB(181,181,186));
				y = ret[WNDRET_BOX_TOP] + 46;

				g.DrawString(BririlinText.LT("※相手には通知されません※"), 120, y,  2);
				int leftButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 1 / 3 - 16;
				int rightButtonX = ret[WNDRET_BOX_LEFT] + ret[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_BOTTOM] - 19;
				int[] pos = DrawCommand(g, BririlinText.LT("削除する"), leftButtonX, y, 2, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131072, TouchOption.Create().Margin(20,20,10,10));
				pos = DrawCommand(g, BririlinText.LT("もどる"), rightButtonX, y, 2, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(20,20,10,10));
			}else if(type_ == TYPE_ERROR_MSG) {
				// The main text comes from the textLay_ built by MakeErrorMsgForm, and the grey
				// line below is text_.
				int w = 212;
				int h = 118;
				int[] ret = DrawWindow(g, w, h, BririlinText.LT("報告"), 5, 6, 7, WNDFLAG_BOX);
				int y = ret[WNDRET_BOX_TOP] + 13;
				int x = ret[WNDRET_BOX_LEFT] + 13;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				x = ret[WNDRET_BOX_RIGHT] - 34;
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, x, y, res.img, 0);
				g.SetColor(COLOR_BLACK);
				y = ret[WNDRET_BOX_TOP] + 8;
				x = ret[WNDRET_BOX_LEFT] + 34;
				textLay_.Draw(g, x, y);

				g.SetColor(Graphics.GetColorOfRGB(181,181,186));
				y = ret[WNDRET_BOX_TOP] + 61;
				g.DrawString(LF("10,,+1"), text_, 120, y,  2);
				apdat_.resCom_.seb[47].Draw(g,
					ret[WNDRET_RIGHT]  - 11, ret[WNDRET_BOTTOM]  - 11, apdat_.resCom_.img);
				GameView.AddTouch(2);
			}else if(type_ == TYPE_ABOUT_FRIEND) {
				int w = 224;
				int h = 173;
				int[] ret = DrawWindow(g, w, h, BririlinText.LT("フレンドについて"), 10,5,25, WNDFLAG_BOX);
				textLay_.Draw(g, ret[WNDRET_BOX_LEFT], ret[WNDRET_BOX_TOP]);
				
		    	// Both assistant sprites loop with loopCounter_ modulo their own sprite set's
		    	// frame count.
		    	res.seb[RESFRIEND_SEB_TALK_ASSIST01R].DrawFrame(g, ret[WNDRET_BOX_LEFT] + 17, ret[WNDRET_BOX_BOTTOM] - 5, res.img, loopCounter_ % res.seb[RESFRIEND_SEB_TALK_ASSIST01R].GetMaxFrame());
		    	res.seb[RESFRIEND_SEB_TALK_ASSIST00D].DrawFrame(g, ret[WNDRET_BOX_RIGHT] - 17, ret[WNDRET_BOX_BOTTOM] - 5, res.img, loopCounter_ % res.seb[RESFRIEND_SEB_TALK_ASSIST00D].GetMaxFrame());
				int y = GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);
				DrawCommand(g, BririlinText.LT("閉じる"), 120, y, 2, true, 10, true);
				GameView.AddTouch(2, TouchOption.Create(2));
			}else if(type_ == TYPE_PLAY_BONUS1) {
				// Animated banner timed by frame_: a full-width band grows first, the title plate
				// slides in from the left from frame DELAY0, the main panel from frame DELAY2, and
				// the buttons appear at PLAY_BONUS_END_FRAME.
				if(wifiOn) {
					g.SetRenderMode(1, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0,0,0));
					int x0 = g.GetOriginX();
					int y0 = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
					g.SetOrigin(x0, y0);
					g.SetRenderMode();
				}
				int xOrg = g.GetOriginX();
				int yOrg = g.GetOriginY();
				// Keeps the vertical offset but drops the horizontal centring, so the band spans
				// GameForm.VIEW_W from x 0.
				g.SetOrigin(0, yOrg);
				int cx = GameForm.VIEW_W / 2;
				// cy is the vertical centre of what remains of the 240-pixel area, e.g. an origin
				// y of 40 gives (240 - 40) / 2 = 100.
				int cy = (240 - g.GetOriginY()) / 2;
				int EASE_TIME = 4;
				int DELAY0 = 8;
				int DELAY1 = 8;
				int DELAY2 = 16;
				int DELAY3 = 8;
				int OBI_WIDTH = GameForm.VIEW_W;
				int OBI_HEIGHT = 66;
				int x1 = 0;
				int y1 = 0;
				int width1 = 60;
				int height1 = 12;
				// Integer steps: height grows by (66 - 12) / 4 = 13 per frame, giving 65 at frame
				// 5 and the cap of 66 from frame 6. At frame 0 both sizes are 0 and DrawBonusObi
				// draws nothing.
				width1 = frame_ * ((OBI_WIDTH - 60) / EASE_TIME);
				if(width1 > OBI_WIDTH) {
					width1 = OBI_WIDTH;
				}
				height1 = frame_ * ((OBI_HEIGHT - 12) / EASE_TIME);
				if(height1 > OBI_HEIGHT) {
					height1 = OBI_HEIGHT;
				}
				x1 = 0;
				y1 = cy - height1 / 2;
				g.SetRenderMode(1, 192, 63);
				DrawBonusObi(g, x1, y1, width1, height1
								, Graphics.GetColorOfRGB(241, 178, 50)
								, Graphics.GetColorOfRGB(234, 215, 12)
								, Graphics.GetColorOfRGB(246, 222, 12));
				g.SetRenderMode();
				if(frame_ >= DELAY0) {
					int width2 = 153;
					int height2 = 19;
					// Eases x from -width2, fully off the left edge, to the centred position over
					// DELAY1 frames counted from DELAY0.
					x1 = Graph.Easing(-width2, (GameForm.VIEW_W - width2) / 2, DELAY1, frame_ - DELAY0, 80);
					y1 = cy - 39;
					FillRect3(g, x1, y1, width2, height2
									, Graphics.GetColorOfRGB(255, 210, 25)
									, Graphics.GetColorOfRGB(255, 224, 72)
									, Graphics.GetColorOfRGB(255, 250, 226));
					g.SetColor(Graphics.GetColorOfRGB(0,0,0));
					string str = BririlinText.LT("ﾌﾚﾝﾄﾞﾎﾞｰﾅｽ(<0>分毎)", JString.ValueOf(friendData_.PLAY_BONUS_INTERVAL_MINUTE));
					g.DrawString(LF("10,,+1"), str, x1 + width2 / 2, y1 + 3, 2);
				}
												
				if(frame_ >= DELAY2) {
					int width3 = 204;
					int height3 = 54;
					x1 = Graph.Easing(-width3, (GameForm.VIEW_W - width3) / 2, DELAY3, frame_ - DELAY2, 80);
					y1 = cy - 16;
					FillRect2(g, x1, y1, width3, height3
									, Graphics.GetColorOfRGB(7, 56, 158)
									, Graphics.GetColorOfRGB(206, 217, 152));
					DrawGradation(g, x1 + 2, y1 + 2, 0, 0, width3 - 4, height3 - 4, 114, 142, 176, 80, 86, 155);
					// At t = 24 the assistants switch from the talk animation to the clap
					// animation, which restarts from its frame 0.
					int t = DELAY2+DELAY3;
					g.SetClip(x1 + 2, y1 + 2, width3 - 4, height3 - 4);
					if(frame_ < t) {
						int fMax = res.seb[RESFRIEND_SEB_TALK_ASSIST00R].GetMaxFrame();
						res.seb[RESFRIEND_SEB_TALK_ASSIST01R].DrawFrame(g, x1 + 16, y1 + 57, res.img, frame_ % fMax);
				    	res.seb[RESFRIEND_SEB_TALK_ASSIST00D].DrawFrame(g, x1 + 190, y1 + 57, res.img, frame_ % fMax);
					}else{
						int fMax = res.seb[RESFRIEND_SEB_CLAP_ASSIST00R].GetMaxFrame();
						res.seb[RESFRIEND_SEB_CLAP_ASSIST01R].DrawFrame(g, x1 + 16, y1 + 57, res.img, (frame_ - t) % fMax);
				    	res.seb[RESFRIEND_SEB_CLAP_ASSIST00D].DrawFrame(g, x1 + 190, y1 + 57, res.img, (frame_ - t) % fMax);
					}
					g.ClearClip();
					g.SetColor(Graphics.GetColorOfRGB(255,255,255));
					// Minutes gained from friends, FRISAVEI_MINUTE_DIFF, shown as hours and
					// minutes.
					string str = BririlinText.LT("ﾌﾚﾝﾄﾞから <co=254,233,1><0></co>時間<co=254,233,1><1></co>分 取得", (friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_DIFF].Get() / 60 + "\t") + (friendData_.friSave_.ints[FriendData.FRISAVEI_MINUTE_DIFF].Get() % 60));
					TextLayout.Draw(LF("10,,+1"), g, str, x1 + width3/2, y1 + 5, COLOR_WHITE, 2);
					res.DrawSeb(g, x1 + 59, y1 + 9 + 9, RESFRIEND_SEB_TICKET);
					int value = friendData_.GetPlayBonus();
					apdat_.DrawNumImage(g, (long)RESFRIEND_SEB_NUM_TICKET, value,  x1+ 80 + 7, y1 + 12 + 9, 2, false, 100);
					res.seb[RESFRIEND_SEB_GET].DrawFrame(g, x1 + 98, y1 + 11 + 9, res.img, 0);
					g.SetColor(Graphics.GetColorOfRGB(255,255,255));
					// A maximum marker is added when the bonus has reached PLAY_BONUS_MAX.
					if(friendData_.GetPlayBonus() >= friendData_.PLAY_BONUS_MAX) {
						g.DrawString(LF("10,,+1"), BririlinText.LT("(最大)"), x1 + 133, y1 + 12 + 9, 1);
					}
				}
				if(frame_ >= PLAY_BONUS_END_FRAME) {
					g.SetColor(Graphics.GetColorOfRGB(255,255,255));
					// Here x1 and y1 still hold the main panel's position: by frame 24 the panel
					// branch (from frame 16) has always run, so the buttons sit inside the panel.
					int[] pos = DrawCommand(g, BririlinText.LT("受け取る"), x1+67, y1 + 37, 2, select_ == 0, 10, select_ == 0);
					GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131072, TouchOption.Create().Margin(20,10,15,15));
					pos = DrawCommand(g, BririlinText.LT("また次回"), x1+139, y1 + 37, 2, select_ == 1, 10, select_ == 1);
					GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(10,20,15,15));
				}
			}else if(type_ == TYPE_PLAY_BONUS2) {
				// Result card with the same 30-frame effect timeline as TYPE_APPROVE2. The ticket
				// count drawn is value1_, and the close marker appears at PLAY_BONUS2_END_FRAME.
				if(wifiOn) {
					g.SetRenderMode(1, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0,0,0));
					int x0 = g.GetOriginX();
					int y0 = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
					g.SetOrigin(x0, y0);
					g.SetRenderMode();
				}
				string title = BririlinText.LT("報告");
				int option = WNDFLAG_BOX;
				int[] ret = DrawWindow(g, 214, 118, title, 6, 4, 7, option);
				res.seb[RESFRIEND_SEB_FOUNDATION].DrawFrame(g, ret[WNDRET_BOX_LEFT] + 4, ret[WNDRET_BOX_TOP] + 6, res.img, 0);
				int f = 30;
				int x = ret[WNDRET_BOX_LEFT] + 46;
				int y = ret[WNDRET_BOX_TOP] + 70;
				int f2 = 0;
				if(frame_ >= f) {
					f2 = frame_;
				}
				int fMax2 = res.seb[RESFRIEND_SEB_JUMP_ASSIST01].GetMaxFrame();
				res.seb[RESFRIEND_SEB_JUMP_ASSIST01].DrawFrame(g, x, y, res.img, f2 % fMax2);
				x = ret[WNDRET_BOX_LEFT] + 14;
				y = ret[WNDRET_BOX_TOP] + 15;
				res.DrawSeb(g, x, y, RESFRIEND_SEB_TICKET);
				// Calls this class's DrawNumImage with padding 0 and anchor 2, which centres the
				// number on x.
				DrawNumImage(g, RESFRIEND_SEB_NUM_TICKET, value1_, x + 21 + 7, y + 3, 0, 2);
				res.seb[RESFRIEND_SEB_GET].DrawFrame(g, x + 39, y + 3, res.img, 0);
				if(frame_ >= f && frame_ < f + 16) {
					f2 = (frame_ - f) / 4;
					res.seb[RESFRIEND_SEB_EFFECT00].DrawFrame(g, x + 8, y + 8, res.img, f2);
					if(frame_ == f) {
						apdat_.PlaySe(11);
					}
				}
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, ret[WNDRET_BOX_LEFT] + 94, ret[WNDRET_BOX_TOP] + 13, res.img, 0);
				g.SetColor(COLOR_AQUA);
				g.DrawString(LF("10,,+1"), BririlinText.LT("ﾌﾚﾝﾄﾞﾎﾞｰﾅｽGET"), ret[WNDRET_BOX_LEFT] +120, ret[WNDRET_BOX_TOP]+19, 1);
				y = ret[WNDRET_BOX_TOP] + 41;
				int clipH = frame_;
				if(clipH > 240 - y) {
					clipH = 240 - y;
				}
				g.SetClip(0f, y, 240f, clipH);
				string str = BririlinText.LT("<co=0070FF>チケット<0>枚</co><br>入手できました。");
				str = StringUtil.Replace(str, JString.ValueOf(value1_));
				TextLayout.Draw(g, str, ret[WNDRET_BOX_LEFT] + 88, y, 120, 30, COLOR_BLACK, 4, 2);
				
				g.ClearClip();
				if(frame_ >= PLAY_BONUS2_END_FRAME) {
					apdat_.resCom_.seb[47].Draw(g, ret[WNDRET_RIGHT]  - 17, ret[WNDRET_BOTTOM]  - 14, apdat_.resCom_.img);
				}
				GameView.AddTouch(2);
			}else if(type_ == TYPE_NEW_FRIEND_BONUS1) {
				// Same banner as TYPE_PLAY_BONUS1. The headline counts newFriendList_, and the
				// ticket total is PLAY_NEW_FRIEND_BONUS times that count, e.g. 3 new friends at a
				// bonus of 5 show 15.
				if(wifiOn) {
					g.SetRenderMode(1, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0,0,0));
					int x0 = g.GetOriginX();
					int y0 = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
					g.SetOrigin(x0, y0);
					g.SetRenderMode();
				}
				int xOrg = g.GetOriginX();
				int yOrg = g.GetOriginY();
				g.SetOrigin(0, yOrg);
				int cx = GameForm.VIEW_W / 2;
				int cy = (240 - g.GetOriginY()) / 2;
				int EASE_TIME = 4;
				int DELAY0 = 8;
				int DELAY1 = 8;
				int DELAY2 = 16;
				int DELAY3 = 8;
				int OBI_WIDTH = GameForm.VIEW_W;
				int OBI_HEIGHT = 66;
				int x1 = 0;
				int y1 = 0;
				int width1 = 60;
				int height1 = 12;
				width1 = frame_ * ((OBI_WIDTH - 60) / EASE_TIME);
				if(width1 > OBI_WIDTH) {
					width1 = OBI_WIDTH;
				}
				height1 = frame_ * ((OBI_HEIGHT - 12) / EASE_TIME);
				if(height1 > OBI_HEIGHT) {
					height1 = OBI_HEIGHT;
				}
				x1 = 0;
				y1 = cy - height1 / 2;
				g.SetRenderMode(1, 192, 63);
				DrawBonusObi(g, x1, y1, width1, height1
								, Graphics.GetColorOfRGB(241, 178, 50)
								, Graphics.GetColorOfRGB(234, 215, 12)
								, Graphics.GetColorOfRGB(246, 222, 12));
				g.SetRenderMode();
				if(frame_ >= DELAY0) {
					int width2 = 153;
					int height2 = 19;
					x1 = Graph.Easing(-width2, (GameForm.VIEW_W - width2) / 2, DELAY1, frame_ - DELAY0, 80);
					y1 = cy - 39;
					FillRect3(g, x1, y1, width2, height2
									, Graphics.GetColorOfRGB(255, 210, 25)
									, Graphics.GetColorOfRGB(255, 224, 72)
									, Graphics.GetColorOfRGB(255, 250, 226));
					g.SetColor(Graphics.GetColorOfRGB(0,0,0));
					g.DrawString(BririlinText.LT("ﾌﾚﾝﾄﾞﾎﾞｰﾅｽ"), x1 + width2 / 2, y1 + 3, 2);
				}
				if(frame_ >= DELAY2) {
					int width3 = 204;
					int height3 = 54;
					x1 = Graph.Easing(-width3, (GameForm.VIEW_W - width3) / 2, DELAY3, frame_ - DELAY2, 80);
					y1 = cy - 16;
					FillRect2(g, x1, y1, width3, height3
									, Graphics.GetColorOfRGB(7, 56, 158)
									, Graphics.GetColorOfRGB(206, 217, 152));
					DrawGradation(g, x1 + 2, y1 + 2, 0, 0, width3 - 4, height3 - 4, 114, 142, 176, 80, 86, 155);
					int t = DELAY2+DELAY3;
					g.SetClip(x1 + 2, y1 + 2, width3 - 4, height3 - 4);
					if(frame_ < t) {
						int fMax = res.seb[RESFRIEND_SEB_TALK_ASSIST00R].GetMaxFrame();
						res.seb[RESFRIEND_SEB_TALK_ASSIST01R].DrawFrame(g, x1 + 16, y1 + 57, res.img, frame_ % fMax);
				    	res.seb[RESFRIEND_SEB_TALK_ASSIST00D].DrawFrame(g, x1 + 190, y1 + 57, res.img, frame_ % fMax);
					}else{
						int fMax = res.seb[RESFRIEND_SEB_CLAP_ASSIST00R].GetMaxFrame();
						res.seb[RESFRIEND_SEB_CLAP_ASSIST01R].DrawFrame(g, x1 + 16, y1 + 57, res.img, (frame_ - t) % fMax);
				    	res.seb[RESFRIEND_SEB_CLAP_ASSIST00D].DrawFrame(g, x1 + 190, y1 + 57, res.img, (frame_ - t) % fMax);
					}
					g.ClearClip();
					g.SetColor(Graphics.GetColorOfRGB(255,255,255));
					string str = BririlinText.LT("フレンドが<co=254,233,1><0>人</co>増えました!", JString.ValueOf(friendData_.newFriendList_.Size()));
					TextLayout.Draw(g, str, x1 + width3/2, y1 + 5, COLOR_WHITE, 2);
					res.DrawSeb(g, x1 + 59, y1 + 9 + 9, RESFRIEND_SEB_TICKET);
					int value = friendData_.PLAY_NEW_FRIEND_BONUS * friendData_.newFriendList_.Size();
					DrawNumImage(g, RESFRIEND_SEB_NUM_TICKET, value, x1 + 80 + 7, y1 + 12 + 9, 0, 2);
					res.seb[RESFRIEND_SEB_GET].DrawFrame(g, x1 + 98, y1 + 11 + 9, res.img, 0);
				}
				if(frame_ >= PLAY_BONUS_END_FRAME) {
					g.SetColor(Graphics.GetColorOfRGB(255,255,255));
					int[] pos = DrawCommand(g, BririlinText.LT("受け取る"), x1+67, y1 + 37, 2, select_ == 0, 10, select_ == 0);
					GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131072, TouchOption.Create().Margin(20,10,15,15));
					pos = DrawCommand(g, BririlinText.LT("また次回"), x1+139, y1 + 37, 2, select_ == 1, 10, select_ == 1);
					GameView.AddTouch(g, 3, pos[0], pos[1], pos[2], pos[3], 131073, TouchOption.Create().Margin(10,20,15,15));
				}
			}else if(type_ == TYPE_NEW_FRIEND_BONUS2) {
				// Per-friend result card, one per pushed form, showing PLAY_NEW_FRIEND_BONUS and
				// the friend's name.
				if(wifiOn) {
					g.SetRenderMode(1, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0,0,0));
					int x0 = g.GetOriginX();
					int y0 = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
					g.SetOrigin(x0, y0);
					g.SetRenderMode();
				}
				string title = BririlinText.LT("報告");
				int option = WNDFLAG_BOX;
				int[] ret = DrawWindow(g, 214, 118, title, 6, 4, 7, option);
				res.seb[RESFRIEND_SEB_FOUNDATION].DrawFrame(g, ret[WNDRET_BOX_LEFT] + 4, ret[WNDRET_BOX_TOP] + 6, res.img, 0);
				int f = 30;
				int x = ret[WNDRET_BOX_LEFT] + 46;
				int y = ret[WNDRET_BOX_TOP] + 70;
				int f2 = 0;
				if(frame_ >= f) {
					f2 = frame_;
				}
				int fMax2 = res.seb[RESFRIEND_SEB_JUMP_ASSIST01].GetMaxFrame();
				res.seb[RESFRIEND_SEB_JUMP_ASSIST01].DrawFrame(g, x, y, res.img, f2 % fMax2);
				x = ret[WNDRET_BOX_LEFT] + 14;
				y = ret[WNDRET_BOX_TOP] + 15;
				res.DrawSeb(g, x, y, RESFRIEND_SEB_TICKET);
				DrawNumImage(g, RESFRIEND_SEB_NUM_TICKET, friendData_.PLAY_NEW_FRIEND_BONUS, x + 21 + 7, y + 3, 0, 2);
				res.seb[RESFRIEND_SEB_GET].DrawFrame(g, x + 39, y + 3, res.img, 0);
				if(frame_ >= f && frame_ < f + 16) {
					f2 = (frame_ - f) / 4;
					res.seb[RESFRIEND_SEB_EFFECT00].DrawFrame(g, x + 8, y + 8, res.img, f2);
					if(frame_ == f) {
						apdat_.PlaySe(11);
					}
				}
				res.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, ret[WNDRET_BOX_LEFT] + 94, ret[WNDRET_BOX_TOP] + 13, res.img, 0);
				g.SetColor(COLOR_AQUA);
				g.DrawString(LF("10,,+1"), BririlinText.LT("ﾌﾚﾝﾄﾞﾎﾞｰﾅｽGET"), ret[WNDRET_BOX_LEFT] +120, ret[WNDRET_BOX_TOP]+19, 1);
				y = ret[WNDRET_BOX_TOP] + 41;
				int clipH = frame_;
				if(clipH > 240 - y) {
					clipH = 240 - y;
				}
				g.SetClip(0f, y, 240f, clipH);
				string str = BririlinText.LT("<co=0,128,255><0></co>さんが<br>ﾌﾚﾝﾄﾞになりました!");
				str = StringUtil.Replace(str, SecureString.ToString(friend_.name_));
				TextLayout.Draw(g, str, ret[WNDRET_BOX_LEFT] + 88, y, 120, 30, COLOR_BLACK, 4, (Jp() ? 1 : 2));
				
				g.ClearClip();
				if(frame_ >= PLAY_BONUS2_END_FRAME) {
					apdat_.resCom_.seb[47].Draw(g, ret[WNDRET_RIGHT]  - 17, ret[WNDRET_BOTTOM]  - 14, apdat_.resCom_.img);
				}
				GameView.AddTouch(2);
			}
		}

		public override bool Resume() {
			bool ret = base.Resume();
			return ret;
		}

		public override bool Finish() {
			base.Finish();
			return true;
		}

		/// <summary>
		/// Groups touch ids by their upper 16 bits: 131072 reports select_, 65536000 reports
		/// select2_, and any other group is left to the base class.
		/// </summary>
		public override int GetTouchValue(int type, int index) {
			// Keeps only the upper 16 bits, e.g. 131078 becomes 131072.
			type = (int)(type & 0xFFFF0000);
			switch(type) {
			case 131072:
				return select_;
			case 65536000:
				return select2_;
			default:
				return base.GetTouchValue(type, index);
			}
		}

		/// <summary>
		/// On the friend list, a select_-group value of FRIEND_LIST_MAX or more addresses the
		/// footer: 6 becomes select_ 5 with select2_ 1. Elsewhere the value is stored as given.
		/// </summary>
		public override void SetTouchValue(int type, int value) {
			type = (int)(type & 0xFFFF0000);
			switch(type) {
			case 131072:
				select_ = value;
				if(type_ == TYPE_FRIEND_LIST && value >= FRIEND_LIST_MAX) {
					select2_ = value - FRIEND_LIST_MAX;
					select_ = FRIEND_LIST_MAX;
				}
				break;
			case 65536000:
				select2_ = value;
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}

		/// <summary>
		/// Reports every touch event as handled without looking at its component.
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e) {
			TouchComponent c = e.component;
			
			return true;
		}

		/// <summary>
		/// The DrawCommand overloads fill in anchor 0 and margin 1, then pass this form and
		/// loopCounter_ to AppData.DrawCommand. It returns the button rectangle that callers hand
		/// to AddTouch as x, y, width, height in pos[0..3].
		/// </summary>
		public int[] DrawCommand(Graphics g, string str, int x, int y
		                               , bool active
									   , bool cursor) {
			return DrawCommand(g, str, x, y, 0, active, 1, cursor);
		}
		
		public int[] DrawCommand(Graphics g, string str, int x, int y
		                               , int anchor
		                               , bool active
									   , bool cursor) {
			return DrawCommand(g, str, x, y, anchor, active, 1, cursor);
		}
		public int[] DrawCommand(Graphics g, string str, int x, int y
		                               , int anchor
		                               , bool active
		                               , int margin
									   , bool cursor) {
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}

		public int[] DrawCommand(Graphics g, string str, int x, int y, int w
		                               , int anchor
		                               , bool active
									   , bool cursor) {
			return apdat_.DrawCommand(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
		}

		/// <summary>
		/// Takes indices into AppData.softLabels_ rather than label values.
		/// </summary>
		public void SetSoftLabel(int left, int right) {
			SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
		}
		public static void DrawLine(Graphics g, int x1, int y1, int x2, int y2, int color) {
			g.SetColor(color);
			g.DrawLine(x1, y1, x2, y2, 1f);
		}

		/// <summary>
		/// Steps x by 3 from x1 to just before x2, drawing a short segment from (ii, y1) to (ii +
		/// 1, y2) each time. y1 and y2 are used as given on every step, so a horizontal dotted run
		/// needs them equal.
		/// </summary>
		public static void DrawDotLine(Graphics g, int x1, int y1, int x2, int y2, int color) {
			g.SetColor(color);
			for(int ii = x1; ii < x2; ii += 3) {
				g.DrawLine(ii, y1, ii + 1, y2, 1f);
			}
		}
		
		public static void DrawRect(Graphics g, int x, int y, int width, int height, int color) {
			g.SetColor(color);
			g.DrawRect(x, y, width, height);
		}
		
		/// <summary>
		/// Two nested outlines, the second inset by one pixel on each side.
		/// </summary>
		public static void DrawRect2(Graphics g, int x, int y, int width, int height, int color1, int color2) {
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
		}

		public static void DrawRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3) {
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
			g.SetColor(color3);
			g.DrawRect(x + 2, y + 2, width - 4, height - 4);
		}

		public static void FillRect(Graphics g, int x, int y, int width, int height, int color) {
			g.SetColor(color);
			g.FillRect(x, y, width, height);
		}
		
		/// <summary>
		/// Outline in color1 with a color2 fill inset by one pixel.
		/// </summary>
		public static void FillRect2(Graphics g, int x, int y, int width, int height, int color1, int color2) {
			DrawRect(g, x, y, width - 1, height - 1, color1);
			FillRect(g, x + 1, y + 1, width - 2, height - 2, color2);
		}
		
		/// <summary>
		/// Two nested outlines, then a fill inset by two pixels.
		/// </summary>
		public static void FillRect3(Graphics g, int x, int y, int width, int height,
		                             int color1, int color2, int color3) {
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			FillRect(g, x + 2, y + 2, width - 4, height - 4, color3);
		}

		public static void FillRect4(Graphics g, int x, int y, int width, int height,
		                             int color1, int color2, int color3, int color4) {
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			DrawRect(g, x + 2, y + 2, width - 5, height - 5, color3);
			FillRect(g, x + 3, y + 3, width - 6, height - 6, color4);
		}
		
		/// <summary>
		/// Outline, then a color2 shadow line along the inner bottom and right edges, then the
		/// fill.
		/// </summary>
		public static void FillRectShadow(Graphics g, int x, int y, int width, int height, 
		                                  int color1, int color2, int color3) {
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawLine(g, x + 1, y + (height - 2), x + (width - 2), y + (height - 2), color2);
			DrawLine(g, x + (width - 2), y + 1, x + (width - 2), y + (height - 2), color2);
			FillRect(g, x + 1, y + 1, width - 3, height - 3, color3);
		}

		/// <summary>
		/// Horizontal band: one-pixel color1 lines at top and bottom around a color2 body of height
		/// - 2.
		/// </summary>
		public static void DrawObi(Graphics g, int x, int y, int width, int height, int color1, int color2) {
			FillRect(g, x, y, width, 1, color1);
			FillRect(g, x, y + 1, width, height - 2, color2);
			FillRect(g, x, y + height - 1, width, 1, color1);
		}
		
		/// <summary>
		/// Fills w by h with horizontal stripes four pixels tall, stepping each channel from
		/// (sr,sg,sb) toward (dr,dg,db) over h / 4 + 1 stripes; e.g. h 124 gives 32 steps. sy
		/// shifts the start as if sy rows had already been drawn: the colour starts sy / 4 steps
		/// in. Nothing is drawn when w or h is not positive.
		/// </summary>
		public static void DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db) {
			if(w <= 0 || h <= 0) {return;}
			int x = dx;
			int y = dy;
			int endX = dx + w;
			int endY = dy + h;
			double divR = (dr - sr) / (double)(h / 4 + 1);
			double divG = (dg - sg) / (double)(h / 4 + 1);
			double divB = (db - sb) / (double)(h / 4 + 1);
			double r = sr + (sy / 4) * divR;
			double gr = sg + (sy / 4) * divG;
			double b = sb + (sy / 4) * divB;
			int tmpH;
			// Each channel is clamped to 0..255 before use, and the clamped value is what the next
			// step adds to.
			while(y < endY) {
				(r) = (r) > 255 ? 255 : (r);
				(r) = (r) < 0 ? 0 : (r);
				(gr) = (gr) > 255 ? 255 : (gr);
				(gr) = (gr) < 0 ? 0 : (gr);
				(b) = (b) > 255 ? 255 : (b);
				(b) = (b) < 0 ? 0 : (b);
				g.SetColor(Graphics.GetColorOfRGB((int)r, (int)gr, (int)b));
				tmpH = 0;
				// With sy % 4 non-zero, the first stripe is only sy % 4 rows tall; the last stripe
				// is cut to the rows remaining.
				if(y == dy && sy % 4 != 0) {
					tmpH = sy % 4;
				}else if(y + 4 > endY) {
					tmpH = endY - y;
				}else{
					tmpH = 4;
				}
				g.FillRect(x, y, w, tmpH);
				y += tmpH;
				r += divR;
				gr += divG;
				b += divB;
			}
		}
		/// <summary>
		/// Symmetric band: 5-pixel color1 edges, 1-pixel color2 lines inside them and a color3 body
		/// of height - 12. Each layer is drawn only when height is large enough, e.g. height 66
		/// gives a 54-pixel body, and a height of 5 or less draws nothing, which is how the growing
		/// banner starts out invisible.
		/// </summary>
		public static void DrawBonusObi(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3) {
			if(height > 5) {
				FillRect(g, x, y, width, 5, color1);
			}
			if(height > 6) {
				FillRect(g, x, y + 5, width, 1, color2);
			}
			if(height > 12) {
				FillRect(g, x, y + 6, width, height - 12, color3);
			}
			if(height > 6) {
				FillRect(g, x, y + height - 6, width, 1, color2);
			}
			if(height > 5) {
				FillRect(g, x, y + height - 5, width, 5, color1);
			}
		}
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y) {
			DrawNumImage(g, seb, value, x, y, 0);
		}
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding) {
			DrawNumImage(g, seb, value, x, y, padding, 1);
		}
		/// <summary>
		/// Draws value with one sprite frame per digit from resFriend_.seb[seb], using the digit as
		/// the frame index. The width is digits × (charW + padding) − padding, plus one character
		/// for a minus sign. Anchor bit 2 centres on x, bit 4 right-aligns, bit 32 centres on y,
		/// bit 64 aligns to the bottom. Example: 305 gives numKeta 3 and place 100, so frames 3, 0
		/// and 5 are drawn left to right.
		/// </summary>
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding, int anchor) {
			ResourceManager res = resFriend_;
			// Character size comes from elements 4 and 5 of the set's first sprite.
			int[] spr = res.seb[seb].GetSprite(0, 0);
			int charW = spr[4];
			int charH = spr[5];
			bool minus = value < 0;
			if(value < 0) {
				value *= -1;
			}
			long numKeta = 1, place = 1, tmp = value;
			while(tmp / 10 > 0) {
				tmp /= 10;
				place *= 10;
				numKeta++;
			}
			long viewKeta = numKeta;
			if(minus) {
				viewKeta++;
			}
			viewKeta = viewKeta * (charW + padding) - padding;
			if((anchor & 2) != 0) {
				x -= (int)(viewKeta/2);
			}else if((anchor & 4) != 0) {
				x -= (int)viewKeta;
			}
			if((anchor & 32) != 0) {
				y -= charH/2;
			}else if((anchor & 64) != 0) {
				y -= charH;
			}
			if(minus) {
				// A minus sign uses frame 45 when the set has more than 45 frames; otherwise '-'
				// is drawn twice, white offset by one pixel under black.
				if(45 < res.seb[seb].GetMaxFrame()) {
					res.seb[seb].DrawFrame(g, x, y, res.img, 45);
				}else{
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawString("-", (x + 1), (y + 1));
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString("-", x, y);
				}
				x += charW + padding;
			}
			tmp = value;
			for(int i = 0; i < numKeta; i++) {
				res.seb[seb].DrawFrame(g, x, y, res.img, (int)(tmp / place));
				tmp %= place;
				place /= 10;
				x += charW + padding;
			}
		}
		/// <summary>
		/// Generic communication error with no server text.
		/// </summary>
		public kairo.unity.form.FormBase MakeErrorDialog () {
			return MakeErrorDialog(null, null);
		}
		/// <summary>
		/// Builds the error form from a message template. An empty msg falls back to the default
		/// text, &lt;friend_max&gt; becomes FRIEND_MAX, args (when given) is substituted with the
		/// two-argument StringUtil.Replace used elsewhere for &lt;0&gt;, and '|' characters are
		/// removed. Text after an '&amp;' becomes the sub line of a TYPE_ERROR_MSG form; without
		/// '&amp;' a plain message dialog is returned. Only the first two '&amp;' parts are used.
		/// </summary>
		public kairo.unity.form.FormBase MakeErrorDialog(string msg, string args) {
			if(msg == null || StringEx.Length(msg) == 0){
				msg = BririlinText.LT("通信できませんでした。|設定を確認し時間を|おいて挑戦して下さい。&ﾌﾚﾝﾄﾞは<friend_max>人まで登録できます");
			}
			msg = StringUtil.Replace(msg, "<friend_max>", JString.ValueOf(friendData_.FRIEND_MAX));
			if(args != null) {
				msg = StringUtil.Replace(msg, args);
			}
			msg = StringUtil.Replace(msg, "|", string.Empty);
			string[] tmp = StringUtil.Split(msg, "&");
			if(tmp.Length == 1) {
				return SubForm.MakeDialog(tmp[0], "了解", 0, "メッセージ");
			}
			return MakeErrorMsgForm(tmp[0], tmp[1]);
		}
		
		/// <summary>
		/// Draws a 150x53 card for a random friend at the given centre x and top y: gradient
		/// background, name, play time and sprites. Returns null when the resources could not be
		/// loaded or FriendData has no random friend. Otherwise it returns drawRandomFriend_result
		/// filled with x, y, w and h; this is the same array on every call, so a caller must read
		/// it before the next call.
		/// </summary>
		public static int[] DrawRandomFriend(Graphics g, int center, int top) {
			LoadResource();
			FriendData fd = MyFriend.GetInstance();
			if(resFriend_ == null || !fd.ExistRandomFriend()) {
				return null;
			}
			Friend friend = fd.GetRandomFriend();
			int w = 150;
			int h = 53;
			int x = center - w / 2;
			int y = top;
			g.SetRenderMode(1, 200, 55);
			DrawGradation(g, x + 1, y + 1, 0, 0, w - 2, h - 2, 99, 84, 149, 159, 128, 186);
			g.SetRenderMode();
			g.SetColor(92, 50, 104);
			g.DrawRect(x, y, w - 2, h - 2);
			g.SetColor(Graphics.GetColorOfRGB(255,255,255));
			string str = BririlinText.LT("<0>さん", SecureString.ToString(friend.name_));
			g.DrawString(str, center, y + 4, 2);
			str = BririlinText.LT("ﾌﾟﾚｲ <0>時間<1>分", (friend.minute_.Get() / 60 + "\t") + (friend.minute_.Get() % 60));
			g.DrawString(str, center, y + 20, 2);
			g.SetColor(Graphics.GetColorOfRGB(85, 50, 16));
			g.DrawStringBold(BririlinText.LT("申請してみる"), center, y + 37, Graphics.GetColorOfRGB(255, 246, 222), 2);
			resFriend_.seb[RESFRIEND_SEB_STUDENT].DrawFrame(g, x + 4, y + 50, resFriend_.img, 2);
			resFriend_.seb[RESFRIEND_SEB_STUDENT].DrawFrame(g, x + 129, y + 50, resFriend_.img, 1);
			resFriend_.seb[RESFRIEND_SEB_TRIAL].DrawFrame(g, x + 42, y - 11, resFriend_.img, 0);

			drawRandomFriend_result[0] = x;
			drawRandomFriend_result[1] = y;
			drawRandomFriend_result[2] = w;
			drawRandomFriend_result[3] = h;
			
			return drawRandomFriend_result;
		}
		/// <summary>
		/// Delegates to the base implementation, so hashing is unchanged.
		/// </summary>
		public override int GetHashCode () {
			return base.GetHashCode();
		}
	}
}
