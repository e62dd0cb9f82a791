/*
 * Answers per-map and system questions for the rest of the game from the two save records
 * (sysSave_ and save_) plus the loaded map and model tables. It covers ad and review flags, play
 * time, the year counter and chip-model affinity lookups. It also handles surface/underground
 * affinity between car models and platforms, item and map-text lists, wall tests between
 * neighbouring chips, display settings, trader filtering, a ten-slot build history and coin
 * pricing. Most values are read straight from fixed slots in the save int and long arrays, so a
 * slot's meaning is shared with whatever code writes it.
 */
using System;
using System.Linq;
using ext;
using ext.util;
using game;
using java.io;
using java.util;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.common;
using kairo.common.cfg;
using data;
using form;
using game;
using surface;

namespace main{
	public partial class AppData : SaveRecorder{

		/// <summary>
		/// Returns false while the system save is not loaded; otherwise ads are on only while slot
		/// 20 is zero.
		/// </summary>
		public bool IsAdEnabled(){
			if(sysSave_ == null){
				return false;
			}
			return sysSave_.ints[20] == 0;
		}
		public long GetAdElapsedTimeMillis(){
			return GetPlayTime() - sysSave_.lngs[6];
		}
		public bool IsReviewed(){
			return sysSave_.ints[18] == 0;
		}
		public bool HasReviewedCoinGotten(){
			return sysSave_.ints[19] == 0;
		}
		public static long GetTimeMillis(){
			return ClockTime.GetTime();
		}
		/// <summary>
		/// Play time is the stored total in lngs[8] plus the clock time since the stamp in lngs[7];
		/// for example lngs[8]=5000, lngs[7]=1000 and a clock of 3000 give 7000.
		/// </summary>
		public long GetPlayTime(){
			return sysSave_.lngs[8] + (GetTimeMillis() - sysSave_.lngs[7]);
		}

		/// <summary>
		/// affinityTable_[modelId1] lists indices into affinityData_, and the first entry whose
		/// second model matches is returned, or null. Only modelId1's list is searched, so the pair
		/// (a, b) is found only if it is listed under a.
		/// </summary>
		public AffinityData SearchChipModelAffinity(int modelId1, int modelId2) {
			int[] indies = affinityTable_[modelId1];
			foreach (int index in indies) {
				AffinityData dat = affinityData_[index];
				if (dat.chipModel2_ == modelId2) {
					return dat;
				}
			}
			return null;
		}

		public bool CheckChipModelAffinity(int modelId1, int modelId2) {
			return SearchChipModelAffinity(modelId1, modelId2) != null;
		}

		public int GetYear() {
			return sysSave_.ints[21];
		}

		public void AddYear(int year) {
			sysSave_.ints[21] += year;
		}

		/// <summary>
		/// Subtraction clamps at zero, so year 2 minus 5 leaves 0; AddYear has no upper clamp.
		/// </summary>
		public void SubYear(int year) {
			sysSave_.ints[21] = ClampMin(sysSave_.ints[21] - year, 0);
		}

		/// <summary>
		/// Returns 0 when no platform serves the route. A route carrying flag 2 on a floor at or
		/// above the ground floor index gives 1. A route without flag 2 on a floor below that index
		/// gives 2.
		/// </summary>
		public int GetGroundUnderAffinity(RouteData route) {
			int platformNo = game.TrainManager.GetInstance().SearchPlatformNoOfRoute(route.id_);
			if (platformNo == -1) {
				return 0;
			}
			Platform pl = apdat_.map_.GetPlatform(platformNo);
			if (route.Check(2)) {
				if (pl.floor_ >= apdat_.map_.GetGroundFloorIndex()) {
					return 1;
				}
			} else {
				if (pl.floor_ < apdat_.map_.GetGroundFloorIndex()) {
					return 2;
				}
			}
			return 0;
		}

		/// <summary>
		/// Models with flag 1 always give 0. Type 2 models give 1 when a checked condition is
		/// false, and other types give 2 when a checked condition is true. For example type 2 with
		/// checkRoute true and isMetroRoute false gives 1. With both check flags false the result
		/// is 0.
		/// </summary>
		public int GetGroundUnderAffinity(int carModelId, bool isMetroRoute, bool isUnderground, bool checkRoute, bool checkFloor) {
			CarModel model = carModels_[carModelId];
			if (model.Check(1)) {
				return 0;
			}
			if (model.type_ == 2) {
				if ((checkRoute && !isMetroRoute) || (checkFloor && !isUnderground)) {
					return 1;
				}
			} else {
				if ((checkRoute && isMetroRoute) || (checkFloor && isUnderground)) {
					return 2;
				}
			}
			return 0;
		}

