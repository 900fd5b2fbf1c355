/*
 * Drives a gem's animator from sunlight. While lit it fades in; after m_fTimeBeforeActivate
 * seconds of unbroken light it plays a hit sound and loops for m_fActivationTime seconds. HitBySun
 * builds up time and sets m_bHit, and Update re-checks the SunRay. Losing the light or running out
 * of time fires FadeOut, then Update waits until animator layer 0 reaches Boot before Deactivate
 * clears the state. When linked to a BigMouthPuzzle, the active time is that puzzle's
 * TotalPlatformsDelay.
 */
using UnityEngine;

public class FX_TeethGem : SunReactiveElement {

	private const string mk_sCrystalHitSound = "sfx_objects_pipePuzzle_crystalHit";

	[SerializeField]
	private Animator m_oAnimator = null;

	[SerializeField]
	private SunRay m_oSunRay = null;

	[SerializeField]
    private float m_fTimeBeforeActivate = 1f;

	[SerializeField]
	private float m_fActivationTime = 5f;

	[SerializeField]
	private BigMouthPuzzle m_oBigMouthPuzzle = null;
	
	private float m_fTimeElpsed = 0f;
	private bool m_bActivated = false;
	private bool m_bWaitFinishFadeOut = false;
	private bool m_bHit = false;
	private int m_iFadeInTriggerHash = Animator.StringToHash("FadeIn");
	private int m_iFadeOutTriggerHash = Animator.StringToHash("FadeOut");
	private int m_iLoopTriggerHash = Animator.StringToHash("Loop");
	private int m_iBootHash = Animator.StringToHash("Base Layer.Boot");

	protected override void Start() {
		base.Start();

		if(m_oBigMouthPuzzle != null) {
			// The puzzle sums its delays in Awake, which Unity runs before Start for objects
			// loaded together.
			m_fActivationTime = m_oBigMouthPuzzle.TotalPlatformsDelay;
		}
	}
	
	protected override void Update() {
		if(m_bWaitFinishFadeOut) {
			// The state is cleared only after the fade-out returns the animator to Boot.
			if(m_oAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == m_iBootHash) {
				Deactivate();
			}
		} else if(!m_bActivated && m_bHit) {
			m_bHit = m_oSunRay.IsObjectHitBySun(gameObject);

			if(!m_bHit) {
				m_oAnimator.SetTrigger(m_iFadeOutTriggerHash);
				m_bWaitFinishFadeOut = true;
			}
		} else if(m_bActivated) {
			// The same counter, zeroed at activation, now measures active time.
			m_fTimeElpsed += Time.deltaTime;

			if(m_fTimeElpsed >= m_fActivationTime) {
				m_oAnimator.SetTrigger(m_iFadeOutTriggerHash);
				m_bWaitFinishFadeOut = true;
			}
		}
	}

	protected override void GameRestarted() {
		base.GameRestarted();
		Deactivate();
	}

	protected override void RestoreLastSpawnPointState() {
		base.RestoreLastSpawnPointState();

		if(m_bActivated) {
			m_oAnimator.SetTrigger(m_iFadeOutTriggerHash);
			m_bWaitFinishFadeOut = true;
		}
	}
	
	private void Deactivate() {
		m_fTimeElpsed = 0f;
		m_bActivated = false;
		m_bHit = false;
		m_bWaitFinishFadeOut = false;
	}

	public override void HitBySun(Vector3 vHitPoint) {
		// Light is ignored while the loop is active or a fade-out is pending.
		if(m_bActivated || m_bWaitFinishFadeOut) {
			return;
		}

		if(!m_bHit) {
			// FadeIn fires only on the first lit frame of a streak.
			m_oAnimator.SetTrigger(m_iFadeInTriggerHash);
		}
		
		if(m_fTimeElpsed < m_fTimeBeforeActivate) {
			m_fTimeElpsed += Time.deltaTime;
			
			if(m_fTimeElpsed >= m_fTimeBeforeActivate) {
				m_fTimeElpsed = 0f;
				m_bActivated = true;
				AudioManager.Play3DSoundAtPosition(mk_sCrystalHitSound, transform.position);
				m_oAnimator.SetTrigger(m_iLoopTriggerHash);
			}
		}
		
		m_bHit = true;
	}
}
