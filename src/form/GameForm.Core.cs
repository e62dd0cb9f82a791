using kairo.unity.surface;
using kairo.unity.ui;
using ext.util;
using data;
using game;
using main;
using surface;

namespace form {
	/// <summary>
	/// ゲーム画面 (本体の残り): 更新・描画の差し込み、プレゼント回収、選択判定、
	/// 画面写真モード、フレーム落ちの補正、建物情報パネル、収支グラフ。
	/// </summary>
	public partial class GameForm : MyFormBase {
		/// <summary>毎フレームの差し込み処理 (true を返すと外れる)</summary>
		public delegate bool UpdateMethod();
		/// <summary>画面の上に重ねる描画</summary>
		public delegate void DrawMethod(Graphics g);

		/// <summary>建物情報パネルの高さ</summary>
		private const int BUILDING_INFO_HEIGHT = 56;
		/// <summary>フレーム落ちの判定に使う目標 FPS</summary>
		private const int FPS_BOOST_TARGET = 20;

		/// <summary>静止していても毎フレーム描き直す (カメラ移動中など)</summary>
		public bool shouldDraw_;

		//---------------------------------------------------------------------
		// プレゼント
		//---------------------------------------------------------------------
		/// <summary>建物に置かれたプレゼント(アイテム)を受け取る</summary>
		public void PickUpPresent(Building building) {
			if (building == null || building.present_ == -1) {
				return;
			}
			apdat_.itemData_[building.present_].AddStock(1);
			apdat_.AddPresentPopup(building);
			building.present_ = -1;
		}

		/// <summary>選んで操作できるマス (建物があり、入口・背景ではない)</summary>
		private bool IsSelectable(MapChip chip) {
			if (chip == null || chip.building_ == null) {
				return false;
			}
			int modelId = chip.GetModelId();
			return modelId != 63 && modelId != 64;
		}

		//---------------------------------------------------------------------
		// 画面写真モード
		//---------------------------------------------------------------------
		/// <summary>画面写真モードに入る</summary>
		public void CaptureMode() {
			captured_ = false;
			ChangeState(STATE_CAPTURE);
		}

		/// <summary>撮影して共有する</summary>
		private void Capture() {
			captured_ = true;
			SNSShareUtil.ShareScreenshot(LT("箱庭シティ鉄道で駅をつくりました！"), string.Empty, () => {
				captured_ = false;
			});
		}

		/// <summary>画面写真モードを終える</summary>
		private void FinishCapture() {
			captured_ = false;
		}

		//---------------------------------------------------------------------
		// フレーム落ちの補正: 実際の FPS が落ちたら 1 フレームで進める回数を増やす
		//---------------------------------------------------------------------
		private void InitFpsBoost() {
			nextTime_ = java.lang.JSystem.CurrentTimeMillis() + 1000L;
			fpsCount_ = 0;
			fpsAveFocus_ = 0;
			for (int i = 0; i < fpsAve_.Length; i++) {
				fpsAve_[i] = FPS_BOOST_TARGET;
			}
			aveFps_ = FPS_BOOST_TARGET;
			skipFps_ = FPS_BOOST_TARGET;
			frameSkip_ = false;
			skipCount_ = 0;
			frameSkipCount_ = 0;
			frameSkipList_ = new int[] { 1 };
		}

		private void CheckFpsBoost() {
			fpsCount_++;
			long now = java.lang.JSystem.CurrentTimeMillis();
			if (now < nextTime_) {
				return;
			}
			nextTime_ = now + 1000L;
			fpsAve_[fpsAveFocus_] = fpsCount_;
			fpsAveFocus_ = (fpsAveFocus_ + 1) % fpsAve_.Length;
			fpsCount_ = 0;
			int sum = 0;
			foreach (int fps in fpsAve_) {
				sum += fps;
			}
			aveFps_ = sum / fpsAve_.Length;
			if (aveFps_ * 2 <= FPS_BOOST_TARGET) {
				frameSkipList_ = new int[] { 2 };
			} else if (aveFps_ * 4 <= FPS_BOOST_TARGET * 3) {
				frameSkipList_ = new int[] { 1, 2 };
			} else {
				frameSkipList_ = new int[] { 1 };
			}
			frameSkip_ = frameSkipList_.Length > 1 || frameSkipList_[0] > 1;
			if (frameSkip_) {
				skipCount_++;
				skipFps_ = aveFps_;
			}
			frameSkipCount_ %= frameSkipList_.Length;
		}

		//---------------------------------------------------------------------
		// 建物情報パネル (画面の下)
		//---------------------------------------------------------------------
		/// <summary>建物情報パネルが出ているか</summary>
		public bool IsBuildingInfoShow() {
			return selectedMapChip_ != null && selectedMapChip_.building_ != null
				&& updateMethods_.Contains(UpdateBuildingInfo);
		}

		/// <summary>パネルの分、下端の表示を上にずらす量</summary>
		private int GetBuildingInfoOffsetY() {
			return -BUILDING_INFO_HEIGHT;
		}

		public void DrawBuildingInfo(Graphics g) {
			if (!IsBuildingInfoShow() || !apdat_.IsTopForm(this)) {
				return;
			}
			Building building = selectedMapChip_.building_;
			ChipModel model = building.model_;
			int w = view_.GetGameWidth();
			int x = 0;
			int y = view_.GetGameHeight() - BUILDING_INFO_HEIGHT;
			Lib.FillAlpha(g, Lib.BLACK, x, y, w, BUILDING_INFO_HEIGHT, 160);
			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			g.DrawString(model.name_ + " Lv" + model.level_, x + 6, y + 4);
			g.DrawString(LT("品質") + " " + building.GetQuality(true)
				+ "  " + LT("在庫") + " " + building.GetStock() + "/" + building.GetStockMax()
				+ "  " + LT("利用料") + " " + building.GetCharge(), x + 6, y + 20);
			g.PopFont();
			int bx = w - 3 * 62;
			int by = y + BUILDING_INFO_HEIGHT - 26;
			if (!selectedMapChip_.Check(8388608)) {
				SubForm.DrawButton(g, "移動", bx, by, 58, 5, 65536 + KEYID_BUILDING_MOVE_BUTTON);
			}
			if (selectedMapChip_.Check(2048)) {
				SubForm.DrawButton(g, "情報", bx + 62, by, 58, 5, 65536 + KEYID_BUILDING_INFO_BUTTON);
			}
			if (!selectedMapChip_.Check(16777216)) {
				SubForm.DrawButton(g, "撤去", bx + 124, by, 58, 5, 65536 + 28);
			}
		}

		//---------------------------------------------------------------------
		// 月報の収支グラフ
		//---------------------------------------------------------------------
		private void DrawBalanceGraph(Graphics g, int x, int y) {
			barGraph_.Draw(g, x, y);
		}
	}
}
