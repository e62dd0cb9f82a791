using kairo.unity.util;

namespace data
{
	/// <summary>
	/// イベントメッセージ
	/// </summary>
	public class EventMessage : BaseData
	{
		/// <summary>
		/// 常連出現
		/// </summary>
		public const int EVENT_MSG_CUSTOMER_EVENT = 1;
		/// <summary>
		/// 新規客来訪
		/// </summary>
		public const int EVENT_MSG_NEW_CUSTOMER = 2;
		/// <summary>
		/// 開店
		/// </summary>
		public const int EVENT_MSG_OPENING = 5;
		/// <summary>
		/// チップモデルレベルアップ
		/// </summary>
		public const int EVENT_MSG_BUILDING_LEVEL_UP = 6;
		/// <summary>
		/// 売上ランキング完売
		/// </summary>
		public const int EVENT_MSG_RANKING_COMPLETE = 7;
		/// <summary>
		/// 新しい店
		/// </summary>
		public const int EVENT_MSG_NEW_BUILDING = 8;
		/// <summary>
		/// 新しい列車
		/// </summary>
		public const int EVENT_MSG_NEW_TRAIN = 9;
		/// <summary>
		/// お金ゲット
		/// </summary>
		public const int EVENT_MSG_GET_MONEY = 10;
		/// <summary>
		/// コインゲット
		/// </summary>
		public const int EVENT_MSG_GET_COIN = 11;
		/// <summary>
		/// ポイントゲット
		/// </summary>
		public const int EVENT_MSG_GET_POINT = 12;
		/// <summary>
		/// ゲット
		/// </summary>
		public const int EVENT_MSG_GET = 13;
		/// <summary>
		/// 採用
		/// </summary>
		public const int EVENT_MSG_RECRUIT = 14;
		/// <summary>
		/// 使用できる部品ふえました
		/// </summary>
		public const int EVENT_MSG_USE_ITEM = 15;
		/// <summary>
		/// 引っ越し
		/// </summary>
		public const int EVENT_MSG_MOVE = 16;
		/// <summary>
		/// キャラレベルの上限
		/// </summary>
		public const int EVENT_MSG_CHARA_LEVEL_LIMIT_UP = 18;
		/// <summary>
		/// 局舎増築
		/// </summary>
		public const int EVENT_MSG_ADD_BUILDING = 19;
		/// <summary>
		/// 車両
		/// </summary>
		public const int EVENT_MSG_ADD_TRAIN = 20;
		/// <summary>
		/// 路線発見
		/// </summary>
		public const int EVENT_MSG_FIND_ROUTE = 21;

		/// <summary>
		/// 種類
		/// </summary>
		public int type_;
		/// <summary>
		/// タイトル
		/// </summary>
		public string title_;
		/// <summary>
		/// テキスト
		/// </summary>
		public string text_;
		/// <summary>
		/// 全画面表示
		/// </summary>
		public byte isFullScreen_;

		public EventMessage ()
		{
		}

		public override void Load (ext.util.StringArrayStream sa)
		{
			// Columns are read in row order: id, type, title, text, full-screen byte. Moving a
			// read shifts every later field.
			id_ = sa.GetInt ();
			type_ = sa.GetInt ();
			title_ = sa.GetString ();
			text_ = sa.GetString ();
			isFullScreen_ = (byte)sa.GetByte ();
		}
	}
}
