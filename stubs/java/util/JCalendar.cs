// 代役 (stand-in): Java 互換層の java.util.Calendar (グレゴリオ暦、端末の時間帯)。
// java.util.Calendar と同じく、月は 0 から (1 月 = 0)、曜日は日曜 = 1 ... 土曜 = 7。
namespace java.util {
	public class JCalendar {
		public const int YEAR = 1;
		public const int MONTH = 2;
		public const int DATE = 5;
		public const int DAY_OF_MONTH = 5;
		public const int DAY_OF_WEEK = 7;
		public const int HOUR_OF_DAY = 11;
		public const int MINUTE = 12;
		public const int SECOND = 13;

		private System.DateTime time_;

		private JCalendar(long millis) {
			SetMillis(millis);
		}

		// 現在時刻の暦
		public static JCalendar GetInstance() {
			return new JCalendar(java.lang.JSystem.CurrentTimeMillis());
		}

		public void SetTime(JDate date) {
			SetMillis(date.time_);
		}

		public int Get(int field) {
			switch (field) {
			case YEAR: return time_.Year;
			case MONTH: return time_.Month - 1;
			case DATE: return time_.Day;
			case DAY_OF_WEEK: return (int)time_.DayOfWeek + 1;
			case HOUR_OF_DAY: return time_.Hour;
			case MINUTE: return time_.Minute;
			case SECOND: return time_.Second;
			}
			throw new System.ArgumentException("field " + field);
		}

		private void SetMillis(long millis) {
			time_ = System.DateTimeOffset.FromUnixTimeMilliseconds(millis).ToLocalTime().DateTime;
		}
	}
}
