using System;
using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.util;
using main;

namespace game {
	/// <summary>
	/// 建物（マップチップの上に建てた施設）。
	/// モデル・在庫・装備・業者・報酬・訪問者を持ち、毎フレーム Update される。
	/// </summary>
	public class Building {
		/// フラグ：通りづらい
		public const int FLAG_NARROW = 1;
		/// フラグ：置き場所が悪い
		public const int FLAG_BAD_LOCATION = 2;

		/// 装備スロットの最大数
		public const int EQUIPMENT_SLOTS_MAX = 10;
		/// 業者が応募してくる間隔（フレーム）
		public const int APPLY_INTERVAL = 600;
		/// 応募してくる業者の最大数
		public const int APPLY_MAX = 3;
		/// 報酬を得たときの表示フレーム
		public const int REWARD_VALUE_FRAME = 15;
		/// プレゼントが置かれるまでの利用回数
		public const int PRESENT_USE_COUNT = 10;

		private static AppData apdat_;

		public Map map_;
		public ChipModel model_;
		/// 親チップ（左上）
		public MapChip mapchip_;
		/// 占有しているチップ [y][x]
		public MapChip[][] mapchips_;
		/// 向き
		public int frame_;
		/// 表示フレームの上書き（-1 なら frame_）
		public int sebFrame_ = -1;
		/// プレゼントのアイテム（-1 なし）
		public int present_ = -1;
		/// 周囲ボーナスの再計算待ち
		public bool isInvalidAroundParams_;
		/// 装備しているアイテムID（-1 なし）
		public int[] equipmentSlots_;
		/// 応募してきた業者ID
		public Vector<int> appliedTraders_ = new Vector<int>();
		/// 入っている業者
		public TraderData trader_;
		/// 工事の残りフレーム
		public int buildWait_;
		public int buildMaxWait_;
		/// 募集の進み（-1 なら募集していない）
		public int applyFrame_ = -1;
		/// 相性 {相性ID, 組み合わせ数}
		public Vector<int[]> affinityList_ = new Vector<int[]>();
		/// 周囲でパラメータを上げているチップモデルID
		public Vector<int> aroundParamUpChips_ = new Vector<int>();
		/// エレベーター（エレベーターの建物のみ）
		public Elevator elevator_;
		/// 商談コーナーに表示するキャラ
		public int eventCornerChara_;
		/// フラグ（FLAG_NARROW / FLAG_BAD_LOCATION）
		public int flag_;

		private int stock_;
		private int rewardType_;
		private int rewardNum_;
		private int rewardValue_;
		private int rewardFrame_;
		private int buildNo_;
		private int visitorCount_;
		private ItemData attachedItem_;
		private int attachedItemTime_;
		private Vector<Human> visitors_ = new Vector<Human>();

		static Building() {
			apdat_ = AppData.GetInstance();
		}

		/// <summary>建物を作る。mapchips は [y][x] で、[0][0] が親チップ。</summary>
		public Building(Map map, MapChip[][] mapchips, ChipModel model, int frame) {
			map_ = map;
			model_ = model;
			mapchips_ = mapchips;
			mapchip_ = mapchips[0][0];
			frame_ = frame;
			equipmentSlots_ = Lib.CreateArray<int>(EQUIPMENT_SLOTS_MAX, -1);
			buildMaxWait_ = model.buildWait_;
			buildWait_ = model.buildWait_;
			rewardType_ = model.rewardType_;
			stock_ = model.GetStockMax();
			model.buildCount_++;
			buildNo_ = model.buildCount_;
			eventCornerChara_ = ChooseEventCornerChara();
			isInvalidAroundParams_ = true;
		}

