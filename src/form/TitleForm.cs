/*
 * Runs the title screen: it loads its own sprite bundle, slides and fades the scene in, then on a
 * key press starts a new game or continues from the last-used save slot. Update drives a two-state
 * machine (fade-in, then menu). frame_ times each state and is reset by ChangeState, while
 * loopCounter_ keeps running for the logo bob. Exit, website and new-game prompts are pushed as
 * SubForm dialogs held in dialog_; on a later Update that field is taken, cleared, and its result_
 * acted on. ContinueGame tries two other save sources when the normal load throws, and shows a
 * failure dialog if all of them fail.
 */
using java.lang;
using kairo.common.cfg;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.native;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.m3d4.util3d;
using ext.util;
using main;

namespace form
{
    public class TitleForm : MyFormBase
    {
        /// <summary>
        /// Indexed by state_ in SetSoftLabel, so only state 0 has an entry. Its values 11 and 2 are
        /// the soft labels that Update checks for the website and exit prompts.
        /// </summary>
        private static readonly int[][] SOFT_LABELS = {
            new int[] {11, 2}
        };

        private static readonly string[] TITLE_NAMES = {
            "スタート"
        };

        const int STATE_FADE_IN = 0;
        const int STATE_MENU = 1;

        const int MENU_START = 0;

        /// <summary>
        /// Sprite indices into resTitle_ for the background, button, logo, light overlay,
        /// foreground and train layers.
        /// </summary>
        const int RESTITLE_SEB_BACK = 0;
        const int RESTITLE_SEB_BUTTON = 1;
        const int RESTITLE_SEB_LOG = 2;
        const int RESTITLE_SEB_LIGHT_EFFECT = 3;
        const int RESTITLE_SEB_FRONT = 4;
        const int RESTITLE_SEB_TRAIN = 5;

        /// <summary>スタートの確認</summary>
        private const int DLGID_START_NEW_GAME = 99;
        /// <summary>終了の確認</summary>
        private const int DLGID_EXIT = 98;
        /// <summary>公式サイトの確認</summary>
        private const int DLGID_SITE = 97;

        private int state_;
        private int selMenu_;

        private int trainX_;

        /// <summary>
        /// Built on the first Draw and reused after that.
        /// </summary>
        private string ver_;

        /// <summary>ロゴ長押しの開始時刻</summary>
        private long logoTouchBegin_;

        public TitleForm()
            : base((int)ActiveType.Normal)
        {
            logoTouchBegin_ = -1;
        }

        public override string ToString()
        {
            return "TitleForm:" + state_;
        }

        public override bool Init()
        {
            // Order matters: the resources must be loaded before drawing, and SetSoftLabel reads
            // state_, so ChangeState runs first. Clearing save_ leaves no game loaded while the
            // title is shown.
            base.Init();

            LoadResource();
            ChangeState(STATE_FADE_IN);
            selMenu_ = MENU_START;

            apdat_.save_ = null;
            SetSoftLabel();

            loopCounter_ = 0;

            SoundPlayer soundPlayer = SoundPlayer.GetInstance();
            // The stored sound level is multiplied by 0x33, so level 5 gives 255, and level 0 also
            // mutes the channel; channel 0 is the first setting and channel 1 is the SE setting.
            soundPlayer.SetVolume(0, apdat_.sysSave_.ints[3] * 0x33);
            soundPlayer.SetMute(0, (apdat_.sysSave_.ints[3] == 0));
            soundPlayer.SetVolume(1, apdat_.sysSave_.ints[AppData.SYSSAVEI_SOUND_SE] * 0x33);
            soundPlayer.SetMute(1, (apdat_.sysSave_.ints[AppData.SYSSAVEI_SOUND_SE] == 0));

            apdat_.InitGameData();
            return true;
        }

        private void LoadResource()
        { 
            // Disposes any earlier bundle before replacing it, so a repeated Init does not keep
            // two bundles alive.
            if (resTitle_ != null)
            {
                resTitle_.Dispose();
            }
            resTitle_ = new ResourceManager(null, null, null, null, null, null, null);
            resTitle_.Load(RecordStore.ReadRecord(1, 13), 3);

        }
        /// <summary>
        /// frame_ restarts with each state change, loopCounter_ is reset only in Init, and
        /// bgmModeStep_ tracks PlayBgm's progress.
        /// </summary>
        private int wait_;
        private int bgmModeStep_;
        private int frame_;
        public ResourceManager resTitle_;
        private int loopCounter_;

