// 代役 (stand-in): メーカーの課金モジュールの system.billing.ui.BillingManager (MyBilling の基底)。
// ゲームの ApplyTask / BillingItem を使うので stubs ではなくここ (それらの隣) に置く。
// ストアは支払いを受けない (UNPAID): LaunchPurchaseFlow はストアの購入画面を開いた (保留) だけで false を返す。
// 購入が成り立つのはテストが CompletePendingPurchase() を呼んだ時だけで、その後はゲームの流れどおり
// CheckNextConsume → RegistApplyTask (付与タスクにする) → UpdateApplyTask (MyBilling.ExecuteApplyTask) → Provisioning と進む。
// 購入はサーバに登録する (ConnectRegistMarketPurchase: http://<host>/kairo/purchase.php に 1 行 1 件
// 「商品ID<TAB>注文ID<TAB>時刻(ms)」を POST。応答 1 行目は登録した件数)。
// 保存: システム (Write/Load) = 商品の状態, 付与タスク, 購入履歴。ゲーム (WriteGame/LoadGame) = ゲーム中だけの商品の付与状態。
using java.io;
using java.util;
using kairo.unity.io;
using kairo.unity.util;
using system.billing.util;

namespace system.billing.ui
{
	public class BillingManager
	{
		private const string PURCHASE_URL = "http://game-server.example/kairo/purchase.php";

		protected static BillingManager instance_;

		protected SecureString BASE64_PUBLIC_KEY;

		private BillingItem[] items_ = new BillingItem[0];
		private string ticketProduct_;
		private string[] productIds_;
		private Vector<ApplyTask> applyTasks_ = new Vector<ApplyTask>();
		private Vector purchaseLog_ = new Vector();

		// ストア: 購入画面を開いたまま支払いを待つ商品と、注文番号
		private static BillingItem pending_;
		private static int orderNo_;

		public static BillingManager GetInstance()
		{
			return instance_;
		}

		/// <summary>
		/// 商品表で初期化する。表の 1 行: 番号, フラグ (BillingItem.FLAG_* を下のビットから 1 文字ずつ "0"/"1"),
		/// 商品ID, 名前, 値段, 種類 (0:消費 1:定期購入), 説明。
		/// ticketProduct: チケットの付与種別, productIds: 売る定期購入の付与種別。
		/// </summary>
		public void Init(string[][] table, string ticketProduct, string[] productIds)
		{
			ticketProduct_ = ticketProduct;
			productIds_ = productIds;
			int max = 0;
			foreach (string[] row in table) {
				max = System.Math.Max(max, int.Parse(row[0]) + 1);
			}
			items_ = new BillingItem[max];
			foreach (string[] row in table) {
				int flag = 0;
				for (int i = 0; i < row[1].Length; i++) {
					if (row[1][i] == '1') {
						flag |= 1 << i;
					}
				}
				BillingItem item = new BillingItem();
				item.Init(int.Parse(row[0]), flag, row[2], row[3], row[4], int.Parse(row[5]), row[6]);
				items_[item.GetId()] = item;
			}
			applyTasks_.RemoveAllElements();
			purchaseLog_.RemoveAllElements();
		}

		public BillingItem[] GetItems()
		{
			return items_;
		}

		/// <summary>
		/// 番号の商品 (無ければ null)。
		/// </summary>
		public BillingItem GetItem(int id)
		{
			return id >= 0 && id < items_.Length ? items_[id] : null;
		}

		/// <summary>
		/// 商品の一覧。all が false なら売っているものだけ
		/// (単体販売しないもの、売らない定期購入を除く)。
		/// </summary>
		public Vector GetItemList(bool all)
		{
			Vector list = new Vector();
			foreach (BillingItem item in items_) {
				if (item == null) {
					continue;
				}
				if (!all) {
					if (item.Check(BillingItem.FLAG_NOTSALE)) {
						continue;
					}
					if (item.GetItemType() == BillingItem.TYPE_SUBSCRIPTION && System.Array.IndexOf(productIds_, item.GetProvisionType()) == -1) {
						continue;
					}
				}
				list.AddElement(item);
			}
			return list;
		}

		public BillingItem[] GetSales()
		{
			Vector list = GetItemList(false);
			BillingItem[] sales = new BillingItem[list.Size()];
			for (int i = 0; i < sales.Length; i++) {
				sales[i] = (BillingItem)list.ElementAt(i);
			}
			return sales;
		}

