// 代役 (stand-in): Java 互換層の java.lang.Long (文字列の解析)。
using System.Globalization;

namespace java.lang {
	public static class JLong {
		public static long ParseLong(string s) {
			return long.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}
	}
}
