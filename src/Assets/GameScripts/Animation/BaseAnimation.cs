/*
 * Frame-stepping base for sprite-style animations: Update accumulates time and, once a frame
 * interval of 1/FPS has passed, calls NextFrame or PreviousFrame depending on direction.
 * Subclasses render a frame index in ToFrame and set m_iFramesCount. At either end of the frame
 * range the loop type decides what happens: Loop wraps and counts down m_iLoopCount, NoLoop stops,
 * and PingPong flips direction. Play, PlayLoop and Stop all go through Reset, and the start, stop,
 * pause and resume events fire from the matching public methods.
 */
using UnityEngine;

namespace LantaRa
{
    public abstract class BaseAnimation : MonoBehaviour
    {
        #region Delegates

        public delegate void AnimEvent();
        public event AnimEvent OnAnimStart;
        public event AnimEvent OnAnimStop;
        public event AnimEvent OnAnimPause;
        public event AnimEvent OnAnimResume;

        #endregion

        #region Protected variables

        [SerializeField]
        protected bool m_bPlayAtStart;

        [SerializeField]
        protected int m_iFPS = 30;

        [SerializeField]
        protected AnimationLoopType m_eLoopType;
        /// <summary>
        /// -1 means loop forever; a positive value is the number of passes left, including the
        /// current one.
        /// </summary>
        protected int m_iLoopCount = -1;

        protected int m_iCurrentFrame = 0;
        protected int m_iFramesCount;

        protected float m_fTimeSinceLastFrame = 0.0f;
        protected float m_fTimeBetweenFrames;

        protected bool m_bPlay = false;
        protected bool m_bPaused = false;
        protected bool m_bReverse = false;

        #endregion

        #region Public abstract methods

        public abstract void ToFrame(int iFrame);

        #endregion

        #region Protected methods

        protected virtual void Awake()
        {
            // Computed once in Awake, so later changes to m_iFPS do not change playback speed; at
            // 30 FPS a frame advances about every 0.033 s.
            m_fTimeBetweenFrames = 1.0f / m_iFPS;
        }

        protected virtual void Start()
        {
            if(m_bPlayAtStart)
            {
                Play(m_eLoopType);
            }
        }

	    protected virtual void Update()
        {
            if(m_bPlay && !m_bPaused)
            {
                m_fTimeSinceLastFrame += Time.deltaTime;

                // At most one frame per Update: the leftover time is dropped rather than carried
                // over, so a slow frame never skips animation frames.
                if(m_fTimeSinceLastFrame >= m_fTimeBetweenFrames)
                {
                    if(m_bReverse)
                    {
                        PreviousFrame();
                    }
                    else
                    {
                        NextFrame();
                    }

                    m_fTimeSinceLastFrame = 0.0f;
                }
            }
	    }

        protected virtual void OnEnable()
        {
            // Re-enabling restarts from frame 0 and replays if m_bPlayAtStart is set, because
            // Unity calls Start only once on its own.
            Reset();
            Start();
        }

        protected virtual void OnDisable()
        {
            Reset();
        }

        protected virtual void OnDestroy()
        {
        }

        #endregion

        #region Public methods

        public virtual void Play(AnimationLoopType eLoopType)
        {
            // Reset clears the play flag, direction, frame and loop count, so Play always begins
            // forward from frame 0 with an infinite count; it leaves m_bPaused untouched.
            Reset();

            m_eLoopType = eLoopType;
            m_bPlay = true;

            if(OnAnimStart != null)
            {
                OnAnimStart();
            }
        }

        public virtual void Play()
        {
            Play(m_eLoopType);
        }

        public virtual void PlayLoop(int iLoops, bool bReverse = false)
        {
            // Zero or negative counts are refused; endless looping goes through
            // Play(AnimationLoopType.Loop) instead.
            if(iLoops <= 0)
            {
                Debug.LogError("For infinite loop use Play(AnimationLoopType.Loop) instead. Obj: "+gameObject.name);
                return;
            }

            // Play resets the count to -1 and the direction to forward, so both are set after it.
            Play(AnimationLoopType.Loop);
            m_iLoopCount = iLoops;
            m_bReverse = bReverse;
        }

