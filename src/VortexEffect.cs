using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("Image Effects/Vortex")]
public class VortexEffect : WeltarexImageEffectBase
{
	public Vector2 radius = new Vector2(0.4f,0.4f);
	public float angle = 50;
	public Vector2 center = new Vector2(0.5f,0.5f);

	// Called by the camera to apply the image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// Same call as the twirl effect; the material decides which distortion is drawn.
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
