namespace game
{
	/// <summary>
	/// 駅マップの配置（新しく駅を始めるときの形）。
	/// どの駅も同じ骨組み：上に人の来る通り、その下にエリア（ホームかフロア）が縦に並ぶ。
	/// 各フロアは同じ広さで、MapData の bottomFloor_..topFloor_ の階を持つ。
	/// </summary>
	public static class MapLayout
	{
		/// フロア数の最大（B2F..5F）
		public const int FLOOR_MAX = 7;

		/// マップの横幅（チップ数）
		public const int WIDTH = 24;
		/// 通り（地上階の最上段）の行数
		public const int STREET_H = 3;
		/// 人の出入りする通りの行
		public const int STREET_ROW = 1;
		/// 1 エリアの行数（ホーム 3 行 + 線路 1 行）
		public const int AREA_H = 4;
		/// 1 フロアのエリア数
		public const int AREA_NUM = 4;
		/// マップの縦幅（チップ数）
		public const int HEIGHT = STREET_H + AREA_H * AREA_NUM;
		/// 追加したエリアの最初の横幅
		public const int AREA_W = 6;
		/// エリアの右端の列
		public const int AREA_RIGHT = WIDTH / 2 + AREA_W / 2 - 1;
		/// ホームの最大数
		public const int PLATFORM_MAX = 8;

		// チップ ID
		/// 空
		public const int CHIP_EMPTY = 0;
		/// 地面（歩ける）
		public const int CHIP_GROUND = 1;
		/// 線路
		public const int CHIP_RAIL = 2;
		/// ホームの床
		public const int CHIP_PLATFORM = 3;

		/// 入口を置く場所 {xi, yi}（入口レベル順）
		public static readonly int[][] ENTRANCE_POS = {
			new int[] { 0, STREET_ROW },
			new int[] { WIDTH - 1, STREET_ROW },
			new int[] { 3, 0 },
			new int[] { WIDTH - 4, 0 },
		};

		/// エリア id の Rect（右下基準：x,y が右下のチップ）
		public static ext.util.Rect GetAreaRect(int areaId)
		{
			return new ext.util.Rect(AREA_RIGHT, STREET_H + AREA_H * (areaId + 1) - 1, AREA_W, AREA_H);
		}
	}
}
