/*
 * Draws a 184×47 bar chart of integer values around a baseline 30 px below the top. Positive
 * values rise above the baseline and negative ones hang below it, each sized against the largest
 * value, which is never taken below 10. Bar growth is animated by frame_, which Update advances
 * once per call. Each bar's start is delayed by its index, so bars rise one after another.
 * ResetFrame restarts the growth, while Flush moves frame_ ahead by an amount that grows with the
 * value count. One index can be marked with SetHighlightValueIndex: it gets a lighter background
 * column, brighter colours and its own, later easing curve.
 */
using System;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.graph;

namespace ext.util {
	public class BarGraph {
		public const int WIDTH = 184;
		public const int HEIGHT = 47;
		private const int ASCENT = 30;
		private const int BAR_WIDTH = 12;
		private const int BAR_SPACE = 3;
		private const int BAR_STEP = 15;
		private const int MAX_UPWARD_BAR_HEIGHT = 27;
		private const int MAX_DOWNWARD_BAR_HEIGHT = 13;
		/// <summary>
		/// The colours are RGB plus a fourth component of 192 passed to Graphics.GetColorOfRGB.
		/// </summary>
		private static readonly int BG_COLOR = Graphics.GetColorOfRGB(164, 199, 187, 192);
		private static readonly int BG_FRAME_COLOR = Graphics.GetColorOfRGB(117, 117, 117, 192);
		private static readonly int BASE_LINE_COLOR = Graphics.GetColorOfRGB(150, 150, 150, 192);
		private static readonly int UPWARD_BAR_COLOR = Graphics.GetColorOfRGB(62, 197, 104, 192);
		private static readonly int DOWNWARD_BAR_COLOR = Graphics.GetColorOfRGB(164, 80, 56, 192);
		private static readonly int HIGHLIGHT_BG_COLOR = Graphics.GetColorOfRGB(209, 237, 239, 192);
		private static readonly int HIGHLIGHT_UPWARD_BAR_COLOR = Graphics.GetColorOfRGB(89, 237, 156, 192);
		private static readonly int HIGHLIGHT_DOWNWARD_BAR_COLOR = Graphics.GetColorOfRGB(231, 6, 6, 192);
		private int[] values_;
		private int maxValue_;
		/// <summary>
		/// Starts at 0, so the first bar is highlighted until SetHighlightValueIndex is called.
		/// </summary>
		private int highlightValueIndex_;
		private int x_;
		private int y_;
		private int frame_;

		public BarGraph() : this(new int[0], 0, 0) {
		}

		public BarGraph(int[] values) : this(values, 0, 0) {
		}

		public BarGraph(int[] values, int x, int y) {
			x_ = x;
			y_ = y;
			frame_ = 0;
			ChangeValues(values);
		}

		/// <summary>
		/// The array is kept, not copied, and Draw reads it directly.
		/// </summary>
		public void ChangeValues(int[] values) {
			values_ = values;
			// MaxValueIn が 0 を返さないように 10 で補正する.
			maxValue_ = main.AppData.ClampMin(Lib.MaxValueIn(values_), 10);
		}
		
		public void SetHighlightValueIndex(int index) {
			highlightValueIndex_ = index;
		}

		public void ResetFrame() {
			frame_ = 0;
		}

		/// <summary>
		/// With three values, frame_ becomes 3 + 6 + 9 + 40 = 58.
		/// </summary>
		public void Flush() {
			frame_ = 0;
			for (int i = 0; i < values_.Length; i++) {
				frame_ += (i + 1) * BAR_SPACE;
			}
			frame_ += 40;
		}

		public void Update() {
			// At Int32.MaxValue - 1 the sum equals Int32.MaxValue and the modulo turns it into 0,
			// so the counter wraps before the int can overflow.
			frame_ = (frame_ + 1) % Int32.MaxValue;
		}
		
