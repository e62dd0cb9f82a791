/*
 * Holds one ranking tier's name, point base and prizes, read by Load in column order.
 */
using data;
using ext.util;
using main;

namespace data
{
	public class RankingData : BaseData
	{
		public const int BONUS_TYPE_MONEY = 0;

		public const int BONUS_TYPE_ITEM = 1;

		public const int BONUS_TYPE_COIN = 2;

		public const int BONUS_TYPE_POINT = 3;

		public string name_;

		private int rankPoint_;

		public int prize_;

		public int[] items_;

		public int coin_;

		public int point_;

		public RankingData()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.rankPoint_ = sa.GetInt();
			this.prize_ = sa.GetInt();
			this.items_ = sa.GetIntArray();
			this.coin_ = sa.GetInt();
			this.point_ = sa.GetInt();
			this.share_ = sa.GetBool();
		}

		/// <summary>
		/// Scales the base by a percentage, multiplying before dividing so integer division loses
		/// less. For example, rankPoint_ 250 at rate 80 gives 250*80/100 = 200.
		/// </summary>
		public int GetRankPoint(int rate)
		{
			return this.rankPoint_ * rate / 100;
		}
	}
}
