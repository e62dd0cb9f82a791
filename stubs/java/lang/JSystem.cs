// 代役 (stand-in): Java 互換層の java.lang.System。
// 時刻はここ一か所 (CurrentTimeMillis) でホストの時計から取る。
namespace java.lang {
	public static class JSystem {
		// 1970-01-01 UTC からのミリ秒
		public static long CurrentTimeMillis() {
			return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public static void Arraycopy(System.Array src, int srcPos, System.Array dest, int destPos, int length) {
			System.Array.Copy(src, srcPos, dest, destPos, length);
		}

		public static void Gc() {
			System.GC.Collect();
		}
	}
}
