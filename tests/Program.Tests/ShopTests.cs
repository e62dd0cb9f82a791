using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Program.Tests
{
	/// 季節イベント, アイテムショップ, コインショップ, 今日のミッション
	public class ShopTests
	{
		/// メインメニューの「ショップ」タブ (下を 2 回)
		private const string SHOP_TAB = "key soft2\nframes 10\nkey down\nframes 2\nkey down\nframes 2\n";
		/// ショップタブの「ショップ」→ ショップ選択
		private const string SHOP_SELECT = SHOP_TAB + "tap 30 88\nframes 3\n" + TALK;
		private const string ITEM_SHOP = SHOP_SELECT + "tap 50 100\nframes 5\n" + TALK;
		private const string COIN_SHOP = SHOP_SELECT + "tap 170 100\nframes 10\n" + TALK;
		/// 初めての画面や操作で出る会話 (ショップ選択: event 111, アイテムショップ: 66, コインショップ: 67, 季節イベントのスキップ: 115 と予定: 102, ミッション: 100, コインの購入: 113, 広告: 80, レビュー: 81) を閉じる
		private const string TALK = "frames 10\nkey select\nframes 10\n";

		/// 会話やイベントの窓を閉じる
		private static readonly string CLOSE = string.Concat(Enumerable.Repeat("key select\nframes 10\n", 8));
		/// 新しい駅で 1番線の「路線を選ぶ」札をタップし, みどり線をつなぐ (TrainTests と同じ)
		private static readonly string ROUTE = PlayerRun.NEW_GAME + CLOSE
			+ "drag 120 160 120 60\ndrag 120 160 120 60\ndrag 120 160 20 160\ndrag 120 160 20 160\nframes 5\n"
			+ "tap 130 120\nframes 10\nkey select\nframes 10\ntap 100 80\nframes 10\ntap 50 190\nframes 10\n" + CLOSE;

		/// 6 月 12:00 の季節イベント選択まで (会話や月末の報告はタップで閉じる)
		private static string UntilSeasonEvent(string start = PlayerRun.NEW_GAME)
		{
			StringBuilder s = new StringBuilder(start);
			for (int i = 0; i < 40; i++) {
				s.Append("until 季節イベント 500\ntap 230 200\n");
			}
			return s.Append("until 季節イベント 500\n").ToString();
		}

		[Fact]
		public void SeasonEventIsPaidInJuneAndItsGroupArrivesByTrainInJuly()
		{
			// 1番線にみどり線をつなぎ (列車が走る), 6 月に夏祭りを選んで決定 (町レベル 2 で 82 万), 7 月の列車で団体が降りる
			string[] s = PlayerRun.Screens(PlayerRun.Run(UntilSeasonEvent(ROUTE) + "screen\ntap 100 145\nframes 2\ntap 125 280\nframes 5\nscreen\n" + TALK
				+ "frames 45\ntap 230 200\nuntil 団体客 20000\nframes 40\nscreen\n"));
			Assert.Contains("季節イベント", s[1]);
			Assert.Contains("夏祭り", s[1]);
			Assert.Contains("7月", s[1]);
			Assert.DoesNotContain("お花見", s[1]);
			Assert.Contains("1,000万", s[1]);
			Assert.DoesNotContain("季節イベント", s[2]);
			Assert.Contains("918万", s[2]);
			Assert.Contains("夏祭り開催のおかげで", s[3]);
			Assert.Contains("団体客が5人ご乗車！", s[3]);
			Assert.Contains(" 7:", s[3]);
		}

		[Fact]
		public void SeasonEventsChosenTogetherAreRefusedWhenTheirSumExceedsThePoints()
		{
			// 紅葉狩りと初詣も 7月にしたデータで: 6 月に 2 つ (各 10pt) を選んで決定 → オーナーの 10 ポイントでは合計 20pt に足りない
			string[] s = PlayerRun.Screens(PlayerRun.Run(UntilSeasonEvent() + "tap 100 183\nframes 2\ntap 100 221\nframes 2\nscreen\ntap 125 280\nframes 5\nscreen\n",
				null, PlayerRun.PlayerWith(BuildTests.Set("seasonevent.txt", "2", 3, "6"), BuildTests.Set("seasonevent.txt", "3", 3, "6"))));
			Assert.Contains("合計 2つ実施", s[1]);
			Assert.Contains("(172,17) 10", s[1]);	// 持っているポイント
			Assert.Contains("ポイントが足りません…", s[2]);
			Assert.Contains("(172,17) 10", s[2]);
		}

		[Fact]
		public void TownDevelopAndAutumnEventReadEveryAttributeOfTheRoute()
		{
			// みどり線の駅で: 研究員を雇って周辺の開発 (街の特色 1〜6 に路線の値も) → 6月はスキップ → 9月に紅葉狩り (特色 5) → 10月の列車で団体
			string town = "key soft2\nframes 10\ntap 8 90\nframes 10\ntap 38 52\nframes 5\ntap 38 52\nframes 20\ntap 100 110\nframes 20\ntap 110 250\nframes 10\ntap 110 250\nframes 20\n" + TALK
				+ "tap 100 110\nframes 10\ntap 100 110\nframes 10\n" + TALK + "tap 60 190\nframes 5\ntap 60 190\nframes 10\nscreen\n" + string.Concat(Enumerable.Repeat("key soft2\nframes 10\n", 4));
			string[] s = PlayerRun.Screens(PlayerRun.Run(UntilSeasonEvent(UntilSeasonEvent(ROUTE + town) + "tap 20 280\nframes 45\n")
				+ "screen\ntap 100 145\nframes 2\ntap 125 280\nframes 50\ntap 230 200\nuntil 団体客 20000\nframes 40\nscreen\n"));
			Assert.Contains("周辺の開発", s[1]);
			Assert.Contains("実施可能", s[1]);
			Assert.Contains("10月", s[2]);
			Assert.Contains("紅葉狩り開催のおかげで", s[3]);
			Assert.Contains("団体客が", s[3]);
		}

		[Fact]
		public void ItemShopSellsForPointsAtTheSummerSale()
		{
			// 季節イベントはスキップ (無料), オーナーの 10 ポイントで宣伝チラシ (夏は半額 5) を 2 つ買う
			string[] s = PlayerRun.Screens(PlayerRun.Run(UntilSeasonEvent() + "tap 20 280\nframes 45\n" + TALK + ITEM_SHOP
				+ "screen\ntap 150 70\nframes 2\ntap 150 70\nframes 10\nkey right\nframes 3\nscreen\ntap 120 220\nframes 10\nscreen\n"));
			Assert.Contains("アイテムショップ", s[1]);
			Assert.Contains("夏の 50%OFF セール中!", s[1]);
			Assert.Contains("1,000万", s[1]);
			Assert.Contains("いくつ買いますか?", s[2]);
			Assert.Contains("宣伝チラシ を購入した", s[3]);
			Assert.Contains("現在 2個", s[3]);
			Assert.Contains("×2", s[3]);
		}

		[Fact]
		public void ItemShopListsOnlyItemsItSellsForPoints()
		{
			// 一覧の下まで送る: ポイントで買えないもの (ポイント袋) は並ばない
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + ITEM_SHOP + "drag 120 200 120 40\nframes 10\ndrag 120 200 120 40\nframes 10\nscreen\n"));
			Assert.Contains("お金袋", s[1]);
			Assert.DoesNotContain("ポイント袋", s[1]);
		}

		[Fact]
		public void ItemWithoutEnoughPointsOffersCoinsAndRefusesWithoutThem()
		{
			// ポイント 0: 足りない → コインでの支払いを選ぶ → コインも 0
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + ITEM_SHOP
				+ "tap 150 70\nframes 2\ntap 150 70\nuntil 足りません\nframes 10\nscreen\ntap 120 195\nframes 20\ntap 120 195\nframes 20\nscreen\n"));
			Assert.Contains("ポイントが足りません…", s[1]);
			Assert.Contains("コイン10枚で支払いますか?", s[1]);	// 20pt をコインで: 文と値段つきのボタン
			Assert.Contains("[c10]支払う", s[1]);
			Assert.Contains("コインが足りません…", s[2]);
			Assert.DoesNotContain("を購入した", s[2]);
		}

		[Fact]
		public void CoinShopSellsCoinsForMoneyAndTheNextPriceIsRefused()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + COIN_SHOP
				+ "screen\ntap 170 90\nframes 2\ntap 170 90\nframes 10\nscreen\n" + TALK + "tap 120 160\nframes 10\ntap 170 90\nframes 2\ntap 170 90\nframes 10\nscreen\n"));
			Assert.Contains("コインショップ", s[1]);
			Assert.Contains("600万", s[1]);
			Assert.Contains("コイン10枚 を購入した", s[2]);
			Assert.Contains("現在 10枚", s[2]);
			Assert.Contains("400万", s[2]);
			Assert.Contains("620万", s[2]);
			Assert.Contains("お金が足りません…", s[3]);
		}

		[Fact]
		public void CoinShopPacksStayUnpaidWhileAdReviewAndFollowGiveCoins()
		{
			// 施設Lvアップ×3 (課金: ストアは支払わない) → 広告 → レビュー → フォロー
			string output = PlayerRun.Run(PlayerRun.NEW_GAME + COIN_SHOP
				+ "tap 60 150\nframes 2\ntap 60 150\nframes 30\nscreen\n"
				+ "tap 170 150\nframes 2\ntap 170 150\nframes 10\ntap 200 200\nframes 10\n" + TALK + "screen\nframes 50\ntap 120 160\nframes 10\n"
				+ "tap 60 220\nframes 2\ntap 60 220\nframes 10\n" + TALK + "screen\nframes 50\ntap 120 160\nframes 10\ntap 120 160\nframes 10\n"
				+ "tap 170 220\nframes 2\ntap 170 220\nframes 10\nscreen\n");
			string[] s = PlayerRun.Screens(output);
			Assert.Contains("コインショップ", s[1]);
			Assert.DoesNotContain("届きました", s[1]);
			Assert.Contains("コインを1枚手に入れました!", s[2]);
			Assert.Contains("残り 23時間59分", s[2]);
			Assert.Contains("コインを5枚手に入れました!", s[3]);
			Assert.Contains("ありがとうございます", s[3]);
			Assert.Contains("[browser] market://details?id=", output);
			Assert.Contains("コインを5枚手に入れました!", s[4]);
			Assert.Contains("ツイートもたまに見てね", s[4]);
			Assert.Contains("[browser] https://twitter.com/example_studio", output);
		}

		/// 台本の screen (プレイヤーのスレッド) のたびに, ストアで保留中の購入をこのテストが支払い済みにする
		private class StorePays : StringWriter
		{
			public bool paid_;

			public override void WriteLine(string value)
			{
				paid_ |= value == "---- screen ----" && system.billing.ui.BillingManager.CompletePendingPurchase();
				base.WriteLine(value);
			}
		}

		[Fact]
		public void PaidPackIsDeliveredOnTheNextStartAsThreeManuals()
		{
			// このプロセスで遊ぶ (支払いはこのプロセスのストア): 施設Lvアップ×3 を買う → 支払い済み → セーブ
			string save = PlayerRun.NewSaveDir(), script = Path.GetTempFileName();
			File.WriteAllText(script, PlayerRun.NEW_GAME + COIN_SHOP + "tap 60 150\nframes 2\ntap 60 150\nframes 30\nscreen\nkey soft2\nframes 10\nkey soft2\nframes 10\nkey soft1\nuntil ゲームセーブ完了 100\nquit\n");
			TextWriter console = Console.Out;
			StorePays store = new StorePays();
			Environment.SetEnvironmentVariable("KAIRO_SAVE_DIR", save);	// PlayerRun は子プロセスに自分の値を渡す
			Console.SetOut(store);
			try {
				player.Player.Main(new[] { script });
			} finally {
				Console.SetOut(console);
			}
			Assert.True(store.paid_, store.ToString());
			// 次の起動で続きから: 届いた報告を閉じると付与 → アイテム箱に改良マニュアル 3 個
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.BOOT + "tap 100 212\nuntil 届きました\nscreen\nkey select\nframes 5\nkey select\nframes 10\n"
				+ SHOP_TAB + "tap 30 50\nframes 10\nscreen\n", save));
			Assert.Contains("施設Lvｱｯﾌﾟ ｱｲﾃﾑ", s[1]);
			Assert.Contains("改良マニュアル", s[2]);
			Assert.Contains("×3", s[2]);
		}

		[Fact]
		public void ShopCodeGivesItsCoinsAtOnceDuringPlay()
		{
			// サーバに登録された購入の注文ID がショップコード: コインショップで入れると, その場で報告と 30 枚
			server.GameServer gameServer = new server.GameServer();
			string url = "http://127.0.0.1:" + (16000 + Environment.ProcessId % 1000);
			gameServer.Start(16000 + Environment.ProcessId % 1000);
			new System.Net.Http.HttpClient().PostAsync(url + "/kairo/purchase.php", new System.Net.Http.StringContent("coin_30\tORDER-1\t0\n")).Wait();
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + COIN_SHOP + "text ORDER-1\nhold 20 355 110\nuntil 届きました 300\nscreen\nkey select\nframes 5\nkey select\nframes 10\nscreen\n", null, null, false, url));
			gameServer.Stop();
			Assert.Contains("届きました", s[1]);
			Assert.Contains("(222,17) 30", s[2]);	// 持っているコイン
		}

		[Fact]
		public void TodaysMissionStartsFromTheMenuAndShowsItsProgress()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + SHOP_TAB + "screen\ntap 120 280\nframes 5\n" + TALK + "screen\n"));
			DateTime now = DateTime.Now;
			Assert.Contains("今日のミッション", s[1]);
			Assert.Contains(now.Month + "/" + now.Day, s[1]);
			Assert.Contains("挑戦する", s[1]);
			Assert.DoesNotContain("挑戦する", s[2]);
			Assert.Contains(" 0/", s[2]);
		}
	}
}
