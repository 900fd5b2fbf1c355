/*
 * Loads tool scenes through the test Host, steps frames or simulated seconds, and reads private
 * fields by name with Host.Get to check internal state. The tests cover the asset-bundle cacher's
 * gauge and bundle choice by quality, and the debug overlay, FPS counter and frame debugger. They
 * also cover the texel-density tools, error messages from misconfigured sequences, and the input
 * test listener's counts per input state. Menu.Press and Menu.Click stand in for player input
 * between steps.
 */
using System.Collections.Generic;
using Example;
using LantaRa;
using LantaRa.InputSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Xunit;

namespace Tests
{
    public class ToolsTests : GameTest
    {
        #region Asset-bundle caching
        [Fact]
        public void TheCachingGaugeFillsWithTheShareOfBundlesCachedThenTheNextLevelLoads()
        {
            Host.LoadScene(ToolScenes.Cacher);
            GUI_Cacher oGauge = Object.FindObjectOfType<GUI_Cacher>();
            Image oFiller = Host.Get<Image>(oGauge, "m_imgFiller");
            GameObject oMediumGlow = Host.Get<GameObject>(oGauge, "m_oMediumGlow");
            GameObject oMajorGlow = Host.Get<GameObject>(oGauge, "m_oMajorGlow");
            List<float> afFill = new List<float>();
            // The loop stops after 120 frames, or as soon as the cacher has handed over to the
            // next level.
            for (int i = 0; i < 120 && SceneManager.GetActiveScene().name == ToolScenes.Cacher; ++i)
            {
                Host.Step();
                // Only changes are recorded, so afFill ends up holding the distinct fill steps.
                if (afFill.Count == 0 || afFill[afFill.Count - 1] != oFiller.fillAmount)
                {
                    afFill.Add(oFiller.fillAmount);
                }
                // The glows follow fixed thresholds on every frame. At 1/3 (0.333 ≥ 0.33) the
                // medium glow turns on, and at 2/3 (0.667 ≥ 0.66) the major glow turns on as well.
                Assert.Equal(oFiller.fillAmount >= 0.33f, oMediumGlow.activeSelf);
                Assert.Equal(oFiller.fillAmount >= 0.66f, oMajorGlow.activeSelf);
            }

            // The gauge moves in thirds, and the scene changes before a full gauge is ever seen.
            Assert.Equal(new[] { 0.0f, 1.0f / 3.0f, 2.0f / 3.0f }, afFill);
            Assert.Equal(Scenes.FirstLevel, SceneManager.GetActiveScene().name);
            Assert.Contains("environment_hq", KeptBundles());
            Assert.DoesNotContain("environment_lq", KeptBundles());
        }

        [Fact]
        public void InLowQualityTheCacherLoadsTheLowQualityBundles()
        {
            // The quality is stored before the scene loads, so the cacher picks the low-quality
            // bundle.
            SaveLoad.SetInt("Quality", (int)LantaRa.QualityLevel.LOW);

            Host.LoadScene(ToolScenes.Cacher);
            Host.Step(120);

            Assert.Contains("environment_lq", KeptBundles());
            Assert.DoesNotContain("environment_hq", KeptBundles());
        }

        private static IEnumerable<string> KeptBundles()
        {
            // The dictionary keys are the names of the bundles ABManager keeps loaded.
            return Host.Get<Dictionary<string, AssetBundle>>(ABManager.Instance, "m_dBundles").Keys;
        }
        #endregion

        #region Debug tools
        [Fact]
        public void InADevelopmentBuildTheDebugOverlayShowsOnXWithTheLogLinesCollected()
        {
            // The overlay only opens in a development build, which is what the release-build test
            // below relies on.
            Host.DevelopmentBuild(true);
            Host.LoadScene(ToolScenes.Debug);
            Host.Step();
            GameObject oCanvas = GameObject.Find("DebugCanvas");
            // No canvas exists until the overlay is opened.
            Assert.Null(oCanvas);

            // A line logged while the overlay is closed must still show once it opens.
            Debug.Log("Checkpoint reached");
            Menu.Press("x");
            Assert.True(Object.FindObjectOfType<DebugGUI>().IsActive);
            Menu.Click("DebugButton");

            // The leading newline shows that each collected line is appended after a line break.
            Assert.Contains("\nCheckpoint reached", GameObject.Find("DebugText").GetComponent<Text>().text);
            Assert.Equal("Debug On", GameObject.Find("Label").GetComponent<Text>().text);
            Menu.Press("x");
            Assert.False(Object.FindObjectOfType<DebugGUI>().IsActive);
            // A second press closes the overlay and removes its text.
            Assert.Null(GameObject.Find("DebugText"));
        }

        [Fact]
        public void InAReleaseBuildTheDebugOverlayStaysHidden()
        {
            Host.LoadScene(ToolScenes.Debug);
            Menu.Press("x");

            Assert.False(Object.FindObjectOfType<DebugGUI>().IsActive);
            Assert.Null(GameObject.Find("DebugCanvas"));
        }

