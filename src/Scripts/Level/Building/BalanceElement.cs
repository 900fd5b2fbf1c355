/*
 * Simulates a tilting scale beam with a Rigidbody. Callers report weights placed on either side,
 * which set a net signed mass and a constant torque. FixedUpdate applies that torque, clamps the
 * angle and drives a movement sound. ComputeMass runs before CheckMoveLimit in each step, so any
 * overshoot from the new torque is clamped in the same step. m_fLastAngle is written at the end of
 * FixedUpdate, so ComputeSound always compares against the angle from the previous physics step.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BalanceElement : BaseComponent {
    private const string mk_sScaleMoveSound = "sfx_objects_scale_move";
    private const float mk_fMinDistanceForMoveSound = 0.075f;
    private const float mk_fTimeForConfirmStop = 0.3f;

    [SerializeField]
    private bool m_bDebug;

    [SerializeField]
    private Renderer m_oBlanaceRenderer;

    [SerializeField]
    private AnimationCurve m_cMovementPitchValue;
    [SerializeField]
    private AnimationCurve m_cMovementVolume;
    

    /// <summary>
    /// Torque applied every physics step. Its z is the mass factor times the net mass, or ±1 while
    /// the net mass is zero.
    /// </summary>
    private Vector3 m_vTorque;
    [SerializeField]
    private float m_fMaxAngle = 45;
    [SerializeField]
    private float m_fMassTorqueFactor = 0.1f; //for 1 kg

    private Rigidbody m_oRigidBody;

    /// <summary>
    /// Net signed mass, left minus right: left weights add to it and right weights subtract from
    /// it, so equal loads give zero.
    /// </summary>
    private float m_fTotalMass;
    private float m_fLeftMass;
    private float m_fRightMass;

    private float m_fLastAngle;
    private float m_fLastAngleNotChangedElapsed;
    private PlaySoundResult m_oSoundResult;

    protected override void Start() {
        base.Start();
        m_oRigidBody = gameObject.GetComponent<Rigidbody>();
        m_fLastAngle = transform.rotation.eulerAngles.z;
    }

    private void CheckMoveLimit() {
        // Limit angle in Euler degrees on the side the beam currently leans. With m_fMaxAngle at
        // 45, z 50 gives 45 and z 300 gives 315.
        float fAbsoluteMax = transform.rotation.eulerAngles.z > 180 ? (360 - m_fMaxAngle) : m_fMaxAngle;
        if (m_oRigidBody.angularVelocity.z != 0) {
            if ((m_oRigidBody.angularVelocity.z < 0 && (transform.rotation.eulerAngles.z > 180 && transform.rotation.eulerAngles.z < fAbsoluteMax))
                || (m_oRigidBody.angularVelocity.z > 0 && (transform.rotation.eulerAngles.z < 180 && transform.rotation.eulerAngles.z > fAbsoluteMax))) {
                // Once the beam is past the limit while still rotating outward, the velocity is
                // zeroed and the rotation snapped to the limit, which also replaces any x and y
                // rotation.
                m_oRigidBody.angularVelocity = Vector3.zero;
                m_oRigidBody.rotation = Quaternion.Euler(0, 0, fAbsoluteMax);
            }
        }
    }


    private void ComputeSound() {
        // The looping sound starts once the angle changes by more than 0.075 degrees in one step.
        // It stops only after 0.3 s of accumulated stillness, so short pauses don't cut it off.
        if (Mathf.Abs(m_fLastAngle - transform.rotation.eulerAngles.z) > mk_fMinDistanceForMoveSound) {
            if (m_oSoundResult == null) {
                m_oSoundResult=AudioManager.PlaySound(mk_sScaleMoveSound, transform.position);
            }
            m_fLastAngleNotChangedElapsed = 0;
        }
        else if(m_oSoundResult!=null){
            if(m_fLastAngleNotChangedElapsed < mk_fTimeForConfirmStop){
                m_fLastAngleNotChangedElapsed += Time.deltaTime;
            }
            else{
                m_oSoundResult.ActingVariation.Stop();
                m_oSoundResult = null;
            }
        }
    }

    /// <summary>
    /// Overridden without calling base, so BaseComponent's enable and disable behaviour does not
    /// run for this component.
    /// </summary>
    protected override void OnEnable() { }
    protected override void OnDisable() { }

    private void ComputeMass() {
        // With no net mass, the beam is pushed back toward level by a unit torque while fDelta
        // exceeds 0.1. For z 40 and limit 45, fDelta is 1 - 5/45 ≈ 0.89, so torque -1 applies; for
        // z 2, fDelta is about 0.04 and no torque is added.
        if (m_fTotalMass == 0) {
            float fAbsoluteMax = transform.rotation.eulerAngles.z > 180 ? (360 - m_fMaxAngle) : m_fMaxAngle;

            float fDelta = 1 - Mathf.Abs(fAbsoluteMax - transform.rotation.eulerAngles.z) / fAbsoluteMax;
            if (fDelta > 0.1f) {
                if (transform.rotation.eulerAngles.z < 180) {
                    m_vTorque.z = -1;
                    m_oRigidBody.AddTorque(m_vTorque);
                }
                else {
                    m_vTorque.z = 1;
                    m_oRigidBody.AddTorque(m_vTorque);
                }
            }
        }
        else {
            m_oRigidBody.AddTorque(m_vTorque);
        }
    }

    private void FixedUpdate() {
        ComputeMass();
        CheckMoveLimit();
        // Sound is computed only while the beam is on screen; going off screen stops any playing
        // move sound at once.
        if (m_oBlanaceRenderer.isVisible) {
            ComputeSound();
        }
        else if(m_oSoundResult!=null){
            m_oSoundResult.ActingVariation.Stop();
            m_oSoundResult = null;
        }
        m_fLastAngle = transform.rotation.eulerAngles.z;
    }

    public override void ResetComponent() {
        base.ResetComponent();
        // Zeroing the net mass switches ComputeMass to its return-to-level path on the next
        // physics step.
        m_fTotalMass = 0;
        m_fLeftMass = 0;
        m_fRightMass = 0;
    }

    public void WeightOnLeftPlatform(float fWeight) {
        m_vTorque = Vector3.zero;
        m_fTotalMass+=fWeight;
        m_fLeftMass+=fWeight;
        m_vTorque.z = m_fMassTorqueFactor * m_fTotalMass;
    }

    public void WeightOnRightPlatform(float fWeight) {
        m_vTorque = Vector3.zero;
        m_fTotalMass-=fWeight;
        m_fRightMass+=fWeight;
        m_vTorque.z = m_fMassTorqueFactor * m_fTotalMass;
    }

    /// <summary>
    /// Overwrites the left total instead of adding to it, then recomputes the net mass and torque
    /// from both sides. For example, with right 2 and factor 0.1, ForceLeftMass(5) gives net 3 and
    /// torque z 0.3.
    /// </summary>
    public void ForceLeftMass(float fLeftMass) {
        m_vTorque = Vector3.zero;
        m_fLeftMass=fLeftMass;
        m_fTotalMass = m_fLeftMass - m_fRightMass;
        m_vTorque.z = m_fMassTorqueFactor * m_fTotalMass;
    }
    
    public void ForceRightMass(float fRightMass) {
        m_vTorque = Vector3.zero;
        m_fRightMass=fRightMass;
        m_fTotalMass = m_fLeftMass - m_fRightMass;
        m_vTorque.z = m_fMassTorqueFactor * m_fTotalMass;
    }
}
