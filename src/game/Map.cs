using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.util;
using main;

namespace game
{
	/// <summary>
	/// 駅のマップ。下の階から順に並んだフロア (floor_) と、その上のチップ・建物・ホーム・フロアエリア・
	/// 階段・エレベーター・工事中のエリアを持つ。
	/// 座標：チップは (floor, xi, yi)。ピクセル座標はフロアごとの平面の座標 (AppData.GetCellCenter) で、
	/// 画面に描くときに GetFloorHeight(floor) だけ上にずらす。
	/// エリア (Area, ExpandableArea) の xi,yi は右下のチップ、建物の mapchips_[0][0] は左上のチップ。
	/// </summary>
	public class Map
	{
		/// 方向 (GameObject.DIR_UP, RIGHT, DOWN, LEFT) ごとの {dx, dy}
		public static readonly int[][] DIRECT = {
			new int[] { 0, -1 },
			new int[] { 1, 0 },
			new int[] { 0, 1 },
			new int[] { -1, 0 },
		};

		/// Floor.GetConnectChip の向き
		public const int ANCHOR_DOWN = 0;
		public const int ANCHOR_UP = 2;

		/// フロアの状態：ない（開けない）
		public const int FLOOR_STATE_NONE = 0;
		/// フロアの状態：閉じている（追加できる）
		public const int FLOOR_STATE_CLOSE = 1;
		/// フロアの状態：開いている
		public const int FLOOR_STATE_OPEN = 2;

		/// 1 フロアの高さ（ピクセル）
		public static int floorHeight_ = 60;

		/// 画面の余白
		private const int VIEW_MARGIN = 60;

		private static AppData apdat_;

		/// MapData の ID (AppData.mapList_ の添字)
		public int dataId_;
		/// フロア（下の階から）
		public Floor[] floor_;
		private int[] floorStates_;
		private int groundFloorIndex_;

		public Vector<Human> allHumans_ = new Vector<Human>();
		/// すべての建物
		public Vector<Building> buildings_ = new Vector<Building>();
		/// 設備・お店
		public Vector<Building> facilities_ = new Vector<Building>();
		public Vector<Building> ticketMachines_ = new Vector<Building>();
		public Vector<Building> enterWickets_ = new Vector<Building>();
		public Vector<Building> exitWickets_ = new Vector<Building>();
		/// 周囲補正を計算しなおす建物 (GameForm が UpdateBonusParams して空にする)
		public Vector<Building> invalidBuildings_ = new Vector<Building>();
		/// 運賃が変わった建物 (AppData.UpdateFareRange が空にする)
		public Vector<Building> updatesFareRangeBuildings_ = new Vector<Building>();
		/// 改札・お店の報酬 (万) になっていない運賃・利用料の端数 (円)
		public int fareYen_;
		public Vector<Stair> stairs_ = new Vector<Stair>();
		public Vector<Elevator> elevators_ = new Vector<Elevator>();
		public Vector<Platform> platforms_ = new Vector<Platform>();
		public Vector<FloorArea> floorAreas_ = new Vector<FloorArea>();
		/// まだ追加していないエリア
		public Vector<Area> expandableAreas_ = new Vector<Area>();
		public Vector<ConstructArea> constructAreas_ = new Vector<ConstructArea>();
		/// 人が出てくるチップ（入口）
		public Vector<MapChip> humanAppearChips_ = new Vector<MapChip>();

		/// 画面に映してよい範囲（ピクセル）
		public int viewX_;
		public int viewY_;
		public int viewW_;
		public int viewH_;

		private bool init_;
		private int entranceLevel_;
		private int backgroundLevel_;
		private int addPlatformCount_;
		private int addFloorAreaCount_;
		private int expandCount_;
		private int floorAddCount_;

		public Map()
		{
			apdat_ = AppData.GetInstance();
		}

		//===================================================
		// 作成・準備
		//===================================================

		/// <summary>新しい駅のマップを作る (MapLayout の形)</summary>
		public void Create(MapData md)
		{
			dataId_ = md.id_;
			int floorNum = AppData.Clamp(md.topFloor_ - md.bottomFloor_ + 1, 1, MapLayout.FLOOR_MAX);
			groundFloorIndex_ = AppData.Clamp(-md.bottomFloor_, 0, floorNum - 1);
			floor_ = new Floor[floorNum];
			floorStates_ = new int[floorNum];
			for (int f = 0; f < floorNum; f++)
			{
				Floor floor = new Floor(this, f, MapLayout.WIDTH, MapLayout.HEIGHT);
				floor.lotLeft_ = 1;
				floor.lotRight_ = MapLayout.WIDTH - 2;
				floor.lotTop_ = MapLayout.STREET_H;
				floor.lotBottom_ = MapLayout.HEIGHT - 1;
				floor_[f] = floor;
				floorStates_[f] = (f == groundFloorIndex_) ? FLOOR_STATE_OPEN : FLOOR_STATE_CLOSE;
				// エリアは未開拓
				for (int a = 0; a < MapLayout.AREA_NUM; a++)
				{
					Rect rect = MapLayout.GetAreaRect(a);
					for (int yi = rect.y - rect.height + 1; yi <= rect.y; yi++)
					{
						for (int xi = floor.lotLeft_; xi <= floor.lotRight_; xi++)
						{
							MapChip chip = floor.mapchips_[yi][xi];
							chip.SetModelId(apdat_.hideChip_, 0);
							chip.expandableAreaId_ = a;
						}
					}
					expandableAreas_.Add(new Area(a, f, rect.x, rect.y, rect.width, rect.height));
				}
			}
			// 地上の通り
			Floor ground = floor_[groundFloorIndex_];
			for (int xi = 0; xi < MapLayout.WIDTH; xi++)
			{
				ground.mapchips_[0][xi].SetModelId(apdat_.wildChip_, 0);
				for (int yi = MapLayout.STREET_ROW; yi < MapLayout.STREET_H; yi++)
				{
					bool concourse = yi > MapLayout.STREET_ROW && xi >= ground.lotLeft_ && xi <= ground.lotRight_;
					if (concourse)
					{
						ground.mapchips_[yi][xi].SetModelId(apdat_.floorChip_, GetFloorChipFrame(groundFloorIndex_));
					}
					else
					{
						ground.mapchips_[yi][xi].SetModelId(MapLayout.CHIP_GROUND, 0);
					}
				}
			}
			entranceLevel_ = 0;
			UpdateEntrances();
			// エリア 0 は最初のホーム、次はエリア 1 を追加できる
			ground.openedAreasNum_ = 2;
			// 最初のホーム
			Rect first = MapLayout.GetAreaRect(0);
			expandableAreas_.Remove(SearchExpandableArea(0, groundFloorIndex_));
			ConstructArea ca = new ConstructArea(ConstructArea.TYPE_ADD, ExpandableArea.TYPE_PLATFORM, groundFloorIndex_, 0, GameObject.DIR_DOWN,
				new Rect(first.x - first.width + 1, first.y - first.height + 1, first.width, first.height - 1));
			CompleteConstruct(ca);
			Setup();
		}

		/// <summary>ロードや作成のあとの準備（階段・エレベーター・一覧を組み直す）</summary>
		public void Setup()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			RebuildStairs();
			RebuildElevators();
			foreach (Platform platform in platforms_)
			{
				if (platform.Route == Platform.NO_ROUTE)
				{
					SetRouteNoneFlag(platform);
				}
			}
			invalidBuildings_.RemoveAllElements();
			foreach (Building building in buildings_)
			{
				building.isInvalidAroundParams_ = true;
				invalidBuildings_.Add(building);
			}
			init_ = true;
			Refresh();
		}

		public bool IsInit()
		{
			return init_;
		}

		public MapData GetMapData()
		{
			return apdat_.mapList_[dataId_];
		}

		//===================================================
		// フロア
		//===================================================

