// 代役 (stand-in): Java 互換層の java.lang.Object。
// Java の Object は C# の object そのもので、型としては書かない。型を置くと `using System; using java.lang;`
// のファイル (GamePad.cs) で `Object` が System.Object と曖昧になる。コードが java.lang.Object を使うのは
// SubForm.RankingItemTraderBoxes.cs の別名 `using Object = java.lang.Object;` (使われない) だけなので、名前空間として置いて
// その別名を解決させる (using java.lang; は入れ子の名前空間を取り込まないので曖昧にならない)。
namespace java.lang.Object {
	// 名前空間をアセンブリに残すための印
	internal static class Marker {
	}
}
