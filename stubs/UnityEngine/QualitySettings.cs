// 代役 (stand-in): Unity の UnityEngine.QualitySettings。値を覚えるだけ。
namespace UnityEngine {

public static class QualitySettings {
	public static int vSyncCount = 1;
}

}
