/*
 * Describes one seasonal event. Load reads its static columns and flag_, while state_ and execNum_
 * track progress. NewGame clears both and opens events flagged FLAG_INIT_FIND, so it must follow
 * Load. Serialize and Deserialize keep state_ before execNum_.
 */
using ext.util;
using java.io;
using kairo.unity.util;
using main;

namespace data
{
	public class SeasonEventData : BaseData
	{
		public const int TYPE_SEASON_EVENT = 0;

		public const int FLAG_INIT_FIND = 1;

		public const int STATE_UNFINDED = 0;

		public const int STATE_FINDED = 1;

		public string name_;

		public int type_;

		public int month_;

		public int costType_;

		public int costMin_;

		public int costMax_;

		public int targetGeneration_;

		public int targetGender_;

		public int numMin_;

		public int numMax_;

		public int basisAttribute_;

		public int basisAttributeValueMin_;

		public int basisAttributeValueMax_;

		public int specialChara_;

		public string explain_;

		public int state_;

		public int execNum_;

		public SeasonEventData()
		{
		}

		/// <summary>
		/// Column order is fixed; explain_ and flag_ are the last two columns.
		/// </summary>
		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.type_ = sa.GetInt();
			this.month_ = sa.GetInt();
			this.costType_ = sa.GetInt();
			this.costMin_ = sa.GetInt();
			this.costMax_ = sa.GetInt();
			this.targetGeneration_ = sa.GetInt();
			this.targetGender_ = sa.GetInt();
			this.numMin_ = sa.GetInt();
			this.numMax_ = sa.GetInt();
			this.basisAttribute_ = sa.GetInt();
			this.basisAttributeValueMin_ = sa.GetInt();
			this.basisAttributeValueMax_ = sa.GetInt();
			this.specialChara_ = sa.GetInt();
			this.explain_ = sa.GetString();
			this.flag_ = sa.GetInt();
		}

		public override void NewGame()
		{
			this.state_ = 0;
			this.execNum_ = 0;
			if (this.Check(1))
			{
				this.ChangeState(1);
			}
		}

		/// <summary>
		/// new_ is set only on the step from STATE_UNFINDED to STATE_FINDED. state_ takes any given
		/// value, and repeating the call does not set new_ again.
		/// </summary>
		public void ChangeState(int state)
		{
			if (this.state_ == 0 && state == 1)
			{
				this.new_ = true;
			}
			this.state_ = state;
		}

		public override void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, this.state_);
			StreamUtil.WriteInt(stream, this.execNum_);
		}

		public override void Deserialize(InputStream stream)
		{
			this.state_ = StreamUtil.ReadInt(stream);
			this.execNum_ = StreamUtil.ReadInt(stream);
		}
	}
}
