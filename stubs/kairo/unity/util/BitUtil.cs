// 代役 (stand-in): kairo フレームワークの BitUtil (フラグ操作と、int を上位・下位 16 ビットに分ける/合わせる)。
namespace kairo.unity.util {

public static class BitUtil {
	public static bool Check(int value, int flag) {
		return (value & flag) != 0;
	}

	public static int On(int value, int flag) {
		return value | flag;
	}

	public static int Off(int value, int flag) {
		return value & ~flag;
	}

	// { 上位 16 ビット, 下位 16 ビット } (どちらも符号付き)
	public static int[] Split(int value) {
		return new int[] { (short)(value >> 16), (short)value };
	}

	public static int Join(short hi, short lo) {
		return (hi << 16) | (lo & 0xffff);
	}
}

}
