/*
 * Runs the boot and loading screen: Init repairs or creates the system save, loads the art for
 * this screen and starts a worker thread that runs Run while the UI thread keeps calling Update
 * and Draw. Run moves state_ from STATE_BOOT through an optional STATE_REGIST to STATE_LOAD, where
 * Load fills the shared AppData instance with resource managers, parsed data tables, sounds and
 * pictographs, and then sets STATE_FINISH, or STATE_ERROR on failure. state_, frame_, loadCnt_,
 * loadMax_ and bowWait_ are written by the worker and read by the UI thread. Update turns the
 * error state into a dialog and the finish state into a switch to the title form, and it steps the
 * animation in fixed 50 ms ticks.
 */
using ext.util;
using kairo.common.cfg;
using kairo.unity.ad;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.io;
using kairo.unity.native;
using kairo.unity.ui;
using kairo.unity.util;
using system;
using System;
using System.Collections.Generic;
using System.Linq;
using java.lang;
using java.util;
using System.Threading;
using main;
using data;

namespace form
{
    /// <summary>
    /// Acts both as a form, driven by Update and Draw, and as the JRunnable that th_ executes.
    /// </summary>
    public class BootForm : MyFormBase, JRunnable
    {
        // ロード画面
        private const int STATE_BOOT = 0;   // システムセーブデータ読み込み
        private const int STATE_LOAD = 1;   // リソース読み込み
        private const int STATE_REGIST = 2;   // 会員情報登録
        /// <summary>
        /// Set by Run when a step fails, together with e_ and error_. Update then shows a dialog
        /// built from error_.
        /// </summary>
        private const int STATE_ERROR = 3;
        /// <summary>
        /// Set by Run as its last step. In this state _update counts frame_ upward, Draw slides and
        /// fades the scene, and Update moves to the title form.
        /// </summary>
        private const int STATE_FINISH = 4;
        // 画像
        private const int RESLOAD_IMG_BRIDGE = 1;
        /// <summary>
        /// Indices into resLoad_.seb for the sprite sets drawn on this screen.
        /// </summary>
        private const int RESLOAD_SEB_BG = 0;
        private const int RESLOAD_SEB_BRIDGE = 1;
        private const int RESLOAD_SEB_GAUGE = 2;
        private const int RESLOAD_SEB_RUNNING_BRIRILIN_KUN = 3;
        private const int RESLOAD_SEB_STR = 4;
        private const int RESLOAD_SEB_TRAIN = 5;
        private const int RESLOAD_SEB_FALLING_BRIRILIN_KUN = 6;
        private const int RESLOAD_SEB_WAIRO_KUN = 7;
        private const int RESLOAD_SEB_KAPPA = 8;
        private const int RESLOAD_SEB_KUMAX = 9;
        private const int WAIT = 4;

        /// <summary>
        /// One of the STATE_ values, assigned only through ChangeState. The worker thread sets it
        /// and each UI frame reads it.
        /// </summary>
        private int state_;
        /// <summary>
        /// Reset to 0 by every ChangeState. In STATE_FINISH it counts _update ticks up to a cap of
        /// 100 and drives the scene shift, the fade and the title switch at 40.
        /// </summary>
        private int frame_;
        /// <summary>
        /// Wraps to 0 instead of overflowing. It scrolls the background by loop_ % 42 and picks the
        /// spinner glyph.
        /// </summary>
        private int loop_;  // 全アニメーション共通のループカウンタ
        /// <summary>
        /// Number of 50 ms sleeps Run makes before STATE_FINISH. It is 5 (about 250 ms) by default
        /// and 0 when the registration reply's first line is above 122 or cannot be parsed.
        /// </summary>
        private int bowWait_;
        /// <summary>
        /// Progress counters for the gauge, which Draw turns into a percentage. For example, 17 of
        /// 34 gives 17 * 100 / 34 = 50.
        /// </summary>
        private int loadMax_, loadCnt_;
        /// <summary>
        /// Raw reply from CgiRegist. It stays null unless the registration request ran, and Run
        /// reads it to set bowWait_.
        /// </summary>
        private byte[] regist_;
        /// <summary>
        /// Text for the error dialog, set together with e_ right before ChangeState(STATE_ERROR).
        /// </summary>
        private String error_;

        private int wait_;
        /// <summary>
        /// Time base for Update's fixed 50 ms ticks. It moves forward only in whole ticks, so any
        /// remainder carries over to the next frame.
        /// </summary>
        private long oldUpdateTime_;

        /// <summary>
        /// Total scroll distance. Draw takes it modulo the screen width to wrap the bridge strip.
        /// </summary>
        private int scrollFrame_;
        /// <summary>
        /// Sprite x positions that _update moves by the current speed on each tick.
        /// </summary>
        private int trainX_;
        private int bririlinX_;
        private int wairoX_;
        private int kappaX_;
        private int kumaxX_;

        /// <summary>
        /// Worker running Run. Run's finally block clears it on every exit path.
        /// </summary>
        private JThread th_;
        /// <summary>
        /// Failure behind the error state. It is logged and handed to SpForm.Show when key bit 2048
        /// is pressed.
        /// </summary>
        private Exception e_;
        /// <summary>
        /// Sprites for this screen, read from load.dat in Init and released in Finish.
        /// </summary>
        private ResourceManager resLoad_;
        /// <summary>
        /// Tiled background image built by SetupBgOffscreen and released in Finish.
        /// </summary>
        private kairo.unity.ui.Image bgOffscreen_;

        // ロード時間計測用のテーブル
        private Vector<string[]> loadElapsedTimeStrs_;

        /// <summary>
        /// Created in Run only when save ints 20 and 34 are both 0, and disposed as soon as it has
        /// been shown.
        /// </summary>
        private InterstitialAd interstitial_;

        /// <summary>
        /// One row per state, 0 to 4, indexed by ChangeState. Each row holds two indices into
        /// AppData.softLabels_.
        /// </summary>
        private static readonly int[][] SOFT_LABELS = new int[][] {
            new int[2], new int[2], new int[2], new int[2], new int[2]
        };

