/*
 * A short-lived visual marking a touch. Init records surface, kind id, position, start time and an
 * optional payload, and stops all motion. Frame moves the position by velocity and the velocity by
 * acceleration over real elapsed time, and reports expiry after eight 50 ms steps. Draw renders a
 * fading, growing copy of the touched thing for one of four kinds (button image, build tab sprite,
 * character or map chip), with alpha dropping and size rising per step. The payload's type depends
 * on the kind id.
 */
namespace surface
{

using System;
using game;
using data;
using form;
using main;
using java.lang;
using java.util;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.surface;

/// <summary>
/// Instances are pooled and reused by TouchEffectManager, so Init has to reset every field.
/// </summary>
public class TouchEffect
{
	///////////////////////////////////////
	///////////////////////////////////////
	public  SurfaceBase surface_;
	/// <summary>
	/// Position in the surface's unscaled coordinates; Draw multiplies it by the surface scale
	/// ratio over 100.
	/// </summary>
	public  float x_;
	public  float y_;
	public  float vx_;
	public  float vy_;
	public  float ax_;
	public  float ay_;
	/// <summary>
	/// time_ is the base for the blink step count; lastFrameTime_ is the base for each Frame's time
	/// step.
	/// </summary>
	public  long  time_;
	/// <summary>
	/// Component key, 0 without a component; the manager removes effects by this key or the id
	/// decoded from it.
	/// </summary>
	public  long  key_;
	public  int   id_;
	/// <summary>
	/// Payload per kind: an object array of image and float params for buttons, a Human for
	/// characters, an int array for map chips; build tabs do not read it.
	/// </summary>
	public  object  arg_;

	///////////////////////////////////////
	///////////////////////////////////////
	internal long   lastFrameTime_;

	///////////////////////////////////////
	///////////////////////////////////////
	public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component)
	{
		Init(surface, id, x, y, component, null);
	}

	public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
	{
		surface_ = surface;
		id_ = id;
		x_ = x;
		y_ = y;
		time_ = lastFrameTime_ = JSystem.CurrentTimeMillis();
		arg_ = arg;

		key_ = 0;
		if (component != null)
		{
			key_ = component.GetKey();
		}

		// Motion starts at rest; a caller can set velocity or acceleration on the returned effect.
		vx_ = vy_ = 0;
		ax_ = ay_ = 0;
	}

	public bool Frame()
	{
		int  BLINK_FRAME = 8; // 8
		// One step per 50 ms. Example: 399 ms gives step 7 and the effect continues; 400 ms gives
		// step 8 and it ends.
		int  blink_num = (int)(JSystem.CurrentTimeMillis() - time_) / 50;
		if (blink_num >= BLINK_FRAME)
		{
			return true;
		}

		float bvx = vx_;
		float bvy = vy_;
		// Seconds since the previous Frame or Init.
		double dt = (JSystem.CurrentTimeMillis() - lastFrameTime_) / 1000.0;
		x_ += (float)(vx_ * dt);
		y_ += (float)(vy_ * dt);
		vx_ += (float)(ax_ * dt);
		vy_ += (float)(ay_ * dt);
		// If acceleration flips the sign of velocity, that component stops at zero instead, so
		// acceleration can slow motion but never reverse or start it. Example: vx 10, ax -100, dt
		// 0.2 makes vx -10, which becomes 0.
		if ((bvx >= 0 && vx_ < 0) || (vx_ >= 0 && bvx < 0))
		{
			vx_ = 0;
		}
		if ((bvy >= 0 && vy_ < 0) || (vy_ >= 0 && bvy < 0))
		{
			vy_ = 0;
		}

		lastFrameTime_ = JSystem.CurrentTimeMillis();
		return false;
	}

	///////////////////////////////////////
	///////////////////////////////////////
	public static  int  ID_BUTTON  = 0;
	public static  int  ID_BUILDTAB = 1;
	public static  int  ID_HUMAN = 2;
	public static  int  ID_MAPCHIP = 3;
	public static  int  ID_TAB = 4;