        public virtual void Stop()
        {
            // Reset clears m_bPlay before OnAnimStop fires, so handlers see a stopped animation
            // and may start a new one.
            Reset();

            if(OnAnimStop != null)
            {
                OnAnimStop();
            }
        }

        public virtual void Pause()
        {
            // Pausing only halts Update's timer; the current frame and accumulated time are kept
            // for Resume.
            m_bPaused = true;

            if(OnAnimPause != null)
            {
                OnAnimPause();
            }
        }

        public virtual void Resume()
        {
            m_bPaused = false;

            if(OnAnimResume != null)
            {
                OnAnimResume();
            }
        }

        public virtual void NextFrame()
        {
            m_iCurrentFrame++;

            if(m_iCurrentFrame >= m_iFramesCount)
            {
                switch(m_eLoopType)
                {
                    case AnimationLoopType.Loop:
                        // With PlayLoop(2): at the first end 2 > 1, so it wraps and the count
                        // becomes 1; at the second end 1 fails the test and Stop fires. Mathf.Max
                        // keeps the infinite -1 from drifting lower.
                        if(m_iLoopCount < 0 || m_iLoopCount > 1)
                        {
                            m_iCurrentFrame = 0;
                            ToFrame(m_iCurrentFrame);
                            m_iLoopCount = Mathf.Max(-1, m_iLoopCount - 1);
                        }
                        else
                        {
                            Stop();
                        }
                        break;
                    case AnimationLoopType.NoLoop:
                        Stop();
                        break;
                    case AnimationLoopType.PingPong:
                        // PingPong turns at the last frame: the index is set to the last frame and
                        // then stepped back, so the second-to-last is shown next and the end frame
                        // is not repeated.
                        m_bReverse = true;
                        m_iCurrentFrame = m_iFramesCount - 1;
                        PreviousFrame();
                        break;
                    default :
                        Debug.LogError("BaseAnimation - m_eLoopType is not defined.");
                        break;
                }
            }
            else
            {
                ToFrame(m_iCurrentFrame);
            }
        }

        public virtual void PreviousFrame()
        {
            m_iCurrentFrame--;

            if(m_iCurrentFrame < 0)
            {
                switch(m_eLoopType)
                {
                    case AnimationLoopType.Loop:
                        if(m_iLoopCount < 0 || m_iLoopCount > 1)
                        {
                            m_iCurrentFrame = m_iFramesCount - 1;
                            ToFrame(m_iCurrentFrame);
                            m_iLoopCount = Mathf.Max(-1, m_iLoopCount - 1);
                        }
                        else
                        {
                            Stop();
                        }
                        break;
                    case AnimationLoopType.NoLoop:
                        Stop();
                        break;
                    case AnimationLoopType.PingPong:
                        // Mirror of the forward turn: the next frame shown is 1, so frame 0
                        // appears once per bounce.
                        m_bReverse = false;
                        m_iCurrentFrame = 0;
                        NextFrame();
                        break;
                    default :
                        Debug.LogError("BaseAnimation - m_eLoopType is not defined.");
                        break;
                }
            }
            else
            {
                ToFrame(m_iCurrentFrame);
            }
        }

        /// <summary>
        /// Does not call ToFrame, so the displayed frame stays whatever it was until the next step.
        /// </summary>
        protected virtual void Reset()
        {
            m_bPlay = false;
            m_bReverse = false;
            m_iCurrentFrame = 0;
            m_fTimeSinceLastFrame = 0.0f;
            m_iLoopCount = -1;
        }

        #endregion

        #region Properties

        public bool IsPlaying { get { return m_bPlay; } }
        public bool IsPaused { get { return m_bPaused; } }
        public int CurrentFrame { get { return m_iCurrentFrame; } }
        public int FPS { get { return m_iFPS; } }
        public int FramesCount { get { return m_iFramesCount; } }

        #endregion
    }
}
