// 代役 (stand-in): kairo フレームワークの ResourceManager。素材パック (画像, スプライトシート, 音) を読み、空の代わりの素材を並べる。
// パックは UTF-8 のテキストで 1 行 1 項目 (# で始まる行と空行は読み飛ばす):
//   img <w> <h> [<text>]           その大きさの空の画像を img[] に足す。text があれば文字 text を表す画像 (描くと文字列として記録される)
//   seb                            新しい Seb を seb[] に足す
//   frame                          今の Seb に新しいフレームを足す
//   sp <i0> <i1> ...               今のフレームにスプライト (int[]: 列は Seb.cs の先頭) を 1 つ足す
//   again                          今の Seb のフレームの並びをもう一度足す
//   copy <count> <from>            count 個の Seb を足す。フレームは seb[from] と同じ
//   sebs <count> <frames> <w> <h>  count 個の Seb を足す。各フレームは img 0 の (0,0) から w x h を中心に描くスプライト 1 つ
//   glyphs <w> <h> <chars>         文字画像の Seb (数字など) を 1 つ足す。chars の i 文字目がフレーム i で、その文字を表す w x h の画像
//                                  (img[] の末尾に足す) を左上 (0,0) から描くスプライト 1 つ。'_' は文字を表さない空のフレーム
//   snd <name>                     音を sound[] に足す
using System.Collections.Generic;
using kairo.unity.io;

namespace kairo.unity.ui
{
	public class ResourceManager
	{
		public Image[] img = new Image[0];
		public Seb[] seb = new Seb[0];
		public SoundBase[] sound = new SoundBase[0];

		/** パックの中の情報ファイル名 (画像, Seb, 音 …)。ここではパック形式 1 つなので使わない */
		private string[] names_;
		private int recordNameBits_;

		public ResourceManager(string imgInf, string sebInf, string sndInf, string name3, string name4, string name5, string name6)
		{
			names_ = new string[] { imgInf, sebInf, sndInf, name3, name4, name5, name6 };
		}

		/** レコード名の付け方 (ビット) を決める */
		public ResourceManager SetRecordNameBits(int bits)
		{
			recordNameBits_ = bits;
			return this;
		}

		/** パックを読む */
		public void Load(byte[] data, int flag)
		{
			List<Image> imgs = new List<Image>(img);
			List<Seb> sebs = new List<Seb>(seb);
			List<SoundBase> sounds = new List<SoundBase>(sound);
			Seb cur = null;
			List<int[]> frame = null;
			string text = System.Text.Encoding.UTF8.GetString(data);
			foreach (string raw in text.Split('\n')) {
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) {
					continue;
				}
				string[] f = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
				switch (f[0]) {
					case "img":
						AddImage(imgs, int.Parse(f[1]), int.Parse(f[2]), f.Length > 3 ? f[3] : null);
						break;
					case "seb":
						EndFrame(cur, frame);
						frame = null;
						cur = new Seb(this);
						sebs.Add(cur);
						break;
					case "frame":
						EndFrame(cur, frame);
						frame = new List<int[]>();
						break;
					case "sp":
						int[] sp = new int[f.Length - 1];
						for (int i = 0; i < sp.Length; i++) {
							sp[i] = int.Parse(f[i + 1]);
						}
						frame.Add(sp);
						break;
					case "again":
						EndFrame(cur, frame);
						frame = null;
						for (int i = 0, n = cur.GetMaxFrame(); i < n; i++) {
							cur.AddFrame(cur.GetSprites(i));
						}
						break;
					case "copy":
						EndFrame(cur, frame);
						frame = null;
						cur = null;
						for (int i = int.Parse(f[1]); i > 0; i--) {
							Seb from = sebs[int.Parse(f[2])], c = new Seb(this);
							for (int j = 0; j < from.GetMaxFrame(); j++) {
								c.AddFrame(from.GetSprites(j));
							}
							sebs.Add(c);
						}
						break;
					case "sebs":
						EndFrame(cur, frame);
						frame = null;
						cur = null;
						int count = int.Parse(f[1]);
						int frames = int.Parse(f[2]);
						int w = int.Parse(f[3]);
						int h = int.Parse(f[4]);
						for (int i = 0; i < count; i++) {
							Seb s = new Seb(this);
							for (int j = 0; j < frames; j++) {
								s.AddFrame(new int[][] { new int[] { 0, 0, 0, 0, w, h, -w / 2, -h / 2, 0 } });
							}
							sebs.Add(s);
						}
						break;
					case "glyphs":
						EndFrame(cur, frame);
						frame = null;
						cur = null;
						Seb g = new Seb(this);
						int gw = int.Parse(f[1]);
						int gh = int.Parse(f[2]);
						foreach (char c in f[3]) {
							g.AddFrame(new int[][] { new int[] { 0, imgs.Count, 0, 0, gw, gh, 0, 0, 0 } });
							AddImage(imgs, gw, gh, c == '_' ? null : c.ToString());
						}
						sebs.Add(g);
						break;
					case "snd":
						sounds.Add(new SoundBase(f.Length > 1 ? f[1] : "snd" + sounds.Count));
						break;
				}
			}
			EndFrame(cur, frame);
			img = imgs.ToArray();
			seb = sebs.ToArray();
			sound = sounds.ToArray();
		}

