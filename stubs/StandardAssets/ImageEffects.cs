// Stand-in for the Standard Assets image-effect helpers that TwirlEffect, VortexEffect and
// ImageRefractionEffect call, written from those callers; not the Standard Assets code.
using UnityEngine;

public static class ImageEffects
{
	/// Puts the distortion's angle, centre and radius into the material, then draws source into
	/// destination through it.
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
	{
		material.SetFloat("_Angle", angle);
		material.SetVector("_CenterRadius", new Vector4(center.x, center.y, radius.x, radius.y));
		BlitWithMaterial(material, source, destination);
	}

	/// Draws source into destination through the material.
	public static void BlitWithMaterial(Material material, RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, material);
	}
}
