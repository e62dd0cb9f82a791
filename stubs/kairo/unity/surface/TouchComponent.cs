// 代役 (stand-in): kairo フレームワークの TouchComponent。そのフレームにフォームが登録したタッチ領域 (サーフェイスの論理座標)。
namespace kairo.unity.surface
{
	public class TouchComponent
	{
		public int id;
		public int value;
		public int x;
		public int y;
		public int width;
		public int height;
		public TouchOption option;
		/** 描画位置 (エフェクト用)。未設定は int.MaxValue */
		public int paintX = int.MaxValue;
		public int paintY = int.MaxValue;
		public int paintFrame;
		internal int priority_;

		public TouchComponent(int id, int x, int y, int width, int height, int value, TouchOption option, int priority)
		{
			this.id = id;
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			this.value = value;
			this.option = option;
			priority_ = priority;
		}

		/** オプションのフラグを調べる */
		public bool Check(int flag)
		{
			return option != null && (option.flag & flag) != 0;
		}

		public static long GetKey(int id, int value)
		{
			return ((long)id << 32) | (uint)value;
		}

		public static int GetId(long key)
		{
			return (int)(key >> 32);
		}

		public long GetKey()
		{
			return GetKey(id, value);
		}

		public int GetPriority()
		{
			return priority_;
		}

		public void SetPaint(int x, int y)
		{
			paintX = x;
			paintY = y;
		}

		public void SetPaint(int x, int y, int frame)
		{
			paintX = x;
			paintY = y;
			paintFrame = frame;
		}

		internal bool Contains(int px, int py)
		{
			return x <= px && px < x + width && y <= py && py < y + height;
		}
	}
}
