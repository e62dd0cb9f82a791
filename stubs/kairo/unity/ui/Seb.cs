// 代役 (stand-in): kairo フレームワークの Seb (スプライトシート)。フレームの並びで、各フレームはスプライト (レイヤー) の並び。
//
// スプライトは int[] で、列は呼び出し側の読み方から決まる (SebDefaultSpriteColumn):
//   [0] ID          スプライトの番号 (描画には使わない)
//   [1] IMAGE       ResourceManager.img の番号。-1 は「表示しない」。マップチップ (ChipModel) では -99 が来訪点、
//                   -2 が経路の節点の印で、そのときは [6],[7] が位置、[2] が付加値
//   [2] SPR_X       画像の切り出し位置 x
//   [3] SPR_Y       画像の切り出し位置 y
//   [4] SPR_WIDTH   切り出す幅
//   [5] SPR_HEIGHT  切り出す高さ
//   [6] OFFSET_X    描画位置のずれ x (Seb の原点から)
//   [7] OFFSET_Y    描画位置のずれ y
//   [8] FLIP        1 なら左右反転
// (Extensions.DrawSebImg: g.DrawImage(img[sp[1]], x + sp[6], y + sp[7], sp[2], sp[3], sp[4], sp[5]))
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Seb
	{
		private ResourceManager manager_;
		private List<int[][]> frames_ = new List<int[][]>();
		private int curFrame_;

		internal Seb(ResourceManager manager)
		{
			manager_ = manager;
		}

		internal void AddFrame(int[][] sprites)
		{
			frames_.Add(sprites);
		}

		public ResourceManager GetManager()
		{
			return manager_;
		}

		public int GetMaxFrame()
		{
			return frames_.Count;
		}

		/** レイヤー数 (フレームの中で最も多いスプライト数) */
		public int GetLayersNum()
		{
			int n = 0;
			foreach (int[][] f in frames_) {
				if (f.Length > n) {
					n = f.Length;
				}
			}
			return n;
		}

		public int[][] GetSprites(int frame)
		{
			return frames_[frame];
		}

		public int[] GetSprite(int frame, int layer)
		{
			int[][] f = frames_[frame];
			return layer < f.Length ? f[layer] : null;
		}

		// ---- 再生中のフレーム ----
		public int GetCurFrame()
		{
			return curFrame_;
		}

		public void SetCurFrame(int frame)
		{
			curFrame_ = frame;
		}

		/** 1 コマ進める (最後の次は先頭) */
		public void Frame()
		{
			if (frames_.Count > 0) {
				curFrame_ = (curFrame_ + 1) % frames_.Count;
			}
		}

		/** 表示されるスプライトを囲む矩形 {x, y, w, h} (原点からの相対) */
		public short[] GetBoundingRect(int frame)
		{
			int l = int.MaxValue;
			int t = int.MaxValue;
			int r = int.MinValue;
			int b = int.MinValue;
			foreach (int[] sp in frames_[frame]) {
				if (sp == null || sp[1] < 0) {
					continue;
				}
				l = System.Math.Min(l, sp[6]);
				t = System.Math.Min(t, sp[7]);
				r = System.Math.Max(r, sp[6] + sp[4]);
				b = System.Math.Max(b, sp[7] + sp[5]);
			}
			if (l == int.MaxValue) {
				return new short[4];
			}
			return new short[] { (short)l, (short)t, (short)(r - l), (short)(b - t) };
		}

		public int[] GetBoundingRect()
		{
			short[] s = GetBoundingRect(curFrame_);
			return new int[] { s[0], s[1], s[2], s[3] };
		}

		// ---- 描画 ----
		/** 再生中のフレームを描く (layer -1 は全レイヤー) */
		public void Draw(Graphics g, float x, float y, Image[] imgs)
		{
			DrawFrame(g, x, y, imgs, curFrame_, -1);
		}

		public void Draw(Graphics g, float x, float y, Image[] imgs, int layer)
		{
			DrawFrame(g, x, y, imgs, curFrame_, layer);
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] imgs, int frame)
		{
			DrawFrame(g, x, y, imgs, frame, -1);
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] imgs, int frame, int layer)
		{
			int[][] f = frames_[frame];
			for (int i = 0; i < f.Length; i++) {
				int[] sp = f[i];
				if ((layer != -1 && i != layer) || sp == null || sp[1] < 0) {
					continue;
				}
				g.SetFlipMode(sp.Length > 8 ? sp[8] : 0);
				g.DrawImage(imgs[sp[1]], x + sp[6], y + sp[7], sp[2], sp[3], sp[4], sp[5]);
				g.SetFlipMode(0);
			}
		}
	}
}
