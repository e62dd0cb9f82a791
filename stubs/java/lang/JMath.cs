// 代役 (stand-in): Java 互換層の java.lang.Math。
namespace java.lang {
	public static class JMath {
		public static int Abs(int a) {
			return a < 0 ? -a : a;
		}

		public static long Abs(long a) {
			return a < 0 ? -a : a;
		}

		public static float Abs(float a) {
			return System.Math.Abs(a);
		}

		public static double Sin(double a) {
			return System.Math.Sin(a);
		}

		public static double Sqrt(double a) {
			return System.Math.Sqrt(a);
		}

		public static double ToRadians(double angdeg) {
			return angdeg / 180.0 * System.Math.PI;
		}
	}
}
