// 代役 (stand-in): Java 互換層の java.io.ByteArrayInputStream。バイト列を頭から読む。
namespace java.io {
	public class ByteArrayInputStream : InputStream {
		private byte[] buf_;
		private int pos_;

		public ByteArrayInputStream(byte[] buf) {
			buf_ = buf;
			pos_ = 0;
		}

		public override int Read() {
			if (pos_ >= buf_.Length) {
				return -1;
			}
			return buf_[pos_++];
		}

		public override int Read(byte[] b, int off, int len) {
			if (pos_ >= buf_.Length) {
				return len == 0 ? 0 : -1;
			}
			int n = System.Math.Min(len, buf_.Length - pos_);
			System.Array.Copy(buf_, pos_, b, off, n);
			pos_ += n;
			return n;
		}

		// n バイト読み飛ばす (残りより多ければ残りだけ)。飛ばしたバイト数を返す
		public long Skip(long n) {
			long k = System.Math.Max(0, System.Math.Min(n, buf_.Length - pos_));
			pos_ += (int)k;
			return k;
		}
	}
}
