/*
 * Holds one route's static settings plus its progress in a save. Load fills the settings. NewGame
 * then resets progress, opens routes flagged FLAG_INIT_FIND and builds a halved copy of the
 * customer rates, so it must run after Load. During play, UpdateFareRange recomputes the fare
 * bounds from the map's platform, facilities and train set, and the month counters drive
 * GetAttributeValue. Serialize and Deserialize move state_, new_, trainSetCount_ and both month
 * counters, in that order.
 */
using data;
using ext.util;
using game;
using java.io;
using kairo.unity.graph;
using kairo.unity.util;
using main;
using System;

namespace data
{
	public class RouteData : BaseData
	{
		public const int FLAG_INIT_FIND = 1;

		public const int FLAG_METRO = 2;

		public const int STATE_UNFINDED = 0;

		public const int STATE_FINDED = 1;

		public const int ADD_ATTRIBUTE_YEARS = 5;

		public const int ADD_ATTRIBUTE_MONTH = 60;

		public string name_;

		/// <summary>
		/// Marked obsolete as an error, so any use fails to compile; Load skips its column so later
		/// columns stay aligned.
		/// </summary>
		[Obsolete("未使用", true)]
		public int appearanceOrder_;

		public long cost_;

		public int population_;

		public int perfectBuildNum_;

		public int perfectQualityAve_;

		public int rank_;

		public int intervalFrame_;

		public int initialFare_;

		public int fareMax_;

		public int firstTrainHour_;

		public int lastTrainHour_;

		private int[][] customerRates_;

		public int[] attributes_;

		public int[] foundRoutePoints_;

		public int state_;

		public int trainSetCount_;

		private int periodMonth_;

		private int totalPeriodMonth_;

		private int[][] customerRatesHalf_;

		private int[] fareRange_;

		public RouteData()
		{
			this.fareRange_ = new int[2];
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			sa.skip();
			this.cost_ = sa.GetLong();
			this.population_ = sa.GetInt();
			this.perfectBuildNum_ = sa.GetInt();
			this.perfectQualityAve_ = sa.GetInt();
			this.rank_ = sa.GetInt();
			this.intervalFrame_ = sa.GetInt();
			this.initialFare_ = sa.GetInt();
			this.fareMax_ = sa.GetInt();
			this.firstTrainHour_ = sa.GetInt();
			this.lastTrainHour_ = sa.GetInt();
			this.customerRates_ = sa.GetIntDoubleArray();
			this.attributes_ = sa.GetIntArray();
			this.foundRoutePoints_ = sa.GetIntArray();
			this.flag_ = sa.GetInt();
			this.share_ = sa.GetBool();
		}

