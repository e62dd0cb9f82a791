// 代役 (stand-in): kairo フレームワークの Graphics。描画はせず (ラスタライズしない)、呼び出し側が読み返す状態
// (原点のスタック, クリップ, 色, フォントのスタック, 拡大率, 描画モード, シャープネス) を保ち、
// そのフレームに描いた文字列を位置 (キャンバスのピクセル座標, 左上) とともに記録する。
// 文字を表す画像 (Image.GetText, 数字の画像など) も文字列として記録し、同じ行に隣り合って描いたものは 1 つの文字列にまとめる。
using System.Collections.Generic;
using System.Linq;
using kairo.unity.graphics;

namespace kairo.unity.ui
{
	public class Graphics
	{
		// アンカー (横: 1 左, 2 中央, 4 右 / 縦: 16 上, 32 中央, 64 下)
		public const int LEFT = 1;
		public const int HCENTER = 2;
		public const int RIGHT = 4;
		public const int TOP = 16;
		public const int VCENTER = 32;
		public const int BOTTOM = 64;

		// キーのビット (Canvas.CheckKeyXxx に渡す)
		public const int KEY_LEFT = 1 << 16;
		public const int KEY_UP = 1 << 17;
		public const int KEY_RIGHT = 1 << 18;
		public const int KEY_DOWN = 1 << 19;
		public const int KEY_FIRE = 1 << 20;

		// 描画モード
		public const int RENDERMODE_TRANS = 1;
		public const int RENDER_MODE_ALHA = 1;
		public const int TRANS_ALPHA = 1;

		/** 描いた文字列 (プレイヤー用) */
		public struct DrawnString
		{
			public string text;
			public int x;
			public int y;
			/** 文字画像の列なら各文字 (x, 文字) を x の順に、と右端 (普通の文字列は null) */
			internal List<(int x, string text)> glyphs;
			internal int right;
		}

		private static List<DrawnString> drawn_ = new List<DrawnString>();
		private static bool autoTextLayout_;

		/** 描いた文字列を記録するか (オフスクリーン用の Graphics は記録しない) */
		private bool recording_ = true;

		private int originX_;
		private int originY_;
		private Stack<int[]> originStack_ = new Stack<int[]>();
		private int[] clip_;
		private Stack<int[]> clipStack_ = new Stack<int[]>();
		private bool clipEnable_ = true;
		private int color_;
		private Font font_ = new Font();
		private Stack<Font> fontStack_ = new Stack<Font>();
		private float scale_ = 100f;
		private int[] renderRect_ = new int[4];
		private int[] renderMode_ = new int[] { 0, 255, 0 };
		private Stack<int[]> renderModeStack_ = new Stack<int[]>();
		private Stack<int[]> blendStack_ = new Stack<int[]>();
		private int flipMode_;
		private bool linearFilter_;
		private bool sharpness_;
		private int[] sharpnessParams_ = new int[3];
		private Matrix matrix_;
		private Stack<Matrix> matrixStack_ = new Stack<Matrix>();
		private MeshManager meshManager_ = new MeshManager();

		// ---- プレイヤー用 ----
		/** このフレームに描いた文字列 */
		public static List<DrawnString> GetDrawnStrings()
		{
			return drawn_;
		}

		/** フレームの始まり: 記録を消す */
		public static void ClearDrawnStrings()
		{
			drawn_.Clear();
		}

		/** 描き始めの状態に戻す (フレームとサーフェイスごと) */
		internal void ResetState()
		{
			originX_ = 0;
			originY_ = 0;
			originStack_.Clear();
			clip_ = null;
			clipStack_.Clear();
			scale_ = 100f;
			renderRect_ = new int[4];
			SetRenderMode();
			renderModeStack_.Clear();
			flipMode_ = 0;
		}

		internal void SetRecording(bool recording)
		{
			recording_ = recording;
		}

		/** 手放す (状態を初めに戻す) */
		public void Dispose(bool all)
		{
			originStack_.Clear();
			clipStack_.Clear();
			fontStack_.Clear();
		}

		// ---- 色 ----
		public static int GetColorOfRGB(int r, int g, int b)
		{
			return GetColorOfRGB(r, g, b, 255);
		}

