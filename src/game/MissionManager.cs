/*
 * Tracks one daily mission at a time through a single shared instance. StartMission picks the
 * first mission for today's real day that is not in state 2 and copies its target and reward;
 * AddValue accumulates progress and, at the target, grants the reward and marks the mission state
 * 2. Update ends a mission whose day has passed: a completed one is reset, while an active or
 * suspended one fails and fires event 110. Progress, state and the mission id are saved and
 * loaded.
 */
using ext.util;
using kairo.unity.ui;
using kairo.unity.math;
using java.util;
using java.io;
using kairo.unity.util;
using main;
using kairo.common.cfg;
namespace game
{
	public class MissionManager
	{
		private const int STATE_IDLE = 0;

		private const int STATE_CHALLENGING = 1;

		private const int STATE_SUSPENDED = 2;

		private const int STATE_COMPLETED = 3;

		private static MissionManager instance_;

		private static AppData apdat_;

		private int value_;

		private int targetValue_;

		private int reward_;

		private int state_;

		private data.MissionData mission_;

		public static bool targetValueToOne_;

		private MissionManager()
		{
			state_ = STATE_IDLE;
			reward_ = 0;
		}

		static MissionManager()
		{
			instance_ = new MissionManager();
			apdat_ = AppData.GetInstance();
		}

		public static MissionManager GetInstance()
		{
			return instance_;
		}

		public data.MissionData GetTodayMission()
		{
			int day = apdat_.GetRealDay();
			foreach (data.MissionData md in apdat_.missionData_)
			{
				if (md.day_ != day)
				{
					continue;
				}
				if (md.state_ == 2)
				{
					continue;
				}
				return md;
			}
			return null;
		}

		public void StartMission()
		{
			data.MissionData today = GetTodayMission();
			if (today == null)
			{
				return;
			}
			// Progress restarts at zero; state_ 1 marks the mission as in progress in the shared
			// list.
			value_ = 0;
			targetValue_ = today.GetValue();
			reward_ = today.GetReward();
			state_ = STATE_CHALLENGING;
			mission_ = today;
			mission_.state_ = 1;
			if (Config.DEBUG && targetValueToOne_)
			{
				targetValue_ = 1;
			}
		}

		public bool IsChallenging()
		{
			return state_ == STATE_CHALLENGING;
		}

		public bool IsSuspended()
		{
			return state_ == STATE_SUSPENDED;
		}

		public bool IsCompleted()
		{
			return state_ == STATE_COMPLETED;
		}

		public bool IsTarget(data.ChipModel model)
		{
			if (!IsChallenging())
			{
				return false;
			}
			if (mission_.type_ != 1)
			{
				return false;
			}
			if (mission_.target_ != model.id_)
			{
				return false;
			}
			return true;
		}

		public bool IsTarget(data.Character chara)
		{
			if (!IsChallenging())
			{
				return false;
			}
			if (mission_.type_ != 0)
			{
				return false;
			}
			if (mission_.target_ == -1)
			{
				return true;
			}
			// Character targets encode generation*2 + gender: generation 1 with gender 1 matches
			// target 3, and target -1 matches any character.
			return (chara.generation_ * 2 + chara.gender_ == mission_.target_);
		}

		public int GetValue()
		{
			return value_;
		}

		public int GetReward()
		{
			// A zero reward_ means no mission is running, so the next mission's reward is shown
			// instead.
			if (reward_ != 0)
			{
				return reward_;
			}
			data.MissionData today = GetTodayMission();
			if (today == null)
			{
				return 0;
			}
			return today.GetReward();
		}

		public void AddValue(int value)
		{
			if (!IsChallenging())
			{
				return;
			}
			value_ += value;
			// Progress is clamped to the target; example: target 10, value 8, adding 5 gives 10
			// and completes the mission.
			if (value_ >= targetValue_)
			{
				value_ = targetValue_;
				CompleteMission();
			}
		}

		private void CompleteMission()
		{
			apdat_.ExecEvent(1, null, string.Empty, -1);
			// Reward types 0, 1 and 2 map to get-event kinds 2, 0 and 1; any other type grants
			// nothing.
			if (mission_.rewardType_ == 0)
			{
				apdat_.Push(form.SubForm.MakeGetEvent(2, -1, reward_, false));
			}
			else if (mission_.rewardType_ == 1)
			{
				apdat_.Push(form.SubForm.MakeGetEvent(0, -1, reward_, false));
			}
			else if (mission_.rewardType_ == 2)
			{
				apdat_.Push(form.SubForm.MakeGetEvent(1, -1, reward_, false));
			}
			mission_.state_ = 2;
			// Becomes COMPLETED only when no unfinished mission remains today; otherwise it
			// returns to idle so StartMission can pick the next one.
			if (GetTodayMission() == null)
			{
				state_ = STATE_COMPLETED;
			}
			else
			{
				state_ = STATE_IDLE;
				reward_ = 0;
			}
			value_ = 0;
		}

