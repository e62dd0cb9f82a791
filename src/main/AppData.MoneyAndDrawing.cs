using java.lang;

using UnityEngine;


using Random=UnityEngine.Random;


using System;
using form;


using Graphics=kairo.unity.ui.Graphics;
using Font=kairo.unity.ui.Font;
using Image=kairo.unity.ui.Image;
using Seb=kairo.unity.ui.Seb;
using ResourceManager=kairo.unity.ui.ResourceManager;

namespace main {
public partial class AppData:kairo.unity.ui.SaveRecorder{

	//pulicメソッド定義
	///<summary>4頂点で囲まれた線分形状の交点を求める返します。</summary>
	public int[] GetCrossPoint(int x1, int y1, int x2, int y2, bool side)
	{
		int _x = TransormTopViewX(x1, y1);
		int _y = TransormTopViewY(x1, y1);
		int _x2 = TransormTopViewX(x2, y2);
		int _y2 = TransormTopViewY(x2, y2);
		if(side)
		{
			crossPointTmp_[0] = TransormIsometricViewX(_x2, _y);
			crossPointTmp_[1] = TransormIsometricViewY(_x2, _y);
		}
		else
		{
			crossPointTmp_[0] = TransormIsometricViewX(_x, _y2);
			crossPointTmp_[1] = TransormIsometricViewY(_x, _y2);
		}
		return crossPointTmp_ ;
	}

	public int DrawNumImage(Graphics g,long value,int seb,int dx,int dy,int anchor = 1, bool sign = false, int scale = 100) {
		return DrawNumImage(g, resCom_, string.Empty + value, seb, dx, dy, 0, anchor, 0, 0, sign ? (byte)0 : (byte)1, scale);
	}
	
	public int DrawNumImage(Graphics g,string value,int seb,int dx,int dy,int anchor = 1, bool sign = false, int scale = 100) {
		return DrawNumImage(g, resCom_, value, seb, dx, dy, 0, anchor, 0, 0, sign ? (byte)0 : (byte)1, scale);
	}

	public int DrawNumImage(Graphics g, ResourceManager res, long value, int seb, int dx, int dy, int padding = 0, int anchor = 17, int lineNo = 0, int addWidth = 0, byte sign = 1, int scale = 100) {
		return DrawNumImage(g, res, string.Empty + value, seb, dx, dy, padding, anchor, lineNo, addWidth, sign, scale);
	}
	
