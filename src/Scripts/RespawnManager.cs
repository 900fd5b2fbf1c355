/*
 * Keeps the last checkpoint the player reached, moves the player back to it, and saves progress
 * per scene. Spawn points register through AddSpawnPoint and are chained through NextSpawnPoint,
 * which lets the player step forward or back along the chain. SpawnPointFired updates the last
 * point, raises OnSpawnPointFired, records progress and saves. Respawn notifies that point and the
 * OnRespawn listeners. GameRestarted clears the last point, so CanBeRespawned is false until
 * another point fires.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class RespawnManager : BaseComponent
{
    private const string mk_sSpawnPointFiredSound = "sfx_objects_checkpoint";
    private const string mk_sDefaultSpawnPoint = "SpawnPoint";

    public delegate void RespawnEvent();
    public event RespawnEvent OnSpawnPointFired;
    public event RespawnEvent OnRespawn;

    private SpawnPoint m_oLastSpawnPointFired;
    /// <summary>
    /// Filled by AddSpawnPoint; lookups use List.Find, which returns the first match or null.
    /// </summary>
    private List<SpawnPoint> m_aoSpawnPoint = new List<SpawnPoint>();

    protected override void OnEnable()
    {
        GameManager.OnGameStarted += GameStarted;
        GameManager.OnGameFinished += GameFinished;
        GameManager.OnGameStopped += GameStopped;
        GameManager.OnGameRestarted += GameRestarted;
        GameManager.OnPause += Pause;
        GameManager.OnUnPause += UnPause;
    }

    protected override void OnDisable()
    {
        GameManager.OnGameStarted -= GameStarted;
        GameManager.OnGameFinished -= GameFinished;
        GameManager.OnGameStopped -= GameStopped;
        GameManager.OnGameRestarted -= GameRestarted;
        GameManager.OnPause -= Pause;
        GameManager.OnUnPause -= UnPause;
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();
        m_oLastSpawnPointFired = null;
    }

    public void RespawnNextSpawnPoint()
    {
        // Needs a fired point; if it has no next point, RespawnFrom does nothing.
        RespawnFrom(m_oLastSpawnPointFired.NextSpawnPoint);
    }

    public void RespawnPreviousSpawnPoint()
    {
        // The previous point is the registered one whose NextSpawnPoint is the last fired point;
        // if none matches, nothing happens.
        RespawnFrom(m_aoSpawnPoint.Find(x => x.NextSpawnPoint == m_oLastSpawnPointFired));
    }

    public void MoveAtSpawnPoint(string sSpawnPointName)
    {
        RespawnFrom(m_aoSpawnPoint.Find(x => x.gameObject.name == sSpawnPointName));
    }

    /// <summary>
    /// Fires the point before Respawn, so Respawn uses it as the current point; a null target is
    /// ignored.
    /// </summary>
    private void RespawnFrom(SpawnPoint kSpawnPoint)
    {
        if(kSpawnPoint != null)
        {
            SpawnPointFired(kSpawnPoint);
            Respawn();
        }

        
    }

    public void LoadLastSpawnPointOnCurrentLevel()
    {
        // Falls back to an object named "SpawnPoint" when nothing was saved for this scene; if no
        // registered point has that name, the player is not moved.
        string sAssNamePoint = LantaRa.SaveLoad.GetString(Savenames.LastSpawnPointOnLevel + SceneManager.GetActiveScene().name, mk_sDefaultSpawnPoint);        
        MoveAtSpawnPoint(sAssNamePoint);       
    }

    public void SpawnPointFired(SpawnPoint oSpawn)
    {
        // Firing the current point again does nothing: no event and no save.
        if (m_oLastSpawnPointFired != oSpawn)
        {
            if(m_oLastSpawnPointFired != null)
            {
                // The old point is notified before it is replaced.
                m_oLastSpawnPointFired.OnAnotherLastTaken();
            }

            m_oLastSpawnPointFired = oSpawn;
            if (!m_oLastSpawnPointFired.gameObject.activeInHierarchy)
            {
                m_oLastSpawnPointFired.gameObject.SetActive(true);
            }

            if (OnSpawnPointFired != null)
            {
                OnSpawnPointFired();
            }

            LantaRa.SaveLoad.SetString(Savenames.LastSpawnPointOnLevel + SceneManager.GetActiveScene().name, m_oLastSpawnPointFired.gameObject.name);
            // Stores 2 under the fired point's name. The next point's value is raised from 0 to 1
            // but never lowered, so a stored 2 stays 2.
            LantaRa.SaveLoad.SetInt(SceneManager.GetActiveScene().name + m_oLastSpawnPointFired.gameObject.name, 2);

            if (m_oLastSpawnPointFired.NextSpawnPoint != null)
            {
                if (LantaRa.SaveLoad.GetInt(SceneManager.GetActiveScene().name + m_oLastSpawnPointFired.NextSpawnPoint.gameObject.name) == 0)
                {
                    LantaRa.SaveLoad.SetInt(SceneManager.GetActiveScene().name + m_oLastSpawnPointFired.NextSpawnPoint.gameObject.name, 1);
                }
                // The next point is activated and the sound plays at its position whether or not
                // its value changed.
                m_oLastSpawnPointFired.NextSpawnPoint.gameObject.SetActive(true);

                AudioManager.Play3DSound(mk_sSpawnPointFiredSound, m_oLastSpawnPointFired.NextSpawnPoint.transform);
            }

            // Saving happens once per real change of checkpoint.
            LantaRa.SaveLoad.Save(false);
        }
    }

    public Vector3 GetLastSpawnPointPosition()
    {
        if(m_oLastSpawnPointFired != null)
        {
            return m_oLastSpawnPointFired.transform.position;
        }
        else
        {
            // The origin is also a valid position, so callers should use CanBeRespawned to tell
            // whether a point has fired.
            return Vector3.zero;
        }
    }

    public void AddSpawnPoint(SpawnPoint oSP)
    {
        m_aoSpawnPoint.Add(oSP);
    }

    public SpawnPoint LastSpawnPointFired
    {
        get { return m_oLastSpawnPointFired; }
    }

    public bool CanBeRespawned()
    {
        return m_oLastSpawnPointFired != null;
    }

    public bool IsLastSpawnPoint(SpawnPoint oSpawnPoint)
    {
        return m_oLastSpawnPointFired == oSpawnPoint;
    }

    public bool IsNextSpawnPointOfLastSpawnPoint(SpawnPoint oSpawnPoint)
    {
        return m_oLastSpawnPointFired != null &&
            m_oLastSpawnPointFired.NextSpawnPoint != null &&
            m_oLastSpawnPointFired.NextSpawnPoint == oSpawnPoint;
    }

    /// <summary>
    /// Does nothing until some point has fired.
    /// </summary>
    public void Respawn()
    {
        if(m_oLastSpawnPointFired != null)
        {
            m_oLastSpawnPointFired.OnRespawn();
            OnRespawn();
        }
    }
}
