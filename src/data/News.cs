/*
 * Loads one news item in column order: id, type, title, text, then the share_ flag.
 */
using data;
using ext.util;

namespace data
{
	public class News : BaseData
	{
		public int type_;

		public string title_;

		public string text_;

		public News()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.type_ = sa.GetInt();
			this.title_ = sa.GetString();
			this.text_ = sa.GetString();
			this.share_ = sa.GetBool();
		}
	}
}
