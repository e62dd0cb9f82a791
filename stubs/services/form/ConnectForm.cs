// 代役 (stand-in): メーカーの system.form.ConnectForm (通信の待ち画面)。
// 通信するスレッドが終わると close_ を true にし、この画面はそれを見て自分を外す。
// DrawConnect は「通信中」の窓を描く (他の画面も通信待ちの間に呼ぶ)。
// ゲームの MyFormBase ではなく、フレームワークの FormBase の上に作る (呼ぶ側は FormBase としてしか使わない)。
using kairo.unity.form;
using kairo.unity.ui;

namespace system.form {

public class ConnectForm : FormBase {
	public const int FORMID_CONNECT = 902;

	public static bool close_;
	private static int frame_;

	public ConnectForm() : base(FORMID_CONNECT) {
		close_ = false;
	}

	public override bool Update() {
		frame_++;
		if (close_) {
			return IApplication.GetCurrentApp().GetFormManager().Pop(this);
		}
		return true;
	}

	public override void Draw(Graphics g) {
		DrawConnect(g);
	}

	// 画面 (240x240) の真ん中に「通信中」の窓を描く
	public static void DrawConnect(Graphics g) {
		string dots = new string('.', frame_ / 8 % 4);
		g.SetColor(40, 40, 40);
		g.FillRect(60f, 104f, 120f, 32f);
		g.SetColor(255, 255, 255);
		g.DrawRect(60f, 104f, 120f, 32f);
		g.DrawString("通信中" + dots, 120f, 112f, Graphics.HCENTER);
	}
}

}
