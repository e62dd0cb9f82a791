// 代役 (stand-in): Java 互換層の java.io.InputStream。1 バイトずつ読む土台。
// 多バイトの値は読む側 (kairo の StreamUtil) が Java の DataInputStream と同じビッグエンディアンで組み立てる。
namespace java.io {
	public abstract class InputStream {
		// 次の 1 バイト (0-255)。終わりなら -1
		public abstract int Read();

		// b[off..] に最大 len バイト読む。読めたバイト数、終わりなら -1
		public virtual int Read(byte[] b, int off, int len) {
			if (len == 0) {
				return 0;
			}
			int n = 0;
			for (; n < len; n++) {
				int c = Read();
				if (c < 0) {
					break;
				}
				b[off + n] = (byte)c;
			}
			return n == 0 ? -1 : n;
		}

		public virtual void Close() {
		}
	}
}
