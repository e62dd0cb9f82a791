/*
 * Drives the lifecycle of SubForm, a stacked window whose kind is the integer type_. Init, Update
 * and Draw first handle work shared by all kinds: soft labels and window size from
 * configData_[type_], the blur effect, the key buffer, and the screen offset. They then dispatch
 * through long if-chains to the Init, Update and Draw methods of that kind. The static factories
 * build dialog (1), talk (0) and event (3) forms and fill the fields those kinds read. Draw pushes
 * a graphics origin so each kind's drawing works in window-local coordinates.
 */
using UnityEngine;
using System.Collections;
using java.lang;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using game;
using main;
using data;
using surface;
using ext.util;

namespace form{
/**
 * サブフォーム
 */
public partial class SubForm : MyFormBase, JRunnable{
	/// <summary>
	/// Submenu ids are yielded lazily, so Jp() is checked only when the sequence is enumerated; a
	/// mainMenu outside 0 to 3 yields nothing.
	/// </summary>
	private static System.Collections.Generic.IEnumerable<int> MakeSubMenu(int mainMenu){
		if(mainMenu == 0){
			yield return 4;
			yield return 5;
			yield return 6;
		}else if(mainMenu == 1){
			yield return 7;
			yield return 8;
			yield return 9;
			yield return 10;
		}else if(mainMenu == 2){
			yield return 11;
			yield return 12;
			yield return 13;
			if(Jp()){ yield return 14; }
			yield return 21;
		}else if(mainMenu == 3){
			yield return 15;
			yield return 16;
			yield return 25;
			yield return 17;
			yield return 18;
			yield return 19;
			yield return 20;
			yield return 23;
		}
	}

