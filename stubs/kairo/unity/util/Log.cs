// 代役 (stand-in): kairo フレームワークの Log。標準エラーに書く。
namespace kairo.unity.util {

public static class Log {
	public static void Print(string text) {
		System.Console.Error.Write(text);
	}

	public static void Println(object text) {
		System.Console.Error.WriteLine(text);
	}

	public static void Info(string text) {
		System.Console.Error.WriteLine("[info] " + text);
	}

	public static void Info(System.Exception e) {
		System.Console.Error.WriteLine("[info] " + e);
	}

	public static void Info(string text, System.Exception e) {
		System.Console.Error.WriteLine("[info] " + text + (e == null ? string.Empty : " " + e));
	}

	public static void Error(System.Exception e) {
		System.Console.Error.WriteLine("[error] " + e);
	}
}

}
