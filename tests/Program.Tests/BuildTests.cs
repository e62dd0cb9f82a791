using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Program.Tests
{
	/// 駅づくり: 施設の建設 (置ける所/置けない所, 代金), 移設と撤去, 駅の拡張, 施設の情報, プレゼント
	/// カーソルは新しい駅で (1,2) の通路。ホーム (9..14, 3..5) へはカメラのドラッグで動かす。
	public class BuildTests
	{
		/// メニュー → 建設 → 「施設」タブ → 券売機 (2 回タップで決定) → 建設モード
		private const string TICKET_MACHINE = "key soft2\nframes 5\nkey select\nframes 20\n" + TALK + "tap 90 65\nframes 5\ntap 160 100\nframes 2\ntap 160 100\nframes 5\n" + TALK;
		/// 初めての画面や操作で出る会話 (建設の一覧: event 35, 1 マスの施設の建設モード: event 82, メール箱: 63, 階の増設: 44, 新しい階: 3) を閉じる
		private const string TALK = "key select\nframes 10\n";
		/// カーソルをホームの (13,5) へ動かして建てる; 続くチュートリアルの話を閉じる
		private const string BUILD_AT_13_5 = "drag 220 300 7 133\nframes 3\nkey select\nframes 10\nscreen\n"
			+ "key select\nframes 20\nkey select\nframes 20\nkey select\nframes 20\nkey select\nframes 20\nkey select\nframes 20\nkey select\nframes 20\n";

		/// データの file の id の行の欄 field を value に変える
		internal static (string, System.Func<string, string>) Set(string file, string id, int field, string value)
		{
			return (file, text => string.Join("\n", text.Split('\n').Select(line => {
				string[] f = line.Split('\t');
				if (f[0] == id) f[field] = value;
				return string.Join("\t", f);
			})));
		}

		[Fact]
		public void BuildPaysThePriceOnPlatformAndIsRefusedOutsideOrOnOccupiedChip()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME
				+ "key soft2\nframes 5\nkey select\nframes 20\n" + TALK + "tap 180 65\nframes 5\nkey select\nframes 5\nscreen\n"	// 空の「特別」タブで決定
				+ TICKET_MACHINE.Substring(TICKET_MACHINE.IndexOf("tap 90 65"))
				+ "key select\nframes 5\nscreen\n"	// 通りの床 (区画の外)
				+ BUILD_AT_13_5
				+ "key select\nframes 10\nscreen\n"	// 建てた所にもう一度
				+ "key soft2\nframes 10\ntap 60 100\nframes 2\ntap 60 100\nframes 5\ndrag 20 200 95 238\nframes 3\nkey select\nframes 10\nscreen\n"));	// 戻る → 自動改札を (10,5) に
			Assert.Contains("まだ発見されていません", s[1]);	// 選べず一覧のまま
			Assert.Contains("そこには建てられません", s[2]);
			Assert.Contains("1,000万", s[2]);
			Assert.Contains("985万", s[3]);	// 券売機 30万の春セール半額
			Assert.Contains("そこには建てられません", s[4]);
			Assert.Contains("985万", s[4]);
			Assert.Contains("960万", s[5]);	// 自動改札 50万の半額
		}

		[Fact]
		public void RelocatedFacilityMovesAndDemolishedOneGivesItsStockBack()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + TICKET_MACHINE + BUILD_AT_13_5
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

		[Fact]
		public void PlatformExtensionPaysMoneyAndFinishesByTimeWhenCoinsAreShort()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME
				+ "key soft2\nframes 5\ntap 33 90\nframes 2\ntap 33 90\nframes 20\n"	// 駅拡張
				+ "key select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\n"
				+ "drag 200 250 82 154\nframes 3\nkey select\nframes 20\nscreen\n"	// ホームの左 (8,4)
				+ "tap 120 190\nframes 2\ntap 120 190\nframes 20\n"	// 決定
				+ "key select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nscreen\n"
				+ "tap 76 111\nframes 20\nscreen\ntap 120 190\nframes 20\nscreen\nkey select\nframes 20\n"	// 工事をコインで終える (コインが無い)
				+ "frames 2000\nscreen\n"));
			Assert.Contains("ホーム延長工事を行います", s[1]);
			Assert.Contains("200万", s[1]);
			Assert.Contains("800万", s[2]);
			Assert.Contains("value=0x1001d", s[2]);	// 工事中: すぐ終えるボタン
			Assert.Contains("工事をすぐ完了しますか", s[3]);
			Assert.Contains("コインが足りません", s[4]);
			Assert.DoesNotContain("value=0x1001d", s[5]);	// 時間で工事が終わった
		}

		[Fact]
		public void StairWhoseBackFacesTheMapEdgeIsRefusedWithoutError()
		{
			// ホームを右へ 2 回延長して右端の (22,*) まで広げ, 階段を左向き (後ろ 2 マスがマップの外) にして建てようとする
			string corner = "drag 230 280 5 50\nframes 10\ndrag 230 280 5 50\nframes 10\ndrag 230 280 5 50\nframes 10\n";	// カーソルを右下の角へ
			string expand = "key soft2\nframes 5\ntap 33 90\nframes 20\n";
			string decide = "frames 10\nkey select\nframes 20\ntap 120 190\nframes 2\ntap 120 190\nframes 20\n";
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME
				+ expand + string.Concat(Enumerable.Repeat("key select\nframes 40\n", 5)) + corner + "drag 5 50 166 227\nframes 10\ndrag 5 50 166 227\n" + decide	// (16,4)
				+ "key select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nframes 2000\n"
				+ expand + corner + "drag 5 50 119 204\nframes 10\ndrag 5 50 119 204\n" + decide + "frames 2000\n"	// (20,4)
				+ "key soft2\nframes 5\nkey select\nframes 20\n" + TALK + "tap 90 65\nframes 5\ntap 60 160\nframes 2\ntap 60 160\nframes 5\ntap 60 160\nframes 10\n"	// 階段
				+ corner + "drag 5 50 96 192\nframes 10\ndrag 5 50 96 192\nframes 10\ntap 153 91\nframes 10\nkey select\nframes 10\nscreen\n"));	// (22,4) で回転して決定
			Assert.Contains("400万", s[1]);	// 延長 200万 + 400万
			Assert.Contains("そこには建てられません", s[1]);
		}

		[Fact]
		public void ConstructionFinishesAtOnceWithTheCoinsTheFirstBuildGave()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + TICKET_MACHINE + BUILD_AT_13_5	// 初めての建設でコイン 3 枚
				+ "key soft1\nframes 10\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\n"
				+ "key soft2\nframes 5\ntap 33 90\nframes 2\ntap 33 90\nframes 20\n"
				+ "key select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\n"
				+ "drag 20 150 119 223\nframes 3\nkey select\nframes 20\ntap 120 190\nframes 2\ntap 120 190\nframes 20\n"	// (8,4) を延長
				+ "key select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nscreen\n"
				+ "tap 76 111\nframes 20\nscreen\ntap 120 190\nframes 20\nscreen\n"));	// すぐ完了 (コイン 3 枚)
			Assert.Contains("785万", s[2]);
			Assert.Contains("value=0x1001d", s[2]);
			Assert.Contains("工事をすぐ完了しますか", s[3]);
			Assert.Contains("券売機 Lv1", s[4]);
			Assert.DoesNotContain("value=0x1001d", s[4]);
			Assert.DoesNotContain("コインが足りません", s[4]);
		}

		[Fact]
		public void FacilityInfoOpensFromPanelAndEmptyItemCannotBeEquipped()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + TICKET_MACHINE + BUILD_AT_13_5
				+ "key soft1\nframes 10\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\n"
				+ "key select\nframes 5\ntap 140 305\nframes 10\nscreen\n"	// 情報
				+ "key select\nframes 10\nscreen\n"	// 空きスロット → アイテム箱
				+ "tap 110 284\nframes 10\nscreen\nkey soft2\nframes 10\nscreen\n"));	// 在庫 0 のアイテムで決定; 戻る
			Assert.Contains("施設の情報 1 / 2", s[2]);
			Assert.Contains("券売機", s[2]);
			Assert.Contains("Lv1/5", s[2]);
			Assert.Contains("ピカピカモップ", s[3]);
			Assert.Contains("×0", s[3]);
			Assert.Contains("ピカピカモップ", s[4]);	// 装備されずアイテム箱のまま
			Assert.Contains("(12,160) 空き", s[4]);
			Assert.Contains("(12,160) 空き", s[5]);		// 戻るでは何も装備しない
			Assert.DoesNotContain("をセット", s[5]);
		}

		/// メニュー → その他 → 施設一覧
		private const string FACILITY_LIST = "key soft2\nframes 5\nkey down\nkey down\nkey down\nframes 3\ntap 33 128\nframes 2\ntap 33 128\nframes 20\n";

		[Fact]
		public void FacilityListShowsBuiltBenchByFloorAndAffinityListOpensInBuildMode()
		{
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME
				+ "key soft2\nframes 5\nkey select\nframes 20\n" + TALK + "tap 60 220\nframes 2\ntap 60 220\nframes 5\n" + TALK	// 「環境」のベンチ
				+ "key 4\nframes 10\nscreen\nkey soft2\nframes 5\n"	// 相性の一覧
				+ BUILD_AT_13_5
				+ "key soft1\nframes 10\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\nkey select\nframes 40\n"
				+ FACILITY_LIST + "screen\nkey soft1\nframes 5\nscreen\n"));	// 施設一覧 → 切替
			Assert.Contains("ベンチの相性の良い施設一覧", s[1]);
			Assert.Contains("995万", s[2]);
			Assert.Contains("施設一覧 1/1", s[3]);
			Assert.Contains("#1", s[3]);
			Assert.Contains("ベンチ", s[3]);
			Assert.Contains("施設の相性 1/1", s[4]);

			// 施設の無い駅の一覧で決定: 一覧のまま
			s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + FACILITY_LIST + "key select\nframes 10\nscreen\n"));
			Assert.Contains("施設がありません", s[1]);
		}

		[Fact]
		public void BuildRefusedWhenMoneyAndCoinsAreShort()
		{
			// 券売機を 3,000万 (セールで 1,500万) にしたデータで: お金が足りずコインを勧められ, コインも無い
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + TICKET_MACHINE + "drag 220 300 7 133\nframes 3\nkey select\nframes 10\nscreen\n"
				+ "tap 120 190\nframes 10\nscreen\nkey select\nframes 10\nscreen\n", null, PlayerRun.PlayerWith(Set("chip.txt", "22", 21, "3000"))));
			Assert.Contains("お金が足りません", s[1]);
			Assert.Contains("[c150]建てる", s[1]);
			Assert.Contains("コインが足りません", s[2]);
			Assert.Contains("1,000万", s[3]);	// 建たず, 建設モードのまま
			Assert.Contains("完了", s[3]);
		}

		/// フロア増設のお知らせ (event 10: 2年目に届く) をすぐ届くようにしたデータで: メール → 階を増やす → 2F → 決定 → フロア拡張 → 決定
		private const string ADD_FLOOR = "frames 400\ntap 10 30\nframes 10\n" + TALK + "tap 100 95\nframes 10\nscreen\ntap 170 245\nframes 20\nscreen\n" + TALK
			+ "tap 100 70\nframes 5\ntap 100 70\nframes 20\ntap 120 190\nframes 20\ntap 170 150\nframes 5\ntap 170 150\nframes 20\ntap 120 190\nframes 20\n";
		private static readonly (string, System.Func<string, string>) MAIL_AT_ONCE = Set("event.txt", "10", 5, "1");

		[Fact]
		public void NewFloorMailOffersFloorWhichIsPaidAndFinishesByTime()
		{
			// 増設費を 100万にしたデータで: フロア拡張の費用は 100万 + エリア 300万と示され, それを払い, 工事 (コインが無い) は時間で終わる
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + ADD_FLOOR.Replace("tap 170 150\nframes 20\n", "tap 170 150\nframes 20\nscreen\n") + TALK + "screen\ntap 120 120\nframes 20\nscreen\ntap 120 190\nframes 20\nscreen\nkey select\nframes 2000\nscreen\n",
				null, PlayerRun.PlayerWith(MAIL_AT_ONCE, Set("map.txt", "0", 24, "100"))));
			Assert.Contains("フロア増設のお知らせ", s[1]);
			Assert.Contains("階を増やす", s[1]);
			Assert.Contains("費用: <pic=money>100万+増設: <pic=money>300万", s[2]);
			Assert.Contains("費用: <pic=money>400万", s[3]);
			Assert.Contains("フロアを追加します", s[3]);
			Assert.Contains("費用 <pic=money>400万", s[3]);
			Assert.Contains("600万", s[4]);
			Assert.Contains("value=0x170002", s[4]);	// 2F の階ボタン
			Assert.Contains("value=0x1001d", s[4]);	// 工事中
			Assert.Contains("工事をすぐ完了しますか", s[5]);
			Assert.Contains("コインが足りません", s[6]);
			Assert.DoesNotContain("value=0x1001d", s[7]);
			Assert.DoesNotContain("value=0x190004", s[7]);	// メールは消えた

			// 本来の増設費 1,000万 + 300万には 1,000万では足りない
			s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + ADD_FLOOR + "screen\n", null, PlayerRun.PlayerWith(MAIL_AT_ONCE)));
			Assert.Contains("お金が足りません", s[3]);
			Assert.Contains("1,000万", s[3]);
			Assert.DoesNotContain("value=0x170002", s[3]);
		}

		[Fact]
		public void FloorButtonHintShowsWhenTheYearTwoMailAddsAFloor()
		{
			// 増設費 100万のデータで改札を建て (最初のヒントを終える) 1年を終え, 同じ駅の 2年目: フロア増設のお知らせで階を増やすと, フロアボタンのヒントが出る
			string year = TICKET_MACHINE.Replace("160 100", "60 100") + BUILD_AT_13_5.Replace("screen\n", "") + "key soft1\nframes 10\n" + "until 月の報告 8000\nframes 200\ntap 120 160\n" + string.Concat(Enumerable.Repeat("until 季節イベント 30000\nframes 40\ntap 120 160\nframes 40\ntap 20 280\nframes 20\n" + TALK, 3))
				+ "until 年間報告書 30000\nframes 60\ntap 30 160\nframes 60\n" + TALK + "tap 30 160\nframes 60\nkey soft2\nframes 30\ntap 100 250\nframes 30\ntap 180 190\nframes 30\n";
			string[] s = PlayerRun.Screens(PlayerRun.Run(PlayerRun.NEW_GAME + year + ADD_FLOOR + TALK + "screen\n", null, PlayerRun.PlayerWith(Set("map.txt", "0", 24, "100"))));
			Assert.Contains("フロア増設のお知らせ", s[1]);
			Assert.Contains("value=0x170002", s[3]);	// 2F の階ボタン
			Assert.Contains("フロアボタンで階を切り替えよう", s[3]);
		}
	}
}
