/*
 * Draws the boxes that make up the train-set, platform, car, route and research lists in SubForm's
 * screens. Each box starts at a given x and y and has a fixed size: 220x60 for train and platform
 * boxes, 50x51 for car boxes and 218x40 for route boxes. Its contents are read from apdat_ and
 * from the TrainManager, TrainSetManager and ResearchManager singletons. The row renderers pass a
 * list index from ary1_ or ary2_ to a DrawXxxBox method. The shared fields loopCounter_, select_,
 * select3_ and trainSet_ control animation, highlighting and dimming. Each PushFont is paired with
 * a PopFont and each ClipRect with a PopClip, and dimming overlays are drawn last so they cover
 * everything else.
 */
using java.lang;
using java.util;
using ext.util;
using main;
using kairo.unity;
using common = ext.util.Common;
using kairo.unity.ui;
using kairo.unity.surface;
using data;
using game;
using surface;
namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		
		/// <summary>
		/// Draws one 220x60 train-set card. A null trainSet draws the empty "create a new set"
		/// card, and platformNo_ == -1 draws the unplaced card. When index is not -1, a bobbing
		/// marker taken from array1_[index] is drawn over the car. When dark is true, the whole
		/// card is covered with a black overlay.
		/// </summary>
		private void  DrawTrainSetBox(kairo.unity.ui.Graphics g, int x, int y, int index, game.TrainSet trainSet, int trainBgColor, bool dark = false)
		{
			bool foundation = trainSet == null;
			// Unplaced only applies to a real set, so this test also keeps the null card out of
			// every non-null branch below.
			bool unplaced = trainSet != null && trainSet.platformNo_ == - 1;
			if (foundation)
			{
				Lib.FillBox(g, x, y, 220, 60, new int[]{Color(167, 171, 163, 255), Color(213, 218, 213, 255)});
			}
			else
			{
				Lib.FillBox(g, x, y, 220, 60, new int[]{Color(167, 171, 163, 255), Color(231, 231, 231, 255)});
			}
			
			int bx = x + 1;
			int by = y + 1;
			if (foundation)
			{
				Lib.FillBox(g, bx, by, 70, 58, Color(173, 173, 173, 255));
				apdat_.resCom_.DrawSeb(g, bx + 6, by + 26, 75);
			}
			else
			{
				// The 70x58 left panel uses the caller's colour and is darkened for unplaced sets
				// before the lead car is drawn on top.
				Lib.FillBox(g, bx, by, 70, 58, trainBgColor);
				
				if (unplaced)
				{
					Lib.FillAlpha(g, ext.util.Lib.BLACK, bx, by, 70, 58);
				}
				
				// Only the first car of the set is drawn as the thumbnail.
				CarModel model = trainSet[0];
				apdat_.DrawCar(g, bx + 48, by + 51, model.seb_, 2, model, 50);
				if (index != - 1)
				{
					// loopCounter_ / 10 % 2 is 0 for counts 0 to 9 and 1 for counts 10 to 19, so
					// the marker moves down one pixel and back every ten ticks as loopCounter_
					// advances.
					apdat_.resCom_.DrawSeb(g, bx + 35, by + 21 + (loopCounter_ / 10 % 2), 128, array1_[index]);
				}
				
				if ( ! unplaced)
				{
					// The bonus badge is shown only when loopCounter_ / 20 is even. For example,
					// it is visible for counts 0 to 19 and hidden for counts 20 to 39.
					if (game.TrainSetManager.GetInstance().IsBonusTrainSet(trainSet) && (loopCounter_ / 20 % 2 == 0))
					{
						apdat_.resCom_.DrawSebAnchor(g, bx + 35, by, 145, 2);
					}
					
					game.Platform platform = apdat_.map_.GetPlatform(trainSet.platformNo_);
					// Route == -1 means the platform has no route, so no appearance interval is
					// shown.
					if (platform.Route != - 1)
					{
						RouteData route = apdat_.routeData_[platform.Route];
						// The interval is converted from frames to time to minutes and then passed
						// through ClampMin with 40 before it is printed.
						int frame = game.TrainManager.GetInstance().GetTrainAppearanceIntervalFrame(trainSet, route);
						int time = Lib.ConvertFrameToTime(frame);
						int min = Lib.ConvertTimeToMinute(time);
						min = main.AppData.ClampMin(min, 40);
						g.PushFont(10);
						g.SetColor(main.AppData.ColorBlack);
						g.DrawStringBold("間隔約", bx + 1, by + 47, main.AppData.ColorWhite);
						// The minute value uses anchor 4 at a point that ends just left of the
						// width of "分", so it sits flush against the unit drawn after it.
						g.DrawStringBold("" + min, bx + 70 - 2 - Lib.StringWidth(g, "分"), by + 47, main.AppData.ColorWhite, 4);
						g.DrawStringBold("分", bx + 70 - 1, by + 47, main.AppData.ColorWhite, 4);
						g.PopFont();
					}
				}
			}
			
			
			if (foundation)
			{
				g.SetColor(76, 76, 76);
				g.DrawString("新しく車両を編成する", x + 146, y + 24, 2);
			}
			
			// The text column starts one pixel right of the 70-wide image panel, at x + 71.
			int px = x + 71;
			int py = y + 1;
			if ( ! foundation)
			{
				if (unplaced)
				{
					g.SetColor(main.AppData.ColorRed);
					g.DrawString(LF("8, , +3"), "未配置", px + 3, py + 5);
				}
				else
				{
					game.Map map = apdat_.maps_[0];
					g.SetColor(main.AppData.ColorBlack);
					// The floor label and the 1-based platform number go on the same row. For
					// example, platformNo_ 0 is printed as platform 1.
					g.DrawString(LF("8, , +3"), apdat_.MakeFloorStr(map, trainSet.floor_, "B", "F"), px + 3, py + 5);
					g.DrawString(LF("8, , +3"), LT("<0>番線", trainSet.platformNo_ + 1), px + 20, py + 5);
				}
				
				g.SetColor(main.AppData.ColorBlack);
				g.DrawString(LF("8, -2, +3"), trainSet.name_, px + 71, py + 5);
				DrawTrainParams(g, px + 3, py + 20, trainSet, true);
			}
			
			if (dark)
			{
				Lib.FillAlpha(g, ext.util.Lib.BLACK, x, y, 220, 60);
			}
		}
		
		/// <summary>
		/// Shows the stats of a single car model, with each value already adjusted by the given
		/// ground-under affinity.
		/// </summary>
		private void  DrawCarParams(kairo.unity.ui.Graphics g, int x, int y, data.CarModel model, int groundUnderAffinity)
		{
			DrawCarSetParams(g, x, y, model.GetSpeed(groundUnderAffinity), model.GetCapacity(true, groundUnderAffinity), model.GetCustomerAffinity(groundUnderAffinity));
		}
		
		/// <summary>
		/// Totals speed, capacity and the 3x2 customer affinity grid over a Vector of CarModels,
		/// then draws the totals. Cars for which Check(1) is true add nothing. When
		/// addsRouteAffinity is set and the set is placed, the grid starts from the platform's
		/// route affinities instead of zeros.
		/// </summary>
		private void  DrawTrainParams(kairo.unity.ui.Graphics g, int x, int y, java.util.Vector cars, bool addsRouteAffinity, game.TrainSet trainSet)
		{
			int speed = 0;
			int capa = 0;
			int[][] affinities = Lib.CreateDoubleArray<int>(3, 2, 0);
			int[][] routeAffinities = null;
			if (addsRouteAffinity && trainSet != null && trainSet.platformNo_ != - 1)
			{
				routeAffinities = apdat_.map_.GetRouteAffiniies(trainSet.platformNo_);
				// GetRouteAffiniies may return null, in which case the grid starts at zero.
				if (routeAffinities != null)
				{
					for (int i = 0; i < affinities.Length; i++)
					{
						for (int j = 0; j < affinities[i].Length; j++)
						{
							affinities[i][j] += routeAffinities[i][j];
						}
					}
				}
			}
			
			for (int i = 0; i < cars.Size(); i++)
			{
				CarModel model = (CarModel) cars.ElementAt(i);
				if (model.Check(1))
				{
					continue;
				}
				// A null trainSet is passed on as platform -1 so that the ground-under affinity is
				// looked up without a platform.
				int groundUnderAffinity = apdat_.GetGroundUnderAffinity(model.id_, trainSet == null?- 1:trainSet.platformNo_);
				speed += model.GetSpeed(groundUnderAffinity);
				capa += model.GetCapacity(true, groundUnderAffinity);
				for (int j = 0; j < affinities.Length; j++)
				{
					for (int k = 0; k < affinities[j].Length; k++)
					{
						// Affinities add up per cell. For example, two cars each with +1 in cell
						// [1][0], plus a route value of 2, give 4.
						affinities[j][k] += model.GetCustomerAffinity(groundUnderAffinity)[j][k];
					}
				}
			}
			
			DrawCarSetParams(g, x, y, speed, capa, affinities);
		}
		
		/// <summary>
		/// Does the same totalling as the Vector overload, but iterates trainSet's own cars by
		/// index and does not skip any car.
		/// </summary>
		private void  DrawTrainParams(kairo.unity.ui.Graphics g, int x, int y, game.TrainSet trainSet, bool addsRouteAffinity)
		{
			int speed = 0;
			int capa = 0;
			int[][] affinities = Lib.CreateDoubleArray<int>(3, 2, 0);
			int[][] routeAffinities = null;
			if (addsRouteAffinity && trainSet != null && trainSet.platformNo_ != - 1)
			{
				routeAffinities = apdat_.map_.GetRouteAffiniies(trainSet.platformNo_);
				if (routeAffinities != null)
				{
					for (int i = 0; i < affinities.Length; i++)
					{
						for (int j = 0; j < affinities[i].Length; j++)
						{
							affinities[i][j] += routeAffinities[i][j];
						}
					}
				}
			}
			
			for (int i = 0; i < trainSet.Length; i++)
			{
				CarModel model = trainSet[i];
				int groundUnderAffinity = apdat_.GetGroundUnderAffinity(model.id_, trainSet == null?- 1:trainSet.platformNo_);
				speed += model.GetSpeed(groundUnderAffinity);
				capa += model.GetCapacity(true, groundUnderAffinity);
				for (int j = 0; j < affinities.Length; j++)
				{
					for (int k = 0; k < affinities[j].Length; k++)
					{
						affinities[j][k] += model.GetCustomerAffinity(groundUnderAffinity)[j][k];
					}
				}
			}
			
			DrawCarSetParams(g, x, y, speed, capa, affinities);
		}
		
		/// <summary>
		/// Draws the speed, maximum passengers and six affinity cells. Some x offsets change when
		/// Jp() is false so that the labels still fit.
		/// </summary>
		private void  DrawCarSetParams(kairo.unity.ui.Graphics g, int x, int y, int maxSpeed, int maxCapacity, int[][] affinities)
		{
			g.PushFont(10);
			g.SetColor(52, 133, 255);
			g.DrawString("速度", x, y);
			g.SetColor(main.AppData.ColorBlack);
			g.DrawString(maxSpeed, x + 44 + (Jp()?0:13), y, 4);
			g.SetColor(52, 133, 255);
			g.DrawString("最大乗客数", x + 60 + (Jp()?0:5), y);
			g.SetColor(main.AppData.ColorBlack);
			g.DrawString(LT("<0>人", maxCapacity), x + 60 + 80, y, 4);
			g.SetColor(52, 133, 255);
			g.DrawString("相性", x, y + 12);
			int ax = x + 22;
			int ay = y + 12;
			{
				// Each of the six cells maps to a generation and gender pair in row order. For
				// example, i = 3 gives gen 1 and gender 1, drawn at ax + 60.
				for (int i = 0; i < 6; i++)
				{
					int cx = ax + (i * 20);
					int cy = ay;
					int gen = i / 2;
					int gender = i % 2;
					int affinity = affinities[gen][gender];
					DrawAffinityBox(g, cx, cy, gen, gender, affinity);
					// Cells with zero or negative affinity are dimmed so only positive values
					// stand out.
					if (affinity <= 0)
					{
						Lib.FillAlpha(g, ext.util.Lib.BLACK, cx, cy, 20, 22);
					}
				}
			}
			
			g.PopFont();
		}
		
		/// <summary>
		/// Prints the running train-set count out of the platform count, for example "3/5", using
		/// the platforms of maps_[0].
		/// </summary>
		private void  DrawPlatformSetNumBox(kairo.unity.ui.Graphics g, int x, int y)
		{
			Lib.FillBox(g, x, y, 224, 18, new int[]{Color(63, 106, 125, 255), Color(255, 255, 255, 255), Color(112, 151, 163, 255)});
			game.Map map = apdat_.maps_[0];
			int platformNum = map.platforms_.Size();
			int trainSetNum = game.TrainManager.GetInstance().CountRunningTrainSets();
			g.PushFont(10);
			g.SetColor(main.AppData.ColorWhite);
			g.DrawString("ﾎｰﾑ設定", x + 111, y + 9, 36);
			g.DrawString(trainSetNum + "/" + platformNum, x + 132, y + 9, 32);
			g.PopFont();
		}
		
		/// <summary>
		/// For each train set, returns the first non-zero ground-under affinity among its cars on
		/// its platform, or 0 if there is none. Null sets and sets whose platform lookup returns
		/// null also give 0 at their index.
		/// </summary>
		private int[] MakeTrainSetUpperUnderAffinities(game.TrainSet[] trainSets)
		{
			int[] affinities = new int[trainSets.Length];
			for (int i = 0; i < trainSets.Length; i++)
			{
				game.TrainSet trainSet = trainSets[i];
				if (trainSet == null)
				{
					continue;
				}
				game.Platform platform = apdat_.map_.GetPlatform(trainSet.platformNo_);
				if (platform == null)
				{
					continue;
				}
				int[] groundUnderAffinities = apdat_.GetGroundUnderAffinities(trainSet.carModelIds_, platform.platformNo_, false, true);
				// Every value is written before the check, so if all values are zero the result is
				// 0. The loop stops at the first non-zero value.
				foreach (int f in groundUnderAffinities)
				{
					affinities[i] = f;
					if (f != 0)
					{
						break;
					}
				}
			}
			
			return affinities;
		}
		
		/// <summary>
		/// Chooses the sprite frame for a car box from select_ and ary1_. If select_ is 0, the
		/// frame is 0. If select_ is the last index, or the second-to-last index when repButton is
		/// false, the frame is 1 when model.Check(4) is true and 2 otherwise. Any other select_
		/// gives frame 1.
		/// </summary>
		private int GetSelectCarFrame(data.CarModel model)
		{
			int size = ary1_.Size();
			// repButton is true when the list has reached value2_ entries, unless its last entry
			// is the IdDummy model.
			bool repButton = size >= value2_;
			if (repButton)
			{
				CarModel lastModel = (CarModel) ary1_.LastElement();
				if (lastModel.id_ == CarModel.IdDummy)
				{
					repButton = false;
				}
			}
			
			if (select_ == 0)
			{
				return 0;
			}
			else if (select_ == ary1_.Size() - 1)
			{
				if (model.Check(4))
				{
					return 1;
				}
				else
				{
					return 2;
				}
			}
			else if (select_ == ary1_.Size() - 2 && ! repButton)
			{
				if (model.Check(4))
				{
					return 1;
				}
				else
				{
					return 2;
				}
			}
			
			return 1;
		}
		
		/// <summary>
		/// List row callback: reads the model from ary2_ at index and draws it with the frame from
		/// GetSelectCarFrame.
		/// </summary>
		private void  CarBoxListRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			CarModel model = (CarModel) ary2_.ElementAt(index);
			int frame = GetSelectCarFrame(model);
			DrawCarBox(g, x, y, model, false, frame);
		}
		
		/// <summary>
		/// Draws a 50x51 car card. If current is true, the card has a gold border and a marker.
		/// Otherwise it has a brown border and shows the new badge, the stock count and the price.
		/// </summary>
		private void  DrawCarBox(kairo.unity.ui.Graphics g, int x, int y, data.CarModel model, bool current, int frame = 2)
		{
			if (current)
			{
				Lib.FillBox(g, x, y, 50, 51, new int[]{Color(245, 242, 228, 255), Color(239, 208, 83, 255)});
			}
			else
			{
				Lib.FillBox(g, x, y, 50, 51, new int[]{Color(245, 242, 228, 255), Color(155, 142, 105, 255)});
			}
			
			// The car sprite is clipped to the inner 48x49 area so it cannot draw over the border.
			// The clip must be popped before the badges are drawn outside it.
			g.ClipRect(x + 1, y + 1, 48, 49, true);
			apdat_.DrawCar(g, x + 39, y + 45, model.seb_, frame, model, 50);
			g.PopClip();
			if ( ! current && model.new_)
			{
				apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 65);
			}
			
			g.PushFont(6);
			g.SetColor(main.AppData.ColorWhite);
			g.DrawStringBold(CarModel.TYPE_NAMES[model.type_], x + 3, y + (Jp()?3:2), main.AppData.ColorBlack);
			g.PopFont();
			if (! current)
			{
				apdat_.DrawNumImage(g, "×" + model.GetStock(), 78, x + 49, y + (Jp()?1:9), 4, false, 100);
			}
			
			if (current)
			{
				apdat_.resCom_.DrawSebAnchor(g, x + 25, y + 39, 66, 2);
			}
			else
			{
				// DrawNumImage returns the drawn width. That width places the currency icon two
				// pixels left of the right-anchored price.
				int priceWidth = apdat_.DrawNumImage(g, YEN("万", model.GetPrice(), false), 77, x + 46, y + 42, 4, false, 100);
				apdat_.resCom_.DrawSebAnchor(g, x + 46 - priceWidth - 2, y + 37, 34, 4);
			}
			
			// A card is dimmed only when the car is out of stock and CheckMoney fails for its
			// price, meaning it cannot be used from stock or bought.
			if (model.GetStock() <= 0 && ! apdat_.CheckMoney(model.GetPrice()))
			{
				Lib.FillAlpha(g, ext.util.Lib.BLACK, x, y, 50, 51);
			}
			
			// The new flag is marked for deletion each time the card is drawn, after the badge has
			// already been shown for this frame.
			model.deleteNew_ = true;
			apdat_.resCom_.DrawSeb(g, x + 25, y + 6 + (loopCounter_ / 10 % 2), 128, array1_[model.id_]);
		}
		
		/// <summary>
		/// The two buttons overlap by one pixel (x + w - 1). The one drawn second covers that
		/// shared edge, and the order depends on select3_.
		/// </summary>
		private void  DrawCarParamSwitchBox(kairo.unity.ui.Graphics g, int x, int y)
		{
			int w = Jp() ? 34 : 44;
			if (select3_ == 0)
			{
				DrawCarParamSwitchButton(g, "全体", x + w - 1, y, w, 14, 1);
				DrawCarParamSwitchButton(g, "個別", x, y, w, 14, 0);
			}
			else
			{
				DrawCarParamSwitchButton(g, "個別", x, y, w, 14, 0);
				DrawCarParamSwitchButton(g, "全体", x + w - 1, y, w, 14, 1);
			}
		}
		
		private void  DrawCarParamSwitchButton(kairo.unity.ui.Graphics g, string str, int x, int y, int w, int h, int index)
		{
			Lib.FillBox(g, x, y, w, h, new int[]{Color(207, 192, 163, 255), main.AppData.ColorWhite});
			g.PushFont(Jp()?10:9);
			g.SetColor(main.AppData.ColorBlue);
			g.DrawString(str, x + (w / 2), y + (h / 2), 34);
			g.PopFont();
			// Only the button not currently selected is dimmed and registers a touch. Its code is
			// 65536 | (26 + index), for example 65562 for index 0.
			if (index != select3_)
			{
				Lib.FillAlpha(g, ext.util.Lib.BLACK, x, y, w, h);
				GameView.AddTouch(g, 5, x, y, w, h, 65536 | (26 + index), TouchOption.Create().Margin(10, 10, 10, 10));
			}
		}
		
		/// <summary>
		/// The change value is blue when zero or more and red when negative. The format "+#;-#;#"
		/// prints +5 or -3, and prints nothing for 0.
		/// </summary>
		private void  DrawAffinityListBox(kairo.unity.ui.Graphics g, int x, int y, int generation, int gender, int affinity, int change)
		{
			DrawAffinityBox(g, x, y, generation, gender, affinity);
			apdat_.resCom_.DrawSeb(g, x + 26, y + 2, 59, gender);
			g.SetColor(change >= 0?main.AppData.ColorBlue:main.AppData.ColorRed);
			g.DrawString(data.Character.GENERATION_STRS[generation], x + 51, y + 1, 2);
			g.DrawString(change.ToString("+#;-#;#"), x + 51, y + 12, 2);
		}
		
		private void  DrawTrainPlaceListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			game.Platform platform = (game.Platform) ary1_.ElementAt(index);
			DrawTrainPlaceBox(g, index, x, y, platform, Color(141, 225, 122, 255));
		}
		
		/// <summary>
		/// Draws a 220x60 platform card for the train set that TrainManager finds on this platform.
		/// It shows either no route, an empty platform to fill, or that set's stats.
		/// </summary>
		private void  DrawTrainPlaceBox(kairo.unity.ui.Graphics g, int index, int x, int y, game.Platform platform, int trainBgColor)
		{
			game.TrainManager driver = game.TrainManager.GetInstance();
			game.TrainSet train = driver.SearchTrainSet(platform.platformNo_);
			bool foundation = train == null;
			bool unplaced = train != null && train.platformNo_ == - 1;
			if (foundation)
			{
				Lib.FillBox(g, x, y, 220, 60, new int[]{Color(167, 171, 163, 255), Color(213, 218, 213, 255)});
			}
			else
			{
				Lib.FillBox(g, x, y, 220, 60, new int[]{Color(167, 171, 163, 255), Color(231, 231, 231, 255)});
			}
			
			int bx = x + 1;
			int by = y + 1;
			if (foundation)
			{
				Lib.FillBox(g, bx, by, 70, 58, Color(173, 173, 173, 255));
				apdat_.resCom_.DrawSeb(g, bx + 6, by + 26, 75);
			}
			else
			{
				Lib.FillBox(g, bx, by, 70, 58, trainBgColor);
				CarModel model = train[0];
				apdat_.DrawCar(g, bx + 48, by + 51, model.seb_, 2, model, 50);
				apdat_.resCom_.DrawSeb(g, bx + 35, by + 21 + (loopCounter_ / 10 % 2), 128, array1_[index]);
			}
			
			int px = x + 71;
			int py = y + 1;
			g.SetColor(main.AppData.ColorBlack);
			game.Map map = apdat_.maps_[0];
			g.DrawString(apdat_.MakeFloorStr(map, platform.floor_, "B", "F"), px + 3, py + 5);
			g.DrawString(LT("<0>番線", platform.platformNo_ + 1), px + 20, py + 5);
			if (platform.Route == - 1)
			{
				g.SetColor(76, 76, 76);
				g.DrawString("路線が設定されていません", x + 146, y + 24, 2);
			}
			else if (foundation)
			{
				g.SetColor(76, 76, 76);
				g.DrawString("新しく車両を配置する", x + 146, y + 24, 2);
			}
			else
			{
				DrawTrainParams(g, px + 3, py + 20, train, true);
			}
			
			// The card is dimmed when its train is the one already held in trainSet_ or when the
			// platform has no route. The marker below is shown only in the first case.
			if (train == trainSet_ || (platform.Route == - 1))
			{
				Lib.FillAlpha(g, ext.util.Lib.BLACK, x, y, 220, 60);
			}
			
			if (train == trainSet_)
			{
				apdat_.resCom_.DrawSebAnchor(g, x + 35, y + 31, 66, 34);
			}
		}
		
		/// <summary>
		/// Routes with state_ 1 get the full card, and all other states get the placeholder card.
		/// </summary>
		private void  DrawRouteSelectListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			data.RouteData route = (data.RouteData) ary1_.ElementAt(index);
			if (route.state_ == 1)
			{
				DrawRouteBox(g, x, y, route);
			}
			else
			{
				DrawUnfindedRouteBox(g, x, y, route);
			}
		}
		
		/// <summary>
		/// Draws a 218x40 route card: rank stars, badges, customer-rate icons, name and fare range.
		/// If the route is already running on a platform, the card is dimmed and shows that
		/// platform and the month.
		/// </summary>
		private void  DrawRouteBox(kairo.unity.ui.Graphics g, int x, int y, data.RouteData route)
		{
			Lib.FillBox(g, x, y, 218, 40, new int[]{main.AppData.ColorWhite, Color(229, 235, 237, 255)});
			int bx = x + 1;
			int by = y + 1;
			Lib.FillBox(g, bx, by, 58, 38, new int[]{Color(92, 120, 147, 255), Color(112, 149, 255, 255)});
			g.SetColor(main.AppData.ColorWhite);
			g.DrawLine(bx + 1, by + 2, bx + 1 + 55, by + 2, 1f);
			g.DrawLine(bx + 1, by + 1, bx + 1, by + 1 + 36, 1f);
			g.SetColor(141, 175, 229);
			g.DrawLine(bx + 1 + 55, by + 1, bx + 1 + 55, by + 1 + 36, 1f);
			apdat_.resCom2_.DrawSeb(g, bx + 13, by + 23, 104, 0);
			DrawRankStars(g, bx + 3, by + 24, route.rank_, 5, - 1);
			if (route.Check(2))
			{
				apdat_.resCom_.DrawSeb(g, bx - 1, by - 1, 67);
			}
			
			if (route.new_)
			{
				apdat_.resCom_.DrawSeb(g, bx + 2, by + 2, 65);
			}
			
			int px = x + 59;
			int py = y + 1;
			g.PushFont(10);
			g.ClipRect(px + 3, py, 154, 18, true);
			int platno = game.TrainManager.GetInstance().SearchPlatformNoOfRoute(route.id_);
			game.Platform platform = apdat_.map_.GetPlatform(platno);
			int groundUnderAffinity = apdat_.GetGroundUnderAffinity(route);
			int[][] rates = route.GetCustomerRates(groundUnderAffinity);
			// The icon strip is drawn in two passes over the same rates, from right to left,
			// starting at px + 145. Pass 0 adds a raised row for large counts, and pass 1 draws
			// the base row.
			for (int i = 0; i < 2; i++)
			{
				int cx = px + 145;
				int cy = py + 5;
				for (int j = rates.Length - 1; j >= 0; j--)
				{
					for (int k = rates[j].Length - 1; k >= 0; k--)
					{
						int rate = rates[j][k];
						if (rate == 0)
						{
							continue;
						}
						
						// Each non-zero rate becomes an icon count of rate / 25, passed through
						// ClampMin with 1. For example, a rate of 100 gives 4.
						int ptr = main.AppData.ClampMin(rate / 25, 1);
						DrawGenerationRate(g, cx, cy, j, k, ptr, i);
						// The cursor moves left by 11 pixels for each icon in the base row, with
						// the count passed through ClampMax with 2. Both passes step identically,
						// so the raised icons line up over their base icons.
						cx -= (main.AppData.ClampMax(ptr, 2) * 11);
					}
				}
			}
			
			g.PopClip();
			g.SetColor(main.AppData.ColorWhite);
			g.DrawStringBold(LF("8, , +3"), route.name_, px + 3, py + 4, main.AppData.ColorBlack);
			Lib.FillBox(g, px + 3, py + 18, 154, 19, Color(195, 231, 247, 255));
			g.SetColor(main.AppData.ColorBlue);
			g.DrawString("運賃", px + 49, py + 23);
			g.SetColor(main.AppData.ColorBlack);
			g.DrawString(LT("<0>円～", Comma(route.GetFareMin())), px + 117, py + 23, 4);
			g.DrawString(LT("<0>円", Comma(route.GetFareMax())), px + 155, py + 23, 4);
			g.PopFont();
			if (platno != - 1)
			{
				Lib.FillAlpha(g, ext.util.Lib.BLACK, x, y, 218, 40);
				// The bobbing sprite uses the route's ground-under affinity as its frame, not a
				// list index.
				apdat_.resCom_.DrawSeb(g, x + 3 + 16, y + 21 + (loopCounter_ / 10 % 2), 128, groundUnderAffinity);
				g.SetColor(main.AppData.ColorWhite);
				g.DrawStringBold(LF("10"), LT("<0>か月目", route.GetPeriodMonth() + 1), x + 29, y + 23, main.AppData.ColorBlack, 2);
				g.DrawStringBold(LT("<0>番線で運行中", platno + 1), x + 109, y + 20, main.AppData.ColorBlack, 34);
			}
			
			route.deleteNew_ = true;
		}
		
		private void  DrawGenerationRate(kairo.unity.ui.Graphics g, int x, int y, int generation, int gender, int num, int line)
		{
			if (line == 0 && num > 2)
			{
				for (int i = num - 2, j = 0; j < i; j++)
				{
					apdat_.resCom_.DrawSeb(g, x + 5 - (j * 11), y - 7, 74, generation * 2 + gender);
				}
			}
			else if (line == 1)
			{
				for (int i = main.AppData.ClampMax(num, 2), j = 0; j < i; j++)
				{
					apdat_.resCom_.DrawSeb(g, x - (j * 11), y, 74, generation * 2 + gender);
				}
			}
		}
		
		/// <summary>
		/// Placeholder card for a route with any state_ other than 1. It shows the route-point
		/// threshold stored for the current map's id.
		/// </summary>
		private void  DrawUnfindedRouteBox(kairo.unity.ui.Graphics g, int x, int y, data.RouteData route)
		{
			Lib.FillBox(g, x, y, 218, 40, new int[]{main.AppData.ColorWhite, Color(57, 52, 83, 255)});
			g.PushFont(10);
			g.SetColor(main.AppData.ColorWhite);
			g.DrawString("？？？？", x + 15, y + 20, 32);
			int mapId = apdat_.map_.GetMapData().id_;
			g.DrawString(LT("路線ﾎﾟｲﾝﾄ <0>で発見", route.foundRoutePoints_[mapId]), x + 122, y + 20, 32);
			g.PopFont();
		}
		
		/// <summary>
		/// Draws a generation header with one icon for each gender, using sprite frames generation
		/// * 2 and generation * 2 + 1.
		/// </summary>
		private void  DrawGenerationBox(kairo.unity.ui.Graphics g, int x, int y, int generation)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 81);
			apdat_.resCom_.DrawSebAnchor(g, x + 23, y + 1, 82, generation, 2);
			apdat_.resCom_.DrawSeb(g, x + 1, y + 24, 59, 0);
			apdat_.resCom_.DrawSeb(g, x + 8, y + 16, 74, generation * 2);
			apdat_.resCom_.DrawSeb(g, x + 38, y + 24, 59, 1);
			apdat_.resCom_.DrawSeb(g, x + 26, y + 16, 74, generation * 2 + 1);
		}
		
		private void  DrawResearchTypeNumBox(kairo.unity.ui.Graphics g, int x, int y, int type)
		{
			Lib.FillGradationRect2(g, x, y, 73, 28, main.AppData.ColorWhite, Color(161, 198, 243, 255), Color(63, 139, 231, 255));
			g.SetColor(main.AppData.ColorWhite);
			g.DrawString(main.AppData.ResearchStrs[type], x + 24, y + 14);
			game.ResearchManager researchMgr = game.ResearchManager.GetInstance();
			// The circle badge shows how many researches of this type ResearchManager reports as
			// unlocked.
			apdat_.DrawNumberCircle(g, x - 1, y - 1, researchMgr.GetNumUnlockedResearchOf(type));
		}
		
		private void  ResearchListBoxRender(kairo.unity.ui.Graphics g, int index, int x, int y)
		{
			DrawResearchBox(g, x, y, index);
		}
	}
	
}
