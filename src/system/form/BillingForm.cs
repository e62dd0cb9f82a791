/*
 * Runs the billing screens as one form class, with type_ choosing among purchase notes, a
 * connection-error message, the ticket shop list, a purchase launcher, an item-received report, a
 * shop choice menu and a silent list refresh. Network work (fetching the sale list, running the
 * purchase flow, redeeming a shop code) runs on a JThread whose body is this form's Run. Run
 * records the outcome in threadState_, and _update polls that field every frame to pop the form,
 * rebuild the list, apply gifts or push an error form. Draw moves the origin and delegates to
 * _draw, which stays blank while another form covers this one. The configData_ row for the current
 * type supplies soft label indices and a vertical offset, and the class also carries static
 * drawing helpers.
 */
namespace system.form
{
        using System;
        using java.lang;
        using java.util;
        using kairo.common;
        using kairo.common.cfg;
        using kairo.unity.form;
        using kairo.unity.graph;
        using kairo.unity.io;
        using kairo.unity.surface;
        using kairo.unity.util;
        using kairo.unity.ui;
        using global::main;
        using global::form;
        using global::surface;
        using system.billing;
        using system.billing.ui;
        using system.panel;

        /// <summary>
        /// Implements JRunnable so that ThreadStart can hand the form itself to a new JThread as
        /// its body; fields such as threadState_, gift_ and purchased_ are then written by that
        /// thread and read by the UI thread.
        /// </summary>
        public class BillingForm : MyFormBase, JRunnable
        {
                /// <summary>
                /// Every constructor passes this id to the base form.
                /// </summary>
                public const int FORMID_BILLING = 900;

                /// <summary>
                /// The seven TYPE_ values 0 to 6 double as row indices into configData_, which has
                /// exactly seven rows.
                /// </summary>
                public const int TYPE_MARKET_NOTES = 0;

                public const int TYPE_HTTP_CONNECT_ERR = 1;

                public const int TYPE_SHOP = 2;

                public const int TYPE_BILLING_ITEM = 3;

                public const int TYPE_RECEIVED_MARKET = 4;

                public const int TYPE_SHOP_CHOICE = 5;

                public const int TYPE_GET_LIST = 6;

                /// <summary>
                /// Holds the value returned by LaunchPurchaseFlow, written on the worker thread in
                /// Run.
                /// </summary>
                public bool purchased_;

		public static bool admobSkipPurchase_ = false;

                /// <summary>
                /// One row per TYPE_ value: [0] and [1] are the left and right soft label indices
                /// into AppData.softLabels_, and [2] is the vertical offset Draw adds when the game
                /// form is at the bottom of the stack. For TYPE_SHOP the row is {15, 3, 13}, and
                /// _update reacts to soft label 15 (shop code entry) and soft label 3 (leave).
                /// </summary>
                private static readonly int[][] configData_ = new int[][] { new int[] { 0, 3, 13 }, new int[] { 0, 3, 13 }, new int[] { 15, 3, 13 }, new int[] { 0, 3, 13 }, new int[] { 0, 3, 13 }, new int[] { 0, 3, 13 }, new int[] { 0, 3, 13 } };

                /// <summary>
                /// Number of shop rows visible at once; it is also the page size given to
                /// ScrollUpdate and to the scroll bar touch option.
                /// </summary>
                private static int SHOW_SALE_H = 6;

                public int type_;

                /// <summary>
                /// From this frame on, the received report starts revealing its message text, one
                /// more pixel row per frame.
                /// </summary>
                private static int MAKET_ITEM_GET_END_FRAME = 25;

                /// <summary>
                /// From this frame on, the received report shows its prompt sprite, and a confirm
                /// press provisions the item instead of skipping ahead.
                /// </summary>
                private static int MAKET_ITEM_GET_END_FRAME2 = 50;

                /// <summary>
                /// Index of the first visible shop row, kept in range by ScrollUpdate and readable
                /// and writable through touch key 262144 in Get/SetTouchValue.
                /// </summary>
                private int scrollValue_;

                /// <summary>
                /// Set by every constructor and cleared at the start of each _update, so a Draw
                /// that comes before the first update draws nothing.
                /// </summary>
                public bool untilActiveHide_;

                /// <summary>
                /// Selected row in the shop list, or the selected choice in the two-entry menus;
                /// touch key 131072 reads and writes it. UpdateSaleList can leave it at -1 when the
                /// list is empty.
                /// </summary>
                private int select_;

                /// <summary>
                /// Which of the two debug buttons in the shop is chosen (0 purchase log, 1 current
                /// purchase state); OnTouchEvent sets it.
                /// </summary>
                private int select2_;

                /// <summary>
                /// Added with y_ to the drawing origin in Draw before the game-form offset and
                /// centering are applied.
                /// </summary>
                private int x_;

                private int y_;

                /// <summary>
                /// Cursor animation counter passed to apdat_.DrawCommand; it wraps modulo
                /// int.MaxValue instead of overflowing.
                /// </summary>
                private int loopCounter_;

                /// <summary>
                /// Animation frame for the notes and received screens; the received report times
                /// its effects, sound and reveal against it.
                /// </summary>
                private int frame_;

                /// <summary>
                /// Current page of marketNotes_, wrapped in both directions by _update.
                /// </summary>
                private int page_;

                /// <summary>
                /// Shop start-up step: 0 pushes the greeting talk, 1 starts the list fetch, and
                /// from 2 on input is handled.
                /// </summary>
                private int mode_;

                /// <summary>
                /// Preformatted text for the notes and error screens, built in Init and rebuilt on
                /// a page change.
                /// </summary>
                private TextLayout textLay_;

                public int value1_;

                public int value2_;

                public int value3_;

                /// <summary>
                /// Purchase child form most recently pushed by the shop; the next shop _update sees
                /// it non-null, rebuilds the sale list and clears it.
                /// </summary>
                private BillingForm bform_;

                /// <summary>
                /// Task whose name and value the received report shows; MyBilling.Provisioning
                /// receives it when the report is closed.
                /// </summary>
                public ApplyTask task_;

                /// <summary>
                /// Item handed to LaunchPurchaseFlow by the purchase thread; the shop sets it on
                /// the child form before pushing it.
                /// </summary>
                public BillingItem item_;

                /// <summary>
                /// Display list built by UpdateSaleList, holding at most one item per series; null
                /// until the first rebuild.
                /// </summary>
                public BillingItem[] sales_;

                /// <summary>
                /// Pages for the notes screen; it must hold at least one entry before Init, which
                /// reads marketNotes_[page_] and later wraps pages modulo its length.
                /// </summary>
                public string[] marketNotes_;

                /// <summary>
                /// When true, shop step 1 skips the list fetch; the shop sets it on the purchase
                /// child form it creates.
                /// </summary>
                private bool skipUpdateSales_;

                /// <summary>
                /// Shop code typed into the input panel; Run passes it to ConnectGift for the gift
                /// thread.
                /// </summary>
                private string password_;

                /// <summary>
                /// Job kinds for the worker thread; threadType_ holds one of them and Run and
                /// _update branch on it.
                /// </summary>
                private static int THTYPE_GETLIST = 0;

                private static int THTYPE_PURCHASE = 1;

                private static int THTYPE_GIFT = 2;

                /// <summary>
                /// RUN is set by ThreadStart, SUCCESS or FAILURE is set by Run, and _update turns
                /// either result back to NONE before acting, so each result is handled once.
                /// </summary>
                private static int THSTATE_NONE = 0;

                private static int THSTATE_RUN = 1;

                private static int THSTATE_SUCCESS = 2;

                private static int THSTATE_FAILURE = 3;

                private int threadType_;

                private int threadState_;

                /// <summary>
                /// Set at the start of Run; after a list fetch, _update pads the wait so the
                /// connect screen stays up at least 350 ms from this moment.
                /// </summary>
                private long threadBeginTime_;

                /// <summary>
                /// Counts updates while the job runs: at 1, _draw redraws every form once, and from
                /// 2 on it draws the connect-wait screen.
                /// </summary>
                private int threadFrame_;

                /// <summary>
                /// Text of the exception that made the job fail.
                /// </summary>
                private string error_;

                /// <summary>
                /// Worker thread reference, cleared when Run ends.
                /// </summary>
                private JThread th_;

                /// <summary>
                /// Strings returned by ConnectGift; _update turns each one into an ApplyTask.
                /// </summary>
                private string[] gift_;

                public int dialogId_ = -1;

                /// <summary>
                /// Shared sprite bank for every billing screen, loaded once from billing.dat by
                /// LoadResource; it stays null when loading fails, and drawing code then throws
                /// inside Draw's catch.
                /// </summary>
                internal static ResourceManager resBilling_;