        public override bool Update()
        {
            base.Update();
            PlayBgm();

            if (dialog_ != null)
            {
                // The dialog is taken and dialog_ cleared before its result is checked, so each
                // result is handled once; result_ 0 is the first choice, "はい".
                SubForm dialog = dialog_;
                dialog_ = null;
                if (dialog.dialogId_ == DLGID_EXIT && dialog.result_ == 0)
                {
                    // Returns straight away, so nothing else in this Update runs after all forms
                    // are removed.
                    return formMan_.RemoveAllForms();
                }
                else if (dialog.dialogId_ == DLGID_SITE && dialog.result_ == 0)
                {
                    Canvas.OpenBrowser(Config.URL_SITE);
                }
                else if (dialog.dialogId_ == DLGID_START_NEW_GAME && dialog.result_ == 0)
                {
                    NewGame();
                }
            }

            if (state_ == STATE_FADE_IN)
            {
                // Fade-in ends once frame_ passes 40, or earlier when the checked key is pulsed.
                if (frame_ > 40 || canvas_.CheckKeyPulse(1048576))
                {
                    ChangeState(STATE_MENU);
                }
            }
            else if (state_ == STATE_MENU)
            {
                // The train moves between -50 and 180 as frame_ advances, via Graph.Easing.
                trainX_ = Graph.Easing(-50, 180, 100, frame_, 100);

                if (canvas_.CheckKeyPulse(1048576))
                {
                    int saveSlot = apdat_.sysSave_.ints[AppData.SYSSAVEI_LAST_SAVE_SLOT];
                    Log.Print("slot = " + saveSlot);

                    // When ContinueGame fails it has already pushed its error dialog, and NewGame
                    // then pushes the map selection as well.
                    if (!apdat_.SaveDataExists(saveSlot))
                    {
                        //新しく始める
                        NewGame();
                    }
                    else
                    {
                        //つづきから始める
                        if (!ContinueGame())
                        {
                            NewGame();
                        }
                    }
                }
            }

            // Each prompt records its dialogId_ so the result can be matched on a later Update;
            // returning the Push result skips the rest of this frame.
            if (apdat_.IsPushSoftLabel(2))
            {
                dialog_ = SubForm.MakeDialog(
                        "ゲームを終了します",
                        "はい\tいいえ", 1, "メッセージ");
                dialog_.dialogId_ = DLGID_EXIT;
                return formMan_.Push(dialog_);
            }
            else if (apdat_.IsPushSoftLabel(11))
            {
                dialog_ = SubForm.MakeDialog(
                        (Config.APPLI_TYPE == 0 ? "ゲームを終了して\n" : string.Empty) + "公式サイトへ接続します",
                        "はい\tいいえ", 0, "メッセージ");
                dialog_.dialogId_ = DLGID_SITE;
                return formMan_.Push(dialog_);
            }

            if (canvas_.CheckKeyState(33554432))
            {
                // The first held frame records the start time. Any later frame passes the
                // non-negative elapsed test, so the new-game prompt opens on the next Update while
                // the hold continues.
                if (logoTouchBegin_ == -1)
                { logoTouchBegin_ = JSystem.CurrentTimeMillis(); }
                else if ((JSystem.CurrentTimeMillis() - logoTouchBegin_) >= 0)
                { // 今は無効
                    dialog_ = SubForm.MakeDialog(
                        "ゲームを始めからプレイしますか？\nセーブデータは消されません",
                        "はい\tいいえ", 1, "メッセージ");
                    dialog_.dialogId_ = DLGID_START_NEW_GAME;
                    return Push(dialog_);
                }
            }
            else
            {
                // Releasing resets the hold, so the next press starts timing again.
                logoTouchBegin_ = -1;
            }

            // The modulo wraps the counters to 0 instead of overflowing: at int.MaxValue - 1,
            // adding one gives int.MaxValue, which % int.MaxValue turns into 0.
            frame_ = (frame_ + 1) % int.MaxValue;
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

            return true;
        }

        private void ChangeState(int state)
        {
            // Resetting frame_ restarts every frame-driven easing for the new state.
            state_ = state;
            frame_ = 0;
        }

        public void SetSoftLabel()
        {
            int left = SOFT_LABELS[state_][0];
            int center = SOFT_LABELS[state_][1];
            // Entries missing from the row are passed as -1; the row {11, 2} gives left 11, center
            // 2, right -1 and other -1.
            int right = 2 < SOFT_LABELS[state_].Length ? SOFT_LABELS[state_][2] : -1;
            int other = 3 < SOFT_LABELS[state_].Length ? SOFT_LABELS[state_][3] : -1;
            SetSoftLabel(left, center, right, other);
        }

        private void NewGame()
        {
            Push(SubForm.CreateMapSelect(false, true));
        }

