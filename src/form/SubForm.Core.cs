using System.Linq;
using java.lang;
using java.util;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.form;
using game;
using main;
using data;
using surface;
using ext.util;
using system;

namespace form{
/**
 * サブフォーム (本体): コンストラクタ、フィールド、定数、表、
 * どの部品にも無いメソッド (イベント画面の基本形、ダイアログの描画部品、通信スレッド)。
 */
public partial class SubForm : MyFormBase, JRunnable{
	//-------------------------------------------------------------------------
	// 種類 (Init/Update/_draw の振り分け順)
	//-------------------------------------------------------------------------
	public const int TYPE_MENU = 2;
	public const int TYPE_BUILD = 12;
	public const int TYPE_ROUTE_SELECT = 27;
	public const int TYPE_RESEARCH = 28;
	public const int TYPE_RESEARCH_MENU = 29;
	public const int TYPE_MAIL_BOX = 31;
	public const int TYPE_MAIL = 32;
	public const int TYPE_RESEARCHER_LEVEL_UP = 33;
	public const int TYPE_TRAIN_DEVELOP_CONFIRM = 35;
	public const int TYPE_TOWN_DEVELOP = 36;
	public const int TYPE_TOWN_DEVELOP_CONFIRM = 37;
	public const int TYPE_TARGET_CUSTOMER_SELECT = 38;
	public const int TYPE_CAMERA_MOVE = 39;
	public const int TYPE_BALANCE_REPORT = 41;
	public const int TYPE_MAP_LEVEL_UP = 42;
	public const int TYPE_YEARLY_REPORT = 43;
	public const int TYPE_RECRUIT_SELECT = 45;
	public const int TYPE_ITEM_BUY = 46;
	public const int TYPE_ITEM_BOX = 47;
	public const int TYPE_ITEM_EQUIP = 48;
	public const int TYPE_HIGHSCORE = 49;
	public const int TYPE_MAP_LOAD = 50;
	public const int TYPE_TRADER_SELECT = 51;
	public const int TYPE_TRAIN_SET_APPLY = 52;
	public const int TYPE_MESSAGE_BOX = 53;
	public const int TYPE_SHOP_SELECT = 54;
	public const int TYPE_PLATFORM_SELECT = 55;
	public const int TYPE_RANKING_BONUS = 56;
	public const int TYPE_SEASON_EVENT_SELECT = 58;
	public const int TYPE_SEASON_EVENT = 59;
	public const int TYPE_LOBI = 60;
	public const int TYPE_TOWN_DEVELOP_COMPLETE = 61;
	public const int TYPE_PAY_COST = 62;
	public const int TYPE_BACKGROUND_LOAD = 63;
	public const int TYPE_ENTRANCE_LOAD = 64;
	public const int TYPE_ITEM_BUY_NUM_SELECT = 66;
	public const int TYPE_ITEM_USE_NUM_SELECT = 67;
	public const int TYPE_FACILITY_LIST = 68;
	/// <summary>種類の数</summary>
	private const int TYPE_NUM = 69;

	//-------------------------------------------------------------------------
	// ダイアログID (結果を受け取る側が見分ける)
	//-------------------------------------------------------------------------
	public const int DLGID_EXIT = 80;
	public const int DLGID_HIGHSPEED_MODE_RENTAL = 81;
	public const int DLGID_IOS_HIGHSPEED_MODE_BUY = 82;
	public const int DLGID_INVEST_UNLOCK = 83;
	public const int DLGID_RENEW_PAY = 84;
	public const int DLGID_LAYOFF = 85;
	public const int DLGID_SPEED_UP = 86;
	public const int DLGID_24H_AD = 87;
	public const int DLGID_TRAIN_SET_CONFIRM = 97;
	public const int DLGID_RENEW = 89;
	public const int DLGID_CHARA_LEVEL_UNLOCK = 90;
	public const int DLGID_PURCHASE_HIGHSPEED_MODE = 99;

