/*
 * Draws the on-screen button pad around or over the game view and turns its touches into key
 * presses and debug actions. Each frame, Draw paints background strips, then calls AddTouch once
 * per button; AddTouch draws the button and its label and registers a hit rectangle through
 * AddTouchComponent. OnTouchEvent later gets events for those components by id and forwards them
 * to the canvas as key down, key up or click, or toggles state held in this object. Button
 * geometry comes from a COMPONENTS row per ID_ value, which points into TEXTURES rows that give
 * source rectangles. Load must fill the shared images before any drawing, and mode_ picks the
 * plain, full or overlap layout.
 */
using System;
using java.lang;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using kairo.common.cfg;
using form;

namespace surface {
	//ゲームパッド
	public class GamePad : SurfaceBase {
		/// <summary>
		/// Row indexes into TEXTURES; COMPONENTS columns C_TEX, C_TEX_ON and C_TEX_HIDE hold these
		/// values.
		/// </summary>
		internal const int TEX_BG_HIDE1 = 0;
		internal const int TEX_BG_HIDE2_TOP = 1;
		internal const int TEX_BG_HIDE2_BOTTOM = 2;
		internal const int TEX_BUTTON = 3;
		internal const int TEX_BUTTON_L = 4;
		internal const int TEX_BUTTON_H = 5;
		internal const int TEX_SBUTTON = 6;
		internal const int TEX_SBUTTON_L = 7;
		internal const int TEX_SBUTTON_H = 8;
		internal const int TEX_BRIRILIN1 = 9;
		internal const int TEX_BRIRILIN2 = 10;
		internal const int TEX_COPYLIGHT = 11;
		internal const int TEX_COPYLIGHT_EN = 12;
		internal const int TEX_PAD_ON = 13;
		internal const int TEX_PAD_OFF = 14;
		internal const int TEX_SOFT1_FRAME = 15;
		internal const int TEX_SOFT2_FRAME = 16;

		/// <summary>
		/// Column indexes of a TEXTURES row: source image, draw offset x/y, source u/v, and
		/// width/height.
		/// </summary>
		internal const int T_IMG = 0;
		internal const int T_X = 1;
		internal const int T_Y = 2;
		internal const int T_U = 3;
		internal const int T_V = 4;
		internal const int T_W = 5;
		internal const int T_H = 6;

		/// <summary>
		/// Component ids; each is also the row index into COMPONENTS, so the ids must stay 0..18 in
		/// the same order as its 19 rows.
		/// </summary>
		internal const int ID_SOFT1 = 0;
		internal const int ID_SOFT2 = 1;
		internal const int ID_SOFT3 = 2;
		internal const int ID_SOFT4 = 3;
		internal const int ID_SOFTM = 4;
		internal const int ID_WEB = 5;
		internal const int ID_DEBUG = 6;
		internal const int ID_SKIP = 7;
		internal const int ID_DIALOG = 8;
		internal const int ID_HITTEST = 9;
		internal const int ID_SLOW = 10;
		internal const int ID_OPTION = 11;
		internal const int ID_LAYOUT = 12;
		internal const int ID_PAUSE = 13;
		internal const int ID_CAPTCHA = 14;
		internal const int ID_HIDE = 15;
		internal const int ID_TEXTRECT = 16;
		internal const int ID_PAD_ON = 17;
		internal const int ID_PAD_OFF = 18;

		/// <summary>
		/// Column indexes of a COMPONENTS row, in the order described inside that table.
		/// </summary>
		internal const int C_L = 0;
		internal const int C_R = 1;
		internal const int C_T = 2;
		internal const int C_B = 3;
		internal const int C_TEX = 4;
		internal const int C_TEX_ON = 5;
		internal const int C_TEX_HIDE = 6;

		/// <summary>
		/// Values for mode_; Draw and AddTouch branch on them.
		/// </summary>
		public const int MODE_FULL = 0;
		public const int MODE_PLAIN = 1;
		public const int MODE_OVERLAP = 2;

		/// <summary>
		/// Source images; TEXTURES column T_IMG is an index into this array and into IMAGE_WIDTH.
		/// </summary>
		internal static readonly string[] FILENAMES = new string[] {
			"keypad01.png", "keypad02.png"
		};

		/// <summary>
		/// Width each image is laid out for; if the loaded image is wider, DrawScaledImage scales
		/// u, v, w and h by the ratio (a 960-pixel keypad01 gives 2, so u 75 becomes 150).
		/// </summary>
		internal static readonly int[] IMAGE_WIDTH = new int[] {
			480, 320
		};

		/// <summary>
		/// One row per TEX_ constant. Offsets shift the drawn position (TEX_BUTTON_L at -5,-7 with
		/// 81x47 frames a 73x37 button), while w/h are in layout units.
		/// </summary>
		internal static readonly int[][] TEXTURES = new int[][] {
			new int[] { 1, 0, 0, 0, 0, 320, 65 },
			new int[] { 1, 0, 0, 0, 67, 320, 50 },
			new int[] { 1, 0, 0, 0, 118, 320, 90 },
			new int[] { 0, 0, 0, 1, 0, 73, 37 },
			new int[] { 0, -5, -7, 75, 0, 81, 47 },
			new int[] { 0, -1, 1, 237, 0, 73, 34 },
			new int[] { 0, 0, 0, 0, 37, 38, 20 },
			new int[] { 0, -5, -2, 320, 69, 41, 22 },
			new int[] { 0, -1, 0, 237, 35, 37, 17 },
			new int[] { 0, 0, 0, 432, 13, 21, 19 },
			new int[] { 0, 0, 0, 454, 13, 20, 19 },
			new int[] { 0, 0, 0, 432, 0, 52, 12 },
			new int[] { 0, 0, 0, 432, 53, 52, 12 },
			new int[] { 0, 0, 0, 432, 65, 22, 12 },
			new int[] { 0, 0, 0, 453, 65, 22, 12 },
			new int[] { 1, -1, 0, 320, 0, 85, 46 },
			new int[] { 1, 1, 0, 320, 46, 85, 46 },
		};

