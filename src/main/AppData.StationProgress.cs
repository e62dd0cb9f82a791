/*
 * Drives a station's progress. It sets the clock speed by hour, grows population toward town-level
 * thresholds, collects daily rent and rewards with season bonuses, and queues the balloons that
 * show each building's take. It also keeps target-customer slots, rankings and per-map stats, menu
 * unlock and "new" bit flags, and the high-speed mode state. Most state lives in save_.ints, the
 * current game's save, and in sysSave_, the system save with one Property per map plus the menu
 * bit masks. Collection methods queue int[8] balloon records in collectFukidashis_, which AllInit
 * creates; UpdateCollectFukidashi ages and prunes them and DrawCollectFukidashi renders them.
 * AddPopulation caps population at GetNextPopulation, and LevelTownUp raises the level once that
 * cap is reached.
 */
namespace main
{
	using form;
	using kairo.unity.form;
	using kairo.unity.graph;
	using kairo.unity.ui;
	using kairo.unity.util;
	using system.billing;
	using system.billing.ui;
	using data;
	using game;
	using ext.util;
	using java.util;
	using System;

    //-----------------------------------------------------------------------------------
	// アプリケーションの全データ記憶クラス
	//-----------------------------------------------------------------------------------
	public partial class AppData : SaveRecorder
	{
		//-------------------------------------------------------------------------------
		// 時間を進める速度を計算して返す。
		//-------------------------------------------------------------------------------
		private int GetAddTimeRate()
		{
			// Zones 0 to 4 cover hours 6 through 20 and all give 100. Zone 5 covers hours 21 to 5,
			// where the hour itself decides the rate. Example: hour 3 gives 500, hour 23 gives 50,
			// and hours 21 and 22 fall through to 100.
			switch(apdat_.GetTimeZone()){
			case 0:  return 100;	// 早朝
			case 1:  return 100;	// 朝
			case 2:  return 100;	// 昼
			case 3:  return 100;	// 夕方
			case 4:  return 100;	// 夜
			default:
				int hour = GetHour();
				if(hour < 6){
					return 500;		// 深夜
				}
				if(hour >= 23){
					return 50;		// 深夜
				}

				return 100;	// 夕方	
			}
		}

		//-------------------------------------------------------------------------------
		// 現在の時間帯をチェック
		//
		// @return 時間帯
		//-------------------------------------------------------------------------------
		public int GetTimeZone(){
			int hour = GetHour();
			// Buckets the hour as follows: 6 gives 0, 7 gives 1, 8 to 15 give 2, 16 to 18 give 3,
			// 19 to 20 give 4, and every other hour (21 to 23 and 0 to 5) gives 5. GetAddTimeRate
			// relies on zone 5 covering both late night and early morning.
			if(hour == 6){
				return 0;
			}else if(hour == 7){
				return 1;
			}else if(hour >= 8 && hour < 16){
				return 2;
			}else if(hour >= 16 && hour < 19){
				return 3;
			}else if(hour >= 19 && hour < 21){
				return 4;
			}else{
				return 5;
			}
		}

		//-------------------------------------------------------------------------------
		// 人口を加算して、実際に増えた数を返す
		//
		//-------------------------------------------------------------------------------
		public int AddPopulation(int num, bool addMoveNum = true)
		{
			//---------------------------------------
			// 人口を増やす
			//---------------------------------------
			int old = save_.ints[18];
			// Adds first, then caps at the next-level threshold, so population never passes the
			// current level's target. Example: population 950, num 100, cap 1000 stores 1000 and
			// returns 50. A negative num is not floored here, so add comes back negative.
			save_.ints[18] += num;
			save_.ints[18] = ClampMax(save_.ints[18], GetNextPopulation());
			// 実際の増加した数
			int add = save_.ints[18] - old;
			// When addMoveNum is false, population grows without touching the running total in
			// save_.ints[20]. CollectReward type 4 later reports that total as the collected
			// count.
			if(addMoveNum){
				// 累計の増加した数
				save_.ints[20] += add;
			}
			
			return add;
		}
		//-----------------------------------------------------------------------------------
		// 全部初期化する
		//-----------------------------------------------------------------------------------
		public void AllInit()
		{
			// インスタンスを作るだけ
			TrainManager.GetInstance().Init();
			TrainSetManager.GetInstance().Init();
			ResearchManager.GetInstance().Init();
			BalanceRecordManager.GetInstance().Init();
			PopupSystem.GetInstance().Init();
			FukidashiSystem.GetInstance().Init();
			SeasonEventManager.GetInstance().Init();
			TutorialManager.GetInstance().Init();
			ParticleSystem.GetInstance().Init();
			EffectManager.GetInstance().Init();
			// MailManager is set up through a static Init, unlike the singleton
			// GetInstance().Init() calls above.
			MailManager.Init();
			

			// お客様レベルアップポップバッファ
			customerLevelUpPopupBuffer_ = new java.util.Vector<int[]>();
			// みんなふき出し
			collectFukidashis_ = new java.util.Vector<int[]>();
			// プレゼント
			presentPopups_ = new java.util.Vector<int[]>();
			// 料金アップ
			fareUpPopupBuffer_ = new java.util.Vector<int[]>();

			// 作るだけ作っておく
			frmGame_ = new GameForm();

			// (初期値のまま)
			reservedAllInit_ = false;
		}

		//-----------------------------------------------------------------------------------
		// セーブデータが存在すればtrueを返す
		//-----------------------------------------------------------------------------------
		public bool SaveDataExists(int slot)
		{
			// データ存在チェック
			kairo.unity.util.Property p = apdat_.sysSave_.pros[slot];
			// A slot counts as saved when the second int of its system-save Property is not -1.
			// GetMapLastProfits and TotalOtherMapLastProfits pass map data ids as the slot, so the
			// slots line up with map ids.
			return p.ints[1] != -1;
		}

		//-------------------------------------------------------------------------------
		// リソースマネージャを返す
		//
		// @param res   リソースの種類
		//-------------------------------------------------------------------------------
		public ResourceManager GetResourceManager(int res)
		{
			// Maps resource kind codes 3, 18, 9 and 19 to the four resource managers. Any other
			// code returns null, which callers have to handle.
			switch(res){
			case 3:   return resCom_;
			case 18:   return resCom2_;
			case 9:   return resGame_;
			case 19:   return resGame2_;
			}

			return null;
		}

		//-----------------------------------------------------
		// 季節ボーナスを探す
		//-----------------------------------------------------
		public SeasonBonusData SearchSeasonBonus(int season, int type)
		{
			// Linear scan that returns the first entry matching both season and type. With
			// duplicates, the earlier entry in seasonBonusData_ wins; with no match the result is
			// null.
			foreach(SeasonBonusData sd in seasonBonusData_){
				if(sd.season_ != season){
					continue;
				}

				if(sd.type_ != type){
					continue;
				}

				return sd;
			}

			return null;
		}
		
		//-----------------------------------------------------
		// 季節ボーナスの増加分を返す
		//-----------------------------------------------------
		private int GetSeasonBonusGain(SeasonBonusData seasonBonus, int value)
		{
			// value_ is a percentage, and the gain is only the part above 100, using integer
			// division. Example: value_ 120 and value 4500 give 4500*20/100 = 900. Example: value_
			// 105 and value 10 give 0, which is raised to 1. So a matching bonus always adds at
			// least 1.
			int gain = value * (seasonBonus.value_ - 100) / 100;
			return ClampMin(gain, 1);
		}

