using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using SPEngine;

namespace Runner
{
	public class GameSceneManager : SPESceneManager
	{
		public const int			ShipVertices			= 256;
		/// <summary>
		/// 256 characters of six vertices each, two triangles per quad.
		/// </summary>
		public const int			TextVertices			= 256 * 6;

		// scene 1, the world: every tile of the tube a block (24 vertices each), the ship and the particles' quads
		public const int			WorldVertices			= (Game.TilesDeep - 1) * Game.TilesWide * 24 + ShipVertices + Game.MaxJumpCounter * 6;

		public ShaderProgram		m_Shader;
		public Matrix4				m_ScreenMatrix;

		// hand-overs of scene 1 since the last reset (a new run resets it)
		public int					m_UpdateCount			= 0;

		/// <summary>
		/// Counting here, after the base hand-over, lets Render tell whether scene 1 has ever been
		/// filled.
		/// </summary>
		public override void FinalizeScene(int ID)
		{
			base.FinalizeScene(ID);

			if (ID == 1)
			{
				m_UpdateCount++;
			}
		}

		public void Render()
		{
			m_Graphics.Clear(ClearMask.ColorDepthBuffer);
			m_Graphics.SetShaderProgram(m_Shader);

			SPEMesh World			= LookUpMesh(1);
			if (m_UpdateCount > 0)
			{
				SPECamera Camera	= LookUpCamera(0);
				// Updates the camera before its projection-view goes to uniform 0.
				Camera.Update(true);

				m_Shader.SetUniformValue(0, ref Camera.m_ActiveProjView);
				m_Graphics.SetTexture(0, LookUpSpriteSheet(1).m_Texture);
				World.Draw(m_Graphics, DrawMode.Triangles, true);
			}
			else
			{
				// takes the last run's final hand-over without showing it
				World.BeginDraw(m_Graphics, true);
			}

			// The screen-space mesh 16 is drawn last, with the texture of font table 1.
			DrawScreen(LookUpMesh(16), LookUpFont(1).LookUpTable(1).m_Texture);
		}

		public void DrawSplash()
		{
			// Reuses mesh 16 for a full-screen quad of sprite sheet 1; the cast needs that mesh to
			// be an SPEMesh<SPEVertex_Simple>, or Splash is null.
			SPEMesh<SPEVertex_Simple> Splash	= LookUpMesh(16) as SPEMesh<SPEVertex_Simple>;

			Splash.ClearBuffer();
			SPEVertex_Simple.SetBufferQuad(Splash, Splash.GetNextQuadBuffer(), Vector3.Zero, new Vector2(m_Graphics.Screen.Width, m_Graphics.Screen.Height), new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
			Splash.MarkUpdated();

			m_Graphics.SetShaderProgram(m_Shader);
			DrawScreen(Splash, LookUpSpriteSheet(1).m_Texture);
		}

		// draws the mesh in screen pixels
		private void DrawScreen(SPEMesh Mesh, Texture2D Texture)
		{
			m_Shader.SetUniformValue(0, ref m_ScreenMatrix);
			m_Graphics.SetTexture(0, Texture);
			Mesh.Draw(m_Graphics, DrawMode.Triangles, true);
		}

		public GameSceneManager(GraphicsContext Graphics) : base(Graphics)
		{
			// Float division: 960 by 544 gives about 1.76, not 1.
			float Aspect			= (float)Graphics.Screen.Width / Graphics.Screen.Height;

			// Both cameras see 60 degrees (PI / 3), from 0.1 to 1000 units.
			m_CameraList.Add(new SPECamera(0, FMath.PI / 3.0f, Aspect, 0.1f, 1000.0f, 1.0f));
			m_CameraList.Add(new SPECamera(1, FMath.PI / 3.0f, Aspect, 0.1f, 1000.0f, 1.0f));

			SPESpriteSheet Sheet	= new SPESpriteSheet(1, new Texture2D("/Application/Content/Sprites.png", false));
			Sheet.MakeTile(Vector2.Zero, new Vector2(Sheet.m_Texture.Width, Sheet.m_Texture.Height), 2);
			m_SpriteSheetList.Add(Sheet);

			// The first argument is the scene: the world mesh goes in scene 1, which the update
			// thread refills, and the text mesh in scene 2.
			MakeMesh(1, new SPEMesh<SPEVertex_Simple>(1, WorldVertices));
			MakeMesh(2, new SPEMesh<SPEVertex_Simple>(16, TextVertices));

			SPEFont Font			= new SPEFont(1, new SPEFontFamily(FontAlias.System), SPEFont.AsciiCharSet);
			Font.MakeTable(1, 20, FontStyle.Regular);
			m_FontList.Add(Font);

			m_Shader				= new ShaderProgram("/Application/shaders/Simple.vcg", "/Application/shaders/Simple.fcg");
			// Pixel space with y growing down: (0, 0) is the top-left corner and (width, height)
			// the bottom-right.
			m_ScreenMatrix			= Matrix4.Ortho(0.0f, Graphics.Screen.Width, Graphics.Screen.Height, 0.0f, -1.0f, 1.0f);
		}
	}
}
