// Stand-in for the PSM SDK's sound output (Sce.PlayStation.Core.Audio), which can't be had here.
// Nothing is heard: playing and stopping print a line naming the file, as "sound: play Explosion.wav".
using System;
using System.IO;

namespace Sce.PlayStation.Core.Audio
{
	public class Sound : IDisposable
	{
		public string FileName;

		public Sound(string FileName)
		{
			if (!File.Exists(FileName)) throw new FileNotFoundException("sound not found", FileName);
			this.FileName = FileName;
		}

		public SoundPlayer CreatePlayer() { return new SoundPlayer(this); }
		public void Dispose() { }
	}

	public class SoundPlayer : IDisposable
	{
		public float Volume = 1.0f;
		private Sound m_Sound;

		public SoundPlayer(Sound Sound) { m_Sound = Sound; }

		public void Play() { Console.WriteLine("sound: play " + Path.GetFileName(m_Sound.FileName)); }
		public void Dispose() { }
	}

	public class Bgm : IDisposable
	{
		public string FileName;

		public Bgm(string FileName)
		{
			if (!File.Exists(FileName)) throw new FileNotFoundException("music not found", FileName);
			this.FileName = FileName;
		}

		public BgmPlayer CreatePlayer() { return new BgmPlayer(this); }
		public void Dispose() { }
	}

	public class BgmPlayer : IDisposable
	{
		public bool Loop;
		private Bgm m_Bgm;

		public BgmPlayer(Bgm Bgm) { m_Bgm = Bgm; }

		public void Play() { Console.WriteLine("bgm: play " + Path.GetFileName(m_Bgm.FileName) + (Loop ? " (looping)" : "")); }
		public void Stop() { Console.WriteLine("bgm: stop " + Path.GetFileName(m_Bgm.FileName)); }
		public void Dispose() { }
	}
}