	public int DrawNumImage(Graphics g,ResourceManager res,string value,int seb,int dx,int dy,int padding = 0,int anchor = 17,int lineNo = 0, int addWidth = 0, byte sign = 1, int scale = 100) {
		int[] sp = res.seb[seb].GetSprite(0,0);
		int charWidth = sp[4] + addWidth;
		int charHeight = sp[5];
		charWidth = charWidth * scale / 100;
		charHeight = charHeight * scale / 100;
		byte thousand = (byte)(value.IndexOf(',') != -1 ? 0 : 1);
		// 万円表示の時の「,」の重複防止
		int cntFixLeft = thousand == 0 ? 2 : 0;
		// マイナス記号除去
		if(sign == 1 && value.CharAt(0) == '-') value=value.Substring(1);
		bool isMan = value.IndexOf("万") != -1 || value.IndexOf("K") != -1;
		int screenLength = value.Length;
		if (thousand == 0) {
		  	int extOver = value.Length;
		 	if (value.CharAt(0) == '-') extOver -= kairo.unity.util.Language.Japanese() ? 1 : 2;
		  	else {
		      	if (value.IndexOf("億") != -1) --extOver;
		      	if (isMan) extOver -= kairo.unity.util.Language.Japanese() ? 1 : 2;
		      	if (value.IndexOf("人") != -1) --extOver;
		    }
		  	screenLength -= extOver / 4;
		  	if (value.IndexOf("人") != -1 && value.Length == 10) ++screenLength;
		}
		int width = screenLength * (charWidth + padding) - padding;
		if (isMan) { // 1pixel調整
		  width += 1;
		}
		if(seb == 26 && value.IndexOf('.') != -1) width -= 6;
		
		int x = dx;
		if((anchor & 2) != 0) x -= width / 2;
		else if((anchor & 4) != 0) x -= width;
		
		if((anchor & 32) != 0) dy -= charHeight / 2;
		else if((anchor & 64) != 0) dy -= charHeight;
		
		for(int i = 0;i < value.Length;++i) {
			char chr = value.CharAt(i);
			if (chr == '\\' || chr == ',') continue;
			int w = charWidth;
			// chrが':'
			if(chr == ':') {
				x += 1;
				w = 6;
				if (seb == 26) {
					x += 1;
					w = 6;
				}
				else if (seb == 77) {
				  x -= 1;
				  w -= 3;
				}
				DrawSebScaleLine(g, x - 1, dy, res.seb[seb], 10, lineNo, scale);
			}
			// chrが'/'
			else if(chr == '/') res.DrawSeb(g, x,dy,seb,16,lineNo);
			// chrが'＋'
			else if(chr == '+') res.DrawSeb(g, x - 1, dy, seb, 14, lineNo);
			// chrが'－'
			else if(chr == '-' && sign == 0) DrawSebScaleLine(g, x - 1, dy, res.seb[seb], 15, lineNo, scale);
			// chrが'位'
			else if(chr == 0x4F4D) {
				w += 2;
				res.DrawSeb(g, x,dy,seb,22,lineNo);
			}
			// chrが'億'
			else if(chr == 0x5104) {
				w += 1;
				int dxx = 0;
				int dyy = dy;
				res.DrawSeb(g, x + dxx, dyy, seb, 25, lineNo);
			}
			// chrが'k'
			else if (chr == 'K') {
				int dxx = -1;
				int dyy = dy;
				DrawSebScaleLine(g, x + dxx , dyy, res.seb[seb], 12, lineNo, scale);

			}
			// chrが'万'
			else if (chr == 0x4E07 || chr == 'G') {
				int dxx = kairo.unity.util.Language.Japanese() ? -1 : 0;
				int dyy = dy;
				DrawSebScaleLine(g, x + dxx , dyy, res.seb[seb], kairo.unity.util.Language.Japanese() ? 12 : 17, lineNo, scale);

			}
			// chrが'人'
			else if(chr == 0x4EBA) {
				w += 1;
				int dxx = 0;
				int dyy = dy;
				DrawSebScaleLine(g, x + dxx, dyy, res.seb[seb], 20, lineNo, scale);
			}
			// chrが'%'
			else if(chr == '%') {
				w += 2;
				res.DrawSeb(g, x-1, dy, seb, 23, lineNo);
			}
			// chrが'×'
			else if(chr == 0xD7 || chr == 'x') {
				w += 1;
				int xx = 10;
				res.DrawSeb(g, x+1, dy,seb,xx,lineNo);
			}
			else if(chr == '.') {
				int xx = 5;
				int yy = 5;
				int spriteNum = 11;
				res.DrawSeb(g, x + xx,dy + yy,seb,spriteNum,lineNo);
			}
			// chrが'点'
			else if(chr == 0x70B9) {
				res.DrawSeb(g, x - 1, dy,seb,24,lineNo);
			}
			// chrが'倍'
			else if(chr == 0x500D) {
				res.DrawSeb(g, x - 1, dy,seb, 26, lineNo);
			}
			// chrが'～'
			else if(chr == 0xFF5E) {
				if(kairo.unity.util.Language.Japanese()) {
					res.DrawSeb(g, x + 1, dy,seb,27,lineNo);
				}
			}
			// 数値
			else if(chr != ' ') DrawSebScaleLine(g, x - 1, dy, res.seb[seb], chr - 0x30, lineNo, scale);
			x += w + padding;
		}

		//'単位'の時に使われる表示
		if (thousand == 0) {
		 	x = dx - cntFixLeft;
		  	width = screenLength * (charWidth + padding) - padding;
		  	if (isMan) width += 1;
		  	if ((anchor & 2) != 0) x -= width / 2;
		  	else if ((anchor & 4) != 0) x -= width;
		  	int cnt = 0;
		  	for (int i = 0; i < value.Length; ++i) {
		    	char chr = value.CharAt(i);
		    	if (chr == '\\') continue;
		    	if (chr == ',') {
		    		int emp = 0;
		    		if (isMan && cnt == 0 && i < 2) emp = -1;
		      		DrawSebScaleLine(g, x - 1 + emp, dy, res.seb[seb], 11, lineNo, scale);
		      		++cnt;
		    	}
		    	// 残金表示で数字とユニットの間のスペースのおかげで再度幅計算
		    	else x += charWidth + padding;
		  	}
		}

		return width;
	}

	public int GetNumImageWidth(long value, int seb, int scale = 100) {
		return GetNumImageWidth(string.Empty + value, seb, scale);
	}

	public int GetNumImageWidth(string value, int seb, int scale = 100) {
		int len = value.Length;
		foreach (char c in value) { if (c == ',') {len--;} }
		int[] sp = resCom_.seb[seb].GetSprite(0,0);
		int charWidth = sp[4];
		charWidth = charWidth * scale / 100;
		return charWidth * len;
	}
	
	public data.BaseData[] AdjustDataList(data.BaseData[] list, int id)
	{
		//list info
		int listsize = 0;
		for (int i = 0; i < list.Length; i++)
		{
			if (listsize < list[i].id_)
			{
				listsize = list[i].id_;
			}
		}
		listsize += 1;
		
		data.BaseData[] tmp_ = null;
		if (id == 0) tmp_ = new data.ChipModel[listsize];
		else if (id == 1) tmp_ = new data.EventData[listsize];
		for (int i = 0; i < list.Length; i++)
		{
			tmp_[list[i].id_] = list[i];
		}
		return tmp_;
	}