        // リソースデータ読み込み
        private static data.BaseData[] samples_ = new data.BaseData[] {
            new ChipModel(),
            new MapData(),
            new EventMessage(),
            new Talk(),
            new News(),
            new Manual(),
            new ItemData(),
            new Character(),
            new CharaEventData(),
            new MailData(),
            new CarModel(),
            new EventData(),
            new RouteData(),
            new ResearchData(),
            new AffinityData(),
            new MapGroup(),
            new TraderData(),
            new SkillData(),
            new RankingData(),
            new PopEventData(),
            new MissionData(),
            new SeasonBonusData(),
            new SeasonEventData(),
            new MapTextData(),
            new TutorialData()
        };

        public BootForm()
            : base(0)
        {
        }

        /// <summary>
        /// Must complete before the first Update or Draw, because both read resLoad_ and the
        /// starting positions set here. Run starts on th_ only after state_ is STATE_BOOT.
        /// </summary>
        public override Boolean Init()
        {
            base.Init();

            // LoadSystem returns false whenever no stored save could be read normally, whether a
            // new one was created or one was rebuilt. In that case ads are turned off at the end
            // of Init.
            Boolean appInitialized = false;
            if (!LoadSystem())
            {
                appInitialized = true;
            }
            else
            {
                // On the normal path the record store is padded here. The other two paths already
                // do this inside LoadSystem.
                UpdateRecordStore();
            }

            BririlinService service = BririlinService.GetInstance();
            // True unless the build is En, or Jp with Config.DEBUG on. It is passed as the last
            // Init argument.
            Boolean useWaron = true;
            if (MyFormBase.Jp())
            {
                if (Config.DEBUG)
                {
                    useWaron = false;
                }
            }
            else if (MyFormBase.En())
            {
                useWaron = false;
            }
            // The service is only initialized here. It is started near the end of Run, so a
            // failure to start ends in STATE_ERROR rather than in Init.
            service.Init(122, "dev-server.example", "game-server.example",
                apdat_.sysSave_.bins[AppData.SYSSAVEB_BRIRILIN_SERVICE], 0, useWaron);

            // テスト
            canvas_.SetKeyRepeatInterval(10);
            canvas_.SetKeyDoubleInterval(4);

            // 画像ロード
            apdat_.InitImageAtlas(apdat_.sysSave_.ints[0] < 122);
            // Loaded synchronously, before the thread starts, because Draw and _update index
            // resLoad_.seb from the very first frame.
            resLoad_ = new ResourceManager(null, null, null, null, null, null, null);
            resLoad_.Load(Storage.Read(3, false, "load.dat"), 3);

            frame_ = 0;
            loop_ = 0;
            bowWait_ = 0;
            loadMax_ = 0;
            loadCnt_ = 0;
            wait_ = 0;

            scrollFrame_ = 0;
            // Scenery starts right of the 240-pixel design width (276, 412, 473) and scrolls left.
            // Bririlin starts off-screen at -50 and runs right.
            trainX_ = 26;
            bririlinX_ = -50;
            wairoX_ = 240 + 36;
            kappaX_ = 240 + 172;
            kumaxX_ = 473;

            // Done before Start so Run begins in STATE_BOOT. It also resets frame_ and the soft
            // labels.
            ChangeState(STATE_BOOT);

            // Cleared before Start because Run decides bowWait_ from it.
            regist_ = null;
            th_ = new JThread(this);
            th_.Start();

            // Update measures elapsed time from this moment, so the first tick comes 50 ms after
            // Init.
            oldUpdateTime_ = JSystem.CurrentTimeMillis();
            loadElapsedTimeStrs_ = new Vector<string[]>();

            if (appInitialized)
            {
                // Both config classes carry the flag, so both are cleared.
                Config.ADMOB_ENABLE = false;
                cfg.MyConfig.ADMOB_ENABLE = false;
            }
            return true;
        }

        /// <summary>
        /// Tiles the background sprite into a 282x480 RGB565 image. Any previous image is disposed
        /// first so it is not leaked when this is called again.
        /// </summary>
        private void SetupBgOffscreen()
        {
            if (bgOffscreen_ != null)
            {
                bgOffscreen_.Dispose();
            }
            int width = 282, height = 480;
            bgOffscreen_ = Image.CreateImage(width, height, Image.Format.FORMAT_RGB_565, Image.Filter.NONE);
            Offscreen.Render(bgOffscreen_, delegate (Graphics g, Offscreen offscreen)
            {
                Lib.DrawRepeatSeb(g, resLoad_.seb[RESLOAD_SEB_BG], 0, 0, width, height);
                return true;
            });
        }

