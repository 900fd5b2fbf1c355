// Stand-in of the iTween asset (Bob Berkebile's tweening library) for the game's scripts. Each tween is an iTween
// component added to the tweened GameObject; it runs through the engine's life cycle (Update with Time.deltaTime),
// computes MoveTo, RotateTo, ScaleTo, ValueTo and ShakePosition for real from the Hash arguments, and sends the
// onupdate and oncomplete messages. Paths are smooth curves through their points (Catmull-Rom).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running tween on a GameObject, and the static API that starts, stops, pauses and resumes tweens.
/// </summary>
public class iTween : MonoBehaviour
{
    #region Structs and enumerations
    /// <summary>
    /// Easing curves, with iTween's names.
    /// </summary>
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInQuart,
        easeOutQuart,
        easeInOutQuart,
        easeInQuint,
        easeOutQuint,
        easeInOutQuint,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInExpo,
        easeOutExpo,
        easeInOutExpo,
        easeInCirc,
        easeOutCirc,
        easeInOutCirc,
        linear,
        spring,
        easeInBounce,
        easeOutBounce,
        easeInOutBounce,
        easeInBack,
        easeOutBack,
        easeInOutBack,
        easeInElastic,
        easeOutElastic,
        easeInOutElastic,
        punch
    }

    /// <summary>
    /// What a tween changes.
    /// </summary>
    private enum TweenKind
    {
        Move,
        Rotate,
        Scale,
        Value,
        Shake
    }
    #endregion

    #region Attributes
    private const float mk_fDEFAULT_TIME = 1.0f;
    private const float mk_fEND_TOLERANCE = 0.0001f;
    private const EaseType mk_eDEFAULT_EASE = EaseType.easeOutExpo;

    /// <summary>
    /// Every tween started and not finished, for Pause() and Resume() without a target.
    /// </summary>
    private static readonly List<iTween> s_aoTweens = new List<iTween>();

    private TweenKind m_eKind;
    private Hashtable m_oArgs;
    private EaseType m_eEase = mk_eDEFAULT_EASE;
    private float m_fTime = mk_fDEFAULT_TIME;
    private float m_fDelayLeft;
    private float m_fElapsed;
    private bool m_bRunning;
    private bool m_bPaused;
    private bool m_bFinished;

    private object m_oFrom;
    private object m_oTo;
    private Vector3 m_v3From;
    private Vector3 m_v3To;
    private Vector3[] m_av3PathControls;
    private Vector3 m_v3ShakeAmount;
    private Vector3 m_v3ShakeOffset;

    private string m_sOnUpdate;
    private GameObject m_oOnUpdateTarget;
    private string m_sOnComplete;
    private GameObject m_oOnCompleteTarget;
    private object m_oOnCompleteParams;
    #endregion

    #region Static API
    static iTween()
    {
        Engine.Resetting += () => s_aoTweens.Clear();
    }

    /// <summary>
    /// Makes a Hashtable from name, value pairs.
    /// </summary>
    public static Hashtable Hash(params object[] aoArgs)
    {
        Hashtable oTable = new Hashtable(aoArgs.Length / 2);
        if (aoArgs.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < aoArgs.Length; i += 2)
        {
            oTable[aoArgs[i]] = aoArgs[i + 1];
        }
        return oTable;
    }

    /// <summary>
    /// Moves a GameObject to "position" (Vector3 or Transform) or along "path" (Transform[] or Vector3[]).
    /// </summary>
    public static void MoveTo(GameObject oTarget, Hashtable oArgs)
    {
        Launch(oTarget, oArgs, TweenKind.Move);
    }

    /// <summary>
    /// Rotates a GameObject to the Euler angles "rotation" (Vector3 or Transform).
    /// </summary>
    public static void RotateTo(GameObject oTarget, Hashtable oArgs)
    {
        Launch(oTarget, oArgs, TweenKind.Rotate);
    }

    /// <summary>
    /// Scales a GameObject to "scale" (Vector3 or Transform).
    /// </summary>
    public static void ScaleTo(GameObject oTarget, Hashtable oArgs)
    {
        Launch(oTarget, oArgs, TweenKind.Scale);
    }

    /// <summary>
    /// Eases a value from "from" to "to" (float, Vector2, Vector3 or Color) and sends it with "onupdate".
    /// </summary>
    public static void ValueTo(GameObject oTarget, Hashtable oArgs)
    {
        Launch(oTarget, oArgs, TweenKind.Value);
    }

    /// <summary>
    /// Shakes a GameObject's position by up to "amount", fading out over "time".
    /// </summary>
    public static void ShakePosition(GameObject oTarget, Hashtable oArgs)
    {
        Launch(oTarget, oArgs, TweenKind.Shake);
    }

    /// <summary>
    /// Stops and destroys every tween of a GameObject (no oncomplete is sent).
    /// </summary>
    public static void Stop(GameObject oTarget)
    {
        foreach (iTween oTween in TweensOf(oTarget))
        {
            oTween.Dispose();
        }
    }

    /// <summary>
    /// Pauses every tween of a GameObject.
    /// </summary>
    public static void Pause(GameObject oTarget)
    {
        foreach (iTween oTween in TweensOf(oTarget))
        {
            oTween.m_bPaused = true;
        }
    }

    /// <summary>
    /// Pauses every tween.
    /// </summary>
    public static void Pause()
    {
        foreach (iTween oTween in s_aoTweens.ToArray())
        {
            oTween.m_bPaused = true;
        }
    }

    /// <summary>
    /// Resumes every paused tween of a GameObject.
    /// </summary>
    public static void Resume(GameObject oTarget)
    {
        foreach (iTween oTween in TweensOf(oTarget))
        {
            oTween.m_bPaused = false;
        }
    }

    /// <summary>
    /// Resumes every paused tween.
    /// </summary>
    public static void Resume()
    {
        foreach (iTween oTween in s_aoTweens.ToArray())
        {
            oTween.m_bPaused = false;
        }
    }

    /// <summary>
    /// Puts a GameObject at a percentage (0 to 1) of the smooth path through the points.
    /// </summary>
    public static void PutOnPath(GameObject oTarget, Transform[] aoPath, float fPercent)
    {
        oTarget.transform.position = PointOnPath(aoPath, fPercent);
    }

    /// <summary>
    /// Puts a Transform at a percentage (0 to 1) of the smooth path through the points.
    /// </summary>
    public static void PutOnPath(Transform oTarget, Transform[] aoPath, float fPercent)
    {
        oTarget.position = PointOnPath(aoPath, fPercent);
    }

    /// <summary>
    /// The point at a percentage (0 to 1) of the smooth path through the transforms' positions.
    /// </summary>
    public static Vector3 PointOnPath(Transform[] aoPath, float fPercent)
    {
        return PointOnPath(Positions(aoPath), fPercent);
    }

    /// <summary>
    /// The point at a percentage (0 to 1) of the smooth path through the points.
    /// </summary>
    public static Vector3 PointOnPath(Vector3[] av3Path, float fPercent)
    {
        return Interpolate(ControlPoints(av3Path), fPercent);
    }

    /// <summary>
    /// Draws a path as editor gizmos: nothing is drawn here.
    /// </summary>
    public static void DrawPath(Transform[] aoPath)
    {
    }
    #endregion

    #region Launch and arguments
    private static void Launch(GameObject oTarget, Hashtable oArgs, TweenKind eKind)
    {
        if (oTarget == null)
        {
            Debug.LogError("iTween: the target GameObject is null");
            return;
        }
        Hashtable oClean = new Hashtable();
        if (oArgs != null)
        {
            foreach (DictionaryEntry oEntry in oArgs)
            {
                oClean[oEntry.Key.ToString().ToLowerInvariant()] = oEntry.Value;
            }
        }
        if (eKind != TweenKind.Value)
        {
            foreach (iTween oOld in TweensOf(oTarget))
            {
                if (oOld.m_eKind == eKind)
                {
                    oOld.Dispose();
                }
            }
        }

        iTween oTween = oTarget.AddComponent<iTween>();
        oTween.m_eKind = eKind;
        oTween.m_oArgs = oClean;
        oTween.m_fTime = oClean.ContainsKey("time") ? ToFloat(oClean["time"]) : mk_fDEFAULT_TIME;
        oTween.m_fDelayLeft = oClean.ContainsKey("delay") ? ToFloat(oClean["delay"]) : 0.0f;
        oTween.m_eEase = oClean.ContainsKey("easetype") ? ToEase(oClean["easetype"]) : mk_eDEFAULT_EASE;
        oTween.m_sOnUpdate = oClean["onupdate"] as string;
        oTween.m_oOnUpdateTarget = (oClean["onupdatetarget"] as GameObject) ?? oTarget;
        oTween.m_sOnComplete = oClean["oncomplete"] as string;
        oTween.m_oOnCompleteTarget = (oClean["oncompletetarget"] as GameObject) ?? oTarget;
        oTween.m_oOnCompleteParams = oClean["oncompleteparams"];
        if (eKind == TweenKind.Value)
        {
            oTween.m_oFrom = oClean["from"];
            oTween.m_oTo = oClean["to"];
        }
        s_aoTweens.Add(oTween);
    }

    private static List<iTween> TweensOf(GameObject oTarget)
    {
        List<iTween> aoResult = new List<iTween>();
        if (oTarget == null)
        {
            return aoResult;
        }
        foreach (Component oComponent in oTarget.m_aoComponents)
        {
            if (oComponent is iTween oTween && !oTween.m_bDestroyed && !oTween.m_bFinished)
            {
                aoResult.Add(oTween);
            }
        }
        return aoResult;
    }

    private static float ToFloat(object oValue)
    {
        return oValue == null ? 0.0f : Convert.ToSingle(oValue);
    }

    private static EaseType ToEase(object oValue)
    {
        if (oValue is EaseType eEase)
        {
            return eEase;
        }
        if (oValue is string sName && Enum.TryParse(sName, true, out EaseType eParsed))
        {
            return eParsed;
        }
        return mk_eDEFAULT_EASE;
    }

    private static Vector3[] Positions(Transform[] aoPath)
    {
        Vector3[] av3Points = new Vector3[aoPath.Length];
        for (int i = 0; i < aoPath.Length; ++i)
        {
            av3Points[i] = aoPath[i].position;
        }
        return av3Points;
    }

    /// <summary>
    /// A Vector3 argument given as a Vector3 or read from a Transform.
    /// </summary>
    private Vector3 TargetVector(string sKey, Func<Transform, Vector3> oFromTransform, Vector3 v3Default)
    {
        object oValue = m_oArgs[sKey];
        if (oValue is Vector3 v3Value)
        {
            return v3Value;
        }
        if (oValue is Transform oTransform)
        {
            return oFromTransform(oTransform);
        }
        return v3Default;
    }
    #endregion

    #region Life cycle
    private void Update()
    {
        if (m_bFinished || m_bPaused)
        {
            return;
        }
        float fDeltaTime = Time.deltaTime;
        if (!m_bRunning)
        {
            m_fDelayLeft -= fDeltaTime;
            if (m_fDelayLeft > 0.0f)
            {
                return;
            }
            fDeltaTime = -m_fDelayLeft;
            Begin();
            m_bRunning = true;
        }
        m_fElapsed += fDeltaTime;
        bool bDone = m_fElapsed >= m_fTime - mk_fEND_TOLERANCE;
        float fPercent = bDone ? 1.0f : m_fElapsed / m_fTime;
        object oValue = Apply(fPercent, bDone);
        if (m_sOnUpdate != null && m_oOnUpdateTarget != null)
        {
            m_oOnUpdateTarget.SendMessage(m_sOnUpdate, oValue, SendMessageOptions.DontRequireReceiver);
        }
        if (bDone)
        {
            Dispose();
            if (m_sOnComplete != null && m_oOnCompleteTarget != null)
            {
                m_oOnCompleteTarget.SendMessage(m_sOnComplete, m_oOnCompleteParams, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Takes the start values when the tween starts running (after its delay).
    /// </summary>
    private void Begin()
    {
        Transform oTransform = transform;
        switch (m_eKind)
        {
            case TweenKind.Move:
                m_v3From = oTransform.position;
                m_v3To = TargetVector("position", o => o.position, m_v3From);
                object oPath = m_oArgs["path"];
                Vector3[] av3Path = oPath is Transform[] aoPath ? Positions(aoPath) : oPath as Vector3[];
                if (av3Path != null && av3Path.Length > 0)
                {
                    Vector3[] av3Full = new Vector3[av3Path.Length + 1];
                    av3Full[0] = m_v3From;
                    Array.Copy(av3Path, 0, av3Full, 1, av3Path.Length);
                    m_av3PathControls = ControlPoints(av3Full);
                }
                break;
            case TweenKind.Rotate:
                m_v3From = oTransform.eulerAngles;
                m_v3To = TargetVector("rotation", o => o.eulerAngles, m_v3From);
                break;
            case TweenKind.Scale:
                m_v3From = oTransform.localScale;
                m_v3To = TargetVector("scale", o => o.localScale, m_v3From);
                break;
            case TweenKind.Shake:
                m_v3ShakeAmount = TargetVector("amount", o => o.position, Vector3.zero);
                m_v3ShakeOffset = Vector3.zero;
                break;
        }
    }

    /// <summary>
    /// Sets the tweened property at a percentage of the time; returns the value sent with onupdate.
    /// </summary>
    private object Apply(float fPercent, bool bDone)
    {
        float fEased = Ease(m_eEase, fPercent);
        Transform oTransform = transform;
        switch (m_eKind)
        {
            case TweenKind.Move:
                oTransform.position = m_av3PathControls != null ? Interpolate(m_av3PathControls, fEased) : LerpUnclamped(m_v3From, m_v3To, fEased);
                return null;
            case TweenKind.Rotate:
                oTransform.eulerAngles = new Vector3(
                    m_v3From.x + AngleStep(m_v3From.x, m_v3To.x) * fEased,
                    m_v3From.y + AngleStep(m_v3From.y, m_v3To.y) * fEased,
                    m_v3From.z + AngleStep(m_v3From.z, m_v3To.z) * fEased);
                return null;
            case TweenKind.Scale:
                oTransform.localScale = LerpUnclamped(m_v3From, m_v3To, fEased);
                return null;
            case TweenKind.Shake:
                Vector3 v3Offset = Vector3.zero;
                if (!bDone)
                {
                    float fFade = 1.0f - fPercent;
                    v3Offset = new Vector3(
                        UnityEngine.Random.Range(-m_v3ShakeAmount.x, m_v3ShakeAmount.x) * fFade,
                        UnityEngine.Random.Range(-m_v3ShakeAmount.y, m_v3ShakeAmount.y) * fFade,
                        UnityEngine.Random.Range(-m_v3ShakeAmount.z, m_v3ShakeAmount.z) * fFade);
                }
                oTransform.position = oTransform.position - m_v3ShakeOffset + v3Offset;
                m_v3ShakeOffset = v3Offset;
                return null;
            default:
                return LerpValue(m_oFrom, m_oTo, fEased);
        }
    }

    /// <summary>
    /// Ends the tween: it stops running and its component is destroyed. A shake gives its offset back.
    /// </summary>
    private void Dispose()
    {
        if (m_bFinished)
        {
            return;
        }
        m_bFinished = true;
        if (m_eKind == TweenKind.Shake && m_v3ShakeOffset != Vector3.zero && !m_bDestroyed)
        {
            transform.position = transform.position - m_v3ShakeOffset;
            m_v3ShakeOffset = Vector3.zero;
        }
        s_aoTweens.Remove(this);
        Destroy(this);
    }

    internal override void EngineDestroy()
    {
        m_bFinished = true;
        s_aoTweens.Remove(this);
    }
    #endregion

    #region Interpolation
    private static Vector3 LerpUnclamped(Vector3 v3A, Vector3 v3B, float fT)
    {
        return new Vector3(v3A.x + (v3B.x - v3A.x) * fT, v3A.y + (v3B.y - v3A.y) * fT, v3A.z + (v3B.z - v3A.z) * fT);
    }

    private static float LerpFloat(float fA, float fB, float fT)
    {
        return fA + (fB - fA) * fT;
    }

    /// <summary>
    /// Interpolates a ValueTo value: float (or any number), Vector2, Vector3 or Color.
    /// </summary>
    private static object LerpValue(object oFrom, object oTo, float fT)
    {
        if (oFrom is Vector3 v3From && oTo is Vector3 v3To)
        {
            return LerpUnclamped(v3From, v3To, fT);
        }
        if (oFrom is Vector2 v2From && oTo is Vector2 v2To)
        {
            return new Vector2(LerpFloat(v2From.x, v2To.x, fT), LerpFloat(v2From.y, v2To.y, fT));
        }
        if (oFrom is Color cFrom && oTo is Color cTo)
        {
            return new Color(LerpFloat(cFrom.r, cTo.r, fT), LerpFloat(cFrom.g, cTo.g, fT), LerpFloat(cFrom.b, cTo.b, fT), LerpFloat(cFrom.a, cTo.a, fT));
        }
        if (oFrom is IConvertible && oTo is IConvertible)
        {
            return LerpFloat(ToFloat(oFrom), ToFloat(oTo), fT);
        }
        Debug.LogError("iTween: ValueTo cannot tween from " + oFrom + " to " + oTo);
        return oTo;
    }

    /// <summary>
    /// The signed shortest turn from one angle to another, in degrees.
    /// </summary>
    private static float AngleStep(float fFrom, float fTo)
    {
        float fStep = (fTo - fFrom) % 360.0f;
        if (fStep > 180.0f)
        {
            fStep -= 360.0f;
        }
        else if (fStep < -180.0f)
        {
            fStep += 360.0f;
        }
        return fStep;
    }

    /// <summary>
    /// Points of a Catmull-Rom curve through the path: the path with one guide point added at each end
    /// (the neighbours across the join when the path is closed).
    /// </summary>
    private static Vector3[] ControlPoints(Vector3[] av3Path)
    {
        int iCount = av3Path.Length;
        if (iCount == 0)
        {
            throw new ArgumentException("iTween: a path needs at least one point");
        }
        Vector3[] av3Controls = new Vector3[iCount + 2];
        Array.Copy(av3Path, 0, av3Controls, 1, iCount);
        if (iCount == 1)
        {
            av3Controls[0] = av3Path[0];
            av3Controls[2] = av3Path[0];
        }
        else if (iCount > 2 && av3Path[0] == av3Path[iCount - 1])
        {
            av3Controls[0] = av3Path[iCount - 2];
            av3Controls[iCount + 1] = av3Path[1];
        }
        else
        {
            av3Controls[0] = av3Path[0] + (av3Path[0] - av3Path[1]);
            av3Controls[iCount + 1] = av3Path[iCount - 1] + (av3Path[iCount - 1] - av3Path[iCount - 2]);
        }
        return av3Controls;
    }

    /// <summary>
    /// The point at a fraction of the curve, each section taking an equal share of the fraction.
    /// </summary>
    private static Vector3 Interpolate(Vector3[] av3Controls, float fT)
    {
        int iSections = av3Controls.Length - 3;
        if (iSections < 1)
        {
            return av3Controls[1];
        }
        int iSection = Math.Min(Math.Max((int)Math.Floor(fT * iSections), 0), iSections - 1);
        float fU = fT * iSections - iSection;
        Vector3 v3A = av3Controls[iSection];
        Vector3 v3B = av3Controls[iSection + 1];
        Vector3 v3C = av3Controls[iSection + 2];
        Vector3 v3D = av3Controls[iSection + 3];
        float fU2 = fU * fU;
        float fU3 = fU2 * fU;
        return 0.5f * (2.0f * v3B
            + (v3C - v3A) * fU
            + (2.0f * v3A - 5.0f * v3B + 4.0f * v3C - v3D) * fU2
            + (3.0f * v3B - v3A - 3.0f * v3C + v3D) * fU3);
    }
    #endregion

    #region Easing
    /// <summary>
    /// The eased fraction (0 at the start, 1 at the end) for a fraction of the time.
    /// </summary>
    private static float Ease(EaseType eEase, float fT)
    {
        switch (eEase)
        {
            case EaseType.easeInQuad: return EaseIn(fT, 2);
            case EaseType.easeOutQuad: return EaseOut(fT, 2);
            case EaseType.easeInOutQuad: return EaseInOut(fT, 2);
            case EaseType.easeInCubic: return EaseIn(fT, 3);
            case EaseType.easeOutCubic: return EaseOut(fT, 3);
            case EaseType.easeInOutCubic: return EaseInOut(fT, 3);
            case EaseType.easeInQuart: return EaseIn(fT, 4);
            case EaseType.easeOutQuart: return EaseOut(fT, 4);
            case EaseType.easeInOutQuart: return EaseInOut(fT, 4);
            case EaseType.easeInQuint: return EaseIn(fT, 5);
            case EaseType.easeOutQuint: return EaseOut(fT, 5);
            case EaseType.easeInOutQuint: return EaseInOut(fT, 5);
            case EaseType.easeInSine: return 1.0f - (float)Math.Cos(fT * Math.PI / 2.0);
            case EaseType.easeOutSine: return (float)Math.Sin(fT * Math.PI / 2.0);
            case EaseType.easeInOutSine: return (1.0f - (float)Math.Cos(fT * Math.PI)) / 2.0f;
            case EaseType.easeInExpo: return fT <= 0.0f ? 0.0f : (float)Math.Pow(2.0, 10.0 * (fT - 1.0));
            case EaseType.easeOutExpo: return 1.0f - Ease(EaseType.easeInExpo, 1.0f - fT);
            case EaseType.easeInOutExpo: return InOut(EaseType.easeInExpo, fT);
            case EaseType.easeInCirc: return 1.0f - (float)Math.Sqrt(Math.Max(0.0, 1.0 - fT * fT));
            case EaseType.easeOutCirc: return 1.0f - Ease(EaseType.easeInCirc, 1.0f - fT);
            case EaseType.easeInOutCirc: return InOut(EaseType.easeInCirc, fT);
            case EaseType.spring: return 1.0f - (float)(Math.Cos(fT * Math.PI * 4.5) * Math.Exp(-6.0 * fT));
            case EaseType.easeOutBounce: return BounceOut(fT);
            case EaseType.easeInBounce: return 1.0f - BounceOut(1.0f - fT);
            case EaseType.easeInOutBounce: return InOut(EaseType.easeInBounce, fT);
            case EaseType.easeInBack: return fT * fT * (2.70158f * fT - 1.70158f);
            case EaseType.easeOutBack: return 1.0f - Ease(EaseType.easeInBack, 1.0f - fT);
            case EaseType.easeInOutBack: return InOut(EaseType.easeInBack, fT);
            case EaseType.easeInElastic: return 1.0f - Ease(EaseType.easeOutElastic, 1.0f - fT);
            case EaseType.easeOutElastic:
                return fT <= 0.0f || fT >= 1.0f ? fT : 1.0f + (float)(Math.Pow(2.0, -10.0 * fT) * Math.Sin((fT - 0.075) * 2.0 * Math.PI / 0.3));
            case EaseType.easeInOutElastic: return InOut(EaseType.easeInElastic, fT);
            case EaseType.punch: return (float)(Math.Sin(fT * Math.PI * 3.0) * (1.0 - fT));
            default: return fT;
        }
    }

    private static float EaseIn(float fT, int iPower)
    {
        return (float)Math.Pow(fT, iPower);
    }

    private static float EaseOut(float fT, int iPower)
    {
        return 1.0f - (float)Math.Pow(1.0f - fT, iPower);
    }

    private static float EaseInOut(float fT, int iPower)
    {
        return fT < 0.5f ? EaseIn(fT * 2.0f, iPower) / 2.0f : 1.0f - EaseIn((1.0f - fT) * 2.0f, iPower) / 2.0f;
    }

    /// <summary>
    /// The in-out curve made of an in curve on the first half and its mirror on the second.
    /// </summary>
    private static float InOut(EaseType eIn, float fT)
    {
        return fT < 0.5f ? Ease(eIn, fT * 2.0f) / 2.0f : 1.0f - Ease(eIn, (1.0f - fT) * 2.0f) / 2.0f;
    }

    private static float BounceOut(float fT)
    {
        const float kfN = 7.5625f;
        const float kfD = 2.75f;
        if (fT < 1.0f / kfD)
        {
            return kfN * fT * fT;
        }
        if (fT < 2.0f / kfD)
        {
            fT -= 1.5f / kfD;
            return kfN * fT * fT + 0.75f;
        }
        if (fT < 2.5f / kfD)
        {
            fT -= 2.25f / kfD;
            return kfN * fT * fT + 0.9375f;
        }
        fT -= 2.625f / kfD;
        return kfN * fT * fT + 0.984375f;
    }
    #endregion
}
