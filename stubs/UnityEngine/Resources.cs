// 代役 (stand-in): Unity の UnityEngine.Resources。読み込んだアセットが無いので、解放するものも無い。
namespace UnityEngine {

public static class Resources {
	public static void UnloadUnusedAssets() {
	}
}

}
