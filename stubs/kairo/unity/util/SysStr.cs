// 代役 (stand-in): kairo フレームワークの SysStr (sysSave_.strs の添字の名前)。エラーログは strs[2] (SpForm が "err=" で表示する)。
namespace kairo.unity.util {

public enum SysStr {
	ERROR_LOG = 2,
}

}
