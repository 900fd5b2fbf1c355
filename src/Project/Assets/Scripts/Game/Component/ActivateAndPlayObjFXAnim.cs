using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/* Description: This Component is thought to be puted on a empty GameObject from prefab to synchronize FX, animations, etc. 
 * 				If you need to do a complex sequence (for example: activate FX 1, after 1 second FX 2 ...) you must create more 
 * 				empty GameObjects from prefab and connect them with this component in inspector. You must to use the method Play()
 * 				or ActivateAllObj() to activate other GameObject sequence.
 * */
public class ActivateAndPlayObjFXAnim : MonoBehaviour {

	/**
	 * If true, this will activate the entire array of SFX, GameObjects with animation or/and game objects that pass to play
	 **/
	[SerializeField]
	[Header("General play settings")]
	private bool m_bActivateAllBeforePlay;

	/**
	 * If true, this will deactivate the entire array of SFX, GameObjects with animation or/and game objects that pass to play in Awake
	 **/
	[SerializeField]
	private bool m_bDeactivateAllOnAwake;

	/**
	 * If true, this will play the entire array with SFX, animations or/and objects in awake
	 **/
	[SerializeField]
	private bool m_bPlayOnAwake;

	/**
	 * If true, this will override all variables on single play setting 
	 **/
	[SerializeField]
	[Tooltip("Override others single play settings")]
	private bool m_bPlayAllTogether;

	/**
	 * If true, this will play FX on Play()
	 **/
	[SerializeField]
	private bool m_bPlayFX;

	/**
	 * If true, this will play objs with animation on Play()
	 **/
	[SerializeField]
	private bool m_bPlayObjWithAnim;

	/**
	 * If true, this will activate GameObjects on Play()
	 **/
	[SerializeField]
	private bool m_bActivateObj;

	/**
	 * Array with FX to play
	 **/
	[SerializeField]
	[Header("FX to play")]
	private ParticleSystem[] m_aoFX;

	/**
	 * Array withh objects with AnimationComponents
	 **/
	[SerializeField]
	[Header("Objects with animation to play")]
	private GameObject[] m_aoObjWithAnim;

	/**
	 * Anim Clip to play on any objects, override eventual anim clips linked on array
	 **/
	[SerializeField]
	[Tooltip("Anim Clip to play on any objects, override eventual anim clips linked on array")]
	private AnimationClip m_oGeneralAnimClipToPlay;

	/**
	 * Animation name clips to play for obj with animated array
	 **/
	[SerializeField]
	private AnimationClip[] m_aoAnimClipToPlay;

	/**
	 * Objects to activate
	 **/
	[SerializeField]
	[Header("Objects to activate")]
	private GameObject[] m_aoObj;

	/**
	 * Objects activation delay time
	 **/
	[SerializeField]
	[Tooltip("Set 0 for no delay")]
	private float[] m_afObjDelayTime;

	/**
	 * AnimationComponents
	 **/
	private Animation[] m_aoAnimation;
	/**
	 * AnimatorComponents
	 **/
	private Animator[] m_aoAnimator;
	/**
	 * Timers for activate obj with delay
	 **/
	private Timer[] m_aoObjDelayTimer;
	/**
	 * Sorted List for set in crescent order obj and delay time
	 **/
	private SortedList m_aoObjDelaySortedList = new SortedList ();
	/**
	 * GameObject initialized
	 **/
	private bool m_bInitialized;