	public override bool Init(){
		base.Init();
		// jingle_ = -1 means no jingle is pending; Update plays any other value once and then
		// resets it.
		jingle_ = -1;
		frame_ = 0;
		// Each configData_ row gives two soft-label ids in slots 0 and 1, a y offset in slot 2
		// that Draw uses, and a window type in slot 3 that indexes WINDOW_SIZES.
		int sfLid = configData_[type_][0];
		int snLid = configData_[type_][1];
		// In trial builds, menu forms replace their first soft label with label 11.
		if(kairo.common.cfg.Config.TRIAL_VERSION && IsMenu())
			sfLid = 11;
		SetSoftLabel(AppData.softLabels_[sfLid], AppData.softLabels_[snLid]);
		winType_ = configData_[type_][3];
		winW_ = AppData.WINDOW_SIZES[winType_][0];
		winH_ = AppData.WINDOW_SIZES[winType_][1];
		// windowFrame_ is reset here and counted up to 20 by Update.
		apdat_.windowFrame_ = 0;
		// -1 means the blur has not been started yet; Update turns it on once and then counts
		// frames in blurFrame_.
		blurFrame_ = -1;
		// A type with no matching branch runs no kind-specific Init, but Init still returns true.
		if(type_ == 0){ InitTalk(); }
		else if(type_ == 1){ InitDialog(); }
		else if(type_ ==  3){ InitEvent(); }
		else if(type_ == 4){ InitConfig(); }
		else if(type_ == 5){ InitManual(); }
		else if(type_ == 6){ InitSave(); }
		else if(type_ == 7){ InitNews(); }
		else if(type_ == 8){ InitWait(); }
		else if(type_ == TYPE_MENU){ InitMainMenu(); }
		else if(type_ == TYPE_BUILD){ InitBuild(); }
		else if(type_ == 14){ InitExpand(); }
		else if(type_ == 15){ InitAddFloor(); }
		else if(type_ == 16){ InitItemShop(); }
		else if(type_ == 17){ InitCoinShop(); }
		else if(type_ == 18){ InitBuildInfo(); }
		else if(type_ == 19){ InitCustomerInfo(); }
		else if(type_ == 20){ InitCustomerList(); }
		else if(type_ == 21){ InitMapSelect(); }
		else if(type_ == 22){ InitMapSelectMenu(); }
		else if(type_ == 23){ InitTrainSetSelect(); }
		else if(type_ == 24){ InitTrainSet(); }
		else if(type_ == 25){ InitTrainSetConfirm(); }
		else if(type_ == 26){ InitTrainPlace(); }
		else if(type_ == TYPE_ROUTE_SELECT){ InitRouteSelect(); }
		else if(type_ == TYPE_RESEARCH){ InitResearch(); }
		else if(type_ == TYPE_RESEARCH_MENU){ InitResearchMenu(); }
		else if(type_ == 30){ InitBuildInvest(); }
		else if(type_ == TYPE_MAIL_BOX){ InitMailBox(); }
		else if(type_ == TYPE_MAIL){ InitMail(); }
		else if(type_ == TYPE_RESEARCHER_LEVEL_UP){ InitResearcherLevelUp(); }
		else if(type_ == 34){ InitTrainDevelop(); }
		else if(type_ == TYPE_TRAIN_DEVELOP_CONFIRM){ InitTrainDevelopConfirm(); }
		else if(type_ == TYPE_TOWN_DEVELOP){ InitTownDevelop(); }
		else if(type_ == TYPE_TOWN_DEVELOP_CONFIRM){ InitTownDevelopConfirm(); }
		else if(type_ == TYPE_TARGET_CUSTOMER_SELECT){ InitTargetCustomerSelect(); }
		else if(type_ == TYPE_CAMERA_MOVE){ InitCameraMove(); }
		else if(type_ == 40){ InitCarPictureBook(); }
		else if(type_ == TYPE_BALANCE_REPORT){ InitBalanceReport(); }
		else if(type_ == TYPE_MAP_LEVEL_UP){ InitMapLevelUp(); }
		else if(type_ == TYPE_YEARLY_REPORT){ InitYearlyReport(); }
		else if(type_ == 44){ InitNationalRanking(); }
		else if(type_ == TYPE_RECRUIT_SELECT){ InitRecruitSelect(); }
		else if(type_ == TYPE_ITEM_BUY){ InitItemBuy(); }
		else if(type_ == TYPE_ITEM_BOX){ InitItemBox(); }
		else if(type_ == TYPE_ITEM_EQUIP){ InitItemEquip(); }
		else if(type_ == TYPE_HIGHSCORE){ InitHighscore(); }
		else if(type_ == TYPE_MAP_LOAD){ InitMapLoad(); }
		else if(type_ == TYPE_TRADER_SELECT){ InitTraderSelect(); }
		else if(type_ == TYPE_TRAIN_SET_APPLY){ InitTrainSetApply(); }
		else if(type_ == TYPE_MESSAGE_BOX){ InitMessageBox(); }
		else if(type_ == TYPE_SHOP_SELECT){ InitShopSelect(); }
		else if(type_ == TYPE_PLATFORM_SELECT){ InitPlatformSelect(); }
		else if(type_ == TYPE_RANKING_BONUS){ InitRankingBonus(); }
		else if(type_ == 57){ InitStationProfits(); }
		else if(type_ == TYPE_SEASON_EVENT_SELECT){ InitSeasonEventSelect(); }
		else if(type_ == TYPE_SEASON_EVENT){ InitSeasonEvent(); }
		else if(type_ == TYPE_LOBI){ InitLobi(); }
		else if(type_ == TYPE_TOWN_DEVELOP_COMPLETE){ InitTownDevelopComplete(); }
		else if(type_ == TYPE_PAY_COST){ InitPayCost(); }
		else if(type_ == TYPE_BACKGROUND_LOAD){ InitBackgroundLoad(); }
		else if(type_ == TYPE_ENTRANCE_LOAD){ InitEntranceLoad(); }
		else if(type_ == 65){ InitAffinityList(); }
		else if(type_ == TYPE_ITEM_BUY_NUM_SELECT){ InitItemBuyNumSelect(); }
		else if(type_ == TYPE_ITEM_USE_NUM_SELECT){ InitItemUseNumSelect(); }
		else if(type_ == TYPE_FACILITY_LIST){ InitFacilityList(); }
		return true;
	}

