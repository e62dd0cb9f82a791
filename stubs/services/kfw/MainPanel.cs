// 代役 (stand-in): メーカーの部品集 kfw の kfw.panel.MainPanel (端末の文字入力パネル)。
// 端末のキーボードは無いので、入力する文字は遊ぶ人 (プレイヤー/テスト) が前もって SetNextText で入れておく。
// パネルが出ると、その文字 (最大文字数まで) が入力されたことになり、入れた文字は使い切る。
// 何も入れていなければ、パネルは閉じられた (キャンセル = null) ことになる。
// 出たパネルの題と入力は標準出力に書く。
using kairo.unity.ui;

namespace kfw.panel {

public class MainPanel {
	private static string nextText_;

	protected string label_;
	protected string defaultText_;
	protected int maxLength_;
	protected int type_;		// 入力の種類 (0 = 英数字, 2 = 何でも)
	protected string itemName_;

	public MainPanel() : this(string.Empty, string.Empty, 14, 2, null) {
	}

	public MainPanel(string label, string defaultText, int maxLength, int type, string itemName = null) {
		label_ = label;
		defaultText_ = defaultText;
		maxLength_ = maxLength;
		type_ = type;
		itemName_ = itemName;
	}

	// プレイヤー/テスト用: 次に出るパネルで入力する文字 (null = 閉じる)
	public static void SetNextText(string text) {
		nextText_ = text;
	}

	// 入力された文字を返す。閉じられたら null
	public virtual string Show(Canvas canvas) {
		string text = nextText_;
		nextText_ = null;
		if (text != null && text.Length > maxLength_) {
			text = text.Substring(0, maxLength_);
		}
		System.Console.WriteLine("[入力] " + (label_ ?? string.Empty).Replace("\n", " ") + ": " + (text ?? "(閉じる)"));
		return text;
	}

	public virtual void Show(Canvas canvas, OnFinishMethod onFinishMethod) {
		string text = Show(canvas);
		if (onFinishMethod != null) {
			onFinishMethod(text);
		}
	}
}

}