		/// フロアの高さ（一番下の階から、ピクセル）
		public static int GetFloorHeight(int floor)
		{
			return floor * floorHeight_;
		}

		public int GetGroundFloorIndex()
		{
			return groundFloorIndex_;
		}

		public int GetFloorsNum()
		{
			return floor_.Length;
		}

		public int GetFloorsMaxNum()
		{
			return floor_.Length;
		}

		/// 0:ない 1:閉じている 2:開いている
		public int GetFloorState(int floor)
		{
			if (floor < 0 || floor >= floor_.Length)
			{
				return FLOOR_STATE_NONE;
			}
			return floorStates_[floor];
		}

		public bool IsFloorAdded(int floor)
		{
			return GetFloorState(floor) == FLOOR_STATE_OPEN;
		}

		public bool IsUnderground(int floor)
		{
			return floor < groundFloorIndex_;
		}

		/// フロアを開く
		public void OpenFloor(int floor)
		{
			if (GetFloorState(floor) != FLOOR_STATE_CLOSE)
			{
				return;
			}
			floorStates_[floor] = FLOOR_STATE_OPEN;
			floor_[floor].openedAreasNum_ = JMax(floor_[floor].openedAreasNum_, 1);
			floorAddCount_++;
			Refresh();
		}

		public int GetFloorAddCount()
		{
			return floorAddCount_;
		}

		/// 床チップのフレーム（地下は 1）
		public int GetFloorChipFrame(int floor)
		{
			return IsUnderground(floor) ? 1 : 0;
		}

		/// 階の表示 (B2F=0, B1F=1, 1F=2 ...)
		public int GetFloorLabelFrame(int floor)
		{
			return floor - groundFloorIndex_ + 2;
		}

		public int GetWidthNum(int floor)
		{
			return floor_[floor].mapchips_[0].Length;
		}

		public int GetHeightNum(int floor)
		{
			return floor_[floor].mapchips_.Length;
		}

		//===================================================
		// チップ
		//===================================================

		public bool CheckDataRange(int floor, int xi, int yi)
		{
			if (floor < 0 || floor >= floor_.Length)
			{
				return false;
			}
			MapChip[][] chips = floor_[floor].mapchips_;
			return yi >= 0 && yi < chips.Length && xi >= 0 && xi < chips[yi].Length;
		}

		/// 建物を置ける土地の中か
		public bool CheckLot(int floor, int xi, int yi)
		{
			if (!CheckDataRange(floor, xi, yi))
			{
				return false;
			}
			Floor f = floor_[floor];
			return xi >= f.lotLeft_ && xi <= f.lotRight_ && yi >= f.lotTop_ && yi <= f.lotBottom_;
		}

		public MapChip GetMapChipAt(int floor, int xi, int yi)
		{
			if (!CheckDataRange(floor, xi, yi))
			{
				return null;
			}
			return floor_[floor].mapchips_[yi][xi];
		}

		/// フロア平面のピクセル座標のチップ
		public MapChip GetMapChip(int floor, float x, float y)
		{
			int[] cell = GetCellLocation((int)x, (int)y);
			return GetMapChipAt(floor, cell[0], cell[1]);
		}

		public MapChip[][] GetMapChips(int floor)
		{
			return floor_[floor].mapchips_;
		}

		public MapChip GetNeighborChip(MapChip chip, int dir)
		{
			return GetNeighborChip(chip, DIRECT[dir][0], DIRECT[dir][1]);
		}

		public MapChip GetNeighborChip(MapChip chip, int dx, int dy)
		{
			return GetMapChipAt(chip.floor_, chip.xi_ + dx, chip.yi_ + dy);
		}

		/// チップの中心（フロア平面のピクセル）
		public int[] GetCellCenter(int xi, int yi)
		{
			int[] c = apdat_.GetCellCenter(xi, yi);
			return new int[] { c[0], c[1] };
		}

		/// フロア平面のピクセル座標からチップの位置 {xi, yi}
		public int[] GetCellLocation(int x, int y)
		{
			int[] c = apdat_.GetCellLocation(x, y);
			return new int[] { c[0], c[1] };
		}

		/// エリア（右下基準の Rect）の中心。フロアの高さを引いた画面上の座標
		public int[] GetAreaCenter(int floor, Rect rect)
		{
			int[] c1 = GetCellCenter(rect.x - rect.width + 1, rect.y - rect.height + 1);
			int[] c2 = GetCellCenter(rect.x, rect.y);
			return new int[] { (c1[0] + c2[0]) / 2, (c1[1] + c2[1]) / 2 - GetFloorHeight(floor) };
		}

		/// 周りのチップ（xi,yi が左上の w x h の外側 radius マス）
		public Vector<MapChip> GetAroundMapChips(int floor, int xi, int yi, int width, int height, int radius)
		{
			Vector<MapChip> chips = new Vector<MapChip>();
			for (int y = yi - radius; y < yi + height + radius; y++)
			{
				for (int x = xi - radius; x < xi + width + radius; x++)
				{
					if (x >= xi && x < xi + width && y >= yi && y < yi + height)
					{
						continue;
					}
					MapChip chip = GetMapChipAt(floor, x, y);
					if (chip != null)
					{
						chips.Add(chip);
					}
				}
			}
			return chips;
		}

		public Vector<Building> GetAroundBuildings(int floor, int xi, int yi, int width, int height, int radius, bool builtOnly)
		{
			return GetAroundBuildings(floor, xi, yi, width, height, radius, builtOnly, -1, null);
		}

		/// <summary>
		/// 周りの建物。builtOnly なら工事中を除く。landId が -1 でなければ同じ土地のものだけ、
		/// candidates があればその中のものだけ。
		/// </summary>
		public Vector<Building> GetAroundBuildings(int floor, int xi, int yi, int width, int height, int radius, bool builtOnly, int landId, Vector<Building> candidates)
		{
			Vector<Building> result = new Vector<Building>();
			foreach (MapChip chip in GetAroundMapChips(floor, xi, yi, width, height, radius))
			{
				Building b = chip.building_;
				if (b == null || result.Contains(b))
				{
					continue;
				}
				if (builtOnly && b.IsConstructing())
				{
					continue;
				}
				if (landId != -1 && b.mapchip_.landId_ != landId)
				{
					continue;
				}
				if (candidates != null && !candidates.Contains(b))
				{
					continue;
				}
				result.Add(b);
			}
			return result;
		}

		/// <summary>
		/// 範囲（左上基準）の中で、models のどれか（空ならすべて）のチップの表示フラグを下ろす
		/// </summary>
		public void ViewFlagOff(int floor, Rect rect, int bits, int[] models)
		{
			for (int yi = rect.y; yi < rect.y + rect.height; yi++)
			{
				for (int xi = rect.x; xi < rect.x + rect.width; xi++)
				{
					MapChip chip = GetMapChipAt(floor, xi, yi);
					if (chip == null)
					{
						continue;
					}
					if (models.Length == 0 || System.Array.IndexOf(models, chip.GetModelId(false)) != -1)
					{
						chip.ViewFlagOff(bits);
					}
				}
			}
		}

		/// 立地が建物に合っているか（ホーム向き・フロア向き）
		public static bool IsGoodLocation(MapChip chip, ChipModel model)
		{
			int groundType = chip.GetModelType(false);
			if (model.goodLocation_ == ChipModel.LOCATION_PLATFORM)
			{
				return groundType == ChipModel.TYPE_PLATFORM;
			}
			if (model.goodLocation_ == ChipModel.LOCATION_FLOOR)
			{
				return groundType == ChipModel.TYPE_FLOOR;
			}
			return true;
		}

		//===================================================
		// 建てる・壊す
		//===================================================

