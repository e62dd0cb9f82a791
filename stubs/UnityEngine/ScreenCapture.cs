// 代役 (stand-in): Unity の UnityEngine.ScreenCapture。画素は無いので、画面 (最後に描いたフレーム) の文字列を
// 位置つきで 1 行ずつ、与えられたファイルにその場で書く。
namespace UnityEngine {

public static class ScreenCapture {
	public static void CaptureScreenshot(string filename, int superSize = 1) {
		System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filename));
		System.Text.StringBuilder text = new System.Text.StringBuilder();
		foreach (kairo.unity.ui.Graphics.DrawnString s in kairo.unity.ui.Graphics.GetDrawnStrings()) {
			text.Append("(" + s.x + "," + s.y + ") " + s.text.Replace("\n", "\\n") + "\n");
		}
		System.IO.File.WriteAllText(filename, text.ToString());
	}
}

}
