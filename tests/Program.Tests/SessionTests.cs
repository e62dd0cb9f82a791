using System.Linq;
using Xunit;

namespace Program.Tests
{
	/// 起動, タイトル, 駅の選択からゲーム画面まで; セーブ, 設定, 説明書
	public class SessionTests
	{
		/// タイトルでロゴを長押し → 「始めからプレイしますか」はい → 駅の選択 → みどり町で「決定」
		private const string STATION_MENU = PlayerRun.BOOT + "key 33554432\nkey 33554432\nframes 3\ntap 50 190\nuntil 決定\ntap 110 250\nframes 5\n";
		/// メインメニューの「その他」タブ (下キーで 3 つ先)
		private const string OTHER_TAB = "key soft2\nframes 3\nkey down\nkey down\nkey down\nframes 2\n";

		[Fact]
		public void TitleSiteOpensBrowserAndExitEndsTheProgram()
		{
			string output = PlayerRun.Run(PlayerRun.BOOT + "key soft1\nframes 3\ntap 50 190\nframes 3\nkey soft2\nframes 3\ntap 50 190\nframes 5\nscreen\n");
			Assert.Contains("[browser] http://game-server.example/", output);
			Assert.Single(PlayerRun.Screens(output));	// 「終了」はい で終わり、その後の画面は無い
		}