		/// <summary>
		/// (xi, yi) を右下にしてチップを置く。地面の種類（地面・線路・ホーム・床・絨毯・延長・通路）は
		/// チップとして置き、それ以外は Building を作る。skip なら工事を飛ばす。
		/// </summary>
		public void Build(int modelId, int floor, int xi, int yi, bool skip, int dir, bool replace, bool update)
		{
			ChipModel model = apdat_.chipModels_[modelId];
			if (IsGroundType(model.type_))
			{
				MapChip chip = GetMapChipAt(floor, xi, yi);
				if (chip == null)
				{
					return;
				}
				chip.SetModelId(modelId, dir);
				chip.BuildEnd(skip);
				if (update)
				{
					Refresh();
				}
				return;
			}
			int rot = (model.type_ == ChipModel.TYPE_STAIR) ? dir / 2 : dir;
			int width = model.sizeWidth_;
			int height = model.sizeHeight_;
			if (rot == 1 || rot == 3)
			{
				width = model.sizeHeight_;
				height = model.sizeWidth_;
			}
			MapChip[][] chips = GetChipsInRect(floor, xi - width + 1, yi - height + 1, width, height);
			if (chips == null)
			{
				return;
			}
			Building building = new Building(this, chips, model, dir);
			if (skip)
			{
				building.buildWait_ = 0;
			}
			PlaceBuilding(building);
			if (!skip)
			{
				MapChip parent = building.mapchip_;
				EffectManager.GetInstance().AddDust(parent.drawX_ + 30, parent.drawY_ + 15, parent.depth_ + 999);
			}
			if (model.type_ == ChipModel.TYPE_STAIR && dir % 2 == 0)
			{
				RegisterStair(building);
			}
			if (model.type_ == ChipModel.TYPE_ELEVATOR)
			{
				// 上下の階のエレベーターとつなぐ
				MapChip p = building.mapchip_;
				building.elevator_ = GetElevator(floor, p.xi_, p.yi_);
				RegisterStair(building);
				MapChip below = GetMapChipAt(floor - 1, p.xi_, p.yi_);
				if (below != null && below.building_ != null && below.building_.model_.type_ == ChipModel.TYPE_ELEVATOR)
				{
					RegisterStair(below.building_);
				}
			}
			if (update)
			{
				Refresh();
			}
		}

		/// 建物にならない（チップとして置く）種類か
		private static bool IsGroundType(int type)
		{
			return type == ChipModel.TYPE_GROUND || type == ChipModel.TYPE_RAIL || type == ChipModel.TYPE_PLATFORM
				|| type == ChipModel.TYPE_FLOOR || type == ChipModel.TYPE_CARPET || type == ChipModel.TYPE_EXTENTION
				|| type == ChipModel.TYPE_SIDEWALK;
		}

		private MapChip[][] GetChipsInRect(int floor, int left, int top, int width, int height)
		{
			MapChip[][] chips = new MapChip[height][];
			for (int y = 0; y < height; y++)
			{
				chips[y] = new MapChip[width];
				for (int x = 0; x < width; x++)
				{
					chips[y][x] = GetMapChipAt(floor, left + x, top + y);
					if (chips[y][x] == null)
					{
						return null;
					}
				}
			}
			return chips;
		}

		private void PlaceBuilding(Building building)
		{
			foreach (MapChip[] row in building.mapchips_)
			{
				foreach (MapChip chip in row)
				{
					chip.SetBuilding(building);
				}
			}
			buildings_.Add(building);
			AddToLists(building);
			foreach (MapChip[] row in building.mapchips_)
			{
				foreach (MapChip chip in row)
				{
					chip.BuildEnd(!building.IsConstructing());
				}
			}
			if (!invalidBuildings_.Contains(building))
			{
				invalidBuildings_.Add(building);
			}
		}

		/// 建物を取り壊す（chip は建物のどのチップでもよい）
		public void Destruct(MapChip chip, bool dust, bool isOpen)
		{
			Building building = chip.building_;
			if (building == null)
			{
				chip.DestructEnd(dust, false);
				Refresh();
				return;
			}
			RemoveBuilding(building);
			foreach (MapChip[] row in building.mapchips_)
			{
				foreach (MapChip c in row)
				{
					if (c.building_ == building)
					{
						c.DestructEnd(dust, false);
					}
				}
			}
			if (dust)
			{
				MapChip parent = building.mapchip_;
				EffectManager.GetInstance().AddDust(parent.drawX_ + 30, parent.drawY_ + 15, parent.depth_ + 999);
			}
			Refresh();
		}

		private void RemoveBuilding(Building building)
		{
			buildings_.Remove(building);
			facilities_.Remove(building);
			ticketMachines_.Remove(building);
			enterWickets_.Remove(building);
			exitWickets_.Remove(building);
			invalidBuildings_.Remove(building);
			updatesFareRangeBuildings_.Remove(building);
			for (int i = stairs_.Size() - 1; i >= 0; i--)
			{
				Stair s = stairs_.ElementAt(i);
				if (IsStairOf(s, building))
				{
					stairs_.RemoveElementAt(i);
				}
			}
		}

		private static bool IsStairOf(Stair stair, Building building)
		{
			return stair.downStairStartChip_.building_ == building || stair.downStairEndChip_.building_ == building
				|| stair.upStairStartChip_.building_ == building || stair.upStairEndChip_.building_ == building;
		}

		/// 階段を上下の階ともに取り壊す
		public void DestructStair(MapChip chip, bool isOpen)
		{
			Building building = chip.building_;
			if (building == null)
			{
				return;
			}
			Vector<Building> pieces = new Vector<Building>();
			pieces.Add(building);
			foreach (Stair stair in stairs_)
			{
				if (!IsStairOf(stair, building))
				{
					continue;
				}
				MapChip[] ends = { stair.downStairStartChip_, stair.downStairEndChip_, stair.upStairStartChip_, stair.upStairEndChip_ };
				foreach (MapChip end in ends)
				{
					if (end.building_ != null && !pieces.Contains(end.building_))
					{
						pieces.Add(end.building_);
					}
				}
			}
			ChipModel lower = null;
			foreach (Building b in pieces)
			{
				if (b.frame_ % 2 == 0)
				{
					lower = b.model_;
				}
				Destruct(b.mapchip_, true, isOpen);
			}
			if (!isOpen && lower != null)
			{
				lower.AddBuildStock(1);
				lower.SubBuildNum(1);
			}
		}

		/// エレベーターをすべての階で取り壊す
		public void DestructElevator(MapChip chip)
		{
			MapChip parent = chip.GetParent();
			int xi = parent.xi_;
			int yi = parent.yi_;
			ChipModel model = parent.GetModel();
			for (int f = 0; f < floor_.Length; f++)
			{
				MapChip c = GetMapChipAt(f, xi, yi);
				if (c != null && c.building_ != null && c.building_.model_.type_ == ChipModel.TYPE_ELEVATOR)
				{
					Destruct(c.GetParent(), true, false);
				}
			}
			for (int i = elevators_.Size() - 1; i >= 0; i--)
			{
				Elevator e = elevators_.ElementAt(i);
				if (e.GetXi() == xi && e.GetYi() == yi)
				{
					elevators_.RemoveElementAt(i);
				}
			}
			model.AddBuildStock(1);
			model.SubBuildNum(1);
		}

		/// <summary>
		/// 階段を登録する。エレベーターならその階と一つ上の階、階段（下の階の部分）なら上の階の部分とつなぐ。
		/// </summary>
		public void RegisterStair(Building building)
		{
			if (building == null)
			{
				return;
			}
			MapChip lower = building.mapchip_;
			MapChip upper = null;
			int type;
			if (building.model_.type_ == ChipModel.TYPE_ELEVATOR)
			{
				type = Stair.TYPE_ELEVATOR;
				MapChip up = GetMapChipAt(lower.floor_ + 1, lower.xi_, lower.yi_);
				if (up != null && up.building_ != null && up.building_.model_.type_ == ChipModel.TYPE_ELEVATOR)
				{
					upper = up.GetParent();
				}
			}
			else if (building.model_.type_ == ChipModel.TYPE_STAIR)
			{
				type = Stair.TYPE_STAIR;
				int[] offset = GetUpFloorStairOffset(building.model_, building.frame_ / 2);
				MapChip[][] chips = building.mapchips_;
				MapChip anchor = chips[chips.Length - 1][chips[0].Length - 1];
				MapChip up = GetMapChipAt(lower.floor_ + 1, anchor.xi_ + offset[0], anchor.yi_ + offset[1]);
				if (up != null && up.building_ != null && up.building_.model_.type_ == ChipModel.TYPE_STAIR)
				{
					upper = up.GetParent();
				}
			}
			else
			{
				return;
			}
			if (upper == null)
			{
				return;
			}
			foreach (Stair s in stairs_)
			{
				if (s.downStairStartChip_ == lower && s.downStairEndChip_ == upper)
				{
					return;
				}
			}
			stairs_.Add(new Stair(type, building, lower, upper, upper, lower));
		}

