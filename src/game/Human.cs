using System;
using System.Collections.Generic;
using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.util;
using main;

namespace game {
	/// <summary>
	/// 駅を歩く人（乗客・利用者）。
	/// コマンド（移動・経路移動・状態・フラグ・退場…）を順に実行し、
	/// 施設を使い、ホームで列車を待って乗り、列車から降りて施設を回って帰る。
	/// </summary>
	public class Human {
		/// 同時に出せる人数
		public const int NUM_MAX = 100;

		// フラグ
		/// 列車で着いた
		public const int FLAG_ARRIVED = 0x002;
		/// 列車に乗った
		public const int FLAG_ON_TRAIN = 0x004;
		/// 表示しない
		public const int FLAG_HIDE = 0x008;
		/// 入口から来た
		public const int FLAG_ENTRANCE = 0x010;
		/// 通り抜けるだけ
		public const int FLAG_THROUGH = 0x100;
		/// 特別な人
		public const int FLAG_VIP = 0x200;
		/// 描画を間引く
		public const int FLAG_DRAW_CUT = 0x8000;

		// コマンド
		private const int CMD_MOVE = 0;
		private const int CMD_MOVE_ROUTE = 1;
		private const int CMD_REMOVE = 2;
		private const int CMD_STATE = 3;
		private const int CMD_FLAG_ON = 4;
		private const int CMD_WAIT = 5;
		private const int CMD_FLOOR = 6;
		private const int CMD_VISIT = 7;
		private const int CMD_PLATFORM = 8;

		// 行き先の状態（GetDestState）
		private const int DEST_TRAIN = 0;
		private const int DEST_FACILITY = 1;
		private const int DEST_EXIT = 2;

		/// ホームで待つ最大時間（ゲーム秒）
		private static readonly int WAIT_TRAIN_MAX = Lib.ConvertMinuteToTime(180);
		/// 施設の列で待つ最大フレーム
		private const int WAIT_QUEUE_MAX = 600;
		/// 満足度ゲージを進める間隔
		private const int SATISFACTION_STEP_FRAME = 10;

		private static AppData apdat_;

		// 経路探索（フロアごとのチップの並びが変わったら作り直す）
		private static Astar astar_;
		private static Map astarMap_;
		private static Dictionary<int, long> astarKeys_ = new Dictionary<int, long>();

		public int id_;
		public int characterIndex_;
		public float x_;
		public float y_;
		public int floor_;
		public int dir_;
		public int flag_;
		public int state_;

		// 描画
		public int seb_ = 1;
		public int frame_;
		public int overwriteSeb_ = -1;
		public int alpha_ = 255;
		public int color_ = -1;
		public int depth_;
		public int drawX_;
		public int drawY_;

		// ホーム・列
		public int platformNo_ = -1;
		public int queueFloor_ = -1;
		public int queueXi_ = -1;
		public int queueYi_ = -1;
		public int queueIndex_ = -1;
		/// 列の種類 1 ホーム 2 施設 3 バス
		public int queueType_;
		/// 列に並んでいる
		public bool queueing_;

		// 満足度
		public Vector<int> satisfactionAddBuffer_ = new Vector<int>();
		public bool satisfied_;
		/// 使った体力
		public int hpCost_;

		private Map map_;
		private Vector<int[]> commands_ = new Vector<int[]>();
		private int satisfaction_;
		private int satisfactionFrame_;
		/// あと何か所施設に寄るか
		private int visitNum_;
		/// 向かっている・使っている施設
		private Building target_;
		private Building lastFacility_;
		private Vector<Building> visited_ = new Vector<Building>();
		private int useFrame_;
		private int waitFrame_;
		private int animFrame_;
		private int destState_;
		private bool removed_;

		static Human() {
			apdat_ = AppData.GetInstance();
		}

		public Human(Map map) {
			map_ = map;
		}

