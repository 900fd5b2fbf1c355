/*
 * Plays optional in, out and idle clips on a legacy Animation component, each with an optional
 * sound, and activates or deactivates the object around them. PlayIn activates the object before
 * starting its clip and then switches to the idle clip. PlayOut deactivates the object once its
 * clip ends. Clip timing runs in a coroutine on unscaled time, so panels still animate while
 * Time.timeScale is zero. PlayIn and PlayOut stop any running clip coroutine first, so a pending
 * completion from the other cannot fire late.
 */
using UnityEngine;

using LantaRa;

public class GUI_Animator : MonoBehaviour
{
#region Serialize Fields

	[SerializeField]
	private AnimationClip m_aAnimationIn = null;
    [SerializeField]
	private AnimationClip m_aAnimationOut = null;
    [SerializeField]
	private AnimationClip m_aAnimationIdle = null;

    [SerializeField]
	private string m_sAnimationInSound = "sfx_gui_zoom_in";
    [SerializeField]
	private string m_sAnimationOutSound = "sfx_gui_zoom_out";
    [SerializeField]
	private string m_sAnimationIdleSound = string.Empty;

#endregion // Serialize Fields

#region Private Fields

	private Animation m_oAnimator = null;

#endregion // Private Fields

	private void Awake()
	{
		m_oAnimator = GetComponent<Animation>();
	}

	public void PlayIn()
	{
		// The object is activated first because a coroutine cannot be started on an inactive
		// object.
		gameObject.SetActive(true);

		if (m_aAnimationIn != null)
		{
			// Stopping here keeps an unfinished PlayOut from deactivating the object after it has
			// been shown again.
			StopAllCoroutines();
			StartCoroutine(PlayClip(m_aAnimationIn.name, m_sAnimationInSound, OnPlayInCompleted)); 
		}
		else
		{
			OnPlayInCompleted();
		}
	}

	private void OnPlayInCompleted()
	{
		if (m_aAnimationIdle != null)
		{
			m_oAnimator.Play(m_aAnimationIdle.name);
		}
	}

	public void PlayOut()
	{
		// An inactive object cannot run the out coroutine, and it is already hidden.
		if (gameObject.activeInHierarchy == false)
		{
			return;
		}

		if (m_aAnimationOut != null)
		{
			StopAllCoroutines();
			StartCoroutine(PlayClip(m_aAnimationOut.name, m_sAnimationOutSound, OnPlayOutCompleted)); 
		}
		else
		{
			OnPlayOutCompleted();
		}
	}

	private void OnPlayOutCompleted()
	{
		gameObject.SetActive(false);
	}

	public void PlayIdle()
	{
		if (gameObject.activeInHierarchy == false)
		{
			return;
		}

		if (m_aAnimationIdle != null)
		{
			// Unlike PlayIn and PlayOut, this does not stop running coroutines, so a pending in or
			// out completion still fires.
			StartCoroutine(PlayClip(m_aAnimationIdle.name, m_sAnimationIdleSound));
		}
	}

	private System.Collections.IEnumerator PlayClip(string sClipName, string sSoundName, System.Action onComplete = null)
	{
		AnimationState animState = m_oAnimator[sClipName];
		m_oAnimator.Play(sClipName);
		// Sample applies the clip's first frame immediately, so there is no one-frame flash of the
		// previous pose.
		m_oAnimator.Sample();

		if (string.IsNullOrEmpty(sSoundName) == false)
		{
			AudioManager.PlaySound(sSoundName, transform.position);	
		}
		
		bool bPlaying = true;
		float fTimeElapsed = 0.0f;
		while (bPlaying == true)
		{
			// Unscaled time keeps the wait going when the game is paused with a zero time scale.
			fTimeElapsed += Time.unscaledDeltaTime;
			// The check comes before the yield, so completion fires one frame after the elapsed
			// time reaches the clip length; for example, a 0.5 s clip at 60 fps completes after
			// about 31 frames.
			if (fTimeElapsed >= animState.length)
			{
				bPlaying = false;
			}
			yield return new WaitForEndOfFrame();
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

	public bool IsPlaying { get { return m_oAnimator.isPlaying; } }
}
