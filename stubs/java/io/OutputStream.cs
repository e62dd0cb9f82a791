// 代役 (stand-in): Java 互換層の java.io.OutputStream。1 バイトずつ書く土台。
// 多バイトの値は書く側 (kairo の StreamUtil) が Java の DataOutputStream と同じビッグエンディアンで分ける。
namespace java.io {
	public abstract class OutputStream {
		// b の下位 8 ビットを書く
		public abstract void Write(int b);

		public virtual void Write(byte[] b, int off, int len) {
			for (int i = 0; i < len; i++) {
				Write(b[off + i]);
			}
		}

		public virtual void Flush() {
		}

		public virtual void Close() {
		}
	}
}
