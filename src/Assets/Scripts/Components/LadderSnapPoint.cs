/*
 * Holds a path of transforms leading to a ladder, together with its travel and rotation timings.
 * It draws that path in the editor when selected and samples positions along it.
 */
using UnityEngine;

public class LadderSnapPoint : MonoBehaviour
{
    #region PUBLIC_VAR

    #endregion

    #region PRIVATE_VAR
#pragma warning disable 0649
    [SerializeField]
    private Transform[] m_aoPathToLadder;
    [SerializeField]
    private Transform m_oDebugTransform;
    [SerializeField]
    private float m_fLadderPathTime;
    [SerializeField]
    private float m_fStartRotationDelay;
    [SerializeField]
    private float m_fRotationTime;
#pragma warning restore 0649

    #endregion

    void Start()
    {
    }

    void Update()
    {
    }

    void OnDrawGizmosSelected()
    {
        // Nothing is drawn when the path is empty.
        if ( m_aoPathToLadder.Length > 0 )
            iTween.DrawPath( m_aoPathToLadder );
    }

    public Vector3 GetPosOnPath( float fRatio )
    {
        // iTween.PutOnPath moves m_oDebugTransform itself, so each call changes that transform's
        // position. A ratio of 0 gives the path start and 1 gives its end.
        iTween.PutOnPath( m_oDebugTransform, m_aoPathToLadder, fRatio );
        return m_oDebugTransform.position;
    }

    #region Properties

    public float PathExectutionTime
    {
        get
        {
            return m_fLadderPathTime;
        }
    }

    public float RotationDelay
    {
        get
        {
            return m_fStartRotationDelay;
        }
    }

    public float RotationTime
    {
        get
        {
            return m_fRotationTime;
        }
    }

    #endregion
}
