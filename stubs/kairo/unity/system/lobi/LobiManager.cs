// 代役 (stand-in): kairo フレームワークの LobiManager (Lobi ランキング/チャット)。Lobi は使えないので開いても何もしない。
namespace kairo.unity.system.lobi {

public abstract class LobiManager {
	protected static LobiManager instance_;

	protected abstract long[][] GetScoreList();

	protected abstract bool IsGlobal();

	// Lobi の画面を開く (使えないので「使えない」と記録するだけ)
	public void Open(int type, int number) {
		kairo.unity.util.Log.Println("Lobi is not available (" + type + ", " + number + ")");
	}
}

}
