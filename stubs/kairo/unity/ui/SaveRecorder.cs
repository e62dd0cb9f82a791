// 代役 (stand-in): kairo フレームワークの SaveRecorder (ゲームの AppData の基底)。
// SaveSystem / SaveGame が、派生側の OnSaveSystem / OnSaveGame を呼ぶ (複数スレッドから呼ばれても順に行う)。
namespace kairo.unity.ui {

public abstract class SaveRecorder {
	private readonly object saveLock_ = new object();

	// システムデータのセーブ
	public void SaveSystem() {
		lock (saveLock_) {
			OnSaveSystem();
		}
	}

	// ゲームデータのセーブ (auto: オートセーブか)
	public void SaveGame(bool auto = false) {
		lock (saveLock_) {
			OnSaveGame(auto);
		}
	}

	public abstract void OnSaveSystem();

	public abstract void OnSaveGame(bool auto);
}

}
