using System;
using java.util;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using form;
using ext.util;

namespace main {
/// <summary>
/// AppData の中核: フィールド・セーブ番号・表・インスタンス・新規ゲーム・サウンド。
/// 他の部品(AppData.EventsAndClock.cs 他 5 つ)が使い、どこにも宣言されていないものをここにまとめる。
/// </summary>
public partial class AppData {

	//-----------------------------------------------------------------
	// インスタンス
	//-----------------------------------------------------------------
	private static AppData instance_;

	public static AppData GetInstance() {
		if (instance_ == null) {
			new AppData();		// コンストラクタ内で instance_ を設定する
		}
		return instance_;
	}

	private AppData() {
		// フォームやデータのコンストラクタが GetInstance() を呼ぶので先に登録する
		instance_ = this;
		apdat_ = this;
		Lib.Setup(this);
		formMan_ = FormManager.GetInstance();
		canvas_ = Canvas.GetInstance();
		InitSystemSaveData();
		game_ = new Game();
		delayEvents_ = new Vector<DelayEvent>();
		customerLevelUpPopupBuffer_ = new Vector<int[]>();
		collectFukidashis_ = new Vector<int[]>();
		presentPopups_ = new Vector<int[]>();
		fareUpPopupBuffer_ = new Vector<int[]>();
		zsortObjects_ = Lib.CreateIntDoubleArray(128, 16, 0);
		frmBoot_ = new BootForm();
		frmTitle_ = new TitleForm();
		frmGame_ = new GameForm();
	}

	/// <summary>自分自身(他の部品が apdat_. で参照する)</summary>
	public AppData apdat_;
	public FormManager formMan_;
	public Canvas canvas_;

	//-----------------------------------------------------------------
	// フォーム
	//-----------------------------------------------------------------
	public BootForm frmBoot_;
	public TitleForm frmTitle_;
	public GameForm frmGame_;

	//-----------------------------------------------------------------
	// セーブデータ
	//-----------------------------------------------------------------
	/// <summary>システムセーブ(全駅共通)</summary>
	public Property sysSave_;
	/// <summary>ゲームセーブ(駅ごと)</summary>
	public Property save_;
	/// <summary>現在のセーブスロット(=マップデータID)</summary>
	public static int currentSaveSlot_;
	public int saveLine_;
	public bool autoSave_;
	public bool loadAfterSave_;
	public bool reservedAllInit_;
	public readonly object SaveSystemLockObj_ = new object();
	public string platform_ = "android";

	/// <summary>駅のスロット数(レコード 1..10)</summary>
	public const int SLOT_MAX = 10;

	// --- システムセーブ ints ---
	public const int SYSSAVEI_SOUND_SE = 4;
	public const int SYSSAVEI_CURRENT_SAVE = 6;
	public const int COIN = 16;
	public const int SYSSAVEI_LAST_SAVE_SLOT = 17;
	public const int FOUND_RESEARCHER = 24;
	public const int FOUND_EXISTENCE = 25;
	public const int SYSSAVEI_GAME_VER = 42;
	public const int SYSSAVEI_SAVE_DATA_VERSION = 43;
	public const int SYSSAVEI_FLAGS = 44;
	public const int SYSSAVEI_RESOURCE_VERSION = 45;
	public const int SYSSAVEI_TUTORIAL = 46;
	public const int OPEN_SLOT_NUM = 47;
	public const int FLAGS_RESOURCE_DOWNLOADED = 1;
	// --- システムセーブ lngs ---
	public const int SAVEDATAL_HIGH_SCORE = 0;
	public const int SAVEDATAL_HIGH_SCORE_NET = 1;
	public const int SAVEDATAL_HIGH_SCORE_MONEY = 2;
	public const int SAVEDATAL_HIGH_SCORE_MONEY_NET = 3;
	public const int SYSSAVEL_PLAY_START_TIME = 7;
	public const int SYSSAVEL_TOTAL_PLAY_TIME = 8;
	// --- システムセーブ strs ---
	public const int SYSSAVES_ERROR = 4;
	// --- システムセーブ bins ---
	public const int SYSSAVEB_BRIRILIN_SERVICE = 0;
	public const int SYSSAVE_B_IMAGE_ATLAS = 1;
	public const int SYSSAVEB_GAME = 2;
	public const int SYSSAVEB_MAIL_BLOCK = 3;
	public const int SYSSAVEB_CHARACTER_DATA = 4;
	public const int SYSSAVEB_CHIPMODEL_DATA = 5;
	public const int SYSSAVEB_ITEM_DATA = 6;
	public const int SYSSAVEB_CARMODEL_DATA = 7;
	public const int SYSSAVEB_RESEARCH_DATA = 8;
	public const int SYSSAVEB_EVENT_DATA = 9;
	public const int SYSSAVEB_TUTO_DATA = 10;
	public const int SYSSAVEB_MISSION_DATA = 11;
	// --- 駅ごとの概要(sysSave_.pros[マップデータID]) ---
	public const int SAVESLOTI_DATE = 1;		// -1 ならセーブなし
	public const int SAVESLOTI_YEAR = 3;
	public const int SAVESLOTI_POP = 11;
	public const int SAVESLOTI_MONTH = 16;
	public const int SAVESLOTS_FUNDS = 2;
	public const int SAVESLOTB_BUILD_HISTORY = 0;
	public const int SYSMAP_B_BUILD_HISTORY = 0;

