// The start: a console program that plays the Unity player's part for the game. It registers the scenes, loads the
// boot scene and runs the frame loop, reading typed lines that stand for the player's devices:
//   key <KeyCode|name> down|up     press or release a key or a pad button ("joystick button 0")
//   axis <name> <value>            set an axis ("joystick 1 analog 0")
//   pad attach|detach              plug or unplug the gamepad
//   load <scene>                   open a scene, as the editor plays an open scene
//   tap <x> <y>                    touch the screen at a point for one frame
//   touch <id> <x> <y> down|up     put a finger down (or move it) or lift it
//   click <x> <y>                  click the mouse at a point for one frame
//   mouse <x> <y> down|up          move the mouse and press or release its button
//   focus on|off                   the window gains or loses focus
//   frames <n>                     run n frames (1/60 s each), then print the scene and the Tramp
//   quit                           stop
// Started with --development, the player is a development build (Debug.isDebugBuild: the debug log overlay shows).
using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The player loop: scenes, devices from standard input, frames.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Reads device lines until end of input or until a quit has been requested, printing "? "
        /// and the error for any line that fails.
        /// </summary>
        public static int Main(string[] asArguments)
        {
            Scenes.Register();
            Host.DevelopmentBuild(Array.IndexOf(asArguments, "--development") >= 0);
            Host.LoadScene(Scenes.Boot);
            // One frame runs before any input is read, so the boot scene is already under way when
            // the first typed line arrives.
            Host.Step();
            string sLine;
            while (!Host.QuitRequested && (sLine = Console.ReadLine()) != null)
            {
                string sError = Command(sLine.Trim());
                if (sError != null)
                {
                    Console.WriteLine("? " + sError);
                }
                else if (sLine.StartsWith("frames"))
                {
                    // The scene status prints only after a frames line that succeeded; a failed
                    // line prints its error instead.
                    Console.WriteLine(Scenes.Status());
                }
            }
            return 0;
        }

        /// <summary>
        /// Carries out one typed line; answers an error text, or null.
        /// </summary>
        public static string Command(string sLine)
        {
            string[] asWords = sLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without an error.
            if (asWords.Length == 0 || asWords[0].StartsWith("#"))
            {
                return null;
            }
            try
            {
                switch (asWords[0])
                {
                    case "key":
                        // The last word is the state, and anything but "down" counts as a release.
                        // Every word in between forms the key name, so "key joystick button 0
                        // down" gives the name "joystick button 0".
                        bool bDown = asWords[asWords.Length - 1] == "down";
                        string sKey = string.Join(" ", asWords, 1, asWords.Length - 2);
                        // Enum.TryParse also accepts digit strings, so a numeric name would become
                        // some KeyCode; digits are passed on as a name instead.
                        if (!int.TryParse(sKey, out _) && Enum.TryParse(sKey, out KeyCode eKey))
                        {
                            Host.Key(eKey, bDown);
                        }
                        else
                        {
                            Host.Key(sKey, bDown);
                        }
                        return null;
                    case "axis":
                        Host.Axis(string.Join(" ", asWords, 1, asWords.Length - 2), Number(asWords[asWords.Length - 1]));
                        return null;
                    case "pad":
                        if (asWords[1] == "attach")
                        {
                            Host.AttachPad();
                        }
                        else
                        {
                            Host.DetachPad();
                        }
                        return null;
                    case "load":
                        Host.LoadScene(asWords[1]);
                        Host.Step();
                        return null;
                    case "tap":
                        // The finger is down for exactly one frame and lifted before the next line
                        // is read.
                        Host.Touch(0, Point(asWords, 1), true);
                        Host.Step();
                        Host.Touch(0, Point(asWords, 1), false);
                        return null;
                    case "touch":
                        Host.Touch(int.Parse(asWords[1]), Point(asWords, 2), asWords[4] == "down");
                        return null;
                    case "click":
                        Host.Mouse(Point(asWords, 1), 0, true);
                        Host.Step();
                        Host.Mouse(Point(asWords, 1), 0, false);
                        return null;
                    case "mouse":
                        Host.Mouse(Point(asWords, 1), 0, asWords[3] == "down");
                        return null;
                    case "focus":
                        Host.Focus(asWords[1] == "on");
                        return null;
                    case "frames":
                        Host.Step(asWords.Length > 1 ? int.Parse(asWords[1]) : 1);
                        return null;
                    case "quit":
                        // Main's loop stops on Host.QuitRequested, not on anything returned here.
                        Application.Quit();
                        return null;
                }
            }
            catch (Exception oException) when (oException is FormatException || oException is IndexOutOfRangeException
                || (oException is ArgumentOutOfRangeException && asWords[0] != "load"))
            {
                // Missing words, unparsable numbers and joins over too few words all answer "bad
                // line". For load, an ArgumentOutOfRangeException falls through to the next
                // handler.
                return "bad line: " + sLine;
            }
            catch (ArgumentException oException) when (asWords[0] == "load")
            {
                // Any ArgumentException from loading a scene is shown with its own message, so a
                // bad scene name is reported as given.
                return oException.Message;
            }
            return "unknown command: " + asWords[0];
        }

        private static float Number(string sText)
        {
            // The invariant culture makes "0.5" parse the same whatever the machine locale is.
            return float.Parse(sText, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static Vector2 Point(string[] asWords, int iIndex)
        {
            // Two words starting at iIndex; if one is missing, the IndexOutOfRangeException
            // answers "bad line".
            return new Vector2(Number(asWords[iIndex]), Number(asWords[iIndex + 1]));
        }
    }
}
