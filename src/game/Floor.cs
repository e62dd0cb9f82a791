/*
 * Holds one floor's grid of MapChips, indexed [y][x], with its lot bounds, an opened-area count
 * and the size it was read with. Resize and Replace grow the grid and move chips inside it, and
 * AddLotPos shifts the lot. GetMapChip bounds-checks a lookup, while GetConnectChip scans for
 * connector chips. Serialize/Deserialize store every chip, whereas Load reads a bit mask and
 * creates only the chips it marks.
 */
using System;

using java.io;

using ext.util;

using kairo.unity.util;

using kairo;
using main;

namespace game
{
	/// <summary>
	/// 床クラス
	/// </summary>
	/// <date>2016/06/10</date>
	public class Floor
	{
		public MapChip[][] mapchips_;
		public int openedAreasNum_;
		public Map map_;
		
		public int floorNo_;
		/// <summary>
		/// Lot bounds are inclusive cell indices: a fresh W x H grid gives 0..W-1 and 0..H-1.
		/// </summary>
		public int lotLeft_;
		public int lotTop_;
		public int lotRight_;
		public int lotBottom_;
		/// <summary>
		/// Set only by Deserialize and Load, to the grid size read.
		/// </summary>
		public int originalWidth_;
		public int originalHeight_;
		
		/// <summary>
		/// Builds a zero-size grid. Resize, Replace, Serialize, GetConnectChip and UpdateLot() all
		/// read mapchips_[0], so such a floor must be filled by Deserialize or Load first.
		/// </summary>
		public Floor(Map map, int floorNo)
		{
			this.Init(map, floorNo, 0, 0);
		}
		
		public Floor(Map map, int floorNo, int width, int height)
		{
			this.Init(map, floorNo, width, height);
		}
		
		private void Init(Map map, int floorNo, int width, int height)
		{
			this.map_ = map;
			this.floorNo_ = floorNo;
			
			// Every new chip gets SetModelId(0, 0), and the lot then covers the whole grid.
			this.mapchips_ = new MapChip[height][];
			for (int y=0; y<this.mapchips_.Length; y++) {
				this.mapchips_[y] = new MapChip[width];
				for (int x=0; x<this.mapchips_[y].Length; x++) {
					this.mapchips_[y][x] = new MapChip(map, this.floorNo_, x, y);
					this.mapchips_[y][x].SetModelId(0, 0);
				}
			}
			
			this.UpdateLot(0, 0, width, height);
		}

		private void UpdateLot()
		{
			this.UpdateLot(0, 0, this.mapchips_[0].Length, this.mapchips_.Length);
		}

		/// <summary>
		/// ロットを反転平台する時に使用いる
		/// </summary>
		public void AddLotPos( int left, int top )
		{
			// Shifts all four bounds by the same amount, so the lot keeps its size. Example: left
			// 0, right 9 shifted by 2 becomes 2..11.
			this.lotLeft_ += left;
			this.lotTop_ += top;
			this.lotRight_ += left;
			this.lotBottom_ += top;
		}

		/// <summary>
		/// The second parameter is stored as the top bound; width and height become inclusive right
		/// and bottom indices.
		/// </summary>
		private void UpdateLot(int left, int right, int width, int height)
		{
			this.lotLeft_ = left;
			this.lotTop_ = right;
			this.lotRight_ = width - 1;
			this.lotBottom_ = height - 1;
		}

