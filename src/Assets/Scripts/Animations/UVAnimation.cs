/*
 * Scrolls a material's texture offset at a fixed speed while the renderer is visible. It scrolls
 * either continuously or once from an initial to a final UV, with an optional random pause before
 * each replay.
 */
using UnityEngine;

public class UVAnimation : MonoBehaviour {
    [SerializeField]
    private Vector2 m_vScrollSpeed;
    [SerializeField]
    private string m_sTextureField;
	[SerializeField]
	private Vector2 m_vInitialUV = Vector2.zero;
	[SerializeField]
	private Vector2 m_vFinalUV = Vector2.zero;
	[SerializeField]
	private bool m_bContinuous = true;
    [SerializeField]
    private bool m_bLoop = false;
    [SerializeField]
    private float m_fMinTimeBetweenLoop = 0;
    [SerializeField]
    private float m_fMaxTimeBetweenLoop = 0;
    
    protected Material m_oMaterial;
	private Vector2 m_vScrollPosition;
    
    private bool m_bScrolling = false;
	private bool m_bVisible = false;
    
    private float m_fTimeBeforeNextPlay = 0f;
    private float m_fTimeElapsedBeforeNextPlay = 0f;
	
	// Use this for initialization
	protected virtual void Start () {
        m_oMaterial = GetComponent<Renderer>().material;
		m_vScrollPosition = m_vInitialUV;
		m_bScrolling = m_bContinuous;
		m_bVisible = GetComponent<Renderer>().isVisible;
	}
	
	protected virtual void Update () {
		// Visibility comes from Start and the OnBecameVisible/Invisible callbacks; hidden objects
		// neither scroll nor count down the pause.
		if (!m_bVisible)
			return;
		
		if (m_bScrolling)
		{
			// Per-frame steps are wrapped to (-1, 1), and the position is wrapped again below, so
			// the offset stays within one texture unit in either direction.
			float deltaX = (m_vScrollSpeed.x * UnityEngine.Time.deltaTime) % 1f;
	        float deltaY = (m_vScrollSpeed.y * UnityEngine.Time.deltaTime) % 1f;
	        m_vScrollPosition = m_vScrollPosition + new Vector2(deltaX, deltaY);
			
			if(!m_bContinuous)
			{
				// An axis counts as done once it passes the final value in that value's sign
				// direction. A final component of 0 always counts as done, so a final UV of (0.5,
				// 0) stops as soon as x reaches 0.5.
				if (((m_vFinalUV.x >= 0 && m_vScrollPosition.x >= m_vFinalUV.x) || 
						(m_vFinalUV.x <= 0 && m_vScrollPosition.x <= m_vFinalUV.x)) &&
					((m_vFinalUV.y >= 0 && m_vScrollPosition.y >= m_vFinalUV.y) || 
						(m_vFinalUV.y <= 0 && m_vScrollPosition.y <= m_vFinalUV.y)))
				{
					// reset
					m_bScrolling = false;
					m_vScrollPosition = m_vFinalUV;
					
					if (m_bLoop)
					{
						m_fTimeElapsedBeforeNextPlay = 0f;
						if (m_fMinTimeBetweenLoop != m_fMaxTimeBetweenLoop)
							m_fTimeBeforeNextPlay = m_fMinTimeBetweenLoop + Random.value * (m_fMaxTimeBetweenLoop - m_fMinTimeBetweenLoop);
						else
							m_fTimeBeforeNextPlay = m_fMinTimeBetweenLoop;
					}
				}
			}
			
	        m_vScrollPosition.x = m_vScrollPosition.x % 1f;
	        m_vScrollPosition.y = m_vScrollPosition.y % 1f;
			
	        m_oMaterial.SetTextureOffset(m_sTextureField, m_vScrollPosition);
		}
		else if(m_bLoop)
		{
			// While waiting, the offset is not written; the restart from the initial UV shows on
			// the next update.
			m_fTimeElapsedBeforeNextPlay += UnityEngine.Time.deltaTime;
			if (m_fTimeElapsedBeforeNextPlay >= m_fTimeBeforeNextPlay)
			{
				// restart loop
				m_vScrollPosition = m_vInitialUV;
				m_bScrolling = true;
			}
		}
	}
	
	void OnBecameVisible() {
        m_bVisible = true;
    }

    void OnBecameInvisible() {
        m_bVisible = false;
    }
}
