/*
 * Tracks research progress for the game. It keeps the research entries sorted into locked and
 * unlocked lists per research type, fills the researcher slots, advances running research, and
 * turns the skills of the seated researchers into rate values on shared model and character data.
 * UpdateResearchList rebuilds the lists from AppData.researchData_. StartResearch moves an
 * unlocked entry into a researcher. ProgressAllResearches then ticks each researcher and triggers
 * one delay or the completion. Any change to the slots resets every skill-affected value to its
 * baseline and reapplies all seated researchers. Researcher.StartResearch reads this manager's
 * delay-cut and speed rates when it computes a research's duration.
 */
using ext.util;
using data;
using main;
using java.util;
using kairo.unity.util;
using java.io;
using System.Collections.Generic;
using System.Linq;

namespace game
{
	/// <summary>
	/// 研究を管理するクラス
	/// </summary>
	public class ResearchManager
	{
		/// <summary>
		/// 最初に開放済みである研究員のスロット数
		/// </summary>
		public const int INITIAL_RESEARCHER_SLOT = 2;

		/// <summary>
		/// 最大スロット数
		/// </summary>
		public const int MAX_RESEARCHER_SLOT = 10;

		//参照用
		private static readonly AppData apdat_;

		/// <summary>
		/// このクラスのインスタンス
		/// </summary>
		private static ResearchManager instance_;

		/// <summary>
		/// 所属研究員
		/// </summary>
		private Researcher[] researcherSlots_;

		/// <summary>
		/// 未開放の研究リスト
		/// </summary>
		private Vector<ResearchData>[] lockedResearchList_;

		/// <summary>
		/// 開放済みの研究リスト
		/// </summary>
		private Vector<ResearchData>[] unlockedResearchList_;

		/// <summary>
		/// スキル保持値リスト
		/// </summary>
		private int[] skillValues_;

		/// <summary>
		/// 遅延率カット状態
		/// </summary>
		private int delayDownRate_;

		/// <summary>
		/// 研究速度
		/// </summary>
		private int[] researchSpeedRates_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private ResearchManager()
		{
			// Init reaches AssignResearchNumbers, which reads apdat_. The static constructor must
			// therefore set apdat_ before it creates the instance.
			Init();
		}

		/// <summary>
		/// 静的コンストラクタ
		/// </summary>
		static ResearchManager()
		{
			// Keep this order. Creating the instance first would run Init while apdat_ is still
			// null, and AssignResearchNumbers would fail when it reads researchData_.
			apdat_ = AppData.GetInstance();
			instance_ = new ResearchManager();
		}

		/// <summary>
		/// クラスのインスタンスを取得
		/// </summary>
		/// <returns>クラスのインスタンス</returns>
		public static ResearchManager GetInstance()
		{
			return instance_;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			// Research types are used directly as array indexes. Every type value must lie between
			// 0 and TYPE_TOWN, so each type gets its own list.
			lockedResearchList_ = Lib.CreateVectorArray<ResearchData>(
				ResearchData.TYPE_TOWN + 1);
			unlockedResearchList_ = Lib.CreateVectorArray<ResearchData>(
				ResearchData.TYPE_TOWN + 1);
			// All 10 slots start empty. How many slots the player has opened is stored separately,
			// in sysSave OPEN_SLOT_NUM.
			researcherSlots_ = Lib.CreateArray<Researcher>(
				MAX_RESEARCHER_SLOT, (Researcher)null);
			skillValues_ = new int[SkillData.TYPE_MAX];
			delayDownRate_ = 0;
			// A rate of 100 leaves durations unchanged. StartResearch multiplies the period by 100
			// and divides by this rate, so 200 halves the time.
			researchSpeedRates_ = Lib.CreateIntArray(
				ResearchData.TYPE_TOWN + 1, 100);
			// Numbers must exist before any UnlockResearch call, because that method orders the
			// unlocked list by number_.
			AssignResearchNumbers();
		}

