/*
 * Stores a long in ExSecureNumber storage, with setters that return the instance for chaining.
 */
using kairo.unity.util;

namespace ext.util {
	public sealed class ExLong : ExSecureNumber {
		public ExLong() : base(0) { }

		public ExLong(long value) : base(value) { }

		public ExLong Set(long value) {
			SetLong(value);
			return this;
		}

		/// <summary>
		/// Copies the current number into a new SecureLong, so later changes to the argument do not
		/// affect this instance.
		/// </summary>
		public ExLong Set(ExLong value) {
			SetLong(value.GetLong());
			return this;
		}

		public long Get() {
			return GetLong();
		}

		public void Add(long value) {
			Set(Get() + value);
		}
	}
}
