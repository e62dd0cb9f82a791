/*
 * Holds per-session cost-rate percentages and runs the fever feature. Building adds value to a
 * fever gauge, which is animated through slide-in, add-value and slide-out steps by
 * UpdateFeverGauge and drawn by DrawFeverGauge. Once the gauge is full, Fever starts a timed fever
 * during daytime hours; UpdateFever and DrawFeverMeter run it down. Fever also records the current
 * date in the map's system property, and GetAddFeverValue measures hours from that stamp to scale
 * later gains. Serialize and Deserialize must read and write the same fields in the same order.
 */
using ext.util;
using game;
using java.io;
using java.util;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.common;
using kairo.common.cfg;
using data;
using game;
using surface;
using System;

namespace main {
	public class Game {

		private const int FEVER_GAUGE_INITIAL_MAX = 200;
		private const int FEVER_GAUGE_MAX_ADD_VALUE = 50;

		/// <summary>
		/// Values of feverGaugeStep_, advanced in this order by UpdateFeverGauge.
		/// </summary>
		private const int FEVER_GAUGE_STEP_SLIDE_IN = 0;
		private const int FEVER_GAUGE_STEP_ADD_VALUE = 1;
		private const int FEVER_GAUGE_STEP_SLIDE_OUT = 2;

		/// <summary>
		/// A slide ends once its frame counter exceeds this, so it spans 11 updates.
		/// </summary>
		private const int FEVER_GAUGE_SLIDE_FRAME_LENGTH = 10;
		private const int FEVER_FRAME_LENGTH = 1000;

		private static AppData apdat_ = AppData.GetInstance();

		public static readonly string[] COST_NAMES = {
			"建築",
			"アイテム",
			"車両",
			"コイン",
			"延長",
			"増設",
			"階の追加"
		};

		/// <summary>
		/// Four of the seven cost indices.
		/// </summary>
		public static readonly int[] SALE_SEASON_COST_TYPES = {COST_BUILD, COST_ITEM, COST_TRAIN, COST_COIN};

		/// <summary>
		/// One percentage per COST_ index, all starting at 100; prices divide by 100 after
		/// multiplying by it.
		/// </summary>
		public int[] costRates_;

		private Gauge feverGauge_;
		/// <summary>
		/// -1 means the gauge is idle and hidden; otherwise frames counted within the current step.
		/// </summary>
		private int feverGaugeFrame_;
		private int feverGaugeStep_;

		/// <summary>
		/// -1 when no fever is running; otherwise frames since Fever started it.
		/// </summary>
		private int feverFrame_;

		private int loopCounter_;
		
		public const int COST_BUILD     = 0;
		public const int COST_ITEM      = 1;
		public const int COST_TRAIN     = 2;
		public const int COST_COIN      = 3;
		public const int COST_EXPAND    = 4;
		public const int COST_ADD_AREA  = 5;
		public const int COST_ADD_FLOOR = 6;
		public const int COST_END       = 7;
		public const int PROFITS_SHARE_RATE = 40;	// 車両売却時のトレーダに渡す利益の割合
		
		public bool rush_;

		public bool seasonEventSpecialChara_; //1.6.0追加
		public bool seasonEventNumMax_; //1.6.0追加

		public Game() {
			Init();
		}

		private void Init() {
			feverGauge_ = new Gauge(FEVER_GAUGE_INITIAL_MAX, FEVER_GAUGE_MAX_ADD_VALUE);
			feverGaugeFrame_ = -1;
			feverGaugeStep_ = FEVER_GAUGE_STEP_SLIDE_IN;

			feverFrame_ = -1;

			loopCounter_ = 0;

			InitCostRates();
		}

		public void InitCostRates() {
			costRates_ = Lib.CreateArray(COST_END, 100);
		}

		public void Update() {
			// The modulo wraps the counter to 0 instead of overflowing.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
		}

