// 代役 (stand-in): メーカーのフレンドモジュール system.friend.FriendData (フレンドのサーバの窓口とフレンドのデータ)。
// フレンドのサーバはこの機械に無い (使えない) ので、サーバへの問い合わせ (Cgi*, RefreshFriendList) は
// 繋がらない時と同じく ConnectionException を投げ、呼ぶ側 (FriendForm) のエラー表示になる。
// 自分の名前やプレイ時間などの保存データ (friSave_) は持ち、MyFriend が読み書きする。
using java.util;
using kairo.unity.net;
using kairo.unity.util;

namespace system.friend {

public class FriendData {
	// friSave_.ints の欄
	public const int FRISAVEI_FLAG = 0;
	public const int FRISAVEI_MINUTE_MY = 1;		// 自分のプレイ時間 (分)
	public const int FRISAVEI_MINUTE_PREVIOUS = 2;	// 前回ボーナスを受け取った時のフレンドの合計プレイ時間 (分)
	public const int FRISAVEI_MINUTE_DIFF = 3;		// まだボーナスにしていないフレンドのプレイ時間 (分)
	internal const int FRISAVEI_NUM = 4;
	// friSave_.strs の欄
	public const int FRISAVES_FRIEND_NAME = 0;
	internal const int FRISAVES_FRIEND_ID = 1;		// 自分のフレンド ID (登録で決まる)
	internal const int FRISAVES_NUM = 2;
	// FRISAVEI_FLAG のビット
	public const int FRISAVE_FLAG_ABOUT_FRIEND = 1;	// 「フレンドとは」を見た

	public int FRIEND_MAX = 10;
	public int PLAY_BONUS_INTERVAL_MINUTE = 60;
	public int PLAY_BONUS_MAX = 10;
	public int PLAY_NEW_FRIEND_BONUS = 1;
	public string INTRODUCTION_SUBJECT = "箱庭シティ鉄道でフレンドになろう";
	public string INTRODUCTION_TEXT = "箱庭シティ鉄道で一緒に遊びましょう!\nわたしのフレンドIDは <0> です。";
	public string INTRODUCTION_APPLY_SUBJECT = "箱庭シティ鉄道でフレンド申請しました";
	public string INTRODUCTION_APPLY_TEXT = "箱庭シティ鉄道でフレンド申請をしました。\n承認をお願いします!";

	protected static FriendData instance_;

	public FriendSave friSave_ = new FriendSave(FRISAVEI_NUM, FRISAVES_NUM);
	public SecureInt previousUpdateMinute_ = new SecureInt(-1);
	public Vector friendList_ = new Vector();
	public Vector applyList_ = new Vector();
	public Vector newFriendList_ = new Vector();
	public bool alreadyCheckPlayTimeBonus_;
	public bool alreadyCheckNewFriendBonus_;

	public static FriendData GetInstance() {
		return MyFriend.GetInstance();
	}

	// 名前に使えない文字 (区切りや制御文字) が無いか
	public static bool IsEffectiveRegistName(string name) {
		foreach (char c in name) {
			if (c < ' ' || c == ',' || c == '|' || c == '&' || c == '<' || c == '>') {
				return false;
			}
		}
		return true;
	}

	// 端末のメーラーを開く。メーラーは無いので何も開かない
	public static void ActionSendMail(string subject, string text) {
	}

	public string GetFriendID() {
		return SecureString.ToString(friSave_.strs[FRISAVES_FRIEND_ID]);
	}

	public void SetFriendName(string name) {
		friSave_.strs[FRISAVES_FRIEND_NAME] = SecureString.ValueOf(name);
	}

	// 受け取れるプレイ時間ボーナス (枚)
	public int GetPlayBonus() {
		int bonus = friSave_.ints[FRISAVEI_MINUTE_DIFF].Get() / PLAY_BONUS_INTERVAL_MINUTE;
		return bonus > PLAY_BONUS_MAX ? PLAY_BONUS_MAX : bonus;
	}

	public bool ExistRandomFriend() {
		return false;
	}

	public Friend GetRandomFriend() {
		return null;
	}

	// ---- フレンドのサーバ (無い) ----
	public void CgiRegistFriend(string name, int minute) {
		throw Unavailable();
	}

	public Friend CgiSearchFriend(string friendId) {
		throw Unavailable();
	}

	public void CgiApplyFriend(string friendId) {
		throw Unavailable();
	}

	public void CgiApproveFriend(string friendId) {
		throw Unavailable();
	}

	public void CgiRefuseFriend(string friendId) {
		throw Unavailable();
	}

	public void RefreshFriendList() {
		throw Unavailable();
	}

	private static ConnectionException Unavailable() {
		return new ConnectionException(-1, "フレンドのサーバに接続できません");
	}
}

}
