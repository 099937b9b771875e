/*
 * Plays one looping background track, started as soon as the sheet is built, and keeps a list of
 * sound effects, each with its own player and volume; MakeTile creates and registers an effect and
 * LookUpTile finds it again by ID so PlaySound can be called on it.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Audio;

namespace SPEngine
{
	// a sound that can be looked up by its ID and played at its volume
	public class SPEAudioTile
	{
		public uint m_UID;
		public float m_Volume;
		public SoundPlayer m_Player;
		
		public void PlaySound()
		{
			m_Player.Volume = m_Volume;
			m_Player.Play();
		}
		
		public SPEAudioTile(Sound Sound, uint UID, float Volume)
		{
			m_Player = Sound.CreatePlayer();
			m_Volume = Volume;
			
			m_UID = UID;
		}
	}
	
	public class SPEAudioSheet
	{
		public Bgm m_BackGround;
		public BgmPlayer m_BackGroundMusic;
		public List<SPEAudioTile> m_AudioList = new List<SPEAudioTile>();
		
		public SPEAudioTile LookUpTile(uint ID)
		{
			// A linear scan that returns the first match, so a later tile that reuses a UID is
			// never found; null when none matches.
			for(int i = 0; i < m_AudioList.Count; ++i)
				if(m_AudioList[i].m_UID == ID) return m_AudioList[i];
			return null;
		}
		
		public SPEAudioTile MakeTile(Sound Sound, uint UID, float Volume)
		{
			SPEAudioTile p_Audio = new SPEAudioTile(Sound, UID, Volume);
			
			m_AudioList.Add(p_Audio);
			
			return p_Audio;
		}
		
		// loads the background music and starts it looping
		public SPEAudioSheet(String BackGroundPath)
		{
			m_BackGround = new Bgm(BackGroundPath);
			m_BackGroundMusic = m_BackGround.CreatePlayer();
			m_BackGroundMusic.Loop = true;
			m_BackGroundMusic.Play();
		}
	}
}
