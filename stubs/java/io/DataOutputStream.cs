// 代役 (stand-in): Java 互換層の java.io.DataOutputStream。下のストリームへ書き、Flush を下へ渡す。
namespace java.io {
	public class DataOutputStream : OutputStream {
		private OutputStream out_;

		public DataOutputStream(OutputStream output) {
			out_ = output;
		}

		public override void Write(int b) {
			out_.Write(b);
		}

		public override void Flush() {
			out_.Flush();
		}
	}
}
