// 代役 (stand-in): kairo フレームワークの ImageAtlasManager。読み込んだ画像のアトラスを数える。
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class ImageAtlasManager
	{
		private static ImageAtlasManager instance_;

		private List<ImageAtlas> atlases_ = new List<ImageAtlas>();

		public static ImageAtlasManager GetInstance()
		{
			if (instance_ == null) {
				instance_ = new ImageAtlasManager();
			}
			return instance_;
		}

		internal void Add(Image image, string hint)
		{
			atlases_.Add(new ImageAtlas(image, hint));
		}

		public int GetAtlasCount()
		{
			return atlases_.Count;
		}

		public ImageAtlas GetAtlas(int index)
		{
			return atlases_[index];
		}
	}
}
