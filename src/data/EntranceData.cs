using ext.util;
using game;
using form;

namespace data
{
	/// <summary>
	/// エントランスデータ
	/// </summary>
	public class EntranceData : BaseData
	{
		/// <summary>
		/// 名称
		/// </summary>
		public string name_;
		/// <summary>
		/// 行き先マップID
		/// </summary>
		public int mapId_;
		/// <summary>
		/// 人を出す向き
		/// </summary>
		public int dir_;

		public override void Load (ext.util.StringArrayStream sa)
		{
			// Columns are read in row order: id, name, map id, direction.
			id_ = sa.GetInt ();
			name_ = sa.GetString ();
			mapId_ = sa.GetInt ();
			dir_ = sa.GetInt ();
		}
	}
}
