// 代役 (stand-in): kairo フレームワークの ResourceDownloadManager_Common (共通リソースの Seb 番号)。
namespace kairo.unity.resource {

public static class ResourceDownloadManager_Common {
	public const int SEB_COMMON_FINGER = 0;		// 共通パック (resCom_) の指マーク
}

}
