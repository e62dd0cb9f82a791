using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
	/// 路線の接続, 車両の編成と配置, 車両図鑑
	public class TrainTests
	{
		/// 会話やイベントの窓を閉じる
		private static readonly string CLOSE = string.Concat(Enumerable.Repeat("key select\nframes 10\n", 8));
		/// 新しい駅で 1番線の「路線を選ぶ」札をタップし, みどり線をつなぐ
		private static readonly string ROUTE = PlayerRun.NEW_GAME + CLOSE
			+ "drag 120 160 120 60\ndrag 120 160 120 60\ndrag 120 160 20 160\ndrag 120 160 20 160\nframes 5\n"
			+ "tap 130 120\nframes 10\nkey select\nframes 10\nscreen\ntap 100 80\nframes 10\ntap 50 190\nframes 10\n" + CLOSE;
		/// メニュー → 経営 → 編成
		private const string TRAIN_SETS = "key soft2\nframes 10\ntap 5 88\nframes 10\ntap 30 86\nframes 10\n" + TALK;
		/// 初めての画面や操作で出る会話 (路線の選択: event 117, 編成の一覧: 105, 編成: 49, 建設の一覧: 35, 1 マスの施設: 82, 利用料の回収: 78) を閉じる
		private const string TALK = "key select\nframes 10\n";

		private static string[] Screens(string script)
		{
			return PlayerRun.Screens(PlayerRun.Run(script));
		}

		[Fact]
		public void RouteSetOnPlatformGetsTrainSetAndCannotBeSetTwice()
		{
			// 路線をつなぐと 1両の編成が 1番線に置かれる; つないだ路線を選び直しても番線の選択は出ない
			string[] s = Screens(ROUTE + TRAIN_SETS + "screen\nkey soft2\nframes 10\ntap 30 124\nframes 10\ntap 100 80\nframes 10\nscreen\n");
			Assert.Contains("接続する路線", s[1]);
			Assert.Contains("路線ﾎﾟｲﾝﾄ 100で発見", s[1]);
			Assert.Contains("1番線", s[2]);
			Assert.Contains("新車両01号", s[2]);
			Assert.Contains("1/1", s[2]);	// ﾎｰﾑ設定: 電車のあるホーム/ホーム
			Assert.Contains("1番線で運行中", s[3]);
			Assert.DoesNotContain("番線の選択", s[3]);
		}

		[Fact]
		public void ComposedTrainSetPlacedOnPlatformSwapsWithOldSet()
		{
			// 空きの 2番目に 2両の編成を作り, 1番線に配置する
			string[] s = Screens(ROUTE + TRAIN_SETS
				+ "tap 100 140\nframes 10\n" + TALK
				+ "tap 70 230\nframes 10\ntap 100 250\nframes 10\ntap 70 230\nframes 10\ntap 100 250\nframes 10\n"
				+ "tap 170 282\nframes 10\nscreen\nkey select\nframes 10\n" + TALK	// 編成の完了: event 51
				+ "tap 100 140\nframes 10\ntap 170 190\nframes 10\ntap 100 140\nframes 10\nscreen\n");
			Assert.Contains("未配置の車両の編成が完了しました。", s[2]);
			Assert.Contains("新車両02号", s[2]);
			Assert.Contains("80人", s[2]);	// 40人 × 2両
			Assert.Contains("新車両02号を1番線に配置しました。", s[3]);
			Assert.Contains("(80,65) 未配置", s[3]);	// 入れ替わった新車両01号
		}

		[Fact]
		public void CarBoughtOutOfStockIsRefundedWhenCompositionIsCancelled()
		{
			// 在庫 3両を使い切り 4両目を 100万で買う; 中止 → はい で買った分が戻り編成は作られない
			string car = "tap 70 230\nframes 10\ntap 100 250\nframes 10\n";
			string[] s = Screens(ROUTE + TRAIN_SETS + "tap 100 140\nframes 10\n" + TALK + car + car + car + car
				+ "screen\nkey soft2\nframes 10\ntap 170 190\nframes 10\nscreen\n");
			Assert.Contains("900万", s[2]);
			Assert.Contains("中止", s[2]);
			Assert.Contains("1,000万", s[3]);
			Assert.DoesNotContain("新車両02号", s[3]);
		}

		[Fact]
		public void EmptyingTheOnlyRunningSetWarnsOnLeaving()
		{
			// 1番線の編成から車両を外して完了すると編成は消え, 閉じようとすると注意が出る
			string[] s = Screens(ROUTE + TRAIN_SETS
				+ "tap 100 80\nframes 10\ntap 50 190\nframes 10\n" + TALK
				+ "drag 30 80 30 80\nframes 10\ntap 40 280\nframes 10\ntap 170 282\nframes 10\n" + TALK + "key soft2\nframes 10\nscreen\n");
			Assert.Contains("車両の編成 0/30", s[2]);
			Assert.Contains("電車がないホームがあります。", s[2]);
		}

		/// 画面の xy (ホームのマス) をタップしてカーソルを置き, 建設 → 施設タブの item (改札 / 券売機) を建てて完了
		private static string Build(string xy, string item, string talk = "")
		{
			return "tap " + xy + "\nframes 10\nkey soft2\nframes 10\ntap 40 58\nframes 10\n" + talk + "tap 90 65\nframes 10\n"
				+ "tap " + item + "\nframes 5\ntap " + item + "\nframes 10\n" + talk + "key select\nframes 10\nkey soft1\nframes 10\n";
		}

		[Fact]
		public void PassengersBuyTicketsRideAndPayFaresInYenCollectedAtThree()
		{
			// 改札と券売機を建てると, 人が来て券を買い列車に乗り降りする; 15時に券売機の利用料が入る。
			// 降りた人の運賃 (150円～) は 1万円ごとにしか報酬にならないので, 上限 30万には届かない
			string[] s = Screens(ROUTE + Build("110 140", "60 100", TALK) + Build("160 140", "170 100")
				+ "screen\nframes 2700\n" + TALK + "key soft2\nframes 10\ntap 5 185\nframes 10\nscreen\n");
			Assert.Contains("960万", s[2]);	// 1000万 - 改札 25万 - 券売機 15万
			int riders = int.Parse(Regex.Match(s[3], @"今月利用\n[^\n]*\n[^\n]* (\d+)人").Groups[1].Value);
			int sales = int.Parse(Regex.Match(s[3], @"今月売上\n[^\n]*\n[^\n]*<pic=money>(\d+)万").Groups[1].Value);
			Assert.True(riders > 0, "今月利用 " + riders);	// 乗った人が数えられる
			Assert.InRange(sales, 1, 29);
		}

		[Fact]
		public void WithoutTicketMachinePassengersPassThroughAndNothingIsCollected()
		{
			string output = PlayerRun.Run(ROUTE + "until 今日は利用料が回収できませんでした 3000\nscreen\n");
			string last = output.Split("---- screen ----").Last();
			Assert.Contains("今日は利用料が回収できませんでした", last);
			Assert.Contains("1,000万", last);
		}

		[Fact]
		public void CarPictureBookListsFoundCars()
		{
			// 発見 1種, 運行 1種 (路線をつないだ 1両の編成)
			string[] s = Screens(ROUTE + "key soft2\nframes 10\ntap 5 185\nframes 10\ntap 30 86\nframes 10\nscreen\n");
			Assert.Contains("車両一覧 1/8", s[2]);
			Assert.Contains("みどり通勤車", s[2]);
			Assert.Equal(2, s[2].Split(") :1\n").Length - 1);
		}
	}
}