	public override bool Update(){
		base.Update();
		FormManager formMan = FormManager.GetInstance();
		untilActiveHide_ = false;
		// While wait_ is positive, each call redraws all forms and skips the rest. With wait_ = 3,
		// the next two calls return early and the third runs in full once wait_ reaches 0.
		if(wait_ > 0){
			formMan_.DrawAllForms();
			wait_--;
			if(wait_ > 0){ return true; }
		}
		game.TutorialManager.GetInstance().Update();
		apdat_.windowFrame_++;
		// windowFrame_ stops at 20 rather than growing without limit.
		if(apdat_.windowFrame_ > 20){ apdat_.windowFrame_ = 20; }
		// The game form's blur is turned on once, and only while priority is 0; with any other
		// priority it is turned off.
		if(apdat_.GetPriority() == 0){
			if(apdat_.frmGame_.blur_ != null && blurFrame_ == -1){
				blurFrame_ = 0;
				apdat_.frmGame_.blur_.enabled = true;
			}
		}else if(apdat_.frmGame_.blur_ != null){
			apdat_.frmGame_.blur_.enabled = false;
		}
		// If more than one of the four tested keys is held at once, the key buffer is cleared so
		// the kind's update sees none of them.
		int key_num = 0;
		if(canvas_.CheckKeyState(131072)){ key_num++; }
		if(canvas_.CheckKeyState(524288)){ key_num++; }
		if(canvas_.CheckKeyState( 65536)){ key_num++; }
		if(canvas_.CheckKeyState(262144)){ key_num++; }
		if(key_num > 1){ canvas_.ClearKeyBuffer(); }
		// loopCounter_ wraps before int.MaxValue instead of overflowing to a negative value.
		loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
		// A jingle set during the previous tick's kind update is played here, before this tick's
		// kind update runs, and then cleared.
		if(jingle_ != -1){ apdat_.PlayJingle(jingle_); }
		jingle_ = -1;
		// Sprites 3 and 4 are stepped on every tick for every kind.
		apdat_.resCom_.seb[3].Frame();
		apdat_.resCom_.seb[4].Frame();
		// The blur stays on for three ticks: blurFrame_ goes from 0 to 1 in the tick it starts,
		// and the blur is turned off once the count passes 3.
		if(blurFrame_ >= 0){
			blurFrame_++;
			if(blurFrame_ > 3 && apdat_.frmGame_.blur_ != null){
				apdat_.frmGame_.blur_.enabled = false;
			}
		}

		// The bool results of the kind updates are ignored; any Pop inside them still takes
		// effect, and Update always returns true.
		if(type_ == 0){ UpdateTalk(); }
		else if(type_ == 1){ UpdateDialog(); }
		else if(type_ == 3){ UpdateEvent(); }
		else if(type_ == 4){ UpdateConfig(); }
		else if(type_ == 5){ UpdateManual(); }
		else if(type_ == 6){ UpdateSave(); }
		else if(type_ == 7){ UpdateNews(); }
		else if(type_ == 8){ UpdateWait(); }
		else if(type_ == TYPE_MENU){ UpdateMainMenu(); }
		else if(type_ == TYPE_BUILD){ UpdateBuild(); }
		else if(type_ == 14){ UpdateExpand(); }
		else if(type_ == 15){ UpdateAddFloor(); }
		else if(type_ == 16){ UpdateItemShop(); }
		else if(type_ == 17){ UpdateCoinShop(); }
		else if(type_ == 18){ UpdateBuildInfo(); }
		else if(type_ == 19){ UpdateCustomerInfo(); }
		else if(type_ == 20){ UpdateCustomerList(); }
		else if(type_ == 21){ UpdateMapSelect(); }
		else if(type_ == 22){ UpdateMapSelectMenu(); }
		else if(type_ == 23){ UpdateTrainSetSelect(); }
		else if(type_ == 24){ UpdateTrainSet(); }
		else if(type_ == 25){ UpdateTrainSetConfirm(); }
		else if(type_ == 26){ UpdateTrainPlace(); }
		else if(type_ == TYPE_ROUTE_SELECT){ UpdateRouteSelect(); }
		else if(type_ == TYPE_RESEARCH){ UpdateResearch(); }
		else if(type_ == TYPE_RESEARCH_MENU){ UpdateResearchMenu(); }
		else if(type_ == 30){ UpdateBuildInvest(); }
		else if(type_ == TYPE_MAIL_BOX){ UpdateMailBox(); }
		else if(type_ == TYPE_MAIL){ UpdateMail(); }
		else if(type_ == TYPE_RESEARCHER_LEVEL_UP){ UpdateResearcherLevelUp(); }
		else if(type_ == 34){ UpdateTrainDevelop(); }
		else if(type_ == TYPE_TRAIN_DEVELOP_CONFIRM){ UpdateTrainDevelopConfirm(); }
		else if(type_ == TYPE_TOWN_DEVELOP){ UpdateTownDevelop(); }
		else if(type_ == TYPE_TOWN_DEVELOP_CONFIRM){ UpdateTownDevelopConfirm(); }
		else if(type_ == TYPE_TARGET_CUSTOMER_SELECT){ UpdateTargetCustomerSelect(); }
		else if(type_ == TYPE_CAMERA_MOVE){ UpdateCameraMove(); }
		else if(type_ == 40){ UpdateCarPictureBook(); }
		else if(type_ == TYPE_BALANCE_REPORT){ UpdateBalanceReport(); }
		else if(type_ == TYPE_MAP_LEVEL_UP){ UpdateMapLevelUp(); }
		else if(type_ == TYPE_YEARLY_REPORT){ UpdateYearlyReport(); }
		else if(type_ == 44){ UpdateNationalRanking(); }
		else if(type_ == TYPE_RECRUIT_SELECT){ UpdateRecruitSelect(); }
		else if(type_ == TYPE_ITEM_BUY){ UpdateItemBuy(); }
		else if(type_ == TYPE_ITEM_BOX){ UpdateItemBox(); }
		else if(type_ == TYPE_ITEM_EQUIP){ UpdateItemEquip(); }
		else if(type_ == TYPE_HIGHSCORE){ UpdateHighscore(); }
		else if(type_ == TYPE_MAP_LOAD){ UpdateMapLoad(); }
		else if(type_ == TYPE_TRADER_SELECT){ UpdateTraderSelect(); }
		else if(type_ == TYPE_TRAIN_SET_APPLY){ UpdateTrainSetApply(); }
		else if(type_ == TYPE_MESSAGE_BOX){ UpdateMessageBox(); }
		else if(type_ == TYPE_SHOP_SELECT){ UpdateShopSelect(); }
		else if(type_ == TYPE_PLATFORM_SELECT){ UpdatePlatformSelect(); }
		else if(type_ == TYPE_RANKING_BONUS){ UpdateRankingBonus(); }
		else if(type_ == 57){ UpdateStationProfits(); }
		else if(type_ == TYPE_SEASON_EVENT_SELECT){ UpdateSeasonEventSelect(); }
		else if(type_ == TYPE_SEASON_EVENT){ UpdateSeasonEvent(); }
		else if(type_ == TYPE_LOBI){ UpdateLobi(); }
		else if(type_ == TYPE_TOWN_DEVELOP_COMPLETE){ UpdateTownDevelopComplete(); }
		else if(type_ == TYPE_PAY_COST){ UpdatePayCost(); }
		else if(type_ == TYPE_BACKGROUND_LOAD){ UpdateBackgroundLoad(); }
		else if(type_ == TYPE_ENTRANCE_LOAD){ UpdateEntranceLoad(); }
		else if(type_ == 65){ UpdateAffinityList(); }
		else if(type_ == TYPE_ITEM_BUY_NUM_SELECT){ UpdateItemBuyNumSelect(); }
		else if(type_ == TYPE_ITEM_USE_NUM_SELECT){ UpdateItemUseNumSelect(); }
		else if(type_ == TYPE_FACILITY_LIST){ UpdateFacilityList(); }
		return true;
	}

