// 代役 (stand-in): kairo フレームワークの Storage。出力フォルダの res/<name> を読む。
using System.IO;

namespace kairo.unity.io {

public static class Storage {
	// n, flag は元の格納場所の指定。ここではファイル名だけで res/ から読む。無ければ null
	public static byte[] Read(int n, bool flag, string name) {
		string path = Path.Combine(System.AppContext.BaseDirectory, "res", name);
		if (!File.Exists(path)) {
			return null;
		}
		return File.ReadAllBytes(path);
	}
}

}
