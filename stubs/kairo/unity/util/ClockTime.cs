// 代役 (stand-in): kairo フレームワークの ClockTime (サーバ時刻)。サーバ時刻を手元の時計 (JSystem) との差で持つ。
namespace kairo.unity.util {

public static class ClockTime {
	private static long offset_;	// サーバ時刻 - 手元の時刻 (ミリ秒)

	// サーバの現在時刻 (ミリ秒)。allowance は元の許容差の指定で、ここでは使わない
	public static void SetTime(long time, int allowance) {
		offset_ = time - java.lang.JSystem.CurrentTimeMillis();
	}

	public static long GetTime() {
		return java.lang.JSystem.CurrentTimeMillis() + offset_;
	}
}

}
