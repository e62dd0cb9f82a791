/*
 * Game screen surface that runs form drawing and turns on-screen regions into touch components.
 * While Draw runs, forms call the static AddTouch and AddButton helpers, which draw arrows, signs,
 * track bars or scroll bars and pass a hit rectangle to _addTouch. _addTouch widens it by per-id
 * margins, clamps and rescales it, and splits overlaps with earlier components. EndTouchRegist
 * then adds scroll buttons and an unmarker, and paints queued selection markers. OnTouchEvent lets
 * the top form intercept events and otherwise turns them into Canvas key events or values stored
 * in the top form.
 */
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.util;
using java.lang;
using java.util;
using main;

using Graphics = kairo.unity.ui.Graphics;
namespace surface
{
    /**
	 * 各フォーム等が描画されるサーフェイス（ゲーム画面）.
	 */
    public class GameView : SurfaceBase
    {
        /// <summary>
        /// TEX_* values are row indexes into TEXTURES; DrawImage, DrawScaledImage, GetImageRect and
        /// AddEffect look a sprite up by these numbers, so a new texture needs its row appended at
        /// the matching position.
        /// </summary>
        public const int TEX_LEFT_ARW = 0;
        public const int TEX_RIGHT_ARW = 1;
        public const int TEX_LEFT_ARW_L = 2;
        public const int TEX_RIGHT_ARW_L = 3;
        public const int TEX_MINUS = 4;
        public const int TEX_PLUS = 5;
        public const int TEX_MINUS_L = 6;
        public const int TEX_PLUS_L = 7;
        public const int TEX_MARKER_LEFT = 8;
        public const int TEX_MARKER_CENTER = 9;
        public const int TEX_MARKER_RIGHT = 10;
        public const int TEX_TRACK_BAR = 11;
        public const int TEX_NOTES = 12;
        public const int TEX_TOUCH = 13;
        /// <summary>
        /// T_* are column indexes into each TEXTURES row: T_IMG picks the sheet in images_ and
        /// FILENAMES, T_X/T_Y offset the drawing from the requested point, and T_U/T_V/T_W/T_H give
        /// the source rectangle measured against IMAGE_WIDTH.
        /// </summary>
        internal const int T_IMG = 0;
        internal const int T_X = 1;
        internal const int T_Y = 2;
        internal const int T_U = 3;
        internal const int T_V = 4;
        internal const int T_W = 5;
        internal const int T_H = 6;

        /* タッチコンポーネントID */
        /** 背景を透かすダイアログ用タッチコンポーネントのID */
        public const int ID_TITLEMENU = 0x00;
        /** 背景を透かすダイアログ用のページ操作タッチコンポーネントのID */
        public const int ID_DLGPAGE = 0x01;
        /** 背景を透かすダイアログ用の選択肢のタッチコンポーネントのID */
        public const int ID_DLGCMD = 0x02;
        /** 背景を透かすダイアログ用の次へ戻る選択肢のタッチコンポーネントのID */
        public const int ID_DLGSEL = 0x03;
        /** 背景を透かすダイアログ用の選択肢2のタッチコンポーネントのID */
        public const int ID_DLGSEL2 = 0x04;
        /** グローバルタッチコンポーネントのID */
        public const int ID_KEYCLICK = 0x05;
        /// <summary>
        /// Touch ids are also row indexes into TOUCHPARAMS and bit positions in the collision mask
        /// of _addTouch, so they stay dense from 0x00 upward. ID_KEYPRESS is dispatched to
        /// OnTouchKeyPress, which sends key down and key up instead of a click.
        /// </summary>
        public const int ID_KEYPRESS = 0x06;
        /** グローバルタッチコンポーネントのID */
        public const int ID_KEYDOWN = 0x07;
        public const int ID_KEYUP = 0x08;
        /** グローバルダイアログ用のメインメニューのページのタッチコンポーネントのID */
        public const int ID_MAINMENU = 0x09;
        /** グローバルダイアログ用のメインメニューの選択肢のタッチコンポーネントのID */
        public const int ID_SUBMENU = 0x0a;
        /** DLGリストタッチコンポーネントのID */
        public const int ID_LIST = 0x0b;
        /** DLGスクロールリストタッチコンポーネントのID */
        public const int ID_SLIST = 0x0c;
        /** ダイアログ用のスクロールバーのタッチコンポーネントのID */
        public const int ID_VSCROLLBAR = 0x0d;
        /** ダイアログ用のスクロールバーボタンのタッチコンポーネントのID */
        public const int ID_VSCROLLBTN = 0x0e;
        /** ダイアログ用のスクロールバーのタッチコンポーネントのID */
        public const int ID_VSCROLLBAR2 = 0x0f;
        /** マップ用のスクロールバーのタッチコンポーネントのID */
        public const int ID_VSCROLLBAR3 = 0x10;
        /** サブDLGのスクロールバーのタッチコンポーネントのID */
        public const int ID_VSCROLLBAR4 = 0x11;
        /** マークしているタッチコンポーネントの解除のタッチコンポーネントのID */
        public const int ID_UNMARKER = 0x12;
        /** カメラ上でタッチするためのタッチコンポーネントのID */
        public const int ID_CAMERA = 0x13;
        /** 矢印画像用のタッチコンポーネントのID */
        public const int ID_ARROW = 0x14;
        /** トラックバーの使用のタッチコンポーネントのID */
        public const int ID_TRACKBAR = 0x15;
        /** Plus用のタッチコンポーネントのID */
        public const int ID_PLUS = 0x16;
        /** Minus用のタッチコンポーネントのID */
        public const int ID_MINUS = 0x17;
        /** Over要素切り替え用のタッチコンポーネントのID */
        public const int ID_OVER = 0x18;
        /** 矢印画像用のタッチコンポーネントのID */
        public const int ID_ARROWPRESS = 0x19;
        /** 矢印画像用のタッチコンポーネントのID */
        public const int ID_ARROWPRESS_L = 0x1a;
        /** 矢印画像用のタッチコンポーネントのID */
        public const int ID_ARROWPRESS_R = 0x1b;
        /** メッセージを進めるタッチコンポーネントのID */
        public const int ID_NOTES = 0x1c;
        /** カード表示用タッチコンポーネントのID */
        public const int ID_CARD = 0x1d;
        /** カーソル上下タッチコンポーネントのID */
        public const int ID_TARGET = 0x1e;
        /// <summary>
        /// ID_TAB uses 16/16/8/8 margins, and OnTouchTab copies its hit rectangle into a tab
        /// effect.
        /// </summary>
        public const int ID_TAB = 0x1f;
        /** プラス2boneタッチコンポーネントのID */
        public const int ID_PLUS2 = 0x20;
        /** マイナス2boneタッチコンポーネントのID */
        public const int ID_MINUS2 = 0x21;
        /** Enter表示用タッチコンポーネントのID */
        public const int ID_ENTER = 0x22;
        /// <summary>
        /// ID_EXT_BUTTON gets 5 px margins and, like ID_ENTER, no clamping to the screen;
        /// OnTouchEvent has no case for it, so its events reach only the top form's own handler.
        /// </summary>
        public const int ID_EXT_BUTTON = 0x23;
        /** 拡張用ドラッグ */
        public const int ID_DRUG_CLICK = 0x24;
        public const int ID_ARROW_UD = 0x25;
        public const int ID_ARROW_UD_PRESS = 0x26;
        /// <summary>
        /// ID_BUTTON and ID_BUTTON_PRESS are the ids AddButton and AddButtonPress register; both
        /// handlers read option args {res, seb, frame, layer} back to build a press effect.
        /// </summary>
        public const int ID_BUTTON = 0x27;
        public const int TOUCH_BUTTON = ID_BUTTON;
        public const int ID_SCROLL_TOP = 0x28;
        public const int ID_SCROLL_BOTTOM = 0x29;
        public const int ID_BUTTON_PRESS = 0x2a;
        /// <summary>
        /// TPARAM_* index a TOUCHPARAMS row: the first four are pixels added to the left, right,
        /// top and bottom of a hit rectangle; TPARAM_COLLISION = 1 puts the id into overlap
        /// splitting and TPARAM_SCREEN = 1 clamps the rectangle to the visible surface.
        /// </summary>
        private const int TPARAM_LEFT = 0;
        private const int TPARAM_RIGHT = 1;
        private const int TPARAM_TOP = 2;
        private const int TPARAM_BOTTOM = 3;
        private const int TPARAM_COLLISION = 4; // 当たり判定の対象になるか
        private const int TPARAM_SCREEN = 5;
        /// <summary>
        /// VALUE_* are value types held in the upper 16 bits of a touch value; callers OR a payload
        /// into the lower part (for example VALUE_BUTTON | button), and Set/Get mask with
        /// 0xffff0000 to pick which entry of the top form's TouchValueAccessor to write or read.
        /// </summary>
        public const int VALUE_KEY = 0x00010000;
        public const int VALUE_SELECT = 0x00020000;
        public const int VALUE_SELMENU = 0x00030000;
        public const int VALUE_SCROLL = 0x00040000;
        public const int VALUE_BUILDCATEGORY = 0x00050000;
        public const int VALUE_QUALITY = 0x00060000;
        public const int VALUE_GAMESPEED = 0x00070000;
        public const int VALUE_BGM_VOLUME = 0x00080000;
        public const int VALUE_SE_VOLUME = 0x00090000;
        public const int VALUE_CURRENCY = 0x000a0000;
        public const int VALUE_ORIENTATION = 0x000b0000;
        public const int VALUE_SELECT2 = 0x000c0000;
        public const int VALUE_ARMSSEL = 0x000d0000;
        public const int VALUE_PAGE = 0x000e0000;
        public const int VALUE_SELECTS = 0x000f0000;
        public const int VALUE_SELECT_1_2 = 0x00100000;
        public const int VALUE_CARD = 0x00110000;
        public const int VALUE_VIBRATION = 0x00120000;
        public const int VALUE_PLANEINFO_SUB_SELECT = 0x00130000;
        public const int VALUE_PLANEINFO_SUB_SCROLL = 0x00140000;
        public const int VALUE_SCROLL_SELECT = 0x00150000;
        public const int VALUE_FOCUS = 0x00160000;
        public const int VALUE_VISIBLE_FLOOR = 0x00170000;
        public const int VALUE_MINI_MENU_STATE = 0x00180000;
        public const int VALUE_MINI_MENU_SELECT = 0x00190000;
        public const int VALUE_PLATFORM_DIR = 0x001a0000;
        public const int VALUE_PLATFORM_SELECT = 0x001b0000;
        public const int VALUE_PRESENT = 0x001c0000;
        public const int VALUE_SELECT3 = 0x001d0000;
        public const int VALUE_BUTTON = 0x001e0000;
        public const int VALUE_DRAW_WALL = 0x001f0000;
        public const int VALUE_DRAW_FUKIDASHI_HUMAN = 0x00200000;
        public const int VALUE_DRAW_FUKIDASHI_BUILD = 0x00210000;
        public const int VALUE_DRAW_INFO = 0x00220000;
        public const int VALUE_RESOLUTION = 0x00230000;
        public const int VALUE_HUMAN_DRAW_CUT_RATE = 0x00240000;
        public const int VALUE_DRAW = 0x00250000;
        public const int VALUE_AUTO_SAVE = 0x00260000;
        public const int VALUE_EVENT_CUT = 0x00270000;

        /** キーID：0 */
        public const int KEYID_0 = 0;
        /** キーID：1 */
        public const int KEYID_1 = 1;
        /** キーID：2 */
        public const int KEYID_2 = 2;
        /** キーID：3 */
        public const int KEYID_3 = 3;
        /** キーID：4 */
        public const int KEYID_4 = 4;
        /** キーID：5 */
        public const int KEYID_5 = 5;
        /** キーID：6 */
        public const int KEYID_6 = 6;
        /** キーID：7 */
        public const int KEYID_7 = 7;
        /** キーID：8 */
        public const int KEYID_8 = 8;
        /** キーID：9 */
        public const int KEYID_9 = 9;
        /** キーID：* */
        public const int KEYID_ASTERISK = 10;
        /** キーID：# */
        public const int KEYID_POUND = 11;
        /** キー：上左 */
        public const int KEYID_LEFT = 16;
        /** キー：上 */
        public const int KEYID_UP = 17;
        /** キー：右左 */
        public const int KEYID_RIGHT = 18;
        /** キー：下 */
        public const int KEYID_DOWN = 19;
        /** キーID：SELECT */
        public const int KEYID_SELECT = 20;
        /** キーID：Ｓ１左 */
        public const int KEYID_SOFT1 = 21;
        /** キーID：Ｓ２右 */
        public const int KEYID_SOFT2 = 22;
        /** キーID：Ｓ３下 */
        public const int KEYID_SOFT3 = 23;
        /** キーID：Ｓ４上 */
        public const int KEYID_SOFT4 = 24;
        /** キーID：１ */
        public const int KEYID_USER1 = 25;
        /** キーID：２ */
        public const int KEYID_USER2 = 26;
        /** キーID：３ */
        public const int KEYID_USER3 = 27;
        /** キーID：４ */
        public const int KEYID_USER4 = 28;
        /** キーID：５ */
        public const int KEYID_USER5 = 29;
        /** キーID：６ */
        public const int KEYID_USER6 = 30;
        /** キーID：７ */
        public const int KEYID_USER7 = 31;
        /** キーID：８ */
        public const int KEYID_USER8 = 32;

