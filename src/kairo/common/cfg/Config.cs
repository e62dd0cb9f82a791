namespace kairo.common.cfg
{
	/// <summary>
	/// このゲームの設定(リリースビルドの値)
	/// </summary>
	public static class Config
	{
		// アプリの種類
		public const int APPLI_TYPE_DOCOMO = 0;
		public const int APPLI_TYPE_SOFTBANK = 1;
		public const int APPLI_TYPE_ANDROID = 2;
		public const int APPLI_TYPE_IOS = 3;

		/// <summary>
		/// アプリの種類(2:Android 3:iOS。デバッグメニューで切り替える)
		/// </summary>
		public static int APPLI_TYPE = APPLI_TYPE_ANDROID;

		/// <summary>
		/// ゲーム番号(サーバのパス /android/gm&lt;PID&gt;/)
		/// </summary>
		public const int PID = 122;

		// デバッグスイッチ(リリースでは全て off)
		public const bool DEBUG = false;
		public const bool DEBUG_CMD = false;
		public const bool DEBUG_FAST = false;
		public const bool DEBUG_SLOW = false;
		public const bool SHOW_DEBUG = false;
		public const bool PRINT = false;
		public const bool FPS_UNLIMITED = false;
		public const bool PTW = false;
		public const bool UNITY_EDITOR = false;
		public const bool MUTE_SE = false;

		/// <summary>
		/// 体験版か
		/// </summary>
		public const bool TRIAL_VERSION = false;
		/// <summary>
		/// 会員登録(バージョン確認)を行うか
		/// </summary>
		public const bool REGIST_ENABLE = true;

		/// <summary>
		/// 広告(AdMob)を出すか
		/// </summary>
		public static bool ADMOB_ENABLE = true;
		/// <summary>
		/// 広告サイズ(4:常に画面下に確保)
		/// </summary>
		public const int AD_SIZE = 0;

		/// <summary>
		/// 課金確認の公開鍵(ここでは作らない)
		/// </summary>
		public const string BASE64_PUBLIC_KEY = "";

		// サーバ
		public const string URL_SITE = "http://game-server.example/";
		public const string URL_REGIST = "http://game-server.example/android/gm122/cgi/regist.php?m=0";
		public const string URL_REGIST_SCORE = "http://game-server.example/android/gm122/cgi/regist_score.php?m=0";
		public const string URL_RANKING = "http://game-server.example/android/gm122/cgi/ranking.php?m=0";
		public const string URL_DATA = "http://game-server.example/android/gm122/data/";
		public const string URL_SP = "http://game-server.example/android/gm122/cgi/sp.php?m=0";
	}
}
