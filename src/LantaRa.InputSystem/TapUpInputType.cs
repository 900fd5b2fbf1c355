/*
 * Dispatches TAPUP when a point ends within the tap time and distance limits in Settings, at the
 * release position.
 */
using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// TAPUP: a press released quickly, near where it started (Settings.TapMaxTime, TapMaxDistance), at the
    /// release position.
    /// </summary>
    public class TapUpInputType : BaseInputType
    {
        #region Attributes, properties
        public override eInputType InputType
        {
            get { return eInputType.TAPUP; }
        }
        #endregion

        #region Public functions
        public override void ProcessInputType(PointExtraData oPointExtraData)
        {
            if (oPointExtraData.IsEnd)
            {
                float fDistance;
                float fTime;
                Vector3 v3Direction;
                oPointExtraData.GetGestureStatus(out fDistance, out fTime, out v3Direction);

                // Checked only on the end frame, and both limits are inclusive. With the default
                // settings, a release after 0.2 s and 0.03 of travel dispatches, while 0.4 s or
                // 0.05 does not.
                if (fTime <= Settings.TapMaxTime && fDistance <= Settings.TapMaxDistance)
                {
                    Dispatch(oPointExtraData, oPointExtraData.CurrentPosition);
                }
            }
        }
        #endregion
    }
}