		//===================================================
		// 更新
		//===================================================
		public void Update() {
			// 工事
			if (buildWait_ > 0) {
				buildWait_--;
				if (buildWait_ <= 0) {
					buildWait_ = 0;
					foreach (MapChip[] row in mapchips_) {
						foreach (MapChip chip in row) {
							if (chip != null) chip.BuildEnd();
						}
					}
				}
			}

			// 業者募集
			if (IsWanted()) {
				if (applyFrame_ < 0) applyFrame_ = 0;
				if (appliedTraders_.Size() < APPLY_MAX) {
					applyFrame_++;
					if (applyFrame_ >= APPLY_INTERVAL) {
						applyFrame_ = 0;
						ApplyTrader();
					}
				}
			} else {
				applyFrame_ = -1;
			}

			// 報酬表示
			if (rewardFrame_ < int.MaxValue) rewardFrame_++;
			if (rewardFrame_ >= REWARD_VALUE_FRAME) rewardValue_ = 0;

			// 商談コーナーのキャラを時々入れ替える
			if (model_.id_ == 172 && Lib.Random(1000) == 0) {
				eventCornerChara_ = ChooseEventCornerChara();
			}
		}

		/// 付加アイテムの効果時間を減らす (時間が進むたびに Map.SubBuildingsItemTime から)
		public void SubAttachedItemTime(int add) {
			if (attachedItem_ != null) {
				attachedItemTime_ -= add;
				if (attachedItemTime_ <= 0) {
					attachedItem_ = null;
					attachedItemTime_ = 0;
				}
			}
		}

		private int ChooseEventCornerChara() {
			Vector<int> ids = new Vector<int>();
			foreach (Character c in apdat_.characters_) {
				if (c.state_ != 0 && c.Check(Character.FLAG_EVENT_CORNER)) ids.Add(c.id_);
			}
			if (ids.IsEmpty()) return 0;
			return ids.ElementAt(Lib.Random(ids.Size()));
		}

		/// 業者が応募してくる
		private void ApplyTrader() {
			Vector<int> ids = new Vector<int>();
			foreach (TraderData trader in apdat_.traders_) {
				if (trader.type_ != model_.traderType_) continue;
				if (trader.townLevel_ > apdat_.save_.ints[22]) continue;
				if (appliedTraders_.Contains(trader.id_)) continue;
				ids.Add(trader.id_);
			}
			if (ids.IsEmpty()) return;
			appliedTraders_.Add(ids.ElementAt(Lib.Random(ids.Size())));
		}

		//===================================================
		// 状態
		//===================================================
		public bool Check(int bit) {
			return (flag_ & bit) != 0;
		}

		public bool IsConstructing() {
			return buildWait_ > 0;
		}

		public int GetBuildFrame() {
			return buildMaxWait_ - buildWait_;
		}

		public void SetFrame(int frame) {
			frame_ = frame;
		}

		public int GetBuildNo() {
			return buildNo_;
		}

		/// 賃貸の店か
		public bool IsRent() {
			return model_.GetRent() > 0;
		}

		/// 業者を募集しているか（賃貸の店で業者がいない）
		public bool IsWanted() {
			if (!IsRent() || trader_ != null || IsConstructing()) return false;
			foreach (TraderData trader in apdat_.traders_) {
				if (trader.type_ == model_.traderType_) return true;
			}
			return false;
		}

		/// 業者の募集を始める（入れ替え）
		public void StartWantedTrader() {
			trader_ = null;
			appliedTraders_.RemoveAllElements();
			applyFrame_ = 0;
		}

		public int GetAppliedNum() {
			return appliedTraders_.Size();
		}

		public int GetWantedProgressRate() {
			if (applyFrame_ < 0) return 0;
			return applyFrame_ * 100 / APPLY_INTERVAL;
		}

