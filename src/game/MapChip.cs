/*
 * Represents one map cell at a floor and grid position, with a cached isometric draw position. A
 * cell holds its own model and frame, an optional building that takes precedence, optional
 * overwrite values, and an under-stack of (model, frame) pairs kept beneath a building. Model and
 * frame queries resolve in that order: the building, then the first non-empty under-stack entry,
 * then the overwrite, then the cell's own values. Placing a building can push the cell's model
 * onto the under-stack, and DestructEnd restores the earliest entry through the map. Save data
 * holds only the cell's own model, flags, under-stack and area id.
 */
using ext.util;
using kairo.unity.ui;
using kairo.unity.math;
using java.util;
using java.io;
using kairo.unity.util;
using main;
namespace game
{
	public class MapChip
	{
		public const int CHIP_EMPTY = 0;

		public const int CHIP_GROUND = 1;

		public const int FLAG_CONNECT = 1;

		public const int FLAG_HUMAN_APPEAR = 2;

		public const int FLAG_HELP_WAY = 4;

		public const int VIEWFLAG_EXPANDABLE = 1;

		public const int VIEWFLAG_ROUTE_NONE = 2;

		public const int OPEN_STATE_OPEN = 0;

		public const int OPEN_STATE_CLOSE = 1;

		/// <summary>
		/// Shared by all cells and filled on the first Init, since every model lookup and isometric
		/// conversion goes through it.
		/// </summary>
		private static AppData apdat_;

		public int openState_ = OPEN_STATE_OPEN;

		private int frame_;

		public int flag_;

		/// <summary>
		/// Each entry is {modelId, frame} as shorts. Index 0 holds the earliest added entry, which
		/// DestructEnd restores and CheckEqualUnderStack compares.
		/// </summary>
		private short[][] underStack_;

		public int expandableAreaId_;

		/// <summary>
		/// Grid coordinates are stored as sbyte, so positions must stay within -128..127; larger
		/// values wrap on the cast in Init and Replace.
		/// </summary>
		public sbyte xi_;

		public sbyte yi_;

		public sbyte floor_;

		public Map map_;

		private data.ChipModel model_;

		public Building building_;

		public int drawX_;

		public int drawY_;

		public int depth_;

		/// <summary>
		/// Derived by UpdateGround from the under-stack; -1 means no non-empty entry exists.
		/// </summary>
		public short groundModel_;

		public short groundFrame_;

		public short landId_;

		public int minX_;

		public int maxX_;

		public int minY_;

		public int maxY_;

		public int minZ_;

		public int maxZ_;

		public bool visited_;

		public Vector<MapChip> mapchipsBehind_;

		public int viewFlag_;

		/// <summary>
		/// -1 disables the overwrite; when set and no building applies, GetModel returns this model
		/// instead of model_.
		/// </summary>
		public int overwriteModelId_;

		public int overwriteFrame_;

		public int color_;

		public Vector<Building> connectedBuildings_;

		public bool connectedBuildingsCached_;

		public bool drawDynamic_;

		public MapChip()
		{
			Init(null, 0, 0, 0);
		}

		public MapChip(Map map)
		{
			Init(map, 0, 0, 0);
		}

		public MapChip(Map map, int floor, int xi, int yi)
		{
			Init(map, floor, xi, yi);
		}

		public void Init(Map map, int floor, int xi, int yi)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			// -1 marks the cell as outside any expandable area until save data assigns one.
			expandableAreaId_ = -1;
			map_ = map;
			xi_ = (sbyte)xi;
			yi_ = (sbyte)yi;
			floor_ = (sbyte)floor;
			drawX_ = apdat_.GetIsometricX(xi, yi);
			drawY_ = apdat_.GetIsometricY(xi, yi);
			// Upper floors draw higher on screen, so the floor height is subtracted; without a map
			// the cell stays at ground level.
			if (map_ != null)
			{
				drawY_ -= Map.GetFloorHeight(floor);
			}
			groundModel_ = -1;
			groundFrame_ = 0;
			landId_ = -1;
			mapchipsBehind_ = new Vector<MapChip>();
			openState_ = OPEN_STATE_OPEN;
			overwriteModelId_ = -1;
			overwriteFrame_ = -1;
		}

		public data.ChipModel GetModel()
		{
			return GetModel(true);
		}

