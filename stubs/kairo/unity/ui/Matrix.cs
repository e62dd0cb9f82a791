// 代役 (stand-in): kairo フレームワークの Matrix。2D のアフィン変換 (a c tx / b d ty) を値として持つ。
namespace kairo.unity.ui
{
	public class Matrix
	{
		private float a_ = 1;
		private float b_;
		private float c_;
		private float d_ = 1;
		private float tx_;
		private float ty_;

		/** (px, py) を中心に degrees 度回す */
		public void SetRotate(float degrees, float px, float py)
		{
			double r = degrees * System.Math.PI / 180;
			a_ = (float)System.Math.Cos(r);
			b_ = (float)System.Math.Sin(r);
			c_ = -b_;
			d_ = a_;
			tx_ = px - a_ * px - c_ * py;
			ty_ = py - b_ * px - d_ * py;
		}

		public void PostScale(float sx, float sy, float px, float py)
		{
			a_ *= sx;
			c_ *= sx;
			tx_ = (tx_ - px) * sx + px;
			b_ *= sy;
			d_ *= sy;
			ty_ = (ty_ - py) * sy + py;
		}

		public void PostTranslate(float dx, float dy)
		{
			tx_ += dx;
			ty_ += dy;
		}
	}
}
