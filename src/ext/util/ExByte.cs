/*
 * Stores an sbyte in the long-based ExSecureNumber storage and narrows it back on read.
 */
namespace ext.util {
	public sealed class ExByte : ExSecureNumber {
		public ExByte() : base(0) { }

		public ExByte(sbyte value) : base(value) { }

		public void Set(sbyte value) {
			SetLong(value);
		}

		public sbyte Get() {
			return (sbyte)GetLong();
		}

		public void Add(sbyte value) {
			// The sum is cast to sbyte, so in an unchecked context 127 + 1 becomes -128.
			Set((sbyte)(Get() + value));
		}
	}
}
