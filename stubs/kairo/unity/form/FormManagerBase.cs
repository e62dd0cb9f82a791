// 代役 (stand-in): kairo フレームワークの FormManagerBase。フォームのスタックを持ち、毎フレームの更新 (Execute) と描画 (OnDraw) を回す。
// 更新: 入力の配信 → PreUpdate → 最前面のフォームの Update → Updated。フォームが無いフレームは何もしない。
// 描画の前にもう一度 Execute が呼ばれたら (ゲームが自分でフレームを回す: SpForm.Show)、それは次のフレーム:
// プレイヤー (SetNextFrame) が今のフレームを描き、次のフレームの入力を渡してから進む。
// 描画: PreDraw → サーフェイス (GameView が Draw(g) を呼ぶ) → Drawn。フォームは下から順にすべて描く。
using java.util;
using kairo.unity.surface;
using kairo.unity.ui;

namespace kairo.unity.form
{
	public class FormManagerBase
	{
		protected Vector<FormBase> formStack_ = new Vector<FormBase>();
		/** 今処理 (描画) しているフォーム */
		protected FormBase currentForm_;
		/** 次の描画で全フォームを描き直す要求 */
		protected bool drawall_;
		private bool pause_;
		/** この描画の前に Execute したか */
		private bool executed_;
		private static System.Action nextFrame_;

		// ---- スタック ----
		public FormBase GetTopForm()
		{
			if (formStack_.Size() == 0) {
				return null;
			}
			return formStack_.LastElement();
		}

		public FormBase GetCurrentForm()
		{
			return currentForm_;
		}

		public FormBase GetForm(int index)
		{
			return formStack_.ElementAt(index);
		}

		public int GetFormsNum()
		{
			return formStack_.Size();
		}

		public int GetFormIndex(FormBase form)
		{
			return formStack_.IndexOf(form);
		}

		public bool Push(FormBase form)
		{
			// 積んだフォームをもう一度積む呼び方がある (ExecuteScript が積んだ結果を GameForm も積む): 二重には積まない
			if (formStack_.Contains(form)) {
				return true;
			}
			formStack_.Add(form);
			form.alive_ = true;
			form.Init();
			if (GetTopForm() == form) {
				form.ApplySoftLabel();
			}
			return true;
		}

		/** form の下に next を積む (init なら初期化する)。上に積んだフォームと同じく生きている */
		public bool Push(FormBase form, FormBase next, bool init)
		{
			int index = formStack_.IndexOf(form);
			formStack_.InsertElementAt(next, index < 0 ? formStack_.Size() : index);
			next.alive_ = true;
			if (init) {
				next.Init();
			}
			return true;
		}

		/** 最前面を外す */
		public bool Pop()
		{
			return Pop(GetTopForm());
		}

		/** form を外し (Finish が true のとき)、最前面に戻ったフォームを Resume する */
		public bool Pop(FormBase form)
		{
			if (form == null || !formStack_.Contains(form)) {
				return false;
			}
			bool top = GetTopForm() == form;
			if (!form.Finish()) {
				return false;
			}
			formStack_.Remove(form);
			form.alive_ = false;
			if (top && GetTopForm() != null) {
				GetTopForm().Resume();
			}
			return true;
		}

		/** スタックを空にしてから form だけを積む */
		public bool ChangeCurrentForm(FormBase form)
		{
			RemoveAllForms();
			return Push(form);
		}

		public bool RemoveAllForms()
		{
			while (formStack_.Size() > 0) {
				FormBase form = formStack_.LastElement();
				form.Finish();
				formStack_.Remove(form);
				form.alive_ = false;
			}
			currentForm_ = null;
			return true;
		}

		public void SetPause(bool pause)
		{
			pause_ = pause;
		}

		public bool IsPause()
		{
			return pause_;
		}

		/** 次の描画で全フォームを描き直す */
		public void DrawAllForms()
		{
			drawall_ = true;
		}

		// ---- 更新 ----
		/** 1 フレームの更新 */
		public void Execute()
		{
			if (executed_ && nextFrame_ != null) {
				nextFrame_();
			}
			executed_ = true;
			if (GetFormsNum() == 0) {
				return;
			}
			Canvas.GetInstance().ProcessInput();
			PreUpdate();
			FormBase top = GetTopForm();
			if (top != null) {
				currentForm_ = top;
				try {
					top.Update();
				} finally {
					currentForm_ = null;
				}
			}
			Updated();
		}

		/** プレイヤー用: ゲームが自分で回すフレームの区切りで呼ぶ処理 (今のフレームを描き、次のフレームの入力を渡す) */
		public static void SetNextFrame(System.Action nextFrame)
		{
			nextFrame_ = nextFrame;
		}

		protected virtual void PreUpdate()
		{
		}

		protected virtual void Updated()
		{
		}

		/** アプリの復帰 */
		public virtual void Resume()
		{
			FormBase top = GetTopForm();
			if (top != null) {
				top.Resume();
			}
		}

		// ---- 描画 ----
		/** 1 フレームの描画 */
		public void OnDraw()
		{
			Canvas canvas = Canvas.GetInstance();
			Graphics g = canvas.GetGraphics();
			executed_ = false;
			Graphics.ClearDrawnStrings();
			g.ResetState();
			PreDraw();
			try {
				canvas.DrawBackground(g);
				Offscreen.RenderAll();
				SurfaceManagerBase sm = canvas.GetSurfaceManager();
				if (sm != null) {
					sm.Draw(g);
				} else {
					Draw(g);
				}
			} finally {
				drawall_ = false;
			}
			Drawn();
		}

		/** スタックのフォームを下から順に描く */
		public void Draw(Graphics g)
		{
			FormBase[] forms = formStack_.ToArray();
			try {
				foreach (FormBase form in forms) {
					currentForm_ = form;
					form.Draw(g);
				}
			} finally {
				currentForm_ = null;
			}
		}

		protected virtual void PreDraw()
		{
		}

		protected virtual void Drawn()
		{
		}
	}
}
