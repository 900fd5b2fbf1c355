/*
 * Runs the inherited UV scroll only while the mask manager reports god state, aiming it at one
 * chosen material of the renderer.
 */
using UnityEngine;

public class UVAnimationGod : UVAnimation {
    [SerializeField]
    private MaskManager m_oMaskManager;
    [SerializeField]
    private int m_iMaterialIndex;
    
	private Renderer m_oRenderer;

	override protected void Start () {
        base.Start();
        m_oRenderer = GetComponent<Renderer>();
	}
	
	protected void OnEnable()
    {
        m_oMaskManager.OnGodModeStarted += GodModeStarted;
    }
    
    protected void OnDisable()
    {
        m_oMaskManager.OnGodModeStarted -= GodModeStarted;
    }
	
    void GodModeStarted()
    {
        m_oMaterial = m_oRenderer.materials[m_iMaterialIndex];
    }
    
    override protected void Update () {
        if (m_oMaskManager.IsInGodState)
        {
            // Re-fetched every update, so scrolling targets the material at m_iMaterialIndex
            // instead of the one base.Start picked.
            m_oMaterial = m_oRenderer.materials[m_iMaterialIndex];
            base.Update();
        }
    }
}