                /// <summary>
                /// Sprite indices into resBilling_.seb used by the drawing code.
                /// </summary>
                internal static int RESBILLING_SEB_OWNER_L = 0;

                internal static int RESBILLING_SEB_OWNER_R = 1;

                internal static int RESBILLING_SEB_TICKET = 2;

                internal static int RESBILLING_SEB_TALK_ASSIST00R = 3;

                internal static int RESBILLING_SEB_TALK_ASSIST01R = 4;

                internal static int RESBILLING_SEB_FOUNDATION = 5;

                internal static int RESBILLING_SEB_JUMP_ASSIST00 = 6;

                internal static int RESBILLING_SEB_JUMP_ASSIST01 = 7;

                internal static int RESBILLING_SEB_GET = 8;

                internal static int RESBILLING_SEB_EFFECT00 = 9;

                internal static int RESBILLING_SEB_AD_OFF = 10;

		/// <summary>
		/// Reused result array for DrawAdOffButtoan; each call overwrites it and returns the same
		/// instance, so callers must copy values they want to keep.
		/// </summary>
		private static int[] drawAdOffButtoan_result = new int[4];

                /// <summary>
                /// type_ stays 0 here, which is TYPE_MARKET_NOTES.
                /// </summary>
                public BillingForm():base(FORMID_BILLING)
                {
                        this.untilActiveHide_ = true;
                }

                /// <summary>
                /// select_ starts at 0 so menus open on their first entry.
                /// </summary>
                public BillingForm(int type):base(FORMID_BILLING)
                {
                        this.type_ = type;
                        this.select_ = 0;
                        this.untilActiveHide_ = true;
                }

                /// <summary>
                /// Used when the form needs the ApplyTask it reports, as the received screen does.
                /// </summary>
                public BillingForm(int type, ApplyTask provide):this(type)
                {
                        this.task_ = provide;
                }

                // Override of java.lang.Object
                public override string ToString()
                {
                        // Gives the form type as a number, for example "BillingForm:2" for the
                        // shop.
                        return "BillingForm:" + this.type_;
                }
                
                /// <summary>
                /// Loads the sprite bank once per process; later calls return at once while it is
                /// loaded.
                /// </summary>
                internal static void LoadResource()
                {
                        if (resBilling_ != null)
                        {
                                return;
                        }
                        try
                        {
                                // The resource manager is created with no callbacks and record
                                // name bits set to 0 before billing.dat is read into it.
                                resBilling_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
                                resBilling_.Load(Storage.Read(3, false, "billing.dat"), 3);
                        }
                        catch (Exception e)
                        {
                                // A failed load leaves the field null, so the next LoadResource
                                // call tries again.
                                resBilling_ = null;
                        }
                }
                
                // Override of bririlin.unity.form.FormBase
                public override bool Init()
                {
                        // LoadResource runs before anything else because the shop, report and
                        // choice screens draw from resBilling_.
                        base.Init();
                        LoadResource();
                        this.frame_ = 0;
                        this.threadState_ = THSTATE_NONE;
                        Vector vec = new Vector();
                        // Soft labels start from this type's configData_ row; SetSoftlabel at the
                        // end repeats the choice and blanks them if a job has started.
                        int leftIndex = configData_[this.type_][0];
                        int rightIndex = configData_[this.type_][1];
                        base.SetSoftLabel(AppData.softLabels_[leftIndex], AppData.softLabels_[rightIndex], null, null);
                        if (this.type_ == TYPE_MARKET_NOTES)
                        {
                                // When Config.APPLI_TYPE is 2, the notes open in the external
                                // browser as a language-specific page, and the form pops itself at
                                // once without drawing; a failed open pushes a message dialog
                                // first.
                                if (Config.APPLI_TYPE == 2) {
                                        string url;
                                        if (Language.Japanese())
                                                url = "http://policy.example/android/policy/app_gm" + Config.PID + "_kiyaku.html";
                                        else
                                                url = "http://policy.example/android/policy/en/app_gm" + Config.PID + "_kiyaku.html";
                                        if (!Canvas.OpenBrowser(url))
                                                base.Push(SubForm.MakeDialog(BririlinText.LT("通信に失敗しました"), "了解", 0, "メッセージ"));
                                        return base.Pop();
                                }
                        
                                // The 146 by 124 layout fits inside the box _draw puts at (37,55),
                                // with text drawn from (48,70).
                                this.textLay_ = new TextLayout();
                                this.textLay_.SetSize(146f, 124f);
                                this.textLay_.SetLineSpace(6);
                                this.textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                                this.textLay_.SetText(this.marketNotes_[this.page_]);
                                this.textLay_.Flush();
                        }
                        else if (this.type_ == TYPE_HTTP_CONNECT_ERR)
                        {
                                string text;
                                // Config.APPLI_TYPE 0 gets a fixed message that does not go
                                // through BririlinText.LT; every other type gets the translated
                                // one.
                                if (Config.APPLI_TYPE == 0)
                                {
                                        text = "通信を許可し電波を確認して再起動してください。\nおまかせロック等をご利用の方は解除をご確認ください。\nｷｯｽﾞiﾓｰﾄﾞﾌｨﾙﾀ設定中は一部機能がご利用頂けません。";
                                }
                                else
                                {
                                        text = BririlinText.LT("通信を許可し電波を確認して再起動してください。\n通信OFFの場合は一部の機能がご利用頂けない場合がございます。");
                                }
                                this.textLay_ = new TextLayout();
                                this.textLay_.SetSize(166f, 124f);
                                this.textLay_.SetLineSpace(6);
                                this.textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                                this.textLay_.SetText(text);
                                this.textLay_.Flush();
                        }
                        else
                        {
                                // A purchase form starts its purchase job at once and returns
                                // early; because threadState_ is now RUN, SetSoftlabel uses index
                                // 0 for both labels.
                                if (this.type_ == TYPE_BILLING_ITEM)
                                {
                                        this.ThreadStart(THTYPE_PURCHASE);
                                        this.SetSoftlabel();
                                        return true;
                                }
                                else if (this.type_ == TYPE_GET_LIST)
                                {
                                        // The list-refresh type only starts a fetch, and _update
                                        // pops it when the fetch ends.
                                        this.ThreadStart(THTYPE_GETLIST);
                                }
                        }
                        this.SetSoftlabel();
                        return true;
                }
            
            // Override of bririlin.unity.form.FormBase
            public override void Draw(Graphics g)
            {
                // Base drawing runs first, then this form's content is drawn under a shifted
                // origin.
                base.Draw(g);
                int x = this.x_;
                int y = this.y_;
                // When the game form is the bottom form, content moves down by
                // configData_[type_][2], which is 13 for every type.
                if (formMan_.GetForm(0) == this.apdat_.frmGame_)
                {
                        y += configData_[this.type_][2];
                }
                // Layouts assume a 240 by 240 area, so larger views centre it; a 320-wide view
                // adds (320 - 240) / 2 = 40 to x.
                if (this.view_.GetGameWidth() > 240 || this.view_.GetGameHeight() > 240)
                {
                        x += (this.view_.GetGameWidth() - 240) / 2;
                        y += (this.view_.GetGameHeight() - 240) / 2;
                }
                g.SetOrigin(x, y);
                // Any exception from _draw only drops this frame's drawing, and finally resets the
                // origin so later forms draw unshifted.
                try
                {
                        this._draw(g);
                        return;
                }
                catch (Exception e)
                {
                        return;
                }
                finally
                {
                        g.SetOrigin(0, 0);
                }
            }
            
