// 代役 (stand-in): kairo フレームワークの FastVector<T> (List<T> による可変長配列)。
using System.Collections.Generic;

namespace kairo.unity.util {

public class FastVector<T> : FastVector {
	private List<T> list_ = new List<T>();

	public override int Size() {
		return list_.Count;
	}

	public void Add(T item) {
		list_.Add(item);
	}

	public bool Contains(T item) {
		return list_.Contains(item);
	}

	public T ElementAt(int index) {
		return list_[index];
	}

	public void SetElementAt(T item, int index) {
		list_[index] = item;
	}

	public void RemoveElementAt(int index) {
		list_.RemoveAt(index);
	}

	public void RemoveElement(T item) {
		list_.Remove(item);
	}

	// 全要素を外す (確保した領域は残す)
	public void RemoveAllElementsKeep() {
		list_.Clear();
	}
}

}
