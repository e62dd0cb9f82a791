// 代役 (stand-in): Java 互換層の java.lang.Integer (定数だけを使う)。
namespace java.lang {
	public static class Integer {
		public const int MAX_VALUE = int.MaxValue;
	}
}