		//===================================================
		// パラメータ
		//===================================================
		/// パラメータの補正率（%）
		private int GetParamRate(int type) {
			int rate = 100;
			foreach (int chipId in aroundParamUpChips_) {
				int[] ap = apdat_.chipModels_[chipId].aroundParams_;
				if (ap != null && type < ap.Length && ap[type] > 0) rate += ap[type];
			}
			foreach (int[] a in affinityList_) {
				AffinityData affinity = apdat_.affinityData_[a[0]];
				if (affinity.effectType_ == type) rate += AffinityData.GetValue(affinity, a[1]);
			}
			if (type == ChipModel.PARAM_QUALITY || type == ChipModel.PARAM_CHARGE || type == ChipModel.PARAM_RENT) {
				rate += GetEquipmentParam(type);
			}
			if (type != ChipModel.PARAM_STOCK_MAX) rate += GetTradersParam(type);	// 在庫は個数 (GetStockMax)
			if (model_.skillParams_ != null && type < model_.skillParams_.Length) {
				rate += model_.GetSkillParam(type);
			}
			if (Check(FLAG_NARROW) && type != 3 && type != 4) rate -= 90;
			if (Check(FLAG_BAD_LOCATION) && type != 1 && type != 4) rate -= 30;
			return Math.Max(rate, 0);
		}

		public int GetQuality(bool bonus) {
			int q = model_.GetQuality();
			if (!bonus) return q;
			q = q * GetParamRate(ChipModel.PARAM_QUALITY) / 100 + GetSeasonBonus() + GetMapAttributeValue();
			return Math.Max(q, 0);
		}

		public int GetStockMax() {
			int max = model_.GetStockMax();
			if (max <= 0) return 0;
			return (max + GetEquipmentParam(ChipModel.PARAM_STOCK_MAX) + GetTradersParam(ChipModel.PARAM_STOCK_MAX)) * GetParamRate(ChipModel.PARAM_STOCK_MAX) / 100;
		}

		public int GetStock() {
			return Math.Min(stock_, GetStockMax());
		}

		public void AddStock(int num) {
			stock_ = Math.Min(GetStock() + num, GetStockMax());
		}

		public void FillStock() {
			stock_ = GetStockMax();
		}

		public bool IsStockEmpty() {
			return GetStockMax() > 0 && GetStock() <= 0;
		}

		public void CreateNoStockFukidashi() {
			FukidashiSystem.GetInstance().CreateFukidashi(Fukidashi.ID_SHINAGIREKA, this);
		}

		public int GetCharge() {
			return model_.GetCharge() * GetParamRate(ChipModel.PARAM_CHARGE) / 100;
		}

		public int GetFare() {
			return model_.GetFare() * GetParamRate(ChipModel.PARAM_FARE) / 100;
		}

		public int GetRent() {
			if (!IsRent()) return 0;
			return model_.GetRent() * GetParamRate(ChipModel.PARAM_RENT) / 100;
		}

		public int GetEquipmentMax() {
			return Math.Min(model_.GetEquipmentMax(), EQUIPMENT_SLOTS_MAX);
		}

		public int GetSeasonBonus() {
			return model_.GetSeasonBonus();
		}

		public int GetTradersParam(int type) {
			if (trader_ == null || trader_.params_ == null || type >= trader_.params_.Length) return 0;
			return trader_.params_[type];
		}

		/// 街の属性値による補正
		public int GetMapAttributeValue() {
			if (model_.attribute_ <= 0) return 0;
			return map_.GetAttributeValue(model_.attribute_);
		}

		/// 施設の属性値（装備で上がる）
		public int GetAttributeValue() {
			int v = model_.attributeValue_;
			for (int i = 0; i < GetEquipmentMax(); i++) {
				int id = equipmentSlots_[i];
				if (id == -1) continue;
				if (model_.attribute_ > 0 && apdat_.itemData_[id].attribute_ == model_.attribute_) v++;
			}
			return v;
		}