		public Human(Map map, int id, int charaIndex) {
			map_ = map;
			id_ = id;
			characterIndex_ = charaIndex;
			if (GetCharacter().generation_ == Character.GENERATION_SPECIAL) {
				flag_ |= FLAG_VIP;
			}
			int draw = apdat_.sysSave_.ints[33];
			int limit = draw == 0 ? 100 : (draw == 1 ? 50 : 30);
			if (!Lib.Hits(limit)) {
				flag_ |= FLAG_DRAW_CUT;
			}
		}

		public Character GetCharacter() {
			return apdat_.characters_[characterIndex_];
		}

		//===================================================
		// フラグ・状態
		//===================================================
		public bool Check(int bits) {
			return (flag_ & bits) != 0;
		}

		public void BitOn(int bits) {
			flag_ |= bits;
		}

		public void BitOff(int bits) {
			flag_ &= ~bits;
		}

		public void ChangeState(int state) {
			state_ = state;
		}

		public bool Visible() {
			if (Check(FLAG_HIDE)) return false;
			return !Check(FLAG_DRAW_CUT) || Check(FLAG_VIP);
		}

		public int GetDestState() {
			return destState_;
		}

		public int GetSatisfactionRate() {
			return AppData.Clamp(satisfaction_ * 100 / GetSatisfactionMax(), 0, 100);
		}

		private int GetSatisfactionMax() {
			return Math.Max(GetCharacter().GetSatisfactionToExp(), 1);
		}

		public void SetPosition(int x, int y, int dir) {
			x_ = x;
			y_ = y;
			dir_ = dir;
		}

		public int GetHeight() {
			MapChip chip = map_.GetMapChip(floor_, x_, y_);
			if (chip == null) {
				return Map.GetFloorHeight(floor_);
			}
			ChipModel ground = chip.GetModel(false);
			return Map.GetFloorHeight(floor_) + (ground == null ? 0 : ground.height_);
		}

		public int[] GetBoundingRect() {
			return new int[] { drawX_ - 8, drawY_ - 30, 16, 30 };
		}

		public void UpdatePaintInfo(int offX, int offY) {
			drawX_ = (int)x_ + offX;
			drawY_ = (int)y_ + offY - GetHeight();
			MapChip chip = map_.GetMapChip(floor_, x_, y_);
			depth_ = chip != null ? chip.depth_ + 5 : (int)y_;
		}

		//===================================================
		// コマンド
		//===================================================
		public void AddCommandMove(int x, int y, int flag) {
			commands_.Add(new int[] { CMD_MOVE, x, y, flag });
		}

		public void AddCommandMoveRoute(int[] pos) {
			commands_.Add(new int[] { CMD_MOVE_ROUTE, pos[0], pos[1] });
		}

		public void AddCommandRemove() {
			commands_.Add(new int[] { CMD_REMOVE });
		}

		public void AddCommandState(int state) {
			commands_.Add(new int[] { CMD_STATE, state });
		}

		public void AddCommandFlagOn(int bits) {
			commands_.Add(new int[] { CMD_FLAG_ON, bits });
		}

		public void ClearScript() {
			commands_.RemoveAllElements();
		}

		public void ClearQueue() {
			queueFloor_ = -1;
			queueXi_ = -1;
			queueYi_ = -1;
			queueIndex_ = -1;
			queueType_ = 0;
			queueing_ = false;
		}

		//===================================================
		// 行き先を決める
		//===================================================
		/// 施設へ向かわせる（入口から来た人のきっぷ売り場など）
		public void SetTarget(Map map, int floor, int xi, int yi, int type) {
			map_ = map;
			destState_ = DEST_TRAIN;
			visitNum_ = Lib.Random(2);
			MapChip chip = map.GetMapChipAt(floor, xi, yi);
			if (chip == null) {
				return;
			}
			if (chip.building_ == null) {
				PlanRoute(floor, apdat_.GetCellCenter(xi, yi));
				return;
			}
			GoToFacility(chip.building_);
		}

