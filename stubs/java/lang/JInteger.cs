// 代役 (stand-in): Java 互換層の java.lang.Integer (箱に入れた int と文字列の解析)。
using System.Globalization;

namespace java.lang {
	public class JInteger {
		private int value_;

		public JInteger(int value) {
			value_ = value;
		}

		// (JInteger)n: Java の自動ボックス化にあたる
		public static explicit operator JInteger(int value) {
			return new JInteger(value);
		}

		// Java の Integer と同じく値で等しい (辞書のキーに使われる)。== は参照の比較のまま
		public override bool Equals(object obj) {
			JInteger other = obj as JInteger;
			return other != null && other.value_ == value_;
		}

		public override int GetHashCode() {
			return value_;
		}

		// 数値でない文字列は例外 (Java の NumberFormatException にあたる FormatException)
		public static int ParseInt(string s) {
			return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}
	}
}
