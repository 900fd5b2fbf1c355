/*
 * Holds a normal material set and a god material set for one renderer and assigns a whole set on
 * request; GraphicStateSwitchManager is what calls these switches. The renderer is fetched only in
 * play mode. Both arrays pass through MaterialArrayUtility.SetColorArray in Awake in every mode.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class GraphicStateSwitch : MonoBehaviour
{
    [SerializeField]
    private Material[]  m_oNormalStateMaterials;
    [SerializeField]
    private Material[]  m_oGodStateMaterials;
    
    private Renderer    m_oRenderer;

    protected void Awake()
    { 
        if (Application.isPlaying == true)
        {
            m_oRenderer = GetComponent<Renderer>();
        }

        MaterialArrayUtility.SetColorArray(ref m_oGodStateMaterials);
        MaterialArrayUtility.SetColorArray(ref m_oNormalStateMaterials);
    }

    public void SwitchToGodMaterial()
    {
        // A null set leaves the renderer's current materials unchanged.
        if(m_oGodStateMaterials != null)
        {
            m_oRenderer.materials = m_oGodStateMaterials;
        }
    }

    public void SwitchToHumanMaterial()
    {
        if(m_oNormalStateMaterials != null)
        {
            m_oRenderer.materials = m_oNormalStateMaterials;
        }
    }

    /// <summary>
    /// The setters replace a set without running SetColorArray again or applying the set to the
    /// renderer.
    /// </summary>
    public Material[] NormalStateMaterials
    {
        get
        {
            return m_oNormalStateMaterials;
        }
        set
        {
            m_oNormalStateMaterials = value;
        }
    }

    public Material[] GodStateMaterials
    {
        get
        {
            return m_oGodStateMaterials;
        }
        set
        {
            m_oGodStateMaterials = value;
        }
    }
} 
