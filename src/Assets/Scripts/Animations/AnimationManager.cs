/*
 * Keeps a name-to-AnimationElement registry for the elements on the same GameObject and treats at
 * most one of them as the current animation. Initialize runs each element's Initialize and
 * registers it, which may auto-play one. Play calls stop the previous element, start the new one
 * and reapply the stored flip state. Elements report back through AnimationLoopFinished and
 * AnimationFinished, which raise the public events and, with random play on, chain into the next
 * random animation. The speed set here scales every element's frame timing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class AnimationManager : MonoBehaviour {

	#region Events Handler
	public delegate void AnimationManagerEvent();

    public event AnimationManagerEvent OnAnimFinished;
    public event AnimationManagerEvent OnAnimLoopFinished;
    #endregion
    
    [SerializeField]
    private string m_sAutoPlayAnim = string.Empty;
    public float Speed { get { return m_fSpeed; } }
    [SerializeField]
    private bool m_bPlayRandomly = false;
    [SerializeField]
    private bool m_bInvertFlip = false;
    
    private float m_fSpeed = 1f;
    
    /// <summary>
    /// UVs passed to elements when flipped; set to the default quad UVs in Start or
    /// PlayRandomAnimation, or to the UVs given to FlipAnim.
    /// </summary>
    private Vector2[] m_av2UV = null;
    
    private Dictionary<string, AnimationElement> m_aoAnimations = new Dictionary<string, AnimationElement>();
    
    // used for playing the animations randomly
    private Dictionary<int, string> m_aoAnimationNames = new Dictionary<int, string>();
    /// <summary>
    /// m_aoAnimationNames maps registration order to names, so the random index from m_oRndUtils
    /// can select one.
    /// </summary>
    protected RandomUtils m_oRndUtils = new RandomUtils();
    
    private readonly Vector2[] m_kav2DefaultUV = { new Vector2(1, 1), new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, 0)};

	private AnimationElement m_oCurrentAnimation;
	private string m_sCurrentAnim = string.Empty;
    
    /// <summary>
    /// Holds the flip state actually applied to elements, already inverted when m_bInvertFlip is
    /// set.
    /// </summary>
    private bool m_bFlipped = false;
	private bool m_bRegistered = false;
	
	// Use this for initialization
	void Start () {
		
		if(!m_bRegistered)
		{
			Initialize();
			m_av2UV = m_kav2DefaultUV;
		}
		
		if (m_bPlayRandomly)
			PlayRandomAnimation();
	}
	
	public void StopAnimation()
	{
		if (m_oCurrentAnimation != null)
		{
			m_oCurrentAnimation.Stop();
			m_oCurrentAnimation = null;
		}
		m_sCurrentAnim = string.Empty;
	}
	
	public void PauseAnim()
	{
		if (m_oCurrentAnimation != null)
			m_oCurrentAnimation.Pause();
	}
	
	public void UnPauseAnim()
	{
		if (m_oCurrentAnimation != null)
			m_oCurrentAnimation.UnPause();
	}
	
    public void FlipAnim(bool bFlip)
    {
        FlipAnim(bFlip, m_kav2DefaultUV);
    }
	public void FlipAnim(bool bFlip, Vector2[] v2UV)
	{
        m_av2UV = v2UV;
	    if (m_oCurrentAnimation != null)
        {
	        // Elements are told only when the applied state changes. With m_bInvertFlip set,
	        // FlipAnim(true) applies false, and IsFlippedCurrentAnimation then reports true again.
	        if (m_bFlipped != (m_bInvertFlip ? !bFlip : bFlip))
                m_oCurrentAnimation.Flip(m_bInvertFlip ? !bFlip : bFlip, v2UV);
        }
        m_bFlipped = m_bInvertFlip ? !bFlip : bFlip;
	}
	
	public bool IsFlippedCurrentAnimation()
	{
		return m_bInvertFlip ? !m_bFlipped : m_bFlipped;
	}
	
	public void RegisterAnim(string sAnimName, AnimationElement oAnimation)
	{
		// A duplicate name keeps the first element; the auto-play check below still runs and would
		// play that first one.
		if (!m_aoAnimations.ContainsKey(sAnimName))
		{
	        m_aoAnimationNames.Add(m_aoAnimationNames.Count, sAnimName);
			m_aoAnimations.Add(sAnimName, oAnimation);
		}
		
		if (m_sAutoPlayAnim != string.Empty && m_sAutoPlayAnim == sAnimName)
			PlayAnimation(m_sAutoPlayAnim);
	}
	
	public void PlayAnimationOnPoseFrame(string sAnimName)
	{
		if (m_aoAnimations.ContainsKey(sAnimName))
		{
			if (m_oCurrentAnimation != null)
				m_oCurrentAnimation.Stop();

			// Shows a still frame: the element stays inactive, so later updates don't advance it.
			m_aoAnimations[sAnimName].GoToPoseFrame();
			m_oCurrentAnimation = m_aoAnimations[sAnimName];
			
			m_sCurrentAnim = sAnimName;
			m_oCurrentAnimation.Flip(m_bFlipped, m_av2UV);
		}
	}
	
	public void PlayAnimOnFrame(string sAnimName, int iFrame)
	{
		if (m_aoAnimations.ContainsKey(sAnimName))
		{
			if (m_oCurrentAnimation != null)
				m_oCurrentAnimation.Stop();
			
			m_aoAnimations[sAnimName].GoToFrame(iFrame);
			m_oCurrentAnimation = m_aoAnimations[sAnimName];
			
			m_sCurrentAnim = sAnimName;
			m_oCurrentAnimation.Flip(m_bFlipped, m_av2UV);
		}
	}
    
	private void Initialize()
	{
		// Collects elements only when nothing is registered yet. If RegisterAnim was called from
		// outside first, this block is skipped and m_bRegistered stays false, so each play call
		// repeats the check.
		if (m_aoAnimations.Count == 0)
        {
			AnimationElement[] aAnims = gameObject.GetComponents<AnimationElement>();
			foreach(AnimationElement oAnimation in aAnims)
			{
				oAnimation.Initialize();
            	RegisterAnim(oAnimation.AnimationName, oAnimation);
			}
			
			m_bRegistered = true;
			
            // The random helper is sized to the name count, and its result is used as a key into
            // m_aoAnimationNames.
            m_oRndUtils.SetRandomArray(m_aoAnimationNames.Count);
        }
	}
	
    #region Event Handler
    public void AnimationLoopFinished()
    {
        if (OnAnimLoopFinished != null)
            OnAnimLoopFinished();
    }
	
    public void AnimationFinished()
    {
        if (OnAnimFinished != null)
            OnAnimFinished();
		
		// With random play on, the next animation starts as soon as a non-looping one ends.
		if (m_bPlayRandomly)
            PlayRandomAnimation();
    }
    #endregion

	// play a random animation
    public void PlayRandomAnimation()
    {
		if(!m_bRegistered)
		{
			Initialize();
			m_av2UV = m_kav2DefaultUV;
		}
		
		int i = m_oRndUtils.GetNextRandom();
        // Forced, so the same animation can be drawn twice in a row and still restart.
        PlayAnimation(m_aoAnimationNames[i], true);
    }
	
	public void PlayAnimation(string sAnimName)
	{
		PlayAnimation(sAnimName, false);
	}
	
	public void PlayAnimation(string sAnimName, bool bForceAnim)
	{
		if(!m_bRegistered)
			Initialize();
		
		// Replaying the current name does nothing unless forced. The old element is stopped only
		// when it differs from the new one or the call is forced, then Play resets the new one
		// from the start.
		if (m_aoAnimations.ContainsKey(sAnimName) && (m_sCurrentAnim != sAnimName || bForceAnim))
		{
	        if (m_oCurrentAnimation != null)
			{
				if (m_oCurrentAnimation != m_aoAnimations[sAnimName] || bForceAnim)
					m_oCurrentAnimation.Stop();
			}
			
			m_aoAnimations[sAnimName].Play();
			m_oCurrentAnimation = m_aoAnimations[sAnimName];
			
			m_sCurrentAnim = sAnimName;
			// The stored flip state is applied to each newly started element so it matches the
			// previous one.
			m_oCurrentAnimation.Flip(m_bFlipped, m_av2UV);
		}
		else if (!m_aoAnimations.ContainsKey(sAnimName))
		{
			Debug.LogWarning("No animation with this name " + sAnimName);
		}
	}
    
    public void PlayAnimation(string sAnimName, float fSpeed)
    {
        // The speed stays set for later animations until ResetSpeed or SetSpeed changes it.
        m_fSpeed = fSpeed;
        PlayAnimation(sAnimName);       
    }
	
	public bool IsPlayingAnimation(string sAnimName)
	{
		if(m_aoAnimations.ContainsKey(sAnimName))
			return m_aoAnimations[sAnimName].IsPlaying();
		
		return false;
	}
	
	public int GetFirstFrame(string sAnimName)
	{
		if(m_aoAnimations.ContainsKey(sAnimName))
			return m_aoAnimations[sAnimName].m_iFirstFrameIndex;
		
		return 0;
	}
    
    public float GetFPS(string sAnimName)
    {
        if (m_aoAnimations.ContainsKey(sAnimName))
            return m_aoAnimations[sAnimName].GetFPS();
		
        return 0;
    }
	
	public int GetLastFrame(string sAnimName)
	{
		if(m_aoAnimations.ContainsKey(sAnimName))
			return m_aoAnimations[sAnimName].m_iLastFrameIndex;
		
		return 0;
	}
    
    public void ResetSpeed()
    {
        m_fSpeed = 1;
    }
    
    public void SetSpeed(float fSpeed)
    {
        m_fSpeed = fSpeed;
    }
	
	public bool HaveDifferentSpeed()
	{
		return m_fSpeed != 1;
	}
	
	public bool HasAnimation(string sAnimName)
	{
		return m_aoAnimations.ContainsKey(sAnimName);
	}
	
	/**

	 * This function returns the duration of the animation currently playing (taking into account its frame rate, last frame index and speed)

	 * @return (float) duration of the animation currently playing

	 */
	public float GetAnimDuration()
	{
		return GetAnimDuration(m_sCurrentAnim);
	}
	
	/**

	 * This function returns the duration of a specific animation  (taking into account its frame rate, last frame index and speed)

	 * @param (string) name of the animation to analyze

	 * @return (float) duration of the animation 

	 */
    public float GetAnimDuration(string sAnimName)
    {
        if (m_aoAnimations.ContainsKey(sAnimName))
            return (1f/m_aoAnimations[sAnimName].GetFPS() * (GetLastFrame(sAnimName)+1)) * m_fSpeed;
		
        return 0;
    }
	
	/**

	 * This function returns the name of the animation currently playing

	 * @return (string) name of the current anim

	 */
	public string GetCurrentAnimName()
	{
		return m_sCurrentAnim;
	}
}
