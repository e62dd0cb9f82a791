// 代役 (stand-in): Unity の UnityEngine.Random。ゲームは別名 (using) で名前を挙げるだけで、何も呼ばない。
namespace UnityEngine {

public static class Random {
}

}