		/// <summary>
		/// 階段情報を取得する
		/// </summary>
		/// <date>2016/07/26</date>
		public MapChip GetConnectChip(int anchor)
		{
			MapChip[][] chips = this.mapchips_;
			int width = chips[0].Length;
			int height = chips.Length;
			
			Log.Info("mh = " + height);
			Log.Info("mh - 1 = " + (height - 1));

			// Scans rows top to bottom and each row left to right. Anchor 2 returns the first
			// connector in the last row, and anchor 0 the first connector in row 0. Any other
			// anchor, or no connector in that row, yields null.
			for (int h=0; h<height; h++) {
				for (int w=0; w<width; w++) {
					MapChip mapchip = chips[h][w];
					if (mapchip.IsConnector()) {
						Log.Info("connect------------------------- y = " + h);
						if (anchor == 2) {
							Log.Info("anchor == Map.ANCHOR_UP");
							if (h == height - 1) {
								Log.Info("chip = " + mapchip);
								return mapchip;
							}
						} else {
							if (anchor == 0) {
								if (h == 0) {
									return mapchip;
								}
							}
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// floorのMapChipの大きさを変更する
		/// 元のMapChipは切り取らない
		/// </summary>
		/// <date>2016/06/10</date>
		public void Resize(int width, int height, bool shouldUpdateLot = true)
		{
			int currentWidth = this.mapchips_[0].Length;
			int currentHeight = this.mapchips_.Length;

			// Chips whose indices fit both the old and the new size keep their objects and
			// positions. New cells get fresh chips with model id 0, and cells outside the new size
			// are not copied.
			MapChip[][] chips = new MapChip[height][];
			for (int y=0; y<height; y++) {
				chips[y] = new MapChip[width];
				for (int x=0; x<width; x++) {
					if ((x < currentWidth) && (y < currentHeight)) {
						chips[y][x] = this.mapchips_[y][x];
					} else {
						chips[y][x] = new MapChip(this.map_, this.floorNo_, x, y);
						chips[y][x].SetModelId(0);
					}
				}
			}
			this.mapchips_ = chips;
			
			// Pass false to keep lot bounds moved by AddLotPos instead of resetting them to the
			// full grid.
			if (shouldUpdateLot)  {
				this.UpdateLot();
			}
		}
		
		/// <summary>
		/// mapchipsを一段下げる
		/// </summary>
		/// <date>2016/06/13</date>
		public void Replace(int srcOffX, int srcOffY, int dstOffX, int dstOffY)
		{
			int currentWidth = this.mapchips_[0].Length;
			int currentHeight = this.mapchips_.Length;
			
			// Walks backwards from the bottom-right corner. With non-negative offsets, each
			// destination has therefore already been vacated before a chip moves into it, and each
			// vacated source gets a fresh chip with model id 0. Example: dst (0,1) moves every row
			// from srcOffY down by one, and the last row's chips are replaced by the row above.
			for (int y=currentHeight - 1; y>=srcOffY; y--) {
				for (int x=currentWidth - 1; x>=srcOffX; x--) {
					// A chip whose destination falls outside the grid stays where it is.
					if ((x + dstOffX < currentWidth) && (y + dstOffY < currentHeight)) {
						this.mapchips_[y + dstOffY][x + dstOffX] = this.mapchips_[y][x];
						this.mapchips_[y + dstOffY][x + dstOffX].Replace(x + dstOffX, y + dstOffY);
						this.mapchips_[y][x] = new MapChip(this.map_, this.floorNo_, x, y);
						this.mapchips_[y][x].SetModelId(0);
					}
				}
			}
		}
		
		/// <summary>
		/// MapChip配列からアクセスしたインデックスが受け取る
		/// </summary>
		/// <date>2016/06/16</date>
		public MapChip GetMapChip(int ax, int ay)
		{
			// Returns null for any index outside the grid instead of throwing.
			if ((0 <= ay) && (ay < this.mapchips_.Length)) {
				if ((0 <= ax) && (ax < this.mapchips_[ay].Length)) {
					return this.mapchips_[ay][ax];
				}
			}
			return null;
		}
		
		#region ストリーム関連
		
		/// <summary>
		/// ストリームへ出力
		/// </summary>
		/// <date>2016/07/05</date>
		public void Serialize(OutputStream stream)
		{
			// Width comes from row 0, so every row is expected to share that length; Deserialize
			// reads back in this order.
			StreamUtil.WriteInt(stream, this.mapchips_[0].Length);
			StreamUtil.WriteInt(stream, this.mapchips_.Length);
			for (int y=0; y<this.mapchips_.Length; y++) {
				for (int x=0; x<this.mapchips_[y].Length; x++) {
					this.mapchips_[y][x].Serialize(stream);
				}
			}
			
			StreamUtil.WriteInt(stream, this.openedAreasNum_);
			
			StreamUtil.WriteInt(stream, this.lotLeft_);
			StreamUtil.WriteInt(stream, this.lotTop_);
			StreamUtil.WriteInt(stream, this.lotRight_);
			StreamUtil.WriteInt(stream, this.lotBottom_);
		}
		
		/// <summary>
		/// ストリームから入力
		/// </summary>
		/// <date>2016/07/05</date>
		public void Deserialize(InputStream input)
		{
			int width = StreamUtil.ReadInt(input);
			int height = StreamUtil.ReadInt(input);
			
			this.mapchips_ = new MapChip[height][];
			for (int y=0; y<this.mapchips_.Length; y++) {
				this.mapchips_[y] = new MapChip[width];
			}
			
			int index = 0;
			for (int y=0; y<this.mapchips_.Length; y++) {
				for (int x=0; x<this.mapchips_[y].Length; x++) {
					this.mapchips_[y][x] = new MapChip(this.map_, this.floorNo_, x, y);
					this.mapchips_[y][x].Deserialize(input);
					index++;
				}
			}
			
			this.openedAreasNum_ = StreamUtil.ReadInt(input);
			
			this.lotLeft_ = StreamUtil.ReadInt(input);
			this.lotTop_ = StreamUtil.ReadInt(input);
			this.lotRight_ = StreamUtil.ReadInt(input);
			this.lotBottom_ = StreamUtil.ReadInt(input);
			
			// Deserialize keeps the lot bounds as stored and records the stored grid size here.
			this.originalWidth_ = width;
			this.originalHeight_ = height;
		}

		/// <summary>
		/// 文字列配列からのロード
		/// </summary>
		/// <date>2016/06/21</date>
		public void Load(StringArrayStream sa)
		{
			// Sizes pass through sbyte, so they must stay within 0..127.
			sbyte width = (sbyte)sa.GetInt();
			sbyte height = (sbyte)sa.GetInt();
			
			this.mapchips_ = new MapChip[height][];
			for (int y=0; y<this.mapchips_.Length; y++) {
				this.mapchips_[y] = new MapChip[width];
			}
			
			// One bit per cell follows, in row-major order; bit index%8 of byte index/8 marks a
			// cell whose chip data is present. Example: cell 10 is bit 2 of byte 1.
			int isExistLength = sa.GetInt();
			byte[] isExistBytes = new byte[isExistLength];
			for (int i=0; i<isExistBytes.Length; i++) {
				isExistBytes[i] = (byte)sa.GetInt();
			}
			
			int index = 0;
			for (int y=0; y<this.mapchips_.Length; y++) {
				for (int x=0; x<this.mapchips_[y].Length; x++) {
					// Cells whose bit is clear stay null, so users of a loaded grid must allow for
					// absent chips.
					if ((isExistBytes[index / 8] & (1 << (index % 8))) != 0) {
						this.mapchips_[y][x] = new MapChip(this.map_, this.floorNo_, x, y);
						this.mapchips_[y][x].Load(sa);
					}
					index++;
				}
			}
			
			// Unlike Deserialize, Load resets the lot to cover the whole grid.
			this.lotLeft_ = 0;
			this.lotTop_ = 0;
			this.lotRight_ = width - 1;
			this.lotBottom_ = height - 1;
			this.originalWidth_ = width;
			this.originalHeight_ = height;
		}
		
		#endregion
	}
}
