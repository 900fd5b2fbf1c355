using Example;
using LantaRa;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class BootTests : GameTest
    {
        [Fact]
        public void BootReachesLoadedDoneStoresTheLevelToPlayAndLoadsTheMainMenu()
        {
            Host.LoadScene(Scenes.Boot);
            Host.Step(5);

            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
            ForgetSave();
            Assert.Equal(Scenes.FirstLevel, SaveLoad.GetString(Savenames.LatestPlayedLevel, string.Empty));
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void BootKeepsTheLevelAlreadyPlayed()
        {
            SaveLoad.SetString(Savenames.LatestPlayedLevel, "Level_03");
            SaveLoad.Save(false);

            Host.LoadScene(Scenes.Boot);
            Host.Step(5);

            ForgetSave();
            Assert.Equal("Level_03", SaveLoad.GetString(Savenames.LatestPlayedLevel, string.Empty));
        }
    }
}
