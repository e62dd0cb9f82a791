// 代役 (stand-in): Unity の UnityEngine.Application。端末が無いので、保存先は一時フォルダの下の Android 風のパス。
namespace UnityEngine {

public static class Application {
	// 端末のアプリ専用フォルダ (/.../Android/data/<パッケージ>/files の形)
	public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kairo").Replace('\\', '/') + "/Android/data/game/files";

	// 目標フレームレート (プレイヤーが読む)
	public static int targetFrameRate = -1;
}

}
