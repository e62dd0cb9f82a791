// 代役 (stand-in): kairo フレームワークの FormBase。FormManagerBase のスタックに積まれる画面 (フォーム) の土台。
// Init (積まれた時), Update (最前面のときに毎フレーム), Draw (毎フレーム, 下から順に), Resume (上が外れて最前面に戻った時),
// Finish (外される時。false なら外さない)。Active は最前面 (更新を受ける) か。タッチの値 (TouchValueAccessor), 先に受けるタッチ (OnTouchEvent), ソフトキーのラベルを持つ。
using kairo.unity.surface;
using kairo.unity.ui;

namespace kairo.unity.form
{
	public class FormBase : TouchValueAccessor
	{
		private int id_;
		private string[] softLabels_ = new string[4];
		/** 積まれていて外されていない */
		internal bool alive_;

		public FormBase(int id)
		{
			id_ = id;
		}

		public int GetId()
		{
			return id_;
		}

		public virtual bool Init()
		{
			return true;
		}

		public virtual bool Update()
		{
			return true;
		}

		public virtual void Draw(Graphics g)
		{
		}

		public virtual bool Resume()
		{
			ApplySoftLabel();
			return true;
		}

		public virtual bool Finish()
		{
			return true;
		}

		/** メインウィンドウ (スレッドを持つ画面) か */
		public virtual bool CheckMainWindow()
		{
			return false;
		}

		/** スタックに積まれているか */
		public bool IsAlive()
		{
			return alive_;
		}

		/** 自分をスタックから外す */
		public bool Pop()
		{
			IApplication app = IApplication.GetCurrentApp();
			FormManagerBase fm = app == null ? null : app.GetFormManager();
			return fm != null && fm.Pop(this);
		}

		/** 最前面 (更新され操作を受ける) フォームか */
		public bool Active()
		{
			IApplication app = IApplication.GetCurrentApp();
			FormManagerBase fm = app == null ? null : app.GetFormManager();
			return fm != null && fm.GetTopForm() == this;
		}

		/** GameView に届いたタッチを先に受ける。false ならそこで処理済み */
		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		public virtual int GetTouchValue(int type, int index)
		{
			return 0;
		}

		public virtual void SetTouchValue(int type, int value)
		{
		}

		/** ソフトキーのラベル (左, 右, 左2, 右2)。最前面ならキャンバスにも出す */
		public void SetSoftLabel(string left, string right, string left2 = null, string right2 = null)
		{
			softLabels_[0] = left;
			softLabels_[1] = right;
			softLabels_[2] = left2;
			softLabels_[3] = right2;
			if (Active()) {
				ApplySoftLabel();
			}
		}

		public string GetLeftSoftLabel()
		{
			return softLabels_[0];
		}

		internal void ApplySoftLabel()
		{
			Canvas.GetInstance().SetSoftLabel(softLabels_[0], softLabels_[1], softLabels_[2], softLabels_[3]);
		}
	}
}
