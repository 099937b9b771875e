/*
 * Renders a character set with a platform Font into an RGBA image 512 pixels wide, packing glyphs
 * in rows. It uploads the image as a Texture2D and records each glyph's texture rectangle and
 * metrics in an SPEGlyphTable, which is kept in m_GlyphTables. MakeTable makes two passes with the
 * same row-wrapping rule: the first measures the height needed, and the second draws the glyphs
 * and records them.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace SPEngine
{
	public class SPEFont
	{
		public int								m_ID;
		public SPEFontFamily					m_FontFamily;
		public List<SPEGlyphTable>				m_GlyphTables;
		public string							m_CharTable;

		/// <summary>
		/// Holds codes 32 to 126 in order; DrawText indexes glyphs as the character minus the first
		/// character, so any char table must run without gaps like this one.
		/// </summary>
		public const	string					AsciiCharSet		= " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
		public const	int						TextureWidth		= 512;
		
		public SPEFont(int ID, SPEFontFamily FontFamily, string CharTable)
		{
			m_ID			= ID;
			m_FontFamily	= FontFamily;
			m_CharTable		= CharTable;
			m_GlyphTables	= new List<SPEGlyphTable>();
		}
		
		public SPEGlyphTable MakeTable(int ID, int Size, FontStyle Style)
		{
			CharMetrics	[]		CharMetrics;
			Vector2					CurrentPosition	= Vector2.Zero;
			int						TextureHeight;
			SPEGlyphTable			NewTable;
			Image					DrawBuffer;
			
			Font	MyFont						= m_FontFamily.CreateFont(Size, Style);
			CharMetrics						= MyFont.GetTextMetrics(m_CharTable);
			
			//=====	Set Atlas Height	=====
			for(int ixChar = 0; ixChar < m_CharTable.Length; ixChar++)
			{
				// Wrap when the glyph would reach the right edge: at X = 500, an advance of 12
				// gives 512, so the glyph starts a new row.
				bool CantWriteThisLetter	= (CurrentPosition.X + CharMetrics[ixChar].HorizontalAdvance >= TextureWidth);
				if(CantWriteThisLetter)
				{
					CurrentPosition.X		= 0.0f;
					CurrentPosition.Y		+= MyFont.Metrics.Height;
				}
				CurrentPosition.X			+= CharMetrics[ixChar].HorizontalAdvance;
			}
			// Y is the top of the last row, so adding one row height gives the total; the loop
			// below rounds it up to a power of two, so 300 becomes 512.
			CurrentPosition.Y				+= MyFont.Metrics.Height;
			TextureHeight					= 1;
			
			while(TextureHeight < CurrentPosition.Y)
			{
				TextureHeight				*= 2;
			}
			
			//=====	A Font Has Been Made	=====
			NewTable						= new SPEGlyphTable(ID, null, m_CharTable.Length, Size, Style, MyFont.Metrics.Height);
			DrawBuffer						= new Image(ImageMode.Rgba, new ImageSize(TextureWidth, TextureHeight), new ImageColor(0, 0, 0, 0));
			CurrentPosition					= Vector2.Zero;
			
			
			for(int ixChar = 0; ixChar < m_CharTable.Length; ixChar++)
			{
				bool CantWriteThisLetter	= (CurrentPosition.X + CharMetrics[ixChar].HorizontalAdvance >= TextureWidth);
				if(CantWriteThisLetter)
				{
					CurrentPosition.X		= 0.0f;
					CurrentPosition.Y		+= MyFont.Metrics.Height;
				}
				// Texture coordinates are divided by the atlas size; advance and size both hold
				// the glyph's advance and the font's line height.
				NewTable.m_GlyphTable[ixChar]	= new SPEGlyph(
					new Vector4(CurrentPosition.X / TextureWidth,
					            CurrentPosition.Y / TextureHeight,
								(float)CharMetrics[ixChar].HorizontalAdvance / TextureWidth,
					            (float)MyFont.Metrics.Height / TextureHeight),
					new Vector2(CharMetrics[ixChar].HorizontalAdvance, MyFont.Metrics.Height),
					new Vector2(CharMetrics[ixChar].HorizontalAdvance, MyFont.Metrics.Height),
					new Vector2(CharMetrics[ixChar].HorizontalBearingX, CharMetrics[ixChar].HorizontalBearingY)
					);
				DrawBuffer.DrawText(m_CharTable[ixChar].ToString(), new ImageColor(255, 255, 255, 255), MyFont, new ImagePosition((int)CurrentPosition.X, (int)CurrentPosition.Y));
				CurrentPosition.X			+= CharMetrics[ixChar].HorizontalAdvance;
			}
			
			NewTable.m_Texture				= new Texture2D(DrawBuffer.Size.Width, DrawBuffer.Size.Height, false, PixelFormat.Rgba);
			NewTable.m_Texture.SetPixels(0, DrawBuffer.ToBuffer());
			
			DrawBuffer.Dispose();
			MyFont.Dispose();
			
			m_GlyphTables.Add(NewTable);
			return NewTable;
		}
		
		/// <summary>
		/// Linear search; returns the first table with a matching ID, or null.
		/// </summary>
		public SPEGlyphTable LookUpTable(int ID)
		{
			for(int i = 0; i < m_GlyphTables.Count; i++)
			{
				if(m_GlyphTables[i].m_ID == ID)	return m_GlyphTables[i];
			}
			
			return null;
		}
		
		/// <summary>
		/// The code of the first character, which DrawText takes as GlyphStart; the table needs at
		/// least one character.
		/// </summary>
		public int GetFirstGlyph()
		{
			return m_CharTable[0];
		}
	}
}
