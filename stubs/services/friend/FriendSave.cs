// 代役 (stand-in): メーカーのフレンドモジュールの保存データ (FriendData.friSave_)。整数と文字列の欄を持つ。
// 欄の番号は FriendData.FRISAVEI_* / FRISAVES_*。
using java.io;
using kairo.unity.util;

namespace system.friend {

public class FriendSave {
	public SecureInt[] ints;
	public SecureString[] strs;

	public FriendSave(int intNum, int strNum) {
		ints = new SecureInt[intNum];
		for (int i = 0; i < ints.Length; i++) {
			ints[i] = new SecureInt(0);
		}
		strs = new SecureString[strNum];
		for (int i = 0; i < strs.Length; i++) {
			strs[i] = new SecureString(string.Empty);
		}
	}

	public void Write(OutputStream os) {
		for (int i = 0; i < ints.Length; i++) {
			StreamUtil.WriteInt(os, ints[i].Get());
		}
		for (int i = 0; i < strs.Length; i++) {
			StreamUtil.WriteString(os, SecureString.ToString(strs[i]) ?? string.Empty);
		}
	}

	public void Read(InputStream stream) {
		for (int i = 0; i < ints.Length; i++) {
			ints[i] = new SecureInt(StreamUtil.ReadInt(stream));
		}
		for (int i = 0; i < strs.Length; i++) {
			strs[i] = new SecureString(StreamUtil.ReadString(stream));
		}
	}
}

}
