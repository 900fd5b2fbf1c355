/*
 * Marks an area above a ladder and exposes the ladder it belongs to through ReferenceLadder.
 */
using UnityEngine;

public class LadderTopArea : MonoBehaviour
{
    #region PUBLIC_VAR

    #endregion

    #region PRIVATE_VAR
#pragma warning disable 0649
    [SerializeField]
    private Ladder m_oLadder;
#pragma warning restore 0649
    #endregion

    #region Properties

    public Ladder ReferenceLadder
    {
        get
        {
            return m_oLadder;
        }
    }

    #endregion
}
