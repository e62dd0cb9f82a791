/*
 * Holds integer identifiers for individual buttons, numbered 0 through 4.
 */
namespace ext.util {
	public class Button {
		// ミッション一時停止.
		public const int MISSION_SUSPEND = 0;
		// 停車駅売上請求詳細.
		public const int STATION_PROFITS_DETAIL = 1;
		// エリアボタン拡大.
		public const int FLOOR_BUTTON_SCALE = 2;
		public const int VIP = 3;
		// 列車短縮デモ利用ボタン.
		public const int FRONT_CUT = 4;
	}
}
