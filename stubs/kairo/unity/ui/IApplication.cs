// 代役 (stand-in): kairo フレームワークの IApplication (Unity が毎フレーム呼ぶアプリ本体)。
// プレイヤーが RunCreate → (RunUpdate, RunDraw) を毎フレーム → RunSuspend / RunResume → RunDestroy の順に呼ぶ。
// 画面はキャンバス (Canvas.GetWidth2 x GetHeight2 ピクセル) で、ビューポート (論理の大きさ) をその幅に合わせる。
namespace kairo.unity.ui
{
	public class IApplication
	{
		private static IApplication current_;

		private int[] viewport_ = { 240, 320 };
		private float scaleRatio_ = float.NaN;
		private int resolutionScaleRatio_ = 100;
		private bool terminated_;
		private int orientation_;

		public static IApplication GetCurrentApp()
		{
			return current_;
		}

		/** 今のアプリとして登録する */
		public void Init(IApplication app)
		{
			current_ = app;
		}

		public virtual kairo.unity.form.FormManagerBase GetFormManager()
		{
			return null;
		}

		// ---- ライフサイクル (派生が実装) ----
		protected virtual void OnCreate()
		{
		}

		protected virtual void OnUpdate()
		{
		}

		protected virtual void OnDraw()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnSuspend()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		// ---- プレイヤーから呼ぶ ----
		public void RunCreate()
		{
			OnCreate();
		}

		/** 1 フレームの更新 */
		public void RunUpdate()
		{
			if (terminated_) {
				return;
			}
			OnUpdate();
			// フレームワークのサービス (ゲームの BririlinService: 課金の付与など) も毎フレーム更新する
			if (kairo.unity.system.BririlinBase.GetInstance() != null) {
				kairo.unity.system.BririlinBase.GetInstance().Update();
			}
			// フォームが無くなったらアプリを終える (タイトルの「終了」は RemoveAllForms する)
			if (GetFormManager() != null && GetFormManager().GetFormsNum() == 0) {
				Terminate();
			}
		}

		/** 1 フレームの描画 (描いた文字列は Graphics.GetDrawnStrings, タッチ領域は Canvas.GetTouchAreas で読める) */
		public void RunDraw()
		{
			OnDraw();
		}

		public void RunSuspend()
		{
			OnSuspend();
		}

		public void RunResume()
		{
			kairo.unity.form.FormManagerBase fm = GetFormManager();
			if (fm != null) {
				fm.Resume();
			}
			OnResume();
		}

		public void RunDestroy()
		{
			OnDestroy();
		}

		/** Terminate が呼ばれたか (プレイヤーはループを終える) */
		public bool IsTerminated()
		{
			return terminated_;
		}

		public void Terminate()
		{
			terminated_ = true;
		}

		// ---- 画面 ----
		public void SetViewport(int width, int height)
		{
			viewport_ = new int[] { width, height };
		}

		public int[] GetViewport()
		{
			return viewport_;
		}

		/** 画面 (キャンバス) の幅 */
		public int GetWidth()
		{
			return Canvas.GetInstance().GetWidth2();
		}

		public int GetHeight()
		{
			return Canvas.GetInstance().GetHeight2();
		}

		/** 0 縦向き, 1 横向き */
		public int GetOrientation()
		{
			return GetWidth() > GetHeight() ? 1 : 0;
		}

		/** 向きを固定する (0 縦, 1 横)。画面の大きさはプレイヤーが決めるので覚えるだけ */
		public void SetOrientation(int orientation)
		{
			orientation_ = orientation;
		}

		/** 端末を横に持つ作りか */
		public bool IsSide()
		{
			return false;
		}

		/** ビューポートを画面の幅に合わせる倍率 (%)。SetScaleRatio で固定できる (NaN で自動に戻す) */
		public float GetScaleRatio(bool fit)
		{
			if (!float.IsNaN(scaleRatio_)) {
				return scaleRatio_;
			}
			return GetWidth() * 100f / viewport_[0];
		}

		public void SetScaleRatio(float ratio)
		{
			scaleRatio_ = ratio;
		}

		public void SetResolutionScaleRatio(int ratio)
		{
			resolutionScaleRatio_ = ratio;
		}

		public string GetPackageName()
		{
			return "jp.example.hakoniwa.railway";
		}

		/** UI スレッドで実行する (ここでは呼んだその場で) */
		public object RunOnUiThread(System.Action action, bool wait = false)
		{
			action();
			return null;
		}

		public object RunOnUiThread(System.Func<object> func, bool wait = false)
		{
			return func();
		}
	}
}
