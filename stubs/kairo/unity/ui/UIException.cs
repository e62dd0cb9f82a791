// 代役 (stand-in): kairo フレームワークの UIException。画面まわりの失敗を状態コード付きで知らせる例外。
namespace kairo.unity.ui
{
	public class UIException : System.Exception
	{
		private int status_;

		public UIException(int status, string message) : base(message)
		{
			status_ = status;
		}

		public int GetStatus()
		{
			return status_;
		}
	}
}
