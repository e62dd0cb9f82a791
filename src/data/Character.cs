/*
 * Holds one character's fixed table data, read row by row from a string stream, together with its
 * progress in a save: discovery state, level, experience and counters. NewGame resets that
 * progress and applies the initial flags, and ChangeState and FindResearcher then move the
 * character through discovery and recruitability while bumping counters kept in the shared app
 * data. AddExp feeds LevelUp, which stops at level 5 and at every tenth level until UnlockLevel is
 * called. Stats are derived from the level through Graph.Easing and scaled by seasonal bonus
 * percentages. Progress is written by Serialize for the save and by SerializeShare for shared
 * data, and staff characters keep their level and experience only in the shared stream.
 */
using main;
using java.io;
using kairo.unity.util;
using ext.util;

namespace data
{
	/// <summary>
	/// Static fields come from Load. Progress fields are set by NewGame or Deserialize, and each
	/// getter reads apdat_ and flag_, which come from BaseData.
	/// </summary>
	public class Character : BaseData 
	{
		// generations
		public const int GENERATION_STUDENT = 0;
		public const int GENERATION_ADULT = 1;
		public const int GENERATION_ELDERLY = 2;
		public const int GENERATION_SPECIAL = 3;
		public const int GENERATION_END = 4;
		/// <summary>
		/// Indexed by the GENERATION_* values, so its length matches GENERATION_END.
		/// </summary>
		public static readonly string[] GENERATION_STRS =
			new string[] { "学生", "社会人", "年配", "特別なお客" };

		//types 
		public const int TypeSpecial = 0;
		/// <summary>
		/// Compared with type_. TypeStaff decides which stream, save or shared, carries level_ and
		/// exp_.
		/// </summary>
		public const int TypeCustomer = 1;
		public const int TypeStaff = 2;

		// genders
		public const int GENDER_MALE = 0;
		public const int GENDER_FEMALE = 1;
		public const int GENDER_END = 2;
		public static readonly string[] GENDER_STRS = new string[]{ "男", "女" };

		// Levels
		public const int LevelTermSatisfaction = 0;

		//flags : 6bit数
		public const int FLAG_INIT_FIND = 1 << 0;							// 1 最初から募集可能に
		/// <summary>
		/// Each flag is a single bit of flag_ and is tested through Check, so flags can be
		/// combined. For example, a value of 5 means FLAG_INIT_FIND plus FLAG_INIT_RESIDENTS.
		/// </summary>
		public const int FLAG_INIT_RECRUIT = 1 << 1;						// 2 最初から雇える
		public const int FLAG_INIT_RESIDENTS = 1 << 2;						// 4 住人データ管理(帰宅して次の日も住人)
		public const int FLAG_CHARA_EVENT_NO = 1 << 3;						// 8 特定の時期に現れるキャラ専用用フラグ
		public const int FLAG_EVENT_CORNER = 1 << 4;						// 16 商談コーナー発生

		public const int LEVEL_MAX = 99;					// レベルキャップ
	
		public const int APPEAR_NUM_UP_LEVEL_MAX = 50;	// レベルアップによる出現数増加のキャップ
		public  const int APPEAR_NUM_MIN = 2;			// 最低出現数
		public  const int APPEAR_NUM_MAX = 50;			// 最大出現数

		public const int STATE_UNFINDED = 0;					// 未発見
		public const int STATE_FINDED = 1;						// 発見済み
		public const int STATE_EMPLOY = 2;						// 従業員済み
		public const int STATE_DEBUT = 3;						// 従業員としてデビュー済

		public const int SEASON_BONUS_MOVE_SPEED = 0;
		public const int SEASON_BONUS_MOENY = 1;
		public const int SEASON_BONUS_HP = 2;
		public const int SEASON_BONUS_SATISFACTION = 3;
		public const int SEASON_BONUS_FARE = 4;
		public const int SEASON_BONUS_END = 5;