		/// 次の行き先を決める
		public void GoToNextFacility(MapChip chip) {
			ClearQueue();
			state_ = HumanState.WALK;
			if (Check(FLAG_THROUGH) || Check(FLAG_ON_TRAIN)) {
				GoLeave();
				return;
			}
			if (visitNum_ > 0) {
				Building b = ChooseFacility();
				visitNum_--;
				if (b != null && GoToFacility(b)) {
					return;
				}
			}
			if (platformNo_ != -1 && !Check(FLAG_ARRIVED)) {
				GoToPlatform();
				return;
			}
			GoLeave();
		}

		/// 列車から降りた
		public void GetOff(Platform platform) {
			platformNo_ = -1;
			state_ = HumanState.WALK;
			destState_ = DEST_FACILITY;
			visitNum_ = 1 + Lib.Random(3);
			Character c = GetCharacter();
			c.getDownNumYearly_ = AppData.ClampMax(c.getDownNumYearly_ + 1, int.MaxValue);
			MissionManager mm = MissionManager.GetInstance();
			if (mm.IsChallenging() && mm.IsTarget(c)) {
				mm.AddValue(1);
			}
			PayFare(platform, c);
			MapChip chip = platform.GetRandomWaitingMapChip();
			if (chip != null) {
				int[] center = apdat_.GetCellCenter(chip.xi_, chip.yi_);
				AddCommandMove(center[0], center[1], 0);
			}
		}

		/// 運賃を払う（改札の報酬になる）
		private void PayFare(Platform platform, Character c) {
			if (platform.Route == -1) {
				return;
			}
			RouteData route = apdat_.routeData_[platform.Route];
			int fare = Lib.Random(route.GetFareMin(), route.GetFareMax());
			fare = fare * c.GetFareRate() / 100;
			Vector<Building> wickets = map_.exitWickets_.IsEmpty() ? map_.ticketMachines_ : map_.exitWickets_;
			Building wicket = null;
			foreach (Building b in wickets) {
				if (b.IsConstructing()) continue;
				if (wicket == null || b.mapchip_.floor_ == floor_) wicket = b;
			}
			if (wicket != null) {
				// 運賃は円、報酬は万で回収される: 1万円たまるごとに 1
				map_.fareYen_ += fare;
				wicket.AddReward(map_.fareYen_ / 10000);
				map_.fareYen_ %= 10000;
			}
		}

		private Building ChooseFacility() {
			Vector<Building> candidates = new Vector<Building>();
			foreach (Building b in map_.facilities_) {
				if (b.IsConstructing() || b.IsWanted()) continue;
				if (!b.model_.Check(ChipModel.FLAG_VISIT)) continue;
				if (b.IsStockEmpty()) continue;
				if (visited_.Contains(b)) continue;
				if (SearchFloorLinks(b.mapchip_.floor_) == null) continue;
				candidates.Add(b);
			}
			return apdat_.ChooseBestFacility(candidates, GetCharacter(), lastFacility_);
		}

		private bool GoToFacility(Building b) {
			MapChip c = b.mapchip_;
			if (!PlanRoute(c.floor_, apdat_.GetCellCenter(c.xi_, c.yi_))) {
				return false;
			}
			target_ = b;
			destState_ = platformNo_ != -1 && !Check(FLAG_ARRIVED) ? DEST_TRAIN : DEST_FACILITY;
			commands_.Add(new int[] { CMD_VISIT });
			return true;
		}

		private void GoToPlatform() {
			Platform platform = map_.GetPlatform(platformNo_);
			if (platform == null || platform.Route == -1) {
				GiveUpTrain();
				return;
			}
			MapChip chip = platform.GetRandomWaitingMapChip();
			if (chip == null) {
				GiveUpTrain();
				return;
			}
			int floor = chip.floor_;
			queueType_ = 1;
			queueFloor_ = floor;
			queueXi_ = chip.xi_;
			queueYi_ = chip.yi_;
			queueIndex_ = apdat_.GetLastQueueIndex(map_, floor, chip.xi_, chip.yi_, 1, this) + 1;
			int[] pos = (int[])apdat_.GetOrderPosition(map_, floor, chip.xi_, chip.yi_, platform.dir_, queueIndex_, this).Clone();
			if (!PlanRoute(floor, pos)) {
				GiveUpTrain();
				return;
			}
			destState_ = DEST_TRAIN;
			commands_.Add(new int[] { CMD_PLATFORM });
		}

