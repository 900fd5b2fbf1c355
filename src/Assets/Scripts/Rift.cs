/*
 * Lets the player drag a rift object across the screen within limits around its start position,
 * one pointer at a time. SelectRift binds a pointer ID and records where it pressed. While
 * selected, each Update calls ComputeDrag, which turns the pointer's viewport delta into a world
 * step, caps it by speed, clamps it to m_vMinPos/m_vMaxPos, pushes it out of overlapping rifts in
 * its RiftGroup, raises OnRiftMoved and drives the looping sound. Collision callbacks narrow the
 * limits. Restart, respawn, the sun, the earth-rotate power and god mode ending all drop the
 * selection through DeselectRift.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Rift : GameComponent
{
    #region CONSTANTS
    /// <summary>
    /// Seconds without movement before the drag sound fades out; also used as the delay of the
    /// selection timer started on press.
    /// </summary>
    private const float mk_fTimeBeforeStopSound = 0.2f;
    /// <summary>
    /// Extra gap added when pushing this rift out of an overlapping rift, so the two bounds no
    /// longer touch after the push.
    /// </summary>
    private const float mk_fCompenetrationAdditiveOffset = 0.03f;

    private const string mk_sRestartAnimation = "Restart";

    private const float mk_fMoveSensibility = 0.33f;
    #endregion
    
    #region DECLARATIONS & GETTERS & SETTERS
    /// <summary>
    /// Signed travel range from the start position on each axis; SetLimits turns it into min and
    /// max, and ComputeDrag divides by it for the OnRiftMoved ratio.
    /// </summary>
    [SerializeField, Header("General settings")]
    private Vector2 m_fPositionOffset;

    [SerializeField]
    private float m_fMaxSpeed;

    /// <summary>
    /// When set, that axis is not clamped to the limits and OnRiftMoved is not raised at all.
    /// </summary>
    [SerializeField]
    private bool m_bFreenOnX;

    [SerializeField]
    private bool m_bFreenOnY;

    [SerializeField]
    private bool m_bRestoreOnPlayerRespawn;

    [SerializeField, Header("Rift effect glow")]
    private Animator m_oAnimator;

    [SerializeField]
    private Animator m_oRiftGlow;

    /// <summary>
    /// Rifts whose current pointer ID keeps the same pointer from selecting this one, see
    /// IsOtherRiftID.
    /// </summary>
    [SerializeField, Header("Avoid moving other rifts together")]
    private Rift[] m_aoOtherRift;

    /// <summary>
    /// Used only when one of the two stop flags below is set; it must then be assigned, since
    /// OnEnable subscribes to it without a null check.
    /// </summary>
    [SerializeField, Header("Set new limits depending con collision")]
    private CollidedWithColliders m_oCollidedWithColliders;

    [SerializeField]
    private bool m_bStopAtCollisionWithMax;

    [SerializeField]
    private bool m_bStopAtCollisionWithMin;

    [SerializeField, Header("Ignore restore based on spawn point")]
    private BasedOnSpawnPoint m_oBasedOnSpawnPoint;

    [SerializeField, Header("Rigidbody to wake up")]
    private Rigidbody[] m_aoRigidbodyToWakeUp;

    [SerializeField, Header("Sun interaction")]
    private Sun m_oSun;

    [SerializeField, Header("Debug")]
    private bool m_bDebug;

    private Vector3 m_vOriginalPosition;
    /// <summary>
    /// Position at the end of the previous drag frame; ComputeAudio compares against it to tell
    /// whether the rift moved.
    /// </summary>
    private Vector3 m_vLastPosition;
    private Vector3 m_vPointerSpeed;

    private bool m_bSelected;

    /// <summary>
    /// Pointer position in viewport coordinates at the last drag frame; set on selection so the
    /// first delta starts at the press point.
    /// </summary>
    private Vector3 m_vLastViewportPosition;

    /// <summary>
    /// Clamp range for the position, rebuilt by SetLimits and overwritten on collision enter.
    /// </summary>
    private Vector2 m_vMinPos;
    private Vector2 m_vMaxPos;

    private Plane m_oTapInputPlane;
    private RiftGroup m_oRiftGroup;

    private Collider m_oCollider;
    /// <summary>
    /// World-space width and height that the whole screen covers on the z = 0 input plane, computed
    /// in Start.
    /// </summary>
    private Vector2 m_v2MaxMoveOnInputPlane;

    [SerializeField]
    private bool m_bCheckRiftSpeed = true;

    [SerializeField, Header("Sound")]
    private string m_sPowers_earthquake_rift = "sfx_powers_earthquake_rift_small";
    private AudioFade m_oAudioFade;
    private float m_fTimeForStopSound;

    public delegate void RiftEvent(float fRatio);
    public event RiftEvent OnRiftMoved;

    [SerializeField]
    private IGOSelectable m_oSelectable;
    private bool m_bSelectablePressed;
    private Timer m_oSelectionTimer;

    /// <summary>
    /// Pointer ID that owns the selection, or -1 when no pointer does.
    /// </summary>
    private int m_iMySelectionID = -1;

    public bool IsSelected
    {
        get { return m_bSelected; }
    }

    public int MyID
    {
        get { return m_iMySelectionID; }
    }
    #endregion

    #region REGION_1
    /// <summary>
    /// If no selectable was assigned, one is looked up on the same object; the timer is added only
    /// when one exists, so SelectablePressed never runs without it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (m_oSelectable == null)
        {
            m_oSelectable = gameObject.GetComponent<IGOSelectable>();
        }
        if (m_oSelectable != null)
        {
            m_oSelectable.OnSelectedAndPressed += SelectablePressed;
            m_oSelectionTimer = gameObject.AddComponent<Timer>();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // OnDisable detaches under the same test, so these flags must keep their values while the
        // component is enabled.
        if (m_bStopAtCollisionWithMax || m_bStopAtCollisionWithMin)
        {
            m_oCollidedWithColliders.OnCollidedWithCollidersEnter += CollidedWithCollidersEnter;
            m_oCollidedWithColliders.OnCollidedWithCollidersExit += CollidedWithCollidersExit;
        }

        if (m_oSun != null)
        {
            m_oSun.OnSunCanRotate += SunCanRotate;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (m_bStopAtCollisionWithMax || m_bStopAtCollisionWithMin)
        {
            m_oCollidedWithColliders.OnCollidedWithCollidersEnter -= CollidedWithCollidersEnter;
            m_oCollidedWithColliders.OnCollidedWithCollidersExit -= CollidedWithCollidersExit;
        }

        if (m_oSun != null)
        {
            m_oSun.OnSunCanRotate -= SunCanRotate;
        }
    }
    #endregion

    #region UNITY
    protected override void Start()
    {
        // The start position anchors the limits, the OnRiftMoved ratio and every restore.
        m_vOriginalPosition = transform.position;
        
        // Plane through the origin with normal -z, i.e. the world z = 0 plane that the viewport
        // corners are projected onto.
        m_oTapInputPlane = new Plane(Vector3.back, Vector3.zero);
        SetLimits();

        // Projecting the viewport's (0,0) and (1,1) corners onto the plane gives the world span of
        // a full-screen drag; e.g. corners at x -10 and 10 give a width of 20, so a 0.05 viewport
        // move becomes 1 unit.
        Misc.RayAndDistance oStart = Misc.GetRayToPlane(m_oTapInputPlane, Camera.main.ViewportToScreenPoint(Vector3.zero));
        Vector3 v3Start = oStart.m_oRay.GetPoint(oStart.m_fRayDistance);
        Misc.RayAndDistance oEnd = Misc.GetRayToPlane(m_oTapInputPlane, Camera.main.ViewportToScreenPoint(new Vector3(1, 1, 0)));
        Vector3 v3End = oEnd.m_oRay.GetPoint(oEnd.m_fRayDistance);
        m_v2MaxMoveOnInputPlane.x = v3End.x - v3Start.x;
        m_v2MaxMoveOnInputPlane.y = v3End.y - v3Start.y;

        m_oCollider = GetComponent<Collider>();

        // AudioFade is added here, and Reset, GameRestarted and the respawn restore all call it,
        // so they rely on Start having run.
        m_oAudioFade = gameObject.AddComponent<AudioFade>();

        // The glow starts hidden and is shown only while god mode is active.
        if(m_oRiftGlow != null)
        {
        	m_oRiftGlow.gameObject.SetActive(false);
        }
    }

    protected override void Update()
    {
        if (m_bSelected)
        {
            // An active earth-rotate power cancels the drag instead of moving the rift this frame.
            if (GPManager.EarthRotatePower.IsEarthRotatePowerWorking())
            {
                DeselectRift(Vector3.zero, m_iMySelectionID);
            }
            else
            {
                ComputeDrag();
            }
        }
    }
    #endregion

    #region COLLIDERS
    /// <summary>
    /// Freezing the chosen limit at the current position stops further travel that way; e.g. with
    /// stop-at-max and the rift at x 3.2 on contact, max becomes 3.2 on x (and the current y) until
    /// exit restores the full range.
    /// </summary>
    private void CollidedWithCollidersEnter()
    {
        if (m_bStopAtCollisionWithMin)
        {
            m_vMinPos.x = transform.position.x;
            m_vMinPos.y = transform.position.y;
        }

        if (m_bStopAtCollisionWithMax)
        {
            m_vMaxPos.x = transform.position.x;
            m_vMaxPos.y = transform.position.y;
        }
    }

    /// <summary>
    /// Leaving the colliders rebuilds the full range from m_fPositionOffset.
    /// </summary>
    private void CollidedWithCollidersExit()
    {
        SetLimits();
    }
    #endregion

    #region SPAWN POINT RESTORE
    protected override void GameRestarted()
    {
        base.GameRestarted();

        transform.position = m_vOriginalPosition;
        // m_vLastPosition follows the teleport so the jump is not read as movement on the next
        // drag frame.
        m_vLastPosition = transform.position;

        // Passing the current ID always matches, so this deselects whenever selected; the fields
        // are then cleared anyway.
        DeselectRift(Vector3.zero, m_iMySelectionID);
        m_iMySelectionID = -1;
        m_bSelected = false;

        SetLimits();

        if (m_oAudioFade.IsPlaying())
        {
            m_oAudioFade.FadeOutAndStop();
        }
    }

    protected override void RestoreLastSpawnPointState()
    {
        // Once the linked spawn point has fired, restore on respawn is switched off for good,
        // before the base restore and the check below run.
        if (m_oBasedOnSpawnPoint != null && m_oBasedOnSpawnPoint.IsSpawnPointFired)
        {
            DisableRestoreOnRespawn();
        }

        base.RestoreLastSpawnPointState();

        if (m_bRestoreOnPlayerRespawn)
        {
            transform.position = m_vOriginalPosition;
            m_vLastPosition = transform.position;

            DeselectRift(Vector3.zero, m_iMySelectionID);
            m_iMySelectionID = -1;

            // Listeners get a ratio of 0, matching the rift being back at its start.
            if (OnRiftMoved != null)
            {
                OnRiftMoved(0);
            }
        }

        // Limits are rebuilt even without a restore, dropping any collision-narrowed limit.
        SetLimits();

        m_bSelected = false;

        if (m_oAudioFade.IsPlaying())
        {
            m_oAudioFade.FadeOutAndStop();
        }
    }

    /// <summary>
    /// Min takes the negative part of the offset and max the positive part, so the start always
    /// lies inside the range; e.g. start (5, 1) and offset (-2, 3) give min (3, 1) and max (5, 4).
    /// </summary>
    private void SetLimits()
    {
        m_vMinPos.x = m_vOriginalPosition.x + Mathf.Min(m_fPositionOffset.x, 0);
        m_vMinPos.y = m_vOriginalPosition.y + Mathf.Min(m_fPositionOffset.y, 0);

        m_vMaxPos.x = m_vOriginalPosition.x + Mathf.Max(m_fPositionOffset.x, 0);
        m_vMaxPos.y = m_vOriginalPosition.y + Mathf.Max(m_fPositionOffset.y, 0);
    }
    #endregion

    #region SELECTION
    private void SelectablePressed()
    {
        // A press starts the timer; StartSelection runs only once the delay has passed.
        m_oSelectionTimer.Start(mk_fTimeBeforeStopSound, StartSelection, true);
    }

    private void SelectableReleased()
    {
        m_bSelectablePressed = false;
    }

    private void StartSelection()
    {
        m_bSelectablePressed = true;
    }
    #endregion

    #region DRAG OBJECT
    private void ComputeDrag()
    {
        PointerEventData v3Position;
        // If the owning pointer has no event data this frame, the rift stays put, but ComputeAudio
        // still runs so the sound can time out.
        if (InputSystem.GetPointerEventData(m_iMySelectionID, out v3Position))
        {
            Vector3 v3CurrentViewportPosition = Camera.main.ScreenToViewportPoint(v3Position.position);
            // The viewport delta is scaled by the screen's world span; e.g. a 0.1 move across a
            // 20-unit span is a 2-unit step.
            Vector3 v3DeltaDrag = v3CurrentViewportPosition - m_vLastViewportPosition;
            Vector3 v3Diff = Vector3.zero;
            v3Diff.x = v3DeltaDrag.x * m_v2MaxMoveOnInputPlane.x;
            v3Diff.y = v3DeltaDrag.y * m_v2MaxMoveOnInputPlane.y;
            // The step is capped at m_fMaxSpeed units per second per axis; e.g. speed 5 at 0.02 s
            // per frame limits that 2-unit step to 0.1.
            if (m_bCheckRiftSpeed)
            {
                v3Diff.x = Mathf.Clamp(v3Diff.x, -m_fMaxSpeed * Time.deltaTime, m_fMaxSpeed * Time.deltaTime);
                v3Diff.y = Mathf.Clamp(v3Diff.y, -m_fMaxSpeed * Time.deltaTime, m_fMaxSpeed * Time.deltaTime);
            } 
            // From here v3Diff is the target position rather than the step.
            v3Diff += transform.position;
            if (!m_bFreenOnX)
            {
                v3Diff.x = Mathf.Clamp(v3Diff.x, m_vMinPos.x, m_vMaxPos.x);
            }
            if (!m_bFreenOnY)
            {
                v3Diff.y = Mathf.Clamp(v3Diff.y, m_vMinPos.y, m_vMaxPos.y);
            }

            // Bodies are woken only when the target differs from the current position; sleeping
            // rigidbodies are otherwise not simulated and would not respond to the moved rift.
            if (transform.position != v3Diff)
            {
                for (int i = 0; i < m_aoRigidbodyToWakeUp.Length; ++i)
                {
                    if (m_aoRigidbodyToWakeUp[i].IsSleeping())
                    {
                        m_aoRigidbodyToWakeUp[i].WakeUp();
                    }
                }
            }

            // The rift is placed at the target first so the group's overlap test runs with it
            // there, then the pushed-out position replaces it.
            transform.position = v3Diff;
            if (m_oRiftGroup != null)
            {
                transform.position = CheckCompenetration(v3Diff);
            }

            // The ratio is how far along its offset the rift sits, taking the larger axis and
            // using the clamped target from before any push. E.g. offset (4, 0) at 1 unit from the
            // start on x gives fX 0.25, while fY is 0/0, NaN, read as 0, so 0.25 is sent.
            if (OnRiftMoved != null && !m_bFreenOnX && !m_bFreenOnY)
            {
                float fX = Mathf.Abs((m_vOriginalPosition.x - v3Diff.x) / m_fPositionOffset.x);
                float fY = Mathf.Abs((m_vOriginalPosition.y - v3Diff.y) / m_fPositionOffset.y);
                fX = float.IsNaN(fX) ? 0.0f : fX;
                fY = float.IsNaN(fY) ? 0.0f : fY;
                float fMax = Mathf.Max(fX, fY);
                OnRiftMoved(fMax);
            }

            // Updated only when pointer data exists, so the next delta is measured from the last
            // position that was read.
            m_vLastViewportPosition = v3CurrentViewportPosition;
        }
        ComputeAudio();
        // Refreshed every selected frame so ComputeAudio compares one frame against the next.
        m_vLastPosition = transform.position;
    }
    #endregion

    #region AUDIO
    /// <summary>
    /// Any movement resets the 0.2 s countdown and starts the sound, or restarts it if it is fading
    /// out. Each still frame counts down, and at zero the sound fades out; at 60 frames per second
    /// that is about 12 still frames.
    /// </summary>
    private void ComputeAudio()
    {
        if (Vector3.SqrMagnitude(m_vLastPosition - transform.position) > float.Epsilon)
        {
            if (!m_oAudioFade.IsPlaying() || m_oAudioFade.FadingOut)
            {
                m_oAudioFade.PlayAndFadeIn(m_sPowers_earthquake_rift, transform.position, false);
            }
            m_fTimeForStopSound = mk_fTimeBeforeStopSound;
        }
        else if (m_oAudioFade.IsPlaying() && !m_oAudioFade.FadingOut)
        {
            m_fTimeForStopSound -= Time.deltaTime;
            if (m_fTimeForStopSound <= 0)
            {
                m_oAudioFade.FadeOutAndStop();
            }
        }
    }
    #endregion

    #region COMPENETRATION
    /// <summary>
    /// Each overlapping collider pushes along x if this rift travels on x, otherwise along y, and
    /// the side is chosen by comparing centres. E.g. a right edge at 1 and the other's left edge at
    /// 0.5 give an overlap of 0.5, so x drops by 0.53. Bounds are not re-read after each push, so
    /// pushes from several colliders add up.
    /// </summary>
    private Vector3 CheckCompenetration(Vector3 v3Pos)
    {
        Collider[] aoCompenetrationRift = m_oRiftGroup.GetCompenetration(this);
        if (aoCompenetrationRift != null)
        {
            for (int i = 0; i < aoCompenetrationRift.Length; ++i)
            {
                if (m_fPositionOffset.x != 0 || m_bFreenOnX)
                {
                    if (m_oCollider.bounds.center.x < aoCompenetrationRift[i].bounds.center.x)
                    {
                        float fThis = m_oCollider.bounds.center.x + m_oCollider.bounds.extents.x;
                        float fAd = aoCompenetrationRift[i].bounds.center.x - aoCompenetrationRift[i].bounds.extents.x;
                        float fDiff = fThis - fAd;
                        v3Pos.x -= fDiff + mk_fCompenetrationAdditiveOffset;
                    }
                    else
                    {
                        float fThis = m_oCollider.bounds.center.x - m_oCollider.bounds.extents.x;
                        float fAd = aoCompenetrationRift[i].bounds.center.x + aoCompenetrationRift[i].bounds.extents.x;
                        float fDiff = fAd - fThis;
                        v3Pos.x += fDiff + mk_fCompenetrationAdditiveOffset;
                    }
                }
                else if (m_fPositionOffset.y != 0 || m_bFreenOnY)
                {
                    if (m_oCollider.bounds.center.y < aoCompenetrationRift[i].bounds.center.y)
                    {
                        float fThis = m_oCollider.bounds.center.y + m_oCollider.bounds.extents.y;
                        float fAd = aoCompenetrationRift[i].bounds.center.y - aoCompenetrationRift[i].bounds.extents.y;
                        float fDiff = fThis - fAd;
                        v3Pos.y -= fDiff + mk_fCompenetrationAdditiveOffset;
                    }
                    else
                    {
                        float fThis = m_oCollider.bounds.center.y - m_oCollider.bounds.extents.y;
                        float fAd = aoCompenetrationRift[i].bounds.center.y + aoCompenetrationRift[i].bounds.extents.y;
                        float fDiff = fAd - fThis;
                        v3Pos.y += fDiff + mk_fCompenetrationAdditiveOffset;
                    }
                }
            }
        }
        return v3Pos;
    }
    #endregion

    #region COLLISION AVOID
    /// <summary>
    /// True when one of the linked rifts is held by this pointer; -1 is skipped since it means no
    /// owner.
    /// </summary>
    private bool IsOtherRiftID(int iID)
    {
        if (m_aoOtherRift != null)
        {
            for (int i = 0; i < m_aoOtherRift.Length; ++i)
            {
                if (m_aoOtherRift[i].MyID != -1 && m_aoOtherRift[i].MyID == iID)
                {
                    return true;
                }
            }
        }

        return false;
    }
    #endregion
    
    #region SUN
    private void SunCanRotate()
    {
        if (IsSelected)
        {
            DeselectRift(Vector3.zero, m_iMySelectionID);
        }
    }
    #endregion

    #region SELECTION
    /// <summary>
    /// Selection needs the rift power and a sun that is not currently rotatable; an already
    /// selected rift keeps its pointer.
    /// </summary>
    public void SelectRift(Vector3 v3Point, int iID)
    {
        if (!GPManager.IsPowerOwned(EPower.RIFT) || (m_oSun != null && m_oSun.SunCanRotate))
        {
            return;
        }

        if (!m_bSelected && !IsOtherRiftID(iID))
        {
            m_bSelected = true;
            m_iMySelectionID = iID;
            // Storing the press point makes the first drag delta start where the pointer went
            // down.
            m_vLastViewportPosition = Camera.main.ScreenToViewportPoint(v3Point);
        }
    }

    public void DeselectRift(Vector3 v3Point, int iID)
    {
        // Only the owning pointer can release it; other IDs are ignored.
        if (m_bSelected && m_iMySelectionID == iID)
        {
            Reset();
        }
    }

    /// <summary>
    /// Clears ownership and fades out any playing drag sound.
    /// </summary>
    public void Reset()
    {
        m_bSelected = false;
        m_iMySelectionID = -1;

        if (m_oAudioFade.IsPlaying())
        {
            m_oAudioFade.FadeOutAndStop();
        }
    }
  #endregion

    #region MASK
    /// <summary>
    /// Leaving god mode drops the drag, disables the animator and hides the glow.
    /// </summary>
    protected override void GodModeFinished()
    {
        DeselectRift(Vector3.zero, m_iMySelectionID);
        if(m_oAnimator != null)
        {
            m_oAnimator.enabled = false;
        }

        if(m_oRiftGlow != null)
        {
            m_oRiftGlow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Entering god mode enables the animator and the glow and fires the Restart trigger on both.
    /// </summary>
    protected override void GodModeStarted()
    {
        if(m_oAnimator != null)
        {
            m_oAnimator.enabled = true;
            m_oAnimator.SetTrigger(mk_sRestartAnimation);
        }

        if(m_oRiftGlow != null)
        {
            m_oRiftGlow.gameObject.SetActive(true);
            m_oRiftGlow.SetTrigger(mk_sRestartAnimation);
        }
    }
    #endregion

    #region RIFT GOUP
    /// <summary>
    /// Called by RiftGroup.Start; without a group, ComputeDrag skips the overlap push.
    /// </summary>
    public void RegisterRiftGroup(RiftGroup oRiftGroup)
    {
        m_oRiftGroup = oRiftGroup;
    }
    #endregion

    /// <summary>
    /// Turns off the return to the start position on respawn; no code here turns it back on.
    /// </summary>
    public void DisableRestoreOnRespawn()
    {
        m_bRestoreOnPlayerRespawn = false;
    }
}
