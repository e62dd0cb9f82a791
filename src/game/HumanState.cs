namespace game {
	/// <summary>
	/// 人の状態（Human.state_ の値）。
	/// </summary>
	public static class HumanState {
		/// 歩いている（コマンドを実行中）
		public const int WALK = 0;
		/// 施設を利用している
		public const int USE_FACILITY = 1;
		/// 待っている（ホームで列車を、施設の列で順番を）
		public const int WAIT = 2;
		/// エレベーターで施設へ向かっている
		public const int GO_TO_FACILITY_ELV = 3;
	} ///////// HumanState
}
