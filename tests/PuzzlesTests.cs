/*
 * Plays each puzzle level with the celestial power granted and checks the puzzle's reaction over
 * stepped frames or seconds. Mask and Shine put the Tramp in the god state and aim the sun's ray
 * at a ground point, and MoveSunTo drags that ray to another point. Walking or turning the world
 * with the earth-rotation power moves the puzzle's objects. Assertions read glyph, gate, animator,
 * sound, saved keys, active scene and the Tramp's position. LetSunGo releases the two touches at
 * the sun's current screen position, so later keyboard or tap input is not read as a drag.
 */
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
        /// <summary>
        /// Drags the shining sun with both fingers (the second 150 pixels below) in ten frames until its ray stands above
        /// another point of the ground.
        /// </summary>
        private static void MoveSunTo(float fX)
        {
            // The start is the sun's own screen position; the target keeps its screen y and takes
            // only the screen x of the ground point.
            Vector3 v3From = Screen(Object.FindObjectOfType<Sun>().transform.position);
            Vector3 v3To = new Vector3(Screen(new Vector3(fX, 0.0f, 0.0f)).x, v3From.y, 0.0f);
            for (int i = 1; i <= 10; ++i)
            {
                // i/10 runs from 0.1 to 1.0, so the last frame lands exactly on the target; from x
                // 100 to 300 the touch passes 120, 140 and on to 300.
                Vector3 v3 = Vector3.Lerp(v3From, v3To, i / 10.0f);
                Type("touch 0 " + At(v3) + " down", "touch 1 " + At(v3 + Vector3.down * 150.0f) + " down", "frames 1");
            }
        }

        /// <summary>
        /// Lifts both fingers from the sun.
        /// </summary>
        private static void LetSunGo()
        {
            Vector3 v3Sun = Object.FindObjectOfType<Sun>().transform.position;
            // The sun is read again here, so the touches are lifted where the last drag left it.
            Type("touch 1 " + At(Screen(v3Sun) + Vector3.down * 150.0f) + " up", "touch 0 " + At(Screen(v3Sun)) + " up", "frames 2");
        }
        #endregion

        [Fact]
        public void TheSunRayOnTheCrystalsSwitchesTheGlyphsUntilAllAreOnAndTheGateOpens()
        {
            Play(LevelPuzzles.Glyphs, TouchInputType.VIRTUAL_STICK, 200, EPower.CELESTIAL);
            Glyph oFirst = GameObject.Find("Glyph0").GetComponent<Glyph>();
            Glyph oSecond = GameObject.Find("Glyph1").GetComponent<Glyph>();
            Gate oGate = Object.FindObjectOfType<Gate>();
            // Mask enters the god state before Shine; the BigMouth test calls it again to go back
            // to human mode.
            Mask();

            Shine(new Vector3(-3.0f, 0.0f, 0.0f));
            Host.Step(10);
            Assert.True(oFirst.Active);
            Assert.False(oSecond.Active);

            // Moving the ray to 3 turns the first glyph off and the second on; with only one on,
            // the gate stays shut.
            MoveSunTo(3.0f);
            Host.Step(10);
            Assert.False(oFirst.Active);
            Assert.True(oSecond.Active);
            Assert.False(oGate.GateOpen);

            // Back at -3, both glyphs count as on and the gate opens.
            MoveSunTo(-3.0f);
            Host.Step(10);
            Assert.True(oFirst.Active && oSecond.Active);
            Assert.True(oGate.GateOpen);
            Assert.True(oGate.Animation.IsPlaying("GlyphGate_Open"));
            Host.StepSeconds(0.3f);
            // 0.3 seconds after opening, the crystal is no longer reported hit by the sun.
            Assert.False(Object.FindObjectOfType<SunRay>().IsObjectHitBySun(GameObject.Find("CristalA")));
            Assert.Equal(string.Empty, Errors());
        }

        /// <summary>
        /// Plays the crystal puzzle with the earth's rotation owned; the ball, once seen, has fallen to the ground.
        /// </summary>
        private Rigidbody PlayCristalPuzzle()
        {
            Play(ToolScenes.CristalPuzzle, TouchInputType.VIRTUAL_STICK, 200, EPower.CELESTIAL, EPower.EARTHROTATE);
            Rigidbody oBall = GameObject.Find("CristalBall").GetComponent<Rigidbody>();
            // The ball is already resting at y 0.5 when the level is handed back, so each test
            // starts from the same spot.
            Assert.Equal(new Vector3(40.0f, 0.5f, 0.0f), oBall.position);
            return oBall;
        }

        [Fact]
        public void TheCrystalBallRolledIntoAWrongSpotGoesBackToItsStartAndFallsAgainASecondLater()
        {
            Rigidbody oBall = PlayCristalPuzzle();

            PressTramp();
            // Turning by 20 rolls the ball the wrong way; going kinematic marks the reset, which
            // lifts it to y 5 above its start.
            Turn(20);
            Until(() => oBall.isKinematic);
            Assert.Equal(new Vector3(40.0f, 5.0f, 0.0f), oBall.position);
            // After 1.1 seconds the ball is dynamic again and falls; the pulley stays disabled and
            // the machine idle.
            Host.StepSeconds(1.1f);

            Assert.False(oBall.isKinematic);
            Assert.False(GameObject.Find("Pulley").GetComponent<PulleyPlatform>().enabled);
            // The full path hash includes the layer name "Base.", so it must match exactly.
            Assert.Equal(Animator.StringToHash("Base.Level4_machine_idle"), GameObject.Find("Machine").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheCrystalBallRolledIntoItsSpotIsTweenedToTheSnapThenTheMachineStarts()
        {
            Rigidbody oBall = PlayCristalPuzzle();
            Animator oMachine = GameObject.Find("Machine").GetComponent<Animator>();

            PressTramp();
            // Turning by -20 rolls the ball toward its spot; it is caught, turned kinematic,
            // before x 45.
            Turn(-20);
            Until(() => oBall.isKinematic);
            Assert.True(oBall.position.x < 45.0f);
            Host.StepSeconds(1.0f);
            // One second in, the ball is between y 0.6 and 3, partway along its tween, with the
            // machine still silent.
            Assert.True(oBall.position.y > 0.6f && oBall.position.y < 3.0f);
            Assert.False(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_objects_ancient_machinery"));
            // Unity's Vector3 == allows tiny differences, so this ends when the tween reaches the
            // snap point.
            Until(() => oBall.position == new Vector3(50.0f, 3.0f, 0.0f));
            Assert.Equal(90.0f, oBall.rotation.eulerAngles.y, 2);
            // The machine switches state one frame after the snap, together with its sound and the
            // pulley.
            Host.Step();
            Assert.Equal(Animator.StringToHash("Base.Level4_machine_activationanimator"), oMachine.GetCurrentAnimatorStateInfo(0).fullPathHash);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_objects_ancient_machinery"));
            Assert.True(GameObject.Find("Pulley").GetComponent<PulleyPlatform>().enabled);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void FallenColumnsBreakTheWallThenTheLitMouthShowsItsPlatformsInTurnAndTheGemGlows()
        {
            Play(LevelPuzzles.BigMouth, TouchInputType.VIRTUAL_STICK, 200, EPower.CELESTIAL);
            Rigidbody oWall = GameObject.Find("BackWall").GetComponent<Rigidbody>();
            BoxCollider oPlatform = GameObject.Find("Platform0").GetComponent<BoxCollider>();
            Animator oGem = GameObject.Find("TeethGemFX").GetComponent<Animator>();
            Mask();
            Shine(new Vector3(4.0f, 0.0f, 0.0f));
            Host.StepSeconds(1.5f);
            // Before the wall breaks, 1.5 seconds of light leave the first platform hidden.
            Assert.False(oPlatform.enabled);

            // Back in human mode, the Tramp lets the pieces fall: the lower one reaches the trigger first.
            LetSunGo();
            Mask();
            Walk("RightArrow", () => m_oKeeper.TrampTransform.position.x > 2.0f);
            Until(() => GameObject.Find("ColumnPiece0").transform.position.y < 2.5f);
            // The wall stays kinematic when the first piece passes y 2.5 and turns dynamic later,
            // then moves along +z.
            Assert.True(oWall.isKinematic);
            Until(() => !oWall.isKinematic);
            Assert.True(oWall.velocity.z > 0.0f);
            Mask();
            Shine(new Vector3(4.0f, 0.0f, 0.0f));
            // From the second Shine: platform 0 appears between 1.2 and 1.7 seconds, the gem loops
            // by 2.2, platform 1 by 2.7, platform 2 by 3.7, and platform 0 is gone again by 6.7.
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
            Host.StepSeconds(1.0f);
            Assert.True(GameObject.Find("Platform2").GetComponent<BoxCollider>().enabled);
            Host.StepSeconds(3.0f);
            Assert.False(oPlatform.enabled);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void AStoneTheTrampLetsFallOnTheEmptyPlateTipsTheScaleAndOnceItStaysLevelTheGateOpens()
        {
            Play(LevelPuzzles.Justice, TouchInputType.VIRTUAL_STICK, 200, EPower.CELESTIAL);
            Transform oBeam = GameObject.Find("Balance").transform;
            Animation oGate = GameObject.Find("JusticeGate").GetComponent<Animation>();
            Host.StepSeconds(2.0f);
            // After two seconds the empty plate holds the beam at 30 degrees, checked to whole
            // degrees.
            Assert.Equal(30.0f, oBeam.eulerAngles.z, 0);

            Walk("LeftArrow", () => m_oKeeper.TrampTransform.position.x < -2.0f);
            Until(() => GameObject.Find("Stone1").transform.position.y < 4.0f);
            // eulerAngles wraps to 0..360, so a tilt past level the other way reads above 180,
            // such as -10 reading 350.
            Until(() => oBeam.eulerAngles.z > 180.0f);
            Assert.False(oGate.isPlaying);
            // The gate waits for the beam to stay level; after five more seconds it is checked
            // within 2 degrees on both sides of the wrap.
            Host.StepSeconds(5.0f);
            Until(() => oGate.isPlaying);
            Assert.True(oBeam.eulerAngles.z < 2.0f || oBeam.eulerAngles.z > 358.0f);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void ThePyramidTopLitForASecondStartsItsCinematicButAShorterLightStartsOver()
        {
            Play(LevelPuzzles.PiramidTop, TouchInputType.VIRTUAL_STICK, 200, EPower.CELESTIAL);
            PiramidTop oTop = Object.FindObjectOfType<PiramidTop>();
            Animator oAnimator = oTop.GetComponent<Animator>();
            bool bCinematic = false;
            GameObject.Find("PiramidCinematic").GetComponent<Cinematic>().OnCinematicStarted += () => bCinematic = true;
            Mask();
            Shine(new Vector3(4.0f, 0.0f, 0.0f));
            Host.StepSeconds(0.6f);
            Assert.True(oAnimator.GetCurrentAnimatorStateInfo(0).IsName("Lighting"));

            MoveSunTo(0.0f);
            Host.Step(2);
            Assert.False(oTop.IsHit);
            // Taking the ray away drops the top back to the Human state, discarding the 0.6
            // seconds already lit.
            Assert.True(oAnimator.GetCurrentAnimatorStateInfo(0).IsName("Human"));
            MoveSunTo(4.0f);
            Host.StepSeconds(0.6f);
            Assert.False(bCinematic);
            // The cinematic starts between 0.6 and 1.1 seconds after relighting, so only unbroken
            // light counts.
            Host.StepSeconds(0.5f);

            Assert.True(bCinematic);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_objects_sunActivated"));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheMeridianWithItsRunesInSunAndShadowStartsTheAscensionToLevel05()
        {
            Play(LevelPuzzles.Meridian, TouchInputType.VIRTUAL_STICK, 200, EPower.CELESTIAL);
            GameObject oLight = GameObject.Find("Meridian").transform.Find("MeridianLight").gameObject;
            // Seventy frames of walking right stop the Tramp between x 4 and 8, beside the
            // meridian with its light on.
            Type("key RightArrow down", "frames 70", "key RightArrow up", "frames 30");
            Assert.InRange(m_oKeeper.TrampTransform.position.x, 4.0f, 8.0f);
            Assert.True(oLight.activeSelf);

            Mask();
            Assert.True(m_oKeeper.MaskManager.IsInGodState);
            Shine(new Vector3(6.0f, 0.0f, 0.0f));
            Host.Step(3);
            Assert.Equal(MeridianRune.RuneStatus.SUN, GameObject.Find("Rune0").GetComponent<MeridianRune>().Status);
            Assert.Equal(MeridianRune.RuneStatus.SHADOW, GameObject.Find("Rune1").GetComponent<MeridianRune>().Status);
            // Once the runes are set, input is switched off for the sequence that follows.
            Assert.False(m_oKeeper.InputSystem.IsInputActive);
            // The god state ends within 2.2 seconds, the ascension state follows within four more,
            // and eight more load PuzzleCore.
            Host.StepSeconds(2.2f);
            Assert.False(m_oKeeper.MaskManager.IsInGodState);
            Host.StepSeconds(4.0f);
            Assert.Equal("CharAscension", m_oKeeper.TrampController.CurrentState);

            Host.StepSeconds(8.0f);
            Assert.Equal(LevelPuzzles.PuzzleCore, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The spawn point for PuzzleCore is saved as "SpawnPoint" under a key built from the
            // level name.
            Assert.Equal("SpawnPoint", SaveLoad.GetString("LastSpawnPointOnLevel_" + LevelPuzzles.PuzzleCore, string.Empty));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheLitCoreFlowsThroughTheTurnedValveIntoTheLastPipesThenTheStoryAndTheAscensionToTheBossArea()
        {
            Play(LevelPuzzles.PuzzleCore, TouchInputType.VIRTUAL_STICK, 200, EPower.CELESTIAL);
            PuzzleCore oCore = Object.FindObjectOfType<PuzzleCore>();
            PathElement oSecond = GameObject.Find("Pipe1").GetComponent<PathElement>();
            Mask();
            Shine(new Vector3(-4.0f, 0.0f, 0.0f));
            Host.StepSeconds(3.0f);
            Assert.True(GameObject.Find("Pipe0").GetComponent<PathElement>().IsFinished);
            // Lit alone, the flow finishes the first pipe and stops before the second, which waits
            // on the valve.
            Assert.False(oSecond.Executing);

            LetSunGo();
            // Tapping the valve after the touches are lifted turns it, and within 40 frames the
            // second pipe runs.
            Type("tap " + At(Screen(GameObject.Find("Valve").transform.position)), "frames 40");
            Assert.True(oSecond.Executing);
            Shine(new Vector3(8.0f, 0.0f, 0.0f));
            Host.StepSeconds(1.2f);
            // Light on the pipe doubles its speed, read 1.2 seconds in.
            Assert.Equal(2.0f, oSecond.SpeedChangeFactor);
            Host.StepSeconds(1.5f);
            Assert.True(oCore.IsPuzzleSolved);
            Assert.True(GameObject.Find("Target3").GetComponent<FinalPuzzleTarget>().IsActive);
            Assert.False(m_oKeeper.InputSystem.IsInputActive);

            // After the solve, the god state ends within 5.5 seconds; the story and ascension then
            // run for up to 25 more.
            Host.StepSeconds(5.5f);
            Assert.False(m_oKeeper.MaskManager.IsInGodState);
            Host.StepSeconds(25.0f);
            Assert.Equal(1, SaveLoad.GetInt("FinalPuzzle", 0));
            // The valve's solved direction is saved as the int value of its enum.
            Assert.Equal((int)WayPoint.eWayPointDirection.RIGHT, SaveLoad.GetInt("SolvedWayPoint_Valve", -1));
            Assert.Equal(new Vector3(-15.0f, 0.0f, 0.0f), m_oKeeper.TrampTransform.position);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void InAPuzzleAreaTheGodMenuResetsThePuzzleAndPutsTheTrampBackAtItsStart()
        {
            Play(LevelPuzzles.PuzzleReset, TouchInputType.VIRTUAL_STICK, 200, EPower.CELESTIAL);
            GameObject oGodGUI = GameObject.Find("IngameMenu").transform.Find("GodGUI").gameObject;
            Glyph oGlyph = GameObject.Find("Glyph1").GetComponent<Glyph>();
            Type("key RightArrow down", "frames 120", "key RightArrow up", "frames 30");
            Assert.True(m_oKeeper.TrampTransform.position.x > 6.0f);
            Mask();
            // The god menu shows only inside a puzzle area, reached after 120 frames of walking
            // right.
            Assert.True(oGodGUI.activeSelf);
            Shine(new Vector3(3.0f, 0.0f, 0.0f));
            Host.Step(5);
            Assert.True(oGlyph.Active);

            Menu.PointAt("click", GameObject.Find("PuzzleResetButton"));
            // With no frames stepped after the click, the glyph is already off and the Tramp is
            // back at x 4.
            Assert.False(oGlyph.Active);
            Assert.Equal(4.0f, m_oKeeper.TrampTransform.position.x, 3);
            Assert.Equal(string.Empty, Errors());
        }
    }
}