		/// <summary>
		/// The base is the model's price, or 1 if the model is already in the build history. Hours
		/// since the last fever start (slots 12–14, written by Fever) go through Graph.Easing from
		/// 1 to 100 over 48, and the result is used as a percentage of the base.
		/// </summary>
		public int GetAddFeverValue(ChipModel model) {
			int baseValue = model.GetPrice();
			if(Lib.Search(apdat_.buildHistory_,model.id_) != -1){
				baseValue = 1;
			}
			Property prop = apdat_.GetSysGame(apdat_.GetCurrentMapDataId());
			int sy = prop.ints[12];
			int sm = prop.ints[13];
			int sd = prop.ints[14];
			int startHour  = Lib.ConvertYearToHour(sy) + Lib.ConvertMonthToHour(sm) + sd;
			int endHour = Lib.ConvertYearToHour(apdat_.GetYear()) + Lib.ConvertMonthToHour(apdat_.GetMonth()) + apdat_.GetHour();
			int diffHour = endHour - startHour;
			int rate = Graph.Easing(1, 100, 48, diffHour, 0);
			return baseValue * rate / 100;
		}

		/// <summary>
		/// Ignored during fever. Values are raised to at least 1, and resetting the frame to 0
		/// makes UpdateFeverGauge show the gauge.
		/// </summary>
		public void AddFeverGauge(int value) {
			if (IsFever()) {
				return;
			}
			feverGauge_.AddValue(AppData.ClampMin(value, 1));
			feverGaugeFrame_ = 0;
		}

		public void AddFeverGauge(ChipModel model) {
			AddFeverGauge(GetAddFeverValue(model));
		}

		/// <summary>
		/// For example with a maximum of 200, 25 percent adds 50.
		/// </summary>
		public void AddFeverGaugeByPercentage(int percent) {
			AddFeverGauge(feverGauge_.GetValueMax() * percent / 100);
		}

		/// <summary>
		/// Stays idle while nothing is buffered and the gauge is hidden. A buffered value restarts
		/// from the slide-in step. The add-value step waits until Gauge.Update reports done, fires
		/// event 95 if the gauge is then full, and slides out back to -1.
		/// </summary>
		public void UpdateFeverGauge() {
			if (feverGauge_.GetValueNumInBuffer() == 0 && feverGaugeFrame_ == -1) {
				return;
			}
			if (feverGaugeFrame_ == -1) {
				feverGaugeFrame_ = 0;
				feverGaugeStep_ = 0;
			}
			if (feverGaugeStep_ == FEVER_GAUGE_STEP_SLIDE_IN) {
				feverGaugeFrame_++;
				if (feverGaugeFrame_ > FEVER_GAUGE_SLIDE_FRAME_LENGTH) {
					feverGaugeFrame_ = 0;
					feverGaugeStep_ = FEVER_GAUGE_STEP_ADD_VALUE;
				}
			} else if (feverGaugeStep_ == FEVER_GAUGE_STEP_ADD_VALUE) {
				if (feverGauge_.Update()) {
					feverGaugeStep_ = FEVER_GAUGE_STEP_SLIDE_OUT;
					if (feverGauge_.IsFull()) {
						apdat_.ExecEvent(95, null, string.Empty, -1);
					}
				}
			} else if (feverGaugeStep_ == FEVER_GAUGE_STEP_SLIDE_OUT) {
				feverGaugeFrame_++;
				if (feverGaugeFrame_ > FEVER_GAUGE_SLIDE_FRAME_LENGTH) {
					feverGaugeFrame_ = -1;
				}
			}
		}

		public int GetFeverGaugeFrame() {
			return feverGaugeFrame_;
		}

		public int GetFeverGaugeCurrentAddValue() {
			return feverGauge_.GetCurrentAddValue();
		}

		public int GetFeverGaugeRate() {
			return feverGauge_.GetRate();
		}

		public bool IsFeverGaugeFull() {
			return feverGauge_.IsFull();
		}

