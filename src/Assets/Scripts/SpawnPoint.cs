/*
 * Checkpoint that shows whether it has been reached and reports itself to RespawnManager when the
 * tramp enters it. Its status is read from SaveLoad under the scene name plus the object name: 0
 * keeps the object inactive until OnRespawn, and 2 marks it done. Setup picks the open or closed
 * loop clip from that status. PlayClip chains a non-looping clip into a follow-up such as
 * CloseLoop, which switches between the done and last-done effects. Invisible points skip all
 * animation and god mode handling.
 */
using UnityEngine;
using System.Collections;

public class SpawnPoint : GameComponent {

    #region DECLARATIONS
    [SerializeField, Header("Data")]
	private LayerMask m_lmTrampLayer;

	[SerializeField]
	private bool m_bFirstSpawnPoint;

	[SerializeField]
	private bool m_bIsInvisible;

	[SerializeField]
	private GameObject m_oFirstChild;

	[SerializeField]
	private SpawnPoint m_oNextSpawnPoint;

    [SerializeField, Header("FX")]
    private ParticleSystem m_oSpawnPointDoneSFX;

    [SerializeField]
    private ParticleSystem m_oSpawnPointLastDoneSFX;


    [SerializeField, Header("Animations")]
    private Animation m_oAnimator;

	[SerializeField]
	private AnimationClip m_aOpenLoop;

	[SerializeField]
	private AnimationClip m_aCloseLoop;

	[SerializeField]
	private AnimationClip m_aClose;

	[SerializeField]
	private AnimationClip m_aActivation;

	private int m_iStatus;
    private TriggeredByLayer m_oTriggeredByTramp;
    private bool m_bTrigged;

    public SpawnPoint NextSpawnPoint { get { return m_oNextSpawnPoint; } }
    #endregion

    #region UNITY
    protected override void Awake()
    {
        base.Awake();

        RespawnManager.AddSpawnPoint(this);

        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayer>();
        m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);

		// The key is the scene name followed by the object name, e.g. scene Forest and object SP2
		// give ForestSP2; a missing key reads as 0.
		m_iStatus = LantaRa.SaveLoad.GetInt(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + name, 0);
		if(m_bIsInvisible)
		{
			m_oFirstChild.SetActive(false);
		}
		// Status 0 deactivates the object, so OnEnable and the triggers stay off until OnRespawn
		// activates it.
		if(m_iStatus == 0)
		{
			gameObject.SetActive(false);
		}

        m_bTrigged = false;
    }

    protected override void OnEnable()
    {
        // Each enable restarts the loop that matches the current status.
        Setup();
        if(!m_bIsInvisible)
        {
            MaskManager.OnGodModeStarted += GodModeStarted;
            MaskManager.OnGodModeFinished += GodModeFinished;
        }
        
        m_oTriggeredByTramp.OnTriggerLayerEnter += TriggerTrampEnter;
        m_oTriggeredByTramp.OnTriggerLayerExit += TriggerTrampExit;
    }
    protected override void OnDisable()
    {
        if (!m_bIsInvisible)
        {
            MaskManager.OnGodModeStarted -= GodModeStarted;
            MaskManager.OnGodModeFinished -= GodModeFinished;
        }

        m_oTriggeredByTramp.OnTriggerLayerEnter -= TriggerTrampEnter;
        m_oTriggeredByTramp.OnTriggerLayerExit -= TriggerTrampExit;
    }

    protected override void GodModeStarted()
    {
        // Acts only while active; an inactive point is left as it is.
        if(gameObject.activeInHierarchy)
        {
	    	m_oFirstChild.SetActive(false);
	    	m_oAnimator.Stop();
        }
    }
    protected override void GodModeFinished()
    {
        if(gameObject.activeInHierarchy)
        {
	    	m_oFirstChild.SetActive(true);
	    	Setup();
        }
    }

	/// <summary>
	/// Activates the object and plays the activation clip, which then hands over to CloseLoop.
	/// </summary>
	public void OnRespawn()//now used for enable
	{
		gameObject.SetActive(true);
		StartCoroutine(PlayClip(m_aActivation, CloseLoop));
	}

	public void OnAnotherLastTaken()
	{
		if(!m_bIsInvisible)
		{
			m_oSpawnPointLastDoneSFX.gameObject.SetActive(false);
			m_oSpawnPointDoneSFX.gameObject.SetActive(true);
		}
	}
	#endregion

	#region TRIGGERS
    private void TriggerTrampEnter(GameObject oTramp)
	{
        // Re-entering is ignored until the tramp leaves, so one pass fires once.
        if (m_bTrigged)
        {
            return;
        }
        m_bTrigged = true;

		// Done or first points replay activation unless they already are the last spawn point;
		// others play the close clip and become done, a status kept in memory here.
		if(m_iStatus == 2 || m_bFirstSpawnPoint)
		{
			if(!RespawnManager.IsLastSpawnPoint(this))
			{
				StartCoroutine(PlayClip(m_aActivation, CloseLoop));
			}
		}
		else
		{
			StartCoroutine(PlayClip(m_aClose, CloseLoop));
			m_iStatus = 2;//done
		}

        // RespawnManager is told on every accepted entry, whether the point was done or not.
        RespawnManager.SpawnPointFired(this);
    }

    private void TriggerTrampExit(GameObject oTramp)
    {
        m_bTrigged = false;
    }
	#endregion

	#region ANIM
	private void OpenLoop()
	{
		StartCoroutine(PlayClip(m_aOpenLoop));
        if (m_oSpawnPointDoneSFX.gameObject.activeInHierarchy)
        {
            m_oSpawnPointDoneSFX.gameObject.SetActive(false);
        }
    }

	private void CloseLoop()
	{
		StartCoroutine(PlayClip(m_aCloseLoop));
        // The last spawn point shows the last-done effect, and any other closed point shows the
        // done effect.
        bool bEnable = RespawnManager.IsLastSpawnPoint(this);
        m_oSpawnPointLastDoneSFX.gameObject.SetActive(bEnable);
        m_oSpawnPointDoneSFX.gameObject.SetActive(!bEnable);
    }
	#endregion

	#region SET UP
	private void Setup()
	{
		if(m_bIsInvisible)
		{
			return;
		}

		if(m_iStatus == 2 || m_bFirstSpawnPoint)
		{
			CloseLoop();
		}
		else
		{
			OpenLoop();
		}
	}
	#endregion

	#region ANIMATION MANAGEMENT
	/// <summary>
	/// Does nothing for invisible points, so onComplete is not called; looping clips just start and
	/// never call it either. Non-looping clips are timed with unscaled time, so the wait ends even
	/// when the time scale is zero, and the callback runs after the frame in which the clip length
	/// is reached.
	/// </summary>
	IEnumerator PlayClip(AnimationClip a_aClip, System.Action onComplete = null)
	{
		if(!m_bIsInvisible)
		{
			AnimationState animState = m_oAnimator[a_aClip.name];
			if(m_oAnimator.isPlaying)
			{
				m_oAnimator.Stop();
			}
			m_oAnimator.Play(a_aClip.name);
			if(a_aClip.wrapMode != WrapMode.Loop)
			{
				bool _bPlaying = true;
				float _fTimeElapsed = 0;

				while(_bPlaying)
				{
					_fTimeElapsed += Time.unscaledDeltaTime;

					if(_fTimeElapsed >= animState.length)
					{
						_bPlaying = false;
					}

					yield return new WaitForEndOfFrame();
				}

				if (onComplete != null)
				{
					onComplete.Invoke();
				}
			}
		}
	}
	#endregion

}//SpawnPoint
