/*
 * Manages speech bubbles from a fixed pool of 256 Fukidashi objects, with the active ones packed
 * at the front of fukidashis_ and counted by numActive_. The create methods take the slot at
 * numActive_. Update advances every frame counter, positions bubbles without a parent and then
 * those with one, and finally retires expired bubbles by swapping them past the active count. Draw
 * filters active bubbles into visibleFukidashis_ and queues z-sorted draw calls: one sheet image
 * for bubbles with an imageId_, SEB layers for the rest.
 */
using java.io;

using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;

using ext.util;

using kairo;
using main;
using form;

namespace game
{
	/// <summary>
	/// 吹き出しクラス
	/// </summary>
	/// <date>2014/10/16</date>
	public class Fukidashi
	{
		// 値はgraph/fukidashi.pngに対応
		public const int ID_MAYOTTA = 0;	// 迷った
		public const int ID_OSOKATTAKA = 1;	// おそかったか
		public const int ID_MADAKANA = 2;	// まだかな
		public const int ID_NARABOU = 3;	// 並ぼう
		public const int ID_MOUSUKOSHIKANA = 4; // もう少しかな
		public const int ID_SUWARERUKANA = 5;	// 座れるかな
		public const int ID_SHINAGIREKA = 6;	// しなぎれか
		public const int ID_SEISOUCHUUKA = 7;	// 清掃中か
		public const int ID_KONDERUNAA = 8;	// こんでるなあ
		public const int ID_MANNINNKA = 9;	// マン員か
		public const int ID_DAIMANZOKU = 10;		// 大満足
		public const int ID_LEVEL_UP = 11;	// レベルUP
		
		// ここから増設
		public const int ID_KYOROKYORO = 12; // きょろきょろ
		public const int ID_DOCOIKOU = 83; // どこいこう？
		public const int ID_WAKUWAKU = 143;
		// [ここまで]
		
		public int id_;
		public int x_;
		public int y_;
		public int offX_;
		public int offY_;
		public int imageId_;
		/// <summary>
		/// frame_ starts at minus the delay; Draw skips negative values, and Update retires the
		/// bubble once frame_ reaches frameMax_.
		/// </summary>
		public int frame_;
		public int frameMax_;
		
		// SEBを表示するための変数群
		public int sebFrame_;		// -1ならframe_をそのまま使う
		public int floor_;
		public int depth_;
		public int seb_;
		
		public int res_;
		
		public int layersNum_;
		
		public string str_;
		public object args_;
		/// <summary>
		/// A child takes its position from this parent's SEB sprite and, at creation, the parent's
		/// frameMax_.
		/// </summary>
		public Fukidashi parent_;
		
		public Fukidashi()
		{
			
		}
	}
	
	public class FukidashiSystem
	{
		private const int MAX_FUKIDASHIS = 256;
		private const int FUKIDASHI_BACK_WIDTH = 72;
		private const int FUKIDASHI_BACK_HEIGHT = 21;
		private const int FRAME_MAX = 20;		//アニメーション終了最大フレーム数
		
		private static FukidashiSystem instance_;
		private static AppData apdat_ = AppData.GetInstance();
		/// <summary>
		/// Active bubbles occupy indices 0..numActive_-1; the rest are free objects that are reused
		/// without clearing.
		/// </summary>
		private int numActive_;
		private Fukidashi[] fukidashis_;
		
		/// <summary>
		/// Refilled on each Draw. It has the pool's length, so it can hold every active bubble.
		/// </summary>
		private Fukidashi[] visibleFukidashis_;

		private FukidashiSystem()
		{
			this.Init();
		}
		
		public static FukidashiSystem GetInstance()
		{
			if (instance_ == null) {
				instance_ = new FukidashiSystem();
			}
			return instance_;
		}
		
		/// <summary>
		/// システムを初期化する
		/// </summary>
		/// <date>2015/03/18</date>
		public void Init()
		{
			this.numActive_ = 0;
			this.fukidashis_ = new Fukidashi[MAX_FUKIDASHIS];
			for (int i=0; i<MAX_FUKIDASHIS; i++) {
				this.fukidashis_[i] = new Fukidashi();
				this.fukidashis_[i].frame_ = -1;
			}
			
			this.visibleFukidashis_ = new Fukidashi[MAX_FUKIDASHIS];
		}
		
