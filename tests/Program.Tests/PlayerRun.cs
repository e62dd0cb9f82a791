using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace Program.Tests
{
	/// プレイヤー (stubs/Player) を別のプロセスで台本つきで動かし、画面 (標準出力) を返す。
	/// ゲームはシングルトンでできているので、遊ぶごとにプロセスを分ける。
	public static class PlayerRun
	{
		/// 起動してタイトルが出るまで
		public const string BOOT = "until スタート\n";
		/// タイトルから新しい駅 (みどり駅) を始めてゲーム画面まで (始まりのイベント: 会話 2 ページと「オープン」を閉じる)
		public const string NEW_GAME = BOOT + "tap 100 212\nuntil 決定\ntap 110 250\nuntil はじめる\ntap 60 150\nframes 5\ntap 60 150\nuntil 駅長助手\n"
			+ "frames 10\ntap 120 160\nframes 10\ntap 120 160\nframes 10\ntap 120 160\nuntil メニュー\n";

		private static readonly System.Collections.Generic.List<string> made_ = new System.Collections.Generic.List<string>();

		static PlayerRun()
		{
			// 作ったフォルダはテストの終わりに消す
			AppDomain.CurrentDomain.ProcessExit += (s, e) => {
				foreach (string dir in made_) {
					try { Directory.Delete(dir, true); } catch (IOException) { }
				}
			};
		}

		/// 新しいセーブフォルダ
		public static string NewSaveDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "kairo-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			lock (made_) {
				made_.Add(dir);
			}
			return dir;
		}

		/// プレイヤーとそのデータの写し (データを変えて試すため)。写した先のフォルダを返す
		public static string CopyPlayer()
		{
			string dir = NewSaveDir();
			foreach (string f in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories)) {
				string to = Path.Combine(dir, Path.GetRelativePath(AppContext.BaseDirectory, f));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			return dir;
		}

		/// データを変えたプレイヤーの写し
		public static string PlayerWith(params (string name, System.Func<string, string> change)[] changes)
		{
			string dir = PlayerRun.CopyPlayer();
			using (ZipArchive jar = ZipFile.Open(Path.Combine(dir, "res", "1", "0.dat"), ZipArchiveMode.Update)) {
				foreach ((string name, System.Func<string, string> change) in changes) {
					ZipArchiveEntry entry = jar.GetEntry(name);
					string text;
					using (StreamReader r = new StreamReader(entry.Open())) {
						text = r.ReadToEnd();
					}
					entry.Delete();
					using (StreamWriter w = new StreamWriter(jar.CreateEntry(name).Open())) {
						w.Write(change(text));
					}
				}
			}
			return dir;
		}

		/// 出力を screen ごとに分ける (エラーのダイアログが出ていないこと)
		public static string[] Screens(string output)
		{
			Xunit.Assert.DoesNotContain("エラーが発生しました", output);
			return output.Split("---- screen ----");
		}

		public static string Run(string script, string saveDir = null, string playerDir = null, bool server = false, string serverUrl = null)
		{
			string scriptFile = Path.GetTempFileName();
			File.WriteAllText(scriptFile, script + "\nquit\n");
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(playerDir ?? AppContext.BaseDirectory, "Player.dll") + "\" \"" + scriptFile + "\"" + (server ? " --server" : ""));
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.Environment["KAIRO_SAVE_DIR"] = saveDir ?? NewSaveDir();
			info.Environment.Remove("KAIRO_SERVER_URL");
			if (serverUrl != null) {
				info.Environment["KAIRO_SERVER_URL"] = serverUrl;	// テストが立てたサーバ
			}
			using (Process p = Process.Start(info)) {
				System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				File.Delete(scriptFile);
				return output + err.Result;
			}
		}
	}
}
