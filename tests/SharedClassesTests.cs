using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of the shared game classes that many jobs rest on: Timer and the pools.
    /// </summary>
    public class SharedClassesTests : GameTest
    {
        private static T Make<T>() where T : Component
        {
            T oComponent = null;
            Host.Build(() => oComponent = new GameObject(typeof(T).Name).AddComponent<T>());
            return oComponent;
        }

        [Fact]
        public void TimerCallsBackOnceAfterItsTime()
        {
            Timer oTimer = Make<Timer>();
            int iCalls = 0;
            oTimer.Start(0.5f, () => iCalls++);

            Host.StepSeconds(0.4f);
            Assert.Equal(0, iCalls);
            Host.StepSeconds(0.2f);
            Host.StepSeconds(1.0f);
            Assert.Equal(1, iCalls);
            Assert.False(oTimer.IsRunning);
        }

        [Fact]
        public void TimerPausedOrDiscardedDoesNotCallBack()
        {
            Timer oTimer = Make<Timer>();
            int iCalls = 0;
            oTimer.Start(0.5f, () => iCalls++);
            Host.StepSeconds(0.3f);
            oTimer.Pause();
            Host.StepSeconds(1.0f);
            Assert.True(oTimer.IsPaused);
            Assert.Equal(0, iCalls);

            oTimer.UnPause();
            Host.StepSeconds(0.3f);
            Assert.Equal(1, iCalls);

            oTimer.Start(0.5f, () => iCalls++);
            oTimer.Discard();
            Host.StepSeconds(1.0f);
            Assert.Equal(1, iCalls);
        }

        [Fact]
        public void FinishTimerCallsBackAtOnceOnlyWhileRunning()
        {
            Timer oTimer = Make<Timer>();
            int iCalls = 0;
            oTimer.Start(10.0f, () => iCalls++);
            oTimer.FinishTimer();
            oTimer.FinishTimer();
            Assert.Equal(1, iCalls);
        }

        [Fact]
        public void PoolHandsOutItsCopiesInTurn()
        {
            GameObject oOriginal = null;
            Host.Build(() => oOriginal = new GameObject("Fruit"));
            Pool oPool = new Pool(oOriginal, 3, null, false);

            GameObject[] aoHandedOut = { oPool.GetNextElement(), oPool.GetNextElement(), oPool.GetNextElement(), oPool.GetNextElement() };

            Assert.Equal(new[] { oPool.Elements[0], oPool.Elements[1], oPool.Elements[2], oPool.Elements[0] }, aoHandedOut);
            Assert.DoesNotContain(oOriginal, oPool.Elements);
            Assert.False(oPool.Elements[1].activeSelf);
        }

        [Fact]
        public void EffectPoolSkipsTheEffectsStillPlaying()
        {
            GameObject oEffect = null;
            Host.Build(() => oEffect = new GameObject("Effect", typeof(ParticleSystem), typeof(SFXData)));
            SFXPool oPool = new SFXPool(oEffect, 3, true, "test");

            oPool.Play(Vector3.zero, false);
            int iSecond = oPool.Play(Vector3.zero, false);
            oPool.Play(Vector3.zero, false);
            oPool.Stop(iSecond, true);

            Assert.Equal(iSecond, oPool.Play(Vector3.zero, false));
        }
    }
}
