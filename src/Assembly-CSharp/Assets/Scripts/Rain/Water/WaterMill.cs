/*
 * Turns a wheel at a speed set by a ratio and plays a looping sound and particles while it turns.
 * The ratio comes either from the linked Rift's OnRiftMoved event or from Rotate, which the rain
 * mills call. RiftMoved turns the ratio into a target speed, and Update eases the actual speed
 * toward that target before spinning the wheel about its Euler z. The sound and particles start
 * when a nonzero target first appears and stop once the speed and the target are both zero.
 */
using UnityEngine;

public class WaterMill : GameComponent {

    [SerializeField]
    private GameObject m_oWheel;

    [SerializeField]
    private Rift m_oRift;

    [SerializeField]
    private float m_fMinRiftLimit;

    [SerializeField]
    private float m_fMaxRiftLimit;

    [SerializeField]
    private float m_fMinAngularSpeed = 1.0f;

    [SerializeField]
    private float m_fMaxAngularSpeed = 3.0f;

    [SerializeField]
    private float m_fAngularAccelDecel = 1.0f;

    [SerializeField]
    private string m_sRotationLoopSound = "sfx_objects_pinwheel_loop";

    [SerializeField]
    private float m_fFadeInTime = 1.0f;

    [SerializeField]
    private float m_fFadeOutTime = 1.0f;

    [SerializeField]
    private float m_fAudioMaxDistance;

    [SerializeField]
    private ParticleSystem m_oParticle;

    private float m_fAngularSpeed = 0.0f;
    private float m_fAngularSpeedToReach = 0.0f;
    /// <summary>
    /// The difference between max and min speed is computed once in Awake, so later changes to
    /// either limit do not update it.
    /// </summary>
    private float m_fAngularSpeedRange;

    private bool m_bIsAudioInPlay;
    /// <summary>
    /// Added to this GameObject in Awake and used to fade the loop sound in and out.
    /// </summary>
    private AudioFade m_oAudioFade;

    /// <summary>
    /// Captured only in Awake, so both restores below return the wheel to its Awake rotation.
    /// </summary>
    private Quaternion m_qLastRot;

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();
        m_fAngularSpeedRange = m_fMaxAngularSpeed - m_fMinAngularSpeed;
        m_qLastRot = m_oWheel.transform.rotation;

        m_oAudioFade = gameObject.AddComponent<AudioFade>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if(m_oRift != null)
        {
            // Subscribing here and unsubscribing in OnDisable keeps exactly one handler per enable
            // cycle.
            m_oRift.OnRiftMoved += RiftMoved;
        }
        
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (m_oRift != null)
        {
            m_oRift.OnRiftMoved -= RiftMoved;
        }
    }

    protected override void Update()
    {
        base.Update();
        UpdateAngularSpeed();
        UpdateWheelRotation();
    }

    private void UpdateAngularSpeed()
    {
        if(m_fAngularSpeed != m_fAngularSpeedToReach)
        {
            // The sound and particles start on the first frame that a nonzero target differs from
            // the current speed.
            if(!m_bIsAudioInPlay && m_fAngularSpeedToReach != 0.0f)
            {
                m_oAudioFade.PlayAndFadeIn(m_sRotationLoopSound, transform.position, m_fFadeInTime, m_fAudioMaxDistance, false);
                m_bIsAudioInPlay = true;

                if (m_oParticle != null)
                {
                    m_oParticle.Play();
                }
            }

            // The speed moves by m_fAngularAccelDecel per second and is clamped so it never
            // overshoots, e.g. 1.5 heading to 2 at rate 1 with 1 s elapsed stops at 2.
            if (m_fAngularSpeed < m_fAngularSpeedToReach)
            {
                m_fAngularSpeed += m_fAngularAccelDecel * Time.deltaTime;
                if(m_fAngularSpeed > m_fAngularSpeedToReach)
                {
                    m_fAngularSpeed = m_fAngularSpeedToReach;
                }
            }
            else if(m_fAngularSpeed > m_fAngularSpeedToReach)
            {
                m_fAngularSpeed -= m_fAngularAccelDecel * Time.deltaTime;
                if (m_fAngularSpeed < m_fAngularSpeedToReach)
                {
                    m_fAngularSpeed = m_fAngularSpeedToReach;
                }
            }

            // This is checked after the step, so the frame that brings the speed to 0 also fades
            // out the sound and stops the particles.
            if(m_bIsAudioInPlay && m_fAngularSpeed == 0.0f && m_fAngularSpeedToReach == 0.0f)
            {
                m_oAudioFade.FadeOutAndStop(m_fFadeOutTime);
                m_bIsAudioInPlay = false;

                if (m_oParticle != null)
                {
                    m_oParticle.Stop();
                }
            }
        }
    }

    private void UpdateWheelRotation()
    {
        // Only positive speeds turn the wheel, adding speed times deltaTime degrees to the Euler
        // z.
        if (m_fAngularSpeed > 0.0f)
        {
            m_oWheel.transform.rotation = Quaternion.Euler(m_oWheel.transform.rotation.eulerAngles.x, m_oWheel.transform.rotation.eulerAngles.y, m_oWheel.transform.rotation.eulerAngles.z + m_fAngularSpeed * Time.deltaTime);
        }
    }
    #endregion

    private void RiftMoved(float fRatio)
    {
        // Ratios outside the limits target a standstill; inside them the speed starts at
        // m_fMinAngularSpeed and rises, e.g. speeds 1 to 3 with a Remap result of 0.5 give 1 + 2 ×
        // 0.5 = 2.
        if(fRatio > m_fMaxRiftLimit || fRatio < m_fMinRiftLimit)
        {
            m_fAngularSpeedToReach = 0.0f;
        }
        else
        {
            m_fAngularSpeedToReach = m_fMinAngularSpeed + m_fAngularSpeedRange * MathUtils.Remap(fRatio, m_fMinRiftLimit, m_fMaxRiftLimit, 0.0f, 1.0f);
        }
    }

    /// <summary>
    /// Entry point for callers without a rift; the ratio goes through the same limits and mapping.
    /// </summary>
    public void Rotate(float fRatio)
    {
        RiftMoved(fRatio);
    }

    #region GameComponent Overrides

    protected override void GameRestarted()
    {
        base.GameRestarted();
        m_oWheel.transform.rotation = m_qLastRot;
    }

    protected override void SpawnPointFired()
    {
        base.SpawnPointFired();
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();
        m_oWheel.transform.rotation = m_qLastRot;
    }
    #endregion

    public float AngularVelocityZ
    {
        get
        {
            return m_fAngularSpeed;
        }
    }
}
