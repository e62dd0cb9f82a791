/*
 * Builds and lays out the screen surfaces. Setup creates the single manager and decides from the
 * app's width, height and side flag whether it starts wide. It then loads view and pad data from a
 * packed resource and registers the game view, the touch pad and the banner in the surface list.
 * AdjustSurfaceLayout sizes and places those three each time it runs, from their scale ratios, the
 * canvas size and the ad height, and clears touch effects on any surface whose size changed. Draw
 * adds touch effect drawing and per-frame updates after the base drawing. Setup must run before
 * the other methods, which rely on the static surface fields.
 */
namespace surface
{
using System;
using java.io;
using java.util ;

using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.ad;
using kairo.unity.form;
using kairo.unity.util;
using kairo.unity.surface;
using kairo.common.cfg;

using main;
using form;
using data;
using game;

/// <summary>
/// The constructor is private, so Setup is the only place an instance is made, and it stores that
/// instance in instance_.
/// </summary>
public class SurfaceManager : SurfaceManagerBase
{

	///////////////////////////////////////
	///////////////////////////////////////
	internal static SurfaceManager instance_;

	///////////////////////////////////////
	///////////////////////////////////////
	public static GameView view_ ;
	public static GamePad  gpad_;
	public static system.surface.GameBanner gban_;

	///////////////////////////////////////
	///////////////////////////////////////
	internal bool wide_ = false;
	/// <summary>
	/// When true, AdjustSurfaceLayout caps the view height at the viewport height scaled by the
	/// view ratio.
	/// </summary>
	internal bool layoutMode_;

	///////////////////////////////////////
	///////////////////////////////////////
	private SurfaceManager() {}

	///////////////////////////////////////
	///////////////////////////////////////
	public static void  Setup()
	{
		// Repeat calls return at once, so resource loading and the surface list additions happen a
		// single time.
		if (instance_ != null)
			return;

		instance_ = new SurfaceManager();
		IApplication app = IApplication.GetCurrentApp();
		// wide_ records whether the starting shape counts as wide; with IsSide true the comparison
		// is reversed, so a taller-than-wide size counts as wide.
		if (!app.IsSide())
		{
			instance_.wide_ = app.GetWidth() > app.GetHeight();
		}
		else
		{
			instance_.wide_ = app.GetWidth() < app.GetHeight();
		}
		
		Canvas canvas = Canvas.GetInstance();	
		canvas.SetSurfaceManager(instance_);
		
		JarInflater jar = null;
		// Any failure while reading or loading is swallowed and the surfaces are still fetched and
		// added below; finally closes the inflater either way.
		try
		{
			jar = new JarInflater(Storage.Read(3, false, "system.dat"));
			
			GameView.Load(jar);
			GamePad .Load(jar);
		}
		catch (Exception)
		{
		}
		finally
		{
			if (jar != null)
				jar.Close();
			jar = null;
		}
		// The order of addition fixes the list order: view, pad, then banner.
		instance_.surfaceList_.Add(view_ = GameView .GetInstance());
		instance_.surfaceList_.Add(gpad_ = GamePad .GetInstance());
		instance_.surfaceList_.Add(gban_ = system.surface.GameBanner.GetInstance());
	}

