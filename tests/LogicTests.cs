/*
 * Checks the simulation rules one call at a time: stepping a sphere, damage and respawn, gravity
 * and orbits, healing, collision pairing, side-wall rules and the computer player's choices. The
 * constructor runs one frame after Begin so that each test starts from the game's defaults and a
 * freshly built field; xUnit creates a new instance for every test. Puck, Side and Field build
 * objects by hand and replace the logic's object list, so the mode and the logic see only the
 * objects a test puts there.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;
using static Orbital.OrbitalLogic;
using static Orbital.Tests.GameRun;

namespace Orbital.Tests
{
    /// <summary>
    /// The rules of OrbitalLogic, GameModeLogicBasic and AIPlayer, on the defaults the game starts
    /// with.
    /// </summary>
    public class LogicTests
    {
        /// <summary>
        /// A default GameTime; the calls under test take the step length as a separate float.
        /// </summary>
        static readonly GameTime Time = new GameTime();

        public LogicTests()
        {
            Begin();
            Run();
        }

        static SphereObject Puck(float x, float y, float vx, float vy)
        {
            SphereObject puck = new SphereObject();
            puck.Type = GameObject.EType.Puck;
            puck.Pos = new Vector2(x, y);
            puck.Velocity = new Vector2(vx, vy);
            return puck;
        }

        static T Side<T>(T player, GameObject.ETypeModifier side, float x, float y) where T : Player
        {
            player.Type = GameObject.EType.Player;
            player.TypeModifier = side;
            player.Pos = new Vector2(x, y);
            return player;
        }

        static void Field(params GameObject[] objects)
        {
            OrbitalLogic.Get().ObjectList = new List<GameObject>(objects);
        }

        [Fact]
        public void StepIsSemiImplicitDampedAndClearsForces()
        {
            // Force 60 over 0.5 s gives velocity 30, and the position then moves by the new
            // velocity, 30 × 0.5 = 15, which is the semi-implicit order.
            SphereObject s = Puck(0, 0, 0, 0);
            s.ApplyForce(new Vector2(60, 0));
            s.Update(0.5f, Time);
            Assert.Equal(30f, s.Velocity.X);
            Assert.Equal(15f, s.Pos.X);
            Assert.Equal(Vector2.Zero, s.SumForces);

            // The results match a factor of 1 − damping × dt held at zero. With damping 1, 30
            // becomes 15. With damping 4 the factor 1 − 2 = −1 is held at 0, so the velocity stops
            // instead of reversing.
            s.Damping = 1;
            s.Update(0.5f, Time);
            Assert.Equal(15f, s.Velocity.X);
            s.Damping = 4;
            s.Update(0.5f, Time);
            Assert.Equal(0f, s.Velocity.X);
        }

        [Fact]
        public void SpeedOverTheClampLosesClampStrengthEachStep()
        {
            // At 1000 the speed is over the clamp and loses 80/255 × 0.1 of itself in a 0.1 s
            // step; at 500 it is under the clamp and keeps its speed.
            SphereObject fast = Puck(0, 0, 1000, 0);
            fast.Update(0.1f, Time);
            Assert.Equal(1000f * (1f - 80f / 255f * 0.1f), fast.Velocity.X, 2);
            SphereObject slow = Puck(0, 0, 500, 0);
            slow.Update(0.1f, Time);
            Assert.Equal(500f, slow.Velocity.X);
        }

        [Fact]
        public void ChargeDriftsBySideUpToTheBufferAndStaysWithinOne()
        {
            // At x 50 the charge drifts up by 0.05 in 0.1 s; far on the left it drifts down and
            // stops at −1.
            SphereObject s = Puck(50, 0, 0, 0);
            s.Update(0.1f, Time);
            Assert.Equal(0.05f, s.HealCharge, 4);
            s.Pos.X = -500;
            s.HealCharge = -0.95f;
            s.Update(0.1f, Time);
            Assert.Equal(-1f, s.HealCharge);
        }

        [Fact]
        public void DamageKillsOnlyBelowZeroScoresTheOtherSideAndRespawnsAfterTheDelay()
        {
            // Pucks ignore damage. A player at exactly zero health stays, and only the step below
            // zero removes it and gives the right side a point.
            HumanPlayer left = Side(new HumanPlayer(), GameObject.ETypeModifier.Left, -100, 50);
            SphereObject puck = Puck(300, 0, 0, 0);
            Field(left, puck);
            OrbitalLogic.Get().ApplyDamage(puck, 5);
            Assert.Equal(1f, puck.Health);
            OrbitalLogic.Get().ApplyDamage(left, 1);
            Assert.Contains(left, OrbitalLogic.Get().ObjectList);
            OrbitalLogic.Get().ApplyDamage(left, 0.1f);
            Assert.DoesNotContain(left, OrbitalLogic.Get().ObjectList);
            Assert.Equal(new[] { 0, 1 }, OrbitalGame.GameModeLogic.Score.Scores);

            // The respawn delay lies between 0.25 and 0.55 s, and the player comes back at its
            // start (−320, 0) with full health.
            OrbitalLogic.Get().Update(0.25f, Time);
            Assert.DoesNotContain(left, OrbitalLogic.Get().ObjectList);
            OrbitalLogic.Get().Update(0.3f, Time);
            Assert.Contains(left, OrbitalLogic.Get().ObjectList);
            Assert.Equal(new Vector2(-320, 0), left.Pos);
            Assert.Equal(1f, left.Health);
        }

        [Fact]
        public void OrbitRadiusFollowsTheGravityMode()
        {
            // Gravity 1000 and speed 20 give 1000 / 20² = 2.5 for the inverse-square pull and 20²
            // / 1000 = 0.4 for constant gravity.
            HumanPlayer planet = new HumanPlayer();
            planet.Gravity = 1000;
            SphereObject satelite = Puck(0, 0, 20, 0);
            Assert.Equal(2.5f, OrbitalLogic.Get().GetOrbitRadius(planet, satelite));
            OrbitalLogic.Get().ConstantGravity = true;
            Assert.Equal(0.4f, OrbitalLogic.Get().GetOrbitRadius(planet, satelite));
        }

        [Fact]
        public void GravityPullsByInverseSquareExceptBeyondTheBufferWithSeparateSides()
        {
            // Gravity 100 at distance 10 gives 100 / 10² = 1, pointing back at the player.
            HumanPlayer left = Side(new HumanPlayer(), GameObject.ETypeModifier.Left, 0, 0);
            left.Gravity = 100;
            left.GravityOn = true;
            SphereObject near = Puck(10, 0, 0, 0);
            SphereObject far = Puck(150, 0, 0, 0);
            left.ExertForceOnSingleObject(near, 0.1f, Time);
            left.ExertForceOnSingleObject(far, 0.1f, Time);
            Assert.Equal(new Vector2(-1, 0), near.SumForces);
            Assert.True(far.SumForces.X < 0);

            // With sides separated, the puck at x 150, on the other side from this left player at
            // 0, gets no pull at that distance.
            OrbitalLogic.Get().SeperateSides = true;
            far.SumForces = Vector2.Zero;
            left.ExertForceOnSingleObject(far, 0.1f, Time);
            Assert.Equal(Vector2.Zero, far.SumForces);
        }

        [Fact]
        public void APuckOnTheOrbitWithTheRightChargeHeals()
        {
            // Gravity 40000 and speed 20 make an orbit of radius 100.
            HumanPlayer left = Side(new HumanPlayer(), GameObject.ETypeModifier.Left, 0, 0);
            // The orbit radius is 40000 / 20² = 100, so the puck at 105 lies near the orbit. A
            // negative charge does not heal, a positive one adds 0.1 in this 0.1 s step, and at
            // 150 the puck is too far off the orbit to heal.
            left.Gravity = 40000;
            left.GravityOn = true;
            left.Health = 0.5f;
            SphereObject puck = Puck(105, 0, 0, 20);
            puck.HealCharge = -0.5f;
            left.ExertForceOnSingleObject(puck, 0.1f, Time);
            Assert.Equal(0.5f, left.Health);
            puck.HealCharge = 0.5f;
            left.ExertForceOnSingleObject(puck, 0.1f, Time);
            Assert.Equal(0.6f, left.Health, 4);
            puck.Pos.X = 150;
            left.ExertForceOnSingleObject(puck, 0.1f, Time);
            Assert.Equal(0.6f, left.Health, 4);
        }

        [Fact]
        public void PairsPutTheHalfPlaneFirstAndOnlyApproachingOverlapsCollide()
        {
            GameModeLogicBase mode = OrbitalGame.GameModeLogic;
            HalfPlane floor = new HalfPlane();
            // The normal (0, 2) is not unit length, yet the depth 6 checked below is radius 10
            // minus height 4, so the normal acts as a unit direction.
            floor.Normal = new Vector2(0, 2);
            object o1 = Puck(0, 4, 0, -1), o2 = floor;
            // A sphere given first is swapped behind the half-plane, so each pair type has one
            // order; two half-planes make no pair.
            Assert.Equal(GameModeLogicBase.CollisionPairType.HalfPlane_Sphere, mode.GetCollisionPairType_AndSwapObjects(ref o1, ref o2));
            Assert.Same(floor, o1);
            object p1 = floor, p2 = new HalfPlane();
            Assert.Equal(GameModeLogicBase.CollisionPairType.None, mode.GetCollisionPairType_AndSwapObjects(ref p1, ref p2));

            // Radii 10 and 10, 15 apart: depth 5 while approaching, nothing while parting or apart.
            Field(floor, Puck(0, 4, 0, -1), Puck(100, 100, 10, 0), Puck(115, 100, -10, 0), Puck(300, 100, 10, 0), Puck(315, 100, 20, 0), Puck(500, 100, 10, 0), Puck(525, 100, -10, 0));
            List<GameModeLogicBase.CollisionPair> found;
            mode.FindCollisions(out found);
            // Of the sphere pairs, only 100 and 115 both overlap and approach. The pucks at 300
            // and 315 are parting, and those at 500 and 525 are 25 apart, more than 10 + 10. The
            // floor pair gives the other hit.
            Assert.Equal(2, found.Count);
            Assert.Contains(found, c => c.type == GameModeLogicBase.CollisionPairType.HalfPlane_Sphere && c.penetrationDepth == 6f);
            Assert.Contains(found, c => c.type == GameModeLogicBase.CollisionPairType.Sphere_Sphere && c.penetrationDepth == 5f);
        }

        [Fact]
        public void APlayerHitDamagesThePlayerReflectsWithDampingAndSeparates()
        {
            // A tiny damage scalar keeps the player alive, so its health, the rebound and the push
            // apart can all be measured.
            OrbitalLogic.Get().DamageScalar = 0.001f;
            HumanPlayer right = Side(new HumanPlayer(), GameObject.ETypeModifier.Right, 0, 0);
            SphereObject puck = Puck(-40, 0, 100, 0);
            Field(right, puck);
            OrbitalGame.GameModeLogic.PostSimulationTick(0.1f, Time);
            // Health falls by 0.1 and the puck is not hurt. The puck's velocity reverses and loses
            // 50/255 of itself, and the two are pushed 1 apart each, from a gap of 40 to 42.
            Assert.Equal(0.9f, right.Health, 4);
            Assert.Equal(1f, puck.Health);
            Assert.Equal(-100f * (1f - 50f / 255f), puck.Velocity.X, 3);
            Assert.Equal(-41f, puck.Pos.X, 3);
            Assert.Equal(1f, right.Pos.X, 3);
        }

        [Fact]
        public void SideWallHitsScoreResetThePuckOrRestartTheRound()
        {
            GameModeLogicBasic mode = (GameModeLogicBasic)OrbitalGame.GameModeLogic;
            // walls[2] is the wall that the puck at x −615 is moving into.
            List<GameObject> walls = OrbitalLogic.Get().ObjectList.FindAll(o => o is HalfPlane);
            SphereObject puck = Puck(-615, 0, -100, 0);
            Field(walls[2], puck);
            mode.PuckRestartOnLeftRightHit = false;
            // With puck restart off, the hit only reflects the speed of 100 with nothing lost, and
            // no one scores.
            mode.PostSimulationTick(0.1f, Time);
            Assert.Equal(100f, puck.Velocity.X);
            Assert.Equal(new[] { 0, 0 }, mode.Score.Scores);

            mode.PuckRestartOnLeftRightHit = true;
            puck.Pos.X = -615;
            puck.Velocity.X = -100;
            // With puck restart on, a hit on this wall gives the right side the point and removes
            // the puck.
            mode.PostSimulationTick(0.1f, Time);
            Assert.Equal(new[] { 0, 1 }, mode.Score.Scores);
            Assert.DoesNotContain(puck, OrbitalLogic.Get().ObjectList);

            mode.RoundRestartOnLeftRightHit = true;
            HumanPlayer left = Side(new HumanPlayer(), GameObject.ETypeModifier.Left, -600, 0);
            left.Velocity.X = -100;
            Field(walls[2], left);
            // When the round restarts on a wall hit, a player hitting the wall is removed and the
            // field is rebuilt with eight objects.
            mode.PostSimulationTick(0.1f, Time);
            Assert.DoesNotContain(left, OrbitalLogic.Get().ObjectList);
            Assert.Equal(8, OrbitalLogic.Get().ObjectList.Count);
        }

        [Fact]
        public void TheComputerHeadsHomeWhenTheNearestPuckIsOnTheFarHalfOrOnItsShot()
        {
            AIPlayer ai = Side(new AIPlayer(), GameObject.ETypeModifier.Left, 300, 0);
            // The computer stands at x 300 on the right half and the nearest puck, at 350, is
            // there too, so it drops gravity and moves straight left.
            Field(ai, Puck(350, 0, 0, 10), Puck(-500, 0, 0, 100));
            ai.Update(0.01f, Time);
            Assert.False(ai.GravityOn);
            Assert.True(ai.Velocity.X < 0 && System.Math.Abs(ai.Velocity.Y) < 1e-3);

            // A shot of -30 degrees at 500: a puck at 480 heading 330 degrees is on it.
            ai = Side(new AIPlayer(), GameObject.ETypeModifier.Left, -200, 0);
            ai.shotDecided = true;
            ai.ActualShotAngle = -30;
            ai.ActualShotSpeed = 500;
            // A velocity of (415.7, −240) has speed 480 and heading −30 degrees, so the puck is on
            // the computer's own shot and the computer heads home.
            Field(ai, Puck(-100, 0, 480 * 0.8660254f, -240));
            ai.Update(0.01f, Time);
            Assert.False(ai.GravityOn);
            Assert.True(ai.Velocity.X < 0);
        }

        [Fact]
        public void TheComputerPullsASlowPuckOnItsHalfButNotInsideTheSafeDistance()
        {
            AIPlayer ai = Side(new AIPlayer(), GameObject.ETypeModifier.Left, -320, 0);
            // At −320, with a slow puck 200 away on its own half, the computer turns gravity on;
            // with the puck 30 away it does not.
            Field(ai, Puck(-120, 0, 0, 10));
            ai.Update(0.1f, Time);
            Assert.True(ai.GravityOn);

            ai.Pos = new Vector2(-320, 0);
            Field(ai, Puck(-290, 0, 0, 10));
            ai.Update(0.1f, Time);
            Assert.False(ai.GravityOn);
        }
    }
}
