// 代役 (stand-in): kairo フレームワークの Font。字形は持たず、固定の字幅 (全角 = 大きさ, 半角 = その半分) で幅を測る。
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Font
	{
		public const int DEFAULT_SIZE = 12;

		private static Stack<bool> localizeStack_ = new Stack<bool>();
		private static bool localize_ = true;

		private int size_ = DEFAULT_SIZE;

		public int GetSize()
		{
			return size_;
		}

		public void SetSize(int size)
		{
			size_ = size;
		}

		public int GetHeight()
		{
			return size_;
		}

		/** 文字列の幅 (複数行なら最も長い行) */
		public int StringWidth(string str)
		{
			return (int)StringWidthF(str);
		}

		public float StringWidthF(string str)
		{
			if (str == null) {
				return 0;
			}
			float max = 0;
			float w = 0;
			foreach (char c in str) {
				if (c == '\n') {
					w = 0;
					continue;
				}
				w += CharWidth(c);
				if (w > max) {
					max = w;
				}
			}
			return max;
		}

		/** 1 文字の幅: ASCII と半角カナは半分 */
		public float CharWidth(char c)
		{
			if (c < 0x80 || (c >= 0xff61 && c <= 0xff9f)) {
				return size_ / 2f;
			}
			return size_;
		}

		/** 言語による置き換え (翻訳フォント) を使うかを積む */
		public static void PushLocalizeSetting(bool localize)
		{
			localizeStack_.Push(localize_);
			localize_ = localize;
		}

		public static void PopLocalizeSetting()
		{
			localize_ = localizeStack_.Pop();
		}
	}
}
