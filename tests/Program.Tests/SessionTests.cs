using Xunit;

namespace Program.Tests
{
	/// 起動, タイトル, 駅の選択からゲーム画面まで
	public class SessionTests
	{
		[Fact]
		public void BootShowsTitleThenNewStationRunsGameForm()
		{
			string output = PlayerRun.Run(PlayerRun.BOOT + "screen\n" + PlayerRun.NEW_GAME.Substring(PlayerRun.BOOT.Length) + "frames 100\nscreen\n");
			string[] screens = output.Split("---- screen ----");
			Assert.Contains("スタート", screens[1]);
			Assert.Contains("メニュー", screens[2]);
			Assert.Contains("[touch 19]", screens[2]);	// GameForm のカメラ
			Assert.Contains(") 1,000万", screens[2]);	// 上の帯の所持金 (数字の画像)
			Assert.DoesNotContain("エラーが発生しました", output);
		}
	}
}