		/// 列車に乗るのをやめて帰る
		private void GiveUpTrain() {
			if (platformNo_ != -1 && !Check(FLAG_ARRIVED)) {
				GetCharacter().SubCurrentNum();
			}
			platformNo_ = -1;
			ClearQueue();
			GoLeave();
		}

		/// 出口へ向かって帰る
		private void GoLeave() {
			state_ = HumanState.WALK;
			destState_ = DEST_EXIT;
			MapChip exit = null;
			foreach (MapChip c in map_.humanAppearChips_) {
				if (SearchFloorLinks(c.floor_) == null) continue;
				if (exit == null || Lib.Random(2) == 0) exit = c;
			}
			if (exit != null) {
				PlanRoute(exit.floor_, apdat_.GetCellCenter(exit.xi_, exit.yi_));
			}
			AddCommandRemove();
		}

		//===================================================
		// 経路
		//===================================================
		/// 階段でつながっているフロアをたどり、goalFloor までの {このフロアのチップ, 次のフロアのチップ} の列を返す（行けないなら null）
		private Vector<MapChip[]> SearchFloorLinks(int goalFloor) {
			Vector<MapChip[]> links = new Vector<MapChip[]>();
			if (goalFloor == floor_) {
				return links;
			}
			Dictionary<int, MapChip[]> from = new Dictionary<int, MapChip[]>();
			Queue<int> open = new Queue<int>();
			open.Enqueue(floor_);
			from[floor_] = null;
			while (open.Count > 0) {
				int f = open.Dequeue();
				if (f == goalFloor) break;
				foreach (Stair stair in map_.stairs_) {
					MapChip[] chips = { stair.downStairStartChip_, stair.downStairEndChip_, stair.upStairStartChip_, stair.upStairEndChip_ };
					foreach (MapChip a in chips) {
						if (a == null || a.floor_ != f) continue;
						foreach (MapChip b in chips) {
							if (b == null || b.floor_ == f || from.ContainsKey(b.floor_)) continue;
							from[b.floor_] = new MapChip[] { a, b };
							open.Enqueue(b.floor_);
						}
					}
				}
			}
			if (!from.ContainsKey(goalFloor)) {
				return null;
			}
			for (int f = goalFloor; from[f] != null; f = from[f][0].floor_) {
				links.InsertElementAt(from[f], 0);
			}
			return links;
		}

		/// (floor, pos) までの移動コマンドを積む
		private bool PlanRoute(int floor, int[] pos) {
			pos = new int[] { pos[0], pos[1] };
			Vector<MapChip[]> links = SearchFloorLinks(floor);
			if (links == null) {
				return false;
			}
			foreach (MapChip[] link in links) {
				AddCommandMoveRoute(apdat_.GetCellCenter(link[0].xi_, link[0].yi_));
				int[] c = apdat_.GetCellCenter(link[1].xi_, link[1].yi_);
				commands_.Add(new int[] { CMD_FLOOR, link[1].floor_, c[0], c[1] });
			}
			AddCommandMoveRoute(pos);
			return true;
		}

		private static Astar GetAstar(Map map, int floor) {
			if (astar_ == null || astarMap_ != map) {
				astar_ = new Astar(map);
				astarMap_ = map;
				astarKeys_.Clear();
			}
			// チップの並びのハッシュ
			long key = 17;
			MapChip[][] chips = map.GetMapChips(floor);
			for (int yi = 0; yi < chips.Length; yi++) {
				for (int xi = 0; xi < chips[yi].Length; xi++) {
					MapChip c = chips[yi][xi];
					key = key * 31 + (c == null ? -1 : c.GetModelId() * 7 + c.GetModelId(false) * 13 + c.GetFrame());
				}
			}
			long old;
			if (!astarKeys_.TryGetValue(floor, out old) || old != key) {
				astar_.AddNodeArray(floor);
				astar_.ClearCache();
				astarKeys_[floor] = key;
			}
			return astar_;
		}

