/*
 * Describes a stair, mini stair or elevator placed by a building, identified by that building's
 * floor, grid position and chip model. The constructor takes the four chips at the down and up
 * start and end and derives a direction from 0 to 3. GetEscalatorChip and GetEscalatorPos pick the
 * chip and screen point for a given up/down and start/end case, and GetEscalatorOffset reads visit
 * points from the model. Serialize writes the chips as floor/x/y triples, and Deserialize resolves
 * them back through the current map.
 */
using data;
using kairo.unity.util;
using main;
using java.io;
using ext.util;

namespace game {
	public class Stair {
		public const int TYPE_STAIR      = 0;
		public const int TYPE_MINI_STAIR = 1;
		public const int TYPE_ELEVATOR = 2;

		public int type_;
		public int floor_;
		public int xi_;
		public int yi_;
		public int dir_;
		public int modelId_;
		/// <summary>
		/// downStairStartChip_ is needed in every case: the constructor reads its building, and
		/// Serialize dereferences all four chips.
		/// </summary>
		public MapChip downStairStartChip_;
		public MapChip downStairEndChip_;
		public MapChip upStairStartChip_;
		public MapChip upStairEndChip_;
		public bool added_;

		public Stair() {
		}

		public Stair(int type, Building building, MapChip downStairStartChip, MapChip downStairEndChip, MapChip upStairStartChip, MapChip upStairEndChip) {
			type_ = type;
			floor_ = building.mapchip_.floor_;
			xi_ = building.mapchip_.xi_;
			yi_ = building.mapchip_.yi_;
			modelId_ = building.model_.id_;
			downStairStartChip_ = downStairStartChip;
			downStairEndChip_ = downStairEndChip;
			upStairStartChip_ = upStairStartChip;
			upStairEndChip_ = upStairEndChip;
			added_ = false;
			// Ordinary stairs take their direction from the start chip's building frame divided by
			// 2; for example, frame 5 gives dir 2. Mini stairs and elevators use the fixed
			// directions 1 and 3, but the start chip's building is still read, so it must be set.
			dir_ = downStairStartChip.building_.frame_ / 2;
			if (type == TYPE_MINI_STAIR) {
				dir_ = 1;
			} else if (type == TYPE_ELEVATOR) {
				dir_ = 3;
			}
		}

		/// <summary>
		/// The four offset tables are indexed by dir_ from 0 to 3. The up-stair front steps are the
		/// down-stair ones negated.
		/// </summary>
		public static readonly int[][] OFFSET_DOWN_STAIR_FRONT = {
			new[] {0, -1}, new[] {1, 0}, new[] {0, 1}, new[] {-1, 0}
		};
		public static readonly int[][] OFFSET_UP_STAIR_FRONT = {
		    new[] {0, 1}, new[] {-1, 0}, new[] {0, -1}, new[] {1, 0}
		};

		public static readonly int[][] OFFSET_DOWN_STAIR_END = {
		    new[] {-22, 4}, new[] {-8, -11}, new[] {22, -4}, new[] {8, 11}
		};
		public static readonly int[][] OFFSET_UP_STAIR_END = {
		    new[] {15, 4}, new[] {7, 11}, new[] {-22, 4}, new[] {-7, -11}
		};

		public ChipModel GetModel() {
			return AppData.GetInstance().chipModels_[modelId_];
		}

		/// <summary>
		/// upDown 0 or 1 gives level 0, and 2 or 3 gives level 1. The index picks one of two visit
		/// points per direction, and the level flips which one. Example: dir 1, upDown 2, startEnd
		/// 0 give level 1 and index 2 + 1 = 3; with upDown 0 the index is 2.
		/// </summary>
		public static int[] GetEscalatorOffset(int dir, int upDown, int startEnd, ChipModel model) {
			int level = upDown / 2;
			int index = dir * 2 + (level + startEnd) % 2;
			return model.GetVisitPoint(level, index);
		}

