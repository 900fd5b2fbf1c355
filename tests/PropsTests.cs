/*
 * Plays the props level through the shared game-test driver and checks how its trigger, collision
 * and prop components react. Each test loads the scene and subscribes to component events before
 * moving the Tramp by walking, jumping, tapping or dying. Handlers append strings or bump counters
 * in locals, so the order and number of raises can be asserted once the frames are stepped.
 * DieAndRespawn is the common way to fire a respawn. Most tests end by requiring Errors() to be
 * empty.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Example;
using LantaRa;
using PRIRALIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Trigger areas and physics props, played in the levels of LevelProps: relays of trigger and collision messages,
    /// triggers the Tramp walks through, props that fall and are put back on respawn, areas that change input reading.
    /// </summary>
    public class PropsTests : GameTest
    {
        #region Helpers
        /// <summary>
        /// Walks right into the spikes at 28 and plays until the Tramp stands again at its last spawn point.
        /// </summary>
        private void DieAndRespawn()
        {
            // The walk stops on the controller's death flag rather than at a fixed x, so the
            // helper works from any spot left of the spikes; 300 bounds the wait for the respawned
            // idle state.
            Walk("RightArrow", () => m_oKeeper.TrampController.IsDead);
            Until(() => State == "CharIdle", 300);
        }
        #endregion

        #region Relays
        [Fact]
        public void TheTrampRelaysRaiseEnterAndExitForTheTrampAndTheTagRelayForTheFallingRockOnly()
        {
            Play(LevelProps.PropsScene);
            GameObject oArea = GameObject.Find("RelayArea");
            TriggeredByLayer oLayer = oArea.GetComponent<TriggeredByLayer>();
            TriggeredByTag oTag = oArea.GetComponent<TriggeredByTag>();
            TriggeredByTrampWithStay oTramp = oArea.GetComponent<TriggeredByTrampWithStay>();
            List<string> asEvents = new List<string>();
            int iStays = 0;
            // All handlers are attached before the walk, so no enter raised on the first contact
            // frame is lost.
            oLayer.OnTriggerLayerEnter += o => asEvents.Add("layer+" + o.name);
            oLayer.OnTriggerLayerExit += o => asEvents.Add("layer-" + o.name);
            oTag.OnTriggerTagEnter += o => asEvents.Add("tag+" + o.name);
            oTag.OnTriggerTagExit += o => asEvents.Add("tag-" + o.name);
            oTramp.OnTriggerTrampEnter += () => asEvents.Add("tramp+");
            oTramp.OnTriggerTrampExit += () => asEvents.Add("tramp-");
            // Counts stay callbacks only; the test needs just their number, not their order
            // against enter and exit.
            oTramp.OnTriggerTrampUpdate += () => ++iStays;

            // Walking to 12.5 carries the Tramp through the area and, as the props test shows at
            // 12, releases LooseRock; the 90 steps let both settle.
            WalkTo(12.5f);
            Host.Step(90);
            Assert.Contains("layer+Capsule", asEvents);
            Assert.Contains("layer-Capsule", asEvents);
            Assert.Single(asEvents.FindAll(s => s == "tramp+"));
            Assert.Single(asEvents.FindAll(s => s == "tramp-"));
            // IndexOf finds the first occurrence; with the two Single checks this proves exactly
            // one enter followed by one exit.
            Assert.True(asEvents.IndexOf("tramp+") < asEvents.IndexOf("tramp-"));
            // More than one stay call shows the relay fires on each frame inside, not once.
            Assert.True(iStays > 1);
            // Exact equality means the tag relay saw one enter and no exit: only LooseRock
            // matched, and it stayed inside the area.
            Assert.Equal(new[] { "tag+LooseRock" }, asEvents.FindAll(s => s.StartsWith("tag")));
            // Each layer enter must have a matching exit, whatever other objects on that layer
            // pass through.
            Assert.Equal(asEvents.FindAll(s => s.StartsWith("layer+")).Count, asEvents.FindAll(s => s.StartsWith("layer-")).Count);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void RocksFallingIntoTheCrateOntoItsPlateRaiseItsSpeedAndCollisionsButADontKillRockDoesNotAndTheRespawnLiftsThemOff()
        {
            Play(LevelProps.PropsScene);
            List<Vector3> av3Speeds = new List<Vector3>();
            int iStays = 0;
            Find<TriggeredWith>("Crate").OnTriggeredWith += (v3Speed, v3Position, iLayer) =>
            {
                av3Speeds.Add(v3Speed);
                // Runs on each raise, so any body on another layer reaching the crate fails the
                // test.
                Assert.Equal(LevelProps.RockLayer, iLayer);
            };
            Find<TriggeredWithStay>("Crate").OnTriggeredWith += (v3Speed, v3Position, iLayer) => ++iStays;
            List<string> asEvents = new List<string>();
            GameObject oPlate = GameObject.Find("Plate");
            oPlate.GetComponent<CollidedWithColliders>().OnCollidedWithCollidersEnter += () => asEvents.Add("enter");
            oPlate.GetComponent<CollidedWithColliders>().OnCollidedWithCollidersExit += () => asEvents.Add("exit");
            oPlate.GetComponent<CollidedWith>().OnCollidedWith += (oBody, iLayer) => asEvents.Add("with " + oBody.name + " " + iLayer);
            // The shatter sound is checked silent first, so its later playing is caused by the
            // fall.
            Assert.False(MasterAudio.IsPlayingASourceInGroup("sfx_ambience_rockShatter"));

            WalkTo(-2.0f);
            Host.Step(90);
            Assert.Single(av3Speeds);
            // A y speed below -5 shows the value passed is the falling rock's velocity, taken as
            // it enters.
            Assert.True(av3Speeds[0].y < -5.0f);
            Assert.True(iStays > 2);
            Assert.True(MasterAudio.IsPlayingASourceInGroup("sfx_ambience_rockShatter"));
            // The exact array shows the plate raised one enter and a collision with RockA only; no
            // other body appears.
            Assert.Equal(new[] { "enter", "with RockA " + LevelProps.RockLayer }, asEvents.ToArray());

            DieAndRespawn();
            // The respawn appends only "exit", as RockA is lifted off the plate, and puts RockA
            // back at y 8 to three decimal places.
            Assert.Equal(new[] { "enter", "with RockA " + LevelProps.RockLayer, "exit" }, asEvents.ToArray());
            Assert.Equal(8.0f, GameObject.Find("RockA").transform.position.y, 3);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Triggers
        [Fact]
        public void WalkingThroughPlaysTheDoorAndFadesTheHintInOnceSavedAtTheNextSpawnPointSoItIsShownAtOnceNextTime()
        {
            Play(LevelProps.PropsScene);
            Animation oDoor = Find<Animation>("Door");
            Text oHint = Find<Text>("Hint");
            Assert.False(oDoor.isPlaying);
            // The hint starts fully transparent, so alpha 1 later can only come from the fade.
            Assert.Equal(0.0f, oHint.color.a);

            WalkTo(7.0f);
            // The door animation is already playing on arrival at 7, with no extra frames stepped.
            Assert.True(oDoor.isPlaying);
            Host.Step(40);
            Assert.Equal(1.0f, oHint.color.a);
            // The hint flag is saved as soon as the fade is over.
            Assert.Equal(1, SaveLoad.GetInt(LevelProps.HintSave));

            // The reload below expects the hint at alpha 1 on its first frame and the door idle,
            // so the hint state must carry over into the new play.
            WalkTo(23.0f);
            ForgetSave();
            Play(LevelProps.PropsScene);
            Assert.Equal(1.0f, Find<Text>("Hint").color.a);
            Assert.False(Find<Animation>("Door").isPlaying);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheDustFXPlaysOnTheTrampInsideItsAreaStopsWhenItLeavesAndOnceLeftToTheRightNeverAgain()
        {
            Play(LevelProps.PropsScene);
            ParticleSystem oDust = Find<ParticleSystem>("Dust");
            WalkTo(8.9f);
            Host.Step(2);
            Assert.True(oDust.isPlaying);
            // The effect is reparented to the Tramp's transform with a 0.5 offset on y, so it
            // follows the walk.
            Assert.Same(m_oKeeper.TrampTransform, oDust.transform.parent);
            Assert.Equal(new Vector3(0.0f, 0.5f, 0.0f), oDust.transform.localPosition);

            WalkTo(10.5f);
            Host.Step(2);
            Assert.False(oDust.isPlaying);
            // Coming back to 8.9 after leaving to the right does not restart the effect.
            WalkTo(8.9f);
            Host.Step(2);
            Assert.False(oDust.isPlaying);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheHighViewShowsOnceTheTrampJumpsAboveItsHeight()
        {
            Play(LevelProps.PropsScene);
            // Reads the component's m_aoObjects field by name, so renaming that field breaks this
            // line.
            GameObject oView = Host.Get<GameObject[]>(Find<ObjectsActivationOnHeight>("HeightProbe"), "m_aoObjects")[0];
            Host.Step(30);
            // Thirty frames of standing keep the view hidden, so its showing later is caused by
            // the jump.
            Assert.False(oView.activeSelf);

            Type("key Space down", "frames 1", "key Space up");
            Until(() => oView.activeSelf, 60);
            // The Tramp stands at least at 0.5 on the frame the view turns on.
            Assert.True(m_oKeeper.TrampTransform.position.y >= 0.5f);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Props
        [Fact]
        public void PropsFallWhenReleasedAndArePutBackWhenTheTrampRespawnsWithTheHingeARockBroke()
        {
            Play(LevelProps.PropsScene);
            Rigidbody oLoose = Find<Rigidbody>("LooseRock");
            Assert.True(oLoose.isKinematic);
            foreach (string sName in new[] { "Boulder", "GravityCrate", "GravityStone", "NormalModeRock" })
            {
                Assert.False(Find<Rigidbody>(sName).isKinematic);
                // Dynamic props start resting at y 0.5, to two decimals.
                Assert.Equal(0.5f, GameObject.Find(sName).transform.position.y, 2);
            }
            Assert.True(Find<Rigidbody>("GravityStone").IsSleeping());

            WalkTo(12.0f);
            Assert.False(oLoose.isKinematic);
            // Releasing makes LooseRock non-kinematic at once; the wait of up to 120 lets it land
            // below 0.6.
            Until(() => oLoose.transform.position.y < 0.6f, 120);
            WalkTo(23.0f);
            // The rock let fall at 24 breaks the plank off its post.
            GameObject oPlank = GameObject.Find("Plank");
            WalkTo(24.5f);
            // Unity's == on a destroyed component is true, so this waits for the joint to break
            // and the plank to drop below 1.
            Until(() => oPlank.GetComponent<HingeJoint>() == null && oPlank.transform.position.y < 1.0f, 120);

            Vector3 v3Loose = Vector3.zero;
            Vector3 v3Boulder = Vector3.zero;
            // Positions are captured inside the respawn event, before any later frame can move the
            // props again.
            m_oKeeper.RespawnManager.OnRespawn += () =>
            {
                v3Loose = oLoose.transform.position;
                v3Boulder = GameObject.Find("Boulder").transform.position;
            };
            DieAndRespawn();
            // The Tramp comes back at x 22, the spawn point passed on the walk to 23.
            Assert.Equal(22.0f, Position.x, 3);
            Assert.Equal(new Vector3(11.0f, 6.0f, 0.0f), v3Loose);
            Assert.Equal(new Vector3(13.0f, 3.0f, 0.0f), v3Boulder);
            Assert.Equal(new Vector3(15.0f, 0.5f, 0.0f), GameObject.Find("GravityCrate").transform.position);
            Assert.Equal(new Vector3(19.0f, 0.5f, 0.0f), GameObject.Find("NormalModeRock").transform.position);
            Assert.False(Find<Rigidbody>("Boulder").isKinematic);
            Assert.False(Find<Rigidbody>("GravityCrate").isKinematic);
            // The hinge is a new component; the checks show it gets the same connected body,
            // anchor and break force back.
            HingeJoint oHinge = oPlank.GetComponent<HingeJoint>();
            Assert.Same(Find<Rigidbody>("Post"), oHinge.connectedBody);
            Assert.Equal(new Vector3(-0.5f, 0.0f, 0.0f), oHinge.anchor);
            Assert.Equal(50.0f, oHinge.breakForce);
            Assert.Equal(new Vector3(26.0f, 3.0f, 0.0f), oPlank.transform.position);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Input
        [Fact]
        public void InsideThePointOffsetAreaATapOnTheGroundIsReadHigherSoTheTrampJumpsAndOutsideItWalks()
        {
            // Gesture input reads a tap on the ground as a point to move to.
            Play(LevelProps.InputScene, TouchInputType.GESTURE);
            // A tap at ground height 0.2 at x 3 inside the area is read higher, so three frames
            // later the Tramp is jumping.
            Type("tap " + At(Screen(new Vector3(3.0f, 0.2f, 0.0f))), "frames 3");
            Assert.Equal("CharJump", State);
            Until(() => State == "CharIdle", 200);
            Assert.True(Position.x > 2.0f);

            // A tap three units right of the landing spot, at the same height, lies outside the
            // area and only starts a walk.
            Type("tap " + At(Screen(new Vector3(Position.x + 3.0f, 0.2f, 0.0f))), "frames 3");
            Assert.Equal("CharWalk", State);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheRayZAreaMovesTheSunRaysPlaneWhileTheTrampIsInside()
        {
            Play(LevelProps.InputScene);
            SunRay oRay = Object.FindObjectOfType<SunRay>();
            // The plane field is read by name; a distance of 0 is the plane outside the area.
            Assert.Equal(0.0f, Host.Get<Plane>(oRay, "m_oRayPositionPlane").distance);
            WalkTo(5.8f);
            Host.Step(2);
            Plane oPlane = Host.Get<Plane>(oRay, "m_oRayPositionPlane");
            // With normal Vector3.back, a Unity plane of distance d holds the points whose z
            // equals d, so inside the area the plane stands 3 units along z; Abs leaves the sign
            // open.
            Assert.Equal(3.0f, Mathf.Abs(oPlane.distance), 3);
            Assert.Equal(Vector3.back, oPlane.normal);

            WalkTo(8.0f);
            Host.Step(2);
            Assert.Equal(0.0f, Host.Get<Plane>(oRay, "m_oRayPositionPlane").distance, 3);
        }
        #endregion
    }
}
