// 代役 (stand-in): メーカーのインストールボーナスのモジュール system.install.MyInstall (他のアプリを入れるともらえる日替わりボーナス)。
// 最後にボーナスを受け取った時刻 (lastReceivedTimeMillis_, 0 = まだ) をシステムのデータとして読み書きする。
// ゲームごとのデータは無い。紹介するアプリの一覧はこの機械に無いので、ボーナスを受け取ることは無い。
using java.io;
using kairo.unity.util;

namespace system.install {

public class MyInstall {
	private static MyInstall instance_;

	public long lastReceivedTimeMillis_;

	private MyInstall() {
	}

	public static MyInstall GetInstance() {
		if (instance_ == null) {
			instance_ = new MyInstall();
		}
		return instance_;
	}

	public void Init() {
		lastReceivedTimeMillis_ = 0L;
	}

	public void Load(byte[] data) {
		if (data == null || data.Length == 0) {
			return;
		}
		lastReceivedTimeMillis_ = StreamUtil.ReadLong(new ByteArrayInputStream(data));
	}

	public byte[] Write() {
		ByteArrayOutputStream os = new ByteArrayOutputStream();
		StreamUtil.WriteLong(os, lastReceivedTimeMillis_);
		return os.ToByteArray();
	}

	public void NewGame(bool take) {
	}

	public void LoadGame(byte[] data) {
	}

	public byte[] WriteGame() {
		return new byte[0];
	}
}

}