		public override void NewGame()
		{
			this.state_ = 0;
			this.new_ = false;
			this.trainSetCount_ = 0;
			this.periodMonth_ = 0;
			this.totalPeriodMonth_ = 0;
			if (this.Check(1))
			{
				this.ChangeState(1);
			}
			// In each of the first three rows, the first two rates are halved with integer
			// division, so 7 becomes 3. This needs customerRates_ to have at least three rows of
			// two.
			this.customerRatesHalf_ = Lib.CreateIntDoubleArray(3, 2, 0);
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					this.customerRatesHalf_[i][j] = this.customerRates_[i][j] / 2;
				}
			}
		}

		/// <summary>
		/// Same shape as MapData.ChangeState, but the state lives in state_ and the count goes to
		/// save slot 38. state_ still takes the given value when the 0-to-1 branch is skipped.
		/// </summary>
		public void ChangeState(int state)
		{
			if (this.state_ == 0 && state == 1)
			{
				this.new_ = true;
				if (!this.Check(1))
				{
					BaseData.apdat_.save_.ints[38]++;
				}
			}
			this.state_ = state;
		}

		public int GetFareMin()
		{
			return this.fareRange_[0];
		}

		public int GetFareMax()
		{
			return this.fareRange_[1];
		}

		/// <summary>
		/// Worked example: initialFare_ 150, platform total 30, fares of facilities passing the
		/// model flag check 20, and fare points 2 (worth 200). The raw max is 150+100+30+20+200 =
		/// 500, which is rounded down to a multiple of ten (473 would become 470) and clamped
		/// between 250 and fareMax_. With a previous max of 300, this returns [platformNo_, 200].
		/// With no platform, the max becomes initial + 100 and null is returned.
		/// </summary>
		public int[] UpdateFareRange(Map map)
		{
			// Keeps the old upper bound so the rise can be reported afterwards. It starts at 0, so
			// the first call with a platform reports the whole new max.
			int fareMax = this.fareRange_[1];
			this.fareRange_[0] = this.initialFare_;
			Platform platformByRoute = map.GetPlatformByRoute(this.id_);
			if (platformByRoute == null)
			{
				this.fareRange_[1] = this.initialFare_ + 100;
				return null;
			}
			int platformFare = platformByRoute.TotalFare();
			int facilityFare = 0;
			foreach (Building current in map.facilities_)
			{
				if (current.model_.Check(67108864))
				{
					facilityFare += current.GetFare();
				}
			}
			int farePoint = 0;
			TrainSet trainSet = TrainManager.GetInstance().SearchTrainSet(platformByRoute.platformNo_);
			if (trainSet != null)
			{
				farePoint = trainSet.TotalFarePoint();
			}
			this.fareRange_[1] = this.fareRange_[0] + 100 + platformFare + facilityFare + RouteData.GetFare(farePoint);
			this.fareRange_[1] = AppData.Clamp(this.fareRange_[1] / 10 * 10, this.fareRange_[0] + 100, this.fareMax_);
			int fareRise = this.fareRange_[1] - fareMax;
			if (fareRise > 0)
			{
				return new int[]
				{
					platformByRoute.platformNo_,
					fareRise
				};
			}
			return null;
		}

		public static int GetFare(int farePoint)
		{
			return farePoint * 100;
		}

		/// <summary>
		/// Both counters advance together, but ResetPeriodMonth clears only periodMonth_, so
		/// totalPeriodMonth_ keeps growing.
		/// </summary>
		public void AddPeriodMonth(int month)
		{
			this.periodMonth_ += month;
			this.totalPeriodMonth_ += month;
		}

		public void ResetPeriodMonth()
		{
			this.periodMonth_ = 0;
		}

		public int GetPeriodMonth()
		{
			return this.periodMonth_;
		}

		public int GetTotalPeriodMonth()
		{
			return this.totalPeriodMonth_;
		}

		/// <summary>
		/// Attribute numbers are 1-based: 0 or less yields 0, and 1 reads attributes_[0]. The 60
		/// equals ADD_ATTRIBUTE_MONTH, which is ADD_ATTRIBUTE_YEARS times twelve, and
		/// totalPeriodMonth_ is the position passed.
		/// </summary>
		public int GetAttributeValue(int attribute)
		{
			if (attribute <= 0)
			{
				return 0;
			}
			return Graph.Easing(0, this.attributes_[attribute - 1], 60, this.totalPeriodMonth_, 0);
		}

		/// <summary>
		/// Returns the stored arrays themselves, not copies, so a caller that writes into them
		/// changes this route's rates.
		/// </summary>
		public int[][] GetCustomerRates(int groundUnderAffinity)
		{
			if (groundUnderAffinity == 0)
			{
				return this.customerRates_;
			}
			return this.customerRatesHalf_;
		}

		public override void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, this.state_);
			StreamUtil.WriteBoolean(stream, this.new_);
			StreamUtil.WriteInt(stream, this.trainSetCount_);
			StreamUtil.WriteInt(stream, this.periodMonth_);
			StreamUtil.WriteInt(stream, this.totalPeriodMonth_);
		}

		public override void Deserialize(InputStream stream)
		{
			this.state_ = StreamUtil.ReadInt(stream);
			this.new_ = StreamUtil.ReadBoolean(stream);
			this.trainSetCount_ = StreamUtil.ReadInt(stream);
			this.periodMonth_ = StreamUtil.ReadInt(stream);
			this.totalPeriodMonth_ = StreamUtil.ReadInt(stream);
		}
	}
}
