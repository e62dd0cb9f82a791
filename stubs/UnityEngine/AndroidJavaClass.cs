// 代役 (stand-in): Unity の UnityEngine.AndroidJavaClass と、その先の Android プラグインの Java 側
// (plugin.Config / plugin.Utility / plugin.WebBox)。Java は無いので、呼ばれた静的メソッドにここで答える。
// 何も開かない (メーラーもウェブ表示も無い)。ウェブ表示は作られたか・見えるかを覚える。
namespace UnityEngine {

public class AndroidJavaClass {
	private readonly string className_;

	// plugin.WebBox の状態
	private static bool webBoxCreated_;
	private static bool webBoxVisible_;

	public AndroidJavaClass(string className) {
		className_ = className;
	}

	public void CallStatic(string methodName, params object[] args) {
		Call(methodName, args);
	}

	public T CallStatic<T>(string methodName, params object[] args) {
		return (T)Call(methodName, args);
	}

	private object Call(string methodName, object[] args) {
		switch (className_ + "." + methodName) {
			case "plugin.Config.init":
			case "plugin.Config.finish":
				return null;
			case "plugin.Utility.showPurchaseLog":
				// 購入履歴のダイアログ: 押されたボタン (0 = 閉じる)
				return 0;
			case "plugin.Utility.launchMailer":
				return null;
			case "plugin.WebBox.create":
				webBoxCreated_ = true;
				webBoxVisible_ = false;
				return null;
			case "plugin.WebBox.setViewRect":
			case "plugin.WebBox.loadUrl":
				return null;
			case "plugin.WebBox.dispose":
				webBoxCreated_ = false;
				webBoxVisible_ = false;
				return null;
			case "plugin.WebBox.visible":
				return webBoxCreated_ && webBoxVisible_;
			case "plugin.WebBox.setVisible":
				webBoxVisible_ = (bool)args[0];
				return null;
		}
		throw new System.InvalidOperationException("AndroidJavaClass: " + className_ + "." + methodName + " はありません");
	}
}

}
