/*
 * Runs the trains that come and go at the platforms, driven once per frame by Update. Each frame,
 * every train-set slot is offered to AppearTrain, which spawns a Train from that slot's set when
 * the frame counter lines up with its interval and its platform is free. Every running Train is
 * then updated and dropped from trains_ once its own Update returns false. Draw turns each car
 * into z-sorted draw entries, with door, light and frame overlays picked by direction and state,
 * plus a passenger badge. Serialize and Deserialize must handle the frame counter, timing flags,
 * slot table and trains in the same order.
 */
using System;
using data;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.math;
using kairo.unity.util;
using kairo.common.cfg;

namespace game
{
	/// <summary>
	/// 列車の管理クラスです。
	/// アプリ上で一つのインスタンスをstaticで保持しています。
	/// </summary>
	public class TrainManager
	{
		/** アプリケーションデータ。 */
		private static main.AppData apdat_;
		/** シングルトンパターン */
		private static TrainManager instance_;
		/** 時間管理 */
		private int frame_;
		/** 走っている列車 */
		private java.util.Vector<Train> trains_;
		/** 到着するのを待っている時間 */
		private bool[] isTiming_;
		
		/// <summary>
		/// Shared slot table holding the train sets that trains are spawned from; it is assigned in
		/// the static constructor.
		/// </summary>
		private static TrainSetManager trainSetMan_;
		
		private TrainManager()
		{
			Init();
		}
		
		/// <summary>
		/// Clears the frame counter and all running trains. isTiming_ gets one flag per train-set
		/// slot, so AppearTrain can index it with the same slot index.
		/// </summary>
		public void Init(){
			frame_ = 0;
			trains_ = new java.util.Vector<Train>();
			isTiming_ = new bool[TrainSetManager.TRAIN_SET_SLOTS_MAX];
		}
		
		/// <summary>
		/// instance_ is built before apdat_ and trainSetMan_ are assigned. This works because Init
		/// touches only instance fields and a constant.
		/// </summary>
		static TrainManager()
		{
			instance_ = new TrainManager();
			apdat_ = main.AppData.GetInstance();
			trainSetMan_ = TrainSetManager.GetInstance();
		}
		
		public static TrainManager GetInstance()
		{
			return TrainManager.instance_;
		}
		
		/// <summary>
		/// 列車を到着させます。
		/// </summary>
		/// <param name="index">列車編成のインデックス。</param> 
		private void AppearTrain(int index)
		{
			// 列車編成抽出
			TrainSet trainSet = TrainSetManager.GetInstance().GetTrainSet(index);
			// An empty or unused slot produces no train.
			if (trainSet == null || trainSet.Length <= 0) return;
			Map map = apdat_.maps_[0];
			// 到着するホームを見つけます
			Platform platform = map.GetPlatform(trainSet.platformNo_);
			// A platform whose Route is -1 has no route, so there is no interval to time against.
			if (platform == null || platform.Route == -1) return;
			// 表示したいホーム-列車編成の路線
			data.RouteData route = apdat_.routeData_[platform.Route];
			if (route == null) return;
			// この路線が待機時間に達しそうならカウント開始
	
			int waitFrame = this.GetTrainAppearanceIntervalFrame(trainSet, route);
	
			// The slot's flag is raised whenever the frame counter is a multiple of the interval;
			// for example, an interval of 600 raises it at frames 0, 600 and 1200. The flag stays
			// up, so a train blocked by the check below can still appear on a later frame once the
			// platform clears.
			if (frame_ % waitFrame == 0){
				isTiming_[index] = true;
			}
	
			// 稼働中のチェック :返却中(downing)
			// すでにtrainSetが表示されていたら処理を流す
			foreach (Train train in trains_) {
				// Any train on the same platform whose state is neither 0 nor 9 keeps the platform
				// busy. The slot then waits with its flag still raised.
				if (train.platformNo_ == trainSet.platformNo_ && train.state_ != 0 && train.state_ != 9) return;
			}
			// 待機時間に達していなかったら処理を流す
			if (isTiming_[index]==true) isTiming_[index] = false; else return;
			
			// By this point the flag has been consumed, so any return below skips this interval
			// entirely instead of retrying on the next frame.
			MapChip tac = map.SearchTrainAppearChip(platform);
			if (tac == null) return;
			// Outside service hours (firstTrainHour_ inclusive to lastTrainHour_ exclusive), a
			// train still runs while the map holds any customers and is skipped when it holds
			// none.
			if (apdat_.GetHour() < route.firstTrainHour_ || apdat_.GetHour() >= route.lastTrainHour_) {
				if (apdat_.map_.TotalCustomers() <= 0) return;
			}
			// 位置と向きを決める
			Train newTrain = CreateTrain(trainSet);
			// CreateTrain has already put the train into trains_. It starts at the centre of the
			// chip found for the platform.
			int[] center = tac.GetCenter();
			int dir = SelectTrainDir(platform.dir_);
			newTrain.SetPosition(center[0], center[1], dir);
			int x;
			// The target x depends on the train direction: for direction 1 it is the platform's x
			// start; otherwise it is the start minus the length plus 3, so a start of 20 and a
			// length of 8 give 15.
			if (newTrain.dir_ == 1)
				x = platform.GetXi();
			else 
				x = platform.GetXi() - platform.GetLength() + 1 + 2;
			int y;
			// The target y is yi_ minus height_ when the platform direction is 0, and yi_ + 1
			// otherwise.
			if (platform.dir_ == 0)
				y = platform.yi_ - platform.height_;
			else 
				y = platform.yi_ + 1;
			newTrain.SetTargetChip(x, y);
			// State 1 is set, then Reset and PreapreAppearance run in that order; the season event
			// is told only after the train is fully placed.
			newTrain.state_ = 1;
			newTrain.Reset();
			newTrain.PreapreAppearance();
			//イベント通知
			SeasonEventManager.GetInstance().OnTrainAppeared(newTrain);
		}

