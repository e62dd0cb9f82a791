using ext.util;

namespace data
{
	/// <summary>
	/// 施設の相性(隣に建てた施設による効果)データ
	/// </summary>
	public class AffinityData : BaseData
	{
		/// <summary>
		/// 相性を持つ施設(chipModels_ の ID)
		/// </summary>
		public int chipModel1_;
		/// <summary>
		/// 相手の施設(chipModels_ の ID)
		/// </summary>
		public int chipModel2_;
		/// <summary>
		/// 効果のパラメータ(ChipModel.PARAM_*、5 は賃料)
		/// </summary>
		public int effectType_;
		/// <summary>
		/// 効果の値(%)。マイナスは悪い相性
		/// </summary>
		private int value_;

		public AffinityData()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			chipModel1_ = sa.GetInt();
			chipModel2_ = sa.GetInt();
			effectType_ = sa.GetInt();
			value_ = sa.GetInt();
		}

		/// <summary>
		/// 相手の施設 num 件分の効果の値(%)
		/// </summary>
		public static int GetValue(AffinityData data, int num)
		{
			return data.value_ * num;
		}

		/// <summary>
		/// 効果の値の文字列("+10%" など)
		/// </summary>
		public static string GetValueStr(AffinityData data, int num)
		{
			int value = GetValue(data, num);
			return (value >= 0 ? "+" : "") + value + "%";
		}

		/// <summary>
		/// 良い相性なら○、悪い相性なら×
		/// </summary>
		public static string GetMark(AffinityData data)
		{
			return data.value_ >= 0 ? "○" : "×";
		}

		/// <summary>
		/// 相手の施設名(未発見なら????)
		/// </summary>
		public static string GetModelName(AffinityData data)
		{
			ChipModel model = apdat_.chipModels_[data.chipModel2_];
			return model.state_ == ChipModel.STATE_FINDED ? model.name_ : "????";
		}

		/// <summary>
		/// 効果のパラメータ名
		/// </summary>
		public static string GetEffect(AffinityData data)
		{
			return ChipModel.PARAM_NAMES[data.effectType_];
		}
	}
}