		//-------------------------------------------------------------------------------
		// 賃料を回収する
		//-------------------------------------------------------------------------------
		public void CollectRent()
		{
			// 回収できるものを探す
			java.util.Vector<Building> facilities = apdat_.map_.facilities_.Where(
				(Building b) => b.GetRent() > 0 && !b.IsConstructing() && !b.IsWanted()
			);

			// リストが空ならメッセージを出して処理を終える
			if(facilities.IsEmpty()){
				// Reached when no facility has positive rent, is finished building and is not
				// IsWanted. The popup is shown, and no sound, money or balloons follow.
				PopupSystem.GetInstance().CreatePopup(
					Popup.Type.Assist, 28, "今日は賃料が回収できませんでした", false, string.Empty);
				return;
			}
			// 音を鳴らす
			ExecEvent(79);

			// 合計賃料
			int	gain = facilities.Select((Building b)=>b.GetRent()).Sum();

			// 季節ボーナス
			int gainBonus = 0;
			// Looks up bonus type 0 for the current season in save_.ints[9]. The bonus applies
			// only when the whole take is at or under effectLimit_, so a larger take gets no bonus
			// at all. Example: with limit 10000, a take of 12000 earns no bonus; it is not capped
			// at 10000.
			SeasonBonusData seasonBonus = SearchSeasonBonus(save_.ints[9], 0);
			if(seasonBonus != null && gain <= seasonBonus.effectLimit_){
				gainBonus = GetSeasonBonusGain(seasonBonus, gain);
			}

			// Money, including the bonus, is added once as a total. The per-building balloons
			// below show each building's own rent without any bonus.
			apdat_.AddMoney(gain + gainBonus);

			// Type 0 marks these balloons as rent, which picks the rent frame sprite and the yen
			// format in DrawCollectFukidashi.
			foreach(Building b in facilities){
				MapChip mapchip = b.mapchip_;
				AddCollectFukidashi(0,  b.GetRent(), mapchip.floor_, mapchip.xi_, mapchip.yi_, mapchip.depth_, b.model_.id_);
			}

			//---------------------------------------
			// メッセージウィンドウ
			//---------------------------------------
			string msg = string.Empty;
			msg += LT("今日の<0>を集計中…", "賃料");
			// YEN formats the total with the "万" unit, and LT localizes the fixed message text.
			msg += "\n<pic=money><co=0000ff>" + YEN("万", gain) + "</co> " + LT("回収しました！");
			if(gainBonus > 0){
				// LT fills placeholders <0>, <1> and <2> from tab-separated parts: season name,
				// percent above 100, and the formatted bonus. seasonBonus cannot be null here,
				// because gainBonus is only set when a bonus was found.
				msg += "\n" + LT("さらに<0>ﾎﾞｰﾅｽ<1>% <2>GET!", SEASON_STRS[save_.ints[9]] + "\t" + (seasonBonus.value_-100) + "\t" + "<pic=money><co=0000ff>" + YEN("万", gainBonus) + "</co>");
			}

			PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist,  28, msg, false, string.Empty);
		}

		//-----------------------------------------------------
		// 報酬を回収する
		//-----------------------------------------------------
		public void CollectReward(int type, bool quiet = false)
		{
			// Reward collection reads maps_[0], while CollectRent reads apdat_.map_.
			var map = maps_[0];
			// Pools facilities, entry wickets, exit wickets and ticket machines into one sequence.
			// On the next line, every building with reward type 3 is restored before filtering, so
			// its type can change and still match the requested type in this same call.
			var buildings = map.facilities_.Concat(map.enterWickets_).Concat(map.exitWickets_).Concat(map.ticketMachines_);

			// 報酬タイプ3のものは元に戻す
			buildings.Where((Building b) => b.GetRewardType() == 3).ForEach((Building b) => b.RestoreRewardType());

			// 回収できるものを探す
			Vector<Building> benefits = buildings.Where((Building b) => 
				b.GetRewardType() == type && b.GetRewardNum() > 0 && !b.IsConstructing() && !b.IsWanted());

			// Each of types 1, 2 and 4 has its own "nothing collected" popup. Any other type
			// returns silently with nothing changed.
			if(benefits.IsEmpty()){
				string msg;
				if(type == 1){
					msg = "今日は利用料が回収できませんでした";
				}else if(type == 2){
					msg = "今日は<pic=lamp>ポイントが回収できませんでした";
				}else if(type == 4){
					msg = "今日は人口が増えませんでした";
				}else{
					return;
				}
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist,  28, msg, false, string.Empty);
				return;
			}

			// Only money (type 1) and points (type 2) play a sound. Population (type 4) is silent.
			if(type == 1){
				// 音を鳴らす
				ExecEvent(78);
			}else if(type == 2){
				// 音を鳴らす
				ExecEvent(77);
			}
			//---------------------------------------------
			// 回収した数を出す
			//---------------------------------------------
			int collect = benefits.Select((Building b)=>b.GetRewardNum()).Sum();
			// For population, the count is the running total in save_.ints[20], not the buildings'
			// reward numbers. Population was already added through AddPopulation as it accrued, so
			// below only the bonus goes into population.
			if(type ==4){
				collect = save_.ints[20];
			}else{
				collect = benefits.Select((Building b)=>b.GetRewardNum()).Sum();
			}

			//---------------------------------------------
			// 季節ボーナスをチェック
			//---------------------------------------------
			int gainBonus = 0;
			// REWARD_SEASON_BONUS_TYPES turns the reward type into the season-bonus type key. The
			// effectLimit_ rule is the same as for rent.
			int rewardType = REWARD_SEASON_BONUS_TYPES[type];
			var seasonBonus = SearchSeasonBonus(save_.ints[9], rewardType);
			if(seasonBonus != null && collect <= seasonBonus.effectLimit_){
				gainBonus = GetSeasonBonusGain(seasonBonus, collect);
			}

			//---------------------------------------------
			// 報酬を加算する
			//---------------------------------------------
			if(type == 1){
				// 金で
				apdat_.AddMoney(collect + gainBonus);
			}else if(type == 2){
				// ポイントで
				apdat_.AddPoint(collect + gainBonus);
			}else if(type == 4){
				// 人口増
				if(gainBonus > 0){
					// The bonus goes through AddPopulation, which may cap it. gainBonus is
					// replaced by the real increase, so the message shows what was actually added.
					// Example: a bonus of 30 with only 10 of room under the cap shows 10. A result
					// of 0 hides the bonus line.
					gainBonus = apdat_.AddPopulation(gainBonus);
				}
			}

			//---------------------------------------------
			// ふき出しを出す
			//---------------------------------------------
			if(!quiet){
				// Balloons read GetRewardNum before ResetRewardNum runs below. Resetting first
				// would make every balloon show zero.
				foreach(Building b in benefits){
					MapChip mapchip = b.mapchip_;
					AddCollectFukidashi(type,  b.GetRewardNum(), mapchip.floor_, mapchip.xi_, mapchip.yi_, mapchip.depth_, b.model_.id_);
				}
			}

			//---------------------------------------------
			// 値をリセットする
			//---------------------------------------------
			benefits.ForEach((Building b) => b.ResetRewardNum());