        /// <summary>
        /// Runs on the UI thread. It first reacts to the error or finish state, then catches up the
        /// animation in fixed 50 ms ticks.
        /// </summary>
        public override Boolean Update()
        {
            base.Update();

            // ユーザ操作を執行
            if (state_ == STATE_ERROR)
            {
                // エラー発生時のシーケンス
                if (dialog_ != null)
                {
                    // Once the dialog is pushed, key bit 2048 logs e_ and opens SpForm with the
                    // exception instead of quitting.
                    if ((canvas_.GetKeypadState() & 2048) != 0)
                    {
                        AppData.GetInstance().AddErrorLog("e:" + e_ + "\n");
                        return SpForm.Show(e_);
                    }
                }
                else if (apdat_.resCom_ != null)
                {
                    // コモンデータの読み込みが完了していれば、メッセージを表示する
                    dialog_ = SubForm.MakeDialog(error_, "了解", 0, "メッセージ");
                    // Keeps the dialog's own left label and puts softLabels_[0] on the right. The
                    // push returns at once, and the next Update takes the dialog_ branch.
                    dialog_.SetSoftLabel(dialog_.GetLeftSoftLabel(), AppData.softLabels_[0], null, null);
                    return formMan_.Push(dialog_);
                }
                else
                {
                    // A code of -1 is treated as offline. A native dialog is shown, and a result
                    // of 4 opens Config.URL_SITE in the browser.
                    if (Http.GetErrorCode() == -1)
                    {
                        // オフライン時はシステムメニューを使用しない
                        Dialog dialog = new Dialog(3, "ｴﾗｰ");
                        dialog.SetText(error_);
                        if (dialog.Show() == 4)
                        {
                            Canvas.OpenBrowser(Config.URL_SITE);
                        }
                    }
                    else
                    {
                        // コモンデータの読み込みが未完了でも致命的なエラーなら
                        // メッセージを表示して現在の画面を抜ける
                        Dialog dialog = new Dialog(0, "ｴﾗｰ");
                        // Common resources are not loaded yet, so a native dialog is used in place
                        // of a SubForm dialog.
                        dialog.SetText(error_);
                        dialog.Show();

                        if ((canvas_.GetKeypadState() & 2048) != 0)
                        {
                            AppData.GetInstance().AddErrorLog("e:" + e_ + "\n");
                            return SpForm.Show(e_);
                        }
                    }
                }

                // Every error-state path that did not return earlier ends here by removing all
                // forms.
                return formMan_.RemoveAllForms();
            }
            else if (state_ == STATE_FINISH)
            {
                // Either key bit 1048576 or 40 finish ticks, about 2 seconds at 20 ticks a second,
                // leads to the title. The animation keeps stepping below until the form changes.
                if (canvas_.CheckKeyPulse(1048576) || frame_ >= 40)
                {
                    formMan_.ChangeCurrentForm(apdat_.frmTitle_);
                }
            }

            // The render rate is raised to 120, but game logic still advances in 50 ms ticks, so
            // animation speed does not depend on the frame rate.
            formMan_.SetTargetFps(120);
            // Example: 130 ms since the last tick gives n = 2, the base moves 100 ms and 30 ms
            // carry over. After a stall longer than 1 s, n is cut to 20 while the base has already
            // moved past every missed tick, so the excess is dropped.
            int n = (int)(JSystem.CurrentTimeMillis() - oldUpdateTime_) / 50; 
            oldUpdateTime_ += n * 50;
            if (n > 20)
            {
                n = 20;
            }
            for (int k = 0; k < n; k++)
            {
                _update();
            }

            return true;
        }

        /// <summary>
        /// Advances the scene by one 50 ms tick. Update calls it up to 20 times per frame.
        /// </summary>
        public Boolean _update()
        {
            // Taking the modulo after the increment sends Int32.MaxValue back to 0, so loop_ never
            // overflows.
            loop_ = (loop_ + 1) % Int32.MaxValue;

            // In boot and load, everything scrolls 6 px per tick. In STATE_REGIST and STATE_ERROR
            // Bririlin holds still while the scenery keeps scrolling at 6.
            int speed = 6;

            if (state_ == STATE_BOOT || state_ == STATE_LOAD)
            {
                resLoad_.seb[RESLOAD_SEB_RUNNING_BRIRILIN_KUN].Frame();
                bririlinX_ += speed;
            }
            else if (state_ == STATE_FINISH)
            {
                frame_++;
                if (frame_ > 100)
                {
                    frame_ = 100;
                }

                // During the finish, speed eases from 6 toward 1 as frame_ goes to 100, and
                // Bririlin drifts back left by that amount.
                speed = Graph.Easing(1 * 6, 1 * 1, 80, frame_, 100);
                bririlinX_ -= speed;
            }

            scrollFrame_ += speed;
            // The train moves by 7 - speed: 1 px per tick while loading, and up to 6 px once the
            // scenery slows. Past game width + 505 it wraps to 0.
            trainX_ += 7 - speed;
            wairoX_ -= speed;
            kappaX_ -= speed;
            kumaxX_ -= speed;
            if (trainX_ > view_.GetGameWidth() + 405 + 100)
            {
                trainX_ = 0;
            }

            return true;
        }

