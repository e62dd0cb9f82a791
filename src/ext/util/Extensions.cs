/*
 * Provides LINQ-style helpers over java.util.Vector, drawing helpers for seb sprite data held by
 * ResourceManager, and a string drawer that splits off a <...> tag.
 */
using System;
using System.Text.RegularExpressions;

using java.util;

using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace ext.util {
	public static class Extensions {
		/// <summary>
		/// Linear scan; an empty list of values returns false.
		/// </summary>
		public static bool IsAny(this int source, params int[] values) {
			foreach (int value in values) {
				if (value == source) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first element that matches, or null when none does.
		/// </summary>
		public static T Search<T>(this Vector<T> source, Func<T, bool> predicate) where T : class {
			foreach (T element in source) {
				if(predicate(element)) {
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a new Vector in source order and leaves the source unchanged.
		/// </summary>
		public static Vector<T> Where<T>(this Vector<T> source, Func<T, bool> predicate) {
			Vector<T> dst = new Vector<T>();
			foreach (T element in source) {
				if (predicate(element)) {
					dst.Add(element);
				}
			}
			return dst;
		}

		public static Vector<TResult> Select<T, TResult>(this Vector<T> source, Func<T, TResult> selector) {
			Vector<TResult> dst = new Vector<TResult>();
			foreach (T element in source) {
				dst.Add(selector(element));
			}
			return dst;
		}

		public static int Sum(this Vector<int> source) {
			int total = 0;
			foreach (int element in source) {
				total += element;
			}
			return total;
		}

		public static int Sum<T>(this Vector<T> source, Func<T, int> predicate) {
			int total = 0;
			foreach (T element in source) {
				total += predicate(element);
			}
			return total;
		} 

		/// <summary>
		/// Returns the same source instance so calls can be chained.
		/// </summary>
		public static Vector<T> ForEach<T>(this Vector<T> source, Action<T> action) {
			foreach (T element in source) {
				action(element);
			}
			return source;
		}

		/// <summary>
		/// Returns -1 when no element matches.
		/// </summary>
		public static int IndexOf<T>(this Vector<T> source, Func<T, bool> predicate) {
			for (int i = 0; i < source.Size(); i++) {
				if (predicate(source.ElementAt(i))) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// An empty vector gives null; otherwise the index comes from Lib.Random(Size()).
		/// </summary>
		public static T Random<T>(this Vector<T> source) where T : class {
			if (source.IsEmpty()) {
				return null;
			}
			return source.ElementAt(Lib.Random(source.Size()));
		}

		/// <summary>
		/// Iterates the non-generic Vector as Vector&lt;object&gt;, and the foreach converts each
		/// element to T.
		/// </summary>
		public static int Count<T>(this Vector source, Func<T, bool> predicate) {
			int count = 0;
			foreach (T element in (Vector<object>)source) {
				if (predicate(element)) {
					count++;
				}
			}
			return count;
		}

		public static int Count<T>(this Vector<T> source, Func<T, bool> predicate) {
			int count = 0;
			foreach (T element in source) {
				if (predicate(element)) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Appends all of source to v, which is a new Vector unless one is passed in. It then runs
		/// a Fisher–Yates pass over indexes 0..size-1. For size 3: n=2 swaps index 2 with
		/// Lib.Random(3), then n=1 swaps index 1 with Lib.Random(2).
		/// </summary>
		public static Vector<T> Shuffle<T>(this Vector<T> source, Vector<T> v = null) {
			int size = source.Size();
			if (v == null) {
				v = new Vector<T>();
			}
			foreach (T element in source) {
				v.Add(element);
			}
			int n = size;
			while (1 < n) {
				n--;
				int k = Lib.Random(n + 1);
				T a = v.ElementAt(k);
				v.SetElementAt(v.ElementAt(n), k);
				v.SetElementAt(a, n);
			}
			return v;
		}

		/// <summary>
		/// Returns a new Vector; neither input is modified.
		/// </summary>
		public static Vector<T> Concat<T>(this Vector<T> source, Vector<T> dst) {
			Vector<T> ret = new Vector<T>();
			foreach (T element in source) {
				ret.Add(element);
			}
			foreach (T element in dst) {
				ret.Add(element);
			}
			return ret;
		}

		public static Vector ToVector<T>(this System.Collections.Generic.IEnumerable<T> source) {
			Vector v = new Vector();
			foreach (T element in source) {
				((Vector<object>)v).Add(element);
			}
			return v;
		}

		/// <summary>
		/// The frame wraps modulo the frame count, so frame 7 of 5 frames draws frame 2. lineNo -1
		/// draws every sprite row; any other value draws only that row. Every row is drawn from
		/// source.img[img]. Row fields [2..5] give the source rectangle, [6,7] the offset and [8]
		/// the flip flag.
		/// </summary>
		public static void DrawSebImg(this ResourceManager source, Graphics g, int x, int y, int seb, int img, int frame = 0, int lineNo = -1) {
			int maxFrame = source.seb[seb].GetMaxFrame();
			frame = frame % maxFrame;
			int[][] sprites = source.seb[seb].GetSprites(frame);
			int start = lineNo == -1 ? 0 : lineNo;
			int end = lineNo == -1 ? sprites.Length : start + 1;
			for (int i = start; i < end; i++) {
				int[] sprite = sprites[i];
				if (sprite[1] < 0) {
					// imgId が -1 (Seb 構造体では「表示しない」という意味)の場合
					continue;
				}
				// flipMode = 1 で左右に反転.
				if (sprite[8] == 1) {
					// Flip mode is reset after each flipped row so it does not carry over to later
					// draws.
					g.SetFlipMode(1);
				}
				g.DrawImage(source.img[img], x + sprite[6], y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
				// もとに戻す.
				if (sprite[8] == 1) {
					g.SetFlipMode(0);
				}
			}
		}

		public static void DrawSebScale(this ResourceManager source, Graphics g, int x, int y, int seb, int frame, int scale) {
			source.DrawSebScaleLine(g, x, y, seb, frame, -1, scale);
		}
		
		/// <summary>
		/// Unlike DrawSebImg, the image comes from each row's sprite[1], and layer -1 draws all
		/// layers. With width 40 and scale 50, the drawn width is 20, the real scale is 20*100/40 =
		/// 50, and an x offset of 10 becomes 5.
		/// </summary>
		public static void DrawSebScaleLine(this ResourceManager source, Graphics g, int x, int y, int seb, int frame, int layer, int scale) {
			int maxFrame = source.seb[seb].GetMaxFrame();
			frame = frame % maxFrame;
			int[][] sprites = source.seb[seb].GetSprites(frame);
			int layersNum = source.seb[seb].GetLayersNum();
			for (int i = 0; i < layersNum; i++) {
				if (layer != -1 && i != layer) {
					continue;
				}
				int[] sprite = sprites[i];
				if (sprite[1] < 0) {
					// imgId が -1 (Seb 構造体では「表示しない」という意味)の場合
					continue;
				}
				// 縮尺後の画像幅.
				int resizedWidth = sprite[4] * scale / 100;
				// 縮尺後の画像高さ.
				int resizedHeight = sprite[5] * scale / 100;

				int w = resizedWidth;
				int h = resizedHeight;
				if (w == -1) {
					w = sprite[4];
				}
				if (h == -1) {
					h = sprite[5];
				}

				// (imgW / originalImgW) * 100
				int realScalePercentageX = resizedWidth * 100 / sprite[4];
				int realScalePercentageY = resizedHeight * 100 / sprite[5];
				Image img = source.img[sprite[1]];
				// sprite[2], sprite[3], sprite[4], sprite[5] は、合わせて描画する画像の切り出し位置を決定する.
				g.DrawScaledImage(img, x + (sprite[6] * realScalePercentageX / 100), y + (sprite[7] * realScalePercentageY / 100),
					w, h, sprite[2], sprite[3], sprite[4], sprite[5]);
			}
		}

		/// <summary>
		/// If the string has no &lt;...&gt; tag, it is drawn bold as is. Otherwise the width is
		/// measured on the full string, tag included. The first tag, with every copy of its text
		/// removed from the rest, is drawn plainly left of x - width/2 - 1, and the remaining text
		/// is drawn bold from x + width/2 + 1 with anchor 4.
		/// </summary>
		public static void DrawStringBoldStartsWithPictgraph(this Graphics g, string str, int x, int y, int color, int anchor) {
			Match pictgraphMatch = Regex.Match(str, @"<[^>]*>");
			if (!pictgraphMatch.Success) {
				g.DrawStringBold(str, x, y, color, anchor);
				return;
			}
			int width = Lib.StringWidth(g, str);
			// マッチした内容：<*****>
			string pictgraph = pictgraphMatch.Value;
			// <*****> を削除.
			str = str.Replace(pictgraph, string.Empty);
			// スペースは g.DrawString で描画している.
			g.DrawString(pictgraph, x - width / 2 - 1, y); 
			g.DrawStringBold(str, x + width / 2 + 1, y, color, 4);
		}
	}
}
