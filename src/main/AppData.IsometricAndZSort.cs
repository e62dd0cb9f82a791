/*
 * Holds the drawing, coordinate and passenger helpers of the AppData partial class, built around a
 * per-frame depth-sorted draw queue. Callers empty the queue with ClearZSortObjects, add 16-int
 * records through the InsertZSort methods, order them by depth with Zsort, and then draw them with
 * DrawZSortObjects. The isometric methods map grid cells to screen pixels (one cell is 60 by 30
 * pixels) and back again. The passenger methods combine route and train rates with per-character
 * limits to pick which character appears or is spawned. Many methods return shared scratch arrays,
 * so each call overwrites the result of the previous call.
 */
using System;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.common.cfg;
using kairo.unity.m3d4.util3d;
using surface;
using data;
using game;
using form;
using java.util;
using java.io;
using java.lang;
using ext.util;
using main;
using kairo.unity.graphics;
using kairo.unity.util;
using kairo.unity.ad;
using kairo.unity.m3d4;

namespace main
{
	public partial class AppData : kairo.unity.ui.SaveRecorder
    {
	    /// <summary>
	    /// Draws each source pixel as a 1x1 blit, rotated about the centre of the width-by-height
	    /// block and placed relative to dx,dy. Each pixel is drawn quality+1 times, with the angle
	    /// stepped back by 2 units each time, to cover the gaps that rounding leaves. With
	    /// width=height=4, sin=0 and cos=1, pixel j=3, i=0 lands at (dx+1, dy-2). The method makes
	    /// width*height*(quality+1) draw calls.
	    /// </summary>
	    public static void DrawRotateImage(Graphics g, Image image, int dx, int dy, int sx, int sy, int width, int height, int angle, int quality)
		{
			for (int i = height - 1; i >= 0; i--)
			{
				for (int j = width - 1; j >= 0; j--)
				{
					for (int k = quality; k >= 0; k--)
					{
						float sin = FastMath.Sin(angle - k * 2);
						float cos = FastMath.Cos(angle - k * 2);
						g.DrawImage(image, 
                            (float)(dx + (int)(((j - (width / 2)) * cos) - ((i - (height / 2)) * sin))), 
                            (float)(dy + (int)(((j - (width / 2)) * sin) + ((i - (height / 2)) * cos))), 
                            sx + j, sy + i, 1, 1);
					}
				}
			}
		}

		/// <summary>
		/// Tests num2 against num1. For example, COMP_OVER_UP is true only when num2 is strictly
		/// greater than num1. A sign that matches none of the six constants returns false.
		/// </summary>
		public static bool Comp(long num1, int sign, long num2)
		{
			if (sign == COMP_OVER_UP)
			{
				return (num1 < num2);
			}
			if (sign == COMP_OVER)
			{
				return (num1 <= num2);
			}
			if (sign == COMP_UNDER)
			{
				return (num1 >= num2);
			}
			if (sign == COMP_LESS)
			{
				return (num1 > num2);
			}
			if (sign == COMP_EQUAL)
			{
				return (num1 == num2);
			}
			if (sign == COMP_NOT_EQUAL)
			{
				return (num1 != num2);
			}
			return false;
		}

		/// <summary>
		/// Splits left..right into max equal columns separated by padding and returns column index.
		/// max is expected to be at least 1. With left=0, right=100, padding=10 and max=3, width is
		/// 80/3=26 and index 1 gives [36,62]. Integer division drops the remainder, so index 2 ends
		/// at 98, not 100. The result lives in a shared array.
		/// </summary>
		public int[] GetEvenlyDivisionArea(int left, int right, int padding, int index, int max)
		{
			if (max == 1)
			{
				getEvenlyDivisionArea_tmp_[0] = left;
				getEvenlyDivisionArea_tmp_[1] = right;
				return getEvenlyDivisionArea_tmp_;
			}
			int width = (right - left - padding * (max - 1)) / max;
			getEvenlyDivisionArea_tmp_[0] = left + index * (width + padding);
			getEvenlyDivisionArea_tmp_[1] = left + index * (width + padding) + width;
			return getEvenlyDivisionArea_tmp_;
		}

		public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int width, int height)
		{
			DrawSebScaleLine(g, x, y, seb, frame, -1, width, height);
		}

		/// <summary>
		/// Sprite rows use index 1 for the image (negative means empty), 2-3 for the source x,y,
		/// 4-5 for the size, and 6-7 for the draw offset. A layer of -1 draws every layer.
		/// </summary>
		public void DrawSebScaleLine(Graphics g, int x, int y, Seb seb, int frame, int layer, int width, int height)
		{
			ResourceManager md = seb.GetManager();
			int[][] spriteArray = seb.GetSprites(frame);
			int layers = seb.GetLayersNum();
			for (int i = 0; i < layers; i++)
			{
                if (layer != -1 && i != layer)
				{
					continue;
				}
				int[] sprite = spriteArray[i];
				if (sprite[1] < 0)
				{
					continue;
				}
				int w = width;
				int h = height;
				// A width or height of -1 keeps the sprite's own size on that axis.
				if (w == -1)
				{
					w = sprite[4];
				}
				if (h == -1)
				{
					h = sprite[5];
				}
				// The percent ratio scales the sprite offset as well as the image. With a
				// 40-pixel-wide sprite drawn 60 wide, rw is 150, so an offset of 10 becomes 15.
				int rw = (w * 100) / sprite[4];
				int rh = (h * 100) / sprite[5];
				Image image = md.img[sprite[1]];
				g.DrawScaledImage(image, (x + sprite[6] * rw / 100), y + (sprite[7] * rh / 100), w, h, sprite[2], sprite[3], sprite[4], sprite[5]);
			}
		}