		/// <summary>
		/// Indexed by component id. The hit area is the pressed texture's rectangle grown by these
		/// margins, so a negative margin narrows it.
		/// </summary>
		internal static readonly int[][] COMPONENTS = new int[][] {
			/* マージン左,
			   マージン右,
			   マージン上,
			   マージン下,
			   テクスチャ配列のインデックス,
			   押された時のテクスチャ配列のインデックス(-1の場合は変更しない),
			   グレーアウト時のテクスチャ配列のインデックス(-1の場合は変更しない)
			 */
			new int[] {
				10, -7, 10, 10, 3, 4, 5
			},

			new int[] {
				-6, 10, 10, 10, 3, 4, 5
			},

			new int[] {
				10, -7, 10, 10, 3, 4, 5
			},

			new int[] {
				-6, 10, 10, 10, 3, 4, 5
			},

			new int[] {
				10, 10, 10, 10, 3, 4, 5
			},

			new int[] {
				10, -7, 10, 10, 3, 4, 5
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			},

			new int[] {
				1, 1, 0, 0, 6, 7, 8
			}
		};

		public static bool FULLMODE_ENABLE = false;

		//フルサイズのタッチパッドのサイズ
		public static int SIZE_FULL = 160;

		//プレーンモードのサイズ
		public static int SIZE_PLAIN = 65;

		//プレーンモードの最小サイズ
		public static int SIZE_PLAIN_MIN = 40;

		/// <summary>
		/// Left soft labels that mark the web layout; Draw compares them ignoring case.
		/// </summary>
		internal static readonly string[] WEB_NAMES = new string[] {
			"ｻｲﾄ", "site", "web"
		};

		//キャッシュ(String, Object[]{二次元配列, int[]})
		static System.Collections.Generic.Dictionary<string, Object[]> dicLabels_ =
			new System.Collections.Generic.Dictionary<string, Object[]> ();

		//-----------------------------------------------------
		//登録データ
		//-----------------------------------------------------
		//インスタンス
		internal static GamePad instance_;

		//アプリケーション
		internal IApplication app_;

		//描画管理
		internal Canvas canvas_;

		//エフェクトマネージャ
		internal TouchEffectManager effMan_;

		//画像
		internal static Image[] images_;

		//フォント
		internal Font font_;

		//タッチパネル範囲の描画
		internal bool visibleTouchRange_;

		//開始時刻
		internal long webTouchBegin_;
		/// <summary>
		/// Toggled by a long press on the pad on/off buttons in debug builds; when set, the debug
		/// button row is skipped.
		/// </summary>
		internal bool hideDebugButton_;

		//開始時刻(パッドON/OFF)
		internal long padTouchBegin_;

		/// <summary>
		/// Current debug button page; it cycles modulo optionPageMax_ and selects the buttons Draw
		/// lays out.
		/// </summary>
		internal int optionPage_;

		/// <summary>
		/// Page count; with 2 the option button alternates pages 0 and 1 and shows "1 / 2" or "2 /
		/// 2".
		/// </summary>
		internal int optionPageMax_ = 2;

		/// <summary>
		/// Either 0 or 1, flipped by the layout button; SetLayoutMode does not change it.
		/// </summary>
		internal int layoutMode_;

		/// <summary>
		/// When true, Draw hides the debug row and registers one invisible strip whose tap clears
		/// this flag again.
		/// </summary>
		internal bool hide_;

		/// <summary>
		/// Set on a touch of the first soft key and reset to 0 on release.
		/// </summary>
		internal long restoreTouchBegin_;

		//モード
		internal int mode_;


		//コンストラクタ
		GamePad () {
			// The constructor reads the application scale once, so the pad's scale is fixed when
			// GetInstance first runs.
			app_ = IApplication.GetCurrentApp ();
			canvas_ = kairo.unity.ui.Canvas.GetInstance ();

			effMan_ = TouchEffectManager.GetInstance ();

			//高さ240に合わせる
			float ratio = app_.GetScaleRatio(true);
			// Scales a 320-unit pad to the screen height that 240 game units take up; for example,
			// an app ratio of 200 gives ty1 = 480 and a pad ratio of 480*100/320 = 150.
			float ty1 = 240f * ratio / 100;

			//キャンバスの高さに合わせる
			float ty2 = 320f;
			SetScaleRatio(ty1 * 100 / ty2);

			// Resets the plain-mode size to its default each time an instance is built.
			SIZE_PLAIN = 65;

			font_ = new Font ();
			font_.SetSize (14);

			//プレーンモードにしておく
			mode_ = MODE_PLAIN;
		}

		//-----------------------------------------------------
		//static
		//-----------------------------------------------------
		private static String optionCacheLabel_;
		/// <summary>
		/// -1 never matches a page, so the first draw of the option button builds its label.
		/// </summary>
		private static int optionCachePage_ = -1;


		//ロード
		public static void  Load (kairo.unity.util.JarInflater jar) {
			// Any failure while reading the archive is swallowed, so some or all images may stay
			// null.
			try {
				//テクスチャ
				images_ = new Image[FILENAMES.Length];
				for (int i = 0; i < images_.Length; i++) {
					// A size of -1 means the file is absent; its slot stays null and nothing is
					// loaded for it.
					if (jar.GetSize (FILENAMES[i]) != -1) {
						images_[i] = Image.Load (jar.GetData (FILENAMES[i]));
					}
				}
			} catch (Exception) {
			}
		}

