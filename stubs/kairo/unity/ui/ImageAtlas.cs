// 代役 (stand-in): kairo フレームワークの ImageAtlas。画像をまとめた 1 枚 (ここでは 1 画像 = 1 アトラス) とその情報。
namespace kairo.unity.ui
{
	public class ImageAtlas
	{
		private Image image_;
		private string hint_;

		internal ImageAtlas(Image image, string hint)
		{
			image_ = image;
			hint_ = hint;
		}

		public Image GetImage()
		{
			return image_;
		}

		/** 次回の配置の手がかり (保存される) */
		public string GetHint()
		{
			return hint_;
		}

		/** 使用ピクセル, 全ピクセル, 画像の最大辺, 画像数, 画像枠数 */
		public void GetAtlasInfo(out int pixelX, out int pixelY, out int imageMaxSize, out int imageInfoCount, out int imageInfoNum)
		{
			pixelX = image_.GetWidth() * image_.GetHeight();
			pixelY = pixelX;
			imageMaxSize = System.Math.Max(image_.GetWidth(), image_.GetHeight());
			imageInfoCount = 1;
			imageInfoNum = 1;
		}
	}
}
