using UnityEngine;

/// <summary>
/// Moves in local space at a fixed speed while visible and while the moon shows the configured
/// phase, stopping at the configured bounds.
/// </summary>
public class MoonMovingPlatform : MonoBehaviour
{
	[Header("Move Setting")]
	[SerializeField] private Vector2					m_vMoveMinPosition	= Vector2.zero; 	// Minimum move position
	[SerializeField] private Vector2					m_vMoveMaxPosition	= Vector2.zero;		// Maximum move position
	[SerializeField] private Vector2					m_vSpeed			= Vector2.zero;		// Move speed
	[SerializeField] private Vector2					m_vMinMaxZPosition	= Vector2.zero;		// Min and max for z position
	[SerializeField] private float						m_fZSpeed			= 0.0f;				// Z Axes speed

	[Header("Moving Type")]
	[SerializeField] private GameObject					m_oTriggerArea		= null;				// Area where we need to go to make the platform to move
	[SerializeField] private bool						m_bIsTriggerArea	= false;			// Ask if we need to go into an area (moves all the time if not)
	[SerializeField] private Transform					m_trSoundPosition	= null;				// The position of the sound

	[Header("Sound")]
	[SerializeField] private string						m_sDoorOpeningSound	= string.Empty;		// The sound of the moving platform

	[Header("Moon Phase Setting")]
	[SerializeField] private Moon.eMoonPhase			m_eMoveMoonPhase;						// The phase where the platform is moving
	[SerializeField] private SFX_MoonPlatform			m_MoonSFX;								// Contains all lights and sounds of moon platform
	[SerializeField] private ParticleSystem				m_oMoonGlyph;							// Particle to appear when full moon

	[SerializeField] private MaskManager				m_oMaskManager;							// The manager of masks -> to know if we are in god mode
	[SerializeField] private ParticleSystem				m_oMovingFX;							// The particle while moving

	[Header("Debug")]
	[SerializeField] private bool						m_bDebug			= false;			// Debug log

	private Moon										m_oMoon;								// Moon reference
	private bool										m_bMoving			= false;			// Moving
	private Transform									m_oTransform;

	private bool										m_bVisible			= false;			// Used for OnBecameVisible and OnBecameInvisible
	private bool										m_bLimitReached		= false;			// Know if we have reached the limit of the moving platform

	private TriggeredByTramp							m_oTriggeredByTramp;

	private bool										m_bSymbolActive = true;

	#region UNITY_FUNCTIONS
	protected void Awake()
	{
		// Makes sure the trigger area has a TriggeredByTramp so OnEnable can subscribe to it. The
		// trigger area must be assigned when this flag is set.
		if (m_bIsTriggerArea == true)
		{
			m_oTriggeredByTramp = m_oTriggerArea.GetComponent<TriggeredByTramp>();
			if (m_oTriggeredByTramp == null)
			{
				m_oTriggeredByTramp = m_oTriggerArea.AddComponent<TriggeredByTramp>();
			}
		}
	}

	protected void OnEnable()
	{
		// OnEnable can run before Start, so the moon is looked up here as well.
		if (m_oMoon == null)
		{
			GameObject	oMoonHolder	= GameObject.Find("Moon");
			if (oMoonHolder != null)
			{
				m_oMoon = oMoonHolder.GetComponent<Moon>();
			}
		}
		if (m_oMoon != null)
		{
			m_oMoon.OnPhaseChanged += MoonPhaseChanged;									// Phase changed handler	
			m_oMoon.OnMoonShow += MoonShowed;											// Moon Show Handler
			m_oMoon.OnMoonHide += MoonHided;											// Moon Hided Handler
		}
		else
		{
			UnityEngine.Debug.LogError("No moon in the level, needed for MoonMovingPlatform");
		}

		if (m_bIsTriggerArea == true)
		{
			m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEntered;
		}

		if (m_oMaskManager != null)
		{
			m_oMaskManager.OnGodModeStarted += OnGodModeStarted;
			m_oMaskManager.OnGodModeFinished += OnGodModeFinished;
		}
	}

	protected void OnDisable()
	{
		if (m_oMoon != null)
		{
			m_oMoon.OnPhaseChanged -= MoonPhaseChanged;									// Phase changed handler	
			m_oMoon.OnMoonShow -= MoonShowed;											// Moon Show Handler
			m_oMoon.OnMoonHide -= MoonHided;											// Moon Hided Handler
		}

		if (m_bIsTriggerArea == true)
		{
			m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEntered;
		}

		if (m_oMaskManager != null)
		{
			m_oMaskManager.OnGodModeStarted -= OnGodModeStarted;
			m_oMaskManager.OnGodModeFinished -= OnGodModeFinished;
		}
	}

	void OnBecameVisible()
	{
		m_bVisible = true;
		// Phase and show events are ignored while off screen, so movement is re-evaluated on
		// becoming visible.
		if(m_bIsTriggerArea == false && m_oMoon.IsVisible == true)
		{
			MoonShowed();
		}
	}

	void OnBecameInvisible()
	{
		m_bVisible = false;
	}

	// Que doit-on faire lors de l'activation du god mode
	void OnGodModeStarted()
	{
		// The glyph only plays while the platform has never reached a bound.
		if(m_bLimitReached == false && m_oMoonGlyph != null)
		{
			m_oMoonGlyph.Play();
		}
	}

	// Que doit-on faire lors de la désactivation du god mode
	void OnGodModeFinished()
	{
		if(m_oMoonGlyph != null)
		{
			m_oMoonGlyph.Stop();
			m_oMoonGlyph.Clear();
		}
	}

