// 代役 (stand-in): SNS 共有プラグイン SocialConnector。この機械には共有先の SNS アプリが無い (使えない) ので、
// 共有は何もしない。呼ぶ側 (ext.util.SNSShareUtil) は結果を受け取らないので、それで終わる。
public static class SocialConnector {
	public static void Share(string text, string url, string textureUrl) {
	}
}