		/// <summary>
		/// With building true, a building's model wins. With false, the ground model from the
		/// under-stack is returned, except when the building's model type is 6 and its frame is
		/// odd, where model_ is returned. Example: a type 6 building at frame 3 with groundModel_ 5
		/// gives model_, at frame 2 gives model 5. With no ground, lookup falls through to the
		/// overwrite and then model_.
		/// </summary>
		public data.ChipModel GetModel(bool building)
		{
			if (building_ != null)
			{
				if (building)
				{
					return building_.model_;
				}
				if (groundModel_ != -1)
				{
					if (building_.model_.type_ == 6 && building_.frame_ % 2 == 1)
					{
						return model_;
					}
					return apdat_.chipModels_[groundModel_];
				}
			}
			if (overwriteModelId_ != -1)
			{
				return apdat_.chipModels_[overwriteModelId_];
			}
			return model_;
		}

		public int GetModelId()
		{
			return GetModelId(true);
		}

		public int GetModelId(bool building)
		{
			data.ChipModel model = GetModel(building);
			if (model == null)
			{
				return -1;
			}
			return model.id_;
		}

		public int GetModelType()
		{
			return GetModelType(true);
		}

		public int GetModelType(bool building)
		{
			data.ChipModel model = GetModel(building);
			if (model == null)
			{
				return -1;
			}
			return model.type_;
		}

		public void SetModelId(int id)
		{
			SetModelId(id, frame_);
		}

		public void SetModelId(int id, int frame)
		{
			data.ChipModel model = null;
			// -1 is treated as model 0, so the cell always ends up with a model from the table.
			if (id == -1)
			{
				id = 0;
			}
			model = apdat_.chipModels_[id];
			if (model == model_ && frame == frame_)
			{
				return;
			}
			model_ = model;
			frame_ = frame;
		}

		public Building GetBuilding()
		{
			return building_;
		}

		public void SetBuilding(Building building)
		{
			building_ = building;
			// Clearing the building only drops the reference; the under-stack and model_ keep
			// their values.
			if (building_ == null)
			{
				return;
			}
			// Only models flagged with 4 are kept under the building; any other model is lost when
			// model_ is reset to id 0, frame 0.
			if (model_ != null && model_.Check(4))
			{
				AddUnderStack(model_.id_, frame_);
			}
			SetModelId(-1, 0);
		}

		public int GetFrame()
		{
			return GetFrame(true);
		}

		public int GetFrame(bool building)
		{
			if (building_ != null)
			{
				if (building)
				{
					return building_.frame_;
				}
				// Mirrors GetModel(false): a type 6 building on an odd frame reports its own
				// frame, otherwise groundFrame_, which is 0 when no ground exists.
				if (building_.model_.type_ == 6 && building_.frame_ % 2 == 1)
				{
					return building_.frame_;
				}
				return groundFrame_;
			}
			if (overwriteFrame_ != -1)
			{
				return overwriteFrame_;
			}
			return frame_;
		}

		public void SetFrame(int frame)
		{
			// With a building the frame goes to the building, and the cell's own frame_ keeps its
			// old value.
			if (building_ != null)
			{
				building_.SetFrame(frame);
				return;
			}
			frame_ = frame;
		}

		public int GetBuildFrame()
		{
			if (building_ != null)
			{
				return building_.GetBuildFrame();
			}
			return 0;
		}

		public void BuildEnd()
		{
			BuildEnd(false);
		}

		public void BuildEnd(bool skip)
		{
			// Cached so drawing can read it without rechecking the building and model every frame.
			drawDynamic_ = IsDynamicDraw();
			data.ChipModel model = GetModel();
			if (model == null)
			{
				return;
			}
			// Neighbour updates wait until the map has finished initialising.
			if (map_.IsInit())
			{
				UpdateAroundBonusParam();
			}
		}

		public void DestructEnd(bool update = true)
		{
			DestructEnd(true, update);
		}

		public void DestructEnd(bool dust, bool update)
		{
			data.ChipModel model = GetModel();
			// Runs while building_ is still set so the neighbourhood is measured with the
			// building's footprint size.
			UpdateAroundBonusParam();
			building_ = null;
			// The earliest under-stack entry is rebuilt through the map and then removed; with an
			// empty stack the cell falls back to model 0.
			if (GetUnderStackSize() > 0)
			{
				short[] stack = GetUnderStack(0);
				map_.Build(stack[0], floor_, xi_, yi_, true, stack[1], false, update);
				RemoveUnderStack(0);
			}
			else
			{
				SetModelId(0, 0);
			}
			BuildEnd();
		}

