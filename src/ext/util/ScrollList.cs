/*
 * Tracks the pixel scroll offset, a grid cursor, fling momentum and a scroll-bar fade for elements
 * laid out row by row, width_ per line, in a window height_ lines tall. Each frame the caller runs
 * Update, which moves the cursor on key repeats, applies fling speed, clamps the offset and
 * returns flags for the keys it handled. Drawing code then calls ClipRect, registers the area and
 * element touches, and calls DrawScrollBar. Touch results come back through OnTouchCamera, which
 * drags and records deltas for a fling, and OnTouchList, which stores the touched element index.
 */
namespace ext.util
{

	using Graphics = kairo.unity.ui.Graphics;
	using TouchEvent = kairo.unity.surface.TouchEvent;
	using TouchOption = kairo.unity.surface.TouchOption;
	using GameView = surface.GameView;
	using Canvas = kairo.unity.ui.Canvas;
	using JMath = java.lang.JMath;
	using AppData = main.AppData;
	using Graph = kairo.unity.graph.Graph;

	public class ScrollList
	{
	
		// 縦列を移動
		public const int OrientationVertical = 0;

		// 横列を移動
		public const int OrientationHorizontal = 1;
	
		/// <summary>
		/// Type bits are ORed with the element index into each element touch value, and OnTouchList
		/// masks the index back out with 0xffff. Indices must therefore stay below 65536, and type
		/// bits must sit above bit 15.
		/// </summary>
		private const int DEFAULT_VALUE_TYPE = (1 << 17);

		/// <summary>
		/// Index of the first visible line or column, passed to the scroll bar. Update recomputes
		/// it from touchScroll_.
		/// </summary>
		private int scrollValue_;
		/// <summary>
		/// Pixel offset of the content. It is 0 at the start and grows negative as the list moves
		/// forward, and is clamped to the range from minus the scrollable length to 0.
		/// </summary>
		private int touchScroll_;
		private int overTouchScroll_;
		/// <summary>
		/// Fling speed in pixels per frame. touchScrollDecimal_ carries the fractional pixels left
		/// over between frames.
		/// </summary>
		private float touchScrollSpeed_;
		private float touchScrollDecimal_;
		private float touchDragDistance_;
		private bool touchDragCamera_;
		private bool listTouchComponentEnable_;
		/// <summary>
		/// Recent drag deltas as {dx, dy}, newest first and capped at five entries. On release, the
		/// oldest entry is used to compute the fling speed.
		/// </summary>
		private java.util.Vector<int[]> touchCameraPoint_;

		private int scrollBarAlpha_;
		/// <summary>
		/// Counts idle frames from -10 up to 10, and Update resets it to -10 while the list is
		/// moving. It drives scrollBarAlpha_ through Graph.Easing.
		/// </summary>
		private int scrollBarFrame_;

		private static GameView view_;
		private static Canvas canvas_;

		// 1行あたりのに配置可能な要素数
		private int width_;
		// 列のに配置可能な要素数
		private int height_;

		private int elementsNum_;
		// スクロールをする際の要素数
		private int elementsMaxNum_;

		// カーソル位置
		private int cursorX_;
		private int cursorY_;
		// 要素を配置する列の高さ
		private int lineHeight_;
		// 要素間の高さ
		private int lineSpace_;
		// 要素間の幅
		private int columnSpace_;

		private int[] margin_;

		// 要素のサイズ
		private int elementWidth_;
		private int elementHeight_;
		// スクロールバーをどれくらいずらして配置するか
		private int scrollBarOffset_;
		// 選択中の要素インデックス
		private int touchingElementIndex_;

		// コンポーネントに格納する値の型指定用
		private int valueType_;

		// どっち向きに要素が並ぶか
		private int orientation_;

		// リストを表示するエリアの開始位置
		private int listAreaOffsetX_;
		private int listAreaOffsetY_;

		// リストの表示エリアの横幅の最大値
		private int listAreaWidthMax_;
		// リストの表示エリアの縦幅の最大値
		private int listAreaHeightMax_;

		// スクロールバーを描画するか
		private bool drawsScrollBar_;

		// タッチ部品に指定するオプションフラグ
		private int touchOptionFlag_;

