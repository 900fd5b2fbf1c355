/*
 * Spins a set of transforms while rain hits them, winding the speed up and down. Each rain hit
 * drives the linked WaterMill and rearms a one-second timer. Update accelerates while that timer
 * runs and decelerates to a standstill afterwards, then rotates every transform about
 * m_fRotationAxis.
 */
using UnityEngine;

public class RainMillRotate : WaterSimplyRainCollision {

    private const float mk_fTimeBeforeStopRotation = 1.0f;

    [SerializeField]
    private WaterMill m_oWaterMill;

    [SerializeField]
    private Transform[] m_aoTransformToRotate;

    [SerializeField]
    private Vector3 m_fRotationAxis;

    [SerializeField]
    private float m_fMaxRotationSpeed;
    [SerializeField]
    private float m_fRotationAcceleration;
    [SerializeField]
    private float m_fRotationDeceleration;

    private float m_fTimeWithoutRain;
    private float m_fCurrentRotationSpeed;

    #region Unity Methods

    protected override void Update()
    {
        if (m_fTimeWithoutRain > 0.0f)
        {
            m_fTimeWithoutRain -= Time.deltaTime;
            if (m_fTimeWithoutRain <= 0.0f)
            {
                m_oWaterMill.Rotate(0.0f);
                m_fTimeWithoutRain = 0.0f;
            }

            m_fCurrentRotationSpeed += m_fRotationAcceleration * Time.deltaTime;
            m_fCurrentRotationSpeed = Mathf.Min(m_fMaxRotationSpeed, m_fCurrentRotationSpeed);
        }
        else
        {
            m_fCurrentRotationSpeed -= m_fRotationDeceleration * Time.deltaTime;
            // Unlike RainMillMove the speed floors at 0, so the transforms slow to a stop instead
            // of reversing.
            m_fCurrentRotationSpeed = Mathf.Max(0.0f, m_fCurrentRotationSpeed);
        }

        RotateComponents();
    }

    private void RotateComponents()
    {
        if(m_fCurrentRotationSpeed == 0.0f)
        {
            return;
        }

        for(int i = 0; i < m_aoTransformToRotate.Length; i++)
        {
            // Transform.Rotate with an axis turns by that many degrees in local space, e.g. speed
            // 90 for 0.5 s turns 45 degrees.
            m_aoTransformToRotate[i].Rotate(m_fRotationAxis, m_fCurrentRotationSpeed * Time.deltaTime);
        }
    }
    #endregion

    #region Collisions

    protected override void OnParticleCollision(GameObject other)
    {
        RotateCollision();
    }

    public override void CloudRainCollision(CloudState eCloudState)
    {
        RotateCollision();
    }

    private void RotateCollision()
    {
        // This uses the same 0.9 ratio as RainMillMove, and each hit restarts the one-second
        // timer.
        m_oWaterMill.Rotate(0.9f);
        m_fTimeWithoutRain = mk_fTimeBeforeStopRotation;
    }
    #endregion
}
