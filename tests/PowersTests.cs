/*
 * Plays the LevelPowers levels and checks the mask switch between human and God mode, the power
 * unlocks and their save keys, and each power acting on scene objects: sun, moon, rain, rift and
 * earth rotation. Input is given as command strings to Type, such as touch with a finger index and
 * down or up, tap, key and frames. At formats a screen point for these strings, and Screen maps a
 * world point to one. Save flags are written with SaveLoad before Play. The second mask test shows
 * that without Savenames.FirstMaskCatched the mask does not switch. Results are read from the
 * managers on m_oKeeper, from objects found by name, and from Errors().
 */
using Example;
using LantaRa;
using LantaRa.InputSystem;
using PRIRALIX;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The God mode and its powers, played in the powers' levels.
    /// </summary>
    public class PowersTests : GameTest
    {
        #region Helpers
        /// <summary>
        /// A quick swipe of a finger from a point, 300 pixels in a direction.
        /// </summary>
        private static void Flick(Vector3 v3From, Vector3 v3Direction)
        {
            // Drag leaves the finger down, so the release at the end point is sent separately. For
            // example, from (100, 200) with Vector3.right, the finger lifts at (400, 200).
            Drag(0, v3From, v3From + v3Direction * 300.0f, 5);
            Type("touch 0 " + At(v3From + v3Direction * 300.0f) + " up", "frames 1");
        }
        #endregion

        #region The mask
        [Fact]
        public void PressingAndReleasingTheTrampSwitchesIntoGodModeAndATapOnItBackWithEverythingReacting()
        {
            SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);
            Play(LevelPowers.MaskLevel, TouchInputType.GESTURE);
            // The Tramp is touched one world unit above its position.
            string sTramp = At(Screen(Position + Vector3.up));
            Renderer oStatue = GameObject.Find("Statue").GetComponent<Renderer>();
            ParticleSystem oFire = GameObject.Find("Fire").GetComponent<ParticleSystem>();
            Assert.Equal("Stone", oStatue.sharedMaterial.name);
            Assert.Equal(Color.red, oFire.startColor);

            // Ten frames of holding do not switch modes. The switch takes place after the release,
            // within 90 frames.
            Type("touch 0 " + sTramp + " down", "frames 10");
            Assert.False(m_oKeeper.MaskManager.IsInGodState);
            Type("touch 0 " + sTramp + " up", "frames 90");

            Assert.True(m_oKeeper.MaskManager.IsInGodState);
            Assert.Equal("CharGod", m_oKeeper.TrampController.CurrentState);
            Assert.Equal(eInputState.GODSTATE, m_oKeeper.InputSystem.InputState);
            // GameObject.Find returns only active objects, so a Find that is not null tests
            // whether an object is active in the scene.
            Assert.False(GameObject.Find("HumanGUI") != null);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("mx_god_mode"));
            // God mode swaps the statue and fire materials, the fire colour, the light objects,
            // the lightmap and the ambient light. It also hides the bush and leaves and shows the
            // glyph.
            Assert.Equal("Gold", oStatue.sharedMaterial.name);
            Assert.Equal("FireGod", oFire.GetComponent<Renderer>().sharedMaterial.name);
            Assert.Equal(Color.cyan, oFire.startColor);
            Assert.True(GameObject.Find("GodLights") != null);
            Assert.False(GameObject.Find("HumanLights") != null);
            Assert.Equal("GodLightmap", LightmapSettings.lightmaps[0].lightmapFar.name);
            Assert.Equal(Color.yellow, RenderSettings.ambientLight);
            Assert.False(GameObject.Find("Bush").GetComponent<Renderer>().enabled);
            Assert.False(GameObject.Find("Leaves") != null);
            Assert.True(GameObject.Find("GlyphMesh").GetComponent<Renderer>().enabled);
            Assert.True(GameObject.Find("GlyphSparks").GetComponent<ParticleSystem>().isPlaying);

            // A tap on the Tramp returns to human mode within 90 frames. Each change made by God
            // mode is then checked as undone.
            Type("tap " + sTramp, "frames 90");

            Assert.False(m_oKeeper.MaskManager.IsInGodState);
            Assert.Equal("CharIdle", m_oKeeper.TrampController.CurrentState);
            Assert.Equal(eInputState.HUMANSTATE, m_oKeeper.InputSystem.InputState);
            Assert.True(GameObject.Find("HumanGUI").activeInHierarchy);
            Assert.Equal("Stone", oStatue.sharedMaterial.name);
            Assert.Equal(Color.red, oFire.startColor);
            Assert.Equal("HumanLightmap", LightmapSettings.lightmaps[0].lightmapFar.name);
            Assert.Equal(Color.blue, RenderSettings.ambientLight);
            Assert.True(GameObject.Find("Bush").GetComponent<Renderer>().enabled);
            Assert.True(GameObject.Find("Leaves").activeInHierarchy);
            Assert.False(GameObject.Find("GlyphMesh").GetComponent<Renderer>().enabled);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheMaskSwitchesOnlyOnceCaughtAPressReleasedAwayFromTheTrampIsCancelledAndTabSwitchesAtOnce()
        {
            Play(LevelPowers.MaskLevel, TouchInputType.GESTURE);
            string sTramp = At(Screen(Position + Vector3.up));
            string sAway = At(Screen(Position + new Vector3(4.0f, 1.0f, 0.0f)));
            // Without the mask caught, neither a press and release on the Tramp nor Tab changes
            // modes.
            Type("touch 0 " + sTramp + " down", "frames 2", "touch 0 " + sTramp + " up", "frames 2", "key Tab down", "frames 1", "key Tab up", "frames 60");
            Assert.False(m_oKeeper.MaskManager.IsInGodState);

            SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);
            Play(LevelPowers.MaskLevel, TouchInputType.GESTURE);
            NewMaskInput oMaskInput = UnityEngine.Object.FindObjectOfType<NewMaskInput>();
            // Once the mask is caught, a press on the Tramp starts the transition.
            Type("touch 0 " + sTramp + " down", "frames 2");
            Assert.True(oMaskInput.IsInTransitionToGodState);
            // A second press and release away from the Tramp cancels the transition without
            // switching modes. The Tramp's x is still 0, so that tap did not make it walk.
            Type("touch 0 " + sAway + " down", "frames 2", "touch 0 " + sAway + " up", "frames 60");
            Assert.False(oMaskInput.IsInTransitionToGodState);
            Assert.False(m_oKeeper.MaskManager.IsInGodState);
            Assert.Equal(0.0f, m_oKeeper.TrampTransform.position.x, 3);

            // Two Mask calls enter God mode and then leave it.
            Mask();
            Assert.Equal("CharGod", m_oKeeper.TrampController.CurrentState);
            Mask();
            Assert.Equal("CharIdle", m_oKeeper.TrampController.CurrentState);
            Assert.False(m_oKeeper.MaskManager.IsInGodState);
        }

        [Fact]
        public void APowerNotAcquiredDoesNothingInGodMode()
        {
            SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);
            Play(LevelPowers.RainLevel, TouchInputType.GESTURE);
            PressTramp();
            Transform oCloud = GameObject.Find("SmallCloud").transform;
            // With the mask caught but no power given to Play, the small cloud stays at -9 after
            // the drag.
            Drag(0, Screen(oCloud.position), Screen(new Vector3(2.5f, 8.0f, -1.0f)), 10);
            Type("touch 0 " + At(Screen(new Vector3(2.5f, 8.0f, -1.0f))) + " up", "frames 1");
            Assert.Equal(-9.0f, oCloud.position.x, 3);

            Play(LevelPowers.RiftLevel, TouchInputType.GESTURE);
            PressTramp();
            Transform oRift = GameObject.Find("Rift").transform;
            // A drag on the rift with finger 1 leaves it at -4.
            Drag(1, Screen(oRift.position), Screen(oRift.position) + Vector3.right * 200.0f, 20);
            Assert.Equal(-4.0f, oRift.position.x, 3);
        }
        #endregion

        #region Power unlocks
        [Fact]
        public void WalkingIntoAnUnlockMakesTheTrampAcquireThePowerWhichIsSavedAndRestoredOnTheNextPlay()
        {
            SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);
            Play(LevelPowers.UnlockLevel, TouchInputType.GESTURE);
            Assert.False(m_oKeeper.GPManager.IsPowerOwned(EPower.RAIN));
            Assert.False(m_oKeeper.GPManager.RainPower.Available);

            // The tap walks the Tramp into the unlock at x 8. Sixty frames later it is in TrampPA,
            // with input off and the pedestal gone.
            Type("tap " + At(Screen(new Vector3(8.0f, 0.0f, 0.0f))), "frames 60");
            Assert.Equal("TrampPA", m_oKeeper.TrampController.CurrentState);
            Assert.False(m_oKeeper.InputSystem.IsInputActive);
            Assert.True(m_oKeeper.GPManager.IsPowerOwned(EPower.RAIN));
            Assert.True(m_oKeeper.GPManager.RainPower.Available);
            // The key is Savenames.GodPowerPrefix followed by the enum's name, because the enum is
            // concatenated into the string.
            Assert.Equal(1, SaveLoad.GetInt(Savenames.GodPowerPrefix + EPower.RAIN, 0));
            Assert.False(GameObject.Find("Pedestal") != null);

            // After 240 more frames, God mode and input are back and the floating mask is gone.
            Type("frames 240");
            Assert.True(m_oKeeper.MaskManager.IsInGodState);
            Assert.Equal("CharGod", m_oKeeper.TrampController.CurrentState);
            Assert.True(m_oKeeper.InputSystem.IsInputActive);
            Assert.False(GameObject.Find("FloatingMask") != null);

            // The Tramp returns to human mode and Escape is pressed. ForgetSave follows, so the
            // second Play has to restore the power from the save.
            Type("tap " + At(Screen(Position + Vector3.up)), "frames 60", "key Escape down", "frames 1", "key Escape up", "frames 1");
            ForgetSave();
            Play(LevelPowers.UnlockLevel, TouchInputType.GESTURE);
            Assert.True(m_oKeeper.GPManager.IsPowerOwned(EPower.RAIN));
            Assert.True(m_oKeeper.GPManager.RainPower.Available);
            // On the replay the unlock's collider is off and neither the pedestal nor the glow is
            // active.
            Assert.False(GameObject.Find("RainUnlock").GetComponent<Collider>().enabled);
            Assert.False(GameObject.Find("Pedestal") != null);
            Assert.False(GameObject.Find("Glow") != null);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheCelestialUnlockBuildsThePyramidAndShowsItsLadderBeforeTheGodMode()
        {
            SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);
            Play(LevelPowers.CelestialUnlockLevel, TouchInputType.GESTURE);
            Assert.False(GameObject.Find("PyramidLadder") != null);
            Assert.False(GameObject.Find("PyramidStep") != null);

            // After 130 frames the power is saved and the pyramid step is rising with its block
            // collider off, while ArkPlatforms is inactive.
            Type("tap " + At(Screen(new Vector3(8.0f, 0.0f, 0.0f))), "frames 130");
            Assert.Equal(1, SaveLoad.GetInt(Savenames.GodPowerPrefix + EPower.CELESTIAL, 0));
            Assert.False(GameObject.Find("ArkPlatforms") != null);
            Assert.True(GameObject.Find("PyramidStep").GetComponent<Animation>().IsPlaying("PyramidRise"));
            Assert.False(GameObject.Find("PyramidStepBlock").GetComponent<Collider>().enabled);

            // Sixty frames later the ladder is shown and the block is solid again, but input is
            // still off and God mode has not started.
            Type("frames 60");
            Assert.True(GameObject.Find("PyramidLadder").activeInHierarchy);
            Assert.True(GameObject.Find("PyramidStepBlock").GetComponent<Collider>().enabled);
            Assert.False(m_oKeeper.InputSystem.IsInputActive);
            Assert.False(m_oKeeper.MaskManager.IsInGodState);

            // Only after 150 more frames do input and God mode begin, with the celestial power
            // available.
            Type("frames 150");
            Assert.True(m_oKeeper.InputSystem.IsInputActive);
            Assert.Equal("CharGod", m_oKeeper.TrampController.CurrentState);
            Assert.True(m_oKeeper.GPManager.CelestialPower.Available);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Sun
        [Fact]
        public void TheSunDraggedAboveAMirrorShinesItsRayOnItWhichBouncesOntoTheSunGateAndBreaksIt()
        {
            Play(LevelPowers.SunLevel, TouchInputType.GESTURE, 200, EPower.CELESTIAL);
            PressTramp();
            Sun oSun = UnityEngine.Object.FindObjectOfType<Sun>();
            SunRay oRay = UnityEngine.Object.FindObjectOfType<SunRay>();
            GameObject oMirror = GameObject.Find("Mirror");
            GameObject oGate = GameObject.Find("SunGate");
            Vector3 v3Sun = Screen(oSun.transform.position);
            // The target point takes its x from the mirror and its y from the sun, so the drag is
            // horizontal. The later check rounds both x values to whole pixels.
            Vector3 v3Above = new Vector3(Screen(oMirror.transform.position).x, v3Sun.y, 0.0f);

            Drag(0, v3Sun, v3Above, 10);
            Assert.True(oSun.Selected);
            Assert.Equal(v3Above.x, Screen(oSun.transform.position).x, 0);
            // Dragging the sun alone does not put the ray on the mirror.
            Assert.False(oRay.IsObjectHitBySun(oMirror));

            // A second finger held 150 pixels below the sun makes the ray shine. Within 10 frames
            // it hits the mirror and, by the bounce, the gate, which is still shown.
            Type("touch 1 " + At(v3Above + Vector3.down * 150.0f) + " down", "frames 10");
            Assert.True(oRay.IsObjectHitBySun(oMirror));
            Assert.True(oRay.IsObjectHitBySun(oGate));
            Assert.True(oMirror.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.True(oGate.GetComponent<Renderer>().enabled);

            // After 60 more frames the gate is broken: its renderer and collider are off and
            // Cardboard is gone. The mirror's collider stays on.
            Type("frames 60");
            Assert.False(oGate.GetComponent<Renderer>().enabled);
            Assert.False(oGate.GetComponent<Collider>().enabled);
            Assert.False(GameObject.Find("Cardboard") != null);
            Assert.True(oGate.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.True(oMirror.GetComponent<Collider>().enabled);

            // Lifting both fingers deselects the sun and takes the ray off the mirror.
            Type("touch 1 " + At(v3Above + Vector3.down * 150.0f) + " up", "touch 0 " + At(v3Above) + " up", "frames 2");
            Assert.False(oSun.Selected);
            Assert.False(oRay.IsObjectHitBySun(oMirror));
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Sun and moon
        [Fact]
        public void FlickingTheSunAwayBringsTheNightWhoseMoonPhasesByTapOpenPortalsAndGatesAndMovePlatforms()
        {
            Play(LevelPowers.SunMoonLevel, TouchInputType.GESTURE, 200, EPower.CELESTIAL);
            PressTramp();
            Sun oSun = UnityEngine.Object.FindObjectOfType<Sun>();
            Moon oMoon = UnityEngine.Object.FindObjectOfType<Moon>();
            MoonGate oGate = UnityEngine.Object.FindObjectOfType<MoonGate>();
            Portal oPortal = GameObject.Find("PortalA").GetComponent<Portal>();
            Transform oSpikes = GameObject.Find("Spikes").transform;
            Transform oPlatform = GameObject.Find("MoonPlatform").transform;
            Assert.False(oMoon.IsVisible);
            Assert.Equal(-0.5f, oSpikes.position.y, 3);

            // A flick to the right sends the sun away. After 150 frames it is night: the moon
            // shows, fog is on, the gate is open and the spikes have moved from -0.5 to 0.5.
            Flick(Screen(oSun.transform.position), Vector3.right);
            Type("frames 150");
            Assert.True(oMoon.IsVisible);
            Assert.False(oSun.IsVisible);
            Assert.True(RenderSettings.fog);
            Assert.True(oGate.GateOpen);
            Assert.Equal(0.5f, oSpikes.position.y, 3);
            // The night begins with a new moon. The portal cannot be used yet and the moon
            // platform is at 1.
            Assert.Equal(Moon.eMoonPhase.NEW, oMoon.CurrentPhase);
            Assert.False(oPortal.CanBeUsed());
            Assert.Equal(1.0f, oPlatform.position.y, 3);

            // A tap on the moon moves it to waxing. PortalA then links to PortalB, its effect
            // plays, and the platform is at 4 after 120 frames.
            Type("tap " + At(Screen(oMoon.transform.position)), "frames 120");
            Assert.Equal(Moon.eMoonPhase.WAXING, oMoon.CurrentPhase);
            Assert.True(oPortal.CanBeUsed());
            Assert.Equal("PortalB", oPortal.DestinationPortal.name);
            Assert.True(GameObject.Find("PortalAWaxingMoonFX").GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(4.0f, oPlatform.position.y, 3);

            // A flick of the moon to the left brings the day back and undoes the fog, the gate,
            // the spikes and the portal.
            Flick(Screen(oMoon.transform.position), Vector3.left);
            Type("frames 150");
            Assert.True(oSun.IsVisible);
            Assert.False(oMoon.IsVisible);
            Assert.False(RenderSettings.fog);
            Assert.False(oGate.GateOpen);
            Assert.Equal(-0.5f, oSpikes.position.y, 3);
            Assert.False(oPortal.CanBeUsed());
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void MoonPhasesFollowOneAnotherAndOnlyTheWaxingMoonLinksThePortalAndMovesItsPlatform()
        {
            Play(LevelPowers.SunMoonLevel, TouchInputType.GESTURE, 200, EPower.CELESTIAL);
            PressTramp();
            Moon oMoon = UnityEngine.Object.FindObjectOfType<Moon>();
            Portal oPortal = GameObject.Find("PortalA").GetComponent<Portal>();
            Transform oPlatform = GameObject.Find("MoonPlatform").transform;
            // Key R makes it night without a flick. The moon is visible after 150 frames.
            Type("key R down", "frames 1", "key R up", "frames 150");
            Assert.True(oMoon.IsVisible);

            // Forty frames after the tap, the platform has only started rising above 1. Only the
            // waxing phase makes the portal usable.
            Type("tap " + At(Screen(oMoon.transform.position)), "frames 40");
            Assert.Equal(Moon.eMoonPhase.WAXING, oMoon.CurrentPhase);
            Assert.True(oPortal.CanBeUsed());
            Assert.True(oPlatform.position.y > 1.0f);

            Type("key F down", "frames 1", "key F up", "frames 30", "tap " + At(Screen(oMoon.transform.position)), "frames 150");
            // The phases come in the order NEW, WAXING, FULL, WANING and NEW again, with the
            // portal unusable outside WAXING.
            Assert.Equal(Moon.eMoonPhase.FULL, oMoon.CurrentPhase);
            Assert.False(oPortal.CanBeUsed());
            float fStopped = oPlatform.position.y;
            Type("key F down", "frames 1", "key F up", "frames 180");
            Assert.Equal(Moon.eMoonPhase.WANING, oMoon.CurrentPhase);
            // After full moon, the platform keeps the height it had, through the 180 frames of the
            // waning phase.
            Assert.Equal(fStopped, oPlatform.position.y, 3);

            Type("key F down", "frames 1", "key F up", "frames 60");
            Assert.Equal(Moon.eMoonPhase.NEW, oMoon.CurrentPhase);
            Assert.False(oPortal.CanBeUsed());
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void BackFromGodModeTheTrampWalksIntoThePortalTheWaxingMoonOpenedAndComesOutAtItsPair()
        {
            Play(LevelPowers.SunMoonLevel, TouchInputType.GESTURE, 200, EPower.CELESTIAL);
            PressTramp();
            Moon oMoon = UnityEngine.Object.FindObjectOfType<Moon>();
            Type("key R down", "frames 1", "key R up", "frames 150", "tap " + At(Screen(oMoon.transform.position)), "frames 40");
            Assert.Equal(Moon.eMoonPhase.WAXING, oMoon.CurrentPhase);
            // A tap on the Tramp returns it to human mode before the walk.
            Type("tap " + At(Screen(Position + Vector3.up)), "frames 90");

            // The tap at (4, 1) walks the Tramp into PortalA. Within 60 frames it is in
            // TrampPortal, and 120 frames later it stands at (10, 0, 0).
            Type("tap " + At(Screen(new Vector3(4.0f, 1.0f, 0.0f))), "frames 60");
            Assert.Equal("TrampPortal", m_oKeeper.TrampController.CurrentState);
            Type("frames 120");
            Assert.Equal(new Vector3(10.0f, 0.0f, 0.0f), m_oKeeper.TrampTransform.position);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void InGodModeTheKeysSelectTheSunThenTheTargetBesideItWhichTheRayShinesOnWhileReturnIsHeld()
        {
            Play(LevelPowers.SunLevel, TouchInputType.GESTURE, 200, EPower.CELESTIAL);
            Renderer oSunMarker = GameObject.Find("SunMarker").GetComponent<Renderer>();
            Transform oTarget = GameObject.Find("Marker").transform;
            SunRay oRay = UnityEngine.Object.FindObjectOfType<SunRay>();
            GameObject oGate = GameObject.Find("SunGate");
            Assert.False(oSunMarker.enabled);

            Mask();
            // Return selects the sun, which shows its marker with a texture offset of 0.75.
            Type("key Return down", "frames 1", "key Return up", "frames 2");
            Assert.True(oSunMarker.enabled);
            Assert.Equal(0.75f, oSunMarker.material.mainTextureOffset.x);

            // RightArrow moves the selection to the target: the offset becomes 0 and the target's
            // x scale 1.25. Holding Return for 10 frames then puts the ray on the gate.
            Type("key RightArrow down", "frames 1", "key RightArrow up", "frames 2");
            Assert.Equal(0.0f, oSunMarker.material.mainTextureOffset.x);
            Assert.Equal(1.25f, oTarget.localScale.x, 3);
            Type("key Return down", "frames 10");
            Assert.True(oRay.IsObjectHitBySun(oGate));

            // Releasing Return and pressing LeftArrow select the sun again. The target returns to
            // scale 1 and the ray leaves the gate.
            Type("key Return up", "key LeftArrow down", "frames 1", "key LeftArrow up", "frames 2");
            Assert.Equal(0.75f, oSunMarker.material.mainTextureOffset.x);
            Assert.Equal(1.0f, oTarget.localScale.x, 3);
            Assert.False(oRay.IsObjectHitBySun(oGate));

            // Leaving God mode hides the sun marker.
            Mask();
            Assert.False(oSunMarker.enabled);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void InGodModeASunTargetUnderTheFingerIsSelectedHighlightedAndShoneOnUntilReleased()
        {
            Play(LevelPowers.SunLevel, TouchInputType.GESTURE, 200, EPower.CELESTIAL);
            Transform oMarker = GameObject.Find("Marker").transform;
            // The marker is hidden in human mode and shown at unit scale after PressTramp.
            Assert.False(oMarker.GetComponent<Renderer>().enabled);
            PressTramp();
            SunRay oRay = UnityEngine.Object.FindObjectOfType<SunRay>();
            GameObject oGate = GameObject.Find("SunGate");
            Assert.True(oMarker.GetComponent<Renderer>().enabled);
            Assert.Equal(Vector3.one, oMarker.localScale);

            // A finger held on the marker scales it to 1.25 and makes the ray hit the gate.
            Type("touch 0 " + At(Screen(oMarker.position)) + " down", "frames 10");
            Assert.Equal(1.25f, oMarker.localScale.x, 3);
            Assert.True(oRay.IsObjectHitBySun(oGate));

            // The release restores unit scale and stops the ray. Ten frames of light have not
            // broken the gate.
            Type("touch 0 " + At(Screen(oMarker.position)) + " up", "frames 2");
            Assert.Equal(Vector3.one, oMarker.localScale);
            Assert.False(oRay.IsObjectHitBySun(oGate));
            Assert.True(oGate.GetComponent<Renderer>().enabled);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Rain
        [Fact]
        public void DraggingACloudNearAnotherMakesItRainWhichFillsWaterGrowsPlantsAndFruitTurnsMillsAndOpensTheFountain()
        {
            Play(LevelPowers.RainLevel, TouchInputType.GESTURE, 200, EPower.RAIN);
            PressTramp();
            Transform oSmall = GameObject.Find("SmallCloud").transform;
            Transform oPool = GameObject.Find("Pool").transform;
            Transform oWheel = GameObject.Find("MillWheel").transform;
            // The "(Clone)" suffix is the name Unity gives an instantiated copy, so this is a
            // spawned fruit.
            GameObject oFruit = GameObject.Find("Fruit(Clone)");
            Animation oDoor = GameObject.Find("FountainDoor").GetComponent<Animation>();
            // For 60 frames with no cloud moved, there is no rain sound and the pool stays at 0.
            Type("frames 60");
            Assert.False(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_powers_storm_rain"));
            Assert.Equal(0.0f, oPool.position.y);

            Vector3 v3Near = Screen(new Vector3(2.5f, 8.0f, -1.0f));
            // The rain sound starts as soon as the small cloud reaches the point near the other
            // one.
            Drag(0, Screen(oSmall.position), v3Near, 10);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_powers_storm_rain"));
            Type("frames 120");

            // After 120 frames of rain the pool is above 1.5 and the stem at 3. The fruit has
            // grown to scale 2 and is no longer kinematic.
            Assert.True(oPool.position.y > 1.5f);
            Assert.Equal(3.0f, GameObject.Find("PlantStem").transform.localPosition.y, 3);
            Assert.Equal(2.0f, oFruit.transform.localScale.x, 1);
            Assert.False(oFruit.GetComponent<Rigidbody>().isKinematic);
            // The rain also turns the mill wheel past 60 degrees and the blades past 30, lifts the
            // sluice to 2, fills the left pool to about 1 and starts the fountain.
            Assert.True(oWheel.rotation.eulerAngles.z > 60.0f);
            Assert.True(GameObject.Find("MillBlades").transform.rotation.eulerAngles.z > 30.0f);
            Assert.Equal(2.0f, GameObject.Find("SluiceGate").transform.position.y, 3);
            Assert.Equal(1.0f, GameObject.Find("LeftPool").transform.position.y, 1);
            Assert.True(GameObject.Find("FountainWater").GetComponent<ParticleSystem>().isPlaying);

            Type("frames 100");
            Assert.True(oDoor.IsPlaying("WoodBridgeOpen"));
            // Releasing the cloud sends it back to -9 within 180 frames and stops the rain. The
            // puzzle is saved as 1.
            Type("touch 0 " + At(v3Near) + " up", "frames 180");
            Assert.Equal(-9.0f, oSmall.position.x, 3);
            Assert.False(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_powers_storm_rain"));
            Assert.Equal(1, SaveLoad.GetInt("Level_1_FountainPuzzle", 0));
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Rifts
        [Fact]
        public void ARiftDraggedInGodModeSlidesWithinItsLimitsAndWhatListensMovesWithIt()
        {
            Play(LevelPowers.RiftLevel, TouchInputType.GESTURE, 200, EPower.RIFT);
            Transform oRift = GameObject.Find("Rift").transform;
            Transform oPlatform = GameObject.Find("MillPlatform").transform;
            Rigidbody oBoulder = GameObject.Find("Boulder").GetComponent<Rigidbody>();
            Vector3 v3Rift = Screen(oRift.position);
            Vector3 v3Far = v3Rift + Vector3.right * 800.0f;

            // Out of God mode the drag is not heard.
            Drag(1, v3Rift, v3Far, 60);
            Type("touch 1 " + At(v3Far) + " up", "frames 2");
            Assert.Equal(-4.0f, oRift.position.x, 3);

            // In God mode the God camera, once at rest, shows the rift at (508, 294).
            PressTramp();
            Type("frames 180");
            Vector3 v3GodRift = new Vector3(508.0f, 294.0f, 0.0f);
            Vector3 v3GodFar = new Vector3(1208.0f, 294.0f, 0.0f);
            // A drag of 100 pixels to the left leaves the rift at -4.
            Drag(1, v3GodRift, v3GodRift + Vector3.left * 100.0f, 5);
            Type("touch 1 " + At(v3GodRift + Vector3.left * 100.0f) + " up", "frames 2");
            Assert.Equal(-4.0f, oRift.position.x, 3);

            // A drag of 100 pixels to the right moves it past -3 and turns the linked wheel. The
            // mill platform goes below 4 while the boulder stays kinematic.
            Drag(1, v3GodRift, v3GodRift + Vector3.right * 100.0f, 10);
            Assert.True(oRift.position.x > -3.0f);
            Assert.True(GameObject.Find("RiftMillWheel").transform.rotation.eulerAngles.z > 0.0f);
            Assert.True(oPlatform.position.y < 4.0f);
            Assert.True(oBoulder.isKinematic);

            // The finger is still down, so the drag goes on to 700 pixels right of the start. The
            // rift stops at (3, 3).
            Drag(1, v3GodRift + Vector3.right * 100.0f, v3GodFar, 60);
            Assert.Equal(3.0f, oRift.position.x, 1);
            Assert.Equal(3.0f, oRift.position.y, 3);
            // At that point the boulder is freed and the ledge on it is active. Within 30 frames
            // it falls below 5.
            Assert.False(oBoulder.isKinematic);
            Assert.True(GameObject.Find("LedgeOnBoulder").activeInHierarchy);
            Type("frames 30");
            Assert.True(oBoulder.position.y < 5.0f);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Earth rotation
        [Fact]
        public void TwoFingersTurningInGodModeTiltTheWorldTheCameraAndGravityAndWhatListensRotates()
        {
            Play(LevelPowers.EarthLevel, TouchInputType.GESTURE, 200, EPower.EARTHROTATE);
            Transform oWindmill = GameObject.Find("Windmill").transform;
            Transform oObelisk = GameObject.Find("Obelisk").transform;
            Transform oCamera = UnityEngine.Camera.main.transform;
            PressTramp();
            float fWindmill = oWindmill.rotation.eulerAngles.z;

            // Finger 0 stays at this point, and finger 1 starts 200 pixels to its right.
            Vector3 v3Center = new Vector3(640.0f, 360.0f, 0.0f);
            Type("touch 0 " + At(v3Center) + " down", "touch 1 " + At(v3Center + Vector3.right * 200.0f) + " down", "frames 2");
            // Finger 1 moves 4 degrees around finger 0, to about (839.5, 374.0).
            Type("touch 1 " + At(v3Center + Quaternion.Euler(0.0f, 0.0f, 4.0f) * Vector3.right * 200.0f) + " down", "frames 1");
            // eulerAngles.z lies between 0 and 360, so subtracting 360 gives the tilt as a
            // negative angle. For example, 356 gives -4.
            float fTilt = oCamera.rotation.eulerAngles.z - 360.0f;
            Assert.InRange(fTilt, -10.0f, -1.0f);
            // Gravity keeps a length of 9.8 and turns with the tilt. At -4 degrees it is about
            // (-0.68, -9.78).
            Assert.Equal(9.8f * Mathf.Sin(fTilt * Mathf.Deg2Rad), Physics.gravity.x, 3);
            Assert.Equal(-9.8f * Mathf.Cos(fTilt * Mathf.Deg2Rad), Physics.gravity.y, 3);
            Assert.Equal(oCamera.rotation.eulerAngles.z, oObelisk.rotation.eulerAngles.z, 3);
            // The obelisk turns with the camera, but the flag turns only half as far. At a tilt of
            // -4 the flag is at 358.
            Assert.Equal(360.0f + fTilt * 0.5f, GameObject.Find("Flag").transform.rotation.eulerAngles.z, 3);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_powers_earthquake_big"));

            // The loop carries finger 1 on to 80 degrees, and the release point lies at 90. The
            // camera still ends at 330, that is -30.
            for (int i = 2; i <= 20; ++i)
            {
                Type("touch 1 " + At(v3Center + Quaternion.Euler(0.0f, 0.0f, 4.0f * i) * Vector3.right * 200.0f) + " down", "frames 1");
            }
            Type("touch 0 " + At(v3Center) + " up", "touch 1 " + At(v3Center + Vector3.up * 200.0f) + " up", "frames 30");
            Assert.Equal(330.0f, oCamera.rotation.eulerAngles.z, 3);
            Assert.Equal(330.0f, oObelisk.rotation.eulerAngles.z, 3);
            Assert.False(DarkTonic.MasterAudio.MasterAudio.IsPlayingASourceInGroup("sfx_powers_earthquake_big"));
            // The windmill keeps its angle while in God mode and is checked as turned only after
            // the return to human mode.
            Assert.Equal(fWindmill, oWindmill.rotation.eulerAngles.z, 3);

            Type("tap " + At(Screen(Position + Vector3.up)), "frames 90");
            Assert.False(m_oKeeper.MaskManager.IsInGodState);
            // Back in human mode, the camera, gravity and obelisk return to upright, and gravity
            // is exactly (0, -9.8, 0) again.
            Assert.Equal(0.0f, oCamera.rotation.eulerAngles.z, 3);
            Assert.Equal(new Vector3(0.0f, -9.8f, 0.0f), Physics.gravity);
            Assert.Equal(0.0f, oObelisk.rotation.eulerAngles.z, 3);
            Assert.NotEqual(fWindmill, oWindmill.rotation.eulerAngles.z, 3);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion
    }
}