		//インスタンスの取得
		public static GamePad GetInstance () {
			// Lazy singleton with no locking; the first caller creates the instance.
			if (instance_ == null) {
				instance_ = new GamePad ();
			}
			return instance_;
		}

		//モードの取得
		public int GetMode () {
			return mode_;
		}

		//モードの設定(モードはプログラムから背景や予め変更しておく)
		public void SetMode (int mode) {
			mode_ = mode;
		}

		//ゲーム画面のサーフェイスか
		public override bool IsGameSurface () {
			return false;
		}


		//-----------------------------------------------------
		//private
		//-----------------------------------------------------
		//タッチ判定を登録する
		private void  AddTouch (Graphics g, float x, float y, int id) {
			// Shorthand for an enabled button whose touch value is 0.
			AddTouch (g, x, y, id, 0, true);
		}

		//タッチ判定を登録する
		private void  AddTouch (Graphics g, float x, float y, int id, int value) {
			AddTouch (g, x, y, id, value, true);
		}

		//タッチ判定を登録する
		private void  AddTouch (Graphics g, float x, float y, int id, int value, bool enable) {
			//レイアウト情報を取得する
			int[] layout = COMPONENTS[id];
			// Texture of the normal state; the hit-area step later replaces it with the pressed
			// texture.
			int[] texture = TEXTURES[layout[C_TEX]];

			//通常画像
			int imgId = layout[C_TEX];
			// The origin is saved here and restored in finally so that callers keep their own
			// translated coordinate system.
			int ox = 0;
			int oy = 0;

			//描画を行う場合
			if (g != null) {
				// The graphics origin is folded into x and y, which gives the hit rectangle and
				// the effect position absolute coordinates.
				ox = g.GetOriginX ();
				oy = g.GetOriginY ();

				x += ox;
				y += oy;

				g.SetOrigin (0, 0);
			}

			try {
				//押されている
				if (g != null) {
					//有効の場合
					if (enable) {
						//通常状態の描画
						DrawImage (g, x, y, imgId);

						//強調枠の描画
						if (CheckFirstTouch (id)) {
							if (layout[C_TEX_ON] != -1) {
								DrawImage (g, x, y, layout[C_TEX_ON]);
							}
						}
						//ラベルの指定
						String label = null;
						if (id == ID_SOFT1 || id == ID_WEB) {
							label = canvas_.GetSoftLabelL ();
						} else if (id == ID_SOFT2) {
							label = canvas_.GetSoftLabelR ();
						} else if (id == ID_SOFT3) {
							label = canvas_.GetSoftLabel (2);
						} else if (id == ID_SOFT4) {
							label = canvas_.GetSoftLabel (3);
						} else if (id == ID_DEBUG) {
							label = "debug|200,0,0";
						} else if (id == ID_SKIP) {
							label = "skip|255,255,255";
						} else if (id == ID_DIALOG) {
							label = "dialog|0,255,0,64";
						} else if (id == ID_HITTEST) {
							label = "hittest";
						} else if (id == ID_SLOW) {
							label = "slow|255,255,255";
						} else if (id == ID_OPTION) {
							// The page label string is rebuilt only when the page changes, not on
							// every frame.
							if (optionCachePage_ != optionPage_)
							{
								optionCacheLabel_ = (optionPage_ + 1) + " / " + optionPageMax_ + "|255,255,255|200,0,0,128";
							}
							optionCachePage_ = optionPage_;
							label = optionCacheLabel_;
						} else if (id == ID_LAYOUT) {
							label = "layout";
						} else if (id == ID_PAUSE) {
							if (FormManager.GetInstance ().IsPause ()) {
								label = "play";
							} else {
								label = "pause";
							}
						} else if (id == ID_CAPTCHA) {
							label = "captcha";
						} else if (id == ID_HIDE) {
							label = "hide";
						} else if (id == ID_TEXTRECT) {
							label = "text";
						} else if (id == ID_SOFTM) {
							label = canvas_.GetSoftLabel (2);
							if (label == null) {
								label = canvas_.GetSoftLabel (3);
							}
						}

						// The pad on/off glyph is drawn inside the small button, 10 right and 4
						// down.
						if (id == ID_PAD_ON) {
							DrawImage (g, x + 10, y + 4, 13);
						} else if (id == ID_PAD_OFF) {
							DrawImage (g, x + 10, y + 4, 14);
						}

						//ラベルがある場合
						if (label != null) {
							//キャッシュからの取得
							Object[] cachedLabel;
							// The cache is keyed by the whole label string, so each distinct label
							// is parsed only once and the static dictionary grows with every new
							// label seen.
							bool contains = dicLabels_.TryGetValue(label, out cachedLabel);
							if (!contains) {
								// Label format is text|textColor|backColor, where each color is
								// r,g,b or r,g,b,a; "dialog|0,255,0,64" yields the text "dialog",
								// green text and an empty second color.
								string[] split = label.Split (new char[] { '|' });
								string[][] spl = new string[split.Length][];
								int[] colors = new int[2];
								for (int i = 0; i < spl.Length; i++) {
									spl[i] = split[i].Split (new char[] { ',' });
									if (i > 0) {
										if (spl[i].Length == 3) {
											colors[i - 1] = Graphics.GetColorOfRGB (int.Parse(spl[i][0]), int.Parse(spl[i][1]), int.Parse(spl[i][2]));
										} else if (spl[i].Length == 4) {
											colors[i - 1] = Graphics.GetColorOfRGB (int.Parse(spl[i][0]), int.Parse(spl[i][1]), int.Parse(spl[i][2]), int.Parse(spl[i][3]));
										}
									}
								}
							
								//キャッシュ
								cachedLabel =
									dicLabels_[label] = new Object[] {
										spl, colors
									};
							}
							// Slot 0 holds the split parts (the first comma field of part 0 is the
							// text) and slot 1 holds two colors that stay 0 when a part is
							// missing.
							string[][] labels = (string[][])cachedLabel[0];
							int[] labelColors = (int[])cachedLabel[1];

							// Only the text before the first comma of the first part is shown.
							label = labels[0][0];

							//文字色の計算
							int labeColor = Graphics.GetColorOfRGB (255, 255, 255);
							// A color that is not positive keeps the default white text.
							if (0 < labelColors.Length) {
								if (labelColors[0] > 0) {
									labeColor = labelColors[0];
								}
							}

							//背景色の塗りつぶし
							if (1 < labelColors.Length) {
								// A background color is filled only if positive, and not while the
								// pressed frame is on show.
								if (labelColors[1] > 0) {
									// The fill sits one unit inside the texture's edges and is 3
									// units smaller, so the button border stays visible.
									if (!CheckFirstTouch (id) || layout[C_TEX_ON] == -1) {
										g.SetColor (labelColors[1]);
										g.FillRect (x + texture[T_X] + 1, y + texture[T_Y] + 1, texture[T_W] - 3, texture[T_H] - 3);
									}
								}
							}

							// Center of the button; for a small button (w 38, x 0) this is x+18,
							// and the text box is 60 wide starting 30 to the left of it.
							float labelX1 = x + ((texture[T_W] + texture[T_X]) / 2f) - 1;
							float labelY1 = y + ((texture[T_H] + texture[T_Y]) / 2f) - 1;

							if (id == ID_WEB) {
								// The web icon alternates textures 9 and 10 every 400 ms, and the
								// text is moved 12 right to make room for it.
								DrawImage (g, labelX1 - 27, labelY1 - 10, ((JSystem.CurrentTimeMillis () % 800 < 400)?9:10));
								labelX1 += 12;
							}

							//ラベル描画
							if (layout[C_TEX] == 6) {
								// Small-button labels use an 8-point font, pushed here and popped
								// after DrawText.
								Font smallFont = g.GetFont (null);
								smallFont.SetSize (8);
								g.PushFont (smallFont);
							}
							g.SetColor (labeColor);
							g.DrawText (Language.TranslateSoftLabel (label), (labelX1 - 30), labelY1, 60, 34);

							if (layout[C_TEX] == 6) {
								g.PopFont ();
							}
						}
					} else {
						//フルモードのSOFTMは無効状態部分を描画しない
						if (id != ID_SOFTM || mode_ != MODE_FULL) {
							//ペイントされている
							bool visible = !(layout[T_H] == -1);
							// Reads column 6 (T_H has the same value as C_TEX_HIDE), the grey-out
							// texture; the extra soft buttons show it only when their canvas label
							// exists.
							if (visible) {
								if (id == ID_SOFT3) {
									visible = (canvas_.GetSoftLabel (2) != null);
								} else if (id == ID_SOFT4) {
									visible = (canvas_.GetSoftLabel (3) != null);
								} else if (id == ID_SOFTM) {
									visible = (canvas_.GetSoftLabel (2) != null || canvas_.GetSoftLabel (3) != null);
								}
							}
							//ペイントされている場合
							if (visible) {
								DrawImage (g, x, y, layout[T_H]);
							}
						}
					}
				}

				//押されたときだけタッチ座標表示
				if (enable && layout[C_TEX_ON] != -1) {
					// The hit area uses the pressed texture so that it covers the highlight frame.
					texture = TEXTURES[layout[C_TEX_ON]];

					// For the first soft key (pressed texture 81x47 at -5,-7, margins 10,-7,10,10)
					// this gives w 89 and h 74, placed at x-15, y-17.
					float w = texture[T_W] + layout[C_L] + layout[C_R] - texture[T_X];
					float h = texture[T_H] + layout[C_T] + layout[C_B] - texture[T_Y];
					float px = x - layout[C_L] + texture[T_X];
					float py = y - layout[C_T] + texture[T_Y];

					TouchOption option = null;

					//ダイアログ
					if (id == ID_DIALOG) {
						// Dialog, and skip in full mode, ask for option 1 instead of the default.
						option = TouchOption.Create (1);
					}
					//フルの場合のスキップ
					if (id == ID_SKIP && mode_ == MODE_FULL) {
						option = TouchOption.Create (1);
					}

					//通常UI
					if (option == null) {
						option = TouchOption.Create ();
					}

					//NOセット
					if (mode_ != MODE_OVERLAP) {
						// Flag bit 2 is added in every mode except overlap.
						option.Flag (option.flag | 2);
					}

					String Rlabel = canvas_.GetSoftLabelR();
					FormBase frame = FormManager.GetInstance().GetTopForm();
					// In overlap mode, when the right label equals the shared label at index 3 and
					// the top form id is 3 or 4, the right hit area grows 10 left and 30 up.
					if (mode_ == MODE_OVERLAP && id == ID_SOFT2 && Rlabel.Equals(main.AppData.softLabels_[3])) {
						if (frame.GetId() == 4 || frame.GetId() == 3) {
							px -= 10;
							w += 10;
							py -= 30;
							h += 30;
						}
					}

					//判定追加
					TouchComponent tc;
					// The draw position is stored on the component so that OnTouchEvent can place
					// the press effect.
					if ((tc = AddTouchComponent (id, (int)px, (int)py, (int)w, (int)h, value, option)) != null) {
						tc.SetPaint ((int)x, (int)y);
					}
				}
			}
			finally {
				//原点を戻す
				if (g != null) {
					// Runs even if drawing throws, so the caller's origin is always put back.
					g.SetOrigin (ox, oy);
				}
			}
		}