	// --- ゲームセーブ ints ---
	public const int SAVEI_VERSION = 0;
	public const int MONTH = 10;
	public const int SAVEI_MONTH = 10;
	public const int POPULATION = 18;
	public const int SAVEI_POP = 18;
	public const int TOWN_LEVEL = 22;
	public const int SAVEI_POP_EVENT_PROGPROP = 22;	// 人口イベントの進行 = タウンレベル
	public const int RIDE_NUM = 30;
	public const int TOTAL_EXIT_NUM = 31;
	public const int FOUND_CHARACTER_NUM = 33;
	public const int SAVEI_DAY = 34;			// 日付は持たない(1日=1か月)ので常に 0
	public const int SAVEI_GAME_MODE = 35;
	public const int SAVEI_PRIORITY = 39;
	public const int MAX_PASSENGER = 45;
	public const int DEF_GAMEMODE_SHINKIGIZI = 1;
	// --- ゲームセーブ strs ---
	public const int SAVES_NAME = 0;
	// --- ゲームセーブ bins ---
	public const int SAVEB_MAP = 0;
	public const int SAVEB_TRAIN = 1;
	public const int SAVEB_BALANCE = 2;
	public const int SAVEB_CUSTOMER = 3;
	public const int SAVEB_GAME = 4;
	public const int SAVEB_RESEARCH = 5;
	public const int SAVEB_MAIL = 6;
	public const int SAVEB_DELAY_EVENT = 7;
	public const int SAVEB_MAN = 8;
	public const int SAVEB_BRIRILIN_SERVICE = 9;
	public const int SAVEBIN_SAVE_CHAR = 10;
	public const int SAVEBIN_SAVE_CHIPMODEL = 11;
	public const int SAVEBIN_SAVE_ITEM = 12;
	public const int SAVEBIN_SAVE_CARMODEL = 13;
	public const int SAVEBIN_SAVE_ROUTE = 14;
	public const int SAVEBIN_SAVE_RESEARCH = 15;
	public const int SAVEBIN_SAVE_MAP_LIST = 16;
	public const int SAVEBIN_SAVE_EVENT = 17;
	public const int SAVEBIN_SAVE_SEASON_EVENT = 18;

	// --- 初期値 ---
	public static readonly Property[] defSaveP_ = new Property[0];
	public static readonly int[] defSaveI_ = MakeDefSaveI();
	public static readonly long[] defSaveL_ = new long[8];
	public static readonly string[] defSaveS_ = { "", "", "", "" };
	public static readonly byte[][] defSaveB_ = MakeEmptyBins(20);

	public static readonly Property[] defSysSaveP_ = MakeDefSlots();
	public static readonly int[] defSysSaveI_ = MakeDefSysSaveI();
	public static readonly long[] defSysSaveL_ = MakeDefSysSaveL();
	public static readonly string[] defSysSaveS_ = { "", "", "", "", "", "" };
	public static readonly byte[][] defSysSaveB_ = MakeEmptyBins(12);

