/*
 * Simulates one train on a platform, holding its position, speed, cars and a state machine that
 * runs from arrival through the doors, boarding and departure. Each Update call moves the train,
 * advances the state and lines the cars up behind the lead position; it returns false once the
 * departing train has left the map. On reaching STATE_STOP, the train pulls waiting humans aboard
 * through TakeHumans and TakeHuman and reports to TrainManager. The passenger helpers combine car
 * capacity, route data, facilities, quality and time zone into boarding and alighting counts.
 * Serialize and Deserialize save every field plus the cars.
 */
using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.graph;
using kairo.unity.util;
using main;

namespace game {
	public class Train {
		/// <summary>
		/// Update advances the states in this order: RUN, SPEED_DOWN, WAITING_OEPN_DOOR, OEPN_DOOR,
		/// STOP, PRE_CLOSE_DOOR, CLOSE_DOOR, WAITING_DEPARTURE, SPEED_UP. The train then reaches
		/// OUT_OF_MAP when Move sees both end cars off the map.
		/// </summary>
		public const int STATE_OUT_OF_MAP   = 0;
		public const int STATE_RUN          = 1;
		public const int STATE_SPEED_DOWN   = 2;
		public const int STATE_WAITING_OEPN_DOOR = 3;
		public const int STATE_OEPN_DOOR    = 4;
		public const int STATE_STOP         = 5;
		public const int STATE_PRE_CLOSE_DOOR = 6;
		public const int STATE_CLOSE_DOOR   = 7;
		public const int STATE_WAITING_DEPARTURE = 8;
		public const int STATE_SPEED_UP     = 9;

		/// <summary>
		/// Marks both a missing platform and a missing floor; Update does nothing while either one
		/// holds it.
		/// </summary>
		public const int NO_PLATFORM = -1;

		public const int STOPPING_TIME_MIN_MINUTE = 40;
		private static AppData apdat_;
		/// <summary>
		/// The stop wait in Update compares accumulated game time against this value minus 1512.
		/// </summary>
		private static readonly int STOPPING_TIME_MIN = Lib.ConvertMinuteToTime(STOPPING_TIME_MIN_MINUTE);

		public float x_;
		public float y_;
		public int floor_;
		public int dir_;
		public int frame_;
		public int speedMax_;
		public float speed_;
		public int platformNo_;
		public int state_;
		public int stoppingFrame_;
		public int doorFrame_;
		public int waitFrame_;
		public int targetChipXi_;
		public int targetChipYi_;
		public Vector<Car> cars_;
		/// <summary>
		/// -1 means no season event, character or special character. Reset restores these values,
		/// and SeasonEventManager fills them in.
		/// </summary>
		public int seasonEventId_;
		public int seasonEventCharaId_;
		public int seasonEventSpecialCharaId_;
		public int seasonEventCharasNum_;

		// Graphic
		public Map map_ = null;
		public int drawX_ = 0;
		public int drawY_ = 0;
		public int depth_ = 0;

		public static float ACCEL = 0.05f;
		public static float DECEL = 0.06f;
		/// <summary>
		/// GetMaxSpeed indexes this table by the summed car speed divided by 100, capped at the
		/// last entry.
		/// </summary>
		private static readonly int[] SPEEDS = {
		    10, 20, 30, STOPPING_TIME_MIN_MINUTE, 50
		};

		public Train(Map map)
			: this(map, NO_PLATFORM, NO_PLATFORM) {
		}

		public Train(Map map, int floor, int platformNo) {
			Init(map, floor, platformNo);
		}

		static Train() {
			apdat_ = AppData.GetInstance();
		}

		/// <summary>
		/// Reset runs while cars_ is still empty, so speedMax_ starts at SPEEDS[0] = 10. The cars'
		/// speeds only count when Reset runs again after cars are added.
		/// </summary>
		public void Init(Map map, int floor, int platformNo) {
			map_ = map;
			cars_ = new Vector<Car>();
			state_ = STATE_OUT_OF_MAP;
			floor_ = floor;
			platformNo_ = platformNo;
			Reset();
		}

		public void Reset() {
			frame_ = 0;
			speedMax_ = GetMaxSpeed();
			speed_ = speedMax_;
			stoppingFrame_ = 0;
			doorFrame_ = 0;
			waitFrame_ = 0;
			seasonEventId_ = -1;
			seasonEventCharaId_ = -1;
			seasonEventSpecialCharaId_ = -1;
			seasonEventCharasNum_ = 0;
		}