		/// エレベーターを登録する（その位置にまだなければ）
		public void RegisterElevator(int floor, int xi, int yi)
		{
			Elevator elevator = null;
			foreach (Elevator e in elevators_)
			{
				if (e.GetXi() == xi && e.GetYi() == yi)
				{
					elevator = e;
				}
			}
			if (elevator == null)
			{
				elevator = new Elevator(this, floor, xi, yi);
				elevators_.Add(elevator);
			}
			for (int f = 0; f < floor_.Length; f++)
			{
				MapChip c = GetMapChipAt(f, xi, yi);
				if (c != null && c.building_ != null && c.building_.model_.type_ == ChipModel.TYPE_ELEVATOR)
				{
					c.building_.elevator_ = elevator;
				}
			}
		}

		public Elevator GetElevator(int floor, int xi, int yi)
		{
			foreach (Elevator e in elevators_)
			{
				if (e.GetXi() == xi && e.GetYi() == yi && e.Serves(floor))
				{
					return e;
				}
			}
			return null;
		}

		public void UpdateElevators()
		{
			foreach (Elevator e in elevators_)
			{
				e.Update();
			}
		}

		/// 上の階の階段の部分の位置（下の階の部分の右下からの差 {dx, dy}）
		public static int[] GetUpFloorStairOffset(ChipModel model, int dir)
		{
			if (model.type_ != ChipModel.TYPE_STAIR)
			{
				return new int[] { 0, 0 };
			}
			ChipModel upper = AppData.GetInstance().chipModels_[model.id_ + 1];
			if (upper.Check(ChipModel.FLAG_ESCALATOR))
			{
				// 横の階段は位置をずらす
				int[][] side = { new int[] { 0, 1 }, new int[] { -2, 0 }, new int[] { 0, -2 }, new int[] { 1, 0 } };
				return new int[] { side[dir][0], side[dir][1] };
			}
			return new int[] { DIRECT[dir][0] * -2, DIRECT[dir][1] * -2 };
		}

		/// 道などをまとめて置いたあとに情報を更新する
		public void UpdateInfo(int floor)
		{
			Refresh();
		}

		private void RebuildStairs()
		{
			stairs_.RemoveAllElements();
			foreach (Building b in buildings_)
			{
				if (b.model_.type_ == ChipModel.TYPE_ELEVATOR || b.model_.type_ == ChipModel.TYPE_STAIR && b.frame_ % 2 == 0)
				{
					RegisterStair(b);
				}
			}
		}

		private void RebuildElevators()
		{
			elevators_.RemoveAllElements();
			foreach (Building b in buildings_)
			{
				if (b.model_.type_ != ChipModel.TYPE_ELEVATOR)
				{
					continue;
				}
				MapChip p = b.mapchip_;
				MapChip below = GetMapChipAt(p.floor_ - 1, p.xi_, p.yi_);
				if (below != null && below.building_ != null && below.building_.model_.type_ == ChipModel.TYPE_ELEVATOR)
				{
					continue;
				}
				RegisterElevator(p.floor_, p.xi_, p.yi_);
			}
		}

		//===================================================
		// 建物の一覧
		//===================================================

		private void AddToLists(Building building)
		{
			int type = building.model_.type_;
			if (type == ChipModel.TYPE_TICKET_MACHINE)
			{
				ticketMachines_.Add(building);
			}
			else if (type == ChipModel.TYPE_WICKET)
			{
				if (IsExitWicket(building.model_))
				{
					exitWickets_.Add(building);
				}
				else
				{
					enterWickets_.Add(building);
				}
			}
			else if (type != ChipModel.TYPE_STAIR && type != ChipModel.TYPE_ELEVATOR && type != ChipModel.TYPE_HELP_STAIR)
			{
				// 設備・お店・看板など
				facilities_.Add(building);
			}
		}

		/// 改札から出る動き (ビジットアクション 2) を持つ改札は出口
		private static bool IsExitWicket(ChipModel model)
		{
			if (model.visitMotion_ == null)
			{
				return false;
			}
			foreach (int[] motion in model.visitMotion_)
			{
				if (motion != null && motion.Length > 0 && motion[0] == 2)
				{
					return true;
				}
			}
			return false;
		}

		/// 施設の付加アイテムの効果時間を減らす
		public void SubBuildingsItemTime(int add)
		{
			foreach (Building building in buildings_) building.SubAttachedItemTime(add);
		}

		//===================================================
		// ホーム・路線
		//===================================================

		public Platform GetPlatform(int platformNo)
		{
			foreach (Platform platform in platforms_)
			{
				if (platform.platformNo_ == platformNo)
				{
					return platform;
				}
			}
			return null;
		}

		public Platform GetPlatform(int areaId, int floor)
		{
			return SearchPlatform(floor, areaId);
		}

		public Platform SearchPlatform(int floor, int areaId)
		{
			foreach (Platform platform in platforms_)
			{
				if (platform.floor_ == floor && platform.areaId_ == areaId)
				{
					return platform;
				}
			}
			return null;
		}

		public Platform GetPlatformByRoute(int routeId)
		{
			foreach (Platform platform in platforms_)
			{
				if (platform.Route == routeId)
				{
					return platform;
				}
			}
			return null;
		}

		/// ホームの前の線路（マップの端から端まで）
		public RailLine GetRailLine(Platform platform)
		{
			int yi = (platform.dir_ == GameObject.DIR_UP) ? platform.yi_ - platform.height_ : platform.yi_ + 1;
			if (!CheckDataRange(platform.floor_, 0, yi))
			{
				return null;
			}
			return new RailLine(platform.floor_, 0, yi, GetWidthNum(platform.floor_) - 1, yi);
		}

		/// 列車が出てくる線路の端（後ろ向きのホームは右端、前向きは左端）
		public MapChip SearchTrainAppearChip(Platform platform)
		{
			RailLine rail = GetRailLine(platform);
			if (rail == null)
			{
				return null;
			}
			int xi = (platform.dir_ == GameObject.DIR_UP) ? rail.endXi_ : rail.startXi_;
			return GetMapChipAt(rail.floor_, xi, rail.startYi_);
		}

		/// チップと同じ土地（歩いて行ける）のホーム
		public Vector<Platform> GetConnectedPlatforms(MapChip chip)
		{
			Vector<Platform> result = new Vector<Platform>();
			foreach (Platform platform in platforms_)
			{
				if (chip.landId_ != -1 && platform.GetLandId() == chip.landId_)
				{
					result.Add(platform);
				}
			}
			return result;
		}

		/// ホームの路線の客層
		public int[][] GetRouteAffiniies(int platformNo)
		{
			Platform platform = GetPlatform(platformNo);
			if (platform == null || platform.Route == Platform.NO_ROUTE)
			{
				return null;
			}
			RouteData route = apdat_.routeData_[platform.Route];
			return route.GetCustomerRates(apdat_.GetGroundUnderAffinity(route));
		}

		/// この駅で見つかっている路線の数
		public int GetRoutesNum()
		{
			int count = 0;
			foreach (RouteData route in apdat_.routeData_)
			{
				if (route != null && route.state_ == RouteData.STATE_FINDED)
				{
					count++;
				}
			}
			return count;
		}

