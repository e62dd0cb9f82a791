/*
 * Loads a population event: id, level, a population array, flag_ bits tested against
 * FLAG_BACKGROUND_LEVEL_UP (1) and FLAG_ENTRANCE_LEVEL_UP (2), then share_.
 */
using data;
using ext.util;

namespace data
{
	public class PopEventData : BaseData
	{
		public const int FLAG_BACKGROUND_LEVEL_UP = 1;

		public const int FLAG_ENTRANCE_LEVEL_UP = 2;

		public int level_;

		public int[] population_;

		public PopEventData()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.level_ = sa.GetInt();
			this.population_ = sa.GetIntArray();
			this.flag_ = sa.GetInt();
			this.share_ = sa.GetBool();
		}
	}
}
