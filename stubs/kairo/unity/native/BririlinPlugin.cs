// 代役 (stand-in): kairo フレームワークの BririlinPlugin (Android 側 Java の窓口)。
// 設定 (preference) はセーブフォルダ (KAIRO_SAVE_DIR、既定 save) のファイル pref_<key>.dat に持つ。
// 他のアプリは入っていない。撮った画面 (FormManager.Capture) は同じ名前に上書きされるので消さない。
using System.IO;

namespace kairo.unity.native {

public static class BririlinPlugin {
	private static string GetPath(string key) {
		string dir = kairo.unity.io.RecordStore.GetDirectory(kairo.unity.io.RecordStore.FILE_SYSTEM);
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, "pref_" + key + ".dat");
	}

	// 無ければ null
	public static byte[] GetPreference(string key) {
		string path = GetPath(key);
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	public static void PutPreference(string key, byte[] value) {
		File.WriteAllBytes(GetPath(key), value ?? new byte[0]);
	}

	public static bool IsInstalledApplication(string packageName) {
		return false;
	}

	public static void DeleteTmpCaptureDirectory() {
	}
}

}
