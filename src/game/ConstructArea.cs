using ext.util;

namespace game
{
	/// <summary>
	/// 工事中のエリア（ホーム・フロアの追加と延長）。
	/// frame_ が FRAME_MAX に達すると Map.CompleteExpandConstruct で完成する。
	/// </summary>
	public class ConstructArea
	{
		/// 工事の種類：エリアの追加
		public const int TYPE_ADD = 0;
		/// 工事の種類：エリアの延長
		public const int TYPE_EXPAND = 1;

		/// 完成までのフレーム数
		public const int FRAME_MAX = 2000;

		/// TYPE_ADD / TYPE_EXPAND
		public int type_;
		/// ExpandableArea.TYPE_PLATFORM / TYPE_FLOOR_AREA
		public int areaType_;
		public int floor_;
		public int areaId_;
		/// 追加ならホームの向き、延長なら延長する方向
		public int dir_;
		public int frame_;
		/// 工事範囲（左上基準）
		public Rect rect_;

		public ConstructArea(int type, int areaType, int floor, int areaId, int dir, Rect rect)
		{
			type_ = type;
			areaType_ = areaType;
			floor_ = floor;
			areaId_ = areaId;
			dir_ = dir;
			rect_ = rect;
			frame_ = 0;
		}
	}
}