        /// <summary>
        /// Centres a 240x240 design area on screen. For example, a 480x800 game area gives an
        /// origin of (120, 280).
        /// </summary>
        public void SmartBeginPaint(Graphics g)
        {
            g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            // The base draw still runs when the form is inactive, but the scene is skipped.
            if (!Active())
            {
                return;
            }

            int width = view_.GetGameWidth(), height = view_.GetGameHeight();
            int IMG_WIDTH = 282, IMG_HEIGHT = 480;

            // Drawn before the origin shift, so it covers the whole screen. It moves 1 px left per
            // tick and repeats every 42 px.
            Lib.DrawRepeatSeb(g, resLoad_.seb[RESLOAD_SEB_BG], -loop_ % 42, 0, IMG_WIDTH, IMG_HEIGHT);

            SmartBeginPaint(g);

            if (state_ == STATE_FINISH)
            {
                // The scene slides down by frame_ pixels, up to 100, as the finish plays.
                g.SetOrigin(g.GetOriginX(), g.GetOriginY() + frame_);
            }

            g.SetSharpnessEnable(true, 1, 48, 48);

            int per;
            // loadMax_ is 0 until Load sets it, so the gauge reads 0 and no division by zero
            // happens.
            if (loadMax_ == 0)
            {
                per = 0;
            }
            else
            {
                per = loadCnt_ * 100 / loadMax_;
            }

            resLoad_.DrawSeb(g, wairoX_, 131, RESLOAD_SEB_WAIRO_KUN);

            // The bridge strip is drawn as two pieces split at t, so it wraps around the screen
            // width with no gap.
            int t = scrollFrame_ % width;
            Image srcImg = resLoad_.img[RESLOAD_IMG_BRIDGE];
            g.DrawImage(srcImg, 0, 0, t, 16, width - t, 204);
            g.DrawImage(srcImg, width - t, 0, 0, 16, t, 204);

            // Three train cars 120 px apart, drawn from the rear car forward.
            for (int i = 2; i >= 0; i--)
            {
                resLoad_.DrawSebAnchor(g, trainX_ - i * 120, 99, RESLOAD_SEB_TRAIN, 68);
            }

            if (state_ == STATE_FINISH)
            {
                // The falling sprite takes its animation frame from frame_, capped by
                // ClampMax(frame_, 5).
                resLoad_.DrawSeb(g, bririlinX_, 100, RESLOAD_SEB_FALLING_BRIRILIN_KUN, AppData.ClampMax(frame_, 5));
            }
            else
            {
                resLoad_.DrawSeb(g, bririlinX_, 100, RESLOAD_SEB_RUNNING_BRIRILIN_KUN);
            }

            // The lower bridge strip is drawn after Bririlin so that it overlaps the character.
            g.DrawImage(srcImg, 0, 86, t, 0, width - t, 13);
            g.DrawImage(srcImg, width - t, 86, 0, 0, t, 13);

            resLoad_.DrawSeb(g, kappaX_, 192, RESLOAD_SEB_KAPPA);
            resLoad_.DrawSeb(g, kumaxX_, 147, RESLOAD_SEB_KUMAX);

            if (state_ != STATE_FINISH)
            {
                // The title text, gauge and spinner are hidden during the finish.
                resLoad_.DrawSebAnchor(g, width / 2, 0, RESLOAD_SEB_STR, 0, 2);
                apdat_.DrawHorizontalMeter(g, resLoad_, RESLOAD_SEB_GAUGE, 73, 171, per);

                // Shown only while save ints[32] is 0. The glyph changes each tick, cycling
                // through eight entries with loop_ % 8.
                if (apdat_.sysSave_.ints[32] == 0)
                {
                    String[] ss = new String[] { "―", "＼", "｜", "／", "―", "＼", "｜", "／" };
                    g.PushFont(10);
                    g.SetColor(AppData.ColorWhite);
                    g.DrawStringBold(LT("しばらくお待ちください") + " " + ss[loop_ % ss.Length], width / 2, 189, AppData.ColorBlack, 2);
                    g.PopFont();
                }
            }

            // The origin is reset so the bottom caption sits 23 px above the real screen bottom,
            // whatever the centring or slide offset.
            g.SetOrigin(0, 0);
            resLoad_.DrawSebAnchor(g, width / 2, height - 23, RESLOAD_SEB_STR, 1, 2);

            g.SetSharpnessEnable(false);

            if (state_ == STATE_FINISH)
            {
                // A white overlay eases from transparent to opaque over the first 40 finish ticks.
                // This matches the tick count at which Update switches to the title.
                int alpha = Graph.Easing(0, 255, 40, frame_, -100);
                Lib.FillAlpha(g, Lib.WHITE, 0, 0, width, height, alpha);
            }

            DrawLoadTime(g);
			
			surface.GameView.AddTouch(2);
        }

