// 代役 (stand-in): kairo フレームワークの Canvas (端末の画面とキー)。
// キーはビットで扱う (1<<16 左, 1<<17 上, 1<<18 右, 1<<19 下, 1<<20 決定, 1<<21 ソフト1, 1<<22 ソフト2 …)。
// 入力 (タッチ, キー) は届いた順に溜め、毎フレームの更新の始め (ProcessInput) にサーフェイスへ配ってからキーの状態を確定する:
//   CheckKeyState  押されている (このフレームにクリックされたものを含む)
//   CheckKeyPulse  このフレームに押された
//   CheckKeyRepeat 押された, または押し続けてリピート間隔を過ぎた (以後 2 フレームごと)
// 画面の大きさ (既定 240x368: 上 320 がゲーム画面, 下がゲームパッド) はプレイヤーが SetScreenSize で変えられる。
using System.Collections.Generic;
using kairo.unity.surface;

namespace kairo.unity.ui
{
	public class Canvas
	{
		// 数量と一覧のページ送り (SubForm 66, 67, 68) は、その矢印のボタンが左 (1 << 16) と右 (1 << 18) のキーを送り、
		// 左で減らし右で増やす (UP_PRESSED で -1, DOWN_PRESSED で +1)
		public const int UP_PRESSED = 1 << 16;
		public const int DOWN_PRESSED = 1 << 18;
		public const int SELECT_PRESSED = 1 << 20;

		/** アプリ側のサーフェイス構成の型 */
		private const string SURFACE_MANAGER_TYPE = "surface.SurfaceManager";

		private static Canvas instance_;

		private int width_ = 240;
		private int height_ = 368;
		private int background_;
		private IApplication display_;
		private SurfaceManagerBase surfaceManager_;
		private Graphics graphics_ = new Graphics();

		// キー
		private int state_;
		private int clickState_;
		private int pulse_;
		private int repeat_;
		private int pendingPulse_;
		private int pendingClick_;
		private int repeatBits_;
		private int[] heldFrames_ = new int[32];
		private int keyRepeatInterval_ = 10;
		private int keyDoubleInterval_ = 4;

		// 溜めた入力: {0, action, x, y} タッチ / {1, bits} キー
		private List<int[]> input_ = new List<int[]>();

		private string[] softLabels_ = new string[4];
		private bool statusBarHeightGot_;
		private bool statusBarPositionGot_;

		private static string lastBrowserUrl_;
		private static int lastVibration_;

		public static Canvas GetInstance()
		{
			if (instance_ == null) {
				instance_ = new Canvas();
			}
			return instance_;
		}

		// ---- 画面 ----
		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		/** 今の向きでの幅 */
		public int GetWidth2()
		{
			return width_;
		}

		public int GetHeight2()
		{
			return height_;
		}

		public void SetBackground(int color)
		{
			background_ = color;
		}

		internal void DrawBackground(Graphics g)
		{
			g.SetColor(background_);
			g.FillRect(0, 0, width_, height_);
		}

		/**
		 * 表示するアプリを決める。サーフェイスがまだ無ければ、アプリ側のサーフェイス構成
		 * (アプリのアセンブリの surface.SurfaceManager.Setup: ゲーム画面とゲームパッドを並べてここに登録する) を呼ぶ。
		 */
		public void SetDisplayCurrent(IApplication app)
		{
			display_ = app;
			if (surfaceManager_ == null) {
				System.Type type = app.GetType().Assembly.GetType(SURFACE_MANAGER_TYPE);
				System.Reflection.MethodInfo setup = type == null ? null : type.GetMethod("Setup", System.Type.EmptyTypes);
				if (setup != null && setup.IsStatic) {
					setup.Invoke(null, null);
				}
			}
		}

		public void SetSurfaceManager(SurfaceManagerBase manager)
		{
			surfaceManager_ = manager;
		}

		public SurfaceManagerBase GetSurfaceManager()
		{
			return surfaceManager_;
		}

		internal Graphics GetGraphics()
		{
			return graphics_;
		}

		/** ステータスバーは無い */
		public int GetStatusBarHeight()
		{
			statusBarHeightGot_ = true;
			return 0;
		}

		public int GetStatusBarPosition()
		{
			statusBarPositionGot_ = true;
			return 0;
		}

		public bool IsGetStatusBarHeight()
		{
			return statusBarHeightGot_;
		}

		public bool IsGetStatusBarPosition()
		{
			return statusBarPositionGot_;
		}

		/** 広告の表示を更新する (広告は出ない) */
		public void UpdateAdMobView()
		{
		}

		// ---- ソフトキー ----
		public void SetSoftLabel(string left, string right, string left2, string right2)
		{
			softLabels_[0] = left;
			softLabels_[1] = right;
			softLabels_[2] = left2;
			softLabels_[3] = right2;
		}

