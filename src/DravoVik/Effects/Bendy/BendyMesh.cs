/*
 * Holds a bend amount and pushes it into the renderer's "_Bend" shader property through a
 * MaterialPropertyBlock, so the bend shows without editing the shared material. BendyDock reads
 * the same BendAmount, so point mappings bend together with the mesh.
 */
using UnityEngine;
using DravoVik.Core;

namespace DravoVik.Effects.Bendy
{
  public class BendyMesh : MonoBehaviour
  {
    [SerializeField] MeshRenderer m_Renderer;
    
    float m_BendAmount;

    MaterialPropertyBlock m_MaterialPropertyBlock;


    public void ApplyBend(float value)
    {
      // When the renderer or property is missing, the call does nothing.
      if (IsEnabled)
      {
        MaterialPropertyBlock.SetFloat(BendPropertyID, value);
        Renderer.SetPropertyBlock(MaterialPropertyBlock);
      }
    }


    public float BendAmount
    {
      get
      {
        return m_BendAmount;
      }
      set
      {
        // Writing an unchanged value skips the block upload. Note that the stored value updates
        // even when IsEnabled is false.
        if (m_BendAmount != value)
        {
          m_BendAmount = value;
          ApplyBend(m_BendAmount);
        }
      }
    }
    public MaterialPropertyBlock MaterialPropertyBlock
    {
      get
      {
        // Created on first use and filled from the renderer's current block, so other values
        // already on the renderer survive when SetPropertyBlock writes it back.
        if (m_MaterialPropertyBlock == null)
        {
          m_MaterialPropertyBlock = new MaterialPropertyBlock();
          Renderer.GetPropertyBlock(m_MaterialPropertyBlock);
        }

        return m_MaterialPropertyBlock;
      }
    }
    public MeshRenderer Renderer
    {
      get { return m_Renderer; }
    }
    public Transform Transform
    {
      get { return transform; }
    }


    void Awake()
    {
      // The property ID is resolved once here.
      BendPropertyID = Shader.PropertyToID("_Bend");
    }


    int BendPropertyID { get; set; }
    bool IsEnabled {
      get{
        // Requires both an assigned renderer and a shared material that declares the property.
        return Renderer
          && Renderer.sharedMaterial.HasProperty(BendPropertyID);
      }
    }
  }
}
