// 代役 (stand-in): kairo フレームワークの Language。言語は日本語。
// ソフトキーの表 (softkey.txt) と文言の表 (text.txt) を持ち、1 列目 (日本語) を鍵に現在の言語の列を返す。
namespace kairo.unity.util {

public static class Language {
	public const int JAPANESE = 0;
	public const int ENGLISH = 1;

	private static int language_ = JAPANESE;
	private static string[][] softLabelTable_;
	private static string[][] textTable_;

	public static int Get() {
		return language_;
	}

	public static bool Japanese() {
		return language_ == JAPANESE;
	}

	public static void SetSoftLabelTable(string[][] table) {
		softLabelTable_ = table;
	}

	public static void SetTextTable(string[][] table) {
		textTable_ = table;
	}

	public static string TranslateSoftLabel(string label) {
		return Translate(softLabelTable_, label);
	}

	public static string TranslateText(string text) {
		return Translate(textTable_, text);
	}

	// br: 改行を "<br>" にして表を引き、訳の "<br>" を改行に戻す
	public static string TranslateText(string text, bool br) {
		if (!br || text == null) {
			return TranslateText(text);
		}
		string key = text.Replace("\n", "<br>");
		string trans = Translate(textTable_, key);
		return trans == key ? text : trans.Replace("<br>", "\n");
	}

	// 訳して "<0>"... を args で置き換える
	public static string LT(string text, string args) {
		return StringUtil.Replace(TranslateText(text, true), args);
	}

	// 表の 1 列目が text の行の、現在の言語の列。無ければ text のまま
	// (日本語は表の 1 列目そのものなので引かない)
	private static string Translate(string[][] table, string text) {
		if (language_ == JAPANESE || table == null || text == null) {
			return text;
		}
		foreach (string[] row in table) {
			if (row.Length > language_ && row[0] == text && row[language_].Length > 0) {
				return row[language_];
			}
		}
		return text;
	}
}

}