		//===================================================
		// 装備・付加アイテム
		//===================================================
		/// 装備による補正（0 品質% 1 在庫 2 利用料% 5 賃料%）
		public int GetEquipmentParam(int type) {
			int v = 0;
			for (int i = 0; i < GetEquipmentMax(); i++) {
				int id = equipmentSlots_[i];
				if (id == -1) continue;
				ItemData item = apdat_.itemData_[id];
				if (type == ChipModel.PARAM_QUALITY) v += item.paramQualityRate_;
				else if (type == ChipModel.PARAM_STOCK_MAX) v += item.paramStock_;
				else if (type == ChipModel.PARAM_CHARGE) v += item.paramChargeRate_;
				else if (type == ChipModel.PARAM_RENT) v += item.paramRentRate_;
			}
			return v;
		}

		public int GetEmptyEquipSlotsNum() {
			int n = 0;
			for (int i = 0; i < GetEquipmentMax(); i++) {
				if (equipmentSlots_[i] == -1) n++;
			}
			return n;
		}

		public void EquipItem(int slot, int itemId) {
			equipmentSlots_[slot] = itemId;
		}

		public void RemoveItem(int slot) {
			equipmentSlots_[slot] = -1;
		}

		/// 時間つきのアイテムを付ける。付いているときは付けられない。
		public bool AttachItem(ItemData item) {
			if (attachedItem_ != null) return false;
			attachedItem_ = item;
			attachedItemTime_ = Lib.ConvertMinuteToTime(item.effectTime_);
			if (item.type_ == ItemData.TYPE_STOCK_INFINITY) FillStock();
			return true;
		}

		public ItemData GetAttachedItem() {
			return attachedItem_;
		}

		public int GetAttachedItemTime() {
			return attachedItemTime_;
		}

		//===================================================
		// 報酬
		//===================================================
		public int GetRewardType() {
			return rewardType_;
		}

		public void RestoreRewardType() {
			rewardType_ = model_.rewardType_;
		}

		public int GetRewardNum() {
			return rewardNum_;
		}

		public void ResetRewardNum() {
			rewardNum_ = 0;
		}

		public int GetRewardMax() {
			return model_.rewardMax_;
		}

		/// 直前に得た報酬（表示用）
		public int GetRewardValue() {
			return rewardValue_;
		}

		public int GetRewardFrame() {
			return rewardFrame_;
		}

		public int GetRewardGaugeRate() {
			int max = GetRewardMax();
			if (max <= 0) return 0;
			return Math.Min(rewardNum_ * 100 / max, 100);
		}

		public void AddReward(int value) {
			if (rewardType_ == 0 || value <= 0) return;
			int max = GetRewardMax();
			int before = rewardNum_;
			rewardNum_ = max > 0 ? Math.Min(rewardNum_ + value, max) : rewardNum_ + value;
			rewardValue_ = rewardNum_ - before;
			rewardFrame_ = 0;
		}

		//===================================================
		// 訪問
		//===================================================
		public void AddVisitor(Human human) {
			if (!visitors_.Contains(human)) visitors_.Add(human);
		}

		public void RemoveVisitor(Human human) {
			visitors_.Remove(human);
		}

		public int CountVisitingHumans() {
			return visitors_.Size();
		}

		public Vector<int> GetVisitingHumanIndices() {
			Vector<int> ids = new Vector<int>();
			foreach (Human h in visitors_) ids.Add(h.id_);
			return ids;
		}

		public int GetVisitorCount() {
			return visitorCount_;
		}

		/// 空きがあるか
		public bool IsFull() {
			return model_.capacity_ > 0 && visitors_.Size() >= model_.capacity_;
		}