		public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int scale)
		{
			DrawSebScaleLine(g, x, y, seb, frame, -1, scale);
		}

		/// <summary>
		/// Same drawing as the width/height overload, but every layer is scaled by a percent. With
		/// scale 50, a 40x20 sprite is drawn 20x10 and its offsets are halved.
		/// </summary>
		public void DrawSebScaleLine(Graphics g, int x, int y, Seb seb, int frame, int layer, int scale)
		{
			ResourceManager md = seb.GetManager();
			int[][] spriteArray = seb.GetSprites(frame);
			int layers = seb.GetLayersNum();
			for (int i = 0; i < layers; i++)
			{
                if (layer != -1 && i != layer)
				{
					continue;
				}
				int[] sprite = spriteArray[i];
				if (sprite[1] < 0)
				{
					continue;
				}
				int w = sprite[4] * scale / 100;
				int h = sprite[5] * scale / 100;
				int tw = w;
				int th = h;
				if (tw == -1)
				{
					tw = sprite[4];
				}
				if (th == -1)
				{
					th = sprite[5];
				}
				int rw = (w * 100) / sprite[4];
				int rh = (h * 100) / sprite[5];
				Image image = md.img[sprite[1]];
				g.DrawScaledImage(image, (x + sprite[6] * rw / 100), y + (sprite[7] * rh / 100), tw, th, sprite[2], sprite[3], sprite[4], sprite[5]);
			}
		}

		/// <summary>
		/// Only sets the flag that IsReservedAutoSave reports; this method performs no save itself.
		/// </summary>
		public void ReserveAutoSave()
		{
			autoSave_ = true;
			Log.Info("オートセーブ予約", null);
		}

		public bool IsReservedAutoSave()
		{
			return autoSave_;
		}

		public void RemoveSubForm(int subFormType)
		{
			RemoveSubForm(subFormType, null);
		}

		/// <summary>
		/// Forms with id 4 are treated as SubForms. Only the first SubForm of the given type, other
		/// than notRemoveSubForm, is removed. The break ends the scan right after the removal, so
		/// the shifted indices are never read.
		/// </summary>
		public void RemoveSubForm(int subFormType, SubForm notRemoveSubForm)
		{
			for (int i = 0; i < formMan_.GetFormsNum(); i++)
			{
				FormBase form = formMan_.GetForm(i);
				if (form.GetId() == 4)
				{
					SubForm subForm = (SubForm)form;
					if (notRemoveSubForm != null && subForm == notRemoveSubForm)
					{
						continue;
					}
					if (subForm.type_ == subFormType)
					{
						formMan_.RemoveForm(subForm);
						Log.Info("SubForm type = " + subFormType + " 削除", null);
						break;
					}
				}
			}
		}

		public bool PopAllSubForms()
		{
			// Walks backward so that popping a form does not skip the one that moves into its
			// index. The method returns true in every case.
			for (int i = formMan_.GetFormsNum() - 1; i >= 0; i--)
			{
				FormBase form = formMan_.GetForm(i);
				if (form.GetId() == 4)
				{
					formMan_.Pop(form);
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true when the running package name differs from the fixed identifier held in the
		/// SecureString.
		/// </summary>
		public bool IsCheatApk()
		{
			SecureString str = new SecureString("net.welmelia.android.densha_ja");
			string packageName = IApplication.GetCurrentApp().GetPackageName();
			return !packageName.Equals(str.ToString());
		}

		public static string GetCountry()
		{
			JLocale locale = JLocale.GetDefault();
			return locale.GetCountry();
		}

		/// <summary>
		/// Checks the default locale's country code, not its language.
		/// </summary>
		public static bool IsJp()
		{
			return GetCountry().Equals("JP");
		}

		public void BitOn(int flag)
		{
			// BitOn, BitOff and Check all operate on the same bit field stored in save_.ints[7].
			save_.ints[7] = BitUtil.On(save_.ints[7], flag);
		}

		public void BitOff(int flag)
		{
			save_.ints[7] = BitUtil.Off(save_.ints[7], flag);
		}

		public bool Check(int flag)
		{
			return BitUtil.Check(save_.ints[7], flag);
		}

		public void DrawWindow(Graphics g, int type, string title, int ofy = 0, int alpha = 255, int flag = 0)
		{
			int[] size = WINDOW_SIZES[type];
			int gWidth = size[0];
			int gHeight = size[1];
			// When BitUtil.Check(flag, 2) holds, the window is not a plate: ofy is ignored and no
			// alpha blending is applied.
			bool isPlate = !BitUtil.Check(flag, 2);
			if (!isPlate)
			{
				ofy = 0;
			}
			int ox, oy;
			int[] v = SetOffsetPosCenter(g, gWidth, gHeight, ofy);
			ox = v[0];
			oy = v[1];
			// If the centred window would start above y=30, a new origin is pushed with its top
			// fixed at 30.
			if (oy < 30)
			{
				oy = 30;
				g.PushOrigin(ox, oy);
			}
			// The render mode set here is reset after the window and title are drawn, so it does
			// not leak into later drawing.
			if (isPlate && alpha < 255)
			{
				g.SetRenderMode(1, alpha, 255 - alpha);
			}
			resCom2_.DrawSeb(g, 0f, 0f, WINDOW_SEBS[type]);
			g.SetColor(DEF_COLOR_WHITE);
			g.DrawStringBold(title, size[0] / 2, 8, DEF_COLOR_BLACK, 2);
			// With BitUtil.Check(flag, 1), a close icon is drawn at the top-right and a matching
			// touch area is registered.
			if (BitUtil.Check(flag, 1))
			{
				resCom_.DrawSeb(g, size[0] - 24, 2, 33);
				GameView.AddTouch(g, 5, 206, 2, 22, 22, 65558, kairo.unity.surface.TouchOption.Create(8).Margin(10, 20, 20, 20));
			}
			if (isPlate && alpha < 255)
			{
				g.SetRenderMode();
			}
		}

		public void DrawWindow(Graphics g, int GWidth, int GHeight, int GTop, string T_S)
		{
			DrawWindow(g, GWidth, GHeight, GTop, T_S, 120);
		}

		/// <summary>
		/// Draws a title window centred on a 240-pixel-wide layout, with the title text centred on
		/// x=center.
		/// </summary>
		public void DrawWindow(Graphics g, int GWidth, int GHeight, int GTop, string T_S, int center)
		{
			T_S = Language.TranslateSoftLabel(T_S);
			// If the label contains a space, only the part before the last space is translated and
			// the tail is kept. For example, "Title 3/5" becomes the translation of "Title"
			// followed by " 3/5".
			int index = T_S.LastIndexOf(' ');
			if (index != -1)
			{
				string pre = T_S.SubstringJ(0, index);
				if (T_S.IndexOf("投資計画書") != -1)
				{
					Log.Info(pre, null);
				}
				string trans = Language.TranslateText(pre);
				if (pre != trans)
				{
					T_S = trans + T_S.SubstringJ(index);
				}
			}
			Font font = g.GetFont(null);
			int sw = 240 / 2;
			int sh = 240 / 2;
			// The border, fill and two bevel rectangles are drawn in this order, so each one
			// overlays the previous edge. The two 1-pixel rows at GTop+16 form the header divider.
			g.SetColor(Graphics.GetColorOfRGB(77, 62, 56));
			g.DrawRect(sw - GWidth / 2 - 1, sh - GHeight / 2 - 1 + GTop - 1, GWidth + 1, GHeight + 2);
			g.SetColor(Graphics.GetColorOfRGB(236, 224, 203));
			g.FillRect(sw - GWidth / 2, sh - GHeight / 2 - 1 + GTop, GWidth, GHeight - 1);
			g.SetColor(Graphics.GetColorOfRGB(174, 158, 137));
			g.DrawRect(sw - GWidth / 2, sh - GHeight / 2 - 1 + GTop, GWidth - 1, GHeight);
			g.SetColor(Graphics.GetColorOfRGB(224, 206, 166));
			g.DrawRect(sw - GWidth / 2, sh - GHeight / 2 - 1 + GTop, GWidth - 2, GHeight - 1);
			g.SetColor(Graphics.GetColorOfRGB(174, 158, 137));
			g.FillRect(sw - GWidth / 2, sh - GHeight / 2 + GTop + 16, GWidth - 2, 1);
			g.SetColor(Graphics.GetColorOfRGB(240, 232, 210));
			g.FillRect(sw - GWidth / 2, sh - GHeight / 2 + GTop + 16 + 1, GWidth - 2, 1);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(T_S, center - font.StringWidthF(T_S) / 2, sh - GHeight / 2 - 1 + GTop + 3);
		}

		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2)
		{
			DrawBox(g, BoxX1, BoxY1, BoxX2, BoxY2, 0);
		}

		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2, int head)
		{
			int gWidth = BoxX2 - BoxX1;
			int gHeight = BoxY2 - BoxY1;
			// ベース部分
			g.SetColor(Graphics.GetColorOfRGB(254, 242, 222));
			// After the fill, three outlines are drawn, each inset 1 pixel from the one before.
			g.FillRect(BoxX1, BoxY1, gWidth, gHeight);
			// 枠線外部
			g.SetColor(Graphics.GetColorOfRGB(180, 160, 134));
			g.DrawRect(BoxX1 + 0, BoxY1 + 0, gWidth - 1, gHeight - 1);
			g.SetColor(Graphics.GetColorOfRGB(252, 231, 200));
			g.DrawRect(BoxX1 + 1, BoxY1 + 1, (gWidth - 2) - 1, (gHeight - 2) - 1);
			g.SetColor(Graphics.GetColorOfRGB(206, 187, 153));
			g.DrawRect(BoxX1 + 2, BoxY1 + 2, (gWidth - 4) - 1, (gHeight - 4) - 1);
		}

		/// <summary>
		/// Converts in both axes at once; the result is returned in a shared array.
		/// </summary>
		public int[] TransormTopView(int isoX, int isoY)
		{
			transormTopView_tmp[0] = TransormTopViewX(isoX, isoY);
			transormTopView_tmp[1] = TransormTopViewY(isoX, isoY);
			return transormTopView_tmp;
		}

		public int GetIsometricX(int xi, int yi)
		{
			// One cell step moves 30 pixels across and 15 down, giving a 2:1 diamond. Cell (2,1)
			// maps to x=30 and y=45.
			return xi * 30 - yi * 30;
		}

		public int GetIsometricY(int xi, int yi)
		{
			return yi * 15 + xi * 15;
		}

		public int[] GetIsometric(int xi, int yi)
		{
			getIsometricView_tmp[0] = GetIsometricX(xi, yi);
			getIsometricView_tmp[1] = GetIsometricY(xi, yi);
			return getIsometricView_tmp;
		}

		/// <summary>
		/// 引数の位置から、「セル中心座標」を求めます。（0はじまり）
		/// </summary>
		public int[] GetCellCenter(int xi, int yi)
		{
			return GetCellCenter(xi, yi, 0, 0);
		}

		/// <summary>
		/// 引数の位置から、オフセットを加味した「セル中心座標」を求めます。（0はじまり）
		/// </summary>
		public int[] GetCellCenter(int xi, int yi, int ofsx, int ofsy)
		{
			// ８分の１ずらし法 （セル座標の中心をセルの中心から下にずらすので、ここを調整）
			getCellCenter_tmp[0] = GetIsometricX(xi, yi) + (15 * 2) + (ofsx - ofsy) * 2;
			// The base adds half a cell (30,15). Each offset unit of ofsx-ofsy moves 2 pixels
			// horizontally, and each unit of ofsx+ofsy moves 1 pixel vertically, which keeps the
			// same 2:1 slope.
			getCellCenter_tmp[1] = GetIsometricY(xi, yi) + (15 * 1) + (ofsx + ofsy) * 1;
			return getCellCenter_tmp;
		}

		/// <summary>
		/// セル上での位置を数値で返します。（逆算）
		/// </summary>
		public int[] GetCellLocation(int x, int y)
		{
			// セルを下にずらしている分だけ調整
			getCellLocation_tmp[0] = ((x + (y * 30 / 15))) - 30 + 3000;
			getCellLocation_tmp[1] = (y - (x * 15 / 30)) + 15 + 1500;
			getCellLocation_tmp[0] = ((getCellLocation_tmp[0] / 30) - 100) / 2;
			getCellLocation_tmp[1] = ((getCellLocation_tmp[1] / 15) - 100) / 2;
			return getCellLocation_tmp;
		}

		/// <summary>路線ごとの乗客出現</summary>
		public void UpdateCharacterDebut()
		{
			// Holds the summed rates, indexed by generation (0-2) and then gender (0-1).
			int[][] routeCustomers = Lib.CreateDoubleArray<int>(3, 2, 0);
			// 駅から発生する客
			foreach (Platform platform in map_.platforms_)
			{
                // Platforms with no route contribute no station customers.
                if (platform.Route == -1)
                {
					continue;
                }
                RouteData route = routeData_[platform.Route];
				int currentGround = GetGroundUnderAffinity(route);
				for (int i = 0; i < routeCustomers.Length; i++)
				{
					for (int j = 0; j < routeCustomers[i].Length; j++)
					{
						routeCustomers[i][j] += route.GetCustomerRates(currentGround)[i][j];
					}
				}
			}
			// 走行中の電車から発生する客
			int[][] aff = TrainSetManager.GetInstance().TotalRunningTrainSetAffinity();
			for (int i = 0; i < routeCustomers.Length; i++)
			{
				for (int j = 0; j < routeCustomers[i].Length; j++)
				{
					routeCustomers[i][j] += aff[i][j];
				}
			}
			int mapId = map_.GetMapData().id_;
			foreach (Character c in characters_)
			{
				if (c == null)
				{
					continue;
				}
				// 待機状態でないならとばす
				if (c.state_ != 0)
				{
					continue;
				}
				// プレイヤーでないならとばす
				if (c.type_ != 1)
				{
					continue;
				}
				// 特殊なお客さんはとばす
				if (c.generation_ == 3)
				{
					continue;
				}
				// 今の比率で見つかるかチェックする
				int rate = routeCustomers[c.generation_][c.gender_];
				// The first eligible character whose find rate for the current map is reached
				// switches to state 3 and runs script 27. The break limits this to one debut per
				// call.
				if (rate >= c.findRate_[mapId])
				{
					c.ChangeState(3);
					apdat_.ExecuteScript(new int[] { 27, c.id_ }, string.Empty, -1);
					break;
				}
			}
		}

		/// <summary>特殊なお客さんを作る</summary>
		public int ChooseSpecialCharacter()
		{
			// Collects every active player-type special character still under its appearance cap,
			// then picks one at random. Returns -1 when none qualify.
			createHuman_tmp.RemoveAllElements();
			foreach (Character c in characters_)
			{
                // 空データならとばす
                if (c.state_ == 0)
                {
					continue;
                }
                // プレイヤーでないならとばす
                if (c.type_ != 1)
                {
					continue;
                }
                // 特殊なお客さん以外はとばす
                if (c.generation_ != 3)
                {
                    continue;
                }
                // これ以上増やせない場合はとばす
                if (GetCurrentCharasNum(c.id_) >= apdat_.characters_[c.id_].GetAppearNumMax())
                {
                    continue;
                }
				createHuman_tmp.Add(c.id_);
			}
			if (createHuman_tmp.IsEmpty())
            {
				return -1;
            }
			// ランダム
			return createHuman_tmp.ElementAt(Lib.Random(createHuman_tmp.Size()));
		}

		/// <summary>お客さんを作るときにキャラを選択します。</summary>
		public int ChooseCharacter(int routeId = -1)
		{
			// Without a routeId, any generation and gender is eligible. With a routeId, one
			// generation and gender are drawn first, weighted by the rates.
			createHuman_tmp.RemoveAllElements();
			int generation = -1;
			int gender = -1;
			// 特定のお客さんを作る場合は、比率を調べて生成対象を決める
			if (routeId != -1)
			{
				RouteData route = apdat_.routeData_[routeId];
				// 対象路線から乗ってきたお客さん（駅からの客）
				int currentGround = GetGroundUnderAffinity(route);
				Platform platform = maps_[0].GetPlatformByRoute(route.id_);
				TrainSet trainSet = TrainManager.GetInstance().SearchTrainSet(platform.platformNo_);
				int[][] aff = trainSet.TotalAffinity();
				int[][] newAff = Lib.CreateDoubleArray<int>(3, 2, 0);
				for (int i = 0; i < aff.Length; i++)
				{
					for (int j = 0; j < aff[i].Length; j++)
					{
						newAff[i][j] = route.GetCustomerRates(currentGround)[i][j] + aff[i][j];
					}
				}
				// Builds a 100-slot table in which each generation/gender pair fills a share
				// proportional to its rate, encoded as generation*2+gender. With a sum of 200 and
				// a rate of 50 for (0,0), 25 slots hold 0. Slots left over after rounding down
				// stay 0, so they also select generation 0, gender 0.
				int sum = Lib.SumIntDoubleArray(newAff);
				int[] table = new int[100];
				int filledCount = 0;
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < 2; j++)
					{
						int slotCount = (int)((((long)newAff[i][j]) * 100) / sum);
						for (int k = 0; k < slotCount; k++)
						{
							table[(filledCount++)] = i * 2 + j;
							if (filledCount >= table.Length)
							{
								break;
							}
						}
						if (filledCount >= table.Length)
						{
							break;
						}
					}
					if (filledCount >= table.Length)
					{
						break;
					}
				}
				// ランダムに抽選
				int result = Lib.RandomElement<int>(table);
				generation = result / 2;
				gender = result % 2;
			}
			foreach (Character c in apdat_.characters_)
			{
                // 空データならとばす
                if (c.state_ == 0)
                {
					continue;
                }
                // プレイヤーでないならとばす
                if (c.type_ != 1)
                {
					continue;
                }
                // 世代違いはとばす
                if(generation != -1 && c.generation_ != generation)
                {
					continue;
                }
                // ジェンダー違いはとばす
                if(gender != -1 && c.gender_ != gender)
                {
					continue;
                }
                // 時間外はとばす
                if(GetHour() < c.actionStartTime_ || GetHour() > c.actionEndTime_)
                {
					continue;
                }
                // デバッグ時など
                if ((!Config.DEBUG || (Config.DEBUG && !apdat_.game_.rush_)) && (routeId == -1 && !c.isResidents_))
                {
					continue;
                }
                // 通常駅で人数制限以上の場合
                if (!Config.DEBUG || (Config.DEBUG && !apdat_.game_.rush_))
                {
                    // Outside a debug rush, a resident spawned with no route is capped at 1 live
                    // copy, or 3 during fever.
                    if (routeId == -1 && c.isResidents_)
                    {
                        int max = game_.IsFever() ? 3 : 1;
                        if (GetCurrentCharasNum(c.id_) >= max)
                        {
                            continue;
                        }
                    }
                }
                // これ以上増やせない場合はとばす
                if ((!Config.DEBUG || (Config.DEBUG && !apdat_.game_.rush_)) && (!game_.IsFever() && GetCurrentCharasNum(c.id_) >= apdat_.characters_[c.id_].GetAppearNumMax()))
                {
					continue;
                }
				createHuman_tmp.Add(c.id_);
			}
			if (createHuman_tmp.IsEmpty())
			{
				return -1;
			}
			// ランダム
			return createHuman_tmp.ElementAt(Lib.Random(createHuman_tmp.Size()));
		}

		/// <summary>キャラの現在数を更新します。</summary>
		public void UpdateCharasCurrentNum()
		{
			// 初期化
			foreach (Character c in characters_)
			{
                c.currentNum_ = 0;
			}
			// 計算
			foreach (Human h in map_.allHumans_)
			{
                if (h.Check(0x100) || h.Check(0x002))
                {
					continue;
                }
                this.characters_[h.characterIndex_].AddCurrentNum();
			}
		}

		/// <summary>指定したキャラの現在数を取得します。</summary>
		private int GetCurrentCharasNum(int charaId)
		{
			return this.characters_[charaId].currentNum_;
		}

		/// <summary>人を作ります。</summary>
		public Human CreateHuman(Map map)
		{
			// ランダムにキャラ選択
			int charaIndex = ChooseCharacter();
			if (charaIndex == -1)
			{
				return null;
			}
			return CreateHuman(map, charaIndex);
		}

		public Human CreateHuman(Map map, int charaIndex)
		{
			// The id counter in save_.ints[15] is advanced until no human on the map holds that
			// id. The modulo makes the counter wrap: int.MaxValue-1 plus 1 becomes 0.
			int orgIndex = apdat_.save_.ints[15];
			while (true)
			{
				// まだ使用されてないインデックスになるまで回す
				apdat_.save_.ints[15] = (apdat_.save_.ints[15] + 1) % int.MaxValue;
				bool confilict = true;
				Vector<Human> humans = map.allHumans_;
				for (int i = 0; i < humans.Size() && confilict; i++)
				{
					Human human = humans.ElementAt(i);
					if (human.id_ == apdat_.save_.ints[15])
					{
						confilict = false;
					}
				}
				if (confilict)
				{
					break;
				}
			}
			Human h = new Human(map, apdat_.save_.ints[15], charaIndex);
			map.allHumans_.Add(h);
			return h;
		}

		public void ClearZSortObjects()
		{
			// Only resets the count; the record arrays stay allocated and are overwritten by later
			// inserts.
			this.zsortObjectSize_ = 0;
		}

		/// <summary>
		/// Queues one glyph per character of value. Digits use frames 0-9, and the listed symbols
		/// use fixed frames. Anchor 0x02 centres the text on x, and 0x04 right-aligns it.
		/// </summary>
		public void InsertZSortNum(int id, int res, int depth, int seb, int x, int y, string value, int anchor)
		{
			ResourceManager manager = GetResourceManager(res);
			Seb xsb = manager.seb[seb];
			int w = Lib.MeasureNumImageWidth(value, seb);
			if (BitUtil.Check(anchor, 0x02))
			{
				x -= w >> 1;
			}
			else if (BitUtil.Check(anchor, 0x04))
			{
				x -= w;
			}
			int[] rect;
			// 描画
			int nx = x;
			for (int i = 0; i < value.Length; i++)
			{
				char c = value.CharAt(i);
				int no = c - '0';
                // The first pass places every non-comma glyph. Commas add no width, so the digits
                // around them sit flush.
                if (c == ',')
                {
					continue;
                }
                else if (c == '%')
				{
					no = 23;
				}
				else if (c == '+')
				{
					no = 14;
				}
				else if (c == '万' || c == 'K')
				{
					no = 12;
				}
				else if (c == 'G')
				{
					no = 17;
				}
				else if (c == '人')
				{
					no = 20;
				}
				InsertZSortObject(id, res, depth, seb, no, nx, y);
				int frameWidth = 0;
				rect = xsb.GetSprite(no, 0);
				if (rect != null)
				{
					frameWidth = rect[4];
				}
				nx += frameWidth;
			}
			// The second pass replays the same advance, adding only non-comma widths, and puts
			// each comma glyph 2 pixels left of where the next glyph starts.
			nx = x;
			for (int i = 0; i < value.Length; i++)
			{
				char c = value.CharAt(i);
				int no = c - '0';
				int nextWidth = 0;
				if (c == ',')
				{
					no = 11;
					InsertZSortObject(id, res, depth, seb, no, nx - 2, y);
				}
				else
				{
					if (c == '%')
					{
						no = 23;
					}
					else if (c == '+')
					{
						no = 14;
					}
					else if (c == '万' || c == 'K')
					{
						no = 12;
					}
					else if (c == 'G')
					{
						no = 17;
					}
					else if (c == '人')
					{
						no = 20;
					}
					rect = xsb.GetSprite(no, 0);
					if (rect != null)
					{
						nextWidth = rect[4];
					}
				}
				// 次の桁へ
				nx += nextWidth;
			}
		}

		/// <summary>
		/// Queues a full background (layer 0) and, at depth+1, a fill cropped to rate percent taken
		/// from layer 1 of frame 0. A 50-pixel-wide bar at rate 37 fills 18 pixels, and any nonzero
		/// rate shows at least 1 pixel.
		/// </summary>
		public void InsertZSortGauge(int id, int res, int depth, int seb, int x, int y, int rate, bool horizontal = true)
		{
			ResourceManager manager = GetResourceManager(res);
			int[] sprite = manager.seb[seb].GetSprite(0, 1);
			int sx = sprite[2];
			int sy = sprite[3];
			int w;
			int h;
			int offsetHeight = 0;
			rate = Clamp(rate, 0, 100);
			if (horizontal)
			{
				w = ((sprite[4] * rate) / 100);
				h = (sprite[5]);
				if (rate > 0 && w == 0)
				{
					w = 1;
				}
			}
			else
			{
				w = (sprite[4]);
				h = ((sprite[5] * rate) / 100);
				if (rate > 0 && h == 0)
				{
					h = 1;
				}
				// A vertical gauge fills from the bottom up. Both the destination y and the source
				// y are shifted down by the empty height.
				offsetHeight = sprite[5] - h;
			}
			apdat_.InsertZSortObject(0, res, depth, seb, 0, x, y);
			apdat_.InsertZSortObject(0, res, depth + 1, seb, 0, x, y + offsetHeight, w, h, sx, sy + offsetHeight, w, h, 1, 255, -1);
		}

		public void InsertZSortObject(int id, int res, int depth, int seb, int frame, int x, int y)
		{
			InsertZSortObject(id, res, depth, seb, frame, x, y, -1, -1, -1, -1, -1, -1, 0, 255, -1);
		}

		public void InsertZSortObject(int id, int res, int depth, int seb, int frame, int x, int y, int layer)
		{
			InsertZSortObject(id, res, depth, seb, frame, x, y, -1, -1, -1, -1, -1, -1, layer, 255, -1);
		}

		public void InsertZSortObject(int id, int res, int depth, int seb, int frame, int x, int y, int layer, int alpha)
		{
			InsertZSortObject(id, res, depth, seb, frame, x, y, -1, -1, -1, -1, -1, -1, layer, alpha, -1);
		}

		public void InsertZSortObject(int id, int res, int depth, int seb, int frame, int x, int y, int layer, int alpha, int color)
		{
			InsertZSortObject(id, res, depth, seb, frame, x, y, -1, -1, -1, -1, -1, -1, layer, alpha, color);
		}

		/// <summary>
		/// Record layout: id, res, depth, seb, frame, x, y, w, h, sx, sy, swidth, sheight, layer,
		/// alpha, color. A value of -1 in w through sheight means the sprite's own value is used
		/// when drawing.
		/// </summary>
		public void InsertZSortObject(int id, int res, int depth, int seb, int frame, int x, int y, int w, int h, int sx, int sy, int swidth, int sheight, int layer, int alpha, int color)
		{
			int[][] temp = zsortObjects_;
			int index = zsortObjectSize_;
			int size = temp.Length;
			// Storage grows in blocks of 128 rows. The existing rows are kept and new int[16] rows
			// are allocated only for the added slots.
			if (index >= size)
			{
				int newSize = size + 128;
				int[][] newTemp = new int[newSize][];
				// 今まであったポケットデータをコピーする
				for (int i = 0; i < size; i++)
				{
					newTemp[i] = temp[i];
				}
				// 新しいパレットデータのポケットの領域を確保する
				for (int i = size; i < newSize; i++)
				{
					newTemp[i] = new int[16];
				}
				zsortObjects_ = temp = newTemp;
			}
			int[] data = temp[index];
			data[0] = id;
			data[1] = res;
			data[2] = depth;
			data[3] = seb;
			data[4] = frame;
			data[5] = x;
			data[6] = y;
			data[7] = w;
			data[8] = h;
			data[9] = sx;
			data[10] = sy;
			data[11] = swidth;
			data[12] = sheight;
			data[13] = layer;
			data[14] = alpha;
			data[15] = color;
			this.zsortObjectSize_++;
		}

		/// <summary>
		/// Orders the queued records by ascending depth, so that lower depths are drawn first.
		/// Records with equal depth are not guaranteed to keep their insertion order.
		/// </summary>
		public void Zsort()
		{
			if (zsortObjectSize_ <= 0)
			{
				return;
			}
			QuickSort(zsortObjects_, 0, zsortObjectSize_ - 1);
		}

		private void QuickSort(int[][] a, int i, int j)
		{
			if (i == j)
			{
				return;
			}
			// i - 要素iがある 
			// j - 要素jがある
			// この２つの間にある要素を全てソートする
			int index = Pivot(a, i, j);
			if (index != -1)
			{
				int k = Partition(a, i, j, a[index][2]);
				QuickSort(a, i, k - 1);
				QuickSort(a, k, j);
			}
		}

		/// <summary>
		/// Skips past a[i]'s depth to the first different depth and returns the index of the larger
		/// of the two. The smaller value then falls below the pivot and the larger one does not, so
		/// both partitions get at least one element.
		/// </summary>
		private int Pivot(int[][] a, int i, int j)
		{
			int index = i + 1;
			for (; index <= j && (a[i][2] == a[index][2]); index++)
			{
			}
			if (index > j)
			{
				return -1;
			}
			if (a[i][2] >= a[index][2])
			{
				return i;
			}
			return index;
		}

		/// <summary>
		/// Moves depths below x to the left and depths at or above x to the right, then returns the
		/// first index of the right part. For depths [5,3,5,1] with x=5, it swaps the first and
		/// last records to give [1,3,5,5] and returns 2.
		/// </summary>
		private int Partition(int[][] a, int i, int j, int x)
		{
			int left = i, right = j;
			for (; left <= right; left++, right--)
			{
				for (; left <= j && (a[left][2] < x); left++)
				{
				}
				for (; right >= i && (a[right][2] >= x); right--)
				{
				}
				if (left > right)
				{
					break;
				}
				int[] temp = a[left];
				a[left] = a[right];
				a[right] = temp;
			}
			return left;
		}

		public void DrawZSortObjects(Graphics g)
		{
			// frame_ cycles through 0-19 and advances once per call.
			frame_ = (frame_ + 1) % 20;
			int id;
			int res;
			ResourceManager manager;
			Image image;
			int[] rect;
			int width;
			int height;
			int sx;
			int sy;
			int swidth;
			int sheight;
			MeshManager meshMan = g.GetMeshManager();
			int dr = 100;
            if (Config.DEBUG)
            {
				dr = depthRate_;
            }
			for (int no = 0; no < zsortObjectSize_; no++)
			{
				int[] data = zsortObjects_[no];
				// In mesh mode, the scaled depth is split into a layer and an in-layer depth. For
				// example, 320000 gives layer 2, depth 20000. depthRate_ replaces the default
				// scale of 100 only in debug builds.
				if (sysSave_.ints[35] == 1) // メッシュ描画は軽いので、FPS稼ぎをしなければ常時ONでもいいかも
				{
					int[] apdatSave = data;
					int ep = apdatSave[2] * dr / 100;
					int depth = ep % 150000;
					int depthLayer = ep / 150000;
					if (depthLayer > this.depthLayerMax_)
					{
						this.depthLayerMax_ = depthLayer;
					}
					meshMan.SetDepthLayer(depthLayer);
					meshMan.SetDepth(depth, true);
				}
				id = data[0];
				res = data[1];
				// The res code selects the resource set. Records with an unknown code are skipped.
				switch (res)
				{
					case 3:
						manager = resCom_;
						break;
                    case 18:
                        manager = resCom2_;
                        break;
					case 4:
						manager = resChip_;
						break;
					case 5:
						manager = resBody_;
						break;
					case 7:
						manager = resTrain_;
						break;
					case 8:
						manager = resFukidashi_;
						break;
					case 9:
						manager = resGame_;
						break;
					case 19:
						manager = resGame2_;
						break;
					default:
						continue;
				}
				try
				{
					// A record whose sprite lookup throws, returns null, or has no image (rect[1]
					// == -1) is skipped without drawing.
					rect = manager.seb[data[3]].GetSprite(data[4], data[13]);

				}
				catch (Exception )
				{
					continue;
				}
				if (rect == null)
				{
					continue;
				}
				if (rect[1] == -1)
				{
					continue;
				}
				// Flip mode is switched on only for this sprite and switched off again at the end
				// of the loop body.
				if (rect[8] == 1)
				{
					g.SetFlipMode(1);
				}
				// For res 5, the image comes from the character's image index unless the sprite's
				// image index is 0, in which case the gadget image 0 is used.
				if (res == 5)
				{
					image = manager.img[characters_[id].img_];
					if (rect[1] >= 0 && rect[1] < 1)
					{
						image = resGadget_.img[rect[1]];
					}
				}
				else if (res == 7)
				{
					// For res 7, ids of 1000 and above select the light image of car model
					// id-1000; lower ids select that model's body image.
					if (id >= 1000)
					{
						image = manager.img[carModels_[id - 1000].imgLight_];
					}
					else
					{
						image = manager.img[carModels_[id].imgBody_];
					}
				}
				else
				{
					image = manager.img[rect[1]];
				}
				width = (data[7] != -1) ? data[7] : rect[4];
				height = (data[8] != -1) ? data[8] : rect[5];
				sx = (data[9] != -1) ? data[9] : rect[2];
				sy = (data[10] != -1) ? data[10] : rect[3];
				swidth = (data[11] != -1) ? data[11] : rect[4];
				sheight = (data[12] != -1) ? data[12] : rect[5];
				// The alpha field packs the mode as value/1000 and the alpha as value%1000. For
				// example, 1128 means mode 1 with alpha 128. A value of 255 means no render mode
				// is pushed.
				if (data[14] != 255)
				{
					int mode = data[14] / 1000;
					int alpha = data[14] % 1000;
					if (mode == 0)
					{
						g.PushRenderMode(mode, alpha, 0);
					}
					else if (mode == 1)
					{
						g.PushRenderMode(mode, alpha, 255 - alpha);
					}
					else if (mode == 2)
					{
						g.PushRenderMode(mode, alpha, 255 - alpha);
					}
				}
				if (data[15] != -1)
				{
					g.PushBlendMode(2, data[15]);
				}
				// The plain blit is used when the destination size equals the source size;
				// otherwise the scaled draw is used.
				if (width == swidth && height == sheight)
				{
					g.DrawImage(image, data[5] + rect[6], data[6] + rect[7], sx, sy, swidth, sheight);
				}
				else
				{
					g.DrawScaledImage(image, data[5] + rect[6], data[6] + rect[7], width, height, sx, sy, swidth, sheight);
				}
				if (data[15] != -1)
				{
					g.PopBlendMode();
				}
				if (data[14] != 255)
				{
					g.PopRenderMode();
				}
				if (rect[8] == 1)
				{
					g.SetFlipMode(0);
				}
			}
		}

		/// <summary>
		/// Writes each queued record's depth number at its sprite centre. Records with res 4 or 5
		/// are skipped and other unlisted codes fall through to default, so only res 7 entries are
		/// labelled, in red. The font size is restored after each label.
		/// </summary>
		public void DrawZSortObjectDepths(Graphics g)
		{
			int id;
			int res;
			ResourceManager manager;
			int[] rect;
			int[] data;
			for (int no = 0; no < zsortObjectSize_; no++)
			{
				data = zsortObjects_[no];
				id = data[0];
				res = data[1];
				if (res == 5)
				{
					continue;
				}
				if (res == 4)
				{
					continue;
				}
				switch (res)
				{
					case 4:
						manager = resChip_;
						break;
					case 5:
						manager = resBody_;
						break;
					case 7:
						manager = resTrain_;
						break;
					default:
						continue;
				}
				rect = manager.seb[data[3]].GetSprite(data[4], data[13]);
				
				Font font = g.GetFont(null);
				int size = font.GetSize();
				Lib.SetFontSize(g, font, 8);
				g.SetColor(0, 0, 0);
				if(res == 7)
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString("" + data[2], (data[5] + (rect[4] / 2)), (data[6] + (rect[5] / 2)), 34);
				Lib.SetFontSize(g, font, size);
			}
		}

		/// <summary>
		/// Shifts the frame's bounding box origin by x,y and keeps its width and height. The result
		/// is returned in a shared array.
		/// </summary>
		public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
			short[] brect = seb.GetBoundingRect(frame);
			getBRectSeb_tmp[0] = x + brect[0];
			getBRectSeb_tmp[1] = y + brect[1];
			getBRectSeb_tmp[2] = brect[2];
			getBRectSeb_tmp[3] = brect[3];
			return getBRectSeb_tmp;
		}

		/// <summary>
		/// 座標系の変換用のメソッドです。
		/// </summary>
		/// <remarks>
		/// ３方向ビュー座標から上から見た座標へ変換を行います。
		/// </remarks>
		/// <param name='isoX'>
		/// Iso x.
		/// </param>
		/// <param name='isoY'>
		/// Iso y.
		/// </param>
		public int TransormTopViewX(int isoX, int isoY)
		{
			// Iso (10,4) gives top (18,-1) through this method and TransormTopViewY.
			// TransormIsometricViewX and TransormIsometricViewY turn (18,-1) back into (10,4).
			return isoX + isoY * 2;
		}

		/// <summary>
		/// 座標系の変換用のメソッドです。
		/// </summary>
		/// <remarks>
		/// ３方向ビュー座標から上から見た座標へ変換を行います。
		/// </remarks>
		/// <param name='isoX'>
		/// Iso x.
		/// </param>
		/// <param name='isoY'>
		/// Iso y.
		/// </param>
		public int TransormTopViewY(int isoX, int isoY)
		{
			// isoX/2 truncates, so for odd isoX the round trip can be off by one.
			return isoY - isoX / 2;
		}

		/// <summary>
		/// 座標系の変換用のメソッドです。
		/// </summary>
		/// <remarks>
		/// 上から見た座標から３方向ビュー座標へ変換を行います。
		/// </remarks>
		/// <param name='topX'>
		/// Top x.
		/// </param>
		/// <param name='topY'>
		/// Top y.
		/// </param>
		public int TransormIsometricViewX(int topX, int topY)
		{
			return topX / 2 - topY;
		}

		/// <summary>
		/// 座標系の変換用のメソッドです。
		/// </summary>
		/// <remarks>
		/// 上から見た座標から３方向ビュー座標へ変換を行います。
		/// </remarks>
		/// <param name='topX'>
		/// Top x.
		/// </param>
		/// <param name='topY'>
		/// Top y.
		/// </param>
		public int TransormIsometricViewY(int topX, int topY)
		{
			// Both halvings truncate toward zero, so negative or odd inputs can lose a unit.
			return (topY + topX / 2) / 2;
		}
	}
}
