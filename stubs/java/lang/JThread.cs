// 代役 (stand-in): Java 互換層の java.lang.Thread。JRunnable (または処理) を本物のスレッドで走らせる。
namespace java.lang {
	public class JThread {
		private System.Threading.Thread thread_;

		public JThread(JRunnable target) : this(target.Run) {
		}

		public JThread(System.Action run) {
			// Java と同じく、捕まらなかった例外はそのスレッドだけを終わらせる (表示して終わる)
			thread_ = new System.Threading.Thread(() => {
				try {
					run();
				} catch (System.Exception e) {
					System.Console.Error.WriteLine("Exception in thread: " + e);
				}
			});
			// プレイヤーの終了をこのスレッドが止めないように
			thread_.IsBackground = true;
		}

		public void Start() {
			thread_.Start();
		}

		public static void Sleep(long millis) {
			if (JSystem.AdvanceVirtualClock(millis)) {
				System.Threading.Thread.Sleep(0);
				return;
			}
			System.Threading.Thread.Sleep((int)millis);
		}

		public static void Yield() {
			System.Threading.Thread.Yield();
		}
	}
}
