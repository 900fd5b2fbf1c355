/*
 * Tracks which of the scene's keys the player has collected and how many keys are available to
 * spend, and saves both per scene through SaveLoad. Awake finds every Key in the scene, loads each
 * key's owned flag and the running total, and shows the total on the in-game menu if one exists.
 * KeyOwn records a pickup, ConsumeKeys spends from the total without touching owned flags, and
 * GetKeyOwned hands out each owned key once. GameRestarted clears all owned flags and the total.
 * Save entries are named scene name + key object name + suffix, e.g. "Level1" + "Key_A" +
 * "_KeyOwned".
 */
using UnityEngine;
using System.Collections;
using LantaRa;
using UnityEngine.SceneManagement;

public class KeyManager : BaseComponent
{

    public static string sk_sKeyOwnedSave = "_KeyOwned";
    public static string sk_sTotalKeyOwnedSave = "_TotalKeyOwned";

    public static string KeyOwnedSave { get { return sk_sKeyOwnedSave; } }

    private Key[] m_aoKeys = null;
    /// <summary>
    /// Maps each Key found in Awake to a boxed bool owned flag.
    /// </summary>
    private System.Collections.Hashtable m_hashKeyOwned = new System.Collections.Hashtable();
    /// <summary>
    /// Marks keys already returned by GetKeyOwned, so each owned key is handed out at most once.
    /// </summary>
    private System.Collections.Hashtable m_hashKeyRequested = new System.Collections.Hashtable();

    private GUI_IngameMenu m_oIngameMenu;
    /// <summary>
    /// Spendable count, which can be lower than the number of owned flags after ConsumeKeys.
    /// </summary>
    private int m_iTotalKeyOwned = 0;

    protected override void Awake()
    {
        base.Awake();        
        m_aoKeys = FindObjectsOfType<Key>();

        for (int i = 0; i < m_aoKeys.Length; ++i)
        {
            // A key counts as owned only when its stored value is exactly 1.
            bool bOwned = SaveLoad.GetInt(SceneManager.GetActiveScene().name + m_aoKeys[i].gameObject.name + sk_sKeyOwnedSave) == 1 ? true : false;
            m_hashKeyOwned.Add(m_aoKeys[i], bOwned);
            m_hashKeyRequested.Add(m_aoKeys[i], false);
        }

        m_iTotalKeyOwned = SaveLoad.GetInt(SceneManager.GetActiveScene().name + sk_sTotalKeyOwnedSave, 0);

        m_oIngameMenu = FindObjectOfType<GUI_IngameMenu>();
        if (m_oIngameMenu != null)
        {
            m_oIngameMenu.UpdateKeyNumber(m_iTotalKeyOwned);
        }
    }

    protected override void GameRestarted()
    {
        base.GameRestarted();

        for (int i = 0; i < m_aoKeys.Length; ++i)
        {
            m_hashKeyOwned[m_aoKeys[i]] = false;
            SaveLoad.SetInt(SceneManager.GetActiveScene().name + m_aoKeys[i].gameObject.name + sk_sKeyOwnedSave, 0);
        }

        if (m_oIngameMenu != null)
        {
            m_iTotalKeyOwned = 0;
            SaveLoad.SetInt(SceneManager.GetActiveScene().name + sk_sTotalKeyOwnedSave, 0);
            m_oIngameMenu.UpdateKeyNumber(0);
        }
    }

    protected override void SpawnPointFired()
    {
        base.SpawnPointFired();
    }

    protected override void RestoreLastSpawnPointState()
    {
        base.RestoreLastSpawnPointState();
    }

    public void KeyOwn(Key oKey)
    {
        // Setting through the indexer adds an entry if the key was not found in Awake.
        m_hashKeyOwned[oKey] = true;

        if (m_oIngameMenu != null)
        {
            // The increment happens inside the menu check, so the total only grows when a menu was
            // found in Awake. Each call adds one, even for a key already owned.
            m_oIngameMenu.UpdateKeyNumber(++m_iTotalKeyOwned);
        }
        SaveLoad.SetInt(SceneManager.GetActiveScene().name + oKey.gameObject.name + sk_sKeyOwnedSave, 1);
        SaveLoad.SetInt(SceneManager.GetActiveScene().name + sk_sTotalKeyOwnedSave, m_iTotalKeyOwned);
    }

    public bool IsKeyOwned(Key oKey)
    {
        // Null and unknown keys both return false, with a warning or an error logged.
        if(oKey != null && m_hashKeyOwned.ContainsKey(oKey))
        {
            return (bool)m_hashKeyOwned[oKey];
        }
        else if(oKey == null)
        {
            Debug.LogWarning("There's a null key check; the gate key has missed a key link; Check it!");
        }
        else
        {
            Debug.LogError(gameObject.name + " - KeyManager doesn't have this key!");
        }
        return false;
    }

    public bool ConsumeKeys(int iKeys)
    {
        // Example: a total of 3 with iKeys 2 leaves 1 and returns true; iKeys 4 returns false and
        // changes nothing.
        if(m_iTotalKeyOwned >= iKeys)
        {
            m_iTotalKeyOwned -= iKeys;

            if (m_oIngameMenu != null)
            {
                m_oIngameMenu.UpdateKeyNumber(m_iTotalKeyOwned);
            }
            SaveLoad.SetInt(SceneManager.GetActiveScene().name + sk_sTotalKeyOwnedSave, m_iTotalKeyOwned);

            return true;
        }

        return false;
    }

	public Key GetKeyOwned()
    {
        // Hashtable enumeration order is not defined, so which eligible key is returned first is
        // not fixed; null means every owned key was already handed out.
        foreach(Key key in m_hashKeyOwned.Keys)
        {
            if ((bool)m_hashKeyOwned[key] == true && (bool)m_hashKeyRequested[key] == false)
            {
                m_hashKeyRequested[key] = true;
                return key;
            }
        }
        return null;
    }
}