		/// 経路移動を、チップ中心を通る移動コマンドに展開する
		private Vector<int[]> ExpandRoute(int gx, int gy) {
			Vector<int[]> moves = new Vector<int[]>();
			int[] s = map_.GetCellLocation((int)x_, (int)y_);
			int[] g = map_.GetCellLocation(gx, gy);
			if (s != null && g != null && map_.CheckDataRange(floor_, s[0], s[1]) && map_.CheckDataRange(floor_, g[0], g[1])) {
				Vector<Node> route = GetAstar(map_, floor_).SearchRoute(floor_, s[0], s[1], g[0], g[1]);
				if (route != null) {
					for (int i = route.Size() - 2; i >= 1; i--) {
						Node node = route.ElementAt(i);
						int[] c = apdat_.GetCellCenter(node.xi_, node.yi_);
						moves.Add(new int[] { CMD_MOVE, c[0], c[1], 0 });
					}
				}
			}
			moves.Add(new int[] { CMD_MOVE, gx, gy, 0 });
			return moves;
		}

		//===================================================
		// 毎フレーム：判断
		//===================================================
		public void Control() {
			if (removed_) {
				return;
			}
			if (state_ == HumanState.USE_FACILITY) {
				useFrame_--;
				if (useFrame_ <= 0) {
					FinishUse();
				}
				return;
			}
			if (queueType_ == 2 && queueing_) {
				// 施設の列（歩きの状態のまま並ぶ：ホームで待つ人と区別する）
				waitFrame_++;
				WaitFacility();
				return;
			}
			if (state_ == HumanState.WAIT) {
				waitFrame_++;
				if (queueType_ == 1) {
					WaitTrain();
				}
				return;
			}
			if (commands_.IsEmpty()) {
				GoToNextFacility(map_.GetMapChip(floor_, x_, y_));
			}
		}

		/// ホームで列車を待つ
		private void WaitTrain() {
			if (!commands_.IsEmpty()) {
				return;
			}
			Platform platform = map_.GetPlatform(platformNo_);
			if (platform == null || platform.Route == -1 || waitFrame_ * apdat_.GetAddTime() > WAIT_TRAIN_MAX) {
				state_ = HumanState.WALK;
				if (Lib.Hits(30)) FukidashiSystem.GetInstance().CreateFukidashi(Fukidashi.ID_OSOKATTAKA, this);
				GiveUpTrain();
				return;
			}
			Train train = TrainManager.GetInstance().SearchTrainStoppingAt(platformNo_);
			if (train != null) {
				train.TakeHuman(this);
			}
		}

		/// 施設の列で順番を待つ
		private void WaitFacility() {
			Building b = target_;
			if (b == null || b.mapchip_ == null || b.mapchip_.building_ != b || waitFrame_ > WAIT_QUEUE_MAX) {
				if (b != null && waitFrame_ > WAIT_QUEUE_MAX) {
					FukidashiSystem.GetInstance().CreateFukidashi(Fukidashi.ID_KONDERUNAA, this);
				}
				target_ = null;
				ClearScript();
				GoToNextFacility(map_.GetMapChip(floor_, x_, y_));
				return;
			}
			if (b.IsFull() || (!commands_.IsEmpty() && commands_.ElementAt(0)[0] == CMD_MOVE)) {
				return;
			}
			foreach (Human h in map_.allHumans_) {
				if (h != this && h.queueing_ && h.queueType_ == 2 && h.target_ == b && h.queueIndex_ < queueIndex_) {
					return;
				}
			}
			ClearQueue();
			StartUse(b);
		}

