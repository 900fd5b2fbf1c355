using UnityEngine;

public class MoonTrap : GameComponent {
	
	[SerializeField] private Transform m_oDanger; // The object that will move
	[SerializeField] private Vector3 m_vMovementOffset; // The movement direction and length
	[SerializeField] private float m_fShowAnimTime; // Duration of the animation of showing the danger
	[SerializeField] private float m_fHideAnimTime; // Duration of the animation of hiding the danger
	
	private Moon m_oMoon;
	
	private float m_fElapsedTime;
	
	private Vector3 m_vInitialPosition; // The hided position
	private Vector3 m_vFinalPosition; // The shown position

	private bool m_bMoving; 
	private bool m_bGoingBack;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		
		// Set up movement positions
		m_vFinalPosition = m_oDanger.position; 
		// The authored position is the shown one, and the hidden one sits one offset back. For
		// example, authored (0,2,0) with offset (0,1,0) hides at (0,1,0).
		m_vInitialPosition = m_vFinalPosition-m_vMovementOffset;
		m_oDanger.position = m_vInitialPosition;
			
		// Find the moon
		GameObject oMoon = GameObject.Find("Moon");
		if(oMoon != null)
		{		  
			m_oMoon = oMoon.GetComponent<Moon>();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// OnEnable runs before Start, so on the first enable the moon has to be looked up here.
		if(m_oMoon == null)
		{
			GameObject oMoon = GameObject.Find("Moon");
			if(oMoon != null)
			{		  
				m_oMoon = oMoon.GetComponent<Moon>();
			}
		}
		
		if(m_oMoon != null)
		{
		    m_oMoon.OnMoonShow += MoonShowed;
		    m_oMoon.OnMoonHide += MoonHided;
		}
		else
		{
			Debug.LogError("No moon in the level, needed for MoonMovingPlatform");
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		if(m_oMoon != null)
		{
		    m_oMoon.OnMoonShow -= MoonShowed;
		    m_oMoon.OnMoonHide -= MoonHided;
		}
	}

	private void MoonShowed()
	{
		m_bGoingBack = false;
		StartMovement();
	}

	private void MoonHided()
	{
		m_bGoingBack = true;
		StartMovement();
	}

	protected override void Update()
	{
		base.Update();
		
		if(m_bMoving && !Paused)
		{
			UpdateMovement();
		}
	}
	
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

	// Starts the movement updating
	private void StartMovement()
	{
		// A new move snaps the danger to the start of the new direction. An interrupted animation
		// therefore jumps instead of reversing from where it was.
		m_oDanger.position = m_bGoingBack?m_vFinalPosition:m_vInitialPosition;
		m_fElapsedTime = 0.0f;
		m_bMoving = true;
	}
	
	// Updates the movement
	private void UpdateMovement()
	{	
		// Update elapsed time
		m_fElapsedTime += Time.deltaTime;
		
		// Update danger position
		float fRatio = Mathf.Min(m_fElapsedTime/(m_bGoingBack?m_fHideAnimTime:m_fShowAnimTime), 1.0f);
		// When going back, the ratio runs from 1 to 0, so the lerp keeps hidden at 0 and shown at
		// 1.
		fRatio = m_bGoingBack?(1.0f-fRatio):fRatio;
		m_oDanger.position = Vector3.Lerp(m_vInitialPosition, m_vFinalPosition, fRatio);
		
		// Check if it's finished
		if((!m_bGoingBack && fRatio == 1.0f) || (m_bGoingBack && fRatio == 0.0f))
		{
			m_bMoving = false;
			m_fElapsedTime = 0.0f;
		}
	}
}
