namespace ext.util
{
	/// <summary>
	/// 共通処理の入れ物。SubForm.TrainCarRouteBoxes.cs が別名 common として参照する(中身はまだ使われていない)。
	/// </summary>
	public static class Common
	{
	}
}