		public bool WillFeverGaugeFull() {
			return feverGauge_.WillFull();
		}

		/// <summary>
		/// Hours 6 through 17.
		/// </summary>
		public bool IsFeverTimeZone() {
			return apdat_.GetHour() >= 6 && apdat_.GetHour() < 18;
		}

		/// <summary>
		/// Outside daytime it only fires event 98, leaving the gauge full for a later try.
		/// Otherwise it empties the gauge, fires event 96, and stamps year, month, hour and minute
		/// into slots 12–15 as the new start for GetAddFeverValue.
		/// </summary>
		public void Fever() {
			if (IsFever() || !IsFeverGaugeFull()) {
				return;
			}
			if (!IsFeverTimeZone()) {
				apdat_.ExecEvent(98, null, string.Empty, -1);
				return;
			}
			feverFrame_ = 0;
			feverGauge_.Flush();
			apdat_.ExecEvent(96, null, string.Empty, -1);
			Property prop = apdat_.GetSysGame(apdat_.GetCurrentMapDataId());
			prop.ints[12] = apdat_.GetYear();
			prop.ints[13] = apdat_.GetMonth();
			prop.ints[14] = apdat_.GetHour();
			prop.ints[15] = apdat_.GetMinute();
		}

		/// <summary>
		/// Emits particles on even frames and ends after frame 1000, so a fever lasts 1001 updates.
		/// </summary>
		public void UpdateFever() {
			if (feverFrame_ == -1) {
				return;
			}
			if (feverFrame_ % 2 == 0) {
				int xv = Lib.Random(1, 3) * Lib.Choose(FEVER_GAUGE_MAX_ADD_VALUE, 1, -1);
				int yv = Lib.Random(1, 3) * Lib.Choose(FEVER_GAUGE_MAX_ADD_VALUE, 1, -1);
				ParticleSystem.GetInstance().CreateParticle(9, Lib.Choose(FEVER_GAUGE_MAX_ADD_VALUE, 63, 64), surface.GameView.GetInstance().GetGameWidth() / 2, 56, xv, yv, Lib.Random(360), 360 * (xv + yv) / 2 / 20);
			}
			feverFrame_++;
			if (feverFrame_ > FEVER_FRAME_LENGTH) {
				feverFrame_ = -1;
			}
		}

		public bool IsFever() {
			return feverFrame_ > -1;
		}
		/// <summary>
		/// A full gauge sits at offset -58. A filling gauge eases in from 0 to -58, holds while
		/// values are added, and eases back out. The tutorial pointer is drawn when the tutorial
		/// targets type 2.
		/// </summary>
		public void DrawFeverGauge(Graphics g, int x, int y) {
			if (IsFever()) {
				return;
			}
			if (!feverGauge_.IsFull() && feverGaugeFrame_ == -1) {
				return;
			}
			int offset = 0;
			if (feverGauge_.IsFull()) {
				offset = -58;
			} else {
				int diff = 80;
				if (feverGaugeStep_ == FEVER_GAUGE_STEP_SLIDE_IN) {
					offset = Graph.Easing(0, -58, FEVER_GAUGE_SLIDE_FRAME_LENGTH, feverGaugeFrame_, diff);
				} else if (feverGaugeStep_ == FEVER_GAUGE_STEP_ADD_VALUE) {
					offset = -58;
				} else if (feverGaugeStep_ == FEVER_GAUGE_STEP_SLIDE_OUT) {
					offset = Graph.Easing(-58, 0, FEVER_GAUGE_SLIDE_FRAME_LENGTH, feverGaugeFrame_, -diff);
				}
			}
			int X = x + offset;
			int Y = y;
			apdat_.DrawHorizontalMeter(g, apdat_.resGame_, 60, X, Y, GetFeverGaugeRate());
			if (GetFeverGaugeCurrentAddValue() > 0) {
				apdat_.DrawNumImage(g, "+" + GetFeverGaugeCurrentAddValue(), 26, X + 6, Y + 13, 1, false, 100);
			}
			TutorialManager tutorial = TutorialManager.GetInstance();
			if (tutorial.IsTutoring() && tutorial.GetTargetType() == 2) {
				apdat_.resCom_.DrawSeb(g, X - 8, Y + 18, 4, apdat_.frmGame_.loopCounter_);
			}
		}

