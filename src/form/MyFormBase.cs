using System;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using game;
using main;
using surface;

namespace form
{
	/// <summary>
	/// ゲームのフォームの共通基底。
	/// フォームが使う共通のフィールド(apdat_, canvas_, view_ ...)、フォームの積み下ろし、
	/// 文言(LT/LF/YEN)、ウィンドウ描画とタッチ値の既定動作を持つ。
	/// </summary>
	public class MyFormBase : FormBase
	{
		/// <summary>フォームの種類 (TitleForm の id)</summary>
		public enum ActiveType
		{
			Normal = 1,
		}

		// DrawWindow のフラグ
		public const int WNDFLAG_BOX = 1;
		public const int WNDFLAG_LEFT_ARW = 2;
		public const int WNDFLAG_RIGHT_ARW = 4;
		// DrawWindow の戻り値の添字
		public const int WNDRET_LEFT = 0;
		public const int WNDRET_TOP = 1;
		public const int WNDRET_RIGHT = 2;
		public const int WNDRET_BOTTOM = 3;
		public const int WNDRET_BOX_LEFT = 4;
		public const int WNDRET_BOX_TOP = 5;
		public const int WNDRET_BOX_RIGHT = 7;	// 設定画面の定数の枠 {.., 24, 212, 104, 10} で 212 が右端
		public const int WNDRET_BOX_BOTTOM = 6;
		public const int WNDRET_BOX_WIDTH = 8;
		public const int WNDRET_BOX_END = 9;

		/// <summary>タッチ値の種類: 下位 16 ビットのキーをクリックする</summary>
		private const int TOUCH_TYPE_KEY_CLICK = 0x10000;
		/// <summary>ウィンドウのタイトル帯の高さ</summary>
		private const int TITLE_HEIGHT = 15;

		public AppData apdat_;
		public Canvas canvas_;
		public GameView view_;
		public FormManager formMan_;
		public IApplication app_;
		public SubForm dialog_;
		/// <summary>フォームの結果(ダイアログの選択など)</summary>
		public int result_ = -1;	// -1: 選ばずに閉じた
		/// <summary>Push(form, method) の呼び返し</summary>
		public delegate void PopMethod(int result);
		private FormBase pushedForm_;
		private PopMethod popMethod_;

		public MyFormBase(int id) : base(id)
		{
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			view_ = GameView.GetInstance();
			formMan_ = FormManager.GetInstance();
			app_ = IApplication.GetCurrentApp();
		}

		//-----------------------------------------------------------------
		// 上書きするもの (Init/Update/Draw/Finish/CheckMainWindow/OnTouchEvent は FormBase の既定のまま)
		//-----------------------------------------------------------------
		/// <summary>積んだフォームが閉じていれば、その結果で呼び返す</summary>
		public override bool Resume()
		{
			if (popMethod_ != null && !pushedForm_.IsAlive())
			{
				PopMethod method = popMethod_;
				popMethod_ = null;
				MyFormBase pushed = pushedForm_ as MyFormBase;
				method(pushed == null ? 0 : pushed.result_);
			}
			return base.Resume();
		}

		/// <summary>既定: 種類 0x10000 は「キー n をクリック」, 設定項目の種類はその設定</summary>
		public override void SetTouchValue(int type, int value)
		{
			if (type == TOUCH_TYPE_KEY_CLICK)
			{
				canvas_.KeyClick(1 << value);
			}
			else
			{
				SubForm.SetConfigTouchValue(type, value);	// 設定画面の項目
			}
		}

		public override int GetTouchValue(int type, int index)
		{
			return SubForm.GetConfigTouchValue(type, out int value) ? value : -1;
		}

		//-----------------------------------------------------------------
		// フォームの積み下ろし
		//-----------------------------------------------------------------
		public bool Push(FormBase form)
		{
			// 最前面でないフォームが積むときは自分のすぐ上に積む (年度末: 年間報告書 → ランキング → 駅選択の順に出る)
			int index = formMan_.GetFormIndex(this);
			if (index >= 0 && index < formMan_.GetFormsNum() - 1 && formMan_.GetFormIndex(form) < 0)
			{
				return formMan_.Push(formMan_.GetForm(index + 1), form, true);
			}
			return formMan_.Push(form);
		}