		//-----------------------------------------------------
		//SurfaceBase
		//-----------------------------------------------------
		//イベントの発生
		protected override void OnTouchEvent (TouchEvent evt) {
			TouchComponent c = evt.component;
			FormManager fm = FormManager.GetInstance ();

			// Skip, dialog and slow share one rule: key down on type 0, or on type 13 when the key
			// is not already down and this is the first touch; key up on type 6 or 10.
			switch (c.id) {
			//フォワード
			case ID_SKIP:
				//タッチ
				if (evt.type == 0 || (evt.type == 13 && !canvas_.CheckKeyState (c.value) && CheckFirstTouch (c.id)))
				{
					canvas_.KeyDown (c.value, true);

				}
				//離したとき
				if (evt.type == 6 || evt.type == 10) {
					canvas_.KeyUp (c.value);
				}
				break;

			//ダイアログ
			case ID_DIALOG:
				//タッチ
				if (evt.type == 0 || (evt.type == 13 && !canvas_.CheckKeyState (c.value) && CheckFirstTouch (c.id)))
				{
					canvas_.KeyDown (c.value, true);

				}
				//離したとき
				if (evt.type == 6 || evt.type == 10) {
					canvas_.KeyUp (c.value);
				}
				break;

			//ヒットテスト
			case ID_HITTEST:
				//クリックしたとき
				if (evt.type == 5) {
					// Toggles the flag on click.
					visibleTouchRange_ = visibleTouchRange_ ? false : true;
				}
				break;

			//スロー
			case ID_SLOW:
				//タッチ
				if (evt.type == 0 || (evt.type == 13 && !canvas_.CheckKeyState (c.value) && CheckFirstTouch (c.id)))
				{
					canvas_.KeyDown (c.value, true);
				}
				//離したとき
				if (evt.type == 6 || evt.type == 10) {
					canvas_.KeyUp (c.value);
				}
				break;

			case ID_PAD_ON:
			case ID_PAD_OFF:
				// Debug only: holding a pad button for more than 1000 ms toggles the debug row and
				// clears the components; the break skips the mode change below.
				if (Config.DEBUG && !Config.PTW) {
					if (evt.type == 0) {
						padTouchBegin_ = JSystem.CurrentTimeMillis ();
					}
					if (evt.type == 13 && padTouchBegin_ > 0 && CheckFirstTouch (c.id)) {
						if (JSystem.CurrentTimeMillis () - padTouchBegin_ > 1000) {
							padTouchBegin_ = 0;
							hideDebugButton_ = !hideDebugButton_;
							ClearTouchComponent ();
							break;
						}
					}
					if (evt.type == 6) {
						padTouchBegin_ = 0;
					}
				}

				if (evt.type == 5) {
					main.AppData app = main.AppData.GetInstance();
					int value = c.id == ID_PAD_ON ? MODE_FULL : MODE_PLAIN;
					SetMode(value);
					// The chosen mode is stored in system save slot 11; a failed save is ignored
					// and the new mode still applies.
					app.sysSave_.ints[11] = value;
					try {
						app.SaveSystem();
					}
					catch(Exception) {}
				}
				break;

			case ID_WEB:
				if (evt.type == 5) {
					canvas_.KeyClick (c.value);
				}
				FormBase sfrm = fm.GetTopForm ();

				// 長押し
				if (evt.type == 0) {
					webTouchBegin_ = JSystem.CurrentTimeMillis ();
				}
				// A hold of more than 5000 ms acts only on form ids 1 and 4; for id 1 the timer is
				// reset, so the SpForm is pushed once per hold.
				if (evt.type == 13 && webTouchBegin_ > 0 && CheckFirstTouch (c.id)) {
					if (JSystem.CurrentTimeMillis () - webTouchBegin_ > 5000) {
						if (sfrm.GetId () == 1) {
							webTouchBegin_ = 0;
							fm.Push (new form.SpForm ());
						} else if (sfrm.GetId () == 4 && ((SubForm)sfrm).type_ == ID_PAD_ON) {
							String l = main.AppData.softLabels_[23];
							String r = main.AppData.softLabels_[3];
							sfrm.SetSoftLabel (l, r, null, null);
						}
					}
				}

				//離したとき
				if (evt.type == 10 || evt.type == 6) {
					webTouchBegin_ = 0;
				}
				break;

			//オプション
			case ID_OPTION:
				if (evt.type == 5) {
					// Wraps back to 0 after the last page.
					optionPage_ = (optionPage_ + 1) % optionPageMax_;
				}
				break;

			case ID_LAYOUT:
				if (evt.type == 5) {
					// Alternates 0 and 1 and applies the new mode at once.
					layoutMode_ = (layoutMode_ + 1) % 2;
					SetLayoutMode (layoutMode_);
				}
				break;

			//ポーズ
			case ID_PAUSE:
				if (evt.type == 0) {
					// Pause toggles on touch-down (type 0), not on click, and any pending touch
					// effects are cleared.
					fm.SetPause (!fm.IsPause ());
					TouchEffectManager.GetInstance ().Clear ();
				}
				break;

			//キャプチャ
			case ID_CAPTCHA:
				if (evt.type == 5) {
					fm.Capture (GameView.GetInstance (), null, null);
				}
				break;

			//隠し
			case ID_HIDE:
				if (evt.type == 5) {
					// Runs a collection after the toggle changes which buttons are registered.
					hide_ = !hide_;
					JSystem.Gc ();
				}
				break;

			//テキストの領域表示	
			case ID_TEXTRECT:
				if (evt.type == 5) {
					TextLayout.SetRenderRectVisible (!TextLayout.GetRenderRectVisible ());
				}
				break;

			//復帰
			case ID_SOFT1:
				if (evt.type == 5) {
					canvas_.KeyClick (c.value);
				}

				// Records the touch time; a release clears it.
				if (evt.type == 0) {
					restoreTouchBegin_ = JSystem.CurrentTimeMillis ();
				}
				//離したとき
				if (evt.type == 10 || evt.type == 6) {
					restoreTouchBegin_ = 0;
				}
				break;
			default:
				//クリックした
				if (evt.type == 5) {
					canvas_.KeyClick (c.value);
				}
				break;
			}

			//タッチエフェクトの描画
			if (evt.type == 5 && c.paintX != int.MaxValue && COMPONENTS[c.id][C_TEX_ON] != -1) {
				if (c.id != ID_PAD_ON && c.id != ID_PAD_OFF) {
					// The effect is built from the pressed texture, with its on-screen size and
					// the source rectangle scaled the same way DrawScaledImage scales it; the pad
					// on/off buttons get no effect.
					int[] texture = TEXTURES[COMPONENTS[c.id][C_TEX_ON]];
					Image image = images_[texture[T_IMG]];
					float magRatio = (float)image.GetWidth() / (float)IMAGE_WIDTH[texture[T_IMG]];
					Object[] imageParam = new Object[] {
						images_[texture[T_IMG]],
						new float[] {
							texture[T_W],
							texture[T_H],
							texture[T_U] * magRatio,
							texture[T_V] * magRatio,
							texture[T_W] * magRatio,
							texture[T_H] * magRatio
						}
					};
					effMan_.AddEffect (this, TouchEffect.ID_BUTTON, c.paintX + texture[T_X], c.paintY + texture[T_Y], c, imageParam);
				}
			}
		}

