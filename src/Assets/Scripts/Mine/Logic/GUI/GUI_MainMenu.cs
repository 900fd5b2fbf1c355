using System.Collections;
using System.Collections.Generic;
using System.Text;
using LantaRa;
using LantaRa.InputSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Classe comportant le script du GUI du menu principal.
/// </summary>
public class GUI_MainMenu : MonoBehaviour
{

    private const string mk_sFacebookPage = "https://www.facebook.com/examplegamepage";
    private const string mk_sTwitterPage = "https://twitter.com/examplegamepage";
    /// <summary>
    /// This is a save key. 0 or missing means there is no game to continue, and DeleteSaves and
    /// SetupFirstPlay write 1.
    /// </summary>
    private const string mk_sSaveGameAvailable = "SavegameAvailable";

    /// <summary>
    /// Le delegate concerant les events du MainMenu
    /// </summary>
    public delegate void MainMenuEvent();
    public MainMenuEvent OnButtonPressed;

    public MainMenuEvent OnShowInput;
    // Les panels
    [Header("Panels")]
    [SerializeField]
    private GameObject m_oMainMenuComponents;   // Le parent des composants du menu, rien qui n'apparait s'il y a une erreur manquante
    [SerializeField]
    private Canvas m_oMenuCanvas;               // Le canvas du menu PAUSE
    [SerializeField]
    private GUI_Options m_oOptionMenu;          // Le menu des options    
    [SerializeField]
    private GameObject m_oNewGame;              // Le bouton new garme dans le menu principal
    [SerializeField]
    private GameObject m_oTencentLogin;         // Le boutton de connection a Tencent
    [SerializeField]
    private GameObject m_oTencentLogout;        // Le bouton de logout avec Tencent
    [SerializeField]
    private GameObject m_oInputChoice;          // Le choix de l'input
    [SerializeField]
    private GameObject m_oOptions;              // Le panel des options
    [SerializeField]
    private GameObject m_oCredits;              // Le panel des crédits
    [SerializeField]
    private GameObject m_oExit;                 // Le panel du menu exit
    [SerializeField]
    private GameObject m_oAchievements;         // Le panel du menu des achievements
    [SerializeField]
    private GameObject m_oFacebook;             // Le logo de Facebook
    [SerializeField]
    private GameObject m_oTwitter;              // Le logo de Twitter

    // Les masques
    [Header("SFX - Masks")]
    [SerializeField]
    private GameObject m_oFXs;                  // Les FXs
    [SerializeField]
    private Graphic m_oMaskRain;                // Le masque de la pluie
    [SerializeField]
    private Graphic m_oMaskEarthquake;          // Le masque du tremblement de terre
    [SerializeField]
    private ParticleSystem m_oMaskEarthquakeFX; // La particule  du masque du tremblement de terre
    [SerializeField]
    private Graphic m_oMaskRift;                // Le masque de la faille
    [SerializeField]
    private ParticleSystem m_oMaskRiftFX;       // La particule du masque de la faille
    [SerializeField]
    private Graphic m_oMaskCelestial;           // Le masque celestial
    [SerializeField]
    private ParticleSystem m_oMaskCelestialFX;  // La particule du masque celestial
    [SerializeField]
    private Color m_cMaskActiveColor;           // La couleur qd le masque est actif
    [SerializeField]
    private Color m_cMaskInactiveColor;         // La couleur qd le masque est inactif


    [SerializeField]
    [Header("Selectable Objects")]
    private GUI_ButtonNavigation m_oMainMenuFirstSelectable;
    /// <summary>
    /// Zero means the position is not captured yet. Start fills each of these from its button's
    /// position.
    /// </summary>
    private Vector3 m_v3MainMenuFirstSelectable = Vector3.zero;

    [SerializeField]
    private GUI_ButtonNavigation m_oNewGameFirstSelectable;
    private Vector3 m_v3NewGameFirstSelectable = Vector3.zero;
    
    [SerializeField]
    private GUI_ButtonNavigation m_oStoryMenuFirstSelectable;    
    private Vector3 m_v3StoryMenuFirstSelectable = Vector3.zero;
    
    [SerializeField]
    private GUI_ButtonNavigation m_oOptionFirstSelectable;
    private Vector3 m_v3OptionFirstSelectable = Vector3.zero;

    [SerializeField]
    private JoystickNavigation m_oJoystickNavigation;