		/// <summary>
		/// Element width and height start at 0 and are set only by SetElementSize. Horizontal
		/// extents stay 0 until that call.
		/// </summary>
		public ScrollList(int width, int height, int elementsNum, int elementsMaxNum, int lineHeight, int lineSpace, int valueType = DEFAULT_VALUE_TYPE, int columnSpace = 0, bool drawsScrollBar = true)
		{
			this.width_ = width;
			this.height_ = height;
			this.elementsNum_ = elementsNum;
			this.elementsMaxNum_ = elementsMaxNum;
			this.lineHeight_ = lineHeight;
			this.lineSpace_ = lineSpace;
			this.columnSpace_ = columnSpace;
			this.margin_ = new int[4];

			this.scrollBarOffset_ = 3;
			view_ = GameView.GetInstance();
			canvas_ = Canvas.GetInstance();

			cursorX_ = 0;
			cursorY_ = 0;

			scrollValue_ = 0;
			touchScroll_ = 0;
			overTouchScroll_ = 0;
			touchScrollSpeed_ = 0.0f;
			touchScrollDecimal_ = 0.0f;
			touchDragDistance_ = 0.0f;
			touchDragCamera_ = false;
			listTouchComponentEnable_ = true;
			touchCameraPoint_ = new java.util.Vector<int[]>();

			scrollBarAlpha_ = 0xff;
			scrollBarFrame_ = -10;

			touchingElementIndex_ = -1;

			valueType_ = valueType;

			orientation_ = OrientationVertical;

			this.listAreaOffsetX_ = 0;
			this.listAreaOffsetY_ = 0;

			this.listAreaWidthMax_ = int.MaxValue;
			this.listAreaHeightMax_ = int.MaxValue;

			this.drawsScrollBar_ = drawsScrollBar;

			this.touchOptionFlag_ = 5;
		}