		/// 運賃の幅を更新する。上がった路線の {ホーム番号, 上がった額} の一覧
		public Vector<int[]> UpdateFareRange()
		{
			updatesFareRangeBuildings_.RemoveAllElements();
			Vector<int[]> popups = new Vector<int[]>();
			foreach (Platform platform in platforms_)
			{
				if (platform.Route == Platform.NO_ROUTE)
				{
					continue;
				}
				int[] up = apdat_.routeData_[platform.Route].UpdateFareRange(this);
				if (up != null)
				{
					popups.Add(up);
				}
			}
			return popups.IsEmpty() ? null : popups;
		}

		private void SetRouteNoneFlag(Platform platform)
		{
			Rect rect = platform.RectLeftUpBase;
			SetViewFlag(platform.floor_, rect.x, rect.y, rect.width, rect.height, MapChip.VIEWFLAG_ROUTE_NONE);
			RailLine rail = GetRailLine(platform);
			if (rail != null)
			{
				SetViewFlag(platform.floor_, rail.startXi_, rail.startYi_, rail.endXi_ - rail.startXi_ + 1, 1, MapChip.VIEWFLAG_ROUTE_NONE);
			}
		}

		//===================================================
		// エリアの追加・延長
		//===================================================

		public Area SearchExpandableArea(int areaId, int floor)
		{
			foreach (Area area in expandableAreas_)
			{
				if (area.id_ == areaId && area.floor_ == floor)
				{
					return area;
				}
			}
			return null;
		}

		/// エリアの id として正しいか
		public bool IsExpandableArea(int areaId, int floor)
		{
			return areaId >= 0 && areaId < MapLayout.AREA_NUM && floor >= 0 && floor < floor_.Length;
		}

		/// 追加できる順番が来ているエリアか
		public bool IsExpandedArea(int areaId, int floor)
		{
			return IsExpandableArea(areaId, floor) && areaId < floor_[floor].openedAreasNum_;
		}

		public bool IsFirstArea(Area area)
		{
			return area != null && area.id_ == 0;
		}

		public bool IsLastArea(Area area)
		{
			return area != null && area.id_ == MapLayout.AREA_NUM - 1;
		}

		/// 駅の端のエリア（ホームは後ろ向きにしかできない）
		public bool IsLastPlatformArea(Area area)
		{
			return IsLastArea(area);
		}

		private bool IsAddable(Area area)
		{
			return GetFloorState(area.floor_) == FLOOR_STATE_OPEN && area.id_ < floor_[area.floor_].openedAreasNum_;
		}

		public int GetAddableAreaNum(int floor)
		{
			int count = 0;
			foreach (Area area in expandableAreas_)
			{
				if (area.floor_ == floor && IsAddable(area))
				{
					count++;
				}
			}
			return count;
		}

		public int GetAddableAreaNum()
		{
			int count = 0;
			for (int f = 0; f < floor_.Length; f++)
			{
				count += GetAddableAreaNum(f);
			}
			return count;
		}

		/// 1 階に近いフロアから、追加できる一番若いエリア
		public Area GetYoungestAddableArea()
		{
			Area best = null;
			foreach (Area area in expandableAreas_)
			{
				if (!IsAddable(area))
				{
					continue;
				}
				if (best == null || JAbs(area.floor_ - groundFloorIndex_) < JAbs(best.floor_ - groundFloorIndex_)
					|| area.floor_ == best.floor_ && area.id_ < best.id_)
				{
					best = area;
				}
			}
			return best;
		}

		/// あといくつホームを追加できるか（工事中のものも数える）
		public int GetAddablePlatformNum()
		{
			int count = MapLayout.PLATFORM_MAX - platforms_.Size();
			foreach (ConstructArea ca in constructAreas_)
			{
				if (ca.type_ == ConstructArea.TYPE_ADD && ca.areaType_ == ExpandableArea.TYPE_PLATFORM)
				{
					count--;
				}
			}
			return JMax(0, count);
		}

		private bool CanExpand(ExpandableArea area, int dir)
		{
			Rect rect = area.expandableRects_[dir];
			return rect.width > 0 && rect.height > 0 && SearchConstructArea(area.GetAreaType(), area.floor_, area.areaId_, dir) == null;
		}

		public int GetExpandableAreaNum(int floor)
		{
			int count = 0;
			for (int dir = 0; dir < 4; dir++)
			{
				foreach (Platform platform in platforms_)
				{
					if (platform.floor_ == floor && CanExpand(platform, dir))
					{
						count++;
					}
				}
				foreach (FloorArea area in floorAreas_)
				{
					if (area.floor_ == floor && CanExpand(area, dir))
					{
						count++;
					}
				}
			}
			return count;
		}

		public int GetExpandableAreaNum()
		{
			int count = 0;
			for (int f = 0; f < floor_.Length; f++)
			{
				count += GetExpandableAreaNum(f);
			}
			return count;
		}

		public Platform LookUpPlatformInExpandableRect(MapChip chip)
		{
			foreach (Platform platform in platforms_)
			{
				if (platform.floor_ == chip.floor_ && platform.GetExpandableRect(chip.xi_, chip.yi_) != null)
				{
					return platform;
				}
			}
			return null;
		}

		public ExpandableArea LookUpFloorAreaInExpandableRect(MapChip chip)
		{
			foreach (FloorArea area in floorAreas_)
			{
				if (area.floor_ == chip.floor_ && area.GetExpandableRect(chip.xi_, chip.yi_) != null)
				{
					return area;
				}
			}
			return null;
		}

		public ConstructArea SearchConstructArea(int areaType, int floor, int areaId, int dir)
		{
			foreach (ConstructArea ca in constructAreas_)
			{
				if (ca.areaType_ == areaType && ca.floor_ == floor && ca.areaId_ == areaId && ca.dir_ == dir)
				{
					return ca;
				}
			}
			return null;
		}

		/// <summary>ホームを追加する工事を始める（x,y が右下、height は線路を除いた行数）</summary>
		public ConstructArea AddPlatform(int areaId, int floor, int xi, int yi, int width, int height, int dir)
		{
			addPlatformCount_++;
			return StartAddConstruct(ExpandableArea.TYPE_PLATFORM, areaId, floor, new Rect(xi - width + 1, yi - height + 1, width, height), dir);
		}

		/// <summary>フロアエリアを追加する工事を始める</summary>
		public ConstructArea AddFloorArea(int areaId, int floor)
		{
			addFloorAreaCount_++;
			Rect rect = MapLayout.GetAreaRect(areaId).ToUpLeftAnchor();
			return StartAddConstruct(ExpandableArea.TYPE_FLOOR_AREA, areaId, floor, rect, GameObject.DIR_UP);
		}

		private ConstructArea StartAddConstruct(int areaType, int areaId, int floor, Rect rect, int dir)
		{
			Area area = SearchExpandableArea(areaId, floor);
			if (area != null)
			{
				expandableAreas_.Remove(area);
			}
			ClearOverwrite(floor);
			// 工事中はエリアを未開拓のチップにしておく
			Rect areaRect = MapLayout.GetAreaRect(areaId).ToUpLeftAnchor();
			for (int yi = areaRect.y; yi < areaRect.y + areaRect.height; yi++)
			{
				for (int xi = areaRect.x; xi < areaRect.x + areaRect.width; xi++)
				{
					SetGroundChip(floor, xi, yi, apdat_.hideChip_, 0);
				}
			}
			Floor f = floor_[floor];
			f.openedAreasNum_ = JMin(JMax(f.openedAreasNum_, areaId + 2), MapLayout.AREA_NUM);
			ConstructArea ca = new ConstructArea(ConstructArea.TYPE_ADD, areaType, floor, areaId, dir, rect);
			constructAreas_.Add(ca);
			Refresh();
			return ca;
		}