		[Fact]
		public void StationRenameTakesTextAndEmptyNameFallsBackToDefault()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.BOOT + "tap 100 212\nuntil 決定\ntap 110 250\nuntil はじめる\ntext 青空駅\ntap 170 150\nframes 3\nkey soft2\nframes 3\nscreen\n"
				+ "text \ntap 180 70\nframes 3\nkey soft2\nframes 3\ntap 110 250\nframes 3\nscreen\n"));
			Assert.Contains("青空駅", s[1]);
			Assert.Contains("みどり駅", s[2]);	// 空の名前は次に開いたとき元の名前に戻る
		}

		[Fact]
		public void LockedStationShowsNoticeAndCannotStart()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.BOOT + "tap 100 212\nuntil 決定\nkey right\nframes 3\ntap 110 250\nframes 10\nscreen\n"));
			Assert.Contains("はなの駅", s[1]);
			Assert.Contains("この町にはまだ行けません", s[1]);
			Assert.DoesNotContain("はじめる", s[1]);
		}

		[Fact]
		public void SavedStationContinuesAfterRestartAndPaidRestartStaysUnpaid()
		{
			// はなの市を最初から行けるようにしたデータで (マップ再開発の課金は町ごとの商品 11 + 町の番号)
			string save = PlayerRun.NewSaveDir();
			string dir = PlayerRun.PlayerWith(("map.txt", t => t.Replace("\t1\t2\t1\n", "\t1\t2\t2\n")));
			string rename = PlayerRun.BOOT + "tap 100 212\nuntil 決定\nkey right\nframes 3\ntap 110 250\nuntil はじめる\ntext 青空駅\ntap 170 150\nframes 3\ntap 60 150\nframes 5\ntap 60 150\nuntil メニュー\n";
			Assert.Contains("ゲームセーブ完了", PlayerRun.Screens(PlayerRun.Run(rename + string.Concat(Enumerable.Repeat("frames 40\ntap 120 160\n", 8)) + "key soft1\nframes 30\nscreen\n", save, dir))[1]);
			// 別のプロセスで: タイトルから続き (駅名はメニューの「その他」の下の欄)
			Assert.Contains("青空駅", PlayerRun.Screens(PlayerRun.Run(PlayerRun.BOOT + "tap 100 212\nuntil メニュー\nframes 5\n" + OTHER_TAB + "screen\n", save, dir))[1]);
			// 駅の選択: 有料のつくり直し (課金は払われない) → メニューのまま → 続きから
			string[] s = PlayerRun.Screens(PlayerRun.Run(STATION_MENU.Replace("until 決定\n", "until 決定\nkey right\nframes 3\n") + "screen\ntap 40 150\nframes 3\ntap 180 190\nframes 20\nscreen\ntap 120 150\nuntil メニュー\nframes 5\n" + OTHER_TAB + "screen\n", save, dir));
			Assert.Contains("最初から", s[1]);
			Assert.Contains("続きから", s[2]);
			Assert.Contains("青空駅", s[3]);
		}

		[Fact]
		public void AutosaveAtOneOClockIsContinued()
		{
			string save = PlayerRun.NewSaveDir();
			PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + "frames 60\n", save));
			Assert.Contains(") 1:0", PlayerRun.Screens(PlayerRun.Run(PlayerRun.BOOT + "tap 100 212\nuntil メニュー\nscreen\n", save))[1]);
		}

		[Fact]
		public void ContinuedGameKeepsItsPopulationAtTownLevelOneAndTwo()
		{
			// 人口 1000人の駅をセーブ → 続きから (町レベル 1) → 4月末にレベル 2 でセーブ → 続きから: 人口はそのまま (その他の下の欄)
			string save = PlayerRun.NewSaveDir();
			const string CONTINUE = PlayerRun.BOOT + "tap 100 212\nuntil メニュー\nframes 5\n" + OTHER_TAB + "screen\nkey soft2\nframes 3\n";
			PlayerRun.Run(PlayerRun.NEW_GAME + "key soft1\nuntil ゲームセーブ完了 100\n", save);
			string[] s = PlayerRun.Screens(PlayerRun.Run(CONTINUE + "until 月の報告 8000\nframes 200\ntap 120 160\nframes 10\nkey soft1\nuntil ゲームセーブ完了 100\n", save));
			Assert.Contains("Lv1\n", s[1]);
			Assert.Contains(") 1000人\n", s[1]);
			s = PlayerRun.Screens(PlayerRun.Run(CONTINUE, save));
			Assert.Contains("Lv2\n", s[1]);
			Assert.Contains(") 1000人\n", s[1]);
		}

		[Fact]
		public void SettingIsKeptAfterRestart()
		{
			string save = PlayerRun.NewSaveDir();
			// 設定 (その他の 6 番目: 一覧を送って) → 「読み込み表示」(9 番目) を「なし」 → 戻る (保存)
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + OTHER_TAB + "drag 33 220 33 170\nframes 40\ntap 33 158\nframes 5\nscreen\n"
				+ "key down\nkey down\nkey down\nkey down\nkey down\nkey down\nkey down\nkey down\nkey down\nkey right\nkey soft2\nframes 3\n", save));
			Assert.Contains("フロアボタン", s[1]);
			Assert.Contains("[touch 7] 136,122 104x22 value=0x90000", s[1]);	// 値の選択肢は左から右へ並ぶ
			Assert.DoesNotContain("しばらくお待ちください", PlayerRun.Screens(PlayerRun.Run("frames 5\nscreen\n", save))[1]);
			Assert.Contains("しばらくお待ちください", PlayerRun.Screens(PlayerRun.Run("frames 5\nscreen\n"))[1]);
		}

		[Fact]
		public void ManualPagesEndWithAboutAndTurnByTouchingTheRightOrLeftHalf()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + OTHER_TAB + "drag 33 220 33 170\nframes 40\ntap 33 196\nframes 5\nscreen\nkey right\nkey right\nframes 3\nscreen\nkey right\nframes 3\nscreen\n"
				+ "tap 200 40\nframes 3\nscreen\ntap 40 40\nframes 3\nscreen\n"));
			Assert.Contains("遊び方 1 / 4", s[1]);
			Assert.Contains("研究員を雇うと", s[2]);	// データの最後の行は「このゲームについて」の枠
			Assert.Contains("このゲームについて", s[3]);
			Assert.Contains("遊び方 1 / 4", s[4]);	// 右半分: 次へ (4 → 1)
			Assert.Contains("遊び方 4 / 4", s[5]);	// 左半分: 前へ
		}

	}
}