	private void Awake()
	{
		// All inspector arrays must be non-null with no null elements, and every object with
		// animation must pass the Animator check. If any check fails, m_bInitialized stays false
		// and every public method returns without doing anything.
		if
		(
			Checks.CheckNullElement(this, m_aoFX) && 
			Checks.CheckNullElement(this, m_aoObjWithAnim) && 
			Checks.CheckNullElement(this, m_aoAnimClipToPlay) &&
			Checks.CheckNullElement(this, m_oGeneralAnimClipToPlay) &&
			Checks.CheckComponent<Animator>(this, m_aoObjWithAnim) &&
			Checks.CheckNullElement(this, m_aoObj) 
		)
		{
			m_aoAnimation = new Animation[m_aoObjWithAnim.Length];
			for (int iSearch = 0; iSearch < m_aoAnimation.Length; iSearch++) 
			{
				m_aoAnimation[iSearch] = m_aoObjWithAnim[iSearch].GetComponent<Animation>();
			}

			m_aoAnimator = new Animator[m_aoObjWithAnim.Length];
			for (int iSearch = 0; iSearch < m_aoAnimator.Length; iSearch++) 
			{
				m_aoAnimator[iSearch] = m_aoObjWithAnim[iSearch].GetComponent<Animator>();
			}

			// Per-object clips are needed only when no general clip is set. PlayAllObjWithAnim
			// always prefers the general clip.
			if(m_aoObjWithAnim.Length != m_aoAnimClipToPlay.Length && m_oGeneralAnimClipToPlay == null)
			{
				Debug.LogError(gameObject.name + " - Need to link an animation clip for each obj with animation but array lengths are different!!!");
				return;
			}

			// An empty delay array means all objects activate at once. Otherwise there must be
			// exactly one delay per object, and 0 means no delay.
			if(m_afObjDelayTime.Length > 0 && m_aoObj.Length != m_afObjDelayTime.Length)
			{
				Debug.LogError(gameObject.name + " - Delay array for obj need to be length like obj array, for obj activation with no delay set the element to 0!!!");
				return;
			}

			// Each object gets its own Timer so that several delays can run at the same time.
			m_aoObjDelayTimer = new Timer[m_aoObj.Length];
			for (int iSearch = 0; iSearch < m_aoObjDelayTimer.Length; iSearch++) 
			{
				m_aoObjDelayTimer[iSearch] = gameObject.AddComponent<Timer>();
			}

			// Every error return above leaves m_bInitialized false, so the component stays inert.
			if(m_bDeactivateAllOnAwake && m_bPlayOnAwake)
			{
				Debug.LogError(gameObject.name + " - Can't deactivate and play on awake!!!");
				return;
			}

			// This is set before Play so that Play's guard passes during play on awake.
			m_bInitialized = true;

			if(m_bDeactivateAllOnAwake)
			{
				SetActive (m_aoFX, false);
				SetActive (m_aoObj, false);
				SetActive (m_aoObjWithAnim, false);
			}

			if(m_bPlayOnAwake)
			{
				Play ();
			}
		}
	}

	/**
	 * Use this method to play all effects
	 **/
	public void Play()
	{
		if (!m_bInitialized)
			return;

		if (m_bPlayAllTogether || m_bPlayFX) 
		{
			PlayAllSFX ();
		}

		if (m_bPlayAllTogether || m_bPlayObjWithAnim) 
		{
			PlayAllObjWithAnim ();
		}

		if (m_bPlayAllTogether || m_bActivateObj) 
		{
			ActivateAllObj ();
		}
	}

	/**
	 * Use this method to play all FX
	 **/
	public void PlayAllSFX()
	{
		if (!m_bInitialized)
			return;

		CheckActivateBeforePlay (m_aoFX);

		for (int iGo = 0; iGo < m_aoFX.Length; iGo++) 
		{
			m_aoFX [iGo].Play ();
		}
	}

	/**
	 * Use this method to play all objects with animation
	 **/
	public void PlayAllObjWithAnim()
	{
		if (!m_bInitialized)
			return;

		CheckActivateBeforePlay (m_aoObjWithAnim);

		// Animation takes precedence over Animator when an object has both. The Animator restarts
		// the state on layer 0 at normalized time 0.
		for (int iGo = 0; iGo < m_aoAnimation.Length; iGo++) 
		{
			if (m_aoAnimation [iGo] != null) 
			{
				m_aoAnimation [iGo].Play (m_oGeneralAnimClipToPlay != null ? m_oGeneralAnimClipToPlay.name : m_aoAnimClipToPlay [iGo].name);
			} 
			else if (m_aoAnimator [iGo] != null) 
			{
				m_aoAnimator [iGo].Play (m_oGeneralAnimClipToPlay != null ? m_oGeneralAnimClipToPlay.name : m_aoAnimClipToPlay [iGo].name, 0, 0);
			}
		}
	}