		/// 人が利用し終えた。利用料・報酬・在庫を処理し、払った額を返す。
		public int Use(Human human) {
			visitorCount_ = Math.Min(visitorCount_ + 1, int.MaxValue - 1);
			if (GetStockMax() > 0) {
				bool infinity = attachedItem_ != null && attachedItem_.type_ == ItemData.TYPE_STOCK_INFINITY;
				if (GetStock() <= 0) return 0;
				if (!infinity) stock_ = GetStock() - 1;
			}
			int pay = 0;
			if (rewardType_ == 1) {
				pay = GetCharge() * human.GetCharacter().GetFareRate() / 100;
				// 利用料は円、報酬は万で回収される: 運賃と同じく 1万円たまるごとに 1 (利用料のない券売機は 1回 1)
				map_.fareYen_ += pay;
				AddReward(pay > 0 ? map_.fareYen_ / 10000 : 1);
				map_.fareYen_ %= 10000;
			} else if (rewardType_ == 2 || rewardType_ == 4) {
				AddReward(1);
			}
			model_.Visit(human);
			// 何度か使われると、お客さまが報酬ランクのアイテムをプレゼントに置いていく (タップで受け取る)
			if (present_ == -1 && model_.rewardItemRank_ > 0 && ++model_.itemChanceCount_ >= PRESENT_USE_COUNT) {
				model_.itemChanceCount_ = 0;
				Vector<ItemData> items = new Vector<ItemData>();
				foreach (ItemData item in apdat_.itemData_) {
					if (item != null && item.category_ == ItemData.CATEGORY_ITEM && item.rank_ == model_.rewardItemRank_) items.Add(item);
				}
				if (!items.IsEmpty()) present_ = Lib.RandomElement(items).id_;
			}
			return pay;
		}

		//===================================================
		// 周囲ボーナス
		//===================================================
		/// 周囲の建物による補正・相性・置き場所を計算しなおす
		public void UpdateBonusParams(bool around, bool affinity, int radius) {
			isInvalidAroundParams_ = false;
			int fl = mapchip_.floor_;
			int xi = mapchip_.xi_;
			int yi = mapchip_.yi_;
			if (around) {
				aroundParamUpChips_.RemoveAllElements();
				foreach (Building b in map_.GetAroundBuildings(mapchip_.floor_, mapchip_.xi_, mapchip_.yi_, model_.sizeWidth_, model_.sizeHeight_, 2, false, -1, null)) {
					if (b == null || b == this || b.IsConstructing()) continue;
					if (!b.model_.IsAroundParamUp()) continue;
					if (!aroundParamUpChips_.Contains(b.model_.id_)) aroundParamUpChips_.Add(b.model_.id_);
				}
			}
			if (affinity) {
				affinityList_.RemoveAllElements();
				foreach (Building b in map_.GetAroundBuildings(mapchip_.floor_, mapchip_.xi_, mapchip_.yi_, model_.sizeWidth_, model_.sizeHeight_, 1, false, -1, null)) {
					if (b == null || b == this) continue;
					AffinityData a = apdat_.SearchChipModelAffinity(model_.id_, b.model_.id_);
					if (a == null) continue;
					int[] found = null;
					foreach (int[] e in affinityList_) {
						if (e[0] == a.id_) found = e;
					}
					if (found == null) affinityList_.Add(new int[] { a.id_, 1 });
					else found[1]++;
				}
			}
			// 置き場所
			flag_ = 0;
			if (!Map.IsGoodLocation(mapchip_, model_)) flag_ |= FLAG_BAD_LOCATION;
			// 通りづらい：周りに歩ける所がない
			if (model_.Check(ChipModel.FLAG_VISIT)) {
				bool open = false;
				for (int y = yi - 1; y <= yi + model_.sizeHeight_ && !open; y++) {
					for (int x = xi - 1; x <= xi + model_.sizeWidth_ && !open; x++) {
						bool inside = x >= xi && x < xi + model_.sizeWidth_ && y >= yi && y < yi + model_.sizeHeight_;
						bool corner = (x == xi - 1 || x == xi + model_.sizeWidth_) && (y == yi - 1 || y == yi + model_.sizeHeight_);
						if (inside || corner) continue;
						MapChip c = map_.GetMapChipAt(fl, x, y);
						if (c == null || c.IsEmptyChip() || c.building_ != null) continue;
						if (c.GetModel().Check(ChipModel.FLAG_PASSAGE_NO)) continue;
						open = true;
					}
				}
				if (!open) flag_ |= FLAG_NARROW;
			}
			if (model_.GetFare() > 0 && !map_.updatesFareRangeBuildings_.Contains(this)) {
				map_.updatesFareRangeBuildings_.Add(this);
			}
		}

