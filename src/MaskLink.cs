/*
 * Passes a layer number to the sprite's material as the shader property _Layer, both on Start and
 * whenever Layer is set.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class MaskLink : MonoBehaviour
{
    private Material m_Material;

    [SerializeField]
    private int m_Layer = 1;

    public int Layer { 
        get
        {
            return m_Layer;
        }
        set
        {
            m_Layer = value;
            UpdateMaterial();
        }
    }

    void Start()
    {
        if (m_Material == null)
        {
            // Reading SpriteRenderer.material gives this renderer its own material instance, so
            // _Layer affects only this sprite.
            m_Material = GetComponent<SpriteRenderer>().material;
            
        }
        
        UpdateMaterial();
    }

    
    void UpdateMaterial()
    {
        
        if (m_Material == null)
        {
            m_Material = GetComponent<SpriteRenderer>().material;
        }

        m_Material.SetInt("_Layer", m_Layer);

    }

}
