// Stand-in for Unity Standard Assets' BloomOptimized image effect: a component that does nothing.
namespace UnityStandardAssets.ImageEffects {
  public class BloomOptimized : UnityEngine.MonoBehaviour { }
}
