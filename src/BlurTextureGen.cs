/*
 * Produces a blurred, CPU-readable copy of a texture. It copies the input into a render texture,
 * downsamples it with shader pass 0, then runs blurIterations rounds of vertical and horizontal
 * passes over pooled temporary render textures. The last result is read back into a new Texture2D,
 * which the caller owns. The intermediate render texture and the material are destroyed before
 * returning.
 */
using UnityEngine;

public class BlurTextureGen : MonoBehaviour
{
    [Range(0.0f, 10.0f)]
    public float blurSize = 3.0f;
    [Range(1, 4)]
    public int blurIterations = 2;
    public BlurType blurType;


    [Range(0.0f, 2.0f)]
    public static int downsample = 1;

    public enum BlurType
    {
        StandardGauss = 0,
        SgxGauss = 1,
    }

    public Texture2D GenerateBlurredTexture(Texture2D texRef)
    {
        Material material =
            new Material(Shader.Find("Hidden/FastBlur"))
                {
                    hideFlags = HideFlags.DontSave
                };

        RenderTexture rt = new RenderTexture(texRef.width, texRef.height, 0);

        RenderTexture.active = rt;
        Graphics.Blit(texRef, rt);

        // invOne is 1 / 2^downsample, so downsample 1 gives 0.5, and blurSize 3 becomes sample
        // offsets of +1.5 and -1.5.
        var invOne = 1.0f / (1.0f * (1 << downsample));
        material.SetVector("_Parameter", new Vector4(blurSize * invOne, -blurSize * invOne, 0.0f, 0.0f));
        rt.filterMode = FilterMode.Bilinear;
        // Each downsample step halves both sides, so a 512x256 input with downsample 1 is blurred
        // at 256x128.
        var rtW = rt.width >> downsample;
        var rtH = rt.height >> downsample;

        // downsample
        var rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, rt.format);
        rt2.filterMode = FilterMode.Bilinear;
        Graphics.Blit(rt, rt2, material, 0);


        // SgxGauss moves the vertical and horizontal passes from 1 and 2 to 3 and 4.
        var passOffs = blurType == BlurType.StandardGauss ? 0 : 2;

        for (var i = 0; i < blurIterations; ++i)
        {
            var iterationOffs = (i * 1.0f);
            // Each iteration widens the spread by its index: with the numbers above, iteration 0
            // uses 1.5 and iteration 1 uses 2.5.
            material.SetVector("_Parameter", new Vector4(blurSize * invOne + iterationOffs, -blurSize * invOne - iterationOffs, 0.0f, 0.0f));

            // vertical blur
            var rt3 = RenderTexture.GetTemporary(rtW, rtH, 0, rt.format);
            rt3.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rt2, rt3, material, 1 + passOffs);
            // The source is released once it has been read and rt2 always points at the latest
            // result, so only one temporary stays alive between passes.
            RenderTexture.ReleaseTemporary(rt2);
            rt2 = rt3;

            // horizontal blur
            rt3 = RenderTexture.GetTemporary(rtW, rtH, 0, rt.format);
            rt3.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rt2, rt3, material, 2 + passOffs);
            RenderTexture.ReleaseTemporary(rt2);
            rt2 = rt3;
        }

        // The output keeps the downsampled size, not the input size.
        Texture2D readableRT = new Texture2D(rt2.width, rt2.height, TextureFormat.RGBA32, true);
        // ReadPixels reads from the active render texture, so rt2 must be made active first, and
        // Apply uploads the pixels.
        RenderTexture.active = rt2;
        readableRT.ReadPixels(new Rect(0, 0, rt2.width, rt2.height), 0, 0);
        readableRT.Apply();
        RenderTexture.active = null;

        RenderTexture.ReleaseTemporary(rt2);
        Destroy(rt);
        Destroy(material);

        return readableRT;
    }
}