	void Start()
	{
		// Getting moon reference
		GameObject oMoon = GameObject.Find("Moon");
		if (oMoon != null)
		{
			m_oMoon = oMoon.GetComponent<Moon>();
		}

		m_oTransform = transform;

		if(m_oMoonGlyph != null)
		{
			m_oMoonGlyph.Stop();
			m_oMoonGlyph.Clear();
		}
	}

	void Update()
	{
		if (m_bMoving == true)
		{
			ComputeMove();
		}
		else
		{
			// When stopped, the current position is still checked so the symbol state follows it.
			// The returned position is discarded.
			CheckLimits(m_oTransform.localPosition);
		}

		// ensure that our particle system is disabled
		if(m_oMaskManager != null && m_oMaskManager.IsInGodState == false && m_oMoonGlyph != null && m_oMoonGlyph.isPlaying == true)
		{
			m_oMoonGlyph.Stop();
			m_oMoonGlyph.Clear();
		}
	}
	#endregion

	// Handler when tramp enter the trigger area
	private void TrampEntered()
	{
		if (m_oMoon.IsVisible == true)
		{
			MoonShowed();
		}
	}

	// Compute the next move
	private void ComputeMove()
	{
		Vector3 vNewMovement = m_oTransform.localPosition;
		vNewMovement.x += m_vSpeed.x * Time.deltaTime;
		vNewMovement.y += m_vSpeed.y * Time.deltaTime;
		vNewMovement.z += m_fZSpeed * Time.deltaTime;

		m_oTransform.localPosition = CheckLimits(vNewMovement);
	}

	// We can't go outside the zone
	private Vector3 CheckLimits(Vector3 vPosition)
	{
		bool bLimit = false;
		// An axis is clamped only in its direction of travel, so an axis with zero speed is never
		// clamped and never counts as a limit. E.g. speed x of -1, min x of 0 and position x of
		// -0.2 give 0, and the limit is reached.
		if (m_vSpeed.x < 0.0f && vPosition.x <= m_vMoveMinPosition.x)
		{
			vPosition.x = m_vMoveMinPosition.x;
			bLimit = true;
		}
		else if (m_vSpeed.x > 0.0f && vPosition.x >= m_vMoveMaxPosition.x)
		{
			vPosition.x = m_vMoveMaxPosition.x;
			bLimit = true;
		}
		if (m_vSpeed.y < 0.0f && vPosition.y <= m_vMoveMinPosition.y)
		{
			vPosition.y = m_vMoveMinPosition.y;
			bLimit = true;
		}
		else if (m_vSpeed.y > 0.0f && vPosition.y >= m_vMoveMaxPosition.y)
		{
			vPosition.y = m_vMoveMaxPosition.y;
			bLimit = true;
		}

		if(m_fZSpeed < 0.0f && vPosition.z <= m_vMinMaxZPosition.x)
		{
			vPosition.z = m_vMinMaxZPosition.x;
			bLimit = true;
		}
		else if(m_fZSpeed > 0.0f && vPosition.z >= m_vMinMaxZPosition.y)
		{
			vPosition.z = m_vMinMaxZPosition.y;
			bLimit = true;
		}

		// Set the symbol to be synchronised with the sde symbol
		if((m_bSymbolActive == true && bLimit == true) || (m_bSymbolActive == false && bLimit == false))
		{
			m_bSymbolActive = !m_bSymbolActive;
			if(m_MoonSFX != null)
			{
				m_MoonSFX.SetMoonSFXAvailable(m_eMoveMoonPhase, m_bSymbolActive);
			}
		}

		if(bLimit == true)
		{
			if(m_oMoonGlyph != null)
			{
				m_oMoonGlyph.Stop();
			}
			if(m_oMovingFX != null && m_oMovingFX.isPlaying == true)
			{
				m_oMovingFX.Stop();
			}
		}
		// Latches: once a bound is reached it stays true in this class. This suppresses the sound,
		// the moving FX and the glyph from then on.
		if(m_bLimitReached == false)
		{
			m_bLimitReached = bLimit;
		}

		return vPosition;
	}

	// Handler when the phase changing
	private void MoonPhaseChanged(Moon.eMoonPhase eNewMoonPhase)
	{
		if (m_bVisible == true)
		{
			// Movement only happens in the configured phase, and only while visible.
			m_bMoving = (eNewMoonPhase == m_eMoveMoonPhase);
			CheckPlaySound();
			CheckMovingFX();
		}
	}

	// Handler when the moon is shown
	private void MoonShowed()
	{
		if (m_bVisible == true)
		{
			m_bMoving = (m_oMoon.CurrentPhase == m_eMoveMoonPhase);
			CheckPlaySound();
			CheckMovingFX();
		}
	}

	// Check if we need or not to play sound
	private void CheckPlaySound()
	{
		// An empty sound name or a missing sound position skips the sound.
		if (m_bMoving == true && m_bLimitReached == false && m_sDoorOpeningSound != string.Empty && m_trSoundPosition != null)
		{
			AudioManager.Play3DSound(m_sDoorOpeningSound, m_trSoundPosition);
		}
	}

	// Check if we need to starte the particle system or not
	private void CheckMovingFX()
	{
		if (m_oMovingFX != null)
		{
			if ((m_bMoving == true) && (m_oMovingFX.isPlaying == false) && (m_bLimitReached == false))
			{
				m_oMovingFX.Play();
			}
			else if ((m_bMoving == false) && (m_oMovingFX.isPlaying == true))
			{
				m_oMovingFX.Stop();
			}
		}
	}

	// Handler when the moon is hided
	private void MoonHided()
	{
		m_bMoving = false;
	}
}
