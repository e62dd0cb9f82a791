// 代役 (stand-in): kairo フレームワークの PropertyKey (セーブの ints の添字の名前)。
// save_.ints の添字と sysSave_.ints の添字が混ざっている。値はゲームのコード (数字で書いた添字、
// main.AppData の SAVEI_* / SYSSAVEI_* 等の定数) に合わせ、どこにも無いものには空いている添字を割り当てた。
namespace kairo.unity.util {

public enum PropertyKey {
	// save_.ints
	MONTH = 10,
	TIME = 13,				// 時刻(秒)
	POPULATION = 18,
	TOWN_LEVEL = 22,
	RIDE_NUM = 30,
	TOTAL_EXIT_NUM = 31,
	ITEM_FOUND = 32,
	CHARA_FOUND = 33,		// AppData.FOUND_CHARACTER_NUM
	MAP_FOUND = 36,
	ROUTE_FOUND = 40,
	NARROW_NUM = 41,
	TOTAL_CUSTOMER = 42,
	// sysSave_.ints
	COIN = 16,
	ACTIVE_GAME_SPEED = 23,	// 高速モードの切り替え
	RESEARCHER_FOUND = 24,	// AppData.FOUND_RESEARCHER
	BUILDING_FOUND = 25,	// AppData.FOUND_EXISTENCE
	TRAIN_FOUND = 26,
}

}
