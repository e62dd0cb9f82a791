// 代役 (stand-in): kairo フレームワークの Vector2D (整数の 2 次元ベクトル)。
namespace kairo.unity.core {

public class Vector2D {
	public int x_;
	public int y_;

	public Vector2D(int x, int y) {
		x_ = x;
		y_ = y;
	}
}

}