		private int SelectTrainDir(int platformDir){
			// Platform direction 0 maps to train direction 3, and every other value maps to 1.
			if (platformDir == 0) return 3;
			else return 1;			
		}
	
		/// <summary>
		/// Builds one Car per model in set order and registers the train in trains_ before
		/// returning it, so the caller gets a train that already takes part in Update and Draw.
		/// </summary>
		private Train CreateTrain(TrainSet trainSet)
		{
			Map map = apdat_.maps_[0];
			Train train = new Train(map, trainSet.floor_, trainSet.platformNo_);
			for (int i = 0; i < trainSet.Length; i++) {
				Car car = new Car(train, i, trainSet[i]);
				train.AddCar(car);
			}
			trains_.Add(train);
			return train;
		}
		
		/// <summary>
		/// The interval is each car's intervalFrame_ summed, plus the route's intervalFrame_. A
		/// bonus set gets 70% of that by integer division; for example, 5 cars of 100 plus a route
		/// of 300 gives 800, which is cut to 560.
		/// </summary>
		public int GetTrainAppearanceIntervalFrame(TrainSet trainSet, data.RouteData route){
			int waitFrame = 0;
			
			for (int i = 0; i < trainSet.Length; i++) {
				waitFrame += trainSet[i].intervalFrame_;
			}
			
			if (route != null) {
				waitFrame += route.intervalFrame_;
			}
			if (trainSetMan_.IsBonusTrainSet(trainSet)) waitFrame = waitFrame*7/10;
			return waitFrame;
		}
		
		/// <summary>
		/// フレームを進める
		/// </summary>
		public void Update() {
			// Spawning runs before movement, so a train that appears this frame also gets its
			// first update.
			for (int i = 0; i < TrainSetManager.TRAIN_SET_SLOTS_MAX; i++) {
				AppearTrain(i);
			}
			
			for (int i = 0; i < trains_.Size(); i++) {
				Train train = trains_.ElementAt(i);
				if (!train.Update()) {
					// Removing at i and then decrementing stops the loop from skipping the element
					// that slides into slot i.
					trains_.RemoveElementAt(i--);
				}
			}
			// Wraps to 0 before reaching int.MaxValue, so the modulo test in AppearTrain never
			// sees a negative frame.
			frame_ = (frame_ + 1) % int.MaxValue;
		}
		
