/*
 * Runs the main map screen: each Update handles autosave, queued forms, the menu buttons and the
 * mini menu, then calls _update one or more times and rebuilds the lists of map chips to draw.
 * _update first consumes a finished confirmation dialog (area expansion, adding a platform, coin
 * build, speed-up, mission suspend), then branches on state_ into build, destruct, expand,
 * platform, chip-select or capture handling. The cursor lives in apdat_.save_.ints[1] and [2], and
 * SetCursor derives camX_ and camY_ from it. Init must run before Update because it allocates
 * visibleFloor_, the chip lists and the queues that Update reads.
 */
namespace form
{
	using System;
	using ext.util;
	using kairo.unity.graph;
	using kairo.unity.m3d4;
	using kairo.unity.util;
	using java.util;
	using data;
	using game;
	using main;
	using java.io;
	using kairo.unity.graphics;
	using kairo.unity.ui;
	using UnityEngine;

	public partial class GameForm : MyFormBase {
		public const int STATE_MAIN = 0;

		public const int STATE_BUILD = 1;

		public const int STATE_BUILD_ROAD = 2;

		public const int STATE_DESTRUCT = 3;

		public const int STATE_CATCH = 4;

		public const int STATE_EXPAND = 5;

		public const int STATE_PLATFORM = 6;

		public const int STATE_REPLACE = 7;

		public const int STATE_CHIP_SELECT = 8;

		public const int STATE_CAPTURE = 9;

		/// <summary>
		/// Holds one of the STATE_ constants; _update branches on it to pick which input handling
		/// runs.
		/// </summary>
		public int state_;

		int buildNo_;

		int[][] buildPerFloor_;

		bool[][] buildPermissions_;

		int[][] buildPerInfo_;

		int buildDir_;

		int buildBlinkWait_;

		bool[][] buildAreaPermissions_;

		public int buildEffectX_;

		public int buildEffectY_;

		public int buildEffectWait_;

		int buildTouchFrame_;

		/// <summary>
		/// The three road-start fields record the chip picked by the first confirm in
		/// STATE_BUILD_ROAD; buildRoadStartX_ == -1 means no start has been picked yet.
		/// </summary>
		int buildRoadStartFloor_;

		int buildRoadStartX_;

		int buildRoadStartY_;

		Building replaceBuilding_;

		public int scale_;

		public int pinchScaleValue_;

		bool isPinch_;

		/// <summary>
		/// Counts up by one per Update while no pinch is active and stops at 40; Init starts it at
		/// 40.
		/// </summary>
		int pinchScaleFrame_;

		public const int PINCH_SACLE_PADDING = 40;

		private const int PinchScaleHideFrame = 40;

		/// <summary>
		/// Static, so every GameForm instance shares one offscreen; Init creates it only when it is
		/// still null.
		/// </summary>
		static Offscreen offscreen_;

		bool isUpdateStaticRender_;

		public bool isBuildTrack_;

		public int buildDownX_;

		public int buildDownY_;

		public bool buildLock_;

		public int touchBuildDragFrame_;

		public bool touchSkip_;

		public bool touchCursorRevision_;

		public int touchOffsetXi_;

		public int touchOffsetYi_;

		int cursorPressCnt_;

		public int cursorHideWait_;

		public const int CURSOR_HIDE_WAIT = 40;

		public Human focus_;

		public bool trackingFocus_;

		public bool trackingObjChipFocus_;

		int focusWait_;

		int focusObjChipWait_;

		/// <summary>
		/// During catch or build tracking, exactly one target is used: catchHuman_ when it is not
		/// null, otherwise catchMapChip_, which must then be set.
		/// </summary>
		public Human catchHuman_;

		public MapChip catchMapChip_;

		/// <summary>
		/// Frame index for the cursor easing; tracking ends once it reaches 6.
		/// </summary>
		int catchFrame_;

		int catchStartCursorX_;

		int catchStartCursorY_;

		public bool catchHumanEnable_;

		public const int EXPAND_MODE_EXPAND = 0;

		public const int EXPAND_MODE_ADD_AREA = 1;

		/// <summary>
		/// 0 (EXPAND_MODE_EXPAND) expands an existing area, 1 (EXPAND_MODE_ADD_AREA) opens the
		/// add-area form.
		/// </summary>
		int expandMode_;

		/// <summary>
		/// Toggled between 0 and 2 by the left/right keys in STATE_PLATFORM, and also used for the
		/// placement offset when the platform is added.
		/// </summary>
		int platformDir_;

		Area platformArea_;

		/// <summary>
		/// When true, adding the platform also pays the add-floor cost and opens the platform's
		/// floor.
		/// </summary>
		bool platformAddFloor_;

		ItemData item_;

		/// <summary>
		/// Dialog ids stored in SubForm.dialogId_; _update compares against them to know which
		/// confirmation has returned.
		/// </summary>
		private const int DLGID_TESTLIMIT = 100;

		private const int DLGID_GET_TIME_FAILED = 99;

		private const int DLGID_STOCK_DOWN = 98;

		private const int DLGID_SITE_BANNER = 97;

		private const int DLGID_ADD_PLATFORM = 96;