    [SerializeField]
    private JoystickInputController m_oJoystickInputController;
    

    [Header("Achievements")]
    [SerializeField]
    private Image m_oAchievementImage;
    [SerializeField]
    private Image m_oAndroidAchievementImage;

    private GUI_Advice m_kAdvice;

    private LevelLoader m_oLoader;

    private GUI_Animator m_scpNewGameAnimator;
    private GUI_Animator m_scpInputChoiceAnimator;

    // Use this for initialization
    void Start()
    {
        m_oExit.SetActive(false);
        m_oTencentLogout.SetActive(false);
        
       m_kAdvice = GameObject.FindObjectOfType<GUI_Advice>();

       // The Android achievement image is always the one shown, and the other image is always
       // hidden.
       m_oAndroidAchievementImage.gameObject.SetActive(true);
       m_oAchievementImage.gameObject.SetActive(false);


        if (m_v3MainMenuFirstSelectable == Vector3.zero)
        {
            m_v3MainMenuFirstSelectable = m_oMainMenuFirstSelectable.gameObject.transform.position;
        }

       if (m_v3NewGameFirstSelectable == Vector3.zero)
        {
            m_v3NewGameFirstSelectable = m_oNewGameFirstSelectable.gameObject.transform.position;
        }

       if (m_v3StoryMenuFirstSelectable == Vector3.zero)
        {
            m_v3StoryMenuFirstSelectable = m_oStoryMenuFirstSelectable.gameObject.transform.position;
        }

       if (m_v3OptionFirstSelectable == Vector3.zero)
        {
            m_v3OptionFirstSelectable = m_oOptionFirstSelectable.gameObject.transform.position;
        }

        // A LevelLoader carrying a Loading component must exist in the scene, and its fade-out
        // starts along with the menu.
        m_oLoader = FindObjectOfType<LevelLoader>();
        Loading kLoad = m_oLoader.GetComponent<Loading>();
        kLoad.FadeOut();

        // The animators are fetched before their objects are deactivated, and later PlayIn and
        // PlayOut calls go through these references.
        m_scpNewGameAnimator = m_oNewGame.GetComponent<GUI_Animator>();
        m_scpInputChoiceAnimator = m_oInputChoice.GetComponent<GUI_Animator>();
        m_oNewGame.SetActive(false);
        m_oInputChoice.SetActive(false);

        m_oOptions.SetActive(false);
        m_oCredits.SetActive(false);
        m_oTencentLogin.SetActive(false);

        // Mask colours and effects are set before Show activates the menu components.
        CheckMasks();
        Show();
        Accelerometer.Play();
    }

    void OnEnable()
    {
        m_kAdvice = GameObject.FindObjectOfType<GUI_Advice>();
        // The cloud save manager and the achievement manager use this menu's advice and callback
        // while it is enabled. OnDisable hands them null again.
        CloudSaveLoadManager.SetGuiAdvice(m_kAdvice, CloudLoadAdvice);
        UnityAchievementManager.SetGuiAdvice(m_kAdvice);
    }

    void OnDisable()
    {
        CloudSaveLoadManager.SetGuiAdvice(null, null);
        UnityAchievementManager.SetGuiAdvice(null);
    }

    /// <summary>
    /// Fonction permettant d'afficher le menu principal
    /// </summary>
    public void Show()
    {
        m_oMainMenuComponents.SetActive(true);
        m_oFXs.SetActive(true);

        // The space check runs on every Show and can open an advice on top of the menu.
        if (SaveLoad.CheckSpaceAvailable() == false)
        {
            // Il n'y a plus assez d'espace libre sur le téléphone pour permettre une sauvegarde
            m_kAdvice.ShowNoAvailableFreeSpaceAdvice();
        }
	}

    /// <summary>
    /// Fonction permettant de cacher le menu principal
    /// </summary>
    public void Hide()
    {
        m_oMainMenuComponents.SetActive(false);
        m_oFXs.SetActive(false);
    }