        /// <summary>
        /// The single instance made by GetInstance. The static AddTouch overloads dereference it
        /// directly, so GetInstance must have run before them, while CheckMarker and ClearMarker
        /// return false or do nothing when it is still null.
        /// </summary>
        internal static GameView instance_;

        internal IApplication app_;
        internal Canvas canvas_;
        internal TouchEffectManager effMan_;
        /// <summary>
        /// effMan_ receives every TouchEffect built by AddEffect; formMan_ supplies the top and
        /// current forms that drawing, value access and registration checks depend on.
        /// </summary>
        internal form.FormManager formMan_;

        /// <summary>
        /// Sheets shared by all instances, filled by Load in FILENAMES order and indexed by
        /// TEXTURES[...][T_IMG]; a slot stays null when its file is not in the archive.
        /// </summary>
        internal static Image[] images_;
        internal Image render_;
        internal Graphics g_;
        internal Font font_;

        /// <summary>
        /// Key (TouchComponent.GetKey) of the component currently showing the selection marker, or
        /// -1 when nothing is marked; markComponentFrame_ drives the marker animation and returns
        /// to 0 whenever the marker is cleared or event 0 reaches the unmarker.
        /// </summary>
        internal long markComponentKey_;
        private int markComponentFrame_;
        /// <summary>
        /// Paint requests collected during registration, each laid out as {kind, x, y, w, h, scale
        /// × 100}; EndTouchRegist draws them after all components are registered and then empties
        /// the list. Kind 0, the selection marker, is the only kind it draws.
        /// </summary>
        internal Vector<int[]> delayPaintBuffer_ = new Vector<int[]>();
        private bool capture_;
        private string captureFile_;
        private int captureScale_;
        private string toastText_;
        /// <summary>
        /// Set from bit 512 of the most recently drawn scroll bar option in _addTouch and read when
        /// later ID_SLIST components register, so a list gets its extra 120 px right margin only
        /// when its scroll bar was registered before it.
        /// </summary>
        private bool addScrollMargin_;
        /// <summary>
        /// Once nonzero, Draw increments this every frame; while zero it stays zero.
        /// </summary>
        private int notesFrame_;
        public long notesEffect_;
        /// <summary>
        /// Holds the Graphics given to Draw only while formMan_.Draw runs; the finally block in
        /// Draw resets it to null.
        /// </summary>
        private Graphics graphics_;
        /// <summary>
        /// Frame counter advanced once per EndTouchRegist; it times the pulsing fill of option bit
        /// 256 and the blinking outline of bit 128.
        /// </summary>
        private int loopFrame_;

        /// <summary>
        /// Private so instances come only from GetInstance. The scale ratio is taken from the
        /// application's unscaled ratio, and the marker key starts at -1 meaning nothing is marked.
        /// </summary>
        private GameView()
        {
            app_ = IApplication.GetCurrentApp();

            canvas_ = Canvas.GetInstance();
            effMan_ = TouchEffectManager.GetInstance();
            formMan_ = form.FormManager.GetInstance();

            var app = IApplication.GetCurrentApp();
            SetScaleRatio(app.GetScaleRatio(false));

            font_ = new Font();

            markComponentKey_ = -1;
            markComponentFrame_ = 0;
        }

        /// <summary>
        /// Sheet names inside the archive; position i is the sheet that T_IMG value i and
        /// IMAGE_WIDTH[i] refer to.
        /// </summary>
        internal static readonly string[] FILENAMES
            = { "buttoneffect.png", "notes.png", "touch_effect.png" };

        /// <summary>
        /// Nominal width in pixels each sheet's TEXTURES coordinates assume. When the loaded image
        /// is wider, U/V/W/H are scaled by actual width / nominal width: buttoneffect.png loaded
        /// 256 wide gives factor 2, so TEX_MINUS's source 1,85,22,21 becomes 2,170,44,42.
        /// </summary>
        internal static readonly int[] IMAGE_WIDTH
            = { 128, 63, 60 };

        /// <summary>
        /// One row per TEX_* id in T_* column order. Offsets and sizes are applied at 0.75 scale,
        /// so TEX_PLUS (offset -11,-11, size 22×21) is drawn 16.5×15.75 with its corner 8.25 px
        /// left of and above the requested point, roughly centring it there.
        /// </summary>
        public static readonly int[][] TEXTURES = {
            new int[]{0,
                -5, -8, 0, 57, 15, 20,},
            new int[]{0,
                -4, -8, 15, 57, 15, 20,},
            new int[]{0,
                -9, -12, 31, 57, 20, 26,},
            new int[]{0,
                -6, -12, 52, 57, 20, 26,},
            new int[]{0,
                -11, -11, 1, 85, 22, 21,},
            new int[]{0,
                -11, -11, 24, 85, 22, 21,},
            new int[]{0,
                -14, -14, 47, 85, 28, 28,},
            new int[]{0,
                -14, -14, 76, 85, 28, 28,},
            new int[]{0,
                0, 0, 70,  1,  7, 26,},
            new int[]{0,
                0, 0, 78,  1,  8, 26,},
            new int[]{0,
                0, 0, 87,  1,  7, 26,},
            new int[]{0,
                -2, -13, 73, 57,  9, 23,},
            new int[]{1,
                0, 0, 0, 0, 63, 22,},
            new int[]{2, // TEXTURES_TOUCH
                0, 0, 0, 0, 60, 24,},
        };

        /// <summary>
        /// One row per touch id, in id order from 0x00 to 0x2a, columns named by TPARAM_*. The rows
        /// written new int[6] (ID_VSCROLLBTN, ID_TRACKBAR) are all zero: no margin, no collision
        /// splitting, no screen clamp. A negative entry, such as ID_SLIST's -10 right margin,
        /// shrinks the rectangle instead.
        /// </summary>
        internal static int[][] TOUCHPARAMS = {
            new int[]{10, 10, 10, 10, 1, 1}, // 背景を透かすダイアログ用タッチコンポーネントのID
            new int[]{ 120, 120, 120, 20, 1, 1}, // 背景を透かすダイアログ用のページ操作タッチコンポーネントのID
            new int[]{31, 31, 18, 18, 1, 1}, // 背景を透かすダイアログ用の選択肢のタッチコンポーネントのID
            new int[]{16, 16, 8, 8, 1, 1}, // 背景を透かすダイアログ用の次へ戻る選択肢のタッチコンポーネントのID
            new int[]{16, 16, 8, 8, 0, 1}, // 背景を透かすダイアログ用の選択肢2のタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 0, 1}, // グローバルタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1},
            new int[]{0, 0, 0, 0, 1, 1}, // グローバルタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1},
            new int[]{40, 40, 10, 10, 1, 1}, // グローバルダイアログ用のメインメニューのページのタッチコンポーネントのID
            new int[]{40, 40, 10, 10, 1, 1}, // グローバルダイアログ用のメインメニューの選択肢のタッチコンポーネントのID
            new int[]{240, 240, 10, 10, 1, 1}, // DLGリストタッチコンポーネントのID
            new int[]{80, -10, 3, 3, 1, 1}, // DLGスクロールリストタッチコンポーネントのID
            new int[]{20, 40, 0, 0, 0, 1}, // ダイアログ用のスクロールバーのタッチコンポーネントのID
            new int[6], // ダイアログ用のスクロールバーボタンのタッチコンポーネントのID
            new int[]{20, 40, 0, 0, 0, 1}, // ダイアログ用のスクロールバーのタッチコンポーネントのID
            new int[]{20, 40, 0, 0, 0, 1}, // マップ用のスクロールバーのタッチコンポーネントのID
            new int[]{20, 3, 0, 0, 0, 1}, // サブDLGのスクロールバーの
            new int[]{0, 0, 0, 0, 0, 1}, // マークしているタッチコンポーネントの解除のタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 0, 1}, // カメラ上でタッチするためのタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // 矢印画像用のタッチコンポーネントのID
            new int[6], // トラックバーの使用のタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // Plus用のタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // Minus用のタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // Over要素切り替え用のタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // 矢印画像用のタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // 矢印画像用のタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // 矢印画像用のタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // メッセージを進めるタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // カード表示用タッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // カーソル上下タッチコンポーネントのID
            new int[]{16, 16, 8, 8, 1, 1}, // タブ
            new int[]{0, 0, 0, 0, 1, 1}, // プラス2boneタッチコンポーネントのID
            new int[]{0, 0, 0, 0, 1, 1}, // マイナス2boneタッチコンポーネントのID
            new int[]{10, 10, 10, 10, 1, 0}, // Enter表示用タッチコンポーネントのID
            new int[]{5, 5, 5, 5, 1, 0},
            new int[]{0, 0, 0, 0, 1, 1}, // 拡張用ドラッグ
            new int[]{0, 0, 0, 0, 1, 1},
            new int[]{0, 0, 0, 0, 1, 1},
            new int[]{10, 10, 10, 10, 1, 1},
            new int[]{10, 10, 10, 10, 1, 1},
            new int[]{10, 10, 10, 10, 1, 1},
            new int[]{10, 10, 10, 10, 1, 1},
        };

        /** リスト上の最上段のタッチコンポーネント. */
        private static System.Collections.Generic.List<TouchComponent> firstList_ = new System.Collections.Generic.List<TouchComponent>();
        /** リスト上の最下段のタッチコンポーネント. */
        private static System.Collections.Generic.List<TouchComponent> lastList_ = new System.Collections.Generic.List<TouchComponent>();
        /// <summary>
        /// Single buffer returned by every GetImageRect call; a caller must read the four values
        /// before calling it again.
        /// </summary>
        private static float[] GetImageRect_result = new float[4];