		/// <summary>メッセージダイアログを出す</summary>
		public bool Push(string text)
		{
			return Push(text, "了解");
		}

		public bool Push(string text, string buttons)
		{
			dialog_ = SubForm.MakeDialog(text, buttons, 0, "メッセージ");
			return Push(dialog_);
		}

		/// <summary>結果を付けて自分を閉じる</summary>
		public bool Pop(int result)
		{
			result_ = result;
			return Pop();
		}

		/// <summary>form を積み、閉じたときに結果で method を呼ぶ</summary>
		public bool Push(FormBase form, PopMethod method)
		{
			pushedForm_ = form;
			popMethod_ = method;
			return Push(form);
		}

		/// <summary>ソフトキーを softLabels_ の番号で付ける(-1 はなし)</summary>
		public void SetSoftLabel(int left, int right, int left2 = -1, int right2 = -1)
		{
			SetSoftLabel(SoftLabel(left), SoftLabel(right), SoftLabel(left2), SoftLabel(right2));
		}

		private static string SoftLabel(int index)
		{
			return index < 0 ? null : AppData.softLabels_[index];
		}

		public SubForm MakeDialog(string text, string buttons, int defaultSelect, string title)
		{
			return SubForm.MakeDialog(text, buttons, defaultSelect, title);
		}

		public static SubForm CreateCameraMove(int[] cursorTargetPos, SubForm.CameraMovedMethod cameraMovedMethod)
		{
			return SubForm.CreateCameraMove(cursorTargetPos, cameraMovedMethod);
		}

		//-----------------------------------------------------------------
		// 文言
		//-----------------------------------------------------------------
		public static bool Jp()
		{
			return Language.Japanese();
		}

		public static bool En()
		{
			return !Language.Japanese();
		}

		public static string LT(string text)
		{
			return AppData.LT(text);
		}

		public static string LT(string text, string args)
		{
			return AppData.LT(text, args);
		}

		public static string LT(string text, long arg)
		{
			return AppData.LT(text, arg);
		}

		/// <summary>他言語用の文字配置の指定(日本語では使わない)</summary>
		public static string LF(string layout)
		{
			return Jp() ? "" : layout;
		}

		public static string YEN(long value)
		{
			return AppData.YEN(value);
		}

		public static string YEN(string unit, long value)
		{
			return AppData.YEN(unit, value);
		}

		public static string YEN(string unit, long value, bool comma)
		{
			return AppData.YEN(unit, value, comma);
		}

		public static string Comma(long value)
		{
			return AppData.Comma(value);
		}

		/// <summary>0 で桁埋めした数字</summary>
		public string Format(int value, int digits)
		{
			string s = "" + value;
			while (s.Length < digits)
			{
				s = "0" + s;
			}
			return s;
		}

		public static int Color(int r, int g, int b)
		{
			return Graphics.GetColorOfRGB(r, g, b);
		}

		public static int Color(int r, int g, int b, int a)
		{
			return Graphics.GetColorOfRGB(r, g, b, a);
		}

		/// <summary>階の表記 (例: B1F, 2F)</summary>
		public static string MakeFloorStr(Map map, int floor, string prefix, string suffix)
		{
			return AppData.GetInstance().MakeFloorStr(map, floor, LT(prefix), LT(suffix));
		}

		/// <summary>階の表記 (例: 地下1階, 2階)</summary>
		public static string MakeFloorStr2(int floor)
		{
			AppData apdat = AppData.GetInstance();
			if (Jp())
			{
				return MakeFloorStr(apdat.map_, floor, "地下", "階");
			}
			int fl = apdat.mapList_[apdat.map_.dataId_].bottomFloor_ + floor;
			if (fl >= 0)
			{
				fl++;
			}
			if (floor >= apdat.map_.GetGroundFloorIndex())
			{
				return LT("階") + " " + fl;
			}
			return LT("地下") + " " + LT("階") + " " + Math.Abs(fl);
		}

		//-----------------------------------------------------------------
		// ウィンドウ
		//-----------------------------------------------------------------
		public int[] DrawWindow(Graphics g, int w, int h, string title, int marginX, int marginTop, int marginBottom, int flag)
		{
			return DrawWindow(g, w, h, title, marginX, marginTop, marginBottom, 0, flag, 0, 0);
		}