	public override void Draw(Graphics g){
		base.Draw(g);
		// BeginWindow is matched by EndWindow on both exits: the early menu return and the finally
		// block.
		view_.BeginWindow(g);
		// The main menu draws only while it is the top form.
		if(type_ == TYPE_MENU && !apdat_.IsTopForm(this)){
			view_.EndWindow();
			return;
		}
		// When more than one SubForm is open, the screen behind is dimmed with black, easing up to
		// alpha 64 over 5 ticks; camera-move forms are never dimmed.
		if(apdat_.CountSubFormNum() > 1 && type_ != TYPE_CAMERA_MOVE){
			int alpha = Graph.Easing(0, 64, 5, loopCounter_, 80);
			Lib.FillAlpha(g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), alpha);
		}
		int x = x_;
		int y = y_;
		// The configData_ y offset applies only when the bottom form is the game form.
		if(formMan_.GetForm(0) == apdat_.frmGame_){
			y += configData_[type_][2];
		}
		// On screens larger than 240 in either dimension, the 240-pixel window is usually centred;
		// for example, a width of 320 adds 40 to x. Menus over form 2 keep their position.
		if(view_.GetGameWidth() > 240 || view_.GetGameHeight() > 240){
			FormBase form = formMan_.GetForm(0);
			int formId = form.GetId();
			if(formId == 2 && IsMenu()){
			}else if(formId == 1 && type_ == 11){
				// Type 11 over form 1 is centred horizontally and moved down by 40 - clamp(310 -
				// height, 0, 40). A height of 290 gives 20, and any height of 310 or more gives
				// 40.
				x += (view_.GetGameWidth() - 240) / 2;
				if(view_.GetGameHeight() > 240){
					y += 40 - AppData.Clamp(310 - view_.GetGameHeight(), 0, 40);
				}
			}else if(formId == 1 && view_.GetGameHeight() > 240){
				y += 40;
			}else if(type_ == 4){
				x += (view_.GetGameWidth() - 240) / 2;
				y += (view_.GetGameHeight() - 240) / 2;
				// The config window is centred, but if its bottom would reach the screen edge, y
				// is reset to centre a 238-pixel height with no offset added.
				if(y + 235 >= view_.GetGameHeight()){ y = (view_.GetGameHeight() - 238) / 2; }
			}else{
				x += (view_.GetGameWidth() - 240) / 2;
				y += (view_.GetGameHeight() - 240) / 2;
			}
		}

