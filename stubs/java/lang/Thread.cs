// 代役 (stand-in): Java 互換層の java.lang.Thread の名前。コードは別名 (SubForm.ButtonsAndText.cs) として引くだけで、
// スレッドとして使うのは JThread。
namespace java.lang {
	public class Thread {
	}
}
