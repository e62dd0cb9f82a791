// 代役 (stand-in): Java 互換層の java.lang.String のメソッドを static で呼ぶ形 (StringEx.CharAt(s, i) など)。
using System.Text;

namespace java.lang {
	public static class StringEx {
		public static char CharAt(string s, int index) {
			return s[index];
		}

		// バイト列の文字コードは UTF-8 (JString.New と対)
		public static byte[] GetBytes(string s) {
			return Encoding.UTF8.GetBytes(s);
		}

		public static int Length(string s) {
			return s.Length;
		}

		// Java の substring(beginIndex)
		public static string SubstringJ(string s, int beginIndex) {
			return s.Substring(beginIndex);
		}

		// Java の substring(beginIndex, endIndex): 終わりは長さでなく位置
		public static string SubstringJ(string s, int beginIndex, int endIndex) {
			return s.Substring(beginIndex, endIndex - beginIndex);
		}
	}
}
