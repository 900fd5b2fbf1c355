/*
 * Drives a level map panel: each level entry maps world coordinates to map coordinates, and the
 * component fills collectable indicators and tints key icons from saved progress. Awake refreshes
 * the images of every entry. Each OnEnable picks the first entry whose name equals the active
 * scene, moves this panel to that entry's camera position, places the marker at the mapped world
 * position of the tracked object, and refreshes only that entry's images. The two static key
 * strings are only exposed through properties here.
 */
using System;
using PRIRALIX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GUI_Map : MonoBehaviour
{
    /// <summary>
    /// Per-level settings edited in the inspector: world edges bound the area in world units, and
    /// map edges are the matching anchored positions on the map image.
    /// </summary>
    [Serializable]
    public class MapLevelData
    {
        [SerializeField, Header ( "Level Name" )]
        private string m_sLevelName = null;
        [SerializeField, Header ( "Camera" )]
        private Vector2 m_vCameraPosition = default ( Vector2 );

        [SerializeField, Header ( "World Edges" )]
        private float m_fWETop = default ( float );
        [SerializeField]
        private float m_fWERight = default ( float );
        [SerializeField]
        private float m_fWEBottom = default ( float );
        [SerializeField]
        private float m_fWELeft = default ( float );

        [SerializeField, Header ( "Map Edges" )]
        private float m_fMETop = default ( float );
        [SerializeField]
        private float m_fMERight = default ( float );
        [SerializeField]
        private float m_fMEBottom = default ( float );
        [SerializeField]
        private float m_fMELeft = default ( float );

        [SerializeField, Header ( "Collectable" )]
        private Image m_imgCollectable = null;

        [SerializeField, Header ( "Keys" )]
        private Image[] ma_imgKeys = null;

        /// <summary>
        /// Normalises each world axis to 0..1 between the world edges, then maps that fraction
        /// between the map edges. InverseLerp clamps, so points beyond an edge stick to the map
        /// border, and the y axis runs from top to bottom in both ranges. Example: left 0, right
        /// 100 and x 25 give 0.25, which map left -200 and right 200 turn into -100.
        /// </summary>
        public Vector2 GetMapPosition( Vector2 vWorldPos )
        {
            float fXTemp = Mathf.InverseLerp( m_fWELeft, m_fWERight, vWorldPos.x );
            float fYTemp = Mathf.InverseLerp( m_fWETop, m_fWEBottom, vWorldPos.y );

            Vector2 vResult = new Vector2( fXTemp, fYTemp );
            vResult.x = Mathf.Lerp( m_fMELeft, m_fMERight, vResult.x );
            vResult.y = Mathf.Lerp( m_fMETop, m_fMEBottom, vResult.y );
            return vResult;
        }

        public string LevelName { get { return m_sLevelName; } }
        public Vector2 CameraPosition { get { return m_vCameraPosition; } }
        public Image CollectableImage { get { return m_imgCollectable; } }
        public Image[] Keys { get { return ma_imgKeys; } }

    }

    /// <summary>
    /// Scene object whose world position is placed on the map; its z is dropped when it is passed
    /// as a Vector2.
    /// </summary>
    [SerializeField]
    private GameObject m_oTramp = null;

    /// <summary>
    /// UI marker whose anchored position receives the mapped point.
    /// </summary>
    [SerializeField]
    private GameObject m_oTrampMap = null;

    [SerializeField]
    private MapLevelData[] ma_kLevels = null;

    private static string ms_sMapUnlockedKey = "MapUnlocked";
    private static string ms_sMapSeenKey = "MapSeen";

    private static Color ms_cCollectableFilled = new Color( 1f, 0.68f, 0f, 1f );
    private static Color ms_cKeyTaken = new Color( 1f, 0.68f, 0f, 1f );

	private void Awake()
	{
        for( int i = 0; i < ma_kLevels.Length; ++i )
        {
            UpdateCollectableFill( ma_kLevels[i].LevelName, ma_kLevels[i].CollectableImage );

            // A level may leave its keys unassigned, so a null array is skipped; the collectable
            // image has no such check and must be set.
            if( ma_kLevels[i].Keys != null )
            {
                for( int j = 0; j < ma_kLevels[i].Keys.Length; ++j )
                {
                    UpdateKey( ma_kLevels[i].LevelName, ma_kLevels[i].Keys[j] );
                }
            }
        }
    }

    private void OnEnable()
    {
        for( int i = 0; i < ma_kLevels.Length; ++i )
        {
            // When no entry matches the active scene, nothing is moved or refreshed.
            if( ma_kLevels[i].LevelName == SceneManager.GetActiveScene().name )
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition = ma_kLevels[i].CameraPosition;
                m_oTrampMap.GetComponent<RectTransform>().anchoredPosition = ma_kLevels[i].GetMapPosition( m_oTramp.transform.position );

                UpdateCollectableFill( ma_kLevels[i].LevelName, ma_kLevels[i].CollectableImage );
                if( ma_kLevels[i].Keys != null )
                {
                    for( int j = 0; j < ma_kLevels[i].Keys.Length; ++j )
                    {
                        UpdateKey( ma_kLevels[i].LevelName, ma_kLevels[i].Keys[j] );
                    }
                }
                break;
            }
        }
    }

    /* Collectable */
    private void UpdateCollectableFill( string sName, Image imgToFill )
    {
		// The fill fraction is collected divided by total, e.g. 3 of 6 gives 0.5. With nothing
		// collected the fill stays 0 and the colour is untouched. The filled colour is applied
		// once the collected value reaches 1 and is never reverted here.
		float fAmount = 0;

		float fCurrent = CollectableManager.LevelCollectableCollected( sName );
        if(fCurrent > 0f)
        {
            fAmount = fCurrent / CollectableManager.LevelCollectableCount( sName );
            if( fCurrent >= 1f )
            {
                imgToFill.color = ms_cCollectableFilled;
            }
		}

		imgToFill.fillAmount = fAmount;
	}

    /* Keys */
    private void UpdateKey( string sLevelName, Image iKey )
    {
        // The saved flag key joins the level name, the key image's GameObject name and
        // KeyManager.KeyOwnedSave. An unsaved key reads 0, meaning not owned, so the icon keeps
        // its inspector colour; only a nonzero value applies the taken tint.
        bool bKey = (LantaRa.SaveLoad.GetInt(sLevelName + iKey.gameObject.name + KeyManager.KeyOwnedSave, 0) == 0);
        if( !bKey )
        {
            iKey.color = ms_cKeyTaken;
        }
	}

	public static string MapUnlockedKey { get { return ms_sMapUnlockedKey; } }
	public static string MapSeenKey { get { return ms_sMapSeenKey; } }


}