		FormBase topForm = formMan_.GetTopForm();
		// The origin is reset to (0, 0) in finally rather than popped, so it is restored even if a
		// kind's draw throws.
		g.PushOrigin(x, y, false);
		try{
			_draw(g);
		}finally{
			g.SetOrigin(0, 0);
			// For 500 ms after touchInvalidTime_ is set, all touch components registered during
			// this draw are cleared.
			if(touchInvalidTime_ != 0L && JSystem.CurrentTimeMillis() - touchInvalidTime_ < 500L){
				GameView.GetInstance().ClearTouchComponent();
			}
			view_.EndWindow();
		}
	}

	private void _draw(Graphics g){
		// Nothing is drawn while untilActiveHide_ is set or a wait is still counting down.
		if(untilActiveHide_ || wait_ > 0){ return; }
		try{
			if(wait_ > 0){
				int idx = formMan_.GetFormIndex(this);
				if(idx > 0){
					FormBase formTmp = formMan_.GetForm(idx - 1);
					SubForm submTmp = null;
					if(formTmp.GetId() == 4){
						submTmp = (SubForm)formTmp;
					}
					submTmp.untilActiveHide_ = false;
				}
			}
		}catch(System.Exception ie){
			if(kairo.common.cfg.Config.PRINT){
				kairo.unity.util.Log.Info(ie);
			}
		}
		if(type_ == 0){ DrawTalk(g); }
		else if(type_ == 1){ DrawDialog(g); }
		else if(type_ == 3){ DrawEvent(g); }
		else if(type_ == 4){ DrawConfig(g); }
		else if(type_ == 5){ DrawManual(g); }
		else if(type_ == 6){ DrawSave(g); }
		else if(type_ == 7){ DrawNews(g); }
		else if(type_ == 8){ DrawWait(g); }
		else if(type_ == TYPE_MENU){ DrawMainMenu(g); }
		else if(type_ == TYPE_BUILD){ DrawBuild(g); }
		else if(type_ == 14){ DrawExpand(g); }
		else if(type_ == 15){ DrawAddFloor(g); }
		else if(type_ == 16){ DrawItemShop(g); }
		else if(type_ == 17){ DrawCoinShop(g); }
		else if(type_ == 18){ DrawBuildInfo(g); }
		else if(type_ == 19){ DrawCustomerInfo(g); }
		else if(type_ == 20){ DrawCustomerList(g); }
		else if(type_ == 21){ DrawMapSelect(g); }
		else if(type_ == 22){ DrawMapSelectMenu(g); }
		else if(type_ == 23){ DrawTrainSetSelect(g); }
		else if(type_ == 24){ DrawTrainSet(g); }
		else if(type_ == 25){ DrawTrainSetConfirm(g); }
		else if(type_ == 26){ DrawTrainPlace(g); }
		else if(type_ == TYPE_ROUTE_SELECT){ DrawRouteSelect(g); }
		else if(type_ == TYPE_RESEARCH){ DrawResearch(g); }
		else if(type_ == TYPE_RESEARCH_MENU){ DrawResearchMenu(g); }
		else if(type_ == 30){ DrawBuildInvest(g); }
		else if(type_ == TYPE_MAIL_BOX){ DrawMailBox(g); }
		else if(type_ == TYPE_MAIL){ DrawMail(g); }
		else if(type_ == TYPE_RESEARCHER_LEVEL_UP){ DrawResearcherLevelUp(g); }
		else if(type_ == 34){ DrawTrainDevelop(g); }
		else if(type_ == TYPE_TRAIN_DEVELOP_CONFIRM){ DrawTrainDevelopConfirm(g); }
		else if(type_ == TYPE_TOWN_DEVELOP){ DrawTownDevelop(g); }
		else if(type_ == TYPE_TOWN_DEVELOP_CONFIRM){ DrawTownDevelopConfirm(g); }
		else if(type_ == TYPE_TARGET_CUSTOMER_SELECT){ DrawTargetCustomerSelect(g); }
		else if(type_ == TYPE_CAMERA_MOVE){ DrawCameraMove(g); }
		else if(type_ == 40){ DrawCarPictureBook(g); }
		else if(type_ == TYPE_BALANCE_REPORT){ DrawBalanceReport(g); }
		else if(type_ == TYPE_MAP_LEVEL_UP){ DrawMapLevelUp(g); }
		else if(type_ == TYPE_YEARLY_REPORT){ DrawYearlyReport(g); }
		else if(type_ == 44){ DrawNationalRanking(g); }
		else if(type_ == TYPE_RECRUIT_SELECT){ DrawRecruitSelect(g); }
		else if(type_ == TYPE_ITEM_BUY){ DrawItemBuy(g); }
		else if(type_ == TYPE_ITEM_BOX){ DrawItemBox(g); }
		else if(type_ == TYPE_ITEM_EQUIP){ DrawItemEquip(g); }
		else if(type_ == TYPE_HIGHSCORE){ DrawHighscore(g); }
		else if(type_ == TYPE_MAP_LOAD){ DrawMapLoad(g); }
		else if(type_ == TYPE_TRADER_SELECT){ DrawTraderSelect(g); }
		else if(type_ == TYPE_TRAIN_SET_APPLY){ DrawTrainSetApply(g); }
		else if(type_ == TYPE_MESSAGE_BOX){ DrawMessageBox(g); }
		else if(type_ == TYPE_SHOP_SELECT){ DrawShopSelect(g); }
		else if(type_ == TYPE_PLATFORM_SELECT){ DrawPlatformSelect(g); }
		else if(type_ == TYPE_RANKING_BONUS){ DrawRankingBonus(g); }
		else if(type_ == 57){ DrawStationProfits(g); }
		else if(type_ == TYPE_SEASON_EVENT_SELECT){ DrawSeasonEventSelect(g); }
		else if(type_ == TYPE_SEASON_EVENT){ DrawSeasonEvent(g); }
		else if(type_ == TYPE_LOBI){ DrawLobi(g); }
		else if(type_ == TYPE_TOWN_DEVELOP_COMPLETE){ DrawTownDevelopComplete(g); }
		else if(type_ == TYPE_PAY_COST){ DrawPayCost(g); }
		else if(type_ == TYPE_BACKGROUND_LOAD){ DrawBackgroundLoad(g); }
		else if(type_ == TYPE_ENTRANCE_LOAD){ DrawEntranceLoad(g); }
		else if(type_ == 65){ DrawAffinityList(g); }
		else if(type_ == TYPE_ITEM_BUY_NUM_SELECT){ DrawItemBuyNumSelect(g); }
		else if(type_ == TYPE_ITEM_USE_NUM_SELECT){ DrawItemUseNumSelect(g); }
		else if(type_ == TYPE_FACILITY_LIST){ DrawFacilityList(g); }
	}

