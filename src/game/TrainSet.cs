/*
 * Describes one train set: the ordered car model ids that make it up, its name, and the floor and
 * platform it is bound to, where -1 means unplaced. Car models are looked up by id in the shared
 * application data each time they are read, so the set stores only ids. Serialize and Deserialize
 * handle floor, platform, ids and name in that order.
 */
using data;
using kairo.unity;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// 列車編成の構造を管理するクラスです。
	/// </summary>
	public class TrainSet
	{
		public const int NAME_CHARAS = 10;
		
		/** アプリケーションデータ。 */
		private static main.AppData apdat_;
		
		/** 利用中のフロアID */
		public int floor_;
		/** 設置済みのホーム */
		public int platformNo_;
		/** 利用中の車両色 */
		public int[] carModelIds_;
		/** 列車ネーム */
		public string name_;
	
		/// <summary>
		/// 利用可能な車両編成を作る
		/// </summary>
		public TrainSet()
			: this(new data.CarModel[]{}, string.Empty)
		{}
	
		/// <summary>
		/// Every new set starts unbound from any floor or platform.
		/// </summary>
		public TrainSet(CarModel[] carModels, string name)
		{
			floor_ = -1;
			platformNo_ = -1;
			name_ = name;
			ChangeCarModelIds(carModels);
		}
		
		static TrainSet()
		{
			apdat_ = main.AppData.GetInstance();
		}
		
		/// <summary>
		/// 列車編成をホームにダイレクトにセットする。
		/// </summary>
		/// <param name="platform">セットするホーム</param> 
		public void BindPlatform(Platform platform)
		{
			// Binding also raises the bound route's train-set counter. UnbindPlatform resets floor
			// and platform but leaves that counter unchanged.
			floor_ = platform.floor_;
			platformNo_ = platform.platformNo_;
			if (platform.Route != -1) {
				data.RouteData route = apdat_.routeData_[platform.Route];
				route.trainSetCount_ = route.trainSetCount_ + 1;
			}
		}

		/// <summary>
		/// ホームから列車編成を分離する。
		/// </summary>
		public void UnbindPlatform()
		{
			floor_ = -1;
			platformNo_ = -1;
		}
	
		/// <summary>
		/// 列車編成の色を変更する。
		/// </summary>
		/// <param name="carModels">利用したい車両のID定数配列</param>
		public void ChangeCarModelIds(CarModel[] carModels)
		{
			// Only the ids are copied; an empty array gives a zero-length set.
			carModelIds_ = new int[carModels.Length];
			for (int i = 0; i < carModelIds_.Length; i++) {
				carModelIds_[i] = carModels[i].id_;
			}
		}
		
		/// <summary>
		/// 編成された車両の長さを返す
		/// </summary>
		public int Length {
			get {
				return carModelIds_.Length;
			}
		}
		
		/// <summary>
		/// Reading resolves the id through the application's car model table, and writing stores
		/// only the model's id.
		/// </summary>
		public CarModel this[int index] {
			get {
				int id = carModelIds_[index];
				return apdat_.carModels_[id];
			}
			set {
				carModelIds_[index] = value.id_;
			}
		}
		
		public CarModel[] ToArray()
		{
			CarModel[] ar = new CarModel[Length];
			for (int i = 0; i < Length; i++) ar[i] = this[i];
			return ar;
		}
		
		/// <summary>
		/// 編成されている全ての車両のfarePoint取得
		/// </summary>
		/// <returns>編成されている全ての車両のfarePoint数</returns>
		public int TotalFarePoint()
		{
			int total = 0;
			foreach (int id in carModelIds_) {
				data.CarModel carModel = apdat_.carModels_[id];
				total += carModel.GetFarePoint();
			}
			return total;
		}
		
		/// <summary>
		/// 列車編成の人気を得ます。
		/// </summary>
		/// <returns>列車編成の人気[3][2]</returns>
		public int[][] TotalAffinity()
		{
			int[][] total = ext.util.Lib.CreateDoubleArray<int>(3, 2, 0);
			foreach (int id in carModelIds_) {
				data.CarModel carModel = apdat_.carModels_[id];
				// Each car's affinity table is chosen from its id and the bound platform, then
				// added cell by cell into a 3 by 2 sum.
				int idx = apdat_.GetGroundUnderAffinity(id, platformNo_);
				for (int i = 0; i < 3; i++) {
					for (int j = 0; j < 2; j++) {
						total[i][j] += carModel.GetCustomerAffinity(idx)[i][j];
					}
				}
			}
			return total;
		}
		
		/// <summary>
		/// ホームに設置済みか調べます。
		/// </summary>
		/// <returns>設置済みならtrue</returns>
		public bool IsPlaced()
		{
			return platformNo_ != -1;
		}
		
		/// <summary>
		/// 使用している車両種類の数を数えます。
		/// </summary>
		/// <returns>使用している車両種類</returns>
		public int CountCarTypes()
		{
			int count = 0;
			// One scratch array, shared by all sets and sized to the car model table, is cleared
			// on each call and marks ids already seen. Ids 2, 2, 5 give a count of 2.
			if (tmpCarChecked_ == null) {
				tmpCarChecked_ = new int[apdat_.carModels_.Length];
			}
			ext.util.Lib.InitArray<int>(tmpCarChecked_, 0);
			foreach (int id in carModelIds_) {
				if (tmpCarChecked_[id] == 0) {
					tmpCarChecked_[id] = 1;
					count++;
				}
			}
			return count;
		}
		private static int[] tmpCarChecked_;
		
		//セーブ&ロード関数群
		public void Serialize(java.io.OutputStream stream)
		{
			StreamUtil.WriteInt(stream, floor_);
			StreamUtil.WriteInt(stream, platformNo_);
			StreamUtil.WriteArray(stream, carModelIds_, 4);
			StreamUtil.WriteString(stream, name_);
		}

		public void Deserialize(java.io.InputStream stream)
		{
			floor_ = StreamUtil.ReadInt(stream);
			platformNo_ = StreamUtil.ReadInt(stream);
			carModelIds_ = StreamUtil.ReadArray<int[]>(stream, 4);
			name_= StreamUtil.ReadString(stream);
		}
	}
}
