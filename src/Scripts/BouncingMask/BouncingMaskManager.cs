/*
 * Counts destroyed masks and opens the gate once the count equals the size of m_aoMasks. A game
 * restart or component reset always resets the masks and the count; a respawn does so only while
 * the gate is closed, so a solved puzzle stays solved.
 */
using UnityEngine;

public class BouncingMaskManager : BaseComponent
{
    #region exposed editor variables
    [SerializeField]
    private BouncingMask[] m_aoMasks;
    [SerializeField]
    private Gate m_oGate;
    #endregion

    private int m_iMaskDestroyedCount = 0;
    private bool m_bGateOpened = false;


    protected override void Awake()
    {
        base.Awake();
    }


    protected override void OnEnable()
    {
        GameManager.OnGameRestarted += GameRestarted;
        RespawnManager.OnRespawn += RestoreLastSpawnPointState;
    }

    protected override void OnDisable()
    {
        GameManager.OnGameRestarted -= GameRestarted;
        RespawnManager.OnRespawn -= RestoreLastSpawnPointState;
    }

	public override void ResetComponent()
	{
		base.ResetComponent();
        ResetPuzzle();
		m_bGateOpened = false;
	}
	
    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();

        if (m_bGateOpened)
            return;
        ResetPuzzle();
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();
        ResetPuzzle();
        m_bGateOpened = false;
    }

    /// <summary>
    /// Also clears the gate flag; the callers above decide whether to call this at all.
    /// </summary>
    private void ResetPuzzle()
    {
        for (int i = 0; i < m_aoMasks.Length; i++)
        {
            m_aoMasks[i].Reset();
        }
		
        m_bGateOpened = false;
        m_iMaskDestroyedCount = 0;
    }

    /// <summary>
    /// Each call adds one; a mask calls in once per life because its destruction is guarded by
    /// m_bDestroyed. With three masks, the third call opens the gate and later calls are ignored.
    /// </summary>
    public void MaskDestroyed()
    {
        //incrementer 
        //open gate si tous detruit
        if (m_bGateOpened)
            return;

        m_iMaskDestroyedCount++;
        if (m_iMaskDestroyedCount == m_aoMasks.Length)
        {
            m_oGate.OpenGate();
            m_bGateOpened = true;
        }

    }
}
