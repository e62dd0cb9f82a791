// 代役 (stand-in): kairo フレームワークの FastMath (角度は度)。
namespace kairo.unity.util {

public static class FastMath {
	public static float Sin(int degree) {
		return (float)System.Math.Sin(degree * System.Math.PI / 180.0);
	}

	public static float Cos(int degree) {
		return (float)System.Math.Cos(degree * System.Math.PI / 180.0);
	}
}

}
