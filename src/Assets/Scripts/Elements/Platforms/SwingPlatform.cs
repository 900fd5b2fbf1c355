/*
 * Simulates a swinging arm whose angle, m_fLastRotation, is pulled back toward zero by a
 * spring-like acceleration and slowed by friction. The angle rotates m_oArmBase about Z or X, and
 * the platform is moved onto the arm joint. Normally GPManager.OnRotationChanged sets the angle,
 * after which UpdateRotation lets it swing back to rest. With m_bIgnoreGravity it starts at
 * m_fInitialAngle and ignores those events. God mode freezes the swing unless gravity is ignored,
 * and each angle change is copied to the arm visuals.
 */
using UnityEngine;

public class SwingPlatform : Platform
{
    /// <summary>
    /// Largest difference between the current angle and a reported rotation that RotationChanged
    /// accepts.
    /// </summary>
    private const float mk_fMaxAngleDistance = 3.0f;

    [SerializeField]
    private Transform m_oArmBase;
    [SerializeField]
    private Transform m_oArmJoint;
    [SerializeField]
    private Transform m_oPlatform;

    [SerializeField]
    private Transform[] m_aoArmVisual;

    [SerializeField]
    private float m_fMaxAcceleration;
    /// <summary>
    /// Angle bound in degrees; it also scales the restoring force, so the full m_fMaxAcceleration
    /// applies at the limit.
    /// </summary>
    [SerializeField]
    private float m_fOscillationLimit;
    [SerializeField]
    private float m_fOscillationFriction;
    /// <summary>
    /// Speed magnitude at or below which a swing reaching zero is stopped at rest.
    /// </summary>
    [SerializeField]
    private float m_fMinSpeed;

    [SerializeField]
    private bool m_bIgnoreGravity;
    [SerializeField]
    private float m_fInitialAngle;

    [SerializeField]
    private bool m_bRotateOnZ = true;
    [SerializeField]
    private bool m_bRotateOnX = false;


    [SerializeField]
    private string m_sSoundToPlay = string.Empty;

    [SerializeField]
    private bool m_bDebug;

    /// <summary>
    /// Angular speed in degrees per second; its sign change marks a swing reversal.
    /// </summary>
    private float m_fCurrentSpeed;
    private float m_fLastRotation;
    private bool m_bNormalMode = true;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        m_fLastRotation = 0.0f;

        if (m_bIgnoreGravity)
        {
            if (m_oArmJoint != null)
            {
                // The joint is moved to the platform here, the reverse of UpdateRotation and
                // RotationChanged, which move the platform onto the joint.
                m_oArmJoint.position = m_oPlatform.position;
            }

            if (m_bRotateOnZ)
            {
                m_oArmBase.rotation = Quaternion.Euler(0.0f, 0.0f, m_fInitialAngle);
            }
            else if(m_bRotateOnX)
            {
                m_oArmBase.rotation = Quaternion.Euler(m_fInitialAngle, 0.0f, 0.0f);
            }
                
            m_fLastRotation = m_fInitialAngle;
            UpdateVisualRotation();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        GPManager.OnRotationChanged += RotationChanged;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GPManager.OnRotationChanged -= RotationChanged;
    }

    protected override void Update()
    {
        base.Update();

        if (Paused == false)
        {
            if (m_bNormalMode || m_bIgnoreGravity)
            {
                UpdateRotation();
                UpdateVisualRotation();
            }
        }
    }

