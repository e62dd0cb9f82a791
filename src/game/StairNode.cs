/*
 * Pairs a stair with a direction stored as a signed byte, saving and loading the stair's full
 * record followed by that byte.
 */
using java.io;
using kairo.unity.util;

namespace game {
	public class StairNode {
		public Stair stair_;
		public sbyte dir_;

		public StairNode() {}

		public StairNode(Stair stair, int dir) {
			stair_ = stair;
			dir_ = (sbyte) dir;
		}

		public void Serialize(OutputStream stream) {
			stair_.Serialize(stream);
			StreamUtil.WriteByte(stream, dir_);
		}

		public void Deserialize(InputStream stream) {
			stair_ = new Stair();
			stair_.Deserialize(stream);
			dir_ = StreamUtil.ReadByte(stream);
		}
	} ///////// StairNode
}