	private static int[] MakeDefSaveI() {
		int[] ints = new int[64];
		ints[22] = 1;		// タウンレベル
		return ints;
	}

	private static int[] MakeDefSysSaveI() {
		int[] ints = new int[64];
		ints[3] = 3;		// BGM 音量
		ints[4] = 3;		// SE 音量
		ints[5] = 30;		// 登録までの起動回数
		ints[18] = 1;		// レビュー未
		ints[19] = 1;		// レビューのコイン未受け取り
		ints[20] = 1;		// 広告なし
		ints[37] = 1;		// フォロー未
		ints[38] = 1;		// フォローのコイン未受け取り
		ints[39] = 1;		// 高速モード未購入
		ints[SYSSAVEI_GAME_VER] = -1;
		ints[SYSSAVEI_SAVE_DATA_VERSION] = 1;
		ints[OPEN_SLOT_NUM] = 1;
		return ints;
	}

	private static long[] MakeDefSysSaveL() {
		long[] lngs = new long[16];
		lngs[9] = 1000;		// 所持金(万)
		return lngs;
	}

	private static Property[] MakeDefSlots() {
		Property[] slots = new Property[SLOT_MAX];
		for (int i = 0; i < slots.Length; i++) {
			int[] ints = new int[20];
			ints[SAVESLOTI_DATE] = -1;
			slots[i] = new Property(null, ints, new long[2], new string[] { "", "", "" }, MakeEmptyBins(1));
		}
		return slots;
	}

	private static byte[][] MakeEmptyBins(int num) {
		byte[][] bins = new byte[num][];
		for (int i = 0; i < num; i++) {
			bins[i] = new byte[0];
		}
		return bins;
	}

	//-----------------------------------------------------------------
	// ゲームの状態
	//-----------------------------------------------------------------
	public Game game_;
	public Map map_;
	private Map[] maps_tmp_ = new Map[1];
	/// <summary>マップ(1 駅 1 マップなので常に map_ の 1 つ)</summary>
	public Map[] maps_ {
		get { maps_tmp_[0] = map_; return maps_tmp_; }
	}
	public Vector<DelayEvent> delayEvents_;
	public int eventParam_ = -1;
	public int[] buildHistory_;
	public int[][] customerSlots_;
	public int[][] ranking_;
	public Vector<int[]> customerLevelUpPopupBuffer_;
	public Vector<int[]> collectFukidashis_;
	public Vector<int[]> presentPopups_;
	public Vector<int[]> fareUpPopupBuffer_;
	public Vector<int> createHuman_tmp = new Vector<int>();
	public Vector<int> facilityIndices = new Vector<int>();
	public Vector<int> facilityScores = new Vector<int>();

	//-----------------------------------------------------------------
	// リソース
	//-----------------------------------------------------------------
	public ResourceManager resCom_;
	public ResourceManager resCom2_;
	public ResourceManager resBody_;
	public ResourceManager resHead_;
	public ResourceManager resTrain_;
	public ResourceManager resFukidashi_;
	public ResourceManager resGame_;
	public ResourceManager resGame2_;
	public ResourceManager resGadget_;
	public ResourceManager resChip_;
	public ResourceManager resSound_;
	public Graphics graOffScreen_;
	public Image imgOffScreen_;

	/// <summary>季節ごとのマップチップ素材のレコード番号(春夏秋冬)</summary>
	public static readonly int[] SEASON_CHIPS = { 20, 21, 22, 23 };
	/// <summary>リソース名 [1][n]=レコードストア 1 のレコード n</summary>
	public static readonly string[][] RSFILENAMESS = {
		new string[] { "data", "image", "sound" },
		new string[] { "0.dat", "1.dat", "sound.dat", "3.dat", "4.dat", "5.dat", "6.dat", "7.dat", "8.dat", "9.dat", "10.dat", "11.dat",
			"12.dat", "13.dat", "14.dat", "15.dat", "16.dat", "17.dat", "18.dat", "19.dat", "20.dat", "21.dat", "22.dat", "23.dat" },
	};

