/*
 * A floor-type expandable area: it keeps all of ExpandableArea's footprint and strip handling and
 * only reports TYPE_FLOOR_AREA and DIR_UP.
 */
using kairo.unity.util;

using java.io;

using ext.util;

using kairo;
using main;

namespace game
{
	/// <summary>
	/// 床Areaクラス
	/// </summary>
	/// <date>2016/06/09</date>
	public class FloorArea : ExpandableArea
	{
		public FloorArea() : base()
		{
		}
		
		public FloorArea(Map map, int id, int floor,
				int xi, int yi, int width, int height)
			: base(map, id, floor, xi, yi, width, height)
		{
		}
		
		public FloorArea(Map map, int id, int floor, Rect rect)
			: base(map, id, floor, rect.x, rect.y, rect.width, rect.height)
		{
		}

		#region オーバーライド

		public override int GetAreaType()
		{
			return TYPE_FLOOR_AREA;
		}

		// 床に添付する方向がない。
		public override int GetDir()
		{
			return GameObject.DIR_UP;
		}
		
		#endregion
	}
}
