using java.util;
using main;

namespace game
{
	/// <summary>
	/// マップ上のエフェクト（建設・取り壊しの土煙）。
	/// 位置はマップ座標で持ち、Draw でカメラ位置を足して Z ソートに積む。
	/// </summary>
	public class EffectManager
	{
		/// 土煙のスプライト (resGame_)
		public const int SEB_DUST = 60;
		/// 土煙のアニメーションのフレーム数
		private const int DUST_FRAMES = 4;
		/// 1 コマのフレーム数
		private const int FRAME_WAIT = 3;

		private const int E_SEB = 0;
		private const int E_X = 1;
		private const int E_Y = 2;
		private const int E_DEPTH = 3;
		private const int E_FRAME = 4;

		private static EffectManager instance_;

		private Vector<int[]> effects_ = new Vector<int[]>();

		public static EffectManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new EffectManager();
			}
			return instance_;
		}

		public void Init()
		{
			effects_.RemoveAllElements();
		}

		/// 土煙を出す
		public void AddDust(int x, int y, int depth)
		{
			effects_.Add(new int[] { SEB_DUST, x, y, depth, 0 });
		}

		public void Update()
		{
			for (int i = effects_.Size() - 1; i >= 0; i--)
			{
				int[] e = effects_.ElementAt(i);
				if (++e[E_FRAME] >= DUST_FRAMES * FRAME_WAIT)
				{
					effects_.RemoveElementAt(i);
				}
			}
		}

		public void Draw(int offX, int offY)
		{
			AppData apdat = AppData.GetInstance();
			foreach (int[] e in effects_)
			{
				apdat.InsertZSortObject(0, 9, e[E_DEPTH], e[E_SEB], e[E_FRAME] / FRAME_WAIT, e[E_X] + offX, e[E_Y] + offY);
			}
		}
	}
}