	//-----------------------------------------------------------------
	// データ
	//-----------------------------------------------------------------
	public ChipModel[] chipModels_;
	public MapData[] mapList_;
	public EventMessage[] eventMsgs_;
	public Talk[] talks_;
	public News[] news_;
	public Manual[] manuals_;
	public ItemData[] itemData_;
	public Character[] characters_;
	public CharaEventData[] charaEventData_;
	public MailData[] mailData_;
	public CarModel[] carModels_;
	public EventData[] eventData_;
	public RouteData[] routeData_;
	public ResearchData[] researchData_;
	public AffinityData[] affinityData_;
	public MapGroup[] mapGroup_;
	public TraderData[] traders_;
	public SkillData[] skillData_;
	public RankingData[] rankingData_;
	public PopEventData[] popEventData_;
	public MissionData[] missionData_;
	public SeasonBonusData[] seasonBonusData_;
	public SeasonEventData[] seasonEventData_;
	public MapTextData[] mapTextData_;
	public TutorialData[] tutorialData_;
	/// <summary>[チップID] = そのチップが chipModel1_ の相性データID</summary>
	public int[][] affinityTable_;
	// 特殊チップID (BootForm が探す)
	public int hideChip_;
	public int wildChip_;
	public int expandableChip_;
	public int floorChip_;
	public int atriumChip_;
	public int destructChip_;

	/// <summary>チップモデルのフラグ</summary>
	public enum ChipFlag {
		DEV_LAND = ChipModel.FLAG_WILD,
		EXTENDABLE = ChipModel.FLAG_EXPANDABLE,
		ATRIUM = ChipModel.FLAG_ATRIUM,
		KN_DESTROY = ChipModel.FLAG_DESTRUCT,
	}

	/// <summary>支払い通貨(PayCost / CheckCost の currency)</summary>
	public static class CostPayer {
		public const int Point = 0;
		public const int Money = 1;
		public const int Coin = 2;
	}

	/// <summary>季節(save_.ints[9])</summary>
	public static class SeasonCategory {
		public const int Spring = 0;
		public const int Summer = 1;
		public const int Autumn = 2;
		public const int Winter = 3;
	}

	public static readonly string[] SEASON_STRS = { "春", "夏", "秋", "冬" };
	public static readonly string[] ResearchStrs = { "車両", "施設", "街" };
	public static readonly string[] AttributeStrs = { "なし", "グルメ", "ショッピング", "レジャー", "ビジネス", "カルチャー", "ファッション" };
	public static readonly string[] ATTRIBUTE_PIC_KEYS = { "attr_00", "attr_01", "attr_02", "attr_03", "attr_04", "attr_05", "attr_06" };
	/// <summary>通貨アイコン(resCom_ の seb): ポイント, お金, コイン</summary>
	public static readonly int[] CURRENCY_ICONS = { 50, 34, 55 };
	/// <summary>足りない時のイベント(通貨ごと)</summary>
	public readonly int[] NOT_ENOUGH_EVENTS = { 4, 5, 8 };
	/// <summary>回収の種類(CollectReward: 1 利用料 2 ポイント 4 人口)ごとの季節ボーナスの種類(SeasonBonusData.TYPE_COLLECT_*)。3 は回収しない</summary>
	public readonly int[] REWARD_SEASON_BONUS_TYPES = { SeasonBonusData.TYPE_COLLECT_RENT_UP, SeasonBonusData.TYPE_COLLECT_CHARGE_UP, SeasonBonusData.TYPE_COLLECT_POINT_UP, -1, SeasonBonusData.TYPE_COLLECT_POPULATION_UP };

	// --- 比較(スクリプト条件) ---
	public const int COMP_OVER_UP = Script.COMPARA_OVER_UP;
	public const int COMP_OVER = Script.COMPARA_OVER;
	public const int COMP_UNDER = Script.COMPARA_UNDER;
	public const int COMP_LESS = Script.COMPARA_LESS;
	public const int COMP_EQUAL = Script.COMPARA_EQUAL;
	public const int COMP_NOT_EQUAL = Script.COMPARA_NOT_EQUAL;

	// --- メニュー ---
	public const int MENU_TYPE_TITLE = 0;

	/// <summary>広告を消すまでの時間(24時間)</summary>
	public const long AD_TIME_MILLIS = 24L * 60 * 60 * 1000;

