using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;
using Seeker;

namespace Runner
{
	/// <summary>
	/// The title screen: the hi-score table, a name field and the play button.
	/// </summary>
	public class MainMenu : Scene
	{
		public const string		HiScoreFile		= "/Documents/HiScores.txt";

		// the random table that a first start makes, low enough for a first run to beat
		public const int		MinScore		= 20;
		/// <summary>
		/// Upper bound for the random scores of that first table.
		/// </summary>
		public const int		MaxScore		= 200;

		private Button			PlayBtn;
		private EditableText	NameText;
		private Label			ScoreLabel;

		private LayoutOrientation _currentLayoutOrientation;

		public SPEHiScoreTable	m_HighScores;
		public string			m_UserName;

		private void InitializeWidget()
		{
			InitializeWidget(LayoutOrientation.Horizontal);
		}

		private void InitializeWidget(LayoutOrientation orientation)
		{
			// Create each widget
			this.PlayBtn = new Button();
			this.PlayBtn.Name = "PlayBtn";
			this.NameText = new EditableText();
			this.NameText.Name = "NameText";
			this.ScoreLabel = new Label();
			this.ScoreLabel.Name = "ScoreLabel";

			// Set UI properties
			this.PlayBtn.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
			this.PlayBtn.TextFont = new UIFont(FontAlias.System, 25, FontStyle.Regular);
			this.PlayBtn.Style = ButtonStyle.Custom;
			CustomButtonImageSettings PlayBtn_customImage = new CustomButtonImageSettings();
			PlayBtn_customImage.BackgroundNormalImage = new ImageAsset("/Application/assets/ButtonUp.png");
			PlayBtn_customImage.BackgroundPressedImage = new ImageAsset("/Application/assets/ButtonDown.png");
			PlayBtn_customImage.BackgroundDisabledImage = new ImageAsset("/Application/assets/ButtonDown.png");
			PlayBtn_customImage.BackgroundNinePatchMargin = new NinePatchMargin(0, 0, 0, 0);
			this.PlayBtn.CustomImage = PlayBtn_customImage;

			// Default name until the player types one.
			this.NameText.Text = "Player";

			// Add each widget to the root container
			this.RootWidget.AddChildLast(this.ScoreLabel);
			this.RootWidget.AddChildLast(this.NameText);
			this.RootWidget.AddChildLast(this.PlayBtn);

			SetWidgetLayout(orientation);

			// Set Language
			UpdateLanguage();
		}

		/// <summary>
		/// Vertical lays out for 544 by 960; any other orientation uses 960 by 544, with the same
		/// widgets.
		/// </summary>
		public void SetWidgetLayout(LayoutOrientation orientation)
		{
			switch(orientation) {
				case LayoutOrientation.Vertical:
					this.DesignWidth = 544.0f;
					this.DesignHeight = 960.0f;
					this.ScoreLabel.SetPosition(172.0f, 260.0f);
					this.ScoreLabel.SetSize(200.0f, 200.0f);
					this.ScoreLabel.Anchors = Anchors.None;
					this.ScoreLabel.Visible = true;
					this.NameText.SetPosition(172.0f, 500.0f);
					this.NameText.SetSize(200.0f, 40.0f);
					this.NameText.Anchors = Anchors.None;
					this.NameText.Visible = true;
					this.PlayBtn.SetPosition(176.0f, 580.0f);
					this.PlayBtn.SetSize(192.0f, 48.0f);
					this.PlayBtn.Anchors = Anchors.None;
					this.PlayBtn.Visible = true;
					break;
				default:
					this.DesignWidth = 960.0f;
					this.DesignHeight = 544.0f;
					this.ScoreLabel.SetPosition(380.0f, 80.0f);
					this.ScoreLabel.SetSize(200.0f, 200.0f);
					this.ScoreLabel.Anchors = Anchors.None;
					this.ScoreLabel.Visible = true;
					this.NameText.SetPosition(380.0f, 300.0f);
					this.NameText.SetSize(200.0f, 40.0f);
					this.NameText.Anchors = Anchors.None;
					this.NameText.Visible = true;
					this.PlayBtn.SetPosition(384.0f, 370.0f);
					this.PlayBtn.SetSize(192.0f, 48.0f);
					this.PlayBtn.Anchors = Anchors.None;
					this.PlayBtn.Visible = true;
					break;
			}
			this._currentLayoutOrientation = orientation;
		}

		public void	UpdateLanguage(
		){
			this.PlayBtn.Text = "Play";
		}

		// starts a run with the name typed, without spaces since the hi-score file splits its lines on one
		public void	PlayPress(object Sender, TouchEventArgs E){
			m_UserName = NameText.Text.Replace(" ", "");

			// The game menu is shown before m_Game is set; once it is set, Main's loop and the
			// update thread start on the new run.
			AppMain.m_GameMenu.Activate();
			AppMain.m_Game = new Game(AppMain.m_GameScene, AppMain.m_Ship);
		}

		public void Update(){
			// Main calls this each frame only while no game runs, so the table text stays current
			// in the menu.
			ScoreLabel.Text = m_HighScores.Serialize();
		}

		// shows the menu and keeps on file the score that the last run put into the table
		public void	Activate() {
			UISystem.SetScene(this);

			// Saved on every activation, the first at start-up included, so a table made at random
			// is on file from the first start.
			m_HighScores.Save();
		}

		public MainMenu() {
			InitializeWidget();

			// Needs AppMain.m_Randomizer to be set before the menu is made.
			m_HighScores = SPEHiScoreTable.DeSerialize(HiScoreFile, AppMain.m_Randomizer, MinScore, MaxScore);

			// Button events
			this.PlayBtn.ButtonAction += PlayPress;
		}
	}
}