        /// <summary>
        /// Loads each FILENAMES entry from the archive into images_. A file whose size the archive
        /// reports as -1 leaves its slot null, and any exception ends the loop with the remaining
        /// slots null. Textured drawing reads images_, so this must run before it.
        /// </summary>
        public static void Load(JarInflater jar)
        {
            try
            {
                images_ = new Image[FILENAMES.Length];
                for (int i = 0; i < images_.Length; i++)
                {
                    if (jar.GetSize(FILENAMES[i]) != -1)
                    {
                        images_[i] = Image.Load(jar.GetData(FILENAMES[i]), Image.Format.AUTO, Image.Filter.AUTO);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Lazily creates the shared instance; later calls return the same object.
        /// </summary>
        public static GameView GetInstance()
        {
            if (instance_ == null)
            {
                instance_ = new GameView();
            }
            return instance_;
        }

        /// <summary>
        /// Width kept for side soft keys, nonzero only while the GamePad is in mode 2: 82 pad units
        /// converted to this surface's scale, with +0.01f guarding against float truncation.
        /// Example: pad ratio 150 and surface ratio 100 give 82 × 150 / 100 = 123.
        /// </summary>
        public int GetSideSoftWidth()
        {
            GamePad pad = GamePad.GetInstance();
            if (pad.GetMode() == 2)
            {
                return (int)(82 * pad.GetScaleRatio() / GetScaleRatio() + 0.01f);
            }
            return 0;
        }

        public override bool IsGameSurface()
        {
            return true;
        }

        public override void BeginTouchRegist(Graphics g)
        {
            base.BeginTouchRegist(g);
        }

        /// <summary>
        /// Runs after the forms have registered this frame's components and before the base class
        /// finishes. It finds the scroll bar and the edge rows of the scroll list, stretches those
        /// rows 10 px outward, adds scroll buttons above and below them, widens the list when
        /// nothing scrolls, adds an unmarker when any component can be marked, and draws the queued
        /// selection markers.
        /// </summary>
        public override void EndTouchRegist(Graphics g)
        {
            TouchComponent listFirst = null;
            TouchComponent listLast = null;
            TouchComponent vscroll = null;
            TouchComponent unmarker = null;

            // First pass: vscroll ends as the last registered ID_VSCROLLBAR, ID_VSCROLLBAR3 or
            // ID_VSCROLLBAR4 (ID_VSCROLLBAR2 is not looked for); listFirst and listLast become the
            // ID_SLIST components with the smallest and largest BitUtil.Split(value)[1], ties
            // keeping the earlier one.
            int num = GetComponentLength();
            for (int i = 0; i < num; i++)
            {
                TouchComponent c = GetComponent(i);
                if (c.id == ID_VSCROLLBAR || c.id == ID_VSCROLLBAR3 || c.id == ID_VSCROLLBAR4)
                {
                    vscroll = c;
                }
                else if (c.id == ID_SLIST)
                {
                    int y = BitUtil.Split(c.value)[1];
                    if (listFirst == null || BitUtil.Split(listFirst.value)[1] > y)
                    {
                        listFirst = c;
                    }
                    if (listLast == null || BitUtil.Split(listLast.value)[1] < y)
                    {
                        listLast = c;
                    }
                }
                // A component with check bit 16 can carry the selection marker, which triggers the
                // full-screen unmarker below.
                if (c.Check(16))
                {
                    unmarker = c;
                }
            }

            // Second pass collects whole rows: each ID_SLIST sharing listFirst's top edge goes
            // into firstList_, each sharing listLast's bottom edge into lastList_, so all cells of
            // a multi-column edge row are stretched. The static lists are reused across frames;
            // numFirst and numLast count the valid entries and slots beyond them are ignored.
            int numFirst = 0;
            int numLast = 0;
            for (int i = 0; i < num; i++)
            {
                TouchComponent c = GetComponent(i);
                if (c.id == ID_SLIST)
                {
                    if (listFirst != null && listFirst.y == c.y)
                    {
                        // この上にリストの判定を拡張したコンポーネントを置く
                        if (numFirst >= firstList_.Count)
                        {
                            firstList_.Add(null);
                        }
                        firstList_[numFirst] = c;
                        numFirst++;
                    }
                    if (listLast != null && listLast.y + listLast.height == c.y + c.height)
                    {
                        // この上にリストの判定を拡張したコンポーネントを置く
                        if (numLast >= lastList_.Count)
                        {
                            lastList_.Add(null);
                        }
                        lastList_[numLast] = c;
                        numLast++;
                    }
                }
            }
            // The top row grows 10 px upward and the bottom row 10 px downward. listFirst is
            // itself in firstList_, so its y already includes this shift when the upper scroll
            // button is sized; a row that is both first and last gets both changes.
            for (int i = 0; i < numFirst; i++)
            {
                firstList_[i].y -= 10;
                firstList_[i].height += 10;
            }
            for (int i = 0; i < numLast; i++)
            {
                lastList_[i].height += 10;
            }
            // Horizontal span of the edge rows, used as the scroll buttons' width. Example: cells
            // at x 10 w 100 and x 110 w 100 give listMinX 10 and listMaxX 210, a width of 200.
            int listMinX = int.MaxValue;
            int listMaxX = int.MinValue;
            for (int i = 0; i < numFirst; i++)
            {
                if (firstList_[i].x < listMinX)
                {
                    listMinX = firstList_[i].x;
                }
                if (firstList_[i].x + firstList_[i].width > listMaxX)
                {
                    listMaxX = firstList_[i].x + firstList_[i].width;
                }
            }
            for (int i = 0; i < numLast; i++)
            {
                if (lastList_[i].x < listMinX)
                {
                    listMinX = lastList_[i].x;
                }
                if (lastList_[i].x + lastList_[i].width > listMaxX)
                {
                    listMaxX = lastList_[i].x + lastList_[i].width;
                }
            }
            // The scroll buttons carry a copy of the scroll bar's option args so
            // OnTouchVScrollButton can read the list settings. The upper one covers from y 0 down
            // to the top row and has value vscroll.value | 0; the lower starts at the bottom row's
            // edge, 240 px tall, with vscroll.value | 1. Each is added only while CheckTouch
            // reports an edge row or that same button as touched.
            if (listFirst != null && vscroll != null)
            {
                int[] args = new int[vscroll.option.args.Length]; // 拡張パラメータ
                JSystem.Arraycopy(vscroll.option.args, 0, args, 0, args.Length);
                bool enable0 = false;
                bool enable1 = false;
                for (int i = 0; i < numFirst; i++)
                {
                    if (CheckTouch(ID_SLIST, firstList_[i].value))
                    {
                        enable0 = true;
                    }
                }
                for (int i = 0; i < numLast; i++)
                {
                    if (CheckTouch(ID_SLIST, lastList_[i].value))
                    {
                        enable1 = true;
                    }
                }
                TouchOption opt = TouchOption.Create(args);
                if (enable0 || CheckTouch(ID_VSCROLLBTN, vscroll.value | 0))
                {
                    AddTouchComponent(ID_VSCROLLBTN, listMinX, 0,
                        listMaxX - listMinX, listFirst.y, vscroll.value | 0, opt);
                }
                if (enable1 || CheckTouch(ID_VSCROLLBTN, vscroll.value | 1))
                {
                    AddTouchComponent(ID_VSCROLLBTN, listMinX, listLast.y + listLast.height,
                        listMaxX - listMinX, 240, vscroll.value | 1, opt);
                }
            }
            // When args[0] is at most args[1] there is nothing to scroll: bit 2 is set on the
            // scroll bar's option, the bar moves 20 px right and every ID_SLIST cell widens 20 px.
            // Example: args[0] 4 with args[1] 6 takes this branch.
            if (vscroll != null)
            {
                int max = vscroll.option.args[0];
                int lc = vscroll.option.args[1];
                if (max <= lc)
                {
                    vscroll.option.flag |= 2;
                    vscroll.x += 20;
                    for (int i = 0; i < num; i++)
                    {
                        TouchComponent c = GetComponent(i);
                        if (c.id == ID_SLIST) // リストの判定を拡張する
                        {
                            c.width += 20;
                        }
                    }
                }
            }
            // The unmarker covers the whole game area with option Create(1); OnTouchUnMarker
            // decides from the other touches of the same event whether to clear the marker.
            if (unmarker != null) // マーカー解除
            {
                AddTouchComponent(ID_UNMARKER, 0, 0, GetGameWidth(), GetGameHeight(), 0, TouchOption.Create(1));
            }

            // The caller's origin and scale are saved, then the origin is set to the surface
            // position converted by the unscaled app ratio, which is in hundredths, so markers
            // land in surface coordinates.
            int scaleX = g.GetOriginX();
            int scaleY = g.GetOriginY();
            float scale = g.GetScale();
            g.SetOrigin(
                (int)(GetX() * 100 / app_.GetScaleRatio(false) + 0.01f),
                (int)(GetY() * 100 / app_.GetScaleRatio(false) + 0.01f));
            g.Scale(GetScaleRatio() + 1);
            for (int j = 0; j < delayPaintBuffer_.Size(); j++)
            {
                int[] paint = delayPaintBuffer_.ElementAt(j);
                // Each entry is drawn at the scale AddDelayPaintBuffer recorded for it, stored ×
                // 100.
                g.Scale(paint[paint.Length - 1] / 100f);
                // Kind 0 is the selection marker. Components 30 px or smaller in either dimension
                // use the raw rectangle and a 2-frame step; larger ones are inset 4 px on the left
                // and right and 3 px on the top and bottom, and step every 3 frames.
                if (paint[0] == 0)
                {
                    int markNum = 6;
                    int markIntv = 2;
                    int markLx = 2;
                    int markLy = 3;
                    int markX = paint[1];
                    int markY = paint[2];
                    int markW = paint[3];
                    int markH = paint[4];
                    if (paint[3] > 30 && paint[4] > 30)
                    {
                        markLx = 2;
                        markLy = 3;
                        markX += 4;
                        markY += 3;
                        markW -= 8;
                        markH -= 6;
                        markIntv = 3;
                    }
                    // markI cycles 0 to 5, advancing once every markIntv frames, and picks a blend
                    // value falling from 0xff to 0x60. Example: markIntv 2 and markComponentFrame_
                    // 7 give 7 / 2 = 3, so markI 3 and 0xa0.
                    int markI = (markComponentFrame_ / markIntv) % markNum;
                    int markA;
                    if (markI == 0)
                    {
                        markA = 0xff;
                    }
                    else if (markI == 1)
                    {
                        markA = 0xe0;
                    }
                    else if (markI == 2)
                    {
                        markA = 0xc0;
                    }
                    else if (markI == 3)
                    {
                        markA = 0xa0;
                    }
                    else if (markI == 4)
                    {
                        markA = 0x80;
                    }
                    else
                    {
                        markA = 0x60;
                    }
                    // The marker is a three-piece frame (5 px left cap, stretched centre, 5 px
                    // right cap) placed 2 px in from the sides and 3 px beyond the top and bottom.
                    // For markI above 0 a second copy grows by markI px on every side, so the halo
                    // widens as the blend value drops.
                    int markDstLeft = markX + markLx;
                    int markDstTop = markY - markLy;
                    int markW1 = markW - markLx * 2;
                    int markH1 = markH + markLy * 2;
                    g.SetRenderMode(1, markA, 0xff - markA);
                    DrawScaledImage(g, markDstLeft - 5, markDstTop, 5, markH1, TEX_MARKER_LEFT);
                    DrawScaledImage(g, markDstLeft, markDstTop, markW1, markH1, TEX_MARKER_CENTER);
                    DrawScaledImage(g, markDstLeft + markW1, markDstTop, 5, markH1, TEX_MARKER_RIGHT);
                    if (markI > 0)
                    {
                        DrawScaledImage(g, markDstLeft - 5 - markI, markDstTop - markI, 5, markH1 + markI * 2, TEX_MARKER_LEFT);
                        DrawScaledImage(g, markDstLeft - markI, markDstTop - markI, markW1 + markI * 2, markH1 + markI * 2, TEX_MARKER_CENTER);
                        DrawScaledImage(g, markDstLeft + markW1 + markI, markDstTop - markI, 5, markH1 + markI * 2, TEX_MARKER_RIGHT);
                    }
                    // Normal rendering is restored, and markComponentFrame_ advances once per
                    // marker drawn, wrapping to 0 at int.MaxValue.
                    g.SetRenderMode(0, 0xff, 0x00);
                    markComponentFrame_ = (markComponentFrame_ + 1) % int.MaxValue;
                }
            }
            // Queued paints last for a single frame; loopFrame_ wraps to 0 at int.MaxValue, so the
            // blink arithmetic never sees a negative count.
            delayPaintBuffer_.RemoveAllElements();
            loopFrame_ = (loopFrame_ + 1) % int.MaxValue;
            // The scale and origin saved above are put back before the base class continues.
            g.Scale(scale);
            g.SetOrigin(scaleX, scaleY);
            base.EndTouchRegist(g);
        }

        public override void DoEnd()
        {
            base.DoEnd();
        }

        /// <summary>
        /// Registers an ID_BUTTON whose value is VALUE_BUTTON | button. margin, when it has at
        /// least four entries, is read as top, bottom, right, left; otherwise each side gets 10 px.
        /// res, seb, frame and layer become option args, which OnTouchButton reads back as
        /// resource-manager id, seb index, frame and layer, and key is stored as the option's key
        /// list.
        /// </summary>
        public static TouchComponent AddButton(Graphics g, int button, int x, int y, int w, int h,
            int res, int seb, int frame = 0, int layer = 0, int key = -1, int[] margin = null)
        {
            int mt = 10;
            int mb = 10;
            int mr = 10;
            int ml = 10;
            if (margin != null && margin.Length >= 4)
            {
                mt = margin[0];
                mb = margin[1];
                mr = margin[2];
                ml = margin[3];
            }
            return AddTouch(g, ID_BUTTON, x, y, w, h, VALUE_BUTTON | button,
                TouchOption.Create(new int[] { res, seb, frame, layer })
                    .Margin(mt, mb, mr, ml).Keys(key));
        }

        /// <summary>
        /// Same setup as AddButton but with ID_BUTTON_PRESS, whose handler sends key down on event
        /// 0 and key up on events 6 and 10 instead of a single click.
        /// </summary>
        public static TouchComponent AddButtonPress(Graphics g, int button, int x, int y, int w, int h,
            int res, int seb, int frame = 0, int layer = 0, int key = -1, int[] margin = null)
        {
            int mt = 10;
            int mb = 10;
            int mr = 10;
            int ml = 10;
            if (margin != null && margin.Length >= 4)
            {
                mt = margin[0];
                mb = margin[1];
                mr = margin[2];
                ml = margin[3];
            }
            return AddTouch(g, ID_BUTTON_PRESS, x, y, w, h, VALUE_BUTTON | button,
                TouchOption.Create(new int[] { res, seb, frame, layer })
                    .Margin(mt, mb, mr, ml).Keys(key));
        }

        /// <summary>
        /// These four overloads register a component covering the whole game area with no Graphics,
        /// so nothing is drawn and no origin offset is applied.
        /// </summary>
        public static TouchComponent AddTouch(int id)
        {
            return instance_._addTouch(null, id, 0, 0,
                instance_.GetGameWidth(), instance_.GetGameHeight(), 0, null);
        }

        public static TouchComponent AddTouch(int id, int value)
        {
            return instance_._addTouch(null, id, 0, 0,
                instance_.GetGameWidth(), instance_.GetGameHeight(), value, null);
        }

        public static TouchComponent AddTouch(int id, TouchOption opt)
        {
            return instance_._addTouch(null, id, 0, 0,
                instance_.GetGameWidth(), instance_.GetGameHeight(), 0, opt);
        }

        public static TouchComponent AddTouch(int id, int value, TouchOption opt)
        {
            return instance_._addTouch(null, id, 0, 0,
                instance_.GetGameWidth(), instance_.GetGameHeight(), value, opt);
        }

        /// <summary>
        /// Thin forwarding overloads to _addTouch with value 0 or no option; x and y are relative
        /// to g's origin.
        /// </summary>
        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h)
        {
            return instance_._addTouch(g, id, x, y, w, h, 0, null);
        }

        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h, int value)
        {
            return instance_._addTouch(g, id, x, y, w, h, value, null);
        }

        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption opt)
        {
            return instance_._addTouch(g, id, x, y, w, h, value, opt);
        }

        /// <summary>
        /// Defaults value to 0 and the option to null.
        /// </summary>
        public static TouchComponent AddTouch(Graphics g, int id, Image img,
            int x, int y, int u, int v, int w, int h)
        {
            return AddTouch(g, id, img, x, y, u, v, w, h, 0);
        }

        public static TouchComponent AddTouch(Graphics g, int id, Image img,
            int x, int y, int u, int v, int w, int h, int value)
        {
            return AddTouch(g, id, img, x, y, u, v, w, h, value, null);
        }

        /// <summary>
        /// Draws the image region and registers the same rectangle as its hit area. The paint
        /// position is stored in absolute coordinates (origin added) so effects can later start at
        /// c.paintX/paintY. When registration is refused the image is still drawn and null is
        /// returned.
        /// </summary>
        public static TouchComponent AddTouch(Graphics g, int id, Image img,
            int x, int y, int u, int v, int w, int h, int value, TouchOption opt)
        {
            int tx = x;
            int ty = y;
            int tw = w;
            int th = h;
            g.DrawImage(img, x, y, u, v, w, h);
            TouchComponent c = instance_._addTouch(g, id, tx, ty, tw, th, value, opt);
            if (c == null)
            {
                return null;
            }
            if (g == null)
            {
                c.SetPaint(x, y);
            }
            else
            {
                c.SetPaint(g.GetOriginX() + x, g.GetOriginY() + y);
            }
            return c;
        }

        /// <summary>
        /// Seb overloads default value to 0 and the option to null.
        /// </summary>
        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame)
        {
            return AddTouch(g, id, x, y, seb, frame, 0, null);
        }

        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value)
        {
            return AddTouch(g, id, x, y, seb, frame, value, null);
        }