		private const int DLGID_EXPAND_PLATFORM = 95;

		private const int DLGID_EXPAND_FLOOR_AREA = 94;

		private const int DLGID_BUILD_COIN = 93;

		private const int DLGID_EXPAND_SPEED_UP = 92;

		private const int DLGID_MISSION_SUSPEND = 91;

		java.util.Vector<object[]> touchQueue_;

		private const int MONTHLY_REPORT_FRAME_LENGTH = 100;

		private const int MONTHLY_REPORT_STEP_BALANCE = 0;

		private const int MONTHLY_REPORT_STEP_SEASON = 1;

		private const int MONTHLY_REPORT_INCOME = 0;

		private const int MONTHLY_REPORT_EXPENSE = 1;

		private const int MONTHLY_REPORT_MOVE_NUM = 2;

		private const int MONTHLY_REPORT_END = 3;

		int monthlyReportFrame_;

		int monthlyReportStep_;

		/// <summary>
		/// Three counters indexed by MONTHLY_REPORT_INCOME, MONTHLY_REPORT_EXPENSE and
		/// MONTHLY_REPORT_MOVE_NUM; MONTHLY_REPORT_END is the count.
		/// </summary>
		int[] monthlyReports_;

		java.util.Vector<Character> seasonTargets_;

		private const int BUILDING_INFO_FRAME_LENGTH = 240;

		int buildingInfoFrame_;

		/// <summary>
		/// Two groups of four RGB triples.
		/// </summary>
		private readonly int[][][] TIME_ZONE_COLORS = new int[][][]{new int[][]{new int[]{255, 240, 230}, new int[]{255, 255, 255}, new int[]{245, 220, 180}, new int[]{45, 75, 120}}, new int[][]{new int[]{140, 235, 255}, new int[]{140, 220, 255}, new int[]{240, 170, 110}, new int[]{45, 45, 85}}};

		public int[] timeZoneColors_;

		private const int KEY_BUILDING_MOVE_BUTTON = 0x2000000;

		private const int KEY_BUILDING_INFO_BUTTON = 0x4000000;

		private const int KEY_GAME_SPEED_BUTTON = 0x8000000;

		private const int KEYID_BUILDING_MOVE_BUTTON = 25;

		private const int KEYID_BUILDING_INFO_BUTTON = 26;

		public const int KEYID_GAME_SPEED_BUTTON = 27;

		public const int TIME_ZONE_COLOR_MAP = 0;

		public const int TIME_ZONE_COLOR_BG = 1;

		public const int TIME_ZONE_COLOR_END = 2;

		int camX_;

		int camY_;

		/// <summary>
		/// One flag per floor of the first map; UpdateDrawMapChips skips floors whose flag is
		/// false.
		/// </summary>
		public bool[] visibleFloor_;

		private const int VISIBLE_FLOOR_BUTTON_Y = 93;

		private const int VISIBLE_FLOOR_BUTTON_STEP = 14;

		/// <summary>
		/// Static view rectangle, shared by all instances; VIEW_W and VIEW_H are recomputed from
		/// the view size at the start of every _update.
		/// </summary>
		public static int VIEW_X = 0;

		public static int VIEW_Y = 0;

		public static int VIEW_W = 240;

		public static int VIEW_H = 240 - GameForm.VIEW_Y;

		private static readonly int[][] softLabels_ = new int[][]{new int[]{7, 8}, new int[]{22, 3}, new int[]{22, 3}, new int[]{0, 3}, new int[2], new int[]{0, 3}, new int[]{0, 3}, new int[]{17, 3}, new int[]{0, 3}, new int[]{0, 3}};

		bool captured_;

		int qualityBackup_;

		int drawWallBackup_;

		int adBackup_;

		public bool autoSave_;

		/// <summary>
		/// Wraps with % int.MaxValue: int.MaxValue - 1 plus 1 gives 0, so it never overflows.
		/// </summary>
		public int loopCounter_;

		int frame_;

		int frame2_;

		public int wait_;

		private int errFunc_;

		private int errLine_;

		public bool skipFrame_ = true;

		public UnityStandardAssets.ImageEffects.Blur blur_;

		/// <summary>
		/// Forms collected here are pushed at the start of the next Update that is not in a wait_
		/// countdown, and then the list is cleared.
		/// </summary>
		private java.util.Vector<kairo.unity.form.FormBase> delayForms_;

		private ext.util.BarGraph barGraph_;

		private java.util.Vector<GameForm.UpdateMethod> updateMethods_;

		private java.util.Vector<GameForm.DrawMethod> drawMethods_;

		MapChip selectedMapChip_;

		MapChip touchedChip_;

		public int lightAlpha_;

		bool isFrontCut_;

		java.util.Vector<MapChip> viewMapChips_;

		/// <summary>
		/// Rebuilt on every Update by UpdateDrawMapChips, which splits each visible chip into
		/// exactly one of these two lists.
		/// </summary>
		java.util.Vector<MapChip> dynamicMapChips_;

		java.util.Vector<MapChip> staticMapChips_;

		internal bool touchDragCamera_;

		internal bool touchBuildDrag_;

