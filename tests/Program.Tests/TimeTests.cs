using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
	/// 時間 (時, 月, 季節, 回収の時刻, 月報, 町のレベルアップ), 年度末 (年間報告書, 全国ランキング, 駅選択), 高速モード
	public class TimeTests
	{
		/// 4月末の月報 (タップで早送り) と町のレベルアップ (タップで閉じる)
		private const string FIRST_MONTH_END = "until 月の報告 8000\nframes 200\ntap 120 160\n";
		/// 6, 9, 12月 12:00 のオーナーのイベントを閉じ, 季節イベントの選択はスキップ
		private const string SKIP_SEASON_EVENT = "until 季節イベント 30000\nframes 40\ntap 120 160\nframes 40\ntap 20 280\nframes 20\n" + TALK;
		/// 初めての画面や操作で出る会話 (季節イベントのスキップ: event 115, ショップ選択: 111, コインショップ: 67, コインの購入: 113, レビュー: 81, 高速モード: 121, 1年目の年間報告書: 74) を閉じる
		private const string TALK = "frames 10\nkey select\nframes 10\n";

		private static string[] Screens(string script)
		{
			return PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + script));
		}

		/// 上のバーの時計 (h:mm) の時
		private static int Hour(string screen)
		{
			return int.Parse(Regex.Match(screen, @"\) (\d+):\d\d\n").Groups[1].Value);
		}

		[Fact]
		public void ClockCollectsAtItsHoursThenMonthReportAndTownLevelUp()
		{
			// 施設のない駅: 15:00 利用料, 23:00 賃料, 05:00 ポイントは回収できない; 月が替わると 4月の報告, 町レベル 2 でコイン 5枚
			string[] s = Screens("until 利用料 8000\nscreen\nuntil 賃料 8000\nscreen\n"
				+ "until 月の報告 8000\nframes 60\nscreen\nframes 110\nscreen\ntap 120 160\nframes 10\nscreen\nuntil ポイントが 2000\nscreen\n");
			Assert.Contains("今日は利用料", s[1]);
			Assert.Equal(15, Hour(s[1]));
			Assert.Contains("今日は賃料が", s[2]);
			Assert.Equal(23, Hour(s[2]));
			Assert.Contains("4月の報告", s[3]);
			Assert.Contains("研究員月給", s[3]);
			Assert.Contains("みどり町", s[4]);
			Assert.Contains("[touch 2] 0,0 240x320", s[4]);
			Assert.Contains("(208,4) 5\n", s[5]);	// 5月
			Assert.Contains("(230,37) 5\n", s[5]);	// コイン
			Assert.Contains("今日は<pic=lamp>ポイントが", s[6]);	// 05:00
			Assert.Equal(5, Hour(s[6]));
		}

		[Fact]
		public void YearEndShowsReportThenRankingThenStationSelect()
		{
			// 4月から 12月まで (季節は 6, 9, 12月に替わる) → 年間報告書 → 全国ランキング (圏外) → 駅選択で同じ駅を続ける
			StringBuilder script = new StringBuilder(FIRST_MONTH_END);
			for (int i = 0; i < 3; i++) {
				script.Append(SKIP_SEASON_EVENT);
			}
			script.Append("until 年間報告書 30000\nframes 60\ntap 30 160\nframes 60\n" + TALK + "key soft2\nframes 30\nscreen\ntap 30 160\nframes 60\nscreen\n"
				+ "key soft2\nframes 30\nscreen\ntap 100 250\nframes 30\ntap 180 190\nframes 30\nscreen\n");
			// 駅選択で「さくら駅」と名付けて始める
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME.Replace("until はじめる\n", "until はじめる\ntext さくら駅\ntap 170 150\nframes 3\n") + script));
			Assert.Contains("1年目の年間報告書", s[1]);
			Assert.Contains("(10,180) 駅利用\n", s[1]);
			Assert.Matches(@"\(\d+,178\) [\d,]+人\n", s[1]);	// 値はラベルの行に並ぶ
			Assert.Contains("今年もおつかれさまでした。", s[1]);
			Assert.Contains(") 4pt\n", s[1]);	// 合計ポイント (駅利用, 人口増加, 合計満足, 合計財産の 1pt ずつ)
			Assert.DoesNotContain("年間全国ランキング", s[1]);
			Assert.DoesNotContain("戻る", s[1]);	// 決定で進むだけ (右のソフトキーは効かない)
			Assert.Contains("年間全国ランキング", s[2]);
			Assert.Contains(") 1位\n", s[2]);
			Assert.Matches(@"\) 101位\n[^\n]*\) さくら駅が圏外だった\n", s[2]);	// 自分の順位 (100位より下)
			Assert.Contains("(203,345) 次\n", s[2]);
			Assert.DoesNotContain("年間全国ランキング", s[3]);
			Assert.Contains("地域のマップ", s[3]);
			Assert.DoesNotContain("地域のマップ", s[4]);
			Assert.Contains("(181,4) 2\n", s[4]);	// 2年目
			Assert.Contains("メニュー", s[4]);
		}

		/// コインショップでコイン 10枚 (お金で), レビュー 5枚, フォロー 5枚 → メニューに戻る
		private const string GET_20_COINS = "key soft2\nframes 10\nkey down\nframes 2\nkey down\nframes 2\ntap 30 88\nframes 3\n" + TALK + "tap 170 100\nframes 10\n" + TALK
			+ "tap 170 90\nframes 2\ntap 170 90\nframes 10\n" + TALK + "tap 120 160\nframes 10\n"
			+ "tap 60 220\nframes 2\ntap 60 220\nframes 10\n" + TALK + "frames 50\ntap 120 160\nframes 10\ntap 120 160\nframes 10\n"
			+ "tap 170 220\nframes 2\ntap 170 220\nframes 60\ntap 120 160\nframes 10\ntap 110 188\nframes 10\nkey soft2\nframes 10\n";
		/// メインメニューの速度ボタン
		private const string SPEED_BUTTON = "tap 30 310\nframes 10\n";

		[Fact]
		public void HighSpeedModeRentedForCoinsRunsTheClockFaster()
		{
			// 20 コインでレンタル → 速度ボタンで切り替え → 深夜の 100 フレームで 5 時を過ぎる (通常は 2 時ごろ)
			string[] s = Screens(GET_20_COINS + SPEED_BUTTON + "tap 60 190\nframes 10\ntap 120 190\nframes 20\nscreen\n" + TALK
				+ SPEED_BUTTON + "key soft2\nframes 100\nscreen\n");
			Assert.Contains("(230,17) 0\n", s[1]);	// コインを払った
			Assert.True(Hour(s[2]) >= 5);
		}

		[Fact]
		public void HighSpeedModeRefusedWithoutCoinsAndItsPurchaseStaysUnpaid()
		{
			// コインなしのレンタルは断られる; 現金で購入はストアが支払わないので開かず, もう一度押すとまた選択が出る
			string[] s = Screens("key soft2\nframes 10\n" + SPEED_BUTTON + "screen\ntap 60 190\nframes 10\ntap 120 190\nframes 20\nscreen\ntap 120 160\nframes 20\n"
				+ SPEED_BUTTON + "tap 180 190\nframes 60\nscreen\n" + SPEED_BUTTON + "screen\nkey soft2\nframes 10\nkey soft2\nframes 100\nscreen\n");
			Assert.Contains("[c20]レンタル", s[1]);
			Assert.Contains("現金で購入", s[1]);
			Assert.Contains("コインが足りません…", s[2]);
			Assert.DoesNotContain("現金で購入", s[3]);
			Assert.Contains("現金で購入", s[4]);
			Assert.True(Hour(s[5]) < 5);
		}
	}
}
