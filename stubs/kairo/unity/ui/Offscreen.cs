// 代役 (stand-in): kairo フレームワークの Offscreen (画面外に描いて画像にするカメラ)。画素は作らず、描画の委譲先を呼ぶだけ。
// Render は一度だけすぐ呼ぶ。CreateOffscreen で作ったものは、毎フレームの描画の前に動的描画 (dynamic) を呼び、
// その中で RenderStatics が呼ばれたら静的描画 (statics) を呼ぶ。ここで描いた文字列は画面の文字として記録しない。
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Offscreen
	{
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);
		public delegate void LayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filter);

		private static List<Offscreen> live_ = new List<Offscreen>();

		private RenderMethod dynamic_;
		private RenderMethod statics_;
		private Graphics graphics_;
		private bool empty_ = true;
		private int[] staticsTransform_ = new int[3];
		private float[] staticsScale_ = { 1f, 1f };
		private int depth_;

		public UnityEngine.GameObject gameObject;
		public Image Image { get; private set; }
		/** まだ一度も描かれていない */
		public bool IsEmpty {
			get { return empty_; }
		}

		private Offscreen(Image image, RenderMethod dynamic, RenderMethod statics)
		{
			Image = image;
			dynamic_ = dynamic;
			statics_ = statics;
			graphics_ = new Graphics();
			graphics_.SetRecording(false);
			gameObject = new UnityEngine.GameObject("Offscreen");
			gameObject.AddComponent<UnityEngine.Camera>();
		}

		/** image に一度描く */
		public static void Render(Image image, RenderMethod method)
		{
			Offscreen o = new Offscreen(image, method, null);
			o.RenderDynamic();
		}

		/** 毎フレーム描くオフスクリーンを作る */
		public static Offscreen CreateOffscreen(RenderMethod dynamic, RenderMethod statics, LayoutMethod layout, int depth)
		{
			int w;
			int h;
			Image.Format format;
			Image.Filter filter;
			layout(out w, out h, out format, out filter);
			Offscreen o = new Offscreen(Image.CreateImage(w, h, format, filter), dynamic, statics);
			o.depth_ = depth;
			live_.Add(o);
			return o;
		}

		/** 生きているオフスクリーンを描く (毎フレーム) */
		internal static void RenderAll()
		{
			foreach (Offscreen o in live_.ToArray()) {
				o.RenderDynamic();
			}
		}

		private void RenderDynamic()
		{
			if (dynamic_ != null && dynamic_(graphics_, this)) {
				empty_ = false;
			}
		}

		/** 静的な部分を描き直す */
		public void RenderStatics()
		{
			if (statics_ != null && statics_(graphics_, this)) {
				empty_ = false;
			}
		}

		/** 静的な部分のずらしと拡大 */
		public void SetStaticsTransform(int dx, int dy, int rotate, float scaleX, float scaleY)
		{
			staticsTransform_ = new int[] { dx, dy, rotate };
			staticsScale_ = new float[] { scaleX, scaleY };
		}

		public void Dispose()
		{
			live_.Remove(this);
			if (Image != null) {
				Image.Dispose();
			}
		}
	}
}