		/// <summary>
		/// 列車を描画します。
		/// </summary>
		public void Draw(int offX, int offY)
		{
			foreach (Train train in trains_) {
				// Trains without a platform or floor, and trains on a floor hidden in the game
				// view, are skipped.
				if (train == null || train.platformNo_ == -1 || train.floor_ == -1) continue;
				if (!apdat_.frmGame_.visibleFloor_[train.floor_]) continue;

				train.UpdatePaintInfo(offX, offY, 0);
	
				// 1つ1つの車両を描画
				int n = train.cars_.Size();
				foreach (Car car in train.cars_) {
					int x = (int)car.x_ + offX;
					// The screen position is the car's world position plus the scroll offset,
					// lifted by the train's height.
					int y = (int)car.y_ + offY - train.GetHeight();
					int depth = car.depth_;
					var model = car.GetModel();
					var seb = apdat_.resTrain_.seb[model.seb_];
					var rect = apdat_.GetBRectSeb(seb, x, y, 1);
					// A car whose bounding rectangle lies outside the view adds no draw entries at
					// all.
					if (!BririlinMath.CheckHitRect(
								rect[0], rect[1], rect[2], rect[3],
								0, 0, form.GameForm.VIEW_W, form.GameForm.VIEW_H)) {
						continue;
					}
					
					var map = apdat_.maps_[0];
					bool onLight = false;
					int lightAlpha = 0;
					int dintsCol = -1;
					int placeInCarModel = car.GetPlaceInTrainSet();

					// Tint and lights apply only when the priority is 0. The body is tinted from
					// the first time-zone colour; underground floors get full light and no tint,
					// night uses the view's light alpha, and a model without a light image never
					// gets lights.
					if (apdat_.GetPriority() == 0) {
						dintsCol = ext.util.Lib.AddColor(apdat_.frmGame_.timeZoneColors_[0], 50, 50, 30);
						
						if (map.IsUnderground(train.floor_)) {
							onLight = true;
							lightAlpha = 255;
							dintsCol = -1;
						} else if (apdat_.IsNight()) {
							onLight = true;
							lightAlpha = apdat_.frmGame_.lightAlpha_+1000;
						}
						if (model.imgLight_ == -1) {
							onLight = false;
						}
					} else {
						onLight = false;
					}
					
					apdat_.InsertZSortObject(car.modelId_,
												7,
												depth, model.seb_,placeInCarModel,x,y,0,255,dintsCol);
					// Only direction 3 draws doors. States 4 to 6 use door sprites from 3 and
					// lights from 12, state 7 uses sprites from 6 and lights from 15, each offset
					// by the car's place in the set and animated by doorFrame_. Other states and
					// directions draw only light sprite 11.
					if (train.dir_ == 3) {
						if (train.state_ == 4
							|| train.state_ == 5
							|| train.state_ == 6) {
							apdat_.InsertZSortObject(car.modelId_,
														7,
														depth+1, 3 + placeInCarModel, train.doorFrame_,x,y,0,255,dintsCol);
							if (onLight) {
								apdat_.InsertZSortObject(car.modelId_ + 1000,
														7,
														depth+3, 12+ placeInCarModel, train.doorFrame_, x, y, 0, lightAlpha);
							}
						} else if (train.state_ == 7) {
							apdat_.InsertZSortObject(car.modelId_,
														7,
														depth+1, 6 + placeInCarModel, train.doorFrame_,x,y,0,255,dintsCol);
							if (onLight) {
								apdat_.InsertZSortObject(car.modelId_ + 1000,
														7,
														depth+3, 15+ placeInCarModel, train.doorFrame_, x, y, 0, lightAlpha);
							}
						} else {
							if (onLight) {
								apdat_.InsertZSortObject(car.modelId_ + 1000,
														7,
														depth+3, 11, placeInCarModel, x, y, 0, lightAlpha);
							}
						}
					} else {
						if (onLight) {
							apdat_.InsertZSortObject(car.modelId_ + 1000,
													7,
													depth+3, 11, placeInCarModel, x, y, 0, lightAlpha);
						}
					}

					// フレーム表示
					if (n == 1 || car.index_ > 0 && car.index_ < n - 1 && car.index_ % 3 == 1) {
						// A frame overlay goes on a one-car train, or on inner cars whose index is
						// 1 mod 3. In a 9-car train these are cars 1, 4 and 7, and their frame
						// cycles as index/3 mod 3, giving 0, 1 and 2.
						apdat_.InsertZSortObject(car.modelId_,7, depth+2, 9, car.index_ / 3 % 3, x, y, 1, 255, dintsCol);
					}
				}
				// The badge is shown only in the main game state while save value 50 is 0. It sits
				// on car n/2+1 for direction 3 and n/2-1 otherwise, clamped into range so a 1-car
				// train uses car 0 either way, and its depth is 10 above that car.
				if (apdat_.frmGame_.state_ == form.GameForm.STATE_MAIN && apdat_.save_.ints[50] == 0) {
					int carIndex = (train.dir_ == 3 ? n/2+1 : n/2-1 );
					carIndex = Math.Min(Math.Max(carIndex,0),n-1);
					DrawPassengerNum(offX, offY, train, train.cars_.ElementAt(carIndex).depth_ + 10);
				}
			}
		}
		
