using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Ties a component's progress to a spawn point: the progress counts as done once that spawn point has fired
/// </summary>
public class BasedOnSpawnPoint : BaseComponent
{
    #region Attributes, properties
    [SerializeField]
    private SpawnPoint m_oSpawnPoint;

    /// <summary>
    /// Raised when the spawn point fires
    /// </summary>
    public event Action OnSpawnPoint;

    /// <summary>
    /// True once the spawn point has fired (it is saved as done)
    /// </summary>
    public bool IsSpawnPointFired
    {
        get
        {
            return m_oSpawnPoint != null && LantaRa.SaveLoad.GetInt(SceneManager.GetActiveScene().name + m_oSpawnPoint.name, 0) == 2;
        }
    }
    #endregion

    #region Events
    protected override void SpawnPointFired()
    {
        base.SpawnPointFired();

        if (RespawnManager.LastSpawnPointFired == m_oSpawnPoint && OnSpawnPoint != null)
        {
            OnSpawnPoint();
        }
    }
    #endregion
}