        [Fact]
        public void TheFPSCounterShowsTheFrameRateOverHalfSecondsRedBelowThirty()
        {
            Host.LoadScene(ToolScenes.Debug);
            Text oLabel = GameObject.Find("FPSText").GetComponent<Text>();
            Host.StepSeconds(1.0f);
            // After one second at the Host's default frame time the counter reads 60 in black.
            Assert.Equal("Real: 60.00 FPS- Unity: 60.00 FPS Audio: True", oLabel.text);
            Assert.Equal(Color.black, oLabel.color);

            float fFrameTime = Host.FrameTime;
            // The finally block restores the frame time so later steps and tests run at the normal
            // rate.
            try
            {
                Host.FrameTime = 1.0f / 20.0f;
                // 1.5 seconds at 0.05 s per frame is 30 frames, which covers at least one whole
                // half-second window measured only at 20 FPS.
                Host.StepSeconds(1.5f);
            }
            finally
            {
                Host.FrameTime = fFrameTime;
            }
            Assert.StartsWith("Real: 20.00 FPS", oLabel.text);
            // 20 FPS is below 30, so the label turns red.
            Assert.Equal(Color.red, oLabel.color);
        }

        [Fact]
        public void TheFrameDebuggerOutlivesSceneLoadsCountingFramesPerSecond()
        {
            Host.LoadScene(ToolScenes.Debug);
            Host.Step();
            Host.LoadScene(ToolScenes.Cacher);
            Host.StepSeconds(1.0f);

            FrameDebugger oDebugger = Object.FindObjectOfType<FrameDebugger>();
            Assert.NotNull(oDebugger);
            // The debugger is still present after the Cacher load replaced the Debug scene, and it
            // measured about 60 FPS there.
            Assert.InRange(Host.Get<float>(oDebugger, "m_fFPS"), 55.0f, 60.5f);
        }

        [Fact]
        public void TheEnableDebuggerRestartsItsPrintTimerEachPeriod()
        {
            Host.LoadScene(ToolScenes.Debug);
            Host.StepSeconds(25.0f);

            // After 25 simulated seconds the print timer must be running again.
            Assert.True(GameObject.Find("OnEnableDebugger").GetComponent<Timer>().IsRunning);
        }

        [Fact]
        public void TheCheckingDensityManagerSwapsTheMaterialsForDensityOnesKeepingTexturesAndTiling()
        {
            Host.LoadScene(ToolScenes.Debug);
            Host.Step();

            Material[] aoMaterials = GameObject.Find("Rock").GetComponent<MeshRenderer>().sharedMaterials;
            Assert.Equal(2, aoMaterials.Length);
            // Every material on the renderer is replaced with one using the density shader.
            Assert.All(aoMaterials, o => Assert.Equal("Debug/TexelDensity", o.shader.name));
            Assert.Equal("RockSide", aoMaterials[1].mainTexture.name);
            // The replacement keeps the original texture and its 4×4 tiling.
            Assert.Equal(new Vector2(4.0f, 4.0f), aoMaterials[1].mainTextureScale);
        }

        [Fact]
        public void ASecondDensityManagerDestroysItselfAndACheckerWithoutRendererSaysSo()
        {
            Host.LoadScene(ToolScenes.Debug);
            Host.Step();
            // The objects are added at runtime into the scene that already holds a density
            // manager.
            Host.Build(() =>
            {
                new GameObject("TextureDensityManager 2").AddComponent<TextureDensityManager>();
                new GameObject("Empty").AddComponent<TexelDensityChecker>();
            });
            Host.Step(2);

            // The duplicate manager removed itself while the first one keeps checking.
            Assert.Null(GameObject.Find("TextureDensityManager 2"));
            Assert.True(TextureDensityManager.Instance.IsChecking);
            Assert.Contains("[Error] TextureDensityChecker - OBJ: Empty - The obj has no Render!", Host.Log);
        }

        [Fact]
        public void ASequenceWithAMissingObjectOrAnAnimatedObjectWithoutAnimatorSaysWhichAndDoesNothing()
        {
            Host.LoadScene(ToolScenes.Sequences);

            // Each message names the sequence, the length of its object array and the offending
            // index.
            Assert.Equal("[Error] Missing - Object array with 2 has element 1 null!!!\n"
                + "[Error] NoAnimator - Object array with 1 has element 0 with no Animator component!!!", Errors());
            // The first object of the valid sequence is still inactive after load.
            Assert.False(Host.Get<GameObject[]>(GameObject.Find("Good").GetComponent<ActivateAndPlayObjFXAnim>(), "m_aoObj")[0].activeSelf);
        }
        #endregion

        #region Input test scene
        [Fact]
        public void TheInputTestListenerHearsEachEventOncePerRegistrationInTheStateTheTestManagerSets()
        {
            Host.LoadScene(ToolScenes.InputTest);
            Test oTest = Object.FindObjectOfType<Test>();

            Menu.Press("down");
            Menu.Press("up");
            // One press counts ten, once per listener registration, and only the HUMANSTATE
            // counters move.
            Assert.Equal(10, Host.Get<int>(oTest, "m_iCount_DownHS"));
            Assert.Equal(10, Host.Get<int>(oTest, "m_iCount_TapUpVARIANT2HS"));
            // The GODSTATE counter stays at zero while the manager holds HUMANSTATE.
            Assert.Equal(0, Host.Get<int>(oTest, "m_iCount_DownGS"));

            // After six seconds the test manager has switched the input state to GODSTATE, so the
            // next press is counted there.
            Host.StepSeconds(6.0f);
            Menu.Press("down");

            Assert.Equal(eInputState.GODSTATE, Object.FindObjectOfType<InputManager>().InputState);
            Assert.Equal(10, Host.Get<int>(oTest, "m_iCount_DownGS"));
            // The log holds exactly the two state changes, in the order they were set.
            Assert.Equal(new[] { "TestManager - HUMANSTATE", "TestManager - GODSTATE" }, Host.Log);
        }
        #endregion
    }
}
