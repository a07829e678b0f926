using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("Image Effects/Twirl")]
public class TwirlEffect : WeltarexImageEffectBase
{	
	public Vector2 radius = new Vector2(0.3f,0.3f);
	public float angle = 50;
	public Vector2 center = new Vector2(0.5f,0.5f);
	
	// Called by the camera to apply the image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// Parameters are passed every frame, so inspector edits apply at once, even in the editor.
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