		//描画を行う
		public override void Draw (Graphics g) {
			SurfaceBase view = SurfaceManager.view_;
			FormManager fm = FormManager.GetInstance ();

			Font bfont = g.GetFont (null);
			try {
				// GL mode, localization, clip, scale and font set here are all undone in finally,
				// even when drawing throws.
				g.BeginGLRender (true);
				Font.PushLocalizeSetting (false);
				g.SetRenderRect (GetX (), GetY (), GetWidth (), GetHeight ());
				g.Scale (100f);

				//サイズ設定
				g.SetFont (font_);

				//画面の高さと240,
				//ゲーム画面の高さとviewの位置とクリック判定を決める
				bool adVisible = true;
				// The ad counts as visible when the space left after the ad and the 240-unit game
				// area is at least SIZE_FULL scaled; for example, 1280-100 = 1180, minus 720
				// (ratio 300) is 460, which is at least 240 at scale 150.
				if (Config.ADMOB_ENABLE) {
					Canvas canvas = Canvas.GetInstance ();

					//アプリケーション
					IApplication app = IApplication.GetCurrentApp();

					//AD高さ
					int AD_HEIGHT = canvas.GetHeight () - kairo.unity.ad.AdMobView.GetAdHeight();
					float ty1 = app.GetScaleRatio (false);
					int ty2 = (int)(240f * ty1 / 100);

					//AD高さから240ドットを引いた値が160ドットより大きい場合、ADは表示されているとする
					adVisible = (AD_HEIGHT - ty2 >= SIZE_FULL * GetScaleRatio () / 100);
				}

				//Webか判定
				bool isWeb = false;
				// The layout switches to the web button when the left soft label matches any of
				// WEB_NAMES.
				String web = canvas_.GetSoftLabelL ();
				for (int i = 0; i < WEB_NAMES.Length; i++) {
					if (WEB_NAMES[i].EqualsIgnoreCase (web)) {
						isWeb = true;
						break;
					}
				}

				//背景の描画
				int w = (int)(GetWidth () * 100 / GetScaleRatio ());
				// Surface size in pad units; a 720-pixel surface at scale 150 is 480 units wide.
				int h = (int)(GetHeight () * 100 / GetScaleRatio ());

				// Gaps above and below the game view, in surface pixels until they are converted
				// after the scale change.
				int topHeight = view.GetY () - GetY ();
				int bottomHeight = GetY () + GetHeight () - (view.GetY () + view.GetHeight ());

				//ゲーム画面が上下のどっちに表示されていて、そこはかとなく表示領域を描画
				if (topHeight > 0) {
					// A gap taller than the texture gets the stretched strip; otherwise the full
					// strip is drawn shifted up so its bottom meets the view.
					int tmp = TEXTURES[TEX_BG_HIDE2_TOP][T_H];
					if (tmp <= topHeight) {
						DrawScaledImage (g, 0, 0, GetWidth (), topHeight, TEX_BG_HIDE2_TOP);
					} else {
						DrawScaledImage (g, 0, topHeight - tmp, GetWidth (), tmp, TEX_BG_HIDE2_TOP);
					}
				}

				//テクスチャの描画
				if (mode_ == MODE_FULL) {
					//何も描画しない
				}
				else if (mode_ == MODE_PLAIN && bottomHeight > 0) {
					int tmp = TEXTURES[TEX_BG_HIDE2_BOTTOM][T_H];
					// Drawing starts one pixel higher and one taller so that no seam shows against
					// the view.
					int py = GetHeight () - bottomHeight;
					if (tmp <= bottomHeight) {
						DrawScaledImage (g, 0, py - 1, GetWidth (), bottomHeight + 1, TEX_BG_HIDE2_BOTTOM);
					} else {
						DrawScaledImage (g, 0, py - 1, GetWidth (), tmp + 1, TEX_BG_HIDE2_BOTTOM);
					}
				}

				//コンポーネントの描画
				g.Scale(GetScaleRatio());
				// From here on everything is in pad units, so the gaps are converted the same way.
				topHeight = (int)(topHeight * 100 / GetScaleRatio ());
				bottomHeight = (int)(bottomHeight * 100 / GetScaleRatio ());

				//フル
				if (mode_ == MODE_FULL) {
				}
				//プレーン
				else if (mode_ == MODE_PLAIN) {
					// Plain layout coordinates are relative to the top of the strip below the game
					// view.
					g.SetOrigin (0, h - bottomHeight);

					//ゲームロゴのY座標
					int py = 7;
					//デバッグ
					if (Config.DEBUG) {
						py = 4;
					}

					//ウェブボタン
					if (isWeb) {
						// Buttons sit at x 5 and 243; the 73-wide button on the right ends at 316.
						AddTouch (g, 5, py, ID_WEB, 2097152, true);
						AddTouch (g, 243, py, ID_SOFT2, 4194304, (canvas_.GetSoftLabelR ().Length > 0));

						if (Language.Japanese ()) {
							DrawImage (g, 15, 48, TEX_COPYLIGHT);
						} else {
							DrawImage (g, 15, 48, TEX_COPYLIGHT_EN);
						}
					}
					//通常
					else {
						AddTouch (g, 5, py, ID_SOFT1, 2097152, (canvas_.GetSoftLabelL ().Length > 0));
						AddTouch (g, 243, py, ID_SOFT2, 4194304, (canvas_.GetSoftLabelR ().Length > 0));
					}

					//オプション
					String sl = canvas_.GetSoftLabel(2);
					String sr = canvas_.GetSoftLabel(3);
					if (sl != null && sr != null) {
						// With two extra labels, the buttons are centered in quarters 1 and 2 of
						// the width; at w=320, quarter 1 spans 82..160, so the button goes at
						// 121-36=85.
						float[] areaL = GetDivisionArea (5, w - 5, 0, 1, 4);
						AddTouch (g, areaL[2] - TEXTURES[TEX_BUTTON][T_W]/2, py, ID_SOFT3, 8388608, (sl.Length > 0));
						float[] areaR = GetDivisionArea (5, w - 5, 0, 2, 4);
						AddTouch (g, areaR[2] - TEXTURES[TEX_BUTTON][T_W]/2, py, ID_SOFT4, 16777216, (sr.Length > 0));
					}
					else if (sl != null || sr != null) {
						if (sl != null) {
							// With one extra label, a single ID_SOFTM button is centered and sends
							// that label's value.
							AddTouch (g, (w/2 - TEXTURES[TEX_BUTTON][T_W]/2), py, ID_SOFTM, 8388608, (sl.Length > 0));
						}
						else if (sr != null) {
							AddTouch (g, (w/2 - TEXTURES[TEX_BUTTON][T_W]/2), py, ID_SOFTM, 16777216, (sr.Length > 0));
						}
					}

					//デバッグボタン群
					if (hide_) {
						//中央を押せば戻る
						if (!Config.PTW) {
							// The strip covers the bottom 30 units plus 5 below them, across the
							// full width, and nothing is drawn for it.
							AddTouchComponent (ID_HIDE, 0, g.GetOriginY () + bottomHeight - 30, GetWidth (), 35, 0, null);
						}//PTW
					}
					else if (!adVisible || Config.DEBUG) {
						//デバッグ
						if (Config.DEBUG && !hideDebugButton_ && !fm.IsCapturing ()) {
							//テーブルの-1は省略
							int[] table = debugButtonsBuffer_;
							// A shared buffer is reset to -1 each frame; slots 0..6 are filled and
							// -1 slots are skipped.
							for (int i = 0; i < table.Length; i++) {
								table [i] = -1;
							}

							//オプション
							if (!Config.PTW) {
								table [0] = ID_OPTION;
							}//PTW
							if (optionPage_ == 0) {
								if (!Config.PTW) {
									table [1] = ID_HITTEST;
								}//PTW
								if (!Config.PTW) {
									table [2] = ID_LAYOUT;
								}//PTW
								if (!Config.PTW) {
									table [3] = ID_DEBUG;
								}//PTW
								table [4] = ID_SKIP;
								if (!Config.PTW) {
									table [5] = ID_SLOW;
								}//PTW
								if (!Config.PTW) {
									table [6] = ID_HIDE;
								}//PTW
							}
							else if (optionPage_ == 1) {
								if (!Config.PTW) {
									table [1] = ID_CAPTCHA;
								}//PTW
								if (!Config.PTW) {
									table [2] = ID_PAUSE;
								}//PTW
								table [4] = ID_SKIP;
								if (!Config.PTW) {
									table [5] = ID_TEXTRECT;
								}//PTW
								if (!Config.PTW) {
									table [6] = ID_PAD_ON;
								}//PTW
							}

							//テーブル表示
							for (int j = 0; j < table.Length; j++) {
								if (table [j] == -1) {
									continue;
								}

								// Seven equal cells; slot 0 aligns left in its cell, slot 3 aligns
								// right, and the rest are centered.
								float[] area = GetDivisionArea (3, w - 3, 0, j, 7);
								int id = table [j];
								float lx = area [2] - TEXTURES[TEX_SBUTTON][T_W] / 2;
								if (j == 0) {
									lx = area [0];
								}
								else if (j == 3) {
									lx = area [1] - TEXTURES[TEX_SBUTTON][T_W];
								}
								// 21 units above the strip bottom fits the 20-tall small button.
								int ly = bottomHeight - 21;
								int value = -1;
								if (id == ID_SLOW) {
									value = 1024;
								}
								if (id == ID_SKIP) {
									value = 16;
								}
								if (id == ID_DEBUG) {
									value = 1;
								}
								if (value == -1) {
									AddTouch (g, lx, ly, id);
								}
								else {
									AddTouch (g, lx, ly, id, value);
								}
							}
						}
					}
				}
				//オーバーラップ
				else if (mode_ == MODE_OVERLAP) {
					// The 85x46 frame textures are placed in the bottom-left and bottom-right
					// corners.
					int lx = 0;
					int rx = w - 85;
					int py = h - 46;

					//背景
					DrawImage (g, lx, py, 15);
					DrawImage (g, rx, py, 16);

					//ボタン
					lx += 3;
					// Buttons are inset into their frames: left by 3, right by 9, down by 7.
					rx += 9;
					py += 7;

					//ウェブボタン
					if (isWeb) {
						AddTouch (g, lx, py, ID_WEB, 2097152, true);
						AddTouch (g, rx, py, ID_SOFT2, 4194304, (canvas_.GetSoftLabelR ().Length > 0));

						if (Language.Japanese ()) {
							DrawImage (g, lx + 10, py-20, TEX_COPYLIGHT);
						} else {
							DrawImage (g, lx + 10, py-20, TEX_COPYLIGHT_EN);
						}
					}
					//通常
					else {
						AddTouch (g, lx, py, ID_SOFT1, 2097152, (canvas_.GetSoftLabelL ().Length > 0));
						AddTouch (g, rx, py, ID_SOFT2, 4194304, (canvas_.GetSoftLabelR ().Length > 0));
					}

					//デバッグ
					if (Config.DEBUG) {
						// Debug builds add a skip button 30 units above the right soft key.
						AddTouch (g, rx, py-30, ID_SKIP, 16);
					}
				}
			}
			catch (Exception) {
			}
			finally {
				// Scale goes back to 100 before the render rect is cleared and the font and
				// localization are restored.
				g.Scale(100f);
				g.ClearRenderRect ();
				Font.PopLocalizeSetting ();
				g.SetFont (bfont);
				g.EndGLRender (false);
			}
		}

