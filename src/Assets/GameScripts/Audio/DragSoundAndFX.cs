using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Class that play a sound and a FX synchronize when the object have enough velocity in collision
/// This class is only one object one sound and one FX is not used for one object with lot of instances
/// </summary>
[RequireComponent(typeof(Collider), typeof(Rigidbody))]
public class DragSoundAndFX : BaseComponent
{
    [SerializeField, Header("Sound"), Tooltip("Sound with loop")]
    private string m_sSoundToTrigger = null;

    [SerializeField, Tooltip("Curve volume variation depending on square magnitude of velocity")]
    private AnimationCurve m_cCollisionVolume = null;

    [SerializeField, Tooltip("Curve pitch variation depending on square magnitude of velocity")]
    private AnimationCurve m_cCollisionPitchValue = null;


    [SerializeField, Header("FX"), Tooltip("Enum of FX with loop to play and stop if it's moving or not")]
    private SFXEnum m_eFX;

    [SerializeField, Header("Debug")]
    private bool m_bDebug = false;

    /// <summary>
    /// Null means no sound is playing; StopSound sets it back to null.
    /// </summary>
    private PlaySoundResult m_oSoundResult = null;
    private bool m_bOutOfCollision = false;
    
    private Rigidbody m_oRigidbody = null;
    private int m_iFXIndex = -1;
    /// <summary>
    /// When the volume curve falls below this value, the loop is paused instead of stopped.
    /// </summary>
    private float m_fMinVolumeThreshold = 0.1f;

    protected override void Awake()
    {
        base.Awake();
        m_oRigidbody = gameObject.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        CheckStop();
    }

    /// <summary>
    /// Runs on every physics step while in contact, so creation below happens only once and the
    /// pause/resume check repeats.
    /// </summary>
    void OnCollisionStay()
    {
        if (m_bOutOfCollision)
        {
            m_bOutOfCollision = false;
        }

        // Crate sound if there's not been created
        if (m_oSoundResult == null && m_sSoundToTrigger != string.Empty)
        {
            if (m_bDebug)
            {
                Debug.Log("Play sound");
            }

            // Both curves are evaluated at the squared speed. For example, 2 m/s gives 4.
            m_oSoundResult = AudioManager.PlaySoundAndFollow(m_sSoundToTrigger, transform, m_cCollisionVolume.Evaluate(m_oRigidbody.velocity.sqrMagnitude), m_cCollisionPitchValue.Evaluate(m_oRigidbody.velocity.sqrMagnitude), false);   
        }
        // If the sound is already created, pause or play depending on the curve, if we stop the sfx, the cling sound when an object hit the ground too weak is erased
        else if (m_oSoundResult != null)
        {
            if (m_cCollisionVolume.Evaluate(m_oRigidbody.velocity.sqrMagnitude) < m_fMinVolumeThreshold)
            {
                if (m_oSoundResult.ActingVariation.VarAudio.isPlaying)
                {
                    m_oSoundResult.ActingVariation.VarAudio.Pause();
                }
            }
            else
            {
                if (!m_oSoundResult.ActingVariation.VarAudio.isPlaying)
                {
                    m_oSoundResult.ActingVariation.VarAudio.UnPause();
                }
            }
        }

        // Play FX when it's not playing yet and m_eFX parameters is different from SFXEnum.INVALID and SFXEnum.COUNT
        if (m_iFXIndex == -1 && CheckFX())
        {
            if (m_bDebug)
            {
                Debug.Log("Play sfx");
            }

            // -1 means no effect is playing; the returned index is the one later passed to
            // SFXManager.Stop.
            m_iFXIndex = SFXManager.Play(m_eFX, transform, true);
        }
    }

    /// <summary>
    /// Function that set to true when the object get out of collision for the first time, it use for sounds
    /// </summary>
    void OnCollisionExit()
    {
        m_bOutOfCollision = true;
    }

    /// <summary>
    /// Leaving contact stops sound and effect at once. Otherwise they stop only when the rigidbody
    /// sleeps or bNow is set.
    /// </summary>
    private void CheckStop(bool bNow = false)
    {
        // If the object stop to make contact with it's environnement and can have enough velocity to make noise and FX when there's collision
        if (m_bOutOfCollision)
        {
            StopSound();
            StopFX(bNow);
        }

        // While the body is awake and still touching something, both keep running.
        if (!bNow && !m_oRigidbody.IsSleeping())
        {
            return;
        }

        StopSound();
        StopFX(bNow);
    }

    /// <summary>
    /// Stop sound if it has been created
    /// </summary>
    private void StopSound()
    {
        if (m_oSoundResult == null)
        {
            return;
        }

        if (m_bDebug)
        {
            Debug.Log("Stop sound");
        }

        // The exit flag is cleared so that the next contact starts from a fresh state.
        m_bOutOfCollision = false;
        m_oSoundResult = null;
        AudioManager.Stop3DSound(m_sSoundToTrigger, transform);
    }

    /// <summary>
    /// Stop FX with loop if it has been created
    /// </summary>
    /// <param name="bNow">Stop brutally or smoothly</param>
    private void StopFX(bool bNow = false)
    {
        if (m_iFXIndex == -1)
        {
            return;
        }

        if (m_bDebug)
        {
            Debug.Log("Stop sfx now");
        }

        SFXManager.Stop(m_eFX, m_iFXIndex, bNow);
        m_iFXIndex = -1;
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        // After a respawn, everything stops at once, whether or not the body is asleep.
        CheckStop(true);
    }

    private bool CheckFX()
    {
        return m_eFX != SFXEnum.COUNT && m_eFX != SFXEnum.INVALID;
    }
}
