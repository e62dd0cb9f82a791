// 代役 (stand-in): Unity の UnityEngine.GameObject。部品 (Component) を付けて持つだけ。描画もシーンも無い。
using System.Collections.Generic;

namespace UnityEngine {

public class GameObject : Object {
	public string name;
	internal bool destroyed_;
	private readonly List<Component> components_ = new List<Component>();

	public GameObject() : this("GameObject") {
	}

	public GameObject(string name) {
		this.name = name;
	}

	public T AddComponent<T>() where T : Component, new() {
		T c = new T();
		c.gameObject = this;
		components_.Add(c);
		return c;
	}

	// 付いていなければ null (Unity と同じ)
	public T GetComponent<T>() where T : Component {
		foreach (Component c in components_) {
			if (c is T t) {
				return t;
			}
		}
		return null;
	}
}

}
