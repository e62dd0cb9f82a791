/*
 * Loads a group record in this column order: id, a type that is TYPE_ENTRANCE or TYPE_BACKGROUND,
 * an anchor value, then the ids in maps_.
 */
using ext.util;

namespace data
{
	public class MapGroup : BaseData
	{
		public const int TYPE_ENTRANCE = 0;

		public const int TYPE_BACKGROUND = 1;

		public const int FRONT = 0;

		public const int BACK = 1;

		public int type_;

		public int anchor_;

		public int[] maps_;

		public MapGroup()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.type_ = sa.GetInt();
			this.anchor_ = sa.GetInt();
			this.maps_ = sa.GetIntArray();
		}
	}
}