	//-------------------------------------------------------------------------
	// 大きさ・その他の定数
	//-------------------------------------------------------------------------
	/// <summary>ショップ選択の枠の大きさ</summary>
	public const int SHOP_SELECT_MENU_SIZE = 100;
	/// <summary>建設リストのボタンの幅</summary>
	public const int BUILD_BUTTON_WIDTH = 104;
	/// <summary>ダイアログの文章枠</summary>
	public const int DialogBoxWidth = 206;
	public const int DialogBoxHeight = 74;
	/// <summary>イベント画面の背景</summary>
	public const int EventBgWidth = 230;
	public const int EventBgHeight = 130;
	public const int ItemShopBoxWidth = 110;
	public const int CoinShopBoxWidth = 112;
	public const int HCENTER = Graphics.HCENTER;
	public const int FONT_10 = 10;
	public const int FONT_12 = 12;
	/// <summary>タッチ部品ID: メインメニュー</summary>
	public const int TC_HMENU = 3;
	public const int TE_DOWN = TouchEvent.DOWN;
	public const int TE_MOVE = TouchEvent.MOVE;
	public const int TE_UP = TouchEvent.UP;

	/// <summary>呼び手はみな result_ == 1 を「はい」とする</summary>
	public const string ButtonHaiIIe = "いいえ\tはい";

	//-------------------------------------------------------------------------
	// 表
	//-------------------------------------------------------------------------
	/// <summary>[種類] = {左ソフトキー, 右ソフトキー, ゲーム画面上でのY補正, ウィンドウの種類}</summary>
	public static readonly int[][] configData_ = MakeConfigData();

	private static int[][] MakeConfigData(){
		int[][] data = new int[TYPE_NUM][];
		for(int i = 0; i < TYPE_NUM; i++){
			data[i] = new int[]{0, 3, 0, 0};
		}
		data[0] = new int[]{0, 0, 0, 3};	// 会話
		data[1] = new int[]{0, 3, 0, 1};	// ダイアログ (右: 戻る。× も押す)
		data[3] = new int[]{0, 0, 0, 0};	// イベント
		data[6] = new int[]{0, 0, 0, 1};	// セーブ
		data[8] = new int[]{0, 0, 0, 1};	// 待ち
		data[17] = new int[]{11, 3, 0, 0};	// コインショップ (左: サイト。長押しでショップコード)
		data[TYPE_TARGET_CUSTOMER_SELECT] = new int[]{18, 3, 0, 0};	// ターゲット (左: 削除)
		data[TYPE_CAMERA_MOVE] = new int[]{0, 0, 0, 0};
		data[TYPE_ITEM_BUY] = new int[]{0, 0, 0, 1};
		data[TYPE_ITEM_EQUIP] = new int[]{0, 0, 0, 1};
		data[TYPE_TRAIN_SET_APPLY] = new int[]{0, 0, 0, 1};
		data[TYPE_MESSAGE_BOX] = new int[]{0, 0, 0, 4};
		data[TYPE_TOWN_DEVELOP_COMPLETE] = new int[]{0, 0, 0, 1};
		data[TYPE_PAY_COST] = new int[]{0, 0, 0, 1};
		data[TYPE_BACKGROUND_LOAD] = new int[]{0, 0, 0, 1};
		data[TYPE_ENTRANCE_LOAD] = new int[]{0, 0, 0, 1};
		data[44] = new int[]{0, 21, 0, 0};	// 全国ランキング (右: 次。押すとボーナスか駅選択へ)
		data[24] = new int[]{0, 20, 0, 0};	// 編成 (右: 中止。変更せずに戻るか聞く)
		data[TYPE_FACILITY_LIST] = new int[]{19, 3, 0, 0};	// 施設一覧 (左: 切替。一覧と相性)
		data[TYPE_MAP_LEVEL_UP] = new int[]{0, 0, 0, 0};	// 町のレベルアップ (決定で閉じるだけ)
		data[TYPE_YEARLY_REPORT] = new int[]{0, 0, 0, 0};	// 年間報告書 (決定でランキングへ)
		data[TYPE_MAP_LOAD] = new int[]{0, 0, 0, 0};	// マップの読み込み
		data[TYPE_RANKING_BONUS] = new int[]{0, 0, 0, 0};	// ランクインボーナス (決定で受け取る)
		data[TYPE_SEASON_EVENT_SELECT] = new int[]{0, 0, 0, 0};	// 季節イベント (スキップと決定のボタン)
		data[TYPE_SEASON_EVENT] = new int[]{0, 0, 0, 0};	// 季節イベントの実施 (決定で進む)
		data[TYPE_LOBI] = new int[]{0, 0, 0, 0};	// Lobi (開いてすぐ閉じる)
		return data;
	}

