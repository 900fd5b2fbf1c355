/*
 * Adds a pyramid assembly sequence to the base power unlock. If the power is not yet owned, Start
 * gathers the colliders under the pyramid animation objects and hides them; if it is owned, it
 * shows the finished pyramid and ladder. AcquirePower adds two delayed steps, a white flash and
 * the pyramid effect. The pyramid effect plays the animations with their colliders off, then after
 * the first clip's length shows the ladder, re-enables the colliders, starts the cinematic and
 * enters god state when it ends. The empty StartCinematic override stops the base class's delayed
 * call from starting the cinematic early.
 */
using UnityEngine;
using System.Collections.Generic;

public class CelestialPowerUnlock : BasePowerUnlock 
{
	[SerializeField] Animation[] m_aoPiramidCompositionAnim;
	[SerializeField] GameObject m_oPlatformsToHide;
	[SerializeField] GameObject m_oPiramidLadder;
	[SerializeField] float m_fDelayWhiteFlashTime;
	[SerializeField] float m_fDelayPiramidEffectTime;
	[SerializeField] PlaySoundArea m_oArkSoundArea;
	
	ParticleSystem[]	m_aoPiramidPlatformParticleSystem;
	Timer				m_oPiramidEffectTimer;
	Timer				m_oDelayWhiteFlashTimer;
	Timer				m_oDelayPiramidEffectTimer;
	
	List<Collider>		m_aoCollidersAfterAnimation = new List<Collider>();
	const string		mk_sCinematicSound = "sfx_objects_ark_sphere";
	
    protected override void Awake()
	{
		base.Awake();
		
		// Counts first, then copies each object's systems at a running offset. For example, 3 and
		// 2 systems give an array of 5, with the second group copied from index 3.
		int iLength = 0;
		for(int i = 0; i < m_aoPiramidCompositionAnim.Length; ++i)
		{
			iLength += m_aoPiramidCompositionAnim[i].GetComponentsInChildren<ParticleSystem>().Length;
		}
		
		m_aoPiramidPlatformParticleSystem = new ParticleSystem[iLength];
		
		iLength = 0;
		for(int i = 0; i < m_aoPiramidCompositionAnim.Length; ++i)
		{
			m_aoPiramidCompositionAnim[i].GetComponentsInChildren<ParticleSystem>().CopyTo(m_aoPiramidPlatformParticleSystem, iLength);
			iLength += m_aoPiramidCompositionAnim[i].GetComponentsInChildren<ParticleSystem>().Length;
		}
	}
	
    protected override void Start()
    {
		base.Start();
		
		// Added in Start, so these timers do not exist until then.
		m_oPiramidEffectTimer = gameObject.AddComponent<Timer>();
		m_oDelayWhiteFlashTimer = gameObject.AddComponent<Timer>();
		m_oDelayPiramidEffectTimer = gameObject.AddComponent<Timer>();
		
		if(!GPManager.IsPowerOwned(m_ePowerToUnlock))
		{
			for(int i = 0; i < m_aoPiramidCompositionAnim.Length; ++i)
			{
				m_aoPiramidCompositionAnim[i].gameObject.SetActive(true);
				// Each object is activated briefly because GetComponentsInChildren skips inactive
				// objects by default.
				CollectColliders(m_aoPiramidCompositionAnim[i].gameObject);
				m_aoPiramidCompositionAnim[i].gameObject.SetActive(false);
			}
			
			m_oPiramidLadder.SetActive(false);
		}
		else
		{
			m_oPlatformsToHide.SetActive(false);
			m_oPiramidLadder.SetActive(true);
			
			EnableColliders();
			for(int i = 0; i < m_aoPiramidCompositionAnim.Length; ++i)
			{
				m_aoPiramidCompositionAnim[i].gameObject.SetActive(true);
				m_aoPiramidCompositionAnim[i].Play();
				// Setting normalizedTime to 1 jumps to the clip's end, so the assembled pose shows
				// without playing the animation.
				m_aoPiramidCompositionAnim[i][m_aoPiramidCompositionAnim[i].clip.name].normalizedTime = 1.0f;
			}
			
			for(int i = 0; i < m_aoPiramidPlatformParticleSystem.Length; ++i)
			{
				m_aoPiramidPlatformParticleSystem[i].Stop();
				m_aoPiramidPlatformParticleSystem[i].Clear();
			}
		}
    }
	
	public override void AcquirePower ()
	{	
		base.AcquirePower();
		
		m_oDelayWhiteFlashTimer.Start(m_fDelayWhiteFlashTime, WhiteFlash);
		m_oDelayPiramidEffectTimer.Start(m_fDelayPiramidEffectTime, PiramidEffect);
		
		m_oArkSoundArea.FadeOut();
	}
	
	void PiramidEffect()
	{	
		m_oPlatformsToHide.SetActive(false);
		
		for(int i = 0; i < m_aoPiramidCompositionAnim.Length; ++i)
		{
			m_aoPiramidCompositionAnim[i].gameObject.SetActive(true);
			m_aoPiramidCompositionAnim[i].Play();
		}
		
		// Turns off the colliders collected in Start so they cannot collide during the animation.
		DisableColliders();
		
		// Waits for the first animation's clip length only, so the array must be non-empty.
		m_oPiramidEffectTimer.Start(m_aoPiramidCompositionAnim[0].clip.length, ActivatePiramidLaddar);
	}
	
	void WhiteFlash()
	{
		MaskManager.ExecuteFlash();
	}
	
	void CollectColliders(GameObject oParent)
	{
		Collider[] aoColliders = oParent.GetComponentsInChildren<Collider>();		
		for(int i = 0; i < aoColliders.Length; ++i)
		{
			m_aoCollidersAfterAnimation.Add(aoColliders[i]);
		}
	}
	
	void DisableColliders()
	{
		for(int i = 0; i < m_aoCollidersAfterAnimation.Count; ++i)
		{
			m_aoCollidersAfterAnimation[i].enabled = false;
		}
	}
	
	void EnableColliders()
	{
		for(int i = 0; i < m_aoCollidersAfterAnimation.Count; ++i)
		{
			m_aoCollidersAfterAnimation[i].enabled = true;
		}
	}
	
	/// <summary>
	/// The base class still calls this after m_fDelayTime when a sequence exists. Here the
	/// cinematic starts from ActivatePiramidLaddar instead.
	/// </summary>
	protected override void StartCinematic()
	{
	}
	
	void ActivatePiramidLaddar()
	{
		m_oPiramidLadder.SetActive(true);
		EnableColliders();
		
		m_oCinematic.StartCinematic();
		m_oCinematic.OnCinematicFinished += OnCinematicFinished;
		
		AudioManager.Play3DSound(mk_sCinematicSound);
	}
	
	void OnCinematicFinished()
	{
		// Entered after the cinematic whatever m_bGoToGodModeBeforeTheCinematic says.
		MaskManager.GodState();
		m_oCinematic.OnCinematicFinished -= OnCinematicFinished;
	}
}
