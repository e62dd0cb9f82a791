// 代役 (stand-in): Java 互換層の java.lang.Runtime。コードは別名 (SubForm.5.cs) として名前を引くだけ。
namespace java.lang {
	public class Runtime {
	}
}
