using Sce.PlayStation.Core;

namespace Runner
{
	public class Particle
	{
		public Vector3		m_Position;
		public Vector3		m_Velocity;
		public Vector4		m_Color;
		public int			m_AliveTicks;

		// moves the particle while it is alive, returns true while it still is
		public bool	Update(
		){
			if(m_AliveTicks > 0){
				m_Position += m_Velocity;
				m_AliveTicks--;
			}

			// A particle reset with 3 ticks moves three times and returns true, true, then false.
			return (m_AliveTicks > 0);
		}

		public void	Reset(
			Vector3		Position,
			Vector3		Velocity,
			Vector4		Color,
			int			AliveTicks
		){
			m_Position = Position;
			m_Velocity = Velocity;
			m_Color = Color;
			m_AliveTicks = AliveTicks;
		}
	}
}