	/// <summary>メインメニューのタブ</summary>
	public static readonly int[] MAIN_MENU = {0, 1, 2, 3};

	/// <summary>[タブ] = サブメニュー (言語で変わるので毎回作る)</summary>
	public static int[][] SUB_MENU{
		get{
			return new int[][]{
				MakeSubMenu(0).ToArray(), MakeSubMenu(1).ToArray(),
				MakeSubMenu(2).ToArray(), MakeSubMenu(3).ToArray()
			};
		}
	}

	/// <summary>[メニューID] = 名前</summary>
	public static readonly string[] MENU_STR = {
		"建設", "経営", "ショップ", "その他",
		"施設建設", "駅拡張", "フロア追加",
		"研究", "編成", "路線", "ターゲット",
		"アイテム", "ショップ", "おすすめ", "ロビー",
		"お客さま", "車両図鑑", "収支", "セーブ", "設定", "説明書",
		"ハイスコア", "タイトルへ", "終了", "ミッション", "施設一覧",
	};

	/// <summary>[メニューID] = 初期状態 (0:最初から開放 1:あとで開放; 外部アプリ・外部サービスの入口だけ閉じておく)</summary>
	public static readonly int[] MENU_STATES = {
		0, 0, 0, 0,
		0, 0, 0,
		0, 0, 0, 0,
		0, 0, 1, 1,
		0, 0, 0, 0, 0, 0,
		0, 0, 0, 0, 0,
	};

	//-------------------------------------------------------------------------
	// 設定画面: 項目ごとのタッチ値の種類で読み書きする (共通の基底から呼ぶ)
	//-------------------------------------------------------------------------
	public static readonly string[] CONFIG_NAMES = {
		"BGM", "効果音", "高速モード", "ふきだし", "フロアボタン",
		"お客さまの表示", "描画モード", "ゲームパッド", "時間帯の色",
		"読み込み表示", "通知", "バイブ", "操作音", "画面の向き",
	};
	/// <summary>[項目] = タッチ値の種類 (画面の向き 0x60000 はゲーム開始時にも読み直す)</summary>
	public static readonly int[] CONFIG_VALUES = {
		0x00030000, 0x00050000, 0x00070000, 0x00080000, 0x00090000,
		0x000a0000, 0x000b0000, 0x000d0000, 0x000f0000,
		0x00110000, 0x00120000, 0x00130000, 0x00140000, 0x00060000,
	};
	public static readonly string[][] CONFIG_VALUE_NAMES = {
		new string[]{"0", "1", "2", "3", "4", "5"},
		new string[]{"0", "1", "2", "3", "4", "5"},
		new string[]{"OFF", "ON"},
		new string[]{"OFF", "ON"},
		new string[]{"小", "大"},
		new string[]{"多い", "普通", "少ない"},
		new string[]{"標準", "軽量"},
		new string[]{"表示", "なし"},
		new string[]{"OFF", "ON"},
		new string[]{"あり", "なし"},
		new string[]{"OFF", "ON"},
		new string[]{"OFF", "ON"},
		new string[]{"OFF", "ON"},
		new string[]{"自動", "固定"},
	};
	public static readonly int[] CONFIG_VALUE_MAX = {6, 6, 2, 2, 2, 3, 2, 2, 2, 2, 2, 2, 2, 2};
	/// <summary>[項目] = 保存値 0 を右 (ON) に出すか</summary>
	public static readonly bool[] CONFIG_VALUE_REVERSE = {
		false, false, false, true, true, false, false, false, false, false, false, false, false, false,
	};
	/// <summary>[項目] = 値をしまう sysSave_.ints の番号</summary>
	private static readonly int[] CONFIG_SAVE_INDEX = {3, 4, 23, 30, 29, 33, 35, 11, 9, 32, 26, 27, 28, 8};