		public int Update(bool keyInput = true)
		{
			int ret = 0;

			if(!view_.IsTouch())
			{
				// While the view is not touched, this decays geometrically each frame, for example
				// 100, 70, 49.
				overTouchScroll_ = overTouchScroll_ * 70 / 100;
			}

			// Pixel extents follow n*size + (n-1)*space. For example, 3 lines of 40 with a gap of
			// 8 measure 136. A set maximum replaces the visible extents.
			int elementSpaceH = (lineHeight_ + lineSpace_);
			int listLength = (elementWidth_ * width_ + columnSpace_ * (width_ - 1));
			int areaLength = (lineHeight_ * height_ + lineSpace_ * (height_ - 1));
			int listMaxLength = elementWidth_ * (GetColumnsNum()) + columnSpace_ * (GetColumnsNum() - 1);
			int listMaxHeight = lineHeight_ * GetLinesNum() + lineSpace_ * (GetLinesNum() - 1);

			if(listAreaWidthMax_ < int.MaxValue)
			{
				listLength = listAreaWidthMax_;
			}
			if(listAreaHeightMax_ < int.MaxValue)
			{
				areaLength = listAreaHeightMax_;
			}

			int scrollPosition = JMath.Abs(touchScroll_) / elementSpaceH;

			bool up = false;
			bool down = false;
			bool right = false;
			bool left = false;

			if(keyInput)
			{
				up = canvas_.CheckKeyRepeat(0x80000);
				down = canvas_.CheckKeyRepeat(0x20000);
				right = canvas_.CheckKeyRepeat(0x40000);
				left = canvas_.CheckKeyRepeat(0x10000);
			}

			if(up || down)
			{
				if(up)
				{
					// Advances the line index and wraps from the last line back to 0. The scroll
					// value then wraps modulo (lines - height_ + 1).
					cursorY_ += 1;
					if(cursorY_ > GetLinesNum() - 1)
					{
						cursorY_ = 0;
					}
					if(GetLinesNum() > height_)
					{
						if(cursorY_ > scrollValue_ + height_ - 1)
						{
							scrollValue_ = (scrollValue_ + 1) % (GetLinesNum() - height_ + 1);
						}
						else if(cursorY_ == 0)
						{
							scrollValue_ = 0;
						}
					}

					// On a partly filled last line, the cursor is pulled back to that line's final
					// element so it never points past the end.
					if(cursorY_ == GetLinesNum() - 1 && GetCurrentColumnElementsNum() < GetLinesNum())
					{
						cursorX_ = GetCurrentLineElementsNum() - 1;
					}

					if(cursorY_ - scrollPosition > height_ - 1)
					{
						touchScroll_ = -elementSpaceH * (cursorY_ - height_ + 1);
					}
					else if(cursorY_ < scrollPosition)
					{
						touchScroll_ = -elementSpaceH * cursorY_;
					}
					ret |= 0x80000;
				}
				else if(down)
				{
					cursorY_ -= 1;
					if(cursorY_ < 0)
					{
						cursorY_ = AppData.ClampMin(GetLinesNum() - 1, 0);

						if(GetCurrentColumnElementsNum() < GetLinesNum())
						{
							cursorX_ = GetCurrentLineElementsNum() - 1;
						}
					}

					if(GetLinesNum() > height_)
					{
						if(cursorY_ < scrollValue_)
						{
							// Adding the range before the modulo keeps the result non-negative.
							// For example, a value of 0 with a range of 4 gives (-1+4)%4=3.
							scrollValue_ = (((scrollValue_ - 1) + (GetLinesNum() - height_ + 1))) % (GetLinesNum() - height_ + 1);
						}
						else if(cursorY_ == GetLinesNum() - 1)
						{
							scrollValue_ = GetLinesNum() - height_;
						}
					}

					if(cursorY_ < scrollPosition)
					{
						touchScroll_ = -elementSpaceH * cursorY_;
					}
					if(cursorY_ > scrollPosition + height_ - 1)
					{
						touchScroll_ = -elementSpaceH * (cursorY_ - height_ + 1);
					}

					ret |= 0x20000;
				}

				// Reaching either end snaps exactly to that end. scrollPosition is updated too,
				// because the clamp below reads it.
				if(cursorY_ == 0)
				{
					touchScroll_ = 0;
					scrollValue_ = 0;
					scrollPosition = 0;
				}
				else if(cursorY_ == GetLinesNum() - 1)
				{
					touchScroll_ = -elementSpaceH * (GetLinesNum() - height_);
					scrollPosition = GetLinesNum() - height_;
				}
				touchScrollSpeed_ = 0.0f;
			}
			else
			{
				if(touchScrollSpeed_ != 0)
				{
					// The fling speed accumulates into a fractional total and shrinks by a factor
					// of 1.2 each frame, stopping below 0.5. Only whole pixels move the offset.
					// For example, a speed of 10 moves 10 pixels and then 8, with 0.33 carried
					// over.
					touchScrollDecimal_ += touchScrollSpeed_;
					touchScrollSpeed_ /= 1.2f;

					if(JMath.Abs(touchScrollSpeed_) < 0.5f)
					{
						touchScrollSpeed_ = 0;
					}

					int d = (int)touchScrollDecimal_;
					touchScrollDecimal_ -= d;
					touchScroll_ -= d;
				}
			}

			if(right || left)
			{
				if(right)
				{
					ret |= 0x40000;
					cursorX_ += 1;
					if(cursorX_ > GetCurrentLineElementsNum() - 1)
					{
						cursorY_ += 1;
						if(cursorY_ >= GetLinesNum())
						{
							cursorY_ = 0;
						}
						cursorX_ = 0;
					}
				}
				else if(left)
				{
					ret |= 0x10000;
					cursorX_ -= 1;
					if(cursorX_ < 0)
					{
						// Moving before the start of a line goes to the last element of the
						// previous line, wrapping to the last line.
						cursorY_ -= 1;
						if(cursorY_ < 0)
						{
							cursorY_ = GetLinesNum() - 1;
						}
						cursorX_ = GetCurrentLineElementsNum() - 1;
					}
				}
			}

			int scrollableLength;
			if(orientation_ == OrientationVertical)
			{
				// The scroll value follows the line derived from the pixel offset. The scrollable
				// length is 0 when fewer lines or columns exist than fit in the window.
				scrollValue_ = AppData.Clamp(scrollPosition, 0, elementsNum_ - height_);
				scrollableLength = listMaxHeight - areaLength;
				if(GetLinesNum() < height_)
				{
					scrollableLength = 0;
				}
			}
			else
			{
				scrollValue_ = AppData.Clamp(scrollPosition, 0, elementsNum_ - width_);
				scrollableLength = listMaxLength - listLength;
				if(GetColumnsNum() < width_)
				{
					scrollableLength = 0;
				}
			}
			// The offset always ends in the range from minus the scrollable length to 0, whatever
			// the keys or fling did.
			touchScroll_ = AppData.Clamp(touchScroll_, -scrollableLength, 0);

			// The bar's frame stays reset while flinging with positive speed, while dragging, or
			// while either vertical key is held.
			if(touchScrollSpeed_ > 0 || touchDragCamera_ || canvas_.CheckKeyState(0x80000) || canvas_.CheckKeyState(0x20000))
			{
				scrollBarFrame_ = -10;
			}
			else
			{
				scrollBarFrame_ += 1;
				if(scrollBarFrame_ > 10)
				{
					scrollBarFrame_ = 10;
				}
			}
			scrollBarAlpha_ = Graph.Easing(0xff, 128, 10, scrollBarFrame_, -80);

			return ret;
		}