		public int[] DrawWindow(Graphics g, int w, int h, string title, int marginX, int marginTop, int marginBottom, int flag, int page, int pageMax)
		{
			return DrawWindow(g, w, h, title, marginX, marginTop, marginBottom, 0, flag, page, pageMax);
		}

		/// <param name="dim">背景を暗くする割合(%)</param>
		public int[] DrawWindow(Graphics g, int w, int h, string title, int marginX, int marginTop, int marginBottom, int dim, int flag)
		{
			return DrawWindow(g, w, h, title, marginX, marginTop, marginBottom, dim, flag, 0, 0);
		}

		/// <summary>
		/// 240x240 の中央に枠付きウィンドウを描き、枠と中の箱の位置を返す(WNDRET_*)。
		/// </summary>
		private int[] DrawWindow(Graphics g, int w, int h, string title, int marginX, int marginTop, int marginBottom,
			int dim, int flag, int page, int pageMax)
		{
			if (dim > 0)
			{
				g.SetColor(Color(0, 0, 0, dim * 255 / 100));
				g.FillRect(-g.GetOriginX(), -g.GetOriginY(), view_.GetGameWidth(), view_.GetGameHeight());
			}
			int[] ret = new int[WNDRET_BOX_END];
			ret[WNDRET_LEFT] = 120 - w / 2;
			ret[WNDRET_TOP] = 120 - h / 2 + TITLE_HEIGHT;
			ret[WNDRET_RIGHT] = ret[WNDRET_LEFT] + w;
			ret[WNDRET_BOTTOM] = ret[WNDRET_TOP] + h - TITLE_HEIGHT;
			ret[WNDRET_BOX_LEFT] = ret[WNDRET_LEFT] + marginX;
			ret[WNDRET_BOX_RIGHT] = ret[WNDRET_RIGHT] - marginX;
			ret[WNDRET_BOX_TOP] = ret[WNDRET_TOP] + marginTop;
			ret[WNDRET_BOX_BOTTOM] = ret[WNDRET_BOTTOM] - marginBottom;
			ret[WNDRET_BOX_WIDTH] = ret[WNDRET_BOX_RIGHT] - ret[WNDRET_BOX_LEFT];

			int top = ret[WNDRET_TOP] - TITLE_HEIGHT;
			AppData.DrawShadedBox(g, ret[WNDRET_LEFT], top, w, h,
				Color(77, 62, 56, 255), Color(236, 224, 203, 255), Color(174, 158, 137, 255));
			g.SetColor(Color(30, 30, 30, 255));
			g.DrawString(title, 120, top + 2, Graphics.HCENTER);
			if (pageMax > 1)
			{
				g.DrawString((page + 1) + "/" + pageMax, ret[WNDRET_RIGHT] - 4, top + 2, Graphics.RIGHT);
			}
			if ((flag & WNDFLAG_BOX) != 0)
			{
				g.SetColor(Color(254, 242, 222, 255));
				g.FillRect(ret[WNDRET_BOX_LEFT], ret[WNDRET_BOX_TOP], ret[WNDRET_BOX_WIDTH], ret[WNDRET_BOX_BOTTOM] - ret[WNDRET_BOX_TOP]);
			}
			// ページ送りの矢印(左キー 1<<16 / 右キー 1<<18)
			int arrowY = (ret[WNDRET_TOP] + ret[WNDRET_BOTTOM]) / 2 - 8;
			if ((flag & WNDFLAG_LEFT_ARW) != 0 || pageMax > 1)
			{
				g.DrawString("◀", ret[WNDRET_LEFT] - 2, arrowY, Graphics.RIGHT);
				GameView.AddTouch(g, 1, ret[WNDRET_LEFT] - 18, arrowY, 16, 16, 16);
			}
			if ((flag & WNDFLAG_RIGHT_ARW) != 0 || pageMax > 1)
			{
				g.DrawString("▶", ret[WNDRET_RIGHT] + 2, arrowY);
				GameView.AddTouch(g, 1, ret[WNDRET_RIGHT] + 2, arrowY, 16, 16, 18);
			}
			return ret;
		}

		/// <summary>箱の下(ボタン欄)の文字の y</summary>
		public int GetBoxFooterY(int boxBottom)
		{
			return boxBottom + 5;
		}
	}
}
