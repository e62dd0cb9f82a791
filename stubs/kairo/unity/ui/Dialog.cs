// 代役 (stand-in): kairo フレームワークの Dialog (端末のネイティブダイアログ)。画面は出さず、文面を標準出力に書き、
// Show() はプレイヤーが前もって渡した答え (AddAnswer) か、無ければ既定のボタンを返す。
// 種類 (DoJa と同じ): 0 情報, 1 警告, 2 エラー (OK のみ), 3 はい/いいえ, 4 はい/いいえ/取消。
// ボタン: 1 OK, 2 取消, 4 はい, 8 いいえ。既定は OK (0〜2), いいえ (3), 取消 (4)。
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Dialog
	{
		public const int BUTTON_OK = 1;
		public const int BUTTON_CANCEL = 2;
		public const int BUTTON_YES = 4;
		public const int BUTTON_NO = 8;

		private static Queue<int> answers_ = new Queue<int>();

		private int type_;
		private string title_;
		private string text_;

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title;
		}

		public void SetText(string text)
		{
			text_ = text;
		}

		/** 押されたボタンを返す */
		public int Show()
		{
			int button = answers_.Count > 0 ? answers_.Dequeue() : GetDefaultButton();
			System.Console.WriteLine("[dialog] " + title_ + ": " + (text_ == null ? "" : text_.Replace("\n", " ").Replace("<br>", " ")) + " -> " + button);
			return button;
		}

		private int GetDefaultButton()
		{
			if (type_ == 3) {
				return BUTTON_NO;
			}
			if (type_ == 4) {
				return BUTTON_CANCEL;
			}
			return BUTTON_OK;
		}

		/** 次に出るダイアログへの答えを積む (プレイヤー用) */
		public static void AddAnswer(int button)
		{
			answers_.Enqueue(button);
		}
	}
}
