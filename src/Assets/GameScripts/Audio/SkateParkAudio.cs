/*
 * Drives a rolling sound for a skate object: a tramp entering the trigger starts the sound at the
 * skate, and each Update while it plays moves the sound with the skate, sets its volume from the
 * skate's speed while a downward linecast finds ground, and fades it out while airborne. Separate
 * collision events from CollidedWithColliders play a one-shot hit sound above a speed threshold.
 * StopSound ends the loop and clears state; it is public so other components and the restart
 * handler can call it.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SkateParkAudio : GameComponent
{
    private const float mk_fFadeOutSpeed = 1.0f;
    private const float mk_fTimeToConfirmZeroSpeed = 0.2f;
    private const string mk_sSkateSound = "sfx_objects_skate_park";

    [SerializeField]
    private Transform m_oSkate = null;

    [SerializeField]
    private AnimationCurve m_cMovementPitchValue = null;

    [SerializeField]
    private AnimationCurve m_cMovementVolume = null;

    [SerializeField]
    private LayerMask m_lmCollisionMask = 0;

    [SerializeField]
    private float m_fMinDistanceForSound = 1.33f;

    [SerializeField]
    private AnimationCurve m_acSpeedOffsetAdaptiveThresholdCurve;

    [SerializeField]
    private string m_sSketeHitSound = "sfx_objects_rock_small_fall";

    [SerializeField]
    private float m_fSqrMagnitudeThreshold = 5.0f;

    [SerializeField]
    private CollidedWithColliders m_oCollidedWithColliders;

    [SerializeField]
    private bool m_bDebugSkateSound = false;

    TriggeredByTramp m_oTriggeredByTramp = null;

    private Vector3 m_vLastPosition = Vector3.zero;  
    private float m_fZeroSpeedTimeElapsed = 0.0f;
    /// <summary>
    /// Volume applied each frame: set from the speed curve on the ground and lowered by the fade in
    /// the air.
    /// </summary>
    private float m_fCurrentVolume = 0.0f;
    private bool m_bPlayed = false;
    private bool m_bFadingOut = false;

    PlaySoundResult m_oSoundResult = null;
       
    protected override void Awake()
    {
        base.Awake();

        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
    }

    protected override void OnEnable()
    {
        GameManager.OnGameRestarted += GameRestarted;
        m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;
        m_oCollidedWithColliders.OnCollidedWithCollidersWithCollisionEnter += Collided;
    }

    protected override void OnDisable()
    {
        GameManager.OnGameRestarted -= GameRestarted;
        m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;
        m_oCollidedWithColliders.OnCollidedWithCollidersWithCollisionEnter -= Collided;
    }

    protected override void Update()
    {
        base.Update();

        if (m_bPlayed)
        {
            ComputeSound();
        }
    }
 
    /// <summary>
    /// Compute sound pitch, volume
    /// </summary>
    private void ComputeSound()
    {
        // Update position if the skate moove
        m_oSoundResult.ActingVariation.Trans.position = m_oSkate.position;

        // Three cases: grounded sets volume from speed; the first airborne frame with sound only
        // marks the fade, keeping this frame's volume; later airborne frames lower it.
        if (RaycastToPlaySFX())
        {
            UpdateSoundInfoOnGround();
        }
        else if (!m_bFadingOut && m_fCurrentVolume > 0.0f)
        {
            m_bFadingOut = true;
        }
        else if (m_bFadingOut)
        {
            ComputeFadeOut();
        }

        m_oSoundResult.ActingVariation.AdjustVolume(m_fCurrentVolume);
        // Saved after use, so the next frame's speed is measured over exactly one frame.
        m_vLastPosition = m_oSkate.position;
    }
 
    /// <summary>
    /// Fade out when we are in the air
    /// </summary>
    private void ComputeFadeOut()
    {
        // Decrease volume when we are in the air
        m_fCurrentVolume -= Time.deltaTime * mk_fFadeOutSpeed;

        // When the sound volume reaches zero
        if(m_fCurrentVolume <= 0.0f)
        {
            // With a fade speed of 1 per second, a volume of 0.5 reaches zero after half a second;
            // clamping keeps the volume from going negative.
            m_fCurrentVolume = 0.0f;
            m_bFadingOut = false;
        }
    }

    private void UpdateSoundInfoOnGround()
    {
        // Compute speed when the object is close enough to the ground
        float fMagnitude = Mathf.Abs((((m_vLastPosition - m_oSkate.position) / Time.deltaTime)).magnitude);

        // If object moves
        if (fMagnitude != 0.0f)
        {
            // Speed is the distance moved this frame divided by Time.deltaTime, passed through
            // m_cMovementVolume to give volume. Only a speed of exactly zero counts as stopped,
            // and then the previous volume is kept.
            m_fZeroSpeedTimeElapsed = 0.0f;
            m_fCurrentVolume = m_cMovementVolume.Evaluate(fMagnitude);
        }
        // Verify that we are currently moving
        else
        {
            m_fZeroSpeedTimeElapsed += Time.deltaTime;
        }
    }

    private void Collided(Collision collision)
    {
        // Compares squared relative speed to skip a square root: the default of 5 means about 2.24
        // units per second.
        if (collision.relativeVelocity.sqrMagnitude > m_fSqrMagnitudeThreshold)
        {
            AudioManager.Play3DSound(m_sSketeHitSound, m_oSkate);
        }
    }

    private bool RaycastToPlaySFX()
    {
        if (m_bDebugSkateSound)
        {
            Debug.DrawRay(m_oSkate.position, Vector3.down * m_fMinDistanceForSound, Color.magenta, 1.0f, false);
        }

        // True when any collider in m_lmCollisionMask lies within m_fMinDistanceForSound straight
        // below the skate.
        return Physics.Linecast(m_oSkate.position, m_oSkate.position + m_fMinDistanceForSound * Vector3.down, m_lmCollisionMask);
    }

    public void StopSound()
    {
        if (m_bPlayed)
        {
            m_oSoundResult.ActingVariation.Stop();

            m_oSoundResult = null;
            m_bPlayed = false;
            m_bFadingOut = false;
            m_fCurrentVolume = 0.0f;
        }
    }

    private void TrampEnter()
    {
        // Only one sound at a time; a null result also leaves m_bPlayed false, so Update does
        // nothing.
        if (m_oSoundResult == null)
        {
            m_oSoundResult = AudioManager.PlaySound(mk_sSkateSound, m_oSkate.position);

            if (m_oSoundResult != null)
            {
                m_bPlayed = true;
                // Setting the last position now makes the first measured speed zero instead of a
                // jump from a stale position.
                m_vLastPosition = m_oSkate.position;
                m_oSoundResult.ActingVariation.ObjectToFollow = m_oSkate;
                m_fZeroSpeedTimeElapsed = mk_fTimeToConfirmZeroSpeed;
            }
        }
    }

    protected override void GameRestarted()
    {
        StopSound();
    }
}
