/*
 * Gate that opens when an object on the tramp layer enters it and the KeyManager can spend the
 * needed keys. The opened state is saved under the scene name and door ID. On Start, a door
 * already saved as open snaps open and the owned key is placed at the key point. Checkpoint
 * restores leave this gate untouched.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GateKey : Gate {

    /// <summary>
    /// Save key format is the scene name, this text, then m_iDoorID.
    /// </summary>
    private const string mk_sGateKeySave = "_GateKey_";

    [SerializeField]
    private int m_iKeyNeeded = 1;
    [SerializeField]
    private LayerMask m_lmTrampLayer;
    [SerializeField]
    private GameObject m_oKeyPoint = null;
    [SerializeField]
    private string m_sSound_sfx_objects_door_open = "sfx_objects_door_open";

    private KeyManager m_oKeyManager = null;
    private TriggeredByLayerNoStay m_oTriggeredByTramp = null;
    [SerializeField]
    private int m_iDoorID;

    protected override void Awake() {
        base.Awake();
        
        m_oKeyManager = FindObjectOfType<KeyManager>();
        
        // The trigger component is added in Awake so OnEnable can subscribe to it.
        m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayerNoStay>();
        m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);
    }

    protected override void Start() {
        base.Start();

        // A stored 1 means this door was opened in an earlier session.
        if(LantaRa.SaveLoad.GetInt(SceneManager.GetActiveScene().name + mk_sGateKeySave + m_iDoorID, 0) == 1) {
            ImmediateOpenGate();
            Key oKey = m_oKeyManager.GetKeyOwned();
            if(oKey != null) {
                oKey.gameObject.transform.parent = m_oKeyPoint.transform.parent;
                oKey.gameObject.transform.localPosition = m_oKeyPoint.transform.localPosition;
                oKey.RenderAndActiveFXLoop();
            } else {
                Debug.LogError("GateKey already opened requested a key but none is owned");
            }
        }
    }

    protected override void PlayAnimationClip()
    {
        base.PlayAnimationClip();
        // The door sound plays only if the clip is actually playing after the base call.
        if (m_oAnimation.IsPlaying(m_oMoveGate.name))
        {
            AudioManager.Play3DSound(m_sSound_sfx_objects_door_open, transform);
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        m_oTriggeredByTramp.OnTriggerLayerEnter += TriggerTrampEnter;
    }

    protected override void OnDisable() {
        base.OnDisable();
        m_oTriggeredByTramp.OnTriggerLayerEnter -= TriggerTrampEnter;
    }

    /// <summary>
    /// Empty override, so a checkpoint restore does not close a door that keys have opened.
    /// </summary>
    protected override void RestoreLastSpawnPointState() {

    }

    private void TriggerTrampEnter(GameObject oTramp) {
        if (m_bOpenGate)
            return;

        // Keys are consumed and the save is written before the tramp interaction starts. The gate
        // is marked open here without calling OpenGate.
        if (m_oKeyManager.ConsumeKeys(m_iKeyNeeded)) {
            LantaRa.SaveLoad.SetInt(SceneManager.GetActiveScene().name + mk_sGateKeySave + m_iDoorID, 1);
            TrampController.InteractWithKey(m_oKeyPoint, m_oKeyManager.GetKeyOwned().gameObject, this);
            m_bOpenGate = true;
        }
    }
}
