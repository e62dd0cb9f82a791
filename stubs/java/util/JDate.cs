// 代役 (stand-in): Java 互換層の java.util.Date。1970-01-01 UTC からのミリ秒を持つ。
namespace java.util {
	public class JDate {
		internal long time_;

		public JDate(long date) {
			time_ = date;
		}
	}
}
