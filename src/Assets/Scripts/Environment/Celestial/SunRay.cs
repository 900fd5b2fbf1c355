/*
 * Drives a sun beam that the player starts by input. On each active frame it places itself on a
 * plane at the point under the sun reference point's screen position, checks line of sight back to
 * the sun, then casts along its own negative up axis and follows chains of SunReflectionSurface
 * bounces. Input handlers and Sun events switch m_bActive, and Update moves and draws the beam
 * only while it is set. Each frame's hit objects are stored for IsObjectHitBySun. Movement between
 * frames drives a start sound and then a looping sound.
 */
using UnityEngine;
using System;
using LantaRa.InputSystem;

public class SunRay : GameComponent
{
	/// <summary>
	/// Compared against the id passed to the input handlers to pick out the left mouse button.
	/// </summary>
	private const int m_kiLeftMouseButton = 0;

    /// <summary>
    /// Caps both the recorded hit objects and the pooled bounce segments.
    /// </summary>
    private const int mk_iMaxRays = 6;
    private const float mk_fMaxRayDistance = 200.0f;

    [SerializeField]
    private Sun m_oSun;

    [SerializeField]
    private LayerMask m_iSunLayer;

    /// <summary>
    /// Its screen position decides where the beam starts, and its rotation becomes the beam's
    /// rotation.
    /// </summary>
    [SerializeField]
    private Transform m_oSunRayReferencePoint;

    /// <summary>
    /// Used directly as the first beam segment and as the template for the pooled bounce segments.
    /// </summary>
    [SerializeField]
    private GameObject m_oRayGraphic;

    [SerializeField]
    private float m_fUVStretchOnY = 1.0f;

    [SerializeField]
    private float m_fUVSpeedOnY = 1.0f;

    [SerializeField]
    private float m_fRayWidth = 1.0f;

    /// <summary>
    /// Layers that the beam and its bounces can hit; the line-of-sight check toward the sun does
    /// not use this mask.
    /// </summary>
    [SerializeField]
    private LayerMask m_lmRayCollisionLayerMask;

    [SerializeField]
    private ParticleSystem m_oBaseRayParticle;

    [SerializeField]
    private ParticleSystem m_oEndRayParticle;

    [SerializeField]
    private string m_sRayStill = "sfx_powers_celestial_ray_still";

    [SerializeField]
    private string m_sRayMoveStart = "sfx_powers_celestial_ray_move";

    [SerializeField]
    private string m_sRayMoveLoop = "sfx_powers_celestial_ray_loop";

    /// <summary>
    /// Seconds the beam must keep moving after the start sound before the loop sound begins.
    /// </summary>
    [SerializeField]
    private float m_fTimeBeforeStartMoveLoop = 0.5f;

    [SerializeField]
    private bool m_bDebug = false;

    /// <summary>
    /// Set by mouse or joystick activation; when false, the beam is hidden at the end of
    /// UpdateRayVisual unless the sun is selected.
    /// </summary>
    private bool m_bIsMouse;

    private float m_fMoveTimeElapsed = 0.0f;

    private bool m_bActive;
    /// <summary>
    /// Result of the line-of-sight test toward the sun in UpdateRayPosition.
    /// </summary>
    private bool m_bRayVisible;

    private bool m_bMovingSoundPlaying;
    private bool m_bMovingLoopPlaying;

    private bool m_bSunSelected = false;

    /// <summary>
    /// These flags make the particle Play, Stop and SetActive calls run only on a change of state,
    /// not every frame.
    /// </summary>
    private bool m_bRayBaseActive = false;
    private bool m_bRayEndActive = false;

    /// <summary>
    /// Objects hit this frame, filled from index 0, with m_iHitBySunCount as the next free slot.
    /// </summary>
    private GameObject[] m_aoObjectHitBySun;
    private int m_iHitBySunCount = 0;

    private Renderer m_oGraphicRayRenderer;
    private GameObject[] m_aoGraphicRays;

    /// <summary>
    /// Id of the touch that started the beam in touch mode; -1 when no touch owns it.
    /// </summary>
    private int m_iSecondTouchID = -1;

