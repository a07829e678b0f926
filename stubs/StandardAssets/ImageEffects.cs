// Stand-in for the Standard Assets image-effect helpers that TwirlEffect, VortexEffect and
// ImageRefractionEffect call, written from those callers; not the Standard Assets code.
using UnityEngine;

public static class ImageEffects
{
	/// Draws source into destination through the material; the distortion's angle, centre and
	/// radius go to the shader, which does not run here.
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
	{
		BlitWithMaterial(material, source, destination);
	}

	/// Draws source into destination through the material.
	public static void BlitWithMaterial(Material material, RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, material);
	}
}
