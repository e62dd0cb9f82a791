/*
 * Mutable state of one pooled sprite particle: resource and sprite ids, position and velocity,
 * rotation in degrees with its per-update step, sprite bounds, and the animation frame, which ends
 * the particle on reaching frameMax_.
 */
using ext.util;
using kairo.unity.ui;
using java.util;
namespace game
{
	public class Particle
	{
		public int res_;

		public int seb_;

		public int x_;

		public int y_;

		public int vx_;

		public int vy_;

		public int rotation_;

		public int rotationSpeed_;

		public int width_;

		public int height_;

		public int frame_;

		public int frameMax_;

		public Particle()
		{
		}

		public Particle(int res, int seb, int x, int y, int vx, int vy, int rotation, int rotationSpeed, int width, int height, int frame, int frameMax)
		{
			this.res_ = res;
			this.seb_ = seb;
			this.x_ = x;
			this.y_ = y;
			this.vx_ = vx;
			this.vy_ = vy;
			this.rotation_ = rotation;
			this.rotationSpeed_ = rotationSpeed;
			this.width_ = width;
			this.height_ = height;
			this.frame_ = frame;
			this.frameMax_ = frameMax;
		}
	}
}
