// 代役 (stand-in): kairo フレームワークの SecureString (メモリ改ざん対策の文字列)。文字を鍵で混ぜて持つ。
namespace kairo.unity.util {

public class SecureString {
	private const char KEY = (char)0x5A3C;
	private char[] value_;

	public SecureString(string value) {
		value_ = (value ?? string.Empty).ToCharArray();
		for (int i = 0; i < value_.Length; i++) {
			value_[i] ^= KEY;
		}
	}

	public string Get() {
		char[] c = (char[])value_.Clone();
		for (int i = 0; i < c.Length; i++) {
			c[i] ^= KEY;
		}
		return new string(c);
	}

	public int Length() {
		return value_.Length;
	}

	public int IndexOf(char c) {
		return Get().IndexOf(c);
	}

	public bool StartsWith(string s) {
		return Get().StartsWith(s, System.StringComparison.Ordinal);
	}

	public bool EndsWith(string s) {
		return Get().EndsWith(s, System.StringComparison.Ordinal);
	}

	public override string ToString() {
		return Get();
	}

	// 文字列とも SecureString とも中身で比べる
	public override bool Equals(object obj) {
		if (obj is SecureString other) {
			return Get() == other.Get();
		}
		return obj is string s && Get() == s;
	}

	public override int GetHashCode() {
		return Get().GetHashCode();
	}

	public static explicit operator string(SecureString s) {
		return ToString(s);
	}

	public static explicit operator SecureString(string s) {
		return ValueOf(s);
	}

	// null なら null
	public static string ToString(SecureString s) {
		return s == null ? null : s.Get();
	}

	public static SecureString ValueOf(string s) {
		return s == null ? null : new SecureString(s);
	}
}

}
