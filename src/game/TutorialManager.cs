/*
 * Picks and shows one tutorial at a time from the application's tutorial list. Each frame, Update
 * makes current the first tutorial not in state 3 whose find conditions all hold. EndTutorial then
 * marks the current one as state 3 and clears it once its end conditions hold. Its text sits in a
 * fixed-size TextLayout that advances every frame while a tutorial is shown, and the Draw methods
 * paint it over a background sprite.
 */
using kairo.unity.ui;
using data;
using main;

namespace game
{
	/// <summary>
	/// チュートリアルの管理を行うクラスです。
	/// </summary>
	public class TutorialManager
	{
		/** シングルトンパターン。 */
		private static TutorialManager instance_;

		/** アプリケーションデータ。 */
		private static AppData apdat_;
	
		/** 直前のチュートリアルのデータ。 */
		private data.TutorialData tutorial_;

		/** 文章折り返し。 */
		private TextLayout textLay_;
		
		/// <summary>
		/// シングルトンパターンのためprivateにすることで、
		/// このクラスが外部でインスタンス化されないようにしています。
		/// </summary>
		private TutorialManager()
		{
			Init();
		}
		
		/// <summary>
		/// アプリケーションデータのインスタンスとシングルトンパターンのためのインスタンスを作成。
		/// </summary>
		static TutorialManager()
		{
			instance_ = new TutorialManager();
			apdat_ = AppData.GetInstance();
		}
		
		/// <summary>
		/// インスタンスを取得します。
		/// </summary>
		public static TutorialManager GetInstance() { return instance_; }
		
		/// <summary>
		/// 文章折り返しの生成や、フィールドの初期化を行います。
		/// </summary>
		public void Init()
		{
			tutorial_ = null;
			textLay_ = new TextLayout();
			textLay_.SetSize(219.0f, 19.0f);
			textLay_.SetFontSize(10);
			textLay_.SetLineSpace(0);
			textLay_.SetAnchor(34);
			textLay_.SetColor(AppData.ColorBlack);
		}
		
		/// <summary>
		/// フレームを進めます。
		/// </summary>
		public void Update(){
			// Nothing runs until save data exists.
			if (apdat_.save_ == null) return;
		
			// 現在表示すべきチュートリアルの検索
			foreach (data.TutorialData searched in apdat_.tutorialData_)
			{
				// 完了状態ならスキップ
				if (searched.state_ == 3) continue;
				// 指定したユーザ操作を行っていたら
				if (CheckTerm(searched.findTermScript_))
				{
					// Only the first match is taken, so list order decides priority; if nothing
					// matches, the current tutorial stays.
					SetTutorial(searched);
					break;
				}
			}
			EndTutorial();
		
			if (tutorial_ != null)
			{
				textLay_.Frame();
			}
		}
		
		/// <summary>
		/// 次に表示すべきチュートリアルを設定します。
		/// </summary>
		private void SetTutorial(data.TutorialData tutorial)
		{
			// Selecting the current tutorial again does not restart its text.
			if (tutorial == tutorial_) return;
	
			tutorial_ = tutorial;
			textLay_.SetText(tutorial.explain_);
			textLay_.Reset();
		}
		
		/// <summary>
		/// Works like the search in Update but also skips state 2 and one excluded tutorial,
		/// matched by id.
		/// </summary>
		private data.TutorialData SearchNewTutorial(data.TutorialData excludeTutorial = null) {
			foreach (data.TutorialData searched in apdat_.tutorialData_)
			{
				if (searched.state_ == 3
					|| searched.state_ == 2) continue;
				if (excludeTutorial != null && searched.id_ == excludeTutorial.id_) continue;
				// 指定したユーザ操作を行っていたら
				if (CheckTerm(searched.findTermScript_))
				{
					return searched;
				}
			}
			return null;
		}

		private data.TutorialData SearchSuspendedTutorial() {
			foreach (data.TutorialData searched in apdat_.tutorialData_)
			{
				if (searched.state_ == 2)
				{
					return searched;
				}
			}
			return null;
		}
		
		private void ResumeTutorial() {
			data.TutorialData tutorial = SearchSuspendedTutorial();
			if (tutorial != null) {
				SetTutorial(tutorial);
			}
		}
		
		private bool CheckTerm(int[][] script)
		{
			// A null or empty script never matches. Null or empty rows inside a script are
			// ignored, and every other row must pass.
			if (script == null || script.Length == 0) return false;
			
			for (int i=0; i<script.Length; i++) {
				if (script[i] == null ||script[i].Length == 0) continue;
				if (!apdat_.CheckTerm(script[i])) return false;
			}
			return true;
		}
		
		/// <summary>
		/// チュートリアルが終了しているか調べます。
		/// </summary>
		private void EndTutorial()
		{
			// もともとチュートリアルを表示していなかったら処理を流す
			if (tutorial_ == null)
			{
				return;
			}
			// すでにチュートリアル完了済みだったら
			if (CheckTerm(tutorial_.endTermScript_))
			{
				// State 3 marks the tutorial as done, so the search in Update skips it from now
				// on.
				tutorial_.state_ = 3;
				tutorial_ = null;
			}
		}
		
		public bool IsTutoring(){
			return tutorial_ != null;
		}
	
		public int GetTargetType()
		{
			return tutorial_ != null ? tutorial_.targetType_ : -1;
		}
	
		public int GetTargetMenu()
		{
			if (tutorial_ == null){
				return -1;
			}
			// Only target type 1 carries a menu; every other case returns -1.
			if (tutorial_.targetType_ == 1){
				return tutorial_.targetSubject_;
			}
			return -1;
		}
	
		/// <summary>
		/// 解説文を振る
		/// </summary>
		public void Draw(Graphics g, int x, int y)
		{
			apdat_.resGame_.DrawSeb(g, x, y, 66);
			textLay_.Draw(g, x, y);
		}
		
		public static void Draw(Graphics g, data.TutorialData tutorial, int x, int y)
		{
			apdat_.resGame_.DrawSeb(g, x, y, 66);
			g.PushFont(10);
			TextLayout.Draw(g, tutorial.explain_, x, y,219.0f,19.0f,AppData.ColorBlack,0,34);
			g.PopFont();
		}
	}
	

}
