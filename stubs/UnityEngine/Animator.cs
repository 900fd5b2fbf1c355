// Stand-in of the Unity engine for the game's scripts: the Animator (Mecanim), its state info and the
// StateMachineBehaviours. The host declares each graph in code (AnimatorGraph: states with a length and their
// behaviours, transitions on triggers, bools, ints and floats, exit times, any-state transitions, animation
// events, a bone a clip moves) and gives it to an Animator as its runtimeAnimatorController. Each Animator gets its own copies of the
// behaviours, plays the graph over time on one layer with instant transitions, calls OnStateEnter (of the new
// state, then OnStateExit of the old one, as Unity does), OnStateUpdate, and sends the events by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    #region State info
    /// <summary>
    /// What a layer is playing: the state's hashes, its normalized time and length.
    /// </summary>
    public struct AnimatorStateInfo
    {
        private readonly int m_iFullPathHash;
        private readonly int m_iShortNameHash;
        private readonly float m_fNormalizedTime;
        private readonly float m_fLength;

        internal AnimatorStateInfo(int iFullPathHash, int iShortNameHash, float fNormalizedTime, float fLength)
        {
            m_iFullPathHash = iFullPathHash;
            m_iShortNameHash = iShortNameHash;
            m_fNormalizedTime = fNormalizedTime;
            m_fLength = fLength;
        }

        /// <summary>
        /// Hash of "Layer.State" (with the sub-state machines in the path).
        /// </summary>
        public int fullPathHash
        {
            get { return m_iFullPathHash; }
        }

        /// <summary>
        /// Time in the state in loops of its clip: the integer part counts the loops done.
        /// </summary>
        public float normalizedTime
        {
            get { return m_fNormalizedTime; }
        }

        /// <summary>
        /// Length of the state's clip in seconds.
        /// </summary>
        public float length
        {
            get { return m_fLength; }
        }

        /// <summary>
        /// Whether the state has this name, short ("Idle") or with its path ("Base Layer.Idle").
        /// </summary>
        public bool IsName(string sName)
        {
            int iHash = Animator.StringToHash(sName);
            return iHash == m_iFullPathHash || iHash == m_iShortNameHash;
        }
    }

    /// <summary>
    /// A clip that a layer is playing.
    /// </summary>
    public struct AnimatorClipInfo
    {
        private readonly AnimationClip m_oClip;

        internal AnimatorClipInfo(AnimationClip oClip)
        {
            m_oClip = oClip;
        }

        public AnimationClip clip
        {
            get { return m_oClip; }
        }
    }

    /// <summary>
    /// The transition a layer is in; transitions are instant here, so there is never one.
    /// </summary>
    public struct AnimatorTransitionInfo
    {
        private readonly int m_iNameHash;

        public int nameHash
        {
            get { return m_iNameHash; }
        }
    }
    #endregion

    #region Behaviours and controllers
    /// <summary>
    /// A script on a state (or sub-state machine) of an Animator graph; each Animator gets its own copy.
    /// </summary>
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        /// <summary>
        /// Called when a transition goes to a sub-state machine (not straight to one of its states).
        /// </summary>
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
        }

        /// <summary>
        /// The copy an Animator gets: serialized fields copied (arrays and lists as new ones), the rest as
        /// Unity's deserializer leaves them.
        /// </summary>
        internal StateMachineBehaviour CreateCopy()
        {
            StateMachineBehaviour oCopy = (StateMachineBehaviour)Activator.CreateInstance(GetType(), true);
            foreach (FieldInfo oField in Engine.SerializedFields(GetType()))
            {
                object oValue = oField.GetValue(this);
                if (oValue is Array aoArray)
                {
                    oValue = aoArray.Clone();
                }
                else if (oValue is IList && oField.FieldType.IsGenericType && oField.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    oValue = Activator.CreateInstance(oField.FieldType, oValue);
                }
                oField.SetValue(oCopy, oValue);
            }
            Engine.FillSerializedFields(oCopy, 0);
            oCopy.name = name;
            return oCopy;
        }
    }

    /// <summary>
    /// The graph asset an Animator plays.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// Host side: an Animator graph declared in code, one layer. The first state added is the default one.
    /// States may sit in sub-state machines by their path ("Idle.Idle1" is in the machine "Idle").
    /// </summary>
    public sealed class AnimatorGraph : RuntimeAnimatorController
    {
        #region Structs and enumerations
        internal enum ConditionMode
        {
            Trigger,
            If
        }

        /// <summary>
        /// A condition of a transition on a parameter; make them with AnimatorGraph.Trigger or If.
        /// </summary>
        public sealed class Condition
        {
            internal ConditionMode m_eMode;
            internal int m_iParameter;
        }

        internal sealed class Machine
        {
            public string m_sPath;
            public int m_iPathHash;
            public readonly List<StateMachineBehaviour> m_aoBehaviours = new List<StateMachineBehaviour>();
        }

        internal sealed class State
        {
            public string m_sPath;
            public int m_iFullPathHash;
            public int m_iShortNameHash;
            public float m_fLength;
            public AnimationClip m_oClip;
            public string m_sBone;
            public Vector3 m_v3BoneOffset;
            public readonly List<StateMachineBehaviour> m_aoBehaviours = new List<StateMachineBehaviour>();
            public readonly List<Transition> m_aoTransitions = new List<Transition>();
        }

        internal sealed class Transition
        {
            public State m_oTo;
            public Machine m_oToMachine;
            public float m_fExitTime = -1.0f;
            public bool m_bCanTransitionToSelf = true;
            public Condition[] m_aoConditions;
        }
        #endregion

        #region Attributes
        internal readonly string m_sLayerName;
        internal readonly List<State> m_aoStates = new List<State>();
        internal readonly List<Machine> m_aoMachines = new List<Machine>();
        internal readonly List<Transition> m_aoAnyStateTransitions = new List<Transition>();

        /// <summary>
        /// State (or sub-state machine) that the layer starts in; the first state added when not set.
        /// </summary>
        public string DefaultState { get; set; }
        #endregion

        /// <summary>
        /// A graph whose layer has that name (hashes of full paths are "Layer.State").
        /// </summary>
        public AnimatorGraph(string sLayerName = "Base Layer")
        {
            m_sLayerName = sLayerName;
        }

        #region Building
        /// <summary>
        /// Adds a state playing a clip of that length (named as the state's last path part); a length of 0 or less
        /// is an empty state (no clip, time runs as for 1 second).
        /// </summary>
        public AnimatorGraph AddState(string sPath, float fLength, bool bLoop, params StateMachineBehaviour[] aoBehaviours)
        {
            State oState = new State();
            oState.m_sPath = sPath;
            oState.m_iFullPathHash = Animator.StringToHash(m_sLayerName + "." + sPath);
            string sShortName = sPath.Substring(sPath.LastIndexOf('.') + 1);
            oState.m_iShortNameHash = Animator.StringToHash(sShortName);
            oState.m_fLength = fLength > 0.0f ? fLength : 1.0f;
            if (fLength > 0.0f)
            {
                oState.m_oClip = new AnimationClip();
                oState.m_oClip.name = sShortName;
                oState.m_oClip.m_fLength = fLength;
                oState.m_oClip.wrapMode = bLoop ? WrapMode.Loop : WrapMode.Once;
            }
            oState.m_aoBehaviours.AddRange(aoBehaviours);
            m_aoStates.Add(oState);
            return this;
        }

        /// <summary>
        /// Puts behaviours on a sub-state machine: they get the callbacks of all its states, and
        /// OnStateMachineEnter when a transition goes to the machine.
        /// </summary>
        public AnimatorGraph AddStateMachine(string sPath, params StateMachineBehaviour[] aoBehaviours)
        {
            GetMachine(sPath).m_aoBehaviours.AddRange(aoBehaviours);
            return this;
        }

        /// <summary>
        /// A transition taken as soon as all conditions hold.
        /// </summary>
        public AnimatorGraph AddTransition(string sFrom, string sTo, params Condition[] aoConditions)
        {
            return AddTransition(sFrom, sTo, -1.0f, aoConditions);
        }

        /// <summary>
        /// A transition with an exit time (normalized; below 1 it is checked on every loop): taken on the frame the
        /// state's time passes it, if all conditions hold then. A negative exit time means none.
        /// </summary>
        public AnimatorGraph AddTransition(string sFrom, string sTo, float fExitTime, params Condition[] aoConditions)
        {
            State oFrom = FindState(sFrom);
            if (oFrom == null)
            {
                throw new ArgumentException("AnimatorGraph has no state " + sFrom);
            }
            oFrom.m_aoTransitions.Add(MakeTransition(sTo, fExitTime, true, aoConditions));
            return this;
        }

        /// <summary>
        /// A transition from any state, checked before the current state's own ones.
        /// </summary>
        public AnimatorGraph AddAnyStateTransition(string sTo, params Condition[] aoConditions)
        {
            return AddAnyStateTransition(sTo, true, aoConditions);
        }

        public AnimatorGraph AddAnyStateTransition(string sTo, bool bCanTransitionToSelf, params Condition[] aoConditions)
        {
            m_aoAnyStateTransitions.Add(MakeTransition(sTo, -1.0f, bCanTransitionToSelf, aoConditions));
            return this;
        }

        /// <summary>
        /// A move the state's clip carries in a bone (a child transform by path, as the hips of a climb): the bone
        /// goes from its pose by a local offset over the clip, and is back in its pose in the next state.
        /// </summary>
        public AnimatorGraph AddBoneMotion(string sState, string sBone, Vector3 v3Offset)
        {
            State oState = FindState(sState);
            if (oState == null)
            {
                throw new ArgumentException("AnimatorGraph has no state named " + sState);
            }
            oState.m_sBone = sBone;
            oState.m_v3BoneOffset = v3Offset;
            return this;
        }

        /// <summary>
        /// An animation event on a state's clip: at fTime seconds into the clip (every loop), the function is sent
        /// by SendMessage to the Animator's GameObject, with the parameter if one is given.
        /// </summary>
        public AnimatorGraph AddEvent(string sState, float fTime, string sFunction, object oParameter = null)
        {
            State oState = FindState(sState);
            if (oState == null || oState.m_oClip == null)
            {
                throw new ArgumentException("AnimatorGraph has no state with a clip named " + sState);
            }
            oState.m_oClip.AddEvent(fTime, sFunction, oParameter);
            return this;
        }
        #endregion

        #region Conditions
        /// <summary>
        /// The trigger is set; taking the transition resets it.
        /// </summary>
        public static Condition Trigger(string sParameter)
        {
            return MakeCondition(ConditionMode.Trigger, sParameter);
        }

        /// <summary>
        /// The bool is true.
        /// </summary>
        public static Condition If(string sParameter)
        {
            return MakeCondition(ConditionMode.If, sParameter);
        }

        private static Condition MakeCondition(ConditionMode eMode, string sParameter)
        {
            return new Condition { m_eMode = eMode, m_iParameter = Animator.StringToHash(sParameter) };
        }
        #endregion

        #region Lookup
        internal State FindState(string sPath)
        {
            return m_aoStates.Find(o => o.m_sPath == sPath);
        }

        internal State FindState(int iHash)
        {
            return m_aoStates.Find(o => o.m_iFullPathHash == iHash) ?? m_aoStates.Find(o => o.m_iShortNameHash == iHash);
        }

        private Machine GetMachine(string sPath)
        {
            Machine oMachine = m_aoMachines.Find(o => o.m_sPath == sPath);
            if (oMachine == null)
            {
                oMachine = new Machine { m_sPath = sPath, m_iPathHash = Animator.StringToHash(m_sLayerName + "." + sPath) };
                m_aoMachines.Add(oMachine);
            }
            return oMachine;
        }

        /// <summary>
        /// The state a name leads to: the state itself, or the first state of a sub-state machine (with the machine).
        /// </summary>
        internal State Resolve(string sName, out Machine oMachine)
        {
            oMachine = null;
            State oState = FindState(sName);
            if (oState == null)
            {
                oState = m_aoStates.Find(o => o.m_sPath.StartsWith(sName + "."));
                if (oState != null)
                {
                    oMachine = GetMachine(sName);
                }
            }
            return oState;
        }

        /// <summary>
        /// The sub-state machines a state sits in, outermost first.
        /// </summary>
        internal List<Machine> MachinesOf(State oState)
        {
            List<Machine> aoResult = new List<Machine>();
            for (int i = oState.m_sPath.IndexOf('.'); i >= 0; i = oState.m_sPath.IndexOf('.', i + 1))
            {
                Machine oMachine = m_aoMachines.Find(o => o.m_sPath == oState.m_sPath.Substring(0, i));
                if (oMachine != null)
                {
                    aoResult.Add(oMachine);
                }
            }
            return aoResult;
        }

        private Transition MakeTransition(string sTo, float fExitTime, bool bCanTransitionToSelf, Condition[] aoConditions)
        {
            Transition oTransition = new Transition();
            oTransition.m_oTo = Resolve(sTo, out oTransition.m_oToMachine);
            if (oTransition.m_oTo == null)
            {
                throw new ArgumentException("AnimatorGraph has no state or state machine " + sTo);
            }
            oTransition.m_fExitTime = fExitTime;
            oTransition.m_bCanTransitionToSelf = bCanTransitionToSelf;
            oTransition.m_aoConditions = aoConditions ?? new Condition[0];
            return oTransition;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Plays an AnimatorGraph: parameters, the current state and its time, the behaviours' callbacks.
    /// </summary>
    public class Animator : Behaviour
    {
        #region Structs and enumerations
        /// <summary>
        /// What an Animator is doing; held by a readonly field so that Instantiate does not share it.
        /// </summary>
        private sealed class Playback
        {
            public AnimatorGraph m_oGraph;
            public readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> m_aoInstances = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
            public readonly List<StateMachineBehaviour> m_aoOrdered = new List<StateMachineBehaviour>();
            public readonly Dictionary<int, bool> m_abBools = new Dictionary<int, bool>();
            public readonly Dictionary<int, float> m_afFloats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> m_aiInts = new Dictionary<int, int>();
            public AnimatorGraph.State m_oCurrent;
            public AnimatorGraph.Machine m_oEntryMachine;
            public float m_fNormalizedTime;
            public bool m_bEntered;
            public bool m_bFresh;
            public AnimatorGraph.State m_oPending;
            public float m_fPendingTime;
            public Transform m_oBone;
            public Vector3 m_v3BonePose;
        }
        #endregion

        #region Attributes, properties
        private static readonly List<Animator> s_aoPlaying = new List<Animator>();

        private readonly Playback m_oPlayback = new Playback();

        private RuntimeAnimatorController m_oController;

        private float m_fSpeed = 1.0f;

        /// <summary>
        /// The graph played; the host sets an AnimatorGraph here.
        /// </summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_oController; }
            set
            {
                m_oController = value;
                if (m_bEnabledSent)
                {
                    Bind();
                }
            }
        }

        /// <summary>
        /// Playback speed multiplier.
        /// </summary>
        public float speed
        {
            get { return m_fSpeed; }
            set { m_fSpeed = value; }
        }
        #endregion

        static Animator()
        {
            Engine.AnimationStep += StepAll;
            Engine.Resetting += s_aoPlaying.Clear;
        }

        #region Parameters
        /// <summary>
        /// Unity's hash of a state or parameter name (CRC-32).
        /// </summary>
        public static int StringToHash(string name)
        {
            uint uCrc = 0xFFFFFFFFu;
            foreach (byte yByte in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                uCrc ^= yByte;
                for (int i = 0; i < 8; ++i)
                {
                    uCrc = (uCrc & 1u) != 0 ? (uCrc >> 1) ^ 0xEDB88320u : uCrc >> 1;
                }
            }
            return (int)~uCrc;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        /// <summary>
        /// Sets the trigger; it stays set until a transition uses it or ResetTrigger.
        /// </summary>
        public void SetTrigger(int id)
        {
            m_oPlayback.m_abBools[id] = true;
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            m_oPlayback.m_abBools[id] = false;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            m_oPlayback.m_abBools[id] = value;
        }

        public bool GetBool(int id)
        {
            return m_oPlayback.m_abBools.TryGetValue(id, out bool bValue) && bValue;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            m_oPlayback.m_afFloats[id] = value;
        }

        public float GetFloat(int id)
        {
            return m_oPlayback.m_afFloats.TryGetValue(id, out float fValue) ? fValue : 0.0f;
        }

        public void SetInteger(int id, int value)
        {
            m_oPlayback.m_aiInts[id] = value;
        }

        public int GetInteger(int id)
        {
            return m_oPlayback.m_aiInts.TryGetValue(id, out int iValue) ? iValue : 0;
        }
        #endregion

        #region State queries
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Bind();
            AnimatorGraph.State oState = m_oPlayback.m_oCurrent;
            return layerIndex == 0 && oState != null ? Info(oState) : default(AnimatorStateInfo);
        }

        /// <summary>
        /// Transitions are instant: there is no next state.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return default(AnimatorStateInfo);
        }

        /// <summary>
        /// Transitions are instant: never in one.
        /// </summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            return default(AnimatorTransitionInfo);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            Bind();
            AnimatorGraph.State oState = m_oPlayback.m_oCurrent;
            if (layerIndex != 0 || oState == null || oState.m_oClip == null)
            {
                return new AnimatorClipInfo[0];
            }
            return new AnimatorClipInfo[] { new AnimatorClipInfo(oState.m_oClip) };
        }

        /// <summary>
        /// This Animator's first behaviour of the type.
        /// </summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            Bind();
            foreach (StateMachineBehaviour oBehaviour in m_oPlayback.m_aoOrdered)
            {
                if (oBehaviour is T oFound)
                {
                    return oFound;
                }
            }
            return null;
        }

        /// <summary>
        /// This Animator's behaviours of the type.
        /// </summary>
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            Bind();
            List<T> aoResult = new List<T>();
            foreach (StateMachineBehaviour oBehaviour in m_oPlayback.m_aoOrdered)
            {
                if (oBehaviour is T oFound)
                {
                    aoResult.Add(oFound);
                }
            }
            return aoResult.ToArray();
        }
        #endregion

        #region Playing
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>
        /// Goes to the state (by full path or short name hash) on the next update; without a time, the current
        /// state goes on and another one starts at 0.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Bind();
            AnimatorGraph oGraph = m_oPlayback.m_oGraph;
            AnimatorGraph.State oState = oGraph != null ? oGraph.FindState(stateNameHash) : null;
            if (oState == null || layer > 0)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (oState == (m_oPlayback.m_oPending ?? m_oPlayback.m_oCurrent))
                {
                    return;
                }
                normalizedTime = 0.0f;
            }
            m_oPlayback.m_oPending = oState;
            m_oPlayback.m_fPendingTime = normalizedTime;
        }

        /// <summary>
        /// As Play: transitions are instant here.
        /// </summary>
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateHashName, layer, normalizedTimeOffset);
        }

        /// <summary>
        /// Evaluates the animator now, as if deltaTime had passed (times speed).
        /// </summary>
        public void Update(float deltaTime)
        {
            Advance(deltaTime * m_fSpeed);
        }
        #endregion

        #region Engine hooks
        internal override void EngineEnable()
        {
            s_aoPlaying.Add(this);
            Bind();
            Restart();
        }

        /// <summary>
        /// A disabled Animator forgets its state and parameters, as Unity's does.
        /// </summary>
        internal override void EngineDisable()
        {
            s_aoPlaying.Remove(this);
            m_oPlayback.m_abBools.Clear();
            m_oPlayback.m_afFloats.Clear();
            m_oPlayback.m_aiInts.Clear();
            m_oPlayback.m_bEntered = false;
            m_oPlayback.m_oPending = null;
        }

        internal override void EngineDestroy()
        {
            s_aoPlaying.Remove(this);
        }

        private static void StepAll(float fDeltaTime)
        {
            foreach (Animator oAnimator in s_aoPlaying.ToArray())
            {
                if (!oAnimator.m_bDestroyed && oAnimator.isActiveAndEnabled)
                {
                    oAnimator.Advance(fDeltaTime * oAnimator.m_fSpeed);
                }
            }
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Makes this Animator's behaviour copies when its graph changes; false when there is nothing to play.
        /// </summary>
        private bool Bind()
        {
            AnimatorGraph oGraph = m_oController as AnimatorGraph;
            if (oGraph != m_oPlayback.m_oGraph)
            {
                m_oPlayback.m_oGraph = oGraph;
                m_oPlayback.m_aoInstances.Clear();
                m_oPlayback.m_aoOrdered.Clear();
                m_oPlayback.m_abBools.Clear();
                m_oPlayback.m_afFloats.Clear();
                m_oPlayback.m_aiInts.Clear();
                if (oGraph != null)
                {
                    oGraph.m_aoStates.ForEach(o => BehavioursOf(o));
                    oGraph.m_aoMachines.ForEach(o => o.m_aoBehaviours.ForEach(oBehaviour => Instance(oBehaviour)));
                }
                Restart();
            }
            return oGraph != null && oGraph.m_aoStates.Count > 0;
        }

        /// <summary>
        /// Back to the default state; its OnStateEnter comes with the next update.
        /// </summary>
        private void Restart()
        {
            AnimatorGraph oGraph = m_oPlayback.m_oGraph;
            m_oPlayback.m_oCurrent = null;
            m_oPlayback.m_oEntryMachine = null;
            if (oGraph != null && oGraph.m_aoStates.Count > 0)
            {
                m_oPlayback.m_oCurrent = oGraph.DefaultState != null ? oGraph.Resolve(oGraph.DefaultState, out m_oPlayback.m_oEntryMachine) : null;
                m_oPlayback.m_oCurrent = m_oPlayback.m_oCurrent ?? oGraph.m_aoStates[0];
            }
            m_oPlayback.m_fNormalizedTime = 0.0f;
            m_oPlayback.m_bEntered = false;
            m_oPlayback.m_oPending = null;
        }

        private StateMachineBehaviour Instance(StateMachineBehaviour oTemplate)
        {
            if (!m_oPlayback.m_aoInstances.TryGetValue(oTemplate, out StateMachineBehaviour oInstance))
            {
                oInstance = oTemplate.CreateCopy();
                m_oPlayback.m_aoInstances[oTemplate] = oInstance;
                m_oPlayback.m_aoOrdered.Add(oInstance);
            }
            return oInstance;
        }

        /// <summary>
        /// This Animator's behaviours of a state: those of its sub-state machines first, then its own.
        /// </summary>
        private List<StateMachineBehaviour> BehavioursOf(AnimatorGraph.State oState)
        {
            List<StateMachineBehaviour> aoResult = new List<StateMachineBehaviour>();
            foreach (AnimatorGraph.Machine oMachine in m_oPlayback.m_oGraph.MachinesOf(oState))
            {
                oMachine.m_aoBehaviours.ForEach(o => aoResult.Add(Instance(o)));
            }
            oState.m_aoBehaviours.ForEach(o => aoResult.Add(Instance(o)));
            return aoResult;
        }

        private AnimatorStateInfo Info(AnimatorGraph.State oState)
        {
            return new AnimatorStateInfo(oState.m_iFullPathHash, oState.m_iShortNameHash, m_oPlayback.m_fNormalizedTime, oState.m_fLength);
        }

        /// <summary>
        /// One animation update: pending entry, time, events, OnStateUpdate, then at most one transition.
        /// </summary>
        private void Advance(float fDelta)
        {
            if (!Bind())
            {
                return;
            }
            Playback oPlayback = m_oPlayback;
            if (oPlayback.m_oPending != null)
            {
                AnimatorGraph.State oTarget = oPlayback.m_oPending;
                oPlayback.m_oPending = null;
                Enter(oTarget, null, oPlayback.m_fPendingTime);
            }
            else if (!oPlayback.m_bEntered)
            {
                Enter(oPlayback.m_oCurrent, oPlayback.m_oEntryMachine, oPlayback.m_fNormalizedTime);
            }
            AnimatorGraph.State oState = oPlayback.m_oCurrent;
            if (!oPlayback.m_bEntered || oPlayback.m_oPending != null)
            {
                return;
            }

            float fFrom = oPlayback.m_fNormalizedTime;
            float fTo = fFrom + fDelta / oState.m_fLength;
            bool bFresh = oPlayback.m_bFresh;
            oPlayback.m_fNormalizedTime = fTo;
            oPlayback.m_bFresh = false;
            MoveBone(oState, fTo);
            if (oState.m_oClip != null && fDelta > 0.0f)
            {
                oState.m_oClip.SendEvents(gameObject, fFrom * oState.m_fLength, fTo * oState.m_fLength, bFresh, oState.m_oClip.wrapMode == WrapMode.Loop);
            }
            if (oPlayback.m_oCurrent != oState || !oPlayback.m_bEntered)
            {
                return;
            }
            AnimatorStateInfo oInfo = Info(oState);
            foreach (StateMachineBehaviour oBehaviour in BehavioursOf(oState))
            {
                Call(() => oBehaviour.OnStateUpdate(this, oInfo, 0));
            }
            if (oPlayback.m_oCurrent != oState || !oPlayback.m_bEntered || oPlayback.m_oPending != null)
            {
                return;
            }

            AnimatorGraph.Transition oTransition = FindTransition(oPlayback.m_oGraph.m_aoAnyStateTransitions, oState, fFrom, fTo)
                ?? FindTransition(oState.m_aoTransitions, oState, fFrom, fTo);
            if (oTransition != null)
            {
                foreach (AnimatorGraph.Condition oCondition in oTransition.m_aoConditions)
                {
                    if (oCondition.m_eMode == AnimatorGraph.ConditionMode.Trigger)
                    {
                        oPlayback.m_abBools[oCondition.m_iParameter] = false;
                    }
                }
                Enter(oTransition.m_oTo, oTransition.m_oToMachine, 0.0f);
            }
        }

        /// <summary>
        /// Switches to a state: OnStateMachineEnter, OnStateEnter of the new state, then OnStateExit of the old one.
        /// </summary>
        private void Enter(AnimatorGraph.State oNext, AnimatorGraph.Machine oMachine, float fNormalizedTime)
        {
            Playback oPlayback = m_oPlayback;
            AnimatorGraph.State oPrevious = oPlayback.m_bEntered ? oPlayback.m_oCurrent : null;
            AnimatorStateInfo oPreviousInfo = oPrevious != null ? Info(oPrevious) : default(AnimatorStateInfo);
            oPlayback.m_oCurrent = oNext;
            oPlayback.m_oEntryMachine = null;
            oPlayback.m_fNormalizedTime = fNormalizedTime;
            oPlayback.m_bEntered = true;
            oPlayback.m_bFresh = true;
            if (oMachine != null)
            {
                foreach (StateMachineBehaviour oBehaviour in oMachine.m_aoBehaviours.ConvertAll(Instance))
                {
                    Call(() => oBehaviour.OnStateMachineEnter(this, oMachine.m_iPathHash));
                }
            }
            AnimatorStateInfo oInfo = Info(oNext);
            foreach (StateMachineBehaviour oBehaviour in BehavioursOf(oNext))
            {
                Call(() => oBehaviour.OnStateEnter(this, oInfo, 0));
            }
            if (oPrevious != null)
            {
                foreach (StateMachineBehaviour oBehaviour in BehavioursOf(oPrevious))
                {
                    Call(() => oBehaviour.OnStateExit(this, oPreviousInfo, 0));
                }
            }
            if (oPlayback.m_oBone != null)
            {
                oPlayback.m_oBone.localPosition = oPlayback.m_v3BonePose;
                oPlayback.m_oBone = null;
            }
        }

        /// <summary>
        /// Poses the bone that the state's clip moves, at the clip's time.
        /// </summary>
        private void MoveBone(AnimatorGraph.State oState, float fNormalizedTime)
        {
            Playback oPlayback = m_oPlayback;
            if (oState.m_sBone == null)
            {
                return;
            }
            if (oPlayback.m_oBone == null)
            {
                oPlayback.m_oBone = transform.Find(oState.m_sBone);
                if (oPlayback.m_oBone == null)
                {
                    return;
                }
                oPlayback.m_v3BonePose = oPlayback.m_oBone.localPosition;
            }
            oPlayback.m_oBone.localPosition = oPlayback.m_v3BonePose + oState.m_v3BoneOffset * Mathf.Clamp01(fNormalizedTime);
        }

        private AnimatorGraph.Transition FindTransition(List<AnimatorGraph.Transition> aoTransitions, AnimatorGraph.State oState, float fFrom, float fTo)
        {
            foreach (AnimatorGraph.Transition oTransition in aoTransitions)
            {
                if (oTransition.m_oTo == oState && !oTransition.m_bCanTransitionToSelf)
                {
                    continue;
                }
                if (oTransition.m_fExitTime < 0.0f && oTransition.m_aoConditions.Length == 0)
                {
                    continue;
                }
                if (oTransition.m_fExitTime >= 0.0f && !PassedExitTime(oTransition.m_fExitTime, fFrom, fTo))
                {
                    continue;
                }
                if (Array.TrueForAll(oTransition.m_aoConditions, Holds))
                {
                    return oTransition;
                }
            }
            return null;
        }

        /// <summary>
        /// Whether the time passed the exit time this update (below 1: in any loop).
        /// </summary>
        private static bool PassedExitTime(float fExitTime, float fFrom, float fTo)
        {
            if (fTo <= fFrom)
            {
                return false;
            }
            if (fExitTime >= 1.0f)
            {
                return fFrom < fExitTime && fExitTime <= fTo;
            }
            float fNext = fExitTime + Math.Max(0.0f, (float)Math.Floor(fFrom - fExitTime) + 1.0f);
            return fNext <= fTo;
        }

        private bool Holds(AnimatorGraph.Condition oCondition)
        {
            return GetBool(oCondition.m_iParameter);
        }

        /// <summary>
        /// Runs a behaviour callback; an exception is logged, as Unity does, and the animator goes on.
        /// </summary>
        private static void Call(Action oCallback)
        {
            try
            {
                oCallback();
            }
            catch (Exception oException)
            {
                Debug.LogException(oException);
            }
        }
        #endregion
    }
}