		/// <summary>
		/// 開発用デバッグ情報を描画します。
		/// </summary>
		public void DrawDebugInfo(Graphics g)
		{
			// Lists each train's platform, state, direction and position, one 10-pixel row per
			// train starting at y 40, and only when debug is configured.
			if (!Config.DEBUG) {
				return;
			}
			g.PushFont(8);
			for (int i = 0; i < trains_.Size(); i++) {
				Train train = trains_.ElementAt(i);
				if (train == null) continue;
				g.SetColor(255, 0, 0);
				g.DrawString(string.Format("{0}: state = {1}, dir = {2}, x = {3}, y = {4}",
											train.platformNo_, train.state_, train.dir_, train.x_, train.y_),
											0, 40 + i * 10);
			}
			g.PopFont();
		}
		
		/// <summary>
		/// 搭乗人数。
		/// </summary>
		private void DrawPassengerNum(int offX,int offY, Train train, int depth)
		{
			// The badge offset grows with the car count (45 in x and about 22 in y per car) and is
			// mirrored for direction 3; for example, 4 cars give x0 = 133 and y0 = 69.
			int n = train.cars_.Size();
			int w = 90 * n;
			int h = 45 * n;
			int x0 = w / 2 - 47;
			int y0 = h / 2 - 21;
			if (train.dir_ == 3) {
				x0 = -x0;
				y0 = -y0;
			}
			int x = (int)train.x_ - x0 -  23-47 + offX;
			int y = (int)train.y_ - y0 -  80-22 + offY - Map.GetFloorHeight(train.floor_);
			// Only a badge overlapping the view, taken as 80 by 31 pixels, is inserted: its
			// background, passenger count and fill rate.
			if (x <= form.GameForm.VIEW_X + form.GameForm.VIEW_W && x + 80 >= form.GameForm.VIEW_X &&
				y <= form.GameForm.VIEW_Y + form.GameForm.VIEW_H && y + 31 >= form.GameForm.VIEW_Y) {
				apdat_.InsertZSortObject(0, 9, depth, 19, 0, x, y);
				apdat_.InsertZSortNum(0, 3, depth+1, 26, x + 40, y + 13, main.AppData.LT("<0>人", train.CountPassengers()), 2);
				apdat_.InsertZSortNum(0, 3, depth+10, 77, x + 75, y + 2, main.AppData.LT("<0>%", train.ComputePassengerRate()), 4);
			}
		}
	
		/// <summary>
		/// 登録されている列車編成を取得します。
		/// </summary>
		/// <param name="index">列車編成のインデックス</param> 
		/// <returns>列車編成</returns>
		public TrainSet GetTrainSet(int index)
		{
			return trainSetMan_.GetTrainSet(index);
		}
	
		/// <summary>
		/// 指定したプラットホームの列車編成を検索します。
		/// </summary>
		/// <param name="platformNo">プラットホームの識別ナンバー。</param> 
		/// <returns>列車編成</returns>
		public TrainSet SearchTrainSet(int platformNo)
		{
			return trainSetMan_.SearchTrainSetByPlatform(platformNo);
		}
	
		/// <summary>
		/// 停車している列車を検索します。
		/// </summary>
		/// <param name="platformNo">プラットホームの識別ナンバー。</param> 
		/// <returns>列車</returns>
		public Train SearchTrainStoppingAt(int platformNo)
		{
			foreach (Train train in trains_) {
				if (train == null) continue;
				// State 5 counts as stopped; the first such train at the platform is returned,
				// otherwise null.
				if (train.platformNo_ == platformNo && train.state_ == 5) {
					return train;
				}
			}
			return null;
		}
		
		/// <summary>
		/// 登録されている列車編成の数を数えます。
		/// </summary>
		/// <returns>登録されている列車編成の数</returns>
		public int CountTrainStock()
		{
			return trainSetMan_.CountTrainStock();
		}
		
		/// <summary>
		/// 使用している車両種類の数を数えます。
		/// </summary>
		/// <returns>使用している車両種類</returns>
		public int CountRunningCarTypes()
		{
			return trainSetMan_.CountRunningCarTypes();
		}
		