		/// <summary>
		/// 吹き出しを作成する
		/// </summary>
		/// <date>2014/10/17</date>
		public int CreateFukidashi(int imageId, object args, int frameMax = FRAME_MAX, int delay = 0)
		{
			// Returns -1 when the pool is full. The index is the slot at creation time; retiring
			// other bubbles swaps slots, so the same object may later sit at another index.
			if (this.numActive_ >= MAX_FUKIDASHIS) {
				Log.Info("FukidashiSystem.createFukidashi: over max");
				return -1;
			}
			
			int index = this.numActive_;
			this.ActivateFukidashi(index);
			
			Fukidashi fukidashi = this.fukidashis_[index];
			fukidashi.id_ = index;
			fukidashi.imageId_ = imageId;
			// Example: delay 5 with frameMax 20 shows the bubble after 5 updates and retires it
			// after 25.
			fukidashi.frame_ = -delay;
			fukidashi.frameMax_ = frameMax;
			fukidashi.args_ = args;
			fukidashi.parent_ = null;
			
			return index;
		}

		/// <summary>
		/// SEBを使って表示する吹き出しの作成
		/// </summary>
		/// <date>2015/03/18</date>
		public Fukidashi CreateFukidashi(int res, int seb, object args,
			int sebFrame = -1,
			int offX = 0, int offY = 0,
			Fukidashi parent = null,
			int delay = 0, int frameMax = 0)
		{
			if (this.numActive_ >= MAX_FUKIDASHIS) {
				Log.Info("FukidashiSystem.createFukidashi: over max");
				return null;
			}
			
			// A res code not mapped by GetResourceManager returns null before any slot is taken.
			ResourceManager resMgr = this.GetResourceManager(res);
			if (resMgr == null) {
				return null;
			}
			
			int index = this.numActive_;
			this.ActivateFukidashi(index);
			
			Fukidashi fukidashi = this.fukidashis_[index];
			fukidashi.id_ = index;
			fukidashi.imageId_ = -1;
			fukidashi.res_ = res;
			fukidashi.seb_ = seb;
			fukidashi.frame_ = -delay;
			// frameMax 0 means the SEB's own length; a parent then overrides either value so the
			// child shares its parent's limit.
			fukidashi.frameMax_ = (frameMax == 0) ? resMgr.seb[seb].GetMaxFrame() : frameMax;
			fukidashi.layersNum_ = resMgr.seb[seb].GetLayersNum();
			fukidashi.args_ = args;
			fukidashi.parent_ = parent;
			fukidashi.sebFrame_ = sebFrame;
			fukidashi.offX_ = offX;
			fukidashi.offY_ = offY;
			
			if (parent != null) {
				fukidashi.frameMax_ = parent.frameMax_;
			}
			
			return fukidashi;
		}

		/// <summary>
		/// SEBを使って表示する数字吹き出しの作成
		/// </summary>
		/// <date>2015/03/18</date>
		public void CreateNumFukidashi(int res, int seb, object args,
				string value,
				int anchor,
				int offX = 0, int offY = 0,
				Fukidashi parent = null,
				int delay = 0, int frameMax = 0)
		{
			ResourceManager resMgr = this.GetResourceManager(res);
			
			Seb resSeb = resMgr.seb[seb];
			int width = Lib.MeasureNumImageWidth(value, seb);
			
			// Bit 2 of anchor centres the text on offX and bit 4 right-aligns it, using the
			// measured width.
			int offset = offX;
			if (BitUtil.Check(anchor, 2)) {
				offset -= width / 2;
			} else if (BitUtil.Check(anchor, 4)) {
				offset -= width;
			}
			
			// First pass: one bubble per non-comma character. Its sebFrame is that character's
			// sprite index (the digit value for digits), and x advances by element 4 of its sprite
			// data; commas add no width.
			int drawX = offset;
			for (int i=0; i<value.Length; i++) {
				char c = java.lang.StringEx.CharAt(value, i);
				int index = c - '0';
				
				if (c == ',') {
					continue;
				} else if (c == '%') {
					index = 23;
				} else if (c == '+') {
					index = 14;
				} else if (c == '円' || c == 'G') {
					index = 17;
				} else if (c == 'K') {
					index = 12;
				} else if (c == '万' || c == 'G') {
					index = 12;
				}
				
				this.CreateFukidashi(res, seb, args, index,
						drawX, offY, parent, delay, frameMax);
				
				int[] sp = resSeb.GetSprite(index, 0);
				if (sp != null)
				{
					int spw = sp[4];
					drawX += spw;
				}
			}

			// Second pass repeats the same advance to place each comma bubble 2 pixels left of
			// where the next character starts. Example for "1,000": the comma lands at offset plus
			// the width of "1" minus 2.
			drawX = offset;
			for (int i=0; i<value.Length; i++) {
				char c = java.lang.StringEx.CharAt(value, i);
				int index = c - '0';
				int addx = 0;
				if (c == ',') {
					index = 11;
					
					this.CreateFukidashi(res, seb, args, index,
						drawX - 2, offY, parent, delay, frameMax);
					addx = 0;
				} else {
					if (c == '%')			index = 23;
					else if (c == '+')		index = 14;
					else if (c == '円')	index = 17;
					else if (c == '万')		index = 12;
					
					int[] sp = resSeb.GetSprite(index, 0);
					
					if (sp != null)
					{
						addx = sp[4];
					}
				}
				drawX += addx;
			}
		}

