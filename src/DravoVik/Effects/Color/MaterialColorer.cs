/*
 * Sets a color on a renderer through a MaterialPropertyBlock, under a shader property whose name
 * is set in the inspector. The serialized color is applied once in Awake, and again whenever Color
 * is assigned a different value.
 */
using UnityEngine;

namespace DravoVik.Effects.Color
{
  using Color = UnityEngine.Color;

  public class MaterialColorer : MonoBehaviour
  {
    [SerializeField] Renderer m_Renderer;
    [SerializeField] string m_PropertyName;
    [SerializeField] Color m_Color;

    MaterialPropertyBlock m_MaterialPropertyBlock;


    public void ApplyColor(Color value)
    {
      if (IsEnabled)
      {
        MaterialPropertyBlock.SetColor(ColorPropertyID, value);
        Renderer.SetPropertyBlock(MaterialPropertyBlock);
      }
    }


    public Color Color
    {
      get
      {
        return m_Color;
      }
      set
      {
        // Equal values return early, so repeated assignments cause no renderer writes.
        if (m_Color != value)
        {
          m_Color = value;
          ApplyColor(value);
        }
      }
    }
    int ColorPropertyID { get; set; }
    /// <summary>
    /// With no renderer, or a material lacking the named property, ApplyColor does nothing.
    /// </summary>
    bool IsEnabled { get { return Renderer && Renderer.sharedMaterial.HasProperty(ColorPropertyID); } }
    MaterialPropertyBlock MaterialPropertyBlock
    {
      get
      {
        if (m_MaterialPropertyBlock == null)
        {
          m_MaterialPropertyBlock = new MaterialPropertyBlock();
          // Filled from the renderer's existing block so other properties already set on it are
          // kept.
          Renderer.GetPropertyBlock(m_MaterialPropertyBlock);
        }

        return m_MaterialPropertyBlock;
      }
    }
    Renderer Renderer
    {
      get { return m_Renderer; }
    }


    void Awake()
    {
      // The ID comes from m_PropertyName here, so the name must be set before Awake. The following
      // call pushes the inspector color.
      ColorPropertyID = Shader.PropertyToID(m_PropertyName);
      ApplyColor(Color);
    }
  }
}
