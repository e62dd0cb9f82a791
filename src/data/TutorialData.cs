/*
 * Describes one tutorial step. Load reads its explanation, two jagged int scripts for finding and
 * ending it, and its target through targetType_ and targetSubject_. Only state_ changes during
 * play: NewGame resets it to STATE_UNFINDED, and SerializeShare/DeserializeShare save it as a
 * single int.
 */
using data;
using ext.util;
using java.io;
using kairo.unity.util;

namespace data
{
	public class TutorialData : BaseData
	{
		public const int TARGET_TYPE_NONE = 0;

		public const int TARGET_TYPE_MENU = 1;

		public const int TARGET_TYPE_FEVER = 2;

		public const int TARGET_TYPE_FLOOR_BUTTON = 3;

		public const int STATE_UNFINDED = 0;

		public const int STATE_FINDED = 1;

		public const int STATE_SUSPENDED = 2;

		public const int STATE_COMPLETED = 3;

		public string explain_;

		public int[][] findTermScript_;

		public int[][] endTermScript_;

		public int targetType_;

		public int targetSubject_;

		public int state_;

		public TutorialData()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.explain_ = sa.GetString();
			this.findTermScript_ = sa.GetIntDoubleArray();
			this.endTermScript_ = sa.GetIntDoubleArray();
			this.targetType_ = sa.GetInt();
			this.targetSubject_ = sa.GetInt();
		}

		public override void NewGame()
		{
			this.state_ = 0;
		}

		public override void SerializeShare(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, this.state_);
		}

		public override void DeserializeShare(InputStream stream)
		{
			this.state_ = StreamUtil.ReadInt(stream);
		}
	}
}