		private void Visit() {
			Building b = target_;
			if (b == null || b.mapchip_ == null || b.mapchip_.building_ != b || b.IsConstructing()) {
				target_ = null;
				return;
			}
			if (b.IsFull()) {
				// 列に並ぶ
				MapChip c = b.mapchip_;
				queueType_ = 2;
				queueFloor_ = c.floor_;
				queueXi_ = c.xi_;
				queueYi_ = c.yi_;
				queueIndex_ = apdat_.GetLastQueueIndex(map_, c.floor_, c.xi_, c.yi_, 2, this) + 1;
				int[] pos = (int[])apdat_.GetOrderPosition(map_, c.floor_, c.xi_, c.yi_, dir_, queueIndex_, this).Clone();
				commands_.InsertElementAt(new int[] { CMD_MOVE, pos[0], pos[1], 0 }, 0);
				queueing_ = true;
				waitFrame_ = 0;
				if (Lib.Hits(30)) FukidashiSystem.GetInstance().CreateFukidashi(Fukidashi.ID_NARABOU, this);
				return;
			}
			StartUse(b);
		}

		private void StartUse(Building b) {
			target_ = b;
			b.AddVisitor(this);
			state_ = HumanState.USE_FACILITY;
			useFrame_ = AppData.Clamp(b.model_.GetStayWait(), 20, 600);
			MapChip c = b.mapchip_;
			int slot = Math.Max(b.CountVisitingHumans() - 1, 0);
			int[] vp = b.model_.GetVisitPoint(slot, b.frame_);
			int[] center = apdat_.GetCellCenter(c.xi_, c.yi_);
			if (vp != null && vp.Length >= 2) {
				x_ = center[0] - 30 + vp[0];
				y_ = center[1] - 15 + vp[1];
				if (vp.Length >= 3) dir_ = vp[2] & 3;
			}
			floor_ = c.floor_;
		}

		private void FinishUse() {
			Building b = target_;
			target_ = null;
			state_ = HumanState.WALK;
			if (b != null) {
				b.RemoveVisitor(this);
				if (b.mapchip_ != null && b.mapchip_.building_ == b) {
					bool empty = b.IsStockEmpty();
					b.Use(this);
					hpCost_ += b.model_.useCost_;
					lastFacility_ = b;
					visited_.Add(b);
					if (empty) {
						FukidashiSystem.GetInstance().CreateFukidashi(Fukidashi.ID_SHINAGIREKA, this);
					} else if (!b.model_.Check(ChipModel.FLAG_SATISFACTION_NO)) {
						ItemData badge = b.GetAttachedItem();	// にっこりバッジ: 満足の率 +値%
						int add = b.GetQuality(true) * (GetCharacter().GetSatisfactionRate() + (badge != null && badge.type_ == ItemData.TYPE_SATISFACTION_UP ? badge.value_[0] : 0)) / 100 / 10;
						satisfactionAddBuffer_.Add(Math.Max(add, 1));
					}
				}
			}
			if (commands_.IsEmpty()) {
				GoToNextFacility(map_.GetMapChip(floor_, x_, y_));
			}
		}