		public MapChip GetEscalatorChip(int upDown, int startEnd) {
			// The end chip is used for (upDown 0, startEnd 1) and (upDown 2, startEnd 0); every
			// other combination uses the start chip.
			int useEnd = upDown == 0 && startEnd == 1 ? 1 : (upDown == 2 && startEnd == 0 ? 1 : 0);
			if (useEnd != 0) {
				Building endBuilding = downStairEndChip_.building_;
				// The stored chip itself is returned in two cases: when it has no building, or
				// when Lib.CheckLength rejects the wanted cell of the building's chip grid.
				if (endBuilding == null) {
					return downStairEndChip_;
				}
				// Directions 0 and 2 take the building cell at [0][1]; directions 1 and 3 take the
				// cell at [1][0].
				if (dir_ == 0 || dir_ == 2) {
					if (Lib.CheckLength(endBuilding.mapchips_, 0, 1)) {
						return endBuilding.mapchips_[0][1];
					}
					return downStairEndChip_;
				} else {
					if (Lib.CheckLength(endBuilding.mapchips_, 1, 0)) {
						return endBuilding.mapchips_[1][0];
					}
					return downStairEndChip_;
				}
			} else {
				Building startBuilding = downStairStartChip_.building_;
				if (startBuilding == null) {
					return downStairStartChip_;
				}
				// The start side looks at cell [1][1] of the start building.
				if (Lib.CheckLength(startBuilding.mapchips_, 1, 1)) {
					return startBuilding.mapchips_[1][1];
				}
				return downStairStartChip_;
			}
		}

		public int[] GetEscalatorPos(int upDown, int startEnd) {
			MapChip chip = GetEscalatorChip(upDown, startEnd);
			// The returned point is the chip centre shifted by -30 in x and -15 in y.
			int[] pos = AppData.GetInstance().GetCellCenter(chip.xi_, chip.yi_);
			pos[0] -= 30;
			pos[1] -= 15;
			return pos;
		}

		/// <summary>
		/// Writes 18 ints: first the six own fields, then floor, x and y of the four chips in the
		/// order downStart, downEnd, upStart, upEnd. Deserialize must read them in the same order.
		/// </summary>
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, type_);
			StreamUtil.WriteInt(stream, floor_);
			StreamUtil.WriteInt(stream, xi_);
			StreamUtil.WriteInt(stream, yi_);
			StreamUtil.WriteInt(stream, dir_);
			StreamUtil.WriteInt(stream, modelId_);
			StreamUtil.WriteInt(stream, downStairStartChip_.floor_);
			StreamUtil.WriteInt(stream, downStairStartChip_.xi_);
			StreamUtil.WriteInt(stream, downStairStartChip_.yi_);
			StreamUtil.WriteInt(stream, downStairEndChip_.floor_);
			StreamUtil.WriteInt(stream, downStairEndChip_.xi_);
			StreamUtil.WriteInt(stream, downStairEndChip_.yi_);
			StreamUtil.WriteInt(stream, upStairStartChip_.floor_);
			StreamUtil.WriteInt(stream, upStairStartChip_.xi_);
			StreamUtil.WriteInt(stream, upStairStartChip_.yi_);
			StreamUtil.WriteInt(stream, upStairEndChip_.floor_);
			StreamUtil.WriteInt(stream, upStairEndChip_.xi_);
			StreamUtil.WriteInt(stream, upStairEndChip_.yi_);
		}

		/// <summary>
		/// Chips are looked up in AppData's map_, so that map must already hold these cells when a
		/// stair is loaded. dir_ is read back as stored, not recomputed.
		/// </summary>
		public void Deserialize(InputStream stream) {
			AppData ap = AppData.GetInstance();
			Map map = ap.map_;
			type_ = StreamUtil.ReadInt(stream);
			floor_ = StreamUtil.ReadInt(stream);
			xi_ = StreamUtil.ReadInt(stream);
			yi_ = StreamUtil.ReadInt(stream);
			dir_ = StreamUtil.ReadInt(stream);
			modelId_ = StreamUtil.ReadInt(stream);
			{
				int floor = StreamUtil.ReadInt(stream);
				int xi = StreamUtil.ReadInt(stream);
				int yi = StreamUtil.ReadInt(stream);
				downStairStartChip_ = map.GetMapChipAt(floor, xi, yi);
			}
			{
				int floor = StreamUtil.ReadInt(stream);
				int xi = StreamUtil.ReadInt(stream);
				int yi = StreamUtil.ReadInt(stream);
				downStairEndChip_ = map.GetMapChipAt(floor, xi, yi);
			}
			{
				int floor = StreamUtil.ReadInt(stream);
				int xi = StreamUtil.ReadInt(stream);
				int yi = StreamUtil.ReadInt(stream);
				upStairStartChip_ = map.GetMapChipAt(floor, xi, yi);
			}
			{
				int floor = StreamUtil.ReadInt(stream);
				int xi = StreamUtil.ReadInt(stream);
				int yi = StreamUtil.ReadInt(stream);
				upStairEndChip_ = map.GetMapChipAt(floor, xi, yi);
			}
		}
	} ///////// Stair
}