		/// <summary>
		/// Moves forward by one line or column spacing. It then runs Update with key input on, so
		/// the same call also clamps the offset and reads key repeats.
		/// </summary>
		public void ScrollUnit()
		{
			if(orientation_ == OrientationVertical)
			{
				touchScroll_ -= GetElementHeight();
			}
			else
			{
				touchScroll_ -= GetElementWidth();
			}

			Update();
		}

		public void ResetScroll()
		{
			touchScroll_ = 0;
			scrollValue_ = 0;
			cursorX_ = 0;
			cursorY_ = 0;
			touchScrollSpeed_ = 0.0f;
			touchScrollDecimal_ = 0.0f;
			// Passing false re-clamps the offset and updates the bar without reading keys.
			Update(false);
		}

		public void ClipRect(Graphics g, int x, int y, int w)
		{
			// Clips one pixel taller than the area height.
			ClipRect(g, x, y, w, GetAreaHeight() + 1);
		}

		public void ClipRect(Graphics g, int x, int y, int w, int h)
		{
			// A set maximum replaces the passed size outright, even when that size is smaller. The
			// list area offsets shift only the clip, not the touch areas.
			int cw = AppData.ClampMax(w, listAreaWidthMax_);
			int ch = AppData.ClampMax(h, listAreaHeightMax_);

			if(listAreaWidthMax_ < int.MaxValue)
			{
				cw = listAreaWidthMax_;
			}
			if(listAreaHeightMax_ < int.MaxValue)
			{
				ch = listAreaHeightMax_;
			}

			g.ClipRect(x + listAreaOffsetX_, y + listAreaOffsetY_, cw, ch, true);
		}

		public void PopClip(Graphics g)
		{
			g.PopClip();
		}

		public void ClearClip(Graphics g)
		{
			g.ClearClip();
		}

		public void AddAreaTouch(Graphics g, int x, int y, int w)
		{
			AddAreaTouch(g, x, y, w, 0);
		}

		public void AddAreaTouch(Graphics g, int x, int y, int w, int value)
		{
			//スマホの場合、ドラッグのカメラ操作を右端で行うのではなく画面上の空き領域もカメラ操作でドラッグ可能にするために、
			//初めて触ったタッチ部品に画面いっぱいのドラッグ領域を持たせる
			if(view_.CheckFirstTouch(19)) {
				surface.GameView.AddTouch(g, 19, -1000, -1000, 2000, 2000, value, TouchOption.Drag(1, 1).Flag(32));
			}
			else {
				// The area touch spans the given width and the full window height, each limited by
				// its maximum.
				surface.GameView.AddTouch(g, 19, x, y, AppData.ClampMax(w, listAreaWidthMax_), AppData.ClampMax(GetAreaHeight(), listAreaHeightMax_), value, TouchOption.Drag(1, 1).Flag(1));
			}
		}

		public void AddElementTouch(Graphics g, int x, int y, int w, int topY, int index)
		{
			// These overloads fill in, in turn, the element height, area height, touchOptionFlag_,
			// valueType_ and touch id 11. All of them end in the full AddElementTouch.
			AddElementTouch(g, x, y, w, GetElementHeight(), topY, GetAreaHeight(), index, touchOptionFlag_);
		}

		public void AddElementTouch(Graphics g, int x, int y, int w, int h, int topY, int index)
		{
			AddElementTouch(g, x, y, w, h, topY, GetAreaHeight(), index, touchOptionFlag_);
		}

