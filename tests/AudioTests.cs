using DarkTonic.MasterAudio;
using Example;
using LantaRa;
using PRIRALIX;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AudioTests : GameTest
    {
        private const string mk_sClick = "sfx_gui_click";
        private const string mk_sMusic = "music_level_01";

        public AudioTests()
        {
            ToolScenes.Register();
        }

        private static void Click(string sButton)
        {
            Menu.Click(sButton);
        }

        [Fact]
        public void AButtonClickPlaysItsSoundThroughMasterAudioMutedWhenTheSavedOptionsTurnSoundOff()
        {
            Options.SetSoundOn(false);
            Host.LoadScene(ToolScenes.Audio);
            Host.Step();

            Click("Button");

            Assert.True(MasterAudio.IsPlayingASourceInGroup(mk_sClick));
            Assert.True(Host.IsAudioGroupMuted(mk_sClick));
            AudioManager.PlaySound(mk_sMusic, Vector3.zero, true);
            Assert.True(MasterAudio.IsPlayingASourceInGroup(mk_sMusic));
            Assert.False(Host.IsAudioGroupMuted(mk_sMusic));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void TheOptionsSwitchesMuteTheSoundsPlayedAfterAndAreSavedWhenTheOptionsClose()
        {
            Host.LoadScene(ToolScenes.Audio);
            Host.Step();
            AudioSource oMenuMusic = Host.Get<AudioSource>(Object.FindObjectOfType<GUI_Options>(), "m_oMusicSource");
            Assert.True(oMenuMusic.isPlaying);

            Click("SoundButton");
            Click("MusicButton");
            Click("Button");
            AudioManager.PlaySound(mk_sMusic, Vector3.zero, true);

            Assert.True(Host.IsAudioGroupMuted(mk_sClick));
            Assert.True(Host.IsAudioGroupMuted(mk_sMusic));
            Assert.False(oMenuMusic.isPlaying);
            GameObject oOptions = GameObject.Find("Options");
            oOptions.SetActive(false);
            Assert.False(Options.IsSoundOn());
            Assert.False(Options.IsMusicOn());

            oOptions.SetActive(true);
            Click("SoundButton");
            Click("Button");
            Assert.False(Host.IsAudioGroupMuted(mk_sClick));
        }

        [Fact]
        public void TheKeysReachTheSoundSwitchFirstAndTheButtonAbove()
        {
            Host.LoadScene(ToolScenes.Audio);
            Host.Step();

            Menu.Press("return");
            Menu.Press("up");
            Menu.Press("return");

            Assert.Equal("Button", Menu.Selected());
            Assert.False(AudioManager.SoundOn);
            Assert.True(Host.IsAudioGroupMuted(mk_sClick));
        }

        [Fact]
        public void AnAudioFadeRaisesTheVolumeOverItsTimeThenFadesOutAndStops()
        {
            Host.LoadScene(ToolScenes.Audio);
            AudioFade oFade = new GameObject("Fountain").AddComponent<AudioFade>();
            int iFadedIn = 0;
            int iFadedOut = 0;
            oFade.OnAudioFadedIn += () => ++iFadedIn;
            oFade.OnAudioFadedOut += () => ++iFadedOut;

            oFade.PlayAndFadeIn("sfx_fountain", Vector3.zero, 1.0f);
            Host.StepSeconds(0.5f);
            AudioSource oSource = Object.FindObjectOfType<SoundGroupVariation>().VarAudio;
            Assert.InRange(oSource.volume, 0.45f, 0.55f);
            Assert.Equal(0, iFadedIn);
            Host.StepSeconds(0.55f);
            Assert.Equal(1.0f, oSource.volume);
            Assert.Equal(1, iFadedIn);

            oFade.FadeOutAndStop(1.0f);
            Host.StepSeconds(0.5f);
            Assert.True(MasterAudio.IsPlayingASourceInGroup("sfx_fountain"));
            Host.StepSeconds(0.55f);
            Assert.False(MasterAudio.IsPlayingASourceInGroup("sfx_fountain"));
            Assert.Equal(1, iFadedOut);
            Assert.False(oFade.IsPlaying());
        }

        [Fact]
        public void AFadeOutDuringAFadeInTurnsAroundFromTheVolumeReachedInItsShareOfTheTime()
        {
            Host.LoadScene(ToolScenes.Audio);
            AudioFade oFade = new GameObject("Fountain").AddComponent<AudioFade>();
            oFade.PlayAndFadeIn("sfx_fountain", Vector3.zero, 1.0f);
            Host.StepSeconds(0.5f);

            oFade.FadeOutAndStop(1.0f);
            Host.StepSeconds(0.25f);
            Assert.InRange(Object.FindObjectOfType<SoundGroupVariation>().VarAudio.volume, 0.2f, 0.3f);
            Host.StepSeconds(0.3f);

            Assert.False(MasterAudio.IsPlayingASourceInGroup("sfx_fountain"));
        }

        [Fact]
        public void AScenesAudioStopEverythingStopsWhatStillPlays()
        {
            Host.LoadScene(ToolScenes.Audio);
            AudioManager.PlaySound(mk_sMusic, Vector3.zero, true);
            AudioManager.Play3DSoundAndFollow("sfx_enemy_float", GameObject.Find("Button").transform);

            new GameObject("StopAudio").AddComponent<AudioStopEverything>();
            Host.Step();

            Assert.False(MasterAudio.IsPlayingASourceInGroup(mk_sMusic));
            Assert.False(MasterAudio.IsPlayingASourceInGroup("sfx_enemy_float"));
        }

        [Fact]
        public void ASoundAtAMinimumDistancePlaysOnlyNearTheListenerOfTheLoadedScene()
        {
            Host.LoadScene(ToolScenes.Audio);
            GameObject.Find("Main Camera").transform.position = new Vector3(100.0f, 0.0f, -10.0f);
            Transform oNear = new GameObject("Near").transform;
            oNear.position = new Vector3(103.0f, 1.0f, 0.0f);
            Transform oFar = new GameObject("Far").transform;
            oFar.position = new Vector3(108.0f, 1.0f, 0.0f);

            AudioManager.Play3DSoundAtMinDistance("sfx_pulley_near", oNear, new Vector2(5.0f, 5.0f));
            AudioManager.Play3DSoundAtMinDistanceAndFollow("sfx_pulley_far", oFar, new Vector2(5.0f, 5.0f));

            Assert.True(MasterAudio.IsPlayingASourceInGroup("sfx_pulley_near"));
            Assert.False(MasterAudio.IsPlayingASourceInGroup("sfx_pulley_far"));
        }

        [Fact]
        public void AVoiceOverLowersMusicAndSoundsInTheMixerUntilItStopsAndNeedsTheMusicOn()
        {
            Host.AssignAudioBus("vo_story_1EN", "VO");
            Host.LoadScene(ToolScenes.Audio);
            UnityEngine.Audio.AudioMixer oMixer = Host.Get<UnityEngine.Audio.AudioMixer>(Object.FindObjectOfType<AudioManager>(), "m_oMainAudioMixer");

            AudioManager.PlayVO("vo_story_1EN");
            Assert.True(MasterAudio.IsPlayingASourceInGroup("vo_story_1EN"));
            Assert.True(oMixer.GetFloat("MusicVol", out float fMusic) && fMusic == -80.0f);
            Assert.True(oMixer.GetFloat("VOVol", out float fVoice) && fVoice == 0.0f);

            AudioManager.StopVO();
            Assert.False(MasterAudio.IsPlayingASourceInGroup("vo_story_1EN"));
            Assert.True(oMixer.GetFloat("MusicVol", out fMusic) && fMusic == 0.0f);
            Assert.True(oMixer.GetFloat("VOVol", out fVoice) && fVoice == -80.0f);

            AudioManager.SetMusicOn(false);
            AudioManager.PlayVO("vo_story_1EN");
            Assert.False(MasterAudio.IsPlayingASourceInGroup("vo_story_1EN"));
        }

        [Fact]
        public void TheListenerFollowsTheTrampFoundByNameWithItsOffsetAndTheCameraDuringACinematicKeepingItsDepth()
        {
            LevelCinematics.Register();
            SaveLoad.SetInt("FirstPlayCinematic", 1);
            SaveLoad.SetInt(TrampPlayerInput.TouchInputTypeKey, (int)TouchInputType.VIRTUAL_STICK);
            Host.LoadScene(LevelCinematics.Cinematics);
            Host.Step(120);
            Transform oListener = Object.FindObjectOfType<ListenerOffset>().transform;
            Transform oTramp = GameObject.Find("Tramp").transform;
            Transform oCamera = Camera.main.transform;
            Vector3 v3Offset = new Vector3(0.0f, 2.0f, -10.0f);
            Assert.Equal(oTramp.position + v3Offset, oListener.position);

            Host.Key(KeyCode.RightArrow, true);
            for (int i = 0; i < 300 && GameObject.Find("Bridge") == null; ++i)
            {
                Host.Step();
            }
            Host.Key(KeyCode.RightArrow, false);
            Host.StepSeconds(0.6f);
            Assert.Equal(new Vector3(oCamera.position.x, oCamera.position.y + 2.0f, oTramp.position.z - 10.0f), oListener.position);

            Host.StepSeconds(8.0f);
            Assert.True(oTramp.position.x > 12.0f);
            Assert.Equal(oTramp.position + v3Offset, oListener.position);
        }
    }
}