		/// <summary>
		/// 解放済み研究リストを更新
		/// </summary>
		/// <param name="checkTerms">解放条件の判定結果を使用するか</param>
		/// <returns>着任する研究員がいるか</returns>
		public int UpdateResearchList(bool checkTerms)
		{
			// 初期化
			for (int i = 0; i < ResearchData.TYPE_TOWN + 1; i++)
			{
				// Both lists are emptied and rebuilt from scratch on every call. Entries already
				// moved by UnlockResearch or StartResearch are re-sorted from their stored state.
				lockedResearchList_[i].RemoveAllElements();
				unlockedResearchList_[i].RemoveAllElements();
			}

			int newEmployCount = 0;
			// Entries are visited in researchData_ order, so each rebuilt list follows that order
			// rather than number_.
			foreach (ResearchData data in apdat_.researchData_)
			{
				// 終了済み
				if (data.Check(ResearchData.FLAG_NO_ENTRY)) continue;

				// 進行中、完了
				if (data.state_ == ResearchData.STATE_RUNNING
					|| data.state_ == ResearchData.STATE_DONE)
					continue;

				// 車両構成及び路線建設研究の開放対象外となる研究
				if (data.type_ == ResearchData.TYPE_BUILDING)
				{
					// A building research is skipped when its chip model is already found and
					// IsInifinity returns true.
					int dataId = data.dataId_;
					ChipModel chip = apdat_.chipModels_[dataId];
					if (chip.state_ == ChipModel.STATE_FINDED &&
					    chip.IsInifinity()) continue;
				}

				// Only unfound research can become unlocked here, and only when checkTerms is true
				// and every term passes. Research that is already found goes straight to the
				// unlocked list without its terms being checked again.
				bool isUnlock = data.state_ == ResearchData.STATE_UNFINDED
					&& checkTerms && CheckTerm(data);
				// The return value counts only the entries unlocked during this call. Entries
				// found earlier are not counted.
				if (isUnlock) newEmployCount++;
				if (data.state_ == ResearchData.STATE_FINDED || isUnlock)
				{
					unlockedResearchList_[data.type_].Add(data);
					// Storing FINDED means the next rebuild treats the entry as unlocked even when
					// checkTerms is false.
					data.ChangeState(ResearchData.STATE_FINDED);
				}
				else
				{
					lockedResearchList_[data.type_].Add(data);
				}
			}
			return newEmployCount;
		}

		/// <summary>
		/// 研究を開放する
		/// </summary>
		/// <param name="research">開放する研究</param>
		public void UnlockResearch(ResearchData research)
		{
			research.ChangeState(ResearchData.STATE_FINDED);
			// The entry leaves the locked list and is inserted into the unlocked list at a
			// position based on number_.
			lockedResearchList_[research.type_].Remove(research);
			Vector<ResearchData> list = unlockedResearchList_[research.type_];
			
			// The insertion keeps the list in ascending number_ order, provided it already is. For
			// example, with numbers 1, 3, 5, inserting 4 goes in at index 2, before 5, and 6 is
			// appended at the end. Because the test is strict, an equal number goes after the
			// existing ones.
			if (list.IsEmpty()) list.Add(research);
			else
			{
				for (int i = 0; i < list.Size(); i++)
				{
					ResearchData current = list.ElementAt(i);
					if (current.number_ > research.number_)
					{
						list.InsertElementAt(research, i);
						return;
					}
				}
				list.Add(research);
			}
		}

		/// <summary>
		/// 配置を終了していない研究に対し、ナンバー順を再割り当て
		/// </summary>
		public void AssignResearchNumbers()
		{
			// Entries are grouped by type, in researchData_ order, with no-entry entries skipped.
			Vector<ResearchData>[] orderedResearchList = 
				Lib.CreateVectorArray<ResearchData>(
				ResearchData.TYPE_TOWN + 1);
			for (int i = 0; i < ResearchData.TYPE_TOWN + 1; i++)
			{
				foreach (ResearchData data in apdat_.researchData_)
				{
					if (data.Check(ResearchData.FLAG_NO_ENTRY)) continue;
					if (data.type_ == i) orderedResearchList[i].Add(data);
				}
			}
			// Assign
			foreach (Vector<ResearchData> list in orderedResearchList)
			{
				// Numbering restarts at 1 for each type. For example, entries with types 0, 1, 0
				// get numbers 1, 1, 2.
				int number = 1;
				foreach (ResearchData data in list)
				{
					data.number_ = number++;
				}
			}
		}

