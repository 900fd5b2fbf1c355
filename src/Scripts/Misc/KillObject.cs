/*
 * Kills the player character when it touches this object. Awake adds a trigger helper component,
 * and OnEnable and OnDisable hook and unhook its enter and per-frame stay events. Both events
 * route to CheckKill, which subclasses such as PulleyKillObject override to react before the kill.
 */
using UnityEngine;
/// <summary>
/// Class to define a killing object
/// </summary>
public class KillObject : BaseComponent
{
    [SerializeField]
    private   bool                     m_bDieForHeight;
    [SerializeField]
    protected bool                     m_oOnlyNotJumping = false; //to kill only if the protagonist is not jumping
    [SerializeField]
    private   string                   m_sKillSound;
    [SerializeField]
    private   Transform                m_tSoundPosition;
    private TriggeredByTrampWithStay   m_oTriggeredByTramp;
    //--------------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        // Unity runs Awake before OnEnable, so the helper exists when its events are subscribed.
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTrampWithStay>();
    } 
    //--------------------------------------------------------------------------------------
    protected override void OnEnable()
    {
        m_oTriggeredByTramp.OnTriggerTrampEnter  += TriggerTrampEnter;
        m_oTriggeredByTramp.OnTriggerTrampUpdate += TriggerTrampStay;
    }
    //--------------------------------------------------------------------------------------
    protected override void OnDisable()
    {
            m_oTriggeredByTramp.OnTriggerTrampEnter  -= TriggerTrampEnter;
            m_oTriggeredByTramp.OnTriggerTrampUpdate -= TriggerTrampStay;
    }
    //--------------------------------------------------------------------------------------
    protected virtual void TriggerTrampEnter()
    {
        CheckKill();
    }
    //--------------------------------------------------------------------------------------
    protected virtual void TriggerTrampStay()
    {
        CheckKill();
    }
    //--------------------------------------------------------------------------------------
    protected virtual void CheckKill()
    {
        if (!TrampController.IsDead)
        {
            // With m_oOnlyNotJumping set, a jumping character is spared; the stay event retries
            // every frame while it remains inside.
            if (!m_oOnlyNotJumping || !TrampController.IsJumping())
            {
                TrampController.Die(m_bDieForHeight);
                // The sound plays only when a name is given and a position transform is assigned.
                if (m_sKillSound != string.Empty && m_tSoundPosition != null)
                {
                    AudioManager.Play3DSoundAtPosition(m_sKillSound, m_tSoundPosition.position);
                }
            }
        }
    }
}