	public static SubForm MakeDialog(
		string text, string buttons = "了解", int defaultSelect = 0, string title = "メッセージ")
	{
		// This overload always builds a dialog of type 0, whose renderers are text and buttons.
		return MakeDialog(0, text, buttons, defaultSelect, title);
	}

	public static SubForm MakeDialog(
		int type,
		string text,
		string buttons = "了解",
		int defaultSelect = 0,
		string title = "メッセージ",
		object arg = null)
	{
		// Buttons are given as one tab-separated string, for example "Yes\tNo" for two buttons;
		// select_ starts at defaultSelect.
		SubForm dialog = new SubForm(1);
		dialog.dialogType_ = type;
		dialog.text_ = text;
		dialog.selectButtons_ = StringUtil.Split(buttons, "\t");
		dialog.title_ = title;
		dialog.select_ = defaultSelect;
		dialog.arg_ = arg;
		return dialog;
	}

	public void InitDialog(){
		x_ = 0;
		y_ = 0;
		// A fontSize_ of 0 means unset, and falls back to 12.
		if(fontSize_ == 0){ fontSize_ = 12; }
		// A dialog whose only button equals the localized default label can be dismissed by
		// touching anywhere.
		if(selectButtons_.Length == 1 && selectButtons_[0].Equals(LT("了解"))){
			touchAnywhere_ = true;
		}
		// Rows are indexed by dialogType_, which must be 0 to 7. Each row's methods are added to
		// the DialogRender multicast delegate in order, so DrawDialog invokes them in that order.
		DialogRenderMethod[][] methodAry = {
			new DialogRenderMethod[]{
				DialogTextRender, DialogButtonsRender
			}, new DialogRenderMethod[]{
				DialogTextRender, DialogSideCharasRender, DialogButtonsRender
			}, new DialogRenderMethod[]{
				DialogGetCoinRender, DialogButtonsRender
			}, new DialogRenderMethod[]{
				DialogTrainSetRender, DialogButtonsRender
			}, new DialogRenderMethod[]{
				DialogTextRender, DialogBuildInvestRender, DialogButtonsRender
			}, new DialogRenderMethod[]{
				DialogTextRender, DialogSpeedUpRender, DialogButtonsRender
			}, new DialogRenderMethod[]{
				DialogRankingBonusRender, DialogButtonsRender
			}, new DialogRenderMethod[]{
				DialogHighSpeedModeRender, DialogButtonsRender
			}
		};
		foreach(DialogRenderMethod meth in methodAry[dialogType_]){
			DialogRender += meth;
		}
		// Type 7 dialogs also push a BillingForm of TYPE_GET_LIST on top of themselves.
		if(dialogType_ == 7){
			Push(new system.form.BillingForm(system.form.BillingForm.TYPE_GET_LIST));
		}
	}

