using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;
using SPEngine;
using Xunit;

// the game keeps its state in AppMain's statics, as the program does: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Runner.Tests
{
	public static class App
	{
		// starts the program as AppMain.Main does, up to its loop
		public static void Start()
		{
			// A fixed seed makes every run of a test draw the same numbers.
			AppMain.m_Randomizer	= new Random(7);
			AppMain.m_Graphics		= new GraphicsContext();
			AppMain.m_GameScene		= new GameSceneManager(AppMain.m_Graphics);
			UISystem.Initialize(AppMain.m_Graphics);

			AppMain.m_Ship			= SPERenderObject.LoadObj("/Application/Content/Ship.obj", AppMain.m_GameScene);
			AppMain.m_GameMenu		= new GameMenu();
			AppMain.m_MainMenu		= new MainMenu();
			AppMain.m_MainMenu.Activate();

			AppMain.m_Audio			= new SPEAudioSheet("/Application/Content/Background.mp3");
			AppMain.m_Audio.MakeTile(new Sound("/Application/Content/Explosion.wav"), 1, 1.0f);
			// Stays null until the Play button starts a game. Play returns it, so a tap that
			// starts nothing gives null.
			AppMain.m_Game			= null;
		}

		// starts the program and presses Play with the name typed
		public static Game Play(string Name)
		{
			Start();
			Find<EditableText>(AppMain.m_MainMenu, "NameText").Text = Name;
			Tap(AppMain.m_MainMenu, "PlayBtn");
			return AppMain.m_Game;
		}

		public static T Find<T>(Scene Shown, string Name) where T : Widget
		{
			// Only the scene's direct children are searched. Single throws unless exactly one of
			// them has that type and name.
			return Shown.RootWidget.Children.OfType<T>().Single(W => W.Name == Name);
		}

		// a finger goes down on the widget and is lifted there, as the UI sees it a frame at a time
		public static void Tap(Scene Shown, string Name)
		{
			Widget Target	= Find<Widget>(Shown, Name);
			// The centre of the widget, as a fraction of the design size shifted to -0.5 .. 0.5.
			// Touch data is given in that range.
			TouchData Touch	= new TouchData { X = (Target.X + Target.Width / 2) / Shown.DesignWidth - 0.5f, Y = (Target.Y + Target.Height / 2) / Shown.DesignHeight - 0.5f, Status = TouchStatus.Down };

			// Down and then Up in two separate updates, so the UI sees a press followed by a
			// release.
			UISystem.Update(new List<TouchData> { Touch });
			Touch.Status	= TouchStatus.Up;
			UISystem.Update(new List<TouchData> { Touch });
		}

		// what the action printed to the terminal
		public static string Printed(Action Act)
		{
			// The terminal is put back in finally, so later tests still print even if Act throws.
			TextWriter Saved	= Console.Out;
			StringWriter Output	= new StringWriter();
			Console.SetOut(Output);
			try
			{
				Act();
			}
			finally
			{
				Console.SetOut(Saved);
			}
			return Output.ToString();
		}

		// puts a block on every tile of the ship's row and lets the game see it
		public static void Crash(Game Run)
		{
			// Every tile of the ship's row is blocked, so the Update has no free place to leave
			// the ship.
			for (int n = 0; n < Game.TilesWide; n++)
			{
				Run.m_Rows[Game.ShipRow].m_GameObjects[n]	= new GameObject(5.0f, new Sce.PlayStation.Core.Vector4(1, 1, 1, 1));
			}
			Run.Update();
		}
	}
}
