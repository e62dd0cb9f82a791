/*
 * Translates display text: LT asks the language library first, keeps the text unchanged for
 * Japanese, and otherwise looks it up in a local table whose newlines are turned into <br> on
 * first use.
 */
namespace system
{

using kairo.unity.util;
using java.lang;
using java.util;

public class BririlinText
{
	///////////////////////////////////////
	///////////////////////////////////////	
	private static  bool  convertTranslateTable_;

	///////////////////////////////////////
	///////////////////////////////////////
	private static readonly string[][]  TRANSLATE_TABLE = new string[][]
	{
	};
	
	///////////////////////////////////////
	///////////////////////////////////////
	public static string LT(string text)
	{
		// A changed result from the library wins; an unchanged one falls through to the checks
		// below.
		string  language = Language.TranslateText(text, true);
		if (language != text)
		{
			return language;
		}
		if (Language.Japanese())
		{
			return text;
		}

		// The table is converted in place a single time; the static flag stops repeat work.
		if (!convertTranslateTable_)
		{
			for (int i = 0; i < TRANSLATE_TABLE.Length; i++)
			{
				for (int j = 0; j < TRANSLATE_TABLE[i].Length; j++)
				{
					TRANSLATE_TABLE[i][j] = StringUtil.Replace(TRANSLATE_TABLE[i][j], "\n", "<br>");
				}
			}
			convertTranslateTable_ = true;
		}
		
		string buf = StringUtil.Replace(text, "\n", "<br>");
		// Column 0 holds the source and column 1 the translation, and rows without column 1 are
		// skipped; the match uses the <br> form of the input, but an unmatched input is returned
		// as given, newlines included.
		int offset = 1;
		for (int i = 0; i < TRANSLATE_TABLE.Length; i++)
		{
			if (offset < TRANSLATE_TABLE[i].Length && TRANSLATE_TABLE[i][0].Equals(buf))
			{
				return TRANSLATE_TABLE[i][offset];
			}
		}
		return text;
	}
	
	///////////////////////////////////////
	///////////////////////////////////////
	public static string LT(string text, string arg)
	{
		// Translation runs before StringUtil.Replace inserts the argument, so lookups use the text
		// before substitution.
		return StringUtil.Replace(LT(text), arg);
	}
	
	///////////////////////////////////////
	///////////////////////////////////////
	public static string LT(string text, int arg)
	{
		return StringUtil.Replace(LT(text), JString.ValueOf(arg));
	}
}

}
