// 代役 (stand-in): kairo フレームワークの StreamUtil。java.io のストリームに数値・文字列・配列を
// Java と同じビッグエンディアンで読み書きする。
// 形式: 配列・バイト列・文字列は先頭に int の長さ (null は -1)、文字列の中身は UTF-8、boolean は 1 バイト。
using java.io;

namespace kairo.unity.util {

public static class StreamUtil {
	//------------------------------------------------------------ 書き込み
	public static void WriteByte(OutputStream os, int v) {
		os.Write(v & 0xff);
	}

	public static void WriteBoolean(OutputStream os, bool v) {
		os.Write(v ? 1 : 0);
	}

	public static void WriteShort(OutputStream os, int v) {
		WriteValue(os, v, 2);
	}

	public static void WriteInt(OutputStream os, int v) {
		WriteValue(os, v, 4);
	}

	public static void WriteLong(OutputStream os, long v) {
		WriteValue(os, v, 8);
	}

	public static void WriteFloat(OutputStream os, float v) {
		WriteInt(os, System.BitConverter.SingleToInt32Bits(v));
	}

	public static void WriteString(OutputStream os, string s) {
		Write(os, s == null ? null : System.Text.Encoding.UTF8.GetBytes(s), true);
	}

	// バイト列を書く。withLength なら先頭に長さを付ける
	public static void Write(OutputStream os, byte[] data, bool withLength = false) {
		if (withLength) {
			WriteInt(os, data == null ? -1 : data.Length);
		}
		if (data == null) {
			return;
		}
		os.Write(data, 0, data.Length);
	}

	// 数値配列 (int[], bool[] ...) を要素 size バイトずつ書く
	public static void WriteArray(OutputStream os, System.Array array, int size) {
		if (array == null) {
			WriteInt(os, -1);
			return;
		}
		WriteInt(os, array.Length);
		foreach (object o in array) {
			long v = o is bool b ? (b ? 1 : 0) : System.Convert.ToInt64(o);
			WriteValue(os, v, size);
		}
	}

	private static void WriteValue(OutputStream os, long v, int size) {
		for (int i = size - 1; i >= 0; i--) {
			os.Write((int)(v >> (i * 8)) & 0xff);
		}
	}

	//------------------------------------------------------------ 読み込み
	public static sbyte ReadByte(InputStream s) {
		return (sbyte)ReadValue(s, 1);
	}

	public static bool ReadBoolean(InputStream s) {
		return ReadValue(s, 1) != 0;
	}

	public static short ReadShort(InputStream s) {
		return (short)ReadValue(s, 2);
	}

	public static int ReadInt(InputStream s) {
		return (int)ReadValue(s, 4);
	}

	public static long ReadLong(InputStream s) {
		return ReadValue(s, 8);
	}

	public static float ReadFloat(InputStream s) {
		return System.BitConverter.Int32BitsToSingle(ReadInt(s));
	}

	public static string ReadString(InputStream s) {
		byte[] b = Read(s, true);
		return b == null ? null : System.Text.Encoding.UTF8.GetString(b);
	}

	// バイト列を読む。withLength なら長さ付き (Write(os, data, true) の形)、でなければ終わりまで
	public static byte[] Read(InputStream s, bool withLength) {
		if (withLength) {
			int len = ReadInt(s);
			if (len < 0) {
				return null;
			}
			System.IO.MemoryStream buf = new System.IO.MemoryStream();	// 壊れた長さで巨大な確保をしないよう読みながら伸ばす
			for (int i = 0; i < len; i++) {
				buf.WriteByte((byte)ReadRaw(s));
			}
			return buf.ToArray();
		}
		System.IO.MemoryStream ms = new System.IO.MemoryStream();
		int c;
		while ((c = s.Read()) != -1) {
			ms.WriteByte((byte)c);
		}
		return ms.ToArray();
	}

	// WriteArray で書いた配列を読む。T は int[] や bool[] などの配列型
	public static T ReadArray<T>(InputStream s, int size) {
		int n = ReadInt(s);
		if (n < 0) {
			return default(T);
		}
		System.Type type = typeof(T).GetElementType();
		System.Array array = System.Array.CreateInstance(type, n);
		for (int i = 0; i < n; i++) {
			long v = ReadValue(s, size);
			array.SetValue(type == typeof(bool) ? (object)(v != 0) : System.Convert.ChangeType(v, type), i);
		}
		return (T)(object)array;
	}

	// size バイトの符号付き整数
	private static long ReadValue(InputStream s, int size) {
		long v = 0;
		for (int i = 0; i < size; i++) {
			v = (v << 8) | (long)ReadRaw(s);
		}
		int shift = 64 - size * 8;
		return (v << shift) >> shift;
	}

	private static int ReadRaw(InputStream s) {
		int c = s.Read();
		if (c == -1) {
			throw new System.IO.EndOfStreamException();
		}
		return c;
	}
}

}
