/*
 * Fixed pool of particles that burst from one point and are drawn as camera-facing quads. The
 * constructor allocates the pool once. Reset relaunches every particle from a position with a
 * random direction, speed, colour and lifetime; Update advances each one; and UpdateRender writes
 * six vertices (two triangles) for each live particle into a mesh, stopping when the mesh has no
 * quad space left.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using SPEngine;

namespace Runner
{
	public class ParticleEmitter 
	{
		public const int 	MinAliveTime = 30;
		public const int 	MaxAliveTime = 60;
		public const float	MinVelocity = 0.01f;
		public const float 	MaxVelocity = 0.1f;
		/// <summary>
		/// Half-width of a particle quad: corners sit at ±0.05 along the camera's axes, so each
		/// quad is 0.1 across.
		/// </summary>
		public const float	ParticleSize = 0.05f;
		
		public Particle[]		m_Particles;
		
		public SPESpriteTile	m_ParticleTile;
		
		/// <summary>
		/// Returns how many particles' own Update returned true.
		/// </summary>
		public int	Update(
		){
			int Count = 0;
			
			for (int i = 0; i < m_Particles.Length; i++) {
				Count += m_Particles[i].Update() ? 1 : 0;
			}
		
			return (Count);
		}
		
		public int	UpdateRender(
			SPEMesh<SPEVertex_Simple>	M,
			SPECamera					Cam
		){
			int 		Count = 0;
			// The inverted view matrix is camera-to-world, so its X and Y columns are the camera's
			// right and up directions in world space, which keep each quad facing the camera.
			Matrix4		V = Cam.m_View.Inverse();
		
			for (int i = 0; i < m_Particles.Length; i++) {
				if(m_Particles[i].m_AliveTicks > 0){
					int BufferIndex = M.GetNextQuadBuffer();
					// -1 means the mesh has no free quad; the loop stops and the count covers only
					// particles already written.
					if(BufferIndex == -1) break;
					
					// The six vertices form triangles BottomLeft–TopRight–TopLeft and
					// BottomLeft–BottomRight–TopRight, sharing the BottomLeft–TopRight diagonal.
					SPEVertex_Simple.SetBufferPoint(
						M,
						BufferIndex++,
						m_Particles[i].m_Position - V.ColumnY.Xyz * ParticleSize - V.ColumnX.Xyz * ParticleSize,
						m_Particles[i].m_Color,
						m_ParticleTile.BottomLeft
					);
					
					SPEVertex_Simple.SetBufferPoint(
						M,
						BufferIndex++,
						m_Particles[i].m_Position + V.ColumnY.Xyz * ParticleSize + V.ColumnX.Xyz * ParticleSize,
						m_Particles[i].m_Color,
						m_ParticleTile.TopRight
					);
					
					SPEVertex_Simple.SetBufferPoint(
						M,
						BufferIndex++,
						m_Particles[i].m_Position + V.ColumnY.Xyz * ParticleSize - V.ColumnX.Xyz * ParticleSize,
						m_Particles[i].m_Color,
						m_ParticleTile.TopLeft
					);
					
					SPEVertex_Simple.SetBufferPoint(
						M,
						BufferIndex++,
						m_Particles[i].m_Position - V.ColumnY.Xyz * ParticleSize - V.ColumnX.Xyz * ParticleSize,
						m_Particles[i].m_Color,
						m_ParticleTile.BottomLeft
					);
					
					SPEVertex_Simple.SetBufferPoint(
						M,
						BufferIndex++,
						m_Particles[i].m_Position - V.ColumnY.Xyz * ParticleSize + V.ColumnX.Xyz * ParticleSize,
						m_Particles[i].m_Color,
						m_ParticleTile.BottomRight
					);
					
					SPEVertex_Simple.SetBufferPoint(
						M,
						BufferIndex++,
						m_Particles[i].m_Position + V.ColumnY.Xyz * ParticleSize + V.ColumnX.Xyz * ParticleSize,
						m_Particles[i].m_Color,
						m_ParticleTile.TopRight
					);
					
					Count++;
				}
			}
		
			return (Count);
		}
		
		public void	Reset(
			Vector3		Position
		){
			float HalfPI = FMath.PI / 2.0f;
		
			for (int i = 0; i < m_Particles.Length; i++) {
				// Theta and Phi each span -π/2 to π/2, so cos(Theta) and cos(Phi) are never
				// negative and the velocity's X never is either: directions fill the hemisphere
				// facing +X, e.g. Theta = Phi = 0 gives (1, 0, 0).
				float Theta = -HalfPI + (float) AppMain.m_Randomizer.NextDouble() * FMath.PI; // y
				float Phi = -HalfPI + (float) AppMain.m_Randomizer.NextDouble() * FMath.PI; // z
			
				float XZPlane = FMath.Cos(Phi);
				
				// The direction is a unit vector, scaled by a speed between MinVelocity and
				// MaxVelocity.
				Vector3	Velocity = new Vector3(
					FMath.Cos(Theta) * XZPlane,
					FMath.Sin(Phi),
					FMath.Sin(Theta) * XZPlane
				)
				* ( MinVelocity  + (float) AppMain.m_Randomizer.NextDouble() * (MaxVelocity - MinVelocity) );
			
				m_Particles[i].Reset(
					Position,
					Velocity,
					AppMain.m_ColorTable.SelectRandomColor(AppMain.m_Randomizer),
					AppMain.m_Randomizer.Next(MinAliveTime, MaxAliveTime)
				);
			}
		}
		
		public ParticleEmitter(
			int				MaxParticles,
			SPESpriteTile	ParticleTile
		)
		{
			// The pool size is fixed here; Reset reuses these Particle objects rather than
			// allocating.
			m_Particles = new Particle[MaxParticles];
			
			for (int i = 0; i < m_Particles.Length; i++) {
				m_Particles[i] = new Particle();
			}
			
			m_ParticleTile = ParticleTile;
		}
	}
}