	//-----------------------------------------------------------------
	// 描画
	//-----------------------------------------------------------------
	public static readonly int ColorBlack = Graphics.GetColorOfRGB(0, 0, 0);
	public static readonly int ColorWhite = Graphics.GetColorOfRGB(255, 255, 255);
	public static readonly int ColorRed = Graphics.GetColorOfRGB(255, 0, 0);
	public static readonly int ColorBlue = Graphics.GetColorOfRGB(0, 0, 255);
	public static readonly int ColorYellow = Graphics.GetColorOfRGB(255, 255, 0);
	public static readonly int ColorBrown = Graphics.GetColorOfRGB(128, 64, 0);
	public static readonly int ColorGray = Graphics.GetColorOfRGB(128, 128, 128);
	public static readonly int ColorDarkGray = Graphics.GetColorOfRGB(64, 64, 64);
	public static readonly int ColorLightGray = Graphics.GetColorOfRGB(192, 192, 192);
	public static readonly int DEF_COLOR_BLACK = Graphics.GetColorOfRGB(30, 30, 30);
	public static readonly int DEF_COLOR_WHITE = Graphics.GetColorOfRGB(255, 255, 255);
	public static readonly int DEF_CURSOR_COLOR = Graphics.GetColorOfRGB(255, 128, 0);
	public readonly int COLOR_COMMAND_BG = Graphics.GetColorOfRGB(80, 60, 40);
	public readonly int COLOR_COMMAND_TEXT = Graphics.GetColorOfRGB(255, 255, 255);
	public readonly int DEF_SCROLL_BAR_BG_COLOR = Graphics.GetColorOfRGB(224, 206, 166);
	public readonly int DEF_SCROLL_BAR_BORDER_COLOR = Graphics.GetColorOfRGB(77, 62, 56);
	public readonly int DEF_SCROLL_BAR_KNOB_BG_COLOR = Graphics.GetColorOfRGB(255, 160, 64);
	public readonly int DEF_SCROLL_BAR_KNOB_BORDER_COLOR = Graphics.GetColorOfRGB(128, 64, 0);
	/// <summary>チケット上限(TICKET_MAX)</summary>
	public const int RESCOM_SEB_NUM18 = 999;
	/// <summary>青の成分</summary>
	public const int RESCOM_SEB_NUM_S_02_BLUE_X2 = 255;
	public const int RESCOM_SEB_EVENT_CHARAS = 143;

	/// <summary>ウィンドウの大きさ [種類] = {幅, 高さ}</summary>
	public static readonly int[][] WINDOW_SIZES = {
		new int[] { 240, 320 },
		new int[] { 222, 191 },
		new int[] { 180, 180 },
		new int[] { 214, 118 },
		new int[] { 222, 140 },
	};
	/// <summary>ウィンドウの素材(resCom2_ の seb)</summary>
	public readonly int[] WINDOW_SEBS = { 0, 1, 2, 3, 4 };

	public int frame_;
	public int windowFrame_;
	public int depthLayerMax_;
	public int depthRate_ = 100;
	public bool showHpCost_;
	public bool timezoneColorEnable_ = true;
	public int[][] zsortObjects_;
	public int zsortObjectSize_;
	public int[][] fukidashiSprites_;
	public int[] crossPointTmp_ = new int[2];
	public int[] drawCommand_tmp = new int[4];
	public int[] getBRectSeb_tmp = new int[4];
	public int[] getCellCenter_tmp = new int[2];
	public int[] getCellLocation_tmp = new int[2];
	public int[] getEvenlyDivisionArea_tmp_ = new int[2];
	public int[] getIsometricView_tmp = new int[2];
	public int[] getOrderPosition_tmp = new int[3];
	public int[] transormTopView_tmp = new int[2];
	public static long drawTime_;
	public static long updateTime_;

	//-----------------------------------------------------------------
	// ソフトキー
	//-----------------------------------------------------------------
	/// <summary>ソフトキーのラベル(softkey.txt で各言語に置換される)</summary>
	public static readonly string[] softLabels_ = {
		"", "はい", "終了", "戻る", "いいえ", "決定", "購入", "セーブ",
		"メニュー", "次へ", "前へ", "ｻｲﾄ", "ランキング", "送信", "設定", "再送",
		"フレンド", "回転", "撤去", "切替", "中止", "次", "完了", "ショップコード",
		"閉じる",
	};
	private const int KEY_SOFT1 = 1 << 21;
	private const int KEY_SOFT2 = 1 << 22;

