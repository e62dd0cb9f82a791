/*
 * A static bridge to the Java class plugin.WebBox, bound once in the static constructor. Every
 * method calls Java inside RunOnUiThread with true. Create and Visible return the lambda's result
 * boxed as an object and unbox it to bool.
 */
using UnityEngine;
using kairo.unity.ui;

namespace native {
    public static class WebBoxPlugin {
        private static AndroidJavaClass WebBox;

        static WebBoxPlugin() {
            WebBox = new AndroidJavaClass("plugin.WebBox");
        }

        public static bool Create() {
            // The lambda yields true after the Java create call returns.
            object result = IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("create");
                return true;
            }, true);
            // The unboxing cast requires the returned object to be a bool.
            return (bool)result;
        }

        public static void SetViewRect(int x, int y, int width, int height) {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("setViewRect", x, y, width, height);
            }, true);
        }

        public static void LoadUrl(string url) {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("loadUrl", url);
            }, true);
        }

        public static void Dispose() {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("dispose");
            }, true);
        }

        public static bool Visible() {
            object result = IApplication.GetCurrentApp().RunOnUiThread(() => {
                // Visibility is read on the UI thread, and its result is unboxed below.
                return WebBox.CallStatic<bool>("visible");
            }, true);
            return (bool)result;
        }

        public static void SetVisible(bool visible) {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("setVisible", visible);
            }, true);
        }
    }
}