	/// <summary>
	/// Gets the money.
	/// </summary>
	/// <returns>The money.</returns>
	public long GetMoney() {
		return sysSave_.lngs[9];
	}
	/// <summary>
	/// 加算したあとのお金を返す
	/// お金の加算処理 マイナスなら減らす
	/// </summary>
	/// <param name="add">Add.</param>
	public long AddMoney(int add, bool records = true) {
		sysSave_.lngs[9] = Clamp(sysSave_.lngs[9] + add, long.MinValue, long.MaxValue);

		if(save_.ints[5] == 0 &&
			sysSave_.lngs[9] > GetMoneyHighScore())
		{
			sysSave_.strs[1] = save_.strs[SAVES_NAME];
			SetMoneyHighScore(sysSave_.lngs[9]);
		}
		if (records) {
			game.BalanceRecordManager records_ = game.BalanceRecordManager.GetInstance();
			records_.AddIncome(game.BalanceRecordPeriod.Daily, game.BalanceRecordType.Construction, add);
			records_.AddIncome(game.BalanceRecordPeriod.Monthly, game.BalanceRecordType.Construction, add);
			records_.AddIncome(game.BalanceRecordPeriod.Yearly, game.BalanceRecordType.Construction, add);

			game.MissionManager manager_ = game.MissionManager.GetInstance();
			if (manager_.IsChallenging())
			{
				game.Mission mission_ = manager_.GetTodayMission();
				if (mission_.type_ == 2 /*TYPE_RAISE_MONEY*/)
				{
					manager_.AddValue(add);
				}
			}
		}
		return sysSave_.lngs[9];
	}
	/// <summary>
	/// お金を減らす
	/// </summary>
	/// <returns>The money.</returns>
	/// <param name="sub">Sub.</param>
	public long SubMoney(long sub, bool records = true) {
		sysSave_.lngs[9] = Clamp(sysSave_.lngs[9] - sub, long.MinValue, long.MaxValue);
		if (records) {
			game.BalanceRecordManager records_ = game.BalanceRecordManager.GetInstance();
			records_.AddExpense(game.BalanceRecordPeriod.Daily, game.BalanceRecordType.Construction, sub);
			records_.AddExpense(game.BalanceRecordPeriod.Monthly, game.BalanceRecordType.Construction, sub);
			records_.AddExpense(game.BalanceRecordPeriod.Yearly, game.BalanceRecordType.Construction, sub);
		}
		return sysSave_.lngs[9];
	}
	/// <summary>
	/// 払えるかチェック
	/// </summary>
	/// <returns>The money.</returns>
	/// <param name="price">remittance</param>
	public bool CheckMoney(long price) {
		if(price <= 0 || price <= GetMoney()) return true;
		return false;
	}
	/// <summary>
	/// ポイントを取得
	/// </summary>
	/// <returns>The point.</returns>
	public int GetPoint() {
		return sysSave_.ints[22];
	}
	/// <summary>
	/// ポイント加算
	/// </summary>
	/// <returns>The point.</returns>
	public int AddPoint(int add, bool record = true) {
		sysSave_.ints[22] = Clamp(sysSave_.ints[22] + add, 0, 9999);
		var fm = FormManager.GetInstance();
		if (fm.GetTopForm() != frmGame_) {
			frmGame_.ResetOffscreen();
			fm.DrawAllForms();
		}
		if (record) {
			game.MissionManager manager_ = game.MissionManager.GetInstance();
			if (manager_.IsChallenging())
			{
				game.Mission mission_ = manager_.GetTodayMission();
				if (mission_.type_ == 3 /*TYPE_GET_POINTS*/)
				{
					manager_.AddValue(add);
				}
			}
		}
		return sysSave_.ints[22];
	}
	/// <summary>
	/// ポイントを減らす
	/// </summary>
	/// <returns>The point.</returns>
	/// <param name="sub">Sub.</param>
	public int SubPoint(int sub) {
		sysSave_.ints[22] = Clamp(sysSave_.ints[22] - sub, 0, 9999);
		var fm = FormManager.GetInstance();
		if (fm.GetTopForm() != frmGame_) {
			frmGame_.ResetOffscreen();
			fm.DrawAllForms();
		}
		return sysSave_.ints[22];
	}
	/// <summary>
	/// ポイントが払えるかチェック
	/// </summary>
	/// <returns><c>true</c>, if point was checked, <c>false</c> otherwise.</returns>
	/// <param name="point">Point.</param>
	public bool CheckPoint(long point) {
		if(point <= 0 || point <= GetPoint()) return true;	
		return false;
	}
	
	/// <summary>
	/// コインを増やす
	/// </summary>
	/// <param name="add">Add.</param>
	public int AddCoin(int add) {
    	sysSave_.ints[16] = Clamp(sysSave_.ints[16] + add, 0, 9999);
		var fm = FormManager.GetInstance();
		if (fm.GetTopForm() != frmGame_) {
			frmGame_.ResetOffscreen();
			fm.DrawAllForms();
		}
		return sysSave_.ints[16];
	}