	private static int GetConfigIndex(int type){
		return System.Array.IndexOf(CONFIG_VALUES, type & -65536);
	}

	/// <summary>設定項目のタッチ値なら value に読み出して true (画面の向きは -1:自動)</summary>
	public static bool GetConfigTouchValue(int type, out int value){
		int index = GetConfigIndex(type);
		value = index < 0 ? 0 : AppData.GetInstance().sysSave_.ints[CONFIG_SAVE_INDEX[index]];
		return index >= 0;
	}

	/// <summary>設定項目のタッチ値なら書き込んで反映し true</summary>
	public static bool SetConfigTouchValue(int type, int value){
		int index = GetConfigIndex(type);
		if(index < 0){ return false; }
		AppData apdat = AppData.GetInstance();
		apdat.sysSave_.ints[CONFIG_SAVE_INDEX[index]] = value;
		if(index == 0 || index == 1){
			SoundPlayer.GetInstance().SetVolume(index, value * 51);
			SoundPlayer.GetInstance().SetMute(index, value == 0);
		}else if(index == 5){
			apdat.ChangeHumanDrawCut();
		}else if(index == 13 && value != -1){
			IApplication.GetCurrentApp().SetOrientation(value);
		}
		return true;
	}

	public static readonly string[] ADD_FLOOR_TITLES = {"フロア追加", "フロア選択"};
	/// <summary>[フロアの状態] = 枠の色</summary>
	public static readonly int[][] AddFloorListBoxColors = {
		new int[]{Lib.GetColorOfRGB(197, 205, 219), Lib.GetColorOfRGB(245, 251, 247)},
		new int[]{Lib.GetColorOfRGB(255, 214, 140), Lib.GetColorOfRGB(255, 246, 222)},
		new int[]{Lib.GetColorOfRGB(160, 160, 160), Lib.GetColorOfRGB(220, 220, 220)},
	};
	public static readonly int[] AddFloorStrColors = {
		Lib.GetColorOfRGB(40, 40, 40), Lib.GetColorOfRGB(120, 60, 0), Lib.GetColorOfRGB(100, 100, 100),
	};
	public static readonly string[] EXPAND_TYPE_NAMES = {"ホーム拡張", "フロア拡張"};
	public static readonly string[] EXPAND_EXPLAINS = {
		"ホームを延ばして\n長い編成の電車を停められるようにします",
		"フロアを広げて\n施設を建てられる場所を増やします",
	};
	public static readonly string[] FACILITY_LIST_TITLES = {"施設一覧", "施設の相性"};
	public const string BUILD_DEVELOP_START_MESSAGE = "施設の研究を開始しました！";
	public const string TRAIN_DEVELOP_START_MESSAGE = "車両の開発を開始しました！";
	public const string TOWN_DEVELOP_START_MESSAGE = "街の開発を開始しました！";
	public static readonly string INVEST_CHECK_TIMING_TEXT = "研究の結果は\n毎月はじめに届きます";
	public static readonly string[] PERIOD_NAMES = {"今日", "今日", "今月", "今年"};
	public static readonly string[] BALANCE_RECORD_NAMES = {
		"建設", "賃料", "売上", "広告", "給料", "小計",
	};

	/// <summary>[店の種類] = 名前 / 枠の色 / 店員</summary>
	public static readonly string[] SHOP_SELECT_MENU_NAMES = {"アイテム", "コイン"};
	public static readonly int[][] SHOP_SELECT_GRADE_COLORS = {
		new int[]{Lib.GetColorOfRGB(255, 214, 140), Lib.GetColorOfRGB(255, 246, 222)},
		new int[]{Lib.GetColorOfRGB(160, 214, 255), Lib.GetColorOfRGB(226, 244, 255)},
	};
	public static readonly int[] SHOP_SELECT_CHARAS = {2, 3};

