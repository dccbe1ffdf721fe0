using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Switches a material of the standard shader between opaque and transparent drawing.
	/// </summary>
	public static class StandardShaderUtils
	{
		public enum BlendMode
		{
			Opaque,
			Cutout,
			Fade,
			Transparent
		}

		public static void ChangeRenderMode(Material material, BlendMode blendMode)
		{
			// Blend factors: 0 zero, 1 one, 5 source alpha, 10 one minus source alpha.
			material.SetFloat("_Mode", (float)blendMode);
			switch (blendMode)
			{
			case BlendMode.Opaque:
				material.SetInt("_SrcBlend", 1);
				material.SetInt("_DstBlend", 0);
				material.SetInt("_ZWrite", 1);
				material.renderQueue = -1;
				break;
			case BlendMode.Cutout:
				material.SetInt("_SrcBlend", 1);
				material.SetInt("_DstBlend", 0);
				material.SetInt("_ZWrite", 1);
				material.renderQueue = 2450;
				break;
			case BlendMode.Fade:
				material.SetInt("_SrcBlend", 5);
				material.SetInt("_DstBlend", 10);
				material.SetInt("_ZWrite", 0);
				material.renderQueue = 3000;
				break;
			case BlendMode.Transparent:
				material.SetInt("_SrcBlend", 1);
				material.SetInt("_DstBlend", 10);
				material.SetInt("_ZWrite", 0);
				material.renderQueue = 3000;
				break;
			}
		}
	}
}
