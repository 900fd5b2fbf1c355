/*
 * Extends BaseBouncing with a player trigger, sounds and puzzle reporting. Entering or leaving the
 * TriggeredByTramp added in Awake activates or deactivates the head. A fading look-at sound plays
 * while aiming and stops on attack or exit; one-shot sounds mark attacks, hits and breaking. On
 * destruction the head reports to its BouncingMaskManager and turns on its Glyph.
 */
using UnityEngine;

public class BouncingMask : BaseBouncing
{
    private const string mk_sHeadHitSound = "sfx_objects_traps_head_hit";
    private const string mk_sHeadDestorySound = "sfx_objects_traps_head_break";
    private const string mk_sHeadLookAtSound = "sfx_objects_traps_head_look";
    private const string mk_sHeadAttackSound = "sfx_objects_traps_head_attack";

    #region exposed editor variables
    [SerializeField]
    [Header("Bouncing Mask puzzle links")]
    private Glyph m_oGlyph;
    [SerializeField]
    private BouncingMaskManager m_oBMManager;
    #endregion


    private TriggeredByTramp m_oTriggeredByTramp;
    private AudioFade m_oLookAtFadeAudio = null;

    protected override void Awake()
    {
        base.Awake();
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
        m_oLookAtFadeAudio = gameObject.AddComponent<AudioFade>();
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;
        m_oTriggeredByTramp.OnTriggerTrampExit += TrampExit;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;
        m_oTriggeredByTramp.OnTriggerTrampExit -= TrampExit;
    }

    private void TrampEnter()
    {
        ActivateBouncing();
    }

    private void TrampExit()
    {
        DeactivateBouncing();
    }


    #region Overrided function

    public override void ActivateBouncing()
    {
        base.ActivateBouncing();
        m_oLookAtFadeAudio.PlayAndFadeIn(mk_sHeadLookAtSound, m_oHead.position);
    }
    protected override void HitKillingObject()
    {
        base.HitKillingObject();
        AudioManager.Play3DSoundAtPosition(mk_sHeadDestorySound, m_oHead.position);
    }

    protected override void ShootHead()
    {
        // Checked before the base sets m_bShooting, so the attack sound plays once per shot.
        if(!m_bShooting)
        {
            m_oLookAtFadeAudio.FadeOutAndStop();
            AudioManager.Play3DSoundAtPosition(mk_sHeadAttackSound, m_oHead.position);
        }

        base.ShootHead();
    }

    protected override void HitSomething()
    {
        base.HitSomething();
        AudioManager.Play3DSoundAtPosition(mk_sHeadHitSound, m_oHead.position);
    }

    public override void DeactivateBouncing()
    {
        base.DeactivateBouncing();
        m_oLookAtFadeAudio.FadeOutAndStop();
    }


	protected override void DestroyHead()
	{
        base.DestroyHead();
        // The glyph turns on only when a manager is assigned.
        if (m_oBMManager != null)
        {
            m_oBMManager.MaskDestroyed();
            m_oGlyph.TurnOn();
        }
		
	}
	public override void Reset()
	{
		base.Reset();
		// The glyph is reset whether or not a manager is set.
		m_oGlyph.Reset();
	}
	#endregion
}