		/// <summary>
		/// Percentages indexed by the SEASON_BONUS_* constants. Each getter multiplies its own rate
		/// by the matching entry when apdat_.IsSeason(season_) is true, so 150 turns a 100% rate
		/// into 150%.
		/// </summary>
		public static readonly int[] SEASON_BONUS_RATES = new int[]
		{
			150, 150, 150, 120, 120
		};

		public const int TALK_FIND = 0;
		public const int TALK_HIRE = 1;
		public const int TALK_LAYOFF = 2; // 解雇
		public const int TALK_RECRUIT = 3; //採用

		/// <summary>
		/// Together with level 5, the levels that are multiples of this value (10, 20 and so on up
		/// to 90) set isLevelLocked_ in LevelUp.
		/// </summary>
		public const int LEVEL_LOCK_STEP = 10;

		// 名前
		public string name_;

		// 世代
		public int generation_;

		// 性別
		public int gender_;

		// 種類
		public int type_;

		// 属性
		public int attribute_;

		// 季節
		public int season_;

		// 天気
		public int weather_;

		// 特殊スキル
		private int skill_;

		// 商談フラグを持つキャラ
		public int researcherCharaId_;

		/// <summary>
		/// Read from the data row, but no method here uses it.
		/// </summary>
		public int charaEvent_;

		// 会話パターン
		public int[] talks_;

		public string text_;

		public int img_;
		public int imgId_;

		// 見た目重視度
		public int expRate_;

		// 満足度最小（最大）
		private int satisfactionMin_;
		private int satisfactionMax_;

		// 初期体力
		private int minHp_;
		private int maxHp_;

		// 見た目最小（最大）
		private long propertyMin_;
		private long propertyMax_;

		// 初期所持金
		private long moneyMin_;
		private long moneyMax_;

		// 基本給
		private int salaryMin_;
		private int salaryMax_;

		// スカウト経費
		public int recruitCost_;

		// 出現時期
		public int[] findTerm_;

		// 行動時間
		public int actionStartTime_;
		public int actionEndTime_;

		// 行動優先度
		public int[][] priorityTime_;

		// 移動時の行動優先度
		public int[] movePriority_;

		//発見確率
		public int[] findRate_;

		//状態
		public int state_;

		//レベルキャップ
		public int levelMax_;

		//レベル
		public int level_;

		//経験値
		public int exp_;

		//満足度 :その場その場の満足感
		public int satisfaction_;

		//商談受け入れ可能かどうか
		private bool recruits_;

		// 新規雇用であるかどうか:新規雇用だと自由設定を強制的に設定するため
		public bool newEmploy_;

		//住人管理か
		public bool isResidents_;

		//見た目ボーナス
		private int extraProperty_;

		//退職者数(年間)
		public int getDownNumYearly_;

		//入社者数(年間)
		public int enterNumYearly_;

		// レベルを上げられない状態
		private bool isLevelLocked_;

		// ボーナス率
		public int moveSpeed_;
		public int satisfactionRate_;
		public int hpRate_;
		public int moneyRate_;
		public int fareRate_;
		
		/// <summary>
		/// Runtime count held between 0 and GetAppearNumMax() by AddCurrentNum and SubCurrentNum.
		/// It is not written by either serializer.
		/// </summary>
		public int currentNum_;

		public Character()
		{
		}

