// 代役 (stand-in): メーカーのフレンドモジュール system.friend.Friend (フレンド 1 人: ID, 名前, プレイ時間(分), 状態)。
// state_: 3 = フレンド (それ以外は申請のやり取り中)。フレンドのサーバが無いので、作られることは無い。
using kairo.unity.util;

namespace system.friend {

public class Friend {
	public SecureString friendId_;
	public SecureString name_;
	public SecureInt minute_;
	public SecureInt state_;
}

}
