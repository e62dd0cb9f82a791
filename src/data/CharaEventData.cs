using ext.util;

namespace data
{
	/// <summary>
	/// 利用者(キャラクター)のレベルイベントデータ
	/// レベルが EVENT_LEVELS に達すると、そのレベルのスクリプトをそのキャラクターで実行する。
	/// </summary>
	public class CharaEventData : BaseData
	{
		/// <summary>
		/// イベントが起きるレベル(script_ の行と対応)
		/// </summary>
		public static readonly int[] EVENT_LEVELS = { 5, 10, 20, 30, 50, 99 };

		/// <summary>
		/// レベルごとのスクリプト 1 行(長さ 0 ならイベントなし)。
		/// 実行時、行の最後にキャラクターIDを付け足す(アイテム・人口のプレゼント主、永住・調査員の対象)。
		/// </summary>
		public int[][] script_;

		public CharaEventData()
		{
		}

		public override void Load(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			script_ = sa.GetIntDoubleArray();
		}

		/// <summary>
		/// レベル level に達したキャラクター chara のイベント id を実行する
		/// </summary>
		public static void ExecEvent(int level, int id, int chara)
		{
			CharaEventData data = apdat_.charaEventData_[id];
			for (int i = 0; i < EVENT_LEVELS.Length && i < data.script_.Length; i++) {
				if (EVENT_LEVELS[i] != level || data.script_[i].Length == 0) {
					continue;
				}
				int[] scr = new int[data.script_[i].Length + 1];
				java.lang.JSystem.Arraycopy(data.script_[i], 0, scr, 0, data.script_[i].Length);
				scr[scr.Length - 1] = chara;
				apdat_.ExecuteScript(scr, string.Empty, chara);
			}
		}

		/// <summary>
		/// i 番目のイベントの内容
		/// </summary>
		public string GetEventText(int i)
		{
			int[] scr = script_[i];
			switch ((Script.Type)scr[0]) {
			case Script.Type.Item:
				return main.AppData.LT("ｱｲﾃﾑ「<0>」をﾌﾟﾚｾﾞﾝﾄ", apdat_.itemData_[scr[1]].name_);
			case Script.Type.PopulationUp:
				return main.AppData.LT("人口が<0>人増える", scr[1]);
			case Script.Type.Money:
				return main.AppData.LT("お金<0>万をﾌﾟﾚｾﾞﾝﾄ", scr[1]);
			case Script.Type.Coin:
				return main.AppData.LT("ｺｲﾝ<0>枚をﾌﾟﾚｾﾞﾝﾄ", scr[1]);
			case Script.Type.Point:
				return main.AppData.LT("ﾎﾟｲﾝﾄ<0>をﾌﾟﾚｾﾞﾝﾄ", scr[1]);
			case Script.Type.Resident:
				return main.AppData.LT("町に移住する");
			case Script.Type.Staff:
				return main.AppData.LT("研究員になる");
			case Script.Type.Talk:
				return main.AppData.LT("お話をしてくれる");
			default:
				return string.Empty;
			}
		}
	}
}
