// 代役 (stand-in): Java 互換層の java.util.Vector<E>。順序を保つ可変長の列。
// Java の Vector と同じく各操作は同期する (読み込みスレッドと画面の更新とで共有されるため)。
using System.Collections;
using System.Collections.Generic;

namespace java.util {
	public class Vector<T> : IEnumerable<T> {
		// 要素は object として持つ (呼び出し側は List を List<object> として並べ替える)
		private List<object> list_;

		public Vector() {
			list_ = new List<object>();
		}

		public Vector(int initialCapacity) {
			list_ = new List<object>(initialCapacity);
		}

		// 中身の List (並べ替えなどに直接使われる)
		public List<object> List {
			get { return list_; }
		}

		public int Size() {
			lock (list_) { return list_.Count; }
		}

		public bool IsEmpty() {
			lock (list_) { return list_.Count == 0; }
		}

		public void Add(T e) {
			lock (list_) { list_.Add(e); }
		}

		public void AddElement(T e) {
			lock (list_) { list_.Add(e); }
		}

		public void InsertElementAt(T e, int index) {
			lock (list_) { list_.Insert(index, e); }
		}

		public T ElementAt(int index) {
			lock (list_) { return (T)list_[index]; }
		}

		public void SetElementAt(T e, int index) {
			lock (list_) { list_[index] = e; }
		}

		public T FirstElement() {
			lock (list_) { return (T)list_[0]; }
		}

		public T LastElement() {
			lock (list_) { return (T)list_[list_.Count - 1]; }
		}

		public bool Contains(T e) {
			lock (list_) { return list_.Contains(e); }
		}

		public int IndexOf(T e) {
			lock (list_) { return list_.IndexOf(e); }
		}

		// 最初に見つかった e を取り除く。取り除けたら true
		public bool Remove(T e) {
			lock (list_) { return list_.Remove(e); }
		}

		// 最初に見つかった e を取り除く。取り除けたら true
		public bool RemoveElement(T e) {
			lock (list_) { return list_.Remove(e); }
		}

		public void RemoveElementAt(int index) {
			lock (list_) { list_.RemoveAt(index); }
		}

		public void RemoveAllElements() {
			lock (list_) { list_.Clear(); }
		}

		public void Clear() {
			lock (list_) { list_.Clear(); }
		}

		public void CopyInto(T[] anArray) {
			lock (list_) { for (int i = 0; i < list_.Count; i++) { anArray[i] = (T)list_[i]; } }
		}

		public T[] ToArray() {
			lock (list_) { T[] ary = new T[list_.Count]; CopyInto(ary); return ary; }
		}

		public IEnumerator<T> GetEnumerator() {
			foreach (object e in list_) {
				yield return (T)e;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return list_.GetEnumerator();
		}

		// 型付きの Vector を型なしの Vector として扱う (Java の raw type への代入にあたる)。
		// 型なしの Vector は Vector<object> なので、要素を写した Vector を返す。
		public static implicit operator Vector(Vector<T> v) {
			if (v == null) {
				return null;
			}
			Vector raw = new Vector();
			foreach (T e in v.ToArray()) {
				raw.Add(e);
			}
			return raw;
		}
	}
}