    /// <summary>
    /// Fonction vérifiant quelles masques sont actifs
    /// </summary>
    void CheckMasks()
    {
        // Masque rain
        if (SaveLoad.GetInt(Savenames.GodPowerPrefix + EPower.RAIN, 0) == 1)
        {
            // Only a stored 1 counts as unlocked. A missing key reads as 0, and any other value
            // shows the inactive colour.
            m_oMaskRain.color = m_cMaskActiveColor;
        }
        else
        {
            m_oMaskRain.color = m_cMaskInactiveColor;
        }

        // Masque earthquake
        if (SaveLoad.GetInt(Savenames.GodPowerPrefix + EPower.EARTHROTATE, 0) == 1)
        {
            m_oMaskEarthquake.color = m_cMaskActiveColor;
            m_oMaskEarthquakeFX.Play();
        }
        else
        {
            m_oMaskEarthquake.color = m_cMaskInactiveColor;
            // A locked mask's particle object is deactivated, not just left stopped.
            m_oMaskEarthquakeFX.gameObject.SetActive(false);
        }

        // Masque rift
        if (SaveLoad.GetInt(Savenames.GodPowerPrefix + EPower.RIFT, 0) == 1)
        {
            m_oMaskRift.color = m_cMaskActiveColor;
            m_oMaskRiftFX.Play();
        }
        else
        {
            m_oMaskRift.color = m_cMaskInactiveColor;
            m_oMaskRiftFX.gameObject.SetActive(false);
        }

        // Masque celestial
        if (SaveLoad.GetInt(Savenames.GodPowerPrefix + EPower.CELESTIAL, 0) == 1)
        {
            m_oMaskCelestial.color = m_cMaskActiveColor;
            m_oMaskCelestialFX.Play();
        }
        else
        {
            m_oMaskCelestial.color = m_cMaskInactiveColor;
            m_oMaskCelestialFX.gameObject.SetActive(false);
        }
    }