    /// <summary>
    /// An angle of exactly zero means rest: nothing changes until RotationChanged or GameRestarted
    /// sets another angle.
    /// </summary>
    private void UpdateRotation()
    {
        if (m_fLastRotation != 0.0f && Paused == false)
        {
            // Friction pulls speed toward zero: it is added when speed is zero or negative and
            // subtracted when positive.
            float fFriction = m_fOscillationFriction * Time.deltaTime;

            if (m_fCurrentSpeed <= 0.0f)
            {
                m_fCurrentSpeed += fFriction;
                if (m_fLastRotation < 0.0f)
                {
                    // Acceleration is proportional to the angle: with limit 30, max acceleration
                    // 60 and angle 15, speed falls by 30 degrees per second every second.
                    m_fCurrentSpeed += m_fMaxAcceleration * (-m_fLastRotation / m_fOscillationLimit) * Time.deltaTime;
                }
                else
                {
                    m_fCurrentSpeed -= m_fMaxAcceleration * (m_fLastRotation / m_fOscillationLimit) * Time.deltaTime;
                }

                // A sign change of speed is a swing reversal, which plays the sound once.
                if (m_fCurrentSpeed > 0.0f)
                {
                    if (m_sSoundToPlay != string.Empty)
                    {
                        AudioManager.Play3DSoundAndFollow(m_sSoundToPlay, m_oPlatform);
                    }
                }
            }
            else
            {
                m_fCurrentSpeed -= fFriction;
                if (m_fLastRotation < 0.0f)
                {
                    m_fCurrentSpeed += m_fMaxAcceleration * (-m_fLastRotation / m_fOscillationLimit) * Time.deltaTime;
                }
                else
                {
                    m_fCurrentSpeed -= m_fMaxAcceleration * (m_fLastRotation / m_fOscillationLimit) * Time.deltaTime;
                }

                if (m_fCurrentSpeed <= 0.0f)
                {
                    if (m_sSoundToPlay != string.Empty)
                    {
                        AudioManager.Play3DSoundAndFollow(m_sSoundToPlay, m_oPlatform);
                    }
                }
            }

            if (m_fLastRotation < 0.0f)
            {
                m_fLastRotation += m_fCurrentSpeed * Time.deltaTime;
                // A slow swing that reaches or crosses zero snaps to rest; a faster one carries on
                // to the other side.
                if (m_fLastRotation >= 0.0f && Mathf.Abs(m_fCurrentSpeed) <= m_fMinSpeed)
                {
                    m_fLastRotation = 0.0f;
                }
            }
            else
            {
                m_fLastRotation += m_fCurrentSpeed * Time.deltaTime;
                if (m_fLastRotation <= 0.0f && Mathf.Abs(m_fCurrentSpeed) <= m_fMinSpeed)
                {
                    m_fLastRotation = 0.0f;
                }
            }
            m_fLastRotation = Mathf.Clamp(m_fLastRotation, -m_fOscillationLimit, m_fOscillationLimit);

            if (m_bRotateOnZ)
            {
                m_oArmBase.rotation = Quaternion.Euler(0.0f, 0.0f, m_fLastRotation);
            }
            else if (m_bRotateOnX)
            {
                m_oArmBase.rotation = Quaternion.Euler(m_fLastRotation, 0.0f, 0.0f);
            }
 
            if (m_oArmJoint != null)
            {
                m_oPlatform.position = m_oArmJoint.position;
            }
        }
    }

    private void RotationChanged(float _fNewRotation)
    {
        // Only small steps are applied: with the angle at 10, a report of 12 is used and 14 is
        // ignored. Any report is ignored when gravity is ignored, but reports still apply during
        // god mode.
        if (m_bIgnoreGravity == false && _fNewRotation != m_fLastRotation && Mathf.Abs(m_fLastRotation - _fNewRotation) < mk_fMaxAngleDistance)
        {
            _fNewRotation = Mathf.Clamp(_fNewRotation, -m_fOscillationLimit, m_fOscillationLimit);

            if (m_bRotateOnZ)
            {
                m_oArmBase.rotation = Quaternion.Euler(0.0f, 0.0f, _fNewRotation);
            }
            else if (m_bRotateOnX)
            {
                m_oArmBase.rotation = Quaternion.Euler(_fNewRotation, 0.0f, 0.0f);
            }
            

            if (m_oArmJoint != null)
            {
                m_oPlatform.position = m_oArmJoint.position;
            }

            m_fLastRotation = _fNewRotation;
            UpdateVisualRotation();
        }
    }

    private void UpdateVisualRotation()
    {
        // Visuals turn about Z unless only X rotation is selected, so with neither flag set they
        // still turn about Z while the arm base stays put.
        Quaternion qRot = Quaternion.Euler(0.0f, 0.0f, m_fLastRotation);

        if (m_bRotateOnZ == false && m_bRotateOnX)
        {
            qRot = Quaternion.Euler(m_fLastRotation, 0.0f, 0.0f);
        }

        for (int i = 0; i < m_aoArmVisual.Length; ++i)
        {
            m_aoArmVisual[i].rotation = qRot;
        }
    }

    /// <summary>
    /// Stops UpdateRotation in Update unless gravity is ignored.
    /// </summary>
    protected override void GodModeStarted()
    {
        m_bNormalMode = false;
    }

    protected override void GodModeFinished()
    {
        m_bNormalMode = true;
    }

    protected override void GameRestarted()
    {
        // Restores the start pose: the initial angle when gravity is ignored, otherwise rest.
        m_fLastRotation = m_bIgnoreGravity ? m_fInitialAngle : 0.0f; 

        if (m_bRotateOnZ)
        {
            m_oArmBase.rotation = Quaternion.Euler(0.0f, 0.0f, m_fLastRotation);
        }
        else if (m_bRotateOnX)
        {
            m_oArmBase.rotation = Quaternion.Euler(m_fLastRotation, 0.0f, 0.0f);
        }

        if (m_oArmJoint != null)
        {
            m_oPlatform.position = m_oArmJoint.position;
        }

        UpdateVisualRotation();
        m_bNormalMode = true;
    }

    protected override void SpawnPointFired()
    {
        base.SpawnPointFired();
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();
    }
}
