/*
 * Reads one event record from a string-array stream and tracks how many times it has run in
 * execNum_, which NewGame resets to zero. The share_ flag read by Load picks which persistence
 * path carries that counter: Serialize and Deserialize handle it only when share_ is false,
 * SerializeShare and DeserializeShare only when it is true, so each event's count travels in
 * exactly one stream.
 */
using kairo.unity.util;
using main;

namespace data
{
		/// <summary>
		/// イベントデータ
		/// </summary>
		public class EventData : BaseData
		{
				/// <summary>
				/// iOSに対応してないイベントフラグ
				/// </summary>
				public const int FLAG_IOS_UNSUPPORTED = 0x1;
				/// <summary>
				/// お金を得る
				/// </summary>
				public const int EVENT_TYPE_GET_MONEY = 0;
				/// <summary>
				/// コインを得る
				/// </summary>
				public const int EVENT_TYPE_GET_COIN = 1;
				/// <summary>
				/// ポイントを得る
				/// </summary>
				public const int EVENT_TYPE_GET_POINT = 2;
				/// <summary>
				/// 列車を得る
				/// </summary>
				public const int EVENT_TYPE_GET_TRAIN = 3;
				/// <summary>
				/// チップを得る
				/// </summary>
				public const int EVENT_TYPE_GET_CHIP = 4;
				/// <summary>
				/// アイテムを得る
				/// </summary>
				public const int EVENT_TYPE_GET_ITEM = 5;
				/// <summary>
				/// 回数回だけ実行
				/// </summary>
				public byte onceLimit_;
				// term条件式。390であれば、300か400以上
				public int[][] termScript_;
				/// <summary>
				/// 実行スクリプト
				/// </summary>
				public int[][] execScript_;
				/// <summary>
				/// 実行回数
				/// 条件達成はしているが、実行物に足りない数がある場合は、実行回数行わずにwaitをかける
				/// </summary>
				public int execNum_;

				/// <summary>
				/// イベントメッセージ
				/// </summary>
				public static readonly int[] GET_EVENT_MESSAGES = {
						EventMessage.EVENT_MSG_GET_MONEY,
						EventMessage.EVENT_MSG_GET_COIN,
						EventMessage.EVENT_MSG_GET_POINT,
						EventMessage.EVENT_MSG_GET,
						EventMessage.EVENT_MSG_GET,
						EventMessage.EVENT_MSG_GET
				};

				public override void Load (ext.util.StringArrayStream sa)
				{
						// Fields are read in fixed column order; reordering these calls shifts
						// every later value.
						id_ = sa.GetInt ();
						onceLimit_ = (byte)sa.GetByte ();
						termScript_ = sa.GetIntDoubleArray ();
						execScript_ = sa.GetIntDoubleArray ();
						flag_ = sa.GetInt ();
						// share_ must be loaded before any save or restore call, since all four
						// stream methods branch on it.
						share_ = sa.GetBool ();
				}

				public override void NewGame ()
				{
						execNum_ = 0;
				}

				public override void Serialize (java.io.OutputStream stream)
				{
						if (!share_) {
								// Writes nothing for shared events, so the matching read must test
								// the same share_ value to keep the stream aligned.
								StreamUtil.WriteInt (stream, execNum_);
						}
				}

				public override void Deserialize (java.io.InputStream stream)
				{
						if (!share_) {
								execNum_ = StreamUtil.ReadInt (stream);
						}
				}

				public override void SerializeShare (java.io.OutputStream stream)
				{
						if (share_) {
								StreamUtil.WriteInt (stream, execNum_);
						}
				}

				public override void DeserializeShare (java.io.InputStream stream)
				{
						if (share_) {
								execNum_ = StreamUtil.ReadInt (stream);
						}
				}
		}
}
