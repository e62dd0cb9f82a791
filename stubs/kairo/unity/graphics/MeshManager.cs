// 代役 (stand-in): kairo フレームワークの MeshManager。メッシュ描画の奥行きを保つ (描画はしない)。
namespace kairo.unity.graphics
{
	public class MeshManager
	{
		private int depth_;
		private int depthLayer_;

		public void SetDepthLayer(int layer)
		{
			depthLayer_ = layer;
		}

		public void SetDepth(int depth, bool reset)
		{
			depth_ = depth;
		}
	}
}
