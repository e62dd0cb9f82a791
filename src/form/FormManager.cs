/*
 * Wraps the base form loop with per-frame work. PreUpdate and Updated time the update phase, hold
 * each frame to a target rate, count the real frames per second, step a vibration state machine
 * and check an ad time limit. PreDraw and Drawn time the draw phase and then run a screen capture
 * queued by Capture once. startTime_ is shared by both phases, so each Pre call must come before
 * its matching post call. Other members inspect or edit formStack_ or keep a separate temporary
 * stack.
 */
using form;
using kairo.unity.form;
using main;
using System;
using java.lang;
using java.util;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.common.cfg;


namespace form
{
	public class FormManager : FormManagerBase
	{
		//フレームレート管理用フィールド
		private long oldTime_;
		private long fpsTime_;
		private bool fpsUnlimited_;
		private int tagFps_;
		private int fps_;
		private int  frameCount_;
		// vibrator
		private int vibeTime_; //振動時間
		private int vibeFlag_; //振動フラグ
		private long startTime_;
		private int lastTopFormId_;
		private System.Collections.Generic.Stack<kairo.unity.form.FormBase> tmpStack_;

        //--------------------------------------------------------------------
		internal FormManager()
		{
			oldTime_ =  java.lang.JSystem.CurrentTimeMillis();
            // The rate is stored plus one, so 20 becomes 21 and a frame lasts 1000 / 21 = 47 ms.
            SetTargetFps(20);
            fps_ = 1;
			lastTopFormId_ = -1;
			tmpStack_ = new System.Collections.Generic.Stack<FormBase>();
		}

		private static FormManager instance_ = null;

        //--------------------------------------------------------------------
        //インスタンスの取得
        public static FormManager GetInstance() {
            if (instance_ == null) {
                instance_ = new FormManager();
            }
            return instance_;
        }

        //--------------------------------------------------------------------
		public override void Resume()
		{
			base.Resume();
		}

        protected override void PreUpdate() {
            base.PreUpdate();

            FormBase topForm = GetTopForm();
            // A top form with id 4 is cast to SubForm; when the previous frame's top form had id 2
            // and this one's type_ is 0, its touchInvalidTime_ is set to now.
            if (topForm.GetId() == 4) {
                SubForm sf = (SubForm)topForm;
                if (lastTopFormId_ == 2 && sf.type_ == 0) {
                    sf.touchInvalidTime_ = java.lang.JSystem.CurrentTimeMillis();
                }
            }
            lastTopFormId_ = topForm.GetId();

            // PreDraw overwrites startTime_, so Updated must read it before drawing starts.
            startTime_ = java.lang.JSystem.CurrentTimeMillis();
        }

        //--------------------------------------------------------------------
        protected override void Updated()
		{
            AppData app = AppData.GetInstance();
            AppData.updateTime_ = java.lang.JSystem.CurrentTimeMillis() - startTime_;
            int  currentFps = tagFps_;

            app.PlaySeFinal();
            //----------
            if (Config.DEBUG_SLOW && Canvas.GetInstance().CheckKeyState(1024)) {
                // With the debug flag on and key bit 1024 held, the wait stretches to 1000 / 1 =
                // 1000 ms.
                currentFps = 1;
            }
            //-----------
            int frameTime = 1000 / currentFps;

            if (!fpsUnlimited_) {

                try {
                    Canvas canvas = Canvas.GetInstance();
                    SurfaceManagerBase surfaceM = canvas.GetSurfaceManager();
                    while (true) {
                        // Spins while elapsed time is in [0, frameTime); a negative gap, from a
                        // clock that moved back, ends the wait at once, and any exception ends it
                        // silently.
                        if (0 <= java.lang.JSystem.CurrentTimeMillis() - oldTime_ && java.lang.JSystem.CurrentTimeMillis() - oldTime_ < frameTime) {
                            java.lang.JThread.Sleep(0);

                            //バッググラウンドからの復帰時、Forｍで画面回転先を判定する
                            surfaceM.CheckScreenRotation();
                        } else {
                            break;
                        }
                    }

                } catch (System.Exception e) {
                }
            }

			oldTime_ =  java.lang.JSystem.CurrentTimeMillis();

			// Measured from the oldTime_ set on the line above; a negative value is replaced by
			// frameTime.
			long latestFpsTime = java.lang.JSystem.CurrentTimeMillis() - oldTime_;
			if(latestFpsTime<0){
				latestFpsTime = frameTime;
			}
			// Frames are counted inside one-second windows; when a window closes, fps_ takes the
			// count, never less than 1.
			if (java.lang.JSystem.CurrentTimeMillis() - this.fpsTime_ >= 1000) {
				fps_ = frameCount_;
				if(fps_<=0){
					fps_ = 1;
				}
				frameCount_ = 0;
				fpsTime_ =  java.lang.JSystem.CurrentTimeMillis();
			}else{
				frameCount_++;
			}

			// State 1 starts the vibrator for 100 ms and moves to 2; state 2 subtracts each
			// frame's time from vibeTime_ and returns to 0 once it reaches zero.
			// StartVibrator(300) begins this cycle.
			int flag = vibeFlag_;
			if(flag == 1) {
				Canvas.Vibrator(100);
				vibeFlag_ = 2;
			} else if(flag == 2) {
				vibeTime_ -= (int)latestFpsTime;
				if(vibeTime_ <= 0) {
					vibeFlag_ = 0;
					vibeTime_ = 0;
				}
			}
			// Once the ad time reaches AD_TIME_MILLIS, ads are switched off and saved as 1 in slot
			// 20 of sysSave_.ints.
			if(app.sysSave_!=null && app.IsAdEnabled() && app.GetAdElapsedTimeMillis()>=AppData.AD_TIME_MILLIS) {
				Config.ADMOB_ENABLE = false;
				app.sysSave_.ints[20] = 1;
				app.SaveSystem();
			}

			base.Updated();
		}

