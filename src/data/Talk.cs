/*
 * Loads a talk line: id, character index, and a string array joined with a tab between parts. For
 * example, [a, b, c] becomes a\tb\tc, and an empty array gives an empty string.
 */
using ext.util;

namespace data
{
	public class Talk : BaseData
	{
		public int charaIndex_;

		public string text_;

		public Talk()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.charaIndex_ = sa.GetInt();
			this.text_ = string.Empty;
			string[] stringArray = sa.GetStringArray();
			for (int i = 0; i < stringArray.Length; i++)
			{
				this.text_ += stringArray[i];
				if (i < stringArray.Length - 1)
				{
					this.text_ += "\t";
				}
			}
		}
	}
}