		private void FailMission()
		{
			ResetMission();
		}

		private void ResetMission()
		{
			state_ = STATE_IDLE;
			value_ = 0;
			reward_ = 0;
			// Every mission of the same day, completed ones included, returns to state 0, so the
			// whole day starts over from its first mission.
			if (mission_ != null)
			{
				mission_.state_ = 0;
				foreach (data.MissionData md in apdat_.missionData_)
				{
					if (md == mission_)
					{
						continue;
					}
					if (md.day_ == mission_.day_)
					{
						md.state_ = 0;
					}
				}
				mission_ = null;
			}
		}

		public void SuspendMission()
		{
			state_ = STATE_SUSPENDED;
		}

		public void ResumeMission()
		{
			state_ = STATE_CHALLENGING;
		}

		public int GetProgressRate()
		{
			// Integer percent clamped to 0..100; example: 3 of 8 gives 37.
			int rate = (value_ * 100) / targetValue_;
			return AppData.Clamp(rate, 0, 100);
		}

		public int GetTodayRemainingMissionNum()
		{
			int remaining = 0;
			int day = apdat_.GetRealDay();
			foreach (data.MissionData md in apdat_.missionData_)
			{
				if (md.day_ != day)
				{
					continue;
				}
				if (md.state_ == 2)
				{
					continue;
				}
				remaining++;
			}
			return remaining;
		}

		public string MakeTodayMissionTermText()
		{
			if (mission_ == null)
			{
				return "---";
			}
			// Types 2 and 3 format only the target number; types 0 and 1 pass a name and the
			// target separated by a tab.
			if (mission_.type_ == 2 || mission_.type_ == 3)
			{
				return AppData.LT(data.MissionData.TERM_TEXTS[mission_.type_], targetValue_);
			}
			string name = string.Empty;
			if (mission_.type_ == 0)
			{
				if (mission_.target_ == -1)
				{
					name = "お客";
				}
				else
				{
					name = data.MissionData.TARGET_CUSTOMER_NAMES[mission_.target_];
				}
			}
			else if (mission_.type_ == 1)
			{
				name = apdat_.chipModels_[mission_.target_].name_;
			}
			return AppData.LT(data.MissionData.TERM_TEXTS[mission_.type_], name + "\t" + targetValue_);
		}

		public void Update()
		{
			// Idle returns early, so a mission_ left over from an earlier completion is not
			// checked.
			if (state_ == STATE_IDLE)
			{
				return;
			}
			if (mission_.day_ != apdat_.GetRealDay())
			{
				if (state_ == STATE_COMPLETED)
				{
					ResetMission();
				}
				else if (state_ == STATE_CHALLENGING || state_ == STATE_SUSPENDED)
				{
					FailMission();
					apdat_.ExecEvent(110, null, string.Empty, -1);
				}
			}
		}

		public void DrawProgressGauge(kairo.unity.ui.Graphics g, int x, int y)
		{
			apdat_.DrawHorizontalMeter(g, 130, x, y, GetProgressRate());
			g.SetColor(255, 234, 0);
			g.DrawString(GetValue() + "/" + targetValue_, x + 96, y + 1, 2);
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, value_);
			StreamUtil.WriteInt(stream, targetValue_);
			StreamUtil.WriteInt(stream, reward_);
			StreamUtil.WriteInt(stream, state_);
			StreamUtil.WriteInt(stream, (mission_ == null) ? -1 : mission_.id_);
		}

		public void Deserialize(InputStream stream)
		{
			value_ = StreamUtil.ReadInt(stream);
			targetValue_ = StreamUtil.ReadInt(stream);
			reward_ = StreamUtil.ReadInt(stream);
			state_ = StreamUtil.ReadInt(stream);
			int missionId = StreamUtil.ReadInt(stream);
			// The stored id indexes missionData_ directly, so ids must match list positions.
			mission_ = (missionId == -1) ? null : apdat_.missionData_[missionId];
		}
	}
}
