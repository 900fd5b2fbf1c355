// The main menu scene (GUI_MainMenu), made in code as Unity would load it.
using LantaRa;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The main menu: the menu canvas, the advice panel, the loading screen and the menu navigation.
    /// </summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            SceneKit.NewScene();
            GameObject oCanvas = SceneKit.Obj("Canvas", null, typeof(Canvas));
            LoadingScreen(oCanvas.transform);
            SceneKit.Share(SceneKit.Obj("JoystickNavigation", null, typeof(JoystickNavigation)).GetComponent<JoystickNavigation>());
            SceneKit.Wire(SceneKit.Obj("Advice", oCanvas.transform, typeof(GUI_Advice)).GetComponent<GUI_Advice>(), 2);
            SceneKit.Wire(SceneKit.Obj("MainMenu", oCanvas.transform, typeof(GUI_MainMenu)).GetComponent<GUI_MainMenu>(), 2);
        }

        /// <summary>
        /// The level loader with its Loading screen, shown when the scene starts.
        /// </summary>
        public static void LoadingScreen(Transform oParent)
        {
            GameObject oLoader = SceneKit.Obj("Loading", oParent, typeof(LevelLoader), typeof(Loading));
            SceneKit.Share(oLoader.GetComponent<LevelLoader>());
            Host.Set(oLoader.GetComponent<Loading>(), "m_aoTips", new[] { LocalizationKey.LOC_TUT_TAPTOMOVE_L1 });
            SceneKit.Wire(oLoader.GetComponent<Loading>(), 1);
        }
    }
}
