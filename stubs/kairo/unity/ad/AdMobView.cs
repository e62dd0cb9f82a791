// 代役 (stand-in): kairo フレームワークの AdMobView (バナー広告)。広告は出ないので高さは 0。
namespace kairo.unity.ad {

public static class AdMobView {
	public static int GetAdHeight() {
		return 0;
	}
}

}
