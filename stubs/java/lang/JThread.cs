// 代役 (stand-in): Java 互換層の java.lang.Thread。JRunnable (または処理) を本物のスレッドで走らせる。
namespace java.lang {
	public class JThread {
		private System.Threading.Thread thread_;
		// 動いている (Sleep していない) スレッドの数。仮想時計のとき、プレイヤーはこれが 0 になるのを待ってから次のフレームへ進む
		private static int running_;
		// 仮想時計で眠っているスレッド {起きる時刻, 起こされたら 1}
		private static readonly System.Collections.Generic.List<long[]> sleepers_ = new System.Collections.Generic.List<long[]>();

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
					lock (sleepers_) {
						running_--;
					}
				}
			});
			// プレイヤーの終了をこのスレッドが止めないように
			thread_.IsBackground = true;
		}

		public void Start() {
			lock (sleepers_) {
				running_++;
			}
			thread_.Start();
		}

		public static void Sleep(long millis) {
			if (!JSystem.IsVirtualClock()) {
				System.Threading.Thread.Sleep((int)millis);
			} else if (System.Environment.CurrentManagedThreadId == JSystem.playerThreadId_) {
				JSystem.AdvanceVirtualClock(millis);
			} else {
				// 起こすのはプレイヤーのスレッド (WaitOthers) で、時刻が来たフレームの終わりに起こす
				long[] sleeper = { JSystem.CurrentTimeMillis() + (millis < 1 ? 1 : millis), 0 };
				lock (sleepers_) {
					sleepers_.Add(sleeper);
					running_--;
					while (sleeper[1] == 0) {
						System.Threading.Monitor.Wait(sleepers_);
					}
				}
			}
		}

		// プレイヤー用 (仮想時計): 時刻の来たスレッドを起こし、ほかのスレッドが Sleep に入るか終わるまで待つ (長くて 10 秒)
		public static void WaitOthers() {
			lock (sleepers_) {
				long now = JSystem.CurrentTimeMillis();
				foreach (long[] sleeper in sleepers_.FindAll(e => e[0] <= now)) {
					sleeper[1] = 1;
					running_++;
					sleepers_.Remove(sleeper);
				}
				System.Threading.Monitor.PulseAll(sleepers_);
			}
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