		public Vector GetPurchaseLog()
		{
			return purchaseLog_;
		}

		/// <summary>
		/// ストアに商品の値段と持っている購入を問い合わせる。ストアは値段を返さず、
		/// 持っている購入は商品に反映済みなので、変わるものは無い。
		/// </summary>
		public void UpdateBillingItems(bool force)
		{
		}

		/// <summary>
		/// ストアの購入画面を開く。支払いは来ないので保留のまま false (買えていない)。
		/// </summary>
		public bool LaunchPurchaseFlow(BillingItem item)
		{
			pending_ = item;
			return false;
		}

		/// <summary>
		/// テスト用: 保留中の購入の支払いが済んだことにする。保留が無ければ false。
		/// 購入は履歴に入り、次の CheckNextConsume で付与に進む。
		/// </summary>
		public static bool CompletePendingPurchase()
		{
			BillingItem item = pending_;
			if (instance_ == null || item == null) {
				return false;
			}
			pending_ = null;
			orderNo_++;
			Purchase purchase = new Purchase("GPA.0000-" + orderNo_, item.GetProductId());
			lock (instance_.applyTasks_) {
				item.SetPurchase(purchase);
				item.consuming_ = true;
				instance_.purchaseLog_.AddElement(new PurchaseRecord(item.GetProductId(), purchase.GetOrderId(), java.lang.JSystem.CurrentTimeMillis(), false));
			}
			return true;
		}

