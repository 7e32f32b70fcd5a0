// Stand-in for the ImageEffects helper class of Unity's Standard Assets (Image Effects), written
// from its caller in src/ (VortexEffect); it is not the original code. Nothing is drawn: the
// distortion's values are put on the material and the image is passed through it.
using UnityEngine;

public static class ImageEffects
{
	/// <summary>Swirls the source into the destination by angle degrees around center, within radius (both in screen fractions).</summary>
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
	{
		if (material != null)
		{
			material.SetFloat("_Angle", angle);
			material.SetVector("_CenterRadius", new Vector4(center.x, center.y, radius.x, radius.y));
			Graphics.Blit(source, destination, material);
		}
		else
		{
			Graphics.Blit(source, destination);
		}
	}
}
