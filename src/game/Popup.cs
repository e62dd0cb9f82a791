/*
 * Holds the state of one notification popup and saves or restores it as a flat stream of ints,
 * booleans and strings, so Serialize and Deserialize must keep the same field order. Attached
 * objects are stored as ids or a raw int and are turned back into shared mail and research records
 * through AppData on load, so that data must be loaded first.
 */
using java.io;
using kairo.unity.ui;
using kairo.unity.util;

namespace game
{
	using AppData = main.AppData;
	using main;
	using data;

	public class Popup
	{
		public enum Type {Assist, Mail, NewFindResearch, Customer};
		public const int EnterLength = 8;
		public const int LeaveLength = 8;
		public const int WaitLength = 64;
		public const int NewLineLength = 10;
		/// <summary>
		/// Total frames for a one-line popup: 8 + 64 + 8 = 80.
		/// </summary>
		public const int DisplayLength = EnterLength + WaitLength + LeaveLength;

		public const int Width = 233;
		public const int Height = 24;
		public Type type_;
		public int id_;
		public int chara_;
		public int offY_;
		public int frame_;
		/// <summary>
		/// Index of the text line currently shown and animated; it indexes textLays_.
		/// </summary>
		public int line_;
		public bool infinitely_;
		public string args_;
		public object[] objs_;
		public TextLayout[] textLays_;
		public Popup()
		{
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, (int) type_);
			StreamUtil.WriteInt(stream, id_);
			StreamUtil.WriteInt(stream, chara_);
			StreamUtil.WriteInt(stream, offY_);
			StreamUtil.WriteInt(stream, frame_);
			StreamUtil.WriteInt(stream, line_);
			StreamUtil.WriteBoolean(stream, infinitely_);
			StreamUtil.WriteString(stream, args_);

			// A leading boolean tells the reader whether an object block follows; null and empty
			// arrays both write false.
			if (objs_ == null || objs_.Length == 0)
			{
				StreamUtil.WriteBoolean(stream, false);
			}
			else
			{
				StreamUtil.WriteBoolean(stream, true);
				StreamUtil.WriteInt(stream, objs_.Length);
				// NewFindResearch keeps a single boxed int, while other types keep a mail record,
				// sometimes followed by a research record, and these are saved by id.
				if (type_ == Type.NewFindResearch)
				{
					int val = (int)objs_[0];
					StreamUtil.WriteInt(stream, val);
				}
				else if (objs_.Length >= 2)
				{
					MailData mdat = objs_[0] as MailData;
					ResearchData rdat = objs_[1] as ResearchData;
					StreamUtil.WriteInt(stream, mdat.id_);
					StreamUtil.WriteInt(stream, rdat.id_);
				}
				else
				{
					MailData mdat = objs_[0] as MailData;
					StreamUtil.WriteInt(stream, mdat.id_);
				}
			}

			// Only the text of each line is saved; layout settings are rebuilt on load.
			StreamUtil.WriteInt(stream, textLays_.Length);
			foreach (var lay in textLays_)
			{
				StreamUtil.WriteString(stream, lay.GetText());
			}
		}

		public void Deserialize(InputStream stream)
		{
			type_ = (Type) StreamUtil.ReadInt(stream);
			id_ = StreamUtil.ReadInt(stream);
			chara_ = StreamUtil.ReadInt(stream);
			offY_ = StreamUtil.ReadInt(stream);
			frame_ = StreamUtil.ReadInt(stream);
			line_ = StreamUtil.ReadInt(stream);
			infinitely_ = StreamUtil.ReadBoolean(stream);
			args_ = StreamUtil.ReadString(stream);
			if (StreamUtil.ReadBoolean(stream))
			{
				int objLength = StreamUtil.ReadInt(stream);
				var app = AppData.GetInstance();
				if (type_ == Type.NewFindResearch)
				{
					int val = StreamUtil.ReadInt(stream);
					objs_ = new object[]{val};
				}
				else if (objLength == 2)
				{
					int mdid = StreamUtil.ReadInt(stream);
					int rdid = StreamUtil.ReadInt(stream);
					// The ids index AppData's mail and research tables directly.
					objs_ = new object[]{app.mailData_[mdid],
							app.researchData_[rdid]};
				}
				else
				{
					int val = StreamUtil.ReadInt(stream);
					objs_ = new object[]{app.mailData_[val]};
				}
			}

			int length = StreamUtil.ReadInt(stream);
			textLays_ = new TextLayout[length];
			for (int i=0; i<length; i++)
			{
				string text = StreamUtil.ReadString(stream);
				var lay = new TextLayout();
				lay.SetSize(Width, Height);
				lay.SetFontSize(NewLineLength);
				lay.SetAnchor(34);
				lay.SetText(text);
				// Lines up to the restored line_ are flushed, and later lines are left as freshly
				// built layouts.
				if (i <= line_)
				{
					lay.Flush();
				}
				textLays_[i] = lay;
			}
		}
	}
}
