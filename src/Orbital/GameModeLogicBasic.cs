/*
 * Applies the basic game mode's collision rules after each simulation step. Init reads four on/off
 * flags from the saved settings. PostSimulationTick then walks the pairs that FindCollisions
 * reports. Sphere pairs involving a player bounce apart and may take damage. Any sphere hitting a
 * half plane is reflected and pushed out, which, depending on the flags, may score, reset the puck
 * or restart the round. Init must run first, because every flag stays false until it does.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using static Orbital.OrbitalLogic;

namespace Orbital
{
    public class GameModeLogicBasic : GameModeLogicBase
    {
        public bool ScoreOnLeftRightHit;
        public bool RoundRestartOnLeftRightHit;
        public bool PuckRestartOnLeftRightHit;
        public bool DamageOnCollide;

        public override void Init()
        {
            base.Init();
            // A key missing from the saved settings reads as false, so each rule is off unless it
            // was stored.
            ScoreOnLeftRightHit = TalmeLix.DataCollector.Get().GetBool("ScoreOnLeftRightHit");
            RoundRestartOnLeftRightHit = TalmeLix.DataCollector.Get().GetBool("RoundRestartOnLeftRightHit");
            PuckRestartOnLeftRightHit = TalmeLix.DataCollector.Get().GetBool("PuckRestartOnLeftRightHit");
            DamageOnCollide = TalmeLix.DataCollector.Get().GetBool("DamageOnCollide");
        }

        public override bool PostSimulationTick(float deltaTime, GameTime time)
        {
            List<CollisionPair> collisions;
            FindCollisions(out collisions);

            foreach (CollisionPair cp in collisions)
            {
                // Only pairs with a player on at least one side get the sphere bounce below; two
                // non-player spheres get no response here.
                if (cp.a is Player || cp.b is Player)
                {
                    SphereObject a = cp.a as SphereObject;
                    SphereObject b = cp.b as SphereObject;
                    if (cp.type == CollisionPairType.Sphere_Sphere)
                    {
                        Vector2 normal = Vector2.Normalize(b.Pos - a.Pos);

                        if (DamageOnCollide)
                        {
                            Vector2 relVelocity = a.Velocity - b.Velocity;
                            // damage is the closing speed along the normal times DamageScalar, and
                            // both bodies take the same amount. Example: a moves at 100 straight
                            // at a resting b with DamageScalar 0.5, giving 50 each.
                            float damage = Vector2.Dot(normal, relVelocity) * OrbitalLogic.Get().DamageScalar;

                            OrbitalLogic.Get().ApplyDamage(a, damage);
                            OrbitalLogic.Get().ApplyDamage(b, damage);

                            OrbitalRenderer.Get().NotifyDamage(a.Pos + normal*a.Radius, time);
                        }

                        // Reflect flips each velocity's component along the normal, and
                        // CollisionDamping then removes a fraction of the speed: with velocity
                        // (100, 0), normal (1, 0) and damping 0.2, a ends at (-80, 0).
                        a.Velocity = Vector2.Reflect(a.Velocity, normal) * (1.0f - OrbitalLogic.Get().CollisionDamping);
                        b.Velocity = Vector2.Reflect(b.Velocity, normal) * (1.0f - OrbitalLogic.Get().CollisionDamping);

                        // Each body moves half the overlap along the normal, a backwards and b
                        // forwards, so a penetration of 10 moves each by 5 and they end just
                        // touching.
                        float moveDist = cp.penetrationDepth / 2.0f;
                        a.Pos -= moveDist*normal;
                        b.Pos += moveDist*normal;
                    }
                }
                if (cp.type == CollisionPairType.HalfPlane_Sphere)
                {
                    // For this pair type the plane comes first and the sphere second; only the
                    // sphere is reflected, without damping, and moved out by the full penetration
                    // depth.
                    HalfPlane hp = cp.a as HalfPlane;
                    SphereObject sphere = cp.b as SphereObject;
                    sphere.Velocity = Vector2.Reflect(sphere.Velocity, hp.Normal);
                    sphere.Pos += cp.penetrationDepth * hp.Normal;

                    // Notify the renderer if the ball bounces off a wall
                    if (ScoreOnLeftRightHit)
                    {
                        if (hp.Type == OrbitalLogic.GameObject.EType.Wall)
                        {
                            // Computed after the push-out, so this is the point on the sphere's
                            // surface that touches the plane.
                            Vector2 contactPoint = sphere.Pos - hp.Normal * sphere.Radius;
                            // A puck at the left wall credits Scores[1] and at the right wall
                            // Scores[0]; with PuckRestartOnLeftRightHit off, such a hit gives no
                            // score and no notice, and a non-puck sphere at either side gets the
                            // bounce notice.
                            if (hp.TypeModifier == OrbitalLogic.GameObject.ETypeModifier.Left && sphere.Type == GameObject.EType.Puck)
                            {
                                if (PuckRestartOnLeftRightHit)
                                {
                                    Score.Scores[1]++;
                                    OrbitalLogic.Get().ResetPuck(sphere);
                                    OrbitalRenderer.Get().NotifyScore(contactPoint, time);

                                }
                            }
                            else if (hp.TypeModifier == OrbitalLogic.GameObject.ETypeModifier.Right && sphere.Type == GameObject.EType.Puck)
                            {
                                if (PuckRestartOnLeftRightHit)
                                {
                                    Score.Scores[0]++;
                                    OrbitalLogic.Get().ResetPuck(sphere);
                                    OrbitalRenderer.Get().NotifyScore(contactPoint, time);
                                }
                            }
                            else
                            {
                                OrbitalRenderer.Get().NotifyBounce(contactPoint, time);
                            }
                        }
                    }

                    // Independent of the scoring block: any sphere, puck or player, touching a
                    // left or right wall restarts the round.
                    if (RoundRestartOnLeftRightHit)
                    {
                        if (hp.Type == OrbitalLogic.GameObject.EType.Wall)
                        {
                            if (hp.TypeModifier == OrbitalLogic.GameObject.ETypeModifier.Left || hp.TypeModifier == OrbitalLogic.GameObject.ETypeModifier.Right)
                            {
                                // RESTART THE ROUND!
                                RoundRestart();
                            }
                        }
                    }
                }
            }
            return true;
        }

    }
}
