/*
 * Describes one platform area on a floor and picks the cells where passengers wait. Columns run
 * leftward from the anchor xi_; for dir_ 0 the waiting row is the area's top row, while dir_ 2
 * uses yi_. GetXi and GetLength locate the stretch of cells whose ground model is 3 or 11, and
 * GetRandomWaitingMapChip picks a cell there, preferring columns with fewer than three queued
 * humans. Setting Route clears the no-route view flag on the platform and its rail line, and
 * TotalFare sums fares of overlapping facilities.
 */
using System;
using ext.util;
using kairo.unity.ui;
using kairo.unity.math;
using java.util;
using java.io;
using kairo.unity.util;
using main;
namespace game
{
	public class Platform : ExpandableArea
	{
		public const int NO_ROUTE = -1;

		public const int WAITING_NUM_MAX = 3;

		public int platformNo_;

		public int dir_;

		private int route_;

		/// <summary>
		/// Indexed by absolute column and sized to the floor's width; not part of the save stream.
		/// </summary>
		private int[] waitingHumanNums_;

		private static Vector<MapChip> mapchips_tmp = new Vector<MapChip>();

		private Map map_;

		public Platform(Map map)
		{
			map_ = map;
			waitingHumanNums_ = new int[0];
		}

		public Platform(Map map, int areaId, int floor, int xi, int yi, int width, int height, int dir) : base(map, areaId, floor, xi, yi, width, height)
		{
			dir_ = dir;
			route_ = -1;
			map_ = map;
			waitingHumanNums_ = Lib.CreateArray<int>(map.GetWidthNum(floor), 0);
		}

		public int GetLength()
		{
			if (dir_ == 0 || dir_ == 2)
			{
				int length = 0;
				// dir_ 2 measures along yi_, dir_ 0 along the area's top row.
				int a = ((dir_ == 2) ? yi_ : (yi_ - height_ + 1));
				for (int xx = 0; xx < width_; xx++)
				{
					MapChip chip = map_.GetMapChipAt(floor_, xi_ - xx, a);
					int modelId = chip.GetModelId(false);
					if (modelId == 3 || modelId == 11)
					{
						length++;
					}
				}
				return length;
			}
			// Other directions report the area height.
			return height_;
		}

		public int GetXi()
		{
			// Scans leftward from the anchor and returns the first column whose ground model is 3
			// or 11, or whose shown model has type 6 or 8.
			for (int xx = 0; xx < width_; xx++)
			{
				int xi = xi_ - xx;
				MapChip chip = map_.GetMapChipAt(floor_, xi, yi_);
				int modelId = chip.GetModelId(false);
				if (modelId == 3 || modelId == 11)
				{
					return xi;
				}
				data.ChipModel model = chip.GetModel();
				if (model.type_ == 6 || model.type_ == 8)
				{
					return xi;
				}
			}
			return xi_;
		}

		public bool IsFull()
		{
			for (int xx = xi_ - width_ + 1; xx <= xi_; xx++)
			{
				if (xx < xi_ - width_ + 1 || xx > xi_)
				{
					continue;
				}
				if (waitingHumanNums_[xx] < WAITING_NUM_MAX)
				{
					return false;
				}
			}
			return true;
		}

		public MapChip GetRandomWaitingMapChip(bool emptyOnly)
		{
			int yi = yi_;
			if (dir_ == 0)
			{
				yi = yi_ - height_ + 1;
			}
			if (emptyOnly)
			{
				mapchips_tmp.RemoveAllElements();
				for (int xx = xi_ - width_ + 1; xx <= xi_; xx++)
				{
					if (xx < xi_ - width_ + 1 || xx > xi_)
					{
						continue;
					}
					if (waitingHumanNums_[xx] >= WAITING_NUM_MAX)
					{
						continue;
					}
					MapChip mapchip = map_.GetMapChipAt(floor_, xx, yi);
					mapchips_tmp.Add(mapchip);
				}
				return mapchips_tmp.Random();
			}
			// Without emptyOnly, any of the width_ columns ending at xi_ may be picked.
			int xi = xi_ - Lib.Random(width_);
			return map_.GetMapChipAt(floor_, xi, yi);
		}

