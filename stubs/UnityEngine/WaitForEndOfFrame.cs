// 代役 (stand-in): Unity の UnityEngine.WaitForEndOfFrame。コルーチンで 1 フレーム待つ印。
namespace UnityEngine {

public class WaitForEndOfFrame {
}

}
