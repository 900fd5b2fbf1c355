/*
 * Checks each point only on the frame it ends, reads the gesture's time, distance and direction,
 * and dispatches a flick when it was quick and long enough, handing the listeners the direction
 * instead of a position.
 */
using UnityEngine;

namespace LantaRa.InputSystem
{
    /// <summary>
    /// FLICK: a quick swipe released (long enough within Settings.FlickMaxTime); the event carries the swipe's
    /// normalised direction.
    /// </summary>
    public class FlickInputType : BaseInputType
    {
        #region Attributes, properties
        public override eInputType InputType
        {
            get { return eInputType.FLICK; }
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

                // Both limits are inclusive, so a gesture lasting exactly FlickMaxTime or covering
                // exactly FlickMinDistance still counts. A slower or shorter release sends
                // nothing.
                if (fTime <= Settings.FlickMaxTime && fDistance >= Settings.FlickMinDistance)
                {
                    Dispatch(oPointExtraData, v3Direction);
                }
            }
        }
        #endregion
    }
}
