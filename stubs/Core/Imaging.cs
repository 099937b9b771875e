// Stand-in for the PSM SDK's font engine and images (Sce.PlayStation.Core.Imaging), which can't be had here.
// Fonts are fixed-width, their metrics worked out from the size; images hold RGBA bytes; text is not drawn.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Imaging
{
	public enum FontAlias { System }
	public enum FontStyle { Regular }
	public enum ImageMode { Rgba }

	public struct ImageSize
	{
		public int Width;
		public int Height;

		public ImageSize(int Width, int Height)
		{
			this.Width = Width;
			this.Height = Height;
		}
	}

	public struct ImageColor
	{
		public int R, G, B, A;

		public ImageColor(int R, int G, int B, int A)
		{
			this.R = R;
			this.G = G;
			this.B = B;
			this.A = A;
		}
	}

	public struct ImagePosition
	{
		public int X, Y;

		public ImagePosition(int X, int Y)
		{
			this.X = X;
			this.Y = Y;
		}
	}

	public struct FontMetrics
	{
		public int Height;
	}

	public struct CharMetrics
	{
		public int HorizontalAdvance;
		public int HorizontalBearingX;
		public int HorizontalBearingY;
	}

	public class Font : IDisposable
	{
		public FontMetrics Metrics;
		public int Size;

		public Font(FontAlias Alias, int Size, FontStyle Style)
		{
			this.Size = Size;
			Metrics.Height = (Size * 5 + 3) / 4;
		}

		public Font(string FileName, int Size, FontStyle Style) : this(FontAlias.System, Size, Style)
		{
			if (!File.Exists(FileName)) throw new FileNotFoundException("font not found", FileName);
		}

		public CharMetrics[] GetTextMetrics(string Text)
		{
			CharMetrics[] Metrics = new CharMetrics[Text.Length];
			for (int i = 0; i < Text.Length; i++)
			{
				Metrics[i].HorizontalAdvance = Size * 3 / 5;
				Metrics[i].HorizontalBearingY = Size * 4 / 5;
			}
			return Metrics;
		}

		public void Dispose() { }
	}

	public class Image : IDisposable
	{
		public ImageSize Size;
		private byte[] m_Pixels;

		public Image(ImageMode Mode, ImageSize Size, ImageColor Color)
		{
			this.Size = Size;
			m_Pixels = new byte[Size.Width * Size.Height * 4];
			for (int i = 0; i < m_Pixels.Length; i += 4)
			{
				m_Pixels[i] = (byte)Color.R;
				m_Pixels[i + 1] = (byte)Color.G;
				m_Pixels[i + 2] = (byte)Color.B;
				m_Pixels[i + 3] = (byte)Color.A;
			}
		}

		public void DrawText(string Text, ImageColor Color, Font Font, ImagePosition Position) { }

		public byte[] ToBuffer() { return (byte[])m_Pixels.Clone(); }

		public void Dispose() { m_Pixels = null; }
	}
}