		internal kairo.unity.m3d4.util3d.Vector3D touchCameraSpeed_ = new kairo.unity.m3d4.util3d.Vector3D();

		internal kairo.unity.m3d4.util3d.Vector3D touchCameraDecimal_ = new kairo.unity.m3d4.util3d.Vector3D();

		internal java.util.Vector<int[]> touchCameraPoint_ = new java.util.Vector<int[]>();

		private int[] getScaleRange_tmp = new int[2];

		private int[] getCurCellLocation_tmp = new int[2];

		private int[] getCellLocation_tmp = new int[2];

		internal int[][] CHECK = new int[][]{new int[]{0, 1}, new int[]{1, 0}, new int[]{1, 1}};

		private int[] getBuildRoadLastLocation_result = new int[3];

		private static java.util.Vector<int[]> buildRoadLocations_tmp = new java.util.Vector<int[]>();

		java.util.Vector miniMenuList_;

		int miniMenuSelect_;

		int miniMenuFrame_;

		int miniMenuOffsetX_;

		bool hideMiniMenu_;

		private const int MINI_MENU_W = 50;

		private const int MINI_MENU_FRAME_LENGTH = 5;

		long nextTime_;

		int fpsCount_;

		int skipFps_;

		int fpsAveFocus_;

		bool frameSkip_;

		int aveFps_;

		int skipCount_;

		int frameSkipCount_;

		int[] fpsAve_ = new int[5];

		/// <summary>
		/// Update cycles through this list and multiplies the update count by the current entry;
		/// with the initial single entry {1} the multiplier is 1.
		/// </summary>
		int[] frameSkipList_ = new int[]{1};

		public override string ToString() {
			// errFunc_ is set to 1 while Update runs and to -1 when it finishes, so a string taken
			// in the middle of a frame shows 1.
			return string.Concat(new object[]{"GameForm: ", this.state_, ", ", this.errFunc_, ", ", this.errLine_});
		}

		public GameForm() : base(2) {
		}

		/// <summary>
		/// The order matters: the offscreen is prepared before SetCursor triggers a static render,
		/// and visibleFloor_ and the chip lists are allocated before UpdateDrawMapChips reads them.
		/// </summary>
		public override bool Init() {
			base.Init();
			this.scale_ = 100;
			this.pinchScaleValue_ = 120;
			this.InitOffscreen();
			// Restores the saved cursor; SetCursor clamps it to the map view and positions the
			// camera.
			this.SetCursor(this.apdat_.save_.ints[1], this.apdat_.save_.ints[2]);
			this.ChangeState(STATE_MAIN);
			app_.SetOrientation(0);
			// Writes back the current touch value for this key, defaulting to 0 when none is set.
			SetTouchValue(393216, this.GetTouchValue(393216, 0));
			this.isBuildTrack_ = false;
			this.buildDownX_ = 0;
			this.buildDownY_ = 0;
			this.buildLock_ = false;
			this.touchBuildDragFrame_ = 0;
			this.touchSkip_ = false;
			this.touchCursorRevision_ = false;
			this.focus_ = null;
			this.trackingFocus_ = false;
			this.trackingObjChipFocus_ = false;
			this.focusWait_ = 0;
			this.focusObjChipWait_ = 0;
			this.catchFrame_ = 0;
			this.catchStartCursorX_ = 0;
			this.catchStartCursorY_ = 0;
			Map map = this.apdat_.maps_[0];
			this.visibleFloor_ = new bool[map.floor_.Length];
			// Only the ground floor starts visible.
			this.SetVisibleOnlyOne(map.GetGroundFloorIndex());
			this.miniMenuSelect_ = -1;
			// Starts equal to MINI_MENU_FRAME_LENGTH.
			this.miniMenuFrame_ = 5;
			this.viewMapChips_ = new java.util.Vector<MapChip>();
			this.dynamicMapChips_ = new java.util.Vector<MapChip>();
			this.staticMapChips_ = new java.util.Vector<MapChip>();
			this.UpdateDrawMapChips();
			if (offscreen_ == null) {
				IApplication.GetCurrentApp().RunOnUiThread(delegate {
					offscreen_ = Offscreen.CreateOffscreen(DynamicRender, StaticRender, GetLayoutMethod, 0);
				}, true);
			}
			this.pinchScaleFrame_ = 40;
			// The blur is attached to the offscreen camera, so this depends on offscreen_ having
			// been created by the block above or by an earlier instance.
			if (blur_ == null) {
				UnityEngine.Camera component = offscreen_.gameObject.GetComponent<UnityEngine.Camera>();
				blur_ = component.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Blur>();
				blur_.blurShader = UnityEngine.Shader.Find("Hidden/BlurEffectConeTap");
				blur_.blurSpread = 1f;
				blur_.iterations = 1;
				blur_.enabled = false;
			}
			this.touchQueue_ = new java.util.Vector<object[]>();
			this.delayForms_ = new java.util.Vector<kairo.unity.form.FormBase>();
			this.timeZoneColors_ = new int[2];
			this.UpdateTimeZoneColor();
			this.barGraph_ = new BarGraph();
			// Twelve fixed sample values; index 11 highlights the last bar.
			this.barGraph_.ChangeValues(new int[]{1000, 2000, 3000, 4000, 2000, 500, -300, 100, 6000, 2000, -500, -3000});
			this.barGraph_.SetHighlightValueIndex(11);
			this.updateMethods_ = new java.util.Vector<GameForm.UpdateMethod>();
			this.drawMethods_ = new java.util.Vector<GameForm.DrawMethod>();
			this.monthlyReports_ = new int[3];
			this.seasonTargets_ = new java.util.Vector<Character>();
			this.apdat_.sysSave_.lngs[7] = AppData.GetTimeMillis();
			this.InitFpsBoost();
			return true;
		}

