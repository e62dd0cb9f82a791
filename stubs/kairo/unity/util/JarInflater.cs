// 代役 (stand-in): kairo フレームワークの JarInflater。バイト列の zip ("jar") を System.IO.Compression で開く。
using System.IO;
using System.IO.Compression;

namespace kairo.unity.util {

public class JarInflater {
	private ZipArchive zip_;

	public JarInflater(byte[] data) {
		zip_ = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
	}

	// 中のファイルの中身。無ければ null
	public byte[] GetData(string name) {
		ZipArchiveEntry entry = zip_.GetEntry(name);
		if (entry == null) {
			return null;
		}
		using (Stream s = entry.Open())
		using (MemoryStream ms = new MemoryStream()) {
			s.CopyTo(ms);
			return ms.ToArray();
		}
	}

	// 中のファイルの大きさ。無ければ -1
	public int GetSize(string name) {
		ZipArchiveEntry entry = zip_.GetEntry(name);
		return entry == null ? -1 : (int)entry.Length;
	}

	public void Close() {
		zip_.Dispose();
	}
}

}
