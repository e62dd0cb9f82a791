// 代役 (stand-in): メーカーの文字モジュール text.TextMan。呼ばれるのはフォントの番号 (ID.M, ID.L) だけ。
// 番号は Graphics.PushFont に渡す文字の大きさ (ゲームの標準は 10/12)。
namespace text {

public static class TextMan {
	public static class ID {
		public const int M = 12;
		public const int L = 16;
	}
}

}