		public void SetPosition(float x, float y, int dir) {
			x_ = x;
			y_ = y;
			dir_ = dir;
		}

		public void SetTargetChip(int xi, int yi) {
			targetChipXi_ = xi;
			targetChipYi_ = yi;
		}

		public int GetHeight() {
			int height = Map.GetFloorHeight(floor_);
			return height;
		}

		public void UpdatePaintInfo(int offsetX, int offsetY, int layer) {
			foreach (Car car in cars_) {
				car.UpdatePaintInfo(offsetX, offsetY);
			}
		}

		public int GetDepth(int baseDepth, int offsetY) {
			int depth = baseDepth + (int)y_ + offsetY - GetHeight();
			return depth;
		}

		public void PreapreAppearance() {
			foreach (Car car in cars_) {
				car.PreapreAppearance();
			}
		}

		public bool Update() {
			// With no platform, floor or cars there is nothing to simulate, and the result is
			// true, the same as a normal step.
			if (platformNo_ == NO_PLATFORM || floor_ == NO_PLATFORM || cars_.IsEmpty()) {
				return true;
			}

			// Move returns false only after switching to STATE_OUT_OF_MAP; Update then stops
			// without placing the cars.
			if (!Move()) {
				return false;
			}

			if (state_ == STATE_RUN) {
				float x = x_;
				float y = y_;
				// The stopping point is the target chip's centre moved by 8 and 4 against the
				// travel direction.
				MapChip nextChip = map_.floor_[floor_].mapchips_[targetChipYi_][targetChipXi_];
				int[] ic = nextChip.GetCenter();
				if (dir_ == 1) {
					ic[0] -= 8;
					ic[1] -= 4;
				} else if (dir_ == 3) {
					ic[0] += 8;
					ic[1] += 4;
				}
				float x2 = ic[0];
				float y2 = ic[1];
				// This is the braking distance at constant deceleration: b = v / decel frames and
				// c = v * b / 2. Example: speedMax_ 30 gives decel 1.2, so at speed 30 the values
				// are b = 25 and c = 375. Squared distances are compared to avoid taking a root.
				float a = speed_;
				float b = a / GetDecel();
				float c = a * b * 0.5f; // 減速距離
				float dx = x2 - x;
				float dy = y2 - y;
				float d2 = dx * dx + dy * dy;
				if (d2 <= c * c) {
					state_ = STATE_SPEED_DOWN;
					// Capping speed at sqrt(2 * decel * distance) makes the remaining braking end
					// at the stopping point. At distance 300 and decel 1.2 the cap is sqrt(720),
					// about 26.8.
					speed_ = System.Math.Min(speed_, (float)System.Math.Sqrt(2 * GetDecel() * System.Math.Sqrt(d2)));	// 線路の端より手前から減速していた速さ
				}
			} else if (state_ == STATE_SPEED_DOWN) {
				speed_ -= GetDecel();
				if (speed_ <= 0) {
					speed_ = 0;
					state_ = STATE_WAITING_OEPN_DOOR;
				}
			} else if (state_ == STATE_WAITING_OEPN_DOOR) {
				waitFrame_ += 1;
				// Waits 21 updates before the doors start opening. waitFrame_ is then zeroed so
				// STOP can reuse it.
				if (waitFrame_ > 20) {
					waitFrame_ = 0;
					state_ = STATE_OEPN_DOOR;
					apdat_.PlaySe(15);
				}
			} else if (state_ == STATE_OEPN_DOOR) {
				doorFrame_ += 1;
				// The door animation runs doorFrame_ up to 19. Boarding and the TrainManager
				// notice happen once, on the update that reaches 19.
				if (doorFrame_ >= 19) {
					doorFrame_ = 19;
					state_ = STATE_STOP;
					TakeHumans();
					TrainManager.GetInstance().OnTrainStopped(this);
				}
			} else if (state_ == STATE_STOP) {
				// Every car drops a passenger when frame_ is a multiple of an interval eased
				// between 10 and 2 frames by ComputePassengerRate.
				int passengerDownFrame = Graph.Easing(10, 2, 100, ComputePassengerRate(), 80);
				if (frame_ % passengerDownFrame == 0) {
					foreach (Car car in cars_) {
						car.DownPassenger();
					}
				}
				// Unlike the other waits, this one adds game time from GetAddTime instead of one
				// per update.
				int waitLimit = STOPPING_TIME_MIN - 1512;
				waitFrame_ += apdat_.GetAddTime();
				if (waitFrame_ > waitLimit) {
					waitFrame_ = 0;
					state_ = STATE_PRE_CLOSE_DOOR;
				}
			} else if (state_ == STATE_PRE_CLOSE_DOOR) {
				waitFrame_ += 1;
				if (waitFrame_ >= 20) {
					waitFrame_ = 0;
					// doorFrame_ is reset so the closing animation also runs from 0 to 19.
					doorFrame_ = 0;
					state_ = STATE_CLOSE_DOOR;
				}
			} else if (state_ == STATE_CLOSE_DOOR) {
				doorFrame_ += 1;
				if (doorFrame_ >= 19) {
					doorFrame_ = 19;
					state_ = STATE_WAITING_DEPARTURE;
				}
			} else if (state_ == STATE_WAITING_DEPARTURE) {
				waitFrame_ += 1;
				// waitFrame_ was zeroed when the doors began closing, so departure follows after
				// 31 updates.
				if (waitFrame_ > 30) {
					state_ = STATE_SPEED_UP;
				}
			} else if (state_ == STATE_SPEED_UP) {
				// Acceleration continues up to speedMax_; leaving the map is detected in Move, not
				// here.
				speed_ += GetAccel();
				if (speed_ > speedMax_) {
					speed_ = speedMax_;
				}
			}

			for (int i = 0; i < cars_.Size(); i++) {
				Car car = cars_.ElementAt(i);
				// Cars trail the lead position by (90, 45) per index, on the side away from
				// travel: in +x for dir 3 and in -x otherwise.
				if (dir_ == 3) {
					car.x_ = x_ + 90 * i;
					car.y_ = y_ + 45 * i;
				} else {
					car.x_ = x_ - 90 * i;
					car.y_ = y_ - 45 * i;
				}
			}
			// The frame counter wraps before it can overflow.
			frame_ = (frame_ + 1) % int.MaxValue;
			return true;
		}

