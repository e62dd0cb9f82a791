/*
 * Keeps one long inside a SecureLong that SetLong replaces on every write; subclasses narrow it to
 * their own type.
 */
using kairo.unity.util;

namespace ext.util {
	// SecureLong 型で数値を管理するクラス.
	public abstract class ExSecureNumber {
		private SecureLong value_;

		public ExSecureNumber(long value) {
			SetLong(value);
		}
		
		public override string ToString() {
			return "" + GetLong();
		}

		internal void SetLong(long value) {
			value_ = new SecureLong(value);
		}

		internal long GetLong() {
			return value_.Get();
		}

		/// <summary>
		/// Hashing uses the base object implementation, not the stored number.
		/// </summary>
		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}
}
