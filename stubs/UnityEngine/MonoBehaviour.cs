// 代役 (stand-in): Unity の UnityEngine.MonoBehaviour。コルーチンは毎フレーム回す場所が無いので、
// StartCoroutine の中でその場で最後まで回す (WaitForEndOfFrame は 1 フレーム分の待ちとして数えるだけ)。
// ただし待ちが MAX_WAIT_FRAMES を超えたら打ち切る (待つ相手が来ない場合)。
using System.Collections;

namespace UnityEngine {

public class MonoBehaviour : Component {
	private const int MAX_WAIT_FRAMES = 600;

	public bool enabled = true;

	public object StartCoroutine(IEnumerator routine) {
		int waits = 0;
		while (routine.MoveNext()) {
			if (routine.Current is WaitForEndOfFrame && ++waits > MAX_WAIT_FRAMES) {
				break;
			}
		}
		return null;
	}
}

}
