/*
 * Moves a danger object between a hidden spot and its placed position. m_vFinalPosition is where
 * the danger sits in the scene, and the hidden spot is that position minus m_vMovementOffset. An
 * untriggered trap cycles on its own: show, stay out for m_fOutTime, hide, rest for
 * m_fCooldownTime, and repeat. A triggered trap starts hidden and follows the trigger collider:
 * entering shows it, and leaving waits m_fOutTime and then hides it. StartMovement sets the start
 * point and m_bMoving, and Update then runs UpdateMovement on each unpaused frame.
 */
using UnityEngine;

public class Trap : GameComponent
{
    [SerializeField]
    private Transform m_oDanger;

    [SerializeField]
    private LayerMask m_lmCharacterLayer;

    [SerializeField]
    private string m_sMoveSound = string.Empty;

    [SerializeField]
    private Vector3 m_vMovementOffset;

    [SerializeField]
    private float m_fShowAnimTime;

    [SerializeField]
    private float m_fHideAnimTime;

    [SerializeField]
    private float m_fCooldownTime;

    [SerializeField]
    private float m_fOutTime;

    [SerializeField]
    private bool m_bTriggered;

    [SerializeField]
    private Vector2 m_vMinDistanceForPlaySound;

    private readonly Vector2 mk_DefaultMinDistanceForSound = new Vector2(10.0f, 6.0f);

    private float m_fElapsedTime;
    /// <summary>
    /// Seconds left to hold still before the next leg; counted down at the top of UpdateMovement.
    /// </summary>
    private float m_fWaitTime;

    private Vector3 m_vInitialPosition;
    private Vector3 m_vFinalPosition;
    private bool m_bMoving;
    /// <summary>
    /// Direction of the current or next leg: false moves from hidden to shown, true from shown to
    /// hidden.
    /// </summary>
    private bool m_bGoingBack;
    private bool m_bCharacterIn;
    /// <summary>
    /// Used only by untriggered traps, so the move sound plays once per show leg.
    /// </summary>
    private bool m_bSoundPlayed;

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        m_vFinalPosition = m_oDanger.position;
        // e.g. a danger placed at (0, 2, 0) with offset (0, 2, 0) hides at (0, 0, 0) and rises to
        // (0, 2, 0).
        m_vInitialPosition = m_vFinalPosition - m_vMovementOffset;
        if (!m_bTriggered)
        {
            StartMovement();
        }
        else
        {
            m_oDanger.position = m_vInitialPosition;
        }

        // Both components left at zero in the inspector fall back to the (10, 6) default.
        if(m_vMinDistanceForPlaySound.x == 0.0f && m_vMinDistanceForPlaySound.y == 0.0f)
            m_vMinDistanceForPlaySound = mk_DefaultMinDistanceForSound;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void Update()
    {
        base.Update();

        // While paused neither the wait timer nor the leg timer advances.
        if(m_bMoving && !Paused)
        {
            UpdateMovement();
        }
    }

    #endregion

    protected override void GameStarted()
    {
        base.GameStarted();
    }

    protected override void GameStopped()
    {
        base.GameStopped();
    }

    #region Pause Methods

    protected override void Pause()
    {
        base.Pause();
    }

    protected override void UnPause()
    {
        base.UnPause();
    }
    #endregion

    private void OnTriggerEnter(Collider otherCollider)
    {
        if ((m_lmCharacterLayer.value >> otherCollider.gameObject.layer) == 1 && m_bTriggered)
        {
            // Entering cancels any pending wait, and a hide in progress is replaced by a new show
            // leg started from the hidden spot.
            m_bCharacterIn = true;
            m_fWaitTime = 0.0f;
            if (m_bGoingBack)
            {
                m_bGoingBack = false;
                StartMovement();
            }
            else if(!m_bMoving)
            {
                StartMovement();
            }
        }
    }

    private void OnTriggerExit(Collider otherCollider)
    {
        if ((m_lmCharacterLayer.value >> otherCollider.gameObject.layer) == 1 && m_bTriggered)
        {
            m_bCharacterIn = false;
            m_bGoingBack = true;
            // The trap stays out for m_fOutTime before hiding; if it is idle, the hide leg starts
            // now with that wait ahead of it.
            m_fWaitTime = m_fOutTime;
            if (!m_bMoving)
            {
                StartMovement();
            }
        }
    }

    private void StartMovement()
    {
        // The danger snaps to the start point of the leg, so a leg restarted midway jumps rather
        // than continuing.
        m_oDanger.position = m_bGoingBack ? m_vFinalPosition : m_vInitialPosition;
        m_fElapsedTime = 0.0f;

        if (m_sMoveSound != string.Empty)
        {
            AudioManager.Play3DSoundAtMinDistance(m_sMoveSound, transform, m_vMinDistanceForPlaySound);
        }

        m_bMoving = true;
    }

    private void UpdateMovement()
    {
        if (m_fWaitTime > 0.0f)
        {
            m_fWaitTime -= Time.deltaTime;
            return;
        }

        if (!m_bTriggered && 
            !m_bSoundPlayed &&
            m_sMoveSound != string.Empty)
        {
            AudioManager.Play3DSoundAtMinDistance(m_sMoveSound, transform, m_vMinDistanceForPlaySound);
            m_bSoundPlayed = true;
        }

        m_fElapsedTime += Time.deltaTime;

        // Elapsed time over the leg's duration, clamped to 1, e.g. m_fShowAnimTime 0.5 with 0.25 s
        // elapsed gives 0.5, halfway; on the hide leg the ratio is inverted to run from 1 to 0.
        float fRatio = Mathf.Min(m_fElapsedTime / (m_bGoingBack ? m_fHideAnimTime : m_fShowAnimTime), 1.0f);
        fRatio = m_bGoingBack ? 1.0f - fRatio : fRatio;
        m_oDanger.position = Vector3.Lerp(m_vInitialPosition, m_vFinalPosition, fRatio);
        // The clamp above lets these exact float comparisons hit 1 or 0 at the end of each leg.
        if ((!m_bGoingBack && fRatio == 1.0f) ||
            (m_bGoingBack && fRatio == 0.0f))
        {
            // Untriggered traps wait m_fOutTime after showing and m_fCooldownTime after hiding,
            // and rearm the sound only after a hide. Triggered traps with nobody inside wait
            // m_fOutTime after showing and then hide; otherwise they stop until the next trigger
            // event.
            if (!m_bTriggered)
            {
                m_fWaitTime = m_bGoingBack ? m_fCooldownTime : m_fOutTime;
                m_bSoundPlayed = !m_bGoingBack;
            }
            else if(!m_bCharacterIn && !m_bGoingBack)
            {
                m_fWaitTime = m_fOutTime;
            }
            else
            {
                m_bMoving = false;
            }

            m_fElapsedTime = 0.0f;
            // The direction flips after every leg, so a triggered trap that stops after showing is
            // set to hide next.
            m_bGoingBack = !m_bGoingBack;
        }
    }
}
