/*
 * Shows a loading screen holding a single progress bar and moves it forward as each file finishes
 * loading. The constructor builds the bar in the horizontal layout, Activate makes this the scene
 * UISystem renders, and each later NextFile call moves the bar by one quarter and then presents a
 * whole frame by itself.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Input;

namespace Runner
{
	public class LoadMenu : Scene
	{
		private ProgressBar LoadBar;
		
		public int Files = 0;
		public const int MaxFiles = 4;
		
		private void InitializeWidget()
		{
			InitializeWidget(LayoutOrientation.Horizontal);
		}

		private void InitializeWidget(LayoutOrientation orientation)
		{
	        LoadBar = new ProgressBar();
	        LoadBar.Name = "LoadBar";
	
	        this.RootWidget.AddChildLast(LoadBar);

			SetWidgetLayout(orientation);
			
			UpdateLanguage();
		}
		
		/// <summary>
		/// Vertical swaps the design size to 544x960 and moves the bar, and every other orientation
		/// uses 960x544; the chosen orientation is stored for the show handlers.
		/// </summary>
		public void SetWidgetLayout(LayoutOrientation orientation)
		{
			switch (orientation)
			{
			case LayoutOrientation.Vertical:
				this.DesignWidth = 544f;
				this.DesignHeight = 960f;
			
				LoadBar.SetPosition(283.0f, 218.0f);
                LoadBar.SetSize(362.0f, 16.0f);
                LoadBar.Anchors = Anchors.Height;
                LoadBar.Visible = true;

				break;
			default:
				this.DesignWidth = 960f;
				this.DesignHeight = 544f;
			
                LoadBar.SetPosition(299.0f, 264.0f);
                LoadBar.SetSize(362.0f, 16.0f);
                LoadBar.Anchors = Anchors.Height;
                LoadBar.Visible = true;

				break;
			}
			_currentLayoutOrientation = orientation;			
		}

		public void UpdateLanguage()
		{

		}

		private void onShowing(System.Object sender, System.EventArgs e)
		{
			switch (_currentLayoutOrientation)
			{
			case LayoutOrientation.Vertical:

				break;
			case LayoutOrientation.Horizontal:

				break;
			}
			return;
		}
		private void onShown(System.Object sender, System.EventArgs e)
		{
			switch (_currentLayoutOrientation)
			{
			case LayoutOrientation.Vertical:

				break;
			case LayoutOrientation.Horizontal:

				break;
			}
			return;
		}
		
		// updates the loading bar, auto rendering
		public void NextFile(GraphicsContext Graphics)
		{
			// Progress is Files / MaxFiles, so the second call gives 2 / 4 = 0.5 and the fourth
			// reaches 1.0.
			++Files;
			LoadBar.Progress = ((float)Files / MaxFiles);
			
			// The screen is cleared, the game scene's splash is drawn under the UI and the buffers
			// are swapped here, so every call shows its progress as soon as it returns.
			Graphics.Clear(ClearMask.Color);
			AppMain.m_GameScene.DrawSplash();
			UISystem.Render();
			Graphics.SwapBuffers();
		}
		
		Sce.PlayStation.HighLevel.UI.LayoutOrientation _currentLayoutOrientation;
		
		public LoadMenu()
		{
			InitializeWidget();
		}

		public void Activate()
		{
			UISystem.SetScene(this);
		}
	}
	
	public enum UILanguage
	{
		English,
	}
}
