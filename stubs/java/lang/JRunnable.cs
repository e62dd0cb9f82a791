// 代役 (stand-in): Java 互換層の java.lang.Runnable。JThread が別スレッドで Run() を呼ぶ。
namespace java.lang {
	public interface JRunnable {
		void Run();
	}
}
