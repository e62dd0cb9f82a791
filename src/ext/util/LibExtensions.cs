namespace ext.util {
	/// Lib の CheckLength / InitArray / ConvertHourToTime / Choose を拡張メソッドの形で呼ぶため
	/// (ary.CheckLength(i), hour.ConvertHourToTime(), rate.Choose(a, b))
	public static class LibExtensions {
		public static bool CheckLength<T>(this T[] ary, int index) {
			return Lib.CheckLength(ary, index);
		}

		public static void InitArray<T>(this T[] ary, T value) {
			Lib.InitArray(ary, value);
		}

		public static int ConvertHourToTime(this int hour) {
			return Lib.ConvertHourToTime(hour);
		}

		public static T Choose<T>(this int rate, T hit, T miss) {
			return Lib.Choose(rate, hit, miss);
		}
	}
}