	/// <summary>
	/// コインを減らす
	/// </summary>
	/// <returns>The coin.</returns>
	public int SubCoin(int sub) {
		sysSave_.ints[16] = Clamp(sysSave_.ints[16] - sub, 0, 9999);
		var fm = FormManager.GetInstance();
		if (fm.GetTopForm() != frmGame_) {
			frmGame_.ResetOffscreen();
			fm.DrawAllForms();
		}
		return sysSave_.ints[16];
	}
	/// <summary>
	/// 払えるかチェック
	/// </summary>
	/// <returns><c>true</c>, if coin was checked, <c>false</c> otherwise.</returns>
	public bool CheckCoin(int coin) {
		if(coin <= 0 || coin <= sysSave_.ints[16]) return true;
		return false;
	}
	/// <summary>
	/// 払えるかチェック
	/// </summary>
	/// <returns><c>true</c>, if cost was checked, <c>false</c> otherwise.</returns>
	/// <param name="cost">Cost.</param>
	/// <param name="currency">Currency.</param>
	public bool CheckCost(int cost, int currency) {
		if (currency == 0) return CheckPoint(cost); 
		if (currency == 1) return CheckMoney(cost); 
		if (currency == 2) return CheckCoin(cost); 
		return false;
	}
	/// <summary>
	/// ポイント　コイン　お金　の支払い機能
	/// </summary>
	/// <returns><c>true</c>, if cost was paid, <c>false</c> otherwise.</returns>
	/// <param name="cost">Cost.</param>
	/// <param name="currency">Currency.</param>
	public void PayCost(int cost, int currency, form.SubForm.PaidCostMethod paidCostMethod) {
		Push(SubForm.CreatePayCost(cost, currency, paidCostMethod));
	}
	public bool PayCost(int cost, int currency) {
		if(!CheckCost(cost, currency)) {
			apdat_.ExecNotEnoughEvent(currency);
			return false;
		}
		if (currency == 0) {SubPoint(cost); return true;}
		if (currency == 1) {SubMoney(cost, false); return true;}
		if (currency == 2) {SubCoin(cost); return true;}
		return false;
	}
	
	/// <summary>
	/// 最後尾キューのindexを返す
	/// 最後尾キューがない場合は-1を返す
	/// </summary>
	/// <returns>The last queue index.</returns>
	/// <param name="map">Map.</param>
	/// <param name="deck">Deck.</param>
	/// <param name="xi">The index.</param>
	/// <param name="yi">Yi.</param>
	public int GetLastQueueIndex(game.Map map, int deck, int xi, int yi, int type) {
		return GetLastQueueIndex(map, deck, xi, yi, type, null);
	}
	/// <summary>
	/// 最後尾キューのindexを返す
	/// 最後尾キューがない場合は-1を返す
	/// </summary>
	/// <returns>The last queue index.</returns>
	/// <param name="map">Map.</param>
	/// <param name="floor">Floor.</param>
	/// <param name="xi">The index.</param>
	/// <param name="yi">Yi.</param>
	public int GetLastQueueIndex(game.Map map, int floor, int xi, int yi, int type, game.Human exclude) {
		game.MapChip[][] mapChips = map.GetMapChips(floor);
		game.Building building = mapChips[yi][xi].building_;
		java.util.Vector<game.Human> list = map.allHumans_;
		int lastQueueIndex = -1;
		foreach (game.Human h in list) {
			if (h.queueXi_ == -1 || h.floor_ != floor || (object)h == (object)exclude) continue;
			if (lastQueueIndex >= h.queueIndex_) continue;
			game.Building c = mapChips[h.queueYi_][h.queueXi_].building_;
			if (building != null && (object)building == (object)c) lastQueueIndex = h.queueIndex_;
			else if (xi == h.queueXi_ && yi == h.queueYi_) lastQueueIndex = h.queueIndex_;
		}
		return lastQueueIndex;
	}
	