		//===================================================
		// 移設・セーブ
		//===================================================
		/// この建物の状態を dest に写す（移設）
		public void Copy(Building dest) {
			if (dest == null) return;
			dest.stock_ = stock_;
			dest.equipmentSlots_ = (int[])equipmentSlots_.Clone();
			dest.trader_ = trader_;
			dest.appliedTraders_ = appliedTraders_;
			dest.applyFrame_ = applyFrame_;
			dest.rewardType_ = rewardType_;
			dest.rewardNum_ = rewardNum_;
			dest.buildNo_ = buildNo_;
			dest.visitorCount_ = visitorCount_;
			dest.attachedItem_ = attachedItem_;
			dest.attachedItemTime_ = attachedItemTime_;
			dest.present_ = present_;
			dest.buildWait_ = buildWait_;
			dest.buildMaxWait_ = buildMaxWait_;
			if (model_.buildCount_ > 0) model_.buildCount_--;
		}

		/// 建物の状態を書く（位置とモデルはマップが書く）
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, frame_);
			StreamUtil.WriteInt(stream, stock_);
			StreamUtil.WriteArray(stream, equipmentSlots_, 4);
			StreamUtil.WriteInt(stream, trader_ == null ? -1 : trader_.id_);
			StreamUtil.WriteInt(stream, appliedTraders_.Size());
			foreach (int id in appliedTraders_) StreamUtil.WriteInt(stream, id);
			StreamUtil.WriteInt(stream, applyFrame_);
			StreamUtil.WriteInt(stream, buildWait_);
			StreamUtil.WriteInt(stream, buildMaxWait_);
			StreamUtil.WriteInt(stream, rewardType_);
			StreamUtil.WriteInt(stream, rewardNum_);
			StreamUtil.WriteInt(stream, buildNo_);
			StreamUtil.WriteInt(stream, visitorCount_);
			StreamUtil.WriteInt(stream, attachedItem_ == null ? -1 : attachedItem_.id_);
			StreamUtil.WriteInt(stream, attachedItemTime_);
			StreamUtil.WriteInt(stream, present_);
		}

		public void Deserialize(InputStream stream) {
			frame_ = StreamUtil.ReadInt(stream);
			stock_ = StreamUtil.ReadInt(stream);
			equipmentSlots_ = StreamUtil.ReadArray<int[]>(stream, 4);
			int traderId = StreamUtil.ReadInt(stream);
			trader_ = traderId == -1 ? null : apdat_.traders_[traderId];
			appliedTraders_ = new Vector<int>();
			int n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++) appliedTraders_.Add(StreamUtil.ReadInt(stream));
			applyFrame_ = StreamUtil.ReadInt(stream);
			buildWait_ = StreamUtil.ReadInt(stream);
			buildMaxWait_ = StreamUtil.ReadInt(stream);
			rewardType_ = StreamUtil.ReadInt(stream);
			rewardNum_ = StreamUtil.ReadInt(stream);
			int buildNo = StreamUtil.ReadInt(stream);
			if (buildNo_ == model_.buildCount_ && model_.buildCount_ > 0) model_.buildCount_--;
			buildNo_ = buildNo;
			visitorCount_ = StreamUtil.ReadInt(stream);
			int itemId = StreamUtil.ReadInt(stream);
			attachedItem_ = itemId == -1 ? null : apdat_.itemData_[itemId];
			attachedItemTime_ = StreamUtil.ReadInt(stream);
			present_ = StreamUtil.ReadInt(stream);
			isInvalidAroundParams_ = true;
		}
	} ///////// Building
}
