// 代役 (stand-in): Java 互換層の java.lang.String の static 部分 (new String(...) と String.valueOf)。
// バイト列の文字コードは UTF-8 (データ・通信とも UTF-8 で揃えている)。
using System.Globalization;
using System.Text;

namespace java.lang {
	public static class JString {
		public static string New(byte[] bytes) {
			return Encoding.UTF8.GetString(bytes);
		}

		public static string New(string s) {
			return s;
		}

		public static string ValueOf(long i) {
			return i.ToString(CultureInfo.InvariantCulture);
		}
	}
}
