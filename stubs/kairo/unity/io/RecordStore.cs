// 代役 (stand-in): kairo フレームワークの RecordStore (MIDP 風のレコードストア)。
// ストア 0 (FILE_SYSTEM) はセーブ: 環境変数 KAIRO_SAVE_DIR のフォルダ (既定: カレントの save) に、レコード N をファイル <N>.dat として置く。
// ストア 1 (FILE_RESOURCE) は読み出し専用のリソース: 出力フォルダの res/1/<N>.dat。
using System.IO;

namespace kairo.unity.io {

public class RecordStore {
	public const int FILE_SYSTEM = 0;
	public const int FILE_RESOURCE = 1;

	public const int INDEX_SYSTEM = 0;				// システムセーブ
	public const int INDEX_SYSTEM_BACKUP = 11;		// 前回のシステムセーブ
	public const int INDEX_SYSTEM_ROLLBACK = 22;	// システムセーブの復元ポイント

	private int file_;
	private string dir_;

	private RecordStore(int file) {
		file_ = file;
		dir_ = GetDirectory(file);
	}

	// ストアのフォルダ (ScratchPad と BririlinPlugin もセーブフォルダとして使う)
	internal static string GetDirectory(int file) {
		if (file == FILE_RESOURCE) {
			return Path.Combine(System.AppContext.BaseDirectory, "res", "1");
		}
		string dir = System.Environment.GetEnvironmentVariable("KAIRO_SAVE_DIR");
		if (string.IsNullOrEmpty(dir)) {
			dir = "save";
		}
		return Path.GetFullPath(dir);
	}

	private string GetPath(int index) {
		return Path.Combine(dir_, index + ".dat");
	}

	public static RecordStore OpenRecordStore(int file) {
		RecordStore rs = new RecordStore(file);
		if (file == FILE_SYSTEM) {
			Directory.CreateDirectory(rs.dir_);
		}
		return rs;
	}

	// セーブ領域を作る
	public static void CreateRecordStore() {
		Directory.CreateDirectory(GetDirectory(FILE_SYSTEM));
	}

	public void CloseRecordStore() {
	}

	// 0 から連続して存在するレコードの数
	public int GetNumRecords() {
		int n = 0;
		while (File.Exists(GetPath(n))) {
			n++;
		}
		return n;
	}

	// 空のレコードを末尾に追加する (size は確保量の目安。ファイルなので確保はしない)
	public void AddRecord(int size) {
		CheckWritable();
		File.WriteAllBytes(GetPath(GetNumRecords()), new byte[0]);
	}

	// レコードを読む。無いか空なら null
	public byte[] ReadRecord(int index) {
		string path = GetPath(index);
		if (!File.Exists(path)) {
			return null;
		}
		byte[] data = File.ReadAllBytes(path);
		return data.Length == 0 ? null : data;
	}

	public static byte[] ReadRecord(int file, int index) {
		return OpenRecordStore(file).ReadRecord(index);
	}

	// レコードを書く (一時ファイルに書いてから置き換える)
	public void WriteRecord(int index, byte[] data) {
		CheckWritable();
		string path = GetPath(index);
		string tmp = path + ".tmp";
		File.WriteAllBytes(tmp, data ?? new byte[0]);
		File.Move(tmp, path, true);
	}

	public static void WriteRecord(int file, int index, byte[] data) {
		OpenRecordStore(file).WriteRecord(index, data);
	}

	public int GetRecordSize(int index) {
		FileInfo info = new FileInfo(GetPath(index));
		return info.Exists ? (int)info.Length : 0;
	}

	// 空き容量 (ディスクの空き。int に収まるよう丸める)
	public int GetSizeAvailable() {
		long free = new DriveInfo(Path.GetPathRoot(dir_)).AvailableFreeSpace;
		return (int)System.Math.Min(free, int.MaxValue);
	}

	// レコード毎の管理領域のサイズ (ファイルで持つので無い)
	public static int GetRecordInfoSize() {
		return 0;
	}

	// 全レコード削除。リソース (ストア 1) は手元にあるものなので消さない
	public void RemoveAllRecord() {
		if (file_ == FILE_RESOURCE) {
			return;
		}
		for (int i = GetNumRecords() - 1; i >= 0; i--) {
			File.Delete(GetPath(i));
		}
	}

	private void CheckWritable() {
		if (file_ == FILE_RESOURCE) {
			throw new IOException("resource record store is read-only");
		}
	}
}

}
