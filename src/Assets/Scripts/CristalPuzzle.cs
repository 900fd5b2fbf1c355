/*
 * Runs a rolling-ball puzzle. A physics crystal ball lands on one of several CristalSpot triggers.
 * A wrong spot teleports the ball back to its start, holds it for a second, then releases it. The
 * right spot tweens the ball onto a snap transform and starts a cinematic or enables the pulley.
 * When the tween ends it triggers the activation animator. Respawns and restarts rewind all of
 * this unless the linked spawn point has fired. An optional mode freezes the ball while it is off
 * screen and asleep.
 */
using LantaRa;
using UnityEngine;

public class CristalPuzzle : GameComponent
{
    private const string mk_sPuzzleCompleteSound = "sfx_objects_ancient_machinery";
    private const string mk_sPuzzleCristalSnapSound = "sfx_objects_ancient_machinery_crystal";

    #region Properties

    [HeaderAttribute("General Links")]
    [SerializeField] Rigidbody m_oCristalBall;
    [SerializeField] BasedOnSpawnPoint m_oBasedOnSpawnPoint;
    [SerializeField] Cinematic m_oCinematic;
    [SerializeField] PulleyPlatform m_oPulley;
    [SerializeField] EarthRotatePower m_oRotatePower;

    [SerializeField] CristalSpot m_oRightSpot;
    [SerializeField] CristalSpot[] m_aWrongSpots;

    [SerializeField] Animator m_oActivationAnim;

    /// <summary>
    /// When true, the ball becomes kinematic once it is off screen and asleep, and gets physics
    /// back when it is seen again; Awake clears it for a puzzle that starts solved.
    /// </summary>
    [SerializeField, HeaderAttribute("Spot animations")] bool m_bIsKinematicWhenInvisibleAndSleeping = true;
    /// <summary>
    /// Units per second; the snap time is the distance to m_oRightPuzzleSnap divided by this, so 2
    /// units at 1.0 take 2 seconds.
    /// </summary>
    [SerializeField] float m_vRightPuzleSnapSpeed = 1.0f;
    [SerializeField] Transform m_oRightPuzzleSnap;

    int m_iAnimTriggerHash = Animator.StringToHash("Animate");
    int m_iResetTriggerHash = Animator.StringToHash("Reset");
    /// <summary>
    /// Full path hash of the activation state; Reset compares against it to decide whether the
    /// animator needs the Reset trigger.
    /// </summary>
    int m_iActivationStateHash = Animator.StringToHash("Base.Level4_machine_activationanimator");

    Timer m_oTimer;
    /// <summary>
    /// Ball position captured in Awake; wrong-spot hits and resets teleport the ball back here.
    /// </summary>
    Vector3 m_vStartPosition;

    bool m_bPuzzleDone = false;

    TriggeredOnBecameVisible m_oTriggerOnBecameVisible = null;
    bool m_bVisible = false;
    /// <summary>
    /// Set when the ball leaves the screen so that CheckKinematic keeps polling for the ball to
    /// sleep; cleared once it turns kinematic or is seen again.
    /// </summary>
    bool m_bCheckKinematic = false;

    /// <summary>
    /// Pose of the ball at the moment it touched the right spot, used as the fixed start of the
    /// snap interpolation.
    /// </summary>
    Vector3 m_vStartSnapPosition;
    Quaternion m_qStartSnapRotation;
    #endregion

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();

        // Added at runtime on the ball, so its OnVisible and OnInvisible events, subscribed in
        // OnEnable, report on the ball rather than on this object.
        m_oTriggerOnBecameVisible = m_oCristalBall.gameObject.AddComponent<TriggeredOnBecameVisible>();

        // Timer that WrongSpotCollision uses to release the ball one second after teleporting it.
        m_oTimer = gameObject.AddComponent<Timer>();

        m_vStartPosition = m_oCristalBall.transform.position;

        // A fired spawn point puts the puzzle straight into its solved state and plays the
        // activation animation. Otherwise the pulley is switched off until the ball reaches the
        // right spot.
        if(m_oBasedOnSpawnPoint != null && m_oBasedOnSpawnPoint.IsSpawnPointFired)
        {
            m_bPuzzleDone = true;

            m_oActivationAnim.SetTrigger(m_iAnimTriggerHash);

            // Clearing the option here, before OnEnable runs, keeps the visibility handlers from
            // being subscribed in the solved case.
            if(m_bIsKinematicWhenInvisibleAndSleeping)
            {
                m_bIsKinematicWhenInvisibleAndSleeping = false;
            }
        }
        else
        {
            m_oPulley.enabled = false;
        }