		private static void AddImage(List<Image> imgs, int w, int h, string text)
		{
			Image image = new Image(w, h, "img" + imgs.Count, text);
			imgs.Add(image);
			ImageAtlasManager.GetInstance().Add(image, image.GetName());
		}

		private static void EndFrame(Seb cur, List<int[]> frame)
		{
			if (cur != null && frame != null) {
				cur.AddFrame(frame.ToArray());
			}
		}

		/** 名前の素材ファイル (出力先の res/) を読む */
		public void Load(string name, int flag)
		{
			Load(Storage.Read(3, false, name), flag);
		}

		/** 読み込みを始める (ここではその場で読み終える) */
		public void LoadStart(byte[] data, int flag)
		{
			Load(data, flag);
		}

		public void Dispose()
		{
			Dispose(false);
		}

		/** 素材を手放す。sound なら音も止めて捨てる */
		public void Dispose(bool sound)
		{
			foreach (Image i in img) {
				if (i != null) {
					i.Dispose();
				}
			}
			if (sound) {
				foreach (SoundBase s in this.sound) {
					if (s != null) {
						s.Dispose();
					}
				}
			}
		}

		/** 画像を使う印を付ける (アトラスに残す) */
		public void UseAllImages()
		{
			foreach (Image i in img) {
				if (i != null) {
					i.Use();
				}
			}
		}

		public void UnuseAllImages()
		{
			foreach (Image i in img) {
				if (i != null) {
					i.Unuse();
				}
			}
		}

		// ---- 描画 ----
		public void DrawSeb(Graphics g, float x, float y, int seb)
		{
			DrawSeb(g, x, y, seb, 0, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int seb, int frame)
		{
			DrawSeb(g, x, y, seb, frame, -1);
		}

		/** フレームは数を超えたら巡回する。layer -1 は全レイヤー */
		public void DrawSeb(Graphics g, float x, float y, int seb, int frame, int layer)
		{
			Seb s = this.seb[seb];
			if (s.GetMaxFrame() == 0) {
				return;
			}
			s.DrawFrame(g, x, y, img, frame % s.GetMaxFrame(), layer);
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int seb, int anchor)
		{
			DrawSebAnchor(g, x, y, seb, 0, anchor);
		}

		/** 囲む矩形がアンカーの位置に来るように描く */
		public void DrawSebAnchor(Graphics g, float x, float y, int seb, int frame, int anchor)
		{
			Seb s = this.seb[seb];
			if (s.GetMaxFrame() == 0) {
				return;
			}
			frame %= s.GetMaxFrame();
			short[] r = s.GetBoundingRect(frame);
			int[] p = Graphics.GetAnchorPosition((int)x, (int)y, r[2], r[3], anchor);
			s.DrawFrame(g, p[0] - r[0], p[1] - r[1], img, frame, -1);
		}
	}
}
