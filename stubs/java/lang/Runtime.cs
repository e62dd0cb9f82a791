// 代役 (stand-in): Java 互換層の java.lang.Runtime。コードは別名 (SubForm.ButtonsAndText.cs) として名前を引くだけ。
namespace java.lang {
	public class Runtime {
	}
}
