// 代役 (stand-in): kairo フレームワークの MotionEvent。端末から届いた生のタッチ (Android と同じ action: 0 押下, 1 離す, 2 移動)。座標はキャンバスのピクセル。
namespace kairo.unity.surface
{
	public class MotionEvent
	{
		public const int ACTION_DOWN = 0;
		public const int ACTION_UP = 1;
		public const int ACTION_MOVE = 2;

		private int action_;
		private int x_;
		private int y_;

		public MotionEvent(int action, int x, int y)
		{
			action_ = action;
			x_ = x;
			y_ = y;
		}

		public int GetAction()
		{
			return action_;
		}

		public int GetX()
		{
			return x_;
		}

		public int GetY()
		{
			return y_;
		}
	}
}
