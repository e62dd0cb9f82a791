// 代役 (stand-in): kairo フレームワークの FastVector (型を問わない可変長配列の基底)。
namespace kairo.unity.util {

public abstract class FastVector {
	public abstract int Size();
}

}