		public override bool Update() {
			// Autosave is deferred: the flag stays set until that system save slot reads 0, and
			// then one save runs.
			if (autoSave_ && apdat_.sysSave_.ints[36] == 0) {
				autoSave_ = false;
				apdat_.OnSaveGame(true);
			}
			base.Update();
			main.Shortcut.removeAllShortcuts();
			// While wait_ is positive the whole frame is skipped, including queued forms and
			// input; wait_ = 3 skips three Updates.
			if (this.wait_ > 0) {
				this.wait_--;
				if (this.wait_ <= 0) {
					this.wait_ = 0;
				}
				return true;
			}
			this.result_ = 0;
			foreach (kairo.unity.form.FormBase item in this.delayForms_) {
				base.Push(item);
			}
			this.delayForms_.RemoveAllElements();
			if (kairo.common.cfg.Config.DEBUG_CMD && this.canvas_.CheckKeyPulse(1)) {
				return this.formMan_.Push(new DebugForm());
			}
			PlayBgm();
			// One game step per frame normally, three when high-speed mode is open and switched
			// on, and 5 or 50 while the debug keys are held.
			int updateCount = 1;
			if (this.apdat_.IsHighspeedModeOpen() && this.apdat_.sysSave_.ints[23] == 1) {
				updateCount = 3;
			}
			if (kairo.common.cfg.Config.DEBUG && (this.canvas_.CheckKeyState(0x10) || this.canvas_.CheckKeyState(0x40))) {
				updateCount = kairo.common.cfg.Config.PTW ? 5 : 50;
			}
			this.errFunc_ = 1;
			this.errLine_ = 0;
			// The soft labels are checked in this order, and the first one pressed ends the frame.
			if (this.apdat_.IsPushSoftLabel(8)) {
				return base.Push(new SubForm(SubForm.TYPE_MENU));
			}
			if (this.apdat_.IsPushSoftLabel(7)) {
				return base.Push(new SubForm(6));
			}
			if (this.apdat_.IsPushSoftLabel(3)) {
				// Cancelling from STATE_BUILD pops the temporary form stack and pushes the popped
				// form back only if its id is 4.
				if (this.state_ == STATE_BUILD) {
					kairo.unity.form.FormBase formBase = this.formMan_.PopTmpStack();
					if (formBase != null && formBase.GetId() == 4) {
						base.Push(formBase);
					}
				} else if (this.state_ == STATE_CAPTURE) {
					this.FinishCapture();
				}
				this.ChangeState(STATE_MAIN);
				return true;
			}
			this.UpdateMiniMenu();
			// Mini menu picks below 4 open the menu with that entry preselected, and any higher
			// pick opens the mail box; resetting to -1 keeps it from firing again next frame.
			if (this.miniMenuSelect_ != -1) {
				if (this.miniMenuSelect_ < 4) {
					SubForm menuForm = new SubForm(SubForm.TYPE_MENU);
					menuForm.select_ = this.miniMenuSelect_;
					base.Push(menuForm);
				}
				else {
					base.Push(new SubForm(SubForm.TYPE_MAIL_BOX));
				}
				this.miniMenuSelect_ = -1;
				return true;
			}
			// The frame-skip multiplier applies only to the normal and high-speed counts, not to
			// the debug counts; a count of 3 with a list entry of 2 gives 6 iterations.
			if (updateCount == 1 || updateCount == 3) {
				this.CheckFpsBoost();
				this.frameSkipCount_ = (this.frameSkipCount_ + 1) % this.frameSkipList_.Length;
				updateCount *= this.frameSkipList_[this.frameSkipCount_];
			}
			// Later iterations stop as soon as another form is on top or _update returns false, so
			// a dialog pushed in one step halts the remaining steps.
			for (int i = 0; i < updateCount; i++) {
				if (!this.apdat_.IsTopForm(this)) {
					break;
				}
				if (!_update(i)) {
					break;
				}
			}
			this.UpdateDrawMapChips();
			if (!this.isPinch_ && this.pinchScaleFrame_ < 40) {
				this.pinchScaleFrame_++;
			}
			this.errFunc_ = -1;
			this.loopCounter_ = (this.loopCounter_ + 1) % int.MaxValue;
			return true;
		}

