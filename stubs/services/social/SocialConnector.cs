// 代役 (stand-in): SNS 共有プラグイン SocialConnector。この機械には共有先の SNS アプリが無いので、
// 受け取ったもの (文, URL, 画像のファイル) を標準出力に書く ([share] …)。呼ぶ側 (ext.util.SNSShareUtil) は結果を受け取らない。
public static class SocialConnector {
	public static void Share(string text, string url, string textureUrl) {
		System.Console.WriteLine("[share] " + text.Replace("\n", "\\n") + " | " + url + " | " + textureUrl);
	}
}
