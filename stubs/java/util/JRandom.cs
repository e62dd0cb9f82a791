// 代役 (stand-in): Java 互換層の java.util.Random (Java と同じ 48 ビット線形合同法。同じ種なら同じ列)。
namespace java.util {
	public class JRandom {
		private const long MULTIPLIER = 0x5DEECE66DL;
		private const long ADDEND = 0xBL;
		private const long MASK = (1L << 48) - 1;

		private long seed_;

		public JRandom(long seed) {
			seed_ = (seed ^ MULTIPLIER) & MASK;
		}

		public int NextInt() {
			lock (this) {
				seed_ = (seed_ * MULTIPLIER + ADDEND) & MASK;
				return (int)(seed_ >> 16);
			}
		}
	}
}
