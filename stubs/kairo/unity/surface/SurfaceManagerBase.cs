// 代役 (stand-in): kairo フレームワークの SurfaceManagerBase。キャンバス上のサーフェイスを並べ、描画とタッチの配信をまとめる。
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.surface
{
	public class SurfaceManagerBase
	{
		/** タッチ領域 (プレイヤー用): キャンバスのピクセル座標 */
		public struct TouchArea
		{
			public int id;
			public int x;
			public int y;
			public int w;
			public int h;
			public int value;
			public string surface;
		}

		protected List<SurfaceBase> surfaceList_ = new List<SurfaceBase>();
		private int layoutWidth_ = -1;
		private int layoutHeight_ = -1;

		/** サーフェイスの配置を決める (派生で実装) */
		public virtual void AdjustSurfaceLayout()
		{
		}

		/** キャンバスの大きさ (向き) が変わっていれば配置し直す */
		public void CheckScreenRotation()
		{
			Canvas canvas = Canvas.GetInstance();
			if (canvas.GetWidth2() != layoutWidth_ || canvas.GetHeight2() != layoutHeight_) {
				AdjustSurfaceLayout();
				foreach (SurfaceBase s in surfaceList_) {
					s.RotateClear();
				}
				if (IsLaidOut()) {
					layoutWidth_ = canvas.GetWidth2();
					layoutHeight_ = canvas.GetHeight2();
				}
			}
		}

		private bool IsLaidOut()
		{
			foreach (SurfaceBase s in surfaceList_) {
				if (s.IsGameSurface() && s.GetWidth() > 0 && s.GetHeight() > 0) {
					return true;
				}
			}
			return false;
		}

		/** 各サーフェイスを描き (描画中にタッチ領域が登録される)、タッチ領域を重ねる */
		public virtual void Draw(Graphics g)
		{
			CheckScreenRotation();
			foreach (SurfaceBase s in surfaceList_.ToArray()) {
				g.ResetState();
				s.BeginTouchRegist(g);
				try {
					s.Draw(g);
				} finally {
					s.EndTouchRegist(g);
				}
			}
			g.ResetState();
			DrawComponents(g);
		}

		/** タッチ領域を枠で示す (確認用) */
		public virtual void DrawComponents(Graphics g)
		{
			int color = g.GetColor();
			g.SetColor(255, 0, 0);
			foreach (SurfaceBase s in surfaceList_) {
				for (int i = 0; i < s.GetComponentLength(); i++) {
					TouchComponent c = s.GetComponent(i);
					float r = s.GetScaleRatio() / 100f;
					g.DrawRect(s.GetX() + c.x * r, s.GetY() + c.y * r, c.width * r, c.height * r);
				}
			}
			g.SetColor(color);
		}

		/** 端末のタッチを全サーフェイスへ配る (各サーフェイスが自分の領域に当てる) */
		internal void DispatchMotion(MotionEvent evt)
		{
			foreach (SurfaceBase s in surfaceList_.ToArray()) {
				bool inside = s.GetX() <= evt.GetX() && evt.GetX() < s.GetX() + s.GetWidth()
					&& s.GetY() <= evt.GetY() && evt.GetY() < s.GetY() + s.GetHeight();
				if (evt.GetAction() != MotionEvent.ACTION_DOWN || inside) {
					s.OnReceiveTouchEvent(evt);
				}
			}
		}

		/** フレームの入力処理の終わり: 押し続けの通知を出して片付ける */
		internal void EndInput()
		{
			foreach (SurfaceBase s in surfaceList_.ToArray()) {
				s.Repeat();
				s.DoEnd();
			}
		}

		internal void DispatchKey(int key)
		{
			foreach (SurfaceBase s in surfaceList_.ToArray()) {
				s.OnKeyDown(key);
			}
		}

		/** このフレームに登録されたタッチ領域 (プレイヤー用) */
		public List<TouchArea> GetTouchAreas()
		{
			List<TouchArea> list = new List<TouchArea>();
			foreach (SurfaceBase s in surfaceList_) {
				float r = s.GetScaleRatio() / 100f;
				for (int i = 0; i < s.GetComponentLength(); i++) {
					TouchComponent c = s.GetComponent(i);
					TouchArea a = new TouchArea();
					a.id = c.id;
					a.x = s.GetX() + (int)(c.x * r);
					a.y = s.GetY() + (int)(c.y * r);
					a.w = (int)(c.width * r);
					a.h = (int)(c.height * r);
					a.value = c.value;
					a.surface = s.GetType().Name;
					list.Add(a);
				}
			}
			return list;
		}
	}
}
