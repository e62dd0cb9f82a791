// 代役 (stand-in): メーカーの課金モジュール system.billing.ui.PurchaseLogView (購入履歴を見せる端末のダイアログ)。
// 端末の画面は無いので、題・件数・本文を標準出力に書く。
namespace system.billing.ui {

public class PurchaseLogView {
	private readonly string title_;
	private int num_;
	private string text_;
	private bool log_;

	public PurchaseLogView(string title) {
		title_ = title;
	}

	// num: 件数, text: 本文, log: 過去の履歴か (false なら今の購入状態)
	public void SetLog(int num, string text, bool log) {
		num_ = num;
		text_ = text;
		log_ = log;
	}

	public void Show() {
		System.Console.WriteLine("[" + title_ + "] " + num_ + "件" + (log_ ? " (履歴)" : string.Empty));
		if (!string.IsNullOrEmpty(text_)) {
			System.Console.WriteLine(text_);
		}
	}
}

}
