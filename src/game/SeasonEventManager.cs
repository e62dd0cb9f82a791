/*
 * Keeps a process-wide list of reserved seasonal events and ties each one to an arriving train.
 * Each entry is a two-int array holding an event id and a state. OnTrainAppeared takes the first
 * reserved entry for the current month, marks it as waiting and loads the train with event
 * passengers, a group character and possibly a special character. OnTrainStopped later opens the
 * event form, adds to the fever gauge and drops the entry. Counts and thresholds scale with town
 * level through TownLevelEasing, and Serialize/Deserialize save the list as a count followed by
 * each array.
 */
using System;
using data;
using form;
using java.util;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.util;
using main;
using ext.util;
using java.io;

namespace game {
	public class SeasonEventManager {
		private const int STATE_RESERVED = 0;
		private const int STATE_WAITING_TRAIN = 1;

		private static SeasonEventManager instance_;
		private static AppData apdat_;

		/// <summary>
		/// Each element is {seasonEventId, state}, where state is STATE_RESERVED or
		/// STATE_WAITING_TRAIN. The arrays are changed in place when the state moves on.
		/// </summary>
		private java.util.Vector<int[]> seasonEvents_;

		private SeasonEventManager() {
			Init();
		}

		/// <summary>
		/// The instance is built before apdat_ is assigned. This works because the constructor only
		/// calls Init, which does not read apdat_.
		/// </summary>
		static SeasonEventManager() {
			instance_ = new SeasonEventManager();
			apdat_ = AppData.GetInstance();
		}

		public static SeasonEventManager GetInstance() {
			return instance_;
		}

		public void Init() {
			seasonEvents_ = new java.util.Vector<int[]>();
		}

		public int GetCost(SeasonEventData se) {
			return TownLevelEasing(se.costMin_, se.costMax_);
		}

		public int GetNum(SeasonEventData se) {
			return TownLevelEasing(se.numMin_, se.numMax_);
		}

		public int GetBasisAttributeValue(SeasonEventData se) {
			return TownLevelEasing(se.basisAttributeValueMin_, se.basisAttributeValueMax_);
		}

		/// <summary>
		/// Turns a min/max pair from the event data into a value that depends on town level. Town
		/// level 1 is passed to Graph.Easing as position 0.
		/// </summary>
		private int TownLevelEasing(int min, int max) {
			return Graph.Easing(min, max, 98, apdat_.GetTownLevel() - 1, 0);
		}

		public void ReserveSeasonEvent(int seasonEventId) {
			seasonEvents_.Add(new int[] {seasonEventId, 0});
		}

