/*
 * One service that ties the billing, friend, lineup and install helpers into the app's life cycle.
 * The constructor caches the helpers, OnInit initialises them, and the system and game save hooks
 * give each helper its own block in a fixed order. OnStart either opens the market page after a
 * version prompt or refreshes billing data with retries. After start, each Update checks on a
 * change of front form whether a purchase is waiting and applies it on a background thread behind
 * a connecting form. The save methods hand off to AppData.
 */
namespace system
{

using java.lang;
using main;
using kairo.unity.io;
using kairo.unity.form;
using kairo.unity.system;
using kairo.unity.util;

using global::form;

public class BririlinService : BririlinBase
{
	  ///////////////////////////////////////
	  ///////////////////////////////////////
	  private static AppData apdat_;

	  ///////////////////////////////////////
	  ///////////////////////////////////////
	  public const int  FLAG_BILLING_LIST_ERR = 65536;
	  /// <summary>
	  /// These and the neighbouring flag constants are distinct powers of two, tested as bits with
	  /// Check.
	  /// </summary>
	  public const int  FLAG_BILLING_IN       = 131072;
	  public const int  FLAG_BILLING_OUT      = 262144;
	  public const int  FLAG_BILLING_NOTES    = 524288;
	  public const int  FLAG_BILLING_CONFIRM  = 1048576;
	  public const int  FLAG_INSTALL_BONUS_GAME_SAVE_DATA = 2097152;
	  public const int  FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA = 1;

	  ///////////////////////////////////////
	  ///////////////////////////////////////
      private static system.billing.MyBilling billing_;
      private static system.friend.MyFriend friend_;
      private static system.lineup.MyLineup lineup_;
      private static system.install.MyInstall install_;

	  ///////////////////////////////////////
	  ///////////////////////////////////////
	  private JThread  provideThread_;
	  /// <summary>
	  /// Cleared after a failed or incomplete apply, so Update stops trying for the rest of the
	  /// session.
	  /// </summary>
	  private bool autoProvision_ = true;
	  /// <summary>
	  /// Front form id from the previous Update; -1 makes the first form count as a change.
	  /// </summary>
	  private int  lastFormId_ = -1;

	  ///////////////////////////////////////
	  ///////////////////////////////////////
	  private BririlinService()
	  {
		 // The helpers are fetched here, so OnInit and the save hooks depend on GetInstance having
		 // run.
		 apdat_ = AppData.GetInstance();
         billing_ = system.billing.MyBilling.GetInstance();
         friend_ = system.friend.MyFriend.GetInstance();
         lineup_ = system.lineup.MyLineup.GetInstance();
         install_ = system.install.MyInstall.GetInstance();
	  }

	  public static BririlinService GetInstance()
	  {
		 // The instance lives in the base's shared field, hence the cast.
		 if (instance_ == null)
			instance_ = new BririlinService();
		 return (BririlinService) instance_;
	  }

	  protected override void  OnInit()
	  {
         billing_.Init();
         friend_.Init();
         lineup_.Init();
         install_.Init();
	  }

	  public override void OnStart()
	  {
		 FormManager fmgr = FormManager.GetInstance();
		 // When the app version is older than the latest, a dialog is shown and this thread polls
		 // every 10 ms until it closes, then opens the market page for the app's package and
		 // removes every form.
		 if (appliVersion_ < GetLatestVersion())
		 {
			SubForm confirm = SubForm.MakeDialog(BririlinText.LT("ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います"), "了解", 0, "メッセージ");
			fmgr.Push(confirm);
			while (confirm.CheckUsable())
            {
               try
               {
                   JThread.Sleep(10);
               }
               catch (System.Exception e)
               {
               }
            }

			string packageName = kairo.unity.ui.IApplication.GetCurrentApp().GetPackageName();
			
		 	kairo.unity.ui.Canvas.OpenBrowser("market://details?id="+
			                                  packageName+ "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D" + packageName + "_lite%26utm_campaign%3Dbanner");
		    fmgr.RemoveAllForms();
                        
         }
         else
         {
             // Up to three attempts 1 s apart at refreshing billing items and apply tasks; after
             // the third failure it goes on without them.
             for (int i = 0; i < 3; i++)
             {
                 try
                 {
                     billing_.UpdateBillingItems(false);
                     billing_.UpdateApplyTask(false);
                     break;
                 }
                 catch (System.Exception e)
                 {
                     JThread.Sleep(1000);
                 }
             }
         }
      }

      protected override void Connected(string cgi, byte[] send, bool split)
      {
          // After a logged-in connection, market purchases are registered; any failure is ignored
          // so the connection itself stands.
          base.Connected(cgi, send, split);
          if (login_)
          {
              try
              {
                  system.billing.ui.BillingManager bm = system.billing.ui.BillingManager.GetInstance();
                  bm.ConnectRegistMarketPurchase();
              }
              catch (System.Exception e)
              {
              }
          }
      }

