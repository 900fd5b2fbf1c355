/*
 * A map marker for one spawn point of a level. Its saved progress value decides whether its Button
 * can be clicked and which MapSpawnPointManager color its Image shows. The status is read in Awake
 * and again through UpdateStatus, which the manager calls on every point. Hiding goes through the
 * serialized IngameUISelectable.
 */
using UnityEngine;
using UnityEngine.UI;
using LantaRa.InputSystem;
using UnityEngine.SceneManagement;

public class MapSpawnPoint : MonoBehaviour
{
    [SerializeField]
    private string m_sLevel;
    [SerializeField]
    private IngameUISelectable m_oSelectable;

    private Button m_oSpawnButton;
    private Image m_oSpawnImage;

    private MapSpawnPointStatus m_eCurrentStatus;

    private void Awake()
    {
        m_oSpawnButton = GetComponent<Button>();
        m_oSpawnImage = GetComponent<Image>();
        ComputeStatus();
    }

    public string Level
    {
        get
        {
            return m_sLevel;
        }
    }

    // Update the status to check the player progress.
    public void UpdateStatus()
    {
        // Points of any other scene keep the status computed in their Awake; only points of the
        // active scene are re-read.
        if (m_sLevel == SceneManager.GetActiveScene().name)
        {
            ComputeStatus();
        }        
    }

    public void DisableSpawnPointOnMap()
    {
        // Points without a Button are never hidden, even when they have a selectable.
        if (m_oSpawnButton != null &&
           m_oSelectable != null)
        {
            m_oSelectable.Hide();
        }
    }    

    // Define the status of the spawn point depending of the player progress.
    private void ComputeStatus()
    {
        if (!string.IsNullOrEmpty(m_sLevel) && !string.IsNullOrEmpty(gameObject.name))
        {
            // The save key is the level name followed by the object name: level "Forest" and
            // object "Spawn02" read "ForestSpawn02". A key that was never saved yields 0, cast to
            // the enum.
            m_eCurrentStatus = (MapSpawnPointStatus)LantaRa.SaveLoad.GetInt(m_sLevel + gameObject.name, 0);

            switch (m_eCurrentStatus)
            {
                // DONE with a Button makes it clickable and uses SpawnPointButton; DONE without a
                // Button only sets the Image to SpawnPointAvailable.
                case MapSpawnPointStatus.DONE:
                    if (m_oSpawnButton != null)
                    {
                        m_oSpawnButton.interactable = true;
                        if (m_oSpawnImage != null)
                        {
                            m_oSpawnImage.color = MapSpawnPointManager.SpawnPointButton;
                        }
                    }
                    else if(m_oSpawnImage != null)
                    {
                        m_oSpawnImage.color = MapSpawnPointManager.SpawnPointAvailable;                        
                    }
                    break;
                // Every other status makes the Button non-clickable and uses
                // SpawnPointUnavailable.
                default:
                    if (m_oSpawnButton != null)
                    {
                        m_oSpawnButton.interactable = false;
                    }

                    if (m_oSpawnImage != null)
                    {
                        m_oSpawnImage.color = MapSpawnPointManager.SpawnPointUnavailable;
                    }
                    break;
            }
        }
    }    
}