		/// <summary>
		/// ResourceManagerを得る
		/// </summary>
		/// <date>2015/05/18</date>
		private ResourceManager GetResourceManager(int res)
		{
			// Maps a res code to one of the two AppData resource managers; other codes yield null.
			switch (res) {
			case 3:
				return apdat_.resCom_;
			case 9:
				return apdat_.resGame_;
			default:
				break;
			}
			return null;
		}

		private void ActivateFukidashi(int index)
		{
			// Swaps the bubble at index into slot numActive_ and grows the active range. Both
			// create methods pass numActive_ itself, so no bubble actually moves.
			Fukidashi fukidashi_backup = this.fukidashis_[this.numActive_];
			this.fukidashis_[this.numActive_] = this.fukidashis_[index];
			this.fukidashis_[index] = fukidashi_backup;
			this.numActive_++;
		}

		private void DeactiveFukidashi(int index)
		{
			// Shrinks the active range and swaps the last active bubble into index. This keeps the
			// active bubbles contiguous but changes their order.
			this.numActive_--;
			Fukidashi fukidashi_backup = this.fukidashis_[this.numActive_];
			this.fukidashis_[this.numActive_] = this.fukidashis_[index];
			this.fukidashis_[index] = fukidashi_backup;
		}
		
		/// <summary>
		/// 吹き出しの全体更新処理
		/// </summary>
		/// <date>2014/10/17</date>
		public void Update()
		{
			// All counters advance before any positioning, so children read their parent's frame
			// for this update.
			for (int i=0; i<this.numActive_; i++) {
				this.fukidashis_[i].frame_++;
			}
			
			for (int i=0; i<this.numActive_; i++) {
				Fukidashi fukidashi = this.fukidashis_[i];
				if (fukidashi.parent_ == null) {
					this.UpdateFukidashi(fukidashi);
				}
			}
			
			// Children come after parents because a child's position is taken from its parent's
			// freshly updated one.
			for (int i=0; i<this.numActive_; i++) {
				Fukidashi fukidashi = this.fukidashis_[i];
				if (fukidashi.parent_ != null) {
					this.UpdateFukidashi(fukidashi);
				}
			}
			
			for (int i=0; i<this.numActive_; i++) {
				Fukidashi fukidashi = this.fukidashis_[i];
				if (fukidashi.frame_ >= fukidashi.frameMax_) {
					this.DeactiveFukidashi(i);
					// The slot now holds the bubble swapped in from the end, so it is tested
					// again. Example: active [A,B,C] with A expired becomes [C,B], and C is
					// checked at index 0.
					i--;
				}
			}
		}
		
		/// <summary>
		/// 吹き出しを更新する
		/// </summary>
		/// <date>2015/12/13</date>
		private void UpdateFukidashi(Fukidashi fukidashi)
		{
			if (fukidashi.args_ is Human) {
				Human human = (Human)fukidashi.args_;
				fukidashi.x_ = (int)human.x_;
				// Placed 30 above the human's height and one depth step in front of the human, so
				// it draws over the character.
				fukidashi.y_ = (int)human.y_ - human.GetHeight() - 30;
				fukidashi.floor_ = human.floor_;
				fukidashi.depth_ = human.depth_ + 1;
				
			} else if (fukidashi.args_ is Building) {
				Building bld = (Building)fukidashi.args_;
				MapChip mchip = bld.mapchip_;
				
				if (mchip == null) {
					return;
				}
				
				if (fukidashi.parent_ == null) {
					// 親の吹き出しではない
					fukidashi.x_ = mchip.drawX_ + 30;
					fukidashi.y_ = mchip.drawY_;
					fukidashi.floor_ = mchip.floor_;
					fukidashi.depth_ = mchip.depth_ + 4;
					
					// Building bubbles sit 4 depth steps in front of their chip; these two chip
					// frames add 990 more.
					if (mchip.GetFrame() == 0 || mchip.GetFrame() == 3) {
						fukidashi.depth_ += 990;
					}
				} else {
					Fukidashi parentFd = fukidashi.parent_;
					ResourceManager resMgr = this.GetResourceManager(parentFd.res_);
					
					// A child is offset by elements 6 and 7 of the parent's sprite at the parent's
					// frame_. If that sprite is null, the child keeps its previous position.
					int[] sprite = resMgr.seb[parentFd.seb_].GetSprite(
							parentFd.frame_, 0);
					if (sprite == null) {
						return;
					}
				
					fukidashi.x_ = parentFd.x_ + sprite[6];
					fukidashi.y_ = parentFd.y_ + sprite[7];
					fukidashi.floor_ = parentFd.floor_;
					fukidashi.depth_ = parentFd.depth_ + 1;
				}
			} else if (fukidashi.args_ is int[]) {
				// An int[] argument gives a fixed x, y, floor and depth and needs at least four
				// elements. Arguments of any other type leave the position unchanged.
				int[] pos = (int[])fukidashi.args_;
				int x = pos[0];
				int y = pos[1];
				int floor = pos[2];
				int depth = pos[3];
				
				fukidashi.x_ = x;
				fukidashi.y_ = y;
				fukidashi.floor_ = floor;
				fukidashi.depth_ = depth;
			}
		}
		
