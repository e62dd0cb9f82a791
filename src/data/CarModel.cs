using kairo.unity.util;
using ext.util;

namespace data
{
	/// <summary>
	/// 車両モデルデータ
	/// </summary>
	public class CarModel : BaseData
	{
		/// <summary>
		/// 空き(ダミー)車両のID
		/// </summary>
		public const int IdDummy = 1;
		/// <summary>
		/// フラグ：ダミー(編成の空き枠)
		/// </summary>
		public const int FLAG_DUMMY = 1;
		/// <summary>
		/// フラグ：最初から発見
		/// </summary>
		public const int FLAG_INIT_FIND = 2;
		/// <summary>
		/// フラグ：動力車(先頭に付くと客席なし)
		/// </summary>
		public const int FLAG_POWER_CAR = 4;
		/// <summary>
		/// タイプ名(タイプ 2 が地下鉄系)
		/// </summary>
		public static readonly string[] TYPE_NAMES = { "通勤", "近郊", "地下鉄", "特急", "新幹線", "観光", "路面", "特別" };
		/// <summary>
		/// 地上/地下の相性 0:良い 1:地下鉄車両が地上 2:地上車両が地下
		/// 相性が悪いときの能力(%)
		/// </summary>
		private const int BAD_GROUND_RATE = 70;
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
		/// タイプ(系統)
		/// </summary>
		public int type_;
		/// <summary>
		/// SEB(resTrain_)
		/// </summary>
		public int seb_;
		/// <summary>
		/// 車体画像(resTrain_.img)
		/// </summary>
		public int imgBody_;
		/// <summary>
		/// ライト画像(resTrain_.img) -1:なし
		/// </summary>
		public int imgLight_;
		/// <summary>
		/// アイコン位置(resCom2_.img[96] の 40x24 単位)
		/// </summary>
		public int iconU_;
		public int iconV_;
		/// <summary>
		/// 速度
		/// </summary>
		private int speed_;
		/// <summary>
		/// 定員
		/// </summary>
		private int capacity_;
		/// <summary>
		/// 客層の人気[世代3][性別2]
		/// </summary>
		private int[][] customerAffinity_;
		/// <summary>
		/// 値段(万)
		/// </summary>
		private int price_;
		/// <summary>
		/// 出現間隔フレーム
		/// </summary>
		public int intervalFrame_;
		/// <summary>
		/// 運賃ポイント
		/// </summary>
		private int farePoint_;
		/// <summary>
		/// ドアの位置[車両位置(先頭/中間/最後尾)][ドア][x, y]
		/// </summary>
		public int[][][] doorOffsets_;
		/// <summary>
		/// 最初の在庫
		/// </summary>
		private int firstStock_;
		/// <summary>
		/// 状態
		/// </summary>
		public int state_;
		/// <summary>
		/// レベル
		/// </summary>
		public int level_;
		/// <summary>
		/// 在庫
		/// </summary>
		private int stock_;
		/// <summary>
		/// 研究員スキルによる速度・定員(%)
		/// </summary>
		public int speedRate_;
		public int capacityRate_;

		public CarModel ()
		{
		}

		public override void Load (ext.util.StringArrayStream sa)
		{
			id_ = sa.GetInt ();
			name_ = sa.GetString ();
			type_ = sa.GetInt ();
			seb_ = sa.GetInt ();
			imgBody_ = sa.GetInt ();
			imgLight_ = sa.GetInt ();
			iconU_ = sa.GetInt ();
			iconV_ = sa.GetInt ();
			speed_ = sa.GetInt ();
			capacity_ = sa.GetInt ();
			customerAffinity_ = sa.GetIntDoubleArray ();
			price_ = sa.GetInt ();
			intervalFrame_ = sa.GetInt ();
			farePoint_ = sa.GetInt ();
			doorOffsets_ = sa.GetIntTripleArray ();
			firstStock_ = sa.GetInt ();
			flag_ = sa.GetInt ();
			share_ = sa.GetBool ();
		}

		public override void NewGame ()
		{
			state_ = STATE_UNFINDED;
			level_ = 1;
			stock_ = firstStock_;
			speedRate_ = 100;
			capacityRate_ = 100;
			if (Check (FLAG_INIT_FIND)) {
				ChangeState (STATE_FINDED);
			}
		}

		public void ChangeState (int state)
		{
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
			}
			state_ = state;
		}

		public void AddStock (int num)
		{
			stock_ = main.AppData.Clamp (stock_ + num, 0, 999999999);
		}

		public void SubStock (int num)
		{
			stock_ = main.AppData.Clamp (stock_ - num, 0, 999999999);
		}

		public int GetStock ()
		{
			return stock_;
		}

		/// <summary>
		/// 値段(万)
		/// </summary>
		public int GetPrice ()
		{
			return price_;
		}

		/// <summary>
		/// 速度(レベル1ごとに+5%、研究員スキル、地上/地下の相性)
		/// </summary>
		public int GetSpeed (int groundAffinity)
		{
			int speed = speed_ * (100 + (level_ - 1) * 5) / 100 * speedRate_ / 100;
			if (groundAffinity != 0) {
				speed = speed * BAD_GROUND_RATE / 100;
			}
			return speed;
		}

		/// <summary>
		/// 定員(skill:研究員スキルを含めるか)
		/// </summary>
		public int GetCapacity (bool skill, int groundAffinity)
		{
			int capacity = capacity_ * (100 + (level_ - 1) * 5) / 100;
			if (skill) {
				capacity = capacity * capacityRate_ / 100;
			}
			if (groundAffinity != 0) {
				capacity = capacity * BAD_GROUND_RATE / 100;
			}
			return capacity;
		}

		/// <summary>
		/// 客層の人気[世代3][性別2](地上/地下の相性が悪いと下がる)
		/// </summary>
		public int[][] GetCustomerAffinity (int groundAffinity)
		{
			int[][] affinity = ext.util.Lib.CreateDoubleArray<int> (3, 2, 0);
			for (int i = 0; i < affinity.Length; i++) {
				for (int j = 0; j < affinity[i].Length; j++) {
					affinity [i] [j] = customerAffinity_ [i] [j];
					if (groundAffinity != 0) {
						affinity [i] [j] = affinity [i] [j] * BAD_GROUND_RATE / 100;
					}
				}
			}
			return affinity;
		}

		public int GetFarePoint ()
		{
			return farePoint_;
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		public override void Serialize (java.io.OutputStream stream)
		{
			StreamUtil.WriteBoolean (stream, new_);
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		public override void Deserialize (java.io.InputStream stream)
		{
			new_ = StreamUtil.ReadBoolean (stream);
		}

		/// <summary>
		/// シェアシリアライズ
		/// </summary>
		public override void SerializeShare (java.io.OutputStream stream)
		{
			StreamUtil.WriteInt (stream, state_);
			StreamUtil.WriteInt (stream, level_);
			StreamUtil.WriteInt (stream, stock_);
		}

		/// <summary>
		/// シェアデシリアライズ
		/// </summary>
		public override void DeserializeShare (java.io.InputStream stream)
		{
			state_ = StreamUtil.ReadInt (stream);
			level_ = StreamUtil.ReadInt (stream);
			stock_ = StreamUtil.ReadInt (stream);
		}
	}
}
