using java.io;
using kairo.unity.util;

namespace game {
	/// <summary>
	/// ディレイイベント。スクリプトの Delay 命令で止めた続きを、wait_ フレーム後に GameForm が実行する。
	/// </summary>
	public class DelayEvent {
		/// 実行するスクリプト
		public int[][] script_;
		/// 続きの行
		public int line_;
		/// 残りの待ちフレーム
		public int wait_;
		/// スクリプトの引数
		public int[] argi_;

		public DelayEvent() {
		}

		public DelayEvent(int[][] script, int line, int wait, int[] argi) {
			script_ = script;
			line_ = line;
			wait_ = wait;
			argi_ = argi;
		}

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, line_);
			StreamUtil.WriteInt(stream, wait_);
			StreamUtil.WriteInt(stream, script_ == null ? -1 : script_.Length);
			if (script_ != null) {
				foreach (int[] row in script_) {
					StreamUtil.WriteArray(stream, row, 4);
				}
			}
			StreamUtil.WriteBoolean(stream, argi_ != null);
			if (argi_ != null) {
				StreamUtil.WriteArray(stream, argi_, 4);
			}
		}

		public void Deserialize(InputStream stream) {
			line_ = StreamUtil.ReadInt(stream);
			wait_ = StreamUtil.ReadInt(stream);
			int n = StreamUtil.ReadInt(stream);
			script_ = null;
			if (n >= 0) {
				script_ = new int[n][];
				for (int i = 0; i < n; i++) {
					script_[i] = StreamUtil.ReadArray<int[]>(stream, 4);
				}
			}
			argi_ = null;
			if (StreamUtil.ReadBoolean(stream)) {
				argi_ = StreamUtil.ReadArray<int[]>(stream, 4);
			}
		}
	} ///////// DelayEvent
}
