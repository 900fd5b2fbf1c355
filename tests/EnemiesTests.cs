/*
 * These tests play each scene of LevelEnemies (the rock, the crystal, the shadow and the final
 * boss) through scripted input and check, stage by stage, the enemies' state names, transforms,
 * colliders, renderers, animator states, audio groups and saved values. The final-boss helpers
 * share m_oBoss, which StartFight sets, so StartFight must run before ShineOnTheEyes,
 * LureTheHeadIntoTheRift or ShineOnTheCrystals. WinTheFight runs those steps in fight order, and
 * both ending tests build on it. Most tests finish by asserting that Errors() returns an empty
 * string.
 */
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
        /// <summary>
        /// Reads the protected "m_oCurrentState" field through Host.Get and returns that state's
        /// m_sStateName; the shadow and final-boss tests compare states this way, while the rock
        /// and crystal tests read CurrentState.
        /// </summary>
        private static string StateOf(GameComponentFSM oFSM)
        {
            return Host.Get<GameComponentFSM.FSM_State>(oFSM, "m_oCurrentState").m_sStateName;
        }

        /// <summary>
        /// FindObjectOfType returns one active object of type T; the tests use it only for types
        /// they expect once in the loaded scene.
        /// </summary>
        private static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }
        #endregion

        #region Rock
        [Fact]
        public void TheRockBootsIdlesClosesNoticesTheTrampWaitsOutAPauseShootsAgainWhenDodgedKillingItWithARockBulletAndWalksBack()
        {
            // Every scene here starts with the virtual stick and the celestial power; only the
            // final boss fight adds the rift.
            Play(LevelEnemies.RockScene, TouchInputType.VIRTUAL_STICK, 1, EPower.CELESTIAL);
            FSMRockController oRock = Find<FSMRockController>();
            Assert.Equal("EnemyRockIdle", oRock.CurrentState);
            Assert.True(GameObject.Find("Rock/Mesh").activeSelf);
            // xUnit's precision argument rounds both values to one decimal, so any yaw from 269.95
            // to 270.05 passes.
            Assert.Equal(270.0f, oRock.transform.eulerAngles.y, 1);
            Until(() => State == "CharIdle");
            // Once the Tramp is idle the rock closes: its grab platform turns on, while its
            // collider and main particle effect are off.
            Until(() => oRock.CurrentState == "EnemyRockClosed");
            Assert.True(GameObject.Find("Rock/PlatformGrab").activeSelf);
            Assert.False(GameObject.Find("Rock/Collider").GetComponent<Collider>().enabled);
            Assert.False(GameObject.Find("Rock/FXMain").GetComponent<ParticleSystem>().isPlaying);
            Host.Step(60);
            // Sixty frames into the closed state, the red channel of the colour multiplier must
            // lie within 0.4 to 0.9.
            Assert.InRange(oRock.GetComponent<ColorMultLerp>().GetCurrentColor().r, 0.4f, 0.9f);
            Until(() => oRock.CurrentState == "EnemyRockIdle");
            Assert.True(GameObject.Find("Rock/Collider").GetComponent<Collider>().enabled);

            WalkTo(3.5f);
            // Two Escape taps bracket 300 frames; afterwards the rock must still be in
            // EnemyRockInsideAggroArea, and after the second tap it must reach EnemyRockHit within
            // 180 frames.
            Type("key Escape down", "frames 1", "key Escape up", "frames 300");
            Assert.Equal("EnemyRockInsideAggroArea", oRock.CurrentState);
            Type("key Escape down", "frames 1", "key Escape up");
            Until(() => oRock.CurrentState == "EnemyRockHit", 180);

            // The Tramp jumps as the rock shoots: the first bullet flies under it; the next one, from the rock's back,
            // flies past the rock's own collider and kills it.
            Type("frames 55", "key Space down", "frames 1", "key Space up");
            RockBullet oBullet = null;
            // The lambda assigns the first RockBullet with IsShot set to oBullet, so the bullet
            // found by the wait can be checked afterwards.
            Until(() => (oBullet = Array.Find(UnityEngine.Object.FindObjectsOfType<RockBullet>(), o => o.IsShot)) != null, 120);
            Assert.Equal("RockBullet_0", oBullet.name);
            Until(() => (oBullet = Array.Find(UnityEngine.Object.FindObjectsOfType<RockBullet>(), o => o.IsShot && o.name == "RockBullet_1")) != null, 240);
            // The Tramp is still idle when the second bullet is shot, which confirms that the
            // first bullet missed.
            Assert.Equal("CharIdle", State);
            Assert.True(oBullet.GetComponent<Renderer>().enabled);
            Until(() => State == "CharDead", 120);
            // After the kill the second bullet is no longer shot and its renderer is off.
            Assert.False(oBullet.IsShot);
            Assert.False(oBullet.GetComponent<Renderer>().enabled);

            Until(() => State == "CharIdle");
            Until(() => oRock.CurrentState == "EnemyRockWalk");
            Host.Step(30);
            // After 30 frames of EnemyRockWalk, the rock's x, rounded to one decimal, must differ
            // from 8.0.
            Assert.NotEqual(8.0f, oRock.transform.position.x, 1);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Crystal
        [Fact]
        public void TheCrystalWaitsWalksTurnsHitsTheTrampDeadAndDiesUnderAFallingProp()
        {
            Play(LevelEnemies.CrystalScene, TouchInputType.VIRTUAL_STICK, 1, EPower.CELESTIAL);
            FSMEnemyController oCrystal = Find<FSMEnemyController>();
            // The crystal's patrol is checked in order: delay, walk, and a turn between x 6 and 7
            // while facing 270. The next delay faces 90, half a turn from where the turn began.
            Assert.Equal("EnemyDelay", oCrystal.CurrentState);
            Until(() => oCrystal.CurrentState == "EnemyWalk");
            Until(() => oCrystal.CurrentState == "EnemyTurn");
            Assert.InRange(oCrystal.transform.position.x, 6.0f, 7.0f);
            Assert.Equal(270.0f, oCrystal.transform.eulerAngles.y, 1);
            Until(() => oCrystal.CurrentState == "EnemyDelay");
            Assert.Equal(90.0f, oCrystal.transform.eulerAngles.y, 1);


            // The crystal walks away, turns and comes back to the Tramp waiting at 5.5: its hit kills it.
            Until(() => State == "CharIdle");
            WalkTo(5.5f);
            Until(() => oCrystal.CurrentState == "EnemyHit", 900);
            Assert.Equal(270.0f, oCrystal.transform.eulerAngles.y, 1);
            Until(() => State == "CharDead", 60);
            Until(() => State == "CharIdle");
            // The Tramp respawns at the origin after the crystal kills it.
            Assert.Equal(Vector3.zero, Position);

            // Once the crystal turns under the loose prop, the Tramp walks into the area that lets it fall.
            Until(() => oCrystal.CurrentState == "EnemyTurn" && oCrystal.transform.position.x < 8.0f, 1200);
            WalkTo(-1.5f);
            Until(() => oCrystal.CurrentState == "EnemyDead", 120);
            // Two frames pass before the crystal's mesh and touch trigger are checked as switched
            // off.
            Host.Step(2);
            Assert.False(GameObject.Find("Crystal").transform.Find("Mesh").gameObject.activeSelf);
            Assert.False(GameObject.Find("Crystal/TouchTrigger").GetComponent<Collider>().enabled);
            Until(() => oCrystal.CurrentState == "EnemyEmpty");
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Shadow
        [Fact]
        public void TheShadowPatrolsFollowsAndKillsTheTrampThenDiesInTheSunlight()
        {
            Play(LevelEnemies.ShadowScene, TouchInputType.VIRTUAL_STICK, 1, EPower.CELESTIAL);
            EnemyShadow oShadow = Find<EnemyShadow>();
            // The shadow's patrol turns between x 12 and 12.2; 30 frames after walking again it
            // must be back below x = 11.
            Assert.Equal("Walk", StateOf(oShadow));
            Until(() => StateOf(oShadow) == "Turn");
            Assert.InRange(oShadow.transform.position.x, 12.0f, 12.2f);
            Until(() => StateOf(oShadow) == "Walk");
            Host.Step(30);
            Assert.True(oShadow.transform.position.x < 11.0f);

            WalkTo(4.0f);
            Until(() => StateOf(oShadow) == "Follow");
            Until(() => StateOf(oShadow) == "Hit");
            // During Hit the kill collider is on; once the Tramp is idle again it is off.
            Assert.True(GameObject.Find("Shadow/KillCollider").GetComponent<Collider>().enabled);
            Animator oAnimator = GameObject.Find("Shadow/Model").GetComponent<Animator>();
            // One step lets the Animator enter the Hit state before GetCurrentAnimatorStateInfo
            // reads layer 0.
            Host.Step(1);
            Assert.True(oAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hit"));
            Until(() => State == "CharDead", 120);
            Until(() => State == "CharIdle");
            // After the respawn the shadow is back on patrol, and either patrol state is accepted.
            Assert.Contains(StateOf(oShadow), new[] { "Walk", "Turn" });
            Assert.False(GameObject.Find("Shadow/KillCollider").GetComponent<Collider>().enabled);

            PressTramp();
            Host.Step(180);
            // After 180 frames of holding the Tramp, the light shone at (9, 1) must kill the
            // shadow within 360 frames. The shadow stops at x = 8.5 and its float sound group is
            // silent.
            Shine(new Vector3(9.0f, 1.0f, 0.0f));
            Until(() => StateOf(oShadow) == "Dead", 360);
            Assert.Equal(8.5f, oShadow.transform.position.x, 1);
            Assert.True(oShadow.IsDead);
            Assert.False(MasterAudio.IsPlayingASourceInGroup("sfx_enemy2_float"));
            Host.Step(1);
            Assert.True(oAnimator.GetCurrentAnimatorStateInfo(0).IsName("Dead"));
            // The model's renderer must go off within 360 frames, and the dead trigger is checked
            // as disabled afterwards.
            Until(() => !GameObject.Find("Shadow/Model").GetComponent<Renderer>().enabled, 360);
            Assert.False(GameObject.Find("Shadow/DeadTrigger").GetComponent<Collider>().enabled);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Final boss
        /// <summary>
        /// The boss found by StartFight; it stays null until StartFight runs and is then read by
        /// every boss helper and test.
        /// </summary>
        private FinalBoss m_oBoss;

        private void StartFight()
        {
            // The rift power is granted here because LureTheHeadIntoTheRift drags the rift.
            Play(LevelEnemies.FinalBossScene, TouchInputType.VIRTUAL_STICK, 1, EPower.CELESTIAL, EPower.RIFT);
            m_oBoss = Find<FinalBoss>();
            Until(() => State == "CharIdle");
            WalkTo(3.0f);
            // Walking to x = 3 must wake the boss within 60 frames.
            Until(() => m_oBoss.IsFinalBossActive, 60);
        }

        private void ShineOnTheEyes()
        {
            // The eyes are shot in order: the left eye plays DamageFirstEye and the boss returns
            // to Idle, then the right eye moves the fight to PHASE2.
            PressTramp();
            Shine(GameObject.Find("LeftEye").transform.position);
            Until(() => m_oBoss.IsLeftEyeShot, 60);
            Host.Step(1);
            Assert.True(m_oBoss.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DamageFirstEye"));
            Until(() => StateOf(m_oBoss) == "Idle", 180);
            // Lifting both touches before the next shine starts each Shine from released fingers;
            // the same pair recurs between all later shines.
            Type("touch 1 0 0 up", "touch 0 0 0 up", "frames 2");
            Shine(GameObject.Find("RightEye").transform.position);
            Until(() => m_oBoss.FinalFightPhase == EFinalFightPhase.PHASE2, 60);
            Type("touch 1 0 0 up", "touch 0 0 0 up", "frames 2");
            PressTramp();
        }

        /// <summary>
        /// Once the head attacks, the Tramp at x = 9 with the head above it; in God mode the rift dragged up from its rest
        /// under the head; the Tramp steps aside once the head falls.
        /// </summary>
        private void LureTheHeadIntoTheRift()
        {
            FinalBoss_Head oHead = Find<FinalBoss_Head>();
            Animation oHeadAnimation = GameObject.Find("HeadPieces").GetComponent<Animation>();
            Transform oRift = GameObject.Find("Rift").transform;
            Until(() => oHead.IsActive);
            WalkTo(9.0f);
            // The God camera, within a pixel of its rest above the Tramp after 120 frames more (the head's attack leaves
            // no time for longer), shows the rift at (738, 112). The rift moves by the screen's span measured from the
            // human camera when it started (148 px for 3 along x), so the finger ends at (590, 211): the rift under the
            // head at x = 9 and up against its limit at y = -0.5.
            PressTramp();
            Type("frames 120");
            Vector3 v3Under = new Vector3(590.0f, 211.0f, 0.0f);
            Drag(1, new Vector3(738.0f, 112.0f, 0.0f), v3Under, 40);
            Type("touch 1 " + At(v3Under) + " up", "frames 2");
            // Only the rift's height is checked, to confirm the drag reached its limit.
            Assert.Equal(-0.5f, oRift.position.y, 1);
            PressTramp();
            Until(() => oHeadAnimation.IsPlaying("HeadDown"));
            // Stepping to x = 6 once HeadDown plays keeps the Tramp out from under the head; the
            // head-falling test stays at 6.5 and dies.
            WalkTo(6.0f);
            Until(() => oHead.IsDestroyed, 120);
        }

        private void ShineOnTheCrystals()
        {
            PressTramp();
            // Crystals are shot central, left, right. The central one is aimed at AttackPoint3,
            // and the side ones at "AttackPoint2" plus the side, for example AttackPoint2Left.
            // Each crystal gets up to 900 frames to be destroyed.
            foreach (string sLaser in new[] { "Central", "Left", "Right" })
            {
                FinalBoss_CrystalLaser oLaser = GameObject.Find("CrystalLaser" + sLaser).GetComponent<FinalBoss_CrystalLaser>();
                Type("touch 1 0 0 up", "touch 0 0 0 up", "frames 2");
                Shine(GameObject.Find(sLaser == "Central" ? "AttackPoint3" : "AttackPoint2" + sLaser).transform.position);
                Until(() => oLaser.IsDestroyed, 900);
            }
            Type("touch 1 0 0 up", "touch 0 0 0 up", "frames 2");
        }

        [Fact]
        public void TheFinalBossWakesUpShootsRocksAndLosesItsEyesItsHeadAndItsCrystalsToTheSunBeforeItDies()
        {
            StartFight();
            Assert.True(m_oBoss.IsFinalBossActive);
            Assert.Equal("Boot", StateOf(m_oBoss));
            // The boss boots, goes Idle in PHASE1 within 240 frames, and its rocks activate with
            // the rocks' shield collider on.
            Until(() => StateOf(m_oBoss) == "Idle", 240);
            Assert.Equal(EFinalFightPhase.PHASE1, m_oBoss.FinalFightPhase);
            FinalBoss_Rocks oRocks = Find<FinalBoss_Rocks>();
            Until(() => oRocks.IsActive, 30);
            Assert.True(GameObject.Find("RocksShield").GetComponent<Collider>().enabled);

            WalkTo(6.5f);
            // The first attack kills the Tramp at 6.5. After the respawn the boss is Idle with
            // IsFirstAttack still set.
            Until(() => StateOf(m_oBoss) == "AttackAndWait");
            Until(() => State == "CharDead", 180);
            Until(() => State == "CharIdle");
            Assert.Equal("Idle", StateOf(m_oBoss));
            Assert.True(m_oBoss.IsFirstAttack);

            WalkTo(6.5f);
            ShineOnTheEyes();
            Assert.True(m_oBoss.IsRightEyeShot);
            // With both eyes shot, the rocks are inactive and their shield collider is off.
            Assert.False(oRocks.IsActive);
            Assert.False(GameObject.Find("RocksShield").GetComponent<Collider>().enabled);

            LureTheHeadIntoTheRift();
            Assert.Equal(EFinalFightPhase.PHASE3, m_oBoss.FinalFightPhase);
            // Destroying the head moves the fight to PHASE3 and removes the rift object from the
            // scene.
            Assert.False(GameObject.Find("Rift") != null);
            FinalBoss_CrystalLaser oCentral = GameObject.Find("CrystalLaserCentral").GetComponent<FinalBoss_CrystalLaser>();
            Until(() => oCentral.IsActive);
            // The central laser sits at AttackPoint3, the same point ShineOnTheCrystals shines on
            // for it.
            Assert.Equal(GameObject.Find("AttackPoint3").transform.position, oCentral.transform.position);

            ShineOnTheCrystals();
            // The boss is not dead right after the last crystal falls; it must die within the next
            // 120 frames.
            Assert.False(m_oBoss.IsDead);
            Until(() => m_oBoss.IsDead, 120);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheHeadFallingOnTheTrampKillsItAndTheBossStartsAgainFromItsFirstPhase()
        {
            StartFight();
            WalkTo(6.5f);
            ShineOnTheEyes();
            Animation oHeadAnimation = GameObject.Find("HeadPieces").GetComponent<Animation>();
            // Nothing lures the head here, so it falls on the Tramp still standing at 6.5.
            Until(() => oHeadAnimation.IsPlaying("HeadDown"));
            Until(() => State == "CharDead", 120);

            Until(() => State == "CharIdle");
            // After the respawn the boss is back in PHASE1 with both eye flags cleared and the
            // head inactive.
            Assert.Equal(EFinalFightPhase.PHASE1, m_oBoss.FinalFightPhase);
            Assert.False(m_oBoss.IsLeftEyeShot || m_oBoss.IsRightEyeShot);
            Assert.False(Find<FinalBoss_Head>().IsActive);
        }
        #endregion

        #region Ending
        private void WinTheFight()
        {
            StartFight();
            // The fight is won with the same steps as the full boss test but without its checks,
            // and without the Tramp's first death.
            Until(() => StateOf(m_oBoss) == "Idle", 240);
            WalkTo(6.5f);
            ShineOnTheEyes();
            LureTheHeadIntoTheRift();
            ShineOnTheCrystals();
        }

        [Fact]
        public void TheEndingWalksTheTrampThroughTheDoorFadesTheTextsWithTheVoiceRollsTheCreditsAndGoesBackToTheMenu()
        {
            WinTheFight();
            Until(() => State == "CharFinalWin");
            // Position.x is compared rounded to a whole number.
            Assert.Equal(16.0f, Position.x, 0);
            Host.Step(1);
            Assert.True(MasterAudio.IsPlayingASourceInGroup("music_final_win"));
            Until(() => State == "CharWalkThroughFinalDoor");
            Host.Step(1);
            Assert.True(MasterAudio.IsPlayingASourceInGroup("sfx_final_door"));
            Assert.True(m_oBoss.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DoorOpen"));
            Assert.True(GameObject.Find("EndGameFX").GetComponent<ParticleSystem>().isPlaying);
            UnityEngine.UI.Text oText = GameObject.Find("EndText1").GetComponent<UnityEngine.UI.Text>();
            // The first end text starts fully transparent and must reach exactly 1.0 alpha; the
            // outro voice is playing by then.
            Assert.Equal(0.0f, oText.color.a);
            Until(() => oText.color.a == 1.0f);
            Assert.True(MasterAudio.IsPlayingASourceInGroup("VO_outro_EN"));
            // Only MEMORY_THE_END is saved as 1; the secret chapter reads the default 0.
            Assert.Equal(1, SaveLoad.GetInt(StoryChapterName.MEMORY_THE_END.ToString(), 0));
            Assert.Equal(0, SaveLoad.GetInt(StoryChapterName.MEMORY_THE_SECRET_END.ToString(), 0));
            Until(() => GameObject.Find("EndTextOut").GetComponent<UnityEngine.UI.Text>().color.a == 0.0f);
            Until(() => GameObject.Find("FinalCredits") != null);
            // The ending goes from the end-text fade-out through the credits back to the main menu
            // scene.
            Until(() => SceneManager.GetActiveScene().name == Scenes.MainMenu);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void WithEveryCollectableTheSecretEndingFadesItsOwnTextsWithItsOwnVoice()
        {
            // Saving the collected count as the total before the fight makes the ending show
            // SecretEndText. EndText1 stays at alpha 0, the special outro voice plays, and
            // MEMORY_THE_SECRET_END is saved as 1.
            SaveLoad.SetInt(CollectableManager.CollectablesCollectedKey, CollectableManager.TotalCollectableCount);
            WinTheFight();
            UnityEngine.UI.Text oSecret = GameObject.Find("SecretEndText").GetComponent<UnityEngine.UI.Text>();
            Until(() => oSecret.color.a == 1.0f, 1200);
            Assert.Equal(0.0f, GameObject.Find("EndText1").GetComponent<UnityEngine.UI.Text>().color.a);
            Assert.True(MasterAudio.IsPlayingASourceInGroup("VO_outro_special_EN"));
            Assert.Equal(1, SaveLoad.GetInt(StoryChapterName.MEMORY_THE_SECRET_END.ToString(), 0));
        }
        #endregion
    }
}
