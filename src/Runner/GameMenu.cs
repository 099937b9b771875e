/*
 * In-game overlay scene with four custom-skinned buttons (pause, exit, audio, controls), built
 * once by the constructor, laid out for one of two orientations and wired to touch handlers that
 * flip flags on AppMain or on this scene. Activate must run before Update at the start of each
 * run: it shows the scene, hides every button but pause, and creates the run's score and the
 * scrolling hi-score banner. Each Update call copies the game's distance into the score and, every
 * ScoreCheckTicks calls, inserts or rebuilds the main menu's high-score list. It also draws score
 * and banner text into a mesh of scene 2, and the banner scrolls left one unit per call, wrapping
 * to the right edge once fully off screen.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;
using SPEngine;
using Seeker;

namespace Runner {
	public class GameMenu : Scene {
		
		// Stuff Score checks and stores every 1.5 seconds (90 update ticks)
		public const int	ScoreCheckTicks = 90;
		
		private Button 		PauseBtn;
        private Button 		QuitBtn;
		private Button		AudioBtn;
		private Button		ControlBtn;
		
		/// <summary>
		/// Orientation last applied by SetWidgetLayout; read back by onShowing and onShown.
		/// </summary>
		private LayoutOrientation _currentLayoutOrientation;

		public bool			m_FlippedControls;
		/// <summary>
		/// Set once the run's score has been accepted by InsertScore; after that Update only
		/// rebuilds the list instead of inserting again.
		/// </summary>
		public bool			m_InsertedScore;
		/// <summary>
		/// Score of the current run, created in Activate from the main menu's user name with 0, so
		/// Update dereferences null if it runs before the first Activate.
		/// </summary>
		public SPEScore	m_Score;
		/// <summary>
		/// Set true only in the constructor; Activate does not reset it, so the audio choice
		/// carries over from one run to the next.
		/// </summary>
		public bool 		m_Audio;
		/// <summary>
		/// Counts Update calls since the last score check; Update resets it to 0 after each check.
		/// </summary>
		public int			m_CheckTicks;
		/// <summary>
		/// Banner text: "Hi-Score: " plus the serialized list with newlines replaced by spaces, so
		/// the whole list draws on one line.
		/// </summary>
		public string		m_HiScoreText;
		/// <summary>
		/// Banner draw position; Update lowers X by 1 per call and Y stays as Activate set it.
		/// </summary>
		public Vector2		m_HiScorePosition;

        /// <summary>
        /// Parameterless overload always builds the Horizontal layout.
        /// </summary>
        private void InitializeWidget()
        {
            InitializeWidget(LayoutOrientation.Horizontal);
        }

        /// <summary>
        /// Pressed and disabled states share the ButtonDown image, and a zero nine-patch margin
        /// stretches each image across the whole button.
        /// </summary>
        private void InitializeWidget(LayoutOrientation orientation)
        {
            // Create each widget
            this.PauseBtn = new Button();
            this.PauseBtn.Name = "PauseBtn";
            this.QuitBtn = new Button();
            this.QuitBtn.Name = "QuitBtn";
            this.AudioBtn = new Button();
            this.AudioBtn.Name = "AudioBtn";
            this.ControlBtn = new Button();
            this.ControlBtn.Name = "ControlBtn";
            
            // Set UI properties
            this.PauseBtn.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
            // Pause and exit labels use size 25; the audio and control labels below use size 20.
            this.PauseBtn.TextFont = new UIFont(FontAlias.System, 25, FontStyle.Regular);
            this.PauseBtn.Style = ButtonStyle.Custom;
            CustomButtonImageSettings PauseBtn_customImage = new CustomButtonImageSettings();
            PauseBtn_customImage.BackgroundNormalImage = new ImageAsset("/Application/assets/ButtonUp.png");
            PauseBtn_customImage.BackgroundPressedImage = new ImageAsset("/Application/assets/ButtonDown.png");
            PauseBtn_customImage.BackgroundDisabledImage = new ImageAsset("/Application/assets/ButtonDown.png");
            PauseBtn_customImage.BackgroundNinePatchMargin = new NinePatchMargin(0, 0, 0, 0);
            this.PauseBtn.CustomImage = PauseBtn_customImage;
            
            this.QuitBtn.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
            this.QuitBtn.TextFont = new UIFont(FontAlias.System, 25, FontStyle.Regular);
            this.QuitBtn.Style = ButtonStyle.Custom;
            CustomButtonImageSettings QuitBtn_customImage = new CustomButtonImageSettings();
            QuitBtn_customImage.BackgroundNormalImage = new ImageAsset("/Application/assets/ButtonUp.png");
            QuitBtn_customImage.BackgroundPressedImage = new ImageAsset("/Application/assets/ButtonDown.png");
            QuitBtn_customImage.BackgroundDisabledImage = new ImageAsset("/Application/assets/ButtonDown.png");
            QuitBtn_customImage.BackgroundNinePatchMargin = new NinePatchMargin(0, 0, 0, 0);
            this.QuitBtn.CustomImage = QuitBtn_customImage;

            this.AudioBtn.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
            this.AudioBtn.TextFont = new UIFont(FontAlias.System, 20, FontStyle.Regular);
            this.AudioBtn.Style = ButtonStyle.Custom;
            CustomButtonImageSettings AudioBtn_customImage = new CustomButtonImageSettings();
            AudioBtn_customImage.BackgroundNormalImage = new ImageAsset("/Application/assets/ButtonUp.png");
            AudioBtn_customImage.BackgroundPressedImage = new ImageAsset("/Application/assets/ButtonDown.png");
            AudioBtn_customImage.BackgroundDisabledImage = new ImageAsset("/Application/assets/ButtonDown.png");
            AudioBtn_customImage.BackgroundNinePatchMargin = new NinePatchMargin(0, 0, 0, 0);
            this.AudioBtn.CustomImage = AudioBtn_customImage;
			
			this.ControlBtn.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
            this.ControlBtn.TextFont = new UIFont(FontAlias.System, 20, FontStyle.Regular);
            this.ControlBtn.Style = ButtonStyle.Custom;
            CustomButtonImageSettings ControlBtn_customImage = new CustomButtonImageSettings();
            ControlBtn_customImage.BackgroundNormalImage = new ImageAsset("/Application/assets/ButtonUp.png");
            ControlBtn_customImage.BackgroundPressedImage = new ImageAsset("/Application/assets/ButtonDown.png");
            ControlBtn_customImage.BackgroundDisabledImage = new ImageAsset("/Application/assets/ButtonDown.png");
            ControlBtn_customImage.BackgroundNinePatchMargin = new NinePatchMargin(0, 0, 0, 0);
            this.ControlBtn.CustomImage = ControlBtn_customImage;

            // Add each widget to the root container
            this.RootWidget.AddChildLast(this.PauseBtn);
            this.RootWidget.AddChildLast(this.QuitBtn);
            this.RootWidget.AddChildLast(this.AudioBtn);
			this.RootWidget.AddChildLast(this.ControlBtn);

            // Must run after all four buttons exist, since SetWidgetLayout writes to each of them.
            SetWidgetLayout(orientation);
			
			// Set Language
            UpdateLanguage();
		}
		
		/// <summary>
		/// Any orientation other than Vertical, including Horizontal, gets the 960x544 layout:
		/// pause at top right (x 820 to 948), exit 18 units to its left (674 to 802), and audio and
		/// controls centred (384 + 192/2 = 480, half of 960) at y 220 and 280.
		/// </summary>
		public void SetWidgetLayout(LayoutOrientation orientation)
        {
            switch(orientation) { 
                case LayoutOrientation.Vertical:
                    this.DesignWidth = 544.0f;
                    this.DesignHeight = 960.0f;
                    this.PauseBtn.SetPosition(593.0f, 254.0f);
                    this.PauseBtn.SetSize(214.0f, 56.0f);
                    this.PauseBtn.Anchors = Anchors.None;
                    this.PauseBtn.Visible = true;
                    this.QuitBtn.SetPosition(593.0f, 254.0f);
                    this.QuitBtn.SetSize(214.0f, 56.0f);
                    this.QuitBtn.Anchors = Anchors.None;
                    this.QuitBtn.Visible = true;
                    this.AudioBtn.SetPosition(593.0f, 254.0f);
                    this.AudioBtn.SetSize(214.0f, 56.0f);
                    this.AudioBtn.Anchors = Anchors.None;
                    this.AudioBtn.Visible = true;
					this.ControlBtn.SetPosition(593.0f, 254.0f);
                    this.ControlBtn.SetSize(214.0f, 56.0f);
                    this.ControlBtn.Anchors = Anchors.None;
                    this.ControlBtn.Visible = true;
                    break;
                default:
                    this.DesignWidth = 960.0f;
                    this.DesignHeight = 544.0f;
                    this.PauseBtn.SetPosition(820.0f, 8.0f);
                    this.PauseBtn.SetSize(128.0f, 32.0f);
                    // Pause and exit carry Top and Right anchors, while the centred audio and
                    // control buttons use Anchors.None.
                    this.PauseBtn.Anchors = Anchors.Top | Anchors.Height | Anchors.Right | Anchors.Width;
                    this.PauseBtn.Visible = true;
                    this.QuitBtn.SetPosition(674.0f, 8.0f);
                    this.QuitBtn.SetSize(128.0f, 32.0f);
                    this.QuitBtn.Anchors = Anchors.Top | Anchors.Height | Anchors.Right | Anchors.Width;
                    this.QuitBtn.Visible = true;
                    this.AudioBtn.SetPosition(384.0f, 220.0f);
                    this.AudioBtn.SetSize(192.0f, 32.0f);
                    this.AudioBtn.Anchors = Anchors.None;
                    this.AudioBtn.Visible = true;
					this.ControlBtn.SetPosition(384.0f, 280.0f);
                    this.ControlBtn.SetSize(192.0f, 32.0f);
                    this.ControlBtn.Anchors = Anchors.None;
                    this.ControlBtn.Visible = true;
                    break;
            }
            this._currentLayoutOrientation = orientation;
        }
		
		/// <summary>
		/// Writes the default labels without consulting m_Audio or m_FlippedControls.
		/// </summary>
		public void	UpdateLanguage(
		){
		
			this.PauseBtn.Text = "Pause";

			this.QuitBtn.Text = "Exit";

            this.AudioBtn.Text = "Audio: On";
			
			this.ControlBtn.Text = "Controls: Normal";
		}

        /// <summary>
        /// Both cases are empty, so this handler, like onShown, has no effect.
        /// </summary>
        private void onShowing(object sender, EventArgs e)
        {
            switch(this._currentLayoutOrientation) {
                case LayoutOrientation.Vertical:
                    break;
                case LayoutOrientation.Horizontal:
                    break;
            }
        }

        private void onShown(object sender, EventArgs e)
        {
            switch(this._currentLayoutOrientation) {
                case LayoutOrientation.Vertical:
                    break;
                case LayoutOrientation.Horizontal:
                    break;
            }
        }
		
		/// <summary>
		/// Toggles the game-wide pause; while paused the other three buttons are shown and the
		/// pause label reads Resume.
		/// </summary>
		public void	PausePress(object Sender, TouchEventArgs E){
		
			AppMain.m_Game.m_Paused = !AppMain.m_Game.m_Paused;
		
			if(AppMain.m_Game.m_Paused){
				QuitBtn.Visible = true;
				ControlBtn.Visible = true;
				AudioBtn.Visible = true;
				
				PauseBtn.Text = "Resume";
				
			}else{
				QuitBtn.Visible = false;
				ControlBtn.Visible = false;
				AudioBtn.Visible = false;
				
				PauseBtn.Text = "Pause";
			}
		}
		
		/// <summary>
		/// Drops the current game and returns to the main menu; Update reads AppMain.m_Game, so it
		/// must not run again until a new game is set.
		/// </summary>
		public void	ExitPress(object Sender, TouchEventArgs E){
			AppMain.m_Game = null;
			AppMain.m_MainMenu.Activate();
		}
		
		/// <summary>
		/// Starts or stops the background music to match the toggled flag and updates the label.
		/// </summary>
		public void	AudioPress(object Sender, TouchEventArgs E){
			m_Audio = !m_Audio;
			
			if(m_Audio){
				AppMain.m_Audio.m_BackGroundMusic.Play();
				
				AudioBtn.Text = "Audio: On";
			}else{
				AppMain.m_Audio.m_BackGroundMusic.Stop();
				
				AudioBtn.Text = "Audio: Off";
			}
		}
		
		/// <summary>
		/// Only the flag and label change here.
		/// </summary>
		public void	ControlPress(object Sender, TouchEventArgs E){
			m_FlippedControls = !m_FlippedControls;
			
			if(m_FlippedControls){
				ControlBtn.Text = "Controls: Flipped";
			}else{
				ControlBtn.Text = "Controls: Normal";
			}
		}
		
		public void Update(){
			// Update the score
			m_Score.m_Score = (int)AppMain.m_Game.m_Distance;
			m_CheckTicks++;
			
			// Check i we need to store the score
			if(m_CheckTicks >= ScoreCheckTicks){
			
				// If InsertScore returns false the flag stays false, so insertion is tried again
				// at the next check with the updated score.
				if(!m_InsertedScore){
					if(AppMain.m_MainMenu.m_HighScores.InsertScore(m_Score)){
						m_HiScoreText = "Hi-Score: " + AppMain.m_MainMenu.m_HighScores.Serialize().Replace('\n', ' ');
						m_InsertedScore = true;
					}
				}else{
					// Already inserted: the list is rebuilt and the banner text regenerated on
					// every later check.
					AppMain.m_MainMenu.m_HighScores.ReBuildScoreList();
					m_HiScoreText = "Hi-Score: " + AppMain.m_MainMenu.m_HighScores.Serialize().Replace('\n', ' ');
				}
				
				m_CheckTicks = 0;
			}
			
			// Drawing happens only if PrepareScene(2) yields a GameSceneManager, and
			// FinalizeScene(2) is called only in that case, so the two stay paired.
			GameSceneManager	GameScene = AppMain.m_GameScene.PrepareScene(2) as GameSceneManager;
			
			if(GameScene != null){
				SPEFont				Font = GameScene.LookUpFont(1);
				SPEGlyphTable		Table = Font.LookUpTable(1);
			
				SPEMesh<SPEVertex_Simple>	TextMesh = GameScene.LookUpMesh(16) as SPEMesh<SPEVertex_Simple>;
				
				// Score text goes at the mesh origin.
				Table.DrawText(
					TextMesh,
					Vector2.Zero,
					new Vector4(0,0,0,1),
					"Score: " + m_Score.m_Score,
					Font.GetFirstGlyph()
				);
				
				// The banner is drawn one line height above m_HiScorePosition; DrawText's returned
				// size drives the wrap check below.
				Vector2	HiScoreSize = Table.DrawText(
					TextMesh,
					m_HiScorePosition - new Vector2(0, Table.m_MaxHeight),
					new Vector4(0,0,0,1),
					m_HiScoreText,
					Font.GetFirstGlyph()
				);
				
				// Wraps only once the text lies entirely left of x = 0, e.g. text 300 wide wraps
				// when X reaches -301, then restarts at the screen's right edge.
				if(m_HiScorePosition.X < -HiScoreSize.X){
					m_HiScorePosition.X = AppMain.m_Graphics.Screen.Width;
				}
				
				AppMain.m_GameScene.FinalizeScene(2);
			}
			
			// Runs even when drawing was skipped, so the banner keeps moving.
			m_HiScorePosition.X -= 1;
		}
		
		public void	Activate() {
			UISystem.SetScene(this);
			
			// Make sure the end game stuff is hidden etc...
			QuitBtn.Visible = false;
			AudioBtn.Visible = false;
			ControlBtn.Visible = false;
			
			PauseBtn.Text = "Pause";
			
			// Resets the game scene's update counter for the new run.
			AppMain.m_GameScene.m_UpdateCount = 0;
			m_Score = new SPEScore(AppMain.m_MainMenu.m_UserName, 0);
			m_InsertedScore = false;
			m_HiScoreText = "Hi-Score: " + AppMain.m_MainMenu.m_HighScores.Serialize().Replace('\n', ' ');
            // Banner starts at the bottom-right corner of the screen, so its first line sits just
            // above the bottom edge and scrolls in from the right.
            m_HiScorePosition = new Vector2(AppMain.m_Graphics.Screen.Width, AppMain.m_Graphics.Screen.Height);
        }
		
        /// <summary>
        /// Builds the widgets before attaching handlers, since the buttons must exist first;
        /// setting m_Audio only records the flag and does not call Play.
        /// </summary>
        public GameMenu() {
			InitializeWidget();
			
			// Start music
			m_Audio = true;
			
			// Button events
			this.PauseBtn.ButtonAction += PausePress;
			this.QuitBtn.ButtonAction += ExitPress;
			this.AudioBtn.ButtonAction += AudioPress;
			this.ControlBtn.ButtonAction += ControlPress;
		}
	}
}
