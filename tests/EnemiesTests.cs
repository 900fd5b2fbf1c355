using System;
using DarkTonic.MasterAudio;
using Example;
using LantaRa;
using PRIRALIX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The enemies played in their levels (LevelEnemies): the rock, the crystal, the shadow, the final boss and the ending.
    /// </summary>
    public class EnemiesTests : GameTest
    {
        #region Helpers
        private Keeper m_oKeeper;

        public EnemiesTests()
        {
            Host.ScreenSize(1280, 720);
            LevelEnemies.Register();
        }

        /// <summary>
        /// Loads an enemy's level with the arrow keys' controls and the sun's power, and plays until the Tramp stands at its spawn point.
        /// </summary>
        private void Play(string sScene)
        {
            SaveLoad.SetInt("FirstPlayCinematic", 1);
            SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);
            SaveLoad.SetInt(Savenames.GodPowerPrefix + EPower.CELESTIAL, 1);
            SaveLoad.SetInt(TrampPlayerInput.TouchInputTypeKey, (int)TouchInputType.VIRTUAL_STICK);
            Host.LoadScene(sScene);
            Host.Step(1);
            m_oKeeper = UnityEngine.Object.FindObjectOfType<Keeper>();
        }

        private Vector3 Position
        {
            get { return m_oKeeper.TrampTransform.position; }
        }

        private string Tramp
        {
            get { return m_oKeeper.TrampController.CurrentState; }
        }

        private static void Frames(int iFrames)
        {
            Host.Step(iFrames);
        }

        /// <summary>
        /// Runs frames until the condition holds (at most some seconds); false if it never did.
        /// </summary>
        private static bool Until(Func<bool> oCondition, float fSeconds = 10.0f)
        {
            for (int i = 0; i < fSeconds * 60.0f && !oCondition(); ++i)
            {
                Frames(1);
            }
            return oCondition();
        }

        private void WalkTo(float fX)
        {
            KeyCode eKey = fX > Position.x ? KeyCode.RightArrow : KeyCode.LeftArrow;
            Host.Key(eKey, true);
            Until(() => eKey == KeyCode.RightArrow ? Position.x >= fX : Position.x <= fX);
            Host.Key(eKey, false);
            Frames(2);
        }

        private static void Type(params string[] asLines)
        {
            foreach (string sLine in asLines)
            {
                Assert.Null(Example.Program.Command(sLine));
            }
        }

        private static Vector3 Screen(Vector3 v3World)
        {
            return UnityEngine.Camera.main.WorldToScreenPoint(v3World);
        }

        private static string At(Vector3 v3Screen)
        {
            return (int)v3Screen.x + " " + (int)v3Screen.y;
        }

        /// <summary>
        /// A tap on the Tramp: into God mode, or back.
        /// </summary>
        private void TapTramp()
        {
            Type("tap " + At(Screen(Position + Vector3.up)));
            Frames(90);
        }

        /// <summary>
        /// In God mode: drags the sun (first finger) above a point and shines it down (second finger, kept down).
        /// </summary>
        private static void Shine(Vector3 v3Target)
        {
            Type("touch 1 0 0 up", "touch 0 0 0 up", "frames 2");
            Vector3 v3From = Screen(UnityEngine.Object.FindObjectOfType<Sun>().transform.position);
            Vector3 v3To = new Vector3(Screen(v3Target).x, v3From.y, 0.0f);
            Type("touch 0 " + At(v3From) + " down", "frames 2");
            for (int i = 1; i <= 10; ++i)
            {
                Type("touch 0 " + At(Vector3.Lerp(v3From, v3To, i / 10.0f)) + " down", "frames 1");
            }
            Type("touch 1 " + At(v3To + Vector3.down * 150.0f) + " down", "frames 2");
        }

        private static string State(GameComponentFSM oFSM)
        {
            return Host.Get<GameComponentFSM.FSM_State>(oFSM, "m_oCurrentState").m_sStateName;
        }

        private static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }
        #endregion

        #region Rock
        [Fact]
        public void TheRockBootsIdlesClosesNoticesTheTrampShootsItDeadWithARockBulletAndWalksBack()
        {
            Play(LevelEnemies.RockScene);
            FSMRockController oRock = Find<FSMRockController>();
            Assert.Equal("EnemyRockIdle", oRock.CurrentState);
            Assert.True(GameObject.Find("Rock/Mesh").activeSelf);
            Assert.Equal(270.0f, oRock.transform.eulerAngles.y, 1);
            Assert.True(Until(() => Tramp == "CharIdle"));
            Assert.True(Until(() => oRock.CurrentState == "EnemyRockClosed"));
            Assert.True(GameObject.Find("Rock/PlatformGrab").activeSelf);
            Assert.False(GameObject.Find("Rock/Collider").GetComponent<Collider>().enabled);
            Assert.False(GameObject.Find("Rock/FXMain").GetComponent<ParticleSystem>().isPlaying);
            Frames(60);
            Assert.InRange(oRock.GetComponent<ColorMultLerp>().GetCurrentColor().r, 0.4f, 0.9f);
            Assert.True(Until(() => oRock.CurrentState == "EnemyRockIdle"));
            Assert.True(GameObject.Find("Rock/Collider").GetComponent<Collider>().enabled);

            WalkTo(3.5f);
            Assert.True(Until(() => oRock.CurrentState == "EnemyRockHit", 3.0f));
            RockBullet oBullet = null;
            Assert.True(Until(() => (oBullet = Array.Find(UnityEngine.Object.FindObjectsOfType<RockBullet>(), o => o.IsShot)) != null, 2.0f));
            Assert.True(oBullet.GetComponent<Renderer>().enabled);
            Assert.True(Until(() => Tramp == "CharDead", 2.0f));
            Assert.False(oBullet.IsShot);
            Assert.False(oBullet.GetComponent<Renderer>().enabled);

            Assert.True(Until(() => Tramp == "CharIdle"));
            Assert.True(Until(() => oRock.CurrentState == "EnemyRockWalk"));
            Frames(30);
            Assert.NotEqual(8.0f, oRock.transform.position.x, 1);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Crystal
        [Fact]
        public void TheCrystalWaitsWalksTurnsHitsTheTrampResetsOnRestartAndDiesUnderAFallingProp()
        {
            Play(LevelEnemies.CrystalScene);
            FSMEnemyController oCrystal = Find<FSMEnemyController>();
            Assert.Equal("EnemyDelay", oCrystal.CurrentState);
            Assert.True(Until(() => oCrystal.CurrentState == "EnemyWalk"));
            Assert.True(Until(() => oCrystal.CurrentState == "EnemyTurn"));
            Assert.InRange(oCrystal.transform.position.x, 6.0f, 7.0f);
            Assert.Equal(270.0f, oCrystal.transform.eulerAngles.y, 1);
            Assert.True(Until(() => oCrystal.CurrentState == "EnemyDelay"));
            Assert.Equal(90.0f, oCrystal.transform.eulerAngles.y, 1);

            m_oKeeper.GameManager.Restart();
            Frames(2);
            Assert.Equal("EnemyDelay", oCrystal.CurrentState);
            Assert.Equal(9.0f, oCrystal.transform.position.x, 2);

            Assert.True(Until(() => Tramp == "CharIdle"));
            WalkTo(5.5f);
            Assert.True(Until(() => oCrystal.CurrentState == "EnemyHit"));

            // Once the crystal turns under the loose prop, the Tramp walks into the area that lets it fall.
            WalkTo(0.0f);
            Assert.True(Until(() => oCrystal.CurrentState == "EnemyTurn" && oCrystal.transform.position.x < 8.0f, 20.0f));
            WalkTo(-1.5f);
            Assert.True(Until(() => oCrystal.CurrentState == "EnemyDead", 2.0f));
            Frames(2);
            Assert.False(GameObject.Find("Crystal").transform.Find("Mesh").gameObject.activeSelf);
            Assert.False(GameObject.Find("Crystal/TouchTrigger").GetComponent<Collider>().enabled);
            Assert.True(Until(() => oCrystal.CurrentState == "EnemyEmpty"));

            // A dead enemy stays dead when the game restarts.
            m_oKeeper.GameManager.Restart();
            Frames(10);
            Assert.Equal("EnemyEmpty", oCrystal.CurrentState);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Shadow
        [Fact]
        public void TheShadowPatrolsFollowsAndKillsTheTrampThenDiesInTheSunlight()
        {
            Play(LevelEnemies.ShadowScene);
            EnemyShadow oShadow = Find<EnemyShadow>();
            Assert.Equal("Walk", State(oShadow));
            Assert.True(Until(() => State(oShadow) == "Turn"));
            Assert.InRange(oShadow.transform.position.x, 11.0f, 12.0f);
            Assert.True(Until(() => State(oShadow) == "Walk"));
            Frames(30);
            Assert.True(oShadow.transform.position.x < 11.0f);

            WalkTo(4.0f);
            Assert.True(Until(() => State(oShadow) == "Follow"));
            Assert.True(Until(() => State(oShadow) == "Hit"));
            Assert.True(GameObject.Find("Shadow/KillCollider").GetComponent<Collider>().enabled);
            Animator oAnimator = GameObject.Find("Shadow/Model").GetComponent<Animator>();
            Frames(1);
            Assert.True(oAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hit"));
            Assert.True(Until(() => Tramp == "CharDead", 2.0f));
            Assert.True(Until(() => Tramp == "CharIdle"));
            Assert.Contains(State(oShadow), new[] { "Walk", "Turn" });
            Assert.False(GameObject.Find("Shadow/KillCollider").GetComponent<Collider>().enabled);

            TapTramp();
            Shine(new Vector3(9.0f, 1.0f, 0.0f));
            Assert.True(Until(() => State(oShadow) == "Dead", 6.0f));
            Assert.Equal(9.0f, oShadow.transform.position.x, 0);
            Assert.True(oShadow.IsDead);
            Frames(1);
            Assert.True(oAnimator.GetCurrentAnimatorStateInfo(0).IsName("Dead"));
            Assert.True(Until(() => !GameObject.Find("Shadow/Model").GetComponent<Renderer>().enabled, 6.0f));
            Assert.False(GameObject.Find("Shadow/DeadTrigger").GetComponent<Collider>().enabled);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Final boss
        private FinalBoss m_oBoss;

        private void StartFight()
        {
            Play(LevelEnemies.FinalBossScene);
            m_oBoss = Find<FinalBoss>();
            Assert.True(Until(() => Tramp == "CharIdle"));
            WalkTo(3.0f);
            Assert.True(Until(() => m_oBoss.IsFinalBossActive, 1.0f));
        }

        private void ShineOnTheEyes()
        {
            TapTramp();
            Shine(GameObject.Find("LeftEye").transform.position);
            Assert.True(Until(() => m_oBoss.IsLeftEyeShot, 1.0f));
            Frames(1);
            Assert.True(m_oBoss.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DamageFirstEye"));
            Assert.True(Until(() => State(m_oBoss) == "Idle", 3.0f));
            Shine(GameObject.Find("RightEye").transform.position);
            Assert.True(Until(() => m_oBoss.FinalFightPhase == EFinalFightPhase.PHASE2, 1.0f));
            Type("touch 1 0 0 up", "touch 0 0 0 up", "frames 2");
            TapTramp();
        }

        private void LureTheHeadIntoTheRift()
        {
            FinalBoss_Head oHead = Find<FinalBoss_Head>();
            Animation oHeadAnimation = GameObject.Find("HeadPieces").GetComponent<Animation>();
            WalkTo(9.0f);
            Assert.True(Until(() => oHeadAnimation.IsPlaying("HeadDown")));
            WalkTo(6.0f);
            Assert.True(Until(() => oHead.IsDestroyed, 2.0f));
        }

        private void ShineOnTheCrystals()
        {
            TapTramp();
            foreach (string sLaser in new[] { "Central", "Left", "Right" })
            {
                FinalBoss_CrystalLaser oLaser = GameObject.Find("CrystalLaser" + sLaser).GetComponent<FinalBoss_CrystalLaser>();
                Shine(GameObject.Find(sLaser == "Central" ? "AttackPoint3" : "AttackPoint2" + sLaser).transform.position);
                Assert.True(Until(() => oLaser.IsDestroyed, 15.0f));
            }
            Type("touch 1 0 0 up", "touch 0 0 0 up", "frames 2");
        }

        [Fact]
        public void TheFinalBossWakesUpShootsRocksAndLosesItsEyesItsHeadAndItsCrystalsToTheSunBeforeItDies()
        {
            StartFight();
            Assert.True(m_oBoss.IsFinalBossActive);
            Assert.Equal("Boot", State(m_oBoss));
            Assert.True(Until(() => State(m_oBoss) == "Idle", 4.0f));
            Assert.Equal(EFinalFightPhase.PHASE1, m_oBoss.FinalFightPhase);
            FinalBoss_Rocks oRocks = Find<FinalBoss_Rocks>();
            Assert.True(Until(() => oRocks.IsActive, 0.5f));
            Assert.True(GameObject.Find("RocksShield").GetComponent<Collider>().enabled);

            WalkTo(6.5f);
            Assert.True(Until(() => State(m_oBoss) == "AttackAndWait"));
            Assert.True(Until(() => Tramp == "CharDead", 3.0f));
            Assert.True(Until(() => Tramp == "CharIdle"));
            Assert.Equal("Idle", State(m_oBoss));
            Assert.True(m_oBoss.IsFirstAttack);

            WalkTo(6.5f);
            ShineOnTheEyes();
            Assert.True(m_oBoss.IsRightEyeShot);
            Assert.False(oRocks.IsActive);
            Assert.False(GameObject.Find("RocksShield").GetComponent<Collider>().enabled);
            Assert.True(Until(() => Find<FinalBoss_Head>().IsActive));

            LureTheHeadIntoTheRift();
            Assert.Equal(EFinalFightPhase.PHASE3, m_oBoss.FinalFightPhase);
            Assert.False(GameObject.Find("Rift") != null);
            FinalBoss_CrystalLaser oCentral = GameObject.Find("CrystalLaserCentral").GetComponent<FinalBoss_CrystalLaser>();
            Assert.True(Until(() => oCentral.IsActive));
            Assert.Equal(GameObject.Find("AttackPoint3").transform.position, oCentral.transform.position);

            ShineOnTheCrystals();
            Assert.False(m_oBoss.IsDead);
            Assert.True(Until(() => m_oBoss.IsDead, 2.0f));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheHeadFallingOnTheTrampKillsItAndTheBossStartsAgainFromItsFirstPhase()
        {
            StartFight();
            WalkTo(6.5f);
            ShineOnTheEyes();
            Animation oHeadAnimation = GameObject.Find("HeadPieces").GetComponent<Animation>();
            Assert.True(Until(() => oHeadAnimation.IsPlaying("HeadDown")));
            Assert.True(Until(() => Tramp == "CharDead", 2.0f));

            Assert.True(Until(() => Tramp == "CharIdle"));
            Assert.Equal(EFinalFightPhase.PHASE1, m_oBoss.FinalFightPhase);
            Assert.False(m_oBoss.IsLeftEyeShot || m_oBoss.IsRightEyeShot);
            Assert.False(Find<FinalBoss_Head>().IsActive);
        }
        #endregion

        #region Ending
        private void WinTheFight()
        {
            StartFight();
            Assert.True(Until(() => State(m_oBoss) == "Idle", 4.0f));
            WalkTo(6.5f);
            ShineOnTheEyes();
            LureTheHeadIntoTheRift();
            ShineOnTheCrystals();
        }

        [Fact]
        public void TheEndingWalksTheTrampThroughTheDoorFadesTheTextsWithTheVoiceRollsTheCreditsAndGoesBackToTheMenu()
        {
            WinTheFight();
            Assert.True(Until(() => Tramp == "CharFinalWin"));
            Assert.Equal(16.0f, Position.x, 0);
            Assert.True(Until(() => Tramp == "CharWalkThroughFinalDoor"));
            Frames(1);
            Assert.True(m_oBoss.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DoorOpen"));
            UnityEngine.UI.Text oText = GameObject.Find("EndText1").GetComponent<UnityEngine.UI.Text>();
            Assert.Equal(0.0f, oText.color.a);
            Assert.True(Until(() => oText.color.a == 1.0f));
            Assert.True(MasterAudio.IsPlayingASourceInGroup("VO_outro_EN"));
            Assert.Equal(1, SaveLoad.GetInt(StoryChapterName.MEMORY_THE_END.ToString(), 0));
            Assert.Equal(0, SaveLoad.GetInt(StoryChapterName.MEMORY_THE_SECRET_END.ToString(), 0));
            Assert.True(Until(() => GameObject.Find("EndTextOut").GetComponent<UnityEngine.UI.Text>().color.a == 0.0f));
            Assert.True(Until(() => GameObject.Find("FinalCredits") != null));
            Assert.True(Until(() => SceneManager.GetActiveScene().name == Scenes.MainMenu));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void WithEveryCollectableTheSecretEndingFadesItsOwnTextsWithItsOwnVoice()
        {
            SaveLoad.SetInt(CollectableManager.CollectablesCollectedKey, CollectableManager.TotalCollectableCount);
            WinTheFight();
            UnityEngine.UI.Text oSecret = GameObject.Find("SecretEndText").GetComponent<UnityEngine.UI.Text>();
            Assert.True(Until(() => oSecret.color.a == 1.0f, 20.0f));
            Assert.Equal(0.0f, GameObject.Find("EndText1").GetComponent<UnityEngine.UI.Text>().color.a);
            Assert.True(MasterAudio.IsPlayingASourceInGroup("VO_outro_special_EN"));
            Assert.Equal(1, SaveLoad.GetInt(StoryChapterName.MEMORY_THE_SECRET_END.ToString(), 0));
        }
        #endregion
    }
}
