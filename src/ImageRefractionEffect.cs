using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("Image Effects/Image Refraction")]
public class ImageRefractionEffect : WeltarexImageEffectBase
{
    // Called by the camera to apply the image effect
    void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
        // Draws source into destination through the inspector-assigned material.
        ImageEffects.BlitWithMaterial (material, source, destination);
    }
}