        /// <summary>
        /// Runs on the worker thread. It loads the resource managers, parses the data tables,
        /// builds the affinity table, loads sounds and registers pictographs, and it counts
        /// progress into loadCnt_. Any exception reaches Run, which enters STATE_ERROR.
        /// </summary>
        private void Load()
        {
            long startTimeMs;

            loadMax_ = 34;
            loadCnt_ = 0;

            // Pairs each record ID with the manager it replaces. The old manager is disposed, and
            // the if chain below stores the new one back by ID.
            object[][] a = {
                new object[]{3, apdat_.resCom_},
                new object[]{18, apdat_.resCom2_},

                new object[]{5, apdat_.resBody_},
                new object[]{6, apdat_.resHead_},
                new object[]{7, apdat_.resTrain_},
                new object[]{8, apdat_.resFukidashi_},
                new object[]{9, apdat_.resGame_},
                new object[]{19, apdat_.resGame2_},
                new object[]{14, apdat_.resGadget_}
            };

            for (int i = 0; i < a.Length; i++)
            {
                // Counted before the load, so the gauge moves as soon as each item begins.
                loadCnt_++;

                Int32 id = (Int32)a[i][0];
                ResourceManager res = a[i][1] as ResourceManager;
                

                if (res != null)
                {
                    res.Dispose();
                }

                startTimeMs = JSystem.CurrentTimeMillis();
                res = new ResourceManager(null, null, null, null, null, null, null);
                res.Load(RecordStore.ReadRecord(1, id), 3);

                // The ID also indexes RSFILENAMESS[1], which supplies the name recorded with the
                // time.
                RecordLoadTime(id, startTimeMs);

                if (id == 3)
                {
                    apdat_.resCom_ = res;
                }
                else if (id == 18)
                {
                    apdat_.resCom2_ = res;
                }
                else if (id == 5)
                {
                    apdat_.resBody_ = res;
                }
                else if (id == 6)
                {
                    apdat_.resHead_ = res;
                }
                else if (id == 7)
                {
                    apdat_.resTrain_ = res;
                }
                else if (id == 8)
                {
                    apdat_.resFukidashi_ = res;
                }
                else if (id == 9)
                {
                    apdat_.resGame_ = res;
                }
                else if (id == 19)
                {
                    apdat_.resGame2_ = res;
                }
                else if (id == 14)
                {
                    apdat_.resGadget_ = res;
                }
            }

            apdat_.resChip_ = new ResourceManager(null, null, null, null, null, null, null);
            // The chip resources come from the record named by AppData.SEASON_CHIPS[1].
            apdat_.resChip_.Load(RecordStore.ReadRecord(1, AppData.SEASON_CHIPS[1]), 3);

            // This depends on resCom_, so it must run after the loop above has replaced it.
            Lib.AddLifeImage(apdat_.resCom_);

            startTimeMs = JSystem.CurrentTimeMillis();

            RecordStore res1 = RecordStore.OpenRecordStore(1);
            // Record 0 of store 1 holds the archive with the data tables. The byte array is
            // dropped once the inflater holds it.
            byte[] jb = res1.ReadRecord(0);
            res1.CloseRecordStore();

            JarInflater jar = null;
            // These track the table index and row being parsed, so the error log can name where
            // parsing stopped.
            int j = -1, k = -1;
            try
            {
                jar = new JarInflater(jb);
                jb = null;

                // scr.inf lists one file name per table. Entry i is parsed as the type of
                // samples_[i], so its order must match samples_ and the switch below.
                String[] scrFiles = StringUtil.LoadStringArray(jar, "scr.inf", true);
                for (int i = 0; i < samples_.Length; i++)
                {
                    j = i;
                    loadCnt_++;

                    String[] sss = StringUtil.LoadStringArray(jar, scrFiles[i], true);
                    BaseData[] data = null;
                    // Each case stores the new typed array in apdat_ and also aliases it as data,
                    // so filling data[t] fills the AppData array directly.
                    switch (i)
                    {
                        case 0:
                            data = apdat_.chipModels_ = new ChipModel[sss.Length];
                            break;
                        case 1:
                            data = apdat_.mapList_ = new MapData[sss.Length];
                            break;
                        case 2:
                            data = apdat_.eventMsgs_ = new EventMessage[sss.Length];
                            break;
                        case 3:
                            data = apdat_.talks_ = new Talk[sss.Length];
                            break;
                        case 4:
                            data = apdat_.news_ = new News[sss.Length];
                            break;
                        case 5:
                            data = apdat_.manuals_ = new Manual[sss.Length];
                            break;
                        case 6:
                            data = apdat_.itemData_ = new ItemData[sss.Length];
                            break;
                        case 7:
                            data = apdat_.characters_ = new Character[sss.Length];
                            break;
                        case 8:
                            data = apdat_.charaEventData_ = new CharaEventData[sss.Length];
                            break;
                        case 9:
                            data = apdat_.mailData_ = new MailData[sss.Length];
                            break;
                        case 10:
                            data = apdat_.carModels_ = new CarModel[sss.Length];
                            break;
                        case 11:
                            data = apdat_.eventData_ = new EventData[sss.Length];
                            break;
                        case 12:
                            data = apdat_.routeData_ = new RouteData[sss.Length];
                            break;
                        case 13:
                            data = apdat_.researchData_ = new ResearchData[sss.Length];
                            break;
                        case 14:
                            data = apdat_.affinityData_ = new AffinityData[sss.Length];
                            break;
                        case 15:
                            data = apdat_.mapGroup_ = new MapGroup[sss.Length];
                            break;
                        case 16:
                            data = apdat_.traders_ = new TraderData[sss.Length];
                            break;
                        case 17:
                            data = apdat_.skillData_ = new SkillData[sss.Length];
                            break;
                        case 18:
                            data = apdat_.rankingData_ = new RankingData[sss.Length];
                            break;
                        case 19:
                            data = apdat_.popEventData_ = new PopEventData[sss.Length];
                            break;
                        case 20:
                            data = apdat_.missionData_ = new MissionData[sss.Length];
                            break;
                        case 21:
                            data = apdat_.seasonBonusData_ = new SeasonBonusData[sss.Length];
                            break;
                        case 22:
                            data = apdat_.seasonEventData_ = new SeasonEventData[sss.Length];
                            break;
                        case 23:
                            data = apdat_.mapTextData_ = new MapTextData[sss.Length];
                            break;
                        case 24:
                            data = apdat_.tutorialData_ = new TutorialData[sss.Length];
                            break;
                    }
                    for (int t = 0; t < sss.Length; t++)
                    {
                        k = t;
                        if (MyFormBase.En()) {
                            sss[t] = sss[t].Replace("\\u00E9", "é");
                        }

                        // samples_ serve only as type templates. Each row gets a fresh object of
                        // the sample's runtime type, and its text is released after parsing.
                        data[t] = CreateInstance(samples_[i]);
                        data[t].Load(new ext.util.StringArrayStream(sss[t]));
                        sss[t] = null;
                    }

                    // AdjustDataList can return a different array, so the result is stored back
                    // and cast to the typed array.
                    if (samples_[i] is ChipModel)
                    {
                        apdat_.chipModels_ = apdat_.AdjustDataList(apdat_.chipModels_, 0) as ChipModel[];
                    }
                    else if (samples_[i] is EventData)
                    {
                        apdat_.eventData_ = apdat_.AdjustDataList(apdat_.eventData_, 1) as EventData[];
                    }

                    // Each chip is classed by the first test it matches, in this order. A later
                    // matching chip overwrites the id, so the last match of each kind wins.
                    if (samples_[i] is ChipModel)
                    {
                        apdat_.hideChip_ = -1;
                        apdat_.wildChip_ = -1;
                        apdat_.expandableChip_ = -1;
                        apdat_.floorChip_ = -1;
                        apdat_.atriumChip_ = -1;
                        apdat_.destructChip_ = -1;

                        foreach (ChipModel item in apdat_.chipModels_)
                        {
                            if (item == null)
                            {
                                continue;
                            }

                            if (item.type_ == 11)
                            {
                                apdat_.hideChip_ = item.id_;
                            }
                            else if (item.Check((int)AppData.ChipFlag.DEV_LAND))
                            {
                                apdat_.wildChip_ = item.id_;
                            }
                            else if (item.Check((int)AppData.ChipFlag.EXTENDABLE))
                            {
                                apdat_.expandableChip_ = item.id_;
                            }
                            else if (item.type_ == 7)
                            {
                                apdat_.floorChip_ = item.id_;
                            }
                            else if (item.Check((int)AppData.ChipFlag.ATRIUM))
                            {
                                apdat_.atriumChip_ = item.id_;
                            }
                            else if (item.Check((int)AppData.ChipFlag.KN_DESTROY))
                            {
                                apdat_.destructChip_ = item.id_;
                            }
                        }

                        // Ids that were not found fall back to 0 with a log line. The checks run
                        // as one else-if chain in this order.
                        if (apdat_.hideChip_ == -1)
                        {
                            apdat_.hideChip_ = 0;
                            Log.Println("[BootForm.Load] 未開拓床チップが見つかりません。");
                        }
                        else if (apdat_.wildChip_ == -1)
                        {
                            apdat_.wildChip_ = 0;
                            Log.Println("[BootForm.Load] 未開拓チップが見つかりません。");
                        }
                        else if (apdat_.expandableChip_ == -1)
                        {
                            apdat_.expandableChip_ = 0;
                            Log.Println("[BootForm.Load] 拡張可能チップが見つかりません。");
                        }
                        else if (apdat_.floorChip_ == -1)
                        {
                            apdat_.floorChip_ = 0;
                            Log.Println("[BootForm.Load] 床チップが見つかりません。");
                        }
                        else if (apdat_.atriumChip_ == -1)
                        {
                            apdat_.atriumChip_ = 0;
                            Log.Println("[BootForm.Load] 吹き抜けチップが見つかりません。");
                        }
                        else if (apdat_.destructChip_ == -1)
                        {
                            apdat_.destructChip_ = 0;
                            Log.Println("[BootForm.Load] 撤去チップが見つかりません。");
                        }
                    }

                    sss = null;
                }

                // Runs after every table is parsed, because it needs both chipModels_ and
                // affinityData_. Row i lists the ids of affinity rows whose chipModel1_ equals the
                // id of chip i. For example, two rows with chipModel1_ 5 give chip 5 a two-element
                // array.
                Vector<int> v = new Vector<int>();
                apdat_.affinityTable_ = new Int32[apdat_.chipModels_.Length][];
                for (int i = 0; i < apdat_.affinityTable_.Length; i++)
                {
                    ChipModel chip = apdat_.chipModels_[i];
                    if (chip == null)
                    {
                        // Null chip slots get an empty row, so the table stays index-aligned with
                        // chipModels_.
                        apdat_.affinityTable_[i] = new Int32[0];
                        continue;
                    }

                    // One vector is reused for every chip and cleared before each scan.
                    v.RemoveAllElements();
                    foreach (AffinityData data in apdat_.affinityData_)
                    {
                        if (data.chipModel1_ == chip.id_)
                        {
                            v.Add(data.id_);
                        }
                    }

                    apdat_.affinityTable_[i] = v.ToArray();
                }
            }
            catch (Exception e)
            {
                // Logs the table and row, then rethrows so Run's load handler can attempt a
                // re-download and show the error.
                if (Config.PRINT)
                {
                    Lib.Log("xls load err : " + j + " line = " + k);
                }
                throw e;
            }
            finally
            {
                // The archive is closed on both the success and the failure path.
                if (jar != null)
                {
                    jar.Close();
                    jar = null;
                }
            }


            // The start time was taken before the archive record was opened, so this one entry
            // covers reading plus parsing all tables.
            RecordLoadTime(0, startTimeMs);

            // 効果音の登録
            if (apdat_.resSound_ != null)
            {
                // The old sound set is disposed on the worker thread. The new one is built inside
                // the RunOnUiThread delegate.
                apdat_.resSound_.Dispose();
            }
            IApplication.GetCurrentApp().RunOnUiThread(delegate
            {
                startTimeMs = JSystem.CurrentTimeMillis();

                apdat_.resSound_ = new ResourceManager(null, null, null, null, null, null, null);
                apdat_.resSound_.Load(AppData.RSFILENAMESS[1][2], 3);

                // 無駄な音源のアンロード(OFFの時もロード・デコードはしている)
                for (int i = 0; i < AppData.SE.Length; i++)
                {
                    // Every SE is loaded and decoded, then the entries marked with usage 1 are
                    // disposed and nulled. The SE loop below skips those nulls.
                    if (AppData.SE_USAGES[i] == 1)
                    {
                        apdat_.resSound_.sound[AppData.SE[i]].Dispose();
                        apdat_.resSound_.sound[AppData.SE[i]] = null;
                    }
                }

                loadCnt_++;

                for (int i = 0; i < AppData.BGM.Length; i++)
                {
                    apdat_.resSound_.sound[AppData.BGM[i]].SetSoundType(0);
                    // BGM entry 4 gets loop 0 and all other BGM entries get -1. All BGM are type 0
                    // and remaining SE are type 1.
                    if (AppData.BGM[i] == 4)
                    {
	                    apdat_.resSound_.sound[AppData.BGM[i]].SetLoop(0);
                    }
                    else
                    {
	                    apdat_.resSound_.sound[AppData.BGM[i]].SetLoop(-1);
                    }
                }
                for (int i = 0; i < AppData.SE.Length; i++)
                {
                    if (apdat_.resSound_.sound[AppData.SE[i]] != null)
                    {
                        apdat_.resSound_.sound[AppData.SE[i]].SetSoundType(1);
                    }
                }

                RecordLoadTime(2, startTimeMs);
            }, false);

            loadCnt_++;

            // The pictograph keys map to sprites in resCom_ and resCom2_, which is why these calls
            // come after those managers are loaded.
            Graphics.SetAutoTextLayout(true);
            TextLayout.AddPictograph("lamp", apdat_.resCom_.seb[50], 0, 1, 0, 0, 0);
            TextLayout.AddPictograph("money", apdat_.resCom_.seb[34], 0, 0, 0, -1, 2);
            TextLayout.AddPictograph("coin", apdat_.resCom_.seb[55], 0, 0, 0, -2, 0);
            TextLayout.AddPictograph("man", apdat_.resCom_.seb[26], 12, 0, -1, 1, 0);
            TextLayout.AddPictograph("help_00", apdat_.resCom2_.seb[142], 0, 0, 0, 0, 0);
            TextLayout.AddPictograph("help_01", apdat_.resCom2_.seb[142], 1, 0, 0, 0, 0);
            // Attribute keys 1 to 6 map to frames 0 to 5 of resCom_.seb[56].
            for (int i = 1; i < 7; i++)
            {
                TextLayout.AddPictograph(AppData.ATTRIBUTE_PIC_KEYS[i], apdat_.resCom_.seb[56], i - 1, 1, 0, 0, 2);
            }

            Image.SetSourceImageValidateFrames(10);

            // Asset unloading is posted to the UI thread, while the GC call runs here on the
            // worker.
            IApplication.GetCurrentApp().RunOnUiThread(delegate
            {
                Lib.UnloadUnusedAssets();
            }, false);

            Lib.GC();
        }

