/*
 * Shows web content in a native view over the game screen, forwarding each call to the static
 * WebBoxPlugin. Because the plugin methods take no instance, every WebBox drives the same native
 * view. SetViewRect converts game coordinates, optionally offset by a Graphics origin, into screen
 * pixels using GameView's position and percentage scale. Create reports failure as null, and
 * Dispose and the visibility methods pass straight through.
 */
using kairo.unity.ui;
using surface;

namespace main {
    ///-----------------------------------------------------------------------------
    /// <summary>
    /// Web表示クラス.
    /// </summary>
    /// <remarks></remarks>
    ///-----------------------------------------------------------------------------
    public class WebBox {
        ///-----------------------------------------------------------------------------
        /// <summary>
        /// WebBoxを生成する.
        /// </summary>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        public WebBox() {
            // Creates the native view when this object is constructed.
            native.WebBoxPlugin.Create();
        }

        /// <summary>
        /// Returns null when the plugin's create call yields false.
        /// </summary>
        public static WebBox Create() {
            bool result = native.WebBoxPlugin.Create();
            if (!result) {
                return null;
            }
            return new WebBox();
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// WebBoxの描画領域を指定する.
        /// </summary>
        /// <param name="x">表示領域のX座標</param>
        /// <param name="y">表示領域のY座標</param>
        /// <param name="width">表示領域の幅</param>
        /// <param name="height">表示領域の高さ</param>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        public void SetViewRect(int x, int y, int width, int height) {
            // A null Graphics means no origin offset is added.
            SetViewRect(null, x, y, width, height);
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// WebBoxの描画領域を指定する.
        /// </summary>
        /// <param name="x">表示領域のX座標</param>
        /// <param name="y">表示領域のY座標</param>
        /// <param name="width">表示領域の幅</param>
        /// <param name="height">表示領域の高さ</param>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        public void SetViewRect(Graphics g, int x, int y, int width, int height) {
            // Adds the Graphics translation so the rectangle matches what would be drawn through
            // g.
            if (g != null) {
                x += g.GetOriginX();
                y += g.GetOriginY();
            }

            // The scale ratio is a percentage. With ratio 150, an x of 100 gives 100 * 150 / 100 +
            // 0.01 = 150.01, truncated to 150, plus GameView's X. The + 0.01 stops results like
            // 149.999 from being truncated down.
            GameView gg = GameView.GetInstance();
            x = gg.GetX() + (int)(x * gg.GetScaleRatio() / 100.0f + 0.01f);
            y = gg.GetY() + (int)(y * gg.GetScaleRatio() / 100.0f + 0.01f);
            width = (int)(width * gg.GetScaleRatio() / 100.0f + 0.01f);
            height = (int)(height * gg.GetScaleRatio() / 100.0f + 0.01f);

            // Only screen-pixel values reach the plugin.
            native.WebBoxPlugin.SetViewRect(x, y, width, height);
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// URLを読み込む.
        /// </summary>
        /// <param name="url">URL</param>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        public void LoadUrl(string url) {
            // The URL is passed through unchanged.
            native.WebBoxPlugin.LoadUrl(url);
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// WebBoxをDispose（破棄）する.
        /// </summary>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        public void Dispose() {
            // Disposal goes straight to the plugin.
            native.WebBoxPlugin.Dispose();
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// WebBoxの表示状態を取得する.
        /// </summary>
        /// <returns>表示状態</returns>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        public bool Visible() {
            // Reports the native view's visibility, as returned by the plugin.
            return native.WebBoxPlugin.Visible();
        }

        ///-----------------------------------------------------------------------------
        /// <summary>
        /// WebBoxの表示状態を設定する.
        /// </summary>
        /// <param name="visible">visible</param>
        /// <remarks></remarks>
        ///-----------------------------------------------------------------------------
        public void SetVisible(bool visible) {
            // Shows or hides the native view.
            native.WebBoxPlugin.SetVisible(visible);
        }
    }
}