      public override void Update()
      {
          base.Update();
          
          // Nothing happens before the service has started or while no form is shown.
          if (!start_)
              return;

          FormManager fmgr = FormManager.GetInstance();
          if (fmgr.GetFormsNum() <= 0)
              return;

          FormBase current = fmgr.GetForm(0);
          // Runs on a change of front form to an id other than 0, while auto apply is still on and
          // no apply thread is running.
          if (autoProvision_ && provideThread_ == null && current.GetId() != lastFormId_ && current.GetId() != 0)
          {
              if (billing_.CheckNextConsume())
              {
                  // The thread registers and applies tasks and turns auto apply off if a consume
                  // is still pending or an error occurs; finally tells the connecting form to
                  // close and clears provideThread_, which allows a later attempt.
                  provideThread_ = new JThread(delegate()
                  {
                      try
                      {
                          system.billing.ui.BillingManager bm = system.billing.ui.BillingManager.GetInstance();
                          bm.RegistApplyTask(true);
                          bm.UpdateApplyTask(true);
                          if (bm.CheckNextConsume())
                          {
                              // 処理に失敗した場合はこれ以上チャレンジしない
                              autoProvision_ = false;
                          }
                      }
                      catch (System.Exception e)
                      {
                          if (kairo.common.cfg.Config.PRINT)
                          {
                             kairo.unity.util.Log.Info(e);
                          }
                          autoProvision_ = false;
                      }
                      finally
                      {
                          system.form.ConnectForm.close_ = true;
                          provideThread_ = null;
                      }
                  });
                  provideThread_.Start();

                  try
                  {
                      // A 20 ms pause lets a quick apply finish first; the connecting form is
                      // pushed only if the thread is still running.
                      JThread.Sleep(20);
                  }
                  catch (System.Exception e)
                  {
                  }
                  if (provideThread_ != null)
                  {
                      fmgr.Push(new system.form.ConnectForm());
                  }
              }
              else
              {
                  // With nothing to consume, apply tasks are refreshed on this thread instead.
                  billing_.UpdateApplyTask(true);
              }
          }

          // Stored on every update, so the check above fires once per form change.
          lastFormId_ = current.GetId();
      }

	  public override void Finish()
	  {
		  if (billing_ != null)
             billing_.Finish();
         base.Finish();
	  }
	  
	  protected override void  OnLoad(java.io.InputStream stream)
	  {
         // Read order matches OnWrite: billing, friend, lineup, then install only when its flag is
         // set; OnWrite writes the install block in every case.
         billing_.Load (StreamUtil.Read(stream, true));
         friend_.Load (StreamUtil.Read(stream, true));
         lineup_.Load (StreamUtil.Read(stream, true));

         // 初回誕生ボーナス：追加(1)
         if (Check(BririlinService.FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA))
         {
             install_.Load(StreamUtil.Read(stream, true));
         }
	  }
	  
	  protected override void  OnWrite(java.io.OutputStream os)
	  {
         StreamUtil.Write(os, billing_.Write (), true);
         StreamUtil.Write(os, friend_.Write  (), true);
         StreamUtil.Write(os, lineup_.Write  (), true);

         // 初回誕生ボーナス：追加(1)
         StreamUtil.Write(os, install_.Write(), true);
	  }

	  protected override  void  OnNewGame(bool take)
	  {
         // The game hooks cover billing, friend and install; lineup takes no part.
         billing_.NewGame (take);
         friend_.NewGame (take);

         // 初回誕生ボーナス：追加(2)
         install_.NewGame(take);
	  }
	  
	  protected override  void  OnLoadGame(java.io.InputStream stream)
	  {
         // Same order as OnWriteGame, with install read only when its game flag is set.
         billing_.LoadGame (StreamUtil.Read(stream, true));
         friend_.LoadGame (StreamUtil.Read(stream, true));

         // 初回誕生ボーナス：追加(3)
         if (Check(BririlinService.FLAG_INSTALL_BONUS_GAME_SAVE_DATA))
         {
             install_.LoadGame(StreamUtil.Read(stream, true));
         }
	  }
	  
	  protected override void  OnWriteGame(java.io.OutputStream os)
	  {
         StreamUtil.Write(os, billing_.WriteGame (), true);
         StreamUtil.Write(os, friend_.WriteGame  (), true);

         // 初回誕生ボーナス：追加(4)
         StreamUtil.Write(os, install_.WriteGame(), true);
	  }
	  
	  public override void Save()
	  {
		 apdat_.SaveSystem();
      }	

      public override void SaveAll()
      {
         // Both game save variants are written only when game save data exists; system data is
         // saved in every case.
         if (apdat_.save_ != null)
         {
            apdat_.SaveGame(true);
            apdat_.SaveGame(false);
         }
		 apdat_.SaveSystem();
      }   
      

      public override void OnSaveGameBegin()
      {
      }
      
      public override void OnSaveGameEnd()
      {
      }


}

}
