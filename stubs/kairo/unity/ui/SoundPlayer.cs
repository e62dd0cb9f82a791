// 代役 (stand-in): kairo フレームワークの SoundPlayer。鳴らす装置は無く、種類 (0 BGM, 1 SE) ごとの音量と消音を保つ。
namespace kairo.unity.ui
{
	public class SoundPlayer
	{
		private static SoundPlayer instance_;

		private int[] volume_ = { 255, 255 };
		private bool[] mute_ = new bool[2];

		public static SoundPlayer GetInstance()
		{
			if (instance_ == null) {
				instance_ = new SoundPlayer();
			}
			return instance_;
		}

		public void SetVolume(int type, int volume)
		{
			volume_[type] = volume;
		}

		public void SetMute(int type, bool mute)
		{
			mute_[type] = mute;
		}
	}
}
