// 代役 (stand-in): kairo フレームワークの SebDefaultSpriteColumn。スプライト (int[]) の列の意味 (Seb.cs の先頭を参照)。
namespace kairo.unity.ui
{
	public enum SebDefaultSpriteColumn
	{
		COLUMN_ID = 0,
		COLUMN_IMAGE = 1,
		COLUMN_SPR_X = 2,
		COLUMN_SPR_Y = 3,
		COLUMN_SPR_WIDTH = 4,
		COLUMN_SPR_HEIGHT = 5,
		COLUMN_OFFSET_X = 6,
		COLUMN_OFFSET_Y = 7,
		COLUMN_FLIP = 8,
	}
}
