/*
 * Chooses an exit cinematic by which side of this object a given X lies on. An X strictly smaller
 * than this object's picks the left one, and an equal or larger X picks the right one. IsExitLeft
 * applies the same test.
 */
using UnityEngine;

public class LadderExitPoint : MonoBehaviour
{
    #region PUBLIC_VAR

    #endregion

    #region PRIVATE_VAR

    [SerializeField]
    private CinematicContainer m_oLeftCinematic;

    [SerializeField]
    private CinematicContainer m_oRightCinematic;

    #endregion

    void Start()
    {

    }

    void Update()
    {

    }

    public CinematicContainer GetExitCinematic( float fXPosition )
    {
        if ( fXPosition < transform.position.x )
        {
            return m_oLeftCinematic;
        }

        return m_oRightCinematic;
    }

    public bool IsExitLeft( float fXPosition )
    {
        if ( fXPosition < transform.position.x )
        {
            return true;
        }

        return false;
    }
}