	/// <summary>[マップ選択メニュー] = 文言</summary>
	public static readonly string[] MapSelectMenuStrs = {
		"このマップで<br>はじめる", "続きから<br>遊ぶ", "最初から<br>つくり直す",
		"最初から<br>つくり直す<br><0>", "<0>の<br>駅名変更", "<0>を<br>はじめる",
	};
	/// <summary>[マップ選択メニュー] = {キャラ(-1:なし), X, Y, seb補正}</summary>
	public static readonly int[][] MapSelectMenuCharas = {
		new int[]{0, 20, 70, 0},
		new int[]{1, 20, 70, 0},
		new int[]{2, 20, 70, 1},
		new int[]{2, 20, 70, 1},
		new int[]{-1, 0, 0, 0},
		new int[]{0, 20, 70, 0},
	};

	/// <summary>[0:状態別の台詞 1,2:補足] の文言</summary>
	public static readonly string[][][] RESEARCHER_LEVEL_UP_TEXTS = {
		new string[][]{
			new string[]{"アイテムでレベルを上げます", "どのアイテムを使いますか?"},
			new string[]{"レベルは最大(Lv<0>)です"},
			new string[]{"使えるアイテムがありません"},
		},
		new string[][]{ new string[]{"レベルが上がると研究が早くなります"} },
		new string[][]{ new string[]{"アイテムはショップで買えます"} },
	};
	/// <summary>[ボーナスの種類] = アイコンの seb</summary>
	public static readonly int[] RANKING_BONUS_ICON_SEBS = {139, 140, 141, 142};

	/// <summary>アイテムの性能文字列の作業用</summary>
	private static readonly Vector<string> tmpItemParamStrs_ = new Vector<string>();

	//-------------------------------------------------------------------------
	// フィールド
	//-------------------------------------------------------------------------
	public int type_;
	public int select_;
	public int select2_;
	public int select3_;
	public int oldSelect_;
	public int focus_;
	public int scrollValue_;
	public int value1_;
	public int value2_;
	public int value3_;
	public int value4_;
	public int value5_;
	public int value6_;
	public long longValue1_;
	public bool bool1_;
	public bool bool2_;
	public bool bool3_;
	public bool[] boolArray_;
	public int mode_;
	public int page_;
	public int pagesNum_;
	public int frame_;
	public int frame2_;
	public int frame3_;
	public int loopCounter_;
	public int loopCounter2_;
	public int processStep_;
	public int saveState_;
	public int wait_;
	public int jingle_ = -1;
	public int x_;
	public int y_;
	public int winType_;
	public int winW_;
	public int winH_;
	public int winFlag_;
	public int blurFrame_ = -1;
	public bool untilActiveHide_;
	public bool touchAnywhere_;
	public long touchInvalidTime_;

	public int[] array1_;
	public int[] array2_;
	public int[][] doubleArray_;
	public int[][][] tripleArray_;
	public long[] longArray1_;
	public long[][][] longTripleArray_;
	public Vector ary1_;
	public Vector ary2_;
	public Vector ary3_;
	public Vector ary4_;
	public Vector[] aryList_;
	public Vector<ItemData> itemList_;
	public int[] menus_;
	public int[] subMenus_;
	public int[] selectMenuList_;

	public string text_;
	public string title_;
	public string[] textAry_;
	public string[] textAry2_;
	public int textIdx_;
	public string[][] textTable_;
	public string[][] textTable2_;
	public string[][][] textTables_;
	public TextLayout textLay_;
	public ScrollList scrollList_;
	public Image offscreen_;

	// ダイアログ
	public int dialogId_;
	public int dialogType_;
	public string[] selectButtons_;
	public object arg_;
	public int fontSize_;

	// 会話・イベント・ニュース
	public int humanCharaIndex_;
	public int eventType_;
	public string eventTitle_;
	public string eventText_;
	public bool eventIsFullScreen_;
	public bool save_;
	public string newsTitle_;
	public ResourceManager resEvent_;

	// 対象
	public Building building_;
	public Character chara_;
	public ChipModel chipModel_;
	public CarModel carModel_;
	public ItemData item_;
	public Mail mail_;
	public Map map_;
	public MapChip mapchip_;
	public MapData mapData_;
	public Platform platform_;
	public ExpandableArea expandableArea_;
	public PopEventData popEvent_;
	public RankingData ranking_;
	public ResearchData research_;
	public Researcher researcher_;
	public TrainSet trainSet_;
	public system.form.BillingForm billingForm_;

