/*
 * GameObject carries shared position, velocity, direction and depth fields, and defines the four
 * direction codes that other classes use as array indices. Gauge animates amounts added to a
 * capped meter. AddValue queues an amount, and each Update eases only the oldest queued amount
 * into value_, dropping it after a fixed display time. Flush then turns a full meter into a
 * fullCount_ step and raises the maximum.
 */
using java.io;

using ext.util;

using kairo;
using kairo.unity;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace game
{
	public class GameObject
	{
		/// <summary>
		/// These are static fields rather than constants, and they index four-entry arrays such as
		/// ExpandableArea.expandableRects_, so they must stay within 0..3.
		/// </summary>
		public static int DIR_UP = 0;
		public static int DIR_RIGHT = 1;
		public static int DIR_DOWN = 2;
		public static int DIR_LEFT = 3;
		public int x_;
		public int y_;
		public float h_;
		public float vx_;
		public float vy_;
		public int dir_;
		public int depth_;

		// SEB関連
		private Seb seb_;
		public int sebFrame_;
		public int sebLine_;
		public int speed_;
		
		public GameObject()
		{
			
		}

		/// <summary>
		/// Float coordinates are truncated toward zero.
		/// </summary>
		public void SetPosition(float x, float y, int dir)
		{
			this.x_ = (int)x;
			this.y_ = (int)y;
			this.dir_ = dir;
		}
	}
	
	/// <summary>
	/// Gaugeクラス
	/// </summary>
	/// <date>2014/10/16</date>
	public class Gauge
	{
		private const int ADD_VALUE_FRAME_LENGTH = 20;
		private const int ADD_VALUE_SHOW_FRAME_LENGTH = 50;
		
		// 足される数の配列内のバッファーインデックス
		private const int BUF_VALUE		= 0;
		private const int BUF_NOW		= 1;
		private const int BUF_FRAME		= 2;
		
		private int value_;					// 現在の値
		private int valueMax_;				// ゲージの最大値
		private int valueMaxAddValue_;		// 拡張する時、増加する値
		
		/// <summary>
		/// Number of Flush calls that found the meter full; SubFullCount lowers it, but not below
		/// 0.
		/// </summary>
		private int fullCount_;				// ゲージが最大値になった回数
		
		// 値が足される配列。基本的にこの配列の中には一つしか入らない。
		// AddValue()で値が足される。valueBufferに複数の値が入るのは、値の足される瞬間に新たにAddValue()が呼ばれるとき。
		private java.util.Vector<int[]> valueBuffer_;
		
		/// <summary>
		/// Gaugeコンストラクタ
		/// </summary>
		/// <date>2014/10/16</date>
		public Gauge(int valueMax, int valueMaxAddValue)
		{
			this.value_ = 0;
			this.valueMax_ = valueMax;
			this.valueMaxAddValue_ = valueMaxAddValue;
			this.fullCount_ = 0;
			this.valueBuffer_ = new java.util.Vector<int[]>();
		}
		
		/// <summary>
		/// ゲージに値を足す
		/// </summary>
		/// <date>2014/10/16</date>
		public void AddValue(int value)
		{
			// Zero is ignored. Any other value is queued as {total, remaining, frame}, with
			// remaining starting at the total.
			if (value == 0) {
				return;
			}
			
			int _value = value;
			int frame = 0;
			// 現在足されている値と、すでに値足しされていくまで時間のかかる値を足す
			this.valueBuffer_.Add(new int[]{ value, _value, frame });
		}
		
		/// <summary>
		/// バッファーに入っている値たちを足す処理を実行する
		/// </summary>
		/// <date>2014/10/16</date>
		public bool Update()
		{
			if (this.valueBuffer_.IsEmpty()) {
				return true;
			}
			int[] buffer = this.valueBuffer_.FirstElement();
			int bufNow = buffer[BUF_NOW];
			// The remaining amount is eased from the total toward 0 over ADD_VALUE_FRAME_LENGTH
			// frames, with the frame offset by 10. The drop since the previous update is what gets
			// added to value_.
			buffer[BUF_NOW] = Graph.Easing(
					buffer[BUF_VALUE], 0, ADD_VALUE_FRAME_LENGTH,
					buffer[BUF_FRAME] - 10, 80);
			
			// 取得した値を現在の値に足す
			this.value_ += bufNow - buffer[BUF_NOW];
			// Anything beyond valueMax_ is discarded here rather than carried over to Flush.
			if (this.value_ >= this.valueMax_) {
				this.value_ = this.valueMax_;
			}
			
			// 一定フレーム待ち、配列のバッチアウトにさせて処理を終了する
			buffer[BUF_FRAME]++;
			// An entry stays queued until its frame counter passes ADD_VALUE_SHOW_FRAME_LENGTH,
			// which takes 51 updates; only then does the next queued amount start.
			if (buffer[BUF_FRAME] > ADD_VALUE_SHOW_FRAME_LENGTH) {
				this.valueBuffer_.RemoveElementAt(0);
			}
			return this.valueBuffer_.IsEmpty();
		}
		
		/// <summary>
		/// バッファーに入っている値の数を取得する
		/// </summary>
		/// <date>2014/11/18</date>
		public int GetValueNumInBuffer()
		{
			return this.valueBuffer_.Size();
		}

		/// <summary>
		/// さっきまで足していた値が足されていない場合はその値、足され終わってたら0
		/// </summary>
		/// <date>2014/11/20</date>
		public int TotalBufferValue() {
			// Sums the remaining, not yet added, part of every queued entry.
			int totalValue = 0;
			foreach (int[] buffer in this.valueBuffer_) {
				totalValue += buffer[1];
			}
			return totalValue;
		}
		
		/// <summary>
		/// ゲージが最大値以上になったら超えた分を最大値の最初に戻してfullCountを増やす
		/// </summary>
		/// <date>2014/10/16</date>
		public void Flush()
		{
			if (this.value_ < this.valueMax_) {
				return;
			}
			
			// Example: valueMax 100 and valueMaxAddValue 20, with value_ clamped at 100, give
			// value_ 0, one more fullCount_ and a new maximum of 120.
			this.value_ -= this.valueMax_;
			this.fullCount_++;
			this.valueMax_ += this.valueMaxAddValue_;
		}

		public int GetCurrentAddValue()
		{
			if (this.valueBuffer_.IsEmpty()) {
				return 0;
			}
			int[] buffer = this.valueBuffer_.FirstElement();
			return buffer[BUF_NOW];
		}
		
		/// <summary>
		/// 現在値のゲージのパーセンテージを取得する
		/// </summary>
		/// <date>2014/10/10</date>
		public int GetRate()
		{
			if (this.IsFull()) {
				return 100;
			}
			
			// Integer percentage: a value of 37 with a max of 120 gives 3700/120 = 30.
			return AppData.Clamp(this.value_ * 100 / this.valueMax_, 0, 100);
		}
		
		public int GetValueMax()
		{
			return this.valueMax_;
		}
		
		public bool IsFull()
		{
			return this.value_ >= this.valueMax_;
		}

		public bool WillFull()
		{
			// True when the current value plus every pending remainder would reach the maximum.
			return (this.value_ + this.TotalBufferValue()) >= this.valueMax_;
		}

		/// <summary>
		/// FullCountを減らす
		/// </summary>
		/// <date>2014/11/03</date>
		public void SubFullCount()
		{
			this.fullCount_ = AppData.ClampMin(this.fullCount_ - 1, 0);
		}

		#region ストリーム関連
		
		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, this.value_);
			StreamUtil.WriteInt(stream, this.valueMax_);
			StreamUtil.WriteInt(stream, this.valueMaxAddValue_);
			StreamUtil.WriteInt(stream, this.fullCount_);
			StreamUtil.WriteInt(stream, this.valueBuffer_.Size());
			foreach (int[] buffer in this.valueBuffer_) {
				StreamUtil.WriteArray(stream, buffer, 4);
			}
		}
		
		public void Deserialize(InputStream stream)
		{
			this.value_ = StreamUtil.ReadInt(stream);
			this.valueMax_ = StreamUtil.ReadInt(stream);
			this.valueMaxAddValue_ = StreamUtil.ReadInt(stream);
			this.fullCount_ = StreamUtil.ReadInt(stream);
			int len = StreamUtil.ReadInt(stream);
			// Replaces the queue, so pending additions resume from their stored frames.
			this.valueBuffer_ = new java.util.Vector<int[]>();
			for (int i=0; i<len; i++) {
				this.valueBuffer_.Add(StreamUtil.ReadArray<int[]>(stream, 4));
			}
		}
		
		#endregion
	}
}
