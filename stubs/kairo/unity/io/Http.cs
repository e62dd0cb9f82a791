// 代役 (stand-in): kairo フレームワークの Http。System.Net.Http で本当に通信する。
// コードに書かれたホストはすべて環境変数 KAIRO_SERVER_URL (例 http://127.0.0.1:8765) に置き換える。
// 未設定なら通信せず、すぐ ConnectionException (status -1 = オフライン) になる。
// 最後の失敗のコード・URL・文言を残し、エラー処理側が読む。
using System.Net.Http;
using kairo.unity.net;

namespace kairo.unity.io {

public static class Http {
	private static readonly HttpClient client_ = new HttpClient() { Timeout = System.TimeSpan.FromSeconds(15) };

	private static int errorCode_;		// 0 = エラー無し, -1 = 接続できない, それ以外 = HTTP ステータス
	private static string errorUrl_;
	private static string errorText_;

	// url に接続して応答の本体を返す。post が null でなければ POST で送る
	// (split は分割送受信の指定。ここでは一括で送受信する)
	public static byte[] Connect(string url, byte[] post, bool split) {
		errorCode_ = 0;
		errorUrl_ = null;
		errorText_ = null;
		string target = MapUrl(url);
		if (target == null) {
			throw Fail(url, -1, "通信できません");
		}
		HttpResponseMessage res;
		try {
			HttpRequestMessage req = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, target);
			if (post != null) {
				req.Content = new ByteArrayContent(post);
			}
			res = client_.Send(req);
		} catch (System.Exception e) {
			throw Fail(url, -1, "通信できません (" + e.Message + ")");
		}
		using (res) {
			int code = (int)res.StatusCode;
			if (code < 200 || code >= 300) {
				throw Fail(url, code, "通信エラー (" + code + ")");
			}
			using (System.IO.Stream s = res.Content.ReadAsStream())
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream()) {
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}
	}

	// 複数ファイルとして受け取る形。応答本体を 1 つだけ返す
	public static byte[][] Connect(string url, byte[] post, bool split, bool multi) {
		return new byte[][] { Connect(url, post, split) };
	}

	// コードのホスト (http://host/...) を KAIRO_SERVER_URL に置き換える。未設定なら null
	private static string MapUrl(string url) {
		string server = System.Environment.GetEnvironmentVariable("KAIRO_SERVER_URL");
		if (string.IsNullOrEmpty(server) || url == null) {
			return null;
		}
		string path = url;
		int p = path.IndexOf("://");
		if (p != -1) {
			path = path.Substring(p + 3);
		}
		int slash = path.IndexOf('/');
		path = slash == -1 ? "/" : path.Substring(slash);
		return server.TrimEnd('/') + path;
	}

	private static ConnectionException Fail(string url, int code, string text) {
		errorCode_ = code;
		errorUrl_ = url;
		errorText_ = text;
		return new ConnectionException(code, text + ": " + url);
	}

	public static int GetErrorCode() {
		return errorCode_;
	}

	public static string GetErrorUrl() {
		return errorUrl_;
	}

	public static string GetErrorText() {
		return errorText_;
	}

	// 取り出して消す
	public static int PopErrorCode() {
		int code = errorCode_;
		errorCode_ = 0;
		return code;
	}

	public static string PopErrorText() {
		string text = errorText_;
		errorText_ = null;
		return text;
	}
}

}
