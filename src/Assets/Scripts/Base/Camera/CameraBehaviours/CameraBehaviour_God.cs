using UnityEngine;

public class CameraBehaviour_God : CameraBehaviour_Tramp
{
    /// <summary>
    /// A forced God position from any property wins outright, ignoring the tramp position and every
    /// offset.
    /// </summary>
    protected override void CheckProperties(Vector3 vTarget)
    {
        Vector3 v3OffsetToUse = m_vDefaultOffset;

        //we check the properties array
        if (m_oCameraManager.Properties.Count > 0)
        {
            //we will count how many properties waht to modify the vector position
            int iOffsetCounter = 0;

            //and compute the offset average of all them
            Vector3 v3OffsetAccumulator = Vector3.zero;
            foreach (CameraProperties oProp in m_oCameraManager.Properties)
            {
                //if one force to place in position, we do just that.
                if (oProp.OverrideGodPosition)
                {
                    m_vTarget = oProp.GodForcedPosition;
                    return;
                }

                //if not, lets see if one overrides the offset
                if (oProp.OverrideGodOffset)
                {
                    iOffsetCounter++;
                    v3OffsetAccumulator += oProp.GodOffset;
                }
            }

            //if we found any propert to modify the offset, we compute the average
            if (iOffsetCounter > 0)
            {
                // Offsets of all overriding properties are averaged: (0,2,-10) and (0,4,-20) give
                // (0,3,-15). With none, the default offset stays.
                v3OffsetToUse = v3OffsetAccumulator / iOffsetCounter;
            }
        }

        m_vTarget = vTarget + v3OffsetToUse;
    }
}