		/// <summary>
		/// 付与に進める購入があるか。
		/// </summary>
		public bool CheckNextConsume()
		{
			foreach (BillingItem item in items_) {
				if (item != null && item.consuming_) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 購入を付与タスクにする。消費する商品はまた買えるようにし、定期購入は購入済みにする。
		/// notice: 付与をお知らせ (BillingForm) で見せるか。
		/// </summary>
		public void RegistApplyTask(bool notice)
		{
			lock (applyTasks_) {
				foreach (BillingItem item in items_) {
					if (item == null || !item.consuming_) {
						continue;
					}
					item.consuming_ = false;
					if (item.Check(BillingItem.FLAG_CONSUME)) {
						item.SetPurchase(null);
					} else {
						item.ChangeState(BillingItem.STATE_PURCHASED);
					}
					AddApplyTask(new ApplyTask(item, ApplyTask.TYPE_PROVISION, notice));
				}
			}
		}

		public void AddApplyTask(ApplyTask task)
		{
			lock (applyTasks_) {
				foreach (ApplyTask t in applyTasks_) {
					if (t.Equals(task)) {
						return;
					}
				}
				applyTasks_.AddElement(task);
			}
		}

		/// <summary>
		/// 付与タスクを順に実行する (ExecuteApplyTask が true なら済み)。ゲーム中だけのものはゲーム中だけ。
		/// save: 実行したものがあれば保存する。
		/// </summary>
		public void UpdateApplyTask(bool save)
		{
			bool done = false;
			lock (applyTasks_) {
				foreach (ApplyTask task in applyTasks_.ToArray()) {
					if (task.lock_ || (task.IsGameApply() && !CheckPlayingGame())) {
						continue;
					}
					task.lock_ = true;
					if (ExecuteApplyTask(task)) {
						applyTasks_.RemoveElement(task);
						done = true;
					}
					task.lock_ = false;
				}
			}
			if (done && save) {
				kairo.unity.system.BririlinBase.GetInstance().Save();
			}
		}

		public virtual bool ExecuteApplyTask(ApplyTask task)
		{
			return true;
		}

		/// <summary>
		/// 付与した (商品なら付与済みの印を付ける)。
		/// </summary>
		public virtual void Provisioning(ApplyTask task)
		{
			if (task.item_ != null) {
				task.item_.SetProvision(true);
			}
		}

		/// <summary>
		/// 購入の取り消し (商品を売る前に戻す)。
		/// </summary>
		public virtual void Cancel(ApplyTask task)
		{
			if (task.item_ != null) {
				task.item_.SetProvision(false);
				task.item_.ChangeState(BillingItem.STATE_SALE);
				task.item_.SetPurchase(null);
			}
		}

		public virtual bool CheckPlayingGame()
		{
			return false;
		}

		/// <summary>
		/// サーバにまだ登録していない購入を登録する。繋がらなければ ConnectionException (次の機会に再び)。
		/// </summary>
		public void ConnectRegistMarketPurchase()
		{
			string send = string.Empty;
			Vector<PurchaseRecord> records = new Vector<PurchaseRecord>();
			lock (applyTasks_) {
				for (int i = 0; i < purchaseLog_.Size(); i++) {
					PurchaseRecord rec = (PurchaseRecord)purchaseLog_.ElementAt(i);
					if (!rec.registered_) {
						send += rec.productId_ + "\t" + rec.orderId_ + "\t" + rec.time_ + "\n";
						records.AddElement(rec);
					}
				}
			}
			if (records.Size() == 0) {
				return;
			}
			Http.Connect(PURCHASE_URL, System.Text.Encoding.UTF8.GetBytes(send), false);
			foreach (PurchaseRecord rec in records) {
				rec.registered_ = true;
			}
		}

		public void Finish()
		{
		}

		// ---- システムのデータ ----
		public byte[] Write()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			lock (applyTasks_) {
				StreamUtil.WriteInt(os, items_.Length);
				foreach (BillingItem item in items_) {
					StreamUtil.WriteBoolean(os, item != null);
					if (item != null) {
						item.Serialize(os);
					}
				}
				StreamUtil.WriteInt(os, applyTasks_.Size());
				foreach (ApplyTask task in applyTasks_) {
					task.Serialize(os);
				}
				StreamUtil.WriteInt(os, purchaseLog_.Size());
				for (int i = 0; i < purchaseLog_.Size(); i++) {
					PurchaseRecord rec = (PurchaseRecord)purchaseLog_.ElementAt(i);
					StreamUtil.WriteString(os, rec.productId_);
					StreamUtil.WriteString(os, rec.orderId_);
					StreamUtil.WriteLong(os, rec.time_);
					StreamUtil.WriteBoolean(os, rec.registered_);
				}
			}
			return os.ToByteArray();
		}

		public void Load(byte[] data)
		{
			if (data == null || data.Length == 0) {
				return;
			}
			ByteArrayInputStream s = new ByteArrayInputStream(data);
			lock (applyTasks_) {
				int num = StreamUtil.ReadInt(s);
				for (int i = 0; i < num; i++) {
					if (StreamUtil.ReadBoolean(s)) {
						items_[i].Deserialize(s);
					}
				}
				applyTasks_.RemoveAllElements();
				num = StreamUtil.ReadInt(s);
				for (int i = 0; i < num; i++) {
					ApplyTask task = new ApplyTask();
					task.Deserialize(s);
					applyTasks_.AddElement(task);
				}
				purchaseLog_.RemoveAllElements();
				num = StreamUtil.ReadInt(s);
				for (int i = 0; i < num; i++) {
					purchaseLog_.AddElement(new PurchaseRecord(StreamUtil.ReadString(s), StreamUtil.ReadString(s), StreamUtil.ReadLong(s), StreamUtil.ReadBoolean(s)));
				}
			}
		}

		// ---- ゲームのデータ: ゲーム中だけの商品 (FLAG_GAMEONLY) の付与状態 ----
		public byte[] WriteGame()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, items_.Length);
			foreach (BillingItem item in items_) {
				StreamUtil.WriteBoolean(os, item != null && item.Check(BillingItem.FLAG_GAMEONLY) && item.provision_);
			}
			return os.ToByteArray();
		}

		public void LoadGame(byte[] data)
		{
			if (data == null || data.Length == 0) {
				return;
			}
			ByteArrayInputStream s = new ByteArrayInputStream(data);
			int num = StreamUtil.ReadInt(s);
			for (int i = 0; i < num; i++) {
				bool provision = StreamUtil.ReadBoolean(s);
				if (items_[i] != null && items_[i].Check(BillingItem.FLAG_GAMEONLY)) {
					items_[i].SetProvision(provision);
				}
			}
		}

		/// <summary>
		/// 新しいゲーム: ゲーム中だけの商品は付与前に戻す。take (引き継ぐ) なら、買ってある定期購入を新しいゲームにも付与する。
		/// </summary>
		public void NewGame(bool take)
		{
			foreach (BillingItem item in items_) {
				if (item == null || !item.Check(BillingItem.FLAG_GAMEONLY)) {
					continue;
				}
				item.SetProvision(false);
				if (take && item.GetState() == BillingItem.STATE_PURCHASED && !item.Check(BillingItem.FLAG_CONSUME)) {
					AddApplyTask(new ApplyTask(item, ApplyTask.TYPE_PROVISION, false));
				}
			}
		}
	}
}