	public bool UpdateDialog(){
		// frame_ wraps before int.MaxValue.
		frame_ = (frame_ + 1) % int.MaxValue;
		// Two repeat keys cycle select_ forward and back through the buttons; for example, with
		// three buttons, going back from 0 gives (0 - 1 + 3) % 3 = 2.
		if(canvas_.CheckKeyRepeat(262144)){ select_ = (select_ + 1) % selectButtons_.Length; }
		else if(canvas_.CheckKeyRepeat(65536)){ select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length; }
		else if(canvas_.CheckKeyPulse(1048576)){
			// The confirm pulse stores the chosen button index in result_ before popping; soft
			// label 3 stores -1 instead.
			result_ = select_;
			return Pop();
		}else if(canvas_.CheckKeyPulse(33554432)){
			if(dialogType_ == 3){
				// arg_ is cast with as, so a value that is not a TrainSet arrives as null.
				apdat_.ShowTrainSetNameInputPanel(arg_ as TrainSet);
			}
		}else if(apdat_.IsPushSoftLabel(3)){
			result_ = -1;
			return Pop();
		}
		return true;
	}

	public void DrawDialog(Graphics g){
		// The content box starts at (8, 33), and every renderer receives that origin. The font is
		// pushed around the whole delegate call.
		DrawWindow(g, title_, 1);
		int x = 8; int y = 33;
		Lib.FillBox(g, x, y, DialogBoxWidth, DialogBoxHeight,
			new int[]{Lib.GetColorOfRGB(197,205,219), Lib.GetColorOfRGB(245,251,247)});
		g.PushFont(fontSize_);
		DialogRender(g, x, y);
		g.PopFont();
	}

	public static SubForm MakeTalkForm(int talkId, string arg){
		// talkId must be a valid talks_ index; this overload uses the talk's own character, while
		// the next one takes a character index from the caller.
		Talk talk = AppData.GetInstance().talks_[talkId];
		return MakeTalkForm(talk.charaIndex_, talk.text_, arg);
	}

	public static SubForm MakeTalkForm(int talkId, int charaIndex, string arg = ""){
		Talk talk = AppData.GetInstance().talks_[talkId];
		return MakeTalkForm(charaIndex, talk.text_, arg);
	}

	public static SubForm MakeTalkForm(int charaIndex, string text, string arg){
		AppData apdat = AppData.GetInstance();
		// arg is substituted before the text is split, so a tab inside arg also starts a new page.
		text = apdat.Replace(text, arg);
		string[] textAry = StringUtil.Split(text, "\t");
		SubForm talk = new SubForm(0);
		talk.textAry_ = textAry;
		talk.textIdx_ = 0;
		talk.humanCharaIndex_ = charaIndex;
		talk.textLay_ = new TextLayout();
		// Each page is laid out in a 192x68 area with speed 2000, a dark grey colour and 6-pixel
		// line spacing; SetText loads the first page.
		talk.textLay_.SetSize(192, 68);
		talk.textLay_.SetSpeed(2000);
		talk.textLay_.SetColor(Lib.GetColorOfRGB(40, 40, 40));
		talk.textLay_.SetLineSpace(6);
		talk.textLay_.SetText(talk.textAry_[talk.textIdx_]);
		return talk;
	}

	private void InitTalk(){
	}

