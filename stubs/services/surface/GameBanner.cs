// 代役 (stand-in): メーカーの広告モジュール system.surface.GameBanner (画面下のバナー広告の場所)。
// 広告は読み込まれない (何も来ない) ので、場所と大きさを持つだけで何も描かない。
namespace system.surface {

public class GameBanner : kairo.unity.surface.SurfaceBase {
	private static GameBanner instance_;

	private GameBanner() {
	}

	public static GameBanner GetInstance() {
		if (instance_ == null) {
			instance_ = new GameBanner();
		}
		return instance_;
	}
}

}
