/*
 * Describes one mission. Load reads its day, type and target, plus min/max ranges for the goal and
 * the reward. GetValue and GetReward turn those ranges into concrete numbers through
 * TownLevelEasing. Only state_ changes during play: NewGame resets it, and
 * SerializeShare/DeserializeShare write and read it as one int.
 */
using data;
using ext.util;
using java.io;
using kairo.unity.graph;
using kairo.unity.util;
using main;

namespace data
{
	public class MissionData : BaseData
	{
		public const int TYPE_CUSTOMER_VISIT = 0;

		public const int TYPE_FACILITY_VISIT = 1;

		public const int TYPE_PROFITS = 2;

		public const int TYPE_POINT = 3;

		public const int CUSTOMER_STUDENT_MALE = 0;

		public const int CUSTOMER_STUDENT_FEMALE = 1;

		public const int CUSTOMER_ADULT_MALE = 2;

		public const int CUSTOMER_ADULT_FEMALE = 3;

		public const int CUSTOMER_ELDERLY_MALE = 4;

		public const int CUSTOMER_ELDERLY_FEMALE = 5;

		public const int STATE_UNCHALLENGED = 0;

		public const int STATE_CHALLENGING = 1;

		public const int STATE_COMPLETED = 2;

		public int day_;

		public int type_;

		public int target_;

		private int valueMin_;

		private int valueMax_;

		public int rewardType_;

		private int rewardMin_;

		private int rewardMax_;

		public int state_;

		public static readonly string[] REWARD_TEXTS = new string[]
		{
			"<pic=lamp><0>ﾌﾟﾚｾﾞﾝﾄ",
			"<pic=money><0><pic=man>ﾌﾟﾚｾﾞﾝﾄ",
			"<pic=coin><0>枚ﾌﾟﾚｾﾞﾝﾄ"
		};

		/// <summary>
		/// Has four entries, as many as the TYPE_ constants; &lt;0&gt; and &lt;1&gt; are slots that
		/// the caller fills.
		/// </summary>
		public static readonly string[] TERM_TEXTS = new string[]
		{
			"<0>  が  <1>人駅を利用する",
			"<0>  を  <1>人が利用する",
			"<0><pic=man>  を売上げる",
			"<pic=lamp><0>  を回収する"
		};

		public static readonly string[] TARGET_CUSTOMER_NAMES = new string[]
		{
			"男子学生",
			"女子学生",
			"社会人男性",
			"社会人女性",
			"年配男性",
			"年配女性"
		};

		public MissionData()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.day_ = sa.GetInt();
			this.type_ = sa.GetInt();
			this.target_ = sa.GetInt();
			this.valueMin_ = sa.GetInt();
			this.valueMax_ = sa.GetInt();
			this.rewardType_ = sa.GetInt();
			this.rewardMin_ = sa.GetInt();
			this.rewardMax_ = sa.GetInt();
		}

		public override void NewGame()
		{
			this.state_ = 0;
		}

		public int GetValue()
		{
			return this.TownLevelEasing(this.valueMin_, this.valueMax_);
		}

		public int GetReward()
		{
			return this.TownLevelEasing(this.rewardMin_, this.rewardMax_);
		}

		/// <summary>
		/// Both public getters go through here, so the goal and the reward scale together. In the
		/// argument positions where SkillData.GetValue passes the last level index and the current
		/// level index, this passes 49 and save slot 22 minus one.
		/// </summary>
		private int TownLevelEasing(int min, int max)
		{
			return Graph.Easing(min, max, 49, apdat_.save_.ints[22] - 1, 0);
		}

		public override void SerializeShare(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, this.state_);
		}

		public override void DeserializeShare(InputStream stream)
		{
			this.state_ = StreamUtil.ReadInt(stream);
		}
	}
}