		//画像の描画
		private void  DrawImage (Graphics g, float x, float y, int imgId) {
			// Draws at the texture's own layout size.
			int[] texture = TEXTURES[imgId];
			DrawScaledImage (g, x, y, texture[T_W], texture[T_H], imgId);
		}

		//画像の描画(拡大縮小)
		private void  DrawScaledImage (Graphics g, float x, float y, float w, float h, int imgId) {
			int[] texture = TEXTURES[imgId];
			Image image = images_[texture[T_IMG]];
			// The source rectangle is scaled by actual/reference width and rounded by adding 0.5;
			// the destination is offset by the texture's x/y.
			float magRatio = (float)image.GetWidth() / (float)IMAGE_WIDTH[texture[T_IMG]];
			g.DrawScaledImage (
				image,
				x + texture[T_X],
				y + texture[T_Y],
				w, h,
				(int)(texture[T_U] * magRatio + 0.5f),
				(int)(texture[T_V] * magRatio + 0.5f),
				(int)(texture[T_W] * magRatio + 0.5f),
				(int)(texture[T_H] * magRatio + 0.5f));
		}

		public override void  RotateClear () {
		}

		//--------------------------------------
		//ローカルメソッド
		//--------------------------------------
		private float[] getEvenlyDivisionArea_tmp_ = new float[3];

