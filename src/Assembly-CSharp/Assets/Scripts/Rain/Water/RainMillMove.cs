/*
 * Raises a transform while rain hits it and lets it sink once the rain stops. Each particle or
 * cloud-rain hit calls CollisionMove, which drives the linked WaterMill, starts the particle
 * effect and rearms a one-second rain timer. Update first turns the timer into a speed,
 * accelerating upward while it runs and decelerating toward a falling speed afterwards. It then
 * moves the transform within m_fYMinPosition to m_fYMaxPosition and exposes the height as
 * MoveRatio.
 */
using UnityEngine;

public class RainMillMove : WaterSimplyRainCollision {

    /// <summary>
    /// Seconds without rain before 0 is passed to the mill and the speed starts to drop.
    /// </summary>
    private const float mk_fTimeBeforeStopMove = 1.0f;

    [SerializeField]
    private WaterMill m_oWaterMill;

    [SerializeField]
    private Transform m_oTransformToMove;

    [SerializeField]
    private ParticleSystem m_oParticle;

    [SerializeField]
    private float m_fYMaxSpeed;
    [SerializeField]
    private float m_fYAcceleration;
    [SerializeField]
    private float m_fYDeceleration;

    [SerializeField]
    private float m_fYMaxPosition;
    [SerializeField]
    private float m_fYMinPosition;

    private float m_fTimeWithoutRain;
    private float m_fCurrentSpeed;
    private float m_fMoveRatio;
    private bool m_bParticleActive;
    private float m_fMoveDistance;

    #region Unity Methods

    protected override void Start()
    {
        m_fMoveDistance = m_fYMaxPosition - m_fYMinPosition;
    }

    protected override void Update()
    {
        ComputeSpeed();
        ComputeMove();
    }

    private void ComputeSpeed()
    {
        // While the timer runs, speed grows by m_fYAcceleration per second, e.g. 2 over 0.5 s adds
        // 1, capped at m_fYMaxSpeed.
        if(m_fTimeWithoutRain > 0.0f)
        {
            m_fTimeWithoutRain -= Time.deltaTime;
            if(m_fTimeWithoutRain <= 0.0f)
            {
                // The mill receives 0 only once, on the frame the timer runs out.
                m_oWaterMill.Rotate(0.0f);
                m_fTimeWithoutRain = 0.0f;
            }

            m_fCurrentSpeed += m_fYAcceleration * Time.deltaTime;
            m_fCurrentSpeed = Mathf.Min(m_fYMaxSpeed, m_fCurrentSpeed);
        }
        else
        {
            // Without rain the speed keeps dropping past zero, so the transform sinks; the floor
            // is the negative of m_fYMaxSpeed.
            m_fCurrentSpeed -= m_fYDeceleration * Time.deltaTime;
            m_fCurrentSpeed = Mathf.Max(-m_fYMaxSpeed, m_fCurrentSpeed);
        }
    }

    private void ComputeMove()
    {
        if(m_fCurrentSpeed == 0.0f)
        {
            return;
        }

        Vector3 vPosition = m_oTransformToMove.position;
        vPosition.y += m_fCurrentSpeed * Time.deltaTime;

        // At the bottom the speed is zeroed and the particles stop; deceleration pulls the speed
        // negative again on the next frame and this clamp catches it each time.
        if(m_fCurrentSpeed < 0.0f && vPosition.y < m_fYMinPosition)
        {
            vPosition.y = m_fYMinPosition;
            m_fCurrentSpeed = 0.0f;
            if(m_bParticleActive && m_oParticle != null)
            {
                m_bParticleActive = false;
                m_oParticle.Stop();
            }
        }
        else if(m_fCurrentSpeed > 0.0f && vPosition.y > m_fYMaxPosition)
        {
            // At the top the speed is zeroed, but a running rain timer accelerates it again on the
            // next frame, so the transform stays pinned at the max.
            vPosition.y = m_fYMaxPosition;
            m_fCurrentSpeed = 0.0f;
        }

        // e.g. min 2, max 6 and y 3 give (3 - 2) / 4 = 0.25; the value only changes on frames
        // where the speed is nonzero.
        m_fMoveRatio = (vPosition.y - m_fYMinPosition) / m_fMoveDistance;
        m_oTransformToMove.position = vPosition;
    }
    #endregion

    #region Collisions

    protected override void OnParticleCollision(GameObject other)
    {
        CollisionMove();
    }

    public override void CloudRainCollision(CloudState eCloudState)
    {
        CollisionMove();
    }

    private void CollisionMove()
    {
        // The 0.9 goes through WaterMill.RiftMoved like a rift ratio, so it only sets a nonzero
        // target if it lies within the mill's rift limits.
        m_oWaterMill.Rotate(0.9f);
        if(!m_bParticleActive && m_oParticle != null)
        {
            m_bParticleActive = true;
            m_oParticle.Play();
        }
        // Each hit rearms the full second, so steady rain keeps the timer above zero.
        m_fTimeWithoutRain = mk_fTimeBeforeStopMove;
    }
    #endregion

    public float MoveRatio
    {
        get
        {
            return m_fMoveRatio;
        }
    }
}
