// 代役 (stand-in): kairo フレームワークの Image。画素は持たない空の画像で、大きさ (PNG ならヘッダの幅と高さ) と名前だけを持つ。
// 数字などの文字画像は、表す文字列 (text) も持つ (Graphics はそれを描いた文字列として記録する)。
namespace kairo.unity.ui
{
	public class Image
	{
		public enum Format
		{
			AUTO,
			RGB_565,
			FORMAT_RGB_565,
			RGBA8888,
		}

		public enum Filter
		{
			AUTO,
			NONE,
			NEAREST,
		}

		private static int sourceImageValidateFrames_;

		private int width_;
		private int height_;
		private string name_;
		private string text_;
		private bool disposed_;
		private bool used_ = true;

		internal Image(int width, int height, string name, string text = null)
		{
			width_ = width;
			height_ = height;
			name_ = name;
			text_ = text;
		}

		public static Image CreateImage(int width, int height, Format format)
		{
			return new Image(width, height, "offscreen");
		}

		public static Image CreateImage(int width, int height, Format format, Filter filter)
		{
			return new Image(width, height, "offscreen");
		}

		public static Image Load(byte[] data)
		{
			return Load(data, Format.AUTO, Filter.AUTO);
		}

		/** PNG なら IHDR の幅と高さを読む (それ以外は 1x1) */
		public static Image Load(byte[] data, Format format, Filter filter)
		{
			int w = 1;
			int h = 1;
			if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
				w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			return new Image(w, h, "image");
		}

		/** 元画像を保つフレーム数 */
		public static void SetSourceImageValidateFrames(int frames)
		{
			sourceImageValidateFrames_ = frames;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public string GetName()
		{
			return name_;
		}

		/** 表す文字列 (文字画像でなければ null) */
		internal string GetText()
		{
			return text_;
		}

		internal void Use()
		{
			used_ = true;
		}

		/** 使っていない印を付ける */
		public void Unuse()
		{
			used_ = false;
		}

		public void Dispose()
		{
			disposed_ = true;
		}
	}
}
