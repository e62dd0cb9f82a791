// 代役 (stand-in): メーカーのフレンドモジュールのこのゲーム向け system.friend.MyFriend。
// フレンドの保存データ (システム: 名前・ID・プレイ時間など / ゲーム: 無し) を読み書きする。
// PlayBonus のチケットはゲーム (AppData) に渡す口がここ (stubs) からは無いので、受け取った枚数を数えるだけ
// (フレンドのサーバが無いのでボーナスが出ることは無い)。
using java.io;
using kairo.unity.util;

namespace system.friend {

public class MyFriend : FriendData {
	private int bonusReceived_;

	private MyFriend() {
	}

	new public static MyFriend GetInstance() {
		if (instance_ == null) {
			instance_ = new MyFriend();
		}
		return (MyFriend)instance_;
	}

	public void Init() {
		friSave_ = new FriendSave(FRISAVEI_NUM, FRISAVES_NUM);
		previousUpdateMinute_ = new SecureInt(-1);
		friendList_.RemoveAllElements();
		applyList_.RemoveAllElements();
		newFriendList_.RemoveAllElements();
		bonusReceived_ = 0;
	}

	public void Load(byte[] data) {
		if (data == null || data.Length == 0) {
			return;
		}
		ByteArrayInputStream s = new ByteArrayInputStream(data);
		friSave_.Read(s);
		bonusReceived_ = StreamUtil.ReadInt(s);
	}

	public byte[] Write() {
		ByteArrayOutputStream os = new ByteArrayOutputStream();
		friSave_.Write(os);
		StreamUtil.WriteInt(os, bonusReceived_);
		return os.ToByteArray();
	}

	// ゲームごとのデータは無い
	public void NewGame(bool take) {
	}

	public void LoadGame(byte[] data) {
	}

	public byte[] WriteGame() {
		return new byte[0];
	}

	public void PlayBonus(int value) {
		bonusReceived_ += value;
	}
}

}
