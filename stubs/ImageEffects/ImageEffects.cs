// Stand-in for Unity's Standard Assets image effects: camera components that hold their settings
// and enabled state; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour { }
    public class Grayscale : PostEffectsBase { }
    public class SepiaTone : PostEffectsBase { }
    public class ColorCorrectionCurves : PostEffectsBase { }
    public class VignetteAndChromaticAberration : PostEffectsBase { public float intensity; }
    public class BlurOptimized : PostEffectsBase { public float blurSize = 3f; public int blurIterations = 2; }
    public class BloomOptimized : PostEffectsBase { public float intensity = 0.75f; }
}