		protected override void PreDraw() {
			base.PreDraw();
			startTime_ = java.lang.JSystem.CurrentTimeMillis();
		}

		protected override void Drawn() {
			base.Drawn();
			AppData.drawTime_ = java.lang.JSystem.CurrentTimeMillis() - startTime_;
			// The action is cleared before it runs, so it runs once, and a Capture called from
			// inside it waits for the next frame.
			System.Action capture = capture_;
			capture_ = null;
			if (capture != null) {
				capture();
			}
		}

		public int GetFps()
		{
			return fps_;
		}

		public void StartVibrator( int ms ) {
			vibeFlag_ = 1;
			vibeTime_ = ms;
		}
		public void StopVibrator(){
			vibeFlag_ = 0;
		}

		public void SetTargetFps( int fps )	{
			tagFps_ = fps + 1;
		}
	    public int GetTargetFps() {
		    // Undoes the plus one added in SetTargetFps.
		    return tagFps_ - 1;
	    }

		public bool RemoveForm(FormBase form) {
			try {
				for (int i = 0; i < formStack_.Size(); i++) {
					if (formStack_.ElementAt(i).Equals(form) == true) {
    					// The form leaves the stack only when its Finish returns true; the method
    					// returns true in every case and clears currentForm_.
    					if (form.Finish() == true) {
							formStack_.RemoveElementAt(i);
						}
    					//１つでも残っていれば、RUNABLEスレッドが残るため、GCを実施して、残っているスレッドを終了させる
						if (form.CheckMainWindow()==true){
							JSystem.Gc();
							JThread.Yield();
							JThread.Sleep(100);
						}
					}
				}
			} catch (System.Exception e) {
			}
			finally {
				currentForm_ = null;
			}
			return true;
		}

        public void DrawBackForm(kairo.unity.ui.Graphics g) {
            int size = formStack_.Size();
            if (size < 2)
            {
                return;
            }

            // Draws the form just below the top; does nothing with fewer than two forms.
            FormBase beforeForm = (FormBase)formStack_.ElementAt(size - 2);
            beforeForm.Draw(g);
        }

        public SubForm GetSubForm(int type) {
            // Searches from index 0 and returns the first id-4 form whose type_ matches, or null.
            for (int i = 0; i < formStack_.Size(); i++) {
                FormBase f = (FormBase)formStack_.ElementAt(i);
                if (f.GetId() == 4) {
                    SubForm sf = (SubForm)f;
                    if (sf.type_ == type) {
                        return sf;
                    }
                }
            }

            return null;
        }

		public bool IsDrawAll() {
			return drawall_;
		}

        public void PushTmpStack(FormBase form) {
            tmpStack_.Push(form);
        }

        public FormBase PopTmpStack() {
            // Returns null on an empty stack instead of throwing.
            if (tmpStack_.Count == 0) {
                return null;
            }
            return tmpStack_.Pop();
        }


		private bool capturing_;
		private System.Action capture_;		// 描画の終わりに撮る

		public bool IsCapturing() { return capturing_; }

		/// <summary>画面写真: このフレームの描画の終わりに tables("幅:高さ,名前")ごとに Unity の画面撮影で端末の welmelia/名前.png に撮り、そのファイル名の一覧を渡す</summary>
		public void Capture(surface.GameView view, string[] tables, System.Action<string[]> captured, bool showTexts = false) {
			capturing_ = true;
			capture_ = () => {
				try {
					string dir = UnityEngine.Application.persistentDataPath;
					int android = dir.IndexOf("/Android");
					// The path is cut before "/Android", so
					// "/storage/emulated/0/Android/data/x/files" becomes
					// "/storage/emulated/0/welmelia/".
					dir = (android < 0 ? dir : dir.Substring(0, android)) + "/welmelia/";
					string[] files = new string[tables == null ? 0 : tables.Length];
					for (int i = 0; i < files.Length; i++) {
						// Takes the text after the first comma, so "720:1280,title" gives
						// "title.png"; with no comma the whole entry is used.
						files[i] = tables[i].Substring(tables[i].IndexOf(',') + 1) + ".png";
						UnityEngine.ScreenCapture.CaptureScreenshot(dir + files[i]);
					}
					if (captured != null) {
						captured(files);
					}
				} finally {
					// Clears the flag even if a screenshot or the callback throws.
					capturing_ = false;
				}
			};
		}
	}
}
