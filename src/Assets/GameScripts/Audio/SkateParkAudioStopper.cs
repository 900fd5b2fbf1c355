/*
 * Stops a linked SkateParkAudio loop when a tramp enters this object's own trigger, using a
 * TriggeredByTramp component added in Awake and subscribed only while enabled.
 */
using UnityEngine;

public class SkateParkAudioStopper : MonoBehaviour
{
    [SerializeField]
    private SkateParkAudio m_oSkateParkAudio = null;

    TriggeredByTramp m_oTriggeredByTramp = null;

    protected void Awake()
    {
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
    }

    protected void OnEnable()
    {
        m_oTriggeredByTramp.OnTriggerTrampEnter += TrampEnter;
    }

    protected void OnDisable()
    {
        m_oTriggeredByTramp.OnTriggerTrampEnter -= TrampEnter;
    }

    private void TrampEnter()
    {
        m_oSkateParkAudio.StopSound();
    }
}
