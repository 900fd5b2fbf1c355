using Example;
using LantaRa;
using PRIRALIX;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The puzzles, each played in its own level: lit by the sun's ray, walked into, balanced, reset from the HUD.
    /// </summary>
    public class PuzzlesTests : GameTest
    {
        #region Helpers
        private Keeper m_oKeeper;

        public PuzzlesTests()
        {
            LevelPuzzles.Register();
            Host.ScreenSize(1280, 720);
        }

        /// <summary>
        /// Loads a puzzle's level (mask and celestial power caught, virtual-stick controls, no first-play cinematic) and
        /// plays until the Tramp stands at its spawn point.
        /// </summary>
        private void Play(string sScene)
        {
            SaveLoad.SetInt("FirstPlayCinematic", 1);
            SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);
            SaveLoad.SetInt(Savenames.GodPowerPrefix + EPower.CELESTIAL, 1);
            SaveLoad.SetInt(TrampPlayerInput.TouchInputTypeKey, (int)TouchInputType.VIRTUAL_STICK);
            Host.LoadScene(sScene);
            Host.Step(120);
            m_oKeeper = Object.FindObjectOfType<Keeper>();
        }

        /// <summary>
        /// The mask's key: into God mode, where the sun is dragged.
        /// </summary>
        private static void GodMode()
        {
            Type("key Tab down", "frames 1", "key Tab up", "frames 60");
        }

        /// <summary>
        /// Puts a finger on the sun, drags it until it stands above a point of the ground and puts a second finger
        /// down below it, which shoots its ray straight down; both fingers stay down.
        /// </summary>
        private static void ShineSunOn(float fX)
        {
            Type("touch 0 " + Screen(Object.FindObjectOfType<Sun>().transform.position) + " down", "frames 2");
            DragSunTo(fX, false);
            Type("touch 1 " + Screen(Object.FindObjectOfType<Sun>().transform.position, -150) + " down", "frames 2");
        }

        /// <summary>
        /// Drags the shining sun with both fingers until its ray stands above another point.
        /// </summary>
        private static void MoveSunTo(float fX)
        {
            DragSunTo(fX, true);
        }

        /// <summary>
        /// Moves the finger on the sun (and the second one 150 pixels below it, while shining) in ten frames to above a
        /// point of the ground.
        /// </summary>
        private static void DragSunTo(float fX, bool bShining)
        {
            Vector3 v3From = Camera.main.WorldToScreenPoint(Object.FindObjectOfType<Sun>().transform.position);
            Vector3 v3To = new Vector3(Camera.main.WorldToScreenPoint(new Vector3(fX, 0.0f, 0.0f)).x, v3From.y, 0.0f);
            for (int i = 1; i <= 10; ++i)
            {
                Vector3 v3 = Vector3.Lerp(v3From, v3To, i / 10.0f);
                Type("touch 0 " + (int)v3.x + " " + (int)v3.y + " down", bShining ? "touch 1 " + (int)v3.x + " " + (int)(v3.y - 150) + " down" : "", "frames 1");
            }
        }

        /// <summary>
        /// Lifts both fingers from the sun.
        /// </summary>
        private static void LetSunGo()
        {
            Vector3 v3Sun = Object.FindObjectOfType<Sun>().transform.position;
            Type("touch 1 " + Screen(v3Sun, -150) + " up", "touch 0 " + Screen(v3Sun) + " up", "frames 2");
        }

        /// <summary>
        /// Holds a key until the condition holds (at most 400 frames), then lets it go.
        /// </summary>
        private static void Walk(string sKey, System.Func<bool> oCondition)
        {
            Type("key " + sKey + " down");
            Until(oCondition);
            Type("key " + sKey + " up");
        }

        /// <summary>
        /// Plays frames until the condition holds (at most 400).
        /// </summary>
        private static void Until(System.Func<bool> oCondition)
        {
            for (int i = 0; i < 400 && !oCondition(); ++i)
            {
                Host.Step();
            }
            Assert.True(oCondition());
        }

        private static void Type(params string[] asLines)
        {
            foreach (string sLine in asLines)
            {
                Assert.Null(Example.Program.Command(sLine));
            }
        }

        private static string Screen(Vector3 v3World, int iUp = 0)
        {
            Vector3 v3 = Camera.main.WorldToScreenPoint(v3World);
            return ((int)v3.x) + " " + ((int)v3.y + iUp);
        }
        #endregion

        [Fact]
        public void TheSunRayOnTheCrystalsSwitchesTheGlyphsUntilAllAreOnAndTheGateOpens()
        {
            Play(LevelPuzzles.Glyphs);
            Glyph oFirst = GameObject.Find("Glyph0").GetComponent<Glyph>();
            Glyph oSecond = GameObject.Find("Glyph1").GetComponent<Glyph>();
            Gate oGate = Object.FindObjectOfType<Gate>();
            GodMode();

            ShineSunOn(-3.0f);
            Host.Step(10);
            Assert.True(oFirst.Active);
            Assert.False(oSecond.Active);

            MoveSunTo(3.0f);
            Host.Step(10);
            Assert.False(oFirst.Active);
            Assert.True(oSecond.Active);
            Assert.False(oGate.GateOpen);

            MoveSunTo(-3.0f);
            Host.Step(10);
            Assert.True(oFirst.Active && oSecond.Active);
            Assert.True(oGate.GateOpen);
            Assert.True(oGate.Animation.IsPlaying("GlyphGate_Open"));
            Host.StepSeconds(0.3f);
            Assert.False(Object.FindObjectOfType<SunRay>().IsObjectHitBySun(GameObject.Find("CristalA")));
            Assert.Equal(string.Empty, Errors());
        }

        /// <summary>
        /// Plays the crystal puzzle with the earth's rotation owned; the ball, once seen, has fallen to the ground.
        /// </summary>
        private Rigidbody PlayCristalPuzzle()
        {
            ToolScenes.Register();
            SaveLoad.SetInt(Savenames.GodPowerPrefix + EPower.EARTHROTATE, 1);
            Play(ToolScenes.CristalPuzzle);
            Rigidbody oBall = GameObject.Find("CristalBall").GetComponent<Rigidbody>();
            Assert.Equal(new Vector3(40.0f, 0.5f, 0.0f), oBall.position);
            return oBall;
        }

        /// <summary>
        /// In God mode (a tap on the Tramp), two fingers turn the earth a degree a frame; gravity pulls to the left when
        /// the degrees are positive, to the right when negative.
        /// </summary>
        private void TurnTheEarth(int iDegrees)
        {
            string sTramp = Screen(m_oKeeper.TrampTransform.position + Vector3.up);
            Type("touch 0 " + sTramp + " down", "frames 2", "touch 0 " + sTramp + " up", "frames 90", "touch 0 400 360 down", "touch 1 880 360 down", "frames 2");
            for (int i = 1; i <= Mathf.Abs(iDegrees); ++i)
            {
                Vector3 v3Half = Quaternion.Euler(0.0f, 0.0f, i * Mathf.Sign(iDegrees)) * new Vector3(240.0f, 0.0f, 0.0f);
                Type("touch 0 " + (int)(640.0f - v3Half.x) + " " + (int)(360.0f - v3Half.y) + " down", "touch 1 " + (int)(640.0f + v3Half.x) + " " + (int)(360.0f + v3Half.y) + " down", "frames 1");
            }
            Type("touch 0 400 360 up", "touch 1 880 360 up", "frames 2");
        }

        [Fact]
        public void TheCrystalBallRolledIntoAWrongSpotGoesBackToItsStartAndFallsAgainASecondLater()
        {
            Rigidbody oBall = PlayCristalPuzzle();

            TurnTheEarth(20);
            Until(() => oBall.isKinematic);
            Assert.Equal(new Vector3(40.0f, 5.0f, 0.0f), oBall.position);
            Host.StepSeconds(1.1f);

            Assert.False(oBall.isKinematic);
            Assert.False(GameObject.Find("Pulley").GetComponent<PulleyPlatform>().enabled);
            Assert.Equal(Animator.StringToHash("Base.Level4_machine_idle"), GameObject.Find("Machine").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheCrystalBallRolledIntoItsSpotIsTweenedToTheSnapThenTheMachineStarts()
        {
            Rigidbody oBall = PlayCristalPuzzle();
            Animator oMachine = GameObject.Find("Machine").GetComponent<Animator>();

            TurnTheEarth(-20);
            Until(() => oBall.isKinematic);
            Assert.True(oBall.position.x < 45.0f);
            Host.StepSeconds(1.0f);
            Assert.True(oBall.position.y > 0.6f && oBall.position.y < 3.0f);
            Assert.False(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_objects_ancient_machinery"));
            Until(() => oBall.position == new Vector3(50.0f, 3.0f, 0.0f));
            Assert.Equal(90.0f, oBall.rotation.eulerAngles.y, 2);
            Host.Step();
            Assert.Equal(Animator.StringToHash("Base.Level4_machine_activationanimator"), oMachine.GetCurrentAnimatorStateInfo(0).fullPathHash);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_objects_ancient_machinery"));
            Assert.True(GameObject.Find("Pulley").GetComponent<PulleyPlatform>().enabled);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void FallenColumnsBreakTheWallThenTheLitMouthShowsItsPlatformsInTurnAndTheGemGlows()
        {
            Play(LevelPuzzles.BigMouth);
            Rigidbody oWall = GameObject.Find("BackWall").GetComponent<Rigidbody>();
            BoxCollider oPlatform = GameObject.Find("Platform0").GetComponent<BoxCollider>();
            Animator oGem = GameObject.Find("TeethGemFX").GetComponent<Animator>();
            GodMode();
            ShineSunOn(4.0f);
            Host.StepSeconds(1.5f);
            Assert.False(oPlatform.enabled);

            // Back in human mode, the Tramp lets the pieces fall: the lower one reaches the trigger first.
            LetSunGo();
            GodMode();
            Walk("RightArrow", () => m_oKeeper.TrampTransform.position.x > 2.0f);
            Until(() => GameObject.Find("ColumnPiece0").transform.position.y < 2.5f);
            Assert.True(oWall.isKinematic);
            Until(() => !oWall.isKinematic);
            Assert.True(oWall.velocity.z > 0.0f);
            GodMode();
            ShineSunOn(4.0f);
            Host.StepSeconds(1.2f);
            Assert.False(oPlatform.enabled);
            Host.StepSeconds(0.5f);
            Assert.True(oPlatform.enabled);
            Assert.True(oPlatform.GetComponent<MeshRenderer>().enabled);
            Assert.False(GameObject.Find("Platform1").GetComponent<BoxCollider>().enabled);
            Host.StepSeconds(0.5f);
            Assert.True(oGem.GetCurrentAnimatorStateInfo(0).IsName("Loop"));
            Host.StepSeconds(0.5f);
            Assert.True(GameObject.Find("Platform1").GetComponent<BoxCollider>().enabled);
            Host.StepSeconds(4.0f);
            Assert.False(oPlatform.enabled);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void AStoneTheTrampLetsFallOnTheEmptyPlateTipsTheScaleAndOnceItStaysLevelTheGateOpens()
        {
            Play(LevelPuzzles.Justice);
            Transform oBeam = GameObject.Find("Balance").transform;
            Animation oGate = GameObject.Find("JusticeGate").GetComponent<Animation>();
            Host.StepSeconds(2.0f);
            Assert.Equal(30.0f, oBeam.eulerAngles.z, 0);

            Walk("LeftArrow", () => m_oKeeper.TrampTransform.position.x < -2.0f);
            Until(() => GameObject.Find("Stone1").transform.position.y < 4.0f);
            Until(() => oBeam.eulerAngles.z > 180.0f);
            Assert.False(oGate.isPlaying);
            Host.StepSeconds(5.0f);
            Until(() => oGate.isPlaying);
            Assert.True(oBeam.eulerAngles.z < 2.0f || oBeam.eulerAngles.z > 358.0f);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void ThePyramidTopLitForASecondStartsItsCinematicButAShorterLightStartsOver()
        {
            Play(LevelPuzzles.PiramidTop);
            PiramidTop oTop = Object.FindObjectOfType<PiramidTop>();
            Animator oAnimator = oTop.GetComponent<Animator>();
            bool bCinematic = false;
            GameObject.Find("PiramidCinematic").GetComponent<Cinematic>().OnCinematicStarted += () => bCinematic = true;
            GodMode();
            ShineSunOn(4.0f);
            Host.StepSeconds(0.6f);
            Assert.True(oAnimator.GetCurrentAnimatorStateInfo(0).IsName("Lighting"));

            MoveSunTo(0.0f);
            Host.Step(2);
            Assert.False(oTop.IsHit);
            Assert.True(oAnimator.GetCurrentAnimatorStateInfo(0).IsName("Human"));
            MoveSunTo(4.0f);
            Host.StepSeconds(0.6f);
            Assert.False(bCinematic);
            Host.StepSeconds(0.5f);

            Assert.True(bCinematic);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_objects_sunActivated"));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheMeridianWithItsRunesInSunAndShadowStartsTheAscensionToLevel05()
        {
            Play(LevelPuzzles.Meridian);
            GameObject oLight = GameObject.Find("Meridian").transform.Find("MeridianLight").gameObject;
            Type("key RightArrow down", "frames 70", "key RightArrow up", "frames 30");
            Assert.InRange(m_oKeeper.TrampTransform.position.x, 4.0f, 8.0f);
            Assert.True(oLight.activeSelf);

            GodMode();
            Assert.True(m_oKeeper.MaskManager.IsInGodState);
            ShineSunOn(6.0f);
            Host.Step(3);
            Assert.Equal(MeridianRune.RuneStatus.SUN, GameObject.Find("Rune0").GetComponent<MeridianRune>().Status);
            Assert.Equal(MeridianRune.RuneStatus.SHADOW, GameObject.Find("Rune1").GetComponent<MeridianRune>().Status);
            Assert.False(m_oKeeper.InputSystem.IsInputActive);
            Host.StepSeconds(2.2f);
            Assert.False(m_oKeeper.MaskManager.IsInGodState);
            Host.StepSeconds(4.0f);
            Assert.Equal("CharAscension", m_oKeeper.TrampController.CurrentState);

            Host.StepSeconds(8.0f);
            Assert.Equal(LevelPuzzles.PuzzleCore, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal("SpawnPoint", SaveLoad.GetString("LastSpawnPointOnLevel_" + LevelPuzzles.PuzzleCore, string.Empty));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheLitCoreFlowsThroughTheTurnedValveIntoTheLastPipesThenTheStoryAndTheAscensionToTheBossArea()
        {
            Play(LevelPuzzles.PuzzleCore);
            PuzzleCore oCore = Object.FindObjectOfType<PuzzleCore>();
            PathElement oSecond = GameObject.Find("Pipe1").GetComponent<PathElement>();
            GodMode();
            ShineSunOn(-4.0f);
            Host.StepSeconds(3.0f);
            Assert.True(GameObject.Find("Pipe0").GetComponent<PathElement>().IsFinished);
            Assert.False(oSecond.Executing);

            LetSunGo();
            Type("tap " + Screen(GameObject.Find("Valve").transform.position), "frames 40");
            Assert.True(oSecond.Executing);
            ShineSunOn(8.0f);
            Host.StepSeconds(1.2f);
            Assert.Equal(2.0f, oSecond.SpeedChangeFactor);
            Host.StepSeconds(1.5f);
            Assert.True(oCore.IsPuzzleSolved);
            Assert.True(GameObject.Find("Target3").GetComponent<FinalPuzzleTarget>().IsActive);
            Assert.False(m_oKeeper.InputSystem.IsInputActive);

            Host.StepSeconds(5.5f);
            Assert.False(m_oKeeper.MaskManager.IsInGodState);
            Host.StepSeconds(25.0f);
            Assert.Equal(1, SaveLoad.GetInt("FinalPuzzle", 0));
            Assert.Equal((int)WayPoint.eWayPointDirection.RIGHT, SaveLoad.GetInt("SolvedWayPoint_Valve", -1));
            Assert.Equal(new Vector3(-15.0f, 0.0f, 0.0f), m_oKeeper.TrampTransform.position);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void InAPuzzleAreaTheGodMenuResetsThePuzzleAndPutsTheTrampBackAtItsStart()
        {
            Play(LevelPuzzles.PuzzleReset);
            GameObject oGodGUI = GameObject.Find("IngameMenu").transform.Find("GodGUI").gameObject;
            Glyph oGlyph = GameObject.Find("Glyph1").GetComponent<Glyph>();
            Type("key RightArrow down", "frames 120", "key RightArrow up", "frames 30");
            Assert.True(m_oKeeper.TrampTransform.position.x > 6.0f);
            GodMode();
            Assert.True(oGodGUI.activeSelf);
            ShineSunOn(3.0f);
            Host.Step(5);
            Assert.True(oGlyph.Active);

            Menu.PointAt("click", GameObject.Find("PuzzleResetButton"));
            Assert.False(oGlyph.Active);
            Assert.Equal(4.0f, m_oKeeper.TrampTransform.position.x, 3);
            Assert.Equal(string.Empty, Errors());
        }
    }
}
