// 代役 (stand-in): kairo フレームワークの KairoClub (会員アプリの情報)。
namespace kairo.unity.system {

public static class KairoClub {
	public const string PACKAGE_NAME = "net.kairo.club";
}

}