		public static int GetColorOfRGB(int r, int g, int b, int a)
		{
			return (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
		}

		public int GetColor()
		{
			return color_;
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}

		public void SetColor(int r, int g, int b, int a)
		{
			color_ = GetColorOfRGB(r, g, b, a);
		}

		// ---- 原点 ----
		public int GetOriginX()
		{
			return originX_;
		}

		public int GetOriginY()
		{
			return originY_;
		}

		public void SetOrigin(int x, int y)
		{
			originX_ = x;
			originY_ = y;
		}

		/** 原点を積んで移す。relative なら今の原点からの相対 */
		public void PushOrigin(int x, int y, bool relative)
		{
			originStack_.Push(new int[] { originX_, originY_ });
			if (relative) {
				originX_ += x;
				originY_ += y;
			} else {
				originX_ = x;
				originY_ = y;
			}
		}

		public void PushOrigin(int x, int y)
		{
			PushOrigin(x, y, true);
		}

		public void PopOrigin()
		{
			int[] o = originStack_.Pop();
			originX_ = o[0];
			originY_ = o[1];
		}

		/** 描画のずらし (原点と同じ) */
		public void SetOffsetPos(int x, int y)
		{
			SetOrigin(x, y);
		}

		// ---- クリップ (原点を足した座標で持つ) ----
		public void SetClip(float x, float y, float w, float h)
		{
			clip_ = new int[] { originX_ + (int)x, originY_ + (int)y, (int)w, (int)h };
		}

		/** 今のクリップと重なる部分に絞る */
		public void ClipRect(float x, float y, float w, float h, bool intersect = true)
		{
			int[] r = new int[] { originX_ + (int)x, originY_ + (int)y, (int)w, (int)h };
			if (intersect && clip_ != null) {
				int l = System.Math.Max(r[0], clip_[0]);
				int t = System.Math.Max(r[1], clip_[1]);
				int rr = System.Math.Min(r[0] + r[2], clip_[0] + clip_[2]);
				int b = System.Math.Min(r[1] + r[3], clip_[1] + clip_[3]);
				r = new int[] { l, t, System.Math.Max(0, rr - l), System.Math.Max(0, b - t) };
			}
			clip_ = r;
		}

		public void PushClip(int x, int y, int w, int h)
		{
			clipStack_.Push(clip_);
			ClipRect(x, y, w, h, true);
		}

		public void PopClip()
		{
			clip_ = clipStack_.Count > 0 ? clipStack_.Pop() : null;
		}

		public void ClearClip()
		{
			clip_ = null;
		}

		/** クリップ {x, y, w, h}。無ければ null */
		public int[] GetClip()
		{
			return clip_;
		}

		public void SetClipEnable(bool enable)
		{
			clipEnable_ = enable;
		}

		// ---- フォント ----
		public Font GetFont()
		{
			return font_;
		}

		public Font GetFont(object unused)
		{
			return font_;
		}

		public void SetFont(Font font)
		{
			font_ = font;
		}

		public void PushFont(int size)
		{
			fontStack_.Push(font_);
			font_ = new Font();
			font_.SetSize(size);
		}

		public void PushFont(Font font)
		{
			fontStack_.Push(font_);
			font_ = font;
		}

		public void PopFont()
		{
			if (fontStack_.Count > 0) {
				font_ = fontStack_.Pop();
			}
		}

		// ---- 拡大率と描画領域 ----
		public float GetScale()
		{
			return scale_;
		}

		public void Scale(float scale)
		{
			scale_ = scale;
		}

		public void SetRenderRect(int x, int y, int w, int h)
		{
			renderRect_ = new int[] { x, y, w, h };
		}

		public int[] GetRenderRect()
		{
			return renderRect_;
		}

		public void ClearRenderRect()
		{
			renderRect_ = new int[4];
		}

		// ---- 描画モード ----
		public void SetRenderMode()
		{
			renderMode_ = new int[] { 0, 255, 0 };
		}

		public void SetRenderMode(int mode, int src)
		{
			renderMode_ = new int[] { mode, src, 255 - src };
		}

		public void SetRenderMode(int mode, int src, int dst)
		{
			renderMode_ = new int[] { mode, src, dst };
		}

		public void PushRenderMode(int mode, int src, int dst)
		{
			renderModeStack_.Push(renderMode_);
			SetRenderMode(mode, src, dst);
		}

		public void PopRenderMode()
		{
			renderMode_ = renderModeStack_.Pop();
		}

		public void PushBlendMode(int mode, int alpha)
		{
			blendStack_.Push(new int[] { mode, alpha });
		}

		public void PopBlendMode()
		{
			blendStack_.Pop();
		}

		public void SetFlipMode()
		{
			flipMode_ = 0;
		}

		public void SetFlipMode(int mode)
		{
			flipMode_ = mode;
		}

		public void LinearFilter(bool enable)
		{
			linearFilter_ = enable;
		}

		public bool IsLinearFilter()
		{
			return linearFilter_;
		}

		public void SetSharpnessEnable(bool enable)
		{
			sharpness_ = enable;
		}

		public void SetSharpnessEnable(bool enable, int a, int b, int c)
		{
			sharpness_ = enable;
			sharpnessParams_ = new int[] { a, b, c };
		}

		public static void SetAutoTextLayout(bool auto)
		{
			autoTextLayout_ = auto;
		}

		// ---- 行列 ----
		public Matrix GetMatrix(Matrix dst)
		{
			return matrix_;
		}

		public void SetMatrix(Matrix matrix)
		{
			matrix_ = matrix;
		}

		public void PushMatrix(Matrix matrix)
		{
			matrixStack_.Push(matrix_);
			matrix_ = matrix;
		}

		public void PopMatrix()
		{
			matrix_ = matrixStack_.Pop();
		}

		public MeshManager GetMeshManager()
		{
			return meshManager_;
		}

		// ---- GL 描画 (何もしない) ----
		public void BeginGLRender(bool clear)
		{
		}

		public void EndGLRender(bool flush)
		{
		}

		public void GLClear(bool color, bool depth, bool stencil, int clearColor)
		{
		}

		// ---- 図形と画像 (ラスタライズしない) ----
		public void DrawLine(float x1, float y1, float x2, float y2)
		{
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width)
		{
		}

		public void DrawRect(float x, float y, float w, float h)
		{
		}

		public void DrawRect2(float x, float y, float w, float h)
		{
		}

		public void FillRect(float x, float y, float w, float h)
		{
		}

		public void DrawImage(Image img, float x, float y)
		{
			RecordGlyph(img, x, y, img.GetWidth(), img.GetHeight());
		}

		public void DrawImage(Image img, float x, float y, int u, int v, int w, int h)
		{
			RecordGlyph(img, x, y, w, h);
		}

		public void DrawScaledImage(Image img, float x, float y, float w, float h, int u, int v, int sw, int sh)
		{
			RecordGlyph(img, x, y, w, h);
		}

		/** 文字画像なら、同じ行 (y の差が高さの半分まで) で左右 1 ピクセル以内に隣り合う文字画像の列へ x の順に加える (無ければ新しい列) */
		private void RecordGlyph(Image img, float x, float y, float w, float h)
		{
			if (img == null || img.GetText() == null || !recording_) {
				return;
			}
			int gx = renderRect_[0] + (int)((originX_ + x) * scale_ / 100f);
			int gy = renderRect_[1] + (int)((originY_ + y) * scale_ / 100f);
			int gr = gx + (int)(w * scale_ / 100f);
			int hh = (int)(h * scale_ / 200f);
			int i = drawn_.FindLastIndex(d => d.glyphs != null && System.Math.Abs(d.y - gy) <= hh && gx <= d.right + 1 && gr >= d.x - 1);
			DrawnString s = i >= 0 ? drawn_[i] : new DrawnString { x = gx, y = gy, right = gr, glyphs = new List<(int x, string text)>() };
			s.glyphs.Insert(s.glyphs.FindLastIndex(c => c.x <= gx) + 1, (gx, img.GetText()));
			s.x = System.Math.Min(s.x, gx);
			s.right = System.Math.Max(s.right, gr);
			s.text = string.Concat(s.glyphs.Select(c => c.text));
			if (i >= 0) {
				drawn_[i] = s;
			} else {
				drawn_.Add(s);
			}
		}

		// ---- 文字列 (記録する) ----
		/** アンカーに従った左上の位置 */
		public static int[] GetAnchorPosition(int x, int y, int width, int height, int anchor)
		{
			if ((anchor & HCENTER) != 0) {
				x -= width / 2;
			} else if ((anchor & RIGHT) != 0) {
				x -= width;
			}
			if ((anchor & VCENTER) != 0) {
				y -= height / 2;
			} else if ((anchor & BOTTOM) != 0) {
				y -= height;
			}
			return new int[] { x, y };
		}

		public void DrawString(string str, float x, float y)
		{
			DrawString(str, x, y, LEFT | TOP);
		}

		public void DrawString(string str, float x, float y, int anchor)
		{
			Record(str, x, y, anchor);
		}

		public void DrawString(long value, float x, float y)
		{
			DrawString(value.ToString(), x, y);
		}

		public void DrawString(long value, float x, float y, int anchor)
		{
			DrawString(value.ToString(), x, y, anchor);
		}

		/** layout ("大きさ, ずれx, ずれy"。空の欄は変えない) を付けて描く */
		public void DrawString(string layout, string str, float x, float y)
		{
			DrawString(layout, str, x, y, LEFT | TOP);
		}

		public void DrawString(string layout, string str, float x, float y, int anchor)
		{
			int[] l = ParseLayout(layout);
			if (l[0] > 0) {
				PushFont(l[0]);
			}
			DrawString(str, x + l[1], y + l[2], anchor);
			if (l[0] > 0) {
				PopFont();
			}
		}

		/** 複数行の文字列を 1 つのアンカーで描く */
		public void DrawString2(string str, float x, float y, int anchor)
		{
			DrawString(str, x, y, anchor);
		}

		public void DrawString2(string layout, string str, float x, float y, int anchor)
		{
			DrawString(layout, str, x, y, anchor);
		}

		public void DrawStringBold(string layout, string str, float x, float y, int borderColor)
		{
			DrawString(layout, str, x, y);
		}

		public void DrawStringBold(string layout, string str, float x, float y, int borderColor, int anchor)
		{
			DrawString(layout, str, x, y, anchor);
		}

		/** "大きさ, ずれx, ずれy" → {大きさ (無ければ 0), x, y} */
		internal static int[] ParseLayout(string layout)
		{
			int[] r = new int[3];
			if (string.IsNullOrEmpty(layout)) {
				return r;
			}
			string[] f = layout.Split(',');
			for (int i = 0; i < f.Length && i < 3; i++) {
				int v;
				if (int.TryParse(f[i].Trim(), out v)) {
					r[i] = v;
				}
			}
			return r;
		}

		/** 縁取り文字 (文字は今の色, 縁は borderColor) */
		public void DrawStringBold(string str, float x, float y, int borderColor)
		{
			DrawString(str, x, y);
		}

		public void DrawStringBold(string str, float x, float y, int borderColor, int anchor)
		{
			DrawString(str, x, y, anchor);
		}

		/** 矩形 (x, y, w, h) の中に置く文字列 */
		public void DrawText(string str, float x, float y, int w, int h)
		{
			int[] p = GetAnchorPosition((int)x + w / 2, (int)y + h / 2, font_.StringWidth(str), font_.GetHeight(), HCENTER | VCENTER);
			Record(str, p[0], p[1], LEFT | TOP);
		}

		private void Record(string str, float x, float y, int anchor)
		{
			if (str == null || !recording_) {
				return;
			}
			string[] lines = str.Split('\n');
			int[] p = GetAnchorPosition((int)x, (int)y, font_.StringWidth(str), font_.GetHeight() * lines.Length, anchor);
			DrawnString d = new DrawnString();
			d.text = str;
			d.x = renderRect_[0] + (int)((originX_ + p[0]) * scale_ / 100f);
			d.y = renderRect_[1] + (int)((originY_ + p[1]) * scale_ / 100f);
			drawn_.Add(d);
		}
	}
}