		/// <summary>
		/// The value's share of maxValue_ is applied to 27 px for positive values and 13 px for
		/// negative ones; any nonzero value gets at least 1 px. With maxValue_ 200 and value 50: 25
		/// %, giving 27*25/100 = 6. With value -10: 5 % gives 0, clamped up to 1. With maxValue_ 10
		/// and value -50: 500 % gives 65, clamped down to 13.
		/// </summary>
		private int ConvertValueToBarHeight(int value) {
			int percentage = Math.Abs(value) * 100 / maxValue_;
			if (value > 0) {
				return main.AppData.Clamp((MAX_UPWARD_BAR_HEIGHT * percentage / 100), 1, MAX_UPWARD_BAR_HEIGHT);
			}
			else if (value < 0) {
				return main.AppData.Clamp((MAX_DOWNWARD_BAR_HEIGHT * percentage / 100), 1, MAX_DOWNWARD_BAR_HEIGHT);
			}
			else {
				return 0;
			}
		}

		/// <summary>
		/// The easing input for each bar is shifted back by index*3 frames, which staggers the
		/// bars. The highlighted bar is shifted back 20 more frames and uses different easing
		/// arguments.
		/// </summary>
		private int CalculateHeightRatioOf(int index) {
			if (index == highlightValueIndex_) {
				return Graph.Easing(0, 100, 20, (frame_ - (index * BAR_SPACE) - 20), 80);
			}
			else {
				return Graph.Easing(0, 100, 10, (frame_ - (index * BAR_SPACE)), 10);
			}
		}

		private int GetBarAscentOf(int value) {
			if (value > 0) {
				return ASCENT;
			}
			else if (value < 0) {
				// Negative bars start one row lower than positive ones, on the row where the
				// baseline is drawn.
				return ASCENT + 1;
			}
			else {
				return ASCENT;
			}
		}

		private int GetBarColorOf(int value, bool isHighlight) {
			if (value >= 0) {
				if (isHighlight) {
					return HIGHLIGHT_UPWARD_BAR_COLOR;
				}
				return UPWARD_BAR_COLOR;
			}
			else {
				if (isHighlight) {
					return HIGHLIGHT_DOWNWARD_BAR_COLOR;
				}
				return DOWNWARD_BAR_COLOR;
			}
		}

		/// <summary>
		/// Anchor 64 makes DrawBar grow the bar upward from y. Anchor 16 leaves y as the top edge,
		/// so the bar extends downward. Zero counts as upward, with height 0.
		/// </summary>
		private int GetAnchorOf(int value) {
			if (value >= 0) {
				return 64;
			}
			return 16;
		}

		private void DrawBar(Graphics g, int x, int y, int height, int color, int anchor) {
			if (BitUtil.Check(anchor, 64)) {
				y -= height;
			}
			g.SetColor(color);
			g.FillRect(x, y, BAR_WIDTH, height);
		}

		public void Draw(Graphics g) {
			Draw(g, x_, y_);
		}

		public void Draw(Graphics g, int x, int y) {
			// グラフ背景.
			Lib.FillBox(g, x, y, WIDTH, HEIGHT, new[]{ BG_FRAME_COLOR, BG_COLOR});

			// ハイライト.
			int HIGHLIGHT_BG_WIDTH = 16;
			// The 16 px column starts at x+2+index*15, which leaves 2 px on each side of the 12 px
			// bar drawn at x+4+index*15.
			Lib.FillBox(g, x + 4 - BAR_SPACE + 1 + (highlightValueIndex_ * BAR_STEP), y + 1,
				HIGHLIGHT_BG_WIDTH, 45, HIGHLIGHT_BG_COLOR);

			// 直線描画.
			g.SetColor(BASE_LINE_COLOR);
			g.DrawLine(x + 1, y + ASCENT + 1, x + WIDTH - 1, y + ASCENT + 1, 1);

			// バーグラフ.
			for (int i = 0; i < values_.Length; i++) {
				int value = values_[i];
				bool isHighlight = i == highlightValueIndex_;
				// 高さの割合(0 ~ 100).
				int heightRatio = CalculateHeightRatioOf(i);
				int barAscent = GetBarAscentOf(value);
				// バーの高さ.
				int barHeight = (ConvertValueToBarHeight(value) * heightRatio / 100);
				int barColor = GetBarColorOf(value, isHighlight);
				int anchor = GetAnchorOf(value);
				
				// Bar slots sit at x+4, x+19, x+34, and so on; the twelfth slot ends at x+181,
				// inside the 184 px width.
				DrawBar(g, x + 4 + (i * BAR_STEP), y + barAscent, barHeight, barColor, anchor);
			}
		}
	}
}
