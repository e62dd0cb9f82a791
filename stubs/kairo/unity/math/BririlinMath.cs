// 代役 (stand-in): kairo フレームワークの BririlinMath (矩形の当たり判定、整数の累乗)。
namespace kairo.unity.math {

public static class BririlinMath {
	// 2 つの矩形が重なるか
	public static bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2) {
		return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
	}

	// 点が矩形の中にあるか
	public static bool CheckHitPointRect(int px, int py, int rx, int ry, int rw, int rh) {
		return rx <= px && px < rx + rw && ry <= py && py < ry + rh;
	}

	public static int Pow(int value, int n) {
		int r = 1;
		for (int i = 0; i < n; i++) {
			r *= value;
		}
		return r;
	}
}

}
