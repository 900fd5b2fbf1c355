/*
 * Base for enemy states. SetupState, called by the controller on each entry, binds the shared
 * FSMEnemyData and then runs the subclass setup. ExitBegin drops the reference after the base exit
 * logic.
 */
using UnityEngine;

namespace PRIRALIX
{
    public abstract class FSMEnemyState : FSMActorState
    {
        #region INSPECTOR
        [Header("Base enemy state")]
        #endregion

        #region PROTECTED FIELDS
        protected FSMEnemyData m_oEnemyData;
        #endregion

        protected abstract void SetupStateInternal();

        public void SetupState(FSMEnemyData oEnemyData)
        {
            SetupBaseState(oEnemyData);
            
            m_oEnemyData = m_oBaseData as FSMEnemyData;

            SetupStateInternal();
        }

        public override void ExitBegin()
        {
            base.ExitBegin();

            m_oEnemyData = null;
        }
    }
}
