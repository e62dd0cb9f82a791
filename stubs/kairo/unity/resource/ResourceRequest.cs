// 代役 (stand-in): kairo フレームワークの ResourceRequest (リソース取得の要求元の情報)。リソースは手元にある。
namespace kairo.unity.resource {

public static class ResourceRequest {
	public const int APP_VERSION = 122;			// アプリのバージョン (v1.22)
	public const int APP_ANDROID_BOOK = 5;		// 電子書籍版の APPLI_TYPE (この版ではない)
}

}
