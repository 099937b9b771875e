/*
 * Runs a fixed-capacity particle pool. The emitter spawns particles with a random position,
 * direction, speed, color and lifetime drawn from its configured ranges. Each Update advances
 * every live particle and removes the expired ones. Live particles always sit in the first
 * m_ActiveCount slots of m_Particles, so callers can read that prefix after Update.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace NeoSnake
{
    public struct SPEParticle
    {
        public Vector3 m_Position;
        public Vector3 m_Velocity;
        public Vector4 m_Color;
        public int m_AliveTicks;

        /// <summary>
        /// Moves the particle by one velocity step, then compares the lifetime before decrementing
        /// it. With AliveTicks 2 the calls return false, false, true, so a particle lasts
        /// AliveTicks + 1 updates.
        /// </summary>
        public bool Update()
        {
            m_Position += m_Velocity;
            return m_AliveTicks-- <= 0;
        }

        public SPEParticle(Vector3 Position, Vector3 Velocity, Vector4 Color, int AliveTicks)
        {
            m_Position = Position;
            m_Velocity = Velocity;
            m_Color = Color;
            m_AliveTicks = AliveTicks;
        }
    }

	public class SPEParticleEmitter
	{
        public SPEParticle[] m_Particles;

        public Vector4 m_MinParticleColor;
        public Vector4 m_MaxParticleColor;

        public Vector3 m_Position;

        public Vector3 m_SpawnBoxSize;

        public Vector2 m_MinTheta;
        public Vector2 m_MaxTheta;

        public Vector2 m_MinMaxVelocity;

        public int m_MinAlive;
        public int m_MaxAlive;

        public int m_SpawnRate;
        public int m_SpawnTick;

        public int m_ActiveCount;

        public int Update(Random Rand)
        {
            m_SpawnTick++;
            if (m_SpawnTick >= m_SpawnRate)
            {
                // The tick is reduced only when a slot was free. A full pool therefore keeps the
                // counter at or above the rate and spawns on the first update after a slot frees.
                // At most one particle is spawned per Update.
                if(SpawnParticle(Rand))
                    m_SpawnTick -= m_SpawnRate;
            }

            // Update Alive Particle
            for (int i = 0; i < m_ActiveCount; i++ )
            {
                // Swap-remove: the last live particle moves into the dead slot, and i steps back
                // so the moved particle is still updated in this pass. Particle order is not kept.
                if (m_Particles[i].Update())
                {
                    // Dead - Lifetime reached
                    m_Particles[i--] = m_Particles[--m_ActiveCount];
                }
            }

            return m_ActiveCount;
        }

        /// <summary>
        /// Returns false without drawing any random numbers when the pool is full. Random.Next
        /// excludes its upper bound, so lifetimes run from m_MinAlive to m_MaxAlive - 1.
        /// </summary>
        public bool SpawnParticle(Random Rand)
        {
            // Cancel if reached max capacity
            if (m_ActiveCount >= m_Particles.Length)
                return false;

            // Position
            Vector3 Pos = m_Position - m_SpawnBoxSize * 0.5f + new Vector3((float)Rand.NextDouble(), (float)Rand.NextDouble(), (float)Rand.NextDouble()) * (m_SpawnBoxSize);

            // Angle
            Vector2 Angle = m_MinTheta + new Vector2((float)Rand.NextDouble(), (float)Rand.NextDouble()) * (m_MaxTheta - m_MinTheta);

            // Vector2.Rotation gives the unit vector (cos, sin) of each angle. X turns the heading
            // in the XY plane and Y tilts it toward Z, so the velocity (cosX·cosY, sinX·cosY,
            // sinY) times the speed has length Velocity.
            Vector2 Forward = Vector2.Rotation(Angle.X);
            Vector2 Up = Vector2.Rotation(Angle.Y);

            // Velocity
            float Velocity = m_MinMaxVelocity.X + (float)Rand.NextDouble() * (m_MinMaxVelocity.Y - m_MinMaxVelocity.X);

            // Color
            Vector4 Color = m_MinParticleColor + new Vector4((float)Rand.NextDouble(), (float)Rand.NextDouble(), (float)Rand.NextDouble(), (float)Rand.NextDouble()) * (m_MaxParticleColor - m_MinParticleColor);

            // Spawn
            m_Particles[m_ActiveCount++] = new SPEParticle(Pos,
                                                           new Vector3(Forward.X * Up.X, Forward.Y * Up.X, Up.Y) * Velocity,
                                                           Color,
                                                           Rand.Next(m_MinAlive, m_MaxAlive));

            return true;
        }

        /// <summary>
        /// Requests beyond the free capacity are dropped silently.
        /// </summary>
        public void SpawnParticles(int Particles, Random Rand)
        {
            for (int i = 0; i < Particles; i++)
                SpawnParticle(Rand);
        }

        public SPEParticleEmitter(int MaxParticleCount, Vector3 Position, Vector3 SpawnBox, Vector2 MinTheta, Vector2 MaxTheta, Vector2 Velocity, Vector4 MinColor, Vector4 MaxColor, int SpawnRate, int MinAlive, int MaxAlive)
        {
            m_Particles = new SPEParticle[MaxParticleCount];

            m_Position = Position;

            m_SpawnBoxSize = SpawnBox;

            m_MinTheta = MinTheta;
            m_MaxTheta = MaxTheta;

            m_MinMaxVelocity = Velocity;

            m_SpawnRate = SpawnRate;

            m_MinAlive = MinAlive;
            m_MaxAlive = MaxAlive;

            m_MinParticleColor = MinColor;
            m_MaxParticleColor = MaxColor;
        }
	}
}