	/// <summary>
	/// 指定位置から次のポジションを取得
	/// </summary>
	/// <returns>The order position.</returns>
	/// <param name="map">Map.</param>
	/// <param name="floor">Floor.</param>
	/// <param name="xi">The index.</param>
	/// <param name="yi">Yi.</param>
	/// <param name="dir">Dir.</param>
	/// <param name="index">Index.</param>
	public int[] GetOrderPosition(game.Map map, int floor, int xi, int yi, int dir, int index, game.Human human) {
		game.MapChip[][] mapChips = map.GetMapChips(floor);
		game.MapChip mapChip = mapChips[yi][xi];
		if(mapChip == null) return getOrderPosition_tmp;
		if(human.queueType_ == 1 || human.queueType_ == 3) {
			index = ClampMax(index, 2);
			if(human.queueType_ == 3) index = 0;
		
			int dx = 0;
			int dy = 0;
			if(dir == 2) {
				dx = 1 * index;
				dy = -1 * index;
			}
			else if(dir == 0) {
				dx = -1 * index;
				dy = 1 * index;
			}
			else if(dir == 3) {
				dx = 1 * index;
				dy = 1 * index;
			}
			else if(dir == 1) {
				dx = -1 * index;
				dy = -1 * index;
			}
			int[] center = mapChip.GetCenter();
			// バスの場合、判定位置に一律数値を補正します
			if(human.queueType_ == 3) {
				if(dir == 3) {
					center[0] += 22;
					center[1] -= 12;
				} else if(dir == 0) {
					center[0] -= 22;
					center[1] -= 12;
				}
			}
			getOrderPosition_tmp[0] = center[0] + dx * 5 * 2;
			getOrderPosition_tmp[1] = center[1] + dy * 5   ;
			getOrderPosition_tmp[2] = dir;
			return getOrderPosition_tmp;
		}
		else if(human.queueType_ == 2) {
			int[] center = mapChip.GetCenter();
			data.ChipModel model = mapChip.GetModel();
			int frame = mapChip.GetFrame();
			int[][][] nodePoint = model.nodePoint_;
			if(ext.util.Lib.CheckLength(nodePoint, frame) && nodePoint[frame].Length > 0) {
				int[] nodePos = nodePoint[frame][0];
				if(model.id_ == 114)	//温泉宿
					nodePos = nodePoint[frame][human.GetCharacter().gender_];
					
				if(model.type_ == 10) {	//通路
					int adjacent;
					game.MapChip chip = map_.GetNeighborChip(mapChip, 2);
					if(chip.GetModelId() == 63) adjacent = 0;	//ずんだ店
					else adjacent = 2;
					if(adjacent == 0)
						nodePos = nodePoint[frame][0];
					else if(adjacent == 2)
						nodePos = nodePoint[frame][1];
				} 
				
				center[0] += nodePos[0] - 30;
				center[1] += nodePos[1] - 15;
			}
			index = Clamp(index, 0, 2);
			if(model.type_ != 10 && model.type_ != 13) index = 0;
			int dx = 0;
			int dy = 0;
			if(dir == 2) {
				dx = 1 * index;
				dy = -1 * index;
			}
			else if(dir == 0) {
				dx = -1 * index;
				dy = 1 * index;
			}
			else if(dir == 1) {
				dx = -1 * index;
				dy = -1 * index;
			}
			else if(dir == 3) {
				dx = 1 * index;
				dy = 1 * index;
			}
			center[0] += dx * 7 * 2;
			center[1] += dy * 7;
			
			getOrderPosition_tmp[0] = center[0];
			getOrderPosition_tmp[1] = center[1];
			getOrderPosition_tmp[2] = dir;
			return getOrderPosition_tmp;
		}
		
		return getOrderPosition_tmp;
	}
	/// <summary>
	/// チケットを増やす
	/// </summary>
	/// <returns>The ticket.</returns>
	/// <param name="add">Add.</param>
	public int AddTicket(int add) {
		apdat_.AddCoin(add);
		var fm = FormManager.GetInstance();
		if (fm.GetTopForm() != frmGame_) {
			frmGame_.ResetOffscreen();
			fm.DrawAllForms();
		}
		return sysSave_.ints[16];
	}

	/// <summary>
	/// チケットを減らす
	/// </summary>
	/// <returns>The ticket.</returns>
	/// <param name="sub">Sub.</param>
	public long SubTicket(int sub) {
		sysSave_.ints[16] = Clamp(sysSave_.ints[16] - sub, 0, RESCOM_SEB_NUM18);
		var fm = FormManager.GetInstance();
		if (fm.GetTopForm() != frmGame_) {
			frmGame_.ResetOffscreen();
			fm.DrawAllForms();
		}
		return sysSave_.ints[16];
	}
	/// <summary>
	/// Draws the command.
	/// </summary>
	/// <returns>The command.</returns>
	/// <param name="g">Graphics.</param>
	/// <param name="str">String.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="anchor">Anchor.</param>
	/// <param name="active">If set to <c>true</c> active.</param>
	/// <param name="margin">Margin.</param>
	/// <param name="cursor">If set to <c>true</c> cursor.</param>
	/// <param name="form">Form.</param>
	/// <param name="frame">Frame.</param>
	public int[] DrawCommand(Graphics g,string str,int x,int y,int anchor,bool active,int margin,bool cursor,kairo.unity.form.FormBase form,int frame) {
		return DrawCommand(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_COMMAND_TEXT);
	}

	/// <summary>
	/// Draws the command.
	/// </summary>
	/// <returns>The command.</returns>
	/// <param name="g">Graphics.</param>
	/// <param name="str">String.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="anchor">Anchor.</param>
	/// <param name="active">If set to <c>true</c> active.</param>
	/// <param name="margin">Margin.</param>
	/// <param name="cursor">If set to <c>true</c> cursor.</param>
	/// <param name="form">Form.</param>
	/// <param name="frame">Frame.</param>
	public int[] DrawCommand(Graphics g,string str,int x,int y,int anchor,bool active,int margin,bool cursor,kairo.unity.form.FormBase form,int frame, int selectTextColor) {
	
		Font font = g.GetFont(null);
		int width = font.StringWidth(str);
		int height = font.GetHeight();
		int[] p = Graphics.GetAnchorPosition(x, y, width, height, anchor);
		int _oldColor = g.GetColor();
		if(active && IsTopForm(form)) {
			g.SetColor(COLOR_COMMAND_BG);
			g.FillRect(p[0] - margin, p[1] - 1, width + margin * 2, height + 2);
			if(_oldColor != Graphics.GetColorOfRGB(128, 128, 128)) _oldColor = selectTextColor;
		}
		g.SetColor(_oldColor);
		g.DrawString(str,p[0],p[1]);
		drawCommand_tmp[0] = p[0] - margin;
		drawCommand_tmp[1] = p[1] - 1;
		drawCommand_tmp[2] = width + margin * 2;
		drawCommand_tmp[3] = height + 2;

		return drawCommand_tmp;
	}

