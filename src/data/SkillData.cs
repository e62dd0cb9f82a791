/*
 * Describes a skill. Load reads its type, target list, value range and level cap, and GetValue
 * maps a level into that range. Static tables indexed by type_ from 0 to 13 supply the base rate
 * and the text format. GetEffectText and GetEffectChangeText build labels from type_ and targets_.
 * noneSkill stands for having no skill and is built once in the static constructor.
 */
using data;
using ext.util;
using game;
using kairo.unity.graph;
using main;
using System;

namespace data
{
	public class SkillData : BaseData
	{
		public const int TYPE_NONE = 0;

		public const int TYPE_RESEARCH_SPEED_UP = 1;

		public const int TYPE_WICKET_SPEED_UP = 2;

		public const int TYPE_MOBILE_EQUIPMENT_SPEED_UP = 3;

		public const int TYPE_DELAY_RATE_DOWN = 4;

		public const int TYPE_MOVE_SPEED_UP = 5;

		public const int TYPE_MOVE_AREA_UP = 6;

		public const int TYPE_CHANGE_ROUTE = 7;

		public const int TYPE_SATISFACTION_UP = 8;

		public const int TYPE_COST_DOWN = 9;

		public const int TYPE_CHIP_MODEL_PARAM_UP = 10;

		public const int TYPE_CAR_SPEED_UP = 11;

		public const int TYPE_CAR_CAPACITY_UP = 12;

		public const int TYPE_CAR_LEVEL_UP = 13;

		public const int TYPE_END = 14;
		// ResearchManager / Researcher が使う別名
		public const int RESEARCH_SPEED_RATE = TYPE_RESEARCH_SPEED_UP, WICKET_SPEED_UP = TYPE_WICKET_SPEED_UP,
			MOBILE_EQUIPMENT_SPEED = TYPE_MOBILE_EQUIPMENT_SPEED_UP, DELAY_RATE_DOWN = TYPE_DELAY_RATE_DOWN,
			CUSTOMERS_MOVE_SPEED = TYPE_MOVE_SPEED_UP, CUSTOMERS_MOVE_AREA = TYPE_MOVE_AREA_UP, CHANGE_ROUTE = TYPE_CHANGE_ROUTE,
			SATISFACTION_UP = TYPE_SATISFACTION_UP, COST_DOWN = TYPE_COST_DOWN, CHIP_MODEL_PARAM = TYPE_CHIP_MODEL_PARAM_UP,
			CAR_MODEL_SPEED_UP = TYPE_CAR_SPEED_UP, CAR_MODEL_CAPACITY_UP = TYPE_CAR_CAPACITY_UP,
			CAR_MODEL_UNLOCKED = TYPE_CAR_LEVEL_UP, TYPE_MAX = TYPE_END;

		/// <summary>
		/// Indexed by type_, so it needs one entry for each type from TYPE_NONE to TYPE_END - 1,
		/// fourteen in all.
		/// </summary>
		public static readonly string[] EFFECT_CHANGE_FORMATS;

		/// <summary>
		/// Also indexed by type_. Values are shown as their distance from this base: 100 for most
		/// types, and 0 for types 0, 4, 7, 10 and 13.
		/// </summary>
		public static readonly int[] BASE_RATES;

		public static readonly SkillData noneSkill;

		public string name_;

		public int type_;

		public int[] targets_;

		private int valueMin_;

		private int valueMax_;

		public int levelMax_;

		public int levelUpRate_;

		public string explain_;

		public SkillData()
		{
		}

		static SkillData()
		{
			SkillData.EFFECT_CHANGE_FORMATS = new string[]
			{
				string.Empty,
				"<0>%UP→<1>%UP",
				"<0>%UP→<1>%UP",
				"<0>%UP→<1>%UP",
				"<0>%down→<1>%down",
				"<0>%UP→<1>%UP",
				"<0>%UP→<1>%UP",
				"<0>%UP→<1>%UP",
				"<0>%UP→<1>%UP",
				"<0>%down→<1>%down",
				"<0>%UP→<1>%UP",
				"<0>%UP→<1>%UP",
				"<0>%UP→<1>%UP",
				"<0>→<1>"
			};
			SkillData.BASE_RATES = new int[]
			{
				0,
				100,
				100,
				100,
				0,
				100,
				100,
				0,
				100,
				100,
				0,
				100,
				100,
				0
			};
			// The type of 0 and the empty targets_ work together: GetEffectText returns before it
			// reads targets_ when the type is 0.
			SkillData.noneSkill = new SkillData();
			SkillData.noneSkill.id_ = -1;
			SkillData.noneSkill.name_ = "なし";
			SkillData.noneSkill.type_ = 0;
			SkillData.noneSkill.targets_ = new int[0];
			SkillData.noneSkill.valueMin_ = 0;
			SkillData.noneSkill.valueMax_ = 0;
			SkillData.noneSkill.levelMax_ = 0;
			SkillData.noneSkill.share_ = false;
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.type_ = sa.GetInt();
			this.targets_ = sa.GetIntArray();
			this.valueMin_ = sa.GetInt();
			this.valueMax_ = sa.GetInt();
			this.levelMax_ = sa.GetInt();
			this.levelUpRate_ = sa.GetInt();
			this.explain_ = sa.GetString();
			this.share_ = sa.GetBool();
		}

