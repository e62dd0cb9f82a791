// 代役 (stand-in): kairo フレームワークの ConnectionException (通信失敗。status は HTTP ステータス、接続不能なら -1)。
namespace kairo.unity.net {

public class ConnectionException : System.Exception {
	private int status_;

	public ConnectionException(int status, string message) : base(message) {
		status_ = status;
	}

	public int GetStatus() {
		return status_;
	}
}

}