		/// <summary>エリアを dir の方向に延長する工事を始める</summary>
		public void ExpandArea(ExpandableArea area, int dir)
		{
			if (dir < 0 || !CanExpand(area, dir))
			{
				return;
			}
			expandCount_++;
			ConstructArea ca = new ConstructArea(ConstructArea.TYPE_EXPAND, area.GetAreaType(), area.floor_, area.areaId_, dir, new Rect(area.expandableRects_[dir]));
			constructAreas_.Add(ca);
			Refresh();
		}

		/// 工事を進める
		public void UpdateExpandConstruct()
		{
			for (int i = constructAreas_.Size() - 1; i >= 0; i--)
			{
				ConstructArea ca = constructAreas_.ElementAt(i);
				if (++ca.frame_ >= ConstructArea.FRAME_MAX)
				{
					CompleteConstruct(ca);
				}
			}
		}

		/// 工事をすぐに終わらせる
		public void CompleteExpandConstruct(int areaType, int floor, int areaId, int dir)
		{
			ConstructArea ca = SearchConstructArea(areaType, floor, areaId, dir);
			if (ca != null)
			{
				CompleteConstruct(ca);
			}
		}

		private void CompleteConstruct(ConstructArea ca)
		{
			constructAreas_.Remove(ca);
			Rect r = ca.rect_;
			int floor = ca.floor_;
			bool platform = ca.areaType_ == ExpandableArea.TYPE_PLATFORM;
			int chipId = platform ? MapLayout.CHIP_PLATFORM : apdat_.floorChip_;
			int frame = platform ? 0 : GetFloorChipFrame(floor);
			for (int yi = r.y; yi < r.y + r.height; yi++)
			{
				for (int xi = r.x; xi < r.x + r.width; xi++)
				{
					SetGroundChip(floor, xi, yi, chipId, frame);
				}
			}
			int right = r.x + r.width - 1;
			int bottom = r.y + r.height - 1;
			if (ca.type_ == ConstructArea.TYPE_ADD)
			{
				if (platform)
				{
					// 線路はマップの端から端まで
					int railYi = (ca.dir_ == GameObject.DIR_UP) ? r.y - 1 : bottom + 1;
					for (int xi = 0; xi < GetWidthNum(floor); xi++)
					{
						SetGroundChip(floor, xi, railYi, MapLayout.CHIP_RAIL, 0);
					}
					Platform p = new Platform(this, ca.areaId_, floor, right, bottom, r.width, r.height, ca.dir_);
					p.platformNo_ = NextPlatformNo();
					platforms_.Add(p);
					SetRouteNoneFlag(p);
				}
				else
				{
					floorAreas_.Add(new FloorArea(this, ca.areaId_, floor, right, bottom, r.width, r.height));
				}
			}
			else
			{
				ExpandableArea area = platform ? (ExpandableArea)SearchPlatform(floor, ca.areaId_) : SearchFloorArea(floor, ca.areaId_);
				if (area != null)
				{
					if (ca.dir_ == GameObject.DIR_RIGHT)
					{
						area.xi_ += r.width;
					}
					area.width_ += r.width;
					ResetExpandableRects(area);
					if (platform && area is Platform p && p.Route == Platform.NO_ROUTE)
					{
						SetRouteNoneFlag(p);
					}
				}
			}
			Refresh();
		}

		private FloorArea SearchFloorArea(int floor, int areaId)
		{
			foreach (FloorArea area in floorAreas_)
			{
				if (area.floor_ == floor && area.areaId_ == areaId)
				{
					return area;
				}
			}
			return null;
		}

		/// 延長したあとの延長できる範囲（ExpandableArea の作成時と同じ形）
		private void ResetExpandableRects(ExpandableArea area)
		{
			Rect right = area.expandableRects_[GameObject.DIR_RIGHT];
			right.x = area.xi_ + 1;
			right.y = area.yi_ - area.height_ + 1;
			right.width = ExpandableArea.EXPAND_WIDTH;
			right.height = area.height_;
			Rect left = area.expandableRects_[GameObject.DIR_LEFT];
			left.x = area.xi_ - area.width_ + 1 - ExpandableArea.EXPAND_WIDTH;
			left.y = area.yi_ - area.height_ + 1;
			left.width = ExpandableArea.EXPAND_WIDTH;
			left.height = area.height_;
			for (int dir = 0; dir < 4; dir++)
			{
				area.ClampWidth(this, dir);
			}
		}

		private int NextPlatformNo()
		{
			int no = 0;
			while (GetPlatform(no) != null)
			{
				no++;
			}
			return no;
		}

		/// ホームを置いたときの見た目を出す（プラットフォームモード）
		public void PreviewExpandPlatform(int areaId, int floor, int dir)
		{
			ClearOverwrite(floor);
			Area area = SearchExpandableArea(areaId, floor);
			if (area == null)
			{
				return;
			}
			Rect rect = area.rect_.ToUpLeftAnchor();
			int railYi = (dir == GameObject.DIR_UP) ? rect.y : rect.y + rect.height - 1;
			for (int yi = rect.y; yi < rect.y + rect.height; yi++)
			{
				for (int xi = 0; xi < GetWidthNum(floor); xi++)
				{
					MapChip chip = GetMapChipAt(floor, xi, yi);
					if (chip == null || chip.building_ != null)
					{
						continue;
					}
					if (yi == railYi)
					{
						chip.overwriteModelId_ = MapLayout.CHIP_RAIL;
					}
					else if (xi >= rect.x && xi < rect.x + rect.width)
					{
						chip.overwriteModelId_ = MapLayout.CHIP_PLATFORM;
					}
					else
					{
						continue;
					}
					chip.overwriteFrame_ = 0;
				}
			}
		}

		public void ClearOverwrite(int floor)
		{
			foreach (MapChip[] row in floor_[floor].mapchips_)
			{
				foreach (MapChip chip in row)
				{
					chip.overwriteModelId_ = -1;
					chip.overwriteFrame_ = -1;
				}
			}
		}

		//===================================================
		// 費用・回数
		//===================================================

		public int GetAddAreaCost()
		{
			MapData md = GetMapData();
			return AppData.Clamp(md.addAreaCostMin_ + md.addAreaCostUpStep_ * GetAddAreaCount(), md.addAreaCostMin_, JMax(md.addAreaCostMin_, md.addAreaCostMax_));
		}

		public int GetExpandCost()
		{
			MapData md = GetMapData();
			return AppData.Clamp(md.expandCostMin_ + md.expandCostUpStep_ * expandCount_, md.expandCostMin_, JMax(md.expandCostMin_, md.expandCostMax_));
		}

		public int GetAddFloorCost()
		{
			MapData md = GetMapData();
			return md.addFloorCost_ + md.addFloorUpCost_ * floorAddCount_;
		}

		public int GetAddAreaCount()
		{
			return addPlatformCount_ + addFloorAreaCount_;
		}

		public int GetAddPlatformCount()
		{
			return addPlatformCount_;
		}

		public int GetAddFloorAreaCount()
		{
			return addFloorAreaCount_;
		}

		public int GetExpandCount()
		{
			return expandCount_;
		}

		//===================================================
		// 入口・背景・街
		//===================================================

		public int GetEntranceNum()
		{
			return JMin(entranceLevel_ + 1, GetEntranceMax());
		}

		/// 入口の数の上限（置き場所の数と MapData の入口の数）
		private int GetEntranceMax()
		{
			int max = MapLayout.ENTRANCE_POS.Length;
			MapData md = GetMapData();
			if (md.entrances_ != null && md.entrances_.Length > 0)
			{
				max = JMin(max, md.entrances_.Length);
			}
			return max;
		}

		/// 入口を一つ増やす
		public void LevelEntranceUp()
		{
			if (entranceLevel_ + 1 < GetEntranceMax())
			{
				entranceLevel_++;
			}
			UpdateEntrances();
			Refresh();
		}

