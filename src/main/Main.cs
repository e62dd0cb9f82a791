/*
 * Main is the application object that the platform drives through lifecycle callbacks. At creation
 * it starts the native plugin, sets a 240x320 viewport, makes the boot form current and loads the
 * soft-key and text tables from record 1 into Language. Each update runs the form manager at a
 * target frame rate and counts down the jingle wait so that channel 0's volume can be restored.
 * Each update also catches failures: it shows a dialog, may append the error to the system save,
 * clears the forms, and terminates once no form remains. Drawing is handed to the same FormManager
 * singleton, and the static jingle fields are shared by SetJingle, GetJingle and OnUpdate.
 */
using System;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.io;
using form;
using kairo.unity;
using kairo.unity.util;

namespace main {
    ///-----------------------------------------------------------------------------
    /// <summary>
    /// メインクラス.
    /// </summary>
    /// <remarks></remarks>
    ///-----------------------------------------------------------------------------
    public class Main : IApplication {
        /// <summary>
        /// The jingle that is currently set. While it is non-null, OnUpdate polls its state, and
        /// SetJingle keeps channel 0 muted for as long as one is set.
        /// </summary>
        public static SoundBase jingle_;
        /// <summary>
        /// Countdown of qualifying updates before the jingle is cleared. The post-decrement
        /// compares the old value, so a wait of 20 compares 20, 19, ..., 0 and clears on the 21st
        /// update in which the jingle's state is 3 or 0.
        /// </summary>
        public static int jingleWait_;

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        public Main() {
            // Hands this instance to the base for initialisation. GetInstance casts the current
            // app back to Main, so it only works when this instance is the current app.
            base.Init(this);
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// Main インスタンスを取得する.
        /// </summary>
        /// <returns>Main インスタンス</returns>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        public static Main GetInstance() {
            // A plain C# cast, so it throws InvalidCastException if the current app is not a Main.
            return (Main)IApplication.GetCurrentApp();
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// OnCreate.
        /// </summary>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        protected override void OnCreate() {
            // The base handler runs before any plugin, viewport or form setup.
            base.OnCreate();

            // JAVA側と繋げる
            native.AppPlugin.Init((int)Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);
            // 表示領域を設定
            base.SetViewport(240, 320);

            // These singletons are used below: the canvas background is cleared to black (RGB
            // 0,0,0), and the boot form becomes current before the text tables are loaded.
            AppData data = AppData.GetInstance();
            Canvas canvas = Canvas.GetInstance();
            canvas.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
			FormManager fm = FormManager.GetInstance();

            // ディスプレイ登録
            canvas.SetDisplayCurrent(this);
			// 画面を登録
			fm.ChangeCurrentForm(data.frmBoot_);

            // RecordStoreからテキストを読み込む
            JarInflater reader = null;
            // Text loading is best-effort. Any exception is swallowed (logged only when
            // Config.PRINT is set), and finally closes the reader, so startup keeps whichever
            // tables were set before the failure.
            try {
                string[] keys = null;
                string[][] list = null;
                // Both text files below are read from this one reader, built from record 1, slot
                // 0.
                reader = new JarInflater(RecordStore.ReadRecord(1, 0));
                keys = StringUtil.LoadStringArray(reader, "softkey.txt");
                // A null result leaves the soft-key table as it was.
                if (keys != null) {
                    list = new string[keys.Length][];
                    for (int i = 0; i < list.Length; i++) {
                        // Each line is passed to StringUtil.Split with a tab separator, and the
                        // result becomes row i of the table.
                        list[i] = StringUtil.Split(keys[i], "\t", false, false, false);
                    }
                    Language.SetSoftLabelTable(list);
                }

                // keys and list are reused for the second file.
                keys = StringUtil.LoadStringArray(reader, "text.txt");
                if (keys != null) {
                    list = new string[keys.Length][];
                    for (int i = 0; i < list.Length; i++) {
                        // The two-character sequence backslash-n becomes a real newline, so an
                        // entry can hold line breaks while staying on one tab-separated line.
                        // After that, "Cafe" is replaced with "Café".
                        keys[i] = StringUtil.Replace(keys[i], "\\n", "\n");
                        keys[i] = StringUtil.Replace(keys[i], "Cafe", "Café");
                        list[i] = StringUtil.Split(keys[i], "\t", false, false, false);
                    }
                    Language.SetTextTable(list);
                }
            } catch (System.Exception e) {
                if (Config.PRINT) {
                    Log.Info(e);
                }
            } finally {
                if (reader != null) {
                    reader.Close();
                }
            }
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// OnUpdate.
        /// </summary>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        protected override void OnUpdate() {
            AppData data = AppData.GetInstance();
            Canvas canvas = Canvas.GetInstance();
			FormManager fm = FormManager.GetInstance();
            // The rate is reset to 20 on every update and only then raised or lowered by the
            // overrides below, so an override lasts only while its condition holds.
            try {
                fm.SetTargetFps(20);
                fm.Execute();

                // The countdown only advances while the jingle's state is 3 or 0. When it expires,
                // SetJingle(null, 20) clears the jingle and restores channel 0's volume.
                if (jingle_ != null) {
                    if (jingle_.GetState() == 3
                    || jingle_.GetState() == 0) {
                        if (jingleWait_-- <= 0) {
                            SetJingle(null, 20);
                        }
                    }
                }

                if (Config.FPS_UNLIMITED) {
                    fm.SetTargetFps(120);
                }
                // Debug overrides: key state 16 sets 400 fps and key state 1024 sets 2 fps.
                // Because the slow check runs later, it wins when both keys are held.
                if (Config.DEBUG_FAST && canvas.CheckKeyState(16)) {
                    fm.SetTargetFps(400);
                }
                if (Config.DEBUG_SLOW && canvas.CheckKeyState(1024)) {
                    fm.SetTargetFps(2);
                }
                // Unity ignores targetFrameRate while vSyncCount is non-zero, so vSync is turned
                // off first.
                UnityEngine.QualitySettings.vSyncCount = 0;
                UnityEngine.Application.targetFrameRate = fm.GetTargetFps();
            } catch (NotPermitException) {
                // A permission failure shows the storage-permission dialog, then clears every form
                // so that Terminate runs.
                Dialog dialog = new Dialog(0, "確認");
                dialog.SetText("起動できません。<br>権限：ストレージを許可して起動し直してください。\n※ゲームの保存に必要となります。");
                dialog.Show();
                fm.RemoveAllForms();
                if (fm.GetFormsNum() == 0) {
                    Terminate();
                }
            } catch (System.Exception e) {
                if (Config.PRINT) {
                    Log.Info(e);
                }
                // forceErrorMode can only become true in the branch where a game save is loaded.
                bool forceErrorMode = false;
                // There are three cases. With no game save but a system save, the user is offered
                // to send an error report. With neither save, a dialog shows the exception text.
                // With a game save loaded, the error is appended to sysSave_.strs[2].
                if (data.save_ == null) {
                    if (data.sysSave_ != null) {
                        Dialog dialog = new Dialog(3, "ｴﾗｰ");
                        dialog.SetText("エラーが発生しました。\n問題解決の為にエラー情報を送信して頂けませんか？\n（※個人情報は送信されません）");
                        int result = dialog.Show();
                        // On result 4, the country, the exception and the HTTP error URL and text
                        // are added to the error log. SpForm.Show(e) then takes over, and the
                        // return skips the form clearing and Terminate below.
                        if (result == 4) {
                            try {
                                // A failed country lookup is ignored so that the remaining entries
                                // are still logged.
                                data.AddErrorLog("国ｺｰﾄﾞ:" + JLocale.GetDefault().GetCountry() + "\n");
                            } catch (System.Exception) {
                            }
                            data.AddErrorLog("e:" + e + "\n");
                            data.AddErrorLog("http_utl:" + Http.GetErrorUrl() + "\n");
                            data.AddErrorLog("http_err:" + Http.GetErrorText() + "\n");

                            SpForm.Show(e);
                            return;
                        }
                    } else {
                        Dialog dialog = new Dialog(0, "ｴﾗｰ");
                        dialog.SetText("エラーが発生しました。\nアプリを消さずサポートに\nご連絡をお願い致します。\n" + e);
                        dialog.Show();
                    }
                } else {
                    // Lists every form on the stack, one per line, to record alongside the
                    // exception.
                    string formIds = string.Empty;
                    for (int i = 0; i < fm.GetFormsNum(); i++) {
                        formIds += fm.GetForm(i) + "\n";
                    }
                    data.sysSave_.strs[2] += "ver122, " + e.ToString() + ":" + formIds;
                    // The log is capped at 10240 characters by passing the start index length -
                    // 10240. For example, a length of 12000 passes 1760.
                    if (StringEx.Length(data.sysSave_.strs[2]) > 1024 * 10) {
                        data.sysSave_.strs[2] = StringEx.SubstringJ(data.sysSave_.strs[2], StringEx.Length(data.sysSave_.strs[2]) - 1024 * 10);
                    }
                    // A failed save is ignored so that the error dialog is still shown.
                    try {
                        data.SaveSystem();
                    } catch (System.Exception) {
                    }
                    Dialog dialog = new Dialog(0, "ｴﾗｰ");
                    // The exception text is appended only when Config.DEBUG is set.
                    dialog.SetText("エラーが発生しました。\nアプリを消さずサポートに\nご連絡をお願い致します。" + (Config.DEBUG ? ("\n" + e) : string.Empty));
                    dialog.Show();
                    // If keypad bit 2048 is set after the dialog closes, the app pushes an SpForm
                    // for the error instead of exiting.
                    if ((canvas.GetKeypadState() & 2048) != 0) {
                        forceErrorMode = true;
                    }
                }
                if (forceErrorMode) {
                    fm.RemoveAllForms();
                    fm.Push(new SpForm(e));
                } else {
                    fm.RemoveAllForms();
                }
                // Terminate runs only when the stack is empty; a pushed SpForm keeps the app
                // alive.
                if (fm.GetFormsNum() == 0) {
                    Terminate();
                }
            }
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// OnDraw.
        /// </summary>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        protected override void OnDraw() {
            // Draw errors are logged without the Config.PRINT check and then swallowed, so one
            // failed frame does not end the app.
            try {
                FormManager fm = FormManager.GetInstance();
                fm.OnDraw();
            } catch (System.Exception e) {
                Log.Info(e);
            }
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// OnResume.
        /// </summary>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        protected override void OnResume() {
            // If the top form has id 2 on resume, the billing apply task is updated with true.
            FormManagerBase formManager = GetFormManager();
            if (formManager != null) {
                FormBase form = formManager.GetTopForm();
                if (form != null && form.GetId() == 2) {
                    system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
                    billing.UpdateApplyTask(true);
                }
            }

            Canvas canvas = Canvas.GetInstance();
            int height = canvas.GetStatusBarHeight();
            int y = canvas.GetStatusBarPosition();
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// OnSuspend.
        /// </summary>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        protected override void OnSuspend() {
            // Pending page views are dispatched whenever the app is suspended.
            analytics.AnalyticsTracker.DispatchPageView();
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        ///終了時の処理.
        /// </summary>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        protected override void OnDestroy() {
            // Shuts down the Java side that OnCreate initialised, via the UI thread.
            native.AppPlugin.Finish();
        }

        protected void OnReceiveReferrer(string referrer) {
            // The referrer string is forwarded unchanged to the analytics sender.
            analytics.AnalyticsSender.OnReceiveReferrer(referrer);
        }

        /// <summary>
        /// A null sound restores channel 0 to sysSave_.ints[3] * 51 (for example, 5 gives 255), so
        /// sysSave_ must already be loaded. A non-null sound mutes channel 0 until OnUpdate's
        /// countdown clears it.
        /// </summary>
        public static void SetJingle(SoundBase sound, int wait = 20) {
            AppData data = AppData.GetInstance();
            SoundPlayer player = SoundPlayer.GetInstance();
            jingle_ = sound;
            jingleWait_ = wait;
            if (jingle_ == null) {
                player.SetVolume(0, data.sysSave_.ints[3] * 51);
            } else {
                player.SetVolume(0, 0);
            }
        }

        public static SoundBase GetJingle() {
            return jingle_;
        }

        public override FormManagerBase GetFormManager() {
            // Returns the same FormManager singleton that the lifecycle methods use directly.
            return FormManager.GetInstance();
        }
    }
}
