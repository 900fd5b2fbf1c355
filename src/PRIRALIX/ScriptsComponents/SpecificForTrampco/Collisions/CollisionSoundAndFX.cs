/*
 * On each collision, plays a named sound at this object's position, with volume and pitch read
 * from curves keyed by the squared relative velocity. When that squared speed passes a threshold
 * and no earlier instance of the effect is still active, it also spawns a one-shot effect. The
 * sound result and the effect index are kept so that restoring to the last spawn point can stop
 * both.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using LantaRa;

namespace PRIRALIX
{
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(Rigidbody))]
    public class CollisionSoundAndFX : BaseComponent 
    {
        [Header("Sound")]
        [Tooltip("Sound with loop")]
        [SerializeField]
        private string m_sSoundToTrigger;
        [Tooltip("Curve volume variation depending on square magnitude of relative velocity")]
        [SerializeField]
        private AnimationCurve m_cCollisionVolume;
        [Tooltip("Curve pitch variation depending on square magnitude of relative velocity")]
        [SerializeField]
        private AnimationCurve m_cCollisionPitchValue;
        [Tooltip("Enum of FX no loop to play and stop if it's moving")]
        [SerializeField]
        private SFXEnum m_eFX;
        [SerializeField]
        [Header("Debug")]
        private bool m_bDebug;

        private PlaySoundResult m_oSoundResult;
        [Tooltip("Set a threshold of relative velocity square magnitude to trigger FX")]
        [Header("FX")]
        [SerializeField]
        private float m_fThresholdRelativeVelocitySqrMagnitude = 5.0f;
        private int m_iFXIndex = -1;

        protected override void Awake()
        {
            base.Awake();
        }
        
        void OnCollisionEnter(Collision collision)
        {
           // An empty name skips the sound. Both curves take the squared speed, so a relative
           // speed of 3 is looked up at 9 on each curve.
           if( m_sSoundToTrigger != string.Empty )
           {
               m_oSoundResult = AudioManager.PlaySound(m_sSoundToTrigger,
                    transform.position,
                    m_cCollisionVolume.Evaluate(collision.relativeVelocity.sqrMagnitude),
                    m_cCollisionPitchValue.Evaluate(collision.relativeVelocity.sqrMagnitude));
           }

            // An index of -1 means no effect has played yet. Otherwise this returns while the
            // effect from an earlier collision is still active in the hierarchy, so quick repeated
            // contacts do not stack instances.
            if (m_iFXIndex != -1 && SFXManager.GetSFX(m_eFX, m_iFXIndex).activeInHierarchy)
                return;

            if (CheckFX())
            { 
               // The comparison is squared: with the default of 5, the relative speed must exceed
               // about 2.24.
               if (collision.relativeVelocity.sqrMagnitude > m_fThresholdRelativeVelocitySqrMagnitude)
               {
                   m_iFXIndex = SFXManager.Play(m_eFX, transform.position);
               }
            }
	    }
        
        protected override void RestoreLastSpawnPointState()
        {
            base.RestoreLastSpawnPointState();

            StopSound();
            StopFX();
        }

        private void StopSound()
        { 
            if(m_oSoundResult == null)
                return;

            // The sound is stopped by its name and this transform, not through the stored result,
            // which only records that something was played.
            AudioManager.Stop3DSound(m_sSoundToTrigger, transform);
            m_oSoundResult = null;
        }

        private void StopFX()
        {
            if(m_iFXIndex == -1)
                return;

            SFXManager.Stop(m_eFX, m_iFXIndex, true);
        }

        private bool CheckFX()
        {
            // COUNT and INVALID both count as "no effect chosen".
            return m_eFX != SFXEnum.COUNT && m_eFX != SFXEnum.INVALID;
        }
    }
}
