/*
 * Adds shot-range tracking to the enemy controller. Tramp enter and exit events switch a local
 * aggro flag on and off. While the flag is set, each Update checks whether the tramp is closer
 * than m_fMaxShotDistance and stores the answer in the shared FSMRockData that the rock states
 * read. Pause records whether the main particle effect was already stopped, so UnPause does not
 * start it.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class FSMRockController : FSMEnemyController
	{
		[SerializeField]
		[Header("Setup")]
		protected float m_fMaxShotDistance;

		[SerializeField]
		protected TriggeredByTrampWithStay m_oTriggByTramp = null;

		[Header("FX Setup")]
		[SerializeField]
		private ParticleSystem m_fxMain;

		protected FSMRockData m_oRockData	= null;		

		private bool m_bInsideAggroArea = false;
		private bool m_bFXWasAlreadyPaused = false;



		protected override void Awake()
		{
			base.Awake();
			m_oRockData.m_bInsideMaxShotDistance = false;
		}

		protected override void OnEnable()
		{			
			base.OnEnable();

			// Subscribed in OnEnable and removed in OnDisable, so a disabled enemy stops reacting
			// to the trigger and a re-enable does not add the handlers twice.
			m_oTriggByTramp.OnTriggerTrampEnter += OnTrampEnter;
			m_oTriggByTramp.OnTriggerTrampExit += OnTrampExit;
		}

		protected override void OnDisable()
		{
			m_oTriggByTramp.OnTriggerTrampEnter -= OnTrampEnter;
			m_oTriggByTramp.OnTriggerTrampExit -= OnTrampExit;

			base.OnDisable();
		}

		protected override void Update()
		{
			base.Update();

			// check if it is inside the max shoot distance
			if(m_bInsideAggroArea)
			{
				// The test is strictly less-than, so a tramp exactly at the limit is out of range:
				// with a max of 10 and a distance of 10 the flag becomes false.
				m_oRockData.m_bInsideMaxShotDistance = Vector3.Distance(m_oEnemyTransform.position, m_oKeeper.TrampTransform.position) < m_fMaxShotDistance;

				if(m_bDebug)
					DrawDebugRay(Color.blue);
			}
		}

		protected override void CreateEnemyData()
		{
			// The runtime-added data component is kept in both the base field and m_oRockData, so
			// the base code and the rock code work on the same object.
			m_oEnemyData = gameObject.AddComponent<FSMRockData>();
			m_oRockData = m_oEnemyData as FSMRockData;

			InitRockData();
		}

		protected override void RestoreLastSpawnPointState()
		{
			base.RestoreLastSpawnPointState();

			m_bInsideAggroArea = false;
			m_oRockData.m_bInsideMaxShotDistance = false;
		}

		protected override void Pause()
		{
			base.Pause();

			// An effect that was paused, or not playing at all, before Pause counts as already
			// paused, so UnPause leaves it stopped instead of starting it.
			m_bFXWasAlreadyPaused = m_fxMain.isPaused || !m_fxMain.isPlaying;

			m_fxMain.Pause();
		}

		protected override void UnPause()
		{
			base.UnPause();

			if(!m_bFXWasAlreadyPaused)
				m_fxMain.Play();
		}

		private void InitRockData()
		{
			m_bInsideAggroArea = false;
			m_oRockData.m_bInsideMaxShotDistance = false;
		}

		/// <summary>
		/// Sets the range flag as soon as the tramp enters, using the same strict distance test,
		/// instead of waiting for the next Update. It can only set the flag to true here.
		/// </summary>
		private void OnTrampEnter()
		{

			m_bInsideAggroArea = true;

			// avoid idle bug!
			if(Vector3.Distance(m_oEnemyTransform.position, m_oKeeper.TrampTransform.position) < m_fMaxShotDistance)
				m_oRockData.m_bInsideMaxShotDistance = true;
		}
		private void OnTrampExit()
		{
			m_bInsideAggroArea = false;
			// The range flag is cleared here as well, because Update stops checking once the aggro
			// flag is off and the last value would otherwise stay.
			m_oRockData.m_bInsideMaxShotDistance = false;
		}

		private void DrawDebugRay(Color oColor, float fDuration = 0)
		{
			// The direction is normalized and then scaled by the distance, so the ray runs exactly
			// from the enemy to the tramp.
			Debug.DrawRay(m_oEnemyTransform.position, (m_oKeeper.TrampTransform.position - m_oEnemyTransform.position).normalized * Vector3.Distance(m_oKeeper.TrampTransform.position, m_oEnemyTransform.position), oColor, fDuration);
		}
	}
}
