/*
 * Runs a sun-clock puzzle. While the player character stands in its trigger and god mode is on, a
 * light turns to follow the sun's horizontal position relative to the meridian, and runes whose
 * angle matches the light are put into shadow. Once every rune shows its required status, the
 * ending sequence starts and input and the sun ray are shut off. The sequence chains timers: a
 * confirm delay, a switch back to human state, an ascension delay, then black bands, an ascension
 * sound and a final wait before the character's ascension runs.
 */
using System;
using UnityEngine;
using PRIRALIX;

public class Meridian : BaseComponent
{
    /// <summary>
    /// Pairs a rune with the light angle that shades it and the status it must show for the puzzle
    /// to pass.
    /// </summary>
    [Serializable]
    public class RuneInfo
    {
        public MeridianRune m_oRune;
        public float m_fRuneSelectionDegree;
        public MeridianRune.RuneStatus m_eRuneRightStatus;
    }

    #region PUBLIC_VAR

    #endregion

    #region PRIVATE_VAR

    private const string mk_sNextLevelToLoad = "Level_05";

    [SerializeField]
    private RuneInfo[] m_aoRunes;
    [SerializeField]
    private float m_fMaxLightAngleDistance = 90;
    [SerializeField]
    private float m_fMaxRayDistance = 10;
    [SerializeField]
    private float m_fConfirmDelayTime = 1;
    [SerializeField]
    private float m_fAscensionDelayTime = 1;
    [SerializeField]
    private float m_fTimeToWaitBeforeGoToNextLevel = 4;
    [SerializeField]
    private float m_fRayTollerance;
    [SerializeField]
    private GameObject m_oLight;
    [SerializeField]
    private Transform m_oSun;
    [SerializeField]
    private GameObject m_oMeridian;
    [SerializeField]
    private SunRay m_oSunRay;
    [SerializeField]
    private FSMTrampController m_oTrampController;
    [SerializeField]
    private GUI_BlackBands m_oBlackBands;
    [SerializeField]
    private string m_sMeridianConfirmSound = "sfx_objects_sunClock_activate_00";
    [SerializeField]
    private SFXManager m_oSFXManager;

    // DEBUG
    [SerializeField]
    private bool m_bDebug;

    private TriggeredByTramp m_oTriggeredByTramp;
    private Vector3 m_vRotationAngles;
    private float m_fCurrentLightAngle;
    private Timer m_oTimer;
    private Timer m_oAscensionTimer;
    private bool m_bActive;
    private bool m_bInGodMode;
    private bool m_bGateOpen;

    #endregion

    #region Unity Messages

    protected override void Awake()
    {
        base.Awake();

        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
        m_oLight.SetActive( false );
        // Keeps the light's starting X and Z angles; only Y is rewritten when the light turns.
        m_vRotationAngles = m_oLight.transform.eulerAngles;

        m_oTimer = gameObject.AddComponent<Timer>();
        // Serves both the confirm delay and the ascension delay, one after the other, with each
        // restarted from the previous callback.
        m_oAscensionTimer = gameObject.AddComponent<Timer>();
    }

    protected override void OnEnable()
    {
        m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;
        m_oTriggeredByTramp.OnTriggerTrampExit += TrampExit;
        MaskManager.OnGodModeStarted += GodModeStarted;
        MaskManager.OnGodModeFinished += GodModeFinished;
    }

    protected override void OnDisable()
    {
        m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;
        m_oTriggeredByTramp.OnTriggerTrampExit -= TrampExit;
        MaskManager.OnGodModeStarted -= GodModeStarted;
        MaskManager.OnGodModeFinished -= GodModeFinished;
    }

    protected override void GodModeStarted()
    {
        base.GodModeStarted();
        m_bInGodMode = true;
    }
    protected override void GodModeFinished()
    {
        base.GodModeFinished();
        m_bInGodMode = false;
    }

    #endregion

