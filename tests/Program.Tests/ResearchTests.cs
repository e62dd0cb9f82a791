using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
	/// 研究員, 研究 (車両・施設・街), メール, お客さん (一覧・情報・ターゲット)
	public class ResearchTests
	{
		/// 新しい駅を始め、最初の会話を閉じる
		private const string START = PlayerRun.NEW_GAME + "frames 40\n"
			+ "tap 120 160\nframes 10\ntap 120 160\nframes 10\ntap 120 160\nframes 10\n"
			+ "tap 120 160\nframes 10\ntap 120 160\nframes 10\ntap 120 160\nframes 10\n";
		/// 15:00 (研究の一覧が更新される) まで待つ
		private const string WAIT_15 = "until 15: 8000\nframes 40\n";
		/// 6 月 12:00 の季節イベント (オーナーから 10 ポイント) まで月末の報告を閉じて進め, スキップする
		private static readonly string JUNE = string.Concat(Enumerable.Repeat("until 季節イベント 500\ntap 230 200\n", 40)) + "until 季節イベント 500\ntap 20 280\nframes 45\n" + TALK;
		/// メニュー → 経営 → 研究
		private const string OPEN_RESEARCH = "key soft2\nframes 10\ntap 8 90\nframes 10\ntap 38 52\nframes 5\ntap 38 52\nframes 20\n";
		/// 初めての画面や操作で出る会話 (雇う: event 55, 指示: 56, 車両の開発: 57, 周辺の開発: 59, 入れ替え: 61, 施設の投資: 58, 研究の開始: 120, 客一覧: 70, レベル上限: 109, ターゲット: 64, メール箱: 63, 研究の完了: 135, 季節イベントのスキップ: 115, ショップ: 111, 66, 112) を閉じる
		private const string TALK = "frames 10\nkey select\nframes 10\n";
		/// 空きの枠 0 に研究員アキラ (月給 10万, 獲得 30万) を雇い、会話を閉じる
		private const string HIRE = "tap 100 110\nframes 20\n" + TALK + "tap 110 250\nframes 10\ntap 110 250\nframes 20\n";
		/// 枠 0 の研究員の指示画面 (1 回目は「採用しました」を消す)
		private const string OPEN_MENU = "tap 100 110\nframes 10\ntap 100 110\nframes 10\n";
		private const string FIRST_MENU = OPEN_MENU + TALK;
		/// 研究を始めたお知らせを閉じてゲーム画面に戻り、月末の報告を閉じる
		private const string CLOSE_AND_PASS_MONTH = "tap 120 160\nframes 10\nkey soft2\nframes 5\nkey soft2\nframes 5\n"
			+ "until みどり町 9000\n"
			+ "tap 120 160\nframes 20\ntap 120 160\nframes 20\ntap 120 160\nframes 20\n"
			+ "tap 120 160\nframes 20\ntap 120 160\nframes 20\ntap 120 160\nframes 20\n";
		/// 研究の完了 (遅れても) を待ち、メールボックス → 先頭のメール → 読み終える
		private const string CLAIM_MAIL = "until 研究の成果 9000\n" + TALK + "until 研究が 9000\nframes 2500\n"
			+ "tap 10 30\nframes 10\n" + TALK + "screen\ntap 100 95\nframes 10\nscreen\ntap 60 245\nframes 20\nscreen\n";

		private static string[] Screens(string script)
		{
			return PlayerRun.Screens(PlayerRun.Run(script));
		}

		private static int Count(string text, string word)
		{
			return Regex.Matches(text, Regex.Escape(word)).Count;
		}

		[Fact]
		public void HireResearcher_PaysRecruitCostAndAddsSalary()
		{
			string[] s = Screens(START + OPEN_RESEARCH + "tap 100 110\nframes 20\n" + TALK + "screen\ntap 110 250\nframes 10\nscreen\n");
			Assert.Contains("研究員アキラ", s[1]);
			Assert.Contains("獲得", s[1]);
			Assert.Contains("研究員アキラさんを採用しました", s[2]);
			Assert.Contains("970万", s[2]);						// 1,000万 - 獲得 30万
			Assert.Contains("<pic=money>10万", s[2]);			// 合計月給
		}

		[Fact]
		public void ReplacedResearcherCanBeRecruitedAgain()
		{
			// アキラを雇い, 入れ替えでミドリ (獲得 40万, 月給 12万) に替え, もう一度「入れ替える」
			string[] s = Screens(START + OPEN_RESEARCH + HIRE + FIRST_MENU
				+ "tap 60 250\nframes 5\ntap 60 250\nframes 20\n" + TALK + "screen\n"
				+ "tap 120 160\nframes 10\n" + OPEN_MENU + "tap 60 250\nframes 20\nscreen\n");
			Assert.Contains("研究員ミドリさんを採用しました", s[1]);
			Assert.Contains("930万", s[1]);
			Assert.Contains("<pic=money>12万", s[1]);
			Assert.Contains("研究員アキラ", s[2]);				// 外れた研究員がまた募集に出る
			Assert.Contains("獲得", s[2]);
		}

		[Fact]
		public void MoreResearcherSlotsNeedCoins()
		{
			string[] s = Screens(START + OPEN_RESEARCH + "tap 120 160\nframes 10\nscreen\ntap 120 190\nframes 20\nscreen\n");
			Assert.Contains("研究員枠を増やしますか？", s[1]);
			Assert.Contains("コインが足りません", s[2]);
		}

		[Fact]
		public void CarResearch_RunsPaysSalaryAndIsClaimedFromMail_TownFinishesWithCoins()
		{
			// 6 月にもらった 10 ポイントで車両の開発 (地下鉄 10pt)
			string[] s = Screens(START + JUNE + WAIT_15 + OPEN_RESEARCH + HIRE + FIRST_MENU
				+ "tap 60 100\nframes 5\ntap 60 100\nframes 10\ntap 60 100\nframes 5\ntap 110 250\nframes 10\nscreen\ntap 60 190\nframes 10\nscreen\n" + TALK
				+ CLOSE_AND_PASS_MONTH.Substring(0, CLOSE_AND_PASS_MONTH.IndexOf("until")) + "until 研究の成果 9000\nscreen\n" + CLAIM_MAIL
				// 6 月のコイン 5 枚で、街の開発を「すぐ完成」
				+ "tap 120 160\nframes 20\ntap 120 160\nframes 20\nkey soft2\nframes 10\n" + OPEN_RESEARCH
				+ "tap 100 110\nframes 10\ntap 60 190\nframes 5\ntap 60 190\nframes 10\ntap 60 190\nframes 5\ntap 110 250\nframes 10\ntap 180 190\nframes 20\nscreen\n");
			Assert.Contains("費用 <pic=lamp>10", s[1]);			// 確認の窓の費用はポイント
			Assert.Contains("(172,17) 10\n", s[1]);
			Assert.Contains("車両の開発を開始しました", s[2]);
			Assert.Contains("(180,17) 0\n", s[2]);					// ポイント 10 → 0
			Assert.Contains("970万", s[2]);						// お金は払わない (1,000万 - 獲得 30万)
			Assert.Contains("研究の成果が出ました", s[3]);		// 研究の完了の会話 (event 135, 他のアプリの 68 とは別)
			Assert.Contains("メール 1通", s[4]);
			Assert.Contains("960万", s[4]);						// 月末に月給 10万
			Assert.True(s[5].Contains("研究が完了しました") || s[5].Contains("研究が大成功しました"));
			Assert.Contains("もぐら地下鉄が使えるようになりました", s[6]);
			Assert.Contains("メール 0通", s[6]);
			Assert.Contains("街の開発を開始しました", s[7]);
			Assert.Contains("660万", s[7]);						// 960万 - 300万
			Assert.Contains("何をしましょう", s[7]);				// もう研究中ではない
		}

		[Fact]
		public void TownResearch_AddsPopulationAndRoutePoints_ThenNewsMail_ThenResearcherLevelUp()
		{
			string[] s = Screens(START + WAIT_15 + OPEN_RESEARCH + HIRE + FIRST_MENU
				+ "tap 60 190\nframes 5\ntap 60 190\nframes 10\ntap 60 190\nframes 5\ntap 110 250\nframes 10\ntap 60 190\nframes 20\nscreen\n" + TALK
				+ CLOSE_AND_PASS_MONTH + CLOSE_AND_PASS_MONTH.Substring(CLOSE_AND_PASS_MONTH.IndexOf("until"))
				+ "until 季節イベント 6000\ntap 20 280\nframes 10\n" + TALK + CLAIM_MAIL
				// 人口 1,500 でニュースのメール (event 150) → 読んで削除
				+ "tap 120 160\nframes 50\ntap 120 160\nframes 50\ntap 120 160\nframes 50\nkey soft2\nframes 10\n"
				+ "until ニュースが届きました 3000\nframes 200\ntap 10 30\nframes 10\ntap 100 95\nframes 20\nscreen\n"
				+ "tap 60 280\nframes 10\ntap 180 190\nframes 20\nscreen\n"
				// 6 月にもらった 10 ポイントで (夏のセール) ピカピカモップを買い, 研究員アキラのレベルアップに使う
				+ "key soft2\nframes 10\nkey soft2\nframes 10\ntap 8 138\nframes 10\ntap 38 90\nframes 20\n" + TALK + "tap 50 100\nframes 20\n" + TALK
				+ "tap 100 300\nframes 20\ntap 110 215\nframes 30\n" + TALK + "tap 120 160\nframes 20\nkey soft2\nframes 10\n"
				+ "tap 8 90\nframes 10\ntap 38 52\nframes 5\ntap 38 52\nframes 20\ntap 100 110\nframes 10\ntap 160 180\nframes 5\ntap 160 180\nframes 20\n"
				+ "key select\nframes 10\ntap 25 115\nframes 10\nscreen\ntap 160 250\nframes 10\ntap 110 250\nframes 150\nscreen\n");
			Assert.Contains("街の開発を開始しました", s[1]);
			Assert.Contains("670万", s[1]);						// 970万 - 300万
			Assert.Contains("地下鉄はなの線が見つかりました", s[4]);
			Assert.Contains("1,500人", s[4]);					// 人口 1,000 → 1,500
			Assert.Matches(@"\) 0\n[^\n]*→\n[^\n]*\) 100", s[4]);	// 路線Pt 0 → 100
			Assert.Contains("はこにわ通信", s[5]);
			Assert.Contains("みどり町の人口が増えています。", s[5]);
			Assert.Contains("メール 0通", s[6]);
			Assert.Contains("ピカピカモップ", s[7]);
			Assert.DoesNotContain("×1", s[7]);					// 1 個をレベルアップの枠に入れた
			Assert.Contains("研究員のレベルアップ", s[8]);
			Assert.Contains("使えるアイテムがありません", s[8]);	// 経験値にして使い切った

			// 経験値がちょうど Lv2 までの 3,000 のモップを 1 個持って始めるデータで: 使うと経験値がすべて足されて Lv2 になる
			string dir = PlayerRun.PlayerWith(BuildTests.Set("item.txt", "0", 13, "1"), BuildTests.Set("item.txt", "0", 15, "3000"));
			s = PlayerRun.Screens(PlayerRun.Run(START + WAIT_15 + OPEN_RESEARCH + HIRE + FIRST_MENU + "tap 160 180\nframes 5\ntap 160 180\nframes 20\n" + TALK
				+ "tap 25 115\nframes 10\ntap 160 250\nframes 10\ntap 110 250\nframes 150\nscreen\n", null, dir));
			Assert.Contains("Lv1→Lv2", s[1]);
		}

		[Fact]
		public void ResearchRefusedWithoutPointsOrCoins()
		{
			// 施設の投資 (ポイント 20) を決定, 車両の開発を「すぐ完成」(コイン 5)
			string[] s = Screens(START + WAIT_15 + OPEN_RESEARCH + HIRE + FIRST_MENU
				+ "tap 160 100\nframes 5\ntap 160 100\nframes 10\n" + TALK + "tap 60 190\nframes 20\nscreen\n"
				+ "tap 120 160\nframes 10\nkey soft2\nframes 10\n"
				+ "tap 60 100\nframes 5\ntap 60 100\nframes 10\ntap 110 250\nframes 10\ntap 180 190\nframes 20\nscreen\n");
			Assert.Contains("ポイントが足りません", s[1]);
			Assert.Contains("コインが足りません", s[2]);
			Assert.Contains("970万", s[2]);						// 何も払っていない
			Assert.DoesNotContain("実施中", s[2]);
		}

		[Fact]
		public void EmptyResearchListsIgnoreSelect()
		{
			// 15:00 前: 車両の開発と周辺の開発は空 (「投資のお話しは現在ありません。」); 決定しても何も起きない
			string[] s = Screens(START + OPEN_RESEARCH + HIRE + FIRST_MENU + "tap 60 100\nframes 5\ntap 60 100\nframes 10\n" + TALK + "key select\nframes 10\nscreen\n"
				+ "key soft2\nframes 10\ntap 60 190\nframes 5\ntap 60 190\nframes 10\n" + TALK + "key select\nframes 10\nscreen\n");
			Assert.Contains("投資のお話しは現在ありません。", s[1]);
			Assert.Contains("周辺の開発", s[2]);
			Assert.Contains("投資のお話しは現在ありません。", s[2]);

			// 地下鉄車両開発 (研究 0, 費用 10, 期間 24) の解放条件を無し (-1) にしたデータで: 未解放の一覧に入っても車両の開発が開き, 条件を見られる
			string dir = PlayerRun.PlayerWith(("research.txt", t => t.Replace("\t10\t24\t1\t3\t0\t1\t1\t", "\t10\t24\t-1\t")));
			s = PlayerRun.Screens(PlayerRun.Run(START + OPEN_RESEARCH + HIRE + FIRST_MENU + "tap 60 100\nframes 5\ntap 60 100\nframes 10\n" + TALK + "tap 160 280\nframes 10\nscreen\n", null, dir));
			Assert.Contains("ﾀｳﾝﾚﾍﾞﾙが2になる", s[1]);			// 特急車両開発の条件
		}

		[Fact]
		public void CustomerListAndInfo_LevelUnlockNeedsPoints()
		{
			string[] s = Screens(START + "key soft2\nframes 10\ntap 8 186\nframes 10\ntap 38 52\nframes 20\n" + TALK + "screen\nkey select\nframes 20\nscreen\n"
				+ "key 67108864\nframes 10\nscreen\n" + TALK + "key select\nframes 20\nscreen\n"	// レベル上限アップ (ポイント 0)
				+ "tap 120 160\nframes 10\nscreen\ntap 222 60\nframes 10\nscreen\n");	// コインで払うかの窓 → × で閉じる
			Assert.Contains("客一覧 1/4", s[1]);
			Assert.Contains("学生くん", s[1]);
			Assert.Contains("学生さん", s[1]);
			Assert.Contains("お客さん情報", s[2]);
			Assert.Contains("学生くんの予定", s[2]);
			Assert.Contains("グルメ", s[2]);					// 好み
			Assert.Contains("レベルの上限をアップします", s[3]);
			Assert.Contains("ポイントが足りません", s[4]);
			Assert.Contains("(198,345) 戻る", s[5]);
			Assert.Contains("メッセージ", s[5]);
			Assert.DoesNotContain("メッセージ", s[6]);		// 払わずに閉じた
			Assert.Contains("学生くんの予定", s[6]);
		}

		[Fact]
		public void TargetCustomers_RemoveAndSet()
		{
			// 枠 0 を撤去し, 空いた枠で客一覧から学生くんを選び直す; 既にターゲットの学生さんは選べない
			string[] s = Screens(START + "key soft2\nframes 10\ntap 8 90\nframes 10\ntap 38 166\nframes 20\n" + TALK + "screen\n"
				+ "key soft1\nframes 10\nscreen\n"
				+ "key select\nframes 10\nscreen\n" + TALK + "key select\nframes 10\nscreen\n"
				+ "tap 60 180\nframes 10\nkey select\nframes 10\nscreen\n");
			Assert.Contains("動向調査ターゲット", s[1]);
			Assert.Equal(4, Count(s[1], "未設定"));				// 学生くん, 学生さん + 空き 4
			Assert.Equal(5, Count(s[2], "未設定"));
			Assert.Contains("動向を調べたいお客さんを", s[3]);	// ターゲットを選ぶ客一覧の会話 (event 65)
			Assert.Equal(4, Count(s[4], "未設定"));
			Assert.DoesNotContain("客一覧", s[4]);
			Assert.Contains("客一覧", s[5]);					// ターゲット済みの学生くんでは閉じない
		}
	}
}