		/// <summary>
		/// A missing platform or a platform with no route (-1) gives 0; otherwise both route and
		/// floor are checked.
		/// </summary>
		public int GetGroundUnderAffinity(int carModelId, int platformNo) {
			CarModel model = carModels_[carModelId];
			if (model.Check(1)) {
				return 0;
			}
			Platform pl = map_.GetPlatform(platformNo);
			if (pl == null || pl.Route == -1) {
				return 0;
			}
			RouteData route = apdat_.routeData_[pl.Route];
			bool isMetroRoute = route.Check(2);
			bool isUnderground = pl.floor_ < map_.GetGroundFloorIndex();
			return GetGroundUnderAffinity(carModelId, isMetroRoute, isUnderground, true, true);
		}

		/// <summary>
		/// The result is sized by carModels_.Length and indexed by position in carModelIds, not by
		/// model id, so trailing entries stay 0. A missing platform or route returns all zeros.
		/// </summary>
		public int[] GetGroundUnderAffinities(int[] carModelIds, int platformNo, bool checkRoute, bool checkFloor) {
			int[] affinities = new int[carModels_.Length];
			Lib.InitArray(affinities, 0);
			Platform pl = map_.GetPlatform(platformNo);
			if (pl == null || pl.Route == -1) {
				return affinities;
			}
			RouteData route = apdat_.routeData_[pl.Route];
			bool isMetroRoute = route.Check(2);
			bool isUnderground = pl.floor_ < map_.GetGroundFloorIndex();
			for (int i = 0; i < carModelIds.Length; i++) {
				affinities[i] = GetGroundUnderAffinity(carModelIds[i], isMetroRoute, isUnderground, checkRoute, checkFloor);
			}
			return affinities;
		}

		/// <summary>
		/// Element 1 of the frame's first sprite is the image number, and -1 means the frame has no
		/// image.
		/// </summary>
		public Image GetImage(Seb seb, int frame) {
			int[] spr = seb.GetSprite(frame, 0);
			int imageNo = spr[1];
			if (imageNo == -1) {
				return null;
			}
			return seb.GetManager().img[imageNo];
		}

		public int GetTownLevel() {
			return save_.ints[22];
		}