    private void TrampEnter()
    {
        // Turns the light on and aims it at once instead of waiting for the next god-mode frame.
        m_bActive = true;
        m_oLight.SetActive( true );
        ComputeMeridianDirection();
    }

    private void TrampExit()
    {
        m_bActive = false;
        m_oLight.SetActive( false );
    }

    private void Update()
    {
        if ( m_bActive && m_bInGodMode )
        {
            ComputeMeridianDirection();
            CheckMeridianShadow();
            CheckRuneSequence();
        }
    }

    private void CheckRuneSequence()
    {
        int iPassedRune = 0;
        // With no runes the count equals the length of zero, so the sequence starts on the first
        // check.
        for ( int i = 0; i < m_aoRunes.Length; ++i )
        {
            if ( m_aoRunes[ i ].m_oRune.Status == m_aoRunes[ i ].m_eRuneRightStatus )
            {
                ++iPassedRune;
            }
        }

        if ( iPassedRune == m_aoRunes.Length )
        {
            // Playe sound
            if ( m_sMeridianConfirmSound != string.Empty )
                AudioManager.Play3DSoundAtPosition( m_sMeridianConfirmSound,   TrampController.transform.position );

            // Confirm Delay
            m_oAscensionTimer.Start( m_fConfirmDelayTime, MeridianConfirm );
            // Clearing this stops Update from running the checks again, so the sequence starts
            // once per entry.
            m_bActive = false;
            m_oSunRay.DiscardRay();
            m_oSunRay.enabled = false;
            InputSystem.DeactivateInput();
        }
    }
    private void MeridianConfirm()
    {
        this.MaskManager.HumanState();

        // Ascension Delay
        m_oAscensionTimer.Start( m_fAscensionDelayTime, StartAscension );
    }

    private void StartAscension()
    {
        m_oBlackBands.Show();
        m_oSFXManager.Play( SFXEnum.ASCENSION, m_oTrampController.transform.position, m_oTrampController.transform, false );
        m_oTimer.Start( m_fTimeToWaitBeforeGoToNextLevel, LoadNextLevel );
        m_bActive = false;
        // Once this is set, CheckMeridianShadow stops marking runes.
        m_bGateOpen = true;
    }

    private void LoadNextLevel()
    {
        m_oTrampController.ExecuteAscension();
    }

    private void ComputeMeridianDirection()
    {
        // The sun is projected to screen space and back onto the input plane so that its X can be
        // compared with the meridian's.
        Vector3 v3ScreenPos = Camera.main.WorldToScreenPoint( m_oSun.position );
        Vector3 v3Pos = Misc.GetPointOnInputPlane( v3ScreenPos );

        float fDelta = v3Pos.x - m_oMeridian.transform.position.x;
        fDelta = Mathf.Clamp( fDelta, -m_fMaxRayDistance, m_fMaxRayDistance );
        float fPercentual = fDelta / m_fMaxRayDistance;

        // The offset is clamped and scaled to an angle around 180. Example: with a max distance of
        // 10 and a max angle of 90, an offset of 5 gives 0.5 and 225 degrees. An offset of -20
        // clamps to -10 and gives 135, so the angle stays between 90 and 270.
        m_fCurrentLightAngle = 180f + ( fPercentual * m_fMaxLightAngleDistance );
        m_oLight.transform.eulerAngles = new Vector3( m_vRotationAngles.x, m_fCurrentLightAngle, m_vRotationAngles.z );
    }

    private void CheckMeridianShadow()
    {
        if ( m_bGateOpen )
            return;

        for ( int i = 0; i < m_aoRunes.Length; ++i )
        {
            // Example: with a tolerance of 5 and a rune degree of 200, light angles from 195 to
            // 205 shade the rune.
            bool bRayHit = Mathf.Abs( m_aoRunes[ i ].m_fRuneSelectionDegree - m_fCurrentLightAngle ) <= m_fRayTollerance;
            if ( bRayHit )
                m_aoRunes[ i ].m_oRune.HitByShadow();
        }
    }
}