		/// <summary>
		/// A chip is dynamic when system save slot 35 is 0, so that everything redraws each frame,
		/// when the chip sets drawDynamic_, or when it has flag 65536 during a time zone that
		/// changes the background colour; every other non-empty chip is static.
		/// </summary>
		void UpdateDrawMapChips() {
			this.dynamicMapChips_.RemoveAllElements();
			this.staticMapChips_.RemoveAllElements();
			Map map = this.apdat_.map_;
			int floorCount = map.floor_.Length;
			bool isBackColorChange = this.IsBackColorChangeTimeZone();
			for (int i = 0; i < floorCount; i++) {
				if (this.visibleFloor_[i]) {
					int widthNum = map.GetWidthNum(i);
					int heightNum = map.GetHeightNum(i);
					MapChip[][] mapChips = map.GetMapChips(i);
					int yi = 0;
					while (yi < heightNum) {
						for (int j = 0; j < widthNum; j++) {
							MapChip item = mapChips[yi][j];
							if (!item.IsEmptyChip()) {
								if (this.apdat_.sysSave_.ints[35] == 0 || item.drawDynamic_ || (item.Check(65536) && isBackColorChange)) {
									this.dynamicMapChips_.Add(item);
								}
								else {
									this.staticMapChips_.Add(item);
								}
							}
						}
						yi++;
					}
				}
			}
		}

		/// <summary>
		/// Clamps the cursor to the map view minus a 6-unit margin, then centres the camera on it
		/// and clamps the camera to the view. With viewX_ = 0, viewW_ = 100, a game width of 40 and
		/// x = 90, the cursor stays 90 and camX_ = Clamp(70, 0, 60) = 60.
		/// </summary>
		public void SetCursor(int x, int y) {
			Map map = this.apdat_.maps_[0];
			int viewRight = map.viewX_ + map.viewW_;
			int viewBottom = map.viewY_ + map.viewH_;
			this.apdat_.save_.ints[1] = AppData.Clamp(x, map.viewX_, viewRight - 6);
			this.apdat_.save_.ints[2] = AppData.Clamp(y, map.viewY_, viewBottom - 6);
			this.camX_ = AppData.Clamp(this.apdat_.save_.ints[1] - this.GetGameWidth() / 2, map.viewX_, viewRight - this.GetGameWidth());
			// The bottom bound is applied last, so on a view shorter than the game height the
			// camera ends above viewY_.
			this.camY_ = AppData.ClampMin(this.apdat_.save_.ints[2] - this.GetGameHeight() / 2, map.viewY_);
			this.camY_ = AppData.ClampMax(this.camY_, viewBottom - this.GetGameHeight());
			this.UpdateStaticRender();
		}

