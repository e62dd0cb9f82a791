// 代役 (stand-in): kairo フレームワークの TouchValueAccessor。タッチコンポーネントの値 (value の上位 16bit が種類) を読み書きする相手 (フォーム)。
namespace kairo.unity.surface
{
	public interface TouchValueAccessor
	{
		int GetTouchValue(int type, int index);
		void SetTouchValue(int type, int value);
	}
}
