/*
 * Sun is an object the player drags sideways and turns, and it is parented to the main camera.
 * Input code passes pointer ids to SelectSun and DeselectSun. The first pointer that hits the sun
 * selects it, and Update then drags it each frame through ComputeDrag. A second pointer switches
 * on two-finger rotation, with the angle clamped to ±m_fMaxRotation. SunRotate toggles a separate
 * aiming mode: with mouse rotation on, the sun follows the left mouse button, and SetCurrentTarget
 * aims it at a target and drives the SunRay. Input deactivation, pause and God mode all reset this
 * state, and Update restores aiming mode once input returns.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LantaRa;

public class Sun : GameComponent
{
    public delegate void SunEvent();
    public event SunEvent OnSunSelected;
    public event SunEvent OnSunDeselected;
    public event SunEvent OnStopSunCanRotate;
    public event System.Action OnSunCanRotate;

    /// <summary>
    /// Pointer id that Update passes to InputSystem.GetPointerEventData when aiming with the mouse.
    /// </summary>
    private const int m_kiLeftMouseButton = 0;

    [SerializeField]
    private LayerMask m_iSunLayer;
    [SerializeField]
    private float m_fMaxRotation;
    [SerializeField]
    private SunRay m_oSunRay;
    [SerializeField]
    private ParticleSystem m_oGodSFX;
    [SerializeField]
    private ParticleSystem m_oGodSFX_SmallScreen;
    [SerializeField]
    private ParticleSystem m_oSunSFX;
    [SerializeField]
    private ParticleSystem m_oActiveSunSFX;
    [SerializeField]
    private float m_fSizeScaleForSmallScreens = 1.33f;
    [SerializeField]
    private bool m_bChangSizeForSmallScreens = true;

    /// <summary>
    /// Scale captured in Start, so God mode can enlarge the sun and restore it without compounding
    /// the change.
    /// </summary>
    private Vector3 m_vOriginalScale = Vector3.one;

    private GameObject m_oCurrentTarget;
    private float m_fCurrentZRotation;

    /// <summary>
    /// Both ids use -1 to mean no pointer owns that role.
    /// </summary>
    private int m_iMySelectionID = -1;
    private int m_iSecondTouchID = -1;

    /// <summary>
    /// Set by the InputSystem.OnInputDeactivate event and consumed in Update once input is active
    /// again.
    /// </summary>
    private bool m_bWasInputDeactivate;
    /// <summary>
    /// True when ResetSunCanRotate cleared an active aiming mode, so Update can switch that mode
    /// back on.
    /// </summary>
    private bool m_bWasSunCanRotate;
    private bool m_bSunCanRotate;
    private bool m_bIsMouse;
    /// <summary>
    /// Raised when a mouse drag leaves the sun, so the next hit rebases the drag delta and the sun
    /// does not jump.
    /// </summary>
    private bool m_bUpdateLastViewpoirtPosition;
    private Vector3 m_vLastViewportPosition;
    /// <summary>
    /// World width of the camera view at the sun's depth, used to turn a viewport delta into world
    /// units.
    /// </summary>
    private float m_fMaxMoveOnInputPlane;
    private Vector3 m_vOriginalPosition;
    private Vector3 m_vStartPositionFromGod;
    private bool m_bSelected;
    private bool m_bRotationModeEnabled;
    private bool m_bVisible;

    private bool m_bMouseRotate;
    
    protected override void Start()
    {
        base.Start();
        m_vOriginalPosition = this.transform.localPosition;

        // A plane at the sun's depth, with rays cast through the screen corners at viewport (0,0)
        // and (1,1), gives the visible width. For example, with a width of 20 units, moving the
        // pointer from viewport x 0.4 to 0.5 moves the sun 2 units.
        Plane oPlaneForConversion = new Plane(Vector3.back, new Vector3(0, 0, this.transform.position.z));
        Misc.RayAndDistance oRayAndDistance = Misc.GetRayToPlane(oPlaneForConversion, Camera.main.ViewportToScreenPoint(Vector3.zero));
        Vector3 vMinVector = oRayAndDistance.m_oRay.GetPoint(oRayAndDistance.m_fRayDistance);

        oRayAndDistance = Misc.GetRayToPlane(oPlaneForConversion, Camera.main.ViewportToScreenPoint(new Vector3(1, 1, 0)));
        Vector3 vMaxVector = oRayAndDistance.m_oRay.GetPoint(oRayAndDistance.m_fRayDistance);

        m_fMaxMoveOnInputPlane = vMaxVector.x - vMinVector.x;

        // From here on, localPosition and localRotation are relative to the camera, so the sun
        // follows it.
        this.transform.parent = Camera.main.gameObject.transform;

        m_vOriginalScale = transform.localScale;

        // Applied once in Start: a small screen swaps in the small-screen God effect and enlarges
        // the sun particles' start size.
        if (!Quality.IsBigScreen() && m_bChangSizeForSmallScreens)
        {
            m_oGodSFX = m_oGodSFX_SmallScreen;
            m_oSunSFX.startSize *= m_fSizeScaleForSmallScreens;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        InputSystem.OnInputDeactivate += InputDeactivate;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        InputSystem.OnInputDeactivate -= InputDeactivate;
    }

    protected override void Update()
    {
        base.Update();

        // When input comes back, aiming mode is switched on again only if a reset turned it off
        // while it was active.
        if (m_bWasInputDeactivate && InputSystem.IsInputActive)
        {
            m_bWasInputDeactivate = false;

            if (m_bWasSunCanRotate && !m_bSunCanRotate)
            {
                SunRotate();
            }
            m_bWasSunCanRotate = false;
        }

        if(!Paused)
        {
            // Dragging runs every frame while the sun is selected, and rotation runs only after a
            // second pointer has arrived.
            if (m_bSelected)
            {
                ComputeDrag();

                if (m_bRotationModeEnabled)
                {
                    ComputeRotation();
                }
            }
            else
            {
                 // When unselected, in aiming mode, and with mouse rotation on, the sun turns
                 // toward the left mouse pointer each frame.
                 PointerEventData oPointerEventData;
                if (m_bSunCanRotate && m_bMouseRotate && InputSystem.GetPointerEventData(m_kiLeftMouseButton,
                    out oPointerEventData))
                {
                    ComputeRotationToTarget(oPointerEventData.position);
                }
            }
        }
    }

    private void InputDeactivate()
    {
        m_bWasInputDeactivate = true;
    }

    private void ComputeBackToHumanPosition(float fRatio)
    {
        // A fRatio of 0 keeps the position where God mode ended, and 1 returns the sun to its
        // original position.
        this.transform.localPosition = Vector3.Lerp(m_vStartPositionFromGod, m_vOriginalPosition, fRatio);
    }

    private void ComputeRotationToTarget()
    {
        if (m_oCurrentTarget != null)
        {
            // The target's screen z is replaced with the sun's screen z, so only the on-screen x
            // and y offset affects the angle.
            Vector3 vTargetPoint = Camera.main.WorldToScreenPoint(m_oCurrentTarget.transform.position);
            vTargetPoint.z = Camera.main.WorldToScreenPoint(this.transform.position).z;

            ComputeRotationToTarget(vTargetPoint);
        }
    }

    private void ComputeRotationToTarget(Vector3 v3Point)
    {
        Vector3 v3ScreenPos = Camera.main.WorldToScreenPoint(this.transform.position);
		v3Point.z = v3ScreenPos.z;
        
        // The direction runs from the point to the sun in screen space, and its angle from up
        // about the forward axis becomes the z rotation. Aiming this way also ends any two-finger
        // rotation mode.
        Vector3 vFromSunToPoint = (v3ScreenPos - v3Point).normalized;
        m_fCurrentZRotation = VectorUtils.Angle(Vector3.up, Vector3.forward, vFromSunToPoint);
        Rotate();
        m_bRotationModeEnabled = false;
    }

    private void ComputeRotation()
    {
        // Needs both the dragging pointer and the second pointer. If the second pointer's data is
        // unavailable, the rotation keeps its last value.
        if (m_iMySelectionID != -1 && m_iSecondTouchID != -1)
        {
            Vector3 v3ScreenPos = Camera.main.WorldToScreenPoint(this.transform.position);
            Vector3 v3FromPoint = v3ScreenPos;
        

            PointerEventData oPointerEventData;
            if (InputSystem.GetPointerEventData(m_iSecondTouchID, out oPointerEventData))
            {
                v3FromPoint = oPointerEventData.position;
                v3FromPoint.z = v3ScreenPos.z;
                
                Vector3 vFromSunToPoint = (v3ScreenPos - v3FromPoint).normalized;
                m_fCurrentZRotation = VectorUtils.Angle(Vector3.up, Vector3.forward, vFromSunToPoint);
                Rotate();
            }
        }
    }

    private void Rotate()
    {
        // Clamps to the allowed range: with m_fMaxRotation at 45, an angle of 60 becomes 45 and
        // -70 becomes -45.
        if (m_fCurrentZRotation > m_fMaxRotation)
        {
            m_fCurrentZRotation = m_fMaxRotation;
        }
        else if (m_fCurrentZRotation < -m_fMaxRotation)
        {
            m_fCurrentZRotation = -m_fMaxRotation;
        }

        Vector3 v3Angle = Vector3.zero;
        v3Angle.z = m_fCurrentZRotation;
        Quaternion oQuaternion = Quaternion.Euler(v3Angle);
        this.transform.localRotation = oQuaternion;
    }

    private bool IsSunSelected(Vector3 v3ScreenPos)
    {
        return (Misc.GetSelectedObject<Sun>(v3ScreenPos, m_iSunLayer, 300f) != null);
    }

    private void ComputeDrag()
    {
        PointerEventData oPointerEventData;
        if (InputSystem.GetPointerEventData(m_iMySelectionID, out oPointerEventData))
        {
            // A touch keeps dragging even off the sun, while a mouse drag moves the sun only while
            // the cursor is still over it.
            if (!m_bIsMouse || IsSunSelected(oPointerEventData.position))
            {
                if (m_bUpdateLastViewpoirtPosition)
                {
                    m_bUpdateLastViewpoirtPosition = false;

                    // Need to recompute this value, 'cause the touch could have be far away
                    m_vLastViewportPosition = Camera.main.ScreenToViewportPoint(oPointerEventData.position);
                }

                Vector3 v3CurrentViewportPosition = Camera.main.ScreenToViewportPoint(oPointerEventData.position);
                Vector3 vDifference = v3CurrentViewportPosition - m_vLastViewportPosition;

                Vector3 vTranslation = Vector3.zero;
                // Only the horizontal viewport delta is used, applied along the camera's right
                // axis, so the sun never moves vertically.
                vTranslation.x += vDifference.x * m_fMaxMoveOnInputPlane;

                Vector3 vMoveDirection = Camera.main.transform.right * vTranslation.x;
                this.transform.position += vMoveDirection;

                m_vLastViewportPosition = v3CurrentViewportPosition;

            }
            else if (m_bIsMouse)
            {
                m_bUpdateLastViewpoirtPosition = true;
            }
        }
    }

    public void RotateSunMouse()
    {
        if (!m_bMouseRotate)
        {
            m_bMouseRotate = true;
        }
    }

    public void StopRotationSunMouse()
    {
        if (m_bMouseRotate)
        {
            m_bMouseRotate = false;
        }
    }

    public void SunRotate()
    {
        // Turning aiming mode on first drops any drag, plays the active effect and raises
        // OnSunCanRotate.
        if (!m_bSunCanRotate)
        {
            if (m_bSelected)
            {
                ForceDeselection();
            }

            m_bSunCanRotate = true;
            m_oActiveSunSFX.Play();

            if (OnSunCanRotate != null)
            {
                OnSunCanRotate();
            }
        }
        else
        {
            ResetSunCanRotate();
            // Cleared so that Update does not switch aiming mode back on after an explicit toggle
            // off.
            m_bWasSunCanRotate = false;
            if (OnStopSunCanRotate != null)
            {
                OnStopSunCanRotate();
            }
        }
    }

    public void SelectSun(Vector3 v3Point, int iID, bool bIsMouse)
    {
        // A pointer can start a drag only when the sun is neither selected nor aiming, and only if
        // the raycast hits this sun. A hit on another Sun is reported as an error.
        if (!m_bSelected && !m_bSunCanRotate)
        {
            Sun oSun = Misc.GetSelectedObject<Sun>(v3Point, m_iSunLayer, 300f);

            if (oSun == this)
            {
                m_bSelected = true;
                m_iMySelectionID = iID;
                m_bIsMouse = bIsMouse;
                m_bUpdateLastViewpoirtPosition = false;
                m_vLastViewportPosition = Camera.main.ScreenToViewportPoint(v3Point);

                if (OnSunSelected != null)
                {
                    OnSunSelected();
                }
            }
            else if (oSun != null)
            {
                Debug.LogError("More than one Sun in the scene!");
            }
        }
        else 
        {
            // Any other pointer becomes the second touch, unless rotation mode is already on. In
            // aiming mode with no drag, m_iMySelectionID stays -1, so ComputeRotation does
            // nothing.
            if (!m_bRotationModeEnabled)
            {
                m_iSecondTouchID = iID;
                m_bRotationModeEnabled = true;
                ComputeRotation();
            }
        }
    }

    public void DeselectSun(Vector3 v3Point, int iID)
    {
        // A release is matched by pointer id, so lifting an unrelated pointer changes nothing.
        if (m_bSelected && m_iMySelectionID == iID)
        {
            ResetSunSelection();
        }
        else if (m_bRotationModeEnabled && m_iSecondTouchID == iID)
        {
            ResetSecondTouch();
        }
    }

    private void ResetSunCanRotate()
    {
        if (m_bSunCanRotate)
        {
            m_bWasSunCanRotate = true;
        }
        else
        {
            m_bWasSunCanRotate = false;
        }

        m_bSunCanRotate = false;
        m_bMouseRotate = false;
        
        // The effect is stopped only while it is playing.
        if (m_oActiveSunSFX.isPlaying && !m_oActiveSunSFX.isStopped)
        {
            m_oActiveSunSFX.Stop();
        }
    }

    private void ResetSecondTouch()
    {
        m_iSecondTouchID = -1;
		m_bRotationModeEnabled = false;
    }

    private void ResetMouse()
    {
        m_bMouseRotate = false;
    }

    private void ResetSunSelection()
    {
        if (m_bSelected)
        {
            m_bSelected = false;
            m_iMySelectionID = -1;

            if(OnSunDeselected != null)
            {
                OnSunDeselected();
            }
        }
    }

    /// <summary>
    /// Clears mouse aiming, the second touch, aiming mode and selection in that order.
    /// OnSunDeselected is raised last, and only if the sun was selected.
    /// </summary>
    public void Reset()
    {
        ResetMouse();
        ResetSecondTouch();
        ResetSunCanRotate();
        ResetSunSelection();
    }

    public void ForceDeselection()
    {
        // Uses the current selection id, so nothing happens when no drag is active.
        ForceDeselection(m_iMySelectionID);
    }

    public void ForceDeselection(int iID)
    {
        if ( m_bSelected && m_iMySelectionID == iID )
        {
            Reset();
        }
    }

    public void ShowGodFX()
    {
        // Turning the object off and on with playOnAwake set restarts the particle system from the
        // beginning.
        m_oSunSFX.playOnAwake = true;
        m_oSunSFX.gameObject.SetActive(false);
        m_oSunSFX.gameObject.SetActive(true);

        m_oGodSFX.playOnAwake = true;
        m_oGodSFX.gameObject.SetActive(true);
        m_oGodSFX.Play(true);

        // FIX a problem with Unity's ParticleSystem on IOS 8.
        // The layer FX is dissappearing due to playOnAwake must to be set at true.
        ParticleSystem[] aoParticleSystem = m_oGodSFX.gameObject.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < aoParticleSystem.Length; i++)
        {
            aoParticleSystem[i].playOnAwake = true;
            aoParticleSystem[i].gameObject.SetActive(false);
            aoParticleSystem[i].gameObject.SetActive(true);
        }
    }

    public void Show()
    {
        m_bVisible = true;
    }

    public void Hide()
    {
        m_bVisible = false;
    }

    public void SetCurrentTarget(GameObject oTarget)
    {
        m_oCurrentTarget = oTarget;
        // A null target stops any ray that is being shot.
        if (m_oCurrentTarget != null)
        {
            ComputeRotationToTarget();
        }
        else
        {
            m_oSunRay.StopShootOnTarget();
        }
    }

    public void CurrentTargetPressed()
    {
        m_oSunRay.ShootRayOnTarget();
    }

    public void CurrentTargetReleased()
    {
        m_oSunRay.StopShootOnTarget();
    }

    protected override void Pause()
    {
        base.Pause();
        // Pausing drops an active drag, because Update does no dragging while paused.
        ForceDeselection();
    }

    protected override void GodModeStarted()
    {
        base.GodModeStarted();
        if (m_bVisible)
        {
            // Records the position at the moment God mode starts, so it can be restored when God
            // mode ends.
            m_vOriginalPosition = this.transform.localPosition;

            m_oGodSFX.gameObject.SetActive(true);
            m_oGodSFX.Play();
        }

        if (!Quality.IsBigScreen() && m_bChangSizeForSmallScreens)
        {
            transform.localScale = m_vOriginalScale * m_fSizeScaleForSmallScreens;
        }
    }

    protected override void GodModeFinished()
    {
        base.GodModeFinished();
        if (m_bVisible)
        {
            // Saves where the sun was left, stops any tween that could keep moving it, snaps it
            // back to the recorded position and clears all input state.
            m_vStartPositionFromGod = this.transform.localPosition;
            // Stop tween to prevent override from God Eye.
            iTween.Stop(this.gameObject);
            this.transform.localPosition = m_vOriginalPosition;

            Reset();
        }

        m_oGodSFX.Stop();
        m_oGodSFX.gameObject.SetActive(false);
        

        // Undoes the enlargement applied in GodModeStarted, using the scale captured in Start.
        if (!Quality.IsBigScreen() && m_bChangSizeForSmallScreens)
        {
            transform.localScale = m_vOriginalScale;
        }
    }

    public bool SunCanRotate
    {
        get { return m_bSunCanRotate; }
    }

    public bool MouseRotate
    {
        get { return m_bMouseRotate; }
    }

    public int MySelectionID
    {
        get { return m_iMySelectionID; }
    }

    public bool Selected
    {
        get { return m_bSelected; }
    }

    public bool IsVisible
    {
        get { return m_bVisible; }
    }
}
