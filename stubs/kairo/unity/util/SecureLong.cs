// 代役 (stand-in): kairo フレームワークの SecureLong (メモリ改ざん対策の整数)。値を鍵で混ぜて持つ。
namespace kairo.unity.util {

public class SecureLong {
	private static readonly long KEY = unchecked((long)0x3C96E15A7D2B48F1);
	private long value_;

	public SecureLong(long value) {
		value_ = value ^ KEY;
	}

	public long Get() {
		return value_ ^ KEY;
	}
}

}
