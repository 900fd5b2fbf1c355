/*
 * Places pooled Fruit objects on the spots in m_aoFruitsOnTree, feeds them rain growth and
 * respawns fallen ones. CloudRainCollision turns the cloud state into a per-frame step and passes
 * it to every active fruit. A falling fruit calls FruitFall, which queues its spot index and
 * starts that spot's timer. The timer runs RespawnFruit, which spawns at the oldest queued index,
 * tweens the fruit up from zero scale and activates it when the tween completes. Fading fruits
 * return through FruitDisactive. Restart and checkpoint restore return every fruit to the pool and
 * place fresh ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FruitTree : WaterSimplyRainCollision {

    [SerializeField]
    private float m_fRainGrowTime;
    [SerializeField]
    private float m_fRespawnGrowTime;
    [SerializeField]
    private float m_fScaleGrowRatio;
    [SerializeField]
    private float m_fFadeOutFruitTime;
    [SerializeField]
    private float m_fFruitTimeAfterFalling;
    [SerializeField]
    private GameObject[] m_aoFruitsOnTree;
    [SerializeField]
    private Fruit m_oFruit;
    [SerializeField]
    private int m_iPoolFruitCount = 10;
    [SerializeField]
    private float m_fTimeForRespawn = 10f;

    private GameObject m_oFruitPoolContainer;
    private Pool m_oFruitPool;
    /// <summary>
    /// Indices of fallen fruits in the order they fell. RespawnFruit takes the oldest first.
    /// </summary>
    private Queue<int> m_queFruitRespawnOrder = new Queue<int>();
    /// <summary>
    /// One timer per spot, keyed 0 to Length-1, so each spot's respawn countdown runs on its own.
    /// </summary>
    private Dictionary<int, Timer> m_dicRespawnTimers = new Dictionary<int, Timer>();
    /// <summary>
    /// Fruits on the tree or still falling or fading. FruitDisactive removes them.
    /// </summary>
    private List<Fruit> m_aoActiveFruits = new List<Fruit>();

    protected override void Awake() {
        base.Awake();
        // One respawn timer is created per spot, before any fruit can fall.
        for (int i = 0; i < m_aoFruitsOnTree.Length; ++i)
            m_dicRespawnTimers.Add(i, gameObject.AddComponent<Timer>());

        // The container parents idle pooled fruits under the tree with an identity local
        // transform.
        m_oFruitPoolContainer = new GameObject("FruitPoolContainer");
        m_oFruitPoolContainer.transform.parent = transform;
        m_oFruitPoolContainer.transform.localPosition = Vector3.zero;
        m_oFruitPoolContainer.transform.localScale = Vector3.one;
        m_oFruitPoolContainer.transform.localEulerAngles = Vector3.zero;
        m_oFruitPool = new Pool(m_oFruit.gameObject, m_iPoolFruitCount, m_oFruitPoolContainer.transform, false);
        SetFruitOnTree();

    }
    /// <summary>
    /// Empty override: particle hits do not grow fruit, and only CloudRainCollision does.
    /// </summary>
    protected override void OnParticleCollision(GameObject obj) {
    }

    public override void CloudRainCollision(CloudState eCloudState) {
        // Cloud states other than the three listed leave the step at zero.
        float fStep = 0;
        switch (eCloudState) {
            case CloudState.RAIN:
                // Example: an increment of 0.6 per second at 60 fps gives a step of 0.01 per
                // frame.
                fStep = (m_fRainIncrementPerSecond * Time.deltaTime);
                break;
            case CloudState.STORM:
                fStep = (m_fStormIncrementPerSecond * Time.deltaTime);
                break;
            case CloudState.THUNDERSTORM:
                fStep = (m_fThunderstormIncrementPerSecond * Time.deltaTime);
                break;
            default:
                break;
        }

        for (int i = 0; i < m_aoActiveFruits.Count; ++i)
            m_aoActiveFruits[i].FruitGrowCollision(fStep);
    }

    private void SetFruitOnTree() {
        if (m_aoFruitsOnTree != null) {
            for (int i = 0; i < m_aoFruitsOnTree.Length; ++i) {
                SpawnFruitOnTree(m_aoFruitsOnTree[i].transform, i, true);
            }
        }
    }

    private Fruit SpawnFruitOnTree(Transform oFruitOnTree, int iIndex, bool bActive) {
        // The pooled object is reparented to the spot and given a zero local position and rotation
        // and a scale of one before SetFruit runs.
        Fruit oFruitInPool = m_oFruitPool.GetNextElement().GetComponent<Fruit>();
        oFruitInPool.gameObject.SetActive(true);
        oFruitInPool.transform.parent = oFruitOnTree;
        // SetFruit sets the target to one, so a scale of one here means no growth until rain
        // arrives.
        oFruitInPool.transform.localScale = Vector3.one;
        oFruitInPool.transform.localPosition = Vector3.zero;
        oFruitInPool.transform.localEulerAngles = Vector3.zero;
        oFruitInPool.SetFruit(this, iIndex, bActive);
        m_aoActiveFruits.Add(oFruitInPool);
        return oFruitInPool;
    }

    /// <summary>
    /// A checkpoint restore and a restart both reset the fruits fully. No fruit state is kept per
    /// checkpoint.
    /// </summary>
    protected override void RestoreLastSpawnPointState() {
        base.RestoreLastSpawnPointState();
        Reset();
    }

    protected override void GameRestarted() {
        base.GameRestarted();
        Reset();
    }

    private void Reset() {
        for (int i = 0; i < m_aoActiveFruits.Count; ++i) {
            // Stops a running respawn tween so its completion callback cannot activate a fruit
            // that is back in the pool.
            iTween.Stop(m_aoActiveFruits[i].gameObject);
            m_aoActiveFruits[i].transform.parent = m_oFruitPoolContainer.transform;
            m_aoActiveFruits[i].gameObject.SetActive(false);
        }
        // Discards every respawn timer so no queued respawn fires after the reset.
        foreach(int iKey in m_dicRespawnTimers.Keys) {
            m_dicRespawnTimers[iKey].Discard();
        }
        m_aoActiveFruits.Clear();
        // The queue is emptied before placing fruit again so stale indices cannot spawn a second
        // fruit on a spot.
        m_queFruitRespawnOrder.Clear();
        SetFruitOnTree();
    }

    private void RespawnFruit() {
        if(m_queFruitRespawnOrder.Count > 0) {
            int iIndex = m_queFruitRespawnOrder.Dequeue();
            // The fruit is spawned inactive so it ignores Update growth until the tween finishes.
            Fruit oFruitInPool = SpawnFruitOnTree(m_aoFruitsOnTree[iIndex].transform, iIndex, false);
            // Overrides the scale of one set in SpawnFruitOnTree so the tween grows the fruit from
            // zero.
            oFruitInPool.transform.localScale = Vector3.zero;
            // iTween calls ActivateRespawnedFruit by name on this GameObject and passes the fruit
            // as its parameter.
            iTween.ScaleTo(oFruitInPool.gameObject, iTween.Hash("scale", Vector3.one, 
                                                                "time", m_fRespawnGrowTime,
                                                                "easetype", iTween.EaseType.easeOutBounce,
                                                                "oncomplete", "ActivateRespawnedFruit",
                                                                "oncompletetarget", gameObject,
                                                                "oncompleteparams", oFruitInPool));
        }
    }

    /// <summary>
    /// Reached only through the iTween oncomplete name, so its name and Fruit parameter must stay
    /// matched to that hash.
    /// </summary>
    private void ActivateRespawnedFruit(Fruit oFruit) {
        oFruit.Activate();
    }

    public void FruitFall(Fruit oFruit) {
        // Reparenting to the tree frees the spot transform while the fruit falls and fades.
        oFruit.transform.parent = transform;
        m_queFruitRespawnOrder.Enqueue(oFruit.Index);
        // Example: a fall at index 2 queues 2 and starts timer 2. When any timer fires,
        // RespawnFruit uses the oldest queued index, which need not be the one whose timer fired.
        m_dicRespawnTimers[oFruit.Index].Start(m_fTimeForRespawn, RespawnFruit, true);
    }

    public void FruitDisactive(Fruit oFruit) {
        m_aoActiveFruits.Remove(oFruit);
        oFruit.transform.parent = m_oFruitPoolContainer.transform;
        oFruit.gameObject.SetActive(false);
    }

    public float FruitTimeAfterFalling {
        get { return m_fFruitTimeAfterFalling; }
    }

    public float ScaleGrowRatio {
        get { return m_fScaleGrowRatio; }
    }

    public float FadeOutFruitTime {
        get { return m_fFadeOutFruitTime; }
    }

    public float GrowTime {
        get { return m_fRainGrowTime; }
    }

}
