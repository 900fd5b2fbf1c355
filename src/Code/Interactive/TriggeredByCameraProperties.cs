using System;
using UnityEngine;

public class TriggeredByCameraProperties : TriggeredByColliderNoStay
{

	// EVENTS
    public event Action<CameraProperties> OnTriggerCameraPropertiesEnter;
    public event Action<CameraProperties> OnTriggerCameraPropertiesExit;


    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        CheckCollider(other, true);
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        CheckCollider(other, false);
    }

    public void CheckCollider(Collider other, bool bEnter)
    {
        CameraProperties oPec = other.gameObject.GetComponent<CameraProperties>(); 
        if (oPec != null)
        {
            if (bEnter)
            {
                if (OnTriggerCameraPropertiesEnter != null) OnTriggerCameraPropertiesEnter(oPec);
            }
            else
            {
                if (OnTriggerCameraPropertiesExit != null) OnTriggerCameraPropertiesExit(oPec);
            }
        }
    }

}
