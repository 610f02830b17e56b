// Stands in for the XNA Framework 3.1's keyboard and pad input, which does not run here. Each
// frame's input is one line of space-separated tokens: a Keys name (Up, A, Enter, Escape,
// LeftControl ...), PadN.Button (N 1-4; A, B, X, Y, Start, Back, LeftShoulder, RightShoulder,
// DPadUp, DPadDown, DPadLeft, DPadRight) or PadN.Stick=x,y for the left thumb stick. A pad named
// on a line is connected in that frame. A token that names nothing is skipped with a line on
// standard error.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    /// <summary>
    /// Only these keys exist here, numbered from 0. XNA's Keys has many more and numbers them by
    /// key code, for example 65 for A.
    /// </summary>
    public enum Keys
    {
        A,
        B,
        X,
        Y,
        Enter,
        Escape,
        LeftControl,
        RightControl,
        Left,
        Right,
        Up,
        Down
    }

    public struct KeyboardState
    {
        private HashSet<Keys> Held;

        internal KeyboardState(HashSet<Keys> held)
        {
            Held = held;
        }

        public bool IsKeyDown(Keys key)
        {
            return Held != null && Held.Contains(key);
        }
    }

    public static class Keyboard
    {
        internal static HashSet<Keys> Held = new HashSet<Keys>();

        public static KeyboardState GetState()
        {
            return new KeyboardState(Held);
        }
    }

    public struct GamePadButtons
    {
        public ButtonState A, B, X, Y, Start, Back, LeftShoulder, RightShoulder;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct GamePadThumbSticks
    {
        /// <summary>
        /// Only the left stick exists here. XNA's GamePadThumbSticks also has Right.
        /// </summary>
        public Vector2 Left;
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
    }

    public static class GamePad
    {
        internal static GamePadState[] States = new GamePadState[4];

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return States[(int)playerIndex];
        }
    }

    internal static class InputLine
    {
        public static void SetFrame(string line)
        {
            Keyboard.Held = new HashSet<Keys>();
            GamePad.States = new GamePadState[4];
            foreach (string token in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!SetToken(token))
                    Console.Error.WriteLine("input: skipped '" + token + "'");
            }
        }

        private static bool SetToken(string token)
        {
            if (Array.IndexOf(Enum.GetNames(typeof(Keys)), token) >= 0)
            {
                Keyboard.Held.Add(Enum.Parse<Keys>(token));
                return true;
            }
            int dot = token.IndexOf('.');
            if (!token.StartsWith("Pad") || dot != 4 || token[3] < '1' || token[3] > '4')
                return false;
            GamePadState pad = GamePad.States[token[3] - '1'];
            string part = token.Substring(dot + 1);
            if (part.StartsWith("Stick="))
            {
                string[] xy = part.Substring(6).Split(',');
                float x, y;
                if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                    return false;
                pad.ThumbSticks.Left = new Vector2(MathHelper.Clamp(x, -1f, 1f), MathHelper.Clamp(y, -1f, 1f));
            }
            else if (!SetButton(ref pad, part))
            {
                return false;
            }
            pad.IsConnected = true;
            GamePad.States[token[3] - '1'] = pad;
            return true;
        }

        private static bool SetButton(ref GamePadState pad, string name)
        {
            switch (name)
            {
                case "A": pad.Buttons.A = ButtonState.Pressed; return true;
                case "B": pad.Buttons.B = ButtonState.Pressed; return true;
                case "X": pad.Buttons.X = ButtonState.Pressed; return true;
                case "Y": pad.Buttons.Y = ButtonState.Pressed; return true;
                case "Start": pad.Buttons.Start = ButtonState.Pressed; return true;
                case "Back": pad.Buttons.Back = ButtonState.Pressed; return true;
                case "LeftShoulder": pad.Buttons.LeftShoulder = ButtonState.Pressed; return true;
                case "RightShoulder": pad.Buttons.RightShoulder = ButtonState.Pressed; return true;
                case "DPadUp": pad.DPad.Up = ButtonState.Pressed; return true;
                case "DPadDown": pad.DPad.Down = ButtonState.Pressed; return true;
                case "DPadLeft": pad.DPad.Left = ButtonState.Pressed; return true;
                case "DPadRight": pad.DPad.Right = ButtonState.Pressed; return true;
            }
            return false;
        }
    }
}