        /// <summary>
        /// Creates the object by reflection, so every data type in samples_ needs a public
        /// parameterless constructor.
        /// </summary>
        private static BaseData CreateInstance(BaseData type)
        {
            return (BaseData)System.Activator.CreateInstance(type.GetType());
        }

        public override Boolean Resume()
        {
            base.Resume();
            return true;
        }

        /// <summary>
        /// Releases the art used only by this screen. The later forms use the managers stored in
        /// apdat_.
        /// </summary>
        public override Boolean Finish()
        {
            base.Finish();

            if (resLoad_ != null)
            {
                resLoad_.Dispose();
                resLoad_ = null;
            }
            if (bgOffscreen_ != null)
            {
                bgOffscreen_.Dispose();
                bgOffscreen_ = null;
            }

            return true;
        }

        /// <summary>
        /// Row state of SOFT_LABELS gives the two soft labels, so state must lie in 0 to 4. frame_
        /// restarts at 0 so each state's timing begins fresh.
        /// </summary>
        private void ChangeState(int state)
        {
            int[] labels = SOFT_LABELS[state];
            SetSoftLabel(AppData.softLabels_[labels[0]], AppData.softLabels_[labels[1]], null, null);

            state_ = state;
            frame_ = 0;
        }

        /// <summary>
        /// Returns true only when the stored save loads normally. It returns false after creating a
        /// new save (InitApp) and after the recovery path, whether or not a backup was found.
        /// </summary>
        private Boolean LoadSystem()
        {
            try
            {
                if (!apdat_.LoadSystem(null))
                {
                    InitApp();
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // The records must exist before the recovery sources are read and before record 0
                // is written.
                UpdateRecordStore();

                Boolean revived = false;
                // Sources are tried in order: record 22 of store 0, the "sys" preference, then
                // record 11 of store 0. The first one that parses is copied into record 0 of store
                // 0.
                for (Int32 i = 0; i < 3; i++)
                {
                    try
                    {
                        byte[] jb = null;
                        if (i == 0)
                        {
                            // ゲームセーブに復元ポイントがあれば配置する
                            jb = RecordStore.ReadRecord(0, 22);
                        }
                        else if (i == 1)
                        {
                            jb = BririlinPlugin.GetPreference("sys");
                        } else if (i == 2)
                        {
                            // リバース用のセーブがあれば
                            jb = RecordStore.ReadRecord(0, 11);
                        }

                        if (jb == null || jb.Length <= 0)
                        {
                            continue;
                        }

                        Property p = new Property(AppData.defSysSaveP_, AppData.defSysSaveI_, AppData.defSysSaveL_, AppData.defSysSaveS_, AppData.defSysSaveB_);
                        // The data is parsed against the default tables first, so a source that
                        // does not parse throws here and the next source is tried.
                        p.Load(jb);
                        p = null;

                        apdat_.LoadSystem(jb);
                        RecordStore.WriteRecord(0, 0, jb);
                        revived = true;
                        break;
                    }
                    catch (Exception e2)
                    {
                        continue;
                    }
                }

                if (!revived)
                {
                    // If no source works, defaults are created and saved.
                    apdat_.InitSystemSaveData();

                    apdat_.SaveSystem();
                }
            }

            return false;
        }

        /// <summary>
        /// Used when there is no save yet: it creates the store, pads its records and writes the
        /// default save.
        /// </summary>
        private void InitApp()
        {
            RecordStore.CreateRecordStore();
            UpdateRecordStore();

            apdat_.InitSystemSaveData(); apdat_.SaveSystem();
        }

        /// <summary>
        /// Pads store 0 to 33 records: three groups, each of one 4 KB record followed by ten 512 KB
        /// records. Only records beyond the current count are added, so existing data stays, and
        /// once all 33 exist a further call adds nothing.
        /// </summary>
        private void UpdateRecordStore()
        {
            RecordStore rs = null;
            try
            {
                rs = RecordStore.OpenRecordStore(0);

                List<int> sizes = new List<int>();
                sizes.Add(4 * 1024);
                for (int i = 0; i < 10; ++i) {
                    sizes.Add(512 * 1024);
                }
                sizes.Add(4 * 1024);
                for (int i = 0; i < 10; ++i) {
                    sizes.Add(512 * 1024);
                }
                
                sizes.Add(4 * 1024);
                for (int i = 0; i < 10; ++i) {
                    sizes.Add(512 * 1024);
                }

                for (int i = 0; i < sizes.Count; i++)
                {
                    if (i >= rs.GetNumRecords())
                    {
                        rs.AddRecord(sizes[i]);
                        Log.Println("レコード追加 ID : " + i);
                    }
                }

                // 空き容量の表示
                if (Config.PRINT)
                {
                    // Free space after the record table, printed as KB with two digits. For
                    // example, 1536 bytes prints as 1.50kb.
                    int rest = rs.GetSizeAvailable() - RecordStore.GetRecordInfoSize();
                    Log.Info("セーブデータ領域:" + rest + "byte (" + (rest / 1024) + "."
                        + (rest % 1024 * 100 / 1024) + "kb)", null);
                }
            }
            finally
            {
                if (rs != null)
                {
                    rs.CloseRecordStore();
                    rs = null;
                }
            }
        }

        /// <summary>
        /// Worker body. Each state block runs only if the block before it left state_ at its own
        /// state. A failure sets e_, error_ and STATE_ERROR and returns.
        /// </summary>
        public void Run()
        {
            loadMax_ = 0;
            loadCnt_ = 0;

            try
            {
                // システムセーブデータの取得
                if (state_ == STATE_BOOT)
                {
                    try
                    {
                        // Raises stored ints[0] to 122 once and saves it, which is why Init's
                        // atlas flag is true only on that boot.
                        if (apdat_.sysSave_.ints[0] < 122)
                        {
                            apdat_.sysSave_.ints[0] = 122;
                            apdat_.SaveSystem();
                        }

                        apdat_.FetchServerTime(Config.DEBUG ? "dev-server.example" : "game-server.example");

                        // Counted down on every boot. Registration runs once the value reaches 0
                        // or below, in non-trial builds with REGIST_ENABLE, and a successful
                        // request resets it to 30.
                        apdat_.sysSave_.ints[5]--;
                        apdat_.SaveSystem();

                        if (Config.TRIAL_VERSION)
                        {
                            ChangeState(STATE_LOAD);
                        }
                        else
                        {
                            Boolean useRegistSite = (apdat_.sysSave_.ints[5] <= 0
                                && Config.REGIST_ENABLE);
                            if (useRegistSite)
                            {
                                ChangeState(STATE_REGIST);
                            }
                            else
                            {
                                ChangeState(STATE_LOAD);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(e);
                        }

                        e_ = e;
                        error_ = "読み込みに失敗しました。";
                        ChangeState(STATE_ERROR);
                        return;
                    }
                }

                // 会員情報の登録サーバにアクセス
                if (state_ == STATE_REGIST)
                {
                    try
                    {
                        // With DEBUG_CMD set, the request is skipped and regist_ stays null, but
                        // loading still follows.
                        if (!Config.DEBUG_CMD)
                        {
                            try
                            {
                                regist_ = apdat_.CgiRegist("-1", "0");

                                apdat_.sysSave_.ints[5] = 30;
                                apdat_.SaveSystem();
                            }
                            catch (Exception e1)
                            {
                                Log.Info(e1);

                                e_ = e1;
                                error_ = apdat_.GetHttpErrorText();
                                ChangeState(STATE_ERROR);
                                return;
                            }
                        }
                        ChangeState(STATE_LOAD);
                    }
                    catch (Exception e) // エラーは情報表示のみで続行
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(e);
                        }
                    }
                }

                if (state_ == STATE_LOAD)
                {
                    try
                    {
                        // The ad starts loading before Load so the two overlap. Both save ints
                        // must be 0.
                        if (apdat_.sysSave_.ints[20] == 0 && apdat_.sysSave_.ints[34] == 0) // BGM / SE
                        {
                            interstitial_ = new InterstitialAd();
                            interstitial_.SetAdUnitId("YOUR_AD_UNIT_ID");
                            interstitial_.Load();
                        }

                        Load();

                        apdat_.SaveSystem();
                    }
                    catch (Exception e2)
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(e2);
                        }

                        e_ = e2;
                        error_ = "読み込みに失敗しました。";
                        try
                        {
                            // A re-download is attempted after a load failure. Its own failure is
                            // only logged, and the error state is entered either way.
                            apdat_.ResourceReDownload();
                        }
                        catch (Exception e3)
                        {
                            if (Config.PRINT)
                            {
                                Log.Info(e3);
                            }
                        }
                        ChangeState(STATE_ERROR);
                        return;
                    }
                }

