// 代役 (stand-in): kairo フレームワークの BririlinBase (ゲームの system.BririlinService の基底)。
// 課金・フレンド等のサービスのデータ (システム/ゲーム) をまとめて読み書きし、フラグを持ち、
// ゲームのサーバと Http で話す (ログインで最新バージョンを受け取る、ギフトコードを問い合わせる)。
// サーバに繋がらない時は、ログインせずに続ける (最新バージョン = 自分のバージョン)。
// サーバへの要求: http://<host>/kairo/<cgi> (Http が KAIRO_SERVER_URL に置き換える)
//   login.php?ver=<version>  → 応答 1 行目: 最新バージョン
//   gift.php?code=<code>     → 応答: 1 行 1 件の付与内容 (ApplyTask の形)
using java.io;
using kairo.unity.io;
using kairo.unity.util;

namespace kairo.unity.system {

public abstract class BririlinBase {
	protected static BririlinBase instance_;

	protected int appliVersion_;	// このアプリのバージョン
	protected bool login_;			// サーバにログインできたか
	protected bool start_;			// Start 済みか

	private bool init_;
	private int latestVersion_;
	private int flags_;				// 保存されるフラグ (On / Check)
	private string devHost_;
	private string host_;
	private int mode_;
	private bool useWaron_;
	private byte[] reply_;			// 直前の通信の応答

	public static BririlinBase GetInstance() {
		return instance_;
	}

	// version: アプリのバージョン, devHost/host: 開発用/本番のサーバ, data: Write で保存したデータ (無ければ null か空),
	// mode: 0 = 本番のサーバを使う, useWaron: 和ろん課金を使うか
	public void Init(int version, string devHost, string host, byte[] data, int mode, bool useWaron) {
		appliVersion_ = version;
		latestVersion_ = version;
		devHost_ = devHost;
		host_ = host;
		mode_ = mode;
		useWaron_ = useWaron;
		OnInit();
		if (data != null && data.Length > 0) {
			ByteArrayInputStream s = new ByteArrayInputStream(data);
			flags_ = StreamUtil.ReadInt(s);
			OnLoad(s);
		}
		init_ = true;
	}

	public bool IsInit() {
		return init_;
	}

	// サーバにログインしてから OnStart。繋がらなければログインせずに OnStart
	public void Start() {
		try {
			Connected("login.php?ver=" + appliVersion_, null, false);
			string[] lines = StringUtil.Split(System.Text.Encoding.UTF8.GetString(reply_), "\n");
			latestVersion_ = int.Parse(lines[0].Trim());
		} catch (System.Exception e) {
			Log.Info("server login failed: " + e.Message);
		}
		start_ = true;
		OnStart();
	}

	public int GetLatestVersion() {
		return latestVersion_;
	}

	public bool Check(int flag) {
		return (flags_ & flag) != 0;
	}

	public void On(int flag) {
		flags_ |= flag;
	}

	// システムのデータ (フラグ + 各サービス)
	public byte[] Write() {
		ByteArrayOutputStream os = new ByteArrayOutputStream();
		StreamUtil.WriteInt(os, flags_);
		OnWrite(os);
		return os.ToByteArray();
	}

	// ゲームのデータ。無ければ新しいゲーム
	public void LoadGame(byte[] data) {
		if (data == null || data.Length == 0) {
			OnNewGame(false);
			return;
		}
		OnLoadGame(new ByteArrayInputStream(data));
	}

	public byte[] WriteGame() {
		OnSaveGameBegin();
		try {
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			OnWriteGame(os);
			return os.ToByteArray();
		} finally {
			OnSaveGameEnd();
		}
	}

	// ギフトコードを問い合わせ、付与内容を 1 件 1 行で返す。繋がらなければ ConnectionException
	public string[] ConnectGift(string code) {
		Connected("gift.php?code=" + System.Uri.EscapeDataString(code ?? string.Empty), null, false);
		return StringUtil.Split(System.Text.Encoding.UTF8.GetString(reply_).TrimEnd('\n'), "\n", false, true, false);
	}

	// サーバの cgi と通信する。成功すればログイン済み
	protected virtual void Connected(string cgi, byte[] send, bool split) {
		reply_ = Http.Connect("http://" + (mode_ == 0 ? host_ : devHost_) + "/kairo/" + cgi, send, split);
		login_ = true;
	}

	public virtual void Update() {
	}

	public virtual void Finish() {
	}

	public virtual void OnStart() {
	}

	public virtual void OnSaveGameBegin() {
	}

	public virtual void OnSaveGameEnd() {
	}

	public abstract void Save();

	public abstract void SaveAll();

	protected abstract void OnInit();

	protected abstract void OnLoad(InputStream stream);

	protected abstract void OnWrite(OutputStream os);

	protected abstract void OnNewGame(bool take);

	protected abstract void OnLoadGame(InputStream stream);

	protected abstract void OnWriteGame(OutputStream os);
}

}
