// 代役 (stand-in): メーカーの system.panel.InputPanel (端末の文字入力: 名前やコードの入力)。
// kfw.panel.MainPanel と同じく、入力する文字は遊ぶ人が前もって InputPanel.SetNextText で入れておく
// (入れていなければ閉じられた = null)。
namespace system.panel {

public class InputPanel : kfw.panel.MainPanel {
	public InputPanel(string label, string defaultText, int maxLength, int type, string itemName) : base(label, defaultText, maxLength, type, itemName) {
	}

	// 入力欄の項目名
	public void SetItemName(string itemName) {
		itemName_ = itemName;
	}
}

}