        // The ball starts kinematic in every case; only RigidbodyVisible or RestoreCristal give it
        // physics.
        m_oCristalBall.isKinematic = true;
    }

    protected override void OnEnable()
    {
        RespawnManager.OnRespawn += RestoreLastSpawnPointState;
        GameManager.OnGameRestarted += GameRestarted;

        m_oRightSpot.OnCristalCollision += RightSpotCollision;
        foreach(CristalSpot oSpot in m_aWrongSpots)
        {
            oSpot.OnCristalCollision += WrongSpotCollision;
        }

        // Must mirror the condition in OnDisable so handlers are removed exactly when they were
        // added; only Awake changes the flag.
        if(m_bIsKinematicWhenInvisibleAndSleeping)
        {
            m_oTriggerOnBecameVisible.OnVisible += RigidbodyVisible;
            m_oTriggerOnBecameVisible.OnInvisible += RigidbodyInvisible;
        }
    }

    protected override void OnDisable()
    {
        RespawnManager.OnRespawn -= RestoreLastSpawnPointState;
        GameManager.OnGameRestarted -= GameRestarted;

        m_oRightSpot.OnCristalCollision -= RightSpotCollision;
        foreach(CristalSpot oSpot in m_aWrongSpots)
        {
            oSpot.OnCristalCollision -= WrongSpotCollision;
        }

        if(m_bIsKinematicWhenInvisibleAndSleeping)
        {
            m_oTriggerOnBecameVisible.OnVisible -= RigidbodyVisible;
            m_oTriggerOnBecameVisible.OnInvisible -= RigidbodyInvisible;
        }
    }

    private void RigidbodyVisible()
    {
        // Becoming visible cancels any pending sleep check and hands the ball back to physics.
        if(!m_bIsKinematicWhenInvisibleAndSleeping || m_bPuzzleDone)
        {
            return;
        }

        m_bVisible = true;
        m_bCheckKinematic = false;

        m_oCristalBall.isKinematic = false;
    }

    private void RigidbodyInvisible()
    {
        if(!m_bIsKinematicWhenInvisibleAndSleeping || m_bPuzzleDone)
        {
            return;
        }

        m_bVisible = false;
        m_bCheckKinematic = true;
    }

    protected override void Update()
    {
        base.Update();

        CheckKinematic();
    }
    #endregion

    #region GameComponent Methods

    protected override void GameRestarted()
    {
        base.GameRestarted();

        Reset();
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        Reset();
    }
    #endregion

    #region SpotCollision

    /// <summary>
    /// Reset the puzzle to the initial state.
    /// </summary>
    private void Reset()
    {
        if(m_oBasedOnSpawnPoint == null || !m_oBasedOnSpawnPoint.IsSpawnPointFired)
        {
            // The Reset trigger is sent only while the animator is in the activation state.
            if(m_oActivationAnim.GetCurrentAnimatorStateInfo(0).fullPathHash == m_iActivationStateHash)
            {
                m_oActivationAnim.SetTrigger(m_iResetTriggerHash);
            }
            
            // If the puzzle was solved, iTween.Stop cancels an unfinished snap and the cinematic
            // handler is dropped so a later cinematic cannot enable the pulley. The flag is
            // cleared before calling WrongSpotCollision, because that method returns early while
            // it is set.
            if(m_bPuzzleDone)
            {
                iTween.Stop(gameObject);
                if(m_oCinematic != null)
                {
                    m_oCinematic.OnCinematicFinished -= ActivePulley;
                }
                m_bPuzzleDone = false;
                WrongSpotCollision();
            }

            m_bPuzzleDone = false;

            m_oPulley.enabled = false;
        }
    }

    /// <summary>
    /// Runs the methods that take place when the cristal ball is in the right spot.
    /// </summary>
    private void RightSpotCollision()
    {
        // Once solved, later touches of either spot are ignored until Reset clears the flag.
        if(m_bPuzzleDone)
        {
            return;
        }

        // We entered the goal, now we snap the crystal into place.
        m_oCristalBall.isKinematic = true;

        m_vStartSnapPosition = m_oCristalBall.transform.position;
        m_qStartSnapRotation = m_oCristalBall.transform.rotation;
        // Example: the ball 3 units from the snap target with a speed of 1.5 gives a 2 second
        // tween.
        float fSnapTime = Vector3.Distance(m_vStartSnapPosition, m_oRightPuzzleSnap.position) / m_vRightPuzleSnapSpeed;

        m_oRotatePower.ResetComponent();
        // iTween animates a value from 0 to 1 and calls ComputeSnapToRightPosition and
        // SnapToRightPositionFinished by name, so renaming those methods breaks the snap silently.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f,
                                               "to", 1.0f,
                                               "time", fSnapTime,
                                               "easetype", iTween.EaseType.linear,
                                               "onupdate", "ComputeSnapToRightPosition",
                                               "onupdatetarget", gameObject,
                                               "oncomplete", "SnapToRightPositionFinished",
                                               "oncompletetarget", gameObject));

        AudioManager.Play3DSoundAtPosition(mk_sPuzzleCristalSnapSound, m_vStartSnapPosition);

        // With a cinematic, the pulley waits for OnCinematicFinished; without one, it is enabled
        // straight away.
        if (m_oCinematic!=null)
        {
            m_oCinematic.OnCinematicFinished += ActivePulley;
            m_oCinematic.StartCinematic();
        }
        else
        {
            ActivePulley();
        }

        m_bPuzzleDone = true;
    }
    void ActivePulley()
    {
        if (m_oCinematic != null)
        {
            // Unsubscribes itself so the handler fires once per solve.
            m_oCinematic.OnCinematicFinished -= ActivePulley;
        }
        m_oPulley.enabled = true;
    }

    private void ComputeSnapToRightPosition(float fRatio)
    {
        // Lerps from the captured pose, not the current one, so motion stays linear in fRatio; at
        // 0.5 the ball is exactly halfway.
        m_oCristalBall.transform.position = Vector3.Lerp(m_vStartSnapPosition, m_oRightPuzzleSnap.position, fRatio);
        m_oCristalBall.transform.rotation = Quaternion.Lerp(m_qStartSnapRotation, m_oRightPuzzleSnap.rotation, fRatio);
    }

    private void SnapToRightPositionFinished()
    {
        // The activation animation and completion sound start when the snap tween ends, not on
        // first contact.
        m_oActivationAnim.SetTrigger(m_iAnimTriggerHash);
        AudioManager.Play3DSoundAtPosition(mk_sPuzzleCompleteSound, m_oActivationAnim.transform.position);
    }


    /// <summary>
    /// Runs the methods that take place when the cristal ball is in a wrong spot.
    /// </summary>
    private void WrongSpotCollision()
    {
        if(m_bPuzzleDone)
        {
            return;
        }

        // Reset the cristal
        m_oCristalBall.isKinematic = true;
        // Rotation goes to identity, not to any captured starting rotation.
        m_oCristalBall.transform.position = m_vStartPosition;
        m_oCristalBall.transform.rotation = Quaternion.identity;
        // The ball stays kinematic for one second after the teleport, then RestoreCristal gives it
        // physics again.
        m_oTimer.Start(1.0f, RestoreCristal);
    }

    /// <summary>
    /// Puts the cristal's kinematic back to false.
    /// </summary>
    private void RestoreCristal()
    {
        m_oCristalBall.isKinematic = false;
    }

    /// <summary>
    /// Check the rigidbody if it is sleeping to put it back to kinematic.
    /// </summary>
    private void CheckKinematic()
    {
        // Every condition must hold: option on, ball off screen, puzzle unsolved, a check pending
        // and the rigidbody asleep.
        if(!m_bIsKinematicWhenInvisibleAndSleeping || m_bVisible || m_bPuzzleDone || !m_bCheckKinematic || !m_oCristalBall.IsSleeping())
        {
            return;
        }

        m_oCristalBall.isKinematic = true;
        // Clearing the pending flag makes this happen once per trip off screen.
        m_bCheckKinematic = false;
    }
    #endregion
}