	/// <summary>
	/// Draws the command.
	/// </summary>
	/// <returns>The command.</returns>
	/// <param name="g">Graphics.</param>
	/// <param name="str">String.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="anchor">Anchor.</param>
	/// <param name="active">If set to <c>true</c> active.</param>
	/// <param name="margin">Margin.</param>
	/// <param name="cursor">If set to <c>true</c> cursor.</param>
	/// <param name="form">Form.</param>
	/// <param name="frame">Frame.</param>
	public int[] DrawCommand(Graphics g,string str,int x,int y,int w,int anchor,bool active,bool cursor,kairo.unity.form.FormBase form,int frame) {
		
		Font font = g.GetFont(null);
		int height = font.GetHeight();
		int x1 = x;
		int y1 = y;
		if((anchor & 2) != 0) x1 += w / 2;
		else if((anchor & 4) != 0) x1 += w;
		if((anchor & 32) != 0) y1 += height / 2;
		else if((anchor & 64) != 0) y1 += height;
		int _oldColor = g.GetColor();
		if(active) {
			g.SetColor(COLOR_COMMAND_BG);
			g.FillRect(x, y - 1, w, height + 2);
			if(_oldColor != Graphics.GetColorOfRGB(128, 128, 128)) _oldColor = COLOR_COMMAND_TEXT;
		}
		g.SetColor(_oldColor);
		g.DrawString(str,x1,y1,anchor);
		drawCommand_tmp[0] = x;
		drawCommand_tmp[1] = y1 - 1;
		drawCommand_tmp[2] = w;
		drawCommand_tmp[3] = height + 2;

		return drawCommand_tmp;
	}
	/// <summary>
	/// Draws the cursor rect.
	/// </summary>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="frame">Frame.</param>
	public void DrawCursorRect(Graphics g,int x,int y,int width,int height,int frame) {
		int x1 = x - 3 - frame / 10 % 2 * 1;
		int y1 = y - 3 - frame / 10 % 2 * 1;
		int w = width + 6 + frame / 10 % 2 * 2;
		int h = height + 6 + frame / 10 % 2 * 2;
		g.SetColor(200, 255, 195);
		g.DrawRect2(x1, y1, w, h);
		g.SetColor(93, 255, 255);
		g.DrawRect2(x1 + 1, y1 + 1, w - 2, h - 2);
		g.SetColor(93, 255, 255);
		g.DrawRect2(x1 + 2, y1 + 2, w - 4, h - 4);
		g.SetColor(200, 255, 195);
		g.DrawRect2(x1 + 3, y1 + 3, w - 6, h - 6);
	}
	/// <summary>
	/// 吹き出しの外枠を描画
	/// </summary>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="edge">Edge.</param>
	/// <param name="textAnchor">Text anchor.</param>
	/// <param name="flipEdge">If set to <c>true</c> flip edge.</param>
	/// <param name="textLeftMargin">Text left margin.</param>
	public void DrawFukidashi(Graphics g,int x,int y,int width,int height,int edge,int textAnchor, bool flipEdge = false, int textLeftMargin = 0) {
		int drawSprite = 28;

		Seb seb = resCom_.seb[drawSprite];
		int[][] fukidashiSprites = GetFukidashiSprites();
		int upLeftWidth = fukidashiSprites[0][4];
		int upRightWidth = fukidashiSprites[2][4];
		int centerWidth = width - upLeftWidth - upRightWidth;
		int upLeftHeight = fukidashiSprites[0][5];
		int downLeftHeigth = fukidashiSprites[6][5];
		int centerHeight = height - upLeftHeight - downLeftHeigth;

		resCom_.DrawSeb(g, x, y, drawSprite, 0);
		DrawSebScale(g, x + upLeftWidth, y, seb, 1, centerWidth + 1, upLeftHeight);
		resCom_.DrawSeb(g, x + upLeftWidth + centerWidth, y, drawSprite, 2);

		DrawSebScale(g, x , y+upLeftHeight, seb, 3, upLeftWidth, centerHeight);
		DrawSebScale(g, x + upLeftWidth, y + upLeftHeight, seb, 4, centerWidth + 1, centerHeight);
		DrawSebScale(g, x + upLeftWidth + centerWidth, y + upLeftHeight, seb, 5, upRightWidth, centerHeight);

		resCom_.DrawSeb(g, x, y + upLeftHeight + centerHeight, drawSprite,  6);
		DrawSebScale(g, x + upLeftWidth, y + upLeftHeight + centerHeight, seb, 7, centerWidth + 1, downLeftHeigth);
		resCom_.DrawSeb(g, x + upLeftWidth + centerWidth, y + upLeftHeight + centerHeight, drawSprite, 8);

		resCom_.DrawSeb(g, x + edge - 9, y + height - 3, drawSprite, flipEdge ? 10 : 9);
	}
	/// <summary>
	/// 吹き出し上に文字列描画
	/// </summary>
	/// <param name="g">Graphics.</param>
	/// <param name="str">String.</param>
	/// <param name="color">Color.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="edge">Edge.</param>
	/// <param name="textAnchor">Text anchor.</param>
	/// <param name="flipEdge">If set to <c>true</c> flip edge.</param>
	/// <param name="textLeftMargin">Text left margin.</param>
	public void DrawFukidashi(Graphics g, string str, int color, int x,int y,int width,int height,int edge,int textAnchor, bool flipEdge = false, int textLeftMargin = 0) {
		DrawFukidashi(g, x, y, width, height, edge, textAnchor, flipEdge, textLeftMargin);
		g.SetColor(color);
		ext.util.Lib.DrawString2(g, str, x + 6 + textLeftMargin, y - 1, width - 12, height, textAnchor, 4);
	}