    void CloudLoadAdvice(bool bValue)
    {
        // The answer is ignored, and focus always returns to the options' first button.
        m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oOptionFirstSelectable, m_v3OptionFirstSelectable, true);
    }
    #region Control Management

    /// <summary>
    /// Fonction appellée lors de l'appui sur le bouton play
    /// </summary>
    public void PlayPressed()
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

        ShowInputOrNewGame();
    }

    // Recoit si on a sauvegarde ou non
    void ShowInputOrNewGame()
    {
        // On regarde si l'on doit afficher le bouton continue ou non
        if (SaveLoad.GetInt(mk_sSaveGameAvailable, 0) == 0)
        {
            // When there is no save, the old data is wiped and the input choice is shown directly,
            // skipping the new game screen.
            m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oNewGameFirstSelectable, m_v3NewGameFirstSelectable, true);
            // DeleteSaves marks a save as available, so the next Play press opens the new game
            // screen instead.
            DeleteSaves();
            // S'il y a pas de savegames de disponibles : on lance une nouvelle partie
            m_scpInputChoiceAnimator.PlayIn();

            if (OnShowInput != null)
            {
                OnShowInput();
            }
        }
        else
        {
            // Il y a un savegame de disponible : On affiche l'écran de nouvelle partie       
            m_scpNewGameAnimator.PlayIn();
        }
    }
    /// <summary>
    /// Fonction appellée en appuyant sur le bouton pour continuer sa partie en cours
    /// </summary>
    public void ContinuePressed()
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

        // Continue loads whatever LatestPlayedLevel holds, which is "Level_01" right after
        // DeleteSaves.
        m_scpNewGameAnimator.PlayOut();

        StartCoroutine(LaunchMidLevel());
    }

    /// <summary>
    /// Fonction appellée en appuyant sur le bouton pour commencer une nouvelle partie
    /// </summary>
    public void NewGamePressed()
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

        // On affiche l'advice pour confirmer
        m_kAdvice.ShowAdvice(string.Empty, LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_NEWGAME), OnNewGameAnswer, true);
    }

    /// <summary>
    /// Fonction appellée en appuyant sur un bouton de choix de contrôle
    /// </summary>
    /// <param name="iType">La valeur assignee lors de la presse du bouton. Les valeurs possibles sont les suivantes: 0(keyboard), 1(joystick) et 2(virtual stick). Sur mobile, il n'y a pas de bouton qui permet de changer le systeme d'input. </param>
    public void OnInputTap(int iType)
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

        // Both panels are dismissed because the input choice can be opened either directly by Play
        // or after confirming a new game.
        m_scpNewGameAnimator.PlayOut();
        m_scpInputChoiceAnimator.PlayOut();


        // Setup the control manager system(keyboard, joystick, etc...)
        SaveLoad.SetInt(PRIRALIX.TrampPlayerInput.TouchInputTypeKey, iType);

        StartCoroutine(LaunchMidLevel());
    }


    /// <summary>
    /// Fonction appelée en appuyant sur le bouton permettant d'afficher le menu Achievements
    /// </summary>
    public void AchievementsPressed()
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

        UnityAchievementManager.ShowAchievement();
    }

    /// <summary>
    /// Fonction appelee lors de l'appui sur le logo de Facebook. Ouvre la page Facebook du jeu.
    /// </summary>
    public void FacebookPressed()
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

        Application.OpenURL(mk_sFacebookPage);
    }

    /// <summary>
    /// Fonction appelee lors de l'appui sur le logo de Twitter. Ouvre la page Twitter du jeu.
    /// </summary>
    public void TwitterPressed()
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

        Application.OpenURL(mk_sTwitterPage);
    }

    /// <summary>
    /// Fonction appellée lors de l'appui sur n'importe quel bouton qui ne fait que confirmer la pression
    /// </summary>
    public void GenericButtonPressed()
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }
    }

    // Tencent
    #region Tencent

    public void BackToMenuFromTencentLogin()
    {
        BackToMenu();
    }

    #endregion

    #endregion

    /// <summary>
    /// Fonction appellée en appuyant sur le bouton pour quitter le menu des options
    /// </summary>
    public void BackToMenu()
    {
        // Returning from options re-reads the mask unlock flags.
        CheckMasks();
    }

    public void ShowStoryMenuPressed()
    {
        m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oStoryMenuFirstSelectable, m_v3StoryMenuFirstSelectable, true);
    }

    /// <summary>
    /// Fonction appellée en appuyant sur le bouton pour quitter le jeu
    /// </summary>
    public void Exit()
    {
        m_kAdvice.ShowAdvice(string.Empty, LocalizationManager.GetKeyText(LocalizationKey.LOC_ADV_EXIT), OnExitAnswer, true);
    }

    void OnExitAnswer(bool bAnswer)
    {
        if (bAnswer)
        {
            Application.Quit();
        }
        else
        {
            // On a no answer, focus goes back to the main menu's first button.
            m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oMainMenuFirstSelectable, m_v3MainMenuFirstSelectable, false);
        }
    }

    /// <summary>
    /// Fonction appellée en appuyant sur le bouton pour fermer le menu info
    /// </summary>
    public void StoryMenuClosed()
    {
        m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oMainMenuFirstSelectable, m_v3MainMenuFirstSelectable, true);
    }

    // Recoit yes ou non
    void OnNewGameAnswer(bool bValue)
    {
        // This is raised for both answers, but only yes wipes the save.
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

        if (bValue)
        {
            m_scpInputChoiceAnimator.PlayIn();

            if (OnShowInput != null)
            {
                OnShowInput();
            }
            
            // The wipe happens after the input choice starts appearing, and nothing is deleted on
            // a no answer.
            DeleteSaves();
            m_oJoystickNavigation.SetMenuFirstSelectedObject(m_oNewGameFirstSelectable, m_v3NewGameFirstSelectable, true);
        }
    }



    /// <summary>
    /// DeleteSave runs first so that the availability flag and the level name written after it
    /// survive. Unlike SetupFirstPlay, this does not call Save.
    /// </summary>
    void DeleteSaves()
    {
        SaveLoad.DeleteSave();
        SaveLoad.SetInt(mk_sSaveGameAvailable, 1);
        SaveLoad.SetString(Savenames.LatestPlayedLevel, "Level_01");
    }

    void SetupFirstPlay(bool bDeleteSave)
    {
        if (bDeleteSave)
        {
            SaveLoad.DeleteSave();
        }

        SaveLoad.SetInt(mk_sSaveGameAvailable, 1);
        SaveLoad.SetString(Savenames.LatestPlayedLevel, "Level_01");
        SaveLoad.Save(true);
    }

    IEnumerator LaunchMidLevel()
    {
        // The loader is activated before its fade starts.
        m_oLoader.gameObject.SetActive(true);
        Loading kLoading = m_oLoader.GetComponent<Loading>();

        kLoading.FadeIn(true);

        // This polls once per frame, so the level load only starts after the fade-in has finished.
        while (kLoading.IsFading)
        {
            yield return null;
        }

        // If no level name is stored, null is passed to LoadMidLevel.
        m_oLoader.LoadMidLevel(SaveLoad.GetString(Savenames.LatestPlayedLevel, null));
    }
}
