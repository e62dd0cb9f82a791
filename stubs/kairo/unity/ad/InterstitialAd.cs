// 代役 (stand-in): kairo フレームワークの InterstitialAd (全画面広告)。広告は読み込まれない。
namespace kairo.unity.ad {

public class InterstitialAd {
	public enum State {
		NONE,
		LOADING,
		FAILED,
	}

	private State state_ = State.NONE;
	private string adUnitId_;

	public void SetAdUnitId(string id) {
		adUnitId_ = id;
	}

	// 読み込みはすぐ失敗する
	public void Load() {
		state_ = State.FAILED;
	}

	public State GetState() {
		return state_;
	}

	public void Show() {
	}

	public void Dispose() {
		state_ = State.NONE;
	}
}

}
