/*
 * Holds an integer rectangle as an origin plus a size. It offers an inclusive point test, two
 * shifts that move the origin by the size minus one while keeping the size, and a fixed four-int
 * stream format.
 */
namespace ext.util {

	using Stream = java.io.OutputStream;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using InputStream = java.io.InputStream;

	public class Rect {
		public int x;
		public int y;
		public int width;
		public int height;

		public Rect() : this(0, 0, 0, 0) {
		}

		public Rect(Rect rect) : this(rect.x, rect.y, rect.width, rect.height) {
		}

		public Rect(int x, int y, int width, int height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(int x, int y) {
			// Both edges are inclusive. With x=10 and width=5, columns 10 through 14 match. A zero
			// or negative width or height matches no point.
			return x >= this.x && x <= this.x + width - 1 && y >= this.y && y <= this.y + height - 1;
		}

		/// <returns> 始点がこのRectのアンカーの位置に合うように始点を調整したRect </returns>
		public Rect ToUpLeftAnchor() {
			// The result ends where this one starts. For example, x=10 and width=4 give x=7, which
			// covers columns 7 through 10.
			return new Rect(x - width + 1, y - height + 1, width, height);
		}

		/// <returns> 終点がこのRectのアンカーの位置に合うように終点を調整したRect </returns>
		public Rect ToDownRightAnchor() {
			return new Rect(x + width - 1, y + height - 1, width, height);
		}

		/// <summary>
		/// Serialize writes the fields in the same order that Deserialize reads them. Changing
		/// either order alone breaks the round trip.
		/// </summary>
		public void Serialize(Stream stream) {
			StreamUtil.WriteInt(stream, x);
			StreamUtil.WriteInt(stream, y);
			StreamUtil.WriteInt(stream, width);
			StreamUtil.WriteInt(stream, height);
		}

		public void Deserialize(InputStream stream) {
			x = StreamUtil.ReadInt(stream);
			y = StreamUtil.ReadInt(stream);
			width = StreamUtil.ReadInt(stream);
			height = StreamUtil.ReadInt(stream);
		}
	}
}
