/*
 * Draws image shortcut buttons during a frame and queues each touch area, which RegisterTouches
 * later turns into touch components. A touch event is matched back to its shortcut through that
 * component and spawns a button touch effect using the shortcut's texture. All shortcuts live in
 * one static list, which removeAllShortcuts empties. AddShortcut must therefore run before
 * RegisterTouches, and OnTouchEvent finds nothing until components are registered.
 */
using System;
using java.util;
using kairo.unity.surface;
using kairo.unity.ui;
using data;

namespace main {
	public class Shortcut {
		/// <summary>
		/// One row per Type in enum order: seb index, default frame, width and height, where width
		/// and height are full texture size and halved when drawn.
		/// </summary>
		private static readonly int[][] Textures = {
			new int[] {2, 0, 90, 90},
			new int[] {2, 1,132, 90},
			new int[] {2, 2, 90, 90},
			new int[] {20, 0, 92, 38}
		};

		public class TouchMargin {
			public int left_, right_, top_, bottom_;

			public TouchMargin(int left, int right, int top, int bottom) {
				left_ = left;
				right_ = right;
				top_ = top;
				bottom_ = bottom;
			}
		}

		public enum Type {
			Affinity, Detail, Ok, GameSpeed
		}

		private enum TextureElement {
			Seb, Frame, Width, Height
		}

		private static AppData apdat_ = AppData.GetInstance();
		private static surface.GameView view_ = surface.GameView.GetInstance();
		private static Vector<Shortcut> shortcuts_ = new Vector<Shortcut>();

		private Type type_;
		private object[] delayTouch_;
		private TouchComponent component_;
		private TouchMargin margin_;
		private int frame_;
		private bool scale_;

		private Shortcut(Type type, object[] delayTouch, int frame, bool scale, TouchMargin margin) {
			type_ = type;
			delayTouch_ = delayTouch;
			frame_ = frame;
			scale_ = scale;
			margin_ = margin;
		}

		public static TouchMargin CreateTouchMargin(int left, int right, int top, int bottom) {
			return new TouchMargin(left, right, top, bottom);
		}

		public static void AddShortcut(Graphics g, Type type, int x, int y, int key, bool scaling = false, TouchMargin margin = null) {
			int[] tex = Textures[(int) type];
			int frame = tex[(int) TextureElement.Frame];
			AddShortcut(g, type, x, y, key, frame, scaling, margin);
		}

		/// <summary>
		/// The image is drawn at half size with unscaled coordinates. Only the touch area is
		/// scaled, by the form scale and the view ratio together. For example 200 and 50 percent
		/// give 100, leaving it unchanged. Bit 65536 is OR'd into the touch key.
		/// </summary>
		public static void AddShortcut(Graphics g, Type type, int x, int y, int key, int frame, bool scaling = false, TouchMargin margin = null) {
			int[] tex = Textures[(int) type];
			int seb = tex[(int) TextureElement.Seb];
			int width = tex[(int) TextureElement.Width] / 2;
			int height = tex[(int) TextureElement.Height] / 2;
			//ゲーム画面表示サイズは縮尺をかける
			apdat_.DrawSebScale(g, x, y, apdat_.resGame2_.seb[seb], frame, width, height);
			if (scaling) {
				int frmScale = apdat_.frmGame_.scale_;
				int resRatio = (int) view_.GetScaleRatio();
				int finalScale = frmScale * resRatio / 100;
				x = x * finalScale / 100;
				y = y * finalScale / 100;
				width = width * finalScale / 100;
				height = height * finalScale / 100;
			}
			shortcuts_.Add(new Shortcut(type, new object[] {g, 5, x, y, width, height, 65536 | key}, frame, scaling, margin));
		}

		/// <summary>
		/// Each call creates fresh components for every queued shortcut and overwrites component_;
		/// a margin adds touch padding only when given.
		/// </summary>
		public static void RegisterTouches() {
			foreach (Shortcut shortcut in shortcuts_) {
				object[] param = shortcut.delayTouch_;
				TouchMargin margin = shortcut.margin_;
				TouchOption option = null;
				if(margin != null){
					option = TouchOption.Create().Margin(margin.left_, margin.right_, margin.top_, margin.bottom_);
				}
				shortcut.component_ = surface.GameView.AddTouch((Graphics) param[0], (int) param[1], (int) param[2], (int) param[3], (int) param[4], (int) param[5], (int) param[6], option);
			}
		}

		/// <summary>
		/// フォームが切り替わったタイミング等で呼び出し
		/// </summary>
		public static void removeAllShortcuts() {
			shortcuts_.RemoveAllElements();
		}

		/// <summary>
		/// Only type 5 events create an effect. It is built from the full texture size, the
		/// sprite's elements 2 and 3, and a half-size centre. For scaling shortcuts that centre is
		/// scaled by the form scale alone.
		/// </summary>
		public static void OnTouchEvent(TouchEvent e) {
			TouchComponent component = e.component;
			Shortcut shortcut = searchShortcut(component);
			if (shortcut == null) {
				return;
			}
			if (e.type == 5) {
				//タッチエフェクト
				int[] tex = Textures[(int) shortcut.type_];
				int seb = tex[(int) TextureElement.Seb];
				int width = tex[(int) TextureElement.Width];
				int height = tex[(int) TextureElement.Height];
				int frame = shortcut.frame_;
				Seb s = apdat_.resGame2_.seb[seb];
				int[] sprite = s.GetSprite(frame, 0);
				int imageNo = sprite[1];
				Image image = apdat_.resGame2_.img[imageNo];
				float[] prop = {
					width / 2, height / 2,
					sprite[2], sprite[3],
					width,     height
				};
				//ゲーム画面表示サイズは縮尺をかける
				if (shortcut.scale_) {
					prop[0] = prop[0] * apdat_.frmGame_.scale_ / 100f;
					prop[1] = prop[1] * apdat_.frmGame_.scale_ / 100f;
				}
				surface.TouchEffect effect = view_.AddEffect(surface.TouchEffect.ID_BUTTON, component.x, component.y, -1, null);
				effect.arg_ = new object[] { image , prop };
			}
		}

		/// <summary>
		/// Matches by reference and returns the first shortcut holding that component, or null.
		/// </summary>
		private static Shortcut searchShortcut(TouchComponent component) {
			foreach (Shortcut shortcut in shortcuts_) {
				if (shortcut.component_ == component) {
					return shortcut;
				}
			}
			return null;
		}
	}
}
