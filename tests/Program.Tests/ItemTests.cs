using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
	/// アイテムを施設に使う, 装備, テナント (業者) の選択, 施設のプレゼント
	public class ItemTests
	{
		private static readonly string CLOSE = string.Concat(Enumerable.Repeat("key select\nframes 10\n", 8));
		/// 1番線にみどり線をつなぐ (TrainTests と同じ)
		private static readonly string ROUTE = CLOSE + "drag 120 160 120 60\ndrag 120 160 120 60\ndrag 120 160 20 160\ndrag 120 160 20 160\nframes 5\n"
			+ "tap 130 120\nframes 10\nkey select\nframes 10\ntap 100 80\nframes 10\ntap 50 190\nframes 10\n" + CLOSE;
		/// メニュー → ショップタブ → アイテム (アイテム箱)
		private const string ITEM_BOX = "key soft2\nframes 10\nkey down\nframes 2\nkey down\nframes 2\ntap 30 50\nframes 10\n";
		/// 初めての画面や操作で出る会話 (季節イベントのスキップ: event 115, ショップ選択: 111, コインショップ: 67, コインの購入: 113, アイテムショップ: 66,
		/// アイテムの購入: 112, 建設の一覧: 35, 1 マスの施設: 82, アイテム箱: 72, 満足UPのアイテム: 28 と使用: 29, 業者の選択: 38) を閉じる
		private const string TALK = "frames 10\nkey select\nframes 10\n";

		/// 画面の xy をタップしてカーソルを置き, 建設 → tab のタブの item を建てる
		private static string Build(string xy, string tab, string item, string talk = "")
		{
			return "tap " + xy + "\nframes 10\nkey soft2\nframes 10\ntap 40 58\nframes 10\n" + talk + "tap " + tab + "\nframes 10\n"
				+ "tap " + item + "\nframes 5\ntap " + item + "\nframes 10\n" + talk + "key select\nframes 10\nkey soft1\nframes 10\n";
		}

		/// 6 月 12:00 の季節イベントまで進め (オーナーから 10 ポイント), スキップする
		private static StringBuilder June()
		{
			StringBuilder s = new StringBuilder(PlayerRun.NEW_GAME);
			for (int i = 0; i < 40; i++) {
				s.Append("until 季節イベント 500\ntap 230 200\n");
			}
			return s.Append("until 季節イベント 500\ntap 20 280\nframes 45\n" + TALK);
		}

		/// メニュー → ショップ → コインショップでコイン 10 枚 (600万) を買い, アイテムショップを開く
		private static readonly string COINS_THEN_ITEM_SHOP = "key soft2\nframes 10\nkey down\nframes 2\nkey down\nframes 2\ntap 30 88\nframes 3\n" + TALK + "tap 170 100\nframes 10\n" + TALK
			+ "tap 170 90\nframes 2\ntap 170 90\nframes 10\n" + TALK + "tap 120 160\nframes 10\nkey soft2\ntap 30 88\nframes 3\ntap 50 100\nframes 10\n" + TALK;

		/// アイテムショップで xy の品をポイント不足のためコインで買う
		private static string BuyWithCoins(string xy)
		{
			return "tap " + xy + "\nframes 2\ntap " + xy + "\nframes 20\ntap 120 195\nframes 20\ntap 120 195\nframes 20\n" + TALK + "tap 120 160\nframes 10\n";
		}

		private static string[] Screens(string script)
		{
			return PlayerRun.Screens(PlayerRun.Run(script));
		}

		[Fact]
		public void BadgeBoughtWithCoinsIsUsedOnFacilityNotOnPlatformAndMopIsEquippedAndBadgeSatisfies()
		{
			// 6 月: コイン 10 枚 (600万) を買い, バッジ (夏 12pt) をポイント不足でコインで, モップ (夏 10pt) をポイントで買う
			StringBuilder s = June()
				.Append(COINS_THEN_ITEM_SHOP)
				.Append(BuyWithCoins("60 160"))
				.Append("tap 50 70\nframes 2\ntap 50 70\nframes 10\ntap 120 222\nframes 10\ntap 120 160\nframes 10\nkey soft2\nframes 10\nkey soft2\nframes 10\n")
				.Append(ROUTE).Append(Build("160 140", "90 65", "170 100", TALK))	// 券売機を建てる (カーソルはその上)
				.Append(ITEM_BOX + TALK).Append("screen\ntap 63 81\nframes 5\ntap 110 284\nframes 10\n" + TALK)	// バッジを使う → 施設を選ぶモード
				.Append("tap 190 130\nframes 10\nkey select\nframes 10\nscreen\n")	// ホームを選ぶ: 使えない
				.Append("tap 70 190\nframes 10\nkey select\nframes 10\n" + TALK + "screen\n")	// 券売機を選ぶ
				.Append(ITEM_BOX).Append("screen\nkey soft2\nframes 10\nkey soft2\nframes 10\n")
				.Append("key select\nframes 5\ntap 140 305\nframes 10\nkey select\nframes 10\ntap 110 284\nframes 10\nscreen\n")	// 券売機の情報 → 空きスロットにモップ
				.Append("tap 120 160\nframes 20\ntap 120 160\nframes 20\nkey soft2\nframes 460\nkey soft2\nframes 10\nkey down\nframes 2\nkey down\nframes 2\nkey down\nframes 2\ntap 30 50\nframes 10\nscreen\n");	// 14 時台: 客一覧
			// 券売機の品質を 40 (モップ込み) にした写し: 夏の学生さん (満足率 120%) はバッジ (+20%) で 40 × 140% / 10 = 5 = 満足基準 → 大満足で EXP +1 (バッジなしなら 4)
			string[] r = PlayerRun.Screens(PlayerRun.Run(s.ToString(), playerDir: PlayerRun.PlayerWith(("chip.txt", t => Regex.Replace(t, @"(券売機.*?\t6\t2\t)10\t40", "${1}50\t90")))));
			Assert.Contains("ピカピカモップ", r[1]);
			Assert.Equal(2, Regex.Matches(r[1], @"×1\n").Count);	// モップとバッジ
			Assert.Contains("満足UPする施設をタッチしてください", r[2]);
			Assert.Contains("戻る", r[2]);	// 選ぶモードのまま
			Assert.Contains("メニュー", r[3]);	// 使って元のモードへ
			Assert.Equal(1, Regex.Matches(r[4], @"×1\n").Count);	// バッジは使った
			Assert.DoesNotContain("にっこりバッジ", r[4]);
			Assert.Contains("ピカピカモップ をセット", r[5]);
			Assert.Contains("(+5)", r[5]);
			Assert.DoesNotContain("空き", r[5]);
			Assert.Contains("(168,98) 学生さん\n", r[6]);
			Assert.Contains("(191,133) 1/3\n", r[6]);
		}

		[Fact]
		public void FlyerRestocksTheFloorPickedFromTheFloorList()
		{
			// 6 月に宣伝チラシを 2 つ (夏 5pt) 買い, 売店を建てて 1 つ使う: フロア選択 (1F だけ開いている) → 1F の在庫回復
			string[] r = Screens(June()
				.Append("key soft2\nframes 10\nkey down\nframes 2\nkey down\nframes 2\ntap 30 88\nframes 3\n" + TALK + "tap 50 100\nframes 10\n" + TALK)
				.Append("tap 150 70\nframes 2\ntap 150 70\nframes 10\nkey right\nframes 3\ntap 120 220\nframes 10\n" + TALK + "tap 120 160\nframes 10\nkey soft2\nframes 10\nkey soft2\nframes 10\n")
				.Append(ROUTE).Append(Build("210 140", "135 65", "60 100", TALK)).Append(ITEM_BOX + TALK)
				.Append("tap 110 284\nframes 10\nscreen\ntap 100 100\nframes 3\ntap 100 100\nframes 10\nscreen\n").ToString());
			Assert.Contains("フロア選択", r[1]);
			Assert.Contains("B1F", r[1]);
			Assert.Contains("1Fの施設の在庫が回復しました！", r[2]);
			Assert.Contains("×1", r[2]);
		}

		[Fact]
		public void TenantIsChosenForShopAndItsCustomersLeaveAPresent()
		{
			// 改札, 券売機, 売店を建てる; 売店に業者が応募し (約 600 フレーム), 選ぶと客が使い, 10 回でプレゼント
			StringBuilder s = new StringBuilder(PlayerRun.NEW_GAME + ROUTE
				+ Build("110 140", "90 65", "60 100", TALK) + Build("160 140", "90 65", "170 100") + Build("210 140", "135 65", "60 100")
				+ "frames 2000\ntap 210 140\nframes 5\n" + TALK + "screen\nkey select\nframes 10\n"
				+ "tap 210 140\nframes 5\nkey select\nframes 5\ntap 140 305\nframes 10\nscreen\nkey soft2\nframes 10\n");	// 売店の情報
			for (int i = 0; i < 7; i++) {
				s.Append("frames 300\ntap 120 250\nframes 5\n");	// 夜まで (レベルアップの窓を閉じながら)
			}
			s.Append("screen\ntap 208 128\nframes 5\nscreen\n").Append(ITEM_BOX).Append("screen\n");
			string[] r = Screens(s.ToString());
			Assert.Contains("業者の選択", r[1]);
			Assert.Contains("申請 1件", r[1]);
			Assert.Contains("まちかど商店", r[1]);
			Assert.Contains("(146,168) +10\n", r[1]);	// 在庫 +10個
			Assert.Matches(@"\) \d+/30\n", r[2]);	// 在庫の上限 20 に 10 個足す
			Assert.Contains("value=0x1c0000", r[3]);	// プレゼントが置かれた
			Assert.DoesNotContain("value=0x1c0000", r[4]);	// 受け取った
			Assert.Equal(1, Regex.Matches(r[5], @"×1\n").Count);	// アイテムが 1 つ増えた
			Assert.Equal(0, Regex.Matches(r[5], @"×[2-9]\n").Count);
		}

		[Fact]
		public void MoneyBagBoughtWithCoinsIsUsedFromTheItemBoxOnce()
		{
			// 6 月: コイン 10 枚 (600万) を買い, お金袋 (夏 15pt) をポイント不足でコインで買う → アイテム箱で使うと 100万, もう一度は持っていない
			string[] r = Screens(June()
				.Append(COINS_THEN_ITEM_SHOP + string.Concat(Enumerable.Repeat("key down\nframes 3\n", 5)))
				.Append(BuyWithCoins("60 200") + "key soft2\nframes 10\nkey soft2\nframes 10\n")
				.Append(ITEM_BOX + TALK + "screen\ntap 26 80\nframes 5\ntap 106 282\nframes 30\nscreen\n" + string.Concat(Enumerable.Repeat("key select\nframes 60\n", 4)) + "screen\ntap 106 282\nframes 30\nscreen\n").ToString());
			Assert.Contains("(45,233) お金袋\n", r[1]);
			Assert.Contains("(26,89) ×1\n", r[1]);
			Assert.Contains("400万", r[1]);
			Assert.Contains("100万円を手に入れました!", r[2]);
			Assert.Contains("500万", r[3]);
			Assert.Contains("(26,89) ×0\n", r[3]);
			Assert.Contains("そのアイテムは持っていません。", r[4]);
		}

		[Fact]
		public void TenCarTicketsAtOnceAreToldByOneTalk()
		{
			// 車両引換券を最初から 12 枚持たせたデータで: 12 枚を一度に使うと通知の代わりに会話 (event 130)
			string dir = PlayerRun.PlayerWith(("item.txt", t => Regex.Replace(t, @"(車両引換券(?:\t[^\t]*){11}\t)0", "${1}12")));
			string output = PlayerRun.Run(PlayerRun.NEW_GAME + ITEM_BOX + TALK + "tap 26 80\nframes 5\ntap 106 282\nframes 30\nscreen\ntap 108 217\nframes 10\nscreen\n", null, dir);
			string[] s = PlayerRun.Screens(output);
			Assert.Contains("12/12", s[1]);
			Assert.Contains("引換券で車両をまとめて", s[2]);
			Assert.DoesNotContain("のイベントは、null です", output);
		}
	}
}
