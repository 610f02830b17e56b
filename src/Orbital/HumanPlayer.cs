/*
 * Drives a player from a gamepad: the Left modifier reads pad one and any other value reads pad
 * two. The left stick adds to SumForces on each update, and holding A turns gravity on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using TalmeLix;
using static Orbital.OrbitalGame;

namespace Orbital
{
    class HumanPlayer : OrbitalLogic.Player
    {
        public override void Update(float deltaTime, GameTime time)
        {
            PlayerIndex pindex = (TypeModifier == ETypeModifier.Left ? PlayerIndex.One : PlayerIndex.Two);
            Vector2 movedest = GamePad.GetState(pindex).ThumbSticks.Left;
            SumForces.X += movedest.X * Speed;
            // Stick Y is subtracted because up is positive on the stick but downward is positive
            // on screen.
            SumForces.Y -= movedest.Y * Speed;


            base.Update(deltaTime, time);
        }

        public override void ExertForces(float deltaTime, GameTime time)
        {
            PlayerIndex pindex = (TypeModifier == ETypeModifier.Left ? PlayerIndex.One : PlayerIndex.Two);
            GravityOn = GamePad.GetState(pindex).Buttons.A == ButtonState.Pressed;
            base.ExertForces(deltaTime, time);
        }
    }
}