		/// 背景を一段階進める
		public void LevelBackgroundUp()
		{
			MapData md = GetMapData();
			if (md.backgrounds_ != null && backgroundLevel_ + 1 < md.backgrounds_.Length)
			{
				backgroundLevel_++;
			}
		}

		private void UpdateEntrances()
		{
			Floor ground = floor_[groundFloorIndex_];
			int entranceNum = GetEntranceNum();
			for (int i = 0; i < entranceNum; i++)
			{
				int xi = MapLayout.ENTRANCE_POS[i][0];
				int yi = MapLayout.ENTRANCE_POS[i][1];
				MapChip chip = ground.mapchips_[yi][xi];
				chip.flag_ = BitUtil.On(chip.flag_, MapChip.FLAG_HUMAN_APPEAR);
				// 通りまで歩けるようにする
				for (int y = yi; y <= MapLayout.STREET_ROW; y++)
				{
					if (ground.mapchips_[y][xi].building_ == null)
					{
						ground.mapchips_[y][xi].SetModelId(MapLayout.CHIP_GROUND, 0);
					}
				}
			}
		}

		/// 街の特色の値（マップの値 + 路線の値）
		public int GetAttributeValue(int attribute)
		{
			if (attribute <= 0)
			{
				return 0;
			}
			MapData md = GetMapData();
			int value = 0;
			if (md.attributes_ != null && attribute - 1 < md.attributes_.Length)
			{
				value = md.attributes_[attribute - 1];
			}
			foreach (Platform platform in platforms_)
			{
				if (platform.Route != Platform.NO_ROUTE)
				{
					value += apdat_.routeData_[platform.Route].GetAttributeValue(attribute);
				}
			}
			return value;
		}

		//===================================================
		// 人
		//===================================================

		/// 駅にいるお客（通り抜けと降りた人を除く）
		public int TotalCustomers()
		{
			int count = 0;
			foreach (Human human in allHumans_)
			{
				if (!human.Check(Human.FLAG_THROUGH) && !human.Check(Human.FLAG_ARRIVED))
				{
					count++;
				}
			}
			return count;
		}

		public Human SearchVip()
		{
			foreach (Human human in allHumans_)
			{
				if (human.Check(Human.FLAG_VIP) && human.Visible())
				{
					return human;
				}
			}
			return null;
		}

		/// 設備の品質の平均
		public int AverageQuality()
		{
			if (facilities_.IsEmpty())
			{
				return 0;
			}
			int sum = 0;
			foreach (Building building in facilities_)
			{
				sum += building.GetQuality(true);
			}
			return sum / facilities_.Size();
		}

		//===================================================
		// 表示範囲・更新
		//===================================================

		/// 表示してよい範囲を計算しなおす
		public void UpdateViewRange()
		{
			int w = MapLayout.WIDTH;
			int h = MapLayout.HEIGHT;
			if (floor_ != null && floor_.Length > 0)
			{
				w = GetWidthNum(0);
				h = GetHeightNum(0);
			}
			int minX = apdat_.GetIsometricX(0, h - 1) - VIEW_MARGIN;
			int maxX = apdat_.GetIsometricX(w - 1, 0) + 60 + VIEW_MARGIN;
			int minY = apdat_.GetIsometricY(0, 0) - GetFloorHeight(floor_.Length - 1) - VIEW_MARGIN * 2;
			int maxY = apdat_.GetIsometricY(w - 1, h - 1) + 30 + VIEW_MARGIN;
			viewX_ = minX;
			viewY_ = minY;
			viewW_ = maxX - minX;
			viewH_ = maxY - minY;
		}

		/// 建物やエリアが変わったあとの更新
		private void Refresh()
		{
			UpdateAreaChips();
			UpdateViewFlags();
			humanAppearChips_.RemoveAllElements();
			foreach (MapChip[] row in floor_[groundFloorIndex_].mapchips_)
			{
				foreach (MapChip chip in row)
				{
					if (chip.IsHumanAppearPoint())
					{
						humanAppearChips_.Add(chip);
					}
				}
			}
			UpdateLand();
			UpdateDepth();
			UpdateViewRange();
		}

		/// 追加を待つエリアのチップ（順番が来たものは拡張チップ、まだのものは未開拓チップ）
		private void UpdateAreaChips()
		{
			foreach (Area area in expandableAreas_)
			{
				int chipId = IsAddable(area) ? apdat_.expandableChip_ : apdat_.hideChip_;
				Rect rect = area.rect_.ToUpLeftAnchor();
				for (int yi = rect.y; yi < rect.y + rect.height; yi++)
				{
					for (int xi = rect.x; xi < rect.x + rect.width; xi++)
					{
						MapChip chip = GetMapChipAt(area.floor_, xi, yi);
						if (chip == null || chip.building_ != null)
						{
							continue;
						}
						int id = chip.GetModelId(false);
						if (id == apdat_.hideChip_ || id == apdat_.expandableChip_)
						{
							chip.SetModelId(chipId, 0);
						}
					}
				}
			}
		}

		/// 拡張できる場所に VIEWFLAG_EXPANDABLE を立てる
		private void UpdateViewFlags()
		{
			foreach (Floor floor in floor_)
			{
				foreach (MapChip[] row in floor.mapchips_)
				{
					foreach (MapChip chip in row)
					{
						chip.ViewFlagOff(MapChip.VIEWFLAG_EXPANDABLE);
					}
				}
			}
			foreach (Area area in expandableAreas_)
			{
				if (IsAddable(area))
				{
					Rect rect = area.rect_.ToUpLeftAnchor();
					SetViewFlag(area.floor_, rect.x, rect.y, rect.width, rect.height, MapChip.VIEWFLAG_EXPANDABLE);
				}
			}
			for (int dir = 0; dir < 4; dir++)
			{
				foreach (Platform platform in platforms_)
				{
					if (CanExpand(platform, dir))
					{
						Rect rect = platform.expandableRects_[dir];
						SetViewFlag(platform.floor_, rect.x, rect.y, rect.width, rect.height, MapChip.VIEWFLAG_EXPANDABLE);
					}
				}
				foreach (FloorArea area in floorAreas_)
				{
					if (CanExpand(area, dir))
					{
						Rect rect = area.expandableRects_[dir];
						SetViewFlag(area.floor_, rect.x, rect.y, rect.width, rect.height, MapChip.VIEWFLAG_EXPANDABLE);
					}
				}
			}
		}

		private void SetViewFlag(int floor, int left, int top, int width, int height, int bits)
		{
			for (int yi = top; yi < top + height; yi++)
			{
				for (int xi = left; xi < left + width; xi++)
				{
					MapChip chip = GetMapChipAt(floor, xi, yi);
					if (chip != null)
					{
						chip.ViewFlagOn(bits);
					}
				}
			}
		}

		private void SetGroundChip(int floor, int xi, int yi, int modelId, int frame)
		{
			MapChip chip = GetMapChipAt(floor, xi, yi);
			if (chip == null || chip.building_ != null)
			{
				return;
			}
			chip.SetModelId(modelId, frame);
			chip.BuildEnd(true);
		}

