/*
 * Holds one map's static settings, read column by column in Load, plus a small slice of per-save
 * progress. Whether the map is open is not kept on the object: ChangeState and IsOpen both use
 * slot 0 of the property that apdat_.GetSysGame returns for id_. Serialize and Deserialize carry
 * only the ranking-bonus flag. NewGame must run after Load, because it reads flag_ to open maps
 * marked FLAG_INIT_FIND.
 */
using data;
using ext.util;
using game;
using java.io;
using kairo.unity.graph;
using kairo.unity.util;
using main;

namespace data
{
	public class MapData : BaseData
	{
		public const int FLAG_SNOW = 1;

		public const int FLAG_INIT_FIND = 2;

		public const int FLOOR_MIN = -2;

		public const int NAME_CHARAS = 10;

		public const int STATE_UNFINDED = 0;

		public const int STATE_FINDED = 1;

		public const int RANKING_BONUS_CARS_NUM = 3;

		public string name_;

		public string stationName_;

		public int mapId_;

		public int[] entrances_;

		public int[] backgrounds_;

		public int imgId_;

		public int bottomFloor_;

		public int topFloor_;

		public int population_;

		public int restartCostBilling_;

		public int restartCostCoin_;

		public int addAreaCostMin_;

		public int addAreaCostMax_;

		public int addAreaCostUpStep_;

		public int addAreaCostSkipCoinCost_;

		public int expandCostMin_;

		public int expandCostMax_;

		public int expandCostUpStep_;

		public int expandCostSkipCoinCost_;

		public int addFloorCost_;

		public int addFloorUpCost_;

		public int pinchScaleMin_;

		public int rankingDifficulty_;

		public int rankingBonusCar_;

		public int carNumMax_;

		public int[] attributes_;

		public int[] mapTexts_;

		public bool rankingBonusGotten_;

		public MapData()
		{
		}

		/// <summary>
		/// Reads fields strictly in column order, so this order must match the data; flag_ is the
		/// last column.
		/// </summary>
		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.stationName_ = sa.GetString();
			this.mapId_ = sa.GetInt();
			this.entrances_ = sa.GetIntArray();
			this.backgrounds_ = sa.GetIntArray();
			this.imgId_ = sa.GetInt();
			this.bottomFloor_ = sa.GetInt();
			this.topFloor_ = sa.GetInt();
			this.population_ = sa.GetInt();
			this.restartCostBilling_ = sa.GetInt();
			this.restartCostCoin_ = sa.GetInt();
			this.addAreaCostMin_ = sa.GetInt();
			this.addAreaCostMax_ = sa.GetInt();
			this.addAreaCostUpStep_ = sa.GetInt();
			this.addAreaCostSkipCoinCost_ = sa.GetInt();
			this.expandCostMin_ = sa.GetInt();
			this.expandCostMax_ = sa.GetInt();
			this.expandCostUpStep_ = sa.GetInt();
			this.expandCostSkipCoinCost_ = sa.GetInt();
			this.addFloorCost_ = sa.GetInt();
			this.addFloorUpCost_ = sa.GetInt();
			this.pinchScaleMin_ = sa.GetInt();
			this.rankingDifficulty_ = sa.GetInt();
			this.rankingBonusCar_ = sa.GetInt();
			this.carNumMax_ = sa.GetInt();
			this.attributes_ = sa.GetIntArray();
			this.mapTexts_ = sa.GetIntArray();
			this.flag_ = sa.GetInt();
		}

		/// <summary>
		/// Clears the ranking bonus for a new save and opens maps flagged FLAG_INIT_FIND, which is
		/// the value 2 passed to Check.
		/// </summary>
		public override void NewGame()
		{
			this.rankingBonusGotten_ = false;
			if (this.Check(2))
			{
				this.ChangeState(1);
			}
		}

		/// <summary>
		/// Only the step from 0 to 1 does anything. It marks the map new, sets the system property
		/// to 1 and, for maps not opened through FLAG_INIT_FIND, adds one to save slot 37. Any
		/// other state, or a repeat call, changes nothing, so the counter rises at most once per
		/// map.
		/// </summary>
		public void ChangeState(int state)
		{
			Property sysGame = apdat_.GetSysGame(this.id_);
			if (sysGame.ints[0] == 0 && state == 1)
			{
				this.new_ = true;
				sysGame.ints[0] = 1;
				if (!this.Check(2))
				{
					BaseData.apdat_.save_.ints[37]++;
				}
			}
		}

		public bool IsOpen()
		{
			return BaseData.apdat_.GetSysGame(this.id_).ints[0] == 1;
		}

		/// <summary>
		/// Writes only rankingBonusGotten_, so Deserialize must read exactly one boolean.
		/// </summary>
		public override void Serialize(OutputStream stream)
		{
			StreamUtil.WriteBoolean(stream, this.rankingBonusGotten_);
		}

		public override void Deserialize(InputStream stream)
		{
			this.rankingBonusGotten_ = StreamUtil.ReadBoolean(stream);
		}
	}
}
