// 代役 (stand-in): kairo フレームワークの OnFinishMethod。入力パネルを閉じた時に、入力された文字列 (閉じただけなら null) で呼ばれる。
namespace kairo.unity.ui
{
	public delegate void OnFinishMethod(string text);
}