		//均等に分割した領域を取得する
		private float[] GetDivisionArea (float left, float right, float padding, int index, int max) {
			//インデックスを調整する
			index = main.AppData.ClampMax (index, max-1);

			//分割無し
			if (max == 1)
			{
				getEvenlyDivisionArea_tmp_[0] = left;
				getEvenlyDivisionArea_tmp_[1] = right;
			}
			else {
				// The span minus the gaps is split into max boxes, and each edge is truncated; at
				// 5..315 with 4 boxes, each box is 77.5, so box 1 is 82..160.
				float boxWidth = (right - left - padding * (max-1)) / max;
				getEvenlyDivisionArea_tmp_[0] = left + (int)(index * (boxWidth + padding) + 0.1f);
				getEvenlyDivisionArea_tmp_[1] = left + (int)(index * (boxWidth + padding) + boxWidth + 0.1f);
			}

			// Slot 2 is the midpoint. The same array is returned on every call, so the caller must
			// read it before the next call.
			getEvenlyDivisionArea_tmp_[2] = getEvenlyDivisionArea_tmp_[0] + ((getEvenlyDivisionArea_tmp_[1] - getEvenlyDivisionArea_tmp_[0]) / 2);
			return getEvenlyDivisionArea_tmp_;
		}

		//レイアウトモードの設定
		public void  SetLayoutMode (int mode) {
			//SurfaceManager
			SurfaceManager sm = (SurfaceManager)Canvas.GetInstance ().GetSurfaceManager ();
			// Mode 0 turns layout mode off and sets the app scale to NaN, and mode 1 turns it on;
			// any other value changes nothing.
			if (mode == 0) {
				sm.SetLayoutMode (false);
				app_.SetScaleRatio (float.NaN);
			} else {
				if (mode == 1) {
					//フル
					sm.SetLayoutMode (true);
				}
			}
		}

		//レイアウトモードの取得
		public int GetLayoutMode () {
			// Returns the value last set by the layout button, not by SetLayoutMode.
			return layoutMode_;
		}

		//設定ページを設定する
		public void SetOptionPage (int page) {
			optionPage_ = page;
		}

		//設定ページを取得する
		public int GetOptionPage () {
			return optionPage_;
		}


		/// <summary>
		/// Shared by Draw; only the first 7 slots are ever filled.
		/// </summary>
		static int[] debugButtonsBuffer_ = new int[20];
	}
}
