using kairo.unity.util;
using ext.util;
using game;

namespace data
{
	/// <summary>
	/// アイテムデータ
	/// </summary>
	public class ItemData : BaseData
	{
		/// <summary>
		/// カテゴリ：アイテムレシピ
		/// </summary>
		public const int CATEGORY_ITEM = 0;
		/// <summary>
		/// カテゴリ：コインレシピ
		/// </summary>
		public const int CATEGORY_COIN = 1;
		/// <summary>
		/// カテゴリ：次の客、ゲーム進行など
		/// </summary>
		public const int CATEGORY_SPECIAL = 2;
		/// <summary>
		/// タイプ：装備
		/// </summary>
		public const int TYPE_EQUIP = 0;
		/// <summary>
		/// タイプ：リソース回復(少）
		/// </summary>
		public const int TYPE_STOCK_RECOVERY = 1;
		/// <summary>
		/// タイプ：リソース回復☆(全回復)
		/// </summary>
		public const int TYPE_STOCK_RECOVERY_ALL = 2;
		/// <summary>
		/// タイプ：推薦文
		/// </summary>
		public const int TYPE_RECOMMENDED = 3;
		/// <summary>
		/// タイプ：リソース無限
		/// </summary>
		public const int TYPE_STOCK_INFINITY = 4;
		/// <summary>
		/// タイプ：満足度UP
		/// </summary>
		public const int TYPE_SATISFACTION_UP = 5;
		/// <summary>
		/// タイプ：施設レベルアップ
		/// </summary>
		public const int TYPE_CHIP_MODEL_LEVEL_UP = 6;
		/// <summary>
		/// タイプ：常連客レベル上限アップ
		/// </summary>
		public const int TYPE_CUSTOMER_LEVEL_UP = 7;
		/// <summary>
		/// タイプ：新しい列車
		/// </summary>
		public const int TYPE_TRAIN_GET = 8;
		/// <summary>
		/// タイプ：チップモデル
		/// </summary>
		public const int TYPE_CHIP_MODEL_GET = 9;
		/// <summary>
		/// タイプ：コイン
		/// </summary>
		public const int TYPE_COIN_GET = 10;
		/// <summary>
		/// タイプ：お金
		/// </summary>
		public const int TYPE_MONEY_GET = 11;
		/// <summary>
		/// タイプ：☆
		/// </summary>
		public const int TYPE_COIN = 12;
		/// <summary>
		/// タイプ：AD再生
		/// </summary>
		public const int TYPE_AD_ON = 13;
		/// <summary>
		/// タイプ： レビュー
		/// </summary>
		public const int TYPE_REVIEW = 14;
		/// <summary>
		/// ポイント
		/// </summary>
		public const int TYPE_POINT_GET = 15;
		/// <summary>
		/// タイプ： シェア
		/// </summary>
		public const int TYPE_SHARE = 16;
		/// <summary>
		/// ツイートタイプ
		/// </summary>
		public const int TYPE_TWITTER = 17;

		/// <summary>
		/// フィーバー中の客寄せの効果を増やすタイプ
		/// </summary>
		public const int TYPE_FEVER = 18;


		/// <summary>
		/// ショップタイプ：アイテム
		/// </summary>
		public const int ShopTypeItem = 0;
		/// <summary>
		/// ショップタイプ：コイン
		/// </summary>
		public const int ShopTypeCoin = 1;
		/// <summary>
		/// 通貨タイプ：ポイント
		/// </summary>
		public const int CurrencyPoint = 0;
		/// <summary>
		/// 通貨タイプ：お金
		/// </summary>
		public const int CurrencyMoney = 1;
		/// <summary>
		/// 通貨タイプ：課金
		/// </summary>
		public const int CurrencyBilling = 2;

		/// <summary>
		/// 通貨タイプ：ＡＤ
		/// </summary>
		public const int CurrencyAd = 3;

		/// <summary>
		/// 通貨：レビュー
		/// </summary>
		public const int CurrencyReview = 4;
		/// <summary>
		/// 通貨：シェア
		/// </summary>
		public const int CurrencyShare = 5;
		/// <summary>
		/// 通貨：ツイート
		/// </summary>
		public const int CurrencyTwitter = 6;
		/// <summary>
		/// フラグ：初期発見
		/// </summary>
		public const int FLAG_INIT_FIND = 1;
		/// <summary>
		/// フラグ：ゲットでき、消えない
		/// </summary>
		public const int FLAG_ITEM_GET = 2;
		/// <summary>
		/// フラグ：複数選択可能
		/// 現状:アイアイ加工セット用
		/// </summary>
		public const int FLAG_MULTI_SELECT = 4;
		/// <summary>
		/// 状態：未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;
		/// <summary>
		/// 状態：発見
		/// </summary>
		public const int STATE_FINDED = 1;
		/// <summary>
		/// 名称
		/// </summary>
		public string name_;
		/// <summary>
		/// カテゴリ
		/// </summary>
		public int category_;
		/// <summary>
		/// 使用できるタイプ
		/// </summary>
		public int type_;
		/// <summary>
		/// ショップタイプ
		/// </summary>
		public int shopType_;
		/// <summary>
		/// 通貨
		/// </summary>
		public int currency_;
		/// <summary>
		/// 値段
		/// </summary>
		private long price_;
		/// <summary>
		/// 必要数
		/// </summary>
		public int num_;
		/// <summary>
		/// 値
		/// </summary>
		public int[] value_;
		/// <summary>
		/// カテゴリが３のときの効果継続時間
		/// </summary>
		public int effectTime_;
		/// <summary>
		/// アイテムランク
		/// </summary>
		public int rank_;
		/// <summary>
		/// 表示用のアイコン画像
		/// </summary>
		public int icon_;
		/// <summary>
		/// 最初の製作可能数かたちかチケット最大数
		/// </summary>
		public int firstStock_;
		/// <summary>
		/// 小学生好み
		/// </summary>
		public int attribute_;
		/// <summary>
		/// ポイントin
		/// </summary>
		public int exp_;
		/// <summary>
		/// パラメータ: 品質
		/// </summary>
		public int paramQualityRate_;
		/// <summary>
		/// パラメータ: かたち
		/// </summary>
		public int paramStock_;
		/// <summary>
		/// パラメータ: データ使用料
		/// </summary>
		public int paramChargeRate_;
		/// <summary>
		/// パラメータ: 賃借料
		/// </summary>
		public int paramRentRate_;
		/// <summary>
		/// 曜日タイプ
		/// </summary>
		public int dayOfWeek_;
		/// <summary>
		/// 説明文
		/// </summary>
		public string explain_;
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// ストック
		/// </summary>
		private int stock_;

