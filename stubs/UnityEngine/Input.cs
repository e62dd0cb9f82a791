// 代役 (stand-in): Unity の UnityEngine.Input。画面に触れている指の数はプレイヤーが入れる。
namespace UnityEngine {

public static class Input {
	public static int touchCount = 0;
}

}
