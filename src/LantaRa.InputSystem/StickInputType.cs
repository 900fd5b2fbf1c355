using System.Collections.Generic;
using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// STICK: the direction of a stick (the point's position, -1..1 on x and y), sent each frame while the stick
    /// is pushed out of Settings.StickSqrDeadZone and once more, as zero, when it comes back.
    /// </summary>
    public class StickInputType : BaseInputType
    {
        #region Attributes, properties
        private readonly HashSet<int> m_aiPushedSticks = new HashSet<int>();

        public override eInputType InputType
        {
            get { return eInputType.STICK; }
        }
        #endregion

        #region Public functions
        public override void ProcessInputType(PointExtraData oPointExtraData)
        {
            Vector3 v3Direction = oPointExtraData.CurrentPosition;

            if (v3Direction.sqrMagnitude > Settings.StickSqrDeadZone)
            {
                m_aiPushedSticks.Add(oPointExtraData.ID);
                Dispatch(oPointExtraData, v3Direction);
            }
            else if (m_aiPushedSticks.Remove(oPointExtraData.ID))
            {
                Dispatch(oPointExtraData, Vector3.zero);
            }
        }
        #endregion
    }
}
