/*
 * Keeps the table of train-set slots, where a null entry is a free slot. Slots are filled by index
 * through ChangeTrainSet, cleared by reference in RemoveTrainSet, and queried for free slots, sets
 * by platform or route, counts and summed affinity. A set counts as placed when its platformNo_ is
 * not -1. Serialize writes the slot count, then a presence flag per slot followed by the set if
 * present; Deserialize rebuilds the table at the stored length.
 */
using System.Linq;
using data;

namespace game
{
	/// <summary>
	/// 登録されている列車編成のリストを管理するクラスです。
	/// アプリ上で一つのインスタンスをstaticで保持しています。
	/// </summary>
	public class TrainSetManager
	{
		/** 列車製造可能上限数 */
		public const int TRAIN_SET_SLOTS_MAX = 30;

		/** シングルトンパターン */
		private static TrainSetManager instance_;
		private TrainSetManager()
		{
			Init();
		}
		static TrainSetManager()
		{
			instance_ = new TrainSetManager();
		}
		
		public static TrainSetManager GetInstance()
		{
			return TrainSetManager.instance_;
		}
		
		/// <summary>
		/// Replaces the whole table with TRAIN_SET_SLOTS_MAX empty slots, dropping any registered
		/// sets.
		/// </summary>
		public void Init()
		{
			trainSetSlots_ = new TrainSet[TRAIN_SET_SLOTS_MAX];
		}
		
		/** 列車編成リスト。 */
		public TrainSet[] trainSetSlots_;

		/// <summary>
		/// 列車編成リストの指定のインデックスのデータを設定します。
		/// </summary>
		/// <param name="index">データイン。</param> 
		/// <param name="trainSet">交流する列車編成</param> 
		public void ChangeTrainSet(int index, TrainSet trainSet)
		{
			// Overwrites the slot without checking it; TrainManager.CreateTrainSet checks
			// occupancy before calling this.
			trainSetSlots_[index] = trainSet;
		}
		
		/// <summary>
		/// 列車編成リストから指定した列車編成を削除します。
		/// </summary>
		/// <param name="trainSet">削除する列車編成</param> 
		public void RemoveTrainSet(TrainSet trainSet)
		{
			if (trainSet == null) {
				return;
			}
			for (int i = 0; i < trainSetSlots_.Length; i++) {
				// Only the first slot holding this exact reference is cleared.
				if (trainSetSlots_[i] == trainSet) {
					trainSetSlots_[i] = null;
					break;
				}
			}
		}
		
		/// <summary>
		/// 列車編成リストから指定したインデックスの列車編成情報を取得します。
		/// たとえば列車情報リストは20のデータを持っているが、この列車情報リストを取得し、
		/// 当メソッドにたとえば21というインデックスを指定すると例外が発生します。
		/// このような場合にこのメソッドを使用するとnullが返却されます。
		/// </summary>
		/// <param name="index">列車情報リストのインデックス</param> 
		/// <returns>指定されたインデックスの列車情報リストの要素</returns>
		public TrainSet GetTrainSet(int index)
		{
			if (!ext.util.Lib.CheckLength(trainSetSlots_, index)) {
				return null;
			}
			return trainSetSlots_[index];
		}
		
