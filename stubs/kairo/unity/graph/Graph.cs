// 代役 (stand-in): kairo フレームワークの Graph。アニメーション用の補間。
namespace kairo.unity.graph
{
	public static class Graph
	{
		/**
		 * frame / maxFrame の進みで start から end へ動かした値。
		 * rate (-100〜100): 0 は直線, 正は減速 (100 で 2 次のイーズアウト), 負は加速 (-100 で 2 次のイーズイン)。
		 */
		public static int Easing(int start, int end, int maxFrame, int frame, int rate)
		{
			if (maxFrame <= 0 || frame >= maxFrame) {
				return end;
			}
			if (frame <= 0) {
				return start;
			}
			double t = (double)frame / maxFrame;
			double eased = rate >= 0 ? 1 - (1 - t) * (1 - t) : t * t;
			int a = System.Math.Abs(rate);
			double r = (t * (100 - a) + eased * a) / 100.0;
			return start + (int)((end - start) * r);
		}

		/** 直線の補間 */
		public static int Easing(int start, int end, int maxFrame, int frame)
		{
			return Easing(start, end, maxFrame, frame, 0);
		}

		public static float Easing(float start, float end, float maxFrame, float frame, float rate)
		{
			if (maxFrame <= 0 || frame >= maxFrame) {
				return end;
			}
			if (frame <= 0) {
				return start;
			}
			float t = frame / maxFrame;
			float eased = rate >= 0 ? 1 - (1 - t) * (1 - t) : t * t;
			float a = System.Math.Abs(rate);
			return start + (end - start) * (t * (100 - a) + eased * a) / 100f;
		}
	}
}