	///////////////////////////////////////
	///////////////////////////////////////
	public override void  AdjustSurfaceLayout()
	{
		AppData apdat = AppData.GetInstance();
		Canvas canvas = Canvas.GetInstance();
		TouchEffectManager tem = TouchEffectManager.GetInstance();
		FormManager fmgr = FormManager.GetInstance();

		// With no form open, layout is skipped entirely.
		if (fmgr.GetFormsNum() == 0)
		{
			return;
		}
		FormBase form = fmgr.GetForm(0);

		bool startForm = (gpad_.GetHeight() == 0);
		// Refreshes the ad enable flag before the ad height is subtracted below.
		UpdateAdMobView();
		if (!canvas.IsGetStatusBarHeight())
			canvas.GetStatusBarHeight();
		if (!canvas.IsGetStatusBarPosition())
			canvas.GetStatusBarPosition();	
		IApplication app = IApplication.GetCurrentApp();
		int width = app.GetWidth();
		int height = app.GetHeight();
		int canvasWidth = canvas.GetWidth2();
		int canvasHeight = canvas.GetHeight2();
		// If the current shape differs from the one in wide_, app and canvas sizes are swapped so
		// layout uses the starting orientation. Example: wide_ false, not side, 800x480 has width
		// > height, so width becomes 480 and height 800.
		if (!wide_ && (!app.IsSide() ? width > height : width < height) ||
			wide_ && (!app.IsSide() ? width < height : width > height))
		{
			int tmp = width;
			width = height;
			height = tmp;

			tmp = canvasWidth;
			canvasWidth = canvasHeight;
			canvasHeight = tmp;
		}
		// Ad height comes off the usable height when the ad size setting is 4 or the layout is
		// taller than wide, but only with ads enabled.
		if (Config.AD_SIZE == 4 || height > width)
		{
			if (Config.ADMOB_ENABLE)
			{
				height       -= AdMobView.GetAdHeight();
				canvasHeight -= AdMobView.GetAdHeight();
			}
		}
		
		float appScaleRatio = app.GetScaleRatio(true);
		// touchRate is viewport width times the scale over 100, and dividing by the 320 standard
		// width gives the pad ratio. Example: a viewport 320 wide gives a pad ratio equal to
		// appScaleRatio.
		float touchRate = app.GetViewport()[0] * appScaleRatio / 100f;
		float standardWidth = 320;
		
		view_.SetScaleRatio(app.GetScaleRatio(false));
		gpad_.SetScaleRatio(touchRate * 100 / standardWidth);
		
		// Sizes are captured before resizing so the end of the method can tell whether either
		// surface changed; the ratios read here are the ones just set.
		int beforeViewWidth   = view_.GetWidth ();
		int beforeViewHeight  = view_.GetHeight();
		int beforeInterWidth  = gpad_.GetWidth ();
		int beforeInterHeight = gpad_.GetHeight();
		float beforeViewScaleRatio  = view_.GetScaleRatio ();
		float beforeInterScaleRatio = gpad_.GetScaleRatio ();

		//////////////////////////////////////
		//////////////////////////////////////
		view_.SetSize((int)((app.GetViewport()[0] * beforeViewScaleRatio / 100f) + 0.01f), 
					  (int)((app.GetViewport()[1] * beforeViewScaleRatio / 100f) + 0.01f));
		
		//////////////////////////////////////
		int touchFullHeight = (int)((GamePad.SIZE_FULL      * beforeInterScaleRatio / 100f) + 0.01f);
		// Pad heights for each size constant, scaled by the pad ratio over 100; the added 0.01
		// keeps a value that lands just under a whole number from truncating one too low.
		int touchMeddleHeight = (int)((GamePad.SIZE_PLAIN   * beforeInterScaleRatio / 100f) + 0.01f);
		int touchMinHeight = (int)((GamePad.SIZE_PLAIN_MIN   * beforeInterScaleRatio / 100f) + 0.01f);
		// Space left under the view before the pad is placed; mode 1 also removes the status bar
		// height.
		int beforeVierHeight = height - view_.GetHeight();
		gpad_.SetSize(view_.GetWidth(), canvasHeight);	
	
		//////////////////////////////////////
		int touchMode = gpad_.GetMode();
			touchMode = 1; //ここでタッチの大きさを切り替えている。
		
		// SetMode is only called when the mode actually differs.
		if (touchMode != gpad_.GetMode())
			gpad_.SetMode(touchMode);
		
		int tHeight = 0;
		if (touchMode == 0)
			tHeight = touchFullHeight;
		else if (touchMode == 1)
		{			
			beforeVierHeight -= canvas.GetStatusBarHeight();
			// The pad takes the smaller of the free space and its plain height, but never below
			// its minimum. Example: free 90, plain 65, min 50 gives 65; free 40 gives 50.
			tHeight = (beforeVierHeight < touchMeddleHeight ? beforeVierHeight : touchMeddleHeight );
			if (tHeight < touchMinHeight)
				tHeight = touchMinHeight;
			
		}
		
		gpad_.SetHeight(tHeight);		
		
		/////////////////////////////////////
		canvasWidth  = canvas.GetWidth2();
		// Canvas size is read again without the orientation swap above, then reduced by the ad
		// height under the same condition.
		canvasHeight = canvas.GetHeight2();
		if (Config.AD_SIZE == 4 || height > width)
		{
			if (Config.ADMOB_ENABLE)
			{
				canvasHeight -= AdMobView.GetAdHeight();
			}
		}
		
		// Mode 2 gives the view the whole canvas; otherwise the view sits directly above a pad of
		// height tHeight, centred horizontally.
		if (touchMode == 2)
		{
			view_.SetSize ( canvasWidth, canvasHeight);
			view_.SetLocation(0, 0);
		}
		else
		{
			int viewMinHeight =  0;
			if (layoutMode_)
			{
				int [] viewport = app.GetViewport();
				viewMinHeight = (int)(viewport[1] * beforeViewScaleRatio / 100f + 0.01f);
			}
			int ch1 = canvasHeight;
			view_.SetHeight(ch1 - tHeight);
			// In layout mode the view is capped at its scaled viewport height, and since y below
			// uses its final height the view stays against the pad.
			if (viewMinHeight > 0 && view_.GetHeight() > viewMinHeight)
				view_.SetHeight(viewMinHeight);
			// Example: canvas 800 tall, tHeight 65 and view height 735 put the view at y 0.
			view_.SetLocation((canvasWidth - view_.GetWidth()) / 2, ch1 - (view_.GetHeight() + tHeight));
		}
		
		gpad_.SetSize(canvasWidth, canvasHeight);
		gpad_.SetLocation((canvasWidth - gpad_.GetWidth()) / 2, 0);
		// A view taller than the space would get a negative y, so it is clamped to the top.
		if (view_.GetY() < 0)
			view_.SetLocation(view_.GetX(), 0);
		
		/////////////////////////////////////
		/////////////////////////////////////
		if (beforeInterWidth != gpad_.GetWidth() || beforeInterHeight != gpad_.GetHeight())
		{
			// Effects on a resized surface are dropped because their stored coordinates no longer
			// fit it.
			tem.RemoveSurface(gpad_);
		}
		if (beforeViewWidth != view_.GetWidth() || beforeViewHeight != view_.GetHeight())
		{
			tem.RemoveSurface(view_);
		}

		// ゲーム情報バナーをセット（ビュー下にアリ）
		gban_.SetLocation(0, canvasHeight);
		// The banner width is the app width, which may have been swapped above.
		gban_.SetSize(width, AdMobView.GetAdHeight());
	}
	