			// quiet skips balloons and the popup only. The reward is still added, and the counters
			// are still reset.
			if(!quiet){
				//---------------------------------------------
				// メッセージウィンドウ
				//---------------------------------------------
				string temporally = IsNight() ? "夜" : "お昼";
				string type_name = string.Empty;
				if(type == 1){
					type_name = "利用料";
				}else if(type == 2){
					type_name = "<pic=lamp>ポイント";
				}else if(type == 4){
					type_name = "人口増加数";
				}


				string msg = string.Empty;
				msg += LT("<0>までの<1>を集計中…", temporally + "\t" + type_name);
				if(type == 1){
					msg += "\n<pic=money><co=0000ff>" + YEN("万", collect) + "</co> " + LT("回収しました！");
				}else if(type == 2){
					msg += "\n<pic=lamp><co=0000ff>" + collect + "</co> " + LT("回収しました！");
				}else if(type == 4){
					// For population, collect is the running total read from save_.ints[20] above.
					msg += "\n" + LT("人口が<co=0000ff><0>人</co>増えました！", collect);
				}

				// 季節ボーナス
				if(gainBonus > 0){
					string temp = "<co=0000ff>";
					if(type == 1){
						temp += "<pic=money>" + YEN("万", gainBonus);
					}else if(type == 2){
						temp += "<pic=lamp>" + gainBonus;
					}else if(type == 4){
						temp += LT("<0>人", gainBonus);
					}
					temp += "</co>";
					// Uses the same three tab-separated placeholders as the rent bonus line. temp
					// already carries the color tags and the unit icon.
					msg += "\n" + LT("さらに<0>ﾎﾞｰﾅｽ<1>% <2>GET!", SEASON_STRS[save_.ints[9]] + "\t" + (seasonBonus.value_-100) + "\t" + temp);
				}

				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist,  28, msg, false, string.Empty);
			}
		}

		//-----------------------------------------------------
		// 回収ふき出しを追加する
		//-----------------------------------------------------
		void AddCollectFukidashi(int type, int value, int floor, int xi, int yi, int depth, int modelId){
			// Record layout is [0] type, [1] value, [2] floor, [3] xi, [4] yi, [5] depth, [6]
			// model id, and [7] an age counter that starts at 0.
			collectFukidashis_.Add(new int[8]{type, value, floor, xi, yi, depth, modelId, 0});
		}

		//-----------------------------------------------------
		// 回収ふき出しを更新する
		//-----------------------------------------------------
		public void UpdateCollectFukidashi(){
			var map = maps_[0];
			// The loop is index-based so removal works. RemoveElementAt(i--) steps back one, so
			// the element that shifts into slot i is not skipped.
			for(int i=0;i<collectFukidashis_.Size();i++) {
				var f = collectFukidashis_.ElementAt(i);
				int floor = f[2];
				int xi = f[3];
				int yi = f[4];
				int modelId = f[6];
				// 長くこの地点にあったら消す
				if(f[7] > 100){
					// A balloon is dropped once its age counter has passed 100 update calls.
					collectFukidashis_.RemoveElementAt(i--);
					continue;
				}

				// Looks up the tile the balloon belongs to by its recorded floor and grid
				// position.
				MapChip[][] mapChips = map.floor_[floor].mapchips_;
				MapChip mc = mapChips[yi][xi];
				// 建物がないか、すでに違うものなら消す
				if(mc.building_ == null || mc.building_.model_.id_ != modelId){
					// A balloon is dropped when its tile no longer holds a building with the same
					// model id, for example after demolition or replacement.
					collectFukidashis_.RemoveElementAt(i--);
					continue;
				}
				// Only balloons that survive both checks age by one per update.
				f[7] ++;
			}
		}

		//-----------------------------------------------------
		// 回収ふき出しを描画する
		//-----------------------------------------------------
		public void DrawCollectFukidashi(int offX, int offY, int loopCounter)
		{
			// みんなふき出しを表示OFF
			if(save_.ints[49] == 1){
				// When save_.ints[49] is 1, nothing is drawn. Balloons still age and expire in
				// UpdateCollectFukidashi.
				return;
			}

			var map = maps_[0];
			foreach (int[] f in collectFukidashis_) {
				int type  = f[0];
				int value = f[1];
				int floor = f[2];
				int xi = f[3];
				int yi = f[4];
				int modelId = f[6];
				// Balloons on floors the game form is not showing are skipped.
				if(!frmGame_.IsVisible(floor)){
					continue;
				}

				MapChip[][] mapChips = map.floor_[floor].mapchips_;
				MapChip mc = mapChips[yi][xi];
				// The chip's model height sets how far the balloon is raised above the tile.
				ChipModel model = mc.GetModel();


				// Sits 30 px right of the tile's draw point. It is raised 13 px per model height
				// unit plus 20. loopCounter/10%2 adds 0 or 1 px, switching every 10 frames to make
				// it bob. Example: loopCounter 0 to 9 adds 0, and 10 to 19 adds 1.
				int drawX = mc.drawX_ + 30 + offX;
				int drawY = mc.drawY_ - model.sizeHeight_ * 13 - 20 + offY + loopCounter/10%2;
				// Rent uses frame sprite 0, and every other reward type uses sprite 1.
				int sprIndex = type == 0 ? 0 : 1;
				// 枠
				InsertZSortObject(0, 9, mc.depth_+998, 37, sprIndex, drawX, drawY);

				// 値
				string numstr = string.Empty;
				// Rent and usage fees share icon 1 and the yen format. A type other than 0, 1, 2
				// or 4 leaves an empty string and icon 0.
				int numIndex = 0;
				if(type == 0){
					numstr = YEN("万", value);
					numIndex = 1;
				}else if(type == 1){
					numstr = YEN("万", value);
					numIndex = 1;
				}else if(type == 2){
					numstr = Comma(value);
					numIndex = 2;
				}else if(type == 4){
					numstr = LT("<0>人", value);
					numIndex = 4;
				}
				// The width is 16 plus the measured number-image width. The icon sits at drawX -
				// padWidth/2 - 1 and the number is anchored at drawX + padWidth/2, so the pair
				// stays centered on drawX as the number grows. Depth +999 puts both above the
				// frame at +998.
				int padWidth = 16 + Lib.MeasureNumImageWidth(numstr, 26);
				InsertZSortObject(0, 9, mc.depth_+999,  36, numIndex, drawX - padWidth/2 - 1, drawY - 21);
				InsertZSortNum(0,   3,  mc.depth_+999,  26, drawX + padWidth/2, drawY - 19, numstr, 4);
			}
		}

		//-------------------------------------------------------------------------------
		// 開通した路線の数を返す
		//
		//-------------------------------------------------------------------------------
		public int GetFoundRouteNum(int mapDataId)
		{
			// Counts the routes in routeData_ whose state_ is 1, the same state that AddRoutePoint
			// treats as already found.
			int count = 0;
			foreach (RouteData r in routeData_) {
				if(r.state_ == 1){
					count++;
				}
			}
			return count;
		}

		//-------------------------------------------------------------------------------
		// 指定の場所から近くの施設で人気がありそうな施設を返す
		//
		//-------------------------------------------------------------------------------
		public Building ChooseBestFacility(java.util.Vector<Building> facilities, Character chara, Building lastFacility){
			// 候補がなかったら
			if(facilities.IsEmpty()){
				// An empty candidate list gives null, so callers must handle no choice.
				return null;
			}

			// 直前の施設の近くの施設を選ぶ
			if(lastFacility != null){
				MapChip mc = lastFacility.mapchip_;
				ChipModel model = lastFacility.model_;
				// 周囲の施設を探す
				var others = map_.GetAroundBuildings(mc.floor_, mc.xi_, mc.yi_, model.sizeWidth_, model.sizeHeight_, 2, true, mc.landId_, facilities);
				if(!others.IsEmpty()){
					return Lib.RandomElement(others);
				}
			}

			// 人気の施設を選ぶ
			facilityIndices.RemoveAllElements();
			facilityScores.RemoveAllElements();
			
			for(int i = 0; i < facilities.Size(); i++){
				// score is a percent multiplier that starts at 100. Each rule below scales it in
				// turn.
				int score = 100;
				Building fac = facilities.ElementAt(i);
				
				// 街の得意施設
				if(fac.model_.attribute_ == chara.attribute_){
					// When the facility attribute matches the character's, score is scaled by
					// (attribute value × 10 + Lib.Random(150, 250)) percent. Example: attribute
					// value 5 and a roll of 200 turn 100 into 250.
					score = score * (fac.GetAttributeValue() * 10 + Lib.Random(150, 250))  / 100;
				}

				// 店長
				ItemData item = fac.GetAttachedItem();
				if(item != null && item.type_ == 3){
					// An attached item of type 3 scales the score by a Lib.Random(item.value_)
					// percent.
					score = score * Lib.Random(item.value_) / 100;
				}

				// ストック
				if(fac.GetStockMax() == 0){
					// ストックがない施設はバランス的に不利なので
					score = score * Lib.Random(50, 75)/100;
				}else{
					// The stock percentage is floored at 50, so a nearly empty facility keeps half
					// its score. Example: stock 2 of 10 gives 20, which becomes 50 and halves the
					// score.
					int stockrate = (fac.GetStock() * 100) / fac.GetStockMax();
					// ストックが少ないと施設は選ばれなくなるが、全くなくならないように
					stockrate = ClampMin(stockrate, 50);
					score = score * stockrate/100;
				}

				// 人気値
				int total = fac.GetQuality(true) * score/100;
				// 微妙にランダム性をいれるように
				total = total * Lib.Random(80, 120)/100;

				// total is GetQuality(true) × score/100, then scaled by Lib.Random(80, 120)
				// percent. Each total is inserted before the first smaller one, so the list stays
				// descending. On a tie, the facility seen earlier keeps the front place.
				bool added = false;
				// 降順で入れていく
				for(int j=0;j<facilityScores.Size();j++){
					if(facilityScores.ElementAt(j) < total){
						facilityScores.InsertElementAt(total, j);
						facilityIndices.InsertElementAt(i, j);
						added = true;
						break;
					}
				}
				
				// 最後まで比較してどれよりも小さかった場合は、末尾に挿入する
				if(!added)
				{
					facilityScores.Add(total);
					facilityIndices.Add(i);
				}
			}

			// 不正
			if(facilityIndices.IsEmpty()){
				return null;
			}

			// Only the top-ranked entry is used. Its stored position maps back into the facilities
			// vector.
			int facIdx = facilityIndices.ElementAt(0);
			return facilities.ElementAt(facIdx);
		}

		//-------------------------------------------------------------------------------
		// ターゲットのお客さんのスロットを初期化する
		//
		//-------------------------------------------------------------------------------
		public void InitTargetCustomerSlot()
		{
			// customerSlots_ has 2 rows of 6. Row 0 holds character ids, with -1 for empty. Row 1
			// holds months, starting at 0. Only the first two characters passing Check(1) are
			// placed, so slots 2 to 5 stay -1.
			customerSlots_ = Lib.CreateIntDoubleArray(2, 6, 0);
			Lib.InitArray<int>(customerSlots_[0], -1);
			int index = 0;
			foreach(Character c in characters_)
			{
				// 対象外
				if(!c.Check(1)){
					continue;
				}
				customerSlots_[0][index] = c.id_;
				index++;
				if(index >= 2){
					break;
				}
			}
		}
		
		//-------------------------------------------------------------------------------
		// ターゲットのお客さんならtrueを返す
		//
		//-------------------------------------------------------------------------------
		public bool IsTargetCustomer(int charaId)
		{
			// チェックするだけ
			foreach(int id in customerSlots_[0]) {
				// Scans every slot in row 0, including the empty ones holding -1.
				if(id == charaId){
					return true;
				}
			}
			return false;
		}

		//-------------------------------------------------------------------------------
		// ターゲットのお客さんをスロットに設定する
		//-------------------------------------------------------------------------------
		public void AttachTargetCustomer(int charaId, int index){
			// Attaching resets the slot's month count to 0. An index outside 0 to 5 throws
			// IndexOutOfRangeException.
			customerSlots_[0][index] = charaId;
			customerSlots_[1][index] = 0;
		}

		//-------------------------------------------------------------------------------
		// ターゲットのお客さんをスロットから外す
		//-------------------------------------------------------------------------------
		public void DetachTargetCustomer(int index){
			// Emptying a slot writes -1, so AddTargetCustomersMonth skips it and its count stays
			// 0.
			customerSlots_[0][index] = -1;
			customerSlots_[1][index] = 0;
		}

		//-------------------------------------------------------------------------------
		// スロットのお客さんIDを返す
		//-------------------------------------------------------------------------------
		public int GetTargetCustomerId(int index){
			return customerSlots_[0][index];
		}

		//-------------------------------------------------------------------------------
		// ターゲットになっている月数を返す
		//-------------------------------------------------------------------------------
		public int GetTargetCustomerMonth(int charaId){
			// Returns the months of the first slot holding the id. An absent id gives 0, the same
			// value as a freshly attached customer.
			for(int i=0;i<6;i++){
				int id = customerSlots_[0][i];
				if(id == charaId){
					return customerSlots_[1][i];
				}
			}
			return 0;
		}
		
		//-------------------------------------------------------------------------------
		// ターゲットのお客さん全員の月数を加算する
		//-------------------------------------------------------------------------------
		public void AddTargetCustomersMonth(int value){
			// Every non-empty slot gains value months. Empty slots (-1) are skipped.
			for(int i=0;i<6;i++){
				int id = customerSlots_[0][i];
				if(id == -1){
					continue;
				}
				customerSlots_[1][i] += value;
			}
		}

		//-------------------------------------------------------------------------------
		// おすすめのターゲットのお客さんIDを作る
		//
		//-------------------------------------------------------------------------------
		public int[] MakeRecommendedTargetCustomerIds()
		{
			// 開拓済みのお客をピックアップして、vectorを一列に並べます。
			java.util.Vector<Character> list = new java.util.Vector<Character>();
			foreach(Character c in characters_){
				// Only characters with type_ 1 and state_ 1 are candidates.
				if(c.type_ != 1 || c.state_ != 1){
					continue;
				}
				list.Add(c);
			}
			
			// レベルで昇順
			((System.Collections.Generic.List<object>)list.List).Sort((a, b) => ((Character)a).level_-((Character)b).level_);

			Vector<int> ids = new Vector<int>();
			// 今の季節のお客を優先して選びます
			foreach(var c in list){
				// First pass takes up to six characters from the current season that are not
				// level-locked, lowest level first.
				if(c.IsLevelLocked()){
					// レベルロック中
					continue;
				}
				if(c.season_ != GetSeason()){
					continue;
				}
				ids.Add(c.id_);
				if(ids.Size() >= 6){
					break;
				}
			}
			// If fewer than six were found, the second pass fills from the whole sorted list,
			// level-locked and other seasons included, skipping ids already chosen. With fewer
			// than six candidates in total, the array is shorter than six.
			if(ids.Size() < 6){
				// 6人に満たなかったら残りから補う
				foreach(var c in list){
					if(ids.Contains(c.id_)){
						continue;
					}
					ids.Add(c.id_);
					if(ids.Size() >= 6){
						break;
					}
				}
			}
			return ids.ToArray(); 
		}

		//-------------------------------------------------------------------------------
		// 同じならtrueを返す
		//
		//-------------------------------------------------------------------------------
		public bool CompareTargetCustomerIds(int[] charaIds)
		{
			// Compares the given ids with row 0 of the slots, which holds ids and not months.
			return Lib.CompareIntArrays(customerSlots_[0], charaIds);
		}

		//-------------------------------------------------------------------------------
		// フロアを開放する
		//-------------------------------------------------------------------------------
		public void OpenFloor(int floor)
		{
			map_.OpenFloor(floor);
			// Besides opening the floor on the map, it bumps the floor counter in save_.ints[25]
			// once per call.
			save_.ints[25]++;
		}

		//-------------------------------------------------------------------------------
		// ダイアログのフォームの数を数える
		//-------------------------------------------------------------------------------
		public int CountSubFormNum()
		{
			int count = 0;
			int size = formMan_.GetFormsNum();
			for(int i=0;i<size;i++){
				FormBase form = formMan_.GetForm(i);
				// Only forms whose GetId() is 4 are counted.
				if(form.GetId() == 4){
					count++;
				}
			}
			return count;
		}

		//-----------------------------------------------------
		// 全体のランキングを更新する
		//-----------------------------------------------------
		public void UpdateRanking()
		{
			//----------------------------------------
			// 主人公のスコア
			//----------------------------------------
			java.util.Vector<int[]> list = new java.util.Vector<int[]>();

			// Adds one player row per map: kind 0, loop index as map id, best score from the
			// system save's ints[4], and a rank slot filled later.
			for ( int i = 0; i < mapList_.Length; i++ )
			{
				Property sysGame = GetSysGame(i);

				// 駅番号, 最高点 
				list.Add(new int[4]{
					0,
					i, 
					sysGame.ints[4], 
					0
				});
			}

			//----------------------------------------
			// 敵のスコア
			//----------------------------------------
			int difficulty = map_.GetMapData().rankingDifficulty_;
			// Rival rows are kind 1. Each is scored with the current map's ranking difficulty, so
			// rivals are ranked against that difficulty on every map row.
			foreach ( RankingData r in rankingData_ )
			{
				// ランキングID, 最高点
				list.Add(new int[4]{
					1,
					r.id_, 
					r.GetRankPoint(difficulty),  
					0});
			}

			//----------------------------------------
			// 集計
			//----------------------------------------
			// 大きい順にソート
			((System.Collections.Generic.List<object>)list.List).Sort((a, b) => ((int[])b)[2]-((int[])a)[2]);
			// 順位付け
			for ( int i=0;i < list.Size();i++)
			{
				// After the descending sort, ranks are 1-based positions. Tied scores get
				// consecutive ranks in sort order. Example: scores 500, 300, 300 get ranks 1, 2,
				// 3.
				list.ElementAt(i)[3] = i+1;
			}
			foreach(int[] d in list){
				// 主人公
				if(d[0] == 0){
					int mapDataId = d[1];
					Property sysGame = GetSysGame(mapDataId);
					// Writes each map's rank back into its system save ints[5], which GetMapRank
					// reads.
					sysGame.ints[5] = d[3];
				}
			}
			// ranking_ keeps every row, player and rival, in rank order.
			ranking_ = list.ToArray();
		}

		//-------------------------------------------------------------------------------
		// 駅ごとのハイスコアの記録
		//-------------------------------------------------------------------------------
		public void UpdateMapHighscore(int mapDataId, int score)
		{
			// スコアを記録
			GetSysGame(mapDataId).ints[4] = score;		// 最高点
		}

		//-------------------------------------------------------------------------------
		// 駅ごとのハイスコアを返す
		//
		// @param mapDataId   
		//-------------------------------------------------------------------------------
		public int GetMapHighscore(int mapDataId)
		{
			// Reads the best score that UpdateMapHighscore stores and UpdateRanking ranks.
			return GetSysGame(mapDataId).ints[4];
		}

		//-------------------------------------------------------------------------------
		// 駅ごとの順位を返す
		//
		// @param mapDataId   
		//-------------------------------------------------------------------------------
		public int GetMapRank(int mapDataId)
		{
			// The value is only as fresh as the last UpdateRanking call.
			return GetSysGame(mapDataId).ints[5];
		}

		//-------------------------------------------------------------------------------
		// 現在のマップの順位を返す
		//
		//-------------------------------------------------------------------------------
		public int GetCurrentMapRank()
		{
			int mapId = map_.GetMapData().id_;
			return GetMapRank(mapId);
		}

		//-------------------------------------------------------------------------------
		// 現在のマップの最高点を返す
		//
		//-------------------------------------------------------------------------------
		public int GetCurrentMapHighscore()
		{
			int mapId = map_.GetMapData().id_;
			return GetMapHighscore(mapId);
		}

		//-------------------------------------------------------------------------------
		// 駅ごとの前回の月あたりの収益を返す
		//
		// @param mapDataId   
		//-------------------------------------------------------------------------------
		public int GetMapLastProfits(int mapDataId)
		{
			// Uses system-save stats only for maps with a save: ints[6] profits, ints[7] random
			// rate, ints[9] absent, ints[10] people. lossRate is the percentage present and stays
			// 0 when people is 0. Graph.Easing turns it into the profit multiplier, taking 75, 125
			// and 100 as parameters. Example: profits 120000 at multiplier 100 become 120000/12 =
			// 10000, and at rate 90 that gives 9000. The result is at least 1.
			if ( SaveDataExists(mapDataId) ) {
				int[] sysInts = GetSysGame(mapDataId).ints;
				int profits = sysInts[6];
				int rate = sysInts[7];
				int people = sysInts[10];
				int absent = sysInts[9];
				int lossRate = 0;
				if(people > 0){
					lossRate = 100 - absent * 100 / people;
				}
				int profitRate = Graph.Easing(75, 125, 100, lossRate, 0);
			
				profits = profits * profitRate/100;
				profits /= 12;

				return ClampMin(profits * rate/100, 1);
			}else {
				return 0;
			}
		}

		//-------------------------------------------------------------------------------
		// 現在のマップのIDを返す
		//-------------------------------------------------------------------------------
		public int GetCurrentMapDataId()
		{
			return map_.GetMapData().id_;
		}

		//-------------------------------------------------------------------------------
		// 収益ランダムレートを決める
		//-------------------------------------------------------------------------------
		public void DecideMapLastProfitsRandomRate()
		{
			// Draws a new Lib.Random(75, 110) rate for every map and stores it in ints[7] for
			// GetMapLastProfits.
			foreach ( MapData m in mapList_ ) {
				Property sysGame = GetSysGame(m.id_);
				sysGame.ints[7] = Lib.Random(75, 110);		// 収益ランダムレート
			}
		}

		//-------------------------------------------------------------------------------
		// マップの収益合計を返す
		//
		// @param rate 収益レート %
		//-------------------------------------------------------------------------------
		public int TotalOtherMapLastProfits(int rate = 100)
		{
			// 現在のマップ
			int mapId = map_.GetMapData().id_;

			// 一度も保存されていなかったら計算はめんどうなので
			bool hasBeenSaved = false;
			// If no other map has a save, the method returns 0, which skips the floor of 1 applied
			// below. Otherwise it sums every other map's estimate and scales by rate. Example:
			// 9000 + 3000 at rate 50 gives 6000.
			foreach ( MapData m in mapList_ ) {
				if ( m.id_ == mapId )
					continue;

				// 一度でも記録されていたら計算する
				if ( SaveDataExists(m.id_) ) {
					hasBeenSaved = true;
					break;
				}
			}
			if ( !hasBeenSaved )
				return 0;

			int t = 0;

			foreach ( MapData m in mapList_ )
			{
				// 現在のマップの収益は除きます
				if ( m.id_ == mapId )
					continue;

				t += GetMapLastProfits(m.id_);
			}

			return ClampMin(t * rate/100, 1);
		}

		//-------------------------------------------------------------------------------
		// マップのやり直しの課金アイテムIDを返す
		//-------------------------------------------------------------------------------
		public int GetMapRestartBillingItemId(int mapDataId)
		{
			MapData m = apdat_.mapList_[mapDataId];
			// The billing item id is 10 plus the map's restartCostBilling_.
			return 10 + m.restartCostBilling_;
		}

		//-------------------------------------------------------------------------------
		// マップのやり直しの課金価格を返す
		//-------------------------------------------------------------------------------
		public string GetMapRestartBillingPrice(int mapDataId)
		{
			int itemId = GetMapRestartBillingItemId(mapDataId);

			BillingItem bi = MyBilling.GetInstance().GetItem(itemId);
			// Shows the fixed "￥---" text when the billing item is missing or has no price string.
			if ( bi == null || bi.price_.Length == 0 )
				return "￥---";

			return bi.price_;
		}

		//-------------------------------------------------------------------------------
		// マップのやり直しのコイン価格を返す
		//-------------------------------------------------------------------------------
		public string GetMapRestartCoinPrice(int mapDataId)
		{
			// Prefixes the coin cost with the coin icon tag for rich-text display.
			return "<pic=coin>" + mapList_[mapDataId].restartCostCoin_;
		}

		//-------------------------------------------------------------------------------
		// 開放済みのアイテムタイプの数を返す
		//-------------------------------------------------------------------------------
		public int CountItemTypeNum()
		{
			int count = 0;
			foreach (ItemData d in itemData_ )
			{
				// Counts item data whose state_ is 1.
				if(d.state_ == 1){
					count ++;
				}
			}
			return count;
		}

		//-------------------------------------------------------------------------------
		// ルートポイントを加算する
		//
		// @param point  加算する値
		//-------------------------------------------------------------------------------
		public void AddRoutePoint(int point)
		{
			// ints[29] accumulates route points across calls. Any route not in state 1 whose
			// requirement for the current map is nonzero and within the total triggers script {18,
			// route id}. A requirement of 0 means the route never triggers on this map.
			save_.ints[29] += point;

			int mapId = map_.GetMapData().id_;
			foreach (RouteData rd in routeData_)
			{
				//------------------------------------
				// 未発見のみが対象
				//------------------------------------
				if(rd.state_ == 1){
					continue;
				}

				//------------------------------------
				// 要求ポイントに達しているか
				//------------------------------------
				if(rd.foundRoutePoints_[mapId] == 0){
					continue;
				}

				if(rd.foundRoutePoints_[mapId] > save_.ints[29]){
					continue;
				}

				//------------------------------------
				// 開拓
				//------------------------------------
				ExecuteScript(new int[]{18, rd.id_});
			}
		}

		//----------------------------------------
		// 次のレベルに行くために必要な人口を返す
		//----------------------------------------
		public int GetNextPopulation()
		{
			// Level 99 or higher returns 999999999, so AddPopulation is practically uncapped.
			// Level n reads popEventData_[n-1], so a level below 1 would index out of range.
			int currentLevel = save_.ints[22];
			if(currentLevel >= 99){
				return 999999999;
			}
			PopEventData beforePopEv = popEventData_[currentLevel - 1];
			int mapDataId = map_.GetMapData().id_;
			return beforePopEv.population_[mapDataId];
		}
		//----------------------------------------
		// 人口の増加率を返す
		//----------------------------------------
		public int GetPopulationRate()
		{
			// Gives progress from the level's baseline to its threshold, clamped to 0 to 100. At
			// level 1 the baseline is the map's starting population. Example: start 1000,
			// threshold 2000, current 1500 gives 50. Equal baseline and threshold would divide by
			// zero.
			int currentLevel = save_.ints[22];
			if(currentLevel >= 99){
				return 100;
			}

			int mapDataId = map_.GetMapData().id_;
			int populationAdd = save_.ints[18]; // 現在の人口(最初のパターンを除いた人口)

			PopEventData pe = popEventData_[currentLevel - 1];
			int pe_population = pe.population_[mapDataId];
			
			//人口を取得
			int mapPopulation = map_.GetMapData().population_;
			
			//差を割り出す
			int diff = pe_population - mapPopulation;

			// レベル1ならマップの人口から計算する
			int rate = 0;
			if(currentLevel == 1){
				rate = (populationAdd - mapPopulation) * 100 / diff;
				return Clamp(rate, 0, 100);
			}

			// From level 2 on, the baseline is the previous level's threshold instead of the map's
			// starting population.
			PopEventData bpe = popEventData_[currentLevel - 2];
			int bpe_population = bpe.population_[mapDataId];
			
			//人口を取得
			mapPopulation = bpe_population;
			
			//差を割り出す
			diff = pe_population - mapPopulation;
			rate = (populationAdd - mapPopulation) * 100 / diff;
			return Clamp(rate, 0, 100);
		}

		//----------------------------------------
		// 町レベルアップまでの人口を返す
		//----------------------------------------
		public int GetPopulationToTownLevelUp()
		{
			// Returns the population still needed, floored at 0, and 0 at level 99 or above. The
			// baseline cancels out, so this equals threshold minus current population. Example:
			// threshold 2000, current 1500 gives 500.
			int currentLevel = save_.ints[22];
			if(currentLevel >= 99){
				return 0;
			}
			int mapDataId = map_.GetMapData().id_;
			int populationAdd = save_.ints[18]; // 現在の人口(最初のパターンを除いた人口)
			PopEventData popEvent = popEventData_[currentLevel - 1];
			int pe_population = popEvent.population_[mapDataId];

			//人口を取得
			int mapPopulation = map_.GetMapData().population_;
			//差を割り出す
			int diff = pe_population - mapPopulation;

			if(currentLevel == 1){
				return ClampMin(diff - (populationAdd - mapPopulation) , 0);
			}

			PopEventData bpopEvent = popEventData_[currentLevel - 2];
			int bpe_population = bpopEvent.population_[mapDataId];
			
			//人口を取得
			mapPopulation = bpe_population;
			//差を割り出す
			diff = pe_population - mapPopulation;

			return ClampMin(diff - (populationAdd - mapPopulation) , 0);
		}

		//-------------------------------------------------------------------------------
		// 町レベルをあげる
		//-------------------------------------------------------------------------------
		public void LevelTownUp()
		{
			// Raises the level only once population reaches the current threshold. AddPopulation
			// caps population at that threshold, so one call raises at most one level. Example:
			// level 4 uses popEventData_[3] and becomes level 5.
			int currentLevel = save_.ints[22];
			if(currentLevel >= 99){
				return;
			}
			int mapDataId = map_.GetMapData().id_;
			PopEventData popEvent = popEventData_[currentLevel-1];
			if(save_.ints[18] < popEvent.population_[mapDataId]){
				return;
			}
			save_.ints[22] = Clamp(currentLevel + 1, 1, 99);

			// Runs after the level increment, so stock intervals are tested against the new level.
			// Example: interval 3 hands out stock when the level reaches 6.
			int stock = AddChipModelStocks(1);

			//季節ボーナス
			if(popEvent.Check(1)){
				// Flag 1 pushes the background-load form and flag 2 the entrance-load form. Both
				// are pushed before the level-up form, and the flags come from the level just
				// left.
				Push(new SubForm(SubForm.TYPE_BACKGROUND_LOAD));
			}

			//新行き先
			if(popEvent.Check(2)){
				Push(new SubForm(SubForm.TYPE_ENTRANCE_LOAD));
			}

			Push(SubForm.CreateMapLevelUp(mapDataId, popEvent.id_, stock));
		}

		//-------------------------------------------------------------------------------
		// 町のレベルに応じて建物のストックをnum増やす
		//
		// @param num   増えるストック
		//-------------------------------------------------------------------------------
		private int AddChipModelStocks(int num)
		{
			// Returns how many models received stock, not the total stock added.
			int value = 0;
			foreach (ChipModel m in chipModels_)
			{
				// nullチェック
				if(m == null){
					continue;
				}

				// 建物じゃないものは除く
				if(m.addNumLevelInterval_ == 0){
					continue;
				}

				// 未解放
				if(m.state_ == 0){
					continue;
				}

				// 町のレベルが、一定間隔で進んでいるか
				if(save_.ints[22] % m.addNumLevelInterval_ != 0){
					continue;
				}

				// ストックと建設数が最大数に達しているならスキップ
				int result = m.GetBuildStock() + m.GetBuildNum();
				// Skips a model whose stock plus built count already reaches buildMax_.
				if(result >= m.buildMax_){
					continue;
				}

				m.AddBuildStock(num);
				value++;
			}
			return value;
		}

		//-------------------------------------------------------------------------------
		// キャラクターのレベルの中で最大のを返す
		//
		// @return キャラクターのレベルの最大
		//-------------------------------------------------------------------------------
		public int GetCustomerMaxLevel()
		{
			// Starts at 1, so the result is 1 when there are no type-1 characters.
			int level = 1;
			foreach(Character c in characters_)
			{
				if(c.type_ != 1){
					continue;
				}

				// 最大レベルを記録する
				if(c.level_ > level){
					level = c.level_;
				}
			}

			return level;
		}

		//-------------------------------------------------------------------------------
		// 獲得した資産の総計値を返す
		//
		//-------------------------------------------------------------------------------
		public int TotalProperty()
		{
			int total = 0;
			foreach(var c in characters_)
			{
				// Adds GetProperty only for characters whose state_ is 1.
				if(c.state_ == 1){
					total += c.GetProperty();
				}
			}
			return total;
		}

		//-------------------------------------------------------------------------------
		// 住人の数をカウントする
		//
		//-------------------------------------------------------------------------------
		public int CountResidents()
		{
			int count = 0;
			foreach(var c in characters_){
				if(c.isResidents_){
					count++;
				}
			}
			return count;
		}
		

		//-------------------------------------------------------------------------------
		// 通貨が足りない時に呼ぶ
		//
		//-------------------------------------------------------------------------------
		public void ExecNotEnoughEvent(int currency)
		{
			// NOT_ENOUGH_EVENTS is indexed by the currency code to pick the event to run.
			ExecEvent(NOT_ENOUGH_EVENTS[currency]);
		}

		//-------------------------------------------------------------------------------
		// 一致ならtrue
		//
		// @param season   
		//-------------------------------------------------------------------------------
		public bool IsSeason(int season)
		{
			// Season codes are 0 to 3, as returned by GetSeason(int).
			return season == save_.ints[9];
		}
		
		//-------------------------------------------------------------------------------
		// ランキングに入っているか
		//
		// @param rank   順位
		//-------------------------------------------------------------------------------
		public bool IsRankIn(int rank)
		{
			// A rank counts as ranked when it is no larger than the number of rivals.
			return rank <= rankingData_.Length;
		}

		//-------------------------------------------------------------------------------
		// ランキングデータを返す。null返しの可能性あり
		//
		// @param rank 
		//-------------------------------------------------------------------------------
		public RankingData GetRankingData(int rank)
		{
			RankingData r = null;

			// 駅の難易度
			int difficulty = map_.GetMapData().rankingDifficulty_;

			foreach (RankingData d in rankingData_ ) 
			{
				// Each rival's threshold is 100 minus its id. The method returns the last rival,
				// in array order, whose threshold is at least rank, or null when none is. Example:
				// ids 1, 2, 3 give thresholds 99, 98, 97, and rank 98 returns id 2.
				int diff = 100 - d.id_;
				if(diff >= rank){
					r = d;
				}
			}
			return r;
		}

		//-----------------------------------------------------
		// 駅の名前を返す
		//-----------------------------------------------------
		public string GetStationName(int mapDataId)
		{
			// Names are kept per map in the system save's strs[0].
			return GetSysGame(mapDataId).strs[0];
		}

		//-----------------------------------------------------
		// 現在の駅の名前を返す
		//-----------------------------------------------------
		public string GetCurrentStationName()
		{
			return GetStationName(map_.GetMapData().id_);
		}

		//-----------------------------------------------------
		// 駅の名前を設定する
		//-----------------------------------------------------
		public void SetStationName(int mapDataId, string name)
		{			
			if(name == null){
				return;
			}

			// A null name is ignored. For the loaded map, the name is also copied into the game
			// save. The system-save name is always updated.
			if(save_ != null && map_ != null && map_.GetMapData().id_ == mapDataId){
				save_.strs[SAVES_NAME] = name;
			}
			GetSysGame(mapDataId).strs[0] = name;
		}

		//-------------------------------------------------------------------------------
		// マップごとのシステム用セーブを返す
		//
		// @param mapDataId   
		//-------------------------------------------------------------------------------
		public Property GetSysGame(int mapDataId)
		{
			// sysSave_.pros is indexed by map data id.
			return sysSave_.pros[mapDataId];
		}

		//-------------------------------------------------------------------------------
		// 駅の名前を入力する窓を出す
		//-------------------------------------------------------------------------------
		public void ShowStationNameInputPanel(int mapDataId)
		{
			// The title shows the length limit: 5 full-width characters in Japanese, 10 otherwise.
			// The callback treats null as cancel and ignores an unchanged name, so SetStationName
			// runs only on a real change.
			kfw.panel.MainPanel panel = new kfw.panel.MainPanel(
				LT("駅の名前")+LT("(全角<0>文字)", (Language.Japanese() ? 5 : 10)), 
				apdat_.GetStationName(mapDataId), 
				10,
				2
			);
			panel.Show(canvas_, (string name) => {
				// nullならキャンセル
				if(name == null){
					return;
				}
				// 同じ
				if(GetStationName(mapDataId).Equals(name)){
					return;
				}
				SetStationName(mapDataId, name);
			});
		}

		//-------------------------------------------------------------------------------
		// 編成の名前を入力する窓を出す
		//-------------------------------------------------------------------------------
		public void ShowTrainSetNameInputPanel(TrainSet trainSet)
		{
			// The input starts from the localized train-set name. The callback ignores null and
			// any text equal to the stored name_.
			kfw.panel.MainPanel panel = new kfw.panel.MainPanel(
				LT("編成の名前")+LT("(全角<0>文字)", (Language.Japanese() ? 5 : 10)), 
				LT(trainSet.name_), 
				10,
				2
			);
			panel.Show(canvas_, (string name) => {
				// nullならキャンセル
				if(name == null){
					return;
				}
				// 同じ
				if(trainSet.name_.Equals(name)){
					return;
				}
				trainSet.name_ = name;
			});
		}

		//-------------------------------------------------------------------------------
		// メニューの開放状態を初期化する
		//-------------------------------------------------------------------------------
		private void InitMenuState()
		{
			// 初期値で開放状態のやつは開ける
			for(int i=0;i<26;i++){
				// Menus 0 to 25 whose MENU_STATES entry is 0 are opened without setting their new
				// mark.
				if(SubForm.MENU_STATES[i] == 0){
					OpenMenu(i, false);
				}
			}
		}

		//-------------------------------------------------------------------------------
		// メニューを開放する
		//
		// @param menu   
		//-------------------------------------------------------------------------------
		public void OpenMenu(int menu, bool newMark = true)
		{
			// Each menu is one bit: lngs[10] marks it open and lngs[11] marks it new. menu & 63
			// keeps the shift within 0 to 63. Example: menu 5 sets bit 0x20.
			sysSave_.lngs[10] |= 1L << (menu & 63);
			if(newMark){
				sysSave_.lngs[11] |= 1L << (menu & 63);
			}
		}


		//-------------------------------------------------------------------------------
		// 開放済みならtrueを返す
		//
		// @param menu   
		//
		//-------------------------------------------------------------------------------
		public bool IsMenuOpen(int menu)
		{
			// C# masks a long shift count to 6 bits, so this tests the same bit that OpenMenu
			// sets.
			return (sysSave_.lngs[10] & (1L << menu)) != 0;
		}

		//-------------------------------------------------------------------------------
		// 新しいフラグを消す
		//
		// @param menu   
		//-------------------------------------------------------------------------------
		public void DeleteSubMenuNew(int menu)
		{
			// Clears only the new bit. The open bit stays set.
			sysSave_.lngs[11] &= ~(1L << (menu & 63));
		}
		

		//-------------------------------------------------------------------------------
		// 未読の数をカウントする
		//-------------------------------------------------------------------------------
		public int GetSubMenuNewNum(int mainMenu)
		{
			int count = 0;
			// Counts the submenus under the main menu that are both open and flagged new.
			int[] ms = SubForm.SUB_MENU[mainMenu];
			foreach(int m in ms)
			{
				if(IsMenuOpen(m)){
					if(IsSubMenuNew(m)){
						count++;
					}
				}
			}
			return count;
		}

		//-------------------------------------------------------------------------------
		// 新しいフラグチェック
		//
		// @param menu   
		//-------------------------------------------------------------------------------
		public bool IsMainMenuNew(int menu)
		{
			// A main menu shows as new when any of its submenus counts.
			return GetSubMenuNewNum(menu) > 0;
		}

		//-------------------------------------------------------------------------------
		// 新しいフラグチェック
		//
		// @param menu   
		//-------------------------------------------------------------------------------
		public bool IsSubMenuNew(int menu)
		{
			// NEWフラグをチェック
			if((sysSave_.lngs[11] & (1 << menu)) != 0){
				// Checks the explicit new bit first. Without it, menus 4, 9, 11, 15 and 16 still
				// count as new when some unlocked (state 1) entry of their kind is marked new.
				return true;
			}
			// （個別処理）
			// チップ：新しいものがひとつでもあればおK
			if(menu == 4){
				// For menu 4, only chip models passing Check(2048) count.
				foreach (ChipModel c in chipModels_) {
					// 存在チェック
					if(c == null) continue;

					// 新しいもの
					if(!c.new_){
						continue;
					}
					// 開放済み
					if(c.state_ != 1){
						continue;
					}
					// 建物
					if(!c.Check(2048)){
						continue;
					}
					return true;
				}
			}else if(menu == 9){
				// 路線
				foreach (RouteData d in routeData_) {
					
					// 新しいもの
					if(!d.new_){
						continue;
					}
					// 開放済み
					if(d.state_ != 1){
						continue;
					}
					return true;
				}
			}else if(menu == 11){
				// アイテム：新しいものがひとつでもあればおK
				foreach (ItemData c in itemData_) {
					// 新しいもの
					if(!c.new_){
						continue;
					}
					// 開放済み
					if(c.state_ != 1){
						continue;
					}
					return true;
				}
			}else if(menu == 15){
				// お客
				foreach (Character c in characters_) {
					// お客
					if(c.type_ != 1){
						continue;
					}
					// 新しいもの
					if(!c.new_){
						continue;
					}
					// 開放済み
					if(c.state_ != 1){
						continue;
					}
					return true;
				}
			}else if(menu == 16){
				// 電車
				foreach (CarModel c in carModels_) {
					
					// 新しいもの
					if(!c.new_){
						continue;
					}
					// 開放済み
					if(c.state_ != 1){
						continue;
					}
					return true;
				}
			}

			return false;
		}

		//-------------------------------------------------------------------------------
		// CostSaleのチェック
		//
		// @param costType
		//-------------------------------------------------------------------------------
		public bool IsCostSale(int costType)
		{
			// A cost type is on sale when its listed sale season is the current season.
			return IsSeason(Game.SALE_SEASON_COST_TYPES[costType]);
		}

		//-------------------------------------------------------------------------------
		// サブメニューがセール中かチェック
		//
		// @param menu
		//-------------------------------------------------------------------------------
		public bool IsSubMenuSale(int menu)
		{
			// Menu 4 uses cost type 0, menu 12 uses type 1 or 3, and menu 8 uses type 2. Every
			// other menu is never on sale.
			if(menu == 4){
				return IsCostSale(0);
			}else if(menu == 12){
				return IsCostSale(1) || IsCostSale(3);
			}else if(menu == 8){
				return IsCostSale(2);
			}
			return false;
		}

		//-------------------------------------------------------------------------------
		// 料金レンジをかわるかチェック
		//
		//-------------------------------------------------------------------------------
		public void UpdateFareRange()
		{
			//ポップを挿入
			java.util.Vector<int[]> popups = map_.UpdateFareRange();
			// Null means no fare range changed. Each entry holds the range index and the
			// destination id, queued as a fare-up popup.
			if(popups == null) return;

			foreach (int[] p in popups)
			{
				// 料金レンジ
				// 行先
				int rangeIndex    = p[0];
				int destinationId = p[1];

				AddFareUpPopup(rangeIndex, destinationId);
			}
		}

		//-------------------------------------------------
		// 　現在の季節を返す
		// 保存データの月は0から始まるので1を足す
		//-------------------------------------------------
		public int GetSeason()
		{
			// The saved month in ints[10] starts at 0. Example: 0, for January, becomes 1, which
			// gives season 3.
			return GetSeason(save_.ints[10] + 1);
		}

		//-------------------------------------------------
		// 動的に季節を返す
		//-------------------------------------------------
		public int GetSeason(int month)
		{
			// Months 12, 1 and 2 give 3; 3 to 5 give 0; 6 to 8 give 1; 9 to 11 give 2. Values at
			// or below 2, or at or above 12, also give 3.
			if( month>=12 || month<=2 ){
				return 3;
			}else if( month>=3 && month<=5 ){
				return 0;
			}else if( month>=6 && month<=8 ){
				return 1;
			}else if( month>=9 && month<=11 ){
				return 2;
			}

			return 1;
		}


		//-----------------------------------------------------------------------
		// NEWフラグを消す
		//-----------------------------------------------------------------------
		public void DeleteNew(BaseData[] data)
		{
			// Null entries are skipped. new_ is cleared only where deleteNew_ is set.
			foreach(BaseData d in data)
			{
				if(d == null){
					continue;
				}
				
				// 最初、NEWはなくす
				if(d.deleteNew_ == false){
					continue;
				}
				
				d.new_ = false;
			}
		}

		//-------------------------------------------------------------------------------
		// 定期購読の高速モードの状態を返す
		//
		//-------------------------------------------------------------------------------
		public bool IsSubscriptionHighspeedMode()
		{
			BillingItem bitem = MyBilling.GetInstance().GetItem(1);
			// True only when billing item 1 exists and CheckProvision reports it active.
			return bitem != null ? bitem.CheckProvision() : false;
		}

		//-------------------------------------------------------------------------------
		// 高速モードの状態をかえす(購入型)
		//
		//-------------------------------------------------------------------------------
		public bool IsBoughtHighspeedMode()
		{
			// 0なら購入済み扱い
			return sysSave_.ints[39] == 0;	
		}
		
		//-------------------------------------------------------------------------------
		// 高速モードが解放されているか
		//
		//-------------------------------------------------------------------------------
		public bool IsHighspeedModeOpen()
		{
			// 利用開始と課金で２系統で扱う
			return IsRentalHighspeedMode() || IsSubscriptionHighspeedMode() || IsBoughtHighspeedMode();
		}

		//-------------------------------------------------------------------------------
		// 高速モードの状態をかえす
		//
		//-------------------------------------------------------------------------------
		public bool IsRentalHighspeedMode()
		{
			// Rental is one of the three sources IsHighspeedModeOpen checks, alongside
			// subscription and purchase.
			return sysSave_.ints[7] == 1;	
		}

		//-------------------------------------------------------------------------------
		// 高速モードを借りる
		//
		//-------------------------------------------------------------------------------
		public void RentHighspeedMode()
		{
			sysSave_.ints[7] = 1;
			// Event 121 runs after the rental flag is set.
			apdat_.ExecEvent(121);
		}

		//-------------------------------------------------------------------------------
		// 高速モードを返す
		//
		//-------------------------------------------------------------------------------
		public void ReturnHighspeedMode()
		{
			sysSave_.ints[7] = 0;
			// 高速保存レートを戻す
			if(!IsSubscriptionHighspeedMode() && !IsBoughtHighspeedMode()){
				// The speed setting in ints[23] is reset only when neither a subscription nor a
				// purchase still keeps high-speed mode open.
				sysSave_.ints[23] = 0;
			}
		}
	}
}
