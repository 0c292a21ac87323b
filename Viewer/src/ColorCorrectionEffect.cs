/*
 * Unity image effect that passes the ramp texture to the material as "_RampTex" and blits every
 * rendered frame through that material.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Color Adjustments/Color Correction (Ramp)")]
public class ColorCorrectionEffect : ImageEffectBase
{
	public Texture textureRamp;

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		material.SetTexture("_RampTex", textureRamp);
		Graphics.Blit(source, destination, material);
	}
}
