/*
 * Drives a draggable moon that cycles through four phases, turning a shadow texture to match and
 * placing portal sounds near the player. Input handlers (SelectMoon, DeselectMoon,
 * TapOnMoonPhaseChange, MoonPhaseChange) only set selection state or a target angle. Update then
 * slides the moon sideways while its pointer holds it and, while m_bSnapping is set, steps
 * m_fCurrentZRotation toward m_fTargetRotation, committing the new phase and raising
 * OnPhaseChanged on arrival. Show and Hide toggle the collider, effects and looped portal sound,
 * and god-mode callbacks rescale the moon and ease it back to its start position afterwards.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LantaRa;

public class Moon : GameComponent {

    [UnityEngine.SerializeField]
    private UnityEngine.LayerMask m_iMoonLayer;

    [UnityEngine.SerializeField]
    private float m_fSnapSpeed = 60.0f;

    private Collider m_oCollider;

    /// <summary>
    /// Phase committed when the last snap ended; differs from m_eNextMoonPhase only while a snap is
    /// running.
    /// </summary>
    private Moon.eMoonPhase m_eCurrentMoonPhase;

    private Moon.eMoonPhase m_eNextMoonPhase;

    private bool m_bSelected;

    /// <summary>
    /// Phase angle in degrees, between 0 and 360; ComputeFX turns it into the shadow offset, and
    /// ComputeSnap wraps 360 back to 0 after a full cycle.
    /// </summary>
    private float m_fCurrentZRotation;

    private float m_fMoonTextureOffset;

    private float m_fTargetRotation;

    /// <summary>
    /// True while a phase transition animates; new phase requests are ignored until it clears.
    /// </summary>
    private bool m_bSnapping;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_oMoonSFX;

    [UnityEngine.SerializeField]
    private UnityEngine.ParticleSystem m_oGodMoonSFX;

    /// <summary>
    /// Replaces m_oGodMoonSFX in Awake when the screen is not big.
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.ParticleSystem m_oGodMoonSFX_SmallScreen;

    /// <summary>
    /// Pointer position in viewport space at the previous drag frame, or at the press, so each
    /// frame moves by the delta only.
    /// </summary>
    private Vector3 m_vLastViewportPosition;

    /// <summary>
    /// World width of the whole viewport measured on the moon's depth plane, set in Start; turns a
    /// viewport x delta into world units.
    /// </summary>
    private float m_fMaxMoveOnInputPlane;

    [SerializeField]
    private float m_fSizeScaleForSmallScreens = 1.33f;

    /// <summary>
    /// Starts true although Start hides the renderer and collider, so Show does nothing until Hide
    /// has run once.
    /// </summary>
    private bool m_bVisible = true;

    /// <summary>
    /// Local position taken in Start; the end point of the ease after god mode.
    /// </summary>
    private Vector3 m_vOriginalPosition;

    private Vector3 m_vOriginalScale = Vector3.one;
    /// <summary>
    /// Local position when god mode finished; the start point of that ease.
    /// </summary>
    private Vector3 m_vStartPositionFromGod;

    [SerializeField]
    private Portal[] m_aoPortalInLevel;

    [SerializeField]
    private string m_sPowers_celestial_phases = "sfx_powers_celestial_phases";

    private AudioFade m_oAudioFade;

    /// <summary>
    /// Index in m_aoPortalInLevel of the portal the loop sound currently sits at.
    /// </summary>
    private int m_iCurrentNearestPortal;

    /// <summary>
    /// Pointer ID that selected the moon, -1 when none; release events from other pointers are
    /// ignored.
    /// </summary>
    private int m_iMySelectionID = -1;

    private Renderer m_oRenderer;

    [SerializeField]
    private FadeTextTrigger[] m_aoTextFaderIn;

    [SerializeField]
    private FadeTextTrigger[] m_aoTextFaderIn_Android;

    [SerializeField]
    private FadeTextTrigger[] m_aoTextFaderOut;

    [SerializeField]
    private bool m_bDebug;



    private const float mk_fWaxingTextureOffset = -35.0f;

    private const float mk_fWaningTextureOffset = 35.0f;

    /// <summary>
    /// NEW has two targets, 0 and 360, so the WANING to NEW snap keeps turning forward from 330
    /// instead of running back past FULL.
    /// </summary>
    private const float mk_NewMoonRotation = 0.0f;

    private const float mk_NewMoonRotation_Inverse = 360.0f;

    private const float mk_WaxingMoonRotation = 30.0f;

    private const float mk_FullMoonRotation = 180.0f;

    private const float mk_WaningMoonRotation = 330.0f;

    private const float mk_fAngleMultiplier = 2.0f;

    private const string mk_sPortalActivateSound = "sfx_objects_moongate_active";

    private const string mk_sPortalLoopSound = "sfx_objects_moongate_loop";

    private const float mk_fTimeBeforeConfirmAudioStop = 0.2f;

    /// <summary>
    /// Save keys that make the first-show and first-hide texts play once per save.
    /// </summary>
    private const string mk_sFirstMoonShow = "FirstMoonShow";

    private const string mk_sFirstMoonHide = "FirstMoonHide";

    public delegate void MoonEvent();
    public event MoonEvent OnMoonShow;
    public event MoonEvent OnMoonHide;
    public event MoonEvent OnMoonSelected;
    public event MoonEvent OnMoonDeselected;

    /// <summary>
    /// Raised with the committed phase when a snap finishes while the moon is visible.
    /// </summary>
    public delegate void MoonPhaseEvent(Moon.eMoonPhase eNewMoonPhase);
    public event MoonPhaseEvent OnPhaseChanged;

    protected override void Awake()
    {
        base.Awake();

        // This AudioFade carries the looped portal sound that CheckSoundsPlay moves and Hide fades
        // out.
        m_oAudioFade = gameObject.AddComponent<AudioFade>();

        m_oCollider = gameObject.GetComponent<Collider>();

        m_vOriginalScale = transform.localScale;

        if (!Quality.IsBigScreen())
        {
            m_oGodMoonSFX = m_oGodMoonSFX_SmallScreen;
        }

    }

    protected override void Start()
    {
        base.Start();

        m_vOriginalPosition = transform.localPosition;

        // Plane facing the camera axis at the moon's depth; projecting the two viewport corners
        // onto it gives the horizontal span, e.g. corners at x = -8 and x = 12 give 20 units.
        Plane oPlane = new Plane(Vector3.back, new Vector3(0.0f, 0.0f, transform.position.z));

        Misc.RayAndDistance oData = Misc.GetRayToPlane(oPlane, Camera.main.ViewportToScreenPoint(Vector3.zero));

        Vector3 v3ScreenZeroZeroPointOnInputPlane = oData.m_oRay.GetPoint(oData.m_fRayDistance);

        oData = Misc.GetRayToPlane(oPlane, Camera.main.ViewportToScreenPoint(new Vector3(1.0f, 1.0f, 0.0f)));

        Vector3 v3ScreenMaxMaxPointOnInputPlane = oData.m_oRay.GetPoint(oData.m_fRayDistance);

        m_fMaxMoveOnInputPlane = v3ScreenMaxMaxPointOnInputPlane.x - v3ScreenZeroZeroPointOnInputPlane.x;

        m_oRenderer = gameObject.GetComponent<Renderer>();
        // The moon starts invisible and unclickable.
        m_oRenderer.enabled = false;
        m_oCollider.enabled = false;

        // If the user doesn't specify any portal in the inspector
        // we go searching for all available portals in the level
        if (m_aoPortalInLevel == null || m_aoPortalInLevel.Length == 0)
        {
            m_aoPortalInLevel = FindObjectsOfType<Portal>();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Paused)
        {
            return;
        }

        // Snapping runs even while hidden, so a transition started before Hide still completes.
        if (m_bSnapping)
        {
            ComputeSnap();
        }

        if (m_bVisible)
        {
            if (m_bSelected)
            {
                ComputeDrag();
            }

            // Portal tracking runs every visible frame so the loop sound follows the nearest
            // portal.
            CheckSoundsPlay();
        }
    }

    private void ComputeSnap()
    {
        // Direction comes from comparing the angles; overshoot is clamped, so the snap ends
        // exactly on the target whatever the frame time.
        if (m_fCurrentZRotation < m_fTargetRotation)
        {
            m_fCurrentZRotation += m_fSnapSpeed * Time.deltaTime;

            if (m_fCurrentZRotation >= m_fTargetRotation)
            {
                m_fCurrentZRotation = m_fTargetRotation;

                m_bSnapping = false;

                AudioManager.Pause3DSound(m_sPowers_celestial_phases);
            }
        }
        else
        {
            m_fCurrentZRotation -= m_fSnapSpeed * Time.deltaTime;

            if (m_fCurrentZRotation <= m_fTargetRotation)
            {
                m_fCurrentZRotation = m_fTargetRotation;

                m_bSnapping = false;

                AudioManager.Pause3DSound(m_sPowers_celestial_phases);
            }
        }

        // Refreshing the shadow every snapping frame keeps it in step with the angle.
        ComputeFX();

        // The phase is committed only after motion stops, and only once, since the two phases are
        // equal afterwards.
        if (!m_bSnapping && m_eCurrentMoonPhase != m_eNextMoonPhase)
        {
            m_eCurrentMoonPhase = m_eNextMoonPhase;

            // We fix the rotation (that would be 360) to 0 because Moon rotation is almost like an orologer
            // and to avoid O(n) computation on pixel shader side (that wouldn't work on android)
            // we modify the rotation from 360 to 0 when new moon phase is reached
            if ( m_fTargetRotation == mk_NewMoonRotation_Inverse )
            {
                m_fCurrentZRotation = 0.0f;
            }

            // A hidden moon still changes phase but raises no event.
            if ( m_bVisible && OnPhaseChanged != null)
            {
                OnPhaseChanged(m_eCurrentMoonPhase);
            }

            // Passing true replays the activation sound and starts the loop at the nearest portal.
            CheckSoundsPlay(true);
        }
    }

    private void ComputeDrag()
    {
        PointerEventData oPointerEvent;

        // Acts only while the selecting pointer still reports data; only the x delta is used, so
        // vertical drags are ignored. Example: a 0.1 viewport move with a 20-unit span moves the
        // moon 2 units along the camera's right axis.
        if (InputSystem.GetPointerEventData(m_iMySelectionID, out oPointerEvent))
        {
            Vector3 v3CurrentViewportPosition = Camera.main.ScreenToViewportPoint(oPointerEvent.position);
            Vector3 v3DeltaViewport = v3CurrentViewportPosition - m_vLastViewportPosition;
            Vector3 v3DeltaPosition = Vector3.zero;
            v3DeltaPosition.x += v3DeltaViewport.x * m_fMaxMoveOnInputPlane;

            Vector3 v3FinalMove = Camera.main.transform.right * v3DeltaPosition.x;

            transform.position += v3FinalMove;

            m_vLastViewportPosition = v3CurrentViewportPosition;
        }
    }

    /// <summary>
    /// iTween onupdate callback started in GodModeFinished; fRatio eases from 0 to 1 over one
    /// second.
    /// </summary>
    private void ComputeBackToHumanPosition(float fRatio)
    {
        transform.localPosition = Vector3.Lerp(m_vStartPositionFromGod, m_vOriginalPosition, fRatio);
    }

    private void ComputeFX()
    {
        // Maps angle to a horizontal offset: 30 gives about 0.167, just under 180 nearly 1, 180
        // gives -1, 330 about -0.167 and 360 gives 0.
        if (m_fCurrentZRotation < mk_FullMoonRotation)
        {
            m_fMoonTextureOffset = (m_fCurrentZRotation / mk_FullMoonRotation);
        }
        else
        {
            m_fMoonTextureOffset = -1.0f + (m_fCurrentZRotation - mk_FullMoonRotation) / mk_FullMoonRotation;
        }

        m_oRenderer.material.SetTextureOffset("_ShadowTex", new Vector2(m_fMoonTextureOffset, 0.0f));
    }

    private void CheckSoundsPlay(bool bActivation = false)
    {
        // With no portals nothing happens. The scan keeps the first closest portal, since a tie
        // does not pass the strict comparison.
        if (m_aoPortalInLevel.Length > 0)
        {
            float fDistance = Vector3.Distance(TrampTransform.position, m_aoPortalInLevel[0].transform.position);
            int iClosest = 0;

            for (int i = 1; i < m_aoPortalInLevel.Length; ++i)
            {
                float fCurrentDistance = Vector3.Distance(TrampTransform.position, m_aoPortalInLevel[i].transform.position);

                if (fDistance > fCurrentDistance)
                {
                    fDistance = fCurrentDistance;
                    iClosest = i;
                }
            }

            // With bActivation, the activation one-shot and the fading-in loop play only if the
            // nearest portal has a DestinationPortal; otherwise the loop is moved only when the
            // nearest portal changes.
            if (bActivation)
            {
                if (m_aoPortalInLevel[iClosest].DestinationPortal != null)
                {
                    AudioManager.Play3DSoundAtPosition(mk_sPortalActivateSound, m_aoPortalInLevel[iClosest].transform.position);
                    m_oAudioFade.PlayAndFadeIn(mk_sPortalLoopSound, m_aoPortalInLevel[iClosest].transform.position, false);
                }
            }
            else if (m_iCurrentNearestPortal != iClosest)
            {
                m_oAudioFade.ChangePosition(m_aoPortalInLevel[iClosest].transform.position);
            }

            m_iCurrentNearestPortal = iClosest;
        }
    }

    /// <summary>
    /// Public request to advance one phase; ignored mid-snap so transitions never stack.
    /// </summary>
    public void MoonPhaseChange()
    {
        if (m_bSnapping)
        {
            return;
        }

        InternalMoonPhaseChange();
    }

    private void InternalMoonPhaseChange()
    {
        // Cycles NEW, WAXING, FULL, WANING and back to NEW, setting the angle ComputeSnap heads
        // for.
        switch (m_eCurrentMoonPhase)
        {
            case eMoonPhase.NEW:
                {
                    m_eNextMoonPhase = eMoonPhase.WAXING;
                    m_fTargetRotation = mk_WaxingMoonRotation;
                }
                break;

            case eMoonPhase.WAXING:
                {
                    m_eNextMoonPhase = eMoonPhase.FULL;
                    m_fTargetRotation = mk_FullMoonRotation;
                }
                break;

            case eMoonPhase.FULL:
                {
                    m_eNextMoonPhase = eMoonPhase.WANING;
                    m_fTargetRotation = mk_WaningMoonRotation;
                }
                break;

            case eMoonPhase.WANING:
                {
                    m_eNextMoonPhase = eMoonPhase.NEW;

                    // Check if we wax back from full to wayning and set the inverse right position (from 0 to 360 scale)
                    if( m_fCurrentZRotation > mk_FullMoonRotation )
                    {
                        m_fTargetRotation = mk_NewMoonRotation_Inverse;
                    }
                    else
                    {
                        m_fTargetRotation = mk_NewMoonRotation;
                    }
                }
                break;
        }

        // ComputeSnap pauses this sound when the target is reached.
        AudioManager.Play3DSound(m_sPowers_celestial_phases);

        m_bSnapping = true;
    }

    public void TapOnMoonPhaseChange(Vector3 v3Point, int iID)
    {
        if (m_bSnapping)
        {
            return;
        }

        // Picks the moon under the point within 300 units on the moon layer; only a hit on this
        // moon advances the phase.
        Moon oMoon = Misc.GetSelectedObject<Moon>(v3Point, m_iMoonLayer, 300.0f);

        if (oMoon == this)
        {
            InternalMoonPhaseChange();
        }
    }

    public void SelectMoon(Vector3 v3Point, int iID)
    {
        // Ignored while already selected, so a second pointer cannot take the moon over.
        if (!m_bSelected)
        {
            Moon oMoon = Misc.GetSelectedObject<Moon>(v3Point, m_iMoonLayer, 300.0f);

            if (oMoon == this)
            {
                m_bSelected = true;
                m_iMySelectionID = iID;

                // Seeding the last position with the press point makes the first drag frame
                // measure from the press.
                m_vLastViewportPosition = Camera.main.ScreenToViewportPoint(v3Point);

                if (OnMoonSelected != null)
                {
                    OnMoonSelected();
                }
            }
            else if (oMoon != null)
            {
                Debug.LogError("More than one Moon in the scene!");
            }
        }
    }

    public void DeselectMoon(Vector3 v3Point, int iID)
    {
        // Only the pointer that selected the moon can release it.
        if (m_bSelected && m_iMySelectionID == iID)
        {
            InternalReset();
        }
    }

    public void ForceDeselection()
    {
        // Uses the stored ID, so the ID check always passes while the moon is selected.
        ForceDeselection(m_iMySelectionID);
    }

    /// <summary>
    /// This method will forcibly deselect the Moon without any input
    /// </summary>
    public void ForceDeselection(int iID)
    {
        if (m_bSelected && m_iMySelectionID == iID)
        {
            InternalReset();

            // Unlike DeselectMoon, this also pauses the phase-change sound.
            AudioManager.Pause3DSound(m_sPowers_celestial_phases);
        }
    }

    public void Reset()
    {
        // Clears the selection without checking the pointer ID.
        if (m_bSelected)
        {
            InternalReset();
        }
    }

    /// <summary>
    /// Clears selection and raises OnMoonDeselected; Show, Hide and the god-mode handlers clear
    /// m_bSelected directly, without this event or the ID reset.
    /// </summary>
    private void InternalReset()
    {
        m_bSelected = false;
        m_iMySelectionID = -1;

        if (OnMoonDeselected != null)
        {
            OnMoonDeselected();
        }
    }

    public void StartMoonGodFX()
    {
        m_oGodMoonSFX.gameObject.SetActive(true);
        m_oGodMoonSFX.Play();
    }

    public void Show()
    {
        // Acts only when hidden, so repeated calls do not repeat the events or sounds.
        if (!m_bVisible)
        {
            m_bVisible = true;
            m_bSelected = false;

            m_oCollider.enabled = true;

            m_oMoonSFX.SetActive(true);

            if (OnMoonShow != null)
            {
                OnMoonShow();
            }

            // The first show in a save sets the flag and fades in the texts from
            // m_aoTextFaderIn_Android; null entries are skipped.
            if (LantaRa.SaveLoad.GetInt(mk_sFirstMoonShow, 0) == 0)
            {
                LantaRa.SaveLoad.SetInt(mk_sFirstMoonShow, 1);

                for (int i = 0; i < m_aoTextFaderIn_Android.Length; ++i)
                {
                    if (m_aoTextFaderIn_Android[i] != null)
                    {
                        m_aoTextFaderIn_Android[i].Fade();
                    }
                }
            }

            // Starts the activation sound and loop at the nearest portal.
            CheckSoundsPlay(true);
        }
    }

    public void Hide(bool bUseEvent)
    {
        if (m_bVisible)
        {
            m_bVisible = false;
            m_bSelected = false;

            m_oCollider.enabled = false;

            m_oMoonSFX.SetActive(false);

            // With bUseEvent false, OnMoonHide and the first-hide texts are skipped; the collider,
            // effects and loop still stop.
            if (bUseEvent && OnMoonHide != null)
            {
                OnMoonHide();
            }

            m_oAudioFade.FadeOutAndStop();

            if (bUseEvent && LantaRa.SaveLoad.GetInt(mk_sFirstMoonHide, 0) == 0)
            {
                LantaRa.SaveLoad.SetInt(mk_sFirstMoonHide, 1);

                for (int i = 0; i < m_aoTextFaderOut.Length; ++i)
                {
                    if (m_aoTextFaderOut[i] != null)
                    {
                        m_aoTextFaderOut[i].Fade();
                    }
                }
            }
        }
    }

    #region GameEvents

    protected override void GameStarted()
    {
        base.GameStarted();
    }

    protected override void GameStopped()
    {
        base.GameStopped();
    }

    protected override void Pause()
    {
        base.Pause();
    }

    protected override void UnPause()
    {
        base.UnPause();
    }

    protected override void GodModeStarted()
    {
        base.GodModeStarted();

        // Selection is dropped without raising OnMoonDeselected.
        m_bSelected = false;

        if (m_bVisible)
        {
            m_oGodMoonSFX.gameObject.SetActive(true);
            m_oGodMoonSFX.Play();
        }

        // On small screens the moon grows from its Awake scale, e.g. 1.33 times; GodModeFinished
        // restores it.
        if (!Quality.IsBigScreen())
        {
            transform.localScale = m_vOriginalScale * m_fSizeScaleForSmallScreens;
        }

        ComputeFX();
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();

        if (m_bVisible)
        {
            m_vStartPositionFromGod = transform.localPosition;

            // Stopping earlier tweens first keeps two eases from fighting over the position.
            iTween.Stop(gameObject);
            // Eases the moon over one second from its god-mode position back to the position
            // stored in Start.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine,
                "onupdate", "ComputeBackToHumanPosition", "onupdatetarget",
                gameObject));
        }

        AudioManager.Pause3DSound(m_sPowers_celestial_phases);

        m_oGodMoonSFX.Stop();
        m_oGodMoonSFX.gameObject.SetActive(false);

        m_bSelected = false;

        if (!Quality.IsBigScreen())
        {
            transform.localScale = m_vOriginalScale;
        }

        ComputeFX();
    }

    protected override void RestoreLastSpawnPointState()
    {
        // Pauses the phase-change sound when play resumes from a spawn point.
        AudioManager.Pause3DSound(m_sPowers_celestial_phases);
    }

    #endregion

    public eMoonPhase CurrentPhase
    {
        get { return m_eCurrentMoonPhase; }
    }

    public bool Selected
    {
        get { return m_bSelected; }
    }

    public bool IsVisible
    {
        get { return m_bVisible; }
    }

    public int MySelectionID
    {
        get { return m_iMySelectionID;  }
    }

    /// <summary>
    /// Declaration order matches the cycle in InternalMoonPhaseChange.
    /// </summary>
    public enum eMoonPhase
    {
        NEW,
        WAXING,
        FULL,
        WANING
    };
}
