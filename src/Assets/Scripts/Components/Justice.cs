/*
 * Opens a gate once this object's Z rotation has stayed near level for a set time. Update runs
 * CheckBalancing until the gate opens. On confirmation the mask state returns to human, the gate
 * animation and a cinematic start, and a Timer plays the door sound after a delay. ResetComponent
 * re-arms the check.
 */
using UnityEngine;

public class Justice : GameComponent
{
    #region PUBLIC_VAR

    #endregion

    #region PRIVATE_VAR

    private const string mk_sDoorOpenSound = "sfx_objects_door_open";

    [SerializeField]
    private float m_fValidAngleTimeToConfirm = 3.0f;
    [SerializeField]
    private Animation m_oGate;
    [SerializeField]
    private float m_fToleranceAngle;
    [SerializeField]
    private Cinematic m_oCinematic;
    [SerializeField]
    private float m_fAudioDelay = 2.0f;

    private float m_fValidTimeElapsed;
    private bool m_bGateOpen;
    private Timer m_oAudioTimer;

    #endregion


    protected override void Awake()
    {
        base.Awake();
        m_oAudioTimer = gameObject.AddComponent<Timer>();
    }

    protected override void Update()
    {
        base.Update();

        if (!m_bGateOpen)
            CheckBalancing();
    }

    private void CheckBalancing()
    {
        float angle = transform.eulerAngles.z;
        // Euler Z lies between 0 and 360, so level is tested on both sides of 0. With a tolerance
        // of 5, angles of 3 and 357 both count, while 10 does not.
        if (angle < m_fToleranceAngle || angle > 360 - m_fToleranceAngle)
        {
            // Time adds up only while the object stays level; any frame outside the tolerance sets
            // it back to zero.
            m_fValidTimeElapsed += Time.deltaTime;
            if (m_fValidTimeElapsed > m_fValidAngleTimeToConfirm)
            {
                if (MaskManager.IsInGodState)
                    MaskManager.HumanState();

                m_oGate.Play();
                // Setting this stops Update from calling CheckBalancing, so the opening steps run
                // only once until a reset.
                m_bGateOpen = true;
                m_oCinematic.StartCinematic();
                m_oAudioTimer.Start(m_fAudioDelay, PlayAudio);
            }
        }
        else
        {
            m_fValidTimeElapsed = 0;
        }
    }

    private void PlayAudio()
    {
        AudioManager.Play3DSound(mk_sDoorOpenSound, m_oGate.transform);
    }

    public override void ResetComponent()
    {
        base.ResetComponent();
        m_fValidTimeElapsed = 0;
        m_bGateOpen = false;
    }
}
