/*
 * Runs a fixed pool of 16 popups in which the first numActive_ slots of popups_ are the live ones,
 * and activation or removal swaps slots to keep them packed. sortBuffer_ keeps the live popups in
 * creation order, which decides their vertical stacking and draw order. Each Update advances
 * frames and text lines, recomputes slide offsets, then retires expired popups, handing finished
 * Mail popups to MailManager. Serialize and Deserialize save and rebuild both the pool and that
 * order.
 */
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using java.util;
using System.Collections.Generic;

namespace game
{
	using AppData = main.AppData;
	using GameView = surface.GameView;
	using StringUtil = kairo.unity.util.StringUtil;
	using TextLayout = kairo.unity.ui.TextLayout;
	using OutputStream = java.io.OutputStream;
	using InputStream = java.io.InputStream;
	using data;

	public class PopupSystem
	{
		private const int MAX_POPUPS = 16;

		private static PopupSystem instance_;

		private static AppData apdat_;

		private int numActive_;
		/// <summary>
		/// Slots below numActive_ hold the live popups; the rest are idle objects reused on the
		/// next activation.
		/// </summary>
		private Popup[] popups_;
		private int creationCount_;

		/// <summary>
		/// Live popups in creation order, stable while popups_ is reshuffled by swaps; it drives
		/// stacking and drawing.
		/// </summary>
		private Vector<Popup> sortBuffer_;

		private PopupSystem()
		{
			Init();
		}

		static PopupSystem()
		{
			apdat_ = AppData.GetInstance();
		}

