using UnityEngine;

/// Base for image effects that render with a material
[RequireComponent (typeof (Camera))]
[AddComponentMenu ("")]
public class WeltarexImageEffectBase : MonoBehaviour
{
	/// Material used to render the image effect, set in the inspector
	public Material material;
	
	protected void Start(){
		// Disable if we don't support image effects
		if (!SystemInfo.supportsImageEffects) {
			// Once disabled, Unity stops calling OnRenderImage, so the camera renders unprocessed.
			enabled = false;
		}
	}
}
