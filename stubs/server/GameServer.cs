// 代役 (stand-in): このゲームのサーバ (dev-server.example / game-server.example / Config.URL_*)。
// この機械の 127.0.0.1:<port> で HTTP を受け、コードが要求するパスに、送られたものから計算して答える。
// (Http の代役は KAIRO_SERVER_URL=http://127.0.0.1:<port> の時、コードのホストをここに置き換える。)
//   /android/gm<PID>/cgi/get_time.php           → 「今の時刻 (1970 年からの秒)\n」 (この機械の時計)
//   /android/gm<PID>/cgi/regist.php?ver=&cm=&r= → 「最新バージョン\n」 (これまでに来たバージョンの最大)
//   /kairo/login.php?ver=                       → 同じく「最新バージョン\n」
//   /android/gm<PID>/cgi/sp.php (サポート)
//       &file=info|save&index=N&date=(日時) + POST → 預かる (同じ日時の送信は 1 件にまとめ、save は index 順につなぐ)。
//                                                     応答「OK\n<お問合せコード>\n」(コードは 1, 2, ... の番号)
//       &load=<コード>.bin&size=1                  → 預かったデータの長さ (save.bin は最後に預かったもの)
//       &load=<コード>.bin&pos=P&len=L             → その部分のバイト列
//       &delete=<コード>.bin                       → 消す。「OK\n」
//       無いコード                                  → 「NG\n-200\nデータがありません\n」 (SpForm が -200 を「該当なし」と読む)
//   /kairo/purchase.php + POST (1 行 1 件「商品ID<TAB>注文ID<TAB>時刻」) → 購入を登録。「<登録した件数>\n」
//   /kairo/gift.php?code=<コード>               → 登録された購入の注文ID をコードにすると、その購入をもう一度届ける
//                                                 (1 回だけ)。応答は 1 行 1 件の商品ID。無ければ空。
// それ以外のパスは 404。
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace server {

public class GameServer {
	// サポートの預かりデータ
	private class Upload {
		public string id_;
		public byte[] info_;
		public SortedDictionary<int, byte[]> saves_ = new SortedDictionary<int, byte[]>();
	}

	private HttpListener listener_;
	private Thread thread_;
	private readonly object lock_ = new object();

	private int latestVersion_;
	private readonly Dictionary<string, Upload> uploadsByDate_ = new Dictionary<string, Upload>();
	private readonly Dictionary<string, Upload> uploadsById_ = new Dictionary<string, Upload>();
	private Upload lastUpload_;
	private int uploadNo_;
	// 登録された購入: 注文ID → 商品ID、と届け直し済みの注文ID
	private readonly Dictionary<string, string> purchases_ = new Dictionary<string, string>();
	private readonly HashSet<string> redelivered_ = new HashSet<string>();

	public void Start(int port) {
		listener_ = new HttpListener();
		listener_.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener_.Start();
		thread_ = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
		thread_.Start();
	}

	public void Stop() {
		if (listener_ == null) {
			return;
		}
		listener_.Close();
		thread_.Join();
		listener_ = null;
		thread_ = null;
	}

	private void Loop() {
		while (true) {
			HttpListenerContext ctx;
			try {
				ctx = listener_.GetContext();
			} catch (System.Exception) {
				return;		// Stop で閉じた
			}
			try {
				Handle(ctx);
			} catch (System.Exception e) {
				ctx.Response.StatusCode = 500;
				Reply(ctx, Encoding.UTF8.GetBytes(e.Message));
			}
		}
	}

	private void Handle(HttpListenerContext ctx) {
		HttpListenerRequest req = ctx.Request;
		string path = req.Url.AbsolutePath;
		byte[] body = ReadBody(req);
		byte[] reply = null;
		lock (lock_) {
			if (path.StartsWith("/android/gm") && path.EndsWith("/cgi/get_time.php")) {
				reply = Text(System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "\n");
			} else if ((path.StartsWith("/android/gm") && path.EndsWith("/cgi/regist.php")) || path == "/kairo/login.php") {
				int ver;
				if (int.TryParse(req.QueryString["ver"], out ver) && ver > latestVersion_) {
					latestVersion_ = ver;
				}
				reply = Text(latestVersion_ + "\n");
			} else if (path.StartsWith("/android/gm") && path.EndsWith("/cgi/sp.php")) {
				reply = Support(req, body);
			} else if (path == "/kairo/purchase.php") {
				reply = RegistPurchase(body);
			} else if (path == "/kairo/gift.php") {
				reply = Gift(req.QueryString["code"]);
			}
		}
		if (reply == null) {
			ctx.Response.StatusCode = 404;
			reply = new byte[0];
		}
		Reply(ctx, reply);
	}

	private byte[] Support(HttpListenerRequest req, byte[] body) {
		string file = req.QueryString["file"];
		if (file != null) {
			string date = (req.QueryString["date"] ?? string.Empty).Trim('(', ')');
			Upload up;
			if (!uploadsByDate_.TryGetValue(date, out up)) {
				up = new Upload();
				up.id_ = (++uploadNo_).ToString();
				uploadsByDate_[date] = up;
				uploadsById_[up.id_] = up;
			}
			if (file == "info") {
				up.info_ = body;
			} else {
				up.saves_[int.Parse(req.QueryString["index"] ?? "0")] = body;
			}
			lastUpload_ = up;
			return Text("OK\n" + up.id_ + "\n");
		}
		string load = req.QueryString["load"];
		string delete = req.QueryString["delete"];
		string name = load ?? delete;
		if (name == null) {
			return null;
		}
		string id = name.EndsWith(".bin") ? name.Substring(0, name.Length - 4) : name;
		Upload found;
		if (id == "save") {
			found = lastUpload_;
		} else {
			uploadsById_.TryGetValue(id, out found);
		}
		if (found == null) {
			return Text("NG\n-200\nデータがありません\n");
		}
		if (delete != null) {
			uploadsById_.Remove(found.id_);
			foreach (KeyValuePair<string, Upload> kv in uploadsByDate_) {
				if (kv.Value == found) {
					uploadsByDate_.Remove(kv.Key);
					break;
				}
			}
			if (lastUpload_ == found) {
				lastUpload_ = null;
			}
			return Text("OK\n");
		}
		List<byte> all = new List<byte>();
		foreach (byte[] part in found.saves_.Values) {
			all.AddRange(part);
		}
		if (req.QueryString["size"] != null) {
			return Text(all.Count.ToString());
		}
		int pos = int.Parse(req.QueryString["pos"] ?? "0");
		int len = int.Parse(req.QueryString["len"] ?? all.Count.ToString());
		pos = System.Math.Min(pos, all.Count);
		len = System.Math.Min(len, all.Count - pos);
		return all.GetRange(pos, len).ToArray();
	}

	private byte[] RegistPurchase(byte[] body) {
		int count = 0;
		foreach (string line in Encoding.UTF8.GetString(body).Split('\n')) {
			string[] cols = line.Split('\t');
			if (cols.Length >= 2 && cols[1].Length > 0) {
				purchases_[cols[1]] = cols[0];
				count++;
			}
		}
		return Text(count + "\n");
	}

	private byte[] Gift(string code) {
		string productId;
		if (code == null || redelivered_.Contains(code) || !purchases_.TryGetValue(code, out productId)) {
			return new byte[0];
		}
		redelivered_.Add(code);
		return Text(productId + "\n");
	}

	private static byte[] ReadBody(HttpListenerRequest req) {
		using (System.IO.MemoryStream ms = new System.IO.MemoryStream()) {
			req.InputStream.CopyTo(ms);
			return ms.ToArray();
		}
	}

	private static byte[] Text(string s) {
		return Encoding.UTF8.GetBytes(s);
	}

	private static void Reply(HttpListenerContext ctx, byte[] data) {
		ctx.Response.ContentLength64 = data.Length;
		ctx.Response.OutputStream.Write(data, 0, data.Length);
		ctx.Response.Close();
	}
}

}
