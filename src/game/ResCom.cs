namespace game
{
	/// <summary>
	/// 共通リソース (resCom_, レコード 3) のスプライト番号。
	/// </summary>
	public class ResCom
	{
		public enum Sebid
		{
			/// お客様リストの木（アニメーション）
			SEBID_TREE_CUSTOMER_LIST = 127,
		}
	}
}
