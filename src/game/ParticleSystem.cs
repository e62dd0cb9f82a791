/*
 * Runs a fixed pool of 128 preallocated particles through one shared instance. Active particles
 * are kept packed below numActive_, so creation takes the next free slot and removal swaps the
 * last active one into the gap. Update moves, rotates and animates each particle and drops those
 * whose frame reached frameMax_; Draw culls to the view and draws each remaining one with its
 * rotation.
 */
using ext.util;
using kairo.unity.ui;
using java.util;
using kairo.unity.util;
using main;
using form;
namespace game
{
	public class ParticleSystem
	{
		private const int PARTICLE_MAX = 128;

		private static ParticleSystem instance_;

		private static AppData apdat_;

		private int numActive_;

		private Particle[] particles_;

		private Particle[] visibleParticles_;

		private ParticleSystem()
		{
			Init();
		}

		static ParticleSystem()
		{
			instance_ = new ParticleSystem();
			apdat_ = AppData.GetInstance();
		}

		public static ParticleSystem GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			numActive_ = 0;
			particles_ = new Particle[PARTICLE_MAX];
			for (int i = 0; i < PARTICLE_MAX; i++)
			{
				particles_[i] = new Particle();
				particles_[i].frame_ = -1;
			}
			visibleParticles_ = new Particle[PARTICLE_MAX];
		}

		public void CreateParticle(int res, int sebId, int x, int y, int vx, int vy, int rotation = 0, int rotationSpeed = 0)
		{
			if (numActive_ >= PARTICLE_MAX)
			{
				Log.Info("ParticleSystem.createParticle: over max");
				return;
			}
			// The first free slot is numActive_, so ActivateParticle swaps it with itself and only
			// raises the count.
			int index = numActive_;
			ActivateParticle(index);
			kairo.unity.ui.Seb seb = apdat_.GetResourceManager(res).seb[sebId];
			int[] bounds = seb.GetBoundingRect();
			Particle particle = particles_[index];
			particle.res_ = res;
			particle.seb_ = sebId;
			particle.x_ = x;
			particle.y_ = y;
			particle.vx_ = vx;
			particle.vy_ = vy;
			particle.rotation_ = rotation;
			particle.rotationSpeed_ = rotationSpeed;
			// Width and height come from entries 2 and 3 of the sprite's bounding rect and serve
			// only for view culling.
			particle.width_ = bounds[2];
			particle.height_ = bounds[3];
			particle.frame_ = 0;
			particle.frameMax_ = seb.GetMaxFrame();
		}

		private void ActivateParticle(int index)
		{
			Particle p = particles_[numActive_];
			particles_[numActive_] = particles_[index];
			particles_[index] = p;
			numActive_++;
		}

		private void DeactiveParticle(int index)
		{
			numActive_--;
			Particle p = particles_[numActive_];
			particles_[numActive_] = particles_[index];
			particles_[index] = p;
		}

		public void Update()
		{
			for (int i = 0; i < numActive_; i++)
			{
				Particle particle = particles_[i];
				particle.x_ += particle.vx_;
				particle.y_ += particle.vy_;
				// C# remainder keeps the sign, so a negative speed gives rotations from -359 to 0.
				particle.rotation_ = (particle.rotation_ + particle.rotationSpeed_) % 360;
				particle.frame_++;
			}
			for (int i = 0; i < numActive_; i++)
			{
				Particle particle = particles_[i];
				if (particle.frame_ >= particle.frameMax_)
				{
					// The last active particle moves into slot i, so i is checked again; example:
					// with 5 active, removing index 1 moves slot 4 into slot 1.
					DeactiveParticle(i);
					i--;
				}
			}
		}

		public void Draw(kairo.unity.ui.Graphics g)
		{
			int visibleCount = VisibleCheck();
			kairo.unity.ui.Matrix matrix = new kairo.unity.ui.Matrix();
			for (int i = 0; i < visibleCount; i++)
			{
				Particle p = visibleParticles_[i];
				matrix.SetRotate(p.rotation_, 0f, 0f);
				g.PushMatrix(matrix);
				apdat_.GetResourceManager(p.res_).DrawSeb(g, p.x_, p.y_, p.seb_, p.frame_);
				g.PopMatrix();
			}
		}

		private int VisibleCheck()
		{
			int count = 0;
			for (int i = 0; i < numActive_; i++)
			{
				Particle particle = particles_[i];
				if (count >= PARTICLE_MAX)
				{
					Log.Println("[ParticleSystem.VisibleCheck] visibleCount >= PARTICLE_MAX");
					break;
				}
				// Kept when the particle's box overlaps the view rectangle.
				if (particle.x_ <= GameForm.VIEW_W && particle.x_ + particle.width_ >= 0 && particle.y_ <= GameForm.VIEW_H && particle.y_ + particle.height_ >= 0)
				{
					visibleParticles_[count] = particle;
					count++;
				}
			}
			return count;
		}
	}
}
