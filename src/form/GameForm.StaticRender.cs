/*
 * Builds and draws the game map as a depth-sorted list: map chips, building info, elevator cars,
 * humans with their gauges, trains, speech bubbles, effects and a reward gauge are all queued
 * through apdat_'s z-sort insert calls. StaticRender clears that list, fills it with map chips,
 * sorts it and draws it. MakeZObjects fills the same list for each map, widening VIEW_W and VIEW_H
 * to the full game size while it runs. AddTouch scales touch rectangles and queues them in
 * touchQueue_, and the platform overlay uses it to register its two direction buttons.
 */
using System;
using data;
using game;
using ext.util;
using main;
using cfg;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.math;
using kairo.unity.form;
using kairo.unity.graphics;
using kairo.unity.surface;
using kairo.common.cfg;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		private void DrawPlatformDirSelection(Graphics g, int offX, int offY)
		{
			if(state_ != STATE_PLATFORM)
			{
				return;
			}

			// Offsets from the platform rect origin. For a rect of height 3 the second entry is
			// (1, -2), the chip at the far end of the rect.
			int [][] area = { new int[] { 1, 0 }, new int[] { 1, -(platformArea_.rect_.height - 1) } };
			int [] dir = { 2, 0 };
			string [] dirStr = { "正面向き", "後ろ向き" };
			Map map = apdat_.maps_[0];

			for(int i = 0; i < area.Length; i++)
			{
				// The direction-2 button is left out when the map reports this as the last
				// platform area.
				if(map.IsLastPlatformArea(platformArea_) && dir[i] == 2)
				{
					continue;
				}

				MapChip mc = map.GetMapChipAt(platformArea_.floor_, platformArea_.rect_.x + area[i][0], platformArea_.rect_.y + area[i][1]);
				if(mc == null)
				{
					continue;
				}
				int x = mc.drawX_ + offX;
				int y = mc.drawY_ + offY;
				apdat_.resGame2_.DrawSeb(g, x, y, 0, 1);

				bool isSelected = false;
				if(i == 0 && platformDir_ == 0 || i == 1 && platformDir_ == 2)
				{
					isSelected = true;
				}
				if(isSelected)
				{
					// Tinted drawing is bracketed by SetRenderMode calls, so the reset further
					// down must run, or later draws stay tinted.
					g.SetRenderMode(0, 128, 128);
				}
				int btnX = x + 30;
				int btnY = y + 15;
				if(platformDir_ == dir[i])
				{
					// Makes the button for the current direction bob. loopCounter_ / 10 % 2 is 0
					// for counts 0 to 9 and 1 for 10 to 19, so it moves one pixel every ten
					// frames.
					btnY += loopCounter_ / 10 % 2;
				}
				apdat_.resGame_.DrawSeb(g, btnX, btnY, 3, 0);
				g.SetColor(0, 0, 0);
				g.DrawString(dirStr[i], btnX, btnY - 27, 34);
				if(isSelected)
				{
					g.SetRenderMode();
				}
				// Packs 26 into the upper 16 bits and the direction into the lower bits. For dir 2
				// that is 1703936 | 2 = 1703938.
				AddTouch(g, 24, x - 7, y - 27, 70, 56, (26 << 16) | dir[i]);
				if(platformDir_ == dir[i])
				{
					Shortcut.AddShortcut(g, Shortcut.Type.Ok, btnX - 56, btnY - 71, 20, true);
				}
			}
		}

		private void DrawDebugInfo(Graphics g)
		{
			// Runs only in debug builds where Config.PTW is off.
			if(!Config.DEBUG || Config.PTW)
			{
				return;
			}
			DrawPinchScaleForDebug(g);
			if(MyConfig.DEBUG_GAME_FORM)
			{
				DrawTouchedPosForDebug(g);
			}

			Map map = apdat_.maps_[0];
			if(MyConfig.DEBUG_GAME_FORM)
			{
				g.PushFont(6);
				foreach(Human human in map.allHumans_)
				{
					int x = (int)human.x_ - camX_;
					int y = (int)human.y_ - human.GetHeight() - camY_;
					// scale_ is a percentage. A position of 200 at scale_ 50 becomes 100.
					x = x * scale_ / 100;
					y = y * scale_ / 100;
					if(IsVisible(human.floor_))
					{
						g.SetColor(AppData.ColorWhite);
					}
				}
				g.PopFont();
			}
		}
		
		private bool StaticRender(Graphics g, Offscreen offscreen)
		{
			// Skips the frame only when all three hold: no redraw was asked for, the offscreen
			// already has content, and the form is not active.
			if(!shouldDraw_ && !offscreen.IsEmpty && !Active())
			{
				return false;
			}

			// A zero in save slot 35 stops rendering, and the method returns false.
			if(apdat_.sysSave_.ints[35] == 0)
			{
				return false;
			}
			
			// Clear, build, sort and draw must run in this order. Without the clear, objects from
			// the previous call would be drawn again.
			apdat_.ClearZSortObjects();
			MakeZMapChips(g, apdat_.map_, false);
			apdat_.Zsort();
			apdat_.DrawZSortObjects(g);
			return true;
		}

		private void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value)
		{
			AddTouch(g, id, x, y, w, h, value, TouchOption.Create());
		}
		private void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			// Applies two percentage scales with integer division at each step. For x=100,
			// scale_=150 and s=200, the steps give 150 and then 300, with fractions truncated.
			int s = (int)view_.GetScaleRatio();
			x = x * scale_ / 100 * s / 100;
			y = y * scale_ / 100 * s / 100;
			w = w * scale_ / 100 * s / 100;
			h = h * scale_ / 100 * s / 100;
			// Queued as a positional object array, so readers of touchQueue_ depend on this
			// element order.
			touchQueue_.Add(new object[] { g, id, x, y, w, h, value, option });
		}

		void DrawElevatorCars(
			Map map,
			int offX,
			int offY
		)
		{
			foreach(Elevator e in map.elevators_)
			{
				// Elevators in state 3 are not drawn.
				if(  3 == e.GetState() )
				{
					continue;
				}
				int fi = e.GetCurrentFloor();
				if(!visibleFloor_[fi])
				{
					continue;
				}
				int x = e.GetXi();
				int y = e.GetYi();
				MapChip mc = map.GetMapChipAt(fi, x, y);
				// Cars whose chip is still under construction are hidden.
				if(mc.IsConstructing())
				{
					continue;
				}
				ChipModel mm = mc.GetModel();
				int frame = mc.GetFrame();
				int drawX = apdat_.GetIsometricX(x, y) + offX;
				// Raises the car by the elevator's current height above its isometric base point.
				int drawY = apdat_.GetIsometricY(x, y) + offY - e.GetHeight();
				apdat_.InsertZSortObject(
					mc.landId_,
					4,
					mc.depth_ + 3,
					mm.seb_,
					frame,
					drawX,
					drawY,
					1
				);
			}
		}

		// 人を表示
		void DrawHumans(
			Map map,
			int offX,
			int offY
		)
		{
			// When isFrontCut_ is set during build, road, replace or destruct modes, no humans are
			// drawn. DrawTrains follows the same rule.
			if(isFrontCut_)
			{
				if(	state_ == STATE_BUILD
				 ||	state_ == STATE_BUILD_ROAD
				 ||	state_ == STATE_REPLACE
				 || state_ == STATE_DESTRUCT )
				{
					return;
				}
			}

			foreach(Human human in map.allHumans_)
			{
				// Checks floor_ against the floor array first, so visibleFloor_ is never indexed
				// out of range.
				if(human.floor_ < 0 || human.floor_ >= map.floor_.Length || !visibleFloor_[human.floor_])
				{
					continue;
				}

				if(human.Check(8))
				{
					continue;
				}

				if(human.Check(32768) && !human.Check(512))
				{
					continue;
				}

				int x = (int)human.x_ + offX;
				int y = (int)human.y_ + offY - human.GetHeight();
				human.drawX_ = x;
				human.drawY_ = y;

				int seb = human.seb_;
				int frame = human.frame_;
				// An overwriteSeb_ of -1 keeps the human's own seb.
				if(human.overwriteSeb_ != -1)
				{
					seb = human.overwriteSeb_;
				}
				
				Seb sb = apdat_.resBody_.seb[seb];
				int[] rect = apdat_.GetBRectSeb(sb, x, y, frame);
				// Culls humans whose bounding rect misses the view rect, before any paint info is
				// updated.
				if(!BririlinMath.CheckHitRect(
					rect[0], rect[1], rect[2], rect[3]
					,VIEW_X, VIEW_Y, VIEW_W, VIEW_H))
				{
					continue;
				}
				
				human.UpdatePaintInfo(offX, offY);
				int alpha = human.alpha_;
				int colo = -1;

				MapChip mc = map.GetMapChip(human.floor_, human.x_, human.y_);
				// When priority is 0 and the chip has flag 65536, the time-zone color is applied
				// as a tint. A human color_ other than -1 overrides this.
				if(apdat_.GetPriority() == 0 && mc != null && mc.Check(65536))
				{
					colo = Lib.AddColor(timeZoneColors_[0], 50, 50, 30);
				}
				
				if(human.color_ != -1)
				{
					colo = human.color_;
				}
				
				int maxLayer = sb.GetLayersNum();
				int lid = human.characterIndex_;
				// Each layer gets depth depth_ + layer + 1, so the layers keep their order in the
				// sort.
				for(int layer = 0; layer < maxLayer;layer++)
				{
					apdat_.InsertZSortObject(
						lid,
						5,
						human.depth_ + layer + 1,
						seb,
						frame,
						x,
						y,
						layer,
						alpha + 1000,
						colo
					);
				}
				
				if(apdat_.GetPriority() == 0 && apdat_.IsTargetCustomer(human.characterIndex_))
				{
					apdat_.InsertZSortObject(
						0,
						9,
						human.depth_,
						33,
						human.GetDestState(),
						x,
						y,
						0
					);
				}
				
				// 満足度ゲージ
				if(!human.satisfactionAddBuffer_.IsEmpty())
				{
					// A satisfied human shows every layer of frame 1. Otherwise a gauge at depth_
					// + 10 and the rate number at depth_ + 12 are shown, raised 3 pixels.
					if(human.satisfied_)
					{
						int len = apdat_.resCom_.seb[50].GetLayersNum();
						for(int i = 0;i < len;i++)
						{
							apdat_.InsertZSortObject(
								0,
								3,
								human.depth_ + 10 + i,
								50,
								1,
								x - 6,  // 中心合わせ
								y - 39,
								i
							);
						}
					}else
					{
						apdat_.InsertZSortGauge(
							0,
							3,
							human.depth_ + 10,
							50,
							x - 6,  // 中心合わせ
							y - 39,
							human.GetSatisfactionRate(),
							false
						);
						apdat_.InsertZSortNum(
							0,
							3,
							human.depth_ + 12,
							99,
							x - 6,  // 中心合わせ
							y - 39 - 3,
							(human.GetSatisfactionRate()).ToString(),
							2
						);
					}
				}

				if(human.Check(512))
				{
					Character c = human.GetCharacter();
					if(c.generation_ == 3)
					{
						apdat_.InsertZSortObject(
							0,
							9,
							human.depth_ + 1,
							67,
							0,
							x,
							y - 37
						);
					}
				}
				
				// Debug-only hpCost label.
				if(Config.DEBUG && apdat_.showHpCost_)
				{
					apdat_.InsertZSortNum(
						0,
						3,
						human.depth_ + 999,
						99,
						x,
						y,
						human.hpCost_.ToString(),
						2
					);
				}
			}
		}

		void DrawTrains(
			int offX,
			int offY
		)
		{
			if(isFrontCut_)
			{
				if(	state_ == STATE_BUILD
				 ||	state_ == STATE_BUILD_ROAD
				 ||	state_ == STATE_REPLACE
				 || state_ == STATE_DESTRUCT )
				{
					return;
				}
			}

			TrainManager.GetInstance().Draw(offX, offY);
		}

		void DrawBuildingChipsInfo(
			Graphics g,
			int px,	//param pixel X
			int py	//param pixel Y
		)
		{
			// Both chip lists are walked, and only chips with a building for which CheckChild is
			// false are used. The depth gets +2 so the info sorts above the chip.
			int chipCount = dynamicMapChips_.Size();
			for(int i = 0;i < chipCount;i++)
			{
				MapChip mc = dynamicMapChips_.ElementAt(i);
				if(mc.building_ == null || mc.CheckChild())
				{
					continue;
				}
				int x = px + mc.drawX_;
				int y = py + mc.drawY_;
				DrawBuildingChipInfo(g, mc, x, y, mc.GetFrame(), mc.depth_ + 2);
			}

			chipCount = staticMapChips_.Size();
			for(int i = 0;i < chipCount;i++)
			{
				MapChip mc = staticMapChips_.ElementAt(i);
				if(mc.building_ == null || mc.CheckChild())
				{
					continue;
				}
				int x = px + mc.drawX_;
				int y = py + mc.drawY_;
				DrawBuildingChipInfo(g, mc, x, y, mc.GetFrame(), mc.depth_ + 2);
			}
		}

		public void MakeZObjects(Graphics g)
		{
			// Null map slots are skipped.
			foreach(Map mp in apdat_.maps_)
			{
				if(mp != null)
				{
					MakeZObjects(g, mp);
				}
			}
		}

		public void MakeZObjects(Graphics g, Map map)
		{
			// The view size is saved here, and the finally block puts it back even if a draw call
			// throws.
			int backup_VIEW_W = VIEW_W;
			int backup_VIEW_H = VIEW_H;
			try
			{
				VIEW_W = GetGameWidth();
				VIEW_H = GetGameHeight();
				// wx and wy turn map draw coordinates into view coordinates for every queued
				// object.
				int wx = VIEW_X - camX_;
				int wy = VIEW_Y - camY_;
				
				MakeZMapChips(g, map, true);
				DrawBuildingChipsInfo(g, wx, wy);
				DrawElevatorCars(map, wx, wy);
				DrawHumans(map, wx, wy);
				DrawTrains(wx, wy);
				FukidashiSystem.GetInstance().Draw(wx, wy);
				EffectManager.GetInstance().Draw(wx, wy);

				apdat_.DrawCollectFukidashi(wx, wy, loopCounter_);

				// The reward gauge shows only while cursorHideWait_ is positive, and it is drawn
				// for the parent chip's building.
				if(selectedMapChip_ != null && cursorHideWait_ > 0)
				{
					MapChip mce = selectedMapChip_.GetParent();
					Building building = mce.building_;
					if(building != null && building.GetRewardValue() <= 0 && building.GetRewardFrame() >= 15 && building.GetRewardType() != 0)
					{
						ChipModel mc = mce.GetModel();
						int x = wx + mce.drawX_;
						// Lifts the gauge 25 pixels plus 16 for each extra height level. With
						// sizeHeight_ 3 that is 57.
						int y = wy + mce.drawY_ - 25 - (mc.sizeHeight_ - 1) * 16;
						DrawRewardGauge(mce, x, y);
					}
				}
			}finally
			{
				VIEW_W = backup_VIEW_W;
				VIEW_H = backup_VIEW_H;
			}
		}
	}

}