		/// <summary>
		/// Level is 1-based. Level 1 is passed as index 0, and levelMax_ becomes the last index
		/// (levelMax_ - 1).
		/// </summary>
		public int GetValue(int level)
		{
			return Graph.Easing(this.valueMin_, this.valueMax_, this.levelMax_ - 1, level - 1, 0);
		}

		/// <summary>
		/// What targets_ holds depends on type_. Index [0] is a chip model id for type 3, a cost
		/// type for 9, and a car type for 11 to 13. Types 5 to 8 hold a generation and a gender.
		/// Type 10 holds an attribute index, with -1 meaning every attribute, then a parameter
		/// type.
		/// </summary>
		public static string GetEffectText(SkillData skill)
		{
			int skillType = skill.type_;
			if (skillType == 0)
			{
				return string.Empty;
			}
			switch (skillType)
			{
			case 1:
				return AppData.LT("研究速度");
			case 2:
				return AppData.LT("改札速度");
			case 3:
			{
				int targetModelId = skill.targets_[0];
				return apdat_.chipModels_[targetModelId].name_ + AppData.LT("速度");
			}
			case 4:
				return AppData.LT("研究遅延率");
			case 5:
				return SkillData.GetGenerationAndGenderStr(skill) + " " + AppData.LT("早さ");
			case 6:
				return SkillData.GetGenerationAndGenderStr(skill) + " " + AppData.LT("体力&所持金");
			case 7:
				return SkillData.GetGenerationAndGenderStr(skill) + " " + AppData.LT("ｷｯﾌﾟ購入");
			case 8:
				return SkillData.GetGenerationAndGenderStr(skill) + " " + AppData.LT("満足");
			case 9:
			{
				int costType = skill.targets_[0];
				return Game.COST_NAMES[costType] + " " + AppData.LT("費用");
			}
			case 10:
			{
				int attrIndex = skill.targets_[0];
				int parameterType = skill.targets_[1];
				string str;
				if (attrIndex == -1)
				{
					str = "全ての";
				}
				else
				{
					str = AppData.AttributeStrs[attrIndex];
				}
				return AppData.LT(str) + AppData.LT("施設") + " " + AppData.LT(ChipModel.PARAM_NAMES[parameterType]);
			}
			case 11:
			{
				int targetType = skill.targets_[0];
				return AppData.LT("<0>系車両", CarModel.TYPE_NAMES[targetType]) + AppData.LT("速度");
			}
			case 12:
			{
				int targetType2 = skill.targets_[0];
				return AppData.LT("<0>系車両", CarModel.TYPE_NAMES[targetType2]) + AppData.LT("定員数");
			}
			case 13:
			{
				int targetType3 = skill.targets_[0];
				return AppData.LT("<0>系車両", CarModel.TYPE_NAMES[targetType3]) + AppData.LT("ﾚﾍﾞﾙUP");
			}
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// targets_[0] is a generation and targets_[1] is a gender, with -1 meaning any. Gender is
		/// checked first, so when either side is -1 only the other label is returned; otherwise
		/// both labels are joined with a slash.
		/// </summary>
		private static string GetGenerationAndGenderStr(SkillData skill)
		{
			int generation = skill.targets_[0];
			int gender = skill.targets_[1];
			if (gender == -1)
			{
				return Character.GENERATION_STRS[generation];
			}
			if (generation == -1)
			{
				return Character.GENDER_STRS[gender];
			}
			return AppData.LT(Character.GENERATION_STRS[generation]) + "/" + AppData.LT(Character.GENDER_STRS[gender]);
		}

		/// <summary>
		/// Each value is shown as its distance from the type's base rate. A type 1 skill going from
		/// 110 to 125 shows 10 and 25, and a type 9 value of 90 shows 10 in the down format. Both
		/// numbers go in as one tab-joined string for the &lt;0&gt; and &lt;1&gt; slots.
		/// </summary>
		public static string GetEffectChangeText(SkillData skill, int oldValue, int newValue)
		{
			int skillType = skill.type_;
			int baseRate = SkillData.BASE_RATES[skillType];
			if (skillType == 10)
			{
				int[] targets = skill.targets_;
				// For chip-model parameter 6 the base becomes 100, so that parameter is shown as a
				// difference from 100, like the percentage types.
				if (targets[1] == 6)
				{
					baseRate = 100;
				}
			}
			oldValue = Math.Abs(oldValue - baseRate);
			newValue = Math.Abs(newValue - baseRate);
			return AppData.LT(SkillData.EFFECT_CHANGE_FORMATS[skillType], oldValue + "\t" + newValue);
		}
	}
}
