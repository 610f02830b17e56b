/*
 * Converts between packed colours and Vector3 values, and polls gamepads and the keyboard for
 * edge-triggered menu input. The caller keeps a PadState between frames. It records which buttons
 * and directions were held last frame, so each Check method can report presses only. It also
 * stores fractional cursor movement, which lets a held direction repeat at a steady rate. Player 0
 * reads all four pads, 1 to 4 reads one pad, and the keyboard always counts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace TalmeLix
{
    public class Utilities
    {
        /// <summary>
        /// Each 0-to-1 component is scaled to a byte by truncation: alpha goes into the top byte,
        /// red the third, green the second and blue the lowest. Example: (1, 0.5, 0, 1) gives red
        /// 255, green 127 (127.5 truncated) and blue 0, with alpha 255.
        /// </summary>
        public static void BuildColor(float red, float green, float blue, float alpha, ref Color dest)
        {
            dest.PackedValue = (uint)((((uint)((byte)(red * 255)) * 65536) + ((byte)(green * 255) * 256) + (byte)(blue * 255)) + ((byte)(alpha * 255) * 16777216));
        }

        /// <summary>
        /// Alpha is dropped; each channel maps from 0..255 to 0..1, so 255 gives 1.0.
        /// </summary>
        public static void ColorToVec3(Color input, ref Vector3 output)
        {
            output.X = input.R / 255.0f;
            output.Y = input.G / 255.0f;
            output.Z = input.B / 255.0f;
        }

        public static Vector3 ColorToVec3(Color input)
        {
            // The starting value is a placeholder; all three components are overwritten.
            Vector3 ret = Vector3.One;
            ColorToVec3(input, ref ret);
            return ret;
        }

        /// <summary>
        /// Components are clamped to 0..1 before packing, and alpha is always full.
        /// </summary>
        public static void Vec3ToColor(Vector3 input, ref Color output)
        {
            float r = Math.Max(Math.Min(input.X, 1.0f), 0.0f);
            float g = Math.Max(Math.Min(input.Y, 1.0f), 0.0f);
            float b = Math.Max(Math.Min(input.Z, 1.0f), 0.0f);

            BuildColor(r, g, b, 1.0f, ref output);
        }

        public static Color Vec3ToColor(Vector3 input)
        {
            Color ret = Color.White;
            Vec3ToColor(input, ref ret);
            return ret;
        }

        public struct PadState
        {
            public bool A;
            public bool B;
            public bool X;
            public bool Y;

            public bool Start;
            public bool Back;
            public bool LB;
            public bool RB;

            public bool Left;
            public bool Right;
            public bool Up;
            public bool Down;

            public float fX, fY; // Maintain fractional offsets for going from keyboard to game pad

            public float CursorSpeed;

            /// <summary>
            /// Marking the buttons as held means a button already down when Reset runs does not
            /// count until it is released and pressed again. Directions start released, so a held
            /// direction does fire at once.
            /// </summary>
            public void Reset()
            {
                // Pretend that all of the buttons are pressed to get nothing considered newly pressed
                A = B = X = Y = true;
                Start = Back = true;
                LB = RB = true;
                Left = Right = Up = Down = false;
                fX = fY = 0;
                // CursorSpeed is the fraction of a step added each frame while a direction is
                // held; at 0.2, a held key repeats about every fifth frame.
                CursorSpeed = 0.2f;
            }
        }

        public static void CheckButtons(int Player, out bool A, out bool B, out bool X, out bool Y, ref PadState PreviousState)
        {
            bool TryA = false;
            bool TryB = false;
            bool TryX = false;
            bool TryY = false;

            // A Player value outside 0 to 4 matches no pad, so only the keyboard is read.
            for (int i = 1; i < 5; ++i)
            {
                if (Player == i || Player == 0)
                {
                    if (GamePad.GetState((PlayerIndex)(i - 1)).IsConnected)
                    {
                        TryA |= ((GamePad.GetState((PlayerIndex)(i - 1))).Buttons.A == ButtonState.Pressed);
                        TryB |= ((GamePad.GetState((PlayerIndex)(i - 1))).Buttons.B == ButtonState.Pressed);
                        TryX |= ((GamePad.GetState((PlayerIndex)(i - 1))).Buttons.X == ButtonState.Pressed);
                        TryY |= ((GamePad.GetState((PlayerIndex)(i - 1))).Buttons.Y == ButtonState.Pressed);
                    }
                }
            }

            // Keyboard letters count for every Player value.
            TryA |= Keyboard.GetState().IsKeyDown(Keys.A);
            TryB |= Keyboard.GetState().IsKeyDown(Keys.B);
            TryX |= Keyboard.GetState().IsKeyDown(Keys.X);
            TryY |= Keyboard.GetState().IsKeyDown(Keys.Y);

            // A button reports true only on the frame it goes from released to pressed.
            A = TryA && !PreviousState.A;
            B = TryB && !PreviousState.B;
            X = TryX && !PreviousState.X;
            Y = TryY && !PreviousState.Y;

            // Storing this frame's raw state makes the next call see a still-held button as not
            // new.
            PreviousState.A = TryA;
            PreviousState.B = TryB;
            PreviousState.X = TryX;
            PreviousState.Y = TryY;
        }

        public static void CheckExtraButtons(int player, out bool start, out bool back, out bool leftBumper, out bool rightBumper, ref PadState PreviousState)
        {
            bool tryStart = false;
            bool tryBack = false;
            bool tryLeftBumper = false;
            bool tryRightBumper = false;

            for (int i = 1; i < 5; ++i)
            {
                if (player == i || player == 0)
                {
                    if (GamePad.GetState((PlayerIndex)(i - 1)).IsConnected)
                    {
                        tryStart |= (GamePad.GetState((PlayerIndex)(i - 1)).Buttons.Start == ButtonState.Pressed);
                        tryBack |= (GamePad.GetState((PlayerIndex)(i - 1)).Buttons.Back == ButtonState.Pressed);
                        tryLeftBumper |= (GamePad.GetState((PlayerIndex)(i - 1)).Buttons.LeftShoulder == ButtonState.Pressed);
                        tryRightBumper |= (GamePad.GetState((PlayerIndex)(i - 1)).Buttons.RightShoulder == ButtonState.Pressed);
                    }
                }
            }

            // Enter, Escape and the two Control keys stand in for Start, Back and the bumpers.
            tryStart |= Keyboard.GetState().IsKeyDown(Keys.Enter);
            tryBack |= Keyboard.GetState().IsKeyDown(Keys.Escape);
            tryLeftBumper |= Keyboard.GetState().IsKeyDown(Keys.LeftControl);
            tryRightBumper |= Keyboard.GetState().IsKeyDown(Keys.RightControl);

            start = tryStart && !PreviousState.Start;
            back = tryBack && !PreviousState.Back;
            leftBumper = tryLeftBumper && !PreviousState.LB;
            rightBumper = tryRightBumper && !PreviousState.RB;

            PreviousState.Start = tryStart;
            PreviousState.Back = tryBack;
            PreviousState.LB = tryLeftBumper;
            PreviousState.RB = tryRightBumper;
        }

        /// <summary>
        /// Movement is measured in steps: a new press gives a full step of ±1 at once, and holding
        /// adds CursorSpeed each frame. The steps build up in fX and fY, and each whole step sets
        /// the matching output. Negative Y means up.
        /// </summary>
        public static void CheckDirections(int Player, out bool Left, out bool Right, out bool Up, out bool Down, ref PadState PreviousState)
        {
            Vector2 movement = Vector2.Zero;

            for (int i = 1; i < 5; ++i)
            {
                if (Player == i || Player == 0)
                {
                    if (GamePad.GetState((PlayerIndex)(i - 1)).IsConnected)
                    {
                        // A fresh press, by stick past 0.1 or by D-pad, sets the axis outright;
                        // with several pads, a later pad's fresh press overrides what the earlier
                        // pads added.
                        if (!PreviousState.Left && (GamePad.GetState((PlayerIndex)(i - 1)).ThumbSticks.Left.X < -0.1f || GamePad.GetState((PlayerIndex)(i - 1)).DPad.Left == ButtonState.Pressed))
                        {
                            movement.X = -1.0f;
                        }
                        else if (!PreviousState.Right && (GamePad.GetState((PlayerIndex)(i - 1)).ThumbSticks.Left.X > 0.1f || GamePad.GetState((PlayerIndex)(i - 1)).DPad.Right == ButtonState.Pressed))
                        {
                            movement.X = 1.0f;
                        }
                        else
                        {
                            // While held, the stick adds in proportion to how far it is pushed,
                            // and a D-pad direction adds a flat CursorSpeed.
                            movement.X += GamePad.GetState((PlayerIndex)(i - 1)).ThumbSticks.Left.X * PreviousState.CursorSpeed;
                            movement.X -= (GamePad.GetState((PlayerIndex)(i - 1)).DPad.Left == ButtonState.Pressed ? PreviousState.CursorSpeed : 0f);
                            movement.X += (GamePad.GetState((PlayerIndex)(i - 1)).DPad.Right == ButtonState.Pressed ? PreviousState.CursorSpeed : 0f);
                        }

                        if (!PreviousState.Up && (GamePad.GetState((PlayerIndex)(i - 1)).ThumbSticks.Left.Y > 0.1f || GamePad.GetState((PlayerIndex)(i - 1)).DPad.Up == ButtonState.Pressed))
                        {
                            movement.Y = -1.0f;
                        }
                        else if (!PreviousState.Down && (GamePad.GetState((PlayerIndex)(i - 1)).ThumbSticks.Left.Y < -0.1f || GamePad.GetState((PlayerIndex)(i - 1)).DPad.Down == ButtonState.Pressed))
                        {
                            movement.Y = 1.0f;
                        }
                        else
                        {
                            // Stick Y is subtracted because pushing the stick up gives a positive
                            // value, while up on screen is negative Y here.
                            movement.Y -= GamePad.GetState((PlayerIndex)(i - 1)).ThumbSticks.Left.Y * PreviousState.CursorSpeed;
                            movement.Y -= (GamePad.GetState((PlayerIndex)(i - 1)).DPad.Up == ButtonState.Pressed ? PreviousState.CursorSpeed : 0f);
                            movement.Y += (GamePad.GetState((PlayerIndex)(i - 1)).DPad.Down == ButtonState.Pressed ? PreviousState.CursorSpeed : 0f);
                        }
                    }
                }
            }

            // A key pressed on this frame overrides the pad contribution with a full step; a key
            // held from before adds CursorSpeed.
            if (Keyboard.GetState().IsKeyDown(Keys.Left) && !PreviousState.Left)
            {
                movement.X = -1.0f;
            }
            else if (Keyboard.GetState().IsKeyDown(Keys.Left))
            {
                movement.X -= PreviousState.CursorSpeed;
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Right) && !PreviousState.Right)
            {
                movement.X = 1.0f;
            }
            else if (Keyboard.GetState().IsKeyDown(Keys.Right))
            {
                movement.X += PreviousState.CursorSpeed;
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Up) && !PreviousState.Up)
            {
                movement.Y = -1.0f;
            }
            else if (Keyboard.GetState().IsKeyDown(Keys.Up))
            {
                movement.Y -= PreviousState.CursorSpeed;
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Down) && !PreviousState.Down)
            {
                movement.Y = 1.0f;
            }
            else if (Keyboard.GetState().IsKeyDown(Keys.Down))
            {
                movement.Y += PreviousState.CursorSpeed;
            }

            // Example: holding Right gives 1 on the first frame, which fires Right at once, and
            // 0.2 on later frames, so Right fires again each time fX builds back up to 1.
            PreviousState.fX += movement.X;
            PreviousState.fY += movement.Y;

            // Near-zero movement clears the accumulator, so leftover fractions from a released
            // direction cannot fire later.
            if (movement.X < 0.01f && movement.X > -0.01f) PreviousState.fX = 0;
            if (movement.Y < 0.01f && movement.Y > -0.01f) PreviousState.fY = 0;

            Left = Right = Up = Down = false;

            // The loops subtract whole steps but leave the remaining fraction; each output is a
            // single flag, even if more than one step has built up.
            while (PreviousState.fX >= 1) // "Stripping" value from the fract accumulator
            {
                Right = true;
                PreviousState.fX -= 1;
            }

            while (PreviousState.fX <= -1)
            {
                Left = true;
                PreviousState.fX += 1;
            }

            while (PreviousState.fY <= -1)
            {
                Up = true;
                PreviousState.fY += 1;
            }

            while (PreviousState.fY >= 1)
            {
                Down = true;
                PreviousState.fY -= 1;
            }

            // Saving which way movement went this frame lets the next call tell a held direction
            // from a new press.
            PreviousState.Left = movement.X < -0.01f;
            PreviousState.Right = movement.X > 0.01f;
            PreviousState.Up = movement.Y < -0.01f;
            PreviousState.Down = movement.Y > 0.01f;
        }
    }
}
