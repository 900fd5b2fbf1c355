/*
 * Plays the first level through the GameTest harness and checks its behaviour. Each test loads or
 * plays the scene, feeds scripted input lines through Type, Press and Menu, then checks the
 * Tramp's state name and position, the game state, saved values and event counts. Values saved
 * before loading decide the control scheme, the spawn point and whether the first-play cinematic
 * runs. Tests that load a scene through Host look up the Keeper themselves, while tests started by
 * Play use m_oKeeper as it stands. After a scene change the Keeper must be found again.
 */
using Example;
using LantaRa;
using PRIRALIX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The level played from the start: the session, the Tramp's moves on typed input, pause, death, leaving.
    /// </summary>
    public class LevelTests : GameTest
    {
        #region Helpers
        // Screen points of the level's camera (1280x720, the Tramp at the origin): the ground 4.5 units to the right,
        // and high above the Tramp.
        private const string mk_sTapGroundRight = "887 250";
        /// <summary>
        /// The ground point lies 887 - 640 = 247 pixels right of the screen centre, which the
        /// comment above equates with 4.5 units. This point lies 500 - 360 = 140 pixels above the
        /// centre, on the Tramp's vertical line.
        /// </summary>
        private const string mk_sTapAboveTramp = "640 500";

        /// <summary>
        /// Sends a key down, then up, with one frame after each, so the key is seen held for one
        /// frame and released before the next input line.
        /// </summary>
        private static void Press(string sKey)
        {
            Type("key " + sKey + " down", "frames 1", "key " + sKey + " up", "frames 1");
        }
        #endregion

        #region The level session
        [Fact]
        public void TheLevelStartsPlayingWithTheTrampRespawnedAtTheFirstSpawnPointAndTheInputOn()
        {
            // Written before the scene loads, so the level reads this control setting when it
            // starts rather than whatever an earlier run saved.
            SaveLoad.SetInt(TrampPlayerInput.TouchInputTypeKey, 0);
            Host.LoadScene(Scenes.FirstLevel);
            Host.Step(5);
            m_oKeeper = UnityEngine.Object.FindObjectOfType<Keeper>();
            Assert.Equal("Play", GameState);
            // Five frames in, the game state is already Play but input is still off. The two do
            // not switch on together.
            Assert.False(m_oKeeper.InputSystem.IsInputActive);

            // This brings the total to 200 frames, the same settling time the later-play test
            // waits before it checks the Tramp.
            Host.Step(195);

            Assert.Equal("CharIdle", State);
            Assert.Equal(Vector3.zero, Position);
            Assert.True(m_oKeeper.GameManager.GameStarted);
            Assert.True(m_oKeeper.InputSystem.IsInputActive);
            // The spawn point is recorded twice: on the RespawnManager, and in the save under a
            // key made of LastSpawnPointOnLevel plus the level's scene name.
            Assert.Equal("SpawnPoint", m_oKeeper.RespawnManager.LastSpawnPointFired.name);
            Assert.Equal("SpawnPoint", SaveLoad.GetString(Savenames.LastSpawnPointOnLevel + Scenes.FirstLevel, string.Empty));
            Assert.Equal(Scenes.FirstLevel, SaveLoad.GetString(Savenames.LatestPlayedLevel, string.Empty));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheFirstPlayKeepsTheInputOffAndTheHudHiddenDuringItsCinematic()
        {
            // FirstPlayCinematic is not set here, so the level runs with whatever the save holds
            // for it. The check below expects the level to set it to 1 itself.
            Host.LoadScene(Scenes.FirstLevel);
            Host.Step(110);
            m_oKeeper = UnityEngine.Object.FindObjectOfType<Keeper>();

            Assert.Equal("CharIdle", State);
            Assert.False(m_oKeeper.InputSystem.IsInputActive);
            // GameObject.Find returns only active objects, so a null result here means the pause
            // button is hidden.
            Assert.False(GameObject.Find("PauseButton") != null);
            Assert.Equal(1, SaveLoad.GetInt("FirstPlayCinematic", 0));

            // The tap that ends the cinematic must not also walk the Tramp, so the position is
            // still expected at the origin afterwards.
            Type("tap " + mk_sTapGroundRight, "frames 90");

            Assert.True(m_oKeeper.InputSystem.IsInputActive);
            Assert.True(GameObject.Find("PauseButton").activeInHierarchy);
            Assert.Equal(Vector3.zero, Position);
        }

        [Fact]
        public void ALaterPlayStartsAtTheSavedSpawnPointWithTheHudAndNoCinematic()
        {
            // The save a play that walked past the second spawn point leaves.
            SaveLoad.SetString(Savenames.LastSpawnPointOnLevel + Scenes.FirstLevel, "SpawnPoint_02");
            // Both spawn point names are stored under keys prefixed with the level's scene name,
            // matching the keys the level itself writes.
            SaveLoad.SetInt(Scenes.FirstLevel + "SpawnPoint", 2);
            SaveLoad.SetInt(Scenes.FirstLevel + "SpawnPoint_02", 2);
            SaveLoad.SetInt(TrampPlayerInput.TouchInputTypeKey, 0);
            // Set to 1 so the cinematic counts as already seen. The log check at the end confirms
            // no full-screen movie was asked for.
            SaveLoad.SetInt("FirstPlayCinematic", 1);

            // Opened from the boot after a frame, so that the level's first frame holds a physics step.
            Host.LoadScene(Scenes.Boot);
            Host.Step();
            // One frame in the boot scene, then the load, then 200 frames, which is the same
            // settling time as the first test.
            Type("frames 1", "load " + Scenes.FirstLevel, "frames 200");
            m_oKeeper = UnityEngine.Object.FindObjectOfType<Keeper>();

            Assert.Equal("CharIdle", State);
            // The Tramp appears at x = 20, the place SpawnPoint_02 gives, not at the origin used
            // by a fresh start.
            Assert.Equal(new Vector3(20.0f, 0.0f, 0.0f), Position);
            Assert.True(GameObject.Find("PauseButton").activeInHierarchy);
            Assert.DoesNotContain(Host.Log, s => s.Contains("PlayFullScreenMovie"));
        }
        #endregion

        #region Walking and jumping
        [Fact]
        public void ATapOnTheGroundWalksTheTrampToThePointWhereItStops()
        {
            Play(Scenes.FirstLevel, TouchInputType.GESTURE);

            // After 20 frames the Tramp is expected to be walking toward the 4.5-unit point.
            Type("tap " + mk_sTapGroundRight, "frames 20");
            Assert.Equal("CharWalk", State);

            Type("frames 100");
            Assert.Equal("CharIdle", State);
            // After 100 more frames it has stopped. The range of 3.5 to 5.0 allows for where the
            // stop lands around the 4.5 target, and the y check uses three decimal places.
            Assert.InRange(Position.x, 3.5f, 5.0f);
            Assert.Equal(0.0f, Position.y, 3);
        }

        [Fact]
        public void ATapHighAboveTheTrampMakesItJumpUpAndLand()
        {
            Play(Scenes.FirstLevel, TouchInputType.GESTURE);

            Type("tap " + mk_sTapAboveTramp, "frames 20");
            Assert.Equal("CharJump", State);
            Assert.True(Position.y > 3.0f);

            Type("frames 60");
            Assert.Equal("CharIdle", State);
            // After landing the whole vector is back at zero, so the jump adds no sideways drift.
            Assert.Equal(new Vector3(0.0f, 0.0f, 0.0f), Position);
        }

        [Fact]
        public void AMouseClickIsTheJumpButtonNotAMoveToThePoint()
        {
            Play(Scenes.FirstLevel, TouchInputType.GESTURE);

            // The same screen point as the walking tap, but as a mouse click. The Tramp jumps and
            // x stays at 0.
            Type("click " + mk_sTapGroundRight, "frames 15");

            Assert.Equal("CharJump", State);
            Assert.Equal(0.0f, Position.x, 3);
        }

        [Fact]
        public void ArrowKeysWalkTheTrampWithTheVirtualStickControls()
        {
            // No touch input type is passed, unlike the gesture tests. The arrow checks depend on
            // the stick controls this gives.
            Play(Scenes.FirstLevel);

            Type("key RightArrow down", "frames 60");
            Assert.Equal("CharWalk", State);
            Assert.True(Position.x > 2.0f);

            Type("key RightArrow up", "frames 60");
            // The stop point is taken after the key is released. The left walk that follows must
            // end left of it.
            float fStop = Position.x;
            Assert.Equal("CharIdle", State);

            // This is 30 frames of walking left followed by 60 frames of settling.
            Type("key LeftArrow down", "frames 30", "key LeftArrow up", "frames 60");
            Assert.True(Position.x < fStop);
        }

        [Fact]
        public void ArrowKeysDoNotMoveTheTrampWithTheTouchControls()
        {
            Play(Scenes.FirstLevel, TouchInputType.GESTURE);

            // With gesture controls the same right-arrow hold leaves x at 0 and the state idle.
            Type("key RightArrow down", "frames 60", "key RightArrow up", "frames 10");

            Assert.Equal("CharIdle", State);
            Assert.Equal(0.0f, Position.x, 3);
        }

        [Fact]
        public void AFingerDraggedOnTheLeftHalfIsAVirtualStickThatWalksTheTramp()
        {
            Play(Scenes.FirstLevel);

            // Both touch points, x 300 and x 400, lie in the left half of the 1280-pixel screen.
            // The second point drags the finger 100 pixels right, which walks the Tramp.
            Type("touch 0 300 300 down", "frames 2", "touch 0 400 300 down", "frames 60");
            Assert.Equal("CharWalk", State);
            Assert.True(Position.x > 2.0f);

            Type("touch 0 400 300 up", "frames 60");
            Assert.Equal("CharIdle", State);
        }

        [Fact]
        public void ThePadsStickLetGoInTheFrameAnArrowIsPressedStopsTheTramp()
        {
            Play(Scenes.FirstLevel);
            // Attaches a pad and pushes its axis 0 to 1, which walks the Tramp as a right push
            // would.
            Type("pad attach", "axis joystick 1 analog 0 1", "frames 30");
            Assert.Equal("CharWalk", State);

            // The stick goes back to 0 in the same frame as a one-frame LeftArrow press. The
            // checks below show the Tramp stopping instead of walking on.
            Type("axis joystick 1 analog 0 0", "key LeftArrow down", "frames 1", "key LeftArrow up", "frames 30");
            float fStop = Position.x;
            // The position must not change over these 60 frames, so the Tramp has fully stopped
            // rather than drifting.
            Type("frames 60");

            Assert.Equal("CharIdle", State);
            Assert.Equal(fStop, Position.x, 3);
        }

        [Fact]
        public void TheJumpKeyMakesTheTrampJumpAndLand()
        {
            Play(Scenes.FirstLevel);

            Press("Space");
            Type("frames 20");
            Assert.Equal("CharJump", State);
            Assert.True(Position.y > 3.0f);

            Type("frames 60");
            Assert.Equal("CharIdle", State);
            Assert.Equal(0.0f, Position.y, 3);
        }

        [Fact]
        public void JumpingWhileWalkingLandsWalkingFartherOn()
        {
            Play(Scenes.FirstLevel);

            // RightArrow stays held through the jump and the landing, about 90 frames in all.
            Type("key RightArrow down", "frames 30");
            Press("Space");
            Type("frames 20");
            Assert.Equal("CharJump", State);

            Type("frames 40");
            Assert.Equal("CharWalk", State);
            // The landing state is a walk, not idle, and it lands past x 5 because the held arrow
            // keeps the Tramp moving.
            Assert.True(Position.x > 5.0f);
            Assert.Equal(0.0f, Position.y, 3);
        }
        #endregion

        #region Pause, death, restart
        [Fact]
        public void TheHudPausesAndUnpausesTheGame()
        {
            Play(Scenes.FirstLevel, TouchInputType.GESTURE);
            int iPauses = 0;
            int iUnpauses = 0;
            // The counters show that each Escape press raises exactly one pause or unpause event.
            m_oKeeper.GameManager.OnPause += () => ++iPauses;
            m_oKeeper.GameManager.OnUnPause += () => ++iUnpauses;

            Press("Escape");
            Assert.Equal("Pause", GameState);
            Assert.True(GameObject.Find("BackButton").activeInHierarchy);
            // While paused, a 60-frame ground tap leaves x at 0.
            Type("tap " + mk_sTapGroundRight, "frames 60");
            Assert.Equal(0.0f, Position.x, 3);

            Press("Escape");
            Assert.Equal("Play", GameState);
            // After unpausing, the same tap walks the Tramp past 3.5 in 120 frames.
            Type("tap " + mk_sTapGroundRight, "frames 120");
            Assert.True(Position.x > 3.5f);
            Assert.Equal(1, iPauses);
            Assert.Equal(1, iUnpauses);
        }

        [Fact]
        public void TheHudsButtonsPauseResumeAndLeaveByTapsAndClicksWithoutMovingTheTramp()
        {
            Play(Scenes.FirstLevel, TouchInputType.GESTURE);

            // The HUD taps must not count as ground taps, so the state stays idle and the position
            // stays zero.
            Menu.Tap("PauseButton");
            Assert.Equal("Pause", GameState);
            Assert.Equal("CharIdle", State);
            Menu.Tap("BackButton");
            Assert.Equal("Play", GameState);
            Menu.Click("PauseButton");
            Assert.Equal("Pause", GameState);
            Assert.Equal("CharIdle", State);
            Type("frames 60");
            Assert.Equal(Vector3.zero, Position);
            Menu.Click("MainMenuButton");
            // MainMenuButton only asks for confirmation. The scene changes once Yes is clicked and
            // 60 frames pass.
            Menu.Click("Yes");
            Type("frames 60");

            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AfterTheStickMovedThePadsJumpButtonJumpsAndReturnDoesNotPause()
        {
            Play(Scenes.FirstLevel);
            // The stick is moved and then released, so the pad has been used before its jump
            // button is pressed.
            Type("pad attach", "axis joystick 1 analog 0 1", "frames 5", "axis joystick 1 analog 0 0", "frames 30");

            Press("joystick button 0");
            Assert.Equal("CharJump", State);
            Type("frames 60");
            // Return comes after the landing. The game staying in Play with no menu entry selected
            // shows Return does not open the pause menu in this case.
            Press("Return");

            Assert.Equal("Play", GameState);
            Assert.Null(Menu.Selected());
        }

        [Fact]
        public void LosingTheFocusPausesTheGameUntilItComesBack()
        {
            Play(Scenes.FirstLevel, TouchInputType.GESTURE);
            int iPauses = 0;
            m_oKeeper.GameManager.OnPause += () => ++iPauses;

            // Losing focus raises one pause, and a tap during it leaves x at 0.
            Type("focus off", "frames 5", "tap " + mk_sTapGroundRight, "frames 60");
            Assert.Equal(1, iPauses);
            Assert.Equal(0.0f, Position.x, 3);

            // Focus coming back lets the same tap walk the Tramp past 3.5.
            Type("focus on", "frames 5", "tap " + mk_sTapGroundRight, "frames 120");
            Assert.True(Position.x > 3.5f);
        }

        [Fact]
        public void FallingInThePitKillsTheTrampWhichRespawnsAtTheLastSpawnPoint()
        {
            Play(Scenes.FirstLevel);
            bool bDead = false;
            m_oKeeper.TrampController.OnDead += () => bDead = true;

            // Holding right for 240 frames, then waiting 90 frames, ends with the Tramp dead.
            // OnDead has fired and the state is CharDead.
            Type("key RightArrow down", "frames 240", "key RightArrow up", "frames 90");
            Assert.True(bDead);
            Assert.Equal("CharDead", State);

            Type("frames 240");
            Assert.Equal("CharIdle", State);
            // The Tramp respawns at the origin, the position the first spawn point gave in the
            // first test.
            Assert.Equal(Vector3.zero, Position);
            Assert.False(m_oKeeper.TrampController.IsDead);
        }
        #endregion

        #region Leaving the level
        [Fact]
        public void ThePauseMenuGoesBackToTheMainMenuOnceTheAdviceIsAnswered()
        {
            Play(Scenes.FirstLevel, TouchInputType.GESTURE);
            bool bStopped = false;
            m_oKeeper.GameManager.OnGameStopped += () => bStopped = true;

            // Escape opens the pause menu. Two DownArrow presses and Return then choose the entry
            // that brings up the advice panel.
            Press("Escape");
            Press("DownArrow");
            Press("DownArrow");
            Press("Return");
            Assert.True(GameObject.Find("AdvicePanel").activeInHierarchy);
            Press("LeftArrow");
            // LeftArrow and Return answer the advice. OnGameStopped fires at once, and the main
            // menu is active 60 frames later.
            Press("Return");
            Assert.True(bStopped);
            Type("frames 60");

            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheAreaAtTheEndLoadsTheNextLevelBehindTheLoadingFades()
        {
            Play(Scenes.FirstLevel);
            bool bFinished = false;
            m_oKeeper.GameManager.OnGameFinished += () => bFinished = true;

            // Right is held for 125 frames before the jump and stays held through the 180 frames
            // that follow, carrying the Tramp to the end area.
            Type("key RightArrow down", "frames 125");
            Press("Space");
            Type("frames 180");
            Assert.True(bFinished);
            // SpawnPoint_02 has fired on the way to the end, and the loading fade is already
            // running while the old scene is still active.
            Assert.Equal("SpawnPoint_02", m_oKeeper.RespawnManager.LastSpawnPointFired.name);
            Assert.True(UnityEngine.Object.FindObjectOfType<Loading>().IsFading);
            Type("key RightArrow up", "frames 60");

            Assert.Equal(LevelScene.NextLevel, SceneManager.GetActiveScene().name);
            // The new scene has its own Keeper, so the field is looked up again before its state
            // is read.
            m_oKeeper = UnityEngine.Object.FindObjectOfType<Keeper>();
            Type("frames 120");
            Assert.Equal("CharIdle", State);
            Assert.Equal(Vector3.zero, Position);
            // Reaching the next level also moves LatestPlayedLevel in the save to that level.
            Assert.Equal(LevelScene.NextLevel, SaveLoad.GetString(Savenames.LatestPlayedLevel, string.Empty));
            Assert.Equal(string.Empty, Errors());
        }
        #endregion
    }
}
