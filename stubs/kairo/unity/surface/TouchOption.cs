// 代役 (stand-in): kairo フレームワークの TouchOption。タッチコンポーネントの付加情報 (フラグ, 拡張パラメータ, 判定マージン, キー, ドラッグ設定)。
// flag の意味は呼び出し側 (GameView) が決める (16 マーカー, 32 画面外可, 64 作らない, 128 枠, 256 点滅, 512 余白, 2048 押下表示 …)。
namespace kairo.unity.surface
{
	public class TouchOption
	{
		public int flag;
		public int[] args;
		public int[] margin;
		public int[] keys;
		public int[] extendValues;
		public int collisionBits;
		/** セル単位ドラッグの範囲 {x, y, w, h, 横のセル数, 縦のセル数, ...} */
		public int[] dragCell;
		/** 縦ドラッグの 1 セルあたりの高さ */
		public float dragGridH;
		/** 自由ドラッグの方向 (1: 動かせる) */
		internal int dragX_;
		internal int dragY_;

		public static TouchOption Create()
		{
			return new TouchOption();
		}

		public static TouchOption Create(int flag)
		{
			TouchOption opt = new TouchOption();
			opt.flag = flag;
			return opt;
		}

		public static TouchOption Create(int[] args)
		{
			TouchOption opt = new TouchOption();
			opt.args = args;
			return opt;
		}

		/** 自由ドラッグ (dx, dy を通知)。dragX, dragY: その方向へ動かせるなら 1 */
		public static TouchOption Drag(int dragX, int dragY)
		{
			TouchOption opt = new TouchOption();
			opt.dragX_ = dragX;
			opt.dragY_ = dragY;
			return opt;
		}

		/** セル単位ドラッグ: (x, y, w, h) の範囲を横 cellsX 個, 縦 cellsY 個に分けた位置を dx, dy で通知 */
		public static TouchOption Drag(int x, int y, int w, int h, int cellsX, int cellsY = 0)
		{
			TouchOption opt = new TouchOption();
			opt.dragCell = new int[] { x, y, w, h, cellsX, cellsY };
			return opt;
		}

		public TouchOption Flag(int flag)
		{
			this.flag = flag;
			return this;
		}

		/** 判定の拡張 (左, 右, 上, 下: 呼び手は左端の矢印に Margin(30, 10, ..), 右端の矢印に Margin(10, 20, ..) を付ける) */
		public TouchOption Margin(int left, int right, int top, int bottom)
		{
			margin = new int[] { left, right, top, bottom };
			return this;
		}

		public TouchOption Keys(params int[] keys)
		{
			this.keys = keys;
			return this;
		}

		public TouchOption ExtendValues(params int[] values)
		{
			extendValues = values;
			return this;
		}
	}
}
