// 代役 (stand-in): kairo フレームワークの StringUtil (分割・置換・桁揃え・jar からの行読み込み)。
using System.Collections.Generic;

namespace kairo.unity.util {

public static class StringUtil {
	// sep で分割する (空の要素も残す)
	public static string[] Split(string text, string sep) {
		return Split(text, sep, false, false, false);
	}

	// sep で分割する。trim: 各要素の前後の空白を除く / skipEmpty: 空の要素を除く / skipComment: '#' で始まる要素を除く
	public static string[] Split(string text, string sep, bool trim, bool skipEmpty, bool skipComment) {
		if (text == null) {
			return new string[0];
		}
		List<string> list = new List<string>();
		foreach (string part in text.Split(sep)) {
			string s = trim ? part.Trim() : part;
			if (skipEmpty && s.Length == 0) {
				continue;
			}
			if (skipComment && s.StartsWith("#")) {
				continue;
			}
			list.Add(s);
		}
		return list.ToArray();
	}

	public static string Replace(string text, string from, string to) {
		if (text == null) {
			return null;
		}
		return text.Replace(from, to ?? string.Empty);
	}

	// "<0>", "<1>" ... を args (タブ区切り) の各値に置き換える
	public static string Replace(string text, string args) {
		if (text == null || args == null) {
			return text;
		}
		string[] values = args.Split('\t');
		for (int i = 0; i < values.Length; i++) {
			text = text.Replace("<" + i + ">", values[i]);
		}
		return text;
	}

	// 左を c で埋めて length 桁にする
	public static string FormatString(string text, int length, char c) {
		return (text ?? string.Empty).PadLeft(length, c);
	}

	// jar の中のテキスト (UTF-8) を行の配列で返す。無ければ null
	public static string[] LoadStringArray(JarInflater jar, string name) {
		return LoadStringArray(jar, name, false);
	}

	// skipEmpty なら空行と '#' で始まるコメント行を除く
	public static string[] LoadStringArray(JarInflater jar, string name, bool skipEmpty) {
		byte[] data = jar.GetData(name);
		if (data == null) {
			return null;
		}
		string text = System.Text.Encoding.UTF8.GetString(data);
		if (text.Length > 0 && text[0] == '\uFEFF') {
			text = text.Substring(1);
		}
		List<string> list = new List<string>();
		foreach (string raw in text.Split('\n')) {
			string line = raw.TrimEnd('\r');
			if (skipEmpty && (line.Length == 0 || line.StartsWith("#"))) {
				continue;
			}
			list.Add(line);
		}
		// 最後の改行の後の空行は行に数えない
		if (!skipEmpty && list.Count > 0 && list[list.Count - 1].Length == 0) {
			list.RemoveAt(list.Count - 1);
		}
		return list.ToArray();
	}
}

}