		public void InsertUnderStack(int model, int frame, int index)
		{
			Vector<short[]> stack = new Vector<short[]>();
			if (underStack_ != null)
			{
				for (int i = 0; i < underStack_.Length; i++)
				{
					stack.AddElement(underStack_[i]);
				}
			}
			// index must lie between 0 and the current size. The array is rebuilt from a temporary
			// Vector on each change and the ground is recomputed.
			stack.InsertElementAt(new short[]
			{
				(short)model,
				(short)frame
			}, index);
			underStack_ = new short[stack.Size()][];
			for (int i = 0; i < underStack_.Length; i++)
			{
				underStack_[i] = stack.ElementAt(i);
			}
			UpdateGround();
		}

		public bool CheckEqualUnderStack(int model)
		{
			if (GetUnderStackSize() == 0)
			{
				return false;
			}
			short[] bottom = GetUnderStack(0);
			if (model == bottom[0])
			{
				return true;
			}
			return false;
		}

		public void AddUnderStack(int model, int frame)
		{
			Vector<short[]> stack = new Vector<short[]>();
			if (underStack_ != null)
			{
				for (int i = 0; i < underStack_.Length; i++)
				{
					stack.Add(underStack_[i]);
				}
			}
			stack.Add(new short[]
			{
				(short)model,
				(short)frame
			});
			underStack_ = new short[stack.Size()][];
			for (int i = 0; i < underStack_.Length; i++)
			{
				underStack_[i] = stack.ElementAt(i);
			}
			UpdateGround();
		}

		public void UpdateGround()
		{
			groundModel_ = -1;
			groundFrame_ = 0;
			// Scans from index 0 and takes the first entry whose model is not an empty chip.
			// Example: {(a,0),(b,2)} with a empty gives groundModel_ b and groundFrame_ 2; if
			// every entry is empty the ground stays -1.
			for (int i = 0; i < GetUnderStackSize(); i++)
			{
				short[] stack = GetUnderStack(i);
				short s = stack[0];
				data.ChipModel model = apdat_.chipModels_[s];
				if (model.IsEmptyChip())
				{
					continue;
				}
				groundModel_ = stack[0];
				groundFrame_ = stack[1];
				break;
			}
		}

		public void RemoveUnderStack(int index)
		{
			Vector<short[]> stack = new Vector<short[]>();
			if (underStack_ != null)
			{
				for (int i = 0; i < underStack_.Length; i++)
				{
					stack.Add(underStack_[i]);
				}
			}
			stack.RemoveElementAt(index);
			underStack_ = new short[stack.Size()][];
			for (int i = 0; i < underStack_.Length; i++)
			{
				underStack_[i] = stack.ElementAt(i);
			}
			UpdateGround();
		}

		public int GetUnderStackSize()
		{
			return (underStack_ != null) ? underStack_.Length : 0;
		}

		public short[] GetUnderStack(int index)
		{
			// No bounds check; callers loop below GetUnderStackSize.
			return underStack_[index];
		}

		public bool CheckChild()
		{
			// True for cells covered by a building anchored on another cell; GetParent returns
			// that anchor cell, or this cell when there is no building.
			return building_ != null && building_.mapchip_ != this;
		}

		public MapChip GetParent()
		{
			if (building_ == null)
			{
				return this;
			}
			return building_.mapchip_;
		}

		public int GetHeight()
		{
			int height = Map.GetFloorHeight(floor_);
			// A building under construction adds no model height.
			if (!IsConstructing())
			{
				height += GetModel().height_;
			}
			return height;
		}

		public bool IsEmptyChip()
		{
			// Looks only at model_, not the overwrite, and needs model_ to be set.
			return building_ == null && model_.id_ == CHIP_EMPTY;
		}

		public int[] GetCenter()
		{
			return GetCenter(0, 0);
		}

		public int[] GetCenter(int ofsX, int ofsY)
		{
			return apdat_.GetCellCenter(xi_, yi_, ofsX, ofsY);
		}

		public bool Check(int flag)
		{
			data.ChipModel model = GetModel();
			if (model == null)
			{
				return false;
			}
			// Tests the resolved model's flags, unlike IsConnector and IsHumanAppearPoint, which
			// test the cell's own flag_.
			return (model.flag_ & flag) != 0;
		}

		public bool CheckView(int bits)
		{
			return (viewFlag_ & bits) != 0;
		}

		public void ViewFlagOn(int bits)
		{
			viewFlag_ |= bits;
		}

		public void ViewFlagOff(int bits)
		{
			viewFlag_ &= ~bits;
		}

		public bool IsConstructing()
		{
			if (building_ != null)
			{
				return building_.IsConstructing();
			}
			return false;
		}

		public bool IsWanted()
		{
			if (building_ != null)
			{
				return building_.IsWanted();
			}
			return false;
		}

