// 代役 (stand-in): kairo フレームワークの NotPermitException (端末の権限が無い時の例外)。
namespace kairo.unity.util {

public class NotPermitException : System.Exception {
}

}