		/// <summary>
		/// 吹き出し全体のDraw処理
		/// </summary>
		/// <date>2014/10/17</date>
		public void Draw(int offX, int offY)
		{
			// 表示する人だけしぼりこむ
			int numVisitor = 0;
			for (int i=0; i<this.numActive_; i++) {
				Fukidashi fukidashi = this.fukidashis_[i];
				// Save values at these two indices equal to 1 hide human and building bubbles
				// respectively.
				if (((fukidashi.args_ is Human)) && (apdat_.save_.ints[48] == 1)) {
					continue;
				}
				
				if (((fukidashi.args_ is Building)) && (apdat_.save_.ints[49] == 1)) {
					continue;
				}
				
				if (fukidashi.frame_ < 0) {
					continue;
				}
				
				int floor = fukidashi.floor_;
				// Bubbles on a floor index outside the map, or on a floor that is not visible, are
				// skipped.
				if ((floor < 0) || (floor >= apdat_.map_.floor_.Length)) {
					continue;
				}
				
				if (!apdat_.frmGame_.visibleFloor_[floor]) {
					continue;
				}
				
				int x = fukidashi.x_ + offX;
				int y = fukidashi.y_ + offY;
				
				// Culls against a FUKIDASHI_BACK_WIDTH by FUKIDASHI_BACK_HEIGHT box at the screen
				// position.
				if ((x <= GameForm.VIEW_W) && (x + FUKIDASHI_BACK_WIDTH >= 0)
						&& (y <= GameForm.VIEW_H) && (y + FUKIDASHI_BACK_HEIGHT >= 0)) {
					this.visibleFukidashis_[numVisitor] = fukidashi;
					numVisitor++;
				}
			}
			
			// Width of the text strip read from the sheet: 48 for Japanese, 80 otherwise.
			int addX = Language.Japanese() ? 48 : 80;
			// 吹き出し書き込み
			for (int i=0; i<numVisitor; i++) {
				Fukidashi fukidashi = this.visibleFukidashis_[i];

				// Old-style bubbles queue a background and a text strip taken from sheet row
				// imageId_*10; outside Japanese the text sits one pixel lower.
				if (fukidashi.imageId_ != -1) {
					// 旧式吹き出し描画
					
					// 背景描画
					apdat_.InsertZSortObject(0, 3,
							fukidashi.depth_,
							10, 0,
							fukidashi.x_ + offX, fukidashi.y_ + offY);
	
					// 吹き出しテキスト描画
					apdat_.InsertZSortObject(0, 8,
							fukidashi.depth_ + 1, //depth
							0, 0, //x, y
							fukidashi.x_ + offX,
							fukidashi.y_ + offY + (Language.Japanese() ? 0 : 1),
							addX, 10,  //回転軸補正x, y
							0, fukidashi.imageId_ * 10, //graph pos x, y
							addX, 10,  //描画幅x, y
							0, 0xff, -1); // alpha
				} else {
					// SEB版吹き出し描画
					int frame = fukidashi.frame_;
					// A fixed sebFrame_, as number bubbles use, overrides the animation frame.
					if (fukidashi.sebFrame_ != -1) {
						frame = fukidashi.sebFrame_;
					}
					
					// One z-sort entry per SEB layer, each one depth step above the previous one.
					for (int j=0; j<fukidashi.layersNum_; j++) {
						apdat_.InsertZSortObject(0,
								fukidashi.res_,
								fukidashi.depth_ + j,
								fukidashi.seb_, frame,
								fukidashi.x_ + fukidashi.offX_ + offX,
								fukidashi.y_ + fukidashi.offY_ + offY,
								j);
					}
				}
			}
		}
	}
}