	///////////////////////////////////////
	///////////////////////////////////////
	public void  Draw(Graphics g)
	{
		// Converts unscaled coordinates to screen pixels.
		float rate = surface_.GetScaleRatio() / 100f;
		int  blink_num = (int)(JSystem.CurrentTimeMillis() - time_) / 50;
		if (id_ == ID_BUTTON)
		{
			object [] temp = (object []) arg_;
			Image image = (Image) temp[0];
			float [] param = (float []) temp[1];

			// Alpha starts at 160 and drops 18 per step. Example: step 3 gives alpha 106 and
			// widens the image by 7.5 times rate, shifted by half to stay centred.
			int a = 160 -  18 * blink_num;
			if (a <= 0)
			{
				return;
			}
			float expandW = 2.5f * blink_num * rate;
			float expandH = 2.5f * blink_num * rate;

			/////////////////////////////////////
			float destX = surface_.GetX() + x_ * rate - expandW / 2;
			float destY = surface_.GetY() + y_ * rate - expandH / 2;
			float destW = param[0] * rate;
			float destH = param[1] * rate;
			// A seventh parameter scales every destination value, position included.
			if (param.Length > 6)
			{
				float tr = param[6];
				expandW *= tr;
				expandH *= tr;
				destX *= tr;
				destY *= tr;
				destW *= tr;
				destH *= tr;
			}

			// Switches to mode 1 with a and 255 - a for the fade and restores mode 0 right after,
			// so later drawing is unaffected.
			g.SetRenderMode(1, a, (255 - a));
			g.DrawScaledImage(image, destX, destY, destW + expandW, destH + expandH,
					(int)(param[2] + 0.5F), (int)(param[3] + 0.5F),
					(int)(param[4] + 0.5F), (int)(param[5] + 0.5F));
			g.SetRenderMode(0, 255, 0);
		}
		else if (id_ == ID_BUILDTAB)
		{
			AppData apdat = AppData.GetInstance();
			// Sprite data: index 1 picks the image, 2 to 5 the source rectangle and 6 and 7 the
			// offset from the touch point.
			int [] param = apdat.resCom_.seb[17].GetSprite(0, 0);

			// Alpha falls from 180 by 20 per step, with 3 unscaled pixels of growth per step.
			int a = 180 -  20 * blink_num;
			if (a <= 0)
			{
				return;
			}
			float expandW = 3 * blink_num * rate;
			float expandH = 3 * blink_num * rate;
			float destX = surface_.GetX() + (x_ + param[6]) * rate - expandW / 2;
			float destY = surface_.GetY() + (y_ + param[7]) * rate - expandH / 2;
			float destW = param[4] * rate;
			float destH = param[5] * rate;

			g.SetRenderMode(1, a, 255 - a);
			g.DrawScaledImage(apdat.resCom_.img[param[1]],
					destX, destY, destW + expandW, destH + expandH,
					param[2], param[3], param[4], param[5]);
			g.SetRenderMode(0, 255, 0);
		}
		else if (id_ == ID_HUMAN)
		{
			AppData apdat = AppData.GetInstance();
			Human human = (Human)arg_;
			// Skipped once the character is hidden or no longer in the first map's list.
			if (!human.Visible() || apdat.maps_[0].allHumans_.IndexOf(human) == -1)
			{
				return;
			}

			int a = 128 -  15 * blink_num;
			if (a <= 0)
			{
				return;
			}
			
			int[] rect  = human.GetBoundingRect();
			if (rect == null)
				return;
			
					
			//表示値に影響が出ないようにバックアップを取る
			Matrix bkup = g.GetMatrix(null);
			bool keep = g.IsLinearFilter();
			// finally restores the filter and matrix even if drawing throws, so the manager's
			// catch leaves the graphics state as it was.
			try
			{
				// Zoom starts at 2 and grows 0.3 per step around the character's point, raised by
				// half of 22.
				float bzoom = 2f;
				bzoom += blink_num * 0.3f;
				float camZoom = apdat.frmGame_.scale_ / 100f;
				
				Matrix matrix = new Matrix();
				float add = 22;
				int seb = human.seb_;
				
				float cx = surface_.GetX() + human.drawX_*rate;
				float cy = surface_.GetY() + (human.drawY_-add/2)*rate;
				
				// Transforms apply in order: surface scale, surface offset, effect zoom about the
				// character, camera zoom about the surface origin, then a vertical shift that
				// keeps the row at GameForm.VIEW_Y fixed under camera zoom.
				matrix.PostScale(rate, rate, 0, 0);
				matrix.PostTranslate(surface_.GetX(), surface_.GetY());
				matrix.PostScale(bzoom, bzoom, cx, cy);
				matrix.PostScale(camZoom, camZoom, surface_.GetX(), surface_.GetY());
				matrix.PostTranslate(0, form.GameForm.VIEW_Y * (1-camZoom) * rate);

				g.SetMatrix(matrix);
				g.SetRenderMode(1, a, (255 - a));
				g.LinearFilter(true);
				int[] param = apdat.resBody_.seb[seb].GetSprite(human.frame_, 0);
				// A nonzero param[8] turns on flip mode for this one draw.
				if(param[8] != 0)
					g.SetFlipMode(1);
				
				g.DrawImage(apdat.resBody_.img[human.GetCharacter().img_], 
					human.drawX_ + param[6], 
					human.drawY_ + param[7],
					param[2], param[3], param[4], param[5]);
				
				if(param[8] != 0)
					g.SetFlipMode(0);				
				
				g.SetRenderMode(0, 255, 0);				
			}
			finally
			{
				g.LinearFilter(keep);
				g.SetMatrix(bkup);
			}
		}
		else if (id_ == ID_MAPCHIP)
		{
			AppData apdat = AppData.GetInstance();
			// Int array of grid x, y, chip model index and floor index, then two more values, the
			// last of which selects the sprite frame.
			int[] temp = (int [])arg_;
			int x = temp[0];
			int y = temp[1];
			int seb = temp[3];
			int i = temp[4];
			int j = temp[5];

			data.ChipModel model  = apdat.chipModels_[temp[2]];
			MapChip mapchip = apdat.maps_[0].floor_[seb].mapchips_[y][x];
			
			int drawScX = apdat.GetIsometricX(x, y) + apdat.frmGame_.GetViewOffsetX();
			int drawScY = apdat.GetIsometricY(x, y) + apdat.frmGame_.GetViewOffsetY();
			
			// Cursor point at the centre of the model's footprint, lifted by chip height. Example:
			// a 2x1 model gives cursorX drawScX + 15 and cursorY drawScY + 8 - height, since -15 /
			// 2 truncates to -7.
			int cursorX = drawScX + 30 + (-(model.sizeWidth_-1) + (model.sizeHeight_-1))*30 / 2;
			int cursorY = drawScY + 15 + (-(model.sizeWidth_-1) - (model.sizeHeight_-1))*15 / 2 -mapchip.GetHeight();
			
			
			// Same fade as the character, with zoom 1 plus 0.05 per step around the cursor point.
			int a = 128 -  15 * blink_num;
			if (a <= 0)
			{
				return;
			}
			
			Matrix bkup = g.GetMatrix(null);
			bool keep = g.IsLinearFilter();
			try
			{
				float bzoom = 1f;
				bzoom += blink_num * 0.05f;
				float camZoom = apdat.frmGame_.scale_ / 100f;
				Matrix matrix = new Matrix();
				
				matrix.PostScale(rate, rate, 0, 0);
				matrix.PostTranslate(surface_.GetX(), surface_.GetY());
				matrix.PostScale(bzoom, bzoom, 
				                 surface_.GetX() + (int)( cursorX * rate), 
				                 surface_.GetY() + (int)( cursorY * rate));
				matrix.PostScale(camZoom, camZoom, surface_.GetX(), surface_.GetY());
				matrix.PostTranslate(0, form.GameForm.VIEW_Y * (1-camZoom) * rate);

				g.SetMatrix(matrix);
				g.SetRenderMode(1, a, (255 - a));
				g.LinearFilter(true);
				
				
				Seb GraphicSeb = apdat.resChip_.seb[model.seb_];
				int gslayerNum = GraphicSeb.GetLayersNum();
				
				// Each layer of the frame is drawn at the chip's point raised by its height;
				// layers with a negative image index are skipped.
				for (int t = 0; t < gslayerNum; ++t)
				{
					int[] param = GraphicSeb.GetSprite(j, t);
					if (param[1] < 0)
						continue;

					apdat.resChip_.DrawSeb(g, drawScX , 
										   drawScY - mapchip.GetHeight(), 
										   model.seb_, j, t);
				}			
				
				g.SetRenderMode(0, 255, 0);	
			}
			finally
			{
				g.LinearFilter(keep);
				g.SetMatrix(bkup);
			}
		}
	}
}

}
