// Stand-in for the PSM SDK's renderer (Sce.PlayStation.Core.Graphics), which can't be had here.
// It draws nothing: it keeps what it is handed, counts the draw calls and vertices of each frame,
// waits out each frame as the 60 Hz display would and prints a line once a second.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Sce.PlayStation.Core.Graphics
{
	[Flags]
	public enum EnableMode { None = 0, Blend = 1, DepthTest = 2, CullFace = 4 }
	public enum BlendFuncMode { Add }
	public enum BlendFuncFactor { SrcAlpha, OneMinusSrcAlpha }
	public enum DepthFuncMode { LEqual }
	public enum ClearMask { Color = 1, Depth = 2, ColorDepthBuffer = 3 }
	public enum DrawMode { Triangles }
	public enum VertexFormat { Float2, Float3, Float4 }
	public enum PixelFormat { Rgba }

	public class ImageRect
	{
		public int Width;
		public int Height;
	}

	public class GraphicsContext
	{
		public ImageRect Screen = new ImageRect { Width = 960, Height = 544 };

		private Stopwatch m_Clock = Stopwatch.StartNew();
		private long m_Frame;
		private long m_NextPrint = 1000;
		private int m_DrawCalls;
		private int m_Vertices;

		/// <summary>
		/// These setters keep no state and check nothing in this stub, while the SDK's
		/// GraphicsContext applies them to the renderer.
		/// </summary>
		public void Enable(EnableMode Mode) { }
		public void SetBlendFunc(BlendFuncMode Mode, BlendFuncFactor Source, BlendFuncFactor Destination) { }
		public void SetDepthFunc(DepthFuncMode Mode, bool Write) { }
		public void Clear(ClearMask Mask) { }
		public void SetVertexBuffer(int Index, VertexBuffer Buffer) { }
		public void SetShaderProgram(ShaderProgram Program) { }
		public void SetTexture(int Index, Texture2D Texture) { }

		public void DrawArrays(DrawMode Mode, int First, int Count)
		{
			m_DrawCalls++;
			m_Vertices += Count;
		}

		public void SwapBuffers()
		{
			m_Frame++;
			long Wait = m_Frame * 1000 / 60 - m_Clock.ElapsedMilliseconds;
			if (Wait > 0) Thread.Sleep((int)Wait);

			if (m_Clock.ElapsedMilliseconds >= m_NextPrint)
			{
				Console.WriteLine("frame " + m_Frame + ": " + m_DrawCalls + " draw calls, " + m_Vertices + " vertices");
				m_NextPrint += 1000;
			}
			m_DrawCalls = 0;
			m_Vertices = 0;
		}
	}

	public class VertexBuffer : IDisposable
	{
		public int VertexCount;
		public VertexFormat[] Formats;
		public Array Vertices;

		public VertexBuffer(int VertexCount, params VertexFormat[] Formats)
		{
			this.VertexCount = VertexCount;
			this.Formats = Formats;
		}

		public void SetVertices(Array Source, int To, int From, int Count)
		{
			if (Vertices == null) Vertices = Array.CreateInstance(Source.GetType().GetElementType(), VertexCount);
			Array.Copy(Source, From, Vertices, To, Count);
		}

		public void Dispose() { Vertices = null; }
	}

	public class Texture2D : IDisposable
	{
		public int Width;
		public int Height;
		public byte[] Pixels;

		// reads a PNG file: its size stands in the IHDR chunk, big-endian, at bytes 16 and 20
		public Texture2D(string FileName, bool Mipmap)
		{
			// Only the size is read and Pixels stays null, unlike the SDK, which decodes the image
			// into the texture.
			byte[] Data = File.ReadAllBytes(FileName);
			Width = Data[16] << 24 | Data[17] << 16 | Data[18] << 8 | Data[19];
			Height = Data[20] << 24 | Data[21] << 16 | Data[22] << 8 | Data[23];
		}

		public Texture2D(int Width, int Height, bool Mipmap, PixelFormat Format)
		{
			this.Width = Width;
			this.Height = Height;
		}

		public void SetPixels(int Level, byte[] Pixels) { this.Pixels = Pixels; }
		public void Dispose() { Pixels = null; }
	}

	public class ShaderProgram : IDisposable
	{
		public string VertexSource;
		public string FragmentSource;
		public Matrix4[] Uniforms = new Matrix4[4];

		public ShaderProgram(string VertexFileName, string FragmentFileName)
		{
			VertexSource = File.ReadAllText(VertexFileName);
			FragmentSource = File.ReadAllText(FragmentFileName);
		}

		public void SetUniformValue(int Index, ref Matrix4 Value) { Uniforms[Index] = Value; }
		public void Dispose() { }
	}
}
