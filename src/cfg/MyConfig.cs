namespace cfg
{
	/// <summary>
	/// このゲーム独自の設定(リリースビルドの値)
	/// </summary>
	public static class MyConfig
	{
		/// <summary>
		/// 広告を出すか
		/// </summary>
		public static bool ADMOB_ENABLE = true;
		/// <summary>
		/// ゲーム画面のデバッグ表示
		/// </summary>
		public static bool DEBUG_GAME_FORM = false;
	}
}
