/*
 * Keeps a descending list of at most six name-and-score entries, loaded from and saved to a text
 * file with one "Name Score" line per entry. InsertScore keeps both the order and the size cap, so
 * DeSerialize and ResetScores build the list through it. When the file yields no entries,
 * ResetScores fills the table with random entries and saves them.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using System.IO;

namespace Seeker
{
	public class SPEScore
	{
		public string	m_Name;
		public int		m_Score;
		
		public SPEScore(string Name, int Score)
		{
			m_Name		= Name;
			m_Score		= Score;
		}
	}
	
	public class SPEHiScoreTable
	{
		public const int			MaxScores		= 6;
		
		/// <summary>
		/// Capacity is one over the cap because InsertScore briefly holds the extra entry before
		/// trimming it.
		/// </summary>
		public System.Collections.Generic.List<SPEScore>	m_ScoreList		= new System.Collections.Generic.List<SPEScore>(MaxScores + 1);
		public string				m_FilePath;
		public int					m_MinScore;
		public int					m_MaxScore;
		
		public SPEHiScoreTable(string Path, int MinScore, int MaxScore)
		{
			m_FilePath		= Path;
			m_MinScore		= MinScore;
			m_MaxScore		= MaxScore;
		}
		
		public static SPEHiScoreTable DeSerialize(string FilePath, Random Rand, int MinScore, int MaxScore)
		{
			SPEHiScoreTable	Out		= new SPEHiScoreTable(FilePath, MinScore, MaxScore);
			string			Data	= "";
			
			if(File.Exists(FilePath))
			{
				FileStream		Stream		= File.OpenRead(FilePath);
				StreamReader	Reader		= new StreamReader(Stream);
			
				Data	= Reader.ReadToEnd();
			
				Reader.Close();
				Stream.Close();
			}
			
			// Each line is split on spaces, so a name containing a space does not read back, and
			// its line is dropped.
			string	[]	Lines			= Data.Split('\n');
			foreach(string Slice in Lines)
			{
				string	[]	NameScore	= Slice.Split(' ');
				int			Score;
				
				// Name Score; a line cut short, as by an interrupted save, is passed over
				if(NameScore.Length > 1 && Int32.TryParse(NameScore[1], out Score))
					Out.InsertScore(new SPEScore(NameScore[0], Score));
			}
			
			// no file, or nothing could be read from it: a new table
			if(Out.m_ScoreList.Count == 0)
				Out.ResetScores(Rand);
			
			return Out;
		}
		
		public void ResetScores(Random Rand)
		{
			string	[]	Names		= {
				"Alder", "Brook", "Cedar", "Dune", "Ember", "Fern", "Gale", "Heath", "Iris", "Juniper", "Kestrel", "Lark", "Moss", "Nettle", "Onyx", "Quill", "Rowan", "Sage", "Thistle",
				// MLP names
				"Twilight", "Applejack", "Fluttershy", "Pinkie", "Rarity",
			};
			
			m_ScoreList.Clear();
			for(int i = 0; i < MaxScores; i++)
				InsertScore(new SPEScore(Names[Rand.Next(Names.Length)], Rand.Next(m_MinScore, m_MaxScore)));
			
			Save();
		}
		
		public string Serialize(int Offset, int Count)
		{
			string	Output	= "";
			
			// Top is clamped to the list size, so with six scores, Offset 4 and Count 5 give
			// entries 4 and 5; entries are joined by newlines with none at the end.
			int		Top		= Offset + Count > m_ScoreList.Count ? m_ScoreList.Count : Offset + Count;
			for(int iScore = Offset; iScore < Top; iScore++)
				Output		= Output + (iScore > Offset ? "\n" : "") + m_ScoreList[iScore].m_Name + " " + m_ScoreList[iScore].m_Score;
			
			return Output;
		}
		
		public string Serialize()
		{
			return Serialize(0, m_ScoreList.Count);
		}
		
		public bool Save()
		{
			// The file is overwritten; any exception gives false and is not rethrown.
			try
			{
				StreamWriter	Writer	= System.IO.File.CreateText(m_FilePath);
				Writer.Write(Serialize());
				Writer.Close();
				
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Swaps any later, higher score forward, sorting the list in descending order; InsertScore
		/// already keeps this order, so this matters only when scores are changed in place.
		/// </summary>
		public void ReBuildScoreList()
		{
			for(int iTopScore = 0; iTopScore < m_ScoreList.Count; iTopScore++)
			{
				for(int iCurrScore = iTopScore + 1; iCurrScore < m_ScoreList.Count; iCurrScore++)
				{
					if(m_ScoreList[iCurrScore].m_Score > m_ScoreList[iTopScore].m_Score)
					{
						SPEScore	Temp				= m_ScoreList[iTopScore];
						m_ScoreList[iTopScore]		= m_ScoreList[iCurrScore];
						m_ScoreList[iCurrScore]		= Temp;
					}
				}
			}
		}
		
		public bool InsertScore(SPEScore S)
		{
			int	iScore = 0;
			for(; iScore < m_ScoreList.Count; iScore++)
			{
				// Insert before the first strictly lower score, so a tie lands after the existing
				// equal entries.
				if(m_ScoreList[iScore].m_Score < S.m_Score)
				{
					m_ScoreList.Insert(iScore, S);
					
					if(m_ScoreList.Count > MaxScores)
						m_ScoreList.RemoveAt(m_ScoreList.Count - 1);
					
					return true;
				}
			}
			
			// Returns false only when the score went to the end of a full table and was trimmed
			// off: a new 50 against a full table whose lowest score is 50 gives false.
			m_ScoreList.Add(S);
			if(m_ScoreList.Count > MaxScores)
			{
				m_ScoreList.RemoveAt(m_ScoreList.Count - 1);
				return false;
			}
			return true;
		}
	}
}