	public bool IsPushSoftLabel(int label) {
		return IsPushSoftLabel(label, 0);
	}

	/// <summary>そのラベルのソフトキー(または key)が押されたか</summary>
	public bool IsPushSoftLabel(int label, int key) {
		string s = softLabels_[label];
		if (key != 0 && canvas_.CheckKeyPulse(key)) return true;
		if (canvas_.CheckKeyPulse(KEY_SOFT1) && s.Equals(canvas_.GetSoftLabelL())) return true;
		if (canvas_.CheckKeyPulse(KEY_SOFT2) && s.Equals(canvas_.GetSoftLabelR())) return true;
		return false;
	}

	//-----------------------------------------------------------------
	// フォーム
	//-----------------------------------------------------------------
	public bool IsTopForm(FormBase form) {
		return formMan_.GetTopForm() == form;
	}

	public void Push(FormBase form) {
		formMan_.Push(form);
	}

	//-----------------------------------------------------------------
	// ゲームの開始
	//-----------------------------------------------------------------
	/// <summary>ゲームデータを初期化する(ロード・ニューゲームの前)</summary>
	public void InitGameData() {
		game_ = new Game();
		delayEvents_ = new Vector<DelayEvent>();
		eventParam_ = -1;
		customerLevelUpPopupBuffer_ = new Vector<int[]>();
		collectFukidashis_ = new Vector<int[]>();
		presentPopups_ = new Vector<int[]>();
		fareUpPopupBuffer_ = new Vector<int[]>();
		zsortObjectSize_ = 0;
		if (chipModels_ == null) {
			return;		// データ未ロード(起動前)
		}
		foreach (BaseData[] list in new BaseData[][] {
			characters_, chipModels_, itemData_, carModels_, routeData_, researchData_,
			mapList_, eventData_, seasonEventData_, tutorialData_, missionData_, mailData_ }) {
			if (list == null) continue;
			foreach (BaseData d in list) {
				if (d != null) d.NewGame();
			}
		}
		InitTargetCustomerSlot();
		InitBuildHistory();
	}

	/// <summary>新しく駅を始める</summary>
	public bool NewGame(int mapDataId, bool firstGame) {
		try {
			currentSaveSlot_ = mapDataId;
			sysSave_.ints[SYSSAVEI_CURRENT_SAVE] = mapDataId;
			AllInit();
			InitGameData();
			InitMenuState();
			save_ = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
			// 全駅共通データ(図鑑など)を引き継ぐ
			if (sysSave_.bins[SYSSAVEB_CHARACTER_DATA].Length > 0) {
				LoadShareData();
			}
			MapData md = mapList_[mapDataId];
			save_.ints[SAVEI_GAME_MODE] = firstGame ? DEF_GAMEMODE_SHINKIGIZI : 0;
			save_.ints[SAVEI_POP] = popEventData_[0].population_[mapDataId];	// タウンレベル 1 の人口 (マップの人口はロード時の下限)
			save_.strs[SAVES_NAME] = GetStationName(mapDataId);	// 駅選択で付けた名前
			save_.ints[SAVEI_MONTH] = 3;		// 4月から
			save_.ints[9] = GetSeason();
			map_ = new Map();
			map_.Create(md);
			sysSave_.ints[SYSSAVEI_TUTORIAL] = firstGame ? 1 : 0;
			sysSave_.lngs[SYSSAVEL_PLAY_START_TIME] = GetTimeMillis();
			ChangeResolution();
			ChangeHumanDrawCut();
			_saveGame();
			return true;
		} catch (Exception e) {
			kairo.unity.util.Log.Info(e);
			return false;
		}
	}

	/// <summary>画像アトラス情報の初期化(バージョンアップ時は前回のヒントを捨てる)</summary>
	public void InitImageAtlas(bool reset) {
		if (reset) {
			sysSave_.bins[SYSSAVE_B_IMAGE_ATLAS] = new byte[0];
		}
	}

