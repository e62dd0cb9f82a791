using data;
using java.io;
using java.util;
using kairo.unity.form;
using kairo.unity.util;
using main;

namespace game {
	/// <summary>
	/// メールボックス。駅ごとのメールと、全駅で共有するニュースを持つ。
	/// </summary>
	public class MailManager {
		/// メールの最大数（古いものから消える）
		public const int MAILS_MAX = 100;

		/// 新しい順
		private static Vector<Mail> mails_ = new Vector<Mail>();

		public static void Init() {
			mails_ = new Vector<Mail>();
		}

		public static void AddMail(int mailDataId, int charaId, int researchId, string args) {
			mails_.InsertElementAt(new Mail(mailDataId, charaId, researchId, args), 0);
			while (mails_.Size() > MAILS_MAX) {
				mails_.RemoveElementAt(mails_.Size() - 1);
			}
		}

		public static Mail GetMail(int index) {
			if (index < 0 || index >= mails_.Size()) {
				return null;
			}
			return mails_.ElementAt(index);
		}

		public static int GetAllMailsNum() {
			return mails_.Size();
		}

		/// 種類（MailData.type_：報告・研究・ニュース）ごとの数
		public static int GetMailsNumTypeOf(int type) {
			int n = 0;
			foreach (Mail m in mails_) {
				if (m.mailData_.type_ == type) n++;
			}
			return n;
		}

		public static int GetUnreadMailsNum() {
			int n = 0;
			foreach (Mail m in mails_) {
				if (!m.read_) n++;
			}
			return n;
		}

		public static void RemoveMail(Mail mail) {
			mails_.Remove(mail);
		}

		/// 指定カテゴリのメールを消す
		public static void RemoveMailCategoryOf(int category) {
			for (int i = mails_.Size() - 1; i >= 0; i--) {
				if (mails_.ElementAt(i).mailData_.category_ == category) {
					mails_.RemoveElementAt(i);
				}
			}
		}

		/// 研究員の研究中のメール（遅延の報告など）を消す
		public static void RemoveResearchMail(int category, Researcher researcher) {
			int charaId = researcher.GetCharacter().id_;
			for (int i = mails_.Size() - 1; i >= 0; i--) {
				Mail m = mails_.ElementAt(i);
				if (m.mailData_.category_ == category && m.charaDataId_ == charaId) {
					mails_.RemoveElementAt(i);
				}
			}
		}

		/// メールのスクリプトを実行する。show ならできた画面（ニュースなど）を出す。
		public static void ExecScript(Mail mail, bool show) {
			AppData apdat = AppData.GetInstance();
			int[][] script = mail.mailData_.script_;
			if (script == null || script.Length == 0) {
				return;
			}
			if (mail.mailData_.type_ == MailData.TypeNews) {
				if (show) {
					apdat.Push(form.SubForm.MakeNews(script[0][1], mail.args_, mail));
				}
				return;
			}
			FormBase f = apdat.ExecuteScript(script, null, 0, mail.args_, mail.charaDataId_);
			if (show && f != null) {
				apdat.Push(f);
			}
		}

		//===================================================
		// セーブ：駅ごとのメール（ニュース以外）と、共有のニュース
		//===================================================
		public static void Serialize(OutputStream stream) {
			Write(stream, false);
		}

		public static void SerializeShare(OutputStream stream) {
			Write(stream, true);
		}

		public static void Deserialize(InputStream stream) {
			Read(stream, false);
		}

		public static void DeserializeShare(InputStream stream) {
			Read(stream, true);
		}

		private static bool IsShare(Mail m) {
			return m.mailData_.type_ == MailData.TypeNews;
		}

		private static void Write(OutputStream stream, bool share) {
			Vector<Mail> list = new Vector<Mail>();
			foreach (Mail m in mails_) {
				if (IsShare(m) == share) list.Add(m);
			}
			StreamUtil.WriteInt(stream, list.Size());
			foreach (Mail m in list) {
				m.Serialize(stream);
			}
		}

		private static void Read(InputStream stream, bool share) {
			Vector<Mail> list = new Vector<Mail>();
			foreach (Mail m in mails_) {
				if (IsShare(m) != share) list.Add(m);
			}
			int n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++) {
				Mail m = new Mail();
				m.Deserialize(stream);
				list.Add(m);
			}
			mails_ = list;
		}
	} ///////// MailManager
}
