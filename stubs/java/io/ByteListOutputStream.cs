// 代役 (stand-in): Java 互換層の java.io.ByteListOutputStream。書いたバイトをためて、一部を切り出して返す
// (大きな送信データを分割するのに使われる)。
using System.Collections.Generic;

namespace java.io {
	public class ByteListOutputStream : OutputStream {
		private List<byte> buf_ = new List<byte>();

		public override void Write(int b) {
			buf_.Add((byte)b);
		}

		public int Size() {
			return buf_.Count;
		}

		// off から len バイトの写し
		public byte[] ToByteArray(int off, int len) {
			return buf_.GetRange(off, len).ToArray();
		}
	}
}
