/*
 * Adds rotation to the base camera transition. A CameraCustomTargetAction picks either a move-only
 * transition or a move plus an iTween rotation, run over the same time.
 */
using UnityEngine;

public class CameraBehaviour_Cinematic : CameraBehaviour
{
    protected Vector3 m_v3TargetRotation = Vector3.zero;
    
    public override void ActivateBehaviour()
    {
        enabled = true;
    }
    
    public void PlayTransition(CameraCustomTargetAction kData)
    {
        if (kData.Rotate)
        {
            PlayTransition(kData.Target, kData.TargetRotation, kData.TransitionTime, kData.Ease);
        }
        else
        {
            PlayTransition(kData.Target, kData.TransitionTime, kData.Ease);
        }
    }


    public virtual void PlayTransition(Vector3 vTarget, Vector3 v3TargetRot, float fTime, iTween.EaseType eEaseType)
    {
        // While a transition runs, the call is ignored, so a rotation never starts without its
        // matching position move.
        if (!m_bTransition)
        {
            m_v3TargetRotation = v3TargetRot;

            PlayTransition(vTarget, fTime, eEaseType);

            iTween.RotateTo(gameObject, iTween.Hash("rotation", m_v3TargetRotation, "time", fTime, "easetype", eEaseType));
        }
    }
}
