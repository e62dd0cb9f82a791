// 代役 (stand-in): kairo フレームワークの Property (セーブデータの塊)。
// ints / lngs / strs / bins と入れ子の Property の配列 pros を持ち、丸ごとバイト列に書いて読み戻す。
// 配列の大きさは既定値の配列で決まる。読み込み時、保存側の要素が多ければ余りは捨て、少なければ既定値のまま。
using java.io;

namespace kairo.unity.util {

public class Property {
	public int[] ints;
	public long[] lngs;
	public string[] strs;
	public byte[][] bins;
	public Property[] pros;

	// 既定値 (各配列は複製して持つ。null は空配列)
	public Property(Property[] defP, int[] defI, long[] defL, string[] defS, byte[][] defB) {
		ints = defI == null ? new int[0] : (int[])defI.Clone();
		lngs = defL == null ? new long[0] : (long[])defL.Clone();
		strs = defS == null ? new string[0] : (string[])defS.Clone();
		bins = new byte[defB == null ? 0 : defB.Length][];
		for (int i = 0; i < bins.Length; i++) {
			bins[i] = defB[i] == null ? null : (byte[])defB[i].Clone();
		}
		pros = new Property[defP == null ? 0 : defP.Length];
		for (int i = 0; i < pros.Length; i++) {
			Property p = defP[i];
			pros[i] = p == null ? null : new Property(p.pros, p.ints, p.lngs, p.strs, p.bins);
		}
	}

	// バイナリデータを手放す
	public void DisposeBin() {
		for (int i = 0; i < bins.Length; i++) {
			bins[i] = null;
		}
	}

	public byte[] ToByteArray() {
		ByteArrayOutputStream os = new ByteArrayOutputStream();
		StreamUtil.WriteInt(os, ints.Length);
		foreach (int v in ints) {
			StreamUtil.WriteInt(os, v);
		}
		StreamUtil.WriteInt(os, lngs.Length);
		foreach (long v in lngs) {
			StreamUtil.WriteLong(os, v);
		}
		StreamUtil.WriteInt(os, strs.Length);
		foreach (string v in strs) {
			StreamUtil.WriteString(os, v);
		}
		StreamUtil.WriteInt(os, bins.Length);
		foreach (byte[] v in bins) {
			StreamUtil.Write(os, v, true);
		}
		StreamUtil.WriteInt(os, pros.Length);
		foreach (Property v in pros) {
			StreamUtil.Write(os, v == null ? null : v.ToByteArray(), true);
		}
		return os.ToByteArray();
	}

	// ToByteArray の結果を読み込む。壊れている・空なら例外
	public void Load(byte[] data) {
		if (data == null || data.Length == 0) {
			throw new System.IO.InvalidDataException("no property data");
		}
		ByteArrayInputStream s = new ByteArrayInputStream(data);
		int n = ReadCount(s, data.Length);
		for (int i = 0; i < n; i++) {
			int v = StreamUtil.ReadInt(s);
			if (i < ints.Length) ints[i] = v;
		}
		n = ReadCount(s, data.Length);
		for (int i = 0; i < n; i++) {
			long v = StreamUtil.ReadLong(s);
			if (i < lngs.Length) lngs[i] = v;
		}
		n = ReadCount(s, data.Length);
		for (int i = 0; i < n; i++) {
			string v = StreamUtil.ReadString(s);
			if (i < strs.Length) strs[i] = v;
		}
		n = ReadCount(s, data.Length);
		for (int i = 0; i < n; i++) {
			byte[] v = StreamUtil.Read(s, true);
			if (i < bins.Length) bins[i] = v;
		}
		n = ReadCount(s, data.Length);
		for (int i = 0; i < n; i++) {
			byte[] v = StreamUtil.Read(s, true);
			if (i < pros.Length && pros[i] != null && v != null) pros[i].Load(v);
		}
	}

	private static int ReadCount(InputStream s, int max) {
		int n = StreamUtil.ReadInt(s);
		if (n < 0 || n > max) {
			throw new System.IO.InvalidDataException("broken property data");
		}
		return n;
	}
}

}
