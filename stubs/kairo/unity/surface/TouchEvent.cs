// 代役 (stand-in): kairo フレームワークの TouchEvent。タッチコンポーネントに届くイベント。
// type: 0 押下, 1 コンポーネント内で離した, 2 押下中にコンポーネント上にいる, 5 クリック (押して同じ所で離した),
//       6 離した, 7 移動, 8 ドラッグ (dx, dy は前回からの移動量), 9 セル単位のドラッグ (dx, dy はセル位置),
//       10 キャンセル (外で離した), 12 ピンチ (pinch は拡大量), 13 押し続け (一定フレームごと)
namespace kairo.unity.surface
{
	public class TouchEvent
	{
		public const int DOWN = 0;
		public const int UP_IN = 1;
		public const int OVER = 2;
		public const int CLICK = 5;
		public const int UP = 6;
		public const int MOVE = 7;
		public const int DRAG = 8;
		public const int DRAG_CELL = 9;
		public const int CANCEL = 10;
		public const int PINCH = 12;
		public const int REPEAT = 13;

		public int type;
		public TouchComponent component;
		/** サーフェイス上の論理座標 */
		public int x;
		public int y;
		public int dx;
		public int dy;
		public int pinch;

		public TouchEvent(int type, TouchComponent component, int x, int y, int dx, int dy)
		{
			this.type = type;
			this.component = component;
			this.x = x;
			this.y = y;
			this.dx = dx;
			this.dy = dy;
		}
	}
}
