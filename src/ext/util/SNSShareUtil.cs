/*
 * Shares localized text and a URL, optionally with a screenshot, through SocialConnector.
 * ShareText shares at once, while ShareScreenshot clears the native temporary capture directory
 * and asks the form manager to capture the game view at canvas size. From the capture callback it
 * builds the image path from the first returned file. Both paths end in a coroutine, hosted on a
 * temporary GameObject, that shares and then destroys that object.
 */
namespace ext.util
{

	using Native = kairo.unity.native.BririlinPlugin;
	using FormMgr = form.FormManager;
	using GameView = surface.GameView;
	using Language = kairo.unity.util.Language;
	using Log = kairo.unity.util.Log;
	using UICanvas = kairo.unity.ui.Canvas;
	using GameObject = UnityEngine.GameObject;
	using File = System.IO.File;
	using MonoBehaviour = UnityEngine.MonoBehaviour;
	using Object = UnityEngine.Object;

	public static class SNSShareUtil
	{

		public delegate void OnCaptureCompleted();


		public static void ShareText(string text, string url)
		{
			// Null or empty text becomes an empty string; otherwise it is localized and each
			// "<br>" becomes a newline.
			text = string.IsNullOrEmpty(text) ? string.Empty : Language.LT(text, string.Empty).Replace("<br>", "\n");
			url = string.IsNullOrEmpty(url) ? string.Empty : url;
			Share(text, url);
		}

		public static void ShareScreenshot(string text, string url, OnCaptureCompleted method = null)
		{
			text = string.IsNullOrEmpty(text) ? string.Empty : Language.LT(text, string.Empty).Replace("<br>", "\n");
			url = string.IsNullOrEmpty(url) ? string.Empty : url;
			Native.DeleteTmpCaptureDirectory();

			bool showTexts = false;
			FormMgr.GetInstance().Capture(GameView.GetInstance(), GetCaptureTables(), (string[] files) =>
			{
				// The callback runs before the file check, so it fires even when the capture
				// returns no files.
				if(method != null)
				{
					method();
				}
				if(files == null || files.Length == 0)
				{
					return;
				}

				string file = files[0];
				string textureUrl;

				string tmpDir = UnityEngine.Application.persistentDataPath;
				// A path such as "/storage/x/Android/data/app" is cut to "/storage/x", giving
				// "/storage/x/welmelia/".
				int android = tmpDir.IndexOf("/Android");
				tmpDir = android < 0 ? tmpDir : tmpDir.Substring(0, android);
				tmpDir += "/welmelia/";
				textureUrl = tmpDir + file;

				Log.Println("[SNSShareUtil.ShareScreenshot] textureUrl = " + textureUrl);
				Share(text, url, textureUrl);
			}, showTexts);
		}

		private static void Share(string text, string url, string textureUrl = null)
		{
			// A static class cannot start coroutines, so an empty MonoBehaviour on a new
			// GameObject hosts one.
			GameObject obj = new GameObject("SNSShare");
			MonoBehaviour behaviour = obj.AddComponent<ShareBehaviour>();
			behaviour.StartCoroutine(Share(obj, text, url, textureUrl));
		}

		private static System.Collections.IEnumerator Share(GameObject obj, string text, string url, string textureUrl = null)
		{
			//スクリーンショットのファイルができるまで待つ
			if(textureUrl != null)
			{
				// Polls at the end of each frame until the file exists.
				do
				{
					yield return new UnityEngine.WaitForEndOfFrame();
				}
				while(!File.Exists(textureUrl));
				//ファイルができてから、スクリーンショットの中身ができるまで 1フレーム待つ
				yield return new UnityEngine.WaitForEndOfFrame();
			}

			SocialConnector.Share(text, url, textureUrl);
			Object.Destroy(obj);
		}

		private class ShareBehaviour : MonoBehaviour
		{
		}

		private static string[] GetCaptureTables()
		{
			UICanvas canvas = UICanvas.GetInstance();
			int width = canvas.GetWidth();
			int height = canvas.GetHeight();
			// A 640 by 960 canvas gives "640:960,_share_screenshot".
			return new string[]{width + ":" + height + ",_share_screenshot"};
		}
	}
}
