// 代役 (stand-in): Unity の UnityEngine.Camera。何も映さない部品。
namespace UnityEngine {

public class Camera : Component {
}

}