		/// <summary>
		/// Shown only while the gauge is full and no fever runs. Outside daytime it is drawn
		/// half-transparent but still registers its touch.
		/// </summary>
		public void DrawFeverButton(Graphics g, int x, int y) {
			if (!IsFeverGaugeFull()) {
				return;
			}
			if (IsFever()) {
				return;
			}
			bool deactive = !apdat_.game_.IsFeverTimeZone();
			if (deactive) {
				g.SetRenderMode(0, 128);
			}
			apdat_.resGame_.DrawSeb(g, x, y, 61);
			if (deactive) {
				g.SetRenderMode();
			}
			surface.GameView.AddTouch(g, 5, x, y, 46, 15, 65567, 
				TouchOption.Create().Margin(FEVER_GAUGE_SLIDE_FRAME_LENGTH, FEVER_GAUGE_SLIDE_FRAME_LENGTH, FEVER_GAUGE_SLIDE_FRAME_LENGTH, 5 /* オフセットで9だが，あえて小さく見積もる */));
		}
		public void DrawFeverMeter(Graphics g, int x, int y) {
			if (!IsFever()) {
				return;
			}
			//fever time limit 1000frame
			int rate = 100 - feverFrame_ * 100 / FEVER_FRAME_LENGTH;
			apdat_.DrawHorizontalMeter(g, apdat_.resGame_, 62, x, y, rate);
		}

		/// <summary>
		/// Writes cost rates, gauge, frame and step counters, popups, then the customer level-up
		/// buffer as a count followed by its arrays, then season events; Deserialize reads in
		/// exactly this order.
		/// </summary>
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteArray(stream, costRates_, 4);
			feverGauge_.Serialize(stream);
			StreamUtil.WriteInt(stream, feverGaugeFrame_);
			StreamUtil.WriteInt(stream, feverGaugeStep_);
			StreamUtil.WriteInt(stream, feverFrame_);
			PopupSystem.GetInstance().Serialize(stream);
			StreamUtil.WriteInt(stream, apdat_.customerLevelUpPopupBuffer_.Size());
			foreach (int[] u in apdat_.customerLevelUpPopupBuffer_) {
				StreamUtil.WriteArray(stream, u, 4);
			}
			SeasonEventManager.GetInstance().Serialize(stream);
		}

		public void Deserialize(InputStream stream) {
			// Replaces costRates_ and the level-up buffer outright rather than merging.
			costRates_ = StreamUtil.ReadArray<int[]>(stream, 4);
			feverGauge_.Deserialize(stream);
			feverGaugeFrame_ = StreamUtil.ReadInt(stream);
			feverGaugeStep_ = StreamUtil.ReadInt(stream);
			feverFrame_ = StreamUtil.ReadInt(stream);
			PopupSystem.GetInstance().Deserialize(stream);
			int size = StreamUtil.ReadInt(stream);
			apdat_.customerLevelUpPopupBuffer_ = new Vector<int[]>();
			for (int i = 0; i < size; i++) {
				apdat_.customerLevelUpPopupBuffer_.Add(StreamUtil.ReadArray<int[]>(stream, 4));
			}
			SeasonEventManager.GetInstance().Deserialize(stream);
		}

		public void SerializeShare(OutputStream stream) {
			MissionManager.GetInstance().Serialize(stream);
		}

		public void DeserializeShare(InputStream stream) {
			MissionManager.GetInstance().Deserialize(stream);
		}
	}
}
