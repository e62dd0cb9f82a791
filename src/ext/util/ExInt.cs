/*
 * Stores an int in the long-based ExSecureNumber storage and narrows it back on read.
 */
using kairo.unity.util;

namespace ext.util {
	public sealed class ExInt : ExSecureNumber {
		public ExInt() : base(0) { }

		public ExInt(int value) : base(value) { }

		public void Set(int value) {
			SetLong(value);
		}

		public int Get() {
			return (int)GetLong();
		}

		public void Add(int value) {
			// This is int addition, so in an unchecked context it wraps past int.MaxValue.
			Set(Get() + value);
		}
	}
}
