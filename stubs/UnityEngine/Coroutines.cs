// Stand-in of the Unity engine for the game's scripts: coroutines and what they wait on
// (null, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, another coroutine, an AsyncOperation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of what a coroutine can wait on.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Waits the given scaled time.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_fSeconds;

        public WaitForSeconds(float fSeconds)
        {
            m_fSeconds = fSeconds;
        }
    }

    /// <summary>
    /// Waits the given unscaled time.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_fSeconds;

        public WaitForSecondsRealtime(float fSeconds)
        {
            m_fSeconds = fSeconds;
        }
    }

    /// <summary>
    /// Waits for the end of the frame.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Waits for the next fixed step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine; another coroutine can wait on it.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_oOwner;
        internal readonly Stack<IEnumerator> m_aoStack = new Stack<IEnumerator>();
        internal IEnumerator m_oRoot;
        internal string m_sMethod;
        internal object m_oWait;
        internal float m_fResumeTime;
        internal int m_iWaitFrame;
        internal bool m_bDone;
    }

    /// <summary>
    /// An operation that completes over frames (scene loading).
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_bDone;

        /// <summary>
        /// True once the operation has completed.
        /// </summary>
        public bool isDone
        {
            get { return m_bDone; }
        }

        /// <summary>
        /// 0 to 1; a scene load waiting for activation stops at 0.9.
        /// </summary>
        public float progress { get; internal set; }

        /// <summary>
        /// When false, a scene load waits before activating the scene.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>
        /// Priority, kept only.
        /// </summary>
        public int priority { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// A list of listeners invoked together.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> m_aoListeners = new List<UnityAction>();

        public void AddListener(UnityAction oCall)
        {
            m_aoListeners.Add(oCall);
        }

        public void Invoke()
        {
            foreach (UnityAction oCall in m_aoListeners.ToArray())
            {
                oCall();
            }
        }
    }

    /// <summary>
    /// A list of listeners of one argument invoked together.
    /// </summary>
    public abstract class UnityEvent<T0>
    {
        // Not readonly: a copy of the event (made by Instantiate) gets the listeners.
        private List<UnityAction<T0>> m_aoListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> oCall)
        {
            m_aoListeners.Add(oCall);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> oCall in m_aoListeners.ToArray())
            {
                oCall(arg0);
            }
        }
    }
}
