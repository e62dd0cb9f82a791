using data;
using java.io;
using kairo.unity.util;
using main;

namespace game {
	/// <summary>
	/// メールボックスの1通。メールデータ・差出人・研究・届いた年月・既読を持つ。
	/// </summary>
	public class Mail {
		public MailData mailData_;
		public int charaDataId_;
		public Character charaData_;
		public ResearchData researchData_;
		/// 届いた年と月（0 から）
		public int year_;
		public int month_;
		public bool read_;
		/// 研究完了の受け取り済み
		public bool itemReceived_;
		/// 本文の引数
		public string args_;

		public Mail() {
		}

		public Mail(int mailDataId, int charaId, int researchId, string args) {
			AppData apdat = AppData.GetInstance();
			Set(mailDataId, charaId, researchId, args);
			year_ = apdat.GetYear();
			month_ = apdat.save_.ints[10];
		}

		private void Set(int mailDataId, int charaId, int researchId, string args) {
			AppData apdat = AppData.GetInstance();
			mailData_ = apdat.mailData_[mailDataId];
			charaDataId_ = charaId;
			charaData_ = charaId < 0 ? null : apdat.characters_[charaId];
			researchData_ = researchId < 0 ? null : apdat.researchData_[researchId];
			args_ = args ?? string.Empty;
		}

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, mailData_.id_);
			StreamUtil.WriteInt(stream, charaDataId_);
			StreamUtil.WriteInt(stream, researchData_ == null ? -1 : researchData_.id_);
			StreamUtil.WriteInt(stream, year_);
			StreamUtil.WriteInt(stream, month_);
			StreamUtil.WriteBoolean(stream, read_);
			StreamUtil.WriteBoolean(stream, itemReceived_);
			StreamUtil.WriteString(stream, args_);
		}

		public void Deserialize(InputStream stream) {
			int mailDataId = StreamUtil.ReadInt(stream);
			int charaId = StreamUtil.ReadInt(stream);
			int researchId = StreamUtil.ReadInt(stream);
			year_ = StreamUtil.ReadInt(stream);
			month_ = StreamUtil.ReadInt(stream);
			read_ = StreamUtil.ReadBoolean(stream);
			itemReceived_ = StreamUtil.ReadBoolean(stream);
			string args = StreamUtil.ReadString(stream);
			Set(mailDataId, charaId, researchId, args);
		}
	} ///////// Mail
}