		public void Replace(int xi, int yi)
		{
			this.xi_ = (sbyte)xi;
			this.yi_ = (sbyte)yi;
			this.drawX_ = apdat_.GetIsometricX(xi, yi);
			this.drawY_ = apdat_.GetIsometricY(xi, yi);
			if (this.map_ != null)
			{
				this.drawY_ -= Map.GetFloorHeight(this.floor_);
			}
		}

		public bool IsConnector()
		{
			return (flag_ & FLAG_CONNECT) != 0;
		}

		public bool IsHumanAppearPoint()
		{
			return (flag_ & FLAG_HUMAN_APPEAR) != 0;
		}

		public void UpdateAroundBonusParam()
		{
			data.ChipModel model;
			if (building_ == null)
			{
				model = model_;
			}
			else
			{
				model = building_.model_;
			}
			if (model == null)
			{
				return;
			}
			// Rings of radius 1 and 2 around the footprint are both scanned. Each neighbour enters
			// the map's invalidBuildings_ at most once because isInvalidAroundParams_ is set when
			// it is queued; the cell's own building is skipped.
			for (int aroundRadius = 1; aroundRadius <= 2; aroundRadius++)
			{
				Vector<Building> around = map_.GetAroundBuildings(floor_, xi_, yi_, model.sizeWidth_, model.sizeHeight_, aroundRadius, false, -1, null);
				foreach (Building bld in around)
				{
					if (bld == null || bld.isInvalidAroundParams_ || bld == building_)
					{
						continue;
					}
					map_.invalidBuildings_.AddElement(bld);
					bld.isInvalidAroundParams_ = true;
				}
			}
		}

		public bool IsDynamicDraw()
		{
			MapChip parent = GetParent();
			// Only anchor cells can draw dynamically; cells covered by another cell's building
			// return false.
			if (parent != this)
			{
				return false;
			}
			return parent.IsConstructing() || parent.Check(1024) || parent.Check(262144) || parent.GetModelType(true) == 8 || parent.GetModelType(true) == 10;
		}

		/// <summary>
		/// Layout: int model id (-1 when none), int frame, int flags, int count, count pairs of
		/// shorts, int area id. Only model_ is written, not the building or overwrite model.
		/// </summary>
		public void Serialize(OutputStream stream)
		{
			int id = -1;
			if (model_ != null)
			{
				id = model_.id_;
			}
			StreamUtil.WriteInt(stream, id);
			StreamUtil.WriteInt(stream, frame_);
			StreamUtil.WriteInt(stream, flag_);
			StreamUtil.WriteInt(stream, GetUnderStackSize());
			for (int i = 0; i < GetUnderStackSize(); i++)
			{
				short[] stack = GetUnderStack(i);
				StreamUtil.WriteShort(stream, stack[0]);
				StreamUtil.WriteShort(stream, stack[1]);
			}
			StreamUtil.WriteInt(stream, expandableAreaId_);
		}

		public void Deserialize(InputStream input)
		{
			int id = StreamUtil.ReadInt(input);
			int frame = StreamUtil.ReadInt(input);
			// A stored -1 id becomes model 0 through SetModelId.
			SetModelId(id, frame);
			flag_ = StreamUtil.ReadInt(input);
			// Cleared first so AddUnderStack rebuilds the stack from scratch, recomputing the
			// ground for each entry.
			underStack_ = null;
			int underStackSize = StreamUtil.ReadInt(input);
			for (int i = 0; i < underStackSize; i++)
			{
				short us_id = StreamUtil.ReadShort(input);
				short us_frame = StreamUtil.ReadShort(input);
				AddUnderStack(us_id, us_frame);
			}
			expandableAreaId_ = StreamUtil.ReadInt(input);
		}

		public void Load(StringArrayStream sa)
		{
			int id = sa.GetInt();
			// frame_ is set before SetModelId so the frame still applies when the model matches
			// and SetModelId returns early.
			frame_ = sa.GetInt();
			flag_ = sa.GetInt();
			SetModelId(id, frame_);
			underStack_ = null;
			int underStackSize = sa.GetInt();
			for (int i = 0; i < underStackSize; i++)
			{
				short us_id = (short)sa.GetInt();
				short us_frame = (short)sa.GetInt();
				AddUnderStack(us_id, us_frame);
			}
			expandableAreaId_ = sa.GetInt();
			// Cells with model id 54 or 42 get FLAG_HELP_WAY forced on after the stored flags are
			// read.
			if (id == 54 || id == 42)
			{
				flag_ = BitUtil.On(flag_, FLAG_HELP_WAY);
			}
		}
	}
}