		public void AddElementTouch(Graphics g, int x, int y, int w, int h, int topY, int index, int flag)
		{
			AddElementTouch(g, x, y, w, h, topY, GetAreaHeight(), index, flag);
		}

		public void AddElementTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index, int flag)
		{
			AddElementTouch(g, x, y, w, h, topY, areaH, index, flag, valueType_);
		}

		public void AddElementTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index, int flag, int value)
		{
			AddElementTouch(g, x, y, w, h, topY, areaH, index, flag, value, 11);
		}
		public void AddElementTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index, int flag, int value, int id)
		{
			if(!listTouchComponentEnable_)
			{
				return;
			}

			if(listAreaHeightMax_ < int.MaxValue)
			{
				areaH = listAreaHeightMax_;
			}

			int retW = w;
			int retH = h;

			// ch is how far the element top lies below the window top, taken as topY - 2. clh is
			// how far its bottom extends past the window bottom plus 4 pixels. For example, topY
			// 100, y 90 and h 40 give ch -8, so the touch starts at 98 with a height of 32.
			int ch = y - (topY - 2);
			int clh = y + h - (topY - 2 + AppData.ClampMax(areaH, listAreaHeightMax_) + 4);
			if(ch < 0)
			{
				y = topY - 2;
				retH += ch;
			}
			else if(clh > 0)
			{
				retH -= clh;
			}

			// Elements lying wholly outside the window get no touch.
			if(retH > 0)
			{
				// The touch value packs the type bits with the element index, which OnTouchList
				// later unpacks.
				surface.GameView.AddTouch(g, id, x, y, retW, retH, value | index, TouchOption.Create(flag).Margin(0, 0, 0, 0));
			}
		}

		public void AddElementTouchHorizontal(Graphics g, int x, int y, int w, int h, int leftX, int areaW, int index, int flag)
		{
			if(!listTouchComponentEnable_)
			{
				return ;
			}

			if(listAreaWidthMax_ < int.MaxValue)
			{
				areaW = listAreaWidthMax_;
			}

			int retW = w;
			// Uses the same trimming along x against leftX, with touch id 11 and valueType_ as the
			// value bits.
			int cl = x - (leftX - 2);
			int cr = x + w - (leftX - 2 + AppData.ClampMax(areaW, listAreaWidthMax_) + 4);
			if(cl < 0)
			{
				x = leftX - 2;
				retW += cl;
			}
			else if(cr > 0)
			{
				retW -= cr;
			}

			int retH = h;

			if(retW > 0)
			{
				surface.GameView.AddTouch(g, 11, x, y, retW, retH, valueType_ | index, TouchOption.Create(flag).Margin(0, 0, 0, 0));
			}
		}

		public int GetElementWidth()
		{
			return elementWidth_ + columnSpace_;
		}

		public int GetElementHeight()
		{
			return lineHeight_ + lineSpace_;
		}

		public int GetLineHeight()
		{
			return lineHeight_;
		}

		public int GetLineSpace()
		{
			return lineSpace_;
		}

		public int GetAreaWidth()
		{
			// A row of width_ elements without a trailing gap. For example, 3 elements of 50 with
			// a gap of 10 measure 170.
			return ((elementWidth + columnSpace_) * width_) - columnSpace_;
		}

		public int GetAreaHeight()
		{
			return (lineHeight_ + lineSpace_) * height_ - lineSpace_;
		}

		public int GetScroll()
		{
			return touchScroll_;
		}

		public void OnTouchCamera(int type, int v, TouchEvent e)
		{
			int[] camaraPoint = null;
			float speedX = e.dx;
			float speedY = e.dy;

			// Type 0 starts a drag, clears the delta history and re-enables element touches. Type
			// 8 moves the list by the event delta on the list's axis. Type 1 ends the drag and
			// sets the fling speed.
			switch(type)
			{
				case 0:
					touchCameraPoint_.RemoveAllElements();
					touchDragCamera_ = true;
					listTouchComponentEnable_ = true;
					break;

				case 8:
					if(touchDragCamera_)
					{
						if(orientation_ == OrientationVertical)
						{
							touchScroll_ += (int)speedY;

							int listAreaHeight = lineHeight_ * height_ + lineSpace_ * (height_ - 1);
							int listHeight = lineHeight_ * GetLinesNum() + lineSpace_ * (GetLinesNum() - 1);
							if(listAreaHeightMax_ < int.MaxValue)
							{
								listAreaHeight = listAreaHeightMax_;
							}
							int scrollAreaHeight = listHeight - listAreaHeight;
							if(GetLinesNum() < height_)
							{
								scrollAreaHeight = 0;
							}
							touchScroll_ = AppData.Clamp(touchScroll_, -scrollAreaHeight, 0);
							touchDragDistance_ += speedY;

							// After more than 3 pixels of accumulated drag, element touches stop
							// being registered until the next type 0 event.
							if(JMath.Abs(touchDragDistance_) > 3)
							{
								listTouchComponentEnable_ = false;
							}
						}
						else {
							touchScroll_ += (int)speedX;

							int listAreaWidth = elementWidth * width_ + columnSpace_ * (width_ - 1);
							int listWidth = elementWidth * (GetColumnsNum()) + columnSpace_ * (GetColumnsNum() - 1);
							if(listAreaWidthMax_ < int.MaxValue)
							{
								listAreaWidth = listAreaWidthMax_;
							}
							int scrollAreaWidth = listWidth - listAreaWidth;
							if(GetColumnsNum() < width_)
							{
								scrollAreaWidth = 0;
							}
							touchScroll_ = AppData.Clamp(touchScroll_, -scrollAreaWidth, 0);
							touchDragDistance_ += speedX;

							if(JMath.Abs(touchDragDistance_) > 3)
							{
								listTouchComponentEnable_ = false;
							}
						}
					}
					camaraPoint = null;
					// The history works as a ring of five entries. Once it is full, the oldest
					// array is reused, refilled and moved to the front.
					if(touchCameraPoint_.Size() < 5)
					{
						camaraPoint = new int[]{(int)speedX, (int)speedY};
					}
					else
					{
						camaraPoint = touchCameraPoint_.LastElement();
						camaraPoint[0] = (int)speedX;
						camaraPoint[1] = (int)speedY;
						touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
					}
					touchCameraPoint_.InsertElementAt(camaraPoint, 0);
					break;

				case 1:
					if(touchCameraPoint_.Size() > 0 && touchDragCamera_)
					{
						int[] p = touchCameraPoint_.FirstElement();
						if(orientation_ == OrientationVertical)
						{
							// The fling speed is the latest delta minus the oldest recorded delta
							// on the list's axis.
							touchScrollSpeed_ = (int)speedY - p[1];
						}
						else
						{
							touchScrollSpeed_ = (int)speedX - p[0];
						}
						touchScrollDecimal_ = 0;
					}
					touchDragDistance_ = 0;
					touchDragCamera_ = false;
					break;
			}
		}

		public void OnTouchList(int type, int v, TouchEvent e)
		{
			switch(type)
			{
				// 押し放し、カーソル移動時
				case 2:
					// Keeps only the low 16 bits, dropping the type bits that were ORed in when
					// the touch was added.
					touchingElementIndex_ = e.component.value & 0xffff;
					break;

				// 押し時
				case 0:
					touchingElementIndex_ = e.component.value & 0xffff;
					break;
			}
		}

		public void DrawScrollBar(Graphics g, int x, int y)
		{
			if(!drawsScrollBar_)
			{
				return ;
			}

			// スクロールバーを表示
			if(orientation_ == OrientationVertical)
			{
				// The bar's length is the area height, limited by any maximum. The bar is drawn
				// with the current scroll value and fade alpha.
				AppData.GetInstance().DrawScrollBar(g, x, y, 6, AppData.ClampMax(GetAreaHeight(), listAreaHeightMax_), GetLinesNum(), height_, scrollValue_, scrollBarAlpha_);
			}
			else
			{
				AppData.GetInstance().DrawHorizontalScrollBar(g, x, y, AppData.ClampMax(GetAreaWidth(), listAreaWidthMax_), 6, GetColumnsNum(), width_, scrollValue_, scrollBarAlpha_);
			}
		}

		public int GetScrollBarAlpha()
		{
			return scrollBarAlpha_;
		}

		private int GetColumnsNum()
		{
			// The ceiling of elements per column. For example, 10 elements with height_ 3 give 4
			// columns.
			return (elementsMaxNum_ + height_ - 1) / height_;
		}

		private int GetLinesNum()
		{
			if(width_ == 0)
			{
				return 0;
			}
			// The ceiling of elements per line. For example, 10 elements with width_ 4 give 3
			// lines, and width_ 0 gives 0.
			int num = elementsMaxNum_ / width_;
			if(elementsMaxNum_ % width_ > 0)
			{
				num += 1;
			}
			return num;
		}

		private int GetCurrentColumnElementsNum()
		{
			// Counts the lines that hold an element in the cursor's column. For example, with
			// width_ 4 and 10 elements the last line holds 2, so cursorX_ 3 gives 2.
			if(cursorX_ < GetLineElementsNum(GetLinesNum() - 1))
			{
				return GetLinesNum();
			}
			return GetLinesNum() - 1;
		}

		private int GetLineElementsNum(int lineNo)
		{
			int lineNum = 0;
			if(lineNo < GetLinesNum() - 1)
			{
				lineNum = width_;
			}
			else
			{
				// The last line holds the remainder, or a full width_ when the count divides
				// exactly.
				lineNum = elementsMaxNum_ % width_;
				if(lineNum == 0)
				{
					lineNum = width_;
				}
			}
			return lineNum;
		}

		private int GetCurrentLineElementsNum()
		{
			return GetLineElementsNum(cursorY_);
		}

		public void SetElementsNum(int num)
		{
			elementsNum_ = num;
		}

		public void SetElementsMaxNum(int num)
		{
			elementsMaxNum_ = num;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public void SetWidth(int width)
		{
			this.width_ = width;
		}

		public void SetHeight(int height)
		{
			this.height_ = height;
		}

		public int GetCursorIndex()
		{
			// Row-major index. SetCursorIndex below inverts it, so index 7 with width_ 3 gives x 1
			// and y 2.
			return cursorX_ + cursorY_ * width_;
		}

		public void SetCursorIndex(int index)
		{
			cursorX_ = index % width_;
			cursorY_ = index / width_;
		}

		public int GetTouchingElementIndex()
		{
			return touchingElementIndex_;
		}

		public int GetColumnSpace()
		{
			return columnSpace_;
		}

		public ScrollList Margin(int left, int right, int top, int bottom)
		{
			// Stored in left, right, top, bottom order. GetMargin returns this same array.
			margin_[0] = left;
			margin_[1] = right;
			margin_[2] = top;
			margin_[3] = bottom;
			return this;
		}

		public int[] GetMargin()
		{
			return margin_;
		}

		public ScrollList SetElementSize(int width, int height)
		{
			elementWidth_ = width;
			elementHeight_ = height;
			return this;
		}

		public int elementWidth
		{
			get
			{
				return elementWidth_;
			}
		}

		public int elementHeight
		{
			get
			{
				return elementHeight_;
			}
		}

		public int elementsNum
		{
			get
			{
				return elementsNum_;
			}
		}

		public int scrollBarOffset
		{
			get
			{
				return scrollBarOffset_;
			}
		}

		public ScrollList SetScrollBarOffset(int offset)
		{
			scrollBarOffset_ = offset;
			return this;
		}

		public ScrollList SetOrientation(int orientation)
		{
			orientation_ = orientation;
			return this;
		}

		public int Orientation
		{
			get
			{
				return orientation_;
			}
		}

		public ScrollList SetListAreaWidthMax(int max)
		{
			listAreaWidthMax_ = max;
			return this;
		}

		public ScrollList SetListAreaHeightMax(int max)
		{
			listAreaHeightMax_ = max;
			return this;
		}

		public ScrollList SetDrawsScrollBar(bool draws)
		{
			drawsScrollBar_ = draws;
			return this;
		}

		public ScrollList SetListAreaOffsetX(int x)
		{
			listAreaOffsetX_ = x;
			return this;
		}

		public ScrollList SetListAreaOffsetY(int y)
		{
			listAreaOffsetY_ = y;
			return this;
		}

		public ScrollList SetTouchOptionFlag(int flag)
		{
			touchOptionFlag_ = flag;
			return this;
		}

		public ScrollList AddTouchOptionFlag(int flag)
		{
			// Adds bits to the flag that the shorter AddElementTouch overloads pass by default.
			touchOptionFlag_ |= flag;
			return this;
		}

		public int GetTouchOptionFlag() {
			return touchOptionFlag_;
		}
	}
}