        /// <summary>
        /// 続きから始める.
        /// 成功したら1、失敗したら0を返す.
        /// </summary>
        private bool ContinueGame()
        {
            int selectedFile = apdat_.sysSave_.ints[AppData.SYSSAVEI_LAST_SAVE_SLOT];
            // The current slot is set before the existence check, so it changes even when this
            // returns false.
            AppData.currentSaveSlot_ = selectedFile;
            if (!apdat_.SaveDataExists(selectedFile))
            {
                Log.Println("[TitleForm.ContinueGame] セーブデータが無い");
                return false;
            }

            try
            {
                canvas_.SetSoftLabel("", "", null, null);
                canvas_.UpdateSoftLabel();

                // A full reset runs only when one has been reserved; game data is reinitialised on
                // every call.
                if (apdat_.reservedAllInit_)
                {
                    apdat_.AllInit();
                }
                apdat_.InitGameData();
                
                try
                {
                    apdat_.LoadGame(selectedFile, null);
                }
                catch (System.Exception e)
                {
                    // If the normal load throws, two stored copies are tried in turn: first record
                    // 23 + slot, then the preference "save" + slot. For slot 2 these are record 25
                    // and preference "save2".
                    bool success = false;
                    for (int i = 0; i < 2; i++)
                    {
                        try
                        {
                            byte[] data = null;
                            if (i == 0)
                            {
                                data = RecordStore.ReadRecord(0, 23 + selectedFile);
                            }
                            else if (i == 1)
                            {
                                data = BririlinPlugin.GetPreference("save" + selectedFile);
                            }
                            if (data == null || data.Length <= 0)
                            {
                                continue;
                            }
                            // The data is parsed into a throwaway Property first; data that throws
                            // there skips LoadGame and moves on to the next source.
                            Property p = new Property(AppData.defSaveP_, AppData.defSaveI_,
                            AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
                            p.Load(data);
                            p = null;
                            apdat_.LoadGame(selectedFile, data);
                            // A copy that loads is written back to record 1 + slot (record 3 for
                            // slot 2).
                            RecordStore.WriteRecord(0, 1 + selectedFile, data);
                            success = true;
                            break;
                        }
                        catch (System.Exception)
                        {
                            continue;
                        }
                    }
                    if (!success)
                    {
                        // When neither copy works, the first exception is rethrown to the outer
                        // catch, which clears save_, shows the failure dialog and returns false.
                        throw e;
                    }
                }
                
                apdat_.OnGameLoaded();
                // Switches only after OnGameLoaded has run, so the game form starts from loaded
                // data.
                formMan_.ChangeCurrentForm(apdat_.frmGame_);
            }
            catch (System.Exception ex)
            {
                apdat_.save_ = null;
                Log.Info(ex);
                formMan_.Push(SubForm.MakeDialog("ロードに失敗しました", "了解", 0, "メッセージ"));
                return false;
            }
            return true;
        }

        public void PlayBgm()
        {
            // Starts BGM 4 once, waits until sound 4 reports state 3, and from then on requests
            // BGM 5 on every Update.
            if (bgmModeStep_ == 0)
            {
                apdat_.PlayBgm(4);
                ++bgmModeStep_;
            }
            else if (bgmModeStep_ == 1)
            {
                if (apdat_.resSound_.sound[4].GetState() == 3)
                {
                    ++bgmModeStep_;
                }
            }
            else if (bgmModeStep_ == 2)
            {
                apdat_.PlayBgm(5);
            }
        }

        public override void Draw(kairo.unity.ui.Graphics g)
        {
            base.Draw(g);

            try
            {
                // Drawing errors are logged and swallowed, so the version label and debug banner
                // are still drawn.
                _draw(g);
            }
            catch (System.Exception e)
            {
                Log.Info(e);
            }
            if (!Config.DEBUG)
            {
                if (ver_ == null)
                {
                    // FormatString pads the value to two digits with '0', so a single-digit value
                    // such as 5 would show as 05.
                    ver_ = "ver [" + 1 + "."
                                + StringUtil.FormatString(JString.ValueOf(22), 2, '0') + "]";
                }

                g.PushFont(10);
                g.SetColor(AppData.ColorWhite);
                g.DrawStringBold(ver_, 2, 2, AppData.ColorBlack);
                g.PopFont();
            }

            if (Config.DEBUG && Config.SHOW_DEBUG && !Config.PTW && !formMan_.IsPause())
            {
                g.SetColor(AppData.ColorRed);
                g.DrawString("DEBUG MODE", view_.GetGameWidth() - 2, 2, 4);
                g.DrawStringBold("2016/06/09 16:07:49", view_.GetGameWidth() - 2, 19,
                        Graphics.GetColorOfRGB(255, 255, 255), 4);
            }
        }

        private void _draw(Graphics g)
        {
            int origin_y = 0;
            if (state_ == STATE_FADE_IN)
            {
                // During fade-in the drawing origin is offset vertically by an easing between 100
                // and 0, so the scene slides into place; it is popped again before the overlays
                // are drawn.
                origin_y = Graph.Easing(100, 0, 35, frame_, 100);
            }
            g.PushOrigin(g.GetOriginX(), origin_y, false);

            int width = view_.GetGameWidth();
            int height = view_.GetGameHeight();

            resTitle_.DrawSeb(g, 0, height, RESTITLE_SEB_BACK);
            // Two trains are drawn, 120 px apart, both following trainX_.
            for (int i = 1; i >= 0; --i)
            {
                resTitle_.DrawSeb(g, trainX_ - i * 120, height - 80 + 10, RESTITLE_SEB_TRAIN);
            }

            int btn_anim_y = 0;
            if (state_ == STATE_FADE_IN)
            {
                // The foreground layer and the four characters move by this offset, so they slide
                // in together.
                btn_anim_y = Graph.Easing(40, 0, 35, frame_, 80);
            }
            resTitle_.DrawSeb(g, 0, height + btn_anim_y, RESTITLE_SEB_FRONT);

            apdat_.DrawChara(g, 16, height - 59 + btn_anim_y, 38, frame_, 38, 100);
            apdat_.DrawChara(g, 32, height - 59 + btn_anim_y, 38, frame_, 37, 100);

            apdat_.DrawChara(g, 208, height - 59 + btn_anim_y, 39, frame_, 34, 100);
            apdat_.DrawChara(g, 224, height - 59 + btn_anim_y, 39, frame_, 28, 100);

            g.PopOrigin();

            // The light overlay uses render mode 1, which is reset straight afterwards so later
            // drawing uses the default mode.
            g.SetRenderMode(1, 255, 255);
            resTitle_.DrawSeb(g, 0, 0, RESTITLE_SEB_LIGHT_EFFECT);
            g.SetRenderMode();

            if (state_ == STATE_FADE_IN)
            {
                // A white layer over the whole screen, its alpha eased between 255 and 0, fades
                // the scene in.
                int alpha = Graph.Easing(255, 0, 20, frame_, -100);
                ext.util.Lib.FillAlpha(g, AppData.ColorWhite, 0, 0, width, height, alpha);
            }

            if (state_ == STATE_MENU)
            {
                int x = 120;
                int y = height - 125;

                resTitle_.DrawSebAnchor(g, x, y, RESTITLE_SEB_BUTTON, 2);

                g.SetColor(99, 76, 55);
                g.PushFont(20);
                g.DrawStringBold("スタート", x, y + 23,
                        Lib.GetColorOfRGB(255, 236, 206), 34);
                g.PopFont();
            }


            if (state_ == STATE_MENU)
            {
                int x = 0;
                // The logo bobs vertically: the sine of loopCounter_ * 10 is scaled by 2 and
                // truncated to an int.
                int y = (int)(FastMath.Sin(loopCounter_ * 10) * 2);

                apdat_.DrawSebScale(g, x, y, resTitle_.seb[RESTITLE_SEB_LOG], 0, 240, 155);
            }

            // The touch area is registered again on every Draw.
            surface.GameView.AddTouch(2, TouchOption.Create(2));

        }

        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        public override bool Finish()
        {
            base.Finish();

            // Nulling the field after Dispose stops a later Finish or LoadResource from disposing
            // the same bundle again.
            if (resTitle_ != null)
            {
                resTitle_.Dispose();
                resTitle_ = null;
            }
            return true;
        }

        public override int GetTouchValue(int type, int index)
        {
            // Only the upper 16 bits select the value, so for example 0x30005 is reduced to
            // 0x30000 and returns selMenu_. Other types are passed to the base class already
            // masked.
            type = (int)(type & 0xffff0000);
            switch (type)
            {
                case 0x30000:
                    return selMenu_;
            }
            return base.GetTouchValue(type, index);
        }

        public override void SetTouchValue(int type, int value)
        {
            // Uses the same masking as GetTouchValue, so 0x30000-type writes set selMenu_ and the
            // rest go to the base class.
            type = (int)(type & 0xffff0000);
            switch (type)
            {
                case 0x30000:
                    selMenu_ = value;
                    break;
                default:
                    base.SetTouchValue(type, value);
                    break;
            }
        }

        public override bool OnTouchEvent(TouchEvent e)
        {
            // Reports every event as handled without acting on it.
            return true;
        }
    }
}
