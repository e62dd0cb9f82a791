/*
 * Describes one research item. Load reads its static columns, and state_ and new_ are the only
 * fields that change during play. NewGame resets state_, ChangeState moves it between the STATE_
 * values, and Serialize/Deserialize store state_ and then new_, in that order.
 */
using data;
using ext.util;
using java.io;
using kairo.unity.graph;
using kairo.unity.util;
using main;

namespace data
{
	public class ResearchData : BaseData
	{
		public const int TYPE_CAR = 0;

		public const int TYPE_BUILDING = 1;

		public const int TYPE_TOWN = 2;

		public const int TYPE_END = 3;

		public const int BONUS_VALUE_PROPERTY = 0;

		public const int BONUS_VALUE_POPULER = 1;

		public const int BONUS_VALUE_CHARA = 2;

		public const int BONUS_VALUE_ROUTE_POINT = 3;

		public const int BONUS_VALUE_SPECIALITY = 4;

		public const int BONUS_VALUE_TOWN_EXP = 5;

		public const int BONUS_VALUE_POPULATION = 6;

		public const int BONUS_VALUE_RESERVED = 7;

		public const int FLAG_NO_ENTRY = 1;

		public const int STATE_UNFINDED = 0;

		public const int STATE_FINDED = 1;

		public const int STATE_RUNNING = 2;

		public const int STATE_DONE = 3;

		public string name_;

		public int type_;

		public int dataId_;

		public int num_;

		public string text_;

		public int charaImg_;

		public int chara_;

		public int currency_;

		public int cost_;

		public int periodHour_;

		public int[][] termScript_;

		public string unlockId_;

		public int unlockCost_;

		public int delaydMail_;

		public int bigSuccessMail_;

		public int successMail_;

		public int bigSuccessRatio_;

		public int delayRatio_;

		public int delayPeriodHour_;

		public int[] bonusValues_;

		public byte reinforcesEntrance_;

		public string[] results_;

		public int state_;

		public int number_;

		public static readonly string[] TYPE_NAMES = new string[]
		{
			"車両",
			"施設",
			"周辺"
		};

		public ResearchData()
		{
		}

		/// <summary>
		/// Column order is fixed. termScript_ is a jagged int array, results_ is a string array,
		/// and flag_ and share_ come last.
		/// </summary>
		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.type_ = sa.GetInt();
			this.dataId_ = sa.GetInt();
			this.num_ = sa.GetInt();
			this.text_ = sa.GetString();
			this.charaImg_ = sa.GetInt();
			this.chara_ = sa.GetInt();
			this.currency_ = sa.GetInt();
			this.cost_ = sa.GetInt();
			this.periodHour_ = sa.GetInt();
			this.termScript_ = sa.GetIntDoubleArray();
			this.unlockId_ = sa.GetString();
			this.unlockCost_ = sa.GetInt();
			this.delaydMail_ = sa.GetInt();
			this.bigSuccessMail_ = sa.GetInt();
			this.successMail_ = sa.GetInt();
			this.bigSuccessRatio_ = sa.GetInt();
			this.delayRatio_ = sa.GetInt();
			this.delayPeriodHour_ = sa.GetInt();
			this.bonusValues_ = sa.GetIntArray();
			this.reinforcesEntrance_ = (byte)sa.GetByte();
			this.results_ = sa.GetStringArray();
			this.flag_ = sa.GetInt();
			this.share_ = sa.GetBool();
		}

		public override void NewGame()
		{
			this.state_ = 0;
		}

		/// <summary>
		/// Sets state_ to whatever value is given. new_ turns on only on the step from
		/// STATE_UNFINDED to STATE_FINDED, so later steps such as running or done leave it as it
		/// is.
		/// </summary>
		public void ChangeState(int state)
		{
			if (this.state_ == 0 && state == 1)
			{
				this.new_ = true;
			}
			this.state_ = state;
		}

		/// <summary>
		/// Divides delayPeriodHour_ by 4 with integer division, then raises the result to at least
		/// 1 through ClampMin. For example, 10 hours gives 2, and 3 hours gives 0, which is raised
		/// to 1.
		/// </summary>
		public int GetNumAdditionalCoin()
		{
			return AppData.ClampMin(this.delayPeriodHour_ / 4, 1);
		}

		/// <summary>
		/// Deserialize must read in the same order: the int state, then the bool new_.
		/// </summary>
		public override void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, this.state_);
			StreamUtil.WriteBoolean(stream, this.new_);
		}

		public override void Deserialize(InputStream stream)
		{
			this.state_ = StreamUtil.ReadInt(stream);
			this.new_ = StreamUtil.ReadBoolean(stream);
		}
	}
}
