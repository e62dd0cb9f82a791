// 代役 (stand-in): Unity 標準アセットの UnityStandardAssets.ImageEffects.Blur (ぼかし効果)。描画が無いので設定を持つだけ。
namespace UnityStandardAssets.ImageEffects {

public class Blur : UnityEngine.MonoBehaviour {
	public int iterations = 3;
	public float blurSpread = 0.6f;
	public UnityEngine.Shader blurShader;
}

}