		//===================================================
		// 毎フレーム：実行（false で消える）
		//===================================================
		public bool Update() {
			if (removed_) {
				return false;
			}
			UpdateSatisfaction();
			bool moved = false;
			if (state_ != HumanState.USE_FACILITY) {
				for (int loop = 0; loop < 16 && !commands_.IsEmpty() && !moved; loop++) {
					int[] cmd = commands_.ElementAt(0);
					if (queueing_ && queueType_ == 2 && cmd[0] != CMD_MOVE) {
						// 施設の列では並ぶ位置まで歩くだけ
						break;
					}
					switch (cmd[0]) {
					case CMD_MOVE:
						if (Move(cmd[1], cmd[2])) {
							commands_.RemoveElementAt(0);
						}
						moved = true;
						break;
					case CMD_MOVE_ROUTE: {
							commands_.RemoveElementAt(0);
							Vector<int[]> moves = ExpandRoute(cmd[1], cmd[2]);
							for (int i = moves.Size() - 1; i >= 0; i--) {
								commands_.InsertElementAt(moves.ElementAt(i), 0);
							}
						}
						break;
					case CMD_REMOVE:
						if (Check(FLAG_ARRIVED) && !Check(FLAG_ON_TRAIN)) apdat_.save_.ints[AppData.TOTAL_EXIT_NUM]++;
						commands_.RemoveAllElements();
						removed_ = true;
						return false;
					case CMD_STATE:
						commands_.RemoveElementAt(0);
						state_ = cmd[1];
						break;
					case CMD_FLAG_ON:
						commands_.RemoveElementAt(0);
						flag_ |= cmd[1];
						if ((cmd[1] & FLAG_ON_TRAIN) != 0) Ride();
						break;
					case CMD_WAIT:
						cmd[1]--;
						if (cmd[1] <= 0) commands_.RemoveElementAt(0);
						moved = true;
						break;
					case CMD_FLOOR:
						commands_.RemoveElementAt(0);
						floor_ = cmd[1];
						x_ = cmd[2];
						y_ = cmd[3];
						break;
					case CMD_VISIT:
						commands_.RemoveElementAt(0);
						Visit();
						if (state_ != HumanState.WALK) moved = true;
						break;
					case CMD_PLATFORM:
						commands_.RemoveElementAt(0);
						state_ = HumanState.WAIT;
						queueing_ = true;
						waitFrame_ = 0;
						break;
					default:
						commands_.RemoveElementAt(0);
						break;
					}
				}
			}
			// 見た目
			animFrame_ = moved ? animFrame_ + 1 : 0;
			seb_ = (dir_ == 0 || dir_ == 3) ? 2 : 1;
			int max = apdat_.resBody_.seb[seb_].GetMaxFrame();
			frame_ = max > 0 ? (animFrame_ / 5) % max : 0;
			return true;
		}

		/// 列車に乗った: 今月の利用者, のべ利用者, 1編成の乗車数を数える
		private void Ride() {
			apdat_.save_.ints[26]++;
			apdat_.save_.ints[(int)PropertyKey.TOTAL_CUSTOMER]++;
			Train train = TrainManager.GetInstance().SearchTrainStoppingAt(platformNo_);
			if (train != null) apdat_.save_.ints[AppData.RIDE_NUM] = Math.Max(apdat_.save_.ints[AppData.RIDE_NUM], train.CountPassengers());
		}

		/// (x, y) へ1フレーム分歩く。着いたら true
		private bool Move(int x, int y) {
			float dx = x - x_;
			float dy = y - y_;
			float d = (float)Math.Sqrt(dx * dx + dy * dy);
			float speed = Math.Max(GetCharacter().GetMoveSpeed(), 30) / 100f * 1.2f;
			if (d <= speed) {
				x_ = x;
				y_ = y;
				return true;
			}
			x_ += dx * speed / d;
			y_ += dy * speed / d;
			if (dx >= 0) {
				dir_ = dy >= 0 ? 1 : 0;
			} else {
				dir_ = dy >= 0 ? 2 : 3;
			}
			return false;
		}

		private void UpdateSatisfaction() {
			if (satisfactionAddBuffer_.IsEmpty()) {
				satisfactionFrame_ = 0;
				return;
			}
			satisfactionFrame_++;
			if (satisfactionFrame_ < SATISFACTION_STEP_FRAME) {
				return;
			}
			satisfactionFrame_ = 0;
			int add = satisfactionAddBuffer_.ElementAt(0);
			satisfactionAddBuffer_.RemoveElementAt(0);
			if (satisfied_) {
				return;
			}
			satisfaction_ += add;
			apdat_.save_.ints[28] += add;	// 年間の合計満足
			if (satisfaction_ >= GetSatisfactionMax()) {
				satisfaction_ = GetSatisfactionMax();
				satisfied_ = true;
				satisfactionAddBuffer_.Add(0);
				FukidashiSystem.GetInstance().CreateFukidashi(Fukidashi.ID_DAIMANZOKU, this);
				GetCharacter().AddExp(1);
			}
		}