		/// <summary>
		/// 設置済みの列車編成の数を数えます。
		/// </summary>
		/// <returns>設置済みの列車編成</returns>
		public int CountRunningTrainSets()
		{
			return trainSetMan_.CountRunningTrainSets();
		}

		/// <summary>
		/// 列車編成を作成し、登録します。
		/// </summary>
		/// <param name="index">作成する列車編成の登録位置</param> 
		public TrainSet CreateTrainSet(int index, CarModel[] carModels)
		{
			// An occupied slot is left alone and null is returned. Otherwise the name is made
			// before save value 43 is raised, so it uses that counter plus one.
			if (trainSetMan_.GetTrainSet(index) != null) {
				return null;
			}
			TrainSet trainSet = new TrainSet(carModels, MakeTrainSetName());
			apdat_.save_.ints[43]++;
			trainSetMan_.ChangeTrainSet(index, trainSet);
			return trainSet;
		}
		
		/// <summary>
		/// 登録されている列車編成を削除します。
		/// </summary>
		/// <param name="trainSet"> 削除する列車編成</param> 
		public void RemoveTrainSet(TrainSet trainSet)
		{
			trainSetMan_.RemoveTrainSet(trainSet);
		}
		
		/// <summary>
		/// 新しい列車編成を作る余地のあるインデックスを返します。
		/// </summary>
		public int SearchEmptyTrainSetSlot()
		{
			return trainSetMan_.SearchEmptySlot();
		}
		
		/// <summary>
		/// 次に到着する列車が何番線に到着するのかを知る。
		/// </summary>
		/// <param name="route">調べたい路線ID。</param> 
		/// <returns>ホーム</returns>
		public int SearchPlatformNoOfRoute(int route)
		{
			return trainSetMan_.SearchPlatformNoOfRoute(route);
		}
		
		/// <summary>
		/// 走行中の最大乗車数を更新
		/// </summary>
		public void UpdateMaxPassengers()
		{
			// Raises the record in save value 45 to the largest passenger count among running
			// trains; it never lowers it.
			int max = 0;
			foreach (Train train in trains_) {
				if (train == null) {
					continue;
				}
				int n = train.CountPassengers();
				if (n > max) {
					max = n;
				}
			}
			if (max > apdat_.save_.ints[45]) {
				apdat_.save_.ints[45] = max;
			}
		}
	
		/// <summary>
		/// 新しい列車名を決める。
		/// </summary>
		/// <returns>列車名</returns>
		public string MakeTrainSetName()
		{
			// The number is the creation counter plus one, formatted to width 2 with the fill
			// character '0'.
			return main.AppData.LT("新車両<0>号",
				    				StringUtil.FormatString("" + (apdat_.save_.ints[43] + 1), 2, '0'));
		}

		/// <summary>
		/// フレームをリセットする。
		/// </summary>
		public void ResetFrame()
		{
			// Restarting at 0 makes every slot's interval test succeed on the next Update.
			frame_ = 0;
		}
		
		//イベント関数群
		public void OnTrainStopped(Train train){
			SeasonEventManager.GetInstance().OnTrainStopped(train);
		}
		
		//セーブ&ロード関数群
		public void Serialize(java.io.OutputStream stream)
		{
			// The write order must match Deserialize: frame counter, timing flags, the whole slot
			// table, then the train count and each train.
			StreamUtil.WriteInt(stream, frame_);
			StreamUtil.WriteArray(stream, isTiming_, 4);
			trainSetMan_.Serialize(stream);
			StreamUtil.WriteInt(stream, trains_.Size());
			foreach (Train train in trains_) {
				train.Serialize(stream);
			}
		}
		
		public void Deserialize(java.io.InputStream stream)
		{
			frame_ = StreamUtil.ReadInt(stream);
			isTiming_ = StreamUtil.ReadArray<bool[]>(stream, 4);
			trainSetMan_.Deserialize(stream);
			int n = StreamUtil.ReadInt(stream);
			// Each train is rebuilt from only the map, and everything else comes from its own
			// Deserialize; isTiming_ takes whatever length was stored.
			trains_ = new java.util.Vector<Train>();
			for (int i = 0; i < n; i++) {
				Train train = new Train(apdat_.maps_[0]);
				train.Deserialize(stream);
				trains_.Add(train);
			}
		}
	}
}
