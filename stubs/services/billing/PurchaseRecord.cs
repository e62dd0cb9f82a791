// 代役 (stand-in): メーカーの課金モジュール system.billing.PurchaseRecord (購入履歴の 1 件)。
// 文字列にすると履歴の表示になる。registered_ はサーバに登録済みか。
namespace system.billing {

public class PurchaseRecord {
	public string productId_;
	public string orderId_;
	public long time_;
	public bool registered_;

	public PurchaseRecord(string productId, string orderId, long time, bool registered) {
		productId_ = productId;
		orderId_ = orderId;
		time_ = time;
		registered_ = registered;
	}

	public override string ToString() {
		return productId_ + "\n" + orderId_ + "\n" + System.DateTimeOffset.FromUnixTimeMilliseconds(time_).ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
	}
}

}