        /// <summary>
        /// The hit rectangle starts as the sprite frame's bounding box shifted by x and y. For
        /// arrow ids and ID_DLGPAGE the method instead draws a built-in arrow texture centred on
        /// that box and takes the rectangle from the texture.
        /// </summary>
        public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value, TouchOption opt)
        {
            short[] ck = seb.GetBoundingRect(frame);

            int xx = x + ck[0];
            int yy = y + ck[1];
            int ww = ck[2];
            int hh = ck[3];

            if (g != null)
            {
                switch (id)
                {
                    case ID_ARROW:
                    case ID_ARROWPRESS:
                    case ID_ARROWPRESS_L:
                    case ID_ARROWPRESS_R:
                    case ID_DLGPAGE:
                        int texId = -1;
                        // Frames 0 and 3 count as left-pointing (texType 3) and others as right
                        // (texType 1); ID_ARROWPRESS_L and ID_ARROWPRESS_R force the side. The lit
                        // texture is used while CheckTouch reports this id and value. The texture
                        // itself follows the frame only, so the forced side changes just the
                        // enlarged hit area.
                        int texType = frame == 0 || frame == 3 ? 3 : 1;
                        if (id == ID_ARROWPRESS_L)
                        {
                            texType = 3;
                        }
                        else if (id == ID_ARROWPRESS_R)
                        {
                            texType = 1;
                        }
                        if (instance_.CheckTouch(id, value))
                        {
                            texId = frame == 0 || frame == 3 ? TEX_LEFT_ARW_L : TEX_RIGHT_ARW_L;
                        }
                        else
                        {
                            texId = frame == 0 || frame == 3 ? TEX_LEFT_ARW : TEX_RIGHT_ARW;
                        }
                        float[] tex = GetImageRect(texId);
                        // x and y move so the texture's centre matches the sprite box's centre.
                        // Example: box 0,0,20,20 with TEX_LEFT_ARW (offset -3.75,-6, size 11.25×15
                        // at 0.75) gives x += 10 - (-3.75 + 5.625) = 8.125, truncated to 8, and y
                        // += 10 - 1.5 = 8.5, truncated to 8.
                        x += (int)((ck[0] + ck[2] / 2) - (tex[0] + tex[2] / 2f));
                        y += (int)((ck[1] + ck[3] / 2) - (tex[1] + tex[3] / 2f));
                        xx = (int)(x + tex[0]);
                        yy = (int)(y + tex[1]);
                        ww = (int)(tex[2]);
                        hh = (int)(tex[3]);
                        // The arrow ids, not ID_DLGPAGE, get a larger hit area biased toward the
                        // pointing side: left arrows gain 30 px on the left and 10 px on the
                        // right, right arrows 10 px on the left and 30 px on the right, both 10 px
                        // above and below.
                        if (id == ID_ARROW || id == ID_ARROWPRESS ||
                            id == ID_ARROWPRESS_L || id == ID_ARROWPRESS_R)
                        {
                            if (texType == 3)
                            {
                                xx -= 30;
                                yy -= 10;
                                ww += 40;
                                hh += 20;
                            }
                            else if (texType == 1)
                            {
                                xx -= 10;
                                yy -= 10;
                                ww += 40;
                                hh += 20;
                            }
                        }
                        instance_.DrawImage(g, x, y, texId);
                        break;
                }
            }
            // SetPaint also records the frame; OnTouchDlgPage and OnTouchArrowPress use it to
            // choose the left or right lit arrow for their effect.
            TouchComponent c = instance_._addTouch(g, id, xx, yy, ww, hh, value, opt);
            if (c == null)
            {
                return null;
            }
            if (g == null)
            {
                c.SetPaint(x, y, frame);
            }
            else
            {
                c.SetPaint(g.GetOriginX() + x, g.GetOriginY() + y, frame);
            }
            return c;
        }

        /// <summary>
        /// Central registration. It draws id-specific visuals, decides whether to register, applies
        /// highlight flags, widens the rectangle by margins, adjusts it per id, clamps it to the
        /// screen, converts it to surface scale, adds it, then splits overlaps with colliding
        /// components. Returns null whenever nothing is registered; when only CanRegistComponent or
        /// bit 64 refuses, the visuals are still drawn.
        /// </summary>
        internal TouchComponent _addTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption opt)
        {
            if (!registTouch)
                return null;

            // ID_DLGCMD gets option bits 1024 and 2048; bit 2048 makes it draw a white overlay
            // while touched, below.
            if (id == ID_DLGCMD)
            {
                if (opt == null)
                {
                    opt = TouchOption.Create();
                }
                opt.Flag(opt.flag | 1024 | 2048);
            }
            if (g != null)
            {
                // ID_MINUS and ID_PLUS draw their sign 15 px inside the right or left edge,
                // vertically centred; ID_MINUS2 and ID_PLUS2 draw it at the centre. The lit
                // variant follows CheckTouch for the first pair and CheckFirstTouch for the
                // second.
                if (id == ID_MINUS)
                {
                    if (CheckTouch(id, value))
                    {
                        DrawImage(g, x + w - 15, y + h / 2, TEX_MINUS_L);
                    }
                    else
                    {
                        DrawImage(g, x + w - 15, y + h / 2, TEX_MINUS);
                    }
                }
                else if (id == ID_PLUS)
                {
                    if (CheckTouch(id, value))
                    {
                        DrawImage(g, x + 15, y + h / 2, TEX_PLUS_L);
                    }
                    else
                    {
                        DrawImage(g, x + 15, y + h / 2, TEX_PLUS);
                    }
                }
                else if (id == ID_MINUS2)
                {
                    if (CheckFirstTouch(id, value))
                    {
                        DrawImage(g, x + w / 2, y + h / 2, TEX_MINUS_L);
                    }
                    else
                    {
                        DrawImage(g, x + w / 2, y + h / 2, TEX_MINUS);
                    }
                }
                else if (id == ID_PLUS2)
                {
                    if (CheckFirstTouch(id, value))
                    {
                        DrawImage(g, x + w / 2, y + h / 2, TEX_PLUS_L);
                    }
                    else
                    {
                        DrawImage(g, x + w / 2, y + h / 2, TEX_PLUS);
                    }
                }
                else if (id == ID_TRACKBAR)
                {
                    // Track bar: a dark 4 px groove, with the knob at x + value × step where step
                    // = (w - 2) / (opt.dragCell[4] - 1). The hit area narrows to 32 px starting 15
                    // px left of the knob. Example: w 102, dragCell[4] 11, value 3 give step 10,
                    // knob at x + 30 and hit x from x + 15 to x + 47 before margins.
                    int y1 = y + (h - 4) / 2;
                    g.SetColor(30, 30, 30);
                    g.FillRect(x + 1, y1, w - 2, 4);
                    g.FillRect(x, y1 + 1, w, 2);
                    int xx = (w - 2) / (opt.dragCell[4] - 1);
                    DrawImage(g, x + Get(value) * xx, y1 + 2, TEX_TRACK_BAR);
                    x = x + Get(value) * xx - 15;
                    w = 32;
                }
                else if (id == ID_VSCROLLBAR || id == ID_VSCROLLBAR2
                    || id == ID_VSCROLLBAR3 || id == ID_VSCROLLBAR4)
                {
                    int lc = opt.args[0]; // MAXに対する比
                    int max = opt.args[1]; // 列数
                    bool first = CheckFirstTouch(id, value);
                    int[] scr = null;
                    // When args[0] is not greater than args[1] the bar is drawn and registered as
                    // if not being touched.
                    if (lc <= max)
                    {
                        first = false; // false:非表示
                    }
                    if (first)
                    {
                        ClearMarker(); // 動かす前はマーカーが表示されてたら消す
                    }
                    addScrollMargin_ = opt != null && (opt.flag & 512) != 0;
                    // DrawVerticalScroll gets the stored position Get(value), maximum args[0] - 1
                    // and largeChange args[1]; ID_VSCROLLBAR uses the side style (type 0),
                    // ID_VSCROLLBAR2 and ID_VSCROLLBAR4 the list style (type 1).
                    if (id == ID_VSCROLLBAR || id == ID_VSCROLLBAR2 || id == ID_VSCROLLBAR4)
                    {
                        scr = DrawVerticalScroll(g, x, y, w, h, Get(value), lc - 1, max,
                            first, id == ID_VSCROLLBAR ? 0 : 1);
                    }
                    if (scr != null)
                    {
                        if (first && lc - max > 0)
                        {
                            opt.flag |= ID_DRUG_CLICK;
                            if (id == ID_VSCROLLBAR3)
                            {
                                int mx = x;
                                int my = y; // 絶対位置に補正
                                int mw = w;
                                int mh = h; // 絶対位置に補正
                                int offX = 0;
                                int offY = 0; // 絶対位置に補正
                                if (g != null)
                                {
                                    offX = g.GetOriginX();
                                    offY = g.GetOriginY();
                                    mx += offX;
                                    my += offY;
                                }
                                if (g != null && g.GetScale() != GetScaleRatio())
                                {
                                    double scale = g.GetScale() / (double)GetScaleRatio();
                                    mx = offX + (int)((mx - offX) * scale);
                                    my = offY + (int)((my - offY) * scale);
                                    mw = (int)(mw * scale);
                                    mh = (int)(mh * scale);
                                    mx += (int)(g.GetRenderRect()[0] * 100 / GetScaleRatio() + 0.01f);
                                    my += (int)(g.GetRenderRect()[1] * 100 / GetScaleRatio() + 0.01f);
                                }
                                opt.dragCell = new int[] { mx, my, mw, mh, 0, lc, Get(value), max };
                            }
                            else
                            {
                                int mx = x;
                                int my = y; // 絶対位置に補正
                                if (g != null)
                                {
                                    mx += g.GetOriginX();
                                    my += g.GetOriginY();
                                }
                                // With args[1] equal to 1 the option gets a drag cell of the bar's
                                // absolute rectangle; otherwise dragGridH is pixels per scroll
                                // step, the free track height over the number of extra positions.
                                // Example: h 100, thumb 25, args[0] 20, args[1] 5 give 75 / 15 = 5
                                // px per step; it is floored at 1.
                                if (max == 1)
                                {
                                    opt.dragCell = new int[] { mx, my, w, h, 0, lc };
                                }
                                else
                                {
                                    opt.dragGridH = (float)(h - scr[1]) / (float)(lc - max);
                                    if (opt.dragGridH <= 0)
                                    {
                                        opt.dragGridH = 1;
                                    }
                                }
                            }
                            // During a first touch on a scrollable bar the hit area becomes a tall
                            // band (x - 30, from y -1000, 125 × 2000) so the drag keeps
                            // registering after the finger leaves the thin bar.
                            x -= 30;
                            y = -1000;
                            w = 125;
                            h = 2000;
                        }
                        else
                        {
                            // Otherwise the hit area shrinks to the thumb's drawn top and height
                            // with width 5; the TOUCHPARAMS margins and the ±20 px added in the
                            // switch below widen it again.
                            y = scr[0];
                            w = 5;
                            h = scr[1];
                        }
                    }
                }
            }
            // Visuals above are already drawn when registration is refused here, either because
            // the current form may not add components or because option bit 64 is set.
            if (!CanRegistComponent())
            {
                return null; // 登録できる条件がそろって居ない
            }
            if (opt != null && (opt.flag & 64) != 0)
            {
                return null; // とりあえずタッチコンポーネントを作らない
            }
            // A negative value is rejected only when Config.PRINT is on, by showing a dialog with
            // the value and terminating the app; otherwise it is registered as given.
            if (value < 0 && kairo.common.cfg.Config.PRINT)
            {
                Dialog dlg = new Dialog(1, "GameTouch._addTouch");
                dlg.SetText("valueの値が不正です(value=" + value + ")");
                dlg.Show();
                app_.Terminate();
                return null;
            }

            // g's origin is folded into x and y and then zeroed so the rest works in absolute
            // coordinates; the finally block restores it even if registration throws.
            int ox = 0;
            int oy = 0;
            if (g != null)
            {
                ox = g.GetOriginX();
                oy = g.GetOriginY();
                x += ox;
                y += oy;
                g.SetOrigin(0, 0);
            }
            // pX and pY keep the absolute drawing position, before margins and rescaling, for
            // SetPaint.
            int pX = x;
            int pY = y;
            try
            {
                if (g != null && opt != null)
                {
                    // Option bit 16 on the currently marked component queues a kind-0 marker for
                    // EndTouchRegist, except while IsTouch reports a touch in progress.
                    if ((opt.flag & 16) != 0
                        && CheckMarker(id, value) && !IsTouch())
                    {
                        AddDelayPaintBuffer(g, new int[] { 0, x + g.GetOriginX(), y + g.GetOriginY(), w, h });
                    }
                    int oldColor = g.GetColor();
                    int hilightColor = kairo.unity.ui.Graphics.GetColorOfRGB(239, 154, 22);
                    // Bit 256: a pulsing orange fill while value is 0 or the stored value for its
                    // type differs from its lower 16 bits. A = 96 × sin(4° × (loopFrame_ % 45))
                    // rises from 0 to about 96 near frame 22 and falls back over 45 frames.
                    // opt.args, when present, gives the fill rectangle relative to the original
                    // origin.
                    if ((opt.flag & 256) != 0)
                    {
                        if (value == 0 || Get(value) != (value & 0xffff))
                        {
                            g.SetColor(hilightColor);
                            int A = (int)(96 * java.lang.JMath.Sin(java.lang.JMath
                                .ToRadians((loopFrame_ % 45) * 4)));
                            g.SetRenderMode(1, A, 0xff - A);
                            if (opt.args != null)
                            {
                                g.FillRect(opt.args[0] + ox, opt.args[1] + oy, opt.args[2], opt.args[3]);
                            }
                            else
                            {
                                g.FillRect(x, y, w, h);
                            }
                            g.SetRenderMode();
                        }
                    }
                    // Bit 128: an orange outline that alternates every 12 frames between the full
                    // rectangle and one inset 1 px on each side.
                    if ((opt.flag & 128) != 0)
                    {
                        g.SetColor(hilightColor);
                        int so = (loopFrame_ / 12) % 2;
                        int rx = x + so;
                        int ry = y + so;
                        int rw = w - so * 2;
                        int rh = h - so * 2;
                        g.DrawRect(rx, ry, rw, rh);
                    }
                    // Bit 2048 while touched: a white fill pushed with render mode 1 (0x40, 0xff),
                    // using opt.args as the rectangle when present; the colour saved before the
                    // flags is restored afterwards.
                    if ((opt.flag & 2048) != 0 && CheckTouch(id, value))
                    {
                        g.SetColor(255, 255, 255);
                        g.PushRenderMode(1, 0x40, 0xff);
                        if (opt != null && opt.args != null)
                        {
                            g.FillRect(opt.args[0] + ox, opt.args[1] + oy, opt.args[2], opt.args[3]);
                        }
                        else
                        {
                            g.FillRect(x, y, w, h);
                        }
                        g.PopRenderMode();
                    }
                    g.SetColor(oldColor);
                }
                if (!registTouch)
                    return null; // 描画だけして付けない場合

                // Margins come from the id's TOUCHPARAMS row unless the option has its own.
                // Example: ID_DLGCMD (31, 31, 18, 18) on x 100, y 50, w 40, h 20 gives l 69, r
                // 171, t 32, b 88.
                int[] mrgn = TOUCHPARAMS[id]; // 判定拡張用のマージン
                if (opt != null && opt.margin != null)
                {
                    mrgn = opt.margin;
                }
                int l = x - mrgn[TPARAM_LEFT];
                int r = x + w + mrgn[TPARAM_RIGHT];
                int t = y - mrgn[TPARAM_TOP];
                int b = y + h + mrgn[TPARAM_BOTTOM];

                switch (id)
                {
                    case ID_MAINMENU:
                        // 最前面のフォームが現在のフォームの場合は外部領域を水面下にする
                        if ((object)formMan_.GetCurrentForm() != (object)formMan_.GetTopForm())
                            r = x + w;
                        break;
                    case ID_SUBMENU:
                        // Sub-menu items lose their left margin when a main-menu component is
                        // already registered this frame.
                        if (GetComponentId(ID_MAINMENU) != null)
                            l = x;
                        break;
                    // Scroll buttons must not cover dialog choices: for the upper button (lower
                    // half 0) an overlapping ID_DLGCMD or ID_DLGSEL pushes the top below it, for
                    // the lower button (1) it pulls the bottom up to it. Only components
                    // registered earlier are checked.
                    case ID_VSCROLLBTN:
                        for (int i = GetComponentLength(), j=0; j < i; j++)
                        {
                            TouchComponent c = GetComponent(j);
                            if (c.id != ID_DLGCMD && c.id != ID_DLGSEL)
                            {
                                continue;
                            }
                            int d = value & 0xffff;
                            if (d == 0 && CheckHitRect(l, t, r - l, b - t, c.x, c.y, c.width, c.height))
                            {
                                t = c.y + c.height;
                            }
                            if (d == 1 && CheckHitRect(l, t, r - l, b - t, c.x, c.y, c.width, c.height))
                            {
                                b = c.y;
                            }
                        }
                        break;
                    case ID_VSCROLLBAR:
                    case ID_VSCROLLBAR3:
                    case ID_VSCROLLBAR2:
                    case ID_VSCROLLBAR4:
                        // During a first touch bit 8 is set on the option, created if absent;
                        // otherwise the hit area gains 20 px above and below.
                        if (CheckFirstTouch(id, value))
                        {
                            if (opt == null)
                            {
                                opt = new TouchOption();
                            }
                            opt.flag |= 8; // 元々の＋とーは押下判定に含めない
                        }
                        else
                        {
                            t -= 20;
                            b += 20;
                        }
                        break;
                    case ID_TRACKBAR:
                        // During a first touch the hit area becomes the whole game area so the
                        // drag continues anywhere; opt must be non-null here, as it already was
                        // for the drawing above.
                        if (CheckFirstTouch(id, value))
                        {
                            opt.flag |= 8; // 元々の＋とーは押下判定に含めない
                            l = 0;
                            t = 0;
                            r = GetGameWidth();
                            b = GetGameHeight();
                        }
                        break;
                    case ID_SLIST:
                        if (addScrollMargin_)
                        {
                            r += 120; // スクロールバーにはみ出す部分があるため
                        }
                        break;
                }

                // For ids with TPARAM_SCREEN 1 and no option bit 32, the rectangle is clamped to
                // the surface converted to unscaled units. Example: width 640 at scale 200 gives
                // screenW 320.
                if (TOUCHPARAMS[id][TPARAM_SCREEN] == 1)
                {
                    if (opt == null
                        || (opt.flag & 32) == 0)
                    {
                        float scale = g != null ? g.GetScale() : GetScaleRatio();
                        int screenW = (int)(GetWidth() * 100 / scale + 0.01f);
                        int screenH = (int)(GetHeight() * 100 / scale + 0.01f);
                        if (l < 0)
                        {
                            l = 0;
                        }
                        if (t < 0)
                        {
                            t = 0;
                        }
                        if (r > screenW)
                        {
                            r = screenW;
                        }
                        if (b > screenH)
                        {
                            b = screenH;
                        }
                    }
                }

                x = l;
                y = t;
                w = r - l;
                h = b - t;
                // When g draws at a scale other than the surface's, the rectangle is converted:
                // bkX is the origin at surface scale and positions are scaled around it. Example:
                // surface 100, g 50, ox 40, x 60 give bkX 20, x 40, then 20 + (40 - 20) × 0.5 =
                // 30, the same as 60 × 0.5.
                if (g != null && g.GetScale() != GetScaleRatio())
                {
                    int bkX = (int)(ox * 100 / (GetScaleRatio() * 100f / g.GetScale()));
                    int bkY = (int)(oy * 100 / (GetScaleRatio() * 100f / g.GetScale()));
                    x += bkX - ox;
                    y += bkY - oy;
                    double scale = g.GetScale() / (double)GetScaleRatio();
                    x = bkX + (int)((x - bkX) * scale);
                    y = bkY + (int)((y - bkY) * scale);
                    w = (int)(w * scale);
                    h = (int)(h * scale);
                }
                TouchComponent tc = AddTouchComponent(id, x, y, w, h, value, opt);

                // The paint position stays unscaled and without margins, so effects start where
                // the visual was drawn.
                tc.SetPaint(pX, pY);

                // Collision mask: an id with TPARAM_COLLISION 1 contributes its own bit and the
                // option adds collisionBits. A pair is split when either names the other's id,
                // their priorities match and CheckHitRect reports contact.
                int newBits = 0;
                if (TOUCHPARAMS[id][TPARAM_COLLISION] == 1)
                {
                    newBits |= 1 << (id & 0xff);
                }
                if (opt != null)
                {
                    newBits |= opt.collisionBits;
                }
                for (int i = GetComponentLength(), j = 0; j < i; j++)
                {
                    TouchComponent c = GetComponent(j);
                    if (c == tc)
                    {
                        continue;
                    }
                    int otherBits = 0;
                    if (TOUCHPARAMS[c.id][TPARAM_COLLISION] == 1)
                    {
                        otherBits |= 1 << (c.id & 0xff);
                    }
                    if (c.option != null)
                    {
                        otherBits |= c.option.collisionBits;
                    }
                    if ((otherBits & (1 << tc.id)) != 0 || (newBits & (1 << c.id)) != 0)
                    {
                        if (tc.GetPriority() == c.GetPriority() && CheckHitRect(tc.x, tc.y, tc.width, tc.height, c.x, c.y, c.width, c.height))
                        { // 衝突
                            // dw and dh are the overlap extents measured from whichever component
                            // starts first. Equal x and width force a vertical split and equal y
                            // and height a horizontal one; otherwise the direction with the
                            // smaller overlap is split.
                            int dw = tc.width - (c.x - tc.x);
                            if (c.x < tc.x)
                            {
                                dw = c.width - (tc.x - c.x);
                            }
                            int dh = tc.height - (c.y - tc.y);
                            if (c.y < tc.y)
                            {
                                dh = c.height - (tc.y - c.y);
                            }
                            bool bwh = dw < dh;
                            if (tc.x == c.x && tc.width == c.width)
                            {
                                bwh = false;
                            }
                            if (tc.y == c.y && tc.height == c.height)
                            {
                                bwh = true;
                            }
                            // The overlap is halved: the left or upper component gives up dw/2 or
                            // dh/2 and the other moves by the rest. Example: tc at x 0 w 100 and c
                            // at x 80 w 100 in one row give dw 20, so tc's width becomes 90 and c
                            // becomes x 90 w 90. For equal y the new component stays the upper
                            // one.
                            TouchComponent main = tc;
                            TouchComponent sub = c;
                            if (bwh)
                            {
                                if (sub.x <= main.x) // 同じ位置なら先に登録した方を左に
                                {
                                    main = c;
                                    sub = tc;
                                }
                                main.width -= dw / 2;
                                dw -= dw / 2;
                                sub.x += dw;
                                sub.width -= dw;
                            }
                            else
                            {
                                if (sub.y < main.y)
                                {
                                    main = c;
                                    sub = tc;
                                }
                                main.height -= dh / 2;
                                dh -= dh / 2;
                                sub.y += dh;
                                sub.height -= dh;
                            }
                        }
                    }
                }

                return tc;
            }
            finally
            {
                if (g != null)
                {
                    g.SetOrigin(ox, oy);
                }
            }
        }

        /// <summary>
        /// True when key belongs to the marked component; false before the view exists.
        /// </summary>
        public static bool CheckMarker(long key)
        {
            if (instance_ == null)
            {
                return false;
            }
            return instance_.markComponentKey_ == key;
        }

        /// <summary>
        /// Same test from an id and value through TouchComponent.GetKey.
        /// </summary>
        public static bool CheckMarker(int id, int value)
        {
            if (instance_ == null)
            {
                return false;
            }
            return instance_.markComponentKey_ == TouchComponent.GetKey(id, value);
        }

        /// <summary>
        /// Resets the marker key and its animation; does nothing before the view exists. Key down,
        /// rotation, a scroll bar's first touch and the unmarker all call it.
        /// </summary>
        public static void ClearMarker()
        {
            if (instance_ == null)
            {
                return;
            }
            instance_.markComponentKey_ = -1;
            instance_.markComponentFrame_ = 0;
        }

        public override void OnKeyDown(int key)
        {
            ClearMarker();
        }

        /// <summary>
        /// value packs a type in its upper 16 bits, masked with 0xffff0000, and a payload taken
        /// from BitUtil.Split(value)[1]; it is written through the top form's accessor.
        /// </summary>
        internal void Set(int value, TouchComponent c)
        {
            Set(GetTouchValueAccessor(),
                (int)(value & 0xffff0000), BitUtil.Split(value)[1], c);
        }

        internal void Set(TouchValueAccessor va, int value, TouchComponent c)
        {
            Set(va, (int)(value & 0xffff0000), BitUtil.Split(value)[1], c);
        }

        internal void Set(int type, int value, TouchComponent c)
        {
            Set(GetTouchValueAccessor(), type, value, c);
        }

        /// <summary>
        /// A type of 0 writes nothing. The component's extendValues, each packed the same way, are
        /// written too, so one touch can update several entries.
        /// </summary>
        internal void Set(TouchValueAccessor va, int type, int value, TouchComponent c)
        {
            type = (int)(type & 0xffff0000);
            if (type != 0)
            {
                va.SetTouchValue(type, value);
            }
            if (c != null && c.option != null && c.option.extendValues != null)
            {
                int[] e = c.option.extendValues;
                for (int i = 0; i < e.Length; i++)
                {
                    va.SetTouchValue((int)(e[i] & 0xffff0000), BitUtil.Split(e[i])[1]);
                }
            }
        }

        internal int Get(int type)
        {
            return Get(GetTouchValueAccessor(), type);
        }

        /// <summary>
        /// Reads the entry for the type in the upper 16 bits, passing 0 as the default to
        /// GetTouchValue.
        /// </summary>
        internal int Get(TouchValueAccessor va, int type)
        {
            type = (int)(type & 0xffff0000);
            return va.GetTouchValue(type, 0);
        }

        /// <summary>
        /// Edges are inclusive, so rectangles that only share an edge count as hitting. Example:
        /// (0,0,10,10) and (10,0,5,5) return true.
        /// </summary>
        internal bool CheckHitRect(int x1, int y1, int w1, int h1,
            int x2, int y2, int w2, int h2)
        {
            return x1 <= x2 + w2 && y1 <= y2 + h2 && x1 + w1 >= x2 && y1 + h1 >= y2;
        }

        /// <summary>
        /// A type that fits in a short is used as the high half as it is; a larger one is shifted
        /// down 16 bits, so VALUE_PAGE (0x000e0000) gives 0x0e. v is truncated to a short.
        /// </summary>
        internal int Join(int type, int v)
        {
            short hi = (short)type;
            if (type < -0x8000 || 0x7fff < type)
            {
                hi = (short)(type >> 16);
            }
            return BitUtil.Join(hi, (short)v);
        }

        internal TouchValueAccessor GetTouchValueAccessor()
        {
            return formMan_.GetTopForm();
        }

        /// <summary>
        /// When the top form is a MyFormBase it sees each event first, and a false return consumes
        /// it. Otherwise the component id picks a handler; ids with no case here are left to the
        /// form alone. Each handler gets the event type, the component value and the event.
        /// </summary>
        protected override void OnTouchEvent(TouchEvent e)
        {
            TouchComponent c = e.component;
            // フォームに処理させる
            if (formMan_.GetTopForm() is form.MyFormBase)
            {
                form.MyFormBase formBase = (form.MyFormBase)formMan_.GetTopForm();
                if (!formBase.OnTouchEvent(e))
                {
                    return;
                }
            }
            switch (c.id)
            {
                case ID_TITLEMENU:
                    OnTouchTitleMenu(e.type, c.value, e);
                    break;
                case ID_DLGPAGE:
                case ID_ARROW:
                    OnTouchDlgPage(e.type, c.value, e);
                    break;
                case ID_DLGCMD:
                    OnTouchDlgCmd(e.type, c.value, e);
                    break;
                case ID_DLGSEL:
                case ID_DLGSEL2:
                    OnTouchDlgSel(e.type, c.value, e);
                    break;
                case ID_KEYCLICK:
                    OnTouchKeyClick(e.type, c.value, e);
                    break;
                case ID_KEYPRESS:
                    OnTouchKeyPress(e.type, c.value, e);
                    break;
                case ID_ARROWPRESS:
                case ID_ARROWPRESS_L:
                case ID_ARROWPRESS_R:
                    OnTouchArrowPress(e.type, c.value, e);
                    break;
                case ID_KEYDOWN:
                    OnTouchKeyDown(e.type, c.value, e);
                    break;
                case ID_KEYUP:
                    OnTouchKeyUp(e.type, c.value, e);
                    break;
                case ID_MAINMENU:
                    OnTouchMainMenu(e.type, c.value, e);
                    break;
                case ID_SUBMENU:
                    OnTouchSubMenu(e.type, c.value, e);
                    break;
                case ID_LIST:
                    OnTouchList(e.type, c.value, e);
                    break;
                case ID_SLIST:
                    OnTouchScrollList(e.type, c.value, e);
                    break;
                case ID_VSCROLLBAR:
                case ID_VSCROLLBAR2:
                case ID_VSCROLLBAR3:
                case ID_VSCROLLBAR4:
                    OnTouchVScrollBar(e.type, c.value, e);
                    break;
                case ID_VSCROLLBTN:
                    OnTouchVScrollButton(e.type, c.value, e);
                    break;
                case ID_UNMARKER:
                    OnTouchUnMarker(e.type, c.value, e);
                    break;
                case ID_CAMERA:
                    OnTouchCamera(e.type, c.value, e);
                    break;
                case ID_TRACKBAR:
                    OnTouchTrackBar(e.type, c.value, e);
                    break;
                case ID_PLUS:
                    OnTouchKeyClick(e.type, c.value, e);
                    break;
                case ID_MINUS:
                    OnTouchKeyClick(e.type, c.value, e);
                    break;
                case ID_OVER:
                    OnTouchOver(e.type, c.value, e);
                    break;
                case ID_TAB:
                    OnTouchTab(e.type, c.value, e);
                    break;
                case ID_PLUS2:
                case ID_MINUS2:
                    OnTouchPlusMinus(e.type, c.value, e);
                    break;
                case ID_BUTTON:
                    OnTouchButton(e.type, c.value, e);
                    break;
                case ID_BUTTON_PRESS:
                    OnTouchButtonPress(e.type, c.value, e);
                    break;
            }
        }

        /// <summary>
        /// Event 2 stores v under VALUE_SELMENU; event 1 clicks the component's option key, or
        /// VALUE_SELECT_1_2 when it has none.
        /// </summary>
        internal void OnTouchTitleMenu(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 2:
                    Set(VALUE_SELMENU, v, e.component);
                    break;
                case 1:
                    canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    break;
            }
        }

        /// <summary>
        /// Event 0 presses key 1 &lt;&lt; v (or the option key) with the second argument true and
        /// starts an arrow effect using texture 2 (TEX_LEFT_ARW_L) for paint frame 3 and 3
        /// (TEX_RIGHT_ARW_L) otherwise; v 16 (KEYID_LEFT) turns its velocity negative. Events 6 and
        /// 10 release the key.
        /// </summary>
        internal void OnTouchDlgPage(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 0:
                    canvas_.KeyDown(GetKey(e.component, 1 << v), true);
                    TouchEffect eff;
                    eff = AddEffect(TouchEffect.ID_BUTTON, c.paintX, c.paintY,
                        c.paintFrame == 3 ? 2 : 3, c);
                    eff.vx_ = 10;
                    if (v == 16)
                    {
                        eff.vx_ *= -1;
                    }
                    break;
                case 6:
                case 10:
                    canvas_.KeyUp(GetKey(e.component, 1 << v));
                    break;
            }
        }

        /// <summary>
        /// Events 1 and 2 store the packed value; event 1 also clicks the option key or
        /// VALUE_SELECT_1_2.
        /// </summary>
        internal void OnTouchDlgCmd(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 1:
                case 2:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Two-step confirm: for a component with check bit 16, the first event 1 only marks it and
        /// EndTouchRegist then draws the marker; event 1 on the already marked component, or on one
        /// without bit 16, clicks. OnTouchList and OnTouchScrollList follow the same rule.
        /// </summary>
        internal void OnTouchDlgSel(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 1:
                case 2:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        if (c.Check(16)
                            && markComponentKey_ != c.GetKey())
                        {
                            // マーカー表示前
                            markComponentKey_ = e.component.GetKey();
                        }
                        else
                        {
                            // マーカー表示中
                            canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// v 0 stands for KEYID_SELECT. When the upper half is 0, v is a KEYID sent as the bitmask
        /// 1 &lt;&lt; v, so KEYID_UP 17 sends 0x20000, unless the option names a key; otherwise v
        /// is a packed value written with Set. Only event 5 acts.
        /// </summary>
        internal void OnTouchKeyClick(int type, int v, TouchEvent e)
        {
            if (v == 0)
            {
                v = KEYID_SELECT;
            }
            bool key = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 5:
                    if (key)
                    { // ASCIIキーの場合、KEYIDが指定してあるものとする
                        canvas_.KeyClick(GetKey(e.component, 1 << v));
                    }
                    else
                    { // キーでない場合、2ndキーを指定してあるものとする
                        Set(v, e.component);
                    }
                    break;
            }
        }

        /// <summary>
        /// Event 0 presses the key with the second argument false or stores the packed value;
        /// events 6 and 10 release only the key form.
        /// </summary>
        internal void OnTouchKeyPress(int type, int v, TouchEvent e)
        {
            if (v == 0)
            {
                v = KEYID_SELECT;
            }
            bool key = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 0:
                    if (key)
                    { // ASCIIキーの場合、KEYIDが指定してあるものとする
                        canvas_.KeyDown(GetKey(e.component, 1 << v), false);
                    }
                    else
                    { // キーでない場合、2ndキーを指定してあるものとする
                        Set(v, e.component);
                    }
                    break;
                case 6:
                case 10:
                    if (key)
                    { // ASCIIキーの場合、KEYIDが指定してあるものとする
                        canvas_.KeyUp(GetKey(e.component, 1 << v));
                    }
                    break;
            }
        }

        /// <summary>
        /// Key form as in OnTouchKeyPress but pressed with true. A packed value is stored, and for
        /// ID_ARROWPRESS_L or ID_ARROWPRESS_R VALUE_KEY or VALUE_SCROLL is also pressed as a key
        /// code and released on events 6 and 10. Event 5 starts the arrow effect, moving left for v
        /// 16 or ID_ARROWPRESS_L.
        /// </summary>
        internal void OnTouchArrowPress(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            if (v == 0)
            {
                v = KEYID_SELECT;
            }
            bool key = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 0:
                    if (key)
                    {
                        canvas_.KeyDown(GetKey(e.component, 1 << v), true);
                    }
                    else
                    {
                        Set(v, e.component);
                        if (e.component.id == ID_ARROWPRESS_L)
                        {
                            canvas_.KeyDown(GetKey(e.component, VALUE_KEY), true);
                        }
                        else if (e.component.id == ID_ARROWPRESS_R)
                        {
                            canvas_.KeyDown(GetKey(e.component, VALUE_SCROLL), true);
                        }
                    }
                    break;
                case 5:
                    TouchEffect eff;
                    eff = AddEffect(TouchEffect.ID_BUTTON, c.paintX, c.paintY,
                        c.paintFrame == 0 || c.paintFrame == 3 ? 2 : 3, c);
                    eff.vx_ = 10;
                    if (v == 16 || e.component.id == ID_ARROWPRESS_L)
                    {
                        eff.vx_ *= -1;
                    }
                    break;
                case 6:
                case 10:
                    if (key)
                    {
                        canvas_.KeyUp(GetKey(e.component, 1 << v));
                    }
                    else if (e.component.id == ID_ARROWPRESS_L)
                    {
                        canvas_.KeyUp(GetKey(e.component, VALUE_KEY));
                    }
                    else if (e.component.id == ID_ARROWPRESS_R)
                    {
                        canvas_.KeyUp(GetKey(e.component, VALUE_SCROLL));
                    }
                    break;
            }
        }

        /// <summary>
        /// Only event 0 acts: the key form is pressed with true, a packed value is stored.
        /// </summary>
        internal void OnTouchKeyDown(int type, int v, TouchEvent e)
        {
            if (v == 0)
            {
                v = KEYID_SELECT;
            }
            bool key = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 0:
                    if (key)
                    { // ASCIIキーの場合、KEYIDが指定してあるものとする
                        canvas_.KeyDown(GetKey(e.component, 1 << v), true);
                    }
                    else
                    { // キーでない場合、2ndキーを指定してあるものとする
                        Set(v, e.component);
                    }
                    break;
            }
        }

        /// <summary>
        /// Acts on event 1, where the key form is sent with KeyDown (second argument true) and a
        /// packed value is stored.
        /// </summary>
        internal void OnTouchKeyUp(int type, int v, TouchEvent e)
        {
            if (v == 0)
            {
                v = KEYID_SELECT;
            }
            bool key = BitUtil.Split(v)[0] == 0;
            switch (type)
            {
                case 1:
                    if (key)
                    { // ASCIIキーの場合、KEYIDが指定してあるものとする
                        canvas_.KeyDown(GetKey(e.component, 1 << v), true);
                    }
                    else
                    { // キーでない場合、2ndキーを指定してあるものとする
                        Set(v, e.component);
                    }
                    break;
            }
        }

        /// <summary>
        /// Looks up the menu SubForm (id 4, TYPE_MENU). Without a registered ID_SUBMENU, events 1
        /// and 2 store v and event 1 clicks VALUE_SELECT_1_2 directly, ignoring any option key.
        /// With a sub-menu present, touching an entry whose payload differs from the menu form's
        /// stored value pops the top form and writes v into the menu form.
        /// </summary>
        internal void OnTouchMainMenu(int type, int v, TouchEvent e)
        {
            kairo.unity.form.FormBase subdlg = null;
            for (int i = 0; i < formMan_.GetFormsNum(); i++)
            {
                kairo.unity.form.FormBase fb = formMan_.GetForm(i);
                if (fb.GetId() == 4 && ((form.SubForm)fb).type_ == form.SubForm.TYPE_MENU)
                {
                    subdlg = fb;
                    break;
                }
            }
            switch (type)
            {
                case 1:
                case 2:
                    if (GetComponentId(ID_SUBMENU) == null)
                    {
                        Set(v, e.component);
                        if (type == 1)
                        {
                            canvas_.KeyClick(VALUE_SELECT_1_2);
                        }
                    }
                    else if (Get(subdlg, v) != (v & 0xffff))
                    {
                        formMan_.Pop(formMan_.GetTopForm());
                        Set(subdlg, v, e.component);
                    }
                    break;
            }
        }

        /// <summary>
        /// Events 1 and 2 store the packed value; event 1 also clicks the option key or
        /// VALUE_SELECT_1_2.
        /// </summary>
        internal void OnTouchSubMenu(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 1:
                case 2:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Same two-step confirm as OnTouchDlgSel for plain list rows.
        /// </summary>
        internal void OnTouchList(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 1:
                case 2:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        if (c.Check(16)
                            && markComponentKey_ != c.GetKey())
                        {
                            // マーカー表示前
                            markComponentKey_ = e.component.GetKey();
                        }
                        else
                        {
                            // マーカー表示中
                            canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same two-step confirm for scroll-list rows.
        /// </summary>
        internal void OnTouchScrollList(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 1:
                case 2:
                    Set(v, e.component);
                    if (type == 1)
                    {
                        if (c.Check(16)
                            && markComponentKey_ != c.GetKey())
                        {
                            // マーカー表示前
                            markComponentKey_ = e.component.GetKey();
                        }
                        else
                        {
                            // マーカー表示中
                            canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Event 8 moves the stored top row by dy, event 9 sets it to dy; other events leave
        /// newValue at int.MaxValue and return. The result is clamped to [0, args[0] - args[1]].
        /// Example: args 20 and 5, top 12, event 8 with dy 6 give 18, clamped to 15.
        /// </summary>
        internal void OnTouchVScrollBar(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            // args : MAX列数、表示行数、リストキー
            int[] args = e.component.option.args;
            int max = args[0];
            int lc = args[1];
            int list = args.Length < 3 ? -1 : args[2];
            int newValue = int.MaxValue;
            switch (type)
            {
                case 8:
                    newValue = Get(v) + e.dy;
                    break;
                case 9:
                    newValue = e.dy;
                    break;
            }
            if (newValue == int.MaxValue)
            {
                return; // newValueはvに比較する値なため、ありえない値を使った
            }

            if (newValue > max - lc)
            {
                newValue = max - lc;
            }
            if (newValue < 0)
            {
                newValue = 0;
            }
            // When the top changes, a linked list cursor named by args[2] moves by the same
            // difference, kept within [0, args[0] - 1]; for ID_VSCROLLBAR2 it moves by twice the
            // difference with only the lower bound. Continuing the example: diff 3 moves a cursor
            // at 14 to 17.
            if (Get(v) != newValue)
            {
                int diff = newValue - Get(v);
                // スクロールバーの更新
                Set(v, newValue, e.component);
                // リスト連動
                if (list != -1)
                {
                    int l = Get(list);
                    if (c.id == ID_VSCROLLBAR2)
                    { // カメラ連動のスクロールバーは感度半分
                        l += diff * 2;
                        if (l < 0)
                        {
                            l = 0;
                        }
                    }
                    else
                    {
                        l += diff;
                        if (l < 0)
                        {
                            l = 0;
                        }
                        if (l >= max)
                        {
                            l = max - 1;
                        }
                    }
                    Set(list, l, e.component);
                }
            }
        }

        /// <summary>
        /// Needs a list key in args[2]. Event 13 moves the cursor up (lower half 0) or down (1)
        /// within [0, max - 1], scrolls the top so the cursor stays among lc visible rows, then
        /// pulls the top back while top + lc exceeds max. Example: max 20, lc 5, top 3, cursor 7
        /// moving down give 8 ≥ 3 + 5, so the top becomes 4.
        /// </summary>
        internal void OnTouchVScrollButton(int type, int v, TouchEvent e)
        {
            TouchOption a = e.component.option;
            int max = a.args[0];
            int lc = a.args[1];
            int list = a.args.Length < 3 ? -1 : a.args[2];
            if (list == -1)
            {
                return;
            }
            int key = v & 0xffff;
            switch (type)
            {
                case 13:
                    if (key == 0 && Get(list) > 0)
                    {
                        Set(list, Get(list) - 1, e.component);
                    }
                    if (key == 1 && Get(list) < max - 1)
                    {
                        Set(list, Get(list) + 1, e.component);
                    }
                    if (Get(list) >= Get(v) + lc)
                    {
                        Set(v, Get(list) - (lc - 1), e.component);
                    }
                    if (Get(list) < Get(v))
                    {
                        Set(v, Get(list), e.component);
                    }
                    while (Get(v) > 0 && max < Get(v) + lc)
                    {
                        Set(v, Get(v) - 1, e.component);
                    }
                    break;
            }
        }

        /// <summary>
        /// Event 0 restarts the marker animation and clears the marker unless a scroll bar or the
        /// marked component got event 0 in the same pass. Event 7 clears when the marked component
        /// has no event 7. Event 1 acts like event 0 but only while a marker is set.
        /// </summary>
        internal void OnTouchUnMarker(int type, int v, TouchEvent e)
        {
            TouchEvent te = null;
            switch (type)
            {
                case 0:
                    markComponentFrame_ = 0;
                    te = GetTouchEventId(ID_VSCROLLBAR, 0);
                    if (te != null)
                    {
                        return;
                    }
                    te = GetTouchEventId(ID_VSCROLLBAR2, 0);
                    if (te != null)
                    {
                        return;
                    }
                    te = GetTouchEventId(ID_VSCROLLBAR3, 0);
                    if (te != null)
                    {
                        return;
                    }
                    te = GetTouchEventId(ID_VSCROLLBAR4, 0);
                    if (te != null)
                    {
                        return;
                    }
                    if (markComponentKey_ != -1)
                    {
                        te = GetTouchEventKey(markComponentKey_, 0);
                        if (te != null)
                        {
                            return;
                        }
                    }
                    ClearMarker();
                    break;
                case 7:
                    if (markComponentKey_ == -1)
                    {
                        break;
                    }
                    te = GetTouchEventKey(markComponentKey_, 7);
                    if (te == null)
                    {
                        ClearMarker();
                    }
                    break;
                case 1:
                    if (markComponentKey_ == -1)
                    {
                        break;
                    }
                    te = GetTouchEventId(ID_VSCROLLBAR, 1);
                    if (te != null)
                    {
                        return;
                    }
                    te = GetTouchEventId(ID_VSCROLLBAR2, 1);
                    if (te != null)
                    {
                        return;
                    }
                    te = GetTouchEventId(ID_VSCROLLBAR3, 1);
                    if (te != null)
                    {
                        return;
                    }
                    te = GetTouchEventId(ID_VSCROLLBAR4, 1);
                    if (te != null)
                    {
                        return;
                    }
                    te = GetTouchEventKey(markComponentKey_, 1);
                    if (te != null)
                    {
                        return;
                    }
                    ClearMarker();
                    break;
            }
        }

        internal void OnTouchCamera(int type, int v, TouchEvent e)
        {
        }

        /// <summary>
        /// Event 9 stores e.dx as the knob position; event 0 does nothing.
        /// </summary>
        internal void OnTouchTrackBar(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 0:
                    break;
                case 9:
                    Set(v, e.dx, e.component);
                    break;
            }
        }

        /// <summary>
        /// Event 13 stores the packed value.
        /// </summary>
        internal void OnTouchOver(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 13:
                    Set(v, e.component);
                    break;
            }
        }

        /// <summary>
        /// Event 0 stores the packed value and adds an image-less ID_TAB effect whose arg_ is the
        /// hit rectangle {x, y, width, height} followed by the option args, so two args make six
        /// ints.
        /// </summary>
        internal void OnTouchTab(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            // 領域修正処理があるため、ここで追加
            switch (type)
            {
                case 0:
                    Set(v, e.component);
                    TouchEffect eff;
                    eff = AddEffect(TouchEffect.ID_TAB, c.paintX, c.paintY, -1, c);
                    int len = 4;
                    if (c.option != null && c.option.args != null)
                    {
                        len += c.option.args.Length;
                    }
                    int[] arg = new int[len];
                    arg[0] = c.x;
                    arg[1] = c.y;
                    arg[2] = c.width;
                    arg[3] = c.height;
                    if (c.option != null && c.option.args != null)
                    {
                        System.Array.Copy(c.option.args, 0,
                            arg, 4, c.option.args.Length);
                    }
                    eff.arg_ = arg;
                    break;
            }
        }

        /// <summary>
        /// Event 2 stores the packed value; event 5 clicks and starts the lit sign effect at the
        /// paint position plus half the hit size.
        /// </summary>
        internal void OnTouchPlusMinus(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 2:
                    Set(v, e.component);
                    break;
                case 5:
                    canvas_.KeyClick(GetKey(e.component, VALUE_SELECT_1_2));
                    if (c.id == ID_PLUS2)
                    {
                        AddEffect(TouchEffect.ID_BUTTON, c.paintX + c.width / 2,
                            c.paintY + c.height / 2, TEX_PLUS_L, c);
                    }
                    else if (c.id == ID_MINUS2)
                    {
                        AddEffect(TouchEffect.ID_BUTTON, c.paintX + c.width / 2,
                            c.paintY + c.height / 2, TEX_MINUS_L, c);
                    }
                    break;
            }
        }

        /// <summary>
        /// Event 5 clicks the option key if any, then, when option args are non-empty, reads four
        /// of them as {res, seb, frame, layer} to play a press effect from that seb sprite.
        /// </summary>
        internal void OnTouchButton(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 5:
                    int key = GetKey(e.component, -1);
                    if (key != -1)
                    {
                        canvas_.KeyClick(key);
                    }
                    if (c.option != null)
                    {
                        int[] args = c.option.args;
                        if (args != null && args.Length > 0)
                        {
                            int colId = args[0];
                            int lineId = args[1];
                            int frame = args[2];
                            int layer = args[3];
                            AppData appData = AppData.GetInstance();
                            ResourceManager resMan = appData.GetResourceManager(colId);
                            AddButtonEffect(c, resMan.seb[lineId], frame, layer);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Event 0 presses the option key with the second argument false, or stores the packed
        /// value when there is no key, and plays the same press effect as OnTouchButton; events 6
        /// and 10 release the key.
        /// </summary>
        internal void OnTouchButtonPress(int type, int v, TouchEvent e)
        {
            TouchComponent c = e.component;
            switch (type)
            {
                case 0:
                    int key = GetKey(e.component, -1);
                    if (key != -1)
                    {
                        canvas_.KeyDown(key, false);
                    }
                    else
                    {
                        Set(v, e.component);
                    }
                    if (c.option != null)
                    {
                        int[] args = c.option.args;
                        if (args != null && args.Length > 0)
                        {
                            int colId = args[0];
                            int lineId = args[1];
                            int frame = args[2];
                            int layer = args[3];
                            AppData appData = AppData.GetInstance();
                            ResourceManager resMan = appData.GetResourceManager(colId);
                            AddButtonEffect(c, resMan.seb[lineId], frame, layer);
                        }
                    }
                    break;
                case 6:
                case 10:
                    int key2 = GetKey(e.component, -1);
                    if (key2 != -1)
                    {
                        canvas_.KeyUp(key2);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the render rectangle, scale and font, then lets the forms draw, and they register
        /// touch components through AddTouch while doing so. The font, scale 100 and render
        /// rectangle are restored even if form drawing throws, and the overlays below are drawn at
        /// scale 100.
        /// </summary>
        public override void Draw(Graphics g)
        {
            g.SetRenderRect(GetX(), GetY(), GetWidth(), GetHeight());
            g.Scale(GetScaleRatio());
            var oldFont = g.GetFont(null);
            graphics_ = g;
            try
            {
                g.SetFont(font_);
                formMan_.Draw(g);
            }
            finally
            {
                graphics_ = null;

                g.SetFont(oldFont);
                g.Scale(100);
                g.ClearRenderRect();
            }
            // notesFrame_ stays 0 until set elsewhere; once started it counts up by one per frame.
            if (notesFrame_ != 0)
            {
                notesFrame_++;
            }

            // Overlays appear only while forms are not paused and the pad is shown: in debug
            // builds an FPS box, and when visibleTouchRange_ is on a red crosshair at the last
            // touch, converted by ratio / 100.
            if (!formMan_.IsPause() && !GamePad.GetInstance().hide_)
            {
                if (kairo.common.cfg.Config.DEBUG)
                {
                    g.SetColor(0, 0, 0);
                    g.SetRenderMode(1, 0x80, 0x80);
                    g.FillRect(GetX(), GetY(), 14, 14);
                    g.SetRenderMode();
                    g.SetColor(255, 255, 255);
                    g.DrawString(formMan_.GetFps(), GetX() + 1, GetY() + 1);
                }

                if (GamePad.GetInstance().visibleTouchRange_) {
                    g.SetColor(255, 0, 0);
                    g.DrawLine(GetX(), GetY() + lastTouchY * GetScaleRatio() / 100, GetX() + GetWidth(), GetY() + lastTouchY * GetScaleRatio() / 100);
                    g.DrawLine(GetX() + lastTouchX * GetScaleRatio() / 100, GetY(), GetX() + lastTouchX * GetScaleRatio() / 100, GetY() + GetHeight());
                }
            }
        }

        /// <summary>
        /// Draws a texture at 0.75 of its nominal T_W × T_H size.
        /// </summary>
        private void DrawImage(Graphics g, float x, float y, int imgId)
        {
            int[] tex = TEXTURES[imgId];
            const float scale = 0.75f;
            DrawScaledImage(g, x, y, tex[T_W] * scale, tex[T_H] * scale, imgId);
        }

        /// <summary>
        /// Draws a texture stretched to w × h, offset by 0.75 × T_X/T_Y. The source rectangle is
        /// TEXTURES' nominal coordinates times actual sheet width / IMAGE_WIDTH, rounded to whole
        /// pixels; the sheet must be loaded.
        /// </summary>
        private void DrawScaledImage(Graphics g, float x, float y,
            float w, float h, int imgId)
        {
            int[] tex = TEXTURES[imgId];
            Image img = images_[tex[T_IMG]];
            float imgScale = (float)img.GetWidth() / IMAGE_WIDTH[tex[T_IMG]];
            const float scale = 0.75f;
            g.DrawScaledImage(img, x + tex[T_X] * scale, y + tex[T_Y] * scale,
                w, h,
                (int)(tex[T_U] * imgScale + 0.5f), (int)(tex[T_V] * imgScale + 0.5f),
                (int)(tex[T_W] * imgScale + 0.5f), (int)(tex[T_H] * imgScale + 0.5f));
        }

        /// <summary>
        /// Returns {x offset, y offset, width, height} at 0.75 scale in the shared
        /// GetImageRect_result buffer.
        /// </summary>
        private static float[] GetImageRect(int imgId)
        {
            int[] tex = TEXTURES[imgId];
            const float scale = 0.75f;
            float[] result = GetImageRect_result;
            result[0] = tex[T_X] * scale;
            result[1] = tex[T_Y] * scale;
            result[2] = tex[T_W] * scale;
            result[3] = tex[T_H] * scale;
            return result;
        }

        private int[] drawVerticalScroll_tmp = new int[2];
        /// <summary>
        /// value is the top row, maximum the last index and largeChange the visible count; type 0
        /// draws a framed side track and type 1 a list-style track. The thumb is proportional: h
        /// 100, value 5, maximum 19, largeChange 5 give baseY y + 25 and baseH 25. Returns the
        /// shared {thumbY, thumbH}, or null when the thumb has no height.
        /// </summary>
        public int[] DrawVerticalScroll(Graphics g, int x, int y, int w, int h,
            int value, int maximum, int largeChange, bool touch, int type)
        {
            // maximum is raised to largeChange - 1 so the thumb is never taller than the track.
            if (maximum < largeChange - 1)
            {
                maximum = largeChange - 1;
            }
            if (type == 0)
            {
                x += 1;
                h -= 2;
            }
            if (type == 0)
            { // サイドのスクロールバー
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(227, 227, 227));
                g.DrawRect2(x, y, w, h);
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
                g.FillRect(x + 1, y + 1, w - 2, h - 2);
            }
            else
            { // スクロールリストのカーソル上をリストが移動
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(168, 95, 80));
                g.FillRect(x, y - 1, w + 2, h + 2);
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(202, 150, 66));
                g.FillRect(x + w / 2, y, 1, h - 2);
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(202, 150, 66));
                g.FillRect(x, y, w, 1);
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(202, 150, 66));
                g.FillRect(x, y - 1 + h - 2, w, 1);
            }
            // スクロールバー本体
            if (maximum < 0)
                maximum = 0;
            // maximum was floored at 0 just above, so maximum + 1 is never 0 in these divisions.
            int baseY = y + value * h / (maximum + 1);
            int baseH = largeChange * h / (maximum + 1);
            if (baseY + baseH > y + h)
            {
                baseH = h - baseY;
            }
            // The thumb is trimmed so it ends at y + h - 1 at most.
            int of = baseY + baseH - (y + h - 1);
            if (of > 0)
            {
                baseH -= of;
            }
            if (baseH <= 0)
            {
                return null;
            }
            // Type 0 uses the same green pair whether touched or not; type 1 uses a darker orange
            // while touched; any other type draws in colour 0.
            int outerColor;
            int innerColor;
            if (type == 0)
            {
                if (touch)
                {
                    outerColor = kairo.unity.ui.Graphics.GetColorOfRGB(17, 144, 37); //	新デザイン対応に変更
                    innerColor = kairo.unity.ui.Graphics.GetColorOfRGB(0, 235, 48);
                }
                else
                {
                    outerColor = kairo.unity.ui.Graphics.GetColorOfRGB(17, 144, 37);
                    innerColor = kairo.unity.ui.Graphics.GetColorOfRGB(0, 235, 48);
                }
            }
            else if (type == 1)
            {
                if (touch)
                {
                    outerColor = kairo.unity.ui.Graphics.GetColorOfRGB(240, 130, 0);
                    innerColor = kairo.unity.ui.Graphics.GetColorOfRGB(240, 130, 0);
                }
                else
                {
                    outerColor = kairo.unity.ui.Graphics.GetColorOfRGB(255, 178, 16);
                    innerColor = kairo.unity.ui.Graphics.GetColorOfRGB(255, 178, 16);
                }
            }
            else
            {
                outerColor = innerColor = 0;
            }
            g.SetColor(outerColor);
            g.DrawRect2(x + 1, baseY + 1, w - 2, baseH - 1);
            g.SetColor(innerColor);
            g.DrawRect2(x + 2, baseY + 2, w - 4, baseH - 3);
            // The same two-int array is reused on every call, so callers read thumb top and height
            // before drawing another scroll bar.
            drawVerticalScroll_tmp[0] = baseY;
            drawVerticalScroll_tmp[1] = baseH;
            return drawVerticalScroll_tmp;
        }

        /// <summary>
        /// With imgId -1 the effect carries no image. Otherwise its argument is {sheet, {dest w,
        /// dest h at 0.75, source u, v, w, h scaled to the loaded sheet}}, and it starts at the
        /// given point shifted by the texture offset.
        /// </summary>
        public TouchEffect AddEffect(int id, int x, int y, int imgId, TouchComponent c)
        {
            if (imgId == -1)
            { // 画像指定の無いエフェクト
                TouchEffect eff = effMan_.AddEffect(this, id, x, y, c, null);
                return eff;
            }
            int[] tex = TEXTURES[imgId];
            Image img = images_[tex[T_IMG]];
            float imgScale = (float)img.GetWidth() / IMAGE_WIDTH[tex[T_IMG]];
            const float scale = 0.75f;
            object arg = new object[] {
                images_[tex[T_IMG]],
                new float[] {
                    tex[T_W] * scale, tex[T_H] * scale,
                    tex[T_U] * imgScale, tex[T_V] * imgScale,
                    tex[T_W] * imgScale, tex[T_H] * imgScale}
            };
            TouchEffect effect = effMan_.AddEffect(this, id, x + tex[T_X] * scale,
                y + tex[T_Y] * scale, c, arg);
            return effect;
        }

        /// <summary>
        /// Starts an image-less button effect at the component's paint position, then gives it the
        /// sprite's image and a float array {ix, iy, iw, ih, ix, iy} from GetSprite (index 1 image
        /// id, 2 and 3 size, 4 and 5 position). Returns null when the sprite has no image.
        /// </summary>
        public TouchEffect AddButtonEffect(TouchComponent c, Seb seb, int frame, int layer)
        {
            int x = c.paintX;
            int y = c.paintY;

            TouchEffect eff = AddEffect(TouchEffect.ID_BUTTON, x, y, -1, null);

            int[] uv = seb.GetSprite(frame, layer);
            int imgId = uv[1];
            if (imgId == -1)
            {
                return null;
            }

            Image img = seb.GetManager().img[imgId];
            int ix = uv[4];
            int iy = uv[5];
            int iw = uv[2];
            int ih = uv[3];

            eff.arg_ = new object[] { img, new float[] { ix, iy, iw, ih, ix, iy } };

            return eff;
        }

        /// <summary>
        /// Rotation drops any selection marker.
        /// </summary>
        public override void RotateClear()
        {
            ClearMarker();
        }

        public override void OnReceiveTouchEvent(MotionEvent evt)
        {
            base.OnReceiveTouchEvent(evt);
            if (evt.GetAction() == 0
                && GetY() <= evt.GetY() && evt.GetY() <= GetY() + GetHeight())
            {
                kairo.unity.form.FormBase topForm = formMan_.GetTopForm();
            }
        }

        /// <summary>
        /// Returns the option's first key, or defaultKey when the component has no option or an
        /// empty key list.
        /// </summary>
        private int GetKey(TouchComponent c, int defaultKey)
        {
            if (c.option != null && c.option.keys != null && c.option.keys.Length > 0)
            {
                return c.option.keys[0];
            }
            return defaultKey;
        }

        /// <summary>
        /// Checks against the form currently being drawn.
        /// </summary>
        public override bool CanRegistComponent()
        {
            return CanRegistComponent(formMan_.GetCurrentForm());
        }

        /// <summary>
        /// Allowed when form is the top form, or when the top form and form both have id 4 and are
        /// menu SubForms, so a menu below a menu can still register components.
        /// </summary>
        public bool CanRegistComponent(kairo.unity.form.FormBase form)
        {
            kairo.unity.form.FormBase top = formMan_.GetTopForm();
            kairo.unity.form.FormBase current = form;

            if (top == current)
            {
                return true;
            }

            int menuInTopId = -1;
            if (top.GetId() == 4)
            {
                menuInTopId = ((form.SubForm)top).type_;
            }
            if (top.GetId() != current.GetId()
                || top.GetId() != 4
                || !((form.SubForm)top).IsMenu()
                || !((form.SubForm)current).IsMenu())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the request and appends the current scale × 100 as its last element, which
        /// EndTouchRegist divides by 100 to draw the entry at that scale.
        /// </summary>
        private void AddDelayPaintBuffer(Graphics g, int[] paint)
        {
            int[] paintWithScale = new int[paint.Length + 1];
            System.Array.Copy(paint, 0, paintWithScale, 0, paint.Length);
            paintWithScale[paintWithScale.Length - 1] = (int)(g.GetScale() * 100); // スケール
            delayPaintBuffer_.Add(paintWithScale);
        }
    }
}