		/// <summary>
		/// Returns the index of the first SUB_MENU group that contains subMenu. Sub menu 24 falls
		/// back to group 2 only when no group lists it; anything else unmatched gives -1.
		/// </summary>
		public int GetMainMenu(int subMenu) {
			for (int i = 0; i < SubForm.SUB_MENU.Length; i++) {
				foreach (int sub in SubForm.SUB_MENU[i]) {
					if (sub == subMenu) {
						return i;
					}
				}
			}
			if (subMenu == 24) {
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Skips items with state 0 or a nonzero category, and also non-zero types when
		/// equipmentOnly is set. In-stock items come first, then out-of-stock ones, each keeping
		/// itemData_ order.
		/// </summary>
		public Vector MakeItemList(bool equipmentOnly) {
			Vector<ItemData> stockOk = new Vector<ItemData>();
			Vector<ItemData> stockNg = new Vector<ItemData>();
			foreach (ItemData item in itemData_) {
				//no disply
				if (item.state_ == 0) {
					continue;
				}
				if (item.category_ != 0) {
					continue;
				}
				if (equipmentOnly && item.type_ != 0) {
					continue;
				}
				if (item.GetStock() > 0) {
					stockOk.Add(item);
				} else {
					stockNg.Add(item);
				}
			}
			Vector sortedVect = new Vector();
			foreach (object o in stockOk) {
				sortedVect.Add(o);
			}
			foreach (object o in stockNg) {
				sortedVect.Add(o);
			}
			return sortedVect;
		}

		/// <summary>
		/// Takes the first entry whose termYears_ is at least termYear, then every later entry
		/// whose termYears_ is at most termYear, and stops. For example terms [1,3,5,2] with
		/// termYear 3 give [3,2].
		/// </summary>
		public Vector<MapTextData> MakeMapTextVector(int[] mapTexts, int termYear) {
			Vector<MapTextData> vect = new Vector<MapTextData>();
			for (int i = 0; i < mapTexts.Length; i++) {
				int id = mapTexts[i];
				MapTextData mapTextData = mapTextData_[id];
				if (mapTextData.termYears_ >= termYear) {
					vect.Add(mapTextData);
					for (int j = i + 1; j < mapTexts.Length; j++) {
						int jd = mapTexts[j];
						MapTextData jmapTextData = mapTextData_[jd];
						if (jmapTextData.termYears_ <= termYear) {
							vect.Add(jmapTextData);
						}
					}
					break;
				}
			}
			//どれにも該当しなかった場合，いちばん新しいものをいれておく
			if (vect.IsEmpty()) {
				int lastIndex = mapTexts.Length - 1;
				int id = mapTexts[lastIndex];
				vect.Add(mapTextData_[id]);
			}
			return vect;
		}

		/// <summary>
		/// A null neighbour gives true. Neighbour model types 7 and 2 give false, as does a
		/// neighbour tagged 6 whose frame / 2 equals dir (frames 0–1 map to direction 0, 2–3 to
		/// direction 1). Neighbours whose model has flag 32 also give false.
		/// </summary>
		public bool CheckWall(MapChip chip, MapChip neighborChip, int dir) {
			if (neighborChip == null) {
				return true;
			}
			if (neighborChip.GetModelType(false) == 7) {
				return false;
			}
			if (neighborChip.GetModelType(false) == 2) {
				return false;
			}
			int neighborTag = neighborChip.GetModelType(true);
			if (neighborTag == 6) {
				int neighborFrame = neighborChip.GetFrame();
				int neighborDir = neighborFrame / 2;
				if (neighborDir == dir) {
					return false;
				}
			}
			// A type 2 chip with frame 1 or 2 rejects type 1 neighbours, and also rejects
			// neighbours in another column unless they are tagged 6.
			if (chip.GetModelType(false) == 2) {
				if ((chip.GetFrame(false) == 1 && neighborChip.GetModelType(false) == 1)
					|| (chip.GetFrame(false) == 2 && neighborChip.GetModelType(false) == 1)) {
					return false;
				}
				if (neighborChip.xi_ != chip.xi_ && neighborTag != 6) {
					//直線のみ
					return false;
				}
			}
			if (neighborChip.GetModel(false).Check(32)) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Setting 0, 1 and 2 select 100, 75 and 50 percent; any other value leaves the scale
		/// untouched.
		/// </summary>
		public void ChangeResolution() {
			int selectRatio = save_.ints[51];
			IApplication app = IApplication.GetCurrentApp();
			if (selectRatio == 0) {
				app.SetResolutionScaleRatio(100);
			} else if (selectRatio == 1) {
				app.SetResolutionScaleRatio(75);
			} else if (selectRatio == 2) {
				app.SetResolutionScaleRatio(50);
			}
		}
		public bool SupportsResolutionChange() {
			return true;
		}

		/// <summary>
		/// Setting 0, 1 and other values pick limits 100, 50 and 30. Each human's bit 32768 is
		/// cleared when Lib.Hits(limit) succeeds and set otherwise. The bits are re-rolled on every
		/// call.
		/// </summary>
		public void ChangeHumanDrawCut() {
			int draw = sysSave_.ints[33];
			int limit;
			if (draw == 0) {
				limit = 100;
			} else if (draw == 1) {
				limit = 50;
			} else {
				limit = 30;
			}
			foreach (Human hm in map_.allHumans_) {
				if (Lib.Hits(limit)) {
					hm.BitOff(32768);
				} else {
					hm.BitOn(32768);
				}
			}
		}

		/// <summary>
		/// A trader qualifies when its type matches the building model's trader type, its town
		/// level does not exceed save slot 18, and its chip quality does not exceed the building's
		/// quality.
		/// </summary>
		public Vector<int> MakeAppliedTraderIds(Building building) {
			Vector<int> vect = new Vector<int>();
			foreach (TraderData trader in apdat_.traders_) {
				if (trader.type_ != building.model_.traderType_) {
					continue;
				}
				if (trader.townLevel_ > save_.ints[18]) {
					continue;
				}
				if (trader.chipQuality_ > building.GetQuality(false)) {
					continue;
				}
				vect.Add(trader.id_);
			}
			return vect;
		}

		//ここからーー追記----------------------------20141125
		
		private void InitBuildHistory(){
			// Ten slots, with -1 marking an empty slot.
			buildHistory_ = Lib.CreateIntArray(10,-1);
		}
		
		/// <summary>
		/// An id already present is ignored and keeps its place. Otherwise every entry shifts left,
		/// dropping slot 0, and the new id goes last; for example [...,-1,5] plus 7 becomes
		/// [...,5,7].
		/// </summary>
		public void AddBuildHistory(int chipModelId){
			if(Lib.Search(buildHistory_,chipModelId) != -1){
				return;
			}
			for(int i=0;i<buildHistory_.Length - 1;i++){
				buildHistory_[i] = buildHistory_[i+1];
			}
			buildHistory_[buildHistory_.Length-1] = chipModelId;
		}
		
		//追記-------------------------
		
		public bool IsEventCut(){
			return sysSave_.ints[41] == 1;
		}
		
		/// <summary>
		/// Locked characters are sorted by level, and each one's unlock cost is subtracted from a
		/// running point total. Characters are kept while the remainder stays above zero. For
		/// example 100 points with costs 30, 50, 40 keeps two, since the third leaves -20.
		/// </summary>
		public Vector MakeLevelUnlockableCharacters(data.Character[] characters){
			int point = apdat_.GetPoint();
			return characters.Where(c => c.IsLevelLocked()).OrderBy(c => c.level_).TakeWhile(c => (point -= data.Character.GetLevelUnlockCost(c.level_)) > 0).ToVector();
		}
		
		
		/// <summary>
		/// Season 3 falls back to 2 unless the map data has flag 1. The old chip resource is
		/// disposed and collected before the chips for the chosen season are loaded from record
		/// store 1.
		/// </summary>
		public void ChangeMapChipResource(int season) {
			if (season == 3 && !map_.GetMapData().Check(1)) {
				season = 2;
			}
			if (resChip_ != null) {
				resChip_.Dispose();
				resChip_ = null;
				Lib.GC();
			}
			resChip_ = new ResourceManager(null, null, null, null, null, null, null);
			resChip_.Load(RecordStore.ReadRecord(1, SEASON_CHIPS[season]), 3);
		}
		
		/// <summary>
		/// App type 3 costs 30; every other type costs 20.
		/// </summary>
		public int GetHighspeedModeRentalPrice() {
			if (kairo.common.cfg.Config.APPLI_TYPE == 2) {
				return 20;
			} else if (kairo.common.cfg.Config.APPLI_TYPE == 3) {
				return 30;
			}
			return 20;
		}

		/// <summary>
		/// The cast applies to moneyPrice before the division. For example 55 gives 5, and 5 gives
		/// 0, clamped to 1.
		/// </summary>
		public static int GetBuildCoinPrice(long moneyPrice) {
			return ClampMin((int) moneyPrice / 10, 1);
		}

		/// <summary>
		/// For example year 2 with slot 40 at 50 gives 60 + 60 + 10 = 130.
		/// </summary>
		public int GetCoinPrice() {
			return 60 + (GetYear() * 30) + (sysSave_.ints[40] / 5);
		}

		/// <summary>
		/// The rate is a percentage from costRates_, halved during season 3 and never below 1. For
		/// example a unit price of 130 with num 2 at rate 100 in season 3 gives 260 * 50 / 100 =
		/// 130.
		/// </summary>
		public int GetCoinPrice(int num) {
			int price = GetCoinPrice() * num;
			int rate = game_.costRates_[Game.COST_COIN];
			//クリスマスマップ
			if (IsSeason(3)) {
				rate = rate * 50 / 100;
			}
			rate = ClampMin(rate, 1);
			return price * rate / 100;
		}

		/// <summary>
		/// Ten money per coin, with a minimum of 1.
		/// </summary>
		public int GetMoneyProxyCoin(int money) {
			return ClampMin(money / 10, 1);
		}

		public int GetPointProxyCoin(int point) {
			return point;
		}
	}
}