		/// <summary>
		/// frameCount is the iteration index within one Update. A return of false tells Update to
		/// stop iterating, and a return of true lets it continue.
		/// </summary>
		private bool _update(int frameCount)
		{
			GameForm.VIEW_W = this.view_.GetGameWidth() - GameForm.VIEW_X;
			GameForm.VIEW_H = this.view_.GetGameHeight() - GameForm.VIEW_Y;
			if (this.dialog_ != null)
			{
				// A returned dialog is only resolved on the first iteration; later iterations of
				// the same frame skip it.
				if (frameCount > 0)
				{
					return true;
				}
				SubForm dlg = this.dialog_;
				// dialog_ is cleared before the result is read, so each dialog result is handled
				// only once.
				this.dialog_ = null;
				if (dlg.dialogId_ == DLGID_EXPAND_PLATFORM)
				{
					if (dlg.result_ == 0)
					{
						MapChip chip = dlg.mapchip_;
						Map a = chip.map_;
						// The expansion runs inside the payment callback, so the area changes only
						// after PayCost calls back. The direction comes from where the chosen chip
						// sits in the expandable rectangle.
						this.apdat_.PayCost(a.GetExpandCost(), 1, delegate(bool paid)
						{
							Platform platform = dlg.platform_;
							int dir = platform.LookUpDirInExpandableRect(chip.xi_, chip.yi_);
							chip.map_.ExpandArea(platform, dir);
							this.apdat_.save_.ints[23]++;
							this.ChangeState(STATE_MAIN);
						});
						return true;
					}
				}
				else if (dlg.dialogId_ == DLGID_EXPAND_FLOOR_AREA)
				{
					if (dlg.result_ == 0)
					{
						MapChip chip = dlg.mapchip_;
						Map b = chip.map_;
						this.apdat_.PayCost(b.GetExpandCost(), 1, delegate(bool paid)
						{
							ExpandableArea expandableArea = dlg.expandableArea_;
							int dir = expandableArea.LookUpDirInExpandableRect(chip.xi_, chip.yi_);
							chip.map_.ExpandArea(expandableArea, dir);
							this.apdat_.save_.ints[23]++;
							this.ChangeState(STATE_MAIN);
						});
						return true;
					}
				}
				else if (dlg.dialogId_ == DLGID_ADD_PLATFORM)
				{
					// The cost is the add-area cost plus the add-floor cost when a new floor is
					// opened as well.
					Map map = this.apdat_.maps_[0];
					if (dlg.result_ == 0)
					{
						int cost = map.GetAddAreaCost();
						if (this.platformAddFloor_)
						{
							cost += map.GetAddFloorCost();
						}
						this.apdat_.PayCost(cost, 1, delegate(bool paid)
						{
							if (this.platformAddFloor_)
							{
								this.apdat_.OpenFloor(this.platformArea_.floor_);
							}
							ext.util.Rect rect = this.platformArea_.rect_;
							int x = rect.x;
							int y = rect.y;
							int width = rect.width;
							// The platform is one row shorter than the area rect, and for
							// direction 2 it starts one row higher.
							int height = rect.height - 1;
							if (this.platformDir_ == 2)
							{
								y--;
							}
							// The same size as the area rect, but shifted left by width - 1 and up
							// by height - 1; a rect at x = 10 with width 4 gives x = 7.
							ext.util.Rect rect2 = new ext.util.Rect(rect.x - rect.width + 1, rect.y - rect.height + 1, rect.width, rect.height);
							map.ViewFlagOff(this.platformArea_.floor_, rect2, 1, new int[0]);
							ConstructArea constructArea = map.AddPlatform(this.platformArea_.id_, this.platformArea_.floor_, x, y, width, height, this.platformDir_);
							// Makes the new platform's floor visible so it is drawn straight away.
							this.visibleFloor_[this.platformArea_.floor_] = true;
							this.apdat_.save_.ints[24]++;
							// When a floor was opened, mail of category 0 is removed and the
							// camera moves to the new area before event 3 runs; otherwise event
							// 104 runs at once.
							if (this.platformAddFloor_)
							{
								MailManager.RemoveMailCategoryOf(0);
								int[] areaCenter = map.GetAreaCenter(constructArea.floor_, constructArea.rect_.ToDownRightAnchor());
								this.apdat_.Push(SubForm.CreateCameraMove(areaCenter, delegate
								{
									this.apdat_.ExecEvent(3, null, string.Empty, -1);
								}));
							}
							else
							{
								this.apdat_.ExecEvent(104, null, string.Empty, -1);
							}
							this.ChangeState(STATE_MAIN);
						});
						return true;
					}
				}
				else if (dlg.dialogId_ != DLGID_BUILD_COIN)
				{
					if (dlg.dialogId_ == DLGID_EXPAND_SPEED_UP)
					{
						if (dlg.result_ == 0)
						{
							// arg_ layout: [0] selects the skip cost (0 for adding an area,
							// anything else for expanding), and [1] to [4] are area type, floor,
							// area id and direction.
							int[] array = dlg.arg_ as int[];
							int coinCost;
							if (array[0] == 0)
							{
								coinCost = this.apdat_.map_.GetMapData().addAreaCostSkipCoinCost_;
							}
							else
							{
								coinCost = this.apdat_.map_.GetMapData().expandCostSkipCoinCost_;
							}
							// This overload returns whether payment succeeded, and construction
							// completes only then.
							if (this.apdat_.PayCost(coinCost, 2))
							{
								int areaType = array[1];
								int floor = array[2];
								int areaId = array[3];
								int dir = array[4];
								this.apdat_.map_.CompleteExpandConstruct(areaType, floor, areaId, dir);
							}
						}
					}
					else if (dlg.dialogId_ == DLGID_MISSION_SUSPEND && dlg.result_ == 0)
					{
						MissionManager.GetInstance().SuspendMission();
					}
				}
				else if (dlg.result_ == 0)
				{
					// A confirmed coin build retries Build or BuildRoad at the cursor with mode 2,
					// where a normal confirm uses mode 1.
					MapChip cursorChip = this.GetCursorChip(true);
					if (this.state_ == STATE_BUILD)
					{
						this.Build(cursorChip, 2);
					}
					else if (this.state_ == STATE_BUILD_ROAD)
					{
						this.BuildRoad(cursorChip, 2);
					}
				}
			}
			if (this.dialog_ != null)
			{
				return true;
			}
			// On later iterations, another form on top means a dialog or form was opened this
			// frame, so the remaining iterations are abandoned.
			if (frameCount > 0 && this.formMan_.GetTopForm() != this)
			{
				return false;
			}
			// Over six frames the cursor eases from its start point toward the target: 10 units
			// above the caught human's head, or 30 and 15 units past the chip's draw position.
			// Then catch mode returns to STATE_MAIN, or build tracking ends.
			if (this.state_ == STATE_CATCH || this.isBuildTrack_)
			{
				int cursorX = 0;
				int cursorY = 0;
				if (this.catchHuman_ != null)
				{
					cursorX = (int)this.catchHuman_.x_;
					cursorY = (int)this.catchHuman_.y_ - this.catchHuman_.GetHeight() - 10;
				}
				else
				{
					cursorX = this.catchMapChip_.drawX_ + 30;
					cursorY = this.catchMapChip_.drawY_ + 15;
				}
				cursorX = Graph.Easing(this.catchStartCursorX_, cursorX, 5, this.catchFrame_, 0);
				cursorY = Graph.Easing(this.catchStartCursorY_, cursorY, 5, this.catchFrame_, 0);
				this.SetCursor(cursorX, cursorY);
				this.cursorHideWait_ = 40;
				if (++this.catchFrame_ >= 6)
				{
					if (this.state_ == STATE_CATCH)
					{
						this.ChangeState(STATE_MAIN);
					}
					else
					{
						this.isBuildTrack_ = false;
					}
				}
			}
			// While build tracking is active the game simulation is paused.
			if (this.isBuildTrack_)
			{
				return true;
			}
			// Runs once per iteration, so a count of 3 advances the simulation three steps in one
			// frame.
			this.apdat_.game_.Update();
			if (this.state_ == STATE_MAIN)
			{
				// A true result ends this iteration early, skipping the popup, fever and frame
				// counter updates below.
				if (this.UpdateMain(frameCount))
				{
					return true;
				}
			}
			else if (this.state_ == STATE_BUILD || this.state_ == STATE_BUILD_ROAD || this.state_ == STATE_REPLACE)
			{
				if (this.buildEffectWait_ > 0)
				{
					this.buildEffectWait_--;
				}
				this.UpdateBuildingInfo();
				this.MoveCursor();
				// Models with flag 8192 cannot rotate, models with 0x400000 flip between
				// directions 1 and 2, and all others cycle 0 to 3, so direction 3 becomes 0.
				if (this.apdat_.IsPushSoftLabel(17, 0x40000000))
				{
					ChipModel chipModel = this.apdat_.chipModels_[this.buildNo_];
					if (!chipModel.Check(8192))
					{
						if (chipModel.Check(0x400000))
						{
							if (this.buildDir_ == 1)
							{
								this.buildDir_ = 2;
							}
							else
							{
								this.buildDir_ = 1;
							}
						}
						else
						{
							this.buildDir_ = (this.buildDir_ + 1) % 4;
						}
						this.UpdateStaticRender();
					}
				}
				else if (this.apdat_.IsPushSoftLabel(22))
				{
					this.ChangeState(STATE_MAIN);
					// Leaving build mode saves immediately when that system save slot is 0.
					if (this.apdat_.sysSave_.ints[36] == 0)
					{
						this.apdat_.OnSaveGame(true);
					}
					return true;
				}
				if (this.canvas_.CheckKeyPulse(2))
				{
					return base.Push(SubForm.CreateBuildInfo(this.apdat_.chipModels_[this.buildNo_]));
				}
				if (this.canvas_.CheckKeyPulse(4))
				{
					return base.Push(SubForm.CreateAffinityList(this.apdat_.chipModels_[this.buildNo_]));
				}
				MapChip cursorChip2 = this.GetCursorChip(true);
				// The build effect is cancelled once the cursor leaves the chip it was shown on,
				// or points at no chip.
				if (cursorChip2 == null || (this.buildEffectWait_ > 0 && (cursorChip2.xi_ != this.buildEffectX_ || cursorChip2.yi_ != this.buildEffectY_)))
				{
					this.buildEffectWait_ = 0;
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					if (this.state_ == STATE_BUILD)
					{
						this.Build(cursorChip2, 1);
					}
					else if (this.state_ == STATE_BUILD_ROAD)
					{
						// Road building takes two confirms: the first records the start chip and
						// shows a popup, and the second lays road up to the cursor chip.
						if (this.buildRoadStartX_ == -1)
						{
							if (cursorChip2 == null)
							{
								return true;
							}
							this.buildRoadStartFloor_ = cursorChip2.floor_;
							this.buildRoadStartX_ = cursorChip2.xi_;
							this.buildRoadStartY_ = cursorChip2.yi_;
							PopupSystem instance = PopupSystem.GetInstance();
							instance.RemoveAllInfinityPopups();
							instance.CreatePopup(Popup.Type.Assist, 28, "どこまで敷きますか?", true, string.Empty, new object[0]);
						}
						else
						{
							this.BuildRoad(cursorChip2, 1);
						}
					}
					else if (this.state_ == STATE_REPLACE)
					{
						this.Replace(cursorChip2);
					}
				}
			}
			else if (this.state_ == STATE_DESTRUCT)
			{
				this.MoveCursor();
				MapChip cursorChip3 = this.GetCursorChip(true);
				// Info and affinity lists open only for a selectable chip that has a building and
				// lacks flag 0x1000000.
				if (cursorChip3 != null && cursorChip3.building_ != null && this.IsSelectable(cursorChip3) && !cursorChip3.Check(0x1000000))
				{
					if (this.canvas_.CheckKeyPulse(2))
					{
						return base.Push(SubForm.CreateBuildInfo(cursorChip3.building_.model_));
					}
					if (this.canvas_.CheckKeyPulse(4))
					{
						return base.Push(SubForm.CreateAffinityList(cursorChip3.building_.model_));
					}
				}
				if (cursorChip3 == null || (this.buildEffectWait_ > 0 && (cursorChip3.xi_ != this.buildEffectX_ || cursorChip3.yi_ != this.buildEffectY_)))
				{
					this.buildEffectWait_ = 0;
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					this.Destruct(cursorChip3);
				}
			}
			else if (this.state_ == STATE_EXPAND)
			{
				this.MoveCursor();
				this.apdat_.resGame2_.seb[5].Frame();
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					MapChip cursorChip4 = this.GetCursorChip(false);
					if (cursorChip4 == null)
					{
						return true;
					}
					int modelId = cursorChip4.GetModelId(false);
					Map map = cursorChip4.map_;
					// Expansion needs the chip's area to be expandable and its floor state to be
					// non-zero.
					if (map.IsExpandableArea(cursorChip4.expandableAreaId_, cursorChip4.floor_) && map.GetFloorState(cursorChip4.floor_) != 0)
					{
						// In expand mode a hidden chip or model 54 is tried against a platform
						// first, then a floor area. The dialog is kept in dialog_ so its result is
						// handled at the top of a later _update.
						if (this.expandMode_ == 0 && modelId.IsAny(new int[]{this.apdat_.hideChip_, 54}))
						{
							Platform platform = map.LookUpPlatformInExpandableRect(cursorChip4);
							if (platform != null)
							{
								this.dialog_ = this.MakeExpandPlatformDialog(platform, cursorChip4);
								return base.Push(this.dialog_);
							}
							ExpandableArea expandableArea = map.LookUpFloorAreaInExpandableRect(cursorChip4);
							if (expandableArea != null)
							{
								this.dialog_ = this.MakeExpandFloorAreaDialog(expandableArea, cursorChip4);
								return base.Push(this.dialog_);
							}
						}
						else if (this.expandMode_ == 1 && modelId == this.apdat_.expandableChip_ && cursorChip4.expandableAreaId_ < map.floor_[cursorChip4.floor_].openedAreasNum_)
						{
							return base.Push(SubForm.CreateExpand(cursorChip4));
						}
					}
				}
			}
			else if (this.state_ == STATE_PLATFORM)
			{
				if (this.canvas_.CheckKeyRepeat(262144) || this.canvas_.CheckKeyRepeat(65536))
				{
					Map map2 = this.apdat_.maps_[0];
					if (!map2.IsLastPlatformArea(this.platformArea_))
					{
						// Any direction other than 2 becomes 2 and 2 becomes 0. The last platform
						// area keeps its direction.
						this.platformDir_ = ((this.platformDir_ != 2) ? 2 : 0);
						int floor = this.platformArea_.floor_;
						map2.PreviewExpandPlatform(this.platformArea_.id_, floor, this.platformDir_);
						this.CheckPlatformDir();
					}
				}
				else if (this.canvas_.CheckKeyPulse(1048576))
				{
					Map map3 = this.apdat_.maps_[0];
					this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("ホームを追加します") + "\n" + MyFormBase.LT("費用") + " <pic=money>" + MyFormBase.YEN("万", map3.GetAddAreaCost() + (this.platformAddFloor_ ? map3.GetAddFloorCost() : 0)), "決定", 0, "確認");
					this.dialog_.dialogId_ = DLGID_ADD_PLATFORM;
					base.Push(this.dialog_);
					// Returning false ends the iteration loop so no further steps run behind the
					// dialog.
					return false;
				}
			}
			else if (this.state_ == STATE_CHIP_SELECT)
			{
				this.UpdateChipSelect();
			}
			else if (this.state_ == STATE_CAPTURE)
			{
				// Once a capture has been taken, nothing else in the capture state runs.
				if (this.captured_)
				{
					return true;
				}
				this.MoveCursor();
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					this.Capture();
					return true;
				}
			}
			// Popups and the fever gauge freeze during capture, and fever itself advances only in
			// STATE_MAIN.
			if (this.state_ != STATE_CAPTURE)
			{
				PopupSystem.GetInstance().Update();
				this.apdat_.game_.UpdateFeverGauge();
			}
			if (this.state_ == STATE_MAIN)
			{
				this.apdat_.game_.UpdateFever();
			}
			this.frame_ = (this.frame_ + 1) % int.MaxValue;
			this.frame2_ = (this.frame2_ + 1) % int.MaxValue;
			return true;
		}

		/// <summary>
		/// Applies only to the first or last area on a floor directly above or below the ground
		/// floor. A warning is shown when the ground platform for the same area id faces another
		/// way, or when no ground platform exists but a ground construct area does and the
		/// direction is 2. Otherwise the warning is removed, using its own text as the key.
		/// </summary>
		private void CheckPlatformDir() {
			Map map = this.apdat_.map_;
			if (map.IsFirstArea(this.platformArea_) || map.IsLastArea(this.platformArea_)) {
				bool cannotConnectStairs = false;
				int floor = this.platformArea_.floor_;
				int groundFloorIndex = map.GetGroundFloorIndex();
				if (floor == groundFloorIndex + 1 || floor == groundFloorIndex - 1) {
					Platform platform = map.GetPlatform(this.platformArea_.id_, groundFloorIndex);
					if (platform != null && platform.dir_ != this.platformDir_) {
						cannotConnectStairs = true;
					} else {
						ConstructArea constructArea = map.SearchConstructArea(0, groundFloorIndex, this.platformArea_.id_, 0);
						if (constructArea != null && this.platformDir_ == 2) {
							cannotConnectStairs = true;
						}
					}
				}
				string text = "この向きは1Fと階段がつながりません…";
				PopupSystem instance = PopupSystem.GetInstance();
				if (cannotConnectStairs) {
					instance.CreatePopup(Popup.Type.Assist, 28, text, false, string.Empty, new object[0]);
				} else {
					instance.RemovePopup(text);
				}
			}
		}
	}
}
