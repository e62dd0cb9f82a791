// 代役 (stand-in): メーカーの課金モジュール system.billing.util.Purchase (ストアの購入 1 件)。
// ストアは支払いを受けないので、これが作られるのはテストが購入を済ませた時だけ。
namespace system.billing.util {

public class Purchase {
	private readonly string orderId_;
	private readonly string productId_;

	public Purchase(string orderId, string productId) {
		orderId_ = orderId;
		productId_ = productId;
	}

	public string GetOrderId() {
		return orderId_;
	}
}

}
