// 代役 (stand-in): kairo フレームワークの RecordStoreListener (レコード書き込み失敗時の受け手)。
namespace kairo.unity.io {

public interface RecordStoreListener {
	// 書き込みに失敗した時に呼ばれる。true で再試行できたことを返す
	bool OnWriteRecordError(java.io.DataOutputStream dos, System.Exception err);
}

}