		public MapChip GetRandomWaitingMapChip()
		{
			int xi = GetXi();
			int yi = yi_;
			if (dir_ == 0)
			{
				// For dir_ 0 the walk starts at the leftmost platform column; example: GetXi 10
				// and length 4 start at 7.
				xi = GetXi() - GetLength() + 1;
				yi = yi_ - height_ + 1;
			}
			if (Lib.Hits(5))
			{
				xi = GetXi() - Lib.Random(GetLength());
			}
			else
			{
				// Moves one column past each full queue of three humans until a column with room
				// is found, leftward for dir_ 2, rightward otherwise.
				for (int i = 0; i < GetLength(); i++)
				{
					int waitingHumanNum = 0;
					foreach (Human human in map_.allHumans_)
					{
						if (human.queueFloor_ == floor_ && human.queueXi_ == xi && human.queueYi_ == yi)
						{
							waitingHumanNum++;
							if (waitingHumanNum >= WAITING_NUM_MAX)
							{
								if (dir_ == 2)
								{
									xi--;
								}
								else
								{
									xi++;
								}
								break;
							}
						}
					}
					if (waitingHumanNum < WAITING_NUM_MAX)
					{
						break;
					}
				}
				// Any xi not strictly between GetXi()-GetLength() and GetXi() is replaced with a
				// random platform column; in the example above, 6 or 10 would be replaced.
				if (xi <= GetXi() - GetLength() || xi >= GetXi())
				{
					xi = GetXi() - Lib.Random(GetLength());
				}
			}
			return map_.GetMapChipAt(floor_, xi, yi);
		}

		public void AddWaitingNum(int xi)
		{
		}

		public void SubWaitingNum(int xi)
		{
		}

		public int GetLandId()
		{
			MapChip chip = map_.GetMapChipAt(floor_, GetXi(), yi_);
			if (chip == null)
			{
				return -1;
			}
			return chip.landId_;
		}

		public int Route
		{
			get
			{
				return route_;
			}
			set
			{
				route_ = value;
				// Clears VIEWFLAG_ROUTE_NONE on platform cells of models 3, 11 and 42, then on the
				// rail line's row from its start across the floor width for models 2, 12 and 42.
				map_.ViewFlagOff(floor_, RectLeftUpBase, MapChip.VIEWFLAG_ROUTE_NONE, new int[]
				{
					3,
					11,
					42
				});
				RailLine rail = map_.GetRailLine(this);
				if (rail != null)
				{
					map_.ViewFlagOff(floor_, new Rect(rail.startXi_, rail.startYi_, map_.GetWidthNum(floor_), 1), MapChip.VIEWFLAG_ROUTE_NONE, new int[]
					{
						2,
						12,
						42
					});
				}
			}
		}

		public override int GetAreaType()
		{
			return 0;
		}

		public override int GetDir()
		{
			return dir_;
		}

		public int TotalFare()
		{
			int fare = 0;
			// Facilities are overlap-tested against the area's top-left corner; buildings whose
			// model has flag 67108864 are skipped.
			int xx = xi_ - width_ + 1;
			int yy = yi_ - height_ + 1;
			foreach (Building bld in map_.facilities_)
			{
				MapChip mapchip = bld.mapchips_[0][0];
				if (mapchip.floor_ != floor_)
				{
					continue;
				}
				data.ChipModel bm = bld.model_;
				if (bm.Check(67108864))
				{
					continue;
				}
				int bx = mapchip.xi_;
				int by = mapchip.yi_;
				int bw = bm.sizeWidth_;
				int bh = bm.sizeHeight_;
				if (BririlinMath.CheckHitRect(xx, yy, width_, height_, bx, by, bw, bh))
				{
					fare += bld.GetFare();
				}
			}
			return fare;
		}

		public override void Serialize(OutputStream stream)
		{
			// Platform fields precede the base fields, and Deserialize reads them in the same
			// order.
			StreamUtil.WriteInt(stream, platformNo_);
			StreamUtil.WriteInt(stream, dir_);
			StreamUtil.WriteInt(stream, route_);
			base.Serialize(stream);
		}

		public override void Deserialize(InputStream stream)
		{
			platformNo_ = StreamUtil.ReadInt(stream);
			dir_ = StreamUtil.ReadInt(stream);
			route_ = StreamUtil.ReadInt(stream);
			base.Deserialize(stream);
		}
	}
}
