using Xunit;

namespace Program.Tests
{
	/// チュートリアルとイベント, ハイスコアと Lobi, 他のアプリ・サーバ, サポート, エラーの送信, バージョンアップ, 画面写真
	public class MiscTests
	{
		/// メインメニューの「ショップ」タブ
		private const string SHOP_TAB = "key soft2\nframes 10\ntap 8 139\nframes 5\n";
		/// タイトルで GamePad のサイトボタンを 5 秒以上押す → サポート (SpForm)
		private const string SUPPORT = "hold 20 330 110\nframes 5\n";
		/// 初めての画面や操作で出る会話 (建設の一覧: event 35, 1 マスの施設: 82, ショップ選択: 111, コインショップ: 67, 他のアプリ: 68, ハイスコア送信: 99, チャット: 69) を閉じる
		private const string TALK = "frames 10\nkey select\nframes 10\n";

		[Fact]
		public void FirstGameOpensWithTalkAndEventThenBuildTutorialOnlyOnce()
		{
			string save = PlayerRun.NewSaveDir();
			string newGame = PlayerRun.NEW_GAME.Replace("until 駅長助手\nframes 10\n", "until 駅長助手\nframes 10\nscreen\n").Replace("tap 120 160\nuntil", "screen\ntap 120 160\nuntil");
			string[] s = PlayerRun.Screens(PlayerRun.Run(newGame + "screen\nkey soft1\nuntil ゲームセーブ完了 100\n", save));
			Assert.Contains("みどり町へようこそ", s[1]);
			Assert.Contains("みどり町に駅がオープンしました", s[2]);
			Assert.Contains("メニューから「建設」で改札を建てよう", s[3]);
			Assert.Contains("おすすめ", PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + SHOP_TAB + "screen\n"))[1]);	// 開いたメニュー
			// セーブして続きから: 始まりのイベントは 1 回だけ
			s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.BOOT + "tap 100 212\nuntil メニュー 300\nframes 20\nscreen\n", save));
			Assert.DoesNotContain("ようこそ", s[1]);
			Assert.Contains("改札を建てよう", s[1]);
		}

		[Fact]
		public void OpeningEventWithAnItemTermWaitsUntilTheItemIsOwned()
		{
			// 始まりのイベント (event 0) に「モップ (item 0) を持っている」条件を足したデータで: 持たずに始めると「ようこそ」が出ず, 初めから 1 つ持つと出る
			string start = PlayerRun.NEW_GAME.Substring(0, PlayerRun.NEW_GAME.IndexOf("until 駅長助手")) + "frames 100\nscreen\n";
			(string, System.Func<string, string>) term = BuildTests.Set("event.txt", "0", 2, "3\t2\t15\t0");	// 条件 2 行 → 3 行: 先頭に [Item, 0]
			Assert.DoesNotContain("ようこそ", PlayerRun.Screens(PlayerRun.Run(start, null, PlayerRun.PlayerWith(term)))[1]);
			Assert.Contains("みどり町へようこそ", PlayerRun.Screens(PlayerRun.Run(start, null, PlayerRun.PlayerWith(term, BuildTests.Set("item.txt", "0", 13, "1"))))[1]);
		}

		/// 建設 → タブ → 一覧の item を選んで建設モード
		private static string BuildMenu(string tab, string item, string talk = "")
		{
			return "key soft2\nframes 5\nkey select\nframes 20\n" + talk + "tap " + tab + "\nframes 5\ntap " + item + "\nframes 2\ntap " + item + "\nframes 5\n" + talk;
		}

		[Fact]
		public void TutorialAsksForFeverAfterWicketAndThreeFacilitiesAreBuilt()
		{
			// 改札をホーム (13,5) に建てるとチュートリアル 0 が終わり, 売店 2 つと運賃表示板で施設が 3 つになると 1 が出る
			string talk = string.Concat(System.Linq.Enumerable.Repeat("key select\nframes 20\n", 6));
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + BuildMenu("90 65", "60 100", TALK) + "drag 220 300 7 133\nframes 3\nkey select\nframes 10\n" + talk
				+ "key soft1\nframes 10\nscreen\n"
				+ BuildMenu("135 65", "60 100") + "drag 20 200 95 238\nframes 3\nkey select\nframes 10\ndrag 20 200 45 213\nframes 3\nkey select\nframes 10\nkey soft1\nframes 10\n"
				+ BuildMenu("90 65", "60 220") + "drag 20 200 -30 175\nframes 3\nkey select\nframes 10\nkey soft1\nframes 400\nscreen\n"));
			Assert.Contains("975万", s[1]);
			Assert.DoesNotContain("改札を建てよう", s[1]);
			Assert.Contains("860万", s[2]);	// 売店 40万 + 55万, 運賃表示板 20万
			Assert.Contains("フィーバーボタンを押そう", s[2]);
		}

		[Fact]
		public void HighScoreSavesThenOpensLobiRankingAndLobiChatIsNotAvailable()
		{
			string output = PlayerRun.Run(PlayerRun.NEW_GAME + SHOP_TAB + "tap 35 204\nframes 5\nscreen\ntap 60 210\nframes 10\n" + TALK + "screen\n"
				+ "tap 120 160\nframes 5\ntap 160 210\nframes 3\ntap 160 210\nframes 5\ntap 35 166\nframes 5\n" + TALK + "screen\n");
			string[] s = PlayerRun.Screens(output);
			Assert.Contains("年間スコア", s[1]);
			Assert.Contains("0pt", s[1]);
			Assert.Contains("ゲームセーブ完了", s[2]);
			Assert.Contains("Lobi is not available (1, 0)", output);	// ランキング (スコアはハイスコア)
			Assert.Contains("Lobi is not available (0, 0)", output);	// ロビー (チャット)
			Assert.Contains("ハイスコア", s[3]);	// 閉じてメニューへ
		}

		[Fact]
		public void OtherAppsOpenWithAndWithoutServer()
		{
			const string script = SHOP_TAB + "tap 35 128\nframes 5\nscreen\nkey select\nframes 5\n" + TALK + "screen\n";
			foreach (bool server in new[] { false, true }) {
				string output = PlayerRun.Run(PlayerRun.NEW_GAME + script, null, null, server);
				string[] s = PlayerRun.Screens(output);
				Assert.Contains("紹介できるアプリはありません", s[1]);
				Assert.Contains("他のアプリの紹介です", s[1]);	// 研究の完了 (event 135) とは別の会話 (68)
				Assert.Contains("おすすめ", s[2]);
				Assert.Equal(!server, output.Contains("server login failed"));
				Assert.DoesNotContain("ﾊﾞｰｼﾞｮﾝｱｯﾌﾟ", output);	// 最新版なので更新へ進まない
			}
		}

		[Fact]
		public void SupportUploadsAllDataAndDownloadsItBackByCodeOnce()
		{
			string output = PlayerRun.Run(PlayerRun.BOOT + "frames 30\n" + SUPPORT + "screen\ntap 100 150\nframes 3\ntap 60 195\nuntil ｻｲﾄ 600\n"
				+ "frames 30\n" + SUPPORT + "text 1\nanswer 1\ntap 100 169\nuntil ｻｲﾄ 600\n"
				+ SUPPORT + "text 1\ntap 100 169\nframes 3\ntap 100 169\nframes 300\n", null, null, true);
			Assert.Contains("全てのﾃﾞｰﾀを送信", PlayerRun.Screens(output)[1]);
			Assert.Contains("送信を完了しました", output);
			Assert.Contains("システムデータも上書きしますか", output);
			Assert.Contains("受信完了しました", output);
			Assert.Contains("該当するデータが存在しません", output);	// 受け取ったコードは消えている
		}

		[Fact]
		public void SupportSendOfflineOffersRetry()
		{
			string output = PlayerRun.Run(PlayerRun.BOOT + "frames 30\n" + SUPPORT + "tap 100 150\nframes 3\ntap 60 195\nuntil リトライ 600\nscreen\n");
			Assert.Contains("リトライしますか", output.Split("---- screen ----")[1]);
			Assert.DoesNotContain("[dialog] ｴﾗｰ", output);
		}

		[Fact]
		public void ScreensOpenedTheFirstTimeShowTheirTalkOnceAndNoEventIsMissing()
		{
			// ショップ選択 (event 111) → コインショップ (67) → 戻って建設 (35); 2 度目のショップ選択には会話が出ない
			string output = PlayerRun.Run(PlayerRun.NEW_GAME + SHOP_TAB + "tap 35 90\nframes 10\nscreen\n" + TALK + "tap 170 110\nframes 10\nscreen\n" + TALK
				+ "key soft2\nframes 10\nkey soft2\nframes 10\nkey soft2\nframes 5\nkey select\nframes 20\nscreen\n" + TALK + "key soft2\nframes 10\n" + SHOP_TAB + "tap 35 90\nframes 10\nscreen\n");
			string[] s = PlayerRun.Screens(output);
			Assert.Contains("ショップです。アイテム", s[1]);
			Assert.Contains("コインショップです。", s[2]);
			Assert.Contains("建てたい施設を選んで", s[3]);
			Assert.Contains("ショップへいく", s[4]);
			Assert.DoesNotContain("駅長助手", s[4]);
			Assert.DoesNotContain("のイベントは、null です", output);
		}

		[Fact]
		public void CrashErrorReportIsSentFromItsOwnFramesAndEnds()
		{
			// 住民の声の無い町 (maptext.txt が 2 行) を選ぶと落ちる → 送信 (はい) → SpForm.Show が回すフレームで「全てのﾃﾞｰﾀを送信」
			string dir = PlayerRun.PlayerWith(("maptext.txt", t => string.Join("\n", t.Split('\n')[..2]) + "\n"));
			string[] s = PlayerRun.Run(PlayerRun.BOOT + "answer 4\ntap 100 212\nuntil 決定\nkey right\nframes 3\nscreen\ntap 100 135\nframes 3\ntap 60 195\nframes 300\nscreen\n", null, dir, true).Split("---- screen ----");
			Assert.Contains("問題解決の為にエラー情報を送信して頂けませんか", s[0]);
			Assert.Contains("全てのﾃﾞｰﾀを送信", s[1]);
			Assert.Contains("送信を完了しました", s[1]);
			Assert.Equal(2, s.Length);	// 送って閉じるとフォームが無くなり終わる
		}

		[Fact]
		public void NewerVersionOpensStoreAndEnds()
		{
			// 新しい版 (123) が来たことのあるサーバ: 起動すると「ﾊﾞｰｼﾞｮﾝｱｯﾌﾟ」→ 了解 でストアを開き、フォームが無くなって終わる
			server.GameServer gameServer = new server.GameServer();
			string url = "http://127.0.0.1:" + (17000 + System.Environment.ProcessId % 1000);
			gameServer.Start(17000 + System.Environment.ProcessId % 1000);
			new System.Net.Http.HttpClient().GetStringAsync(url + "/kairo/login.php?ver=123").Wait();
			string output = PlayerRun.Run("until 了解 600\ntap 120 200\nframes 5\nscreen\n", null, null, false, url);
			gameServer.Stop();
			Assert.Contains("[browser] market://details?id=", output);
			Assert.Single(PlayerRun.Screens(output));	// 落ちずに終わり、その後の画面は無い
		}

		[Fact]
		public void ScreenshotModeSharesTheShotAndReturnsToStation()
		{
			string output = PlayerRun.Run(PlayerRun.NEW_GAME + SHOP_TAB + "tap 35 90\nframes 10\n" + TALK + "tap 170 110\nframes 3\ntap 170 110\nframes 10\n"
				+ "tap 50 95\nframes 3\ntap 50 95\nframes 10\nscreen\nkey select\nframes 10\nkey soft2\nframes 5\nscreen\n");
			string[] s = PlayerRun.Screens(output);
			string[] shared = output.Split("[share] 箱庭シティ鉄道で駅をつくりました！ |  | ");
			Assert.Contains("撮影", s[1]);
			Assert.Equal(2, shared.Length);		// 1 回だけ共有する
			string shot = System.IO.File.ReadAllText(shared[1].Split('\n')[0]);
			Assert.Contains("1,000万", shot);		// 撮った駅の画面 (撮影ボタンは写らない)
			Assert.DoesNotContain("撮影", shot);
			Assert.Contains("メニュー", s[2]);
		}
	}
}