		/// <summary>
		/// 空きスロットを探す
		/// </summary>
		public int SearchEmptySlot()
		{
			// Returns the lowest free index, or -1 when every slot is taken.
			for (int i = 0; i < trainSetSlots_.Length; i++) {
				if (trainSetSlots_[i] == null) {
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// 指定したプラットホームの列車編成を検索します。
		/// </summary>
		/// <param name="platformNo">プラットホームの識別ナンバー。</param> 
		/// <returns>列車編成</returns>
		public TrainSet SearchTrainSetByPlatform(int platformNo)
		{
			foreach (TrainSet trainSet in trainSetSlots_) {
				if (trainSet == null) {
					continue;
				}
				// Slots are scanned in order, and the first set bound to the platform wins.
				if (trainSet.platformNo_ == platformNo) {
					return trainSet;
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
			return trainSetSlots_.Count(t => t != null);
		}
		
		/// <summary>
		/// 使用している車両種類の数を数えます。
		/// </summary>
		/// <returns>使用している車両種類</returns>
		public int CountRunningCarTypes(){
			int count = 0;
			foreach (TrainSet trainSet in trainSetSlots_) {
				if (trainSet != null && trainSet.IsPlaced()) {
					// Adds up each placed set's distinct car types, so a type used in two sets is
					// counted twice.
					count += trainSet.CountCarTypes();
				}
			}
			return count;
		}
		
		/// <summary>
		/// 設置済みの列車編成の数を数えます。
		/// </summary>
		/// <returns>設置済みの列車編成</returns>
		public int CountRunningTrainSets()
		{
			int count = 0;
			foreach (TrainSet trainSet in trainSetSlots_) {
				if (trainSet != null && trainSet.IsPlaced()) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// 指定した路線の列車編成が設置されているホームを検索します。
		/// </summary>
		/// <param name="route">調べたい路線ID。</param> 
		/// <returns>ホーム</returns>
		public int SearchPlatformNoOfRoute(int route)
		{
			main.AppData apdat = main.AppData.GetInstance();
			Map map = apdat.maps_[0];
			foreach (TrainSet trainSet in trainSetSlots_) {
				if (trainSet == null) {
					continue;
				}
				if (trainSet.platformNo_ == -1) {
					continue;
				}
				Platform platform = map.GetPlatform(trainSet.platformNo_);
				// The first placed set whose platform lies on the route gives the answer; the
				// result is -1 when none does.
				if (platform != null && platform.Route == route) {
					return platform.platformNo_;
				}
			}
			return -1;
		}

		/// <summary>
		/// すべての設置済みの列車編成が持っている人気を得ます。
		/// </summary>
		/// <returns>設置済みの列車編成の人気[3][2]</returns>
		public int[][] TotalRunningTrainSetAffinity()
		{
			int[][] total = ext.util.Lib.CreateDoubleArray<int>(3, 2, 0);
			foreach (TrainSet trainSet in trainSetSlots_) {
				if (trainSet == null || trainSet.platformNo_ == -1) {
					continue;
				}
				for (int i = 0; i < 3; i++) {
					for (int j = 0; j < 2; j++) {
						// TotalAffinity is recomputed for each of the six cells.
						total[i][j] += trainSet.TotalAffinity()[i][j];
					}
				}
			}
			return total;
		}
		
		public bool IsBonusTrainSet(TrainSet trainSet)
		{
			if (trainSet == null) return false;
			// A bonus set has at least 5 cars, all with the same model id, such as five cars of id
			// 3. Four such cars, or one differing car, do not qualify.
			if (trainSet.Length < 5) return false;
			
			int n = trainSet.carModelIds_[0];
			for (int i = 1; i < trainSet.carModelIds_.Length; i++) {
				int m = trainSet.carModelIds_[i];
				if (m != n) return false;
			}
			return true;
		}
		
		//セーブ&ロード関数群
		public void Serialize(java.io.OutputStream stream)
		{
			int n=trainSetSlots_.Length;
			kairo.unity.util.StreamUtil.WriteInt(stream,n);
			foreach (TrainSet data in trainSetSlots_) {
				if (data == null) {
					kairo.unity.util.StreamUtil.WriteBoolean(stream,false);
				} else {
					kairo.unity.util.StreamUtil.WriteBoolean(stream,true);
					data.Serialize(stream);
				}
			}
		}

		public void Deserialize(java.io.InputStream stream)
		{
			int n = kairo.unity.util.StreamUtil.ReadInt(stream);
			// The table takes the stored length, which may differ from TRAIN_SET_SLOTS_MAX, and a
			// false flag leaves its slot null.
			trainSetSlots_ = new TrainSet[n];
			for (int i = 0; i < n; i++) {
				if (!kairo.unity.util.StreamUtil.ReadBoolean(stream)) continue;
				TrainSet data = new TrainSet();
				data.Deserialize(stream);
				trainSetSlots_[i] = data;
			}
		}
	}
}
