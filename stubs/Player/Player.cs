// 代役 (stand-in): Unity のプレイヤー。main.Main (IApplication) を作り、ライフサイクル (作成, 毎フレームの更新と描画,
// 中断, 再開, 終了) を回し、タッチとキーをフレームワークに渡し、画面を文字で見せる。
// 使い方: dotnet run --project stubs/Player -- [台本ファイル] [--server]
//   台本が無ければゲームの速さで遊び、標準入力からコマンドを読む。台本のフレームは壁時計を待たない。
//   コマンド: frames N / until 文字列 [N] / tap X Y / hold X Y N / drag X1 Y1 X2 Y2 / key NAME / text 文字 / answer N / screen / suspend / resume / quit
//   設定: KAIRO_SAVE_DIR (セーブの置き場), --server または KAIRO_SERVER=1 (ゲームのサーバーの代役をこの機械で立てる)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using kairo.unity.ui;
using kairo.unity.surface;

namespace player
{
	public static class Player
	{
		private static readonly Dictionary<string, int> KEYS = new Dictionary<string, int> {
			{ "left", 1 << 16 }, { "up", 1 << 17 }, { "right", 1 << 18 }, { "down", 1 << 19 },
			{ "select", 1 << 20 }, { "soft1", 1 << 21 }, { "soft2", 1 << 22 },
		};

		private static main.Main app_;
		private static bool script_;
		private static IEnumerator<bool> steps_;
		private static bool quit_;

		public static int Main(string[] args)
		{
			string script = args.FirstOrDefault(a => !a.StartsWith("--"));
			server.GameServer gameServer = null;
			if (args.Contains("--server") || Environment.GetEnvironmentVariable("KAIRO_SERVER") == "1") {
				int port = 18000 + Environment.ProcessId % 1000;
				gameServer = new server.GameServer();
				gameServer.Start(port);
				Environment.SetEnvironmentVariable("KAIRO_SERVER_URL", "http://127.0.0.1:" + port);
			}
			script_ = script != null;
			if (script_) {
				java.lang.JSystem.UseVirtualClock();
			}
			TextReader input = script == null ? Console.In : File.OpenText(script);
			app_ = new main.Main();
			app_.RunCreate();
			// 台本なしなら、コマンドを待つ間もゲームの速さでフレームを回す
			Queue<string> lines = new Queue<string>();
			bool eof = false;
			if (script == null) {
				new System.Threading.Thread(() => {
					string l;
					while ((l = input.ReadLine()) != null) {
						lock (lines) { lines.Enqueue(l); }
					}
					lock (lines) { eof = true; }
				}) { IsBackground = true }.Start();
			}
			// ゲームが自分でフレームを回す所 (SpForm.Show) でも、そのフレームを描いて次のコマンドを渡す
			kairo.unity.form.FormManagerBase.SetNextFrame(() => {
				EndFrame();
				if (app_.IsTerminated() || !steps_.MoveNext()) {
					throw new OperationCanceledException("player ended");
				}
			});
			steps_ = Steps(input, lines, () => eof).GetEnumerator();
			while (!app_.IsTerminated() && steps_.MoveNext()) {
				Frame();
			}
			app_.RunDestroy();
			if (gameServer != null) {
				gameServer.Stop();
			}
			return 0;
		}

		// コマンドを読んで実行する。1 フレームごとに 1 つ返す (そのフレームは呼んだ側が回す)
		private static IEnumerable<bool> Steps(TextReader input, Queue<string> lines, Func<bool> eof)
		{
			while (true) {
				string line;
				if (script_) {
					line = input.ReadLine();
					if (line == null) {
						yield break;
					}
				} else {
					lock (lines) {
						line = lines.Count > 0 ? lines.Dequeue() : null;
					}
					if (line == null && eof()) {
						yield break;
					}
					if (line == null) {
						yield return true;
						continue;
					}
				}
				foreach (bool frame in Command(line.Trim())) {
					yield return frame;
				}
				if (quit_) {
					yield break;
				}
			}
		}

		private static void Frame()
		{
			app_.RunUpdate();
			EndFrame();
		}

		private static void EndFrame()
		{
			app_.RunDraw();
			if (script_) {
				java.lang.JThread.WaitOthers();
			}
		}

		// 1 行のコマンドを実行する。フレームを回す所で 1 つ返す。quit なら quit_ を立てる
		private static IEnumerable<bool> Command(string line)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) {
				yield break;
			}
			switch (w[0]) {
			case "frames":
				for (int i = int.Parse(w[1]); i > 0 && !app_.IsTerminated(); i--) {
					yield return true;
				}
				break;
			case "until":
				// 文字列 w[1] が画面に出るまでフレームを回す (長くて w[2] フレーム)
				for (int i = w.Length > 2 ? int.Parse(w[2]) : 3000; i > 0 && !app_.IsTerminated(); i--) {
					yield return true;
					if (Graphics.GetDrawnStrings().Any(s => s.text.Contains(w[1]))) {
						break;
					}
				}
				break;
			case "tap":
				Canvas.Touch(0, int.Parse(w[1]), int.Parse(w[2]));
				yield return true;
				Canvas.Touch(1, int.Parse(w[1]), int.Parse(w[2]));
				yield return true;
				break;
			case "hold":
				// 押したまま N フレーム
				Canvas.Touch(0, int.Parse(w[1]), int.Parse(w[2]));
				for (int i = int.Parse(w[3]); i > 0; i--) {
					yield return true;
				}
				Canvas.Touch(1, int.Parse(w[1]), int.Parse(w[2]));
				yield return true;
				break;
			case "drag":
				int x1 = int.Parse(w[1]), y1 = int.Parse(w[2]), x2 = int.Parse(w[3]), y2 = int.Parse(w[4]);
				Canvas.Touch(0, x1, y1);
				yield return true;
				for (int i = 1; i <= 8; i++) {
					Canvas.Touch(2, x1 + (x2 - x1) * i / 8, y1 + (y2 - y1) * i / 8);
					yield return true;
				}
				Canvas.Touch(1, x2, y2);
				yield return true;
				break;
			case "key":
				Canvas.PressKey(KEYS.TryGetValue(w[1], out int bits) ? bits : int.Parse(w[1]));
				yield return true;
				break;
			case "text":
				system.panel.InputPanel.SetNextText(line.Length > 5 ? line.Substring(5) : string.Empty);
				break;
			case "answer":
				Dialog.AddAnswer(int.Parse(w[1]));
				break;
			case "screen":
				Screen();
				break;
			case "suspend":
				app_.RunSuspend();
				break;
			case "resume":
				app_.RunResume();
				yield return true;
				break;
			case "quit":
				quit_ = true;
				break;
			default:
				Console.WriteLine("? " + line);
				break;
			}
		}

		// 最後のフレームが描いた文字列 (位置つき) と、登録されたタッチ領域
		private static void Screen()
		{
			Console.WriteLine("---- screen ----");
			foreach (Graphics.DrawnString s in Graphics.GetDrawnStrings().OrderBy(s => s.y).ThenBy(s => s.x)) {
				Console.WriteLine("  (" + s.x + "," + s.y + ") " + s.text.Replace("\n", "\\n"));
			}
			foreach (SurfaceManagerBase.TouchArea a in Canvas.GetTouchAreas()) {
				Console.WriteLine("  [touch " + a.id + "] " + a.x + "," + a.y + " " + a.w + "x" + a.h + " value=0x" + a.value.ToString("x"));
			}
		}
	}
}
