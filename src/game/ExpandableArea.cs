/*
 * Keeps a building's map-chip footprint in an Area, plus a four-entry table of strips beside it
 * into which the footprint may expand, indexed by the GameObject.DIR_* values. The map-taking
 * constructor places the right and left strips in Init, then trims each one with ClampWidth, which
 * tests columns through IsEnableArea. xi/yi are the footprint's right and bottom edges, as
 * RectLeftUpBase shows when it converts them to a top-left Rect.
 */
using System;

using kairo.unity.util;

using java.io;

using ext.util;

using kairo;
using main;
using data;

namespace game
{
	/// <summary>
	/// 平台を置ける範囲の管理クラス。
	/// 注：本クラスのxi,yi,width,heightが平台を置ける範囲ではなく建物のMapChip範囲を管理する。
	/// </summary>
	/// <date>2016/06/09</date>
	public abstract class ExpandableArea
	{
		/// <summary>
		/// Number of columns a strip spans before ClampWidth trims it.
		/// </summary>
		public const int EXPAND_WIDTH = 4;

		public const int TYPE_PLATFORM = 0;
		public const int TYPE_FLOOR_AREA = 1;
		
		private static AppData apdat_ = AppData.GetInstance();
		protected Area area_;
		protected Rect rect_;
		/// <summary>
		/// Indexed by direction. Deserialize writes into these existing Rect objects, so all four
		/// entries must be created first, as both constructors do.
		/// </summary>
		public Rect[] expandableRects_;

		/// <summary>
		/// このエリアが建物か床か、のタイプ
		/// </summary>
		public abstract int GetAreaType();

		/// <summary>
		/// このエリアに付属しているディフォルト方向。
		/// </summary>
		public abstract int GetDir();

		public ExpandableArea()
		{
			this.area_ = new Area();
			this.rect_ = new Rect();
			this.expandableRects_ = new Rect[4];
			for (int i=0; i<this.expandableRects_.Length; i++) {
				this.expandableRects_[i] = new  Rect();
			}
		}

		/// <summary>
		/// Only this constructor computes the strips; the parameterless one leaves them as
		/// constructed, for Deserialize to fill.
		/// </summary>
		public ExpandableArea(Map map, int id, int floor,
				int xi, int yi, int width, int height)
		{
			this.area_ = new Area(id, floor, xi, yi, width, height);
			this.rect_ = new Rect();
			this.expandableRects_ = new Rect[4];
			for (int i=0; i<this.expandableRects_.Length; i++) {
				this.expandableRects_[i] = new  Rect();
			}
			this.Init(map);
		}
		
		/// <summary>
		/// These properties read and write straight through to area_, so changing them does not
		/// recompute expandableRects_.
		/// </summary>
		public int areaId_ {
			get { return this.area_.id_; }
			set { this.area_.id_ = value; }
		}
		
		public int floor_ {
			get { return this.area_.floor_; }
			set { this.area_.floor_ = value; }
		}
		
		public int xi_ {
			get { return this.area_.xi; }
			set { this.area_.xi = value; }
		}
		
		public int yi_ {
			get { return this.area_.yi; }
			set { this.area_.yi = value; }
		}
		
		public int width_ {
			get { return this.area_.width; }
			set { this.area_.width = value; }
		}
		
		public int height_ {
			get { return this.area_.height; }
			set { this.area_.height = value; }
		}

		/// <summary>
		/// Example: xi=10, yi=5, width=3, height=2 covers columns 8..10 and rows 4..5. The right
		/// strip becomes x=11, y=4, 4x2 (columns 11..14), and the left strip starts at x=10-3+1-4=4
		/// (columns 4..7), so both touch the footprint. The up and down entries keep their
		/// constructed values, yet ClampWidth still runs over all four.
		/// </summary>
		private void Init(Map map)
		{
			// dir 1
			this.expandableRects_[GameObject.DIR_RIGHT].x = this.xi_ + 1;
			this.expandableRects_[GameObject.DIR_RIGHT].y = this.yi_ - this.height_ + 1;
			this.expandableRects_[GameObject.DIR_RIGHT].width = EXPAND_WIDTH;
			this.expandableRects_[GameObject.DIR_RIGHT].height = this.height_;

			// dir 3
			this.expandableRects_[GameObject.DIR_LEFT].x = this.xi_ - this.width_ + 1 - EXPAND_WIDTH;
			this.expandableRects_[GameObject.DIR_LEFT].y = this.yi_ - this.height_ + 1;
			this.expandableRects_[GameObject.DIR_LEFT].width = EXPAND_WIDTH;
			this.expandableRects_[GameObject.DIR_LEFT].height = this.height_;

			for (int i=0; i<4; i++) {
				this.ClampWidth(map, i);
			}
		}

		
		/// <summary>
		/// 1,2列以上目に、拡張不可能な箇所がある場合はwidthを矯正する
		/// </summary>
		/// <date>2016/06/11</date>
		public void ClampWidth(Map map, int dir)
		{
			Rect rect = this.expandableRects_[dir];
			int width = rect.width;
			
			// The first column tested is the one beside the footprint; for left, the start moves
			// to the strip's rightmost column, and later columns step by Map.DIRECT[dir][0]. At
			// the first failing column the width is cut to the count that passed, and for left x
			// moves right by the removed amount. Example: left x=4, width 4, failing at i=1 leaves
			// width 1 and x=7.
			for (int i=0; i<width; i++) {
				int xi = rect.x + i * Map.DIRECT[dir][0];
				if (dir == GameObject.DIR_LEFT) {
					xi += width - 1;
				}
				if (!this.IsEnableArea(map, rect, xi)) {
					rect.width = i;
					if (dir == GameObject.DIR_LEFT) {
						rect.x += width - i;
					}
					break;
				}
			}
		}