		/// <summary>
		/// Fields are read strictly in column order, so the data table and this sequence must
		/// change together. flag_ and share_ are BaseData fields filled from the same row.
		/// </summary>
		public override void Load(StringArrayStream sa)
		{
			id_ = sa.GetInt ();
			name_ = sa.GetString ();
			generation_ = sa.GetInt ();
			gender_ = sa.GetInt ();
			type_ = sa.GetInt ();
			attribute_ = sa.GetInt();
			season_ = sa.GetInt ();
			weather_ = sa.GetInt ();
			skill_ = sa.GetInt ();
			researcherCharaId_ = sa.GetInt ();

			charaEvent_ = sa.GetInt ();
			talks_ = sa.GetIntArray ();
			text_ = sa.GetString ();

			img_ = sa.GetInt ();
			imgId_ = sa.GetInt ();

			expRate_ = sa.GetInt ();

			satisfactionMin_ = sa.GetInt ();
			satisfactionMax_ = sa.GetInt ();

			minHp_ = sa.GetInt ();
			maxHp_ = sa.GetInt ();

			propertyMin_ = sa.GetLong ();
			propertyMax_ = sa.GetLong ();

			moneyMin_ = sa.GetLong ();
			moneyMax_ = sa.GetLong ();

			salaryMin_ = sa.GetInt ();
			salaryMax_ = sa.GetInt ();

			recruitCost_ = sa.GetInt ();

			findTerm_ = sa.GetIntArray();

			actionStartTime_ = sa.GetInt ();
			actionEndTime_ = sa.GetInt ();

			priorityTime_ = sa.GetIntDoubleArray ();

			movePriority_ = sa.GetIntArray ();

			flag_ = sa.GetInt ();
			findRate_ = sa.GetIntArray();
			share_ = sa.GetBool ();
		}
		    
