// 代役 (stand-in): メーカーの system.form.InstallForm (他のアプリを紹介し、入れるとボーナスがもらえる画面)。
// 紹介するアプリの一覧 (MyLineup) はこの機械に無いので、「紹介できるアプリはありません」と出し、決定キーで閉じる。
// ゲームの MyFormBase ではなく、フレームワークの FormBase の上に作る (呼ぶ側は FormBase としてしか使わない)。
using kairo.unity.form;
using kairo.unity.ui;

namespace system.form {

public class InstallForm : FormBase {
	public const int FORMID_INSTALL = 903;

	private int type_;	// 0 = メニューから

	public InstallForm(int type) : base(FORMID_INSTALL) {
		type_ = type;
	}

	public override bool Update() {
		if (Canvas.GetInstance().CheckKeyPulse(Graphics.KEY_FIRE)) {
			return IApplication.GetCurrentApp().GetFormManager().Pop(this);
		}
		return true;
	}

	public override void Draw(Graphics g) {
		g.SetColor(255, 255, 255);
		g.FillRect(30f, 90f, 180f, 60f);
		g.SetColor(40, 40, 40);
		g.DrawRect(30f, 90f, 180f, 60f);
		g.DrawString("紹介できるアプリはありません", 120f, 102f, Graphics.HCENTER);
		g.DrawString("了解", 120f, 126f, Graphics.HCENTER);
	}
}

}
