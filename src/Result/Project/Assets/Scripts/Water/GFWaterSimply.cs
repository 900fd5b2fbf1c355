/*
 * Simpler pool that only moves vertically. Rain raises the parent's Y position and Y scale
 * together up to m_fMaxWaterHeight, and any overflow spills particles from every listed emitter
 * instead. Every 0.33 s while visible, a level above the max spills and drops by
 * m_fVolumeDecreasePerBorder. RainIncreaseLimit can stop rain from filling past a height.
 * DecrementWaterVolume never goes below the starting position and scale.
 */
using UnityEngine;

public class GFWaterSimply : GFWaterBase
{
	[SerializeField]
	private float m_fVolumeIncPerParticle = 0.01f;
	[SerializeField]
	private float m_fVolumeDecreasePerBorder = 0.1f;
	[SerializeField]
	private ParticleSystem[] m_aoSpawnParticles;
	[SerializeField]
	private int m_iParticleSpawnPerRainDecrease;
	[SerializeField]
	private int m_iParticleSpawnPerBorderDecrease;
	[SerializeField]
	private float m_fMaxWaterHeight;

	private const string mk_sWaterFallSound = "sfx_ambience_water_flow";
	private const float mk_fWaitTimeBeforeStopSound = 0.33f;
	private const float mk_fWaterParticleTimeSpawn = 0.33f;

	private Transform m_oParentTr;
	private Vector3 m_v3InitPos;
	private Vector3 m_v3InitScale;
	private AudioFade m_oAudioFade;
	private float m_fTimeRemainingBeforeStop;

	private float m_fTime;
	private bool m_bIsVisible;
	/// <summary>
	/// float.MinValue means no rain limit is set.
	/// </summary>
	private float m_fWaterLimitForRain = float.MinValue;

	protected override void Awake()
	{
		base.Awake();
		m_oParentTr = transform.parent;
		m_v3InitPos = m_oParentTr.position;
		m_v3InitScale = m_oParentTr.localScale;

        m_fTime = mk_fWaterParticleTimeSpawn;

		m_oAudioFade = gameObject.AddComponent<AudioFade>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}
	
	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Called when water first becomes visible
	/// </summary>
	void OnBecameVisible()
	{
		m_bIsVisible = true;
	}
	/// <summary>
	/// Called when water first becomes invisible
	/// </summary>
	void OnBecameInvisible()
	{
		m_bIsVisible = false;
	}

	protected override void Update()
	{
		base.Update();

        if (m_bIsVisible)
        {
            // Counts down and resets to 0.33 after each height check.
            m_fTime -= Time.deltaTime;

            if (m_fTime <= 0.0f)
            {
                CheckWaterHeight();
                m_fTime = mk_fWaterParticleTimeSpawn;
            }
        }

		// Every spill resets this to 0.33, so the flow sound fades out 0.33 s after the last
		// spill.
		if( m_fTimeRemainingBeforeStop > 0.0f )
		{
			m_fTimeRemainingBeforeStop -= Time.deltaTime;
			if( m_fTimeRemainingBeforeStop <= 0.0f )
			{
				m_fTimeRemainingBeforeStop = 0.0f;
				m_oAudioFade.FadeOutAndStop();
			}
		}
	}

	protected override void GameRestarted()
	{
		base.GameRestarted();

		m_oParentTr.localScale = m_v3InitScale;
		m_oParentTr.position = m_v3InitPos;
		m_fWaterLimitForRain = float.MinValue;
	}

	void CheckWaterHeight()
	{
		if( m_oParentTr.position.y > m_fMaxWaterHeight )
		{
			SpawnWater( m_iParticleSpawnPerBorderDecrease );
			DecrementWaterVolume( m_fVolumeDecreasePerBorder );
		}
	}

	public void RainHitWater()
	{
		// Rain counts only while no limit is set or the level is below it; IncrementWaterVolume
		// then applies the max-height cap.
		if( m_fWaterLimitForRain == float.MinValue || m_oParentTr.position.y < m_fWaterLimitForRain )
		{
			IncrementWaterVolume( m_fVolumeIncPerParticle, true );
		}
	}

	public void RainHitWater(float fVolumeIncrement)
	{
		if( m_fWaterLimitForRain == float.MinValue || m_oParentTr.position.y < m_fWaterLimitForRain )
		{
			IncrementWaterVolume( fVolumeIncrement, true );
		}
	}

	public void IncrementWaterVolume( float fValue, bool bFromRain )
	{
		// Example: max 3, Y 2.99, value 0.05. Y would reach 3.04, so scale gives back 0.04, Y is
		// set to 3, and particles spill. A level already at or above the max only spills.
		if( m_oParentTr.position.y < m_fMaxWaterHeight )
		{
			Vector3 v3Position = m_oParentTr.position;
			Vector3 v3LocalScale = m_oParentTr.localScale;
			v3Position.y += fValue;
			v3LocalScale.y += fValue;
			if( v3Position.y > m_fMaxWaterHeight )
			{
				v3LocalScale.y -= v3Position.y - m_fMaxWaterHeight;
				v3Position.y = m_fMaxWaterHeight;

				SpawnWater( bFromRain ? m_iParticleSpawnPerRainDecrease : m_iParticleSpawnPerBorderDecrease );
			}
			m_oParentTr.position = v3Position;
			m_oParentTr.localScale = v3LocalScale;
		}
		else
		{
			SpawnWater( bFromRain ? m_iParticleSpawnPerRainDecrease : m_iParticleSpawnPerBorderDecrease );
		}
	}

	void SpawnWater(int iParticles)
	{
		for( int i = 0; i < m_aoSpawnParticles.Length; i++ )
		{
			if( m_aoSpawnParticles[i] != null )
			{
				m_aoSpawnParticles[i].Emit( iParticles );
			}
		}

		if( m_fTimeRemainingBeforeStop <= 0.0f )
		{
			m_oAudioFade.PlayAndFadeIn( mk_sWaterFallSound, transform.position, false );
		}
		m_fTimeRemainingBeforeStop = mk_fWaitTimeBeforeStopSound;
	}

	public void DecrementWaterVolume( float fValue )
	{
		// Taking the absolute value means a negative argument also lowers the water.
		fValue = Mathf.Abs( fValue );

		Vector3 v3Position = m_oParentTr.position;
		Vector3 v3LocalScale = m_oParentTr.localScale;

		v3Position.y -= fValue;
		v3LocalScale.y -= fValue;

		// Position and scale are clamped separately to their starting values from Awake.
		if( v3Position.y < m_v3InitPos.y )
		{
			v3Position.y = m_v3InitPos.y;
		}
		if( v3LocalScale.y < m_v3InitScale.y )
		{
			v3LocalScale.y = m_v3InitScale.y;
		}

		m_oParentTr.position = v3Position;
		m_oParentTr.localScale = v3LocalScale;
	}

	/// <summary>
	/// Write-only; set it to float.MinValue to remove the limit.
	/// </summary>
	public float RainIncreaseLimit
	{
		set
		{
			if( m_fWaterLimitForRain != value )
			{
				m_fWaterLimitForRain = value;
			}
		}
	}
}