		/** ラベルの表示を更新する (表示は GamePad が毎フレーム描く) */
		public void UpdateSoftLabel()
		{
		}

		public string GetSoftLabelL()
		{
			return softLabels_[0] == null ? "" : softLabels_[0];
		}

		public string GetSoftLabelR()
		{
			return softLabels_[1] == null ? "" : softLabels_[1];
		}

		public string GetSoftLabel(int index)
		{
			return softLabels_[index];
		}

		// ---- キー ----
		public void SetKeyRepeatInterval(int frames)
		{
			keyRepeatInterval_ = frames;
		}

		public void SetKeyDoubleInterval(int frames)
		{
			keyDoubleInterval_ = frames;
		}

		/** 押す。repeat なら押し続けでリピートする */
		public void KeyDown(int bits, bool repeat)
		{
			pendingPulse_ |= bits & ~state_;
			state_ |= bits;
			if (repeat) {
				repeatBits_ |= bits;
			} else {
				repeatBits_ &= ~bits;
			}
		}

		public void KeyUp(int bits)
		{
			state_ &= ~bits;
			repeatBits_ &= ~bits;
		}

		/** 押して離す (次の更新で 1 フレームだけ押された扱い) */
		public void KeyClick(int bits)
		{
			pendingPulse_ |= bits;
			pendingClick_ |= bits;
		}

		public bool CheckKeyState(int bits)
		{
			return ((state_ | clickState_) & bits) != 0;
		}

		public bool CheckKeyPulse(int bits)
		{
			return (pulse_ & bits) != 0;
		}

		public bool CheckKeyRepeat(int bits)
		{
			return (repeat_ & bits) != 0;
		}

		public int GetKeypadState()
		{
			return state_ | clickState_;
		}

		public void ClearKeyBuffer()
		{
			pulse_ = 0;
			repeat_ = 0;
			pendingPulse_ = 0;
			pendingClick_ = 0;
		}

		/** 文字入力 (IME) は無い */
		public void ImeOnBlock(string text, int mode, int lines)
		{
			System.Console.WriteLine("[ime] " + text);
		}

		// ---- 端末 ----
		/** ブラウザで開く (開いたことにして URL を書くだけ)。開けたら true */
		public static bool OpenBrowser(string url)
		{
			lastBrowserUrl_ = url;
			System.Console.WriteLine("[browser] " + url);
			return true;
		}

		public static void Vibrator(int millis)
		{
			lastVibration_ = millis;
		}

		// ---- 入力の配信 (FormManagerBase.Execute の始めに呼ばれる) ----
		internal void ProcessInput()
		{
			int[][] input;
			lock (input_) {
				input = input_.ToArray();
				input_.Clear();
			}
			foreach (int[] e in input) {
				if (e[0] == 0) {
					if (surfaceManager_ != null) {
						surfaceManager_.DispatchMotion(new MotionEvent(e[1], e[2], e[3]));
					}
				} else {
					KeyClick(e[1]);
					if (surfaceManager_ != null) {
						surfaceManager_.DispatchKey(e[1]);
					}
				}
			}
			if (surfaceManager_ != null) {
				surfaceManager_.EndInput();
			}
			// このフレームのキーを確定する
			pulse_ = pendingPulse_;
			clickState_ = pendingClick_;
			pendingPulse_ = 0;
			pendingClick_ = 0;
			repeat_ = pulse_;
			for (int i = 0; i < 32; i++) {
				int bit = 1 << i;
				if ((state_ & repeatBits_ & bit) != 0) {
					heldFrames_[i]++;
					int over = heldFrames_[i] - keyRepeatInterval_;
					if (over >= 0 && over % 2 == 0) {
						repeat_ |= bit;
					}
				} else {
					heldFrames_[i] = 0;
				}
			}
		}

		// ---- プレイヤー用 (端末の入力と同じ経路で届く) ----
		/** 画面の大きさ (ピクセル) */
		public static void SetScreenSize(int width, int height)
		{
			GetInstance().width_ = width;
			GetInstance().height_ = height;
		}

		/** タッチ: action 0 押す, 1 離す, 2 動かす。座標は画面のピクセル */
		public static void Touch(int action, int x, int y)
		{
			Canvas c = GetInstance();
			lock (c.input_) {
				c.input_.Add(new int[] { 0, action, x, y });
			}
		}

		/** キーを押して離す (bits はキーのビット) */
		public static void PressKey(int bits)
		{
			Canvas c = GetInstance();
			lock (c.input_) {
				c.input_.Add(new int[] { 1, bits });
			}
		}

		/** このフレームに登録されたタッチ領域 (画面のピクセル座標) */
		public static List<SurfaceManagerBase.TouchArea> GetTouchAreas()
		{
			SurfaceManagerBase sm = GetInstance().surfaceManager_;
			return sm == null ? new List<SurfaceManagerBase.TouchArea>() : sm.GetTouchAreas();
		}
	}
}
