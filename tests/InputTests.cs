using System.Collections.Generic;
using Example;
using LantaRa;
using LantaRa.InputSystem;
using PRIRALIX;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The input system in the level: each device reaches the listeners registered on the InputManager's dispatcher
    /// for their state, type and command; deactivating silences it; the input state picks the listeners.
    /// </summary>
    public class InputTests : GameTest
    {
        #region Helpers
        private readonly InputManager m_oInput;

        private readonly List<string> m_asHeard = new List<string>();

        /// <summary>
        /// Level_01 played with the virtual stick's controls, the input on, a pad attached.
        /// </summary>
        public InputTests()
        {
            Host.ScreenSize(1280, 720);
            SaveLoad.SetInt(TrampPlayerInput.TouchInputTypeKey, (int)TouchInputType.VIRTUAL_STICK);
            Host.AttachPad();
            Host.LoadScene(Scenes.FirstLevel);
            Host.Step(200);
            m_oInput = Object.FindObjectOfType<Keeper>().InputSystem;
        }

        /// <summary>
        /// Records "heard-name command device" when an event of the type and command reaches the state's listeners.
        /// </summary>
        private void Listen(string sName, eInputState eState, eInputType eType, eInputCommand eCommand)
        {
            m_oInput.InputDispatcher.RegisterTo(eState, eType, eCommand,
                (v3Position, iID) => m_asHeard.Add(sName + " " + eCommand + " " + m_oInput.GetCurrentInputControllerProcessed()));
        }

        private static void Press(string sKey)
        {
            Host.Key(sKey, true);
            Host.Step();
            Host.Key(sKey, false);
            Host.Step();
        }

        /// <summary>
        /// The pad's button 0, the space key, a mouse click and a finger's tap (both at the top right of the screen).
        /// </summary>
        private static void UseEveryDevice()
        {
            Press("joystick button 0");
            Press("space");
            Host.Mouse(new Vector2(900.0f, 600.0f), 0, true);
            Host.Step();
            Host.Mouse(new Vector2(900.0f, 600.0f), 0, false);
            Host.Step();
            Host.Touch(0, new Vector2(900.0f, 600.0f), true);
            Host.Step();
            Host.Touch(0, new Vector2(900.0f, 600.0f), false);
            Host.Step();
        }
        #endregion

        [Fact]
        public void EachDeviceReachesTheListenersOfItsTypeAndCommand()
        {
            Listen("down", eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.JUMP);
            Listen("down", eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.TOUCH);
            Listen("up", eInputState.HUMANSTATE, eInputType.UP, eInputCommand.JUMP);

            Press("joystick button 0");
            Assert.Equal("CharJump", Object.FindObjectOfType<Keeper>().TrampController.CurrentState);
            Host.Step(90);
            UseEveryDevice();

            Assert.Equal(new[]
            {
                "down JUMP JOYSTICK", "up JUMP JOYSTICK", "down JUMP JOYSTICK", "up JUMP JOYSTICK", "down JUMP KEYBOARD", "up JUMP KEYBOARD",
                "down TOUCH MOUSE", "down TOUCH TOUCH"
            }, m_asHeard);
        }

        [Fact]
        public void DeactivatingTheInputSilencesEveryDeviceUntilItIsActivated()
        {
            Listen("down", eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.JUMP);
            Listen("down", eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.TOUCH);

            m_oInput.DeactivateInput();
            UseEveryDevice();
            Host.Key("space", true);
            Host.Step();
            Assert.Empty(m_asHeard);

            // A key held down meanwhile is not pressed again once the input is back.
            m_oInput.ActivateInput();
            Host.Step();
            Host.Key("space", false);
            Host.Step();
            Assert.Empty(m_asHeard);
            UseEveryDevice();
            Assert.Equal(new[] { "down JUMP JOYSTICK", "down JUMP KEYBOARD", "down TOUCH MOUSE", "down TOUCH TOUCH" }, m_asHeard);
        }

        [Fact]
        public void TheInputStatePicksTheHumanOrGodListenersFromTheNextPressOn()
        {
            Listen("human", eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.JUMP);
            Listen("god", eInputState.GODSTATE, eInputType.DOWN, eInputCommand.JUMP);
            Listen("god", eInputState.GODSTATE, eInputType.DOWN, eInputCommand.SKIP);
            m_oInput.InputDispatcher.RegisterTo(eInputState.HUMANSTATE, eInputType.DOWN, eInputCommand.SKIP, (v3Position, iID) =>
            {
                m_asHeard.Add("human SKIP");
                m_oInput.SetInputState(eInputState.GODSTATE);
            });

            Press("space");
            m_oInput.SetInputState(eInputState.GODSTATE);
            Press("space");
            m_oInput.SetInputState(eInputState.HUMANSTATE);
            Press("return");
            Press("return");

            Assert.Equal(new[] { "human JUMP KEYBOARD", "god JUMP KEYBOARD", "human SKIP", "god SKIP KEYBOARD" }, m_asHeard);
            Assert.Equal(eInputState.GODSTATE, m_oInput.InputState);
        }
    }
}
