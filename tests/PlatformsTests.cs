/*
 * Plays the LevelPlatforms levels with simulated taps, touches and frame steps. It checks the
 * positions, parenting, physics flags and visibility of platforms, the Tramp and the objects on
 * them, including what a respawn puts back. Each test starts a level with Play, moves the Tramp
 * with WalkTo, and lets time pass with frame commands, Host.Step or Until, which waits for a
 * condition up to a frame count. A float Assert.Equal with a third argument compares after
 * rounding to that many decimals. The helpers read the Tramp through m_oKeeper and turn Unity's
 * angles into signed ones.
 */
using DarkTonic.MasterAudio;
using Example;
using PRIRALIX;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The platforms, each played in a level of LevelPlatforms: ridden, stood on until they fall, shown, swung by the
    /// earth's rotation, set moving by the sun, felled.
    /// </summary>
    public class PlatformsTests : GameTest
    {
        #region Helpers
        /// <summary>
        /// Taps the ground at a point: the Tramp walks there.
        /// </summary>
        private static void WalkTo(float fX, float fY, int iFrames)
        {
            // The world point goes through Screen to a screen point, and At formats it for the tap
            // command. iFrames frames are then played.
            Type("tap " + At(Screen(new Vector3(fX, fY, 0.0f))), "frames " + iFrames);
        }

        private static float Signed(float fAngle)
        {
            // Maps Unity's 0 to 360 Euler angles to a signed range: 330 gives -30 and 20 stays 20,
            // while 180 itself stays 180.
            return fAngle > 180.0f ? fAngle - 360.0f : fAngle;
        }

        private Transform Tramp
        {
            // The tests compare this transform's parent to a platform to tell whether the Tramp is
            // being carried.
            get { return m_oKeeper.TrampTransform; }
        }
        #endregion

        #region Carrying
        [Fact]
        public void TheLiftTheTrampStepsOnCarriesItAndTheCrateOnItUpAndIsBackDownOnRespawn()
        {
            Play(LevelPlatforms.Ride, TouchInputType.GESTURE);
            Transform oLift = Find("Lift").transform;
            Transform oCrate = Find("Crate").transform;

            // After 150 frames the lift has risen to 4.95 and both the Tramp and the crate are its
            // children. The crate sits 0.5 above the lift, at 5.45.
            WalkTo(5.0f, 0.0f, 150);
            Assert.Equal("CharIdle", State);
            Assert.Equal(4.95f, oLift.position.y, 3);
            Assert.Same(oLift, Tramp.parent);
            Assert.Equal(4.95f, Position.y, 2);
            Assert.Same(oLift, oCrate.parent);
            Assert.Equal(5.45f, oCrate.position.y, 3);

            // The walk to (12, 5) kills the Tramp. After the respawn, it stands at the origin with
            // no parent and the lift is back at -0.05.
            WalkTo(12.0f, 5.0f, 30);
            Until(() => m_oKeeper.TrampController.IsDead, 300);
            Until(() => State == "CharIdle", 300);
            Assert.Equal(Vector3.zero, Position);
            Assert.Null(Tramp.parent);
            Assert.Equal(-0.05f, oLift.position.y, 3);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void AFlyingPlatformSinksUnderARockLandingOnItAndRisesAgainOnceTheEarthsRotationSlidesTheRockOff()
        {
            // The last argument gives the earth rotation power, which Turn uses after PressTramp
            // has entered God mode.
            Play(LevelPlatforms.Ride, TouchInputType.GESTURE, 200, EPower.EARTHROTATE);
            Transform oPlatform = Find("FlyingPlatform").transform;
            Transform oRock = Find("Rock").transform;
            Assert.Equal(3.0f, oPlatform.position.y, 3);

            // The rock lands on the platform and becomes its child, and the platform sinks from 3
            // to 1, with the rock resting at 1.5.
            WalkTo(-3.0f, 0.0f, 240);
            Assert.Same(oPlatform, oRock.parent);
            Assert.Equal(1.0f, oPlatform.position.y, 3);
            Assert.Equal(1.5f, oRock.position.y, 2);

            // Turning the earth by 30 slides the rock off. Once it has no parent, the platform
            // rises back to 3.
            PressTramp();
            Turn(30);
            Type("frames 150");
            Assert.Null(oRock.parent);
            Assert.Equal(3.0f, oPlatform.position.y, 3);
        }
        #endregion

        #region Standing on them until they go
        [Fact]
        public void TheFallingPlatformLowersTheTrampOntoTheCrumblingOneWhichBreaksUnderItAndBothAreBackOnRespawn()
        {
            Play(LevelPlatforms.Fall, TouchInputType.GESTURE);
            Transform oFalling = Find("FallingPlatform").transform;
            Transform oPiece = Find("Piece0").transform;
            Rigidbody oBody = oPiece.GetComponent<Rigidbody>();

            // Sixty frames after the walk, the falling platform has not moved from -0.05. Ninety
            // more lower it, with the Tramp, by exactly 2 units.
            WalkTo(4.5f, 0.0f, 60);
            Assert.Equal(-0.05f, oFalling.position.y, 3);
            Type("frames 90");
            Assert.Equal(-2.05f, oFalling.position.y, 3);
            Assert.Equal(-2.05f, Position.y, 2);
            Assert.Equal("CharIdle", State);

            // Stepping onto the crumbling piece unparents the Tramp. Within 180 frames the piece
            // stops being kinematic and its dust plays, but it is still active.
            WalkTo(7.5f, -2.0f, 30);
            Assert.Null(Tramp.parent);
            Until(() => !oBody.isKinematic, 180);
            Assert.True(Find("Dust").GetComponent<ParticleSystem>().isPlaying);
            Assert.True(oPiece.gameObject.activeSelf);

            // The pieces fall, the Tramp with them.
            Until(() => m_oKeeper.TrampController.IsDead, 300);
            // A fallen piece is below -2.5 and inactive. The respawn makes it active again,
            // kinematic, and back at -2.1, and it returns the falling platform to its start.
            Assert.True(oPiece.position.y < -2.5f);
            Assert.False(oPiece.gameObject.activeSelf);
            Until(() => State == "CharIdle", 300);
            Assert.Equal(Vector3.zero, Position);
            Assert.Equal(-0.05f, oFalling.position.y, 3);
            Assert.True(oPiece.gameObject.activeSelf);
            Assert.True(oBody.isKinematic);
            Assert.Equal(-2.1f, oPiece.position.y, 3);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheBigMouthLitBySunShowsTheAppearingPlatformWhichHoldsTheTrampUntilItFadesAway()
        {
            Play(LevelPlatforms.Fall, TouchInputType.GESTURE, 200, EPower.CELESTIAL);
            AppearingPlatform oPlatform = UnityEngine.Object.FindObjectOfType<AppearingPlatform>();
            Renderer oRenderer = oPlatform.GetComponent<Renderer>();
            // The appearing platform starts with both its renderer and its collider off.
            Assert.False(oRenderer.enabled);
            Assert.False(oPlatform.GetComponent<Collider>().enabled);

            PressTramp();
            Type("frames 180");
            // The sun is held above BigMouth. Releasing the second finger, 150 pixels below, and
            // then the first, after the ray has shone, leaves the platform's renderer on.
            Vector3 v3Above = Shine(GameObject.Find("BigMouth").transform.position, 100);
            Type("touch 1 " + At(v3Above + Vector3.down * 150.0f) + " up", "touch 0 " + At(v3Above) + " up", "frames 2");
            Assert.True(oRenderer.enabled);
            PressTramp();
            WalkTo(-5.5f, 0.0f, 90);
            // The Tramp stands on the platform at full alpha, somewhere between -7 and -4 on x.
            Assert.Equal(1.0f, oRenderer.material.color.a, 3);
            Assert.Equal("CharIdle", State);
            Assert.InRange(Position.x, -7.0f, -4.0f);
            Assert.Equal(-0.05f, Position.y, 2);

            // When the collider turns off, the renderer is off and alpha is 0. Within 60 more
            // frames the Tramp falls below -1.
            Until(() => !oPlatform.GetComponent<Collider>().enabled, 300);
            Assert.False(oRenderer.enabled);
            Assert.Equal(0.0f, oRenderer.material.color.a, 3);
            Until(() => Position.y < -1.0f, 60);
        }
        #endregion

        #region Moved by the powers
        [Fact]
        public void InGodModeTheSwingFollowsTheEarthRotationAndBackInHumanModeSwingsToRest()
        {
            Play(LevelPlatforms.Swing, TouchInputType.GESTURE, 200, EPower.EARTHROTATE);
            Transform oArm = Find("SwingArmBase").transform;
            Transform oPlatform = Find("SwingPlatform").transform;
            PressTramp();
            Assert.Equal("CharGod", State);

            // The arm is expected at -30 degrees after Turn(40). The platform follows the joint
            // exactly and swings left of its resting x of 5.
            Turn(40);
            Assert.Equal(-30.0f, Signed(oArm.eulerAngles.z), 2);
            Assert.Equal(Find("SwingArmJoint").transform.position, oPlatform.position);
            Assert.True(oPlatform.position.x < 3.0f);

            PressTramp();
            Assert.Equal("CharIdle", State);
            // Over 120 frames in human mode the largest signed angle is kept. It must pass rest to
            // the other side, between 10 and 29 degrees, which is less than the 30 it started
            // from.
            float fOtherSide = 0.0f;
            for (int i = 0; i < 120; ++i)
            {
                Host.Step();
                fOtherSide = Mathf.Max(fOtherSide, Signed(oArm.eulerAngles.z));
            }
            Assert.InRange(fOtherSide, 10.0f, 29.0f);
            // After 240 more frames the arm is at rest at 0 and the platform is back at (5, 3, 0).
            Type("frames 240");
            Assert.Equal(0.0f, oArm.eulerAngles.z, 3);
            Assert.Equal(new Vector3(5.0f, 3.0f, 0.0f), oPlatform.position);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheSunRayHeldOnASunPlatformSetsItMovingOnceBackInHumanModeAndTheMoonStopsIt()
        {
            Play(LevelPlatforms.SunLift, TouchInputType.GESTURE, 200, EPower.CELESTIAL);
            Transform oLift = Find("SunLift").transform;
            Sun oSun = UnityEngine.Object.FindObjectOfType<Sun>();
            PressTramp();

            // The sun dragged above the platform, a second finger shoots its ray for a second.
            Vector3 v3Above = Shine(oLift.position, 70);
            // The ray is on the lift before the fingers lift, while the lift is still at its
            // starting height of 3.
            Assert.True(UnityEngine.Object.FindObjectOfType<SunRay>().IsObjectHitBySun(oLift.gameObject));
            Assert.Equal(3.0f, oLift.position.y, 3);
            Type("touch 1 " + At(v3Above + Vector3.down * 150.0f) + " up", "touch 0 " + At(v3Above) + " up", "frames 2");

            // The lift starts moving only after PressTramp has taken the Tramp back to human mode:
            // its height changes within 20 frames.
            PressTramp();
            float fY = oLift.position.y;
            Type("frames 20");
            Assert.NotEqual(fY, oLift.position.y);

            // Back in God mode, the sun flicked away: the moon shows.
            PressTramp();
            Vector3 v3From = Screen(oSun.transform.position);
            // Six touch points, 60 pixels apart and one frame each, then a release at 300 pixels
            // make a flick to the right. After 150 frames the moon is visible.
            for (int i = 0; i <= 5; ++i)
            {
                Type("touch 0 " + At(v3From + Vector3.right * 60.0f * i) + " down", "frames 1");
            }
            Type("touch 0 " + At(v3From + Vector3.right * 300.0f) + " up", "frames 150");
            Assert.True(UnityEngine.Object.FindObjectOfType<Moon>().IsVisible);
            // Back in human mode under the moon, the lift keeps exactly the same height for 60
            // frames.
            PressTramp();
            fY = oLift.position.y;
            Type("frames 60");
            Assert.Equal(fY, oLift.position.y);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Felled
        [Fact]
        public void TheTrampFellsTheColumnIntoTheCatapultWhichKillsTheRockAndTheRespawnSetsTheColumnBack()
        {
            Play(LevelPlatforms.ColumnFall, TouchInputType.GESTURE);
            Transform oColumn = Find("Column").transform;
            GameObject oSupport = GameObject.Find("ColumnSupport");
            Animator oCatapult = Find("Catapult").GetComponent<Animator>();
            FSMRockController oRock = UnityEngine.Object.FindObjectOfType<FSMRockController>();

            // Within 20 frames the support's animation, the column's particles and the crack sound
            // have all started. Forty frames later the support is inactive.
            WalkTo(2.0f, 0.0f, 20);
            Assert.True(oSupport.GetComponent<Animation>().isPlaying);
            Assert.True(oColumn.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.True(MasterAudio.IsPlayingASourceInGroup("sfx_column_crack"));
            Type("frames 40");
            Assert.False(oSupport.activeSelf);

            // It falls into the catapult and rests on its base.
            Until(() => oCatapult.GetCurrentAnimatorStateInfo(0).IsName("Launch"), 120);
            // Seventy frames after the catapult enters Launch, the column rests at -3.5 and the
            // rock is in EnemyDead.
            Type("frames 70");
            Assert.Equal(-3.5f, oColumn.position.y, 3);
            Assert.Equal("EnemyDead", oRock.CurrentState);

            WalkTo(6.0f, 0.0f, 0);
            Until(() => m_oKeeper.TrampController.IsDead, 300);
            // One step after the death, the column's body is kinematic again, before the respawn
            // completes.
            Host.Step();
            Assert.True(oColumn.GetComponent<Rigidbody>().isKinematic);
            Until(() => State == "CharIdle", 300);
            Assert.True(oSupport.activeSelf);
            // After the respawn the support is active, the column is back at (8, 3, 0) and no
            // longer kinematic, and the catapult is in Idle.
            Assert.Equal(new Vector3(8.0f, 3.0f, 0.0f), oColumn.position);
            Assert.False(oColumn.GetComponent<Rigidbody>().isKinematic);
            Assert.True(oCatapult.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            Assert.Equal(string.Empty, Errors());
        }
        #endregion
    }
}
