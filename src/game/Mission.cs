namespace game {
	/// <summary>
	/// 今日のミッション。MissionManager が返す data.MissionData をそのまま読むための型。
	/// </summary>
	public class Mission {
		/// ミッションの種類（MissionData.TYPE_*）
		public int type_;
		/// 元のデータ
		public data.MissionData data_;

		public Mission(data.MissionData data) {
			data_ = data;
			type_ = data.type_;
		}

		public static implicit operator Mission(data.MissionData data) {
			return data == null ? null : new Mission(data);
		}
	} ///////// Mission
}
