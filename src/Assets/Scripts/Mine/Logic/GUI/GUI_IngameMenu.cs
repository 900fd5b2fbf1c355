using UnityEngine;
using PRIRALIX;
using UnityEngine.UI;
using LantaRa;
using LantaRa.InputSystem;

/// <summary>
/// Classe comportant le script du GUI du menu pendant une partie.
/// </summary>
public class GUI_IngameMenu : MonoBehaviour
{
    [SerializeField]
    private Canvas m_oIngameMenuCanvas;        // Le canvas du menu pendant une partie
    [SerializeField]
    FSMTrampController m_oTrampController;  // Le controleur du Tramp
    [SerializeField]
    private GUI_Animator m_oMapGUI;         // Le menu de la carte
    [SerializeField]
    private GUI_Animator m_oHumanGUI;       // Le GUI humain du menu pendant une partie
    [SerializeField]
    private GUI_Animator m_oGodGUI;         // Le GUI Dieu du menu pendant une partie
    [SerializeField]
    private GUI_Animator m_oOptionCanvas;   // Le canvas d'option
    [SerializeField]
    private MaskManager m_oMaskManager;     // Le manageur des masques
    [SerializeField]
    private NewMaskInput m_oNewMaskInput;   // L'input des masques
    [SerializeField]
    private InputManager m_oInputManager;   // Le manageur d'input
    [SerializeField]
    private GameObject m_oHumanGUI_BottomLeft;
    [SerializeField]
    GUI_VirtualStick m_oGUI_VirtualStick;   // Le GUI du stick virtuel

	[Header("Map")]
	[SerializeField]
	private GameObject m_oMapButton;		// Le bouton ouvrant le menu carte
    [SerializeField]
    private GameObject m_oMapCanvas;        // Le canvas de la carte
    [SerializeField]
    private GameObject m_oMapTutorial;      // Le tutoriel de la map
    [SerializeField]
    private MapSpawnPointManager m_oMapSpawnPointManager; // Le manageur de spawn point

    [Header("Collectables")]
    [SerializeField]
    private Text m_oCollectableText;        // Le texte affichant le nombre de collectables de la partie en cours
    [SerializeField]
    private Text m_oTotalCollectableText;   // Le texte affichant le nombre de collectables total

	[Header("Keys")]
	[SerializeField]
	private Text m_oKeyText;				// Le texte affichant le nombre de clefs récupérées

    [SerializeField]
    private GUI_ButtonNavigation m_oFirstPauseMenuButton;
	
    [Header("Android TV")]
    [SerializeField]
    private IngameUISelectable m_oResetPuzzleSelectable;
    [SerializeField]
    private IngameUISelectable m_oMapExitSelectable;
    [SerializeField]
    private MapNavigator m_oMapNavigator;
    [SerializeField]
    private JoystickInputController m_oJoystickInputController;
    [SerializeField]
    private JoystickNavigation m_oJoystickNavigation;
    [SerializeField]
    private PuzzleResetManager m_oPuzzleManager;
    [SerializeField]
    private GameObject m_oVirtualStickInterface;

    /// <summary>
    /// Vector3.zero means the position has not been captured yet. Start fills it from the first
    /// pause-menu button, and ClosedGamepadTutorial passes it to the joystick navigation.
    /// </summary>
    private Vector3 m_v3FirstPauseMenuButton = Vector3.zero;

    private GUI_Advice m_scpAdvice;

    /// <summary>
    /// Le delegate concerant les events du menu pendant une partie
    /// </summary>
    public delegate void IngameMenuEvent();
    public event IngameMenuEvent OnPausePressed;
    public event IngameMenuEvent OnBackFromPausePressed;
    public event IngameMenuEvent OnBackFromtoMenuPressed;
    public event IngameMenuEvent OnMapPressed;
    public event IngameMenuEvent OnBackToMainMenuPressed;
    public event IngameMenuEvent OnInputTutorialPressed;
    public event IngameMenuEvent OnTeleportPressed;
    // Variables permettant de gérer le TP
    MapSpawnPoint m_kTeleportSpawnPoint;

    /// <summary>
    /// HideHumanGUI sets this and ShowHumanGUI clears it, so ShowHumanGUI brings the human GUI back
    /// only after a HideHumanGUI.
    /// </summary>
    bool m_bHideGUIForDead;
    /// <summary>
    /// This is true while the god menu is shown. Pause and map presses are ignored until
    /// ShowNormalModeMenu clears it.
    /// </summary>
    bool m_bDiscardHumanButtons;


    void Start()
    {
        // The position is captured once, and a value already set is kept.
        if (m_oFirstPauseMenuButton != null && m_v3FirstPauseMenuButton == Vector3.zero)
        {
            m_v3FirstPauseMenuButton = m_oFirstPauseMenuButton.gameObject.transform.position;
        }
        // The menu and the map button start hidden until ShowInGame brings the menu up.
        HideInGame();
        HideMapButton();
        m_scpAdvice = GameObject.FindObjectOfType<GUI_Advice>();
    }

