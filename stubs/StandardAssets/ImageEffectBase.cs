// Stand-in for ImageEffectBase of Unity's Standard Assets (Image Effects), written from its
// callers in src/ (VortexEffect and BlackScreen derive from it); it is not the original code.
// Nothing is rendered: it only holds the shader and the material made from it.
using UnityEngine;

[AddComponentMenu("")]
public class ImageEffectBase : MonoBehaviour
{
	/// <summary>The shader the effect's material uses.</summary>
	public Shader shader;

	private Material m_Material;

	/// <summary>Switches the effect off when its shader cannot run. A missing shader is let be, since nothing is drawn.</summary>
	protected virtual void Start()
	{
		if (shader != null && !shader.isSupported)
			enabled = false;
	}

	/// <summary>The effect's own material, made from the shader on first use.</summary>
	protected Material material
	{
		get
		{
			if (m_Material == null)
			{
				m_Material = new Material(shader);
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}

	/// <summary>Drops the material; it is made again when next needed.</summary>
	protected virtual void OnDisable()
	{
		if (m_Material)
			DestroyImmediate(m_Material);
		m_Material = null;
	}
}
