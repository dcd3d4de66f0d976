using UnityEngine;

/// <summary>
/// Draws the camera's image through mat (the screen transition effect) while enabled.
/// </summary>
public class ApplyImgEffectToCam : MonoBehaviour {

    public Material mat;

    void OnRenderImage(RenderTexture src, RenderTexture dst) {
        Graphics.Blit(src, dst, mat);
    }
}