	// 通信スレッド (ショップコード)
	public JThread th_;
	public int threadType_;
	public int threadState_;
	public int threadFrame_;
	public string password_;
	public string[] gift_;

	// 描画・処理の差し替え
	private DialogRenderMethod DialogRender;
	private EventInitMethod EventInitializer;
	private EventUpdateMethod EventUpdater;
	private EventRenderMethod EventRender;
	private ScrollListElementRenderMethod ScrollListElementRender;
	public CameraMovedMethod OnCameraMoved;
	public PaidCostMethod OnPaidCost;

	//-------------------------------------------------------------------------
	// コンストラクタ
	//-------------------------------------------------------------------------
	public SubForm(int type) : base(4){
		type_ = type;
	}

	//-------------------------------------------------------------------------
	// 通信スレッド
	//-------------------------------------------------------------------------
	private void ThreadStart(int type){
		threadType_ = type;
		threadState_ = 1;
		threadFrame_ = 0;
		th_ = new JThread(this);
		th_.Start();
	}

	// java.lang.JRunnable
	public void Run(){
		try{
			if(threadType_ == 0){
				gift_ = BririlinService.GetInstance().ConnectGift(password_);
			}
			threadState_ = 2;
		}catch(System.Exception e){
			Log.Info(e);
			threadState_ = 3;
		}finally{
			th_ = null;
		}
	}

	//-------------------------------------------------------------------------
	// 使えるか (確認ダイアログが閉じられるまで待つ)
	//-------------------------------------------------------------------------
	public bool CheckUsable(){
		return FormManager.GetInstance().GetFormIndex(this) >= 0;
	}

	/// <summary>指定の種類のサブフォームが一番上になるまで、上のサブフォームを閉じる</summary>
	private void BackTo(int type){
		FormManager formMan = FormManager.GetInstance();
		for(SubForm top = formMan.GetTopForm() as SubForm; top != null && top.type_ != type; top = formMan.GetTopForm() as SubForm){
			formMan.Pop(top);
		}
	}

	/// <summary>タッチ値 (種類 | 値)</summary>
	private static int Tv(int type, int value){
		return type | (value & 0xffff);
	}

	//-------------------------------------------------------------------------
	// ダイアログの描画部品
	//-------------------------------------------------------------------------
	private void DialogTextRender(Graphics g, int x, int y){
		g.SetColor(AppData.ColorBlack);
		Lib.DrawString2(g, LT(text_), x + DialogBoxWidth / 2, y + 12, DialogBoxWidth - 12, 16, 18, HCENTER);
	}

	private void DialogButtonsRender(Graphics g, int x, int y){
		int count = selectButtons_.Length;
		int totalWidth = 120 * count - 26;
		int left = (winW_ - totalWidth) / 2;
		int top = y + DialogBoxHeight + 10;	// ボタンは文章枠の下
		for(int i = 0; i < count; i++){
			DrawButton(g, selectButtons_[i], left + 120 * i, top, 94, 3, 0x00020000 | i);
			if(i == select_){
				g.SetColor(AppData.ColorRed);
				g.DrawRect(left + 120 * i - 1, top - 1, 96, 24);
			}
		}
		if(touchAnywhere_){
			GameView.AddTouch(2);
		}
	}

	private void DialogSideCharasRender(Graphics g, int x, int y){
		apdat_.DrawChara(g, x + 24, y + DialogBoxHeight + 6, 41, loopCounter_, 34, 100);
		apdat_.DrawChara(g, x + DialogBoxWidth - 24, y + DialogBoxHeight + 6, 41, loopCounter_, 28, 100);
	}

	private void DialogGetCoinRender(Graphics g, int x, int y){
		apdat_.resCom_.DrawSeb(g, x + DialogBoxWidth / 2, y + 30, 125);
		g.SetColor(AppData.ColorBlack);
		g.DrawString(LT(text_), x + DialogBoxWidth / 2, y + 52, HCENTER);
	}

