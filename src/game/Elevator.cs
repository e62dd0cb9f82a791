using java.util;
using data;
using main;

namespace game
{
	/// <summary>
	/// エレベーター。同じ位置 (xi, yi) に縦に並んだエレベーターの建物を 1 台のかごが行き来する。
	/// 呼ばれた階 (OnRequest) へ順に向かい、扉を開けて待ち、閉じて次へ向かう。
	/// </summary>
	public class Elevator
	{
		/// 扉が閉じて止まっている
		public const int STATE_STOP = 0;
		/// 扉が開いている
		public const int STATE_OPEN = 1;
		/// 扉が開いている途中・閉じている途中
		public const int STATE_DOOR = 2;
		/// 移動中
		public const int STATE_MOVE = 3;

		/// 扉の開閉にかかるフレーム
		private const int DOOR_FRAME = 8;
		/// 扉を開けて待つフレーム
		private const int OPEN_FRAME = 60;
		/// 1 フレームに動く高さ
		private const int SPEED = 2;

		private Map map_;
		private int xi_;
		private int yi_;
		private int floor_;
		private int height_;
		private int state_;
		private int frame_;
		private bool opening_;
		private Vector<int> requests_ = new Vector<int>();
		private Vector<Human> humans_ = new Vector<Human>();

		public Elevator(Map map, int floor, int xi, int yi)
		{
			map_ = map;
			floor_ = floor;
			xi_ = xi;
			yi_ = yi;
			state_ = STATE_STOP;
		}

		public int GetXi()
		{
			return xi_;
		}

		public int GetYi()
		{
			return yi_;
		}

		/// かごのいる階（移動中は出発した階）
		public int GetCurrentFloor()
		{
			return floor_;
		}

		public int GetState()
		{
			return state_;
		}

		/// 扉のアニメーションフレーム
		public int GetFrame()
		{
			if (state_ == STATE_DOOR)
			{
				int f = frame_ * 3 / DOOR_FRAME;
				return opening_ ? f : 2 - f;
			}
			return state_ == STATE_OPEN ? 2 : 0;
		}

		/// かごの高さ（一番下の階からのピクセル）
		public int GetHeight()
		{
			return Map.GetFloorHeight(floor_) + height_;
		}

		/// この階にエレベーターの建物があるか
		public bool Serves(int floor)
		{
			MapChip chip = map_.GetMapChipAt(floor, xi_, yi_);
			return chip != null && chip.building_ != null && chip.building_.model_.type_ == ChipModel.TYPE_ELEVATOR;
		}

		/// 人が乗り場で待つ
		public void AddHuman(Human human)
		{
			if (!humans_.Contains(human))
			{
				humans_.Add(human);
			}
			OnRequest(human.floor_);
		}

		/// 階から呼ばれる
		public void OnRequest(int floor)
		{
			if (!Serves(floor))
			{
				return;
			}
			if (floor == floor_ && (state_ == STATE_OPEN || state_ == STATE_DOOR && opening_))
			{
				// 扉が開いているならそのまま乗れる
				return;
			}
			if (requests_.IndexOf(floor) == -1)
			{
				requests_.Add(floor);
			}
		}

		public void Update()
		{
			// いなくなった人は外す
			for (int i = humans_.Size() - 1; i >= 0; i--)
			{
				Human h = humans_.ElementAt(i);
				if (map_.allHumans_.IndexOf(h) == -1 || h.state_ != HumanState.WAIT)
				{
					humans_.RemoveElementAt(i);
				}
			}
			switch (state_)
			{
			case STATE_STOP:
				// もう止まれない階の呼び出しは捨てる
				while (!requests_.IsEmpty() && !Serves(requests_.FirstElement()))
				{
					requests_.RemoveElementAt(0);
				}
				if (requests_.IsEmpty())
				{
					break;
				}
				if (requests_.FirstElement() == floor_)
				{
					requests_.RemoveElementAt(0);
					StartDoor(true);
				}
				else
				{
					state_ = STATE_MOVE;
					height_ = 0;
				}
				break;
			case STATE_MOVE:
				{
					int target = requests_.IsEmpty() ? floor_ : requests_.FirstElement();
					int dir = target > floor_ ? 1 : (target < floor_ ? -1 : 0);
					height_ += dir * SPEED;
					if (dir > 0 && height_ >= Map.floorHeight_ || dir < 0 && height_ <= -Map.floorHeight_)
					{
						floor_ += dir;
						height_ = 0;
					}
					if (floor_ == target && height_ == 0)
					{
						if (!requests_.IsEmpty())
						{
							requests_.RemoveElementAt(0);
						}
						StartDoor(true);
					}
				}
				break;
			case STATE_DOOR:
				if (++frame_ >= DOOR_FRAME)
				{
					frame_ = 0;
					state_ = opening_ ? STATE_OPEN : STATE_STOP;
				}
				break;
			case STATE_OPEN:
				// 待っている人がいる間は開けておく
				bool waiting = false;
				foreach (Human h in humans_)
				{
					if (h.floor_ == floor_)
					{
						waiting = true;
					}
				}
				if (++frame_ >= OPEN_FRAME && !waiting || frame_ >= OPEN_FRAME * 3)
				{
					StartDoor(false);
				}
				break;
			}
		}

		private void StartDoor(bool open)
		{
			state_ = STATE_DOOR;
			opening_ = open;
			frame_ = 0;
		}
	}
}
