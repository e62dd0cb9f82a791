// 代役 (stand-in): kairo フレームワークの PropertyKey (セーブの ints の添字の名前)。
// save_.ints の添字と sysSave_.ints の添字 (COIN, ACTIVE_GAME_SPEED, *_FOUND の一部) が混ざっている。
// 値はゲームのコードが数字で書いている添字に合わせた (月 10, 時刻 13, 人口 18, タウンレベル 22, コイン 16, 高速 23)。
// 残りは数字で使われていない添字を割り当てた。
namespace kairo.unity.util {

public enum PropertyKey {
	// save_.ints
	MONTH = 10,
	TIME = 13,
	POPULATION = 18,
	TOWN_LEVEL = 22,
	RIDE_NUM = 30,
	CHARA_FOUND = 31,
	ITEM_FOUND = 32,
	MAP_FOUND = 34,
	ROUTE_FOUND = 36,
	TOTAL_EXIT_NUM = 39,
	NARROW_NUM = 40,
	TOTAL_CUSTOMER = 41,
	// sysSave_.ints
	COIN = 16,
	ACTIVE_GAME_SPEED = 23,
	TRAIN_FOUND = 26,
	RESEARCHER_FOUND = 27,
	BUILDING_FOUND = 30,
}

}
