// 代役 (stand-in): メーカーの解析モジュール analytics.AnalyticsSender (インストール経路の送信)。何も記録せず、何も送らない。
namespace analytics {

public static class AnalyticsSender {
	public static void OnReceiveReferrer(string referrer) {
	}

	public static void RetrySendInstallReferrer() {
	}
}

}
