// 代役 (stand-in): Java 互換層の java.lang.Short (文字列の解析)。
using System.Globalization;

namespace java.lang {
	public static class JShort {
		public static short ParseShort(string s) {
			return short.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}
	}
}
