// 代役 (stand-in): kairo フレームワークの Base64。
namespace kairo.unity.util {

public static class Base64 {
	public static byte[] Decode(string text) {
		return System.Convert.FromBase64String(text);
	}
}

}