		//===================================================
		// セーブ
		//===================================================
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, id_);
			StreamUtil.WriteInt(stream, characterIndex_);
			StreamUtil.WriteFloat(stream, x_);
			StreamUtil.WriteFloat(stream, y_);
			StreamUtil.WriteInt(stream, floor_);
			StreamUtil.WriteInt(stream, dir_);
			StreamUtil.WriteInt(stream, flag_);
			StreamUtil.WriteInt(stream, state_);
			StreamUtil.WriteInt(stream, platformNo_);
			StreamUtil.WriteInt(stream, queueFloor_);
			StreamUtil.WriteInt(stream, queueXi_);
			StreamUtil.WriteInt(stream, queueYi_);
			StreamUtil.WriteInt(stream, queueIndex_);
			StreamUtil.WriteInt(stream, queueType_);
			StreamUtil.WriteBoolean(stream, queueing_);
			StreamUtil.WriteInt(stream, satisfaction_);
			StreamUtil.WriteBoolean(stream, satisfied_);
			StreamUtil.WriteInt(stream, hpCost_);
			StreamUtil.WriteInt(stream, visitNum_);
			StreamUtil.WriteInt(stream, useFrame_);
			StreamUtil.WriteInt(stream, waitFrame_);
			StreamUtil.WriteInt(stream, destState_);
			MapChip t = target_ == null ? null : target_.mapchip_;
			StreamUtil.WriteInt(stream, t == null ? -1 : t.floor_);
			StreamUtil.WriteInt(stream, t == null ? -1 : t.xi_);
			StreamUtil.WriteInt(stream, t == null ? -1 : t.yi_);
			StreamUtil.WriteInt(stream, commands_.Size());
			foreach (int[] cmd in commands_) {
				StreamUtil.WriteArray(stream, cmd, 4);
			}
		}

		public void Deserialize(InputStream stream) {
			id_ = StreamUtil.ReadInt(stream);
			characterIndex_ = StreamUtil.ReadInt(stream);
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			floor_ = StreamUtil.ReadInt(stream);
			dir_ = StreamUtil.ReadInt(stream);
			flag_ = StreamUtil.ReadInt(stream);
			state_ = StreamUtil.ReadInt(stream);
			platformNo_ = StreamUtil.ReadInt(stream);
			queueFloor_ = StreamUtil.ReadInt(stream);
			queueXi_ = StreamUtil.ReadInt(stream);
			queueYi_ = StreamUtil.ReadInt(stream);
			queueIndex_ = StreamUtil.ReadInt(stream);
			queueType_ = StreamUtil.ReadInt(stream);
			queueing_ = StreamUtil.ReadBoolean(stream);
			satisfaction_ = StreamUtil.ReadInt(stream);
			satisfied_ = StreamUtil.ReadBoolean(stream);
			hpCost_ = StreamUtil.ReadInt(stream);
			visitNum_ = StreamUtil.ReadInt(stream);
			useFrame_ = StreamUtil.ReadInt(stream);
			waitFrame_ = StreamUtil.ReadInt(stream);
			destState_ = StreamUtil.ReadInt(stream);
			int tf = StreamUtil.ReadInt(stream);
			int tx = StreamUtil.ReadInt(stream);
			int ty = StreamUtil.ReadInt(stream);
			target_ = null;
			if (tf != -1) {
				MapChip chip = map_.GetMapChipAt(tf, tx, ty);
				target_ = chip == null ? null : chip.building_;
			}
			commands_ = new Vector<int[]>();
			int n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++) {
				commands_.Add(StreamUtil.ReadArray<int[]>(stream, 4));
			}
			if (state_ == HumanState.USE_FACILITY) {
				if (target_ == null) {
					state_ = HumanState.WALK;
				} else {
					target_.AddVisitor(this);
				}
			}
		}
	} ///////// Human
}