	private int[][] GetFukidashiSprites() {
		if(fukidashiSprites_ != null) return fukidashiSprites_;
		int drawSprite = 28;
		Seb seb = resCom_.seb[drawSprite];
		fukidashiSprites_ = new int[seb.GetMaxFrame()][];

		for (int i = 0; i < fukidashiSprites_.Length; i++) {
			int[] sp = seb.GetSprite(i, 0);
			fukidashiSprites_[i] = new int[12];
			Array.Copy(sp, fukidashiSprites_[i], sp.Length);
		}
		return fukidashiSprites_;
	}
	/// <summary>
	/// Draws the chara.
	/// </summary>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="sebId">Seb identifier.</param>
	/// <param name="frame">Frame.</param>
	/// <param name="chara">Chara.</param>
	/// <param name="scale">Scale.</param>
	public void DrawChara(Graphics g,int x,int y,int sebId,int frame,data.Character chara, int scale = 100) {
		DrawChara(g, x, y, sebId, frame, chara.img_, scale);
	}
	
	/// <summary>
	/// Draws the chara.
	/// </summary>
	/// <returns>The chara.</returns>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="sebId">Seb identifier.</param>
	/// <param name="frame">Frame.</param>
	/// <param name="imgId">Image identifier.</param>
	/// <param name="scale">Scale.</param>
	public void DrawChara(Graphics g,int x,int y,int sebId,int frame,int imgId, int scale = 100) {
		Seb seb = apdat_.resCom2_.seb[sebId];
		int[] sp = seb.GetSprite(frame % seb.GetMaxFrame(),0);
		
		Image img = apdat_.resCom2_.img[imgId];
		if(sp[8] != 0) g.SetFlipMode(1);
		if(scale == 100)
			g.DrawImage(img,x + sp[6],y + sp[7],sp[2],sp[3],sp[4],sp[5]);
		else {
			int xi = sp[4] * scale / 100;
			int yi = sp[5] * scale / 100;
			int _xi = xi;
			int _yi = yi;
			if(_xi == -1) _xi = sp[4];
			if(_yi == -1) _yi = sp[5];
			int wp = xi * 100 / sp[4];
			int hp = yi * 100 / sp[5];
			
			g.DrawScaledImage(img, x + sp[6] * wp / 100, y + sp[7] * hp / 100, _xi, _yi, sp[2], sp[3], sp[4], sp[5]);
		}
		if(sp[8] != 0) g.SetFlipMode(0);
	}

	/// <summary>
	/// Draws the human.
	/// </summary>
	/// <returns>The human.</returns>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="sebId">Seb identifier.</param>
	/// <param name="frame">Frame.</param>
	/// <param name="chara">Chara.</param>
	public void DrawHuman(Graphics g,int x,int y,int sebId,int frame,int chara) {
		DrawHuman(g,x,y,sebId,frame,characters_[chara], 100, -1);
	}

	/// <summary>
	/// Draws the human.
	/// </summary>
	/// <returns>The human.</returns>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="sebId">Seb identifier.</param>
	/// <param name="frame">Frame.</param>
	/// <param name="chara">Chara.</param>
	public void DrawHuman(Graphics g,int x,int y,int sebId,int frame,data.Character chara, int scale = 100, int gadgetId = -1) {
		DrawHumanImg(g,x,y,sebId,frame,chara.img_, scale, gadgetId);
	}
	/// <summary>
	/// Draws the human image.
	/// </summary>
	/// <returns>The human image.</returns>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="sebId">Seb identifier.</param>
	/// <param name="frame">Frame.</param>
	/// <param name="imgId">Image identifier.</param>
	/// <param name="scale">Scale.</param>
	/// <param name="gadgetId">Gadget identifier.</param>
	public void DrawHumanImg(Graphics g,int x,int y,int sebId,int frame,int imgId, int scale = 100, int gadgetId = -1) {
		Seb seb = resBody_.seb[sebId];
		int[][] sps = seb.GetSprites(frame % seb.GetMaxFrame());
		foreach(int[] sp in sps) {
			Image img = resBody_.img[imgId];
			if(sp[1] >= 0 && sp[1] < 1) {
				if(gadgetId == -1)
					img = resGadget_.img[sp[1]];
				else
					img = resGadget_.img[gadgetId];
			}
			if(sp[8] != 0) g.SetFlipMode(1);
			if(scale == 100)
				g.DrawImage(img,x + sp[6],y + sp[7],sp[2],sp[3],sp[4],sp[5]);
			else {
				int xi = sp[4] * scale / 100;
				int yi = sp[5] * scale / 100;
				int _xi = xi;
				int _yi = yi;
				if(_xi == -1) _xi = sp[4];
				if(_yi == -1) _yi = sp[5];
				int wp = xi * 100 / sp[4];
				int hp = yi * 100 / sp[5];
				g.DrawScaledImage(img, x + sp[6] * wp / 100, y + sp[7] * hp / 100, _xi, _yi, sp[2], sp[3], sp[4], sp[5]);
			}
			if(sp[8] != 0) g.SetFlipMode(0);
		}
	}
	
