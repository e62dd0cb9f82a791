// 代役 (stand-in): メーカーの「他のアプリ」一覧のモジュール system.lineup.MyLineup。
// 一覧はサーバから来るが、この機械には無いので空。読み書きは一覧 (1 行 1 件) をそのまま往復させる。
using java.io;
using java.util;
using kairo.unity.util;

namespace system.lineup {

public class MyLineup {
	private static MyLineup instance_;

	private Vector<string> apps_ = new Vector<string>();

	private MyLineup() {
	}

	public static MyLineup GetInstance() {
		if (instance_ == null) {
			instance_ = new MyLineup();
		}
		return instance_;
	}

	public void Init() {
		apps_.RemoveAllElements();
	}

	public void Load(byte[] data) {
		if (data == null || data.Length == 0) {
			return;
		}
		ByteArrayInputStream s = new ByteArrayInputStream(data);
		apps_.RemoveAllElements();
		int num = StreamUtil.ReadInt(s);
		for (int i = 0; i < num; i++) {
			apps_.AddElement(StreamUtil.ReadString(s));
		}
	}

	public byte[] Write() {
		ByteArrayOutputStream os = new ByteArrayOutputStream();
		StreamUtil.WriteInt(os, apps_.Size());
		foreach (string app in apps_) {
			StreamUtil.WriteString(os, app);
		}
		return os.ToByteArray();
	}
}

}
