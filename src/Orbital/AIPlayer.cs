using System;
using System.Collections.Generic;
using System.Linq;
using static Orbital.OrbitalLogic;
using Microsoft.Xna.Framework;

namespace Orbital
{
    /// <summary>
    /// Computer opponent. It targets the nearest puck and picks a random shot once. It then heads
    /// to its own end line if the puck is on course or in the opponent's half; otherwise it orbits
    /// beside the puck to steer it.
    /// </summary>
    public class AIPlayer : Player
    {
        public float MinShotSpeed = 300.0f;
        public float MaxShotSpeed = 700.0f;
        public float PreferredReleaseAngle = 45; //degrees
        public float ActualShotAngle = 45; //degrees
        public float ActualShotSpeed = 750; //units/sec
        public float MaxOrbitDistance = 300;
        public float MinSafeDistance = 50;
        public float SpeedTolerance = 0.1f;
        public float AngleTolerance = 0.1f;
        public bool shotDecided = false;
        public Random Rand = new Random();
        
        public override void Update(float deltaTime, Microsoft.Xna.Framework.GameTime time)
		{
            //find the closest puck object.
            List<GameObject> objects = OrbitalLogic.Get().ObjectList;

            //Let's decide what we want to do!
            SphereObject chosenPuck = null;
            Vector2 direction = Vector2.Zero;
            float closestDist = float.MaxValue;
            bool isLeftAi = TypeModifier == ETypeModifier.Left;

            //find closest puck!
            float distSquared;
            // closestDist holds squared lengths, so no square root is needed for the comparison.
            foreach (GameObject go in objects)
            {
                if (go.Type == OrbitalLogic.GameObject.EType.Puck
                    && go is SphereObject)
                {
                    direction = go.Pos - this.Pos;
                    distSquared = direction.LengthSquared();

                    if (distSquared < closestDist)
                    {
                        chosenPuck = (SphereObject)go;
                        closestDist = distSquared;
                    }
                }
            }

            // Without a puck, no steering force is added this tick.
            if (chosenPuck == null)
            {
                base.Update(deltaTime, time);
                return;
            }

            Vector2 chosenDes = Vector2.Zero;

            float distanceToPuck = (chosenPuck.Pos - this.Pos).Length();
            float currPuckSpeed = chosenPuck.Velocity.Length();
            Vector2 puckDirNorm = chosenPuck.Velocity;
            // A puck at rest keeps a zero heading, because normalizing a zero vector gives NaN.
            if (puckDirNorm.LengthSquared() > 0)
            {
                puckDirNorm.Normalize();
            }
            // Acos gives 0–180 degrees. Mirroring when Y <= 0 maps the heading into (0, 360], so
            // +X reads 360 and (0,-1) reads 270.
            float currPuckAngle = (float)Math.Acos(Vector2.Dot(puckDirNorm, Vector2.UnitX));
            if (puckDirNorm.Y <= 0.0f)
            {
                currPuckAngle = (float)(-(currPuckAngle) + 2.0f * Math.PI);
            }

            currPuckAngle *= (float)(180.0 / Math.PI);

            // randomize the shot decision!
            if (!shotDecided)
            {
                // For the left AI the angle is uniform within ±PreferredReleaseAngle. The right AI
                // mirrors it, so 30 becomes 150. Speed is uniform in [Min, Max): 300 + 400*0.5
                // gives 500.
                ActualShotAngle = PreferredReleaseAngle * (2 * (float)Rand.NextDouble() - 1);
                if (!isLeftAi)
                {
                    ActualShotAngle = 180 - ActualShotAngle;
                }
                ActualShotSpeed = (MaxShotSpeed - MinShotSpeed) * (float)Rand.NextDouble() + MinShotSpeed;
                shotDecided = true;
            }

            // With the default 0.1, a target of 500 accepts speeds strictly between 450 and 550.
            bool correctSpeed = (currPuckSpeed > (ActualShotSpeed) * (1.0f - SpeedTolerance) &&
                                        currPuckSpeed < (ActualShotSpeed) * (1.0f + SpeedTolerance));

            // A heading more than half a turn above the shot is read one turn lower, so the left
            // AI's -30 meets a heading of 330.
            if (currPuckAngle - ActualShotAngle > 180.0f)
            {
                currPuckAngle -= 360.0f;
            }

            // The tolerance scales with the angle itself: 150 accepts ±15, 10 accepts only ±1 and
            // -30 accepts ±3.
            bool correctAngle = Math.Abs(currPuckAngle - ActualShotAngle) < Math.Abs(ActualShotAngle) * AngleTolerance;

            bool shotDirection = correctSpeed && correctAngle;

            // The left AI's opponent half is positive X beyond SeparationBuffer.
            bool onOppHalf = (chosenPuck.Pos.X > OrbitalLogic.Get().SeparationBuffer);
            if (!isLeftAi)
            {
                onOppHalf = chosenPuck.Pos.X < -OrbitalLogic.Get().SeparationBuffer;
            }


            if (shotDirection || onOppHalf)
            {
                // it's going the way we want the puck's motion to go! Let's go to the end of the desired line

                if (onOppHalf)
                {
                    // A new shot is drawn only once the puck reaches the opponent half. A matching
                    // shot alone keeps the current one.
                    shotDecided = false;
                }
                this.GravityOn = false;
                chosenDes.X = -320.0f;
                if (!isLeftAi)
                {
                    chosenDes.X = 320.0f;
                }
                chosenDes.Y = 0;
            }
            else
            {
                // it's not going in the right direction, let's chase that puck
                // by orbiting in a way which moves it closer to being in the right direction
                //
                // To do this, we'll decide a relative position and attempt to achieve it

                // check if the puck is moving away from us (in which case we'll want to drag it back!
                bool pullBack = chosenPuck.Pos.X < Pos.X;
                if (!isLeftAi)
                {
                    pullBack = chosenPuck.Pos.X > Pos.X;
                }

                if (currPuckSpeed < ActualShotSpeed || pullBack)
                {
                    // we're either too slow, or the puck is moving in the wrong direction
                    // let's pull that puck!
                    GravityOn = true;
                }
                else
                {
                    // we're fast enough and it's not going the wrong way - let's watch the game!
                    GravityOn = false;
                }

                Vector2 destDirection = Vector2.Zero;
                // This is perpendicular to the puck's heading, flipped to the side the AI already
                // occupies, so the target sits beside the puck's path rather than across it.
                destDirection.X = puckDirNorm.Y;
                destDirection.Y = -puckDirNorm.X;

                Vector2 puckToSelf = this.Pos - chosenPuck.Pos;
                float dirDotRelativeCheck = Vector2.Dot(puckToSelf, destDirection);

                if (dirDotRelativeCheck < 0)
                {
                    destDirection = -destDirection;
                }

                float orbitDist = OrbitalLogic.Get().GetOrbitRadius(this, chosenPuck); 
                // Clamps to 50–300 by default: 400 becomes 300 and 20 becomes 50.
                orbitDist = Math.Max(Math.Min(orbitDist, MaxOrbitDistance), MinSafeDistance);

                destDirection *= orbitDist;

                chosenDes = chosenPuck.Pos + destDirection;

                // Inside MinSafeDistance, gravity is cut whatever the pull decision was.
                if (distanceToPuck <= MinSafeDistance)
                {
                    GravityOn = false;
                }
            }

            Vector2 steerForce = chosenDes - Pos;
            // This skips normalizing a zero vector when already at the destination. The force
            // magnitude is Speed regardless of distance.
            if (steerForce.LengthSquared() > 0)
            {
                steerForce.Normalize();
            }

            SumForces += steerForce * this.Speed;

			base.Update(deltaTime, time);
		}
    }
}
