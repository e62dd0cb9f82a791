// 代役 (stand-in): Unity の UnityEngine.Component。付いている GameObject を持つ。
namespace UnityEngine {

public class Component : Object {
	public GameObject gameObject;
}

}