    /// <summary>
    /// Fonction affichant le menu dans une partie
    /// </summary>
    public void ShowInGame()
    {
        // This is reassigned on every show, so the canvas uses whatever camera is tagged main at
        // that moment.
        this.m_oIngameMenuCanvas.worldCamera = Camera.main;

        m_oIngameMenuCanvas.gameObject.SetActive(true);
        m_oMapCanvas.SetActive(false);

        if (m_oOptionCanvas != null)
        {
            m_oOptionCanvas.gameObject.SetActive(false);
        }

        // If no mask manager is assigned, the human menu is shown.
        if (m_oMaskManager != null && m_oMaskManager.IsInGodState)
        {
            // On est en dieu, on affiche le gui en conséquence
            this.ShowGodModeMenu();
        }
        else
        {
            // On affiche le gui d'humain a nouveau
            this.ShowNormalModeMenu();
        }
    }

    /// <summary>
    /// Fonction permettant de cacher le bouton ouvrant le menu carte
    /// </summary>
    public void HideMapButton()
    {
        m_oMapButton.SetActive(false);
    }

	/// <summary>
    /// Fonction appellee a la fermeture du tutoriel des boutons
    /// </summary>
	public void ClosedGamepadTutorial()
	{
        m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oFirstPauseMenuButton, m_v3FirstPauseMenuButton, true);
	}

    /// <summary>
    /// Fonction permettant d'afficher le bouton ouvrant le menu carte
    /// </summary>
    void ShowMapButton()
    {
        m_oMapButton.SetActive(true);
    }

    /// <summary>
    /// Fonction permettant de cacher le menu dans une partie
    /// </summary>
    public void HideInGame()
    {
        this.m_oHumanGUI.gameObject.SetActive(false);
        this.m_oGodGUI.gameObject.SetActive(false);
        this.m_oIngameMenuCanvas.gameObject.SetActive(false);
        this.m_oGUI_VirtualStick.Hide();
    }

    /// <summary>
    /// Fonction permettant d'afficher le menu humain(par defaut)
    /// </summary>
    public void ShowNormalModeMenu()
    {
        m_bDiscardHumanButtons = false;
        this.m_oHumanGUI.PlayIn();
        this.m_oGodGUI.PlayOut();
    }

    public void HideHumanGUI()
    {
        m_oHumanGUI.PlayOut();
        m_bHideGUIForDead = true;
    }

    public void ShowHumanGUI()
    {
        // Without an earlier HideHumanGUI this does nothing, so it cannot replay the human GUI's
        // in-animation on its own.
        if (m_bHideGUIForDead == true)
        {
            m_oHumanGUI.PlayIn();

            // La mort a prit fin, on ne veut plus cacher le gui a nouveau
            m_bHideGUIForDead = false;
        }
    }

    /// <summary>
    /// Fonction permettant d'afficher le menu dieu(la mort - non animee - est compatible avec le menu dieu)
    /// </summary>
    public void ShowGodModeMenu()
    {
        m_bDiscardHumanButtons = true;
        this.m_oHumanGUI.PlayOut();
        
        // With no puzzle manager, or when reset is not allowed, neither the human GUI nor the god
        // GUI is left shown.
        if (m_oPuzzleManager != null && m_oPuzzleManager.IsPuzzleResetAllowed)
        {
            this.m_oGodGUI.PlayIn();
        }
    }

    /// <summary>
    /// Fonction appellee en appuyant sur le bouton reseter le puzzle dans le menu dieu.
    /// </summary>
    public void PuzzleResetPressed()
    {
        // This assumes m_oPuzzleManager is assigned, because this call is not guarded.
        m_oPuzzleManager.ResetCurrentPuzzle();
    }

    /// <summary>
    /// Fonction permettant de mettre a jour le nombre de collectables affiché
    /// </summary>
    public void UpdateCollectableNumber(int iCurrent, int iMax, int iCurrentTotal)
    {
        // For example, 3, 10 and 42 give "3/10" here and "42/" followed by the total count below.
        // The leading empty string turns + into string concatenation.
        this.m_oCollectableText.text = string.Empty + iCurrent + "/" + iMax;
        m_oTotalCollectableText.text = string.Empty + iCurrentTotal + "/" + CollectableManager.TotalCollectableCount;
    }

	/// <summary>
    /// Fonction permettant de mettre a jour le nombre de clef récupéré dans une map
    /// </summary>
	public void UpdateKeyNumber(int iNumber)
	{
		m_oKeyText.text = string.Empty + iNumber;
	}

    /// <summary>
    /// Fonction appelée en appuyant sur le bouton pause
    /// </summary>
    public void GoToPausePressed()
    {
        // Pause is refused while the Tramp is dead or the god menu is up.
        if (!m_oTrampController.IsDead && !m_bDiscardHumanButtons)
        {
            this.m_oHumanGUI.PlayOut();
            // m_oOptionCanvas must be assigned for pause, because unlike in ShowInGame it is used
            // here unchecked.
            this.m_oOptionCanvas.PlayIn();

            if (OnPausePressed != null)
            {
                OnPausePressed();
            }
        }
    }

    /// <summary>
    /// Fonction appelée en appuyant sur le bouton retour du menu Pause
    /// </summary>
    public void BackfromPausePressed()
    {
        this.m_oOptionCanvas.PlayOut();
        this.m_oHumanGUI.PlayIn();

        if (OnBackFromPausePressed != null)
        {
            OnBackFromPausePressed();
        }
    }

    /// <summary>
    /// Fonction appelée en appuyant sur le boutton permettant de retourner au menu principal.
    /// </summary>
    public void BackToMenuPressed()
    {
        // This event fires before the player confirms. Leaving only happens through
        // OnBackFromtoMenuPressed when the advice answers yes.
        if (OnBackToMainMenuPressed != null)
        {
            OnBackToMainMenuPressed();
        }

        m_scpAdvice.ShowAdvice(string.Empty, LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_BACKTOMAIN), BackToMenuAdviceExit, true);
    }


    void BackToMenuAdviceExit(bool bChoice)
    {
        // A no answer leaves the game running and raises nothing.
        if (bChoice)
        {
            if (OnBackFromtoMenuPressed != null)
            {
                OnBackFromtoMenuPressed();
            }
                
        }
    }

    /// <summary>
    /// Fonction appelée en appuyant sur le bouton carte
    /// </summary>
    public void MapbuttonPressed()
    {
        // This uses the same gate as pause, so there is no map while dead or in god mode.
        if (!m_oTrampController.IsDead && !m_bDiscardHumanButtons)
        {
            if (OnMapPressed != null)
            {
                OnMapPressed();
            }

            // Spawn points are refreshed before the map is shown.
            m_oMapSpawnPointManager.UpdateSpawnPoint();

            // On affiche le tutoriel de la carte s'il n'a jamais été affiché auparavant
            if (SaveLoad.GetInt(GUI_Map.MapSeenKey, 0) == 0)
            {
                m_oMapTutorial.SetActive(true);
                // The flag is written as soon as the tutorial is shown, so it appears only on the
                // first map opening even if the map is closed at once.
                SaveLoad.SetInt(GUI_Map.MapSeenKey, 1);
            }
            else
            {
                m_oMapTutorial.SetActive(false);
            }

            this.m_oHumanGUI.PlayOut();
            this.m_oMapGUI.PlayIn();

        }
    }

    /// <summary>
    /// Fonction appelée en appuyant sur le bouton permettant de fermer le menu carte
    /// </summary>
    public void CloseMapPressed()
    {
        this.m_oMapGUI.PlayOut();
        this.m_oHumanGUI.PlayIn();

        // Closing the map raises the same event as leaving pause.
        if (OnBackFromPausePressed != null)
        {
            OnBackFromPausePressed();
        }
    }

    /// <summary>
    /// Fonction appellee avec la presse du bouton teleport
    /// </summary>
    /// <param name="kSpawnPoint">Le spawn point choisit par le joueur via le menu Map et auquel il veut se teleporter</param>
    public void MapTeleportPressed(MapSpawnPoint kSpawnPoint)
    {
        if (OnTeleportPressed != null)
        {
            OnTeleportPressed();
        }

        // The spawn point is kept in a field because the advice callback only receives the yes/no
        // answer. A second press before answering replaces it.
        m_kTeleportSpawnPoint = kSpawnPoint;
        m_scpAdvice.ShowAdvice(string.Empty, LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_TELEPORT), MapTeleportExit, true);
    }

    /// <summary>
    /// Fonction appellee en fermant l'advice evennementiel concernant le teleport. On teleporte le joueur si le retour de l'advice est true.
    /// </summary>
    /// <param name="bChoice"></param>
    void MapTeleportExit(bool bChoice)
    {
        if (bChoice == true)
        {
            m_oMapCanvas.GetComponent<GUI_Animator>().PlayOut();
            m_oHumanGUI.PlayIn();

            // The map is closed before teleporting, and CloseMapPressed also raises
            // OnBackFromPausePressed.
            CloseMapPressed();
            m_oMapSpawnPointManager.GoToSpawnPoint(m_kTeleportSpawnPoint);
        }
    }

    /// <summary>
    /// Fonction appelée en appuyant sur le bouton InputTutorial.
    /// </summary>
    public void InputTutorialPressed()
    {
        if (OnInputTutorialPressed != null)
        {
            OnInputTutorialPressed();
        }
    }



}
