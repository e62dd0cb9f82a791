// 代役 (stand-in): Unity の UnityEngine.Shader。名前だけ持つ。
namespace UnityEngine {

public class Shader : Object {
	public string name;

	public static Shader Find(string name) {
		return new Shader() { name = name };
	}
}

}
