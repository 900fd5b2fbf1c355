/*
 * Moves the platform back and forth along an ordered list of path points. Each leg is interpolated
 * over a time equal to its length multiplied by m_fSpeed. StartMove snaps the platform to one end
 * and arms the first leg. ComputeMoving runs an optional cooldown, then advances the leg each
 * frame. BeginMoving starts the sound, particles and kill collider, and PointReached decides what
 * happens at the far end. Movement starts by itself, on command through Play and Resume, or when a
 * character enters the trigger, depending on m_bPlayOnCommand and m_bStartOnPlayerOn; pause, god
 * mode and spawn restores keep sounds and particles in line with m_bMoving.
 */
using UnityEngine;

public class PulleyPlatform : Platform
{
    [SerializeField]
    private bool m_bPlayOnlyInNormalMode = true;
    [SerializeField]
    private Transform[] m_aoPlatformPath;
    [SerializeField]
    private bool m_bRevertedMove;
    [SerializeField]
    private float m_fSpeed;
    [SerializeField]
    private bool m_bStartOnPlayerOn;
    [SerializeField]
    private bool m_bStartOnlyInHuman;
    [SerializeField]
    private bool m_bDoubleWay;
    [SerializeField]
    private bool m_bPlayOnCommand;
    [SerializeField]
    private string m_sMoveSound = string.Empty;
    [SerializeField]
    private string m_sMoveBackSound = string.Empty;
    [SerializeField]
    private string m_sMoveSound_Stop = string.Empty;
    [SerializeField]
    private string m_sMoveBackSound_Stop = string.Empty;
    [SerializeField]
    private Vector2 m_vMinDistanceForPlay = Vector2.one;
    [SerializeField]
    private float m_fCooldownTime;
    [SerializeField]
    private LayerMask m_lmCharacterLayer;
    [SerializeField]
    private bool m_bStopOnPlayerDeath;
    [SerializeField]
    private ParticleSystem m_oParticle;
    [SerializeField]
    private Transform m_oSoundTransform;
    [SerializeField]
    private bool m_bCheckMinDistanceForPlay;
    [SerializeField]
    private bool m_bDebug;
    [SerializeField]
    private Collider m_oKillCollider;
    [SerializeField]
    private eKillOnMove m_eKillOnMove = eKillOnMove.BOTH;
    [SerializeField]
    private NewMaskInput m_oNewMaskInput;

    private Transform m_oTransform;
    /// <summary>
    /// True while a cooldown or a leg is running; Update returns early whenever it is false.
    /// </summary>
    private bool m_bMoving = true;
    /// <summary>
    /// Direction of the current trip: false runs from the first point toward the last, true the
    /// reverse.
    /// </summary>
    private bool m_bGoingBack;
    /// <summary>
    /// Latches a character on the trigger so OnTriggerEnter and OnTriggerStay start at most one
    /// trip until OnTriggerExit clears it.
    /// </summary>
    private bool m_bPlayerOn;
    private int m_iCurrentPoint;
    private int m_iNextPoint;
    /// <summary>
    /// Duration in seconds of the current leg, set by StartMove or by the leg switch in
    /// ComputeMoving.
    /// </summary>
    private float m_fTimeBeforeNextPoint;
    private float m_fElapsedTime;
    /// <summary>
    /// Remaining cooldown; ComputeMoving interpolates only once this is zero or less.
    /// </summary>
    private float m_fTimeBeforeNextMove;
    /// <summary>
    /// Keeps a normal-mode-only platform frozen after god mode ends, until LateUpdate sees the mask
    /// input report its transition enabled.
    /// </summary>
    private bool m_bWaitRealExitGodState;

