/*
 * Counts the collectables caught in the current scene and in the whole game, and persists both
 * through SaveLoad. Start loads the saved counts and writes the scene's collectable total, which
 * is the length of m_aoCollectables. Each CollectableCatched then raises the counts, plays sounds,
 * saves the object's caught flag and both counts, and refreshes the in-game menu and the
 * statistics ratio. The static members read the same keys, so other code can query a level's
 * progress without an instance. Per-level keys are the scene name, an underscore, then the key or
 * object name.
 */
using LantaRa;
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class CollectableManager : MonoBehaviour
{
    [SerializeField]
    private MaskManager m_oMaskManager;

    [SerializeField]
    private GUI_IngameMenu m_oIngameMenu;

    [SerializeField]
    private SFXManager m_oSFXManager;

    [SerializeField]
    private BaseCollectable[] m_aoCollectables;

    [SerializeField]
    private Statistics m_oStatistics;

    /// <summary>
    /// Caught count for the current scene, also saved under "&lt;scene&gt;_CollectablesCollected".
    /// </summary>
    private int m_iCatched;
    /// <summary>
    /// Caught count across all scenes, saved under the bare CollectablesCollected key.
    /// </summary>
    private int m_iTotalCatched;
    private static int ms_iTotalCollectableCount = 513;
    private static string ms_sCollectablesCollectedKey = "CollectablesCollected";
    private static string ms_sCollectablesCountKey = "CollectablesCount";

    private const string mk_sCallectableCatchedSound = "sfx_objects_collectible";

    private void Start()
    {
        if (UnityEngine.Application.isPlaying)
        {
            m_iCatched = LevelCollectableCollected(SceneManager.GetActiveScene().name);
            m_iTotalCatched = SaveLoad.GetInt(CollectablesCollectedKey, 0);
            // LevelCollectableCount and IsCurrentLevelTotalCollectibleCatched both read this key,
            // so writing the array length here is what gives them this scene's total.
            SaveLoad.SetInt(SceneManager.GetActiveScene().name + "_" + ms_sCollectablesCountKey, m_aoCollectables.Length);
            m_oIngameMenu.UpdateCollectableNumber(m_iCatched, m_aoCollectables.Length, m_iTotalCatched);

            // Both operands are cast to float so the ratio is fractional, e.g. 3 caught of 12
            // gives 0.25 rather than integer 0.
            float fCatchedRatio = (float)(m_iCatched) / (float)(m_aoCollectables.Length);
            m_oStatistics.SetCollectableCatchedRatioInLevel(fCatchedRatio);
        }
    }

    public void CollectableCatched(BaseCollectable kCollectable)
    {
        // The counts rise only while the saved level count differs from the saved total, so once
        // every collectable of the scene is recorded neither grows; sound, saving and UI still
        // run.
        if (IsCurrentLevelTotalCollectibleCatched == false)
        {
            ++m_iCatched;
            ++m_iTotalCatched;
        }

        m_oSFXManager.Play(SFXEnum.COLLECTABLE_TAKEN, kCollectable.transform.position, false);
        AudioManager.Play3DSound(mk_sCallectableCatchedSound, kCollectable.transform);
        // Marks this collectable by its GameObject name, so two collectables with the same name in
        // a scene share one flag.
        SaveLoad.SetInt(SceneManager.GetActiveScene().name + "_" + kCollectable.gameObject.name, 1);
        // LevelCollectableCollected reads this per-level key, and
        // IsCurrentLevelTotalCollectibleCatched compares it with the count.
        SaveLoad.SetInt(SceneManager.GetActiveScene().name + "_" + CollectablesCollectedKey, m_iCatched);
        SaveLoad.SetInt(CollectablesCollectedKey, m_iTotalCatched);
        if(m_oIngameMenu != null)
        {
            m_oIngameMenu.UpdateCollectableNumber(m_iCatched, m_aoCollectables.Length, m_iTotalCatched);
        }

        float fCatchedRatio = (float)(m_iCatched) / (float)(m_aoCollectables.Length);
        m_oStatistics.SetCollectableCatchedRatioInLevel(fCatchedRatio);
    }

    /// <summary>
    /// Sets only the game-wide total; per-level keys and this instance's counters are left as they
    /// are.
    /// </summary>
    public void CatchAllCollectables()
    {
        SaveLoad.SetInt(CollectablesCollectedKey, TotalCollectableCount);
    }

    /// <summary>
    /// Same as CatchAllCollectables but one short of the total.
    /// </summary>
    public void CatchAllCollectablesLess1()
    {
        SaveLoad.SetInt(CollectablesCollectedKey, TotalCollectableCount - 1);
    }

    #region STATIC METHODS

    /// <summary>
    /// Returns 0 for a level whose Start has never written its count.
    /// </summary>
    public static int LevelCollectableCount(string sLevelName)
    {
        return SaveLoad.GetInt(sLevelName + "_" + ms_sCollectablesCountKey, 0);
    }

    public static int LevelCollectableCollected(string sLevelName)
    {
        return SaveLoad.GetInt(sLevelName + "_" + CollectablesCollectedKey, 0);
    }
    #endregion

    public static int TotalCollectableCount
    {
        get
        {
            return ms_iTotalCollectableCount;
        }
    }

    public static string CollectablesCollectedKey
    {
        get
        {
            return ms_sCollectablesCollectedKey;
        }
    }

    public static bool IsCurrentLevelTotalCollectibleCatched
    {
        get
        {
            // True whenever both saved values match, including a level where neither has been
            // written (0 == 0).
            return ( LevelCollectableCollected( SceneManager.GetActiveScene().name ) == LevelCollectableCount( SceneManager.GetActiveScene().name ) );
        }
    }
}