	/// <summary>
	/// Draws the event chara.
	/// </summary>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="chara">Chara.</param>
	/// <param name="flip">If set to <c>true</c> flip.</param>
	public void DrawEventChara(Graphics g,int x,int y,data.Character chara, bool flip = false) {
		Seb seb = resCom2_.seb[RESCOM_SEB_EVENT_CHARAS];
		int[] sp = seb.GetSprite(0,0);
		int xofs = sp[6];
		int yofs = sp[7];
		int w = sp[4];
		int h = sp[5];
		int imgId = sp[1];
		Image img = resCom2_.img[imgId];
		
		int numRow = img.GetWidth() / w;
		int chr = chara.imgId_;
		int imgX = chr % numRow * w;
		int imgY = chr / numRow * h;
		
		if(flip) g.SetFlipMode(1);
		g.DrawImage(img,x + xofs,y + yofs,imgX,imgY,w,h);
		if(flip) g.SetFlipMode(0);
	}
	/// <summary>
	/// Draws the car.
	/// </summary>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="sebId">Seb identifier.</param>
	/// <param name="frame">Frame.</param>
	/// <param name="car">Car.</param>
	/// <param name="scale">Scale.</param>
	public void DrawCar(Graphics g,int x,int y,int sebId,int frame,int car, int scale = 100) {
		DrawCar(g, x, y, sebId, frame, carModels_[car], scale);
	}
	/// <summary>
	/// Draws the car.
	/// </summary>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="sebId">Seb identifier.</param>
	/// <param name="frame">Frame.</param>
	/// <param name="car">Car.</param>
	/// <param name="scale">Scale.</param>
	public void DrawCar(Graphics g,int x,int y,int sebId,int frame,data.CarModel car, int scale = 100) {
		Seb seb = resTrain_.seb[sebId];
		int[] sp = seb.GetSprite(frame % seb.GetMaxFrame(),0);
		
		Image img = resTrain_.img[car.imgBody_];
		if(sp[8] != 0) g.SetFlipMode(1);
		if(scale == 100)
			g.DrawImage(img,x + sp[6],y + sp[7],sp[2],sp[3],sp[4],sp[5]);
		else {
			int xi = sp[4] * scale / 100;
			int yi = sp[5] * scale / 100;
			int _xi = xi;
			int _yi = yi;
			if(_xi == -1) _xi = sp[4];
			if(_yi == -1) _yi = sp[5];
			int wp = xi * 100 / sp[4];
			int hp = yi * 100 / sp[5];
			
			g.DrawScaledImage(img, x + sp[6] * wp / 100, y + sp[7] * hp / 100, _xi, _yi, sp[2], sp[3], sp[4], sp[5]);
		}
		if(sp[8] != 0) g.SetFlipMode(0);
	}

	// 現在文字列、駅名置き換え
	public string Replace(string text, string args) {
		if(args != null) text = kairo.unity.util.StringUtil.Replace(text, args);
		if(sysSave_ != null && map_ != null) text = kairo.unity.util.StringUtil.Replace(text, "<station>", GetCurrentStationName());
		if (map_ != null) text = kairo.unity.util.StringUtil.Replace(text, "<town>", map_.GetMapData().name_);
		text = kairo.unity.util.StringUtil.Replace(text, "<point>", " ");
		return text;
	}

	/// <summary>
	/// 数字の描画
	/// </summary>
	/// <returns>The circle.</returns>
	/// <param name="g">Graphics.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="num">Number.</param>
	public void DrawNumberCircle(Graphics g, int x, int y, int num) {
		resCom_.DrawSeb(g, x, y, 29, 0);
		DrawNumImage(g, num, 26, x + 11 + 2, y + 11 + 1, 34, false, 100);
	}

	/// <summary>
	/// Draws the mail icon.
	/// </summary>
	/// <param name="g">Graphics.</param>
	/// <param name="always">If set to <c>true</c> always.</param>
	public void DrawMailIcon(Graphics g, bool always = false)  {
		int un = game.MailManager.GetUnreadMailsNum();
		if(!always && un <= 0) return;
		
		g.PushOrigin(0, 0, false);
		int mailIconX = 1;
		int mailIconY = 15;
		DrawSebScale(g, mailIconX, mailIconY, apdat_.resGame_.seb[15], 0, 50);
		if(un > 0) DrawNumberCircle(g, mailIconX + 15, mailIconY - 14, un);
		if(!surface.GameView.GetInstance().CheckFirstTouch(19)) {
			surface.GameView.AddTouch(g, 5, mailIconX, mailIconY, 27, 16, 1638404,
				kairo.unity.surface.TouchOption.Create(8).Margin(0, 30, 10, 10));
		}
		g.PopOrigin();
	}
}

}