		// New Game---------------------------------------------
		public override void NewGame ()
		{
			// state_ must be reset before ChangeState below, so that ChangeState sees
			// STATE_UNFINDED and raises new_.
			state_ = STATE_UNFINDED;			
			level_ = 1;
			levelMax_ = 5;
			exp_ = 0;
			satisfaction_ = 0;
			recruits_ = false;
			newEmploy_ = true;
			isResidents_ = false;
			isLevelLocked_ = false;

			// 100 means 100%. Each Get*Rate or stat getter applies these before the seasonal
			// bonus.
			moveSpeed_ = 100;
			satisfactionRate_ = 100;
			hpRate_ = 100;
			moneyRate_ = 100;
			fareRate_ = 100;

			if (Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
			
			if ( Check(FLAG_INIT_RECRUIT) )
			{
				// FindResearcher skips its sysSave_ counter here, because it makes the same flag
				// test and this flag is set.
				FindResearcher();
			}

			if ( Check(FLAG_INIT_RESIDENTS) )
			{
				isResidents_ = true;
			}
		}

		public void ChangeState(int state)
		{
			// A transition to STATE_FINDED marks the character as new only when it comes from
			// undiscovered or debuted. Repeating FINDED, or coming from FINDED or EMPLOY, leaves
			// new_ unchanged.
			if (state_ == STATE_UNFINDED ||	// 変更前が未発見なら
				state_ == STATE_DEBUT) 	// 変更前がデビュー済なら
			{
				if (state == STATE_FINDED) 	// 発見済みなら
				{
					new_ = true;			// new発生
					if (!Check(FLAG_INIT_FIND)) 	// 常設でない
					{
						// Only characters found during play increment this counter. Characters
						// found from the start reach here only through NewGame, with the flag set.
						apdat_.save_.ints[33]++;
					}
				}
			}

			// The state is assigned whatever the previous state was; the branch above only adds
			// side effects.
			state_ = state;
		}
		//-------------------------------------------------------------

		public void FindResearcher()
		{
			recruits_ = true;
			if (!Check(FLAG_INIT_RECRUIT)) 				// フラグで管理
			{
				apdat_.sysSave_.ints[24]++;
			}

			if (researcherCharaId_ != -1)
			{
				// researcherCharaId_ indexes apdat_.characters_ directly, and -1 means there is no
				// linked character.
				Character chara = apdat_.characters_[researcherCharaId_];
				// はじめから発見できるキャラクターに商談受け付けをさせないため
				// new_のみ発生させて発見済み及びstate_=STATE_FINDEDにはしない
				chara.new_ = true;			
			}
		}
		
		public bool IsRecruit()
		{
			return recruits_;
		}

		public bool IsMaxLevel()
		{
			return level_ >= LEVEL_MAX;
		}

		//-------------------------------------------------------------
		
		public SkillData GetSkill()
		{
			// -1 in the data means no skill, and the shared noneSkill object is returned instead
			// of indexing skillData_.
			if ( skill_ == -1 ) 
			{
				return SkillData.noneSkill;
			}
			return apdat_.skillData_[skill_];
		}

		//-------------------------------------------------------------
		
		public int GetSatisfactionToExp()
		{
			// Level 1 maps to position 0 and level 99 to position 98 between the min and max
			// values. Unlike the other stat getters, this one passes -75 rather than 0 as the last
			// argument.
			return kairo.unity.graph.Graph.Easing( satisfactionMin_, satisfactionMax_, LEVEL_MAX-1, level_-1, -75 );
		}
		
		//-------------------------------------------------------------
		
		public int GetLevelExp()
		{
			return GetLevelExp(level_, expRate_);
		}
		
		/// <summary>
		/// Experience needed for the next level. For example, level 10 with expRate 50 gives 3 +
		/// 9*50/100 = 3 + 4 = 7. Integer division truncates, and level 1 always needs 3.
		/// </summary>
		private static int GetLevelExp(int level, int expRate)
		{
			return 3 + (level - 1) * expRate / 100; 
		}

		//-------------------------------------------------------------

		public bool AddExp(int exp) 
		{
			// While locked, experience is kept but capped at one level's worth (0 to
			// GetLevelExp()). UnlockLevel can then spend it on exactly one level-up.
			if (isLevelLocked_)
			{
				exp_ = AppData.Clamp(
					exp_ + exp, 0, GetLevelExp());
				return false;
			}
			
			if (level_ >= LEVEL_MAX)
			{
				return false;
			}

			int level = level_;
			// Experience is added one point at a time, so a large gain can cross several
			// thresholds. LevelUp returns true only when the cap is reached, which ends the loop
			// early. Otherwise the result reports whether any level was gained.
			while (exp > 0)
			{
				exp_++;
				exp--;
				
				if (exp_ >= GetLevelExp() && 
					LevelUp(true, true))
				{
					return true;
				}
			}
			return (level_ > level);
		}

		//-------------------------------------------------------------

		public bool LevelUp(bool exp, bool popup)
		{
			if (isLevelLocked_)
			{
				return false;
			}

			if (exp)
			{
				// Leftover experience carries over. For example, with 9 points and a requirement
				// of 7, 2 points remain, and the result never goes below 0.
				exp_ = AppData.ClampMin(exp_ - GetLevelExp(), 0);
			}
			level_++;

			// Level 99 is never locked, since 99 % 10 is 9. The lock is checked after the
			// increment, so the character stays at the new level.
			if (level_ == 5 || (level_ % LEVEL_LOCK_STEP) == 0)
			{
				isLevelLocked_ = true;
			}

			if (popup)
			{
				apdat_.AddCustomerLevelUpPopup(id_);
			}

			// Reaching the cap fills exp_ to the full requirement, so GetExpRate reports 100.
			if ( level_ >= LEVEL_MAX )
			{			
				level_ = LEVEL_MAX;
				exp_ = GetLevelExp();					
				return true;
			}
			return false;
		}
		
		//-------------------------------------------------------------
		
		public int GetNextLockLevel()
		{
			if (level_ < 5)
			{
				return 5;
			}
			// Returns the next locked level. Level 3 gives 5, level 5 gives 10, level 10 gives 20,
			// and level 95 gives 100, which is clamped to 99.
			int levelCap = ((level_ / LEVEL_LOCK_STEP) + 1) * LEVEL_LOCK_STEP;
			return AppData.ClampMax(levelCap, LEVEL_MAX);
		}
		//-------------------------------------------------------------
		
		public int GetExpRate()
		{
			// Percent progress toward the next level. For example, 3 of 6 gives 50.
			return exp_ * 100 / GetLevelExp();
		}
		//-------------------------------------------------------------
	
		public int GetProperty()
		{
			// The long bounds are cast to int before easing. Any bonus from AddExtraProperty is
			// added after easing and is saved with the progress.
			int property = kairo.unity.graph.Graph.Easing( (int)propertyMin_, (int)propertyMax_, LEVEL_MAX-1, level_-1, 0);
			return property + extraProperty_;
		}

		public void AddExtraProperty(int property)
		{
			extraProperty_ += property;
		}
		
		//-------------------------------------------------------------

		public int GetMoney()
		{
			int money = kairo.unity.graph.Graph.Easing( (int)moneyMin_, (int)moneyMax_, LEVEL_MAX-1, level_-1, 0) ;
			int moneyRate = moneyRate_;
			if (apdat_.IsSeason(season_))
			{
				// The season bonus scales the character's own rate first. For example, a rate of
				// 100 becomes 150, so an eased amount of 200 returns 300.
				moneyRate = moneyRate * SEASON_BONUS_RATES[SEASON_BONUS_MOENY] / 100;
			}

			return money * moneyRate / 100;
		}

		//-------------------------------------------------------------

		public int GetHp()
		{
			int hp = kairo.unity.graph.Graph.Easing(minHp_, maxHp_, LEVEL_MAX - 1, level_- 1, 0) ;
			int hpRate = hpRate_;
			if (apdat_.IsSeason(season_))
			{
				hpRate = hpRate * SEASON_BONUS_RATES[SEASON_BONUS_HP] / 100;
			}			
			return hp * hpRate / 100;
		}

		//-------------------------------------------------------------

		public int GetSalary(int level, int levelMax)
		{
			// Unlike the other stat getters, the caller supplies both the level and the span, so
			// the curve ends at levelMax rather than LEVEL_MAX.
			return kairo.unity.graph.Graph.Easing(salaryMin_, salaryMax_, levelMax - 1, level - 1, 0);
		}

		public int GetSalaryMin()
		{
			return salaryMin_;
		}

		//-------------------------------------------------------------

		public int GetAppearNumMax()
		{
			return GetAppearNumMax(level_, generation_);
		}
		
		/// <summary>
		/// Level 1 gives 2 and level 49 gives 50, and higher levels stay at 50. Special guests
		/// start at 1 and are capped at 49.
		/// </summary>
		public static int GetAppearNumMax(int level, int generation)
		{
			int initial = APPEAR_NUM_MIN;
			int max = APPEAR_NUM_MAX;
			if ( generation == GENERATION_SPECIAL )
			{
				initial = 1;
				max         = 49;
			}
			return AppData.ClampMax( initial + (level-1), max );
		}

		//-------------------------------------------------------------

		public int GetMoveSpeed()
		{
			int moveSpeed = moveSpeed_;
			if (apdat_.IsSeason(season_))
			{
				moveSpeed = moveSpeed * SEASON_BONUS_RATES[SEASON_BONUS_MOVE_SPEED] / 100;
			}			
			return moveSpeed;
		}

		//-------------------------------------------------------------

		public int GetFareRate()
		{
			int fareRate = fareRate_;
			if ( apdat_.IsSeason(season_))
			{	
				fareRate = fareRate * SEASON_BONUS_RATES[SEASON_BONUS_FARE] / 100;
			}			
			return fareRate;
		}

		public int GetSatisfactionRate()
		{
			int satisfactionRate = satisfactionRate_;
			if (apdat_.IsSeason(season_))
			{
				satisfactionRate = satisfactionRate * SEASON_BONUS_RATES[SEASON_BONUS_SATISFACTION] / 100;
			}
			return satisfactionRate;
		}

		//-------------------------------------------------------------

		public bool IsLevelLocked()
		{
			return isLevelLocked_;
		}
		
		/// <summary>
		/// If experience was stored while locked, one level-up happens immediately, with no popup.
		/// Another lock may follow, for example at level 10 when unlocking at level 9.
		/// </summary>
		public void UnlockLevel()
		{
			isLevelLocked_ = false;
			if (exp_ >= GetLevelExp())
			{
				LevelUp(true, false);
			}
		}
		
		public static int GetLevelUnlockCost(int level)
		{
			// Grows with the square of the distance from level 4. Level 5 costs 25 and level 10
			// costs 36 + 24 = 60.
			return (level-4) * (level-4) + 24;
		}
		
		//-------------------------------------------------------------
		
		public void AddCurrentNum()
		{
			// The cap is recomputed from the current level, so the count can rise further after a
			// level-up.
			currentNum_ = AppData.ClampMax(currentNum_+1, GetAppearNumMax());
		}
		
		public void SubCurrentNum()
		{
			currentNum_ = AppData.ClampMin(currentNum_-1, 0);
		}
		
		//-------------------------------------------------------------
	
		public override void Serialize(java.io.OutputStream stream) {
			StreamUtil.WriteInt (stream, state_);
			StreamUtil.WriteBoolean (stream, new_);
			// The boolean tells Deserialize whether level_ and exp_ follow. Staff skip them here
			// because SerializeShare carries them.
			if ( type_ == TypeStaff )
			{			
				StreamUtil.WriteBoolean( stream, false );
			}
			else
			{
				StreamUtil.WriteBoolean( stream, true );
				StreamUtil.WriteInt (stream, level_);
				StreamUtil.WriteInt (stream, exp_);
			}
			
			StreamUtil.WriteInt (stream, levelMax_);			
			StreamUtil.WriteInt (stream, satisfaction_);
			StreamUtil.WriteBoolean (stream, newEmploy_);
			StreamUtil.WriteBoolean (stream, isResidents_);
			StreamUtil.WriteInt (stream, extraProperty_);
			StreamUtil.WriteInt (stream, getDownNumYearly_);
			StreamUtil.WriteInt (stream, enterNumYearly_);
			StreamUtil.WriteBoolean (stream, isLevelLocked_);
		}

		/// <summary>
		/// Reads must stay in the same order as Serialize. When the flag is false, level_ and exp_
		/// keep their current values, which DeserializeShare supplies for staff.
		/// </summary>
		public override void Deserialize(java.io.InputStream stream) {
			state_ = StreamUtil.ReadInt (stream);
			new_ = StreamUtil.ReadBoolean (stream);
			if ( StreamUtil.ReadBoolean(stream) )
			{
				level_ = StreamUtil.ReadInt (stream);
				exp_ = StreamUtil.ReadInt (stream);
			}
			levelMax_ = StreamUtil.ReadInt (stream);
			satisfaction_ = StreamUtil.ReadInt (stream);
			newEmploy_ = StreamUtil.ReadBoolean (stream);
			isResidents_ = StreamUtil.ReadBoolean (stream);
			extraProperty_ = StreamUtil.ReadInt (stream);
			getDownNumYearly_ = StreamUtil.ReadInt (stream);
			enterNumYearly_ = StreamUtil.ReadInt( stream );
			isLevelLocked_ = StreamUtil.ReadBoolean (stream);
		}
		
		public override void SerializeShare(java.io.OutputStream stream)
		{
			// The mirror image of the per-save stream: only staff write level and experience here.
			// recruits_ is always written, so recruitability is stored only in shared data.
			if (type_ == TypeStaff)
			{
				StreamUtil.WriteBoolean (stream, true );
				StreamUtil.WriteInt (stream, level_);
				StreamUtil.WriteInt (stream, exp_);
			}
			else
			{
				StreamUtil.WriteBoolean (stream, false);
			}
			StreamUtil.WriteBoolean (stream, recruits_);
		}
		
		public override void DeserializeShare(java.io.InputStream stream)
		{
			if (StreamUtil.ReadBoolean (stream))
			{
				level_ = StreamUtil.ReadInt (stream);
				exp_   = StreamUtil.ReadInt (stream);
			}
			recruits_  = StreamUtil.ReadBoolean (stream);
		}
	}
}