		/// <summary>
		/// 解放条件判定
		/// </summary>
		/// <param name="research">解放判定を行う研究</param>
		/// <returns>解放すべきかどうか</returns>
		private bool CheckTerm(ResearchData research)
		{
			// Terms work as an AND. A null or empty script unlocks the entry unconditionally, and
			// the first failing term ends the check.
			int[][] terms = research.termScript_;
			if (terms == null || terms.Length == 0) return true;
			foreach (int[] term in terms)
			{
				if (!apdat_.CheckTerm(term))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 解放条件のテキスト作成
		/// </summary>
		/// <param name="type">研究のタイプ</param>
		/// <returns>テキストの配列</returns>
		public string[][][] MakeTermTexts(int type)
		{
			// Entry i of the result describes GetLockedResearchList(type).ElementAt(i). The caller
			// can pair them by index as long as the list is not rebuilt in between.
			int size = lockedResearchList_[type].Size();
			string[][][] termTexts = new string[size][][];
			for (int i = 0; i < size; i++)
			{
				ResearchData research = lockedResearchList_[type].ElementAt(i);
				termTexts[i] = MakeTermTexts(research);
			}
			return termTexts;
		}

		/// <summary>
		/// 解放条件のテキスト作成
		/// </summary>
		/// <param name="research">研究データ</param>
		/// <returns>テキストの配列</returns>
		private string[][] MakeTermTexts(ResearchData research)
		{
			int[][] terms = research.termScript_;
			// A null script yields no texts. CheckTerm treats the same case as immediately
			// unlockable.
			if (terms == null) return new string[0][];
			string[][] termTexts = new string[terms.Length][];
			for (int i = 0; i < terms.Length; i++)
			{
				termTexts[i] = MakeTermTexts(terms[i]);
			}
			return termTexts;
		}

		/// <summary>
		/// 解放条件のテキスト作成
		/// </summary>
		/// <param name="scr">条件スクリプト</param>
		/// <returns>テキストの配列</returns>
		private string[] MakeTermTexts(int[] scr)
		{
			// scr[0] selects the condition kind, and the later elements are its arguments. Every
			// case returns two strings: the requirement text with its target filled in, and a
			// "current value" text. The second is empty where no progress value is shown.
			Script.Type scrType = (Script.Type)scr[0];
			switch (scrType)
			{
				case Script.Type.Year:
				    // The current value shown is GetYear() plus one.
				    return new string[] { AppData.LT("<0>年間駅を作る", scr[1]),
				                          MakeCurrentValueText(apdat_.GetYear() + 1) };
				case Script.Type.Month:
				    return new string[] { AppData.LT("<0>月まで駅を作る", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.save_.ints[AppData.MONTH] + 1) };
				case Script.Type.RideNum:
				    return new string[] { AppData.LT("1編成に<0>人が乗車", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.save_.ints[AppData.RIDE_NUM]) };
				case Script.Type.PassengerNum:
				    apdat_.map_.TotalCustomers();
				    return new string[] { AppData.LT("駅を<0>人が同時利用する", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.save_.ints[AppData.MAX_PASSENGER]) };
				case Script.Type.Population:
				    return new string[] { AppData.LT("街の人口が<0>人になる", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.save_.ints[AppData.POPULATION]) };
				case Script.Type.TownLevel:
				    return new string[] { AppData.LT("ﾀｳﾝﾚﾍﾞﾙが<0>になる", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.save_.ints[AppData.TOWN_LEVEL]) };
				case Script.Type.ItemTypeNum:
				    return new string[] { AppData.LT("ｱｲﾃﾑを<0>種類集める", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.CountItemTypeNum()) };
				case Script.Type.ItemNum:
					// ItemNum uses scr[1] as the item index and scr[2] as the required count. The
					// name and the count are tab-joined to fill the <0> and <1> placeholders.
					ItemData item = apdat_.itemData_[scr[1]];
				    return new string[] { AppData.LT("ｱｲﾃﾑ:<0>を<1>個集める",
				                                     item.name_ + "\t" + scr[2]),
				                          MakeCurrentValueText(item.GetStock()) };
				case Script.Type.FoundCharacterNum:
				    return new string[] { AppData.LT("お客を<0>人発見する", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.save_.ints[AppData.FOUND_CHARACTER_NUM]) };
				case Script.Type.RunningTrainNum:
				    return new string[] { AppData.LT("車両を<0>種運行する", scr[1]),
				                          MakeCurrentValueText(
					                          TrainManager.GetInstance().CountRunningCarTypes()) };
				case Script.Type.AddAreaNum:
				    return new string[] { AppData.LT("ﾎｰﾑかﾌﾛｱを<0>回増設", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.map_.GetAddAreaCount()) };
				case Script.Type.BuildNum:
				    return new string[] { AppData.LT("<0>個施設を設置する", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.map_.facilities_.Size()) };
				case Script.Type.FloorAddNum:
				    return new string[] { AppData.LT("<0>F分の階を作る", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.map_.GetFloorAddCount()) };
				case Script.Type.Coin:
				    return new string[] { AppData.LT("ｺｲﾝを<0>枚集める", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.sysSave_.ints[AppData.COIN]) };
				case Script.Type.Point:
				    return new string[] { AppData.LT("<pic=lamp>を<0>Pt集める", scr[1]),
				                          MakeCurrentValueText(apdat_.GetPoint()) };
				case Script.Type.PlatformAddNum:
				    // Both the target and the current value are shown plus one, so they stay
				    // comparable. For example, scr[1] = 2 is shown as 3, and 2 added platforms are
				    // also shown as 3.
				    return new string[] { AppData.LT("ﾎｰﾑを<0>つにする", scr[1] + 1),
				                          MakeCurrentValueText(
					                          apdat_.map_.GetAddPlatformCount() + 1) };
				case Script.Type.FloorAreaAddNum:
				    return new string[] { AppData.LT("ﾌﾛｱを<0>回作る", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.map_.GetAddFloorAreaCount()) };
				case Script.Type.ExpandNum:
				    return new string[] { AppData.LT("ﾎｰﾑかﾌﾛｱを<0>回延長", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.map_.GetExpandCount()) };
				case Script.Type.AddUpperFloor:
				    // These two cases ignore the script arguments and always show the fixed floors
				    // 2 and underground 1.
				    return new string[] { AppData.LT("<0>階を作る", 2), "" };
				case Script.Type.AddUnderGround:
				    return new string[] { AppData.LT("地下<0>階を作る", 1), "" };
				case Script.Type.CustomerMaxLevel:
				    return new string[] { AppData.LT("お客のLvが<0>になる", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.GetCustomerMaxLevel()) };
				case Script.Type.FoundResearcherNum:
				    return new string[] { AppData.LT("研究員を<0>人発見する", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.sysSave_.ints[AppData.FOUND_RESEARCHER]) };
				case Script.Type.FoundBuildingNum:
				    return new string[] { AppData.LT("施設を<0>個発見する", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.sysSave_.ints[AppData.FOUND_EXISTENCE]) };
				case Script.Type.MoveNum:
				    return new string[] { AppData.LT("<0>人が街に移住する", scr[1]),
				                          MakeCurrentValueText(apdat_.CountResidents()) };
				case Script.Type.TotalExitNum:
				    return new string[] { AppData.LT("<0>人が改札から退場", scr[1]),
				                          MakeCurrentValueText(
					                          apdat_.save_.ints[AppData.TOTAL_EXIT_NUM]) };
				case Script.Type.TotalProperty:
				    // The current property is prefixed with the money picture tag before it is
				    // placed into the "current" text.
				    return new string[] { AppData.LT("街の合計財産<0>万達成", scr[1]),
				                          MakeCurrentValueText("<pic=money>"
				                                               + apdat_.TotalProperty()) };
				case Script.Type.RouteSet:
				    return new string[] { AppData.LT("路線 <0>と接続する",
				                                     apdat_.routeData_[scr[1]].name_),
				                          "" };
				case Script.Type.Ranking:
				    // Ranking reads the map index from scr[1] and the target rank from scr[2]. The
				    // current rank comes from GetMapRank for the same map.
				    return new string[] { AppData.LT("<0>で年間<1>位達成 ",
				                                     apdat_.mapList_[scr[1]].name_
					                                     + "\t" + scr[2]),
				                          MakeCurrentValueText(
					                          apdat_.GetMapRank(scr[1])) };
				case Script.Type.Build:
				    // Build uses scr[1] as a chip model index for both the name and the current
				    // buildCount_, and scr[2] as the target count.
				    return new string[] { AppData.LT("<0>を<1>個設置する",
					                                 apdat_.chipModels_[scr[1]].name_
				                                     + "\t" + scr[2]),
				                          MakeCurrentValueText(
					                          apdat_.chipModels_[scr[1]].buildCount_) };
				// An unknown kind still returns two entries, so callers that expect a text pair
				// keep working.
				default: // HAPPEN
					return new string[] { "", "" };
			}
		}

		/// <summary>
		/// 現在値のテキスト作成
		/// </summary>
		/// <param name="value">値</param>
		/// <returns>現在値のテキスト</returns>
		private string MakeCurrentValueText(int value)
		{
			// The int overload only formats the number and shares the "current" template with the
			// string overload.
			return MakeCurrentValueText(value.ToString());
		}

		/// <summary>
		/// 現在値のテキスト作成
		/// </summary>
		/// <param name="value">値</param>
		/// <returns>現在値のテキスト</returns>
		private string MakeCurrentValueText(string value)
		{
			return AppData.LT("現在 <0>", value);
		}

		/// <summary>
		/// 開放済みの研究リストを取得
		/// </summary>
		/// <param name="type">研究のタイプ</param>
		/// <returns>開放済み研究リスト</returns>
		public Vector<ResearchData> GetUnlockedResearchList(int type)
		{
			// This returns the field itself, not a copy. Changes the caller makes alter the
			// manager's list, until the next rebuild replaces its contents.
			return unlockedResearchList_[type];
		}

		/// <summary>
		/// 未開放の研究リストを取得
		/// </summary>
		/// <param name="type">研究のタイプ</param>
		/// <returns>未開放研究リスト</returns>
		public Vector<ResearchData> GetLockedResearchList(int type)
		{
			return lockedResearchList_[type];
		}

		/// <summary>
		/// 研究員追加
		/// </summary>
		/// <param name="index">研究員スロットの位置</param>
		/// <param name="characterIndex">キャラクターデータのID</param>
		public void AddResearcher(int index, int characterIndex)
		{
			// An out-of-range index or an occupied slot makes the call do nothing.
			if (!researcherSlots_.CheckLength(index)) return;
			if (researcherSlots_[index] != null) return;

			Researcher researcher = new Researcher(characterIndex);
			// The character is marked as employed while it sits in a slot. RemoveResearcher sets
			// it back to debut.
			researcher.GetCharacter().state_ = Character.STATE_EMPLOY;
			researcherSlots_[index] = researcher;
			// Skill effects are recomputed from the baseline, so the new researcher's skill takes
			// effect immediately.
			UpdateSkillValues();
		}

		/// <summary>
		/// 研究員交換
		/// </summary>
		/// <param name="index">研究員スロットの位置</param>
		/// <param name="characterIndex">キャラクターデータのID</param>
		public void ChangeResearcher(int index, int characterIndex)
		{
			if (!researcherSlots_.CheckLength(index)) return;

			// Removal must come first. AddResearcher refuses an occupied slot, so adding first
			// would leave the old researcher in place.
			RemoveResearcher(index);
			AddResearcher(index, characterIndex);
		}

		/// <summary>
		/// 研究員解除
		/// </summary>
		/// <param name="index">研究員スロットの位置</param>
		public void RemoveResearcher(int index)
		{
			if (!researcherSlots_.CheckLength(index)) return;

			Researcher researcher = researcherSlots_[index];
			Character addResearcher = researcher.GetCharacter();
			// The released character goes back to the debut state and is flagged as a new employ.
			addResearcher.state_ = Character.STATE_DEBUT;
			addResearcher.newEmploy_ = true;
			researcherSlots_[index] = null;
			UpdateSkillValues();
		}

		/// <summary>
		/// 研究開始
		/// </summary>
		/// <param name="researcherIndex">研究員スロットの位置</param>
		/// <param name="researchDataId">研究データのID</param>
		public void StartResearch(int researcherIndex, int researchDataId)
		{
			if (!researcherSlots_.CheckLength(researcherIndex)) return;
			Researcher researcher = researcherSlots_[researcherIndex];
			// An empty slot, or a researcher whose remaining time is still above zero, is ignored.
			if (researcher == null || researcher.IsRunning()) return;

			// The researcher computes its duration from the current speed and delay-cut rates.
			// Skill changes made later do not alter a research that is already running.
			researcher.StartResearch(researchDataId);
			ResearchData research = apdat_.researchData_[researchDataId];
			// Marking the entry RUNNING also keeps it out of both lists in later
			// UpdateResearchList rebuilds.
			research.state_ = ResearchData.STATE_RUNNING;
			unlockedResearchList_[research.type_].Remove(research);
		}

		/// <summary>
		/// 進行中の研究のプログレスを進める
		/// </summary>
		/// <param name="progressTime">進める時間</param>
		public void ProgressAllResearches(int progressTime)
		{
			// Slots that are empty or not running are skipped.
			foreach (Researcher researcher in researcherSlots_)
			{
				if (researcher == null || !researcher.IsRunning()) continue;
				researcher.ProgressResearch(progressTime);
				int remainingTime = researcher.GetRemainingTime();
				// Time that reaches zero or goes past it completes the research in the same tick.
				if (remainingTime <= 0) CompleteResearch(researcher);
				else
				{
					// A ratio of -1 means no delay is pending. Otherwise the delay fires once
					// progress reaches the ratio. For example, with a ratio of 50, a tick that
					// brings progress to 60 triggers it. Researcher.DelayResearch resets the ratio
					// to -1, so it fires only once.
					int timingRatio = researcher.GetDelayTimingRatio();
					if (timingRatio > -1 && researcher.GetProgressRatio() >= timingRatio)
						DelayResearch(researcher);
				}
			}
		}

		/// <summary>
		/// 研究を完了する
		/// </summary>
		/// <param name="researcherId">研究員スロットの位置</param>
		public void CompleteResearch(int researcherId)
		{
			// The slot index is used directly, and the rest of the work goes to the Researcher
			// overload.
			CompleteResearch(researcherSlots_[researcherId]);
		}

		/// <summary>
		/// 研究を完了する
		/// </summary>
		/// <param name="researcher">研究員</param>
		public void CompleteResearch(Researcher researcher)
		{
			// Researcher.CompleteResearch resets the remaining time but keeps the research index.
			// That is why GetResearch and the popup below can still reach the finished entry.
			researcher.CompleteResearch();
			ResearchData research = researcher.GetResearch();
			research.state_ = ResearchData.STATE_DONE;
			// Any pending report mail for this researcher is removed before the completion mail is
			// shown.
			MailManager.RemoveResearchMail(MailData.CategoryResearchReport, researcher);
			AddCompleteMailPopup(researcher);
			// Fires the research-end event, so scripts that count finished research can react.
			apdat_.ExecEvent((int)Script.Type.ResearchEndNum);
		}

		/// <summary>
		/// 研究を延長する
		/// </summary>
		/// <param name="researcher">研究員</param>
		public void DelayResearch(Researcher researcher)
		{
			// The researcher's remaining time is extended by the entry's delay hours. The delay
			// mail then reports the same hours.
			researcher.DelayResearch();
			AddDelayMailPopup(researcher);
		}

		/// <summary>
		/// 研究の遅延資材を返却する
		/// </summary>
		/// <param name="researcher">研究員</param>
		public void RecoverDelay(Researcher researcher)
		{
			// This reverses a delay extension by subtracting the delay hours. The remaining time
			// is clamped at zero and the delay flag is cleared.
			researcher.RecoverDelay();
		}

		/// <summary>
		/// 研究完了後の通知メールを追加
		/// </summary>
		/// <param name="researcher">研究員</param>
		private void AddCompleteMailPopup(Researcher researcher)
		{
			ResearchData research = researcher.GetResearch();
			// The big-success result was decided in Researcher.StartResearch. Here it only selects
			// which mail template to use.
			int mailDataId = researcher.BigSuccessful() ?
							research.bigSuccessMail_ : research.successMail_;
			MailData mail = apdat_.mailData_[mailDataId];
			string messageArgs = GetMailMessageArgs(research);
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Mail,
				researcher.GetCharacter().id_, mail.popup_, false, messageArgs, new object[]{ mail, research });
		}

		/// <summary>
		/// 延長資材発見メール追加
		/// </summary>
		/// <param name="researcher">研究員</param>
		private void AddDelayMailPopup(Researcher researcher)
		{
			ResearchData research = researcher.GetResearch();
			MailData mail = apdat_.mailData_[research.delaydMail_];
			// The research name and its delay hours are tab-joined to fill the mail's two
			// placeholders.
			string messageArgs = research.name_ + "\t" + research.delayPeriodHour_;
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Mail,
				researcher.GetCharacter().id_, mail.popup_, false, messageArgs, new object[]{ mail, research });
		}