                try
                {
                    if (interstitial_ != null && apdat_.sysSave_.ints[20] == 0 && apdat_.sysSave_.ints[34] == 0) // BGM / SE
                    {
                        try
                        {
                            // Polls every 10 ms until the ad leaves LOADING, then shows it. Errors
                            // are ignored and the ad is always disposed.
                            while (interstitial_.GetState() == InterstitialAd.State.LOADING)
                            {
                                JThread.Sleep(10);
                            }
                            interstitial_.Show();
                        }
                        catch (Exception e)
                        {
                        }
                        finally
                        {
                            if (interstitial_ != null)
                            {
                                interstitial_.Dispose();
                                interstitial_ = null;
                            }
                        }
                    }

                    bowWait_ = 5;
                    if (regist_ != null)
                    {
                        String[] ss = StringUtil.Split(JString.New(regist_), "\n");
                        // The first line of the registration reply is compared with 122. A higher
                        // value, or a reply that fails to parse, drops the wait to 0.
                        if (JInteger.ParseInt(ss[0]) > 122)
                        {
                            bowWait_ = 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    bowWait_ = 0;
                }

                try
                {
                    BririlinService service = BririlinService.GetInstance();
                    service.Start();
                    // No forms remaining means the UI has already torn down, so the worker stops
                    // without changing state.
                    if (formMan_.GetFormsNum() == 0)
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    if (Config.PRINT)
                    {
                        Log.Info(e);
                    }

                    e_ = e;
                    error_ = Http.GetErrorText();
                    ChangeState(STATE_ERROR);
                    return;
                }

                analytics.AnalyticsSender.RetrySendInstallReferrer();

                if (apdat_.IsRentalHighspeedMode())
                {
                    apdat_.ReturnHighspeedMode();
                }

                // Each pass sleeps 50 ms and counts down, so 5 passes give about 250 ms. Key bit
                // 1048576 ends the wait early.
                while (bowWait_ > 0)
                {
                    try
                    {
                        JThread.Sleep(50);
                    }
                    catch (ThreadAbortException ta)
                    {
                    }
                    bowWait_--;

                    if (canvas_.CheckKeyPulse(1048576))
                    {
                        bowWait_ = 0;
                    }
                }

                // Update sees this state and moves to the title after 40 ticks or a key press.
                ChangeState(STATE_FINISH);
            }
            finally
            {
                // Runs on every return, including the early ones after an error.
                th_ = null;
            }
        }

        /// <summary>
        /// Appends a pair of the resource name and the elapsed time. For example, res 3 started at
        /// 1000 ms and ending at 1250 ms adds the name for index 3 with "250ms".
        /// </summary>
        private void RecordLoadTime(int res, long startTimeMs)
        {
            String resName = AppData.RSFILENAMESS[1][res];
            Int64 elapsedTimeMs = JSystem.CurrentTimeMillis() - startTimeMs;

            // ロード時間データを追加
            loadElapsedTimeStrs_.Add(new string[] { resName, elapsedTimeMs + "ms" });
        }

        private void DrawLoadTime(Graphics g)
        {
        }
    }
}
