/*
 * A static bridge to the Java classes plugin.Config and plugin.Utility through Unity's
 * AndroidJavaClass. The static constructor binds both classes on first use. Init calls Java on the
 * caller's thread; every other method goes through RunOnUiThread with true and returns the
 * lambda's result.
 */
using UnityEngine;
using kairo.unity.ui;

namespace native {
    public static class AppPlugin {
        private static AndroidJavaClass Config;

        private static AndroidJavaClass Utility;

        static AppPlugin() {
            Config = new AndroidJavaClass("plugin.Config");
            Utility = new AndroidJavaClass("plugin.Utility");
        }

        public static void Init(int language, bool log, string licenseKey) {
            // Unlike the other methods, this call does not go through RunOnUiThread.
            Config.CallStatic("init", language, log, licenseKey);
        }

        public static void Finish() {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                Config.CallStatic("finish");
            }, true);
        }

        #region Utility
        public static int ShowPurchaseLog(string title, int num, string text, bool log) {
            // RunOnUiThread returns the lambda's int as an object, which is unboxed here.
            return (int)IApplication.GetCurrentApp().RunOnUiThread(() => {
                return Utility.CallStatic<int>("showPurchaseLog", title, num, text, log);
            }, true);
        }

        public static void LaunchMailer(string subject, string text) {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                Utility.CallStatic("launchMailer", subject, text);
            }, true);
        }
        #endregion
    }
}
