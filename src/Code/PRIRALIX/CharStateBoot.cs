/*
 * Hides the character's mesh when the state is set up. The state has no update or exit logic of
 * its own, so the mesh stays hidden until something else reactivates it.
 */
using UnityEngine;

/// <summary>
/// State for the character starting
/// </summary>

namespace PRIRALIX
{
    public class CharStateBoot : FSMCharState
    {
        //-----------------------------------------------------------------
        #region CONST
        private const string    mk_sState   = "CharBoot";
        #endregion

        //-----------------------------------------------------------------
        #region MEMBERS
        [SerializeField]
        private GameObject  m_oCharMesh = null;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_METHODS
        protected override void SetupStateType()
        {
            m_sState = mk_sState;
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, 
            ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            m_oCharMesh.SetActive(false);
        }
        #endregion
    }
}