	private void DialogTrainSetRender(Graphics g, int x, int y){
		TrainSet trainSet = arg_ as TrainSet;
		g.SetColor(AppData.ColorBlack);
		g.DrawString(LT(text_), x + DialogBoxWidth / 2, y + 12, HCENTER);
		if(trainSet != null){
			g.SetColor(AppData.ColorBlue);
			g.DrawString(trainSet.name_, x + DialogBoxWidth / 2, y + 40, HCENTER);
		}
	}

	private void DialogBuildInvestRender(Graphics g, int x, int y){
		if(research_ == null){ return; }
		g.SetColor(AppData.ColorBlack);
		g.DrawString(LT("費用") + " " + Comma(research_.cost_), x + DialogBoxWidth / 2, y + 56, HCENTER);
	}

	private void DialogSpeedUpRender(Graphics g, int x, int y){
		apdat_.resCom_.DrawSeb(g, x + DialogBoxWidth / 2, y + 62, 86);
	}

	private void DialogRankingBonusRender(Graphics g, int x, int y){
		g.SetColor(AppData.ColorBlack);
		g.DrawString(LT(text_), x + DialogBoxWidth / 2, y + 12, HCENTER);
		apdat_.resCom_.DrawSebAnchor(g, x + DialogBoxWidth / 2, y + 70, RANKING_BONUS_ICON_SEBS[0], 34);
	}

	private void DialogHighSpeedModeRender(Graphics g, int x, int y){
		g.SetColor(AppData.ColorBlack);
		g.DrawString(LT(text_), x + DialogBoxWidth / 2, y + 12, HCENTER);
		apdat_.resCom_.DrawSeb(g, x + DialogBoxWidth / 2, y + 62, 82);
	}

	//-------------------------------------------------------------------------
	// イベント画面の基本形
	//-------------------------------------------------------------------------
	private void InitEventNormal(){
		frame_ = 0;
	}

	private void InitEventNewCustomer(){
		frame_ = 0;
		if(array1_ != null && array1_.Length > 0){
			chara_ = apdat_.characters_[array1_[0]];
		}
	}

	private void InitEventPresent(){
		frame_ = 0;
		if(array1_ != null && array1_.Length > 0){
			chara_ = apdat_.characters_[array1_[0]];
		}
	}

	private void InitEventRemovalRequest(){
		frame_ = 0;
		if(array1_ != null && array1_.Length > 0){
			chara_ = apdat_.characters_[array1_[0]];
		}
		selectButtons_ = StringUtil.Split(ButtonHaiIIe, "\t");
		select_ = 0;
	}

	private void InitEventOpening(){
		frame_ = 0;
		textLay_ = new TextLayout();
		textLay_.SetSize(EventBgWidth - 20, 120);
		textLay_.SetLineSpace(4);
		textLay_.SetColor(AppData.ColorWhite);
		textLay_.SetText(eventText_);
	}

	/// <summary>array1_ = {施設ID, (性能の番号, 前の値, 今の値) ...}</summary>
	private void InitEventBuildingLevelUp(){
		frame_ = 0;
		chipModel_ = apdat_.chipModels_[array1_[0]];
		ary1_ = new Vector();
		for(int i = 1; i + 2 < array1_.Length; i += 3){
			int oldValue = array1_[i + 1];
			int nowValue = array1_[i + 2];
			ary1_.Add(new string[]{
				ChipModel.PARAM_NAMES[array1_[i]], "+" + (nowValue - oldValue), oldValue + "→", string.Empty + nowValue
			});
		}
	}

	/// <summary>決定で閉じる (押している間は早送り)</summary>
	private bool UpdateEventNormal(){
		apdat_.resCom_.seb[47].Frame();
		int num = canvas_.CheckKeyState(1048576) ? 4 : 1;
		for(int i = 0; i < num; i++){
			frame_++;
			if(frame_ > 40){
				frame_ = 40;
				if(canvas_.CheckKeyPulse(1048576)){
					if(save_){ apdat_.OnSaveGame(true); }
					return Pop();
				}
			}
		}
		return true;
	}

	/// <summary>立ち退き要求: はい/いいえ を選ぶ</summary>
	private bool UpdateEventRemovalNormal(){
		frame_++;
		if(canvas_.CheckKeyRepeat(262144)){ select_ = (select_ + 1) % selectButtons_.Length; }
		else if(canvas_.CheckKeyRepeat(65536)){ select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length; }
		else if(canvas_.CheckKeyPulse(1048576)){
			result_ = select_;
			return Pop();
		}
		return true;
	}

