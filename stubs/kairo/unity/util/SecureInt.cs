// 代役 (stand-in): kairo フレームワークの SecureInt (メモリ改ざん対策の整数)。値を鍵で混ぜて持つ。
namespace kairo.unity.util {

public class SecureInt {
	private static readonly int KEY = unchecked((int)0x5A3C96E1);
	private int value_;

	public SecureInt() : this(0) {
	}

	public SecureInt(int value) {
		value_ = value ^ KEY;
	}

	public SecureInt(SecureInt other) : this(other.Get()) {
	}

	public int Get() {
		return value_ ^ KEY;
	}

	public override string ToString() {
		return Get().ToString();
	}
}

}
