// 代役 (stand-in): Unity の UnityEngine.Object。Destroy は GameObject を壊れた印にするだけ。
namespace UnityEngine {

public class Object {
	public static void Destroy(GameObject obj) {
		if (obj != null) {
			obj.destroyed_ = true;
		}
	}
}

}