		public void OnTrainAppeared(Train train) {
			// When car 0's model passes Check(4), the event passengers go into car 1. A one-car
			// train of that kind is therefore skipped, since it has no car 1.
			bool first = train.GetCarModel(0).Check(4);
			if (first && train.cars_.Size() == 1) {
				return;
			}
			if (!apdat_.IsBusinessHour()) {
				return;
			}

			// Only the first reserved entry whose month matches save_.ints[10] is handled. The
			// break at the end stops after that one, so a train carries at most one event.
			foreach (int[] arr in seasonEvents_) {
				SeasonEventData se = apdat_.seasonEventData_[arr[0]];
				if (arr[1] != STATE_RESERVED) {
					continue;
				}
				if (se.month_ != apdat_.save_.ints[10]) {
					continue;
				}

				arr[1] = STATE_WAITING_TRAIN;
				train.seasonEventId_ = se.id_;

				int num = GetNum(se);
				if (Config.DEBUG && apdat_.game_.seasonEventNumMax_) num = se.numMax_;

				int ci = first ? 1 : 0;
				Car car = train.cars_.ElementAt(ci);
				// Sets num + 1 get-off passengers on the chosen car; a special character adds one
				// more below.
				car.SetGetOffPassenger(num + 1);

				train.seasonEventCharasNum_ = num;

				// Candidates are characters with nonzero state, type 1, and the event's target
				// generation and gender. When none match, no character id is set and no popup is
				// shown.
				Vector<data.Character> characters = new Vector<data.Character>();
				foreach (data.Character c in apdat_.characters_) {
					if (c.state_ == 0) {
						continue;
					}
					if (c.type_ != 1) {
						continue;
					}
					if (c.generation_ != se.targetGeneration_) {
						continue;
					}
					if (c.gender_ != se.targetGender_) {
						continue;
					}
					characters.Add(c);
				}
				data.Character ch = Lib.RandomElement(characters);
				if (ch != null) {
					train.seasonEventCharaId_ = ch.id_;
				}

				// The need is scaled by a random percent r drawn between rate and rateMax. A
				// surplus over the need raises both bounds by half the surplus percent, capped at
				// 50. Example: need 200 and current 300 give extra 150, capped to 100 and halved
				// to 50, so r = Lib.Random(100, 150) and the scaled need lands near 200..300. With
				// current 150 no bonus applies, r comes from Lib.Random(50, 100), and the special
				// character comes when the scaled need drops below 150.
				int rate = 50;
				int rateMax = 100;
				int basisAttrNeed = GetBasisAttributeValue(se);
				int basisAttrCurrent = apdat_.map_.GetAttributeValue(se.basisAttribute_);
				if (basisAttrCurrent > basisAttrNeed) {
					int extra = basisAttrCurrent * 100 / basisAttrNeed;
					extra = AppData.ClampMax(extra, 100);
					extra /= 2;
					rate += extra;
					rateMax += extra;
				}
				int r = Lib.Random(rate, rateMax);
				basisAttrNeed = basisAttrNeed * r / 100;

				// The comparison uses the randomized need; the debug flag forces the special
				// character.
				if (basisAttrCurrent > basisAttrNeed || (Config.DEBUG && apdat_.game_.seasonEventSpecialChara_)) {
					car.AddGetOffPassenger(1);
					train.seasonEventSpecialCharaId_ = se.specialChara_; 
				}

				if (ch != null) {
					string text = AppData.LT("<0>の集団が<1>番線に到着予定", ch.name_ + "\t" + (train.platformNo_ + 1));
					PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, text, false, string.Empty, new object[0]);
				}
				break;
			}
		}
		
		public void OnTrainStopped(Train train) {
			if (!apdat_.IsBusinessHour()) {
				return;
			}

			// Entries still waiting when the month no longer matches stay in the list.
			for (int i = 0; i < seasonEvents_.Size(); i++) {
				int[] arr = seasonEvents_.ElementAt(i);
				SeasonEventData se = apdat_.seasonEventData_[arr[0]];

				if (arr[1] != STATE_WAITING_TRAIN) {
					continue;
				}
				if (train.seasonEventId_ != se.id_) {
					continue;
				}
				if (se.month_ != apdat_.save_.ints[10]) {
					continue;
				}

				// execNum_ lives on the shared event data and counts how often the event ran.
				se.execNum_ = AppData.ClampMax(se.execNum_ + 1, int.MaxValue);

				FormManager.GetInstance().Push(SubForm.CreateSeasonEvent(se.id_, train.seasonEventCharaId_, train.seasonEventCharasNum_, train.seasonEventSpecialCharaId_));
				// The fever gauge percentage equals the group size, plus 5 when a special
				// character came. For example, 6 characters plus a special give 11.
				int k = train.seasonEventCharasNum_;
				if (train.seasonEventSpecialCharaId_ != -1) {
					k += 5;
				}
				apdat_.game_.AddFeverGaugeByPercentage(k);

				seasonEvents_.RemoveElementAt(i);
			}
		}

		/// <summary>
		/// Layout: entry count, then each two-int array written by StreamUtil.WriteArray.
		/// Deserialize reads the same order and replaces the whole list.
		/// </summary>
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, seasonEvents_.Size());
			foreach (int[] arr in seasonEvents_) {
				StreamUtil.WriteArray(stream, arr, sizeof(int));
			}
		}

		public void Deserialize(InputStream stream) {
			int size = StreamUtil.ReadInt(stream);
			seasonEvents_ = new java.util.Vector<int[]>();
			for (int i = 0; i < size; i++) {
				seasonEvents_.Add(StreamUtil.ReadArray<int[]>(stream, sizeof(int)));
			}
		}
	} ///////// SeasonEventManager
}
