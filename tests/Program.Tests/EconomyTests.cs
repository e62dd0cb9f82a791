using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
	/// 収支一覧 (メニューの「その他」), 今日のミッション (挑戦, 中断と再開, 報酬)
	public class EconomyTests
	{
		/// 会話やイベントの窓を閉じる
		private static readonly string CLOSE = string.Concat(Enumerable.Repeat("key select\nframes 10\n", 8));
		/// 新しい駅でみどり線を 1番線につなぎ, 改札と券売機を建てる (TrainTests と同じ)
		private static readonly string STATION = PlayerRun.NEW_GAME + CLOSE
			+ "drag 120 160 120 60\ndrag 120 160 120 60\ndrag 120 160 20 160\ndrag 120 160 20 160\nframes 5\n"
			+ "tap 130 120\nframes 10\nkey select\nframes 10\ntap 100 80\nframes 10\ntap 50 190\nframes 10\n" + CLOSE
			+ Build("110 140", "60 100", TALK) + Build("160 140", "170 100");
		/// 初めての画面や操作で出る会話 (建設の一覧: event 35, 1 マスの施設: 82, 利用料の回収: 78, 収支: 73, ミッション: 100 と達成: 1, アイテム箱: 72, 季節イベントのスキップ: 115, 1年目の年間報告書: 74, ゲージが満タン: 95, 使えないアイテム: 132) を閉じる
		private const string TALK = "frames 10\nkey select\nframes 10\n";
		/// メニュー → その他 → 収支 (4 番目)
		private const string BALANCE = "key soft2\nframes 10\ntap 5 185\nframes 10\ntap 33 162\nframes 10\nscreen\n";
		/// メニュー → ショップのタブ (下の欄に今日のミッション)
		private const string MISSION_TAB = "key soft2\nframes 5\ntap 5 137\nframes 5\n";

		private static string Build(string xy, string item, string talk = "")
		{
			return "tap " + xy + "\nframes 10\nkey soft2\nframes 10\ntap 40 58\nframes 10\n" + talk + "tap 90 65\nframes 10\n"
				+ "tap " + item + "\nframes 5\ntap " + item + "\nframes 10\n" + talk + "key select\nframes 10\nkey soft1\nframes 10\n";
		}

		/// 上のバーのお金 (画面で最初に描かれる「…万」)
		private static long Money(string screen)
		{
			return long.Parse(Regex.Match(screen, @"\) ([\d,]+)万\n").Groups[1].Value.Replace(",", ""));
		}

		/// 収支一覧の欄 name の値 (収入, 支出; 合計は 1 つ)
		private static long[] Row(string screen, string name)
		{
			string[] lines = screen.Split('\n');
			int i = System.Array.FindIndex(lines, l => l.EndsWith(") " + name));
			return lines.Skip(i + 1).TakeWhile(l => l.EndsWith("万")).Select(l => long.Parse(Regex.Match(l, @"\) (-?[\d,]+)万").Groups[1].Value.Replace(",", ""))).ToArray();
		}

		[Fact]
		public void BalanceReportShowsTodaysAndThisYearsIncomeAndTodayStartsAgainNextMonth()
		{
			// 15時の利用料のあと: 今日 / (左で) 今年; 月が替わると今日は 0, 今年は 4月の収入の合計
			string[] s = PlayerRun.Screens(PlayerRun.Run(STATION + "screen\nframes 2700\n" + TALK + BALANCE.Replace("screen\n", TALK + "screen\n") + "key left\nframes 3\nscreen\nkey soft2\nframes 5\nkey soft2\nframes 5\n"
				+ "until 月の報告 8000\nframes 200\ntap 120 160\nframes 20\n" + BALANCE + "key left\nframes 3\nscreen\n"));
			long fee = Money(s[2]) - Money(s[1]);
			Assert.True(fee > 0);
			Assert.Contains("収支一覧 1/3", s[2]);
			Assert.Contains(") 今日\n", s[2]);
			Assert.Equal(new long[] { fee, 0 }, Row(s[2], "建設"));
			Assert.Equal(new long[] { fee, 0 }, Row(s[2], "小計"));
			Assert.Equal(new long[] { fee }, Row(s[2], "合計"));
			Assert.Contains(") 今年\n", s[3]);
			Assert.Equal(new long[] { fee }, Row(s[3], "合計"));
			Assert.Equal(new long[] { 0 }, Row(s[4], "合計"));	// 5月の今日
			Assert.Contains(") 今年\n", s[5]);
			Assert.Equal(new long[] { Money(s[5]) - Money(s[1]) }, Row(s[5], "合計"));
			Assert.True(Money(s[5]) - Money(s[1]) > fee);	// 22時の利用料も
		}

		[Fact]
		public void MissionSuspendedMissesIncomeAndResumedOneIsRewarded()
		{
			// 実際の日付によらないよう, どの日のミッションも「1万を売上げる」(報酬 3万) にしたデータで
			string dir = PlayerRun.PlayerWith(("mission.txt", t => string.Concat(Enumerable.Range(1, 31).Select(day => (day - 1) + "\t" + day + "\t2\t-1\t1\t1\t1\t3\t3\n"))));
			// 挑戦 → 中断 → 15時の利用料 → 再開 → 22時の利用料で達成
			string[] s = PlayerRun.Screens(PlayerRun.Run(STATION + MISSION_TAB + "tap 100 280\nframes 10\n" + TALK + "screen\nkey soft2\nframes 10\n"
				+ "tap 226 285\nframes 5\nscreen\ntap 48 195\nframes 5\nframes 2700\n" + TALK + MISSION_TAB + "screen\ntap 100 280\nframes 10\nscreen\nkey soft2\nframes 10\n"
				+ "until お金ゲット 3000\nframes 40\nscreen\nkey select\nframes 10\n" + TALK + MISSION_TAB + "screen\n", null, dir));
			Assert.Contains("0/1\n", s[1]);
			Assert.Contains("1<pic=man>  を売上げる", s[1]);
			Assert.Contains("今日のミッションを中断しますか？", s[2]);
			Assert.Contains("再開する", s[3]);
			Assert.True(Money(s[3]) > Money(s[1]));
			Assert.Contains("0/1\n", s[4]);	// 中断中の売上は数えない
			Assert.Contains("3万円を手に入れました", s[5]);
			Assert.Equal(Money(s[5]) + 3, Money(s[6]));
			Assert.Contains("また明日挑戦してね。", s[6]);
		}

		/// アイテム箱でフィーバー笛 (先頭) を選んで「使う」
		private const string WHISTLE = "key soft2\nframes 5\ntap 5 137\nframes 5\ntap 33 50\nframes 2\ntap 33 50\nframes 20\ntap 26 80\nframes 5\ntap 106 282\nframes 30\n";
		private const string FEVER_BUTTON = "value=0x1001f";

		[Fact]
		public void FeverGaugeFilledByWhistlesStartsFeverInDaytimeAndRefusesWhistlesUntilItEnds()
		{
			// 笛だけを 5本持たせたデータで (アイテム箱の先頭に並ぶ): 改札と券売機の建設のあと笛 5本を使うと, 満タンに要る 3本だけ使われる
			string dir = PlayerRun.PlayerWith(("item.txt", t => string.Join("\n", t.Split('\n').Select(line => {
				string[] f = line.Split('\t');
				if (f.Length > 8 && f[2] == "0") {
					f[9 + int.Parse(f[8]) + 3] = f[1] == "フィーバー笛" ? "5" : "0";	// 効果値の配列のあと: 効果時間, ランク, アイコン, 最初の在庫
				}
				return string.Join("\t", f);
			}))));
			string[] s = PlayerRun.Screens(PlayerRun.Run(STATION + WHISTLE + "tap 108 217\nframes 10\nscreen\nkey select\nframes 10\ntap 106 282\nframes 10\nscreen\n" + TALK
				+ "key soft2\nframes 10\nkey soft2\nframes 100\n" + TALK + "screen\ntap 200 60\nframes 10\nscreen\n" + TALK + WHISTLE + "screen\n" + TALK + "key soft2\nframes 10\nkey soft2\nframes 1100\n"
				+ WHISTLE + "tap 108 217\nframes 10\nscreen\n", null, dir));
			Assert.Contains("フィーバー笛を3個使用しました。", s[1]);
			Assert.DoesNotContain("いくつ使いますか", s[2]);	// 満タンになるので使えない
			Assert.Contains("(26,89) ×2\n", s[2]);
			Assert.Contains(FEVER_BUTTON, s[3]);
			Assert.InRange(Hour(s[3]), 6, 17);
			Assert.DoesNotContain(FEVER_BUTTON, s[4]);	// フィーバー中
			Assert.Contains("フィーバー開始!", s[4]);	// event 96 の会話
			Assert.DoesNotContain("いくつ使いますか", s[5]);	// フィーバー中は使えない
			Assert.Contains("フィーバー笛を2個使用しました。", s[6]);	// 終わると使える (最大値が増え, 満タンにならない)
		}

		/// 4月末の月報と町のレベルアップ, 6・9・12月の季節イベントを越えて年間報告書まで (TimeTests と同じ)
		private const string TO_YEAR_END = "until 利用料を回収しました 3000\n" + TALK + "until 月の報告 8000\nframes 200\ntap 120 160\n"
			+ "until 季節イベント 30000\nframes 40\ntap 120 160\nframes 40\ntap 20 280\nframes 20\n" + TALK
			+ "until 季節イベント 30000\nframes 40\ntap 120 160\nframes 40\ntap 20 280\nframes 20\n" + TALK
			+ "until 季節イベント 30000\nframes 40\ntap 120 160\nframes 40\ntap 20 280\nframes 20\n" + TALK
			+ "until 年間報告書 30000\nframes 60\nscreen\n";

		/// 上のバーの数 (時計, 年, 月, 利用者, お金, ポイント, コイン) の i 番目
		private static long Bar(string screen, int i)
		{
			return long.Parse(Regex.Match(screen.Split('\n')[i + 1], @"\) ([\d,]+)").Groups[1].Value.Replace(",", ""));
		}

		[Fact]
		public void StationRankedAtYearEndGetsBonusAndItsProfitsArePaidToTheNextStation()
		{
			// 券売機のある駅で 1年 → 年間報告書 → ランキング (ライバル 50/30/15/5pt) → ランクインボーナス (1位: 金賞の車両も)
			// → はなの駅を始めて 4月末: 月報に他の駅の売上 (その 40%) → 詳細 (他の駅の売上の一覧)
			string[] s = PlayerRun.Screens(PlayerRun.Run(STATION + TO_YEAR_END + "tap 30 160\nframes 60\n" + TALK + "tap 30 160\nframes 60\nscreen\nkey soft2\nframes 60\nscreen\nkey select\nscreen\nframes 60\nscreen\n"
				+ "key select\nframes 30\nkey right\nframes 3\ntap 110 250\nframes 30\ntap 60 150\nframes 5\ntap 60 150\nframes 100\n" + CLOSE + CLOSE
				+ "until 月の報告 8000\nframes 60\nscreen\ntap 199 231\nframes 10\nscreen\n"));
			Assert.Contains("ランキング入りを果たしました!", s[1]);
			Assert.Contains("年間全国ランキング", s[2]);
			Assert.DoesNotContain("圏外", s[2]);
			Assert.Contains("ランクインボーナス", s[3]);
			Assert.Contains(") 1位\n", s[3]);
			Assert.Equal(Bar(s[3], 4) + 100, Bar(s[4], 4));	// 1位は日本一の駅の賞: 100万, 100ポイント, コイン 30枚
			Assert.Equal(Bar(s[3], 5) + 100, Bar(s[4], 5));
			Assert.Equal(Bar(s[3], 6) + 30, Bar(s[4], 6));
			Assert.Contains("はやて特急を手に入れました!", s[5]);
			Assert.Contains("4月の報告", s[6]);
			Assert.Contains(") 詳細\n", s[6]);
			Assert.Contains("他の駅の売上", s[7]);
			Assert.Contains("まだ開発していません…", s[7]);	// かぜの駅
			long profits = Row(s[7], "みどり駅")[0];
			Assert.Equal(System.Math.Max(profits * 40 / 100, 1), Row(s[6], "詳細")[0]);
		}

		/// 上のバーの時計 (h:mm) の時
		private static int Hour(string screen)
		{
			return int.Parse(Regex.Match(screen, @"\) (\d+):\d\d\n").Groups[1].Value);
		}
	}
}