		/// 歩いてつながっている土地ごとに landId_ をふる（階段・エレベーターで上下の階もつなぐ）
		private void UpdateLand()
		{
			int w = GetWidthNum(0);
			int h = GetHeightNum(0);
			int size = w * h;
			int[] parent = new int[floor_.Length * size];
			for (int i = 0; i < parent.Length; i++)
			{
				parent[i] = IsLand(floor_[i / size].mapchips_[i % size / w][i % w]) ? i : -1;
			}
			for (int f = 0; f < floor_.Length; f++)
			{
				for (int yi = 0; yi < h; yi++)
				{
					for (int xi = 0; xi < w; xi++)
					{
						int i = f * size + yi * w + xi;
						if (parent[i] == -1)
						{
							continue;
						}
						if (xi + 1 < w && parent[i + 1] != -1)
						{
							Union(parent, i, i + 1);
						}
						if (yi + 1 < h && parent[i + w] != -1)
						{
							Union(parent, i, i + w);
						}
					}
				}
			}
			foreach (Stair stair in stairs_)
			{
				MapChip a = stair.downStairStartChip_;
				MapChip b = stair.downStairEndChip_;
				int ia = a.floor_ * size + a.yi_ * w + a.xi_;
				int ib = b.floor_ * size + b.yi_ * w + b.xi_;
				if (parent[ia] != -1 && parent[ib] != -1)
				{
					Union(parent, ia, ib);
				}
			}
			int[] ids = new int[parent.Length];
			int next = 0;
			for (int i = 0; i < parent.Length; i++)
			{
				ids[i] = -1;
			}
			for (int i = 0; i < parent.Length; i++)
			{
				MapChip chip = floor_[i / size].mapchips_[i % size / w][i % w];
				if (parent[i] == -1)
				{
					chip.landId_ = -1;
					continue;
				}
				int root = Find(parent, i);
				if (ids[root] == -1)
				{
					ids[root] = next++;
				}
				chip.landId_ = (short)ids[root];
			}
		}

		private bool IsLand(MapChip chip)
		{
			if (chip.building_ != null)
			{
				return true;
			}
			ChipModel model = chip.GetModel(false);
			if (model == null || model.IsEmptyChip() || model.type_ == ChipModel.TYPE_RAIL)
			{
				return false;
			}
			int id = model.id_;
			return id != apdat_.hideChip_ && id != apdat_.expandableChip_ && id != apdat_.wildChip_;
		}

		private static int Find(int[] parent, int i)
		{
			while (parent[i] != i)
			{
				parent[i] = parent[parent[i]];
				i = parent[i];
			}
			return i;
		}

		private static void Union(int[] parent, int a, int b)
		{
			int ra = Find(parent, a);
			int rb = Find(parent, b);
			if (ra != rb)
			{
				parent[rb] = ra;
			}
		}

		/// 描画の奥行き（上の階・手前ほど大きい）
		private void UpdateDepth()
		{
			for (int f = 0; f < floor_.Length; f++)
			{
				MapChip[][] chips = floor_[f].mapchips_;
				int span = GetWidthNum(f) + GetHeightNum(f);
				for (int yi = 0; yi < chips.Length; yi++)
				{
					for (int xi = 0; xi < chips[yi].Length; xi++)
					{
						chips[yi][xi].depth_ = (f * span + xi + yi) * 1000;
					}
				}
			}
		}

		//===================================================
		// セーブ・ロード
		//===================================================

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, dataId_);
			StreamUtil.WriteInt(stream, groundFloorIndex_);
			StreamUtil.WriteInt(stream, floor_.Length);
			for (int f = 0; f < floor_.Length; f++)
			{
				StreamUtil.WriteInt(stream, floorStates_[f]);
				floor_[f].Serialize(stream);
			}
			// 建物（位置とモデルはここで書く）
			StreamUtil.WriteInt(stream, buildings_.Size());
			foreach (Building b in buildings_)
			{
				MapChip p = b.mapchip_;
				StreamUtil.WriteInt(stream, b.model_.id_);
				StreamUtil.WriteInt(stream, p.floor_);
				StreamUtil.WriteInt(stream, p.xi_);
				StreamUtil.WriteInt(stream, p.yi_);
				StreamUtil.WriteInt(stream, b.mapchips_[0].Length);
				StreamUtil.WriteInt(stream, b.mapchips_.Length);
				b.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, platforms_.Size());
			foreach (Platform platform in platforms_)
			{
				platform.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, floorAreas_.Size());
			foreach (FloorArea area in floorAreas_)
			{
				area.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, expandableAreas_.Size());
			foreach (Area area in expandableAreas_)
			{
				area.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, constructAreas_.Size());
			foreach (ConstructArea ca in constructAreas_)
			{
				StreamUtil.WriteInt(stream, ca.type_);
				StreamUtil.WriteInt(stream, ca.areaType_);
				StreamUtil.WriteInt(stream, ca.floor_);
				StreamUtil.WriteInt(stream, ca.areaId_);
				StreamUtil.WriteInt(stream, ca.dir_);
				StreamUtil.WriteInt(stream, ca.frame_);
				ca.rect_.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, entranceLevel_);
			StreamUtil.WriteInt(stream, backgroundLevel_);
			StreamUtil.WriteInt(stream, addPlatformCount_);
			StreamUtil.WriteInt(stream, addFloorAreaCount_);
			StreamUtil.WriteInt(stream, expandCount_);
			StreamUtil.WriteInt(stream, floorAddCount_);
		}

		/// 読み込んだあとに Setup() を呼ぶこと
		public void Deserialize(InputStream stream)
		{
			init_ = false;
			dataId_ = StreamUtil.ReadInt(stream);
			groundFloorIndex_ = StreamUtil.ReadInt(stream);
			int floorNum = StreamUtil.ReadInt(stream);
			floor_ = new Floor[floorNum];
			floorStates_ = new int[floorNum];
			for (int f = 0; f < floorNum; f++)
			{
				floorStates_[f] = StreamUtil.ReadInt(stream);
				floor_[f] = new Floor(this, f);
				floor_[f].Deserialize(stream);
			}
			buildings_.RemoveAllElements();
			facilities_.RemoveAllElements();
			ticketMachines_.RemoveAllElements();
			enterWickets_.RemoveAllElements();
			exitWickets_.RemoveAllElements();
			int n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++)
			{
				ChipModel model = apdat_.chipModels_[StreamUtil.ReadInt(stream)];
				int floor = StreamUtil.ReadInt(stream);
				int xi = StreamUtil.ReadInt(stream);
				int yi = StreamUtil.ReadInt(stream);
				int width = StreamUtil.ReadInt(stream);
				int height = StreamUtil.ReadInt(stream);
				Building building = new Building(this, GetChipsInRect(floor, xi, yi, width, height), model, 0);
				building.Deserialize(stream);
				PlaceBuilding(building);
			}
			platforms_.RemoveAllElements();
			n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++)
			{
				Platform platform = new Platform(this);
				platform.Deserialize(stream);
				platforms_.Add(platform);
			}
			floorAreas_.RemoveAllElements();
			n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++)
			{
				FloorArea area = new FloorArea();
				area.Deserialize(stream);
				floorAreas_.Add(area);
			}
			expandableAreas_.RemoveAllElements();
			n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++)
			{
				Area area = new Area();
				area.Deserialize(stream);
				expandableAreas_.Add(area);
			}
			constructAreas_.RemoveAllElements();
			n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++)
			{
				int type = StreamUtil.ReadInt(stream);
				int areaType = StreamUtil.ReadInt(stream);
				int floor = StreamUtil.ReadInt(stream);
				int areaId = StreamUtil.ReadInt(stream);
				int dir = StreamUtil.ReadInt(stream);
				int frame = StreamUtil.ReadInt(stream);
				Rect rect = new Rect();
				rect.Deserialize(stream);
				ConstructArea ca = new ConstructArea(type, areaType, floor, areaId, dir, rect);
				ca.frame_ = frame;
				constructAreas_.Add(ca);
			}
			entranceLevel_ = StreamUtil.ReadInt(stream);
			backgroundLevel_ = StreamUtil.ReadInt(stream);
			addPlatformCount_ = StreamUtil.ReadInt(stream);
			addFloorAreaCount_ = StreamUtil.ReadInt(stream);
			expandCount_ = StreamUtil.ReadInt(stream);
			floorAddCount_ = StreamUtil.ReadInt(stream);
			allHumans_ = new Vector<Human>();
		}

		private static int JMax(int a, int b)
		{
			return a > b ? a : b;
		}

		private static int JMin(int a, int b)
		{
			return a < b ? a : b;
		}

		private static int JAbs(int a)
		{
			return a < 0 ? -a : a;
		}
	}
}
