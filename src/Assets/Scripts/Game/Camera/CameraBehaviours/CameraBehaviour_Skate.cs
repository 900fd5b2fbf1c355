using UnityEngine;

public class CameraBehaviour_Skate : CameraBehaviour_Tramp
{
    protected override void CheckProperties(Vector3 vTarget)
    {
        Vector3 v3OffsetToUse = m_vDefaultOffset;

        //we check all the properties that track the skate the tramp is on
        //we will use the Offset of the skate and it's velocity to modify the position
        float fSkateVelocity = 0f;
        foreach (CameraProperties oProp in m_oCameraManager.Properties)
        {
            // Only properties whose Skate is the tramp's direct parent count. Each match pulls the
            // camera back on z by (|vx|+|vy|) times its multiplier: velocity (4,-3) at 1.0
            // subtracts 7.
            if (oProp.Skate != null && m_trTramp.parent != null && m_trTramp.parent.gameObject == oProp.Skate.gameObject )
            {
                //we add the velocity to know where it's heading ( if in x axis in is a negative velocity )
                fSkateVelocity += oProp.Skate.velocity.x;

                //we take the velocity and build the offset depending the distance to center
                v3OffsetToUse.z -= ( Mathf.Abs( oProp.Skate.velocity.x ) + Mathf.Abs( oProp.Skate.velocity.y ) ) * oProp.SkateSpeedDistanceMultiplier;
            }
        }

        //set the target
        m_vTarget = vTarget + v3OffsetToUse;

        //We check looking direction ( to avoid see what there still not created )
        if (fSkateVelocity < 0)
        {
            // A summed x velocity below zero mirrors the x offset, as for a left-facing tramp.
            m_vTarget.x = vTarget.x - v3OffsetToUse.x;
        }
    }
}
