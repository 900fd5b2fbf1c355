// The first level (Level_01), made in code as Unity would load it.
using UnityEngine;

namespace Example
{
    /// <summary>
    /// A level: the Keeper with its managers, the Tramp, a camera, the HUD, ground and a spawn point.
    /// </summary>
    public static class LevelScene
    {
        public static void Build()
        {
            SceneKit.NewScene();
            MainMenuScene.LoadingScreen(null);
        }
    }
}
