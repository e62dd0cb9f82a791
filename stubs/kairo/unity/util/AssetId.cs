// 代役 (stand-in): kairo フレームワークの AssetId (リソースパックの Seb の番号)。名前の数字がパックの中の番号。
namespace kairo.unity.util {

public enum AssetId {
	EFF7 = 7,
	EFF17 = 17,
	EFF22 = 22,
	EFF23 = 23,
	EFF40 = 40,
	EFF41 = 41,
	EFF45 = 45,
	MAP122 = 122,
}

}
