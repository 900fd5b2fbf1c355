/*
 * Holds the three spawn-point colors that MapSpawnPoint reads through static properties.
 * UpdateSpawnPoint and DisableSpawnPoint pass the call on to each MapSpawnPoint collected from its
 * children. GoToSpawnPoint moves the player within the current scene, or saves the chosen point
 * and loads that point's level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapSpawnPointManager : BaseComponent
{
    private static Color
        m_clrSpawnPointUnavailable = new Color(0.5f, 0.49f, 0.49f),
        m_clrSpawnPointAvailable = new Color(0, 0.9f, 0.96f),
        m_clrSpawnPointButton = new Color(0.88f, 0.19f, 0.44f);


    public static Color SpawnPointUnavailable 
    {
        get
        {
            return m_clrSpawnPointUnavailable;
        }
    }

    public static Color SpawnPointAvailable
    {
        get
        {
            return m_clrSpawnPointAvailable;
        }
    }

    public static Color SpawnPointButton
    {
        get
        {
            return m_clrSpawnPointButton;
        }
    }

    private MapSpawnPoint[] m_aoSpawnPoints;

    protected override void Awake()
    {
        // Collected once, with the default search, so only children active at Awake are included;
        // points added or activated later are not updated.
        m_aoSpawnPoints = GetComponentsInChildren<MapSpawnPoint>();
    }

    /// <summary>
    /// Both overrides have empty bodies, so whatever BaseComponent does on enable and disable does
    /// not run for this component.
    /// </summary>
    protected override void OnEnable()
    {   
    }

    protected override void OnDisable()
    {        
    }

    public void UpdateSpawnPoint()
    {
        for(int i = 0; i < m_aoSpawnPoints.Length; ++i)
        {
            m_aoSpawnPoints[i].UpdateStatus();
        }
    }

    public void DisableSpawnPoint()
    {
        for (int i = 0; i < m_aoSpawnPoints.Length; ++i)
        {
            m_aoSpawnPoints[i].DisableSpawnPointOnMap();
        }
    }

    public void GoToSpawnPoint(MapSpawnPoint oSpawnPoint)
    {
        // A point in the active scene is reached by its GameObject name through RespawnManager;
        // nothing is saved.
        if (oSpawnPoint.Level == SceneManager.GetActiveScene().name)
        {
            RespawnManager.MoveAtSpawnPoint(oSpawnPoint.gameObject.name);                      
        }
        else
        {
            // For another level, the point's object name is stored under LastSpawnPointOnLevel
            // plus that level's name, before the level load starts.
            LantaRa.SaveLoad.SetString(Savenames.LastSpawnPointOnLevel + oSpawnPoint.Level, oSpawnPoint.gameObject.name);
            GameManager.LoadLevel(oSpawnPoint.Level);
        }
    }
}
