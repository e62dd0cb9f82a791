using Xunit;

namespace Program.Tests
{
	/// 駅づくり: 施設の建設 (置ける所/置けない所, 代金), 移設と撤去, 駅の拡張, 施設の情報, プレゼント
	/// カーソルは新しい駅で (1,2) の通路。ホーム (9..14, 3..5) へはカメラのドラッグで動かす。
	public class BuildTests
	{
		/// メニュー → 建設 → 「施設」タブ → 券売機 (2 回タップで決定) → 建設モード
		private const string TICKET_MACHINE = "key soft2\nframes 5\nkey select\nframes 20\ntap 90 65\nframes 5\ntap 160 100\nframes 2\ntap 160 100\nframes 5\n";
		/// カーソルをホームの (13,5) へ動かして建てる; 続くチュートリアルの話を閉じる
		private const string BUILD_AT_13_5 = "drag 220 300 7 133\nframes 3\nkey select\nframes 10\nscreen\n"
			+ "key select\nframes 20\nkey select\nframes 20\nkey select\nframes 20\nkey select\nframes 20\nkey select\nframes 20\nkey select\nframes 20\n";

		private static string[] Screens(string output)
		{
			Assert.DoesNotContain("エラーが発生しました", output);
			return output.Split("---- screen ----");
		}

		[Fact]
		public void BuildPaysThePriceOnPlatformAndIsRefusedOutsideOrOnOccupiedChip()
		{
			string[] s = Screens(PlayerRun.Run(PlayerRun.NEW_GAME + TICKET_MACHINE
				+ "key select\nframes 5\nscreen\n"	// 通りの床 (区画の外)
				+ BUILD_AT_13_5
				+ "key select\nframes 10\nscreen\n"	// 建てた所にもう一度
				+ "key soft2\nframes 10\ntap 60 100\nframes 2\ntap 60 100\nframes 5\ndrag 20 200 95 238\nframes 3\nkey select\nframes 10\nscreen\n"));	// 戻る → 自動改札を (10,5) に
			Assert.Contains("そこには建てられません", s[1]);
			Assert.Contains("1,000万", s[1]);
			Assert.Contains("985万", s[2]);	// 券売機 30万の春セール半額
			Assert.Contains("そこには建てられません", s[3]);
			Assert.Contains("985万", s[3]);
			Assert.Contains("960万", s[4]);	// 自動改札 50万の半額
		}

		[Fact]
		public void RelocatedFacilityMovesAndDemolishedOneGivesItsStockBack()
		{
			string[] s = Screens(PlayerRun.Run(PlayerRun.NEW_GAME + TICKET_MACHINE + BUILD_AT_13_5
				+ "key soft1\nframes 10\nkey select\nframes 20\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\n"
				+ "key select\nframes 5\nscreen\n"	// 券売機の情報パネル
				+ "tap 80 305\nframes 5\nscreen\n"	// 移動
				+ "drag 20 200 95 238\nframes 3\nkey select\nframes 10\nkey select\nframes 5\nscreen\n"	// (10,5) へ移して、そこを選ぶ
				+ "tap 200 305\nframes 5\nkey soft2\nframes 5\nkey select\nframes 20\ntap 90 65\nframes 5\nscreen\n"));	// 撤去して建設の一覧
			Assert.Contains("券売機 Lv1", s[2]);
			Assert.Contains("回転", s[3]);	// 移設モード
			Assert.Contains("券売機 Lv1", s[4]);
			Assert.Contains("メニュー", s[4]);
			Assert.Contains("(167,125) 15万", s[5]);	// 建てた数が戻り、値段も元に
			Assert.Contains("(205,81) ×3", s[5]);	// 在庫が戻る
		}
	}
}
