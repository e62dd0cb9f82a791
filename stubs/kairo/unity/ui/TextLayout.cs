// 代役 (stand-in): kairo フレームワークの TextLayout。固定字幅 (Font) で文字列を箱の幅で折り返し、
// 一文字ずつ現れる表示 (速さ: 100 フレームあたりの文字数) を進める。描いた行は Graphics が記録する。
// "<pic=名前>" は AddPictograph で登録した絵文字 1 文字分として扱う。色の指定 "<co=r,g,b>" 〜 "</co>" は取り除く (色は描かない)。
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class TextLayout
	{
		private static Dictionary<string, object[]> pictographs_ = new Dictionary<string, object[]>();
		private static bool renderRectVisible_;

		private string text_ = "";
		private float width_ = -1;
		private float height_ = -1;
		private int anchor_ = Graphics.LEFT | Graphics.TOP;
		private int color_;
		private int fontSize_ = Font.DEFAULT_SIZE;
		private int lineSpace_;
		private int speed_ = 200;
		private float graphicsScale_ = 100f;
		/** 表示済みの文字数 (100 倍) */
		private int shown_;
		private List<string> lines_ = new List<string>();
		private int length_;

		public TextLayout()
		{
		}

		public TextLayout(bool autoBreak, bool pictograph)
		{
		}

		/** 絵文字を登録する: key は "<pic=key>" の名前 */
		public static void AddPictograph(string key, Seb seb, int frame, int layer, int offsetX, int offsetY, int spacing)
		{
			pictographs_[key] = new object[] { seb, frame, layer, offsetX, offsetY, spacing };
		}

		public static bool GetRenderRectVisible()
		{
			return renderRectVisible_;
		}

		public static void SetRenderRectVisible(bool visible)
		{
			renderRectVisible_ = visible;
		}

		// ---- 設定 ----
		public void SetText(string text)
		{
			text_ = text == null ? "" : text;
			shown_ = 0;
			Layout();
		}

		public string GetText()
		{
			return text_;
		}

		public void SetSize(float width, float height)
		{
			width_ = width;
			height_ = height;
			Layout();
		}

		public void SetAnchor(int anchor)
		{
			anchor_ = anchor;
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetFontSize(int size)
		{
			fontSize_ = size;
			Layout();
		}

		public void SetLineSpace(int space)
		{
			lineSpace_ = space;
		}

		public void SetSpeed(int speed)
		{
			speed_ = speed;
		}

		public int GetSpeed()
		{
			return speed_;
		}

		public void SetGraphicsScale(float scale)
		{
			graphicsScale_ = scale;
		}

		/** 折り返した全体の高さ */
		public int GetHeight()
		{
			return lines_.Count * (fontSize_ + lineSpace_) - (lines_.Count > 0 ? lineSpace_ : 0);
		}

		// ---- 表示の進み ----
		public void Frame()
		{
			if (shown_ < length_ * 100) {
				shown_ += speed_;
			}
		}

		/** 全部表示し終えたか */
		public bool IsEnd()
		{
			return shown_ >= length_ * 100;
		}

		/** すぐ全部表示する */
		public void Flush()
		{
			shown_ = length_ * 100;
		}

		/** 表示を最初からにする */
		public void Reset()
		{
			shown_ = 0;
		}

		// ---- 描画 ----
		public void Draw(Graphics g, float x, float y)
		{
			DrawLines(g, lines_, x, y, width_, height_, color_, fontSize_, lineSpace_, anchor_, shown_ / 100);
		}

		/** scroll ピクセル下から (箱の高さの分だけ) 描く: ページ送り */
		public void Draw(Graphics g, float x, float y, int scroll)
		{
			int lineH = fontSize_ + lineSpace_;
			int first = lineH > 0 ? scroll / lineH : 0;
			int count = height_ >= 0 && lineH > 0 ? System.Math.Max(1, ((int)height_ + lineSpace_) / lineH) : lines_.Count;
			List<string> page = new List<string>();
			int skipped = 0;
			for (int i = 0; i < lines_.Count; i++) {
				if (i < first) {
					skipped += CharCount(lines_[i]);
				} else if (i < first + count) {
					page.Add(lines_[i]);
				}
			}
			DrawLines(g, page, x, y, width_, -1, color_, fontSize_, lineSpace_, anchor_ & ~(Graphics.VCENTER | Graphics.BOTTOM), shown_ / 100 - skipped);
		}

		/** 箱 (w, h) の中に折り返して一度に描く。w が負なら折り返さない */
		public static void Draw(Graphics g, string str, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			int size = g.GetFont().GetSize();
			List<string> lines = Break(str, w, size);
			DrawLines(g, lines, x, y, w, h, color, size, lineSpace, anchor, int.MaxValue);
		}

		/** 点 (x, y) にアンカーを合わせて描く */
		public static void Draw(Graphics g, string str, float x, float y, int color, int anchor)
		{
			Draw(g, str, x, y, -1, -1, color, 0, anchor);
		}

		/** layout ("大きさ, ずれx, ずれy", Graphics.DrawString と同じ) を付けて点に描く */
		public static void Draw(string layout, Graphics g, string str, float x, float y, int color, int anchor)
		{
			int[] l = Graphics.ParseLayout(layout);
			if (l[0] > 0) {
				g.PushFont(l[0]);
			}
			Draw(g, str, x + l[1], y + l[2], color, anchor);
			if (l[0] > 0) {
				g.PopFont();
			}
		}

		private static void DrawLines(Graphics g, List<string> lines, float x, float y, float w, float h, int color, int size, int lineSpace, int anchor, int chars)
		{
			Font font = new Font();
			font.SetSize(size);
			int total = lines.Count * (size + lineSpace) - (lines.Count > 0 ? lineSpace : 0);
			float top = y;
			if (h >= 0) {
				if ((anchor & Graphics.VCENTER) != 0) {
					top = y + (h - total) / 2;
				} else if ((anchor & Graphics.BOTTOM) != 0) {
					top = y + h - total;
				}
			} else if ((anchor & Graphics.VCENTER) != 0) {
				top = y - total / 2;
			} else if ((anchor & Graphics.BOTTOM) != 0) {
				top = y - total;
			}
			int old = g.GetColor();
			g.SetColor(color);
			g.PushFont(size);
			for (int i = 0; i < lines.Count && chars > 0; i++) {
				string line = lines[i];
				if (CharCount(line) > chars) {
					line = Cut(line, chars);
				}
				chars -= CharCount(lines[i]);
				float lw = font.StringWidthF(lines[i]);
				float left = x;
				if (w >= 0) {
					if ((anchor & Graphics.HCENTER) != 0) {
						left = x + (w - lw) / 2;
					} else if ((anchor & Graphics.RIGHT) != 0) {
						left = x + w - lw;
					}
				} else if ((anchor & Graphics.HCENTER) != 0) {
					left = x - lw / 2;
				} else if ((anchor & Graphics.RIGHT) != 0) {
					left = x - lw;
				}
				g.DrawString(line, left, top + i * (size + lineSpace));
			}
			g.PopFont();
			g.SetColor(old);
		}

		private void Layout()
		{
			lines_ = Break(text_, width_, fontSize_);
			length_ = 0;
			foreach (string l in lines_) {
				length_ += CharCount(l);
			}
		}

		/** 改行と箱の幅で行に分ける (絵文字は 1 文字分) */
		private static List<string> Break(string text, float width, int size)
		{
			Font font = new Font();
			font.SetSize(size);
			List<string> lines = new List<string>();
			string plain = System.Text.RegularExpressions.Regex.Replace(text == null ? "" : text, "<co=[^>]*>|</co>", "");
			foreach (string para in plain.Replace("<br>", "\n").Split('\n')) {
				System.Text.StringBuilder line = new System.Text.StringBuilder();
				float w = 0;
				int i = 0;
				while (i < para.Length) {
					string unit = Unit(para, i);
					float uw = unit.Length > 1 ? size : font.CharWidth(unit[0]);
					if (width >= 0 && w + uw > width && line.Length > 0) {
						lines.Add(line.ToString());
						line.Clear();
						w = 0;
					}
					line.Append(unit);
					w += uw;
					i += unit.Length;
				}
				lines.Add(line.ToString());
			}
			return lines;
		}

		/** i から始まる 1 文字 (絵文字のタグはまとめて 1 つ) */
		private static string Unit(string s, int i)
		{
			if (s[i] == '<' && string.CompareOrdinal(s, i, "<pic=", 0, 5) == 0) {
				int end = s.IndexOf('>', i);
				if (end > 0) {
					return s.Substring(i, end - i + 1);
				}
			}
			return s.Substring(i, 1);
		}

		private static int CharCount(string s)
		{
			int n = 0;
			for (int i = 0; i < s.Length; i += Unit(s, i).Length) {
				n++;
			}
			return n;
		}

		private static string Cut(string s, int chars)
		{
			int i = 0;
			while (i < s.Length && chars > 0) {
				i += Unit(s, i).Length;
				chars--;
			}
			return s.Substring(0, i);
		}
	}
}
