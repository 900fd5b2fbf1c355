using Example;
using LantaRa;
using PRIRALIX;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The hazards, each played in a level of LevelHazards: water that fills, tilts and spills; traps; trigger areas and
    /// physics props.
    /// </summary>
    public class HazardsTests : GameTest
    {
        #region Helpers
        private Keeper m_oKeeper;

        public HazardsTests()
        {
            LevelHazards.Register();
        }

        /// <summary>
        /// Plays a level (virtual stick controls) until the Tramp stands at its spawn point.
        /// </summary>
        private void Play(string sScene)
        {
            SaveLoad.SetInt(TrampPlayerInput.TouchInputTypeKey, (int)TouchInputType.VIRTUAL_STICK);
            SaveLoad.SetInt("FirstPlayCinematic", 1);
            Host.LoadScene(sScene);
            Host.Step(200);
            m_oKeeper = Object.FindObjectOfType<Keeper>();
        }

        private static void Key(string sKey, bool bDown)
        {
            Assert.Null(Example.Program.Command("key " + sKey + (bDown ? " down" : " up")));
        }

        private static void StepUntil(System.Func<bool> oCondition, int iMax)
        {
            for (int i = 0; i < iMax && !oCondition(); ++i)
            {
                Host.Step();
            }
            Assert.True(oCondition());
        }

        private static T Find<T>(string sName) where T : Component
        {
            return GameObject.Find(sName).GetComponent<T>();
        }
        #endregion

        #region Water
        [Fact]
        public void TheTiltedPoolSpillsUntilEmptyWhichEndsTheUnderWaterEffectAndRainFillsItBackUpToTheRim()
        {
            Play(LevelHazards.WaterScene);
            Transform oPool = GameObject.Find("Pool").transform;
            GameObject oRock = GameObject.Find("UnderWaterRock");
            WaterImageEffect oEffect = Camera.main.GetComponent<WaterImageEffect>();
            Assert.Equal(26, oRock.layer);
            Assert.True(oEffect.enabled);

            m_oKeeper.GPManager.NewEarthRotation(5.0f);
            Host.Step(10);
            Assert.Equal(0.0f, oPool.position.y, 3);
            Assert.Equal(0, Host.EmittedParticles(Find<ParticleSystem>("SpillRight")));

            m_oKeeper.GPManager.NewEarthRotation(20.0f);
            Host.Step(10);
            Assert.Equal(20.0f, oPool.eulerAngles.z, 3);
            Assert.Equal(0.01f, oPool.localScale.y, 3);
            Assert.Equal(250, Host.EmittedParticles(Find<ParticleSystem>("SpillRight")));
            Assert.Equal(0, Host.EmittedParticles(Find<ParticleSystem>("SpillLeft")));
            Assert.False(Find<GFWater>("Water").IsActive);
            Assert.False(GameObject.Find("Pool").transform.Find("UnderWaterPlane").gameObject.activeSelf);
            Assert.Equal(LevelScene.GroundLayer, oRock.layer);
            Assert.False(oEffect.enabled);

            m_oKeeper.GPManager.NewEarthRotation(0.0f);
            WaterDisabledPlane oRim = Find<WaterDisabledPlane>("PoolRim");
            for (int i = 0; i < 120; ++i)
            {
                oRim.CloudRainCollision(CloudState.RAIN);
                Host.Step();
            }
            Assert.InRange(oPool.position.y, 0.0f, 0.02f);
            Assert.True(Find<GFWater>("Water").IsActive);
            Assert.Equal(26, oRock.layer);
            Assert.True(oEffect.enabled);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion

        #region Traps
        [Fact]
        public void ATrapPushesOutWhenTheTrampStepsInKillingItAndPullsBackOnceItLeftWhileAnotherCyclesOnItsOwn()
        {
            Play(LevelHazards.TrapScene);
            Transform oSpikes = GameObject.Find("TrapSpikes").transform;
            Transform oOwn = GameObject.Find("TrapOnItsOwnSpikes").transform;
            float fOwnMin = float.MaxValue, fOwnMax = float.MinValue;
            Assert.Equal(-1.0f, oSpikes.position.y, 3);

            Key("RightArrow", true);
            StepUntil(() => m_oKeeper.TrampController.IsDead, 120);
            Key("RightArrow", false);
            Assert.InRange(m_oKeeper.TrampTransform.position.x, 4.5f, 5.5f);
            Host.Step(20);
            Assert.Equal(0.5f, oSpikes.position.y, 3);

            StepUntil(() => m_oKeeper.TrampController.CurrentState == "CharIdle", 300);
            Assert.Equal(Vector3.zero, m_oKeeper.TrampTransform.position);
            Assert.Equal(-1.0f, oSpikes.position.y, 3);
            for (int i = 0; i < 240; ++i)
            {
                Host.Step();
                fOwnMin = Mathf.Min(fOwnMin, oOwn.position.y);
                fOwnMax = Mathf.Max(fOwnMax, oOwn.position.y);
            }
            Assert.Equal(-1.0f, oSpikes.position.y, 3);
            Assert.Equal(-1.0f, fOwnMin, 3);
            Assert.Equal(0.5f, fOwnMax, 3);
            Assert.Equal(string.Empty, Errors());
        }

        [Fact]
        public void ASpikeKillsTheTrampThatComesNearIt()
        {
            Play(LevelHazards.TrapScene);
            Key("LeftArrow", true);
            StepUntil(() => m_oKeeper.TrampController.IsDead, 120);
            Assert.InRange(m_oKeeper.TrampTransform.position.x, -4.2f, -3.9f);
        }
        #endregion

        #region Triggers
        [Fact]
        public void ActivateAndDeactivateTriggersSwitchTheirObjectsAndRestoreThemWhenTheTrampRespawns()
        {
            Play(LevelHazards.TriggerScene);
            GameObject oGate = Host.Get<GameObject[]>(Find<ActivateTrigger>("ActivateTrigger"), "m_aoObjectsToDeactivate")[0];
            GameObject oBridge = Host.Get<GameObject[]>(Find<PRIRALIX.ActivateTrigger>("ActivateTriggerPRIRALIX"), "m_aoObjectsToActivate")[0];
            GameObject oWall = GameObject.Find("Wall");

            Key("RightArrow", true);
            StepUntil(() => m_oKeeper.TrampTransform.position.x > 9.0f, 200);
            Assert.True(oGate.activeSelf);
            Assert.True(oBridge.activeSelf);
            Assert.False(oWall.activeSelf);

            StepUntil(() => m_oKeeper.TrampController.IsDead, 100);
            Key("RightArrow", false);
            StepUntil(() => m_oKeeper.TrampController.CurrentState == "CharIdle", 300);
            Assert.False(oGate.activeSelf);
            Assert.False(oBridge.activeSelf);
            Assert.True(oWall.activeSelf);
            Assert.Equal(string.Empty, Errors());
        }
        #endregion
    }
}