            private void _draw(Graphics g)
            {
                // Blank until the first _update, so no half-initialised frame is shown.
                if (this.untilActiveHide_)
                {
                        return;
                }
                // When this form is not on top, it still draws only if the top form is a SubForm
                // (id 4) that is a menu or has the same type_, and every form between the top and
                // this one is a menu SubForm; any other form in between hides this one.
                if (!this.apdat_.IsTopForm(this))
                {
                        FormBase fb = this.formMan_.GetTopForm();
                        if (fb.GetId() != 4)
                        {
                                return;
                        }
                        SubForm sfb = (SubForm) fb;
                        if (!sfb.IsMenu() && sfb.type_ != this.type_)
                        {
                                return;
                        }
                        // Walks down from the form just below the top until it reaches this form.
                        for (int i = this.formMan_.GetFormsNum() - 2; i >= 0; i--)
                        {
                                fb = this.formMan_.GetForm(i);
                                if (fb == this)
                                {
                                        break;
                                }
                                if (fb.GetId() != 4 || !((SubForm) fb).IsMenu())
                                {
                                        return;
                                }
                        }
                }
                if (!this.Active())
                {
                        return;
                }
                // While a job is active or its result is still unhandled, the normal screen is
                // replaced: frame 0 draws nothing, frame 1 redraws the whole stack, and later
                // frames show the connect-wait screen.
                if (this.threadState_ != THSTATE_NONE)
                {
                        if (this.threadFrame_ == 1)
                        {
                                FormManager formManager = FormManager.GetInstance();
                                formManager.DrawAllForms();
                        }
                        else if (this.threadFrame_ > 1)
                        {
                                // ConnectFormの接続待ち画面を配置する.
                                ConnectForm.DrawConnect(g);
                        }
                        // During the first frames of a job, the UI thread yields and sleeps 50 ms
                        // so the worker thread can get started.
                        if (this.threadFrame_ <= 1)
                        {
                                try
                                {
                                        JThread.Yield();
                                        JThread.Sleep(50L);
                                }
                                catch (Exception e)
                                {
                                }
                        }
                        return;
                }
                if (this.type_ == TYPE_MARKET_NOTES)
                {
                        int drawFlag = MyFormBase.WNDFLAG_LEFT_ARW | MyFormBase.WNDFLAG_RIGHT_ARW;
                        // The title shows a one-based page counter, for example "2/3" when page_
                        // is 1 of three pages.
                        this.DrawWindow(g, 180, 180, BririlinText.LT("購入の注意点") + " " + (this.page_ + 1) + "/" + this.marketNotes_.Length, 7, 25, 9, drawFlag);
                        this.apdat_.DrawBox(g, 37, 55, 37 + 166, 55 + 147);
                        this.textLay_.Draw(g, 48f, 70f);
                }
                else if (this.type_ == TYPE_HTTP_CONNECT_ERR)
                {
                        int width = 190;
                        int height = 180;
                        this.apdat_.DrawWindow(g, width, height, 0, BririlinText.LT("メッセージ"));
                        this.apdat_.DrawBox(g, 34, 54, 34 + 172, 54 + 127);
                        this.textLay_.Draw(g, 40f, 68f);
                        this.DrawCommand(g, BririlinText.LT("了解"), 120, 189, 2, true, true);
                        // Registers the screen's touch handler so a tap can close the message.
                        GameView.AddTouch(5);
                }
                else if (this.type_ == TYPE_SHOP)
                {
                        int drawFlag = 0;
                        int[] point = this.DrawWindow(g, 222, 191, BririlinText.LT("チケットショップ"), 9, 21, 23, drawFlag);
                        FillRect3(g, point[WNDRET_LEFT] + 9, point[WNDRET_TOP] + 4, 9 + 195, 18, Graphics.GetColorOfRGB(28, 64, 0), Graphics.GetColorOfRGB(115, 196, 1), Graphics.GetColorOfRGB(55, 123, 0));
                        string salesTitle = BririlinText.LT("いらっしゃいませ");
                        g.SetColor(255, 251, 240);
                        g.DrawString(salesTitle, 120f, point[WNDRET_TOP] + 7, 2);
                        // If any item on sale lacks a price string, every on-sale row shows the
                        // placeholder instead of a price, so prices never appear for only part of
                        // the list.
                        bool notPrice = false;
                        if (this.sales_ != null)
                        {
                                for (int i = 0; i < this.sales_.Length; i++)
                                {
                                        if (this.sales_[i].GetState() == 0 && StringEx.Length(this.sales_[i].GetPrice()) == 0)
                                        {
                                                notPrice = true;
                                        }
                                }
                        }
                        
                        FillRect3(g, point[WNDRET_LEFT] + 8, point[WNDRET_TOP] + 23, 8 + 198, 23 + 87, Graphics.GetColorOfRGB(212, 216, 231), Graphics.GetColorOfRGB(176, 185, 206), Graphics.GetColorOfRGB(255, 255, 255));
                        FillRect(g, point[WNDRET_LEFT] + 133, point[WNDRET_TOP] + 25, 77, 106, Graphics.GetColorOfRGB(221, 224, 228));
                        int ix = 0;
                        int showMax = SHOW_SALE_H;
                        // num is the number of shop rows, or 0 when the list has not been fetched
                        // yet.
                        int num = (this.sales_ != null) ? this.sales_.Length : 0;
                        if (num > 0)
                        {
                                // Scroll bar tied to touch key 262144 (scrollValue_); its option
                                // gives the row count, the visible rows and the key of the
                                // selected row.
                                GameView.AddTouch(g, 13, point[WNDRET_RIGHT] - 6, point[WNDRET_TOP] + 25, 3, 107 + ix - 17 + 17, 262144, TouchOption.Create(new int[] { num, showMax, 131072 }));
                        }

                        int py = point[WNDRET_TOP] + 27;
                        // Draws at most SHOW_SALE_H rows starting at scrollValue_, and stops early
                        // when the list ends or is null.
                        for (int i = this.scrollValue_; i < this.scrollValue_ + SHOW_SALE_H; i++)
                        {
                                // The highlight is drawn before the end check, so it shows even on
                                // a row slot past the last item.
                                if (i == this.select_)
                                {
                                        FillRect(g, point[WNDRET_LEFT] + 12, py, 198, 16, Graphics.GetColorOfRGB(144, 229, 201));
                                }

                                if (this.sales_ == null || i >= this.sales_.Length)
                                {
                                        break;
                                }
                                BillingItem bitem = this.sales_[i];
                                string provision = bitem.GetProvisionType();
                                // Coin items store their name as two parts split by "|", which are
                                // drawn around a numeric image of the provision value.
                                if (provision.Equals("coin"))
                                {
                                        // Non-Japanese layouts move the number and suffix: the
                                        // number x goes from left+90 to left+90+20-35 = left+75,
                                        // and the suffix from left+92 to left+112.
                                        int temp = MyFormBase.Jp() ? 0 : 20;
                                        resBilling_.DrawSeb(g, point[WNDRET_LEFT] + 20, py, RESBILLING_SEB_TICKET, 0);
                                        string[] tempArry = StringUtil.Split(bitem.GetName(), "|");
                                        g.SetColor(79, 79, 79);
                                        g.DrawString(MyFormBase.LF(",+40,"), tempArry[0], point[WNDRET_LEFT] + 22 + 20, py + 2, 1);
                                        this.apdat_.DrawNumImage(g, 999, bitem.GetProvisionValue(), point[WNDRET_LEFT] + 121 - 73 + 22 + 20 + temp + (MyFormBase.Jp() ? 0 : - 35), py + 3, 4, false, 100);
                                        g.SetColor(79, 79, 79);
                                        g.DrawString(tempArry[1], point[WNDRET_LEFT] + 50 + 22 + 20 + temp, py + 2, 1);
                                }
                                else
                                {
                                        g.SetColor(79, 79, 79);
                                        g.DrawString(bitem.GetName(), point[WNDRET_LEFT] + 22 + 20, py + 2, 1);
                                }
                                
                                // Any non-zero state counts as sold out here, while purchasing
                                // refuses only state 1.
                                if (bitem.GetState() != 0)
                                {
                                        g.SetColor(255, 0, 0);
                                        g.DrawString(BririlinText.LT("売り切れ"), point[WNDRET_LEFT] + 192, py + 3, 4);
                                }
                                else
                                {
                                        g.SetColor(248, 248, 251);
                                        if (StringEx.Length(bitem.GetPrice()) > 0 && !notPrice)
                                        {
                                                g.DrawStringBold(bitem.GetPrice(), point[WNDRET_LEFT] + 192, py + 3, Graphics.GetColorOfRGB(29, 73, 156), 4);
                                        }
                                        else
                                        {
                                                g.DrawStringBold("･･･", point[WNDRET_LEFT] + 192, py + 3, Graphics.GetColorOfRGB(29, 73, 156), 4);
                                        }
                                }
                                // Each row registers a touch area tagged with key 131072 and row
                                // index i, which SetTouchValue maps onto select_.
                                GameView.AddTouch(g, 12, point[WNDRET_LEFT] + 12, py, 198, 16, 131072 | i, TouchOption.Create(16).Margin(40, 0, 10, 10));
                                if (i < SHOW_SALE_H - 1)
                                {
                                        DrawDotLine(g, point[WNDRET_LEFT] + 12, py + 16, point[WNDRET_RIGHT] - 13, py + 16, Graphics.GetColorOfRGB(178, 198, 213));
                                }
                                // Rows are 17 pixels apart: a 16-pixel row plus the dotted
                                // separator.
                                py += 17;
                        }
                        this.apdat_.DrawBox(g, point[WNDRET_LEFT] + 8, point[WNDRET_TOP] + 117 + 17, point[WNDRET_LEFT] + 8 + 205, point[WNDRET_TOP] + 117 + 37 + 17);
                        // Falls back to the owner's default line when nothing valid is selected or
                        // the selected item has no explanation.
                        string explain = BririlinText.LT("ﾌﾌﾌﾌ。\nどれにします");
                        if (this.sales_ != null && this.select_ < this.sales_.Length && StringEx.Length(this.sales_[this.select_].GetExplain()) > 0)
                        {
                                explain = this.sales_[this.select_].GetExplain();
                        }
                        TextLayout.Draw(g, explain, point[WNDRET_LEFT] + 8, point[WNDRET_TOP] + 117 + 17, 190f, 38f, Graphics.GetColorOfRGB(37, 35, 54), 5, 34);
                        // The clip cuts the shop owner sprite at the bottom edge of the list area.
                        g.SetClip(0f, point[WNDRET_TOP], this.view_.GetGameWidth(), 43 + 125);
                        resBilling_.DrawSeb(g, point[WNDRET_LEFT] + 200, point[WNDRET_TOP] + 159 + 16, RESBILLING_SEB_OWNER_L, 1);
                        g.ClearClip();
                        // Debug builds add two buttons whose touches (id 5) are handled in
                        // OnTouchEvent, which sets select2_ and emulates key 2048 so the debug
                        // branch of _update opens the chosen log.
                        if (Config.DEBUG)
                        {
                                int boxLeft = point[WNDRET_LEFT] - 5;
                                int boxRight = point[WNDRET_RIGHT] + 5;
                                int boxBottom = point[WNDRET_TOP] - 20;
                                int boxTop = boxBottom - 24;
                                this.apdat_.DrawBox(g, boxLeft, boxTop, boxRight, boxBottom);
                                g.SetColor(0, 0, 0);
                                int[] tempPoint = null;
                                tempPoint = this.DrawCommand(g, "過去の購入履歴", boxLeft + (boxRight - boxLeft) / 2 - 55, boxTop + 6, 2, this.select2_ == 0, 1, false);
                                GameView.AddTouch(g, 5, tempPoint[0], tempPoint[1], tempPoint[2], tempPoint[3], 0, TouchOption.Create().Margin(30, 12, 20, 20));
                                tempPoint = this.DrawCommand(g, "現在の購入状態", boxLeft + (boxRight - boxLeft) / 2 + 55, boxTop + 6, 2, this.select2_ == 1, 1, false);
                                GameView.AddTouch(g, 5, tempPoint[0], tempPoint[1], tempPoint[2], tempPoint[3], 1, TouchOption.Create().Margin(12, 30, 20, 20));
                        }
                }
                else if (this.type_ == TYPE_BILLING_ITEM)
                {
                }
                else if (this.type_ == TYPE_RECEIVED_MARKET)
                {
                        string title = BririlinText.LT("報告");
                        int drawFlag = WNDFLAG_BOX;
                        int[] point = this.DrawWindow(g, 214, 118, title, 6, 4, 7, drawFlag);
                        resBilling_.DrawSeb(g, point[WNDRET_BOX_LEFT] + 4, point[WNDRET_BOX_TOP] + 6, RESBILLING_SEB_FOUNDATION, 0);
                        int walkFrame = 20;
                        int wx = point[WNDRET_BOX_LEFT] + 46;
                        int wy = point[WNDRET_BOX_TOP] + 70;
                        // The jumping sprite holds its first frame for 20 frames, then animates
                        // using frame_ modulo the sprite's frame count.
                        int animeFrame = 0;
                        if (this.frame_ >= walkFrame)
                        {
                                animeFrame = this.frame_;
                        }
                        int mf = resBilling_.seb[RESBILLING_SEB_JUMP_ASSIST01].GetMaxFrame();
                        resBilling_.seb[RESBILLING_SEB_JUMP_ASSIST01].DrawFrame(g, wx, wy, resBilling_.img, animeFrame % mf, -1);
                        wx = point[WNDRET_BOX_LEFT] + 4;
                        wy = point[WNDRET_BOX_TOP] + 15;
                        resBilling_.DrawSebAnchor(g, wx + 41, wy + 3, RESBILLING_SEB_GET, 2);
                        // The effect plays during frames 4 to 19 using sprite frames (frame_ - 4)
                        // / 4, that is 0 to 3, and the sound is triggered on frame 4.
                        if (this.frame_ >= 4 && this.frame_ < 20)
                        {
                                animeFrame = (this.frame_ - 4) / 4;
                                resBilling_.DrawSeb(g, wx + 8, wy + 8, RESBILLING_SEB_EFFECT00, animeFrame);
                                if (this.frame_ == 4)
                                {
                                        this.apdat_.PlaySe(11);
                                }
                        }
                        int plusmy = 0;
                        wy = point[WNDRET_BOX_TOP] + 41 - 25;
                        g.SetColor(0, 128, 255);
                        // For the first 10 frames, the item name slides in from 80 pixels left of
                        // its place using Graph.Easing.
                        if (this.frame_ < 10)
                        {
                                plusmy = Graph.Easing(-80, 0, 10, this.frame_, -80);
                        }
                        g.SetClip(117f, wy, 100f, 16f);
                        // A gift task with an empty name gets a default coin name with a "|"
                        // separator; it is stored on the task, so it stays for later frames.
                        if (task_.IsGift() && string.IsNullOrEmpty((string) this.task_.name_))
                        {
                                this.task_.name_ = (SecureString) (LT("コイン") + "|" + LT("枚"));
                        }
                        // A one-part name is drawn as it is, while a two-part name wraps the
                        // provision value, for example prefix + 5 + suffix.
                        string[] value = StringUtil.Split(SecureString.ToString(this.task_.name_), "|");
                        if (value.Length == 1)
                        {
                                g.DrawString(value[0], 167 + plusmy, wy, 2);
                        }
                        else
                        {
                                g.DrawString(BririlinText.LT(value[0]) + this.task_.provisionValueI_ + BririlinText.LT(value[1]), 167 + plusmy, wy, 2);
                        }
                        g.ClearClip();
                        // After MAKET_ITEM_GET_END_FRAME, the clip height grows one pixel per
                        // frame, capped at the space left below wy, so the message appears from
                        // the top down.
                        if (this.frame_ >= MAKET_ITEM_GET_END_FRAME)
                        {
                                wy = point[WNDRET_BOX_TOP] + 41;
                                int showHeight = this.frame_ - MAKET_ITEM_GET_END_FRAME;
                                if (showHeight > this.view_.GetGameHeight() - wy)
                                {
                                        showHeight = this.view_.GetGameHeight() - wy;
                                }
                                g.SetClip(0f, wy, this.view_.GetGameWidth(), showHeight);
                                string text = BririlinText.LT("アイテムが無事に\n届きました");
                                TextLayout.Draw(g, text, point[WNDRET_BOX_LEFT] + 102 - 4, wy, 100f, 30f, Graphics.GetColorOfRGB(55, 55, 55), 4, 1);
                                g.ClearClip();
                        }
                        // The prompt sprite appears once the animation may be closed; _update
                        // advances its frames from the same point.
                        if (this.frame_ >= MAKET_ITEM_GET_END_FRAME2)
                        {
                                this.apdat_.resCom_.seb[47].Draw(g, point[WNDRET_RIGHT] - 17, point[WNDRET_BOTTOM] - 14, this.apdat_.resCom_.img, -1);
                        }
                        GameView.AddTouch(2);
                }
                else
                {
                        // The choice box is centred in the 240 layout: width 174 gives centerX =
                        // 120 - 87 = 33, and height 107 gives centerY = 120 - 53 = 67.
                        if (this.type_ == TYPE_SHOP_CHOICE)
                        {
                                int width = 174;
                                int height = 94 + 13;
                                int centerX = 240 / 2 - width / 2;
                                int centerY = 240 / 2 - height / 2;
                                int right = centerX + width;
                                int bottom = centerY + height;
                                FillRect3(g, centerX, centerY, width, height, Graphics.GetColorOfRGB(150, 153, 225), Graphics.GetColorOfRGB(85, 87, 171), Graphics.GetColorOfRGB(253, 253, 253));
                                this.apdat_.DrawBox(g, centerX + 9, centerY + 24, right - 9, bottom - 6);
                                g.SetColor(55, 55, 55);
                                g.DrawString(BririlinText.LT("どちらに入店しますか"), 120f, centerY + 8, 2);
                                string[] title = new string[] { BririlinText.LT("パンプキン商会"), BririlinText.LT("チケットショップ") };
                                int ycommand = centerY + 24 + 11;
                                // The two entries are 37 pixels apart, and each draws the owner
                                // sprite clipped to end just under its own command line.
                                for (int i = 0; i < title.Length; i++)
                                {
                                        g.SetColor(55, 55, 55);
                                        int[] tempPoint = this.DrawCommand(g, title[i], 125, ycommand + 2, 2, this.select_ == i, 1, this.select_ == i);
                                        GameView.AddTouch(g, 3, tempPoint[0], tempPoint[1], tempPoint[2], tempPoint[3], 131072 | i);
                                        g.SetClip(0f, 0f, this.view_.GetGameWidth(), ycommand + 16);
                                        if (i == 0)
                                        {
                                                resBilling_.DrawSeb(g, centerX + 22, ycommand + 24, RESBILLING_SEB_OWNER_R, 0);
                                        }
                                        else
                                        {
                                                resBilling_.DrawSeb(g, centerX + 22, ycommand + 23, RESBILLING_SEB_OWNER_R, 1);
                                        }
                                        g.ClearClip();
                                        ycommand += 20 + 17;
                                }
                        }
                }
                        
            }
            