		public static PopupSystem GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new PopupSystem();
			}
			return instance_;
		}

		public void Init()
		{
			numActive_ = 0;
			popups_ = new Popup[MAX_POPUPS];
			for (int i=0; i<MAX_POPUPS; i++)
			{
				popups_[i] = new Popup();
				popups_[i].frame_ = -1;
			}

			sortBuffer_ = new Vector<Popup>();
		}

		/// <summary>
		/// Returns the pool slot of the new popup, or -1 when the pool is full or a matching Assist
		/// popup exists; the slot can change later as others are removed.
		/// </summary>
		public int CreatePopup(Popup.Type type, int chara, string message,
				bool infinitely = false, string args = "", params object[] objs)
		{
			if (numActive_ >= MAX_POPUPS)
			{
				Log.Info("PopupSystem.createPopup: over max");
				return -1;
			}

			if (ExistSameMessagePopup(message))
			{
				return -1;
			}

			// The first idle slot is always numActive_, so activation swaps it with itself and
			// just grows the live count.
			int index = numActive_;
			ActivatePopup(index);
			var pop = popups_[index];
			pop.id_ = creationCount_;
			pop.type_ = type;
			pop.chara_ = chara;
			pop.frame_ = 0;
			pop.line_ = 0;
			pop.infinitely_ = infinitely;
			pop.args_ = args;
			pop.objs_ = objs;
			// Taking the count modulo int.MaxValue keeps ids non-negative when the counter wraps.
			creationCount_ = (creationCount_+1) % int.MaxValue;

			string[] lines = StringUtil.Split(message, "\n");
			int length = lines.Length;
			pop.textLays_ = new TextLayout[length];

			for (int i=0; i<length; i++)
			{
				var lay = new TextLayout();
				lay.SetSize(Popup.Width, Popup.Height);
				lay.SetFontSize(Popup.NewLineLength);
				lay.SetAnchor(34);
				// Outside Japanese, the speed is scaled by 1.5 and truncated, so 4 becomes 6.
				lay.SetSpeed(Language.Japanese() ? lay.GetSpeed() : (int) (lay.GetSpeed() * 1.5f));
				lay.SetText(lines[i]);
				pop.textLays_[i] = lay;
			}
			sortBuffer_.Add(pop);

			return index;
		}

		/// <summary>
		/// Looks only at Assist popups and compares the whole message with the text of their first
		/// line.
		/// </summary>
		private bool ExistSameMessagePopup(string message)
		{
			for(int i = 0; i < numActive_; i++)
			{
				var pop = popups_[i];
				if(pop.type_ != Popup.Type.Assist)
				{
					continue;
				}

				if(pop.textLays_.Length > 0 &&
						pop.textLays_[0].GetText().Equals(message))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Swaps the slot at index with the first idle slot and widens the live range; both callers
		/// pass an index equal to numActive_.
		/// </summary>
		private void ActivatePopup(int index)
		{
			var pop = popups_[numActive_];
			popups_[numActive_] = popups_[index];
			popups_[index] = pop;
			numActive_++;
		}

		/// <summary>
		/// Swaps the popup at index with the last live one, shrinks the live range and drops the
		/// popup from sortBuffer_; the former last popup now sits at index.
		/// </summary>
		private void DeactivePopup(int index)
		{
			numActive_--;
			var pop = popups_[numActive_];
			popups_[numActive_] = popups_[index];
			popups_[index] = pop;
			sortBuffer_.Remove(popups_[numActive_]);
		}

		public void RemovePopup(Popup.Type type)
		{
			for (int i=0; i<numActive_; i++)
			{
				if (popups_[i].type_ == type)
				{
					DeactivePopup(i);
					// Step back so the popup swapped into slot i is checked too.
					i--;
				}
			}
		}

		public void RemovePopup(string message)
		{
			for (int i=0; i<numActive_; i++)
			{
				var pop = popups_[i];
				if (pop.textLays_.Length > 0 && pop.textLays_[0].GetText().Equals(message))
				{
					DeactivePopup(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Each extra line adds one wait and one line break, so 3 lines give 80 + 64*2 + 10*2 = 228
		/// frames; zero lines count as one.
		/// </summary>
		private int GetDisplayLength(Popup popup)
		{
			int length = AppData.ClampMin(popup.textLays_.Length, 1);
			return Popup.DisplayLength + Popup.WaitLength*(length-1) + Popup.NewLineLength*(length-1);
		}

		private void UpdateTextLayouts(Popup popup)
		{
			if(popup.textLays_.Length == 0)
			{
				return;
			}

			// Counts frames after the enter phase, and the line advances every 74 frames (at
			// frames 82 and 156, for example), stopping at the last line.
			int frame = popup.frame_ - Popup.EnterLength;
			if (frame > 0 && frame % (Popup.WaitLength + Popup.NewLineLength) == 0
					&& popup.line_ < popup.textLays_.Length-1)
			{
				popup.line_++;
			}
			popup.textLays_[popup.line_].Frame();
		}

		public void Update()
		{
			for (int i=0; i<numActive_; i++)
			{
				var pop = popups_[i];
				pop.frame_++;
				UpdateTextLayouts(pop);
			}

			for (int i = 0; i < sortBuffer_.Size(); i++)
			{
				var pop = sortBuffer_.ElementAt(i);
				// Base offset is one popup height plus 3 (5 more for Mail), added to the previous
				// popup's offset, so each popup stacks on the one created before it and follows
				// its slide.
				int y = Popup.Height + 3;
				if (pop.type_ == Popup.Type.Mail)
				{
					y += 5;
				}
				if (i > 0)
				{
					var upper = sortBuffer_.ElementAt(i-1);
					y += upper.offY_;
				}

				int length = GetDisplayLength(pop);
				// Before the leave phase the offset eases in from 0; after that, infinite popups
				// hold at full height and others ease back to 0.
				if (pop.frame_ < length - Popup.LeaveLength)
				{
					pop.offY_ = Graph.Easing(0, y, Popup.EnterLength, pop.frame_, Popup.DisplayLength);
				}
				else if(pop.infinitely_)
				{
					pop.offY_ = y;
				}
				else
				{
					pop.offY_ = Graph.Easing(y, 0, Popup.LeaveLength, pop.frame_-(length-Popup.LeaveLength), Popup.DisplayLength);
				}
			}

			// Popups past their display length are clamped there; infinite ones stay live and the
			// others are retired.
			for (int i=0; i<numActive_; i++)
			{
				var pop = popups_[i];
				int length = GetDisplayLength(pop);
				if (pop.frame_ > length)
				{
					pop.frame_ = length;
					if(pop.infinitely_)
					{
						continue;
					}
					// A finished Mail popup is stored through MailManager, and the research id
					// from objs_[1] is passed only when the mail's type_ is 1.
					if(pop.type_ == Popup.Type.Mail)
					{
						// メールデータとして格納する
						var mdat = pop.objs_[0] as MailData;
						int to_chara = pop.chara_;
						int rid = -1;
						int id = mdat.id_;
						if(mdat.type_ == 1) {
							var rdat = pop.objs_[1] as ResearchData;
							rid = rdat.id_;
						}
						MailManager.AddMail(id, to_chara, rid, pop.args_);
					}
					DeactivePopup(i);
				}
			}
		}

		public int GetPopupsNum()
		{
			return numActive_;
		}

		/// <summary>
		/// bottom is the screen y the stacked popups rise from; NewFindResearch popups use a fixed
		/// y of 49 and slide sideways instead.
		/// </summary>
		public void Draw(kairo.unity.ui.Graphics g, int bottom)
		{
			var view = GameView.GetInstance();
			g.PushOrigin(0, 0, false);
			g.PushClip(0, 0, view.GetGameWidth(), view.GetGameHeight());
			// Walks sortBuffer_ backwards so older popups are drawn last and appear over newer
			// ones.
			for (int i=sortBuffer_.Size()-1; i>=0; i--)
			{
				var pop = sortBuffer_.ElementAt(i);
				int x = 3;
				int y = 0;
				if (pop.type_ == Popup.Type.Assist || pop.type_ == Popup.Type.Customer
						|| pop.type_ == Popup.Type.Mail)
				{
					y = bottom - pop.offY_;
				}
				else if (pop.type_ == Popup.Type.NewFindResearch)
				{
					// Slides in from x -82 until the wait ends at frame 72, then slides back out.
					if (pop.frame_ < Popup.EnterLength + Popup.WaitLength)
					{
						x = Graph.Easing(-82, 0, Popup.EnterLength, pop.frame_, Popup.DisplayLength);
					}
					else
					{
						x = Graph.Easing(0, -82, Popup.LeaveLength, pop.frame_-(Popup.EnterLength+Popup.WaitLength), Popup.DisplayLength);
					}
					y = 49;
				}
	
				if (pop.type_ == Popup.Type.Assist || pop.type_ == Popup.Type.Customer)
				{
					apdat_.resGame_.DrawSeb(g, x, y, 4);
					pop.textLays_[pop.line_].Draw(g, x, y);
					if (pop.type_ == Popup.Type.Assist)
					{
						apdat_.DrawChara(g, x + Popup.Width-5, y+35,
								39, 0, pop.chara_, 100);
					}
					else if(pop.type_ == Popup.Type.Customer)
					{
						var v_chara = apdat_.characters_[pop.chara_];
						apdat_.DrawHuman(g, x+Popup.Width-5,
								y+35, 2, 0, v_chara, 100, -1);
					}
				}
				else if (pop.type_ == Popup.Type.Mail)
				{
					var v_chara = apdat_.characters_[pop.chara_];
					apdat_.DrawFukidashi(g, pop.textLays_[pop.line_].GetText(),
							AppData.ColorBlack, x, y, 215, 22, 203, 33, false, 30);
					apdat_.DrawSebScale(g, x+7, y+2, apdat_.resGame_.seb[15], 0, 50);
					if(pop.chara_ == 0)
					{
						apdat_.DrawChara(g, x+211, y+40, 39, 0, 28, 100);
					}
					else if(v_chara.imgId_ != -1)
					{
						apdat_.DrawEventChara(g, x+211, y+40, v_chara, true);
					}
					else
					{
						apdat_.DrawHuman(g, x+211, y+40, 2, 0, v_chara, 100, -1);
					}
				}
				else if (pop.type_ == Popup.Type.NewFindResearch)
				{
					int ox = g.GetOriginX();
					int oy = g.GetOriginY();
					// The origin is saved, moved down to y 50 when the offset position lies above
					// that, and restored after drawing.
					int[] revy = AppData.SetOffsetPos(g, 0, 204, 12, surface.GameView.GetInstance().GetGameHeight(), ext.util.Lib.ANCHOR_HEIGHT_CENTER);
					if(revy[1] < 50)
						g.SetOrigin(revy[0], 50);
					apdat_.resGame_.DrawSeb(g, x, y, 54);
					int pnt = (int)pop.objs_[0];
					apdat_.DrawNumberCircle(g, x+69, y-9, pnt);
					g.SetOrigin(ox, oy); // ウィジェットから戻ってくる
				}
			}
			g.PopClip();
			g.PopOrigin();
		}

		private Popup SearchPopup(int id)
		{
			for(int i = 0; i < numActive_; ++i)
			{
				Popup pop = popups_[i];
				if(pop.id_ == id)
				{
					return pop;
				}
			}
			return null;
		}

		public void RemoveAllInfinityPopups()
		{
			for (int i=0; i<numActive_; i++)
			{
				var pop = popups_[i];
				if (pop.infinitely_)
				{
					DeactivePopup(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Writes the live popups in slot order, then the ids in sortBuffer_ so that the stacking
		/// order can be rebuilt.
		/// </summary>
		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, numActive_);
			for (int i=0; i<numActive_; i++)
			{
				popups_[i].Serialize(stream);
			}

			StreamUtil.WriteInt(stream, sortBuffer_.Size());
			foreach (var pop in sortBuffer_)
			{
				StreamUtil.WriteInt(stream, pop.id_);
			}
		}

		/// <summary>
		/// Refills the existing pool objects in saved order, then relinks the stacking order by id
		/// and skips ids that have no live match.
		/// </summary>
		public void Deserialize(InputStream stream)
		{
			numActive_ = 0;
			int length = StreamUtil.ReadInt(stream);
			for (int i=0; i<length; i++)
			{
				ActivatePopup(i);
				popups_[i].Deserialize(stream);
			}

			length = StreamUtil.ReadInt(stream);
			sortBuffer_ = new Vector<Popup>();
			for (int i=0; i<length; i++)
			{
				int id = StreamUtil.ReadInt(stream);
				var pop = SearchPopup(id);
				if (pop != null)
				{
					sortBuffer_.Add(pop);
				}
			}
		}
	}
}
