using UnityEngine;

public class CameraBehaviour_Human : CameraBehaviour_Tramp
{
    /// <summary>
    /// Like God mode, minus forced positions: averages every overriding Human offset, otherwise
    /// uses the default one.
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
                //if one overrides the offset, we aggregate it
                if (oProp.OverrideHumanOffset)
                {
                    iOffsetCounter++;
                    v3OffsetAccumulator += oProp.HumanOffset;
                }
            }

            //if we found any propert to modify the offset, we compute the average
            if (iOffsetCounter > 0)
            {
                v3OffsetToUse = v3OffsetAccumulator / iOffsetCounter;
            }
        }

        m_vTarget = vTarget + v3OffsetToUse;

        //We check looking direction ( to avoid see what there still not created )
        if (m_oTrampController != null && !m_oTrampController.GoingRight())
        {
            // Facing left mirrors only the x offset: tramp x 10 with offset x 3 puts the camera at
            // x 7, not 13. Without a controller, the right-facing offset is kept.
            m_vTarget.x = vTarget.x - v3OffsetToUse.x;
        }
    }
}
