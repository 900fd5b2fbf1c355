/*
 * Drives the options menu with simulated clicks, keys and pad input, then checks that sound,
 * music, touch input type, language and graphics settings reach the running game and its save.
 * Each test opens the menu with OpenOptions and acts through Menu and Host. Results are read from
 * the game's managers, from SaveLoad, or from private fields of GUI_Options through Host.Get.
 * Graphics choices go through Choose, which opens a dropdown and clicks one toggle of its
 * generated list. xUnit disposes the class after each test, and the explicit Dispose resets the
 * language before the base teardown.
 */
using System;
using System.Reflection;
using Example;
using LantaRa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class OptionsTests : GameTest, IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test and disposes it afterwards, so this reset runs after
        /// every test in the class, whether it passed or failed.
        /// </summary>
        void IDisposable.Dispose()
        {
            // The tests after play in English: the boot scene takes the language of the save, as at a start.
            SaveLoad.SetString("Language", LanguageCode.EN.ToString());
            Host.LoadScene(Scenes.Boot);
            Host.Step();
            // An explicit interface implementation cannot be called by its simple name, so this
            // call binds to the inherited Dispose and does not recurse. It runs only after the
            // boot scene has had its step.
            Dispose();
        }

        /// <summary>
        /// The language the game has before it reads the save (as after a restart).
        /// </summary>
        private static void SetLanguageAsAtStart(LanguageCode eCode)
        {
            // The field is static, so SetValue takes a null target. If GetField finds no such
            // field, it returns null and the call throws, which fails the test at once.
            typeof(LocalizationManager).GetField("m_eCurrentLanguage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, eCode);
        }

        /// <summary>
        /// Each test starts here. The returned GUI_Options is the object whose private fields the
        /// helpers below read; FindObjectOfType gives null when no such object is active.
        /// </summary>
        private static GUI_Options OpenOptions()
        {
            Menu.Open();
            Menu.Click("OptionsButton");
            return Object.FindObjectOfType<GUI_Options>();
        }

        /// <summary>
        /// Opens a dropdown of the graphics window by a click, then clicks the item of an option in its list.
        /// </summary>
        private static void Choose(string sDropdown, int iOption)
        {
            Menu.Click(sDropdown);
            // The Dropdown List child exists only while the dropdown is open, so it is looked up
            // after the click. iOption counts that list's toggles from zero.
            Transform oList = GameObject.Find(sDropdown).transform.Find("Dropdown List");
            Menu.PointAt("click", oList.GetComponentsInChildren<Toggle>()[iOption].gameObject);
            // The item click must close the list again, so that the next Choose or Close starts
            // from a closed dropdown.
            Assert.Null(GameObject.Find(sDropdown).transform.Find("Dropdown List"));
        }

        private static GUI_Flag[] Flags(GUI_Options oOptions)
        {
            // The tests take item 1 of this private array as the flag for FR.
            return Host.Get<GUI_Flag[]>(oOptions, "m_dFlags");
        }

        private static bool Selected(GUI_Options oOptions, string sInputButton)
        {
            // sInputButton names a private field of GUI_Options, such as m_oInputTouch or
            // m_oInputVS, not a scene object.
            return Host.Get<GUI_InputButtonTransition>(oOptions, sInputButton).Selected;
        }

        [Fact]
        public void SoundAndMusicSwitchesReachTheAudioManagerAndAreKeptWhenTheOptionsClose()
        {
            GUI_Options oOptions = OpenOptions();
            // The music source is taken before the clicks, so this same AudioSource can be seen to
            // stop.
            AudioSource oMusic = Host.Get<AudioSource>(oOptions, "m_oMusicSource");
            Assert.True(AudioManager.SoundOn);
            Assert.True(oMusic.isPlaying);

            // Both start on, so one click each turns them off. The AudioManager flags and the
            // Sound/Off child change at once, before the options close.
            Menu.Click("Sound");
            Menu.Click("Music");
            Assert.False(AudioManager.SoundOn);
            Assert.False(AudioManager.MusicOn);
            Assert.False(oMusic.isPlaying);
            Assert.True(Menu.Shown("Sound/Off"));
            // After Back, the choices must outlast the options: the click sound group stays muted
            // and Options still reports both off.
            Menu.Click("OptionsBack");

            Assert.True(Host.IsAudioGroupMuted("sfx_gui_click"));
            Assert.True(Menu.Shown("Components"));
            Assert.False(Options.IsSoundOn());
            Assert.False(Options.IsMusicOn());
        }

        [Fact]
        public void InputTypeIsSavedAndShown()
        {
            GUI_Options oOptions = OpenOptions();
            Assert.True(Selected(oOptions, "m_oInputTouch"));

            Menu.Click("InputVirtualStick");

            // The key holds the enum's int value. The default of -1 makes a missing key fail
            // instead of matching a stored value.
            Assert.Equal((int)PRIRALIX.TouchInputType.VIRTUAL_STICK, SaveLoad.GetInt(PRIRALIX.TrampPlayerInput.TouchInputTypeKey, -1));
            Assert.True(Selected(oOptions, "m_oInputVS"));
            Assert.False(Selected(oOptions, "m_oInputTouch"));
        }

        [Fact]
        public void LanguageChangesTheFlagAndTheTextsTheOptionsShow()
        {
            GUI_Options oOptions = OpenOptions();

            Menu.Click("Language");
            Menu.Click("FR");
            Assert.Equal(LanguageCode.FR, LocalizationManager.CurrentLanguage);
            // Assert.Same requires the language image to show the French flag's own sprite object.
            Assert.Same(Flags(oOptions)[1].Flag, Host.Get<Image>(oOptions, "m_imgCurrentLanguage").sprite);
            Assert.False(Menu.Shown("LanguagePanel"));

            // A resolution change asks for a restart on Close. The question arrives in French,
            // which shows that the option texts follow the new language.
            Menu.Click("Graphics");
            Choose("Resolution", 2);
            Menu.Click("Close");
            Assert.Equal("Le jeu doit redémarrer pour utiliser cette résolution. Quitter maintenant ?", Menu.Advice());
            Menu.Click("Yes");

            // List item 2 is expected to give a width of 640 and a saved index of 0, so the list
            // position and the saved index differ.
            Assert.True(Host.QuitRequested);
            Assert.Equal(640, UnityEngine.Screen.width);
            ForgetSave();
            Assert.Equal(0, SaveLoad.GetInt("Resolution", -1));
        }

        [Fact]
        public void GraphicSettingsAreAppliedAndSavedWhenClosed()
        {
            OpenOptions();

            Menu.Click("Graphics");
            // Quality item 2 is expected to give QualityLevel.LOW, and antialiasing item 1 a level
            // of 4.
            Choose("Quality", 2);
            Choose("Antialiasing", 1);
            Menu.Click("Windowed");
            Menu.Click("Close");

            // On Close the window hides and focus returns to Sound. The width stays 1920 because
            // no resolution was chosen.
            Assert.False(Menu.Shown("GraphicsWindow"));
            Assert.Equal(4, QualitySettings.antiAliasing);
            Assert.False(UnityEngine.Screen.fullScreen);
            Assert.Equal(1920, UnityEngine.Screen.width);
            Assert.Equal("Sound", Menu.Selected());
            ForgetSave();
            Assert.Equal(LantaRa.QualityLevel.LOW, Quality.QualityLevel);
            Assert.Equal(4, Quality.AALevel);
            // The default of 1 keeps a missing Fullscreen key from passing as 0.
            Assert.Equal(0, SaveLoad.GetInt("Fullscreen", 1));
        }

        [Fact]
        public void OptionsSavedAreReadBackAfterARestart()
        {
            OpenOptions();
            Menu.Click("Sound");
            Menu.Click("Music");
            Menu.Click("InputVirtualStick");
            Menu.Click("Language");
            Menu.Click("FR");
            // Back and then the options button reopen the options, so the graphics choice is made
            // with the other settings already changed.
            Menu.Click("OptionsBack");
            Menu.Click("OptionsButton");
            Menu.Click("Graphics");
            Choose("Quality", 1);
            Menu.Click("Close");

            // The language is forced back to English and the boot scene runs for five frames.
            // Every value checked below, FR included, must therefore have been read from the save.
            ForgetSave();
            SetLanguageAsAtStart(LanguageCode.EN);
            Host.LoadScene(Scenes.Boot);
            Host.Step(5);
            Menu.Click("OptionsButton");
            Menu.Click("Graphics");

            GUI_Options oOptions = Object.FindObjectOfType<GUI_Options>();
            Assert.Equal(LanguageCode.FR, LocalizationManager.CurrentLanguage);
            Assert.False(AudioManager.SoundOn);
            Assert.False(AudioManager.MusicOn);
            Assert.True(Menu.Shown("Sound/Off"));
            Assert.True(Menu.Shown("Music/Off"));
            Assert.True(Selected(oOptions, "m_oInputVS"));
            Assert.Same(Flags(oOptions)[1].Flag, Host.Get<Image>(oOptions, "m_imgCurrentLanguage").sprite);
            Assert.Equal(1, GameObject.Find("Quality").GetComponent<Dropdown>().value);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void KeysChooseALanguageWhoseTextsShowAndOpenAndCloseTheCredits()
        {
            OpenOptions();

            // This key path is expected to choose FR and leave focus back on Sound.
            foreach (string sKey in new[] { "down", "down", "return", "right", "return" })
            {
                Menu.Press(sKey);
            }
            Assert.Equal(LanguageCode.FR, LocalizationManager.CurrentLanguage);
            Assert.Equal("Sound", Menu.Selected());
            // Two downs, right and return open the credits with focus on CreditsClose. Return then
            // closes them and focus returns to Sound.
            foreach (string sKey in new[] { "down", "down", "right", "return" })
            {
                Menu.Press(sKey);
            }
            Assert.Equal("CreditsClose", Menu.Selected());
            Menu.Press("return");
            Assert.False(Menu.Shown("Credits"));
            Assert.Equal("Sound", Menu.Selected());
            // The first escape leaves the options. After half a second of play, the second escape
            // reaches the menu, whose quit question comes in French.
            Menu.Press("escape");
            Host.StepSeconds(0.5f);
            Menu.Press("escape");

            Assert.Equal("Quitter le jeu ?", Menu.Advice());
        }

        [Fact]
        public void ThePadChangesEachGraphicSettingInTheWindowAndItsListsThenAppliesThem()
        {
            // With the pad attached, three stick downs and button 0 open the graphics window with
            // focus on Resolution.
            Type("pad attach");
            OpenOptions();
            Menu.Stick("down");
            Menu.Stick("down");
            Menu.Stick("down");
            Menu.Press("joystick button 0");
            Assert.Equal("Resolution", Menu.Selected());

            // Each list opens on its first item; the stick goes down to the option chosen.
            foreach (int iOption in new[] { 0, 1, 2 })
            {
                Menu.Press("joystick button 0");
                for (int i = 0; i < iOption; i++)
                {
                    Menu.Stick("down");
                }
                Menu.Press("joystick button 0");
                Menu.Stick("down");
            }
            // Right and the button change the setting beside the last dropdown. One down then
            // reaches Close, and the same results as the click test follow.
            Menu.Stick("right");
            Menu.Press("joystick button 0");
            Menu.Stick("down");
            Assert.Equal("Close", Menu.Selected());
            Menu.Press("joystick button 0");

            Assert.False(Menu.Shown("GraphicsWindow"));
            Assert.Equal(4, QualitySettings.antiAliasing);
            Assert.False(UnityEngine.Screen.fullScreen);
            Assert.Equal("Sound", Menu.Selected());
            ForgetSave();
            Assert.Equal(LantaRa.QualityLevel.LOW, Quality.QualityLevel);
            Assert.Equal(0, SaveLoad.GetInt("Fullscreen", 1));
        }

        [Fact]
        public void PadMovesTheHighlightThroughTheOptionsItsButtonActivatesAndTheBackKeyCloses()
        {
            OpenOptions();

            Assert.Equal("Sound", Menu.Selected());
            // One frame at full deflection and one at rest make a single push, which moves the
            // highlight one item, from Sound to Music.
            Host.Axis("joystick 1 analog 0", 1.0f);
            Host.Step();
            Host.Axis("joystick 1 analog 0", 0.0f);
            Host.Step();
            Assert.Equal("Music", Menu.Selected());
            Menu.Press("joystick button 0");
            Assert.False(AudioManager.MusicOn);

            Menu.Press("escape");

            Assert.False(Menu.Shown("Options"));
            Assert.True(Menu.Shown("Components"));
            Assert.Equal(string.Empty, Errors());
        }
    }
}
