/*
 * Hides and reveals a secret area by fading the alpha of chosen materials on cover renderers. A
 * TriggeredByTrampWithStay component added at Awake reports each frame the Tramp stays inside the
 * box trigger. The Tramp's position is then checked against the configured entrance or exit side,
 * and an iTween fade runs out on entry and back in on exit. Areas listed in m_aoOtherSecretArea
 * feed their enter, exit and fade-finished events into this one, which copies their alpha and
 * entered flag without running a tween of its own. God mode changes snap the alpha to the value
 * matching the entered flag, and respawn resets the area to opaque.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(BoxCollider))]
public class SecretArea : GameComponent
{
	[Serializable]
	public class SecretCover
	{
		public Renderer m_oRenderer;
		/// <summary>
		/// Indices into the renderer's materials array whose color alpha is faded.
		/// </summary>
		public int[] m_aiMaterialsIndex;
	};
	
	private enum SecretAreaDirection
	{
		INVALID = -1,
		
		RIGHT = 0,
		LEFT,
		UP,
		DOWN,
		
		COUNT
	};

	[SerializeField]
	private SecretArea.SecretCover[] m_aoSecretCover;

	[SerializeField]
	private float m_fFadeTime = 1f;

	[SerializeField]
	private SecretArea.SecretAreaDirection m_eEntrance;

	[SerializeField]
	private SecretArea.SecretAreaDirection m_eExit;

	[SerializeField]
	private Statistics m_oStats;
	
	[SerializeField]
	private SecretArea[] m_aoOtherSecretArea;
	
	[SerializeField]
	private FinalCollectableArea m_oFinalCollectableArea;

	public event Action<float> OnEnterInSecretArea;
	
	public event Action<float> OnExitFromSecretArea;
	
	public event Action<float> OnFinishedAlpha;
	
	/// <summary>
	/// Last alpha written, from 0 (hidden cover) to 1 (opaque); it is the starting point and
	/// duration base of the next fade.
	/// </summary>
	private float m_fActualAlpha = 1f;

	/// <summary>
	/// True while the Tramp counts as inside the area, as decided by the entrance and exit side
	/// checks.
	/// </summary>
	private bool m_bEntrance = false;

	private TriggeredByTrampWithStay m_oTriggeredByTramp;

	/// <summary>
	/// Stays false if Awake finds a null renderer, an out-of-range index or a null material, and
	/// TrampTriggered then ignores the Tramp.
	/// </summary>
	private bool m_bInitialized = false;

	protected override void Awake()
	{
		base.Awake();

		m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTrampWithStay>();

		for (int a = 0; a < m_aoSecretCover.Length; ++a)
		{
			for (int b = 0; b < m_aoSecretCover[a].m_aiMaterialsIndex.Length; ++b)
			{
				if (m_aoSecretCover[a].m_oRenderer == null)
				{
					Debug.LogError(gameObject.name + " under " + gameObject.transform.parent.gameObject.name + " has renderer of secret cover " + a + " null!");
					// Stops validating at the first problem.
					return;
				}
				
				if (m_aoSecretCover[a].m_oRenderer.materials.Length <= m_aoSecretCover[a].m_aiMaterialsIndex[b])
				{
					Debug.LogError(gameObject.name + " under " + gameObject.transform.parent.gameObject.name + " has material index greater than materials length of secret cover " + a + "!");
					return;
				}
				
				if (m_aoSecretCover[a].m_oRenderer.materials[m_aoSecretCover[a].m_aiMaterialsIndex[b]] == null)
				{
					Debug.LogError(m_aoSecretCover[a].m_oRenderer.gameObject.name + " renderer linked to " + gameObject.name + " under " + gameObject.transform.parent.gameObject.name + " has material at index " + m_aoSecretCover[a].m_aiMaterialsIndex[b] + " set to null!");
					return;
				}
			}
		}

		m_bInitialized = true;
	}

	protected override void OnEnable()
	{
		MaskManager.OnGodModeStarted += new MaskManager.MaskEvent(GodModeStarted);
		MaskManager.OnGodModeFinished += new MaskManager.MaskEvent(GodModeFinished);
		RespawnManager.OnRespawn += new RespawnManager.RespawnEvent(RestoreLastSpawnPointState);
		
		m_oTriggeredByTramp.OnTriggerTrampUpdate += new TriggeredByTrampWithStay.TriggerStayEvent(TrampTriggered);

		// A link only listens to the other area, so sharing state both ways needs each area to
		// list the other.
		for (int a = 0; a < m_aoOtherSecretArea.Length; ++a)
		{
			m_aoOtherSecretArea[a].OnEnterInSecretArea += new Action<float>(EnterInSecretArea);
			m_aoOtherSecretArea[a].OnExitFromSecretArea += new Action<float>(ExitFromSecretArea);
			m_aoOtherSecretArea[a].OnFinishedAlpha += new Action<float>(FinishedAlphaFromOtherSecretArea);
		}
	}

	protected override void OnDisable()
	{
		MaskManager.OnGodModeStarted -= new MaskManager.MaskEvent(GodModeStarted);
		MaskManager.OnGodModeFinished -= new MaskManager.MaskEvent(GodModeFinished);
		RespawnManager.OnRespawn -= new RespawnManager.RespawnEvent(RestoreLastSpawnPointState);
		
		m_oTriggeredByTramp.OnTriggerTrampUpdate -= new TriggeredByTrampWithStay.TriggerStayEvent(TrampTriggered);
		
		for (int a = 0; a < m_aoOtherSecretArea.Length; ++a)
		{
			m_aoOtherSecretArea[a].OnEnterInSecretArea -= new Action<float>(EnterInSecretArea);
			m_aoOtherSecretArea[a].OnExitFromSecretArea -= new Action<float>(ExitFromSecretArea);
			m_aoOtherSecretArea[a].OnFinishedAlpha -= new Action<float>(FinishedAlphaFromOtherSecretArea);
		}
	}

	protected override void GodModeStarted()
	{
		base.GodModeStarted();
		
		CheckFadeState();
	}

	protected override void GodModeFinished()
	{
		base.GodModeFinished();
		
		CheckFadeState();
	}

	protected override void RestoreLastSpawnPointState()
	{
		base.RestoreLastSpawnPointState();

		// After every collectable of a linked final area is collected, the area stays revealed
		// across respawns.
		if (m_oFinalCollectableArea == null || !m_oFinalCollectableArea.AreCollectedAllCollectables())
			Reset();
	}
	
	private void CheckFadeState()
	{
		// The first cover's first material serves as the reference alpha for all covers.
		if (m_aoSecretCover.Length == 0 || m_aoSecretCover[0].m_oRenderer.materials.Length == 0 || m_aoSecretCover[0].m_aiMaterialsIndex.Length == 0)
			return;
		
		if (m_bEntrance == true)
		{
			// Compared exactly, so a fade that is still running is stopped and snapped to the end
			// value.
			if (m_aoSecretCover[0].m_oRenderer.materials[m_aoSecretCover[0].m_aiMaterialsIndex[0]].color.a != 0f)
			{
				iTween.Stop(gameObject);
				
				SetAlpha(0f);
			}
		}
		
		if (m_bEntrance == false)
		{
			if (m_aoSecretCover[0].m_oRenderer.materials[m_aoSecretCover[0].m_aiMaterialsIndex[0]].color.a != 1f)
			{
				iTween.Stop(gameObject);
				
				SetAlpha(1f);
			}
		}
	}
	
	/// <summary>
	/// The side check compares the Tramp's position with this object's position. With the area at
	/// x=10 and the Tramp at x=8 not facing right, RIGHT is true; UP and DOWN compare only y.
	/// </summary>
	private bool CheckDirection(SecretArea.SecretAreaDirection eSAD)
	{
		switch(eSAD)
		{
		case SecretArea.SecretAreaDirection.RIGHT:
			return (TrampController.HeapPosition.x < transform.position.x && TrampController.CurrentRotation != PRIRALIX.CharRotation.eRotationState.RIGHT);
			
		case SecretArea.SecretAreaDirection.LEFT:
			return (TrampController.HeapPosition.x > transform.position.x && TrampController.CurrentRotation != PRIRALIX.CharRotation.eRotationState.LEFT);
			
		case SecretArea.SecretAreaDirection.UP:
			return (TrampController.HeapPosition.y < transform.position.y);
			
		case SecretArea.SecretAreaDirection.DOWN:
			return (TrampController.HeapPosition.y > transform.position.y);
			
		default:
			return false;
		}
	}
	
	public void FadeOut()
	{
		if (m_oStats != null)
		{
			// Reported on every fade-out, not only the first.
			m_oStats.SecredAreaUnlocked(gameObject.name);
		}
		
		// Passing false raises the enter event so that linked areas learn the current alpha.
		EnterInSecretArea(false);

		iTween.Stop(gameObject);

		// Duration scales with the remaining alpha; from 0.6 with a fade time of 1 it takes 0.6
		// seconds. iTween calls SetAlpha on each update and FinishedAlpha at the end, by method
		// name on this gameObject.
		iTween.ValueTo(gameObject, iTween.Hash( "from", m_fActualAlpha, "to", 0f, "time", m_fActualAlpha * m_fFadeTime, "onupdate", "SetAlpha", "onupdatetarget", gameObject, "oncomplete", "FinishedAlpha", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Handler for a linked area's event; passing true keeps it from re-raising, so areas that list
	/// each other do not echo events back and forth.
	/// </summary>
	private void EnterInSecretArea(float fActualAlpha)
	{
		m_fActualAlpha = fActualAlpha;
		EnterInSecretArea(true);
	}
	
	private void EnterInSecretArea(bool bFromEvent)
	{
		m_bEntrance = true;

		if (!bFromEvent)
			if (OnEnterInSecretArea != null)
				OnEnterInSecretArea(m_fActualAlpha);
	}
	
	public void FadeIn()
	{
		ExitFromSecretArea(false);

		iTween.Stop(gameObject);

		// Takes the complementary time; from alpha 0.6 back to 1 with a fade time of 1 takes 0.4
		// seconds.
		iTween.ValueTo(gameObject, iTween.Hash( "from", m_fActualAlpha, "to", 1f, "time", (1f - m_fActualAlpha) * m_fFadeTime, "onupdate", "SetAlpha", "onupdatetarget", gameObject, "oncomplete", "FinishedAlpha", "oncompletetarget", gameObject));
	}
	
	private void ExitFromSecretArea(float fActualAlpha)
	{
		m_fActualAlpha = fActualAlpha;
		ExitFromSecretArea(true);
	}
	
	private void ExitFromSecretArea(bool bFromEvent)
	{
		m_bEntrance = false;

		if (!bFromEvent)
			if (OnExitFromSecretArea != null)
				OnExitFromSecretArea(m_fActualAlpha);
	}
	
	/// <summary>
	/// Copies the alpha only; the entered flag was already synced by the enter or exit event.
	/// </summary>
	private void FinishedAlphaFromOtherSecretArea(float fActualAlpha)
	{
		m_fActualAlpha = fActualAlpha;
	}
	
	private void FinishedAlpha()
	{
		if (OnFinishedAlpha != null)
			OnFinishedAlpha(m_fActualAlpha);
	}

	private void Reset()
	{
		m_bEntrance = false;

		iTween.Stop(gameObject);

		SetAlpha(1f);
	}

	/// <summary>
	/// Runs on every frame the Tramp stays inside. Because m_bEntrance flips on the first matching
	/// call, later frames do not restart the same fade until the opposite side check passes.
	/// </summary>
	private void TrampTriggered()
	{
		if (!m_bInitialized)
			return;
		
		if (!m_bEntrance && CheckDirection(m_eEntrance))
		{
			FadeOut();
		}
		else if (m_bEntrance && CheckDirection(m_eExit))
		{
			FadeIn();
		}
	}

	private void SetAlpha(float fAlpha)
	{
		for (int a = 0; a < m_aoSecretCover.Length; ++a)
		{
			for (int b = 0; b < m_aoSecretCover[a].m_aiMaterialsIndex.Length; ++b)
			{
				// Out-of-range indices are skipped silently here.
				if (m_aoSecretCover[a].m_oRenderer.materials.Length > m_aoSecretCover[a].m_aiMaterialsIndex[b])
				{
					Color nColor = m_aoSecretCover[a].m_oRenderer.materials[m_aoSecretCover[a].m_aiMaterialsIndex[b]].color;
					// The stored alpha changes only if at least one material was written.
					m_fActualAlpha = nColor.a = fAlpha;
					m_aoSecretCover[a].m_oRenderer.materials[m_aoSecretCover[a].m_aiMaterialsIndex[b]].color = nColor;
				}
			}
		}
	}
}
