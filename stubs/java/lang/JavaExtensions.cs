// 代役 (stand-in): Java 互換層の java.lang.String のメソッドを string の拡張メソッドとして呼ぶ形 (s.CharAt(i) など)。
namespace java.lang {
	public static class JavaExtensions {
		public static char CharAt(this string s, int index) {
			return StringEx.CharAt(s, index);
		}

		public static string SubstringJ(this string s, int beginIndex) {
			return StringEx.SubstringJ(s, beginIndex);
		}

		public static string SubstringJ(this string s, int beginIndex, int endIndex) {
			return StringEx.SubstringJ(s, beginIndex, endIndex);
		}

		public static bool EqualsIgnoreCase(this string s, string other) {
			return string.Equals(s, other, System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