		/// <summary>
		/// 外観拡張注意告知した上で、有効かどうか
		/// </summary>
		/// <date>2016/06/11</date>
		public bool IsEnableArea(Map map, Rect rect, int xi)
		{	
			// A column passes only if every row from rect.y down the footprint's height has a lot
			// on this area's floor and, on the ground floor, a chip whose id is hideChip_ or one
			// of the ids accepted below.
			int groundFloorIndex = map.GetGroundFloorIndex();
			for (int i=0; i<this.height_; i++) {
				int yi = rect.y+i;
				// 拡張予定の領域内にロットがないなら規模拡大不可能
				if (!map.CheckLot(this.floor_, xi, yi)) {
					return false;
				}
				
				MapChip mchip = map.GetMapChipAt(groundFloorIndex, xi, yi);
				ChipModel model = mchip.GetModel(false);
				int chipId = model.id_;
				// 非表示床は拡張OK
				if (chipId == apdat_.hideChip_) {
					continue;
				}
				// 床なら拡張OK
				if (chipId == 3) {
					continue;
				}
				
				// 森、水広場、公前なら拡張OK
				if ((chipId == 9) || (chipId == 307)) {
					continue;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rectを取得する
		/// </summary>
		/// <date>2016/06/11</date>
		public Rect GetExpandableRect(int xi, int yi)
		{
			// Returns the first strip in direction order that contains the cell, or null.
			foreach (Rect rect in this.expandableRects_) {
				if (rect.Contains(xi, yi)) {
					return rect;
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as GetExpandableRect, but it yields the array index, which is the direction,
		/// or -1.
		/// </summary>
		public int LookUpDirInExpandableRect(int xi, int yi)
		{
			for (int dir=0; dir<4; dir++) {
				if (this.expandableRects_[dir].Contains(xi, yi)) {
					return dir;
				}
			}
			return -1;
		}

		public bool Contains(int xi, int yi)
		{
			return this.area_.rect_.Contains(xi, yi);
		}

		#region Rectプロパティ
		
		/// <summary>
		/// 左上基準Rectを取得する
		/// </summary>
		/// <date>2016/06/09</date>
		public Rect RectLeftUpBase {
			get {
				// Recomputes into the shared rect_ on every read, so an earlier result held by a
				// caller is overwritten. Example: xi=10, width=3 gives x=8.
				this.rect_.x = this.area_.xi - this.area_.width + 1;
				this.rect_.y = this.area_.yi - this.area_.height + 1;
				this.rect_.width = this.area_.width;
				this.rect_.height = this.area_.height;
				return this.rect_;
			}
		}
		
		#endregion
		#region ストリーム関連

		/// <summary>
		/// ストリームへ書き込み
		/// </summary>
		/// <date>2016/06/09</date>
		public virtual void Serialize(OutputStream stream)
		{
			// Order: the Area's own data, the strip count, then x, y, width and height for each
			// strip; Deserialize reads the same order.
			this.area_.Serialize(stream);
			
			StreamUtil.WriteInt(stream, this.expandableRects_.Length);
			foreach (Rect rect in this.expandableRects_) {
				StreamUtil.WriteInt(stream, rect.x);
				StreamUtil.WriteInt(stream, rect.y);
				StreamUtil.WriteInt(stream, rect.width);
				StreamUtil.WriteInt(stream, rect.height);
			}
		}
		
		/// <summary>
		/// ストリームから読込
		/// </summary>
		/// <date>2016/06/09</date>
		public virtual void Deserialize(InputStream stream)
		{
			this.area_.Deserialize(stream);
			
			// The stored count bounds the loop over the existing array, so it must not exceed
			// four.
			int len = StreamUtil.ReadInt(stream);
			for (int i=0; i<len; i++) {
				Rect rect = this.expandableRects_[i];
				rect.x = StreamUtil.ReadInt(stream);
				rect.y = StreamUtil.ReadInt(stream);
				rect.width = StreamUtil.ReadInt(stream);
				rect.height =  StreamUtil.ReadInt(stream);
			}
		}
		
		#endregion
	}
}
