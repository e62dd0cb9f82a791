// 代役 (stand-in): kairo フレームワークの SoundBase (1 つの音)。鳴らす装置は無く、状態だけを持つ。
// 状態: 0 停止, 2 再生中, 3 再生し終えた。ループ (SetLoop(-1)) は Stop まで再生中、そうでない音は Play ですぐ鳴り終える。
namespace kairo.unity
{
	public class SoundBase
	{
		public const int STATE_STOP = 0;
		public const int STATE_PLAYING = 2;
		public const int STATE_END = 3;

		private string name_;
		private int state_;
		private int loop_;
		private int soundType_;
		private bool disposed_;

		public SoundBase(string name)
		{
			name_ = name;
		}

		public int GetState()
		{
			return state_;
		}

		public void Play()
		{
			if (disposed_) {
				return;
			}
			state_ = loop_ != 0 ? STATE_PLAYING : STATE_END;
		}

		public void Stop()
		{
			state_ = STATE_STOP;
		}

		/** 繰り返し回数 (-1 は無限) */
		public void SetLoop(int loop)
		{
			loop_ = loop;
		}

		/** 0 BGM, 1 SE (SoundPlayer の音量の種類) */
		public void SetSoundType(int type)
		{
			soundType_ = type;
		}

		public void Dispose()
		{
			state_ = STATE_STOP;
			disposed_ = true;
		}
	}
}
