/*
 * Loads one map text record in column order: id, character image, name, text and termYears_.
 * TERM_YEAR_UNDEVELOPED names the termYears_ value -1.
 */
using data;
using ext.util;

namespace data
{
	public class MapTextData : BaseData
	{
		public const int TERM_YEAR_UNDEVELOPED = -1;

		public int charaImg_;

		public string name_;

		public string text_;

		public int termYears_;

		public MapTextData()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.charaImg_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.text_ = sa.GetString();
			this.termYears_ = sa.GetInt();
		}
	}
}
