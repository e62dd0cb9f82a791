using Xunit;

namespace Program.Tests
{
	/// 起動時のデータ読み込み (BootForm.Load: レコード 0 の jar の 1 行を 1 件のデータに)
	public class DataTests
	{
		[Fact]
		public void MalformedDataLineTakesBootErrorPath()
		{
			string dir = PlayerRun.PlayerWith(("item.txt", t => "0\tモップ\tたくさん\n"));
			string output = PlayerRun.Run("frames 400\nscreen\n", null, dir);
			Assert.Contains("読み込みに失敗しました", output);
			Assert.DoesNotContain("スタート", output);
		}
	}
}
