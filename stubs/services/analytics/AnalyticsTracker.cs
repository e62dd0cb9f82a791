// 代役 (stand-in): メーカーの解析モジュール analytics.AnalyticsTracker (画面表示の集計)。何も記録せず、何も送らない。
namespace analytics {

public static class AnalyticsTracker {
	public static void DispatchPageView() {
	}
}

}
