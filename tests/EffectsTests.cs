using System;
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
    /// Sounds and particle and visual effects in a level built as LevelScene builds it.
    /// </summary>
    public class EffectsTests : GameTest
    {
        private Keeper m_oKeeper;

        public EffectsTests()
        {
            LevelCinematics.Register();
        }

        private void Play(string sScene)
        {
            SaveLoad.SetInt("FirstPlayCinematic", 1);
            SaveLoad.SetInt(TrampPlayerInput.TouchInputTypeKey, (int)TouchInputType.VIRTUAL_STICK);
            Host.LoadScene(sScene);
            Host.Step(120);
            m_oKeeper = UnityEngine.Object.FindObjectOfType<Keeper>();
        }

        private void WalkRightUntil(Func<bool> oCondition)
        {
            Host.Key(KeyCode.RightArrow, true);
            for (int i = 0; i < 400 && !oCondition(); ++i)
            {
                Host.Step();
            }
            Host.Key(KeyCode.RightArrow, false);
            Assert.True(oCondition());
        }

        private static void Type(params string[] asLines)
        {
            foreach (string sLine in asLines)
            {
                Assert.Null(Example.Program.Command(sLine));
            }
        }

        private float TrampX
        {
            get { return m_oKeeper.TrampTransform.position.x; }
        }

        private static bool Playing(string sGroup)
        {
            return MasterAudio.IsPlayingASourceInGroup(sGroup);
        }

        /// <summary>
        /// The AudioSource of the group's variation that plays (or the first one).
        /// </summary>
        private static AudioSource Source(string sGroup)
        {
            AudioSource oFirst = null;
            foreach (SoundGroupVariation oVariation in UnityEngine.Object.FindObjectsOfType<SoundGroupVariation>())
            {
                if (oVariation.transform.parent.name == sGroup && (oFirst == null || oVariation.IsPlaying))
                {
                    oFirst = oVariation.VarAudio;
                }
            }
            return oFirst;
        }

        private static GameObject Find(string sName)
        {
            return GameObject.Find(sName);
        }

        #region Audio in the level
        [Fact]
        public void SoundAreasPlayAndStopTheirSoundAndFadeTheAmbienceAsTheTrampWalksThrough()
        {
            Play(LevelCinematics.AudioLevel);
            Assert.True(Playing("amb_forest"));
            Assert.Equal(0.5f, Source("amb_forest").volume, 3);
            Assert.False(Playing("amb_waterfall"));

            WalkRightUntil(() => TrampX > 5.5f);
            Assert.True(Playing("amb_waterfall"));
            WalkRightUntil(() => TrampX > 8.0f);
            Assert.False(Playing("amb_waterfall"));

            WalkRightUntil(() => TrampX > 12.0f);
            Host.StepSeconds(0.5f);
            Assert.InRange(Source("amb_forest").volume, 0.15f, 0.35f);
            Host.StepSeconds(0.6f);
            Assert.Equal(0.0f, Source("amb_forest").volume, 3);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheWalkAnimationsFootstepsSoundOnTheTerrainAndRaiseDust()
        {
            Play(LevelCinematics.AudioLevel);
            Assert.False(Playing("sfx_char_fs_sand"));

            WalkRightUntil(() => Playing("sfx_char_fs_sand"));
            Assert.False(Playing("sfx_char_fs_rock"));
            Assert.Contains(m_oKeeper.SFXManager.GetAllSFX(SFXEnum.DUST_SAND_DRAG), o => o.GetComponent<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void ACrateAndAPebbleTheTrampLetsFallSoundAsLoudAsTheirSpeedAndTheCrateRaisesDust()
        {
            Play(LevelCinematics.AudioLevel);
            Rigidbody oCrate = Find("Crate").GetComponent<Rigidbody>();
            Assert.False(Playing("sfx_crate_hit"));

            WalkRightUntil(() => !oCrate.isKinematic);
            for (int i = 0; i < 120 && !Playing("sfx_crate_hit"); ++i)
            {
                Host.Step();
            }
            Assert.Equal(0.5f, oCrate.position.y, 2);
            Assert.InRange(Source("sfx_crate_hit").volume, 0.4f, 0.6f);
            Host.Step(10);
            Assert.Equal(Source("sfx_pebble_hit").volume * 2.0f, Source("sfx_pebble_hit").pitch, 3);
            Assert.InRange(Source("sfx_pebble_hit").volume, 0.4f, 0.6f);
            Assert.Contains(m_oKeeper.SFXManager.GetAllSFX(SFXEnum.DUST_ROCK_HIT), o => o.activeSelf && o.transform.position.x == oCrate.position.x);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void ABoulderTheEarthsRotationSlidesSoundsAndRaisesDustWhileItDragsUntilTheBoardStopsIt()
        {
            SaveLoad.SetInt(Savenames.FirstMaskCatched, 1);
            SaveLoad.SetInt(Savenames.GodPowerPrefix + EPower.EARTHROTATE, 1);
            Play(LevelCinematics.AudioLevel);
            Transform oBoulder = Find("Boulder").transform;
            ParticleSystem oDust = m_oKeeper.SFXManager.GetAllSFX(SFXEnum.BOULDER_DRAG)[0].GetComponent<ParticleSystem>();
            Vector3 v3Tramp = Camera.main.WorldToScreenPoint(m_oKeeper.TrampTransform.position + Vector3.up);
            string sTramp = (int)v3Tramp.x + " " + (int)v3Tramp.y;
            Type("touch 0 " + sTramp + " down", "frames 2", "touch 0 " + sTramp + " up", "frames 90");
            Assert.False(Playing("sfx_boulder_drag"));
            Assert.Equal("CharGod", m_oKeeper.TrampController.CurrentState);

            // Two fingers turn the earth 20 degrees: gravity pulls the boulder along the ground.
            Type("touch 0 400 360 down", "touch 1 880 360 down", "frames 2");
            for (int i = 1; i <= 20; ++i)
            {
                Vector3 v3Half = Quaternion.Euler(0.0f, 0.0f, -i) * new Vector3(240.0f, 0.0f, 0.0f);
                Type("touch 0 " + (int)(640.0f - v3Half.x) + " " + (int)(360.0f - v3Half.y) + " down", "touch 1 " + (int)(640.0f + v3Half.x) + " " + (int)(360.0f + v3Half.y) + " down", "frames 1");
            }
            Type("touch 0 400 360 up", "touch 1 880 360 up", "frames 10");
            Assert.True(oBoulder.position.x > 17.0f);
            Assert.True(Playing("sfx_boulder_drag"));
            Assert.True(oDust.isPlaying);

            for (int i = 0; i < 300 && Playing("sfx_boulder_drag"); ++i)
            {
                Host.Step();
            }
            Assert.Equal(22.75f, oBoulder.position.x, 2);
            Assert.False(oDust.isPlaying);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheSkateParkSoundFollowsTheBoardTheTrampPushesAsLoudAsItRollsUntilItHitsTheWall()
        {
            Play(LevelCinematics.AudioLevel);
            Rigidbody oBoard = Find("SkateBoard").GetComponent<Rigidbody>();
            WalkRightUntil(() => Playing("sfx_objects_skate_park"));
            Assert.True(TrampX > 19.0f);
            Host.Step();
            Assert.Equal(0.0f, Source("sfx_objects_skate_park").volume);

            WalkRightUntil(() => !oBoard.isKinematic);
            Host.Step(10);
            Assert.InRange(Source("sfx_objects_skate_park").volume, 0.2f, 0.6f);
            Assert.Equal(oBoard.position, Source("sfx_objects_skate_park").transform.position);
            Assert.True(Find("SkateDust").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(Playing("sfx_objects_rock_small_fall"));
            for (int i = 0; i < 120 && !Playing("sfx_objects_rock_small_fall"); ++i)
            {
                Host.Step();
            }
            Assert.Equal(25.25f, oBoard.position.x, 2);

            WalkRightUntil(() => !Playing("sfx_objects_skate_park"));
            Assert.True(TrampX > 27.0f);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Particle effects
        [Fact]
        public void TheSFXManagerPlaysPooledEffectsWhereAskedReusesTheOldestWhenAllPlayAndStopsThem()
        {
            Play(LevelCinematics.Effects);
            SFXManager oSFX = m_oKeeper.SFXManager;

            int iFirst = oSFX.Play(SFXEnum.COLLECTABLE_TAKEN, new Vector3(2.0f, 1.0f, 0.0f));
            int iSecond = oSFX.Play(SFXEnum.COLLECTABLE_TAKEN, m_oKeeper.TrampTransform, true);
            Assert.Equal(new[] { 0, 1 }, new[] { iFirst, iSecond });
            Assert.True(oSFX.IsPlaying(SFXEnum.COLLECTABLE_TAKEN, iFirst));
            Assert.Equal(new Vector3(2.0f, 1.0f, 0.0f), oSFX.GetSFX(SFXEnum.COLLECTABLE_TAKEN, iFirst).transform.position);
            Assert.Equal(m_oKeeper.TrampTransform, oSFX.GetSFX(SFXEnum.COLLECTABLE_TAKEN, iSecond).transform.parent);
            Assert.Equal(0, oSFX.Play(SFXEnum.COLLECTABLE_TAKEN, Vector3.zero));
            Assert.Equal(-1, oSFX.Play(SFXEnum.BOULDER_HIT, Vector3.zero));

            oSFX.Stop(SFXEnum.COLLECTABLE_TAKEN, iSecond, true);
            Assert.False(oSFX.IsAlive(SFXEnum.COLLECTABLE_TAKEN, iSecond));
            Assert.Equal(1, oSFX.Play(SFXEnum.COLLECTABLE_TAKEN, Vector3.zero));

            ActivateAndPlayObjFXAnim oGroup = UnityEngine.Object.FindObjectOfType<ActivateAndPlayObjFXAnim>();
            Assert.Null(Find("Light1"));
            oGroup.Play();
            Host.Step();
            Assert.True(Find("Spark").GetComponent<ParticleSystem>().isPlaying);
            Assert.True(Find("Glower").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Glow"));
            Assert.NotNull(Find("Light1"));
            Assert.Null(Find("Light2"));
            Host.StepSeconds(0.55f);
            Assert.NotNull(Find("Light2"));
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Visual effects
        [Fact]
        public void EffectsTakeTheirGodLookPulseAndScrollInGodModeAndShowTheMoonsPhase()
        {
            Play(LevelCinematics.Effects);
            ParticleSystem oGodParticles = Find("GodParticles").GetComponent<ParticleSystem>();
            Material oGlyphs = Find("Glyphs").GetComponent<Renderer>().material;
            Material oWater = Find("GodWater").GetComponent<Renderer>().materials[0];
            Assert.Equal(Color.white, oGodParticles.startColor);
            Host.StepSeconds(0.5f);
            Assert.Equal(Vector2.zero, oWater.mainTextureOffset);

            m_oKeeper.MaskManager.GodState();
            Host.StepSeconds(0.5f);
            Assert.Equal(Color.blue, oGodParticles.startColor);
            Assert.Equal(1.0f, oGlyphs.GetFloat("_EmissiveIntensity"), 1);
            Assert.Equal(0.25f, oWater.mainTextureOffset.x, 2);
            Assert.True(Find("MoonBase").GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(new Vector3(-1.0f, 0.0f, 0.0f), Find("MoonActivation").transform.position);
            Find("Moon").GetComponent<Moon>().MoonPhaseChange();
            Host.StepSeconds(1.0f);
            Assert.Equal(new Vector3(0.0f, 1.0f, 0.0f), Find("MoonActivation").transform.position);
            Assert.True(Find("MoonActivation").GetComponent<ParticleSystem>().isPlaying);

            m_oKeeper.MaskManager.HumanState();
            Host.StepSeconds(0.5f);
            Assert.Equal(Color.white, oGodParticles.startColor);
            Assert.False(Find("MoonBase").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(Find("WaxingMoon").GetComponent<ParticleSystem>().isPlaying);
            float fGlyphs = oGlyphs.GetFloat("_EmissiveIntensity");
            Host.StepSeconds(0.2f);
            Assert.Equal(fGlyphs, oGlyphs.GetFloat("_EmissiveIntensity"));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void EffectsPlayWhileTheirObjectIsSeenAndWhenTheTrampTouchesThem()
        {
            Play(LevelCinematics.Effects);
            GameObject oFlame = m_oKeeper.SFXManager.GetAllSFX(SFXEnum.TRAMP_RESPAWN)[0];
            Renderer oRiver = Find("River").GetComponent<Renderer>();
            Assert.True(oFlame.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(Find("Torch").transform, oFlame.transform.parent);
            Assert.True(oRiver.material.mainTextureOffset.x > 0.0f);

            Find("Torch").GetComponent<Renderer>().enabled = false;
            oRiver.enabled = false;
            Host.StepSeconds(0.1f);
            Vector2 v2River = oRiver.material.mainTextureOffset;
            Host.StepSeconds(2.8f);
            Assert.True(oFlame.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(v2River, oRiver.material.mainTextureOffset);
            Host.StepSeconds(0.2f);
            Assert.False(oFlame.GetComponent<ParticleSystem>().isPlaying);

            WalkRightUntil(() => Playing("sfx_crystal_touch"));
            GameObject oDust = m_oKeeper.SFXManager.GetSFX(SFXEnum.DUST_ROCK_HIT, 0);
            Assert.True(oDust.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(new Vector3(6.0f, 1.0f, 0.0f), oDust.transform.position);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheSkyScrollsUntilTheGamePauses()
        {
            Play(LevelCinematics.Effects);
            Material oSky = Find("Sky").GetComponent<Renderer>().sharedMaterial;
            Host.StepSeconds(1.0f);
            Assert.InRange(oSky.mainTextureOffset.y, 0.4f, 0.6f);
            Host.Key(KeyCode.Escape, true);
            Host.Step();
            Host.Key(KeyCode.Escape, false);
            Host.Step();
            Vector2 v2Paused = oSky.mainTextureOffset;
            Host.StepSeconds(0.5f);
            Assert.Equal(v2Paused, oSky.mainTextureOffset);
        }

        [Fact]
        public void UiAndSpriteAnimationsPlayTheirFramesAndEnd()
        {
            Play(LevelCinematics.Effects);
            GUI_Animator oPanel = Find("Panel").GetComponent<GUI_Animator>();
            oPanel.PlayOut();
            Assert.True(Playing("sfx_gui_zoom_out"));
            Host.StepSeconds(0.6f);
            Assert.Null(Find("Panel"));
            oPanel.PlayIn();
            Assert.True(oPanel.IsPlaying);

            Image oPulse = Find("Pulse").GetComponent<Image>();
            oPulse.gameObject.SetActive(false);
            oPulse.gameObject.SetActive(true);
            Assert.Equal(0.0f, oPulse.color.a);
            Host.StepSeconds(0.25f);
            Assert.InRange(oPulse.color.a, 0.4f, 0.6f);
            Host.StepSeconds(0.25f);
            Assert.InRange(oPulse.color.a, 0.9f, 1.0f);

            Host.Acceleration(new Vector3(0.5f, -1.0f, 0.0f));
            Host.StepSeconds(1.0f);
            Assert.Equal(50.0f, Find("Parallax").GetComponent<RectTransform>().anchoredPosition.x, 2);
            Assert.Equal(-50.0f, Find("Parallax").GetComponent<RectTransform>().anchoredPosition.y, 2);

            UIImageAnimation oIcon = Find("Icon").GetComponent<UIImageAnimation>();
            int iStops = 0;
            oIcon.OnAnimStop += () => ++iStops;
            Find("Icon").GetComponent<AnimationRandomizer>().PlayRandomAnim();
            Host.StepSeconds(0.15f);
            Assert.Equal("IconFrame1", Find("Icon").GetComponent<Image>().sprite.name);
            Assert.Equal(new Vector2(64.0f, 32.0f), Find("Icon").GetComponent<RectTransform>().sizeDelta);
            Host.StepSeconds(0.3f);
            Assert.Equal(1, iStops);

            AnimationManager oSheet = Find("SpriteSheet").GetComponent<AnimationManager>();
            int iFinished = 0;
            oSheet.OnAnimFinished += () => ++iFinished;
            oSheet.PlayAnimation("Burn");
            Assert.True(oSheet.IsPlayingAnimation("Burn"));
            Host.StepSeconds(0.45f);
            Assert.Equal(1, iFinished);
            Assert.False(oSheet.IsPlayingAnimation("Burn"));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void ObjectsLookAtFollowOrKeepTheirRotationAsTheTrampMovesAndTheShaderWarmUpPutsTheCameraBack()
        {
            Play(LevelCinematics.Effects);
            Assert.Equal(new Vector3(0.0f, 3.0f, -20.0f), UnityEngine.Camera.main.transform.position);
            Assert.Null(Find("ShaderWarmer"));

            Quaternion qBanner = Find("Banner").transform.rotation;
            Find("Banner").transform.rotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
            WalkRightUntil(() => TrampX > 3.0f);
            Host.StepSeconds(1.0f);
            Assert.Equal(TrampX, Find("Halo").transform.position.x, 3);
            Assert.Equal(4.0f, Find("Halo").transform.position.y, 3);
            Vector3 v3Look = (m_oKeeper.TrampTransform.position - Find("Eye").transform.position).normalized;
            Assert.True(Vector3.Dot(v3Look, Find("Eye").transform.forward) > 0.999f);
            Assert.Equal(qBanner, Find("Banner").transform.rotation);
        }
        #endregion
    }
}
