// 代役 (stand-in): Java 互換層の java.io.ByteArrayOutputStream。書いたバイトをためる。
using System.Collections.Generic;

namespace java.io {
	public class ByteArrayOutputStream : OutputStream {
		private List<byte> buf_ = new List<byte>();

		public override void Write(int b) {
			buf_.Add((byte)b);
		}

		// ためたものを捨てて最初から
		public void Reset() {
			buf_.Clear();
		}

		public byte[] ToByteArray() {
			return buf_.ToArray();
		}
	}
}
