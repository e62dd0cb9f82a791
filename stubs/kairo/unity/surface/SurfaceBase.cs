// 代役 (stand-in): kairo フレームワークの SurfaceBase。キャンバス上の矩形 (ピクセル) に論理座標 (倍率 %) で描くサーフェイス。
// 毎フレームの描画中 (BeginTouchRegist 〜 EndTouchRegist) にフォームがタッチ領域 (TouchComponent) を登録し、
// 端末のタッチ (MotionEvent) は登録済みの領域に当てて TouchEvent として OnTouchEvent に届ける。
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.surface
{
	public class SurfaceBase
	{
		/** 押し続けと見なす移動量 (論理座標) */
		private const int CLICK_SLOP = 8;
		/** ダイアログのウィンドウの幅 (論理座標) */
		private const int WINDOW_WIDTH = 240;

		private int x_;
		private int y_;
		private int width_;
		private int height_;
		private float scaleRatio_ = 100f;

		private List<TouchComponent> components_ = new List<TouchComponent>();
		/** 描画中 (タッチ領域の登録を受け付ける) */
		protected bool registTouch;
		/** 最後にタッチした位置 (論理座標) */
		public int lastTouchX;
		public int lastTouchY;
		/** BeginWindow で原点を移した Graphics */
		private Stack<Graphics> windows_ = new Stack<Graphics>();

		// 押下中のタッチ
		private bool touching_;
		/** このフレームに押した (押し続けの通知は次のフレームから) */
		private bool justDown_;
		private bool moved_;
		private int downX_;
		private int downY_;
		private int dragX_;
		private int dragY_;
		/** 押下したコンポーネント (フレームごとに作り直されるので、以降はキーで照合) */
		private List<TouchComponent> pressed_ = new List<TouchComponent>();
		private Dictionary<long, int> gridReported_ = new Dictionary<long, int>();
		/** 今回の配信で発生したイベント */
		private List<TouchEvent> events_ = new List<TouchEvent>();

		// ---- 位置と大きさ ----
		public int GetX()
		{
			return x_;
		}

		public int GetY()
		{
			return y_;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public void SetLocation(int x, int y)
		{
			x_ = x;
			y_ = y;
		}

		public void SetSize(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public void SetHeight(int height)
		{
			height_ = height;
		}

		public float GetScaleRatio()
		{
			return scaleRatio_;
		}

		public void SetScaleRatio(float ratio)
		{
			scaleRatio_ = ratio;
		}

		/** 論理座標での幅 */
		public int GetGameWidth()
		{
			return (int)(width_ * 100 / scaleRatio_ + 0.01f);
		}

		public int GetGameHeight()
		{
			return (int)(height_ * 100 / scaleRatio_ + 0.01f);
		}

		// ---- 描画とタッチ領域の登録 ----
		public virtual bool IsGameSurface()
		{
			return false;
		}

		public virtual void Draw(Graphics g)
		{
		}

		/** ダイアログのウィンドウ (幅 240) を論理幅の中央に置く */
		public void BeginWindow(Graphics g)
		{
			g.PushOrigin((GetGameWidth() - WINDOW_WIDTH) / 2, 0, true);
			windows_.Push(g);
		}

		public void EndWindow()
		{
			windows_.Pop().PopOrigin();
		}

		public virtual void BeginTouchRegist(Graphics g)
		{
			components_.Clear();
			registTouch = true;
		}

		public virtual void EndTouchRegist(Graphics g)
		{
			registTouch = false;
		}

		/** 今登録してよいか (派生で条件を付ける) */
		public virtual bool CanRegistComponent()
		{
			return registTouch;
		}

		/** フレームの入力処理の終わり */
		public virtual void DoEnd()
		{
			events_.Clear();
		}

		public virtual void RotateClear()
		{
		}

		public virtual void OnKeyDown(int key)
		{
		}

		public TouchComponent AddTouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			TouchComponent c = new TouchComponent(id, x, y, w, h, value, option, 0);
			components_.Add(c);
			return c;
		}

		public void ClearTouchComponent()
		{
			components_.Clear();
		}

		public int GetComponentLength()
		{
			return components_.Count;
		}

		public TouchComponent GetComponent(int index)
		{
			return components_[index];
		}

		/** id と value が同じコンポーネント (無ければ null) */
		public TouchComponent GetComponent(int id, int value)
		{
			foreach (TouchComponent c in components_) {
				if (c.id == id && c.value == value) {
					return c;
				}
			}
			return null;
		}

		public TouchComponent GetComponentId(int id)
		{
			foreach (TouchComponent c in components_) {
				if (c.id == id) {
					return c;
				}
			}
			return null;
		}

		// ---- タッチの状態 ----
		public bool IsTouch()
		{
			return touching_;
		}

		/** 押下したコンポーネントに id のものがあるか */
		public bool CheckFirstTouch(int id)
		{
			if (!touching_) {
				return false;
			}
			foreach (TouchComponent c in pressed_) {
				if (c.id == id) {
					return true;
				}
			}
			return false;
		}

		public bool CheckFirstTouch(int id, int value)
		{
			if (!touching_) {
				return false;
			}
			foreach (TouchComponent c in pressed_) {
				if (c.id == id && c.value == value) {
					return true;
				}
			}
			return false;
		}

		/** id, value のコンポーネントを今触れているか */
		public bool CheckTouch(int id, int value)
		{
			if (!touching_) {
				return false;
			}
			foreach (TouchComponent c in components_) {
				if (c.id == id && c.value == value && c.Contains(lastTouchX, lastTouchY)) {
					return true;
				}
			}
			return false;
		}

		/** 今回の配信で id のコンポーネントに type のイベントがあったか */
		public TouchEvent GetTouchEventId(int id, int type)
		{
			foreach (TouchEvent e in events_) {
				if (e.component.id == id && e.type == type) {
					return e;
				}
			}
			return null;
		}

		public TouchEvent GetTouchEventKey(long key, int type)
		{
			foreach (TouchEvent e in events_) {
				if (e.component.GetKey() == key && e.type == type) {
					return e;
				}
			}
			return null;
		}

		// ---- タッチの配信 ----
		protected virtual void OnTouchEvent(TouchEvent e)
		{
		}

		/** 端末のタッチを受け取り、当たったコンポーネントへ TouchEvent を配る */
		public virtual void OnReceiveTouchEvent(MotionEvent evt)
		{
			events_.Clear();
			int x = (int)((evt.GetX() - x_) * 100 / scaleRatio_);
			int y = (int)((evt.GetY() - y_) * 100 / scaleRatio_);
			lastTouchX = x;
			lastTouchY = y;
			switch (evt.GetAction()) {
				case MotionEvent.ACTION_DOWN:
					touching_ = true;
					justDown_ = true;
					moved_ = false;
					downX_ = dragX_ = x;
					downY_ = dragY_ = y;
					pressed_.Clear();
					gridReported_.Clear();
					foreach (TouchComponent c in Hits(x, y)) {
						pressed_.Add(c);
					}
					foreach (TouchComponent c in pressed_) {
						Send(TouchEvent.DOWN, c, x, y, 0, 0);
						Send(TouchEvent.OVER, c, x, y, 0, 0);
					}
					break;
				case MotionEvent.ACTION_MOVE:
					if (!touching_) {
						break;
					}
					if (System.Math.Abs(x - downX_) > CLICK_SLOP || System.Math.Abs(y - downY_) > CLICK_SLOP) {
						moved_ = true;
					}
					int dx = x - dragX_;
					int dy = y - dragY_;
					dragX_ = x;
					dragY_ = y;
					foreach (TouchComponent p in pressed_) {
						TouchComponent c = Current(p);
						TouchOption opt = c.option;
						if (opt != null && opt.dragCell != null) {
							int[] cell = opt.dragCell;
							int cx = cell[2] > 0 && cell[4] > 1 ? Clamp((x - cell[0]) * cell[4] / cell[2], 0, cell[4] - 1) : 0;
							int cy = cell[3] > 0 && cell.Length > 5 && cell[5] > 0 ? Clamp((y - cell[1]) * cell[5] / cell[3], 0, cell[5] - 1) : 0;
							Send(TouchEvent.DRAG_CELL, c, x, y, cx, cy);
						} else if (opt != null && opt.dragGridH > 0) {
							int total = (int)((y - downY_) / opt.dragGridH);
							int done;
							gridReported_.TryGetValue(c.GetKey(), out done);
							gridReported_[c.GetKey()] = total;
							if (total != done) {
								Send(TouchEvent.DRAG, c, x, y, 0, total - done);
							}
						} else if (dx != 0 || dy != 0) {
							Send(TouchEvent.DRAG, c, x, y, dx, dy);
						}
					}
					foreach (TouchComponent c in Hits(x, y)) {
						Send(TouchEvent.MOVE, c, x, y, dx, dy);
						Send(TouchEvent.OVER, c, x, y, 0, 0);
					}
					break;
				case MotionEvent.ACTION_UP:
					if (!touching_) {
						break;
					}
					touching_ = false;
					foreach (TouchComponent c in Hits(x, y)) {
						Send(TouchEvent.UP_IN, c, x, y, x - dragX_, y - dragY_);
					}
					foreach (TouchComponent p in pressed_) {
						TouchComponent c = Current(p);
						if (c.Contains(x, y)) {
							if (!moved_) {
								Send(TouchEvent.CLICK, c, x, y, 0, 0);
							}
							Send(TouchEvent.UP, c, x, y, 0, 0);
						} else {
							Send(TouchEvent.CANCEL, c, x, y, 0, 0);
						}
					}
					pressed_.Clear();
					break;
			}
		}

		/** 押し続けの通知 (毎フレーム) */
		internal void Repeat()
		{
			if (!touching_ || justDown_) {
				justDown_ = false;
				return;
			}
			events_.Clear();
			foreach (TouchComponent p in pressed_.ToArray()) {
				Send(TouchEvent.REPEAT, Current(p), lastTouchX, lastTouchY, 0, 0);
			}
		}

		/** 点 (論理座標) に当たるコンポーネント (登録順): いちばん上 (最後に登録した) の 1 つと、flag 1 のもの */
		private List<TouchComponent> Hits(int x, int y)
		{
			// flag 1 (GameView のマーカー解除, ScrollList のドラッグ領域) は重なった部品と一緒に受ける。
			// flag 1024 (GameView が ID_DLGCMD「どこでもタップ」に付ける) は、ほかの部品に当たらないときだけ
			TouchComponent top = components_.FindLast(c => c.Contains(x, y) && !c.Check(1 | 1024)) ?? components_.FindLast(c => c.Contains(x, y) && !c.Check(1));
			return components_.FindAll(c => c.Contains(x, y) && (c == top || c.Check(1)));
		}

		/** 押下時のコンポーネントに対応する、今のフレームのコンポーネント */
		private TouchComponent Current(TouchComponent pressed)
		{
			foreach (TouchComponent c in components_) {
				if (c.id == pressed.id && c.value == pressed.value) {
					return c;
				}
			}
			return pressed;
		}

		private void Send(int type, TouchComponent c, int x, int y, int dx, int dy)
		{
			TouchEvent e = new TouchEvent(type, c, x, y, dx, dy);
			events_.Add(e);
			OnTouchEvent(e);
		}

		private static int Clamp(int v, int min, int max)
		{
			return v < min ? min : (v > max ? max : v);
		}
	}
}
