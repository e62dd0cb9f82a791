/*
 * A placeholder screen that fills the game area with magenta and draws a fixed Japanese message in
 * black near the centre. After a fixed number of updates, it asks the form manager to switch to
 * the boot form held by AppData.
 */
using form;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.ui;
using main;
using UnityEngine;

namespace form
{
	public class DummyForm : MyFormBase
	{
		private int frame_;

		public DummyForm():base(11){
		}

	    //--------------------------------------------------------------------
		public override bool Init()
		{
			base.Init();
			return true;
		}

	    //--------------------------------------------------------------------
//		要オーバライド
		public override bool Update()
		{
			base.Update();

			// The post-increment compares the old count, so the switch first fires on the 62nd
			// update (when frame_ was 61). It then fires again on every later update.
			if(frame_++>60) {
				formMan_.ChangeCurrentForm(main.AppData.GetInstance().frmBoot_);
			}
			return true;
		}

	    //--------------------------------------------------------------------
		public override void Draw(kairo.unity.ui.Graphics g)
		{
			base.Draw(g);
			// base.Draw still runs for an inactive form; only this form's own painting is skipped.
			if(!Active())
				return;

			g.SetColor(255,0,255);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			g.SetColor(0, 0, 0);
			g.DrawString("テスト中です", view_.GetGameWidth()/2, view_.GetGameHeight()/2, 34);


		}
	    //--------------------------------------------------------------------
		public override bool Resume()
		{
			base.Resume();

			return true;
		}
	    //--------------------------------------------------------------------
		public override bool Finish()
		{
			base.Finish();
			return true;
		}


	}
}
