// 代役 (stand-in): kairo フレームワークの ScratchPad (i アプリのスクラッチパッド)。
// 領域 N はセーブフォルダ (KAIRO_SAVE_DIR、既定 save) のファイル sp<N>.dat。
using System.IO;

namespace kairo.unity.util {

public static class ScratchPad {
	private static string GetPath(int sp) {
		string dir = kairo.unity.io.RecordStore.GetDirectory(kairo.unity.io.RecordStore.FILE_SYSTEM);
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, "sp" + sp + ".dat");
	}

	public static int GetSPSize(int sp) {
		FileInfo info = new FileInfo(GetPath(sp));
		return info.Exists ? (int)info.Length : 0;
	}

	public static byte[] ReadByteArray(int sp, int offset, int length) {
		byte[] all = File.Exists(GetPath(sp)) ? File.ReadAllBytes(GetPath(sp)) : new byte[0];
		byte[] data = new byte[length];
		System.Array.Copy(all, offset, data, 0, System.Math.Min(length, System.Math.Max(0, all.Length - offset)));
		return data;
	}

	public static void WriteByteArray(int sp, int offset, byte[] data) {
		string path = GetPath(sp);
		byte[] all = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
		if (all.Length < offset + data.Length) {
			System.Array.Resize(ref all, offset + data.Length);
		}
		System.Array.Copy(data, 0, all, offset, data.Length);
		File.WriteAllBytes(path, all);
	}
}

}