	private bool UpdateEventResearchComplete(){
		return UpdateEventNormal();
	}

	private bool UpdateEventOpening(){
		textLay_.Frame();
		frame_++;
		if(canvas_.CheckKeyPulse(1048576)){
			if(!textLay_.IsEnd()){
				textLay_.Flush();
			}else{
				if(save_){ apdat_.OnSaveGame(true); }
				return Pop();
			}
		}
		return true;
	}

	private void DrawEventHappy(Graphics g, int x, int y){
		apdat_.DrawChara(g, x + EventBgWidth / 2, y + 126, 41, loopCounter_, 34, 200);
	}

	private void DrawEventSad(Graphics g, int x, int y){
		apdat_.DrawChara(g, x + EventBgWidth / 2, y + 126, 41, 0, 28, 200);
	}

	private void DrawEventNewCustomer(Graphics g, int x, int y){
		resEvent_.DrawSeb(g, x + 115, y + 9, 4);
		if(chara_ != null){
			apdat_.DrawHuman(g, x + 115, y + 100, 1, loopCounter_, chara_, 200);
		}
		apdat_.DrawFukidashi(g, "新発見", AppData.ColorBlack,
			x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, 49, 34, true, 0);
	}

	private void DrawEventPresent(Graphics g, int x, int y){
		resEvent_.DrawSeb(g, x + 115, y + 9, 4);
		if(chara_ != null){
			apdat_.DrawHuman(g, x + 80, y + 100, 1, loopCounter_, chara_, 200);
		}
		apdat_.resCom_.DrawSeb(g, x + 150, y + 90, 125);
	}

	private void DrawEventRemovalRequest(Graphics g, int x, int y){
		if(chara_ != null){
			apdat_.DrawHuman(g, x + 60, y + 110, 1, loopCounter_, chara_, 200);
		}
		g.SetColor(AppData.ColorBlack);
		Lib.DrawString2(g, eventText_, x + 150, y + 40, 140, 16, 18, HCENTER);
		int top = y + 150;
		for(int i = 0; i < selectButtons_.Length; i++){
			DrawButton(g, selectButtons_[i], x + 15 + 110 * i, top, 94, 3, 0x00020000 | i);
		}
	}

	private void DrawEventResearchCompelte(Graphics g, int x, int y){
		resEvent_.DrawSeb(g, x + 115, y + 9, 4);
		apdat_.DrawChara(g, x + 35, y + 126, 41, loopCounter_, 34, 200);
		apdat_.DrawChara(g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
	}

	private void DrawEventOpening(Graphics g, int x, int y){
		Lib.FillAlpha(g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), 200);
		textLay_.Draw(g, x + 15, y + 40);
		if(textLay_.IsEnd()){
			apdat_.resCom_.DrawSeb(g, x + 204, y + 200, 47);
		}
		GameView.AddTouch(2);
	}

	private void DrawEventBuildingLevelUp(Graphics g, int x, int y){
		resEvent_.DrawSeb(g, x + 115, y + 9, 4);
		if(chipModel_ != null){
			DrawScaledChipModel(g, chipModel_, x + 115 - 30, y + 12, 100);
		}
	}

	/// <summary>イベント文 (下の白枠)</summary>
	private void DrawEventText(Graphics g, int x, int y){
		x += 1;
		y += 132;
		Lib.FillBox(g, x, y, 228, 76, AppData.ColorWhite);
		int easing = Graph.Easing(0, 76, 40, frame_, 0);
		g.PushClip(x, y, 228, easing);
		g.PushFont(10);
		g.SetColor(AppData.ColorBlack);
		Lib.DrawString2(g, eventText_, x + 228 / 2, y + 8, 220, 16, 18, HCENTER);
		g.PopFont();
		g.PopClip();
		if(frame_ < 40){
			GameView.AddTouch(6);
		}else{
			apdat_.resCom_.DrawSeb(g, x + 206, y + 60, 47);
			GameView.AddTouch(2);
		}
	}

}//class
}//namespace