		/// <summary>
		/// 研究完了後の通知メールに代入する値作成
		/// </summary>
		/// <param name="research">研究データ</param>
		/// <returns>代入する値</returns>
		private string GetMailMessageArgs(ResearchData research)
		{
			// Building and car research show the unlocked model's name, and town research shows
			// its first results_ entry. Any other type passes an empty argument.
			switch (research.type_)
			{
				case ResearchData.TYPE_BUILDING:
					ChipModel chip = apdat_.chipModels_[research.dataId_];
					return chip.name_;
				case ResearchData.TYPE_CAR:
					CarModel car = apdat_.carModels_[research.dataId_];
					return car.name_;
				case ResearchData.TYPE_TOWN:
					return research.results_[0];
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// 運用中の開放済み研究数を取得
		/// </summary>
		/// <param name="type">研究のタイプ</param>
		/// <returns>運用中の開放済み研究数</returns>
		public int GetNumUnlockedResearchOf(int type)
		{
			// Counts only the entries currently unlocked. Running and finished research has
			// already left this list.
			return unlockedResearchList_[type].Size();
		}

		/// <summary>
		/// 研究員を取得
		/// </summary>
		/// <param name="slotIndex">研究員スロットの位置</param>
		/// <returns>研究員</returns>
		public Researcher GetResearcher(int slotIndex)
		{
			// Returns null both for an out-of-range index and for an empty slot.
			if (!researcherSlots_.CheckLength(slotIndex)) return null;
			return researcherSlots_[slotIndex];
		}

		/// <summary>
		/// 研究員を探す
		/// </summary>
		/// <param name="charaDataId">キャラクターデータのID</param>
		/// <returns>研究員</returns>
		public Researcher SearchResearcher(int charaDataId)
		{
			// Returns the first slot whose character id matches, or null when no seated researcher
			// has that id.
			foreach (Researcher researcher in researcherSlots_)
			{
				if (researcher != null && researcher.GetCharacter().id_ == charaDataId)
					return researcher;
			}
			return null;
		}

		/// <summary>
		/// 解放済み研究員スロット数を取得
		/// </summary>
		/// <returns>解放済み研究員スロット数</returns>
		public int GetOpenSlotsNum()
		{
			return apdat_.sysSave_.ints[AppData.OPEN_SLOT_NUM];
		}

		/// <summary>
		/// スロット開放料を取得
		/// </summary>
		/// <returns>スロット開放料</returns>
		public int GetOpenSlotCoinCost()
		{
			// The cost grows linearly with the slots already open. For example, 2 open slots cost
			// 60 coins and 3 cost 90.
			return GetOpenSlotsNum() * 30;
		}

		/// <summary>
		/// 研究員スロットを追加する
		/// </summary>
		public void AddSlot()
		{
			// The saved count is raised by one and capped at MAX_RESEARCHER_SLOT. Calling this at
			// 10 leaves it at 10.
			apdat_.sysSave_.ints[AppData.OPEN_SLOT_NUM] =
				AppData.ClampMax(apdat_.sysSave_.ints[AppData.OPEN_SLOT_NUM] + 1,
					MAX_RESEARCHER_SLOT);
		}

		/// <summary>
		/// 研究員スロット最大数を取得
		/// </summary>
		/// <returns>研究員スロット最大数</returns>
		private int GetMaxOpenSlotsNum()
		{
			return 8;
		}

		/// <summary>
		/// 研究の適用値を一度初期化
		/// </summary>
		private void InitSkillValues()
		{
			// Rates are percentages with a baseline of 100. extraSpeedRate_ is an additive bonus
			// with a baseline of 0. Null chip model entries are skipped.
			foreach (ChipModel data in apdat_.chipModels_)
			{
				if (data == null) continue;
				data.extraSpeedRate_ = 0;
				data.skillTurnover_ = 100;
				data.animSpeedRate_ = 100;
				data.InitSkillParams();
			}
			foreach (Character data in apdat_.characters_)
			{
				data.moveSpeed_ = 100;
				data.satisfactionRate_ = 100;
				data.hpRate_ = 100;
				data.moneyRate_ = 100;
				data.fareRate_ = 100;
			}
			foreach (CarModel data in apdat_.carModels_)
			{
				data.speedRate_ = 100;
				data.capacityRate_ = 100;
			}
			apdat_.game_.InitCostRates();
			// The delay cut is reset here, before UpdateSkillValues adds the value of each
			// delay-cut researcher.
			delayDownRate_ = 100;
			researchSpeedRates_.InitArray(100);
		}

		/// <summary>
		/// 研究の適用値を一度初期化してから研究員一人ごとに適用
		/// </summary>
		public void UpdateSkillValues()
		{
			// Every recompute starts from the baseline. Removing a researcher therefore drops its
			// effect with no separate undo.
			InitSkillValues();
			// Empty slots are filtered out, and the rest are applied in slot order. For handlers
			// that assign a value, the last slot with the same target wins. Handlers that add
			// values stack.
			IEnumerable<Researcher> exists = researcherSlots_.Where(r => r != null);
			// update skill values one character by character
			foreach (Researcher researcher in exists)
			{
				SkillData skill = researcher.GetSkill();
				switch (skill.type_)
				{
					case SkillData.RESEARCH_SPEED_RATE:
						UpdateResearchSpeedRate(researcher);
						break;
					case SkillData.WICKET_SPEED_UP:
						UpdateWicketSpeedUp(researcher);
						break;
					case SkillData.MOBILE_EQUIPMENT_SPEED:
						UpdateMobileEquipmentSpeed(researcher);
						break;
					case SkillData.DELAY_RATE_DOWN:
						UpdateDelayRateDown(researcher);
						break;
					case SkillData.CUSTOMERS_MOVE_SPEED:
						UpdateCustomersMoveSpeed(researcher);
						break;
					case SkillData.CUSTOMERS_MOVE_AREA:
						UpdateCustomersMoveArea(researcher);
						break;
					case SkillData.CHANGE_ROUTE:
						UpdateChangeRoute(researcher);
						break;
					case SkillData.SATISFACTION_UP:
						UpdateSatisfactionUp(researcher);
						break;
					case SkillData.COST_DOWN:
						UpdateCostDown(researcher);
						break;
					case SkillData.CHIP_MODEL_PARAM:
						UpdateChipModelParam(researcher);
						break;
					case SkillData.CAR_MODEL_SPEED_UP:
						UpdateCarModelSpeedUp(researcher);
						break;
					case SkillData.CAR_MODEL_CAPACITY_UP:
						UpdateCarModelCapacityUp(researcher);
						break;
					default: break;
				}
			}
		}

		private void UpdateResearchSpeedRate(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			int target = skill.targets_[0];
			// This assigns the value to one research type. The value replaces the rate rather than
			// adding to it.
			researchSpeedRates_[target] = value;
		}

		private void UpdateWicketSpeedUp(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			foreach (int dataId in skill.targets_)
			{
				// A target entry of -1 is treated as unused and skipped.
				if (dataId == -1) continue;
				apdat_.chipModels_[dataId].animSpeedRate_ = value;
			}
		}

		private void UpdateMobileEquipmentSpeed(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			foreach (int dataId in skill.targets_)
			{
				if (dataId == -1) continue;
				// The value is applied as an offset from 100, and the offsets add up. For example,
				// values of 120 and 110 give +20 and +10, so +30 in total.
				apdat_.chipModels_[dataId].extraSpeedRate_ += value - 100;
			}
		}

		private void UpdateDelayRateDown(Researcher researcher)
		{
			int value = researcher.GetSkillValue();
			// Values from several delay-cut researchers accumulate on top of the baseline of 100.
			delayDownRate_ += value;
		}

		/// <summary>
		/// targets_[0] is the generation and targets_[1] is the gender, with -1 meaning any. When
		/// the gender is -1, only the generation is tested, even if the generation is also -1.
		/// </summary>
		private Vector<Character> GetTargetCharacters(SkillData skill)
		{
			Vector<Character> characters = new Vector<Character>();
			int generation = skill.targets_[0];
			int gender = skill.targets_[1];
			if (gender == -1)
			{
				foreach (Character data in apdat_.characters_)
				{
					if (data.generation_ == generation)
					{
						characters.Add(data);
					}
				}
			}
			else if (generation == -1)
			{
				foreach (Character data in apdat_.characters_)
				{
					if (data.gender_ == gender)
					{
						characters.Add(data);
					}
				}
			}
			else
			{
				foreach (Character data in apdat_.characters_)
				{
					if (data.generation_ == generation && data.gender_ == gender)
					{
						characters.Add(data);
					}
				}
			}
			return characters;
		}

		private void UpdateCustomersMoveSpeed(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			Vector<Character> targets = GetTargetCharacters(skill);
			foreach (Character data in targets)
			{
				data.moveSpeed_ = value;
			}
		}

		private void UpdateCustomersMoveArea(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			Vector<Character> targets = GetTargetCharacters(skill);
			foreach (Character data in targets)
			{
				// Both rates receive the same skill value.
				data.hpRate_ = value;
				data.moneyRate_ = value;
			}
		}

		private void UpdateChangeRoute(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			Vector<Character> targets = GetTargetCharacters(skill);
			foreach (Character data in targets)
			{
				// The value is an offset here. For example, 20 gives a fare rate of 120.
				data.fareRate_ = 100 + value;
			}
		}

		private void UpdateSatisfactionUp(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			Vector<Character> targets = GetTargetCharacters(skill);
			foreach (Character data in targets)
			{
				data.satisfactionRate_ = value;
			}
		}

		private void UpdateCostDown(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			int target = skill.targets_[0];
			// The value replaces the cost rate at the given index in the game's cost rates.
			apdat_.game_.costRates_[target] = value;
		}

		private void UpdateChipModelParam(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			int type = skill.targets_[0];
			int target = skill.targets_[1];
			foreach (ChipModel data in apdat_.chipModels_)
			{
				if (data == null) continue;
				// An attribute of -1 applies the skill to every chip model. Otherwise only models
				// with the matching attribute_ are changed.
				if (type != -1 && data.attribute_ != type) continue;
				// Turnover is assigned. Every other parameter, chosen by the index in targets_[1],
				// is added to.
				if (target == ChipModel.PARAM_TURNOVER)
				{
					data.skillTurnover_ = value;
				}
				else
				{
					data.skillParams_[target] += value;
				}
			}
		}

		private void UpdateCarModelSpeedUp(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			int target = skill.targets_[0];
			foreach (CarModel data in apdat_.carModels_)
			{
				// A target of -1 applies to every car type. Otherwise only cars whose type_
				// matches are changed.
				if (target != -1 && data.type_ != target) continue;
				data.speedRate_ = value;
			}
		}

		private void UpdateCarModelCapacityUp(Researcher researcher)
		{
			SkillData skill = researcher.GetSkill();
			int value = researcher.GetSkillValue();
			int target = skill.targets_[0];
			foreach (CarModel data in apdat_.carModels_)
			{
				if (target != -1 && data.type_ != target) continue;
				data.capacityRate_ = value;
			}
		}

		/// <summary>
		/// 給与支払い
		/// </summary>
		public void PaySalary()
		{
			// The same total is subtracted from the money and recorded as a monthly staff expense,
			// so the balance record matches the payment.
			int salary = TotalSalary();
			apdat_.SubMoney(salary, true);
			BalanceRecordManager.GetInstance().AddExpense(
				BalanceRecordPeriod.Monthly, BalanceRecordType.Staff, salary);
		}

		/// <summary>
		/// 研究員の総給与価格を取得
		/// </summary>
		/// <returns>研究員の総給与価格</returns>
		public int TotalSalary()
		{
			int totalSalary = 0;
			// Only occupied slots are counted. Each researcher's salary comes from its character's
			// level and the skill's level cap.
			for (int i = 0; i < researcherSlots_.Length; i++)
			{
				Researcher researcher = researcherSlots_[i];
				if (researcher == null) continue;
				totalSalary += researcher.GetSalary();
			}
			return totalSalary;
		}

		/// <summary>
		/// 研究延長カット割合を取得
		/// </summary>
		/// <returns>研究延長カット割合</returns>
		public int GetDelayDownRate()
		{
			// Read by Researcher.StartResearch, which scales the delay chance by 100 minus this
			// value, clamped at 0.
			return delayDownRate_;
		}

		/// <summary>
		/// 研究速度を取得
		/// </summary>
		/// <param name="type">研究のタイプ</param>
		/// <returns>研究速度</returns>
		public int GetResearchSpeedRate(int type)
		{
			// Read when a research starts and when its progress ratio is computed. The duration is
			// the period times 100, divided by this rate.
			return researchSpeedRates_[type];
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		/// <param name="stream">出力ストリーム</param>
		public void Serialize(OutputStream stream)
		{
			// The format is the slot count, then a presence flag for each slot followed by that
			// researcher's data, then a trailing int. Deserialize reads the same fields in the
			// same order.
			StreamUtil.WriteInt(stream, researcherSlots_.Length);
			foreach (Researcher data in researcherSlots_)
			{
				if (data == null)
				{
					StreamUtil.WriteBoolean(stream, false);
				}
				else
				{
					StreamUtil.WriteBoolean(stream, true);
					data.Serialize(stream);
				}
			}
			// The trailing 0 is read back and discarded by Deserialize. Both methods must keep it
			// for the stream to stay aligned.
			StreamUtil.WriteInt(stream, 0);
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		/// <param name="stream">入力ストリーム</param>
		public void Deserialize(InputStream stream)
		{
			int length = StreamUtil.ReadInt(stream);
			// The array length comes from the stream, not from MAX_RESEARCHER_SLOT. Slots whose
			// flag is false stay null.
			researcherSlots_ = new Researcher[length];
			for (int i = 0; i < length; i++)
			{
				if (StreamUtil.ReadBoolean(stream))
				{
					Researcher data = new Researcher();
					data.Deserialize(stream);
					researcherSlots_[i] = data;
				}
			}
			// Consumes the trailing int written by Serialize.
			StreamUtil.ReadInt(stream);
		}
	}
}