            // Override of bririlin.unity.form.FormBase
            public override bool Finish()
            {
                base.Finish();
                return true;
            }

            // Override of bririlin.unity.form.FormBase
            public override bool Resume()
            {
                base.Resume();
                return true;
            }

            // Override of bririlin.unity.form.FormBase
            public override bool Update()
            {
                // SetSoftlabel runs after every update so the labels follow job start and end,
                // including forms pushed or popped during the update.
                base.Update();
                bool retUpdate = this._update();
                this.SetSoftlabel();
                return retUpdate;
            }
            
            private bool _update()
            {
                 
                BririlinService service = BririlinService.GetInstance();

                // Clearing this flag lets _draw show the form from the next frame on.
                this.untilActiveHide_ = false;
                if (this.threadState_ != THSTATE_NONE)
                {
                        // Once a list fetch has ended, the UI thread sleeps the rest of 350 ms
                        // counted from the start of Run; a fetch that took 120 ms leads to a 230
                        // ms sleep.
                        if (this.threadState_ != THSTATE_RUN && this.threadType_ == THTYPE_GETLIST)
                        {
                                long sleepTime = 350L - (JSystem.CurrentTimeMillis() - this.threadBeginTime_);
                                if (sleepTime > 0L)
                                {
                                        JThread.Sleep(sleepTime);
                                }
                        }
                        // While the job runs, input is ignored and only threadFrame_ advances,
                        // which drives the connect-wait drawing.
                        if (this.threadState_ == THSTATE_RUN)
                        {
                                this.threadFrame_++;
                                return true;
                        }
                        if (this.threadState_ == THSTATE_SUCCESS)
                        {
                                // Reset before acting so the result is handled once, even when a
                                // form is pushed or popped below.
                                this.threadState_ = THSTATE_NONE;
                                if (this.threadType_ == THTYPE_GETLIST)
                                {
                                        if (this.type_ == TYPE_SHOP)
                                        {
                                                 UpdateSaleList();
                                        }
                                        else if (this.type_ == TYPE_GET_LIST)
                                        {
                                                return Pop();
                                        }
                                }
                                else
                                {
                                        if (this.threadType_ == THTYPE_PURCHASE)
                                        {
                                                return this.Pop();
                                        }
                                        else if (this.threadType_ == THTYPE_GIFT)
                                        {
                                                // Turns each returned gift string into an ApplyTask,
                                                // last first, and skips tasks whose Enable returns
                                                // false. It then saves the service data and applies
                                                // pending tasks, and the shop stays open.
                                                BillingManager bm = BillingManager.GetInstance();
                                                for (int i = this.gift_.Length - 1; i >= 0; i--)
                                                {
                                                        ApplyTask task = new ApplyTask(this.gift_[i]);
                                                        if (!task.Enable())
                                                        {
                                                                continue;
                                                        }
                                                        bm.AddApplyTask(task);
                                                }
                                                service.SaveAll();
                                                bm.UpdateApplyTask(true);
                                                return true;
                                        }
                                }
                        }
                        else if (this.threadState_ == THSTATE_FAILURE)
                        {
                                // On failure, a list fetch pops this form and then falls through
                                // to the error push, so the shop or refresh form closes and the
                                // connection error is shown. A failed purchase only pops, and a
                                // failed gift pushes the error over the shop.
                                this.threadState_ = THSTATE_NONE;
                                if (this.threadType_ == THTYPE_GETLIST)
                                {
                                        this.Pop();
                                }
                                if (this.threadType_ == THTYPE_PURCHASE)
                                {
                                        return this.Pop();
                                }
                                if (this.type_ == TYPE_BILLING_ITEM)
                                {
                                        return this.Pop();
                                }
                                // 通信が出来ないときに表示
                                return base.Push(new BillingForm(TYPE_HTTP_CONNECT_ERR));
                        }
                }
                // If two or more of the four movement and paging keys are held together, the key
                // buffer is cleared so no direction wins.
                int keySum = 0;
                if (this.canvas_.CheckKeyState(131072))
                {
                        keySum++;
                }
                if (this.canvas_.CheckKeyState(524288))
                {
                        keySum++;
                }
                if (this.canvas_.CheckKeyState(65536))
                {
                        keySum++;
                }
                if (this.canvas_.CheckKeyState(262144))
                {
                        keySum++;
                }
                if (keySum > 1)
                {
                        this.canvas_.ClearKeyBuffer();
                }
                // The wrap keeps the counter from overflowing.
                this.loopCounter_ = (this.loopCounter_ + 1) % int.MaxValue;
                // Common sprites 3 and 4 advance one frame per update for every billing type.
                this.apdat_.resCom_.seb[3].Frame();
                this.apdat_.resCom_.seb[4].Frame();
                if (this.type_ == TYPE_MARKET_NOTES)
                {
                        this.frame_ = (this.frame_ + 1) % int.MaxValue;
                        int oldpage = this.page_;
                        // Confirm or key 262144 moves forward and key 65536 moves back, both
                        // wrapping; with three pages, going back from page 0 gives (0 - 1 + 3) % 3
                        // = 2.
                        if (this.canvas_.CheckKeyPulse(1048576) || this.canvas_.CheckKeyRepeat(262144))
                        {
                                this.page_ = (this.page_ + 1) % this.marketNotes_.Length;
                        }
                        if (this.canvas_.CheckKeyRepeat(65536))
                        {
                                this.page_ = (this.page_ - 1 + this.marketNotes_.Length) % this.marketNotes_.Length;
                        }
                        // The layout is rebuilt only when the page actually changed.
                        if (oldpage != this.page_)
                        {
                                this.textLay_.SetText(this.marketNotes_[this.page_]);
                                this.textLay_.Flush();
                        }
                        if (this.apdat_.IsPushSoftLabel(3, 1048576))
                        {
                                return this.Pop();
                        }
                }
                else if (this.type_ == TYPE_HTTP_CONNECT_ERR)
                {
                        if (this.canvas_.CheckKeyPulse(1048576) || this.apdat_.IsPushSoftLabel(3))
                        {
                                return this.Pop();
                        }
                }
                else if (this.type_ == TYPE_SHOP)
                {
                        // A purchase child form pushed earlier has handed control back, so the
                        // list is rebuilt to show new sold-out states before bform_ is cleared.
                        if (this.bform_ != null)
                        {
                                this.UpdateSaleList();
                                this.bform_ = null;
                        }

                        if (this.mode_ == 0)
                        {
                                // The first shop visit, tracked by service flag 131072, pushes
                                // three introductory talks and saves the flag, ignoring save
                                // failures; later visits push one short greeting.
                                this.mode_++;
                                if (!service.Check(131072))
                                {
                                        base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("ここは、世界的に見て超レアな<br>｢チケット｣を売るお店ですよ。"), string.Empty));
                                        base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("なかなかの金額だからよく考えて買っていってくださいね。"), string.Empty));
                                        base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("フフフ。"), string.Empty));
                                        service.On(131072);
                                        try
                                        {
                                                service.Save();
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                }
                                else
                                {
                                        base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("フフフ<br>いらっしゃい。"), string.Empty));
                                }
                                return true;
                        }
                        if (this.mode_ == 1)
                        {
                                // Step 1 always moves on to 2, but returns early only when it
                                // starts the list fetch.
                                this.mode_++;
                                if (!skipUpdateSales_)
                                {
                                        this.ThreadStart(THTYPE_GETLIST);
                                        return true;
                                }
                        }
                        if (this.sales_ != null)
                        {
                                this.ScrollControl(this.sales_.Length, SHOW_SALE_H);
                                
                                // Confirm buys the selected row, checked in order: state 1 means
                                // sold out; a coin item is refused if it would raise
                                // save_.ints[16] past 999 (950 + 100 = 1050 is refused); and the
                                // first purchase attempt, tracked by flag 524288, pushes warning
                                // talks before the purchase form.
                                if (canvas_.CheckKeyPulse(1048576))
                                {
                                        //　現在選んでいるチケットを購入するとき.
                                        if (this.select_ < this.sales_.Length)
                                        {
                                                BillingItem billingItem = this.sales_[this.select_];
                                                if (billingItem.GetState() == 1)
                                                {
                                                        return base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。"), JString.ValueOf(999)));
                                                }
                                                if ((billingItem.GetProvisionType().Equals("coin") && (apdat_.save_.ints[16] + billingItem.GetProvisionValue()) > 999))
                                                {
                                                        return base.Push(SubForm.MakeTalkForm(0, BririlinText.LT("チケットが最大の<0>枚を超えてしまいます。"), Comma(999)));
                                                }
                                                if (!service.Check(524288))
                                                {
                                                        base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("おや、お目が高いですね。"), string.Empty));
                                                        base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("こちらは<co=60,100,200>現実のお金で購入する</co>ステキな商品です。"), string.Empty));
                                                        base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("ちびっこは、<co=60,100,200>保護者の方</co>に確認してから購入するようにして下さいね。フフフ。"), string.Empty));
                                                        service.On(524288);
                                                        try
                                                        {
                                                                service.Save();
                                                        }
                                                        catch (Exception e)
                                                        {
                                                        }
                                                }
                                                // The purchase form skips the list fetch, and
                                                // keeping it in bform_ makes this shop rebuild its
                                                // list on its next update.
                                                this.bform_ = new BillingForm(TYPE_BILLING_ITEM);
                                                this.bform_.item_ = billingItem;
                                                this.bform_.skipUpdateSales_ = true;
                                                // 確認.
                                                return base.Push(this.bform_);
                                        }
                                }
                                else
                                {
                                        // Soft label 3 leaves the shop with a farewell talk; the
                                        // longer one is shown once, tracked by flag 262144.
                                        if (this.apdat_.IsPushSoftLabel(3))
                                        {
                                                if (!service.Check(262144))
                                                {
                                                        base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("これからいつでもお店はありますからいつでも来て下さいね。"), string.Empty));
                                                        service.On(262144);
                                                        try
                                                        {
                                                                service.Save();
                                                        }
                                                        catch (Exception e)
                                                        {
                                                        }
                                                }
                                                else
                                                {
                                                        base.Push(SubForm.MakeTalkForm(6, BririlinText.LT("フフフ<br>また来てくださいね。"), string.Empty));
                                                }
                                                return this.Pop();
                                        }
                                        else if (this.apdat_.IsPushSoftLabel(15))
                                        {
                                                // The labels are blanked while the shop code panel
                                                // is shown, and finally restores this type's labels
                                                // as soon as Show returns.
                                                this.SetSoftLabel(string.Empty, string.Empty, null, null);
                                                this.canvas_.UpdateSoftLabel();
                                                this.password_ = null;
                                                try
                                                {
                                                       
                                                        InputPanel ip = new InputPanel(BririlinText.LT("サポート専用\nｼｮｯﾌﾟｺｰﾄﾞを入力して下さい"), string.Empty, 12, 0, BririlinText.LT("ｼｮｯﾌﾟｺｰﾄﾞ"));
                                                        // The callback ignores a null or empty code;
                                                        // otherwise it stores the code and starts the gift
                                                        // job.
                                                        ip.Show(this.canvas_, delegate(string password)
                                                        {
                                                                if (!(password == null || StringEx.Length(password) <= 0))
                                                                {
                                                                        this.password_ = password;
                                                                        this.ThreadStart(THTYPE_GIFT);
                                                                }
                                                        });
                                                        return true;
                                                }
                                                finally
                                                {
                                                        this.SetSoftLabel(AppData.softLabels_[configData_[this.type_][0]], AppData.softLabels_[configData_[this.type_][1]], null, null);
                                                }
                                        }
                                }
                        }
                        // Debug key 2048 opens the log chosen by select2_: the full purchase log,
                        // or the product and order ids of items in state 1 that have a purchase
                        // record.
                        if (Config.DEBUG && this.canvas_.CheckKeyPulse(2048))
                        {
                                MyBilling myBilling = MyBilling.GetInstance();
                                if (this.select2_ == 0)
                                {
                                        Vector purchaseLog = myBilling.GetPurchaseLog();
                                        string text = string.Empty;
                                        for (int k = 0; k < purchaseLog.Size(); k++)
                                        {
                                                PurchaseRecord rec = (PurchaseRecord) purchaseLog.ElementAt(k);
                                                if (StringEx.Length(text) > 0)
                                                {
                                                        text += "\n\n";
                                                }
                                                text += rec;
                                        }
                                        PurchaseLogView logView = new PurchaseLogView("過去の購入履歴");
                                        logView.SetLog(purchaseLog.Size(), text, true);
                                        logView.Show();
                                }
                                else
                                {
                                        BillingItem[] billingItems = myBilling.GetItems();
                                        string text = string.Empty;
                                        int num = 0;
                                        for (int k = 0; k < billingItems.Length; k++)
                                        {
                                                if (billingItems[k] != null)
                                                {
                                                        if (billingItems[k].GetState() == 1 && billingItems[k].GetPurchase() != null)
                                                        {
                                                                if (StringEx.Length(text) > 0)
                                                                {
                                                                        text += "\n\n";
                                                                }
                                                                text = text + billingItems[k].GetProductId() + "\n" + billingItems[k].GetPurchase().GetOrderId();
                                                                num++;
                                                        }
                                                }
                                        }
                                        PurchaseLogView logView = new PurchaseLogView("現在の購入状態");
                                        logView.SetLog(num, text, false);
                                        logView.Show();
                                }
                        }
                }
                else if (this.type_ == TYPE_BILLING_ITEM)
                {
                        if (this.canvas_.CheckKeyRepeat(131072))
                        {
                                // Two choices that wrap: (0 - 1 + 2) % 2 = 1 and (1 + 1 + 2) % 2 =
                                // 0.
                                this.select_ = (this.select_ - 1 + 2) % 2;
                        }
                        else if (this.canvas_.CheckKeyRepeat(524288))
                        {
                                this.select_ = (this.select_ + 1 + 2) % 2;
                        }
                        if (this.canvas_.CheckKeyPulse(1048576))
                        {
                                return Pop();
                        }
                        else if (this.apdat_.IsPushSoftLabel(3))
                        {
                                return Pop();
                        }
                }
                else if (this.type_ == TYPE_RECEIVED_MARKET)
                {
                        // The sound plays on frame 0 and again on frame 4 from the drawing code.
                        if (this.frame_ == 0)
                        {
                                this.apdat_.PlaySe(11);
                        }
                        this.frame_ = (this.frame_ + 1) % int.MaxValue;
                        
                        if (this.frame_ >= MAKET_ITEM_GET_END_FRAME2)
                        {
                                this.apdat_.resCom_.seb[47].Frame();
                        }
                        
                        if (this.apdat_.IsPushSoftLabel(3, 1048576))
                        {
                                // The first confirm before frame 50 jumps straight to the end of
                                // the animation, and a later confirm provisions the task and
                                // closes the report.
                                if (this.frame_ < MAKET_ITEM_GET_END_FRAME2)
                                {
                                        this.frame_ = MAKET_ITEM_GET_END_FRAME2;
                                }
                                else
                                {
                                        MyBilling myBilling = MyBilling.GetInstance();
                                        myBilling.Provisioning(this.task_);

                                        return Pop();
                                }
                        }
                }
                else if (this.type_ == TYPE_SHOP_CHOICE)
                {
                        int choiceCount = 2;
                        if (this.canvas_.CheckKeyRepeat(131072))
                        {
                                this.select_ = (this.select_ - 1 + choiceCount) % choiceCount;
                        }
                        else if (this.canvas_.CheckKeyRepeat(524288))
                        {
                                this.select_ = (this.select_ + 1 + choiceCount) % choiceCount;
                        }
                        
                        if (this.canvas_.CheckKeyPulse(1048576))
                        {
                                // Choice 0 pushes SubForm 13 and choice 1 a new shop, and this
                                // choice form pops itself either way.
                                if (this.select_ == 0)
                                {
                                        base.Push(new SubForm(13));
                                }
                                else
                                {
                                        base.Push(new BillingForm(TYPE_SHOP));
                                }
                                return this.Pop();
                        }
                        else if (this.apdat_.IsPushSoftLabel(3))
                        {
                                return this.Pop();
                        }
                }
                return true;
            }
            
            /// <summary>
            /// Moves the selection with wrapping, for example up from row 0 of 5 goes to row 4,
            /// then keeps it visible; an empty list changes nothing.
            /// </summary>
            private void ScrollControl(int num, int showMax)
            {
                if (num <= 0)
                {
                        return;
                }
                if (this.canvas_.CheckKeyRepeat(131072))
                {
                        this.select_ = (this.select_ - 1 + num) % num;
                }
                else if (this.canvas_.CheckKeyRepeat(524288))
                {
                        this.select_ = (this.select_ + 1) % num;
                }
                this.ScrollUpdate(num, showMax);
            }
            
            public void ScrollUpdate(int num, int showMax)
            {
                this.ScrollUpdate(num, showMax, this.select_);
            }
            
            /// <summary>
            /// Adjusts scrollValue_ so row value is visible and the window does not run past the
            /// end. With showMax 6 and scrollValue_ 0, value 7 gives 7 - 5 = 2; with num 8, a
            /// scrollValue_ of 5 is pulled back to 2, and when num is under showMax the window goes
            /// back to 0.
            /// </summary>
            public void ScrollUpdate(int num, int showMax, int value)
            {
                if (num <= 0)
                {
                        return;
                }
                if (value >= this.scrollValue_ + showMax)
                {
                        this.scrollValue_ = value - (showMax - 1);
                }
                if (value < this.scrollValue_)
                {
                        this.scrollValue_ = value;
                }
                while (this.scrollValue_ > 0 && num < this.scrollValue_ + showMax)
                {
                        this.scrollValue_--;
                }
            }
            
            public int[] DrawCommand(Graphics g, string str, int x, int y, bool active, bool cursor)
            {
                // The shorter overloads use anchor 0 and margin 1; all of them pass this form and
                // loopCounter_ to apdat_.DrawCommand for the cursor animation.
                return this.DrawCommand(g, str, x, y, 0, active, 1, cursor);
            }
            
            public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
            {
                return this.DrawCommand(g, str, x, y, anchor, active, 1, cursor);
            }
            
            public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
            {
                return this.apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, this.loopCounter_);
            }
            
            // Override of bririlin.unity.form.FormBase
            public override int GetTouchValue(int type, int index)
            {
                // Clears the low 16 bits so a tagged value such as 131072 | 3 matches the 131072
                // case; index is not used for these keys.
                type = (int) (type & 0xffff0000L);
                switch (type)
                {
                        case 131072:
                                return this.select_;
                        case 262144:
                                return this.scrollValue_;
                        default:
                            return base.GetTouchValue(type, index);
                }
            }

            // Override of bririlin.unity.form.FormBase
            public override void SetTouchValue(int type, int value)
            {
                // Uses the same masking as GetTouchValue, so a row tag of 131072 | i selects the
                // select_ field.
                type = (int) (type & 0xffff0000L);
                switch (type)
                {
                        case 131072:
                                this.select_ = value;
                                break;
                        case 262144:
                                this.scrollValue_ = value;
                                break;
                        default:
                            base.SetTouchValue(type, value);
                            break;
                }
                
            }

            // Override of bririlin.unity.form.FormBase
            public override bool OnTouchEvent(TouchEvent e)
            {
                TouchComponent touchComponent = e.component;
                // Only the debug buttons (id 5) on the shop screen are handled here: event types 1
                // and 2 select a button, and type 1 also emulates key 2048 so _update opens its
                // log.
                if (this.type_ == TYPE_SHOP && touchComponent.id == 5)
                {
                        switch (e.type)
                        {
                                case 1:
                                case 2:
                                        this.select2_ = touchComponent.value;
                                        if (e.type == 1)
                                        {
                                                this.canvas_.KeyClick(2048);
                                        }
                                        break;
                        }
                        return false;
                }
                return true;
            } 
            
            // Override of bririlin.unity.form.FormBase
            public override bool CheckMainWindow()
            {
                        // Always returns false for every billing type.
                        return false;
            }

            public void SetSoftlabel()
            {
                // Uses this type's configData_ labels, or index 0 for both while a job is active
                // or its result is still unhandled.
                int leftIndex = configData_[this.type_][0];
                int rightIndex = configData_[this.type_][1];
                if (this.threadState_ != THSTATE_NONE)
                {
                        leftIndex = rightIndex = 0;
                }
                base.SetSoftLabel(AppData.softLabels_[leftIndex], AppData.softLabels_[rightIndex], null, null);
            }       
            
            /// <summary>
            /// Builds sales_ with one item per series: items with the same series name share a
            /// group, and items with series number -1 each form their own group.
            /// </summary>
            public void UpdateSaleList()
            {
                MyBilling myBilling = MyBilling.GetInstance();
                BillingItem[] sales = myBilling.GetSales();
                int[] group = new int[sales.Length];
                for (int i = 0; i < group.Length; i++)
                {
                        group[i] = -1;
                }
                int groupValue = 0;
                for (int i = 0; i < sales.Length; i++)
                {
                        if (group[i] != -1)
                        {
                                continue;
                        }
                        BillingItem item = sales[i];
                        // Items later in the list with the same series name are put into this
                        // item's group, so they are skipped when the outer loop reaches them.
                        if (item.GetSeriesNumber() != -1)
                        {
                                for (int j = i + 1; j < sales.Length; j++)
                                {
                                        if (sales[j].GetSeriesNumber() != -1 && sales[i].GetSeriesName().Equals(sales[j].GetSeriesName()))
                                        {
                                                group[j] = groupValue;
                                        }
                                }
                        }
                        group[i] = groupValue;
                        groupValue++;
                }
                Vector vec = new Vector();
                // Each group shows its on-sale (state 0) item with the lowest series number, or,
                // if none is on sale, its item with the highest series number; numbers 1 sold, 2
                // and 3 on sale show 2, and all three sold show 3.
                for (int i = 0; i < groupValue; i++)
                {
                        BillingItem minBo = null;
                        BillingItem maxBo = null;
                        int minNo = int.MaxValue;
                        int maxNo = int.MinValue;
                        for (int j = 0; j < group.Length; j++)
                        {
                                if (group[j] != i)
                                {
                                        continue;
                                }
                                BillingItem item = sales[j];
                                if (item.GetState() == 0 && item.GetSeriesNumber() < minNo)
                                {
                                        minNo = item.GetSeriesNumber();
                                        minBo = item;
                                }
                                if (item.GetState() != 0 && item.GetSeriesNumber() > maxNo)
                                {
                                        maxNo = item.GetSeriesNumber();
                                        maxBo = item;
                                }
                        }
                        if (minBo != null)
                        {
                                vec.AddElement(minBo);
                        }
                        else if (maxBo != null)
                        {
                                vec.AddElement(maxBo);
                        }
                }
                this.sales_ = new BillingItem[vec.Size()];
                for (int i = 0; i < this.sales_.Length; i++)
                {
                        this.sales_[i] = (BillingItem) vec.ElementAt(i);
                }
                // The selection is clamped to the new list; an empty list leaves select_ at -1,
                // because the first check sets 0 and the second lowers it to Length - 1.
                if (this.select_ < 0)
                {
                        this.select_ = 0;
                }
                if (this.select_ > this.sales_.Length - 1)
                {
                        this.select_ = this.sales_.Length - 1;
                }
                this.ScrollUpdate(this.sales_.Length, SHOW_SALE_H, this.select_);
            }
            
            /// <summary>
            /// All state is set before the thread starts, so the UI sees RUN at once and Run reads
            /// the job type that was just set.
            /// </summary>
            public void ThreadStart(int type)
            {
                this.threadType_ = type;
                this.threadState_ = THSTATE_RUN;
                this.error_ = null;
                this.threadFrame_ = 0;
                this.th_ = new JThread(this);
                this.th_.Start();
            }
            
            // Override of java.lang.JRunnable
            public void Run()
            {
                // The start time feeds the 350 ms minimum wait in _update.
                this.threadBeginTime_ = JSystem.CurrentTimeMillis();
                try
                {
                        BririlinService svc = BririlinService.GetInstance();
                        MyBilling myBilling = MyBilling.GetInstance();
                        if (this.threadType_ == THTYPE_GETLIST)
                        {
                                // An IOException from the item update is only logged, so the fetch
                                // still ends in SUCCESS and the shop rebuilds from whatever
                                // MyBilling holds.
                                try
                                {
                                        myBilling.UpdateBillingItems(true);
                                }
                                catch (System.IO.IOException e)
                                {
                                        Log.Info(e);
                                }
                                // The shop also applies pending tasks after a fetch, and errors
                                // there are ignored.
                                if (this.type_ == TYPE_SHOP)
                                {
                                        try
                                        {
                                                myBilling.UpdateApplyTask(true);
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                }
                        }
                        else if (this.threadType_ == THTYPE_PURCHASE)
                        {
                                this.purchased_ = myBilling.LaunchPurchaseFlow(this.item_);
                        }
                        else if (this.threadType_ == THTYPE_GIFT)
                        {
                                this.gift_ = svc.ConnectGift(this.password_);
                        }
                        // Reached only if the job threw nothing outside the inner catches; any
                        // other exception below records its text and sets FAILURE.
                        this.threadState_ = THSTATE_SUCCESS;
                        return;
                }
                catch (Exception e)
                {
                        this.error_ = e.ToString();
                        this.threadState_ = THSTATE_FAILURE;
                        this.th_ = null;
                        return;
                }
                finally
                {
                        // The thread reference is cleared on every exit path.
                        this.th_ = null;
                }
            }
            
            public static void DrawLine(Graphics g, int x1, int y1, int x2, int y2, int color)
            {
                g.SetColor(color);
                g.DrawLine(x1, y1, x2, y2, 1f);
            }
            
            /// <summary>
            /// Draws 2-pixel segments every 3 pixels from x1 up to x2, each from y1 to y2, which
            /// gives a horizontal dotted line when y1 equals y2.
            /// </summary>
            public static void DrawDotLine(Graphics g, int x1, int y1, int x2, int y2, int color)
            {
                g.SetColor(color);
                for (int x = x1; x < x2; x += 3)
                {
                        g.DrawLine(x, y1, x + 1, y2, 1f);
                }
            }
            
            public static void DrawRect(Graphics g, int x, int y, int width, int height, int color)
            {
                g.SetColor(color);
                g.DrawRect(x, y, width, height);
            }
            
            /// <summary>
            /// Nests a second outline one pixel inside the first; DrawRect3 adds a third one two
            /// pixels in.
            /// </summary>
            public static void DrawRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
            {
                g.SetColor(color1);
                g.DrawRect(x, y, width, height);
                g.SetColor(color2);
                g.DrawRect(x + 1, y + 1, width - 2, height - 2);
            }
            
            public static void DrawRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
            {
                g.SetColor(color1);
                g.DrawRect(x, y, width, height);
                g.SetColor(color2);
                g.DrawRect(x + 1, y + 1, width - 2, height - 2);
                g.SetColor(color3);
                g.DrawRect(x + 2, y + 2, width - 4, height - 4);
            }
            
            public static void FillRect(Graphics g, int x, int y, int width, int height, int color)
            {
                g.SetColor(color);
                g.FillRect(x, y, width, height);
            }

            /// <summary>
            /// The outline uses width - 1 and height - 1, so outline and one-pixel-inset fill cover
            /// the same width by height area.
            /// </summary>
            public static void FillRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
            {
                DrawRect(g, x, y, width - 1, height - 1, color1);
                FillRect(g, x + 1, y + 1, width - 2, height - 2, color2);
            }
            
            /// <summary>
            /// Two nested outlines in color1 and color2 around a fill in color3, inset two pixels.
            /// </summary>
            public static void FillRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
            {
                DrawRect(g, x, y, width - 1, height - 1, color1);
                DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
                FillRect(g, x + 2, y + 2, width - 4, height - 4, color3);
            }

            public static void FillRect4(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3, int color4)
            {
                DrawRect(g, x, y, width - 1, height - 1, color1);
                DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
                DrawRect(g, x + 2, y + 2, width - 5, height - 5, color3);
                FillRect(g, x + 3, y + 3, width - 6, height - 6, color4);
            }

            /// <summary>
            /// One outline, then a color2 line along the inner bottom and right edges, then the
            /// fill.
            /// </summary>
            public static void FillRectShadow(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
            {
                DrawRect(g, x, y, width - 1, height - 1, color1);
                DrawLine(g, x + 1, y + height - 2, x + width - 2, y + height - 2, color2);
                DrawLine(g, x + width - 2, y + 1, x + width - 2, y + height - 2, color2);
                FillRect(g, x + 1, y + 1, width - 3, height - 3, color3);
            }

            /// <summary>
            /// Band with one-pixel color1 rows at top and bottom around a color2 body.
            /// </summary>
            public static void DrawObi(Graphics g, int x, int y, int width, int height, int color1, int color2)
            {
                FillRect(g, x, y, width, 1, color1);
                FillRect(g, x, y + 1, width, height - 2, color2);
                FillRect(g, x, y + height - 1, width, 1, color1);
            }
            
            /// <summary>
            /// Fills the area in bands of 4 rows, changing colour by (dest - src) / (h / 4 + 1) per
            /// band. For h = 16, red going from 0 to 100 uses steps of 20, so the bands are 0, 20,
            /// 40 and 60.
            /// </summary>
            public static void DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db)
            {
                if (w <= 0 || h <= 0)
                {
                        return;
                }
                int paintX1 = dx;
                int paintY1 = dy;
                int paintX2 = dx + w;
                int paintY2 = dy + h;
                double difr = (double) (dr - sr) / (double) (h / 4 + 1);
                double difg = (double) (dg - sg) / (double) (h / 4 + 1);
                double difb = (double) (db - sb) / (double) (h / 4 + 1);
                // A start offset sy moves the first colour on by sy / 4 steps, and makes the first
                // band only sy % 4 rows tall.
                double tr = sr + sy / 4 * difr;
                double tg = sg + sy / 4 * difg;
                double tb = sb + sy / 4 * difb;
                while (paintY1 < paintY2)
                {
                        // Each channel is clamped to 0 to 255 before the colour is built.
                        tr = (tr > 255.0) ? 255.0 : tr;
                        tr = (tr < 0.0) ? 0.0 : tr;
                        tg = (tg > 255.0) ? 255.0 : tg;
                        tg = (tg < 0.0) ? 0.0 : tg;
                        tb = (tb > 255.0) ? 255.0 : tb;
                        tb = (tb < 0.0) ? 0.0 : tb;
                        g.SetColor(Graphics.GetColorOfRGB((int) tr, (int) tg, (int) tb));

                        int less = 0;
                        if (paintY1 == dy && sy % 4 != 0)
                        {
                                less = sy % 4;
                        }
                        else if (paintY1 + 4 > paintY2)
                        {
                                less = paintY2 - paintY1;
                        }
                        else
                        {
                                less = 4;
                        }
                        g.FillRect(paintX1, paintY1, w, less);
                        paintY1 += less;
                        tr += difr;
                        tg += difg;
                        tb += difb;
                }
            }
            
            /// <summary>
            /// Adds a comma every three digits counted from the right and keeps the sign: 1234567
            /// gives "1,234,567" and -1000 gives "-1,000".
            /// </summary>
            public static string Comma(long value)
            {
                bool isMinus = value < 0L;
                if (isMinus)
                {
                        value = -value;
                }
                string text = string.Empty + value;
                string result = string.Empty;
                int count = 0;
                for (int i = StringEx.Length(text) - 1; i >= 0; i--)
                {
                        if (count > 0 && count % 3 == 0)
                        {
                                result = ',' + result;
                        }
                        result = StringEx.CharAt(text, i) + result;
                        count++;
                }
                if (isMinus)
                {
                        result = "-" + result;
                }
                return result;
            }
	    /// <summary>
	    /// Loads the sprite bank if needed and scales sprite frame frame of the ad-off sprite into
	    /// the dw by dh area, with elements 2 to 5 of the sprite record as the source rectangle. It
	    /// returns the shared result array holding dx, dy, dw and dh, or null if anything throws,
	    /// including a bank that failed to load.
	    /// </summary>
	    public static int[] DrawAdOffButtoan(Graphics g, int dx, int dy, int dw, int dh, int frame)
	    {
                    try
                    {
                            LoadResource();
                            int[] sprite = resBilling_.seb[RESBILLING_SEB_AD_OFF].GetSprite(frame, 0);
                            g.DrawScaledImage(resBilling_.img[sprite[1]], dx, dy, dw, dh, sprite[2], sprite[3], sprite[4], sprite[5]);
                            int[] ret = drawAdOffButtoan_result;
                            ret[0] = dx;
                            ret[1] = dy;
                            ret[2] = dw;
                            ret[3] = dh;
                            return ret;
                     }
                     catch (Exception e)
                     {
                            return null;
                     }
	     }

        // Override of System.Object
        public override int GetHashCode()
        {
	    return base.GetHashCode();
        }
    }
}
