/*
 * Starts the app: the main thread loads assets, then loops over input, menus, UI and buffer swaps.
 * Meanwhile a background thread runs Game.Update at a fixed 30 steps per second and builds render
 * data whenever new steps exist. The two threads share m_Game and m_LockFlag. The main thread sets
 * bit 1 when the game finishes, and the update thread sets bit 2 after its next step. Once both
 * bits are set, the main thread drops the game and returns to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;
using SPEngine;

namespace Runner
{
	public class AppMain
	{
		public static ColorTable	m_ColorTable		= new ColorTable();
		public static Random		m_Randomizer		= null;

		public struct Vertex
		{
			public Vector4 m_Position;
			public Vector4 m_Color;
			public Vector2 m_TexCoord;
		}

		public static GraphicsContext	m_Graphics		= null;
		public static GameSceneManager	m_GameScene		= null;

		public static Game				m_Game			= null;
		public static SPERenderObject	m_Ship			= null;
		public static MainMenu			m_MainMenu		= null;
		public static GameMenu			m_GameMenu		= null;

		public static SPEAudioSheet		m_Audio			= null;

		public static int				m_LockFlag		= 0;

		public static Stopwatch			m_StopWatch		= null;
		public static long				m_Elapsed		= 0;
		public static long				m_Frequency		= 0;

		public static long				m_ElapSec		= 0;
		public static long				m_FrecSec		= 0;

		public static int				m_FPS			= 0;
		public static int				m_DFPS			= 0;

		public static Thread			m_Thread		= null;
		public static int				m_UpdateCount	= 0;

		/// <summary>
		/// Update thread body; it runs until a suspend is requested on m_Thread.
		/// </summary>
		public static void Update()
		{
			if (m_StopWatch == null)
			{
				m_StopWatch		= Stopwatch.StartNew();
				m_Elapsed		= m_StopWatch.ElapsedTicks;

				// Ticks per step at 30 steps per second. m_FrecSec is one second's worth of ticks,
				// used for the FPS count.
				m_Frequency		= Stopwatch.Frequency / 30;

				m_ElapSec		= m_StopWatch.ElapsedTicks;
				m_FrecSec		= Stopwatch.Frequency;
			}

			while ((m_Thread.ThreadState & System.Threading.ThreadState.SuspendRequested) == 0)
			{
				// the main thread may clear m_Game at any time: this pass keeps to the game it starts with
				Game Current	= m_Game;

				// Catches up when the thread falls behind, running several steps before one
				// render. m_Elapsed also advances while no game runs, so no backlog builds up.
				while (m_StopWatch.ElapsedTicks >= m_Elapsed + m_Frequency)
				{
					if (Current != null && (m_LockFlag & 2) == 0)
					{
						Current.Update();

						m_UpdateCount++;

						// Bit 2 tells the main thread that stepping has stopped; while it is set,
						// no further steps run.
						if ((m_LockFlag & 1) != 0)
						{
							m_LockFlag |= 2;
						}
					}

					m_Elapsed += m_Frequency;
				}

				// Renders only when at least one new step ran and PrepareScene returns a scene.
				// Otherwise m_UpdateCount keeps the pending steps for the next pass.
				if (m_UpdateCount > 0 && Current != null)
				{
					GameSceneManager Render		= m_GameScene.PrepareScene(1) as GameSceneManager;
					if (Render != null)
					{
						m_FPS++;

						Current.UpdateRender(Render);
						m_GameScene.FinalizeScene(1);

						m_UpdateCount		= 0;
					}
				}

				if (m_StopWatch.ElapsedTicks >= m_ElapSec + m_FrecSec)
				{
					// m_DFPS holds the number of renders counted in the last full second.
					m_DFPS		= m_FPS;
					m_FPS		= 0;
					m_ElapSec	+= m_FrecSec;
				}

				Thread.Sleep(1);
			}
		}

		public static void Main()
		{
			int Seed			= System.DateTime.Now.Millisecond;
			m_Randomizer		= new Random(Seed);
			m_Graphics			= new GraphicsContext();

			m_Graphics.Enable(EnableMode.Blend | EnableMode.DepthTest | EnableMode.CullFace);

			m_Graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			m_Graphics.SetDepthFunc(DepthFuncMode.LEqual, true);

			m_GameScene			= new GameSceneManager(m_Graphics);

			UISystem.Initialize(m_Graphics);

            // load data
            LoadMenu Load = new LoadMenu();
            Load.Activate();

			Load.NextFile(m_Graphics);
			m_Ship				= SPERenderObject.LoadObj("/Application/Content/Ship.obj", m_GameScene);

            Load.NextFile(m_Graphics);
			m_GameMenu			= new GameMenu();
			m_MainMenu			= new MainMenu();
			m_MainMenu.Activate();

			Load.NextFile(m_Graphics);
			m_Thread			= new System.Threading.Thread(AppMain.Update);
			// A background thread does not keep the process alive on exit.
			m_Thread.IsBackground		= true;
			m_Thread.Start();

			Load.NextFile(m_Graphics);
			m_Audio		= new SPEAudioSheet("/Application/Content/Background.mp3");
			m_Audio.MakeTile(new Sound("/Application/Content/Explosion.wav"), 1, 1.0f);

            Load.NextFile(m_Graphics);
			m_Graphics.Enable(EnableMode.CullFace);

			while (true)
			{
				SystemEvents.CheckEvents();

				List<TouchData> TouchPad = Touch.GetData(0);
				UISystem.Update(TouchPad);

				if (m_Game != null)
				{
                	// While bit 1 is clear, the game takes input and is drawn. Once m_Finished is
                	// seen, bit 1 freezes it until the update thread sets bit 2.
                	if ((m_LockFlag & 1) == 0)
                	{
						m_Game.ProcessInput(TouchPad, m_Graphics);
						m_GameMenu.Update();

						m_GameScene.Render();

						if (m_Game.m_Finished)
						{
							m_LockFlag		|= 1;
						}
	                }
	                else
	                {
						m_Graphics.Clear(ClearMask.ColorDepthBuffer);

						if ((m_LockFlag & 2) != 0)
						{
							// Runs only after bit 2 is set, so the update thread has stopped
							// stepping this game. Resetting the flags readies them for the next
							// game.
							m_Game		= null;
							m_MainMenu.Activate();
							m_LockFlag	= 0;
						}
					}
				}
				else
				{
					m_MainMenu.Update();
					m_Graphics.Clear(ClearMask.ColorDepthBuffer);
				}

				UISystem.Render();

				m_Graphics.SwapBuffers();
			}
		}
	}
}
