using System.Diagnostics;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace NeoSnake
{
	// The platform code is split into 2ms, because I want to
	// base it on the built in stopwatch class
	// however this may not be available in other versions of 
	// windows phone (7) as well as Apple's platform
	// in which case this will be edited to hold supplementary
	// code to determine the tick count etc
	public class SPETimer
	{
		private long m_PrevTick;
		private long m_DeltaTicks;
		
		public long m_Frequency;
		
		public SPETimerFlag m_Flag;
		
		// platform specific code begin
		public static long GetCurrent(Stopwatch Stop)
		{
			return Stop.ElapsedTicks;
		}
		
		public static long GetResolution()
		{
			return Stopwatch.Frequency;
		}
		// platform specific code end
		
		public static long MakeFrequency(float Seconds, long Resolution)
		{
			return (long)(Resolution * Seconds);
		}
		
		public static float MakeTime(long Ticks, long Resolution)
		{
			return ((float)Ticks / Resolution);
		}
		
		public void Play(long Current)
		{
			m_Flag |= SPETimerFlag.Running;
			m_PrevTick = Current;
		}
		
		public void Stop()
		{
			m_Flag &= ~SPETimerFlag.Running;
		}
		
		// resets but leave state as is
		public void ForceReset(long Current)
		{
			m_Flag &= SPETimerFlag.Running;
			m_PrevTick = Current;
			m_DeltaTicks = 0;
		}
		
		// Reset
		public void Reset()
		{
			// clear everything but our playstate which is player controlled
			m_Flag &= SPETimerFlag.Running;
			
			m_DeltaTicks = (m_DeltaTicks >= m_Frequency) ? m_DeltaTicks - m_Frequency : 0;
		}
		
		// Update
		public void Update(long Current)
		{
			// don't update if not playing
			if((m_Flag & SPETimerFlag.Running) == 0) return;
			
			m_DeltaTicks += ((Current >= m_PrevTick) ? Current - m_PrevTick : 0);
			m_PrevTick = Current;
			
			if(m_DeltaTicks >= m_Frequency) m_Flag |= SPETimerFlag.Finished;
		}
		
		// Get functions
		public long GetTimeLeft()
		{
			return m_Frequency - m_DeltaTicks;
		}
		
		public bool Finished()
		{
			return (m_Flag & SPETimerFlag.Finished) != 0;
		}
		
		public SPETimer(long Frequency, long Current, SPETimerFlag Flag)
		{
			m_Frequency = Frequency;
			m_PrevTick = Current;
			m_Flag = Flag;
		}
	}
	
	public enum SPETimerFlag
	{
		None = 0,
		Running = (1 << 0),
		Finished = (1 << 1),
	}
}
