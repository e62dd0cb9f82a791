using java.io;
using data;
using ext.util;
using main;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// 研究員を定義するクラス
	/// </summary>
	public class Researcher
	{
		/// <summary>
		/// キャラクターが居ないことを示す定数
		/// </summary>
		public const int NO_CHARACTER = -1;

		/// <summary>
		/// 研究データが設定されていないことを示す定数
		/// </summary>
		public const int NO_RESEARCH = -1;

		/// <summary>
		/// 資源切れが発生する研究進行割合
		/// </summary>
		private const int DELAY_TIMING = 50;

		//参照用
		private static AppData apdat_;

		/// <summary>
		/// 研究員として所属するキャラクターデータのインデックス
		/// </summary>
		private int characterIndex_;

		/// <summary>
		/// 研究スロットに設定している研究データのインデックス
		/// </summary>
		private int researchIndex_;

		/// <summary>
		/// 完成までの時間
		/// </summary>
		private int remainingTime_;

		/// <summary>
		/// 資源切れとなる割合
		/// </summary>
		private int delayTimingRatio_;

		/// <summary>
		/// 大成功かどうかのフラグ
		/// </summary>
		private bool bigSuccessful_;

		private bool isDelay_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Researcher()
			: this(NO_CHARACTER)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="characterIndex">キャラクターの参照ID</param>
		public Researcher(int characterIndex)
		{
			characterIndex_ = characterIndex;
			researchIndex_ = NO_RESEARCH;
			remainingTime_ = NO_RESEARCH;
			isDelay_ = false;
		}

		/// <summary>
		/// 静的コンストラクタ
		/// </summary>
		static Researcher()
		{
			apdat_ = AppData.GetInstance();
		}

		/// <summary>
		/// 研究開始
		/// </summary>
		/// <param name="researchIndex">研究データの参照ID</param>
		public void StartResearch(int researchIndex)
		{
			if (!apdat_.researchData_.CheckLength(researchIndex)) return;

			researchIndex_ = researchIndex;
			isDelay_ = false;
			ResearchData research = GetResearch();
			ResearchManager manager = ResearchManager.GetInstance();
			int delayDownRate = AppData.ClampMin(
				100 - manager.GetDelayDownRate(), 0);
			int delayRatio = research.delayRatio_ * delayDownRate / 100;
			int researchSpeedRate = manager.GetResearchSpeedRate(research.type_);

			remainingTime_ = research.periodHour_.ConvertHourToTime() * 100
				/ researchSpeedRate;
			delayTimingRatio_ = delayRatio.Choose(DELAY_TIMING, NO_RESEARCH);
			bigSuccessful_ = research.bigSuccessRatio_.Choose(true, false);
		}

		/// <summary>
		/// 研究進行
		/// </summary>
		/// <param name="progressTime">時間</param>
		public void ProgressResearch(int progressTime)
		{
			remainingTime_ -= progressTime;
		}

		/// <summary>
		/// 研究延長
		/// </summary>
		public void DelayResearch()
		{
			remainingTime_ += GetResearch().delayPeriodHour_.ConvertHourToTime();
			delayTimingRatio_ = NO_RESEARCH;
			isDelay_ = true;
		}

		/// <summary>
		/// 研究返金
		/// </summary>
		public void RecoverDelay()
		{
			remainingTime_ -= GetResearch().delayPeriodHour_.ConvertHourToTime();
			if (remainingTime_ < 0) remainingTime_ = 0;
			isDelay_ = false;
		}

		/// <summary>
		/// 研究完了
		/// </summary>
		public void CompleteResearch()
		{
			remainingTime_ = NO_RESEARCH;
			isDelay_ = false;
		}

		/// <summary>
		/// 研究員のキャラクター情報を取得
		/// </summary>
		/// <returns>キャラクター情報</returns>
		public Character GetCharacter()
		{
			return apdat_.characters_[characterIndex_];
		}

		/// <summary>
		/// 研究データを取得
		/// </summary>
		/// <returns>研究データ</returns>
		public ResearchData GetResearch()
		{
			if (researchIndex_ == NO_RESEARCH) return null;
			return apdat_.researchData_[researchIndex_];
		}

		/// <summary>
		/// 残り進行時間を取得
		/// </summary>
		/// <returns>残り時間</returns>
		public int GetRemainingTime()
		{
			return remainingTime_;
		}

		/// <summary>
		/// 中断時間を創出するポイントを取得する
		/// </summary>
		/// <returns>中断が発生する研究進行割合</returns>
		public int GetDelayTimingRatio()
		{
			return delayTimingRatio_;
		}

		/// <summary>
		/// 研究中かどうか
		/// </summary>
		/// <returns>研究中であるかどうか</returns>
		public bool IsRunning()
		{
			return remainingTime_ > 0;
		}

		/// <summary>
		/// 大成功状態かどうか
		/// </summary>
		/// <returns>大成功であるかどうか</returns>
		public bool BigSuccessful()
		{
			return bigSuccessful_;
		}

		/// <summary>
		/// 研究進行割合を取得
		/// </summary>
		/// <returns>研究進行割合</returns>
		public int GetProgressRatio()
		{
			int totalPeriod = GetResearch().periodHour_.ConvertHourToTime() * 100
				/ ResearchManager.GetInstance().GetResearchSpeedRate(GetResearch().type_);
			return 100 - Lib.GetRatio(remainingTime_, totalPeriod);
		}

		/// <summary>
		/// 研究員レベルを取得
		/// </summary>
		/// <returns>研究員レベル</returns>
		public int GetLevel()
		{
			return GetCharacter().level_;
		}

		/// <summary>
		/// 研究員レベル上限を取得
		/// </summary>
		/// <returns>研究員レベル上限</returns>
		public int GetLevelMax()
		{
			return GetSkill().levelMax_;
		}

		/// <summary>
		/// レベルが上限に達しているかどうか
		/// </summary>
		/// <returns>レベルが上限に達しているかどうか</returns>
		public bool IsLevelMax()
		{
			return GetLevel() >= GetLevelMax();
		}

		/// <summary>
		/// スキルを取得
		/// </summary>
		/// <returns>スキル</returns>
		public SkillData GetSkill()
		{
			return GetCharacter().GetSkill();
		}

		/// <summary>
		/// 適用する値を取得
		/// </summary>
		/// <returns>適用する値</returns>
		public int GetSkillValue()
		{
			return GetSkill().GetValue(GetLevel());
		}

		/// <summary>
		/// レベルアップに必要な経験値
		/// </summary>
		/// <returns>レベルアップに必要な経験値</returns>
		public int GetLevelExp()
		{
			return GetLevelExp(GetLevel(), GetSkill().levelUpRate_);
		}

		/// <summary>
		/// レベルアップに必要な経験値
		/// </summary>
		/// <param name="currentLevel">現在のレベル</param>
		/// <param name="rate">必要経験値割合</param>
		/// <returns>レベルアップに必要な経験値</returns>
		public static int GetLevelExp(int currentLevel, int rate)
		{
			int defaultLevelUpExp = currentLevel * 3000;
			return defaultLevelUpExp * rate / 100;
		}

		/// <summary>
		/// 研究員に経験値を付与する
		/// </summary>
		/// <param name="exp">経験値</param>
		/// <returns>レベルが上がったかどうか</returns>
		public bool AddExp(int exp)
		{
			if (GetLevel() >= GetSkill().levelMax_) return false;
			int oldLevel = GetLevel();
			Character character = GetCharacter();
			while (exp > 0)
			{
				character.exp_++;
				exp--;

				if (character.exp_ < GetLevelExp()) continue;
				character.exp_ -= GetLevelExp();
				character.level_++;
				ResearchManager.GetInstance().UpdateSkillValues();
				SkillData skill = GetSkill();
				if (skill.type_ == SkillData.CAR_MODEL_UNLOCKED)
				{
					int type = skill.targets_[0];
					foreach (CarModel model in apdat_.carModels_)
					{
						if (model.type_ == type) model.level_++;
					}
				}
				if (character.level_ >= skill.levelMax_)
				{
					character.level_ = skill.levelMax_;
					character.exp_ = GetLevelExp();
					break;
				}
			}
			return character.level_ > oldLevel;
		}

		/// <summary>
		/// 経験値割合を取得
		/// </summary>
		/// <returns>経験値割合</returns>
		public int GetExpRate()
		{
			return GetExpRate(GetCharacter());
		}

		/// <summary>
		/// 経験値割合を取得
		/// </summary>
		/// <param name="chara">キャラクター</param>
		/// <returns>経験値割合</returns>
		public static int GetExpRate(Character chara)
		{
			return chara.exp_ * 100 / GetLevelExp(chara.level_,
				chara.GetSkill().levelUpRate_);
		}

		/// <summary>
		/// 研究員の給与の取得
		/// </summary>
		/// <returns>研究員の給与</returns>
		public int GetSalary()
		{
			Character data = GetCharacter();
			return data.GetSalary(data.level_, GetLevelMax());
		}

		/// <summary>
		/// 研究員の資源が切れているかどうか
		/// </summary>
		/// <returns>資源切れ状態かどうか</returns>
		public bool IsDelay()
		{
			return isDelay_;
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		/// <param name="stream">出力ストリーム</param>
		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, characterIndex_);
			StreamUtil.WriteInt(stream, researchIndex_);
			StreamUtil.WriteInt(stream, remainingTime_);
			StreamUtil.WriteInt(stream, delayTimingRatio_);
			StreamUtil.WriteBoolean(stream, bigSuccessful_);
			StreamUtil.WriteBoolean(stream, isDelay_);
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		/// <param name="stream">入力ストリーム</param>
		public void Deserialize(InputStream stream)
		{
			characterIndex_ = StreamUtil.ReadInt(stream);
			researchIndex_ = StreamUtil.ReadInt(stream);
			remainingTime_ = StreamUtil.ReadInt(stream);
			delayTimingRatio_ = StreamUtil.ReadInt(stream);
			bigSuccessful_ = StreamUtil.ReadBoolean(stream);
			isDelay_ = StreamUtil.ReadBoolean(stream);
		}
	}
}