	///////////////////////////////////////
	///////////////////////////////////////
	public override void  Draw(Graphics g)
	{
		Canvas canvas = Canvas.GetInstance();
		TouchEffectManager tem = TouchEffectManager.GetInstance();
		// Surfaces draw first and touch effects on top; then effects advance and expired ones are
		// removed.
		base.Draw(g);
		tem.Draw(g);
		tem.Frame();
	}
	
	///////////////////////////////////////
	///////////////////////////////////////
	public override void  DrawComponents(Graphics g)
	{
		
		// Base component drawing happens only while the pad's touch-range flag is set and the pad
		// or the view is being touched.
		if (gpad_.visibleTouchRange_)
		{
			if (gpad_.IsTouch() || (view_.IsTouch()))
			{
				base.DrawComponents(g);
			}
		}
		
	}
	
	///////////////////////////////////////
	///////////////////////////////////////
	public void  UpdateAdMobView()
	{
		Canvas canvas = Canvas.GetInstance();
		system.BririlinService kserv = system.BririlinService.GetInstance();
		system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
		AppData apdat = AppData.GetInstance();

		if (apdat.sysSave_ != null)
		{
			// Ads are on when int slot 20 of the system save is zero; with no system save the flag
			// keeps its value.
			Config.ADMOB_ENABLE = ((apdat.sysSave_.ints[20]) == 0);
		}
		canvas.UpdateAdMobView();

		// Resets the plain pad size to 65 on every call, so AdjustSurfaceLayout's mode 1 pad
		// height always uses 65.
		GamePad.SIZE_PLAIN = 65;
	}

	/// <summary>
	/// Takes effect on the next AdjustSurfaceLayout call.
	/// </summary>
	public void SetLayoutMode(bool enable)
	{
		layoutMode_ = enable;
	}
	
	public bool IsLayoutMode()
	{
		return layoutMode_;
	}
}
}