    /// <summary>
    /// Beam origin from the previous update; Vector3.zero counts as no previous position, so the
    /// move sound does not start on the first frame.
    /// </summary>
    Vector3 m_vLastRayPosition = Vector3.zero;

    /// <summary>
    /// Plane facing negative z through the origin, where the beam origin is placed; ChangeRayPlaneZ
    /// moves it along z.
    /// </summary>
    Plane m_oRayPositionPlane = new Plane( Vector3.back, Vector3.zero );

    #region Register
    protected override void OnEnable()
    {
        base.OnEnable();

        m_oSun.OnSunSelected += SunSelected;
        m_oSun.OnSunDeselected += SunDeselected;
        m_oSun.OnStopSunCanRotate += DiscardRay;

        InputSystem.InputDispatcher.RegisterTo( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, ScreenSelection );
		InputSystem.InputDispatcher.RegisterTo( eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, ScreenDeselection );

        // Any input state change or input deactivation drops the beam and the touch that owns it.
        InputSystem.OnStateChanged += Reset;
        InputSystem.OnInputDeactivate += Reset;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        m_oSun.OnSunSelected -= SunSelected;
        m_oSun.OnSunDeselected -= SunDeselected;
        m_oSun.OnStopSunCanRotate -= DiscardRay;

        InputSystem.InputDispatcher.DeregisterTo( eInputState.GODSTATE, eInputType.DOWN, eInputCommand.TOUCH, ScreenSelection );
		InputSystem.InputDispatcher.DeregisterTo( eInputState.GODSTATE, eInputType.UP, eInputCommand.TOUCH, ScreenDeselection );

        InputSystem.OnStateChanged -= Reset;
        InputSystem.OnInputDeactivate -= Reset;
    }
    #endregion

    #region Main Cycle
    protected override void Start()
    {
        base.Start();
        // Detached so the position and rotation set each frame are world values, unaffected by a
        // moving parent.
        transform.parent = null;
        transform.localScale = Vector3.one;

        m_aoObjectHitBySun = new GameObject[mk_iMaxRays];

        m_oGraphicRayRenderer = m_oRayGraphic.GetComponent<Renderer>( );

        CreateGraphicRays();

        UpdateRayPosition();
    }

    protected override void Update()
    {
        base.Update();

        // Position and line of sight are refreshed on each active frame; a blocked beam is hidden
        // but stays active.
        if ( m_bActive )
        {
            UpdateRayPosition();

            if ( m_bRayVisible )
            {
                UpdateRayVisual();
            }
            else
            {
                HideRayVisual();
            }
        }
    }
    #endregion

