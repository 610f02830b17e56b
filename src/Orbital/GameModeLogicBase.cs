/*
 * Keeps the round's scores and finds the collisions among the shared OrbitalLogic object list,
 * while its virtual hooks let derived game modes take part in the update loop. FindCollisions
 * visits each unordered pair of objects once. It classifies both objects and reorders them so a
 * half-plane always comes first, then runs the matching sphere-sphere or plane-sphere test. A test
 * reports a pair only when the objects overlap and are moving closer, and it carries the overlap
 * depth. Pairs of any other kind are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TalmeLix;

namespace Orbital
{
    public class GameModeLogicBase
    {
        public class ScoreData
        {
            public List<int> Scores;

            public ScoreData()
            {
                Scores = new List<int>();
            }
        }

        public ScoreData Score;

        /// <summary>
        /// Replaces any earlier ScoreData, so calling Init again drops existing scores; the two
        /// zero entries make Scores[0] and Scores[1] valid straight away.
        /// </summary>
        public virtual void Init()
        {
            Score = new ScoreData();
            Score.Scores.Add(0);
            Score.Scores.Add(0);
        }

        public virtual void RoundRestart()
        {
            OrbitalLogic.Get().LoadContent();
        }

        /// <summary>
        /// In the base class, PreUpdate, PostSimulationTick and PostUpdate do nothing and return
        /// true; derived modes override them.
        /// </summary>
        public virtual bool PreUpdate(GameTime gameTime)
        {
            return true;
        }

        public virtual bool PostSimulationTick(float deltaTime, GameTime time)
        {
            return true;
        }

        public virtual bool PostUpdate(GameTime gameTime)
        {
            return true;
        }

        public enum CollisionObjectType
        {
            None,
            Sphere,
            HalfPlane,
        }


        /// <summary>
        /// Classifies by runtime type only; null or any other object gives None. The reference
        /// passed in is not changed.
        /// </summary>
        public CollisionObjectType GetCollisionObjectType(ref object o)
        {
            if (o is OrbitalLogic.SphereObject)
            {
                return CollisionObjectType.Sphere;
            }

            if (o is OrbitalLogic.HalfPlane)
            {
                return CollisionObjectType.HalfPlane;
            }

            return CollisionObjectType.None;
        }

        public void SwapObjects(ref object o1, ref object o2)
        {
            object temp = o1;
            o1 = o2;
            o2 = temp;
        }


        public enum CollisionPairType
        {
            None,
            Sphere_Sphere,
            HalfPlane_Sphere
        }

        /// <summary>
        /// For HalfPlane_Sphere pairs, a is the plane and b the sphere; penetrationDepth is how far
        /// the shapes overlap, in world units.
        /// </summary>
        public class CollisionPair
        {
            public CollisionPairType type;
            public object a, b;
            public float penetrationDepth;

            public CollisionPair(object a_, object b_, CollisionPairType type_, float penetrationDepth_)
            {
                a = a_;
                b = b_;
                type = type_;
                penetrationDepth = penetrationDepth_;
            }
        }


        /// <summary>
        /// Only Sphere+HalfPlane needs a swap, so callers can rely on the plane being in o1. For
        /// example (sphere, plane) becomes (plane, sphere) and returns HalfPlane_Sphere, while
        /// (plane, plane) returns None and keeps the order.
        /// </summary>
        public CollisionPairType GetCollisionPairType_AndSwapObjects(ref object o1, ref object o2)
        {
            CollisionObjectType c1 = GetCollisionObjectType(ref o1);
            CollisionObjectType c2 = GetCollisionObjectType(ref o2);

            switch (c1)
            {
                case CollisionObjectType.Sphere:
                    switch (c2)
                    {
                        case CollisionObjectType.Sphere:
                            return CollisionPairType.Sphere_Sphere;
                        case CollisionObjectType.HalfPlane:
                            SwapObjects(ref o1, ref o2);
                            return CollisionPairType.HalfPlane_Sphere;
                        default:
                            return CollisionPairType.None;
                    }
                case CollisionObjectType.HalfPlane:
                    switch (c2)
                    {
                        case CollisionObjectType.Sphere:
                            return CollisionPairType.HalfPlane_Sphere;
                        default:
                            return CollisionPairType.None;
                    }
                default:
                    return CollisionPairType.None;
            }
        }

        static private CollisionPair CollideSphere_Sphere(object o1, object o2)
        {
            OrbitalLogic.SphereObject s1 = o1 as OrbitalLogic.SphereObject;
            OrbitalLogic.SphereObject s2 = o2 as OrbitalLogic.SphereObject;

            Vector2 relativeVelocity = s2.Velocity - s1.Velocity;
            Vector2 relativePosition = s2.Pos - s1.Pos;
            // A negative dot product of relative velocity and relative position means the gap is
            // closing; equal velocities give 0, so overlapping spheres at rest relative to each
            // other are not reported.
            float dot = Vector2.Dot(relativeVelocity, relativePosition);

            if (dot < 0.0f) // Moving towards each other
            {
                float totalRadius = s1.Radius + s2.Radius;
                float totalRadiusSquared = totalRadius * totalRadius;

                float distanceSquared = relativePosition.LengthSquared();

                if (totalRadiusSquared > distanceSquared)  // If the balls overlap
                {
                    // Example: radii 1 and 1 with centres 1.5 apart give 4 > 2.25, so the depth is
                    // 2 - 1.5 = 0.5.
                    return new CollisionPair(s1, s2, CollisionPairType.Sphere_Sphere, totalRadius - (float)Math.Sqrt(distanceSquared));
                }
            }

            return null;
        }

        static private CollisionPair CollideHalfPlane_Sphere(object o1, object o2)
        {
            OrbitalLogic.HalfPlane plane = o1 as OrbitalLogic.HalfPlane;
            OrbitalLogic.SphereObject sphere = o2 as OrbitalLogic.SphereObject;

            Vector2 velocity = sphere.Velocity;
            // Only a sphere whose velocity points against the plane normal is tested; one moving
            // along the plane or away from it is never reported.
            float dot = Vector2.Dot(velocity, plane.Normal);
            if (dot < 0.0f) // Moving towards the plane
            {
                float radius = sphere.Radius;
                Vector2 relativePosition = sphere.Pos - plane.Pos;
                // dot2 is the centre's offset from the plane measured along Normal; it is the true
                // distance when Normal has unit length, and negative when the centre is behind the
                // plane.
                float dot2 = Vector2.Dot(relativePosition, plane.Normal);

                if (radius > dot2)
                {
                    // Example: radius 1 with the centre 0.4 in front of the plane gives depth 0.6;
                    // a centre 0.5 behind it gives depth 1.5.
                    return new CollisionPair(plane, sphere, CollisionPairType.HalfPlane_Sphere, radius - dot2);
                }
            }

            return null;
        }

        public virtual void FindCollisions(out List<CollisionPair> CollisionList)
        {
            // Each call builds a new list; pairs whose tests return null are left out.
            CollisionList = new List<CollisionPair>();

            int count = OrbitalLogic.Get().ObjectList.Count();
            for (int j = 0; j < count; ++j)
            {
                // Running i only below j visits each unordered pair once and never pairs an object
                // with itself; o1 is always the later entry before any swap.
                for (int i = 0; i < j; ++i)
                {
                    object o1, o2;
                    o1 = OrbitalLogic.Get().ObjectList[j];
                    o2 = OrbitalLogic.Get().ObjectList[i];
                    CollisionPairType type = GetCollisionPairType_AndSwapObjects(ref o1, ref o2);
                    CollisionPair collision = null;

                    switch (type)
                    {
                        case CollisionPairType.Sphere_Sphere:
                            collision = CollideSphere_Sphere(o1, o2);
                            break;

                        case CollisionPairType.HalfPlane_Sphere:
                            collision = CollideHalfPlane_Sphere(o1, o2);
                            break;

                        case CollisionPairType.None:
                            break;
                    }

                    if (collision != null)
                    {
                        CollisionList.Add(collision);
                    }
                }
            }
        }
    }
}