	//-----------------------------------------------------------------
	// サウンド  (0..5 BGM, 6..10 ジングル, 11.. SE)
	//-----------------------------------------------------------------
	public static readonly int[] BGM = { 0, 1, 2, 3, 4, 5 };
	public static readonly int[] SE = { 11, 12, 13, 14, 15, 16, 17, 18 };
	/// <summary>1 = 使わない SE (ロード後に破棄)</summary>
	public static readonly int[] SE_USAGES = { 0, 0, 0, 0, 0, 0, 0, 0 };
	public static readonly string[][] SOUND_FILENAMES = {
		new string[] { "bgm_main", "bgm_game", "bgm_fever", "bgm_season", "bgm_title", "bgm_result" },
		new string[] { "se_select", "se_cancel", "se_build", "se_money", "se_door", "se_levelup", "se_error", "se_coin" },
	};
	private int bgm_ = -1;
	private Vector<int> seQueue_ = new Vector<int>();

	public void PlayBgm(int id) {
		if (resSound_ == null || resSound_.sound[id] == null) return;
		if (bgm_ == id) return;
		if (bgm_ != -1) StopBgm(bgm_);
		bgm_ = id;
		resSound_.sound[id].Play();
	}

	public void StopBgm(int id) {
		if (resSound_ == null || resSound_.sound[id] == null) return;
		resSound_.sound[id].Stop();
		if (bgm_ == id) bgm_ = -1;
	}

	/// <summary>SE はフレームの終わり(PlaySeFinal)にまとめて鳴らす</summary>
	public void PlaySe(int id) {
		if (seQueue_.IndexOf(id) == -1) seQueue_.Add(id);
	}

	public void PlaySeFinal() {
		for (int i = 0; i < seQueue_.Size(); i++) {
			int id = seQueue_.ElementAt(i);
			if (resSound_ != null && resSound_.sound[id] != null) {
				resSound_.sound[id].Play();
			}
		}
		seQueue_.RemoveAllElements();
	}

	public void StopAllSe() {
		seQueue_.RemoveAllElements();
		if (resSound_ == null) return;
		foreach (int id in SE) {
			if (resSound_.sound[id] != null) resSound_.sound[id].Stop();
		}
	}

	/// <summary>ジングル(鳴っている間 BGM を消す)</summary>
	public void PlayJingle(int id) {
		if (resSound_ == null || resSound_.sound[id] == null) return;
		resSound_.sound[id].Play();
		Main.SetJingle(resSound_.sound[id]);
	}

	//-----------------------------------------------------------------
	// 描画
	//-----------------------------------------------------------------
	public void DrawHorizontalMeter(Graphics g, int sebId, int x, int y, int rate) {
		DrawHorizontalMeter(g, resCom2_, sebId, x, y, rate);
	}

	/// <summary>横メーター: 最後のフレーム = 中身(rate% の幅だけ描く), それより前のフレーム0 = 枠</summary>
	public void DrawHorizontalMeter(Graphics g, ResourceManager res, int sebId, int x, int y, int rate) {
		rate = Clamp(rate, 0, 100);
		int bar = res.seb[sebId].GetMaxFrame() - 1;
		if (bar > 0) {
			res.DrawSeb(g, x, y, sebId, 0);
		}
		foreach (int[] sp in res.seb[sebId].GetSprites(bar)) {
			if (sp[1] < 0) continue;
			g.DrawImage(res.img[sp[1]], x + sp[6], y + sp[7], sp[2], sp[3], sp[4] * rate / 100, sp[5]);
		}
	}

	//-----------------------------------------------------------------
	// 値の制限
	//-----------------------------------------------------------------
	public static int Clamp(int value, int min, int max) {
		return value < min ? min : (value > max ? max : value);
	}

	public static long Clamp(long value, long min, long max) {
		return value < min ? min : (value > max ? max : value);
	}

	public static int ClampMin(int value, int min) {
		return value < min ? min : value;
	}

	public static float ClampMin(float value, float min) {
		return value < min ? min : value;
	}

	public static int ClampMax(int value, int max) {
		return value > max ? max : value;
	}
}
}