    protected override void Awake()
    {
        base.Awake();

        m_oTransform = transform;
        if (m_oSoundTransform == null)
        {
            m_oSoundTransform = m_oTransform;
        }
        // FORWARD and BACKWARD are left to BeginMoving, which sets the collider per trip
        // direction.
        if (m_oKillCollider != null)
        {
            switch (m_eKillOnMove)
            {
                case eKillOnMove.NONE:
                    m_oKillCollider.enabled = false;
                    break;
                case eKillOnMove.BOTH:
                    m_oKillCollider.enabled = true;
                    break;
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        // Auto mode starts a trip immediately; triggered and commanded platforms stay where they
        // were placed until started.
        m_bMoving = !m_bStartOnPlayerOn && !m_bPlayOnCommand;
        if (m_bMoving)
        {
            m_fTimeBeforeNextMove = m_fCooldownTime;
            StartMove(false);
        }
        m_oTransform = transform;
    }

    /// <summary>
    /// Snaps the platform to the start of a trip in the given direction, times its first leg and
    /// marks it moving. With a cooldown, BeginMoving is deferred to ComputeMoving, which calls it
    /// once the cooldown runs out.
    /// </summary>
    private void StartMove(bool _bGoingBack)
    {
        if (_bGoingBack == false)
        {
            m_iCurrentPoint = 0;
            m_iNextPoint = 1;
        }
        else
        {
            m_iCurrentPoint = m_aoPlatformPath.Length - 1;
            m_iNextPoint = m_iCurrentPoint - 1;
        }

        m_fTimeBeforeNextPoint = Vector3.Distance(m_aoPlatformPath[m_iCurrentPoint].position, m_aoPlatformPath[m_iNextPoint].position) * m_fSpeed;
        m_fElapsedTime = 0.0f;
        m_oTransform.position = m_aoPlatformPath[m_iCurrentPoint].position;
        m_bMoving = true;

        if (m_fCooldownTime <= 0.0f)
        {
            BeginMoving();
        }
    }

    /// <summary>
    /// Restarts a commanded platform from the first point, whatever leg it was on.
    /// </summary>
    public void Play()
    {
        if (m_bPlayOnCommand)
        {
            m_bMoving = true;
            m_fTimeBeforeNextMove = m_fCooldownTime;
            StartMove(false);
        }
    }

    /// <summary>
    /// Continues a commanded platform from where Stop left it. Only when m_fElapsedTime is exactly
    /// zero, as right after StartMove or a spawn restore, does it restart from the first point with
    /// a fresh cooldown.
    /// </summary>
    public void Resume()
    {
        if (m_bPlayOnCommand)
        {
            m_bMoving = true;
            if (m_fElapsedTime == 0.0f)
            {
                m_fTimeBeforeNextMove = m_fCooldownTime;
                StartMove(false);
            }
        }
    }

    /// <summary>
    /// Silences both loop sounds and the particles and halts movement, but keeps point indices and
    /// timers so Resume can continue the same leg.
    /// </summary>
    public void Stop()
    {
        if (m_sMoveSound != string.Empty)
        {
            AudioManager.Stop3DSound(m_sMoveSound, m_oSoundTransform);
        }
        if (m_sMoveBackSound != string.Empty)
        {
            AudioManager.Stop3DSound(m_sMoveBackSound, m_oSoundTransform);
        }
        if (m_oParticle != null)
        {
            m_oParticle.Stop(true);
        }

        m_bMoving = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        m_oTransform = transform;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void GodModeStarted()
    {
        base.GodModeStarted();

        if (m_bPlayOnlyInNormalMode)
        {
            PauseSoundAndFX();
        }
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();

        if (m_bPlayOnlyInNormalMode)
        {
            ResumeSoundAndFX();
        }

        if (m_oNewMaskInput != null) m_bWaitRealExitGodState = true;
    }

    protected override void Update()
    {
        if (Paused || !m_bMoving)
        {
            return;
        }

        // Each parenthesised condition is compared to false. Movement goes on unless the character
        // is dead with m_bStopOnPlayerDeath set, or god state or its pending exit is freezing a
        // normal-mode-only platform.
        if ((m_bStopOnPlayerDeath && m_oKeeper.TrampController.IsDead) == false)
        {
            if ((m_bPlayOnlyInNormalMode && (MaskManager.IsInGodState || m_bWaitRealExitGodState)) == false)
            {
                ComputeMoving();
            }
        }
    }

    private void LateUpdate()
    {
        if(m_oNewMaskInput != null && m_bWaitRealExitGodState && m_oNewMaskInput.TransitionToFromGodEnabled) m_bWaitRealExitGodState = false;
    }
    
    /// <summary>
    /// While the cooldown is running it only counts down. After that, the platform lerps between
    /// the current and next point by elapsed time over leg time. At a leg's end it moves on to the
    /// following point, and past the last point it hands over to PointReached.
    /// </summary>
    private void ComputeMoving()
    {
        if (m_fTimeBeforeNextMove <= 0.0f)
        {
            m_fElapsedTime += GameManager.s_fDeltaTime;
            float fElapsedRatio = m_fElapsedTime / m_fTimeBeforeNextPoint;

            // Overshoot is clamped so the platform lands exactly on the point: elapsed 2.1 on a
            // 2-second leg still lerps with ratio 1.
            if (fElapsedRatio >= 1.0f)
            {
                fElapsedRatio = 1.0f;
                m_oTransform.position = Vector3.Lerp(m_aoPlatformPath[m_iCurrentPoint].position, m_aoPlatformPath[m_iNextPoint].position, fElapsedRatio);
                bool bReachedExtremity = true;
                if (m_bGoingBack == false)
                {
                    // Post-increment: current takes the old next index and next moves one further;
                    // if that runs past the last point, the path end was reached.
                    m_iCurrentPoint = m_iNextPoint++;
                    if (m_iNextPoint < m_aoPlatformPath.Length)
                    {
                        m_fTimeBeforeNextPoint = Vector3.Distance(m_aoPlatformPath[m_iCurrentPoint].position, m_aoPlatformPath[m_iNextPoint].position) * m_fSpeed;
                        m_fElapsedTime = 0.0f;
                        bReachedExtremity = false;
                    }
                }
                else
                {
                    m_iCurrentPoint = m_iNextPoint--;
                    if (m_iNextPoint >= 0)
                    {
                        m_fTimeBeforeNextPoint = Vector3.Distance(m_aoPlatformPath[m_iCurrentPoint].position, m_aoPlatformPath[m_iNextPoint].position) * m_fSpeed;
                        m_fElapsedTime = 0.0f;
                        bReachedExtremity = false;
                    }
                }

                if (bReachedExtremity)
                {
                    CheckFinishMoveSound();
                    PointReached();
                }
            }
            else
            {
                m_oTransform.position = Vector3.Lerp(m_aoPlatformPath[m_iCurrentPoint].position, m_aoPlatformPath[m_iNextPoint].position, fElapsedRatio);
            }
        }
        else
        {
            m_fTimeBeforeNextMove -= GameManager.s_fDeltaTime;
            if (m_fTimeBeforeNextMove <= 0.0f)
            {
                BeginMoving();
            }
        }
    }

    private void BeginMoving()
    {
        PlayStartMoveAudio();

        if (m_oParticle != null)
        {
            m_oParticle.Play(true);
        }

        if (m_oKillCollider != null)
        {
            switch(m_eKillOnMove)
            {
                case eKillOnMove.BACKWARD:
                    // In BACKWARD mode the collider is on during return trips, or during forward
                    // trips when m_bRevertedMove is set; FORWARD is the mirror case.
                    m_oKillCollider.enabled = m_bGoingBack ^ m_bRevertedMove;
                    break;
                case eKillOnMove.FORWARD:
                    m_oKillCollider.enabled = !m_bGoingBack ^ m_bRevertedMove;
                    break;
            }
        }
    }

    /// <summary>
    /// In command and auto modes the opposite trip is queued at once behind a new cooldown. In
    /// trigger mode the direction flips but the platform stops, waiting for the next character
    /// entry.
    /// </summary>
    private void PointReached()
    {
        if (m_bPlayOnCommand)
        {
            m_fTimeBeforeNextMove = m_fCooldownTime;
            m_bGoingBack = !m_bGoingBack;
            StartMove(m_bGoingBack);
        }
        else if (m_bStartOnPlayerOn == false)
        {
            m_fTimeBeforeNextMove = m_fCooldownTime;
            m_bGoingBack = !m_bGoingBack;
            StartMove(m_bGoingBack);
        }
        else
        {
            m_bGoingBack = !m_bGoingBack;
            if (m_oParticle != null)
            {
                m_oParticle.Stop(true);
            }

            m_bMoving = false;
        }
    }

    /// <summary>
    /// Starts the looping move sound for the current direction, following the sound transform, and
    /// honours the minimum-distance option.
    /// </summary>
    private void PlayStartMoveAudio()
    {
        if (m_bGoingBack == false && m_sMoveSound != string.Empty)
        {
            if (m_bCheckMinDistanceForPlay)
            {
                AudioManager.Play3DSoundAtMinDistanceAndFollow(m_sMoveSound, m_oSoundTransform, m_vMinDistanceForPlay);
            }
            else
            {
                AudioManager.Play3DSoundAndFollow(m_sMoveSound, m_oSoundTransform);
            }
        }
        else if (m_bGoingBack && m_sMoveBackSound != string.Empty)
        {
            if (m_bCheckMinDistanceForPlay)
            {
                AudioManager.Play3DSoundAtMinDistanceAndFollow(m_sMoveBackSound, m_oSoundTransform, m_vMinDistanceForPlay);
            }
            else
            {
                AudioManager.Play3DSoundAndFollow(m_sMoveBackSound, m_oSoundTransform);
            }
        }
    }

    /// <summary>
    /// After a return trip the forward move sound is stopped, and after a forward trip the return
    /// sound is stopped. The one-shot stop sound of the finished direction then plays.
    /// </summary>
    private void CheckFinishMoveSound()
    {
        if (m_bGoingBack && m_sMoveSound != string.Empty)
        {
            AudioManager.Stop3DSound(m_sMoveSound, m_oSoundTransform);
        }
        else if (!m_bGoingBack && m_sMoveBackSound != string.Empty)
        {
            AudioManager.Stop3DSound(m_sMoveBackSound, m_oSoundTransform);
        }

        if (m_bGoingBack == false && m_sMoveSound_Stop != string.Empty)
        {
            if (m_bCheckMinDistanceForPlay)
            {
                AudioManager.Play3DSoundAtMinDistance(m_sMoveSound_Stop, m_oSoundTransform, m_vMinDistanceForPlay);
            }
            else
            {
                AudioManager.Play3DSound(m_sMoveSound_Stop, m_oSoundTransform);
            }
        }
        else if (m_bGoingBack && m_sMoveBackSound_Stop != string.Empty)
        {
            if (m_bCheckMinDistanceForPlay)
            {
                AudioManager.Play3DSoundAtMinDistance(m_sMoveBackSound_Stop, m_oSoundTransform, m_vMinDistanceForPlay);
            }
            else
            {
                AudioManager.Play3DSound(m_sMoveBackSound_Stop, m_oSoundTransform);
            }
        }
    }

    private void OnTriggerEnter(Collider _oOtherCollider)
    {
        if (m_bPlayOnCommand || !enabled)
        {
            return;
        }

        // Precedence makes this (mask >> layer) == 1: a mask holding only layer 8 (value 256)
        // gives 256 >> 8 == 1 for a collider on layer 8.
        if (m_lmCharacterLayer.value >> _oOtherCollider.gameObject.layer == 1)
        {
            if (m_bStartOnPlayerOn)
            {
                if (m_bPlayerOn == false)
                {
                    // In human-only mode a character entering during god state is not latched, so
                    // OnTriggerStay retries after god state ends.
                    if (m_bStartOnlyInHuman == false || MaskManager.IsInGodState == false)
                    {
                        if(m_bMoving == false)
                        {
                            // Without double way, a platform stopped at the far end ignores
                            // characters, so it makes a single trip.
                            if (m_bGoingBack == false || m_bDoubleWay)
                            {
                                m_fTimeBeforeNextMove = m_fCooldownTime;
                                StartMove(m_bGoingBack);
                            }
                        }
                        m_bPlayerOn = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reruns the entry logic on every stay callback while the platform is stopped, covering
    /// characters already inside when the start conditions become true.
    /// </summary>
    private void OnTriggerStay(Collider _oOtherCollider)
    {
        if (m_bPlayOnCommand || !enabled)
        {
            return;
        }

        if (m_lmCharacterLayer.value >> _oOtherCollider.gameObject.layer == 1)
        {
            if (m_bMoving == false)
            {
                OnTriggerEnter(_oOtherCollider);
            }
        }
    }

    private void OnTriggerExit(Collider _oOtherCollider)
    {
        if (m_bPlayOnCommand || !enabled)
        {
            return;
        }

        if (m_lmCharacterLayer.value >> _oOtherCollider.gameObject.layer == 1)
        {
            if (m_bStartOnPlayerOn)
            {
                if (m_bPlayerOn)
                {
                    m_bPlayerOn = false;
                }
            }
        }
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        // Only the moving flag is reset here; position, direction and timers stay as they are.
        m_bMoving = !m_bStartOnPlayerOn && !m_bPlayOnCommand;
    }

    protected override void SpawnPointFired()
    {
        base.SpawnPointFired();   
    }

    protected override void Pause()
    {
        base.Pause();

        PauseSoundAndFX();
    }

    protected override void UnPause()
    {
        base.UnPause();

        ResumeSoundAndFX();
    }

    /// <summary>
    /// Returns the platform to its initial state: going forward, no cooldown, indices and timers at
    /// zero.
    /// </summary>
    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        if (m_bStartOnPlayerOn)
        {
            if (m_sMoveSound != string.Empty)
            {
                AudioManager.Stop3DSound(m_sMoveSound, m_oSoundTransform);
            }
            if (m_sMoveBackSound != string.Empty)
            {
                AudioManager.Stop3DSound(m_sMoveBackSound, m_oSoundTransform);
            }
        }

        // In auto mode the zeroed timers make the next ComputeMoving divide by a zero leg time.
        // That gives an infinite ratio, which snaps the platform to point 0 and then arms the leg
        // toward point 1.
        m_bMoving = !m_bStartOnPlayerOn && !m_bPlayOnCommand;
        m_bPlayerOn = false;
        m_bGoingBack = false;
        m_iCurrentPoint = 0;
        m_iNextPoint = 0;
        m_fTimeBeforeNextPoint = 0.0f;
        m_fElapsedTime = 0.0f;
        m_fTimeBeforeNextMove = 0.0f;

        if (!m_bMoving)
        {
            if (m_oParticle != null)
            {
                m_oParticle.Stop(true);
            }
        }
    }

    /// <summary>
    /// Only a moving platform has sounds and particles to pause; ResumeSoundAndFX restarts them for
    /// the current direction.
    /// </summary>
    private void PauseSoundAndFX()
    {
        if (m_bMoving)
        {
            if (m_sMoveSound != string.Empty)
            {
                AudioManager.Stop3DSound(m_sMoveSound, m_oSoundTransform);
            }
            if (m_sMoveBackSound != string.Empty)
            {
                AudioManager.Stop3DSound(m_sMoveBackSound, m_oSoundTransform);
            }

            if (m_oParticle != null)
            {
                m_oParticle.Stop(true);
            }
        }
    }

    private void ResumeSoundAndFX()
    {
        if (m_bMoving)
        {
            PlayStartMoveAudio();

            if (m_oParticle != null)
            {
                m_oParticle.Play(true);
            }
        }
    }

    /// <summary>
    /// Selects when m_oKillCollider is enabled: never, on forward trips, on return trips or always,
    /// with m_bRevertedMove swapping the two directions.
    /// </summary>
    private enum eKillOnMove
    {
        NONE,
        FORWARD,
        BACKWARD,
        BOTH
    }
}