		public ItemData ()
		{
		}

		public override void Load (ext.util.StringArrayStream sa)
		{
			// Fields are read in the data row's column order. The price column is read as a long.
			id_ = sa.GetInt ();
			name_ = sa.GetString ();
			category_ = sa.GetInt ();
			type_ = sa.GetInt ();
			shopType_ = sa.GetInt ();
			currency_ = sa.GetInt ();
			price_ = sa.GetLong();
			num_ = sa.GetInt ();
			value_ = sa.GetIntArray ();
			effectTime_ = sa.GetInt ();
			rank_ = sa.GetInt ();
			icon_ = sa.GetInt ();
			firstStock_ = sa.GetInt ();
			attribute_ = sa.GetInt ();
			exp_ = sa.GetInt ();
			paramQualityRate_ = sa.GetInt ();
			paramStock_ = sa.GetInt ();
			paramChargeRate_ = sa.GetInt ();
			paramRentRate_ = sa.GetInt ();
			dayOfWeek_ = sa.GetInt ();
			explain_ = sa.GetString ();
			flag_ = sa.GetInt ();
			share_ = sa.GetBool ();
		}

		public override void NewGame ()
		{
			state_ = STATE_UNFINDED;
			stock_ = firstStock_;
			if (Check (FLAG_INIT_FIND)) {
				ChangeState (STATE_FINDED);
			}
		}

		public void ChangeState (int state)
		{
			// Only the unfound-to-found transition marks the item new. The counter in
			// save_.ints[35] rises only for items not found from the start.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
				if (!Check (FLAG_INIT_FIND)) {
					BaseData.apdat_.save_.ints [35]++;	
				}
			}
			state_ = state;
		}

		public void AddStock (int num)
		{
			// Clamped to 0..999,999,999. Any call, even with num 0 or less, also marks the item
			// found.
			stock_ = main.AppData.Clamp (stock_ + num, 0, 999999999);
			ChangeState (STATE_FINDED);
		}

		public void SubStock (int num)
		{
			// Removing stock never changes the found state.
			stock_ = main.AppData.Clamp (stock_ - num, 0, 999999999);
		}

		public int GetStock ()
		{
			return stock_;
		}

		/// <summary>
		/// 売値を返す
		/// </summary>
		public int GetPrice ()
		{
			// Billing prices are returned as stored, with no discount or season halving.
			if (currency_ == CurrencyBilling) {
				return (int)price_;
			}
			// The rate is a percentage. The item shop halves it in season 1 and the coin shop in
			// season 3. It is kept at least 1, so a priced item never becomes free. For example,
			// price 500 at rate 100 in season gives 250.
			int rate = GetPriceDownRate ();
			if (shopType_ == ShopTypeItem) {
				if (BaseData.apdat_.IsSeason (1)) {
					rate = rate * 50 / 100;
				}
			} else if (shopType_ == ShopTypeCoin) {
				if (BaseData.apdat_.IsSeason (3)) {
					rate = rate * 50 / 100;
				}
			}
			rate = main.AppData.ClampMin (rate, 1);
			// The cast applies to price_ alone, so the multiply and divide run in int arithmetic.
			return (int)price_ * rate / 100;
		}

		private int GetPriceDownRate ()
		{
			// The category, not shopType_, chooses which costRates_ slot applies.
			if (category_ == CATEGORY_COIN) {
				return BaseData.apdat_.game_.costRates_ [3];
			} else {
				return BaseData.apdat_.game_.costRates_ [1];
			}
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		public override void Serialize (java.io.OutputStream stream)
		{
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		public override void Deserialize (java.io.InputStream stream)
		{
		}

		/// <summary>
		/// シェアシリアライズ
		/// </summary>
		public override void SerializeShare (java.io.OutputStream stream)
		{
			// State and stock persist only in the share stream. The plain Serialize writes
			// nothing.
			StreamUtil.WriteInt (stream, state_);
			StreamUtil.WriteInt (stream, stock_);
		}

		/// <summary>
		/// シェアデシリアライズ
		/// </summary>
		public override void DeserializeShare (java.io.InputStream stream)
		{
			state_ = StreamUtil.ReadInt (stream);
			stock_ = StreamUtil.ReadInt (stream);
		}
	}
}
