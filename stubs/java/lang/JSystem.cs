// 代役 (stand-in): Java 互換層の java.lang.System。
// 時刻はここ一か所 (CurrentTimeMillis) でホストの時計から取る。
namespace java.lang {
	public static class JSystem {
		// 仮想時計 (-1 なら使わない)。台本で動かすプレイヤーが使う。時刻はプレイヤーのスレッドの JThread.Sleep で進み、
		// ほかのスレッドの Sleep はその時刻が来るまで待つ
		private static long virtualTime_ = -1;
		internal static int playerThreadId_ = -1;

		// 1970-01-01 UTC からのミリ秒
		public static long CurrentTimeMillis() {
			long v = System.Threading.Interlocked.Read(ref virtualTime_);
			return v >= 0 ? v : System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		// プレイヤー用: 壁時計を待たない仮想時計にする (今の時刻から始まる)
		public static void UseVirtualClock() {
			virtualTime_ = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			playerThreadId_ = System.Environment.CurrentManagedThreadId;
		}

		internal static bool IsVirtualClock() {
			return System.Threading.Interlocked.Read(ref virtualTime_) >= 0;
		}

		internal static void AdvanceVirtualClock(long millis) {
			System.Threading.Interlocked.Add(ref virtualTime_, millis < 1 ? 1 : millis);
		}

		public static void Arraycopy(System.Array src, int srcPos, System.Array dest, int destPos, int length) {
			System.Array.Copy(src, srcPos, dest, destPos, length);
		}

		public static void Gc() {
			System.GC.Collect();
		}
	}
}
