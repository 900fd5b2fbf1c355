/*
 * Manages the story chapter menu: buttons become clickable from saved unlock flags, chapters open
 * and close through inspector-wired calls, and a badge shows how many memories are still unseen.
 * Awake hides every chapter, the menu and the pop-up, then sets up the buttons; while enabled, the
 * component reruns that setup whenever save data is reset. Showing a chapter or the intro marks it
 * seen, which lowers the saved unseen count the first time only. Closing a chapter stops its
 * voice-over and asks GUI_Options to resume music.
 */
using UnityEngine;
using UnityEngine.UI;
using LantaRa;

public class GUI_StoryMenu : MonoBehaviour
{

    [SerializeField]
    private GameObject m_oStoryMenu = null;

    [SerializeField]
    private GameObject m_oStoryPopUp = null;

    [SerializeField]
    private GameObject[] m_aoStoryChapters = null;

    [SerializeField]
    private Button[] m_aoStoryButtons = null;

    [SerializeField]
    private string[] m_asStoryVO = null;

    [SerializeField]
    private Text m_tStoryCounter = null;

    [SerializeField]
    private GUI_Options m_oGUIOption = null;

    [Header( "Android TV" )]
    [SerializeField] private GUI_ButtonNavigation m_oChapterFirstSelectable = null;
    /// <summary>
    /// Zero means not yet cached; Start fills it once with the first selectable's world position.
    /// </summary>
    private Vector3 m_v3ChapterFirstSelectable = Vector3.zero;
    [SerializeField] private RectTransform[] m_aoScrollCanvas = null;
    [SerializeField] private float[] m_afScrollLimits = null;
    [SerializeField] private JoystickNavigation m_oJoystickNavigation = null;
    private GUI_ButtonNavigation m_oLastSelectable = null;
    private Vector3 m_v3LastSelectable = default( Vector3 );
    private const float mk_fScrollSpeed = 500f;
    private const float mk_fYLimit = 427f;
    /// <summary>
    /// Index of the chapter last opened by ShowChapter; -1 until one is opened.
    /// </summary>
    private int m_iChapterShown = -1;

    private void Awake()
    {
        foreach(var oChapter in m_aoStoryChapters)
        {
            if(oChapter != null && oChapter.activeInHierarchy)
            {
                oChapter.SetActive(false);
            }
        }

        SetupStoryButtons();

        m_oStoryMenu.SetActive( false );
        m_oStoryPopUp.SetActive( false );
    }

    private void OnEnable()
    {
        LantaRa.SaveLoad.ResetSettingsCallback += SetupStoryButtons;
    }

    private void OnDisable()
    {
        LantaRa.SaveLoad.ResetSettingsCallback -= SetupStoryButtons;
    }

    private void Start()
    {
        if( m_v3ChapterFirstSelectable == Vector3.zero )
        {
            m_v3ChapterFirstSelectable = m_oChapterFirstSelectable.gameObject.transform.position;
        }
    }

    public void PlayIntro()
    {
        Handheld.PlayFullScreenMovie( GameManager.Intro, Color.black, FullScreenMovieControlMode.CancelOnInput );
        CheckUnseenCounter( StoryChapterName.MEMORY_INTRO.ToString() + "_Seen" );
    }

    // Unity editor
    public void ShowChapter( int iChapter )
    {
        // Indices at or past the end of the chapter array are ignored.
        if( iChapter >= m_aoStoryChapters.Length )
        {
            return;
        }

        if( m_aoStoryChapters[iChapter] != null )
        {
            // Chapter objects are offset by one against the enum, whereas SetupStoryButtons casts
            // the button index directly, so ShowChapter(0) marks the seen flag of enum value 1.
            StoryChapterName eChapter = ( StoryChapterName ) ( iChapter + 1 );
            CheckUnseenCounter( eChapter.ToString() + "_Seen" );
            m_aoStoryChapters[iChapter].SetActive( true );

            // The voice-over name is the configured base plus an EN suffix, so m_asStoryVO needs
            // an entry for every chapter index that can be shown.
            AudioManager.PlayVO( m_asStoryVO[iChapter] + "EN" );
            m_iChapterShown = iChapter;
        }
    }

    // Unity editor
    public void CloseChapter()
    {
        if( m_iChapterShown >= 0 && m_iChapterShown < m_aoStoryChapters.Length
            && m_aoStoryChapters[m_iChapterShown] != null )
        {
            m_aoStoryChapters[m_iChapterShown].SetActive( false );
            AudioManager.StopVO();
        }

        m_oGUIOption.PlayMusicIfEnabled();
    }

    /// <summary>
    /// Scrolls the open chapter's canvas with each configured vertical axis, clamped between 0 and
    /// that chapter's limit. It indexes by m_iChapterShown, so a chapter must be open. Example:
    /// axis 1 with inverted value 1 at deltaTime 0.02 moves y down by 10.
    /// </summary>
    private void ComputeNavigation()
    {
        for( int i = 0; i < m_oJoystickNavigation.Vertical.Length; ++i )
        {
            float fValue = Input.GetAxis( m_oJoystickNavigation.Vertical[i] ) * m_oJoystickNavigation.VerticalInvertedValue[i];
            Vector2 vTransform = m_aoScrollCanvas[m_iChapterShown].anchoredPosition;
            vTransform.y += -fValue*mk_fScrollSpeed*Time.deltaTime;
            vTransform.y = Mathf.Clamp( vTransform.y, 0, m_afScrollLimits[m_iChapterShown] );
            m_aoScrollCanvas[m_iChapterShown].anchoredPosition = vTransform;
        }
    }

    public void SetupStoryButtons()
    {
        for( int i = 0; i < m_aoStoryButtons.Length; i++ )
        {
            StoryChapterName eName = ( StoryChapterName ) i;
            // A button is enabled only when the saved int under its enum name is nonzero; missing
            // keys read 0 and stay locked.
            if( SaveLoad.GetInt( eName.ToString(), 0 ) == 0 )
            {
                m_aoStoryButtons[i].interactable = false;
            }
            else
            {
                m_aoStoryButtons[i].interactable = true;
            }
        }

        UpdateUnseenCounter();
    }

    private void CheckUnseenCounter( string sKey )
    {
        // Acts only on the first view: the counter is lowered but never below zero, the badge is
        // refreshed, and the flag is set to 1 so later views change nothing. Example: with a count
        // of 2, the first view of a chapter gives 1 and a second view keeps 1.
        if( SaveLoad.GetInt( sKey, 0 ) == 0 )
        {
            int iUnseenMemory = SaveLoad.GetInt( GameManager.KeyUnseenMemory, 0 );
            if( iUnseenMemory > 0 )
            {
                iUnseenMemory--;
                SaveLoad.SetInt( GameManager.KeyUnseenMemory, iUnseenMemory );
                UpdateUnseenCounter();
            }
            SaveLoad.SetInt( sKey, 1 );
        }
    }
    private void UpdateUnseenCounter()
    {
        int iUnseenMemory = SaveLoad.GetInt( GameManager.KeyUnseenMemory, 0 );

        if( iUnseenMemory > 0 )
        {
            // The text's parent is toggled, so the whole badge container hides when the count is
            // zero.
            m_tStoryCounter.transform.parent.gameObject.SetActive( true );
            m_tStoryCounter.text = iUnseenMemory.ToString();
        }
        else
        {
            m_tStoryCounter.transform.parent.gameObject.SetActive( false );
        }
    }
}
