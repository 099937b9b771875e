/*
 * Holds the per-glyph texture rectangles and metrics that SPEFont builds, and draws strings into
 * an SPEMesh by handing each glyph to the mesh and advancing a pen position. SPEFontFamily chooses
 * between a font file and a built-in alias when SPEFont asks for a Font.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace SPEngine
{
	public class SPEGlyph
	{
		public Vector4	m_TexCoord;		//texture coordinates (x, y) top Left corner of glyph AND (z, w) representing width/height as texture coordinates
		public Vector2	m_Advance;		//advancement (dx, dy) from end of glyph to start of next glyph
		public Vector2	m_Size;			//size of the glyph in pixel units
		public Vector2	m_Offset;		//horizontal bearing

		/// <summary>
		/// Each corner is the origin (X, Y) plus some of the extents (Z, W), all in texture space.
		/// </summary>
		public Vector2 TopLeft		{ get { return m_TexCoord.Xy; } }
		public Vector2 TopRight		{ get { return m_TexCoord.Xy + new Vector2(m_TexCoord.Z, 0.0f); } }
		public Vector2 BottomLeft	{ get { return m_TexCoord.Xy + new Vector2(0.0f, m_TexCoord.W); } }
		public Vector2 BottomRight	{ get { return m_TexCoord.Xy + m_TexCoord.Zw; } }
		
		
		public SPEGlyph(Vector4 TexCoord, Vector2 Advance, Vector2 Size, Vector2 Offset)
		{
			m_TexCoord		= TexCoord;
			m_Advance		= Advance;
			m_Size			= Size;
			m_Offset		= Offset;
		}
	}
	
	
	public class SPEFontFamily
	{
		public FontAlias		m_FontAlias;
		public String			m_FontPath;
		
		public Font	CreateFont(int Size, FontStyle Style)
		{
			// A path set by the string constructor comes first; the alias constructor leaves the
			// path null.
			if(m_FontPath != null)
				return new Font(m_FontPath, Size, Style);
			else
				return new Font(m_FontAlias, Size, Style);
		}
		
		public SPEFontFamily(String FontPath)
		{
			m_FontPath	= FontPath;
		}

		public SPEFontFamily(FontAlias Alias)
		{
			m_FontAlias	= Alias;
		}
	}
	
	
	public class SPEGlyphTable
	{
		public int							m_ID;
		public Texture2D					m_Texture;
		public SPEGlyph	[]					m_GlyphTable;
		public int							m_Size;
		public FontStyle					m_Style;
		public int							m_MaxHeight;
		
		/// <summary>
		/// Returns the size of the drawn block measured from the floored start: the width is the
		/// farthest X reached, and the height is m_MaxHeight per line, so with m_MaxHeight 20 the
		/// text "ab\nc" is 40 high.
		/// </summary>
		public Vector2 DrawText(SPEMesh Msh, Vector2 Position, Vector4 Color, string Text, int GlyphStart)
		{
			Position.X		= FMath.Floor(Position.X);
			Position.Y		= FMath.Floor(Position.Y);
			
			Vector2	CurrPos	= Position;
			Vector2 Biggest	= Position;	Biggest.Y += m_MaxHeight;
			
			int		FontCharacterVertexCount	= Msh.FontCharacterVertexCount();
			int		CurrentVertexCount			= Msh.GetCurrentVertexCount();
			int		MaxVertexCount				= Msh.GetMaxVertexCount();
			// Stops once the mesh has no room for another character's vertices, so long text is
			// cut short instead of overflowing.
			for(int ixText = 0; ixText < Text.Length && CurrentVertexCount + FontCharacterVertexCount <= MaxVertexCount; ixText++)
			{
				// Line feed
				if(Text[ixText] == '\n')
				{
					CurrPos.X	= Position.X;
					CurrPos.Y	+= m_MaxHeight;
					Biggest.Y	+= m_MaxHeight;
				}
				else
                {
					// Characters outside the table are skipped and do not move the pen.
					if(Text[ixText] < GlyphStart || Text[ixText] >= GlyphStart+m_GlyphTable.Length) continue;
				
					SPEGlyph Glyph		= m_GlyphTable[Text[ixText] - GlyphStart];
					CurrentVertexCount	= Msh.WriteFontCharacter(this, CurrentVertexCount, Glyph, CurrPos, Color);
					
					CurrPos.X			+= Glyph.m_Advance.X;
					Biggest.X			= (CurrPos.X > Biggest.X ? CurrPos.X : Biggest.X);
				}
			}
			
			// The running count goes back to the mesh, where this method reads it at the start, so
			// a later call continues after these glyphs.
			Msh.SetCurrVertexCount(CurrentVertexCount);
			
			return Biggest - Position;
		}
		
		public SPEGlyphTable(int ID, Texture2D Texture, int GlyphLength, int Size, FontStyle Style, int MaxHeight)
		{
			m_ID		= ID;
			m_Texture	= Texture;
			m_GlyphTable= new SPEGlyph[GlyphLength];
			m_Size			= Size;
			m_Style			= Style;
			m_MaxHeight		= MaxHeight;
		}
		
		~SPEGlyphTable()
		{
			m_Texture.Dispose();
		}
	}
}