		private bool Move() {
			// The step (2, 1) has length sqrt(5), about 2.236, so each step moves the train speed_
			// units along the track diagonal. Only dir 1 and dir 3 move the train at all.
			float diagonalStep = speed_ / 2.236f;
			if (dir_ == 1) {
				x_ += 2 * diagonalStep;
				y_ += 1 * diagonalStep;
			} else if (dir_ == 3) {
				x_ -= 2 * diagonalStep;
				y_ -= 1 * diagonalStep;
			}
			if (state_ == STATE_SPEED_UP) {
				// The train counts as gone only while departing, and only when both its first and
				// last car lie off the map.
				if (cars_.FirstElement().GetMapChip() == null && cars_.LastElement().GetMapChip() == null) {
					state_ = STATE_OUT_OF_MAP;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Per-car speed depends on the ground affinity with this platform. Example: three cars
		/// giving 80 each sum to 240, and 240 / 100 = 2, so the speed is SPEEDS[2] = 30.
		/// </summary>
		private int GetMaxSpeed() {
			int i = 0;
			foreach (Car car in cars_) {
				int r = apdat_.GetGroundUnderAffinity(car.modelId_, platformNo_);
				i += car.GetModel().GetSpeed(r);
			}
			i = AppData.ClampMax(i / 100, SPEEDS.Length - 1);
			i = SPEEDS[i];
			return i;
		}

		/// <summary>
		/// Scales with speedMax_ - 10, with a floor of 1. For example, speedMax_ 10 gives 0.05 and
		/// speedMax_ 50 gives 2.0; GetDecel follows the same rule with 0.06.
		/// </summary>
		private float GetAccel() {
			float x = speedMax_ - 10;
			x = AppData.ClampMin(x, 1);
			return ACCEL * x;
		}

		private float GetDecel() {
			float x = speedMax_ - 10;
			x = AppData.ClampMin(x, 1);
			return DECEL * x;
		}

		private void TakeHumans() {
			// The customer total is read once, before the loop.
			int sum = apdat_.map_.TotalCustomers();
			foreach (Human human in map_.allHumans_) {
				if (human.platformNo_ != platformNo_) {
					continue;
				}
				// Humans in state 2 on this platform always board. Humans in state 0 board only
				// when queued with queueType 1, and during business hours only when the map has at
				// least 100 customers.
				if (human.state_ == 2) {
					TakeHuman(human);
				} else if (human.state_ == 0) {
					if (human.queueType_ != 1) {
						continue;
					}
					if (!human.queueing_) {
						continue;
					}

					if (apdat_.IsBusinessHour() && sum < 100) {
						continue;
					}
					TakeHuman(human);
				}
			}
		}

		public bool TakeHuman(Human human) {
			// Boarding happens only while stopped. The nearest door is searched over every car's
			// door offsets for its place in the set, with y moved 12 further.
			if (state_ != STATE_STOP) {
				return false;
			}
			Car car = null;
			int d2min = int.MaxValue;
			int gx = 0;
			int gy = 0;
			foreach (Car c in cars_) {
				CarModel mcar = c.GetModel();
				int[][] offsets = mcar.doorOffsets_[c.GetPlaceInTrainSet()];
				foreach (int[] offset in offsets) {
					int x = (int) c.x_ + offset[0];
					int y = (int) c.y_ + offset[1] + 12;
					int dx = x - (int) human.x_;
					int dy = y - (int) human.y_;
					int d2 = dx * dx + dy * dy;
					if (d2 < d2min) {
						car = c;
						d2min = d2;
						gx = x;
						gy = y;
					}
				}
			}
			// d2min stays at int.MaxValue only when no car offered a door offset.
			if (d2min == int.MaxValue) {
				return false;
			}
			if (car != null) {
				car.AddPassenger(1);
			}
			// For dir 1, the target point moves by (+30, -15).
			if (dir_ == 1) {
				gx += 30;
				gy -= 15;
			}
			// The human walks to the cross point, then to the door, and is then removed. The
			// platform's waiting count at its chip column and the character's current count each
			// drop by one.
			int[] cp = apdat_.GetCrossPoint((int) human.x_, (int) human.y_, gx, gy, true);
			Platform platform = map_.GetPlatform(human.platformNo_);
			MapChip chip = map_.GetMapChip(floor_, human.x_, human.y_);
			platform.SubWaitingNum(chip.xi_);

			human.ClearQueue();
			human.ClearScript();
			human.AddCommandFlagOn(4);
			human.AddCommandState(0);
			human.AddCommandMove(cp[0], cp[1], 0);
			human.AddCommandMove(gx, gy, 0);
			human.AddCommandRemove();

			human.GetCharacter().SubCurrentNum();
			return true;
		}

		public void AddCar(Car car) {
			cars_.Add(car);
		}

		/// <summary>
		/// speedMax_ is not recomputed here; it changes only when Reset runs.
		/// </summary>
		public void ChangeCarModelId(int carNo, int carModelId) {
			Car car = cars_.ElementAt(carNo);
			car.modelId_ = carModelId;
		}

		public CarModel GetCarModel(int carNo) {
			Car car = cars_.ElementAt(carNo);
			return car.GetModel();
		}

		public CarModel[] MakeCarModelArray() {
			CarModel[] result = new CarModel[cars_.Size()];
			for (int i = 0; i < result.Length; i++) {
				result[i] = GetCarModel(i);
			}
			return result;
		}

		public int CountPassengers() {
			int count = 0;
			foreach (Car car in cars_) {
				count += car.GetPassengersNum();
			}
			return count;
		}

		public int SumCapacity() {
			int cap = 0;
			foreach (Car car in cars_) {
				cap += car.GetCapacity();
			}
			return cap;
		}

		/// <summary>
		/// Gives a whole percent, e.g. 45 passengers in 60 seats gives 75, and 0 when there is no
		/// capacity.
		/// </summary>
		public int ComputePassengerRate() {
			int cap = SumCapacity();
			if (cap <= 0) {
				return 0;
			}
			return CountPassengers() * 100 / cap;
		}

		private RouteData GetRoute() {
			Platform platform = map_.GetPlatform(platformNo_);
			return apdat_.routeData_[platform.Route];
		}

		private int GetPassengersNumMax() {
			int capacity = 0;
			foreach (Car car in cars_) {
				capacity += car.GetCapacity();
			}
			// Total car capacity, capped by the route's population.
			return AppData.ClampMax(capacity, GetRoute().population_);
		}

		public int GetPassengersNum() {
			// Example: 3 facilities against a perfect 10 give 30, which is raised to 50. Time zone
			// 1 gives 120, so x = 60, and a maximum of 200 yields 120 passengers.
			int v = map_.facilities_.Size() * 100 / GetRoute().perfectBuildNum_;
			v = AppData.ClampMin(v, 50);
			int v2 = GetTimeZonePassengerRate();
			int x = v * v2 / 100;
			return GetPassengersNumMax() * x / 100;
		}

		public int GetPassengersNumPerCar() {
			// Returns at least 1, even when the per-car share rounds down to 0.
			return AppData.ClampMin(GetPassengersNum() / cars_.Size(), 1);
		}

		private int GetQualityRate() {
			if (map_.facilities_.IsEmpty()) {
				return 10;
			}
			int v = map_.AverageQuality();
			// Returns 10 percent when there are no facilities. Otherwise it is average quality
			// relative to the route's ideal, capped at 50 percent; e.g. 40 against 50 gives 80,
			// which is capped to 50.
			return AppData.ClampMax(v * 100 / GetRoute().perfectQualityAve_, 50);
		}

		public int GetDownPassengersNum() {
			return GetPassengersNum() * GetQualityRate() / 100;
		}

		public int GetDownPassengersNumPerCar() {
			return AppData.ClampMin(GetDownPassengersNum() / cars_.Size(), 1);
		}

		/// <summary>
		/// Unknown time zones return 0, which makes GetPassengersNum 0.
		/// </summary>
		private int GetTimeZonePassengerRate() {
			int timeZone = apdat_.GetTimeZone();
			if (timeZone == 0) {
				return 80;
			} else if (timeZone == 1) {
				return 120;
			} else if (timeZone == 2) {
				return 100;
			} else if (timeZone == 3) {
				return 120;
			} else if (timeZone == 4) {
				return 100;
			}
			return 0;
		}

		/// <summary>
		/// The field order here must match Deserialize exactly. map_ is not saved; it comes from
		/// the constructor.
		/// </summary>
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteFloat(stream, x_);
			StreamUtil.WriteFloat(stream, y_);
			StreamUtil.WriteInt(stream, speedMax_);
			StreamUtil.WriteFloat(stream, speed_);
			StreamUtil.WriteInt(stream, floor_);
			StreamUtil.WriteInt(stream, dir_);
			StreamUtil.WriteInt(stream, frame_);
			StreamUtil.WriteInt(stream, platformNo_);
			StreamUtil.WriteInt(stream, state_);
			StreamUtil.WriteInt(stream, stoppingFrame_);
			StreamUtil.WriteInt(stream, doorFrame_);
			StreamUtil.WriteInt(stream, waitFrame_);
			StreamUtil.WriteInt(stream, targetChipXi_);
			StreamUtil.WriteInt(stream, targetChipYi_);
			StreamUtil.WriteInt(stream, seasonEventId_);
			StreamUtil.WriteInt(stream, seasonEventCharaId_);
			StreamUtil.WriteInt(stream, seasonEventSpecialCharaId_);
			StreamUtil.WriteInt(stream, seasonEventCharasNum_);

			StreamUtil.WriteInt(stream, cars_.Size());
			foreach (Car car in cars_) {
				car.Serialize(stream);
			}
		}

		public void Deserialize(InputStream stream) {
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			speedMax_ = StreamUtil.ReadInt(stream);
			speed_ = StreamUtil.ReadFloat(stream);
			floor_ = StreamUtil.ReadInt(stream);
			dir_ = StreamUtil.ReadInt(stream);
			frame_ = StreamUtil.ReadInt(stream);
			platformNo_ = StreamUtil.ReadInt(stream);
			state_ = StreamUtil.ReadInt(stream);
			stoppingFrame_ = StreamUtil.ReadInt(stream);
			doorFrame_ = StreamUtil.ReadInt(stream);
			waitFrame_ = StreamUtil.ReadInt(stream);
			targetChipXi_ = StreamUtil.ReadInt(stream);
			targetChipYi_ = StreamUtil.ReadInt(stream);
			seasonEventId_ = StreamUtil.ReadInt(stream);
			seasonEventCharaId_ = StreamUtil.ReadInt(stream);
			seasonEventSpecialCharaId_ = StreamUtil.ReadInt(stream);
			seasonEventCharasNum_ = StreamUtil.ReadInt(stream);

			// Cars are appended to cars_, so this expects a train whose car list is still empty,
			// such as a freshly constructed one. Each car receives its index in the set.
			int size = StreamUtil.ReadInt(stream);
			for (int i = 0; i < size; i++) {
				Car car = new Car(this, i);
				car.Deserialize(stream);
				cars_.Add(car);
			}
		}
	} ///////// Train
}
