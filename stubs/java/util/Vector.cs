// 代役 (stand-in): Java 互換層の型なし java.util.Vector (Java の raw type)。要素は object。
// コードは `(Vector<object>)v` と読み替えて使うので Vector<object> そのものとして置く。
namespace java.util {
	public class Vector : Vector<object> {
	}
}
