// The HUD's level scene: a level whose in-game menu has its map (the reached spawn points to teleport to, the
// Tramp's place, the pad's scrolling), the map button with its pulse and the area that unlocks the map, and the God
// GUI's puzzle reset button with a puzzle's reset area.
using LantaRa;
using PRIRALIX;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// A level with the HUD's map and puzzle reset.
    /// </summary>
    public static class LevelHud
    {
        #region Constants
        /// <summary>
        /// The level: ground from x = -10 to 40, spawn points at 0, 20 and 35, the area that unlocks the map at 5, a
        /// puzzle's reset area at -5 (where the Tramp is put back at -8).
        /// </summary>
        public const string Level = "HudLevel";

        /// <summary>
        /// World edges of the level on its map: x from -10 to 40 spans the map's x from 0 to 500.
        /// </summary>
        public const float MapScale = 10.0f;
        #endregion

        /// <summary>
        /// Registers the level (build index 90).
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene(Level, 90, Build);
        }

        private static void Build()
        {
            LevelScene.Level(() =>
            {
                LevelScene.Ground("Ground", new Vector3(-10.0f, 0.0f, 0.0f), new Vector3(40.0f, 0.0f, 0.0f));
                LevelScene.Ground("Wall", new Vector3(-11.0f, 0.0f, 0.0f), new Vector3(-10.0f, 6.0f, 0.0f));
                SpawnPoint oThird = LevelScene.SpawnPoint("SpawnPoint_03", new Vector3(35.0f, 0.0f, 0.0f), false, null);
                SpawnPoint oSecond = LevelScene.SpawnPoint("SpawnPoint_02", new Vector3(20.0f, 0.0f, 0.0f), false, oThird);
                LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, oSecond);
                GUI_IngameMenu oIngame = Object.FindObjectOfType<GUI_IngameMenu>();
                GUI_MapButtonEffect oPulse = Map(oIngame);
                MapTutorialArea(new Vector3(5.0f, 1.0f, 0.0f), oPulse);
                PuzzleReset(oIngame, new Vector3(-5.0f, 1.0f, 0.0f), new Vector3(-8.0f, 0.0f, 0.0f));
            });
        }

        #region Map
        /// <summary>
        /// The map button (in the human GUI's top right, with its pulse), and the map in the map GUI: the Tramp's marker,
        /// the level's collectables gauge, a button per spawn point (this level's three, at their places on the map, and
        /// one of Level_01), the pad's navigator and the close button.
        /// </summary>
        private static GUI_MapButtonEffect Map(GUI_IngameMenu oIngame)
        {
            GUI_Animator oHuman = Host.Get<GUI_Animator>(oIngame, "m_oHumanGUI");
            GUI_Animator oMapGUI = Host.Get<GUI_Animator>(oIngame, "m_oMapGUI");
            Host.Set(oIngame, "m_oMapCanvas", oMapGUI.gameObject);

            GameObject oMapButton = Button("MapButton", oHuman.transform, 580.0f, 300.0f, oIngame.MapbuttonPressed);
            oMapButton.SetActive(false);
            GUI_MapButtonEffect oPulse = oMapButton.AddComponent<GUI_MapButtonEffect>();
            Host.Set(oPulse, "m_imgEffect", SceneKit.Obj("MapButtonPulse", oMapButton.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            Host.Set(oPulse, "m_fPulseTime", 1.0f);
            oMapButton.SetActive(true);
            Button("CloseMapButton", oMapGUI.transform, 580.0f, 300.0f, oIngame.CloseMapPressed);

            GameObject oMap = SceneKit.Obj("Map", oMapGUI.transform, typeof(RectTransform), typeof(GUI_Map), typeof(MapSpawnPointManager), typeof(MapNavigator));
            RectTransform oTrampMarker = SceneKit.Obj("TrampMarker", oMap.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            GUI_Map.MapLevelData oLevel = new GUI_Map.MapLevelData();
            foreach (object[] aoField in new[]
            {
                new object[] { "m_sLevelName", Level }, new object[] { "m_vCameraPosition", new Vector2(-100.0f, 0.0f) },
                new object[] { "m_fWELeft", -10.0f }, new object[] { "m_fWERight", 40.0f }, new object[] { "m_fWETop", 10.0f }, new object[] { "m_fWEBottom", -10.0f },
                new object[] { "m_fMELeft", 0.0f }, new object[] { "m_fMERight", 50.0f * MapScale }, new object[] { "m_fMETop", 100.0f }, new object[] { "m_fMEBottom", -100.0f },
                new object[] { "m_imgCollectable", SceneKit.Obj("CollectableGauge", oMap.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>() }
            })
            {
                Host.Set(oLevel, (string)aoField[0], aoField[1]);
            }
            GUI_Map oGUIMap = oMap.GetComponent<GUI_Map>();
            Host.Set(oGUIMap, "m_oTramp", LevelScene.CurrentKeeper.TrampTransform.gameObject);
            Host.Set(oGUIMap, "m_oTrampMap", oTrampMarker.gameObject);
            Host.Set(oGUIMap, "ma_kLevels", new[] { oLevel });

            foreach (object[] aoPoint in new[]
            {
                new object[] { Level, "SpawnPoint", 100.0f, 0.0f }, new object[] { Level, "SpawnPoint_02", 300.0f, 0.0f }, new object[] { Level, "SpawnPoint_03", 450.0f, 0.0f },
                new object[] { Scenes.FirstLevel, "SpawnPoint_02", 300.0f, -150.0f }
            })
            {
                GameObject oButton = Button((string)aoPoint[1], oMap.transform, (float)aoPoint[2], (float)aoPoint[3], null);
                MapSpawnPoint oPoint = oButton.AddComponent<MapSpawnPoint>();
                Host.Set(oPoint, "m_sLevel", aoPoint[0]);
                oButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => oIngame.MapTeleportPressed(oPoint));
            }
            Host.Set(oIngame, "m_oMapSpawnPointManager", LevelScene.Keep(oMap.GetComponent<MapSpawnPointManager>()));
            MapNavigator oNavigator = LevelScene.Keep(oMap.GetComponent<MapNavigator>());
            Host.Set(oNavigator, "m_oMap", oMap.GetComponent<RectTransform>());
            Host.Set(oNavigator, "m_oJoystickNavigation", LevelScene.CurrentKeeper.JoystickNavigation);
            // The map is on in the scene (its spawn points read their state); the menu hides it when the game starts.
            oMapGUI.gameObject.SetActive(true);
            return oPulse;
        }

        /// <summary>
        /// The area whose first visit by the Tramp unlocks the map (and has the map button pulse).
        /// </summary>
        private static void MapTutorialArea(Vector3 v3Position, GUI_MapButtonEffect oPulse)
        {
            GameObject oArea = SceneKit.Obj("MapTutorialArea", null, typeof(BoxCollider));
            oArea.transform.position = v3Position;
            oArea.SetActive(false);
            oArea.AddComponent<TriggeredByLayer>();
            oArea.AddComponent<MapTutorialCollider>();
            BoxCollider oTrigger = oArea.GetComponent<BoxCollider>();
            oTrigger.isTrigger = true;
            oTrigger.size = new Vector3(1.0f, 2.0f, 2.0f);
            Host.Set(oArea.GetComponent<MapTutorialCollider>(), "m_scpMapTutorialEffect", oPulse);
            Host.Set(oArea.GetComponent<MapTutorialCollider>(), "m_lmTrampLayer", (LayerMask)(1 << LevelScene.TrampLayer));
            oArea.SetActive(true);
        }
        #endregion

        #region Puzzle reset
        /// <summary>
        /// The puzzles' reset manager, the God GUI's reset button, and a puzzle whose area (4 wide) puts the Tramp back
        /// at a place when reset.
        /// </summary>
        private static void PuzzleReset(GUI_IngameMenu oIngame, Vector3 v3Area, Vector3 v3TrampBack)
        {
            PuzzleResetManager oManager = SceneKit.Obj("PuzzleResetManager", null, typeof(PuzzleResetManager)).GetComponent<PuzzleResetManager>();
            Host.Set(oIngame, "m_oPuzzleManager", oManager);
            Button("ResetPuzzleButton", Host.Get<GUI_Animator>(oIngame, "m_oGodGUI").transform, -580.0f, 300.0f, oIngame.PuzzleResetPressed);

            GameObject oPuzzle = SceneKit.Obj("Puzzle", null, typeof(BoxCollider));
            oPuzzle.transform.position = v3Area;
            BoxCollider oTrigger = oPuzzle.GetComponent<BoxCollider>();
            oTrigger.isTrigger = true;
            oTrigger.size = new Vector3(4.0f, 2.0f, 2.0f);
            Transform oBack = SceneKit.Obj("TrampPuzzlePosition", oPuzzle.transform).transform;
            oBack.position = v3TrampBack;
            oPuzzle.SetActive(false);
            PuzzleReset oReset = LevelScene.Keep(oPuzzle.AddComponent<PuzzleReset>());
            Host.Set(oReset, "m_oTrampPuzzlePosition", oBack);
            oPuzzle.SetActive(true);
        }
        #endregion

        /// <summary>
        /// A button at a place of its parent's rectangle.
        /// </summary>
        private static GameObject Button(string sName, Transform oParent, float fX, float fY, UnityEngine.Events.UnityAction oClick)
        {
            GameObject oButton = SceneKit.Obj(sName, oParent, typeof(RectTransform), typeof(Image), typeof(UnityEngine.UI.Button));
            oButton.transform.localPosition = new Vector3(fX, fY, 0.0f);
            ((RectTransform)oButton.transform).sizeDelta = new Vector2(80.0f, 80.0f);
            if (oClick != null)
            {
                oButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(oClick);
            }
            return oButton;
        }
    }
}
