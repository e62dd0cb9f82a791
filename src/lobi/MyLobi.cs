/*
 * Connects the game to the Lobi ranking base class: one ranking entry, number 0, reports the
 * application's high score, and global mode is off. The instance is created on the first
 * GetInstance call and kept in instance_.
 */
using kairo.unity.system.lobi;
namespace lobi
{
	/// <summary>
	/// Lobi（ランキングシステム）全体の管理
	/// </summary>        
	public class MyLobi : LobiManager
	{
		/// <summary>
		/// Lobiで使う汎用フィールドとの紐付け
		/// </summary>        
		private main.AppData apdat_;
		
		/// <summary>
		/// Lobiとの紐付け定数
		/// </summary>
		public static int CHAT_NUMBER_GENERAL = 0;
		public static int RANKING_NUMBER_PLAY_POINT = 0;
		
		/// <summary>
		/// ローカル前提として使っている。
		/// </summary>
		private static bool GLOBAL = false;

		/// <summary>
		/// コンストラクタの定義(カプセル化)。
		/// </summary>
		private MyLobi() {
			this.apdat_ = main.AppData.GetInstance();
		}
		
		protected override long[][] GetScoreList()
		{
			return new long[][]{
				new long[]
				{
					RANKING_NUMBER_PLAY_POINT,
					apdat_.GetHighScore()
				},
			};
		}

		/// <summary>
		/// シングルトンとして、MyLobiのインスタンスを生成する。
		/// </summary>
		public static MyLobi GetInstance()
		{
			if (instance_ == null) {
				instance_ = new MyLobi();
			}
			return (MyLobi)instance_;
		}

		protected override bool IsGlobal()
		{
			return GLOBAL;
		}
	}
}