    /// <summary>
    /// Linear scan of the fixed-size buffer, which holds only the objects recorded by the latest
    /// UpdateRayVisual.
    /// </summary>
    public bool IsObjectHitBySun( GameObject oObject )
    {
        for ( int iBufferIndex = 0; iBufferIndex < mk_iMaxRays; iBufferIndex++ )
        {
            if ( m_aoObjectHitBySun[ iBufferIndex ] == oObject )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Activates the beam without input and marks the sun selected, so the final visibility check
    /// in UpdateRayVisual keeps a non-mouse beam shown; resetting the last position keeps this
    /// first update from starting the move sound.
    /// </summary>
    public void ShootRayOnTarget()
    {
        m_bActive = true;
        m_bSunSelected = true;

        m_vLastRayPosition = Vector3.zero;

        UpdateRayPosition();

        if ( m_bRayVisible )
        {
            AudioManager.Play3DSound( m_sRayStill, transform );
        }
        else
        {
            HideRayVisual();
        }
    }

    /// <summary>
    /// Unlike DiscardRay, this also clears the sun-selected state, so touch activation in
    /// ScreenSelection needs the sun to be selected again.
    /// </summary>
    public void StopShootOnTarget( ) 
    {
        if ( m_bActive )
        {
            DiscardRay();
            m_bActive = false;
            m_bSunSelected = false;
        }
    }

    /// <summary>
    /// Touch mode starts the beam only while the sun is selected and this touch lands off the sun,
    /// and it stores the touch id so only that finger ends the beam; mouse or joystick start it
    /// when the sun has no selection id and can rotate.
    /// </summary>
    private void ScreenSelection( Vector3 v3Point, int iID )
    {
        if ( m_bActive == false )
        {
            if ( InputSystem.GetCurrentInputControllerProcessed() == eInputController.TOUCH )
            {
                if ( m_bSunSelected == true )
                {
                    // A touch that finds a Sun within 300 units is ignored here.
                    Sun oSelectedSun = Misc.GetSelectedObject<Sun>( v3Point, m_iSunLayer, 300.0f );

                    if ( oSelectedSun == null )
                    {
                        m_iSecondTouchID = iID;

                        m_bActive = true;
                        m_bIsMouse = false;

                        m_vLastRayPosition = Vector3.zero;

                        UpdateRayPosition();

                        if ( m_bRayVisible )
                        {
                            AudioManager.Play3DSound( m_sRayStill, transform );
                        }
                        else
                        {
                            HideRayVisual();
                        }
                    }
                }
            }
            else if ( iID == m_kiLeftMouseButton || InputSystem.GetCurrentInputControllerProcessed() == eInputController.JOYSTICK )
            {
                // The position is not updated here; the next Update places the beam.
                if ( m_oSun.MySelectionID == -1 && m_oSun.SunCanRotate )
                {
                    m_bActive = true;
                    m_bIsMouse = true;
                    AudioManager.Play3DSound( m_sRayStill, transform );
                }
            }
        }
    }

    /// <summary>
    /// In touch mode only the lift of the touch that started the beam ends it; other fingers are
    /// ignored.
    /// </summary>
    private void ScreenDeselection( Vector3 v3Point, int iID )
    {
        if ( m_bActive == true )
        {
            if ( InputSystem.GetCurrentInputControllerProcessed() == eInputController.TOUCH )
            {
                if ( m_iSecondTouchID != -1 && m_iSecondTouchID == iID ) 
                {
                    Reset();
                }
            }
            else if ( iID == m_kiLeftMouseButton || InputSystem.GetCurrentInputControllerProcessed() == eInputController.JOYSTICK )
            {
                Reset();
            }
        }
    }

    /// <summary>
    /// Shared handler for deactivation events and button release.
    /// </summary>
    void Reset()
    {
        DiscardRay();
        m_iSecondTouchID = -1;
    }

    /// <summary>
    /// Each copy is parented under this object and hidden until a bounce needs it; the template is
    /// hidden too, because it is shown only as the first segment.
    /// </summary>
    void CreateGraphicRays()
    {
        m_aoGraphicRays = new GameObject[mk_iMaxRays];

        for ( int iRayIndex = 0; iRayIndex < mk_iMaxRays; iRayIndex++ )
        {
            m_aoGraphicRays[ iRayIndex ] = Instantiate( m_oRayGraphic );
            m_aoGraphicRays[ iRayIndex ].transform.parent = transform;
            m_aoGraphicRays[ iRayIndex ].SetActive( false );
        }

        m_oRayGraphic.SetActive( false );
    }

    /// <summary>
    /// A new sun selection drops any running beam and forgets the touch owner, so a new touch has
    /// to start it.
    /// </summary>
    void SunSelected( )
    {
        if ( m_bSunSelected == false )
        {
            DiscardRay();
            m_iSecondTouchID = -1;
            m_bSunSelected = true;
        }
    }

    void SunDeselected( )
    {
        if ( m_bSunSelected == true )
        {
            m_bSunSelected = false;
            DiscardRay();
        }
    }

    /// <summary>
    /// Acts only while active, so stopping sounds and clearing hits happen once per activation even
    /// when several events call it.
    /// </summary>
    public void DiscardRay( )
    {
        if ( m_bActive == true )
        {
            m_bActive = false;

            HideRayVisual();

            // Cleared so IsObjectHitBySun reports nothing once the beam is gone.
            ClearHitObjectList();

            AudioManager.Stop3DSound( m_sRayStill, transform);

            if ( m_bMovingSoundPlaying )
            {
                AudioManager.Stop3DSound( m_sRayMoveStart, transform);

                m_bMovingSoundPlaying = false;
            }

            if ( m_bMovingLoopPlaying )
            {
                AudioManager.Stop3DSound( m_sRayMoveLoop, transform);

                m_bMovingLoopPlaying = false;
            }
        }
    }

    /// <summary>
    /// Places the beam origin and tests line of sight: the sun reference point is converted to
    /// screen space and mapped onto the ray plane, then a raycast from there toward the reference
    /// point decides m_bRayVisible.
    /// </summary>
    void UpdateRayPosition()
    {
        Vector3 vSunScreenPoint = Camera.main.WorldToScreenPoint( m_oSunRayReferencePoint.position);

        Vector3 vRayPosition = GetPointOnRayPlane( vSunScreenPoint );

        transform.position = vRayPosition;
        transform.rotation = m_oSunRayReferencePoint.rotation;

        Vector3 vProjection = m_oSunRayReferencePoint.position - vRayPosition;

        vProjection.Normalize();

        // Covers all layers, up to 500 units; RaycastAll returns hits in no set order, so the
        // nearest one is searched for below.
        RaycastHit[] aoFirstHits = Physics.RaycastAll( vRayPosition, vProjection, 500 );

        // With no hit at all, the sun counts as visible.
        m_bRayVisible = true;

        if ( aoFirstHits.Length > 0 )
        {
            int iNearestIndex = 0;

            for ( int iBufferIndex = 1; iBufferIndex < aoFirstHits.Length; iBufferIndex++ )
            {
                if ( aoFirstHits[ iNearestIndex ].distance > aoFirstHits[ iBufferIndex ].distance )
                {
                    iNearestIndex = iBufferIndex;
                }
            }

            // The beam is visible only when the first thing in the way is the reference point or
            // the sun itself; for example, a wall at distance 3 before the sun at 40 hides the
            // beam.
            if ( aoFirstHits[ iNearestIndex ].collider.gameObject != m_oSunRayReferencePoint.gameObject &&
                 aoFirstHits[ iNearestIndex ].collider.gameObject != m_oSun.gameObject )
            {
                m_bRayVisible = false;
            }
            else
            {
                m_bRayVisible = true;
            }
        }

        // Must run before m_vLastRayPosition is overwritten, because it compares the new origin
        // with the previous one.
        CheckMoveSound( vRayPosition );

        m_vLastRayPosition = vRayPosition;
    }

    /// <summary>
    /// When Misc.GetRayToPlane returns null, every component of the result is float.MinValue, the
    /// most negative float, which puts the beam at an extreme negative position.
    /// </summary>
    Vector3 GetPointOnRayPlane( Vector3 vPosition )
    {
        Misc.RayAndDistance oRayAndDistance = Misc.GetRayToPlane( m_oRayPositionPlane, vPosition );
        Vector3 vPointOnRayPlane = Vector3.one * float.MinValue;

        if ( oRayAndDistance != null )
        {
            vPointOnRayPlane = oRayAndDistance.m_oRay.GetPoint( oRayAndDistance.m_fRayDistance );
        }

        return vPointOnRayPlane;
    }

    /// <summary>
    /// Re-enables the colliders of this frame's hit objects, including reflection surfaces whose
    /// colliders UpdateRayVisual turned off so that a bounce cast from their hit point would not
    /// hit them again; an object with SunReactiveElement components is re-enabled only when every
    /// one of them allows it.
    /// </summary>
    void ComputeSunReactiveColliders( )
    {
        for ( int iBufferIndex = 0; iBufferIndex < m_aoObjectHitBySun.Length; iBufferIndex++ )
        {
            if ( m_aoObjectHitBySun[ iBufferIndex ] != null )
            {
                SunReactiveElement[ ] aoReactiveElement = m_aoObjectHitBySun[ iBufferIndex ].GetComponents<SunReactiveElement>( );

                if ( aoReactiveElement == null || aoReactiveElement.Length == 0 || CanManipulateColliderCheck( aoReactiveElement ) )
                {
                    m_aoObjectHitBySun[ iBufferIndex ].GetComponent< Collider >( ).enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Every component must agree; a single false leaves the collider as it is.
    /// </summary>
    bool CanManipulateColliderCheck( SunReactiveElement[ ] aoReactiveElement )
    {
        for ( int iBufferIndex = 0; iBufferIndex < aoReactiveElement.Length; iBufferIndex++ )
        {
            if ( aoReactiveElement[ iBufferIndex ].CanManipulateCollider( ) == false )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Called on each frame the beam ends on this object, so every SunReactiveElement on it gets
    /// HitBySun with the world hit point again and again while lit.
    /// </summary>
    void HitSunReactiveElement( RaycastHit oHit )
    {
        SunReactiveElement[ ] aoReactiveElement = oHit.collider.gameObject.GetComponents<SunReactiveElement>( );

        if ( aoReactiveElement != null && aoReactiveElement.Length > 0 )
        {
            for ( int iBufferIndex = 0; iBufferIndex < aoReactiveElement.Length; iBufferIndex++ )
            {
                aoReactiveElement[ iBufferIndex ].HitBySun( oHit.point );
            }
        }
    }

    /// <summary>
    /// Takes effect at the next UpdateRayPosition.
    /// </summary>
    public void ChangeRayPlaneZ( float fNewZ )
    {
        m_oRayPositionPlane = new Plane( Vector3.back, new Vector3( 0.0f, 0.0f, fNewZ ) );
    }

    /// <summary>
    /// A changed origin plays the start sound and resets the timer; later moving frames add
    /// Time.deltaTime, and once the total passes m_fTimeBeforeStartMoveLoop the loop starts; a
    /// still frame stops both. With the 0.5 default at 60 fps, the loop starts about 31 moving
    /// frames after the start sound.
    /// </summary>
    void CheckMoveSound( Vector3 vPos )
    {
        if ( m_vLastRayPosition != vPos && m_vLastRayPosition != Vector3.zero )
        {
            if ( m_bMovingSoundPlaying == false )
            {
                AudioManager.Play3DSound( m_sRayMoveStart, transform);

                m_fMoveTimeElapsed = 0.0f;
                m_bMovingSoundPlaying = true;
                m_bMovingLoopPlaying = false;
            }
            else if ( m_bMovingLoopPlaying == false )
            {
                m_fMoveTimeElapsed += Time.deltaTime;

                if ( m_fMoveTimeElapsed > m_fTimeBeforeStartMoveLoop )
                {
                    AudioManager.Play3DSound( m_sRayMoveLoop, transform);

                    m_bMovingLoopPlaying = true;
                }
            }
        }
        else
        {
            if ( m_bMovingSoundPlaying )
            {
                AudioManager.Stop3DSound( m_sRayMoveStart, transform);

                m_bMovingSoundPlaying = false;
            }

            if ( m_bMovingLoopPlaying )
            {
                AudioManager.Stop3DSound( m_sRayMoveLoop, transform);

                m_bMovingLoopPlaying = false;
            }
        }
    }

    /// <summary>
    /// Hides the first segment and all pooled ones; the end particle is also cleared so no
    /// particles linger at the old hit point.
    /// </summary>
    void HideRayVisual( )
    {
        m_oRayGraphic.SetActive( false );
        HideRayPiecesAfterFirst();

        if ( m_bRayBaseActive == true )
        {
            m_bRayBaseActive = false;
            m_oBaseRayParticle.Stop();
            m_oBaseRayParticle.gameObject.SetActive( false );
        }

        if ( m_bRayEndActive == true )
        {
            m_bRayEndActive = false;
            m_oEndRayParticle.Stop();
            m_oEndRayParticle.Clear();
            m_oEndRayParticle.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Linear search for the minimum; it returns 0 for an empty array, so callers check Length
    /// first. For distances 5, 2, 9 it returns 1.
    /// </summary>
    private int GetNearestHitIndex( RaycastHit[ ] hits )
    {
        int iNearestIndex = 0;

        for ( int iBufferIndex = 1; iBufferIndex < hits.Length; iBufferIndex++ )
        {
            if ( hits[ iNearestIndex ].distance > hits[ iBufferIndex ].distance )
            {
                iNearestIndex = iBufferIndex;
            }
        }

        return iNearestIndex;
    }

    private void ClearHitObjectList()
    {
        for ( int iBufferIndex = 0; iBufferIndex < mk_iMaxRays; iBufferIndex++ )
        {
            m_aoObjectHitBySun[ iBufferIndex ] = null;
        }

        m_iHitBySunCount = 0;
    }

    /// <summary>
    /// Adds to the Y offset each frame so the texture scrolls along the beam; reading
    /// renderer.material gives that renderer its own material instance.
    /// </summary>
    private void UpdateUVYPan( Renderer oRenderer )
    {
        Vector2 v2MainTextureOffset = oRenderer.material.mainTextureOffset;
        v2MainTextureOffset.y += m_fUVSpeedOnY * Time.deltaTime;
        oRenderer.material.mainTextureOffset = v2MainTextureOffset;
    }

    /// <summary>
    /// Sizes one segment: it is detached from any parent, its Y scale is set to the hit distance
    /// and its X scale to m_fRayWidth, and its texture Y tiling is m_fUVStretchOnY divided by the
    /// distance; for example, stretch 1 and distance 20 give 0.05.
    /// </summary>
    private void SetRayPiece( Transform oRayTransform, Renderer oRayRenderer, Vector3 vPosition, Quaternion qRotation, float fDistance )
    {
        oRayTransform.gameObject.SetActive( true );

        oRayTransform.parent = null;
        oRayTransform.position = vPosition;
        oRayTransform.rotation = qRotation;

        oRayTransform.localScale = new Vector3( m_fRayWidth, fDistance, 1 );

        oRayRenderer.material.mainTextureScale = new Vector2( 1, m_fUVStretchOnY / fDistance );

        UpdateUVYPan( oRayRenderer );
    }

    private void ShowRayBase()
    {
        if ( m_bRayBaseActive == false )
        {
            m_bRayBaseActive = true;
            m_oBaseRayParticle.gameObject.SetActive( true );
            m_oBaseRayParticle.Play();
        }
    }

    /// <summary>
    /// The position is updated on every call, so the end effect follows the hit point while it
    /// plays.
    /// </summary>
    private void ShowRayEnd(Vector3 vPosition)
    {
        if ( m_bRayEndActive == false )
        {
            m_bRayEndActive = true;

            // not a mistake, needed to start the particle from the start
            m_oEndRayParticle.gameObject.SetActive( false );
            m_oEndRayParticle.playOnAwake = true;
            m_oEndRayParticle.gameObject.SetActive( true );
        }

        m_oEndRayParticle.transform.position = vPosition;
    }

    /// <summary>
    /// Hides every pooled bounce segment; m_oRayGraphic, the first segment, is left as it is.
    /// </summary>
    private void HideRayPiecesAfterFirst( )
    {
        for ( int iRayIndex = 0; iRayIndex < m_aoGraphicRays.Length; iRayIndex++ )
        {
            m_aoGraphicRays[ iRayIndex ].SetActive( false );
        }
    }

    /// <summary>
    /// Rebuilds the beam each frame from scratch: the hit list is cleared, a masked cast along
    /// negative up picks the nearest hit, and that hit either ends the beam or, for a
    /// SunReflectionSurface, starts a chain of bounce casts.
    /// </summary>
    private void UpdateRayVisual( )
    {
        ClearHitObjectList();

        RaycastHit[] hits = Physics.RaycastAll( transform.position, -transform.up, mk_fMaxRayDistance, m_lmRayCollisionLayerMask );

        if ( m_bDebug ) { Debug.DrawRay( transform.position, -transform.up * mk_fMaxRayDistance, Color.cyan ); }

        if ( hits.Length > 0 )
        {
            int iNearestHit = GetNearestHitIndex( hits );

            SetRayPiece( m_oRayGraphic.transform, m_oGraphicRayRenderer, transform.position, transform.rotation, hits[ iNearestHit ].distance );
            // Pooled segments start each frame hidden, and the bounce loop shows only the ones it
            // uses.
            HideRayPiecesAfterFirst();

            // This is the first recorded hit, so the count is 1 when the bounce loop starts.
            m_aoObjectHitBySun[ m_iHitBySunCount++ ] = hits[ iNearestHit ].collider.gameObject;

            ShowRayBase();

            SunReflectionSurface oSunReflectionSurface = hits[ iNearestHit].collider.gameObject.GetComponent< SunReflectionSurface >( );

            if ( oSunReflectionSurface != null )
            {
                // Turned off so the bounce cast starting at this surface's hit point does not hit
                // it; ComputeSunReactiveColliders turns it back on.
                hits[ iNearestHit ].collider.enabled = false;

                int iGraphicRaysIndex = 0;

                Vector3 vLastHitPoint = hits[ iNearestHit ].point;

                hits = Physics.RaycastAll( vLastHitPoint, -oSunReflectionSurface.Reflection.up, mk_fMaxRayDistance, m_lmRayCollisionLayerMask );

                oSunReflectionSurface.ShowReflectionEffect( );

                if ( m_bDebug ) { Debug.DrawRay( vLastHitPoint, -oSunReflectionSurface.Reflection.up * mk_fMaxRayDistance, Color.cyan ); }

                // Stops when a cast finds nothing, when a non-reflective object ends the chain, or
                // when the buffers fill; because the count starts at 1, at most five bounce
                // segments are drawn.
                while ( hits != null && hits.Length > 0 && iGraphicRaysIndex < mk_iMaxRays && m_iHitBySunCount < mk_iMaxRays )
                {
                    iNearestHit = GetNearestHitIndex( hits );

                    // Each bounce segment starts at the previous hit point and takes the
                    // reflecting surface's rotation.
                    SetRayPiece( m_aoGraphicRays[ iGraphicRaysIndex ].transform, m_aoGraphicRays[ iGraphicRaysIndex ].GetComponent< Renderer >( ), vLastHitPoint, oSunReflectionSurface.Reflection.rotation, hits[ iNearestHit ].distance );

                    m_aoObjectHitBySun[ m_iHitBySunCount++ ] = hits[ iNearestHit ].collider.gameObject;

                    oSunReflectionSurface = hits[ iNearestHit ].collider.gameObject.GetComponent< SunReflectionSurface >( );

                    if ( oSunReflectionSurface != null )
                    {
                        hits[ iNearestHit ].collider.enabled = false;

                        oSunReflectionSurface.ShowReflectionEffect();

                        vLastHitPoint = hits[ iNearestHit ].point;
                        hits = Physics.RaycastAll( vLastHitPoint, -oSunReflectionSurface.Reflection.up, mk_fMaxRayDistance, m_lmRayCollisionLayerMask );
                    }
                    else
                    {
                        HitSunReactiveElement( hits[ iNearestHit ] );
                        ShowRayEnd( hits[ iNearestHit ].point );
                        // Null ends the loop after this final segment.
                        hits = null;
                    }

                    iGraphicRaysIndex++;
                }
            }
            else
            {
                HitSunReactiveElement( hits[ iNearestHit ] );
                ShowRayEnd( hits[ iNearestHit ].point );
                HideRayPiecesAfterFirst();
            }

            // Runs after tracing, so the bounce casts above still skipped the disabled reflection
            // colliders.
            ComputeSunReactiveColliders( );
        }
        else
        {
            // Nothing was hit, so the beam is a full 200-unit segment with the end effect at its
            // tip.
            HideRayPiecesAfterFirst();

            SetRayPiece( m_oRayGraphic.transform, m_oGraphicRayRenderer, transform.position, transform.rotation, mk_fMaxRayDistance );

            ShowRayBase();

            ShowRayEnd( m_oRayGraphic.transform.position + ( -transform.up ) * mk_fMaxRayDistance );
        }

        // A beam not started by mouse or joystick is hidden while the sun is not selected.
        if ( m_bActive == false || ( m_bIsMouse == false && m_bSunSelected == false ) )
        {
            HideRayVisual();
        }
    }
}