	/**
	 * Use this method to activate all game objects
	 **/
	public void ActivateAllObj()
	{
		if (!m_bInitialized)
			return;

		if (m_afObjDelayTime.Length > 0) 
		{
			// The delay list is rebuilt on each call. Indices are grouped by delay value.
			m_aoObjDelaySortedList.Clear();
			for (int iGo = 0; iGo < m_afObjDelayTime.Length; iGo++) 
			{
				// A zero delay activates the object immediately and starts no timer.
				if (m_afObjDelayTime [iGo] == 0) 
				{
					SetActive (m_aoObj [iGo], true);
				} 
				else 
				{
					// Objects that share a delay are queued under one key in index order.
					if (!m_aoObjDelaySortedList.ContainsKey (m_afObjDelayTime [iGo]))
						m_aoObjDelaySortedList.Add (m_afObjDelayTime [iGo], new ArrayList ());
					((ArrayList)m_aoObjDelaySortedList [m_afObjDelayTime [iGo]]).Add (iGo);
					m_aoObjDelayTimer [iGo].Start (m_afObjDelayTime [iGo], ActiveObj);
				}
			}
		} 
		else 
		{
			SetActive (m_aoObj, true);
		}
	}

	/**
	 * Auxiliar method for callback in timer delay an active obj
	 **/
	private void ActiveObj()
	{
		// The callback does not know which timer fired, so it activates the first queued index
		// under the smallest delay. For example, delays {2, 1, 1} give 1:[1,2] and 2:[0], so
		// callbacks activate objects 1, 2, then 0.
		if (m_aoObjDelaySortedList.Keys.Count > 0) 
		{
			float fKey = 0;
			// SortedList keeps its keys ascending, so this reads only the smallest key and then
			// breaks.
			foreach (float fDelaySearch in m_aoObjDelaySortedList.Keys)
			{
				fKey = fDelaySearch;
				ArrayList aiObj = (ArrayList)m_aoObjDelaySortedList[fDelaySearch];
				SetActive (m_aoObj[(int)aiObj[0]], true);
				aiObj.RemoveAt (0);
				break;
			}
			// Dropping the emptied key makes the next callback move on to the next larger delay.
			if (((ArrayList)m_aoObjDelaySortedList[fKey]).Count == 0)
				m_aoObjDelaySortedList.Remove (fKey);
		}
	}

	/**
	 * Check to active before play
	 **/
	private void CheckActivateBeforePlay(Component[] aoComponent)
	{
		// Converts the components to their GameObjects so the GameObject overload can do the
		// activation.
		if (m_bActivateAllBeforePlay) 
		{
			GameObject[] aoGO = new GameObject[aoComponent.Length];
			for (int iGo = 0; iGo < aoGO.Length; iGo++) 
			{
				aoGO [iGo] = aoComponent[iGo].gameObject;
			}
			CheckActivateBeforePlay (aoGO);
		}
	}

	/**
	 * Check to active before play
	 **/
	private void CheckActivateBeforePlay(GameObject[] aoObj)
	{
		if (m_bActivateAllBeforePlay) 
		{
			SetActive (aoObj, true);
		}
	}

	/**
	 * Set an array of components active
	 **/
	private void SetActive(Component[] aoComponent, bool bValue)
	{
		GameObject[] aoGO = new GameObject[aoComponent.Length];
		for (int iGo = 0; iGo < aoGO.Length; iGo++) 
		{
			aoGO [iGo] = aoComponent[iGo].gameObject;
		}
		SetActive (aoGO, bValue);
	}

	/**
	 * Set an array of game objects active
	 **/
	private void SetActive(GameObject[] aoObj, bool bValue)
	{
		for (int iGo = 0; iGo < aoObj.Length; iGo++) 
		{
			aoObj [iGo].SetActive (bValue);
		}
	}

	/**
	 * Set a game object active
	 **/
	private void SetActive(GameObject oObj, bool bValue)
	{
		oObj.SetActive (bValue);
	}
}
