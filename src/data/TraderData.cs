/*
 * Holds one trader's static data, read by Load in column order: name, rank, type, character, a
 * parameter array, town level, chip quality, explanation, then share_.
 */
using data;
using ext.util;
using main;

namespace data
{
	public class TraderData : BaseData
	{
		public string name_;

		public int rank_;

		public int type_;

		public int chara_;

		public int[] params_;

		public int townLevel_;

		public int chipQuality_;

		public string explain_;

		/// <summary>
		/// Labels indexed by type_, 42 entries. One label appears twice, so look labels up by index
		/// rather than mapping a label back to a type.
		/// </summary>
		public static readonly string[] TYPE_NAMES = new string[]
		{
			"売店企業",
			"飲料ﾒｰｶｰ",
			"お土産屋",
			"ケーキ屋",
			"パン屋",
			"肉屋",
			"八百屋",
			"弁当屋",
			"魚屋",
			"鍵屋",
			"花屋",
			"雑貨屋",
			"惣菜屋",
			"そば屋",
			"ｶﾚｰﾁｪｰﾝ",
			"ｶﾌｪﾁｪｰﾝ",
			"ﾗｰﾒﾝﾁｪｰﾝ",
			"寿司屋",
			"ｱﾊﾟﾚﾙﾒｰｶｰ",
			"靴ﾒｰｶｰ",
			"理容ﾁｪｰﾝ",
			"ｹﾞｰﾑﾒｰｶｰ",
			"ｺﾝﾋﾞﾆﾁｪｰﾝ",
			"旅行会社",
			"宝くじ",
			"宝飾ﾒｰｶｰ",
			"ｲﾍﾞﾝﾄ会社",
			"銀行",
			"ﾌｧｰｽﾄﾌｰﾄﾞ",
			"本屋ﾁｪｰﾝ",
			"ﾚｽﾄﾗﾝﾁｪｰﾝ",
			"大手小売店",
			"塾企業",
			"託児企業",
			"ﾌｨｯﾄﾈｽ企業",
			"ｲﾍﾞﾝﾄ会社",
			"映画配給",
			"温泉旅館",
			"水族館",
			"家電量販店",
			"遊園地企業",
			"ホテル"
		};

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.rank_ = sa.GetInt();
			this.type_ = sa.GetInt();
			this.chara_ = sa.GetInt();
			this.params_ = sa.GetIntArray();
			this.townLevel_ = sa.GetInt();
			this.chipQuality_ = sa.GetInt();
			this.explain_ = sa.GetString();
			this.share_ = sa.GetBool();
		}
	}
}
