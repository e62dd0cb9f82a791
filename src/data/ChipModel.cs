using System;
using game;
using kairo.unity.ui;
using kairo.unity.util;
using ext.util;

namespace data
{
	/// <summary>
	/// チップモデルデータ
	/// </summary>
	public class ChipModel : BaseData
	{
		/// <summary>
		/// タイプ：グラウンド
		/// </summary>
		public const int TYPE_GROUND = 0;
		/// <summary>
		/// タイプ：レール
		/// </summary>
		public const int TYPE_RAIL = 1;
		/// <summary>
		/// タイプ：プラットフォーム
		/// </summary>
		public const int TYPE_PLATFORM = 2;
		/// <summary>
		/// タイプ：ブリッジ
		/// </summary>
		public const int TYPE_BRIDGE = 3;
		/// <summary>
		/// タイプ：看板
		/// </summary>
		public const int TYPE_BILLBOARD = 4;
		/// <summary>
		/// タイプ：設備
		/// </summary>
		public const int TYPE_FACILITY = 5;
		/// <summary>
		/// タイプ：階段
		/// </summary>
		public const int TYPE_STAIR = 6;
		/// <summary>
		/// タイプ：床
		/// </summary>
		public const int TYPE_FLOOR = 7;
		/// <summary>
		/// タイプ：エレベーター
		/// </summary>
		public const int TYPE_ELEVATOR = 8;
		/// <summary>
		/// タイプ：絨毯
		/// </summary>
		public const int TYPE_CARPET = 9;
		/// <summary>
		/// タイプ：改札
		/// </summary>
		public const int TYPE_WICKET = 10;
		/// <summary>
		/// タイプ：延長
		/// </summary>
		public const int TYPE_EXTENTION = 11;
		/// <summary>
		/// タイプ：通路
		/// </summary>
		public const int TYPE_SIDEWALK = 12;
		/// <summary>
		/// タイプ：券売機
		/// </summary>
		public const int TYPE_TICKET_MACHINE = 13;
		/// <summary>
		/// タイプ：背景建物
		/// </summary>
		public const int TYPE_BACK_BUILDING = 14;
		/// <summary>
		/// タイプ：補助階段
		/// </summary>
		public const int TYPE_HELP_STAIR = 15;
		/// <summary>
		/// カテゴリ：環境
		/// </summary>
		public const int CATEGORY_ENVIRONMENT = 0;
		/// <summary>
		/// カテゴリ：施設
		/// </summary>
		public const int CATEGORY_FACILITY = 1;
		/// <summary>
		/// カテゴリ：お店
		/// </summary>
		public const int CATEGORY_SHOP = 2;
		/// <summary>
		/// カテゴリ：特別
		/// </summary>
		public const int CATEGORY_SPECIAL = 3;
		/// <summary>
		/// カテゴリ：終端
		/// </summary>
		public const int CATEGORY_END = 4;
		/// <summary>
		/// ビジットシーケンスコード：吹き出し
		/// </summary>
		public const int VISIT_SCR_BALLOON = 0;
		/// <summary>
		/// ビジットシーケンスコード：行動
		/// </summary>
		public const int VISIT_SCR_ACTION = 1;
		/// <summary>
		/// ビジットシーケンスコード：滞在
		/// </summary>
		public const int VISIT_SCR_STAY = 2;
		/// <summary>
		/// ビジットシーケンスコード：待機
		/// </summary>
		public const int VISIT_SCR_WAIT = 3;
		/// <summary>
		/// ビジットシーケンスコード：終了
		/// </summary>
		public const int VISIT_SCR_END = 4;
		/// <summary>
		/// ビジットシーケンスコード：ジャンプ
		/// </summary>
		public const int VISIT_SCR_GOTO = 5;
		/// <summary>
		/// ビジットアクション：座る
		/// </summary>
		private const int VISIT_ACTION_SIT = 0;
		/// <summary>
		/// ビジットアクション：改札に入る
		/// </summary>
		private const int VISIT_ACTION_WICKET_ENTER = 1;
		/// <summary>
		/// ビジットアクション：改札から出る
		/// </summary>
		private const int VISIT_ACTION_WICKET_EXIT = 2;
		/// <summary>
		/// ビジットアクション：きっぷを買う
		/// </summary>
		private const int VISIT_ACTION_BUY_TICKET = 3;
		/// <summary>
		/// ビジットアクション：買い物
		/// </summary>
		private const int VISIT_ACTION_BUY = 4;
		/// <summary>
		/// パラメータ：品質
		/// </summary>
		public const int PARAM_QUALITY = 0;
		/// <summary>
		/// パラメータ：在庫
		/// </summary>
		public const int PARAM_STOCK_MAX = 1;
		/// <summary>
		/// パラメータ：買物の値段
		/// </summary>
		public const int PARAM_CHARGE = 2;
		/// <summary>
		/// パラメータ：運賃
		/// </summary>
		public const int PARAM_FARE = 3;
		/// <summary>
		/// パラメータ：装備数
		/// </summary>
		public const int PARAM_EQUIP_MAX = 4;
		/// <summary>
		/// パラメータ：賃料
		/// </summary>
		public const int PARAM_RENT = 5;
		/// <summary>
		/// Sizes skillParams_ in NewGame, giving it six slots (indices 0 to 5). PARAM_TURNOVER has
		/// the same value 6, so it falls outside that range.
		/// </summary>
		public const int PARAM_END = 6;
		/// <summary>
		/// パラメータ：店の回転率
		/// </summary>
		public const int PARAM_TURNOVER = 6;
		/// <summary>
		/// 建築可能数 無限
		/// </summary>
		public const int BUILD_STOCK_INFINITY = -1;
		/// <summary>
		/// 置き場タイプ：プラットフォーム
		/// </summary>
		public const int LOCATION_PLATFORM = 0;
		/// <summary>
		/// 置き場タイプ：フロア
		/// </summary>
		public const int LOCATION_FLOOR = 1;
		/// <summary>
		/// 置き場タイプ：両方
		/// </summary>
		public const int LOCATION_BOTH = 2;
		/// <summary>
		/// フラグ：初期発見
		/// </summary>
		public const int FLAG_INIT_FIND = 0x01;
		public const int FLAG_LOWEST = 0x02;
		/// <summary>
		/// フラグ：グラウンド
		/// </summary>
		public const int FLAG_GROUND = 0x04;
		/// <summary>
		/// フラグ：建物
		/// </summary>
		public const int FLAG_BUILDING = 0x08;
		/// <summary>
		/// フラグ：訪問ポイントあり
		/// </summary>
		public const int FLAG_VISIT = 0x10;
		/// <summary>
		/// フラグ：エントランス
		/// </summary>
		public const int FLAG_ENTRANCE = 0x20;
		/// <summary>
		/// フラグ：森
		/// </summary>
		public const int FLAG_WILD = 0x40;
		/// <summary>
		/// フラグ：拡張ブリッジ
		/// </summary>
		public const int FLAG_EXPANDABLE = 0x80;
		/// <summary>
		/// フラグ：線路上にチップを置ける
		/// </summary>
		public const int FLAG_RAIL_SPACE = 0x100;
		/// <summary>
		/// フラグ：選択可能
		/// </summary>
		public const int FLAG_SELECT = 0x200;
		/// <summary>
		/// フラグ：アニメーション
		/// </summary>
		public const int FLAG_ANIME = 0x400;
		/// <summary>
		/// フラグ：建設可能
		/// </summary>
		public const int FLAG_BUILD_ENABLE = 0x800;
		/// <summary>
		/// フラグ：フロアに建設可能
		/// </summary>
		public const int FLAG_BUILD_FLOOR = 0x1000;
		/// <summary>
		/// Each flag is a separate bit of flag_, which Load reads from the data row. A new flag
		/// must take an unused power of two.
		/// </summary>
		public const int FLAG_ROTATE_NO = 0x2000;
		public const int FLAG_ATRIUM = 0x4000;
		public const int FLAG_DESTRUCT = 0x8000;
		public const int FLAG_TIME_ZONE_COLOR = 0x10000;
		public const int FLAG_INDOOR = 0x20000;
		public const int FLAG_ESCALATOR = 0x40000;
		public const int FLAG_SPRING = 0x80000;
		public const int FLAG_AUTUMN = 0x100000;
		public const int FLAG_WINTER = 0x200000;
		public const int FLAG_TWO_DIR = 0x400000;
		public const int FLAG_REPLACE_NO = 0x800000;
		public const int FLAG_DESTRUCT_NO = 0x1000000;
		public const int FLAG_SATISFACTION_NO = 0x2000000;
		public const int FLAG_FARE_ALL_UP = 0x4000000;
		public const int FLAG_CLEANING = 0x8000000;
		public const int FLAG_PASSAGE_NO = 0x10000000;
		/// <summary>
		/// 状態：未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>
		/// 状態：発見
		/// </summary>
		public const int STATE_FINDED = 1;
		/// <summary>
		/// カテゴリ名称
		/// </summary>
		public static readonly string[] CATEGORY_STR = { "環境", "施設", "お店", "特別" };
		/// <summary>
		/// パラメータ名称
		/// </summary>
		public static readonly string[] PARAM_NAMES = { "品質", "在庫", "利用料", "運賃", "装備数", "賃料", "回転率" };
		/// <summary>
		/// Static readonly, so Language.Japanese() is read once when the type is initialised; a
		/// later language switch does not change these units. There are six entries, indexed
		/// PARAM_QUALITY through PARAM_RENT, and none for PARAM_TURNOVER.
		/// </summary>
		public static readonly string[] PARAM_UNITS = { string.Empty, string.Empty, Language.Japanese() ? "円" : "G", Language.Japanese() ? "円" : "G", string.Empty, Language.Japanese() ? "万" : string.Empty };
		/// <summary>
		/// Static initialisers run in textual order, so PARAM_UNITS must stay declared above this
		/// line. Otherwise it is still null here and indexing it throws. With Japanese text, the
		/// charge entry reads "&lt;0&gt;円".
		/// </summary>
		public static readonly string[] PARAM_FORMATS = { "<0>"+PARAM_UNITS[0], "<0>"+PARAM_UNITS[1], "<0>"+PARAM_UNITS[2], "<0>"+PARAM_UNITS[3], "<0>"+PARAM_UNITS[4], "<0>"+PARAM_UNITS[5] };
		/// <summary>
		/// Same index order as PARAM_UNITS: one rate format per parameter from quality to rent.
		/// </summary>
		public static readonly string[] PARAM_RATE_FORMATS = { "<0>%", "<0>個", "<0>%", "<0>%", "<0>個", "<0>%" };
		/// <summary>
		/// Only the rent entry gets a prefix, and only outside Japanese, where its unit in
		/// PARAM_UNITS is empty.
		/// </summary>
		public static readonly string[] PARAM_PREFIXES = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, Language.Japanese() ? string.Empty : "<pic=money>" };
		/// <summary>
		/// ホームからプラットフォームまでの高さ
		/// </summary>
		public static int PLATFORM_HEIGHT = TYPE_SIDEWALK;
		/// <summary>
		/// Scratch buffers shared by every instance's Load and cleared for each frame. Two Loads
		/// must not run at the same time.
		/// </summary>
		private static java.util.Vector<int[]> visits_tmp = new java.util.Vector<int[]> ();
		private static java.util.Vector<int[]> nodes_tmp = new java.util.Vector<int[]> ();
		/// <summary>
		/// ビジットポイントリスト
		/// </summary>
		private int[][][] visitPoint_;
		/// <summary>
		/// 位置ノードポイントリスト
		/// </summary>
		public int[][][] nodePoint_;
		/// <summary>
		/// 名称
		/// </summary>
		public string name_;
		/// <summary>
		/// タイプ
		/// </summary>
		public int type_;
		/// <summary>
		/// カテゴリ
		/// </summary>
		public int category_;
		/// <summary>
		/// SEB番号
		/// </summary>
		public int seb_;
		/// <summary>
		/// SEB番号_ライト
		/// </summary>
		public int sebLight_;
		/// <summary>
		/// 訪問モーションIDリスト
		/// </summary>
		public int[][] visitMotion_;
		/// <summary>
		/// 横幅
		/// </summary>
		public int sizeWidth_;
		/// <summary>
		/// 奥行
		/// </summary>
		public int sizeHeight_;
		/// <summary>
		/// 高さ
		/// </summary>
		public int height_;
		/// <summary>
		/// 属性
		/// </summary>
		public int attribute_;
		/// <summary>
		/// 属性値
		/// </summary>
		public int attributeValue_;
		/// <summary>
		/// 最大レベル
		/// </summary>
		public int levelMax_;
		/// <summary>
		/// 固有レベルアップキャラID
		/// </summary>
		public int levelTermChara_;
		/// <summary>
		/// 回数→レベルアップまでの〇回
		/// </summary>
		public int levelTermRate_;
		/// <summary>
		/// 説明文
		/// </summary>
		public string explain_;
		/// <summary>
		/// アイテム購入額
		/// </summary>
		public int cost_;
		/// <summary>
		/// 利用料金
		/// （購入額に対する割合）
		/// </summary>
		public int useCost_;
		/// <summary>
		/// 回復値HP
		/// </summary>
		public int hpRecovery_;
		/// <summary>
		/// 回復値金
		/// </summary>
		public int moneyRecovery_;
		/// <summary>
		/// パラメータ価格リスト
		/// PriceType
		/// </summary>
		private int[] price_;
		/// <summary>
		/// パラメータリスト
		/// ParamType PriceType
		/// </summary>
		private int[][] params_;
		/// <summary>
		/// 路線対象値
		/// </summary>
		private int farePointMin_;
		/// <summary>
		/// 路線対象値
		/// </summary>
		private int farePointMax_;
		/// <summary>
		/// 季節補正リスト SeasonType
		/// </summary>
		public int[] seasonBonus_;
		/// <summary>
		/// 建築ウェイト秒
		/// </summary>
		public int buildWait_;
		/// <summary>
		/// 容量
		/// </summary>
		public int capacity_;
		/// <summary>
		/// 列の最大長
		/// </summary>
		public int maxQueue_;
		/// <summary>
		/// 滞在ウェイト秒最小
		/// </summary>
		private int minStayWait_;
		/// <summary>
		/// 滞在ウェイト秒最大
		/// </summary>
		private int maxStayWait_;
		/// <summary>
		/// 作業SPEED補正値
		/// </summary>
		private int speedRate_;
		/// <summary>
		/// ストック初期値
		/// </summary>
		public int firstStock_;
		/// <summary>
		/// 建築可能最大数
		/// </summary>
		public int buildMax_;
		/// <summary>
		/// 追加可能個数のレベルアップベース
		/// </summary>
		public int addNumLevelInterval_;
		/// <summary>
		/// 報酬の種類
		/// </summary>
		public int rewardType_;
		/// <summary>
		/// 報酬最大
		/// </summary>
		public int rewardMax_;
		/// <summary>
		/// 報酬アイテムランク
		/// </summary>
		public int rewardItemRank_;
		/// <summary>
		/// 交易商人タイプ
		/// </summary>
		public int traderType_;
		/// <summary>
		/// 案内できる獲物配置
		/// </summary>
		public int goodLocation_;
		/// <summary>
		/// 配置時の周辺影響値
		/// TrainParamType
		/// </summary>
		public int[] aroundParams_;
		/// <summary>
		/// 次のレベルアップまでの使用回数
		/// </summary>
		public int remainingUseCountToLevelUp_;
		/// <summary>
		/// 建築回数
		/// </summary>
		public int buildCount_;
		/// <summary>
		/// 建築可能数（追加したもの）
		/// </summary>
		private int buildNum_;
		/// <summary>
		/// アイテムガチャチャンス
		/// </summary>
		public int itemChanceCount_;
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// レベル
		/// </summary>
		public int level_;
		/// <summary>
		/// 建築可能数
		/// （販売可能数、労働者数）
		/// </summary>
		private int buildStock_;
		/// <summary>
		/// 追加回転率
		/// </summary>
		public int extraSpeedRate_;
		/// <summary>
		/// スキル効果
		/// ParamType
		/// </summary>
		public int[] skillParams_;
		/// <summary>
		/// スキルターンオーバー率
		/// </summary>
		public int skillTurnover_;
		/// <summary>
		/// アニメスピード
		/// </summary>
		public int animSpeedRate_;
		/// <summary>
		/// データロード
		/// </summary>
		/// <param name='sa'>
		/// Sa.
		/// </param>
		public override void Load (ext.util.StringArrayStream sa)
		{
			// Fields are read in the data row's column order. Inserting or reordering a read
			// shifts every later field.
			id_ = sa.GetInt ();
			name_ = sa.GetString ();
			type_ = sa.GetInt ();
			category_ = sa.GetInt ();
			seb_ = sa.GetInt ();
			sebLight_ = sa.GetInt ();
			visitMotion_ = sa.GetIntDoubleArray ();
			sizeWidth_ = sa.GetInt ();
			sizeHeight_ = sa.GetInt ();
			height_ = sa.GetInt ();
			attribute_ = sa.GetInt ();
			attributeValue_ = sa.GetInt ();
			levelMax_ = sa.GetInt ();
			levelTermChara_ = sa.GetInt ();
			levelTermRate_ = sa.GetInt ();
			explain_ = sa.GetString ();
			cost_ = sa.GetInt ();
			useCost_ = sa.GetInt ();
			hpRecovery_ = sa.GetInt ();
			moneyRecovery_ = sa.GetInt ();
			price_ = sa.GetIntArray ();
			params_ = sa.GetIntDoubleArray ();
			farePointMin_ = sa.GetInt ();
			farePointMax_ = sa.GetInt ();
			seasonBonus_ = sa.GetIntArray ();
			buildWait_ = sa.GetInt ();
			capacity_ = sa.GetInt ();
			maxQueue_ = sa.GetInt ();
			minStayWait_ = sa.GetInt ();
			maxStayWait_ = sa.GetInt ();
			speedRate_ = sa.GetInt ();
			firstStock_ = sa.GetInt ();
			buildMax_ = sa.GetInt ();
			addNumLevelInterval_ = sa.GetInt ();
			rewardType_ = sa.GetInt ();
			rewardMax_ = sa.GetInt ();
			rewardItemRank_ = sa.GetInt ();
			traderType_ = sa.GetInt ();
			goodLocation_ = sa.GetInt ();
			aroundParams_ = sa.GetIntArray ();
			flag_ = sa.GetInt ();
			share_ = sa.GetBool ();
			// ポイント
			Seb sea = BaseData.apdat_.resChip_.seb [seb_];
			// Requires apdat_.resChip_ to be loaded, with seb_ a valid index into it. visitPoint_
			// and nodePoint_ get one entry per animation frame.
			int numFrame = sea.GetMaxFrame ();
			visitPoint_ = new int[numFrame][][];
			nodePoint_ = new int[numFrame][][];
			for (int i = 0; i < numFrame; i++) {
				int[][] spArr = sea.GetSprites (i);
				// Cleared for each frame so that a frame's arrays hold only that frame's sprites.
				visits_tmp.RemoveAllElements ();
				nodes_tmp.RemoveAllElements ();
				// Null sprite entries are skipped. A second element of -99 marks a visit point and
				// -2 marks a node point. The stored triple keeps arr[2] third, which the
				// Get*PointDir methods return as the direction.
				foreach (int[] arr in spArr) {
					if (arr == null)
						continue;
					else if (arr [1] == -99)
						visits_tmp.Add (new int[]{ arr [6], arr [7], arr [2] });
					else if (arr [1] == -2)
						nodes_tmp.Add (new int[]{ arr [6], arr [7], arr [2] });
				}
				visitPoint_ [i] = visits_tmp.ToArray ();
				nodePoint_ [i] = nodes_tmp.ToArray ();
			}
			// Frames with no visit point get four fixed entries with direction 0. This keeps
			// visitPoint_[i][0] valid for the fallbacks in GetVisitPoint. Node points get no such
			// fill and may be empty.
			for (int i = 0; i < numFrame; i++) {
				if (visitPoint_ [i].Length == 0)
					visitPoint_ [i] = new int[][]{ new int[]{ 30, ChipModel.TYPE_HELP_STAIR, 0 }, new int[]{ 30, ChipModel.TYPE_HELP_STAIR, 0 }, new int[]{ 30, ChipModel.TYPE_HELP_STAIR, 0 }, new int[]{ 30, ChipModel.TYPE_HELP_STAIR, 0 } };
			}
		}
		/// <summary>
		/// データ初期化
		/// </summary>
		public override void NewGame ()
		{
			state_ = STATE_UNFINDED;
			level_ = 1;
			// At level 1 the term is 2*2*rate/100. For example, rate 250 gives 10 visits.
			remainingUseCountToLevelUp_ = GetLevelUpTermCount (level_, levelTermRate_);
			buildCount_ = 0;
			buildStock_ = firstStock_;
			buildNum_ = 0;
			skillParams_ = ext.util.Lib.CreateArray<int> (PARAM_END, 0);
			// 100 means an unchanged rate, because GetStayWait multiplies by skillTurnover_ and
			// divides by 100.
			skillTurnover_ = 100;
			animSpeedRate_ = 100;
			// Must come after buildStock_ is set, because ChangeState marks new_ only when
			// buildStock_ is above 0.
			if (Check (FLAG_INIT_FIND)) {
				ChangeState (STATE_FINDED);
			}
		}
		/// <summary>
		/// 図鑑用初期化
		/// </summary>
		public override void Share ()
		{
			// A found chip shows a stock of 1 in the shared collection, whatever its in-game
			// stock.
			if (state_ == STATE_FINDED) {
				buildStock_ = 1;
			}
		}
		/// <summary>
		/// 状態変更
		/// </summary>
		/// <param name='state'>
		/// 状態
		/// </param>
		public void ChangeState (int state)
		{
			// Side effects happen only on the unfound-to-found transition. Infinite chips (stock
			// -1) and chips with no stock are not marked new. The counter in sysSave_.ints[25] is
			// raised only for chips not found from the start.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				if (buildStock_ > 0) {
					new_ = true;
				}
				if (!Check (FLAG_INIT_FIND)){
					BaseData.apdat_.sysSave_.ints[25]++;
				}
			}
			state_ = state;
		}
		/// <summary>
		/// 空のチップか
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is empty chip; otherwise, <c>false</c>.
		/// </returns>
		public bool IsEmptyChip ()
		{
			// Id 0 is reserved for the empty chip.
			return id_ == 0;
		}
		/// <summary>
		/// ビジットモーションからSEB
		/// </summary>
		/// <returns>
		/// The visit motion seb.
		/// </returns>
		/// <param name='motionId'>
		/// Motion identifier.
		/// </param>
		/// <param name='dir'>
		/// Dir.
		/// </param>
		public static int GetVisitMotionSeb (int motionId, int dir)
		{
			// Returns a base SEB number plus the direction; for example, sitting with dir 2 gives
			// 10. Wicket exit and ticket buying share base 32. An unknown motion returns -1.
			if (motionId == ChipModel.VISIT_ACTION_SIT)
				return 8 + dir;
			if (motionId == ChipModel.VISIT_ACTION_WICKET_ENTER)
				return 36 + dir;
			if (motionId == ChipModel.VISIT_ACTION_WICKET_EXIT)
				return 32 + dir;
			if (motionId == ChipModel.VISIT_ACTION_BUY_TICKET)
				return 32 + dir;
			if (motionId == ChipModel.VISIT_ACTION_BUY)
				return 40 + dir;
			return -1;
		}
		/// <summary>
		/// ビジットポイントの数を返します
		/// </summary>
		/// <returns>
		/// The visit points.
		/// </returns>
		public int GetNumVisitPoints ()
		{
			// This is capacity_, not the number of loaded points. An index past a frame's points
			// falls back to the first point of frame 0 in GetVisitPoint.
			return capacity_;
		}
		/// <summary>
		/// ビジットポイントを返します
		/// </summary>
		/// <returns>
		/// The visit point.
		/// </returns>
		/// <param name='index'>
		/// i番目のポイント
		/// </param>
		/// <param name='frame'>
		/// フレーム番号
		/// </param>
		public int[] GetVisitPoint (int index, int frame)
		{
			// Animated chips always use the first visit point of frame 2, whatever index and frame
			// are passed. The SEB must therefore have at least three frames.
			if (Check (FLAG_ANIME)) {
				return visitPoint_ [2] [0];
			}
			// An out-of-range frame or index falls back to the first point of frame 0. Load
			// guarantees at least one point per frame.
			if (frame < visitPoint_.Length && index < visitPoint_ [frame].Length) {
				return visitPoint_ [frame] [index];
			} else {
				return visitPoint_ [0] [0];
			}
		}
		/// <summary>
		/// ビジットポイントの向きを返します
		/// </summary>
		/// <returns>
		/// The point dir.
		/// </returns>
		/// <param name='index'>
		/// I番目のポイント
		/// </param>
		/// <param name='frame'>
		/// フレーム番号
		/// </param>
		public int GetVisitPointDir (int index, int frame)
		{
			if (Check (FLAG_ANIME)) {
				return visitPoint_ [2] [0] [2];
			}
			// Unlike GetVisitPoint, frame is not range-checked here. A missing point or direction
			// gives 0.
			if (visitPoint_ [frame].CheckLength (index) && visitPoint_ [frame] [index].CheckLength (2)) {
				return visitPoint_ [frame] [index] [2];
			} else {
				return 0;
			}
		}
		/// <summary>
		/// 指定フレームビジットポイントの数を返します
		/// </summary>
		/// <returns>
		/// The visit point number.
		/// </returns>
		/// <param name='frame'>
		/// フレーム番号
		/// </param>
		public int GetVisitPointNum (int frame)
		{
			// The actual number of points in the frame. After Load this is never 0 for visit
			// points.
			return visitPoint_ [frame].Length;
		}
		/// <summary>
		/// 位置ノードポイントを返します
		/// </summary>
		/// <returns>
		/// The visit point.
		/// </returns>
		/// <param name='index'>
		/// I番目のポイント
		/// </param>
		/// <param name='frame'>
		/// フレーム番号
		/// </param>
		public int[] GetNodePoint (int index, int frame)
		{
			// Needs a node point in frame 2, because Load adds no fallback node points.
			if (Check(FLAG_ANIME)) {
				return nodePoint_[2][0];
			}
			if (frame < nodePoint_.Length && index < nodePoint_ [frame].Length) {
				return nodePoint_ [frame] [index];
			} else {
				// Returns null when out of range, unlike GetVisitPoint, so callers must check.
				return null;
			}
		}
		/// <summary>
		/// 指定ビジットポイントの向きを返します
		/// </summary>
		/// <returns>
		/// The point dir.
		/// </returns>
		/// <param name='index'>
		/// I番目のポイント
		/// </param>
		/// <param name='frame'>
		/// フレーム番号
		/// </param>
		public int GetNodePointDir (int index, int frame)
		{
			if (Check(FLAG_ANIME)) {
				return nodePoint_[2][0][2];
			}
			if (nodePoint_ [frame].CheckLength (index) && nodePoint_ [frame] [index].CheckLength (2)) {
				return nodePoint_ [frame] [index] [2];
			} else {
				return 0;
			}
		}
		/// <summary>
		/// 指定されたフレームの位置ノードポイントの数を返します
		/// </summary>
		/// <returns>
		/// The visit point number.
		/// </returns>
		/// <param name='frame'>
		/// フレーム番号
		/// </param>
		public int GetNodePointNum (int frame)
		{
			// Can be 0, since frames without node sprites stay empty.
			return nodePoint_ [frame].Length;
		}
		/// <summary>
		/// 指定レベルのレベルアップまでの回数
		/// </summary>
		/// <returns>
		/// The level up term.
		/// </returns>
		/// <param name='level'>
		/// Level.
		/// </param>
		public static int GetLevelUpTermCount (int level, int rate)
		{
			// (level+1)^2 * rate / 100 with integer division. For example, level 3 and rate 50
			// gives 16*50/100 = 8.
			int n = level + 1;
			return n * n * rate / 100;
		}
		/// <summary>
		/// パラメータを返します
		/// </summary>
		/// <returns>
		/// The param.
		/// </returns>
		/// <param name='type'>
		/// パラメータタイプ
		/// </param>
		public int GetParam (int type)
		{
			return GetParam (type, level_);
		}
		/// <summary>
		/// 指定レベルのパラメータを返します
		/// </summary>
		/// <returns>
		/// The param.
		/// </returns>
		/// <param name='type'>
		/// タイプ.
		/// </param>
		/// <param name='level'>
		/// レベル
		/// </param>
		public int GetParam (int type, int level)
		{
			// params_[type] holds {min, max}. Level 1 maps to step 0 and levelMax_ to step
			// levelMax_-1 of the easing.
			int valueMin = params_ [type] [0];
			int valueMax = params_ [type] [1];
			// Quality always spans at least levelMax_. For example, min 10, max 12 and levelMax_ 5
			// raise max to 15.
			if (type == PARAM_QUALITY && valueMax - valueMin < levelMax_) {
				valueMax = valueMin + levelMax_;
			}
			return kairo.unity.graph.Graph.Easing (valueMin, valueMax, levelMax_ - 1, level - 1);
		}
		public int GetQuality ()
		{
			return GetParam (PARAM_QUALITY);
		}
		public int GetStockMax ()
		{
			return GetParam (PARAM_STOCK_MAX);
		}
		public int GetCharge ()
		{
			return GetParam (PARAM_CHARGE);
		}
		public int GetFare ()
		{
			return GetParam (PARAM_FARE);
		}
		public int GetFarePoint ()
		{
			// Same level scaling as GetParam, using the fare point range loaded separately from
			// params_.
			return kairo.unity.graph.Graph.Easing (farePointMin_, farePointMax_, levelMax_ - 1, level_ - 1);
		}
		public int GetEquipmentMax ()
		{
			return GetParam (PARAM_EQUIP_MAX);
		}
		public int GetRent ()
		{
			return GetParam (PARAM_RENT);
		}
		/// <summary>
		/// 訓練スキル効果初期化
		/// </summary>
		public void InitSkillParams ()
		{
			// Resets the values in place, keeping the PARAM_END length set in NewGame.
			for (int i=0; i<skillParams_.Length; i++) {
				skillParams_ [i] = 0;
			}
		}
		/// <summary>
		/// 訓練スキル効果値を取得
		/// </summary>
		/// <returns>
		/// The skill param.
		/// </returns>
		/// <param name='paramType'>
		/// Param type.
		/// </param>
		public int GetSkillParam (int paramType)
		{
			// paramType must be below PARAM_END.
			return skillParams_ [paramType];
		}
		/// <summary>
		/// 訪問
		/// </summary>
		/// <param name='human'>
		/// 人
		/// </param>
		public void Visit (Human human)
		{
			// Only visits by the character matching levelTermChara_ count toward a level-up. At
			// max level LevelUp returns without resetting the counter, so it goes below 0 and
			// never reaches 0 again.
			if (human.characterIndex_ == levelTermChara_) {
				remainingUseCountToLevelUp_--;
				if (remainingUseCountToLevelUp_ == 0) {
					LevelUp ();
				}
			}
			// Mission progress counts every visitor, not only the level-up character.
			MissionManager mm = MissionManager.GetInstance ();
			if (mm.IsChallenging () && mm.IsTarget (this)) {
				mm.AddValue (1);
			}
		}
		/// <summary>
		/// レベルアップする
		/// </summary>
		public void LevelUp ()
		{
			// The level never exceeds levelMax_.
			if (level_ >= levelMax_) {
				return;
			}
			level_++;
			remainingUseCountToLevelUp_ = GetLevelUpTermCount (level_, levelTermRate_);
			// With events cut, a popup is shown instead of a queued event. The "\t" separates the
			// two values filling <0> and <1>.
			if (BaseData.apdat_.IsEventCut ()) {
				PopupSystem.GetInstance ().CreatePopup (Popup.Type.Assist, 28, main.AppData.LT ("<0>のﾚﾍﾞﾙが<1>になった!", name_ + "\t" + level_));
			} else {
				BaseData.apdat_.Push (form.SubForm.MakeEvent (EventMessage.EVENT_MSG_BUILDING_LEVEL_UP, null, new int[]{ id_ }, false));
			}
		}
		/// <summary>
		/// 建築可能数を返します
		/// </summary>
		/// <returns>
		/// The stock.
		/// </returns>
		public int GetBuildStock ()
		{
			return buildStock_;
		}
		/// <summary>
		/// 無限か
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is infinity; otherwise, <c>false</c>.
		/// </returns>
		public bool IsInifinity ()
		{
			// Infinity depends on firstStock_, not on the current buildStock_.
			return firstStock_ == BUILD_STOCK_INFINITY;
		}
		/// <summary>
		/// 建築可能数を増やす
		/// </summary>
		/// <param name='num'>
		/// 増やす数
		/// </param>
		public int AddBuildStock (int num)
		{
			if (IsInifinity ()) {
				return 0;
			}
			int value = buildStock_;
			// Clamped to 0..999. The actual change is returned; for example, stock 995 plus 10
			// becomes 999 and returns 4.
			buildStock_ = main.AppData.Clamp (buildStock_ + num, 0, 999);
			return buildStock_ - value;
		}
		/// <summary>
		/// 建築可能数を減らす
		/// </summary>
		/// <param name='num'>
		/// 減らす数
		/// </param>
		public int SubBuildStock (int num)
		{
			if (IsInifinity ()) {
				return 0;
			}
			int value = buildStock_;
			// For example, stock 3 minus 5 becomes 0 and returns 3.
			buildStock_ = main.AppData.Clamp (buildStock_ - num, 0, 999);
			return value - buildStock_;
		}
		/// <summary>
		/// 建設可能数を増やす
		/// </summary>
		/// <param name="num">増加量</param>
		public void AddBuildNum (int num)
		{
			// Also clamped to 0..999, independently of buildStock_.
			buildNum_ = main.AppData.Clamp (buildNum_ + num, 0, 999);
		}
		public void SubBuildNum (int num)
		{
			buildNum_ = main.AppData.Clamp (buildNum_ - num, 0, 999);
		}
		public bool IsStockLimitIfAdd (int num)
		{
			// The limit counts stock plus added builds and uses >=. For example, stock 2,
			// buildNum_ 0, num 3 and buildMax_ 5 gives true.
			return buildStock_ + buildNum_ + num >= buildMax_;
		}
		public bool IsStockLimit ()
		{
			return buildStock_ + buildNum_ >= buildMax_;
		}
		public int GetBuildNum ()
		{
			return buildNum_;
		}
		public int GetSpeedRate ()
		{
			return speedRate_ + extraSpeedRate_;
		}
		/// <summary>
		/// 次に買うときの値段（割引チケットによる値段変動なし）
		/// </summary>
		/// <param name="num">購入数 0で次に买うときの値段</param>
		/// <returns>値段</returns>
		private int GetPrice (int num)
		{
			// A negative count is treated as 0. The price is price_[0] plus num steps of
			// price_[1], scaled by costRates_[0] percent and halved in season 0. The rate is at
			// least 1, so the price never becomes 0 through the rate. For example, {100, 20}, num
			// 2 and rate 100 give 140, or 70 in season.
			num = main.AppData.ClampMin (num, 0);
			int price = price_ [0] + num * price_ [1];
			int rate = BaseData.apdat_.game_.costRates_ [0];
			if (BaseData.apdat_.IsSeason (0)) {
				rate = rate * 50 / 100;
			}
			rate = main.AppData.ClampMin (rate, 1);
			return price * rate / 100;
		}
		/// <summary>
		/// 次に買うときの値段	
		/// </summary>
		/// <returns>値段</returns>
		public int GetPrice ()
		{
			// buildNum_ is the count already added, so the next purchase is priced one step above
			// it.
			return GetPrice (buildNum_);
		}
		/// <summary>
		/// 指定個数の合計値段
		/// </summary>
		/// <param name="num">購入数</param>
		/// <returns>値段</returns>
		public int GetPriceSum (int num)
		{
			// Sums consecutive steps. For example, buildNum_ 0, num 3, {100, 20} and rate 100 give
			// 100+120+140 = 360. A num of 0 or less gives 0.
			int sum = 0;
			for (int i=0; i<num; i++) {
				sum += GetPrice (buildNum_ + i);
			}
			return sum;
		}
		public int GetSeasonBonus ()
		{
			// The season index comes from save_.ints[9] and must be within seasonBonus_.
			int season = BaseData.apdat_.save_.ints [9];
			return seasonBonus_ [season];
		}
		public int GetStayWait ()
		{
			int staywait = kairo.unity.graph.Graph.Easing (minStayWait_, maxStayWait_, levelMax_ - 1, level_ - 1);
			// skillTurnover_ is a percentage. For example, a wait of 40 at 150 gives 60.
			return staywait * skillTurnover_ / 100;
		}
		public bool IsAroundParamUp ()
		{
			// True if any neighbour effect is positive. An empty array gives false.
			foreach (int v in aroundParams_) {
				if (v > 0) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// シリアライズ
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public override void Serialize (java.io.OutputStream stream)
		{
			// The write order must match Deserialize. State, level and stock go in the share
			// stream instead.
			StreamUtil.WriteBoolean (stream, new_);
			StreamUtil.WriteInt (stream, remainingUseCountToLevelUp_);
			StreamUtil.WriteInt (stream, buildCount_);
			StreamUtil.WriteInt (stream, buildNum_);
			StreamUtil.WriteInt (stream, extraSpeedRate_);
			StreamUtil.WriteInt (stream, itemChanceCount_);
		}
		/// <summary>
		/// デシリアライズ
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public override void Deserialize (java.io.InputStream stream)
		{
			new_ = StreamUtil.ReadBoolean (stream);
			remainingUseCountToLevelUp_ = StreamUtil.ReadInt (stream);
			buildCount_ = StreamUtil.ReadInt (stream);
			buildNum_ = StreamUtil.ReadInt (stream);
			extraSpeedRate_ = StreamUtil.ReadInt (stream);
			itemChanceCount_ = StreamUtil.ReadInt (stream);
		}
		/// <summary>
		/// シェアシリアライズ
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public override void SerializeShare (java.io.OutputStream stream)
		{
			// The read order in DeserializeShare must match.
			StreamUtil.WriteInt (stream, state_);
			StreamUtil.WriteInt (stream, level_);
			StreamUtil.WriteInt (stream, buildStock_);
		}
		/// <summary>
		/// シェアデシリアライズ
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public override void DeserializeShare (java.io.InputStream stream)
		{
			state_ = StreamUtil.ReadInt (stream);
			level_ = StreamUtil.ReadInt (stream);
			buildStock_ = StreamUtil.ReadInt (stream);
		}
	}
}
