/*
 * Grants a power when an object on the tramp layer enters this object's trigger. Entry passes this
 * object to TrampController.GoToPointAndPlayPowerAcquisition and turns the cinematic bands on. The
 * public AcquirePower then registers the power with GPManager, hides and stops the listed objects
 * and particles, starts the mask fade that Update ticks down, and after m_fDelayTime either runs
 * the cinematic or falls back to god state. Start hides the pickup if the power is already owned,
 * and GameRestarted re-enables it.
 */
using UnityEngine;

public class BasePowerUnlock : GameComponent 
{
	#region inspector variables

	[SerializeField] float m_fDelayTime = 3.0f;
	[SerializeField] LayerMask m_lmTrampLayer;
	[SerializeField] GameObject[] m_aoObjToDisable;
	[SerializeField] protected EPower m_ePowerToUnlock = EPower.INVALID;
	[SerializeField] ParticleSystem[] m_aoParticlesToStop;
	[SerializeField] protected bool m_bGoToGodModeBeforeTheCinematic = false;
	[SerializeField] protected Cinematic m_oCinematic;
	[SerializeField] protected FadeTextTrigger[] m_aoTextFader;
	[SerializeField] private FadeTextTrigger[] m_aoAlternativeTextFader;
	[SerializeField] private Renderer m_oMask;
	[SerializeField] float m_fTotalFadeOutTime = 1.0f;
	
	#endregion
	
	#region private variables
	private bool			m_bPowerAquired;
	/// <summary>
	/// Seconds left in the mask fade-out; zero means no fade is running.
	/// </summary>
	private float			m_fFadeTime;
	private Collider		m_oCollider;
	private Timer			m_oDelayTimer;
	#endregion
	
	#region monobehaviour
	protected override void Awake()
	{
		base.Awake();
		m_oCollider = gameObject.GetComponent<Collider>();
		m_oDelayTimer = gameObject.AddComponent<Timer>();
	}
	
	protected override void Start()
	{
		base.Start();
		
		// An already owned power starts hidden and untouchable, so it cannot be picked up twice.
		// GetChild(0) needs at least one child transform.
		if(GPManager.IsPowerOwned(m_ePowerToUnlock))
		{
			m_oCollider.enabled = false;
			
			for(int i = 0; i < m_aoObjToDisable.Length; ++i)
			{
				m_aoObjToDisable[i].SetActive(false);
			}
			
			transform.GetChild(0).gameObject.SetActive(false);
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		// Alpha is remaining time over total time, e.g. 0.25 s left of 1.0 s gives 0.25. At zero
		// the mask object is deactivated. If m_fTotalFadeOutTime is 0, AcquirePower sets no fade
		// time and this block never runs.
		if(m_fFadeTime > 0.0f)
		{
			m_fFadeTime -= Time.deltaTime;
			
			if(m_fFadeTime <= 0.0f)
			{
				m_fFadeTime = 0.0f;
				
				m_oMask.gameObject.SetActive(false);
			}
			else
			{
				m_oMask.material.SetFloat("_Alpha", m_fFadeTime / m_fTotalFadeOutTime);
			}
		}	
	}

    public virtual void AcquirePower()
    {
        m_bPowerAquired = true;
		this.SFXManager.Play(SFXEnum.POWER_ACQUISITION, TrampTransform.position);

		GPManager.NewPowerOwned(m_ePowerToUnlock);
	
		m_fFadeTime = m_fTotalFadeOutTime;
		m_oCollider.enabled = false;
		
		for(int i = 0; i < m_aoObjToDisable.Length; ++i)
		{
			m_aoObjToDisable[i].SetActive(false);
		}
		
		for(int i = 0; i < m_aoParticlesToStop.Length; ++i)
		{
			m_aoParticlesToStop[i].Stop();
		}	
		
		// Both paths wait m_fDelayTime. Which callback runs depends only on whether the cinematic
		// has a sequence assigned.
		if(m_oCinematic.CinematicSequence == null)
		{
			m_oDelayTimer.Start(m_fDelayTime, NoCinematicAvailable);
		}
		else
		{
			m_oDelayTimer.Start(m_fDelayTime, StartCinematic);
		}		
    }
	
    void OnTriggerEnter(Collider otherCollider)
    {
        // Set only by AcquirePower and cleared by GameRestarted, so once acquired the trigger does
        // nothing until a restart.
        if(m_bPowerAquired)
        {
            return;
        }

		// Shifts the mask right by the layer index and compares the result to 1. This matches only
		// when that layer's bit is the highest bit set, e.g. a mask with only layer 9 (512)
		// shifted by 9 gives 1.
		if(m_lmTrampLayer.value >> otherCollider.gameObject.layer == 1)
		{
            TrampController.GoToPointAndPlayPowerAcquisition(transform.position, this);
			m_oCinematic.BandsOn();
			
            Debug.Log("GoToPointAndPlayPowerAcquisition");
		}
    }
	
	protected override void GameRestarted()
	{
		base.GameRestarted();
		
		for(int i = 0; i < m_aoObjToDisable.Length; ++i)
		{
			m_aoObjToDisable[i].SetActive(true);
		}
		
		// Restores the pickup state that AcquirePower removed, so the power can be collected
		// again.
		m_oCollider.enabled = true;
		m_bPowerAquired = false;
	}
	
	protected virtual void StartCinematic()
	{
		if(m_bGoToGodModeBeforeTheCinematic)
		{
			MaskManager.GodState();
		}
		
		// Subscribing before the start ensures a finish raised during StartCinematic is still
		// caught. OnCinematicFinished unsubscribes, so the handler runs once for each cinematic.
		m_oCinematic.OnCinematicFinished += OnCinematicFinished;
		m_oCinematic.StartCinematic();
	}
	
	protected void NoCinematicAvailable()
	{
		// Uses the inverse of StartCinematic's flag check. BandsOff undoes the BandsOn from
		// trigger entry.
		if(!m_bGoToGodModeBeforeTheCinematic)
		{
			MaskManager.GodState();
		}
		
		m_oCinematic.BandsOff();
	}
	
	private void OnCinematicFinished()
	{
		m_oCinematic.OnCinematicFinished -= OnCinematicFinished;
		
		// One index serves both arrays, so when a primary fader is inactive the alternative array
		// must be at least as long.
		for(int i = 0; i < m_aoTextFader.Length; ++i)
		{
			if(m_aoTextFader[i].gameObject.activeInHierarchy)
			{
				m_aoTextFader[i].Fade();
			}
			else if(m_aoAlternativeTextFader[i].gameObject.activeInHierarchy)
			{
				m_aoAlternativeTextFader[i].Fade();
			}
		}
	}
	#endregion
}
