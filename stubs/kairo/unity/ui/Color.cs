// 代役 (stand-in): kairo フレームワークの Color。呼び出し側は型名として別名を付けるだけ (色は Graphics.GetColorOfRGB の int で扱う)。
namespace kairo.unity.ui
{
	public static class Color
	{
	}
}
