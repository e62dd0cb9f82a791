// 代役 (stand-in): Java 互換層の java.lang.Thread。JRunnable (または処理) を本物のスレッドで走らせる。
namespace java.lang {
	public class JThread {
		private System.Threading.Thread thread_;
		// 動いている (Sleep していない) スレッドの数。仮想時計のとき、プレイヤーはこれが 0 になるのを待ってから次のフレームへ進む
		private static int running_;

		public JThread(JRunnable target) : this(target.Run) {
		}

		public JThread(System.Action run) {
			// Java と同じく、捕まらなかった例外はそのスレッドだけを終わらせる (表示して終わる)
			thread_ = new System.Threading.Thread(() => {
				try {
					run();
				} catch (System.Exception e) {
					System.Console.Error.WriteLine("Exception in thread: " + e);
				} finally {
					System.Threading.Interlocked.Decrement(ref running_);
				}
			});
			// プレイヤーの終了をこのスレッドが止めないように
			thread_.IsBackground = true;
		}

		public void Start() {
			System.Threading.Interlocked.Increment(ref running_);
			thread_.Start();
		}

		public static void Sleep(long millis) {
			if (!JSystem.IsVirtualClock()) {
				System.Threading.Thread.Sleep((int)millis);
			} else if (System.Environment.CurrentManagedThreadId == JSystem.playerThreadId_) {
				JSystem.AdvanceVirtualClock(millis);
			} else {
				long wake = JSystem.CurrentTimeMillis() + (millis < 1 ? 1 : millis);
				System.Threading.Interlocked.Decrement(ref running_);
				while (JSystem.CurrentTimeMillis() < wake) {
					System.Threading.Thread.Sleep(1);
				}
				System.Threading.Interlocked.Increment(ref running_);
			}
		}

		// プレイヤー用 (仮想時計): ほかのスレッドが Sleep に入るか終わるまで待つ (長くて 10 秒)
		public static void WaitOthers() {
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			while (System.Threading.Volatile.Read(ref running_) > 0 && watch.ElapsedMilliseconds < 10000) {
				System.Threading.Thread.Sleep(0);
			}
		}

		public static void Yield() {
			System.Threading.Thread.Yield();
		}
	}
}