	private bool UpdateTalk(){
		textLay_.Frame();
		apdat_.resCom_.seb[47].Frame();
		// A pulse, or with DEBUG_CMD the key tested with code 64 held down, either flushes a page
		// that is still being shown or moves to the next page. After the last page the form pops.
		if(canvas_.CheckKeyPulse(1048576) || (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))){
			if(textLay_.IsEnd()){
				textIdx_++;
				if(textIdx_ < textAry_.Length){
					textLay_.SetText(textAry_[textIdx_]);
				}else{
					return Pop();
				}
			}else{
				textLay_.Flush();
			}
		}
		return true;
	}

	private void DrawTalk(Graphics g){
		int x = 0; int y = 0;
		DrawWindow(g, string.Empty, 0);
		textLay_.Draw(g, x + 17, y + 20);
		Character character = apdat_.characters_[humanCharaIndex_];
		// Character 0 is drawn as kind-38 sprite art, characters with an imgId_ use event art, and
		// all others are drawn as people of kind 1.
		if(humanCharaIndex_ == 0){
			apdat_.DrawChara(g, x + 38, y + 127, 38, loopCounter_, 28, 100);
		}else if(character.imgId_ != -1){
			apdat_.DrawEventChara(g, x + 38, y + 127, character, false);
		}else{
			apdat_.DrawHuman(g, x + 38, y + 127, 1, loopCounter_, character, 100);
		}
		g.SetColor(255, 255, 255);
		// The name is centred on half the width of window type 2, the window DrawTalk draws with
		// DrawWindow(g, string.Empty, 0).
		g.DrawStringBold(character.name_, x + main.AppData.WINDOW_SIZES[2][0] / 2, y + 112, Lib.GetColorOfRGB(135, 135, 135), 2);
		// Sprite 47, stepped in UpdateTalk, appears only once the current page has finished.
		if(textLay_.IsEnd()){
			apdat_.resCom_.DrawSeb(g, x + 204, y + 114, 47);
		}
		GameView.AddTouch(2);
	}

	public static SubForm MakeEvent(int id, string arg = "", int[] scr = null, bool save = false){
		EventMessage eveMes = AppData.GetInstance().eventMsgs_[id];
		// Event fields are packed as type&title&text&fullscreen and parsed again by the string
		// overload, so a title or text must not contain '&'.
		return MakeEvent(eveMes.type_ + "&" + eveMes.title_ + "&" + eveMes.text_ + "&" + eveMes.isFullScreen_, arg, scr, save);
	}

	public static SubForm MakeEvent(int id, string title, string text, bool isFullScreen = false, string arg = "", int[] scr = null, bool save = false){
		// Full screen is encoded as 0 and windowed as 1, matching the byte.Parse(...) == 0 test
		// below.
		return MakeEvent(id + "&" + title + "&" + text + "&" + (isFullScreen ? 0 : 1), arg, scr, save);
	}

	public static SubForm MakeEvent(string eventData, string arg, int[] scr = null, bool save = false){
		SubForm evt = new SubForm(3);
		string[] dataAry = StringUtil.Split(eventData, "&");
		// The first field must parse as int and the fourth as a byte, or the parse throws.
		evt.eventType_ = int.Parse(dataAry[0]);
		// The title is filled through StringUtil.Replace and the text through AppData.Replace.
		evt.eventTitle_ = StringUtil.Replace(dataAry[1], arg);
		evt.eventText_ = main.AppData.GetInstance().Replace(dataAry[2], arg);
		evt.eventIsFullScreen_ = byte.Parse(dataAry[3]) == 0;
		// scr becomes array1_, the parameters the event kinds read; it may be null for events that
		// need none.
		evt.array1_ = scr;
		evt.save_ = save;
		return evt;
	}

	/// <summary>
	/// arg becomes the placeholder value: type 0 is comma-formatted, types 1 and 2 are the plain
	/// number, and types 3 to 5 are the named model's name_.
	/// </summary>
	public static SubForm MakeGetEvent(int type, int id, int num, bool save = false){
		string arg = string.Empty;
		if(type == 0){
			arg = Comma(num);
		}
		if(type == 1){
			arg = string.Empty + num;
		}
		if(type == 2){
			arg = string.Empty + num;
		}
		if(type == 3){
			CarModel model = main.AppData.GetInstance().carModels_[id];
			arg = model.name_;
		}
		if(type == 4){
			ChipModel model = main.AppData.GetInstance().chipModels_[id];
			arg = model.name_;
		}
		if(type == 5){
			ItemData item = main.AppData.GetInstance().itemData_[id];
			arg = item.name_;
		}
		// {type, id, num} is what UpdateEventGet and DrawEventGet read back from array1_. type
		// must also index GET_EVENT_MESSAGES.
		int[] scr = new int[]{type, id, num};
		return MakeEvent(EventData.GET_EVENT_MESSAGES[type], arg, scr, save);
	}

}//class
}//namespace
