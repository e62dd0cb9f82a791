using System;
using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.util;
using main;

namespace game {
	/// <summary>
	/// 走っている列車の1両。CarModel から作られ、乗客の数と降りる人数を持つ。
	/// </summary>
	public class Car {
		/// 編成の中の位置：先頭・中間・最後尾
		public const int PLACE_HEAD = 0;
		public const int PLACE_MIDDLE = 1;
		public const int PLACE_TAIL = 2;

		private static AppData apdat_;

		public Train train_;
		/// 編成の中の番号
		public int index_;
		public int modelId_;
		public float x_;
		public float y_;
		public int drawX_;
		public int drawY_;
		public int depth_;

		/// 乗っている人数
		private int passengersNum_;
		/// これから降りる人数
		private int getOffPassengersNum_;
		/// 季節イベントで降りる人数
		private int eventPassengersNum_;

		static Car() {
			apdat_ = AppData.GetInstance();
		}

		public Car(Train train, int index) {
			train_ = train;
			index_ = index;
		}

		public Car(Train train, int index, CarModel model) : this(train, index) {
			modelId_ = model.id_;
		}

		public CarModel GetModel() {
			return apdat_.carModels_[modelId_];
		}

		/// 編成の中での位置（先頭 0 / 中間 1 / 最後尾 2）
		public static int GetPlaceInTrainSet(int index, int length, int placeNum, bool isPowerCar) {
			if (placeNum < 3 || length <= 1) {
				return PLACE_HEAD;
			}
			if (isPowerCar) {
				return index == length - 1 ? PLACE_TAIL : PLACE_HEAD;
			}
			if (index == 0) {
				return PLACE_HEAD;
			}
			if (index == length - 1) {
				return PLACE_TAIL;
			}
			return PLACE_MIDDLE;
		}

		public int GetPlaceInTrainSet() {
			return GetPlaceInTrainSet(index_, train_.cars_.Size(), 3, GetModel().Check(4));
		}

		public int GetCapacity() {
			int r = apdat_.GetGroundUnderAffinity(modelId_, train_.platformNo_);
			return GetModel().GetCapacity(true, r);
		}

		public int GetPassengersNum() {
			return passengersNum_;
		}

		public void AddPassenger(int num) {
			passengersNum_ = AppData.Clamp(passengersNum_ + num, 0, Math.Max(GetCapacity(), 0));
		}

		public void SetGetOffPassenger(int num) {
			eventPassengersNum_ = num;
			passengersNum_ = Math.Max(passengersNum_, getOffPassengersNum_ + eventPassengersNum_);
		}

		public void AddGetOffPassenger(int num) {
			eventPassengersNum_ += num;
			passengersNum_ = Math.Max(passengersNum_, getOffPassengersNum_ + eventPassengersNum_);
		}

		/// 到着前に乗客と降りる人数を決める
		public void PreapreAppearance() {
			passengersNum_ = AppData.Clamp(train_.GetPassengersNumPerCar(), 0, Math.Max(GetCapacity(), 0));
			getOffPassengersNum_ = Math.Min(train_.GetDownPassengersNumPerCar(), passengersNum_);
			eventPassengersNum_ = 0;
		}

		public void UpdatePaintInfo(int offsetX, int offsetY) {
			drawX_ = (int)x_ + offsetX;
			drawY_ = (int)y_ + offsetY - train_.GetHeight();
			depth_ = train_.GetDepth(0, 0) + (int)y_ - (int)train_.y_;
			MapChip chip = GetMapChip();
			if (chip != null) {
				depth_ = chip.depth_ + 3;
			}
		}

		/// 車両のいるマップチップ
		public MapChip GetMapChip() {
			Map map = train_.map_;
			if (train_.floor_ < 0) {
				return null;
			}
			return map.GetMapChip(train_.floor_, x_, y_);
		}

		/// 1人降ろす
		public void DownPassenger() {
			if (passengersNum_ <= 0) {
				return;
			}
			int charaIndex = -1;
			int flag = 0;
			if (eventPassengersNum_ > 0) {
				eventPassengersNum_--;
				if (train_.seasonEventSpecialCharaId_ != -1 && eventPassengersNum_ == 0) {
					charaIndex = train_.seasonEventSpecialCharaId_;
					flag = Human.FLAG_VIP;
				} else {
					charaIndex = train_.seasonEventCharaId_;
				}
			} else if (getOffPassengersNum_ > 0) {
				getOffPassengersNum_--;
			} else {
				return;
			}
			passengersNum_--;

			Map map = train_.map_;
			Platform platform = map.GetPlatform(train_.platformNo_);
			if (platform == null) {
				return;
			}
			if (map.allHumans_.Size() >= Human.NUM_MAX * 2 && flag == 0) {
				// 人が多すぎるときは姿を出さない
				return;
			}
			Human human = charaIndex == -1 ? apdat_.CreateHuman(map) : apdat_.CreateHuman(map, charaIndex);
			if (human == null) {
				return;
			}
			// ドアの位置に出す
			int[][] offsets = GetModel().doorOffsets_[GetPlaceInTrainSet()];
			int[] offset = offsets.Length > 0 ? offsets[Lib.Random(offsets.Length)] : new int[] { 0, 0 };
			int x = (int)x_ + offset[0];
			int y = (int)y_ + offset[1] + 12;
			human.floor_ = train_.floor_;
			human.flag_ |= Human.FLAG_ARRIVED | flag;
			human.SetPosition(x, y, platform.dir_ == 0 ? 0 : 2);
			human.GetOff(platform);
		}

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, index_);
			StreamUtil.WriteInt(stream, modelId_);
			StreamUtil.WriteFloat(stream, x_);
			StreamUtil.WriteFloat(stream, y_);
			StreamUtil.WriteInt(stream, passengersNum_);
			StreamUtil.WriteInt(stream, getOffPassengersNum_);
			StreamUtil.WriteInt(stream, eventPassengersNum_);
		}

		public void Deserialize(InputStream stream) {
			index_ = StreamUtil.ReadInt(stream);
			modelId_ = StreamUtil.ReadInt(stream);
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			passengersNum_ = StreamUtil.ReadInt(stream);
			getOffPassengersNum_ = StreamUtil.ReadInt(stream);
			eventPassengersNum_ = StreamUtil.ReadInt(stream);
		}
	} ///////// Car
}
