/*
 * Holds the simulation field as a lazily created singleton. LoadContent reads settings from
 * DataCollector, passes the blur and orbit settings to the renderer, and builds two players, a
 * configurable number of pucks and four boundary half-planes. Each Update call is one fixed step:
 * objects waiting to respawn tick until their delay passes and are redeployed, then every active
 * object exerts forces on the others before any of them moves, so all forces in a step use the
 * same positions. Players are the only shown objects that exert force. Their gravity pulls the
 * others and can heal the player when a sphere rides its orbit, while ApplyDamage moves dead
 * players to the waiting list and scores for the opponent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using TalmeLix;

namespace Orbital
{
    public class OrbitalLogic
    {
        /// <summary>
        /// The single shared instance; the nested object classes reach the settings and ObjectList
        /// through Get().
        /// </summary>
        private static OrbitalLogic Self;

        public List<GameObject> ObjectList;
        /// <summary>
        /// Players and pucks taken off the field, held here until their Lifespan passes
        /// RespawnDelay.
        /// </summary>
        private List<GameObject> WaitingList;

        public bool SeperateSides;
        public bool ConstantGravity;
        public int ClampVelocity;
        /// <summary>
        /// The fraction of velocity removed per second while speed is above ClampVelocity. It is
        /// stored as the setting divided by 255, so the default 80 gives about 0.314.
        /// </summary>
        public float ClampStrength;
        public float CollisionDamping;
        public float InitialVelocity;
        /// <summary>
        /// Measured in seconds and compared with Lifespan; the default 128/255 gives about 0.5.
        /// </summary>
        public float RespawnDelay;
        public float DamageScalar;
        public float HealScalar;
        public float ChargeRate;

        public int DeathPoints;
        /// <summary>
        /// The half-width around X = 0 used to scale heal charge and, when SeperateSides is set, to
        /// limit how far each player's pull reaches.
        /// </summary>
        public float SeparationBuffer = 100f;

        // Menu Variables
        public bool VelocityScale = true;
        public bool BlurOn = true;
        public bool OrbitOn = true;
        /// <summary>
        /// Decides which way the next deployed puck launches. It flips on each deployment, and
        /// because LoadContent never resets it, the singleton keeps its value across field
        /// rebuilds.
        /// </summary>
        public bool InitialLeft = true;

        private OrbitalLogic()
        {
        }

        public static OrbitalLogic Get()
        {
            if (Self == null)
            {
                Self = new OrbitalLogic();
            }
            return Self;
        }

        /// <summary>
        /// Looks up the class named by the LeftPlayer or RightPlayer setting among the types of
        /// this assembly. A type matches when its full name ends in a dot or a plus followed by the
        /// setting, so both namespace-level types and nested ones written as Outer+Name are found.
        /// If several types match, the last one created is kept. An empty name or no match gives a
        /// HumanPlayer.
        /// </summary>
        private Player CreatePlayer(GameObject.ETypeModifier typemod)
        {
            Player player = null;

            string playerclass = "";
            if (typemod == GameObject.ETypeModifier.Left)
            {
                playerclass = DataCollector.Get().GetString("LeftPlayer");
            }
            else
            {
                playerclass = DataCollector.Get().GetString("RightPlayer");
            }
            if (playerclass == "")
                playerclass = "HumanPlayer";

            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (!type.IsClass) 
                    continue;
                // Ends With since we're storing the full name
                if (type.FullName.EndsWith("." + playerclass) || type.FullName.EndsWith("+" + playerclass))
                {
                    // CreateInstance runs the parameterless constructor, which calls Reset. The
                    // fields set below then override Reset's defaults, including its Gravity of
                    // 500.
                    player = (Player)Activator.CreateInstance(type);
                }
            }

            if (player == null)
                player = new HumanPlayer();

            player.Type = GameObject.EType.Player;
            player.TypeModifier = typemod;
            // Players start 320 units from the centre: the right player at +320 and the left at
            // -320.
            player.Pos.X = 320; // half of 640
            if (typemod == GameObject.ETypeModifier.Left)
            {
                player.Pos.X *= -1;
            }
            player.Gravity = DataCollector.Get().GetInt("PlayerGravity");
            player.Speed = DataCollector.Get().GetInt("PlayerSpeed");
            return player;
        }

        /// <summary>
        /// Takes a puck off the field without scoring. It returns after RespawnDelay, when
        /// DeployObject recentres it.
        /// </summary>
        public void ResetPuck(SphereObject puck)
        {
            puck.Lifespan = 0;
            puck.Health = 1;
            ObjectList.Remove(puck);
            WaitingList.Add(puck);
        }

        /// <summary>
        /// Recentres an object with zero velocity and zero force. Pucks launch horizontally at
        /// InitialVelocity and alternate sides: the first goes left (-100 with the defaults), the
        /// next right, and so on. Players go back to ±320 on their own side.
        /// </summary>
        void DeployObject(SphereObject obj)
        {
            obj.Lifespan = 0;
            obj.Pos = Vector2.Zero;
            obj.Velocity = Vector2.Zero;
            obj.SumForces = Vector2.Zero;
            if (obj.Type == GameObject.EType.Puck)
            {
                if (InitialLeft)
                {
                    obj.Velocity.X = -InitialVelocity;
                    InitialLeft = false;
                }
                else
                {
                    obj.Velocity.X = InitialVelocity;
                    InitialLeft = true;
                }
            }
            else if (obj.Type == GameObject.EType.Player)
            {                
                obj.Pos.X = 320; // half of 640
                obj.Pos.X *= obj.TypeModifier == GameObject.ETypeModifier.Left ? -1 : 1;
            }
        }

        /// <summary>
        /// Only players take damage, and other object types are ignored. Health starts at 1. Once
        /// it drops below zero, the player is restored to full health, moved to WaitingList, and
        /// the opponent gains DeathPoints: a left death adds to Scores[1] and a right death to
        /// Scores[0].
        /// </summary>
        public void ApplyDamage(SphereObject obj, float damage)
        {
            if (obj.Type == GameObject.EType.Player)
            {
                obj.Health -= damage;
                if (obj.Health < 0)
                {
                    obj.Lifespan = 0;
                    obj.Health = 1;
                    ObjectList.Remove(obj);
                    WaitingList.Add(obj);

                    // Score On Death
                    if (obj.TypeModifier == GameObject.ETypeModifier.Left)
                    {
                        OrbitalGame.GameModeLogic.Score.Scores[1] += DeathPoints;
                    }
                    else
                    {
                        OrbitalGame.GameModeLogic.Score.Scores[0] += DeathPoints;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole field from the settings and replaces both lists, so every earlier
        /// object, including any still waiting, is discarded.
        /// </summary>
        public void LoadContent()
        {
            ObjectList = new List<GameObject>();
            WaitingList = new List<GameObject>();

            DataCollector data = DataCollector.Get();
            SeperateSides = data.GetBool("SeperateSides");
            ConstantGravity = data.GetBool("ConstantGravity");
            ClampVelocity = data.GetInt("ClampVelocity");
            // Integer settings become fractions here. ClampStrength, CollisionDamping,
            // RespawnDelay, HealScalar and ChargeRate are divided by 255 (so 255 gives 1.0),
            // DamageScalar by 10000, and the blur values by 100.
            ClampStrength = data.GetInt("ClampStrength") / 255.0f;
            CollisionDamping = data.GetInt("CollisionDamping") / 255.0f;
            InitialVelocity = data.GetInt("InitialVelocity");
            RespawnDelay = data.GetInt("RespawnDelay") / 255.0f;
            DamageScalar = data.GetInt("DamageScalar") / 10000.0f;
            HealScalar = data.GetInt("HealScalar") / 255.0f;
            SeparationBuffer = data.GetInt("SeparationBuffer");
            ChargeRate = data.GetInt("ChargeRate") / 255.0f;

            DeathPoints = data.GetInt("DeathPoints");

            VelocityScale = data.GetBool("VelocityScale");
            BlurOn = data.GetBool("BlurOn");
            OrbitalRenderer.Get().BlurAmount = data.GetInt("BlurAmount") / 100.0f;
            OrbitalRenderer.Get().OldFrameSurvival = data.GetInt("BlurOldFrame") / 100.0f;
            OrbitalRenderer.Get().NewFrameSurvival = data.GetInt("BlurNewFrame") / 100.0f;
            // Runs after all three blur fields are assigned.
            OrbitalRenderer.Get().RefreshBlurParams();
            OrbitalRenderer.Get().OrbitVisible = data.GetBool("DrawOrbit");

            // Players are added first, so ObjectList holds the left player, then the right player,
            // then the pucks and walls.
            ObjectList.Add(CreatePlayer(GameObject.ETypeModifier.Left));
            ObjectList.Add(CreatePlayer(GameObject.ETypeModifier.Right));

            int numPucks = data.GetInt("PuckCount");
            for (int i = 0; i < numPucks; ++i)
            {
                SphereObject puck = new SphereObject();
                puck.Type = GameObject.EType.Puck;
                DeployObject(puck);
                // Spreads the pucks evenly along the centre line by cutting the height into
                // numPucks + 1 equal gaps, using integer division. With 2 pucks the gap is
                // ViewHeight/3, so puck 0 sits at ViewHeight/2 - ViewHeight/3 = +ViewHeight/6 and
                // puck 1 at -ViewHeight/6.
                puck.Pos.Y = OrbitalRenderer.ViewHeight / 2 - (OrbitalRenderer.ViewHeight / (numPucks + 1) * (i + 1));
                ObjectList.Add(puck);
            }

            // The four boundary planes sit BorderSize inside the view edges, with normals pointing
            // into the field. The left and right planes carry the Left and Right modifiers, while
            // top and bottom share TopBottom.
            HalfPlane boundTopEdge = new HalfPlane();
            boundTopEdge.Type = GameObject.EType.Wall;
            boundTopEdge.TypeModifier = GameObject.ETypeModifier.TopBottom;
            boundTopEdge.Pos = new Vector2(0, -OrbitalRenderer.ViewHeight / 2 + OrbitalRenderer.BorderSize);
            boundTopEdge.Normal = new Vector2(0, 1);
            ObjectList.Add(boundTopEdge);

            HalfPlane boundBottomEdge = new HalfPlane();
            boundBottomEdge.Type = GameObject.EType.Wall;
            boundBottomEdge.TypeModifier = GameObject.ETypeModifier.TopBottom;
            boundBottomEdge.Pos = new Vector2(0, OrbitalRenderer.ViewHeight / 2 - OrbitalRenderer.BorderSize);
            boundBottomEdge.Normal = new Vector2(0, -1);
            ObjectList.Add(boundBottomEdge);

            HalfPlane boundLeftEdge = new HalfPlane();
            boundLeftEdge.Type = GameObject.EType.Wall;
            boundLeftEdge.TypeModifier = GameObject.ETypeModifier.Left;
            boundLeftEdge.Pos = new Vector2(-OrbitalRenderer.ViewWidth / 2 + OrbitalRenderer.BorderSize, 0);
            boundLeftEdge.Normal = new Vector2(1, 0);
            ObjectList.Add(boundLeftEdge);

            HalfPlane boundRightEdge = new HalfPlane();
            boundRightEdge.Type = GameObject.EType.Wall;
            boundRightEdge.TypeModifier = GameObject.ETypeModifier.Right;
            boundRightEdge.Pos = new Vector2(OrbitalRenderer.ViewWidth / 2 - OrbitalRenderer.BorderSize, 0);
            boundRightEdge.Normal = new Vector2(-1, 0);
            ObjectList.Add(boundRightEdge);
        }

        public void Update(float deltaTime, GameTime time)
        {
            for (int i = 0; i < WaitingList.Count; ++i)
            {
                // Waiting objects still run their own Update, which advances Lifespan. Once
                // Lifespan passes RespawnDelay, the object moves back to ObjectList and is
                // redeployed at the centre.
                SphereObject obj = WaitingList[i] as SphereObject;
                if (obj != null)
                {
                    obj.Update(deltaTime, time);
                    if (obj.Lifespan > RespawnDelay)
                    {
                        WaitingList.Remove(obj);
                        ObjectList.Add(obj);
                        DeployObject(obj);
                    }
                }
            }
            // Forces are gathered for every object before any Update runs, so nothing moves until
            // all pushes for this step are known. Update then integrates the forces and clears
            // SumForces.
            foreach (GameObject obj in ObjectList)
            {
                obj.ExertForces(deltaTime, time);
            }
            foreach (GameObject obj in ObjectList)
            {
                obj.Update(deltaTime, time);
            }
        }

        /// <summary>
        /// Returns the radius at which the satellite's current speed gives a circular orbit around
        /// the planet. With inverse-square pull, Gravity/r² = v²/r gives r = Gravity/v², so the
        /// default PlayerGravity of 30000000 at speed 600 gives about 83.3. With constant pull,
        /// Gravity = v²/r gives r = v²/Gravity.
        /// </summary>
        public float GetOrbitRadius(SphereObject planet, SphereObject satelite)
        {
            if (Get().ConstantGravity)
            {
                return satelite.Velocity.LengthSquared() / planet.Gravity;
            }
            else
            {
                return planet.Gravity / satelite.Velocity.LengthSquared();
            }
        }

        /// <summary>
        /// Base of all field objects: a position and a force accumulator, plus type and side tags
        /// that let the game logic tell objects apart.
        /// </summary>
        public class GameObject
        {
            public enum EType : int
            {
                Unknown,
                Player,
                Puck,
                Wall
            }

            public enum ETypeModifier : int
            {
                Unknown,
                Left,
                Right,
                TopBottom
            }

            public Vector2 Pos;
            public Vector2 SumForces;
            public EType Type;
            public ETypeModifier TypeModifier;

            public GameObject()
            {
                Reset();
            }

            public virtual void Reset()
            {
                Pos.X = 0;
                Pos.Y = 0;
                SumForces = Vector2.Zero;

                Type = GameObject.EType.Unknown;
                TypeModifier = ETypeModifier.Unknown;
            }

            /// <summary>
            /// Offers this object's effect to every other active object in turn. The base
            /// ExertForceOnSingleObject does nothing, so only subclasses that override it exert
            /// force.
            /// </summary>
            public virtual void ExertForces(float deltaTime, GameTime time)
            {
                foreach (GameObject other in Get().ObjectList)
                {
                    if (other != this)
                    {
                        ExertForceOnSingleObject(other, deltaTime, time);
                    }
                }
            }

            public virtual void ExertForceOnSingleObject(GameObject other, float deltaTime, GameTime time)
            {
            }

            public virtual void Update(float deltaTime, GameTime time)
            {
            }

            /// <summary>
            /// Forces add up over the step; SphereObject.Update consumes them and clears the total.
            /// </summary>
            public virtual void ApplyForce(Vector2 newForce)
            {
                SumForces += newForce;
            }
        }

        public class SphereObject : GameObject
        {
            public float Mass;
            public float Radius;
            public float Speed;
            public float Damping;
            public float Gravity;
            public Vector2 Velocity;
            public float Lifespan;
            public float Health;
            public float HealCharge;

            public SphereObject()
            {
                Reset();
            }

            public override void Reset()
            {
                base.Reset();
                Mass = 1;
                Radius = 10;
                Speed = 5000;
                Damping = 0;
                Gravity = 0;
                Lifespan = 0;
                Health = 1;
                HealCharge = 0;

                Velocity = Vector2.Zero;
            }

            public override void ExertForceOnSingleObject(GameObject other, float deltaTime, GameTime time)
            {
                base.ExertForceOnSingleObject(other, deltaTime, time);
            }

            public override void Update(float deltaTime, GameTime time)
            {
                // Velocity is updated before position, then damped. With Damping 10 and a 1/60
                // step, the factor is 1 - 10/60 ≈ 0.833 per step, and Math.Max keeps the factor
                // from going negative on large steps.
                Velocity += SumForces * deltaTime / Mass;
                Pos += Velocity * deltaTime;
                Velocity *= Math.Max((1.0f - Damping * deltaTime), 0);
                // A ClampVelocity of zero or less turns the clamp off. Above the limit, velocity
                // loses ClampStrength·deltaTime of itself each step; with the defaults that is
                // 0.314/60, about 0.5% per step, which pulls speed back gradually rather than
                // capping it at once.
                if (Get().ClampVelocity > 0)
                {
                    if (Velocity.Length() > Get().ClampVelocity)
                    {
                        Velocity -= (Velocity * (Get().ClampStrength * deltaTime));
                    }
                }
                SumForces = Vector2.Zero;
                Lifespan += deltaTime;

                // HealCharge drifts towards +1 while the object is right of centre and towards -1
                // while it is left of centre. The offset divided by SeparationBuffer is limited to
                // ±1 and scaled by ChargeRate. With the defaults, a puck at X = 50 gains 0.5 per
                // second, and one at X = 300 gains the full 1 per second.
                float chargeChange = Pos.X / Get().SeparationBuffer;
                chargeChange = MathHelper.Clamp(chargeChange, -1, 1);
                chargeChange = chargeChange * Get().ChargeRate * deltaTime;
                HealCharge = MathHelper.Clamp(HealCharge + chargeChange, -1f, 1f);                
            }
        }

        /// <summary>
        /// A sphere that attracts the others while GravityOn is set; forces from other objects do
        /// not move it.
        /// </summary>
        public class Player : SphereObject
        {
            public bool PreviousGravity = false;
            public bool GravityOn;

            public Player()
            {
                Reset();
            }

            public override void Reset()
            {
                base.Reset();
                Mass = 1;
                Radius = 32;
                Speed = 5000;
                Damping = 10;
                Gravity = 500;

                Velocity = Vector2.Zero;
            }

            public override void ExertForceOnSingleObject(GameObject other, float deltaTime, GameTime time)
            {
                // Compares GravityOn with its value from the last call and sends start and end
                // notices to the renderer. Because this runs once per other object, the notice
                // goes out on the first call after GravityOn changes.
                if (GravityOn && !PreviousGravity)
                {
                    OrbitalRenderer.Get().NotifyGravityStart(this);
                }
                if (!GravityOn && PreviousGravity)
                {
                    OrbitalRenderer.Get().NotifyGravityEnd(this);
                }
                PreviousGravity = GravityOn;

                if (GravityOn)
                {
                    // difference points from the other object towards this player, so applying it
                    // to the other object pulls that object towards the player. The magnitude is
                    // Gravity, divided by the squared distance unless ConstantGravity is set.
                    Vector2 difference = Pos - other.Pos;
                    float distanceSquared = difference.LengthSquared();
                    Vector2 result = Vector2.Normalize(difference) * Gravity;
                    if (!Get().ConstantGravity)
                        result /= distanceSquared;
                    // With SeperateSides, a player cannot pull objects more than SeparationBuffer
                    // into the opponent's half. With the default buffer, the left player ignores
                    // anything with X > 100 and the right player anything with X < -100.
                    if (Get().SeperateSides)
                    {
                        if (
                            (TypeModifier == GameObject.ETypeModifier.Left && other.Pos.X > Get().SeparationBuffer)
                            || (TypeModifier == GameObject.ETypeModifier.Right && other.Pos.X < -Get().SeparationBuffer))
                        {
                            result = Vector2.Zero;
                        }                        
                    }

                    // Every other object receives the force. A wall only accumulates it, because
                    // HalfPlane never moves, and another player discards it.
                    other.ApplyForce(result);

                    if (other is SphereObject)
                    {
                        SphereObject satelite = other as SphereObject;
                        float orbitRadius = Get().GetOrbitRadius(this, satelite);
                        float orbit = difference.Length();
                        // The player heals when a sphere lies within one satellite radius of the
                        // orbit radius. The sphere must also carry charge from the opponent's
                        // half: positive HealCharge for the left player, negative for the right.
                        // Health rises by HealScalar per second, up to 1.
                        if (orbit <= orbitRadius + satelite.Radius && orbit >= orbitRadius - satelite.Radius)
                        {
                            if (
                                (TypeModifier == GameObject.ETypeModifier.Left && satelite.HealCharge > 0)
                                || (TypeModifier == GameObject.ETypeModifier.Right && satelite.HealCharge < 0))
                            {
                                OrbitalRenderer.Get().NotifyHeal(satelite.Pos, time);
                                Health = Math.Min(Health + Get().HealScalar * deltaTime, 1f);
                            }
                        }
                    }

                    // play sound
                    if (TypeModifier == ETypeModifier.Left)
                    {
                        TalmeLix.SoundManager.Get().PlaySound("gravity1b");
                    }
                    else
                    {
                        TalmeLix.SoundManager.Get().PlaySound("gravity2b");
                    }
                }

                base.ExertForceOnSingleObject(other, deltaTime, time);
            }

            public override void Update(float deltaTime, GameTime time)
            {
                // With SeperateSides, each player is held to its own half: a left player at or
                // past X = 0 is set back onto the line before it moves, and the same applies to
                // the right player from the other side.
                if (Get().SeperateSides)
                {
                    if ((TypeModifier == GameObject.ETypeModifier.Left && Pos.X >= 0) || (TypeModifier == GameObject.ETypeModifier.Right && Pos.X <= 0))
                        Pos.X = 0;
                }
                base.Update(deltaTime, time);
            }

            /// <summary>
            /// Left empty, so gravity from the other player never reaches SumForces. A player's
            /// motion can come only from direct changes to its Velocity or Pos.
            /// </summary>
            public override void ApplyForce(Vector2 newForce)
            {
                // player does not move due to gravity normally.
            }
        }

        // Invisible boundries
        public class HalfPlane : GameObject
        {
            /// <summary>
            /// The setter scales any non-zero vector to unit length, so assigning (0, 5) stores (0,
            /// 1), while a zero vector stays zero.
            /// </summary>
            private Vector2 Normal_;
            public Vector2 Normal
            {
                get { return Normal_; }
                set
                {
                    Normal_ = value;
                    if (Normal_.Length() != 0)
                        Normal_.Normalize();
                }
            }

            /// <summary>
            /// A freshly reset half-plane has a zero normal until one is assigned.
            /// </summary>
            public override void Reset()
            {
                base.Reset();
                Normal = Vector2.Zero;
            }
        }
    }
}
