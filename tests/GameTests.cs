/*
 * These xUnit tests drive the game through the App helper, which starts the app, enters a name to
 * begin a run, taps named menu buttons, forces a crash and captures printed output for asserts.
 * Most tests begin with App.Play or App.Start, so each works from the globals that AppMain sets
 * up: menus, graphics, the scene manager and the current Game. Each test checks one path: loading,
 * input, row generation, speed-up, crashing, audio, pausing, high scores, and how scene frames are
 * prepared, finalized and drawn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;
using Seeker;
using SPEngine;
using Xunit;

namespace Runner.Tests
{
	public class GameTests
	{
		[Fact]
		public void LoadingAdvancesTheBarOverTheSplash()
		{
			App.Start();
			LoadMenu Load	= new LoadMenu();
			Load.Activate();

			// Two NextFile calls should move the bar by a quarter each, from 0.25 to 0.5, and the
			// captured text should hold both values.
			string Shown	= App.Printed(() => { Load.NextFile(AppMain.m_Graphics); Load.NextFile(AppMain.m_Graphics); });

			Assert.Contains("ui: LoadMenu LoadBar 0.25", Shown);
			Assert.Contains("ui: LoadMenu LoadBar 0.5", Shown);
			SPEMesh Splash	= AppMain.m_GameScene.LookUpMesh(16);
			// Six vertices is one quad built from two triangles.
			Assert.Equal(6, Splash.GetCurrentVertexCount());
			Assert.True(Splash.isWriteAble());		// drawn
		}

		[Fact]
		public void PlayStartsARunWithTheTypedNameAndShowsTheGameMenu()
		{
			App.Start();
			AppMain.m_MainMenu.Update();
			Assert.Equal(AppMain.m_MainMenu.m_HighScores.Serialize(), App.Find<Label>(AppMain.m_MainMenu, "ScoreLabel").Text);

			Game Run		= App.Play("Ann Lee");

			Assert.NotNull(Run);
			// The typed name "Ann Lee" is stored with its space removed.
			Assert.Equal("AnnLee", AppMain.m_GameMenu.m_Score.m_Name);
			Assert.Equal("Pause", App.Find<Button>(AppMain.m_GameMenu, "PauseBtn").Text);
			Assert.False(App.Find<Button>(AppMain.m_GameMenu, "QuitBtn").Visible);
		}

		[Fact]
		public void EachNewRowIsTurnedTowardsTheTargetAndFilledAtTheRate()
		{
			Game Run		= App.Play("Ann");
			GameRow Second	= Run.m_Rows[1];
			// The position of the last row is kept so the new row's offset from it can be measured
			// after the shift.
			Vector3 Last	= Run.m_Rows[Game.TilesDeep - 1].m_Matrix.ColumnW.Xyz;
			Run.m_TargetVector	= new Vector3(1.0f, 0.0f, 0.0f);
			Run.m_Rate		= 1.0f;
			// With the depth set to a full row, the next Update moves the rows along: the old
			// second row becomes the first.
			Run.m_Depth		= Game.TilesDepth;

			Run.Update();

			GameRow New		= Run.m_Rows[Game.TilesDeep - 1];
			Assert.Same(Second, Run.m_Rows[0]);
			// The new row sits one row depth from the old last row, so the squared distance equals
			// TilesDepth squared.
			Assert.Equal(Game.TilesDepth * Game.TilesDepth, New.m_Matrix.ColumnW.Xyz.DistanceSquared(Last), 3);
			Assert.True(New.m_Matrix.ColumnW.X > Last.X);		// turned towards +X
			// At a rate of 1.0, three quarters of the row's width gets objects, truncated; a width
			// of 10 would give 7.
			Assert.Equal((int)(Game.TilesWide * 0.75f), New.m_ObjectCount);
			// Grid points lie on a circle of TileRadius around the row centre.
			Assert.Equal(Game.TileRadius * Game.TileRadius, New.m_GridPoints[3].DistanceSquared(New.m_Matrix.ColumnW.Xyz), 2);
		}

		[Fact]
		public void EveryIncrementDistanceRaisesSpeedAndRateUpToTheMaximum()
		{
			Game Run		= App.Play("Ann");
			// Half a unit short of the threshold, so one Update crosses it and the lap count goes
			// from 1 to 2.
			Run.m_Distance	= Game.IncrementDistance - 0.5f;

			Run.Update();

			Assert.Equal(2, Run.m_Laps);
			Assert.Equal(Game.InitialSpeed + Game.IncrementSpeed, Run.m_Speed, 4);
			Assert.Equal(Game.InitialRate + Game.IncrementRate, Run.m_Rate, 4);

			Run.m_Speed		= Game.MaxSpeed;
			// At twice the increment distance the lap count goes to 3, but the speed is already at
			// MaxSpeed and stays there.
			Run.m_Distance	= 2 * Game.IncrementDistance;
			Run.Update();

			Assert.Equal(Game.MaxSpeed, Run.m_Speed);
			Assert.Equal(3, Run.m_Laps);
		}

		[Fact]
		public void ATouchHeldOnEitherHalfRollsTheShipAndFlippedControlsSwapThem()
		{
			Game Run		= App.Play("Ann");
			// A negative X is the left half. Move and Down both count as held, and Up sets the
			// rotation back to zero.
			List<TouchData> Left	= new List<TouchData> { new TouchData { X = -0.3f, Y = 0.0f, Status = TouchStatus.Move } };
			List<TouchData> Right	= new List<TouchData> { new TouchData { X = 0.3f, Y = 0.0f, Status = TouchStatus.Down } };
			List<TouchData> Lifted	= new List<TouchData> { new TouchData { X = 0.3f, Y = 0.0f, Status = TouchStatus.Up } };

			Run.ProcessInput(Left, AppMain.m_Graphics);
			Assert.Equal(-Game.ShipRotationSpeed, Run.m_Rotation);
			Run.ProcessInput(Right, AppMain.m_Graphics);
			Assert.Equal(Game.ShipRotationSpeed, Run.m_Rotation);
			Run.ProcessInput(Lifted, AppMain.m_Graphics);
			Assert.Equal(0.0f, Run.m_Rotation);

			App.Tap(AppMain.m_GameMenu, "PauseBtn");
			App.Tap(AppMain.m_GameMenu, "ControlBtn");
			// With flipped controls, a touch on the left now rolls the ship the other way.
			Run.ProcessInput(Left, AppMain.m_Graphics);
			Assert.Equal(Game.ShipRotationSpeed, Run.m_Rotation);
			Assert.Equal("Controls: Flipped", App.Find<Button>(AppMain.m_GameMenu, "ControlBtn").Text);

			// The game is still paused after the tap at PauseBtn, so setting a rotation must not
			// change Theta.
			Run.Update();
			Run.m_Rotation	= Game.ShipRotationSpeed;
			float Theta		= Run.m_Theta;
			Run.Update();
			Assert.Equal(Theta, Run.m_Theta);		// paused
		}

		[Fact]
		public void ACrashExplodesAndFinishesOnceEveryParticleHasDied()
		{
			Game Run		= App.Play("Ann");

			Assert.Contains("sound: play Explosion.wav", App.Printed(() => App.Crash(Run)));
			Assert.True(Run.m_Dead);
			Assert.False(Run.m_Finished);
			// a mesh with room for two of the particles' quads takes two and no more
			Assert.Equal(2, Run.m_DeadEmitter.UpdateRender(new SPEMesh<SPEVertex_Simple>(1, 12), AppMain.m_GameScene.LookUpCamera(0)));

			int Ticks		= 1;
			while (!Run.m_Finished)
			{
				Run.Update();
				Ticks++;
			}
			Assert.InRange(Ticks, ParticleEmitter.MinAliveTime - 1, ParticleEmitter.MaxAliveTime);
			Assert.All(Run.m_DeadEmitter.m_Particles, P => Assert.Equal(0, P.m_AliveTicks));
		}

		[Fact]
		public void ACrashIsSilentWithAudioOff()
		{
			Game Run		= App.Play("Ann");
			App.Tap(AppMain.m_GameMenu, "PauseBtn");

			Assert.Contains("bgm: stop Background.mp3", App.Printed(() => App.Tap(AppMain.m_GameMenu, "AudioBtn")));
			Assert.Contains("bgm: play Background.mp3", App.Printed(() => App.Tap(AppMain.m_GameMenu, "AudioBtn")));
			// After the third tap the audio stays off. The next tap resumes the run, and the audio
			// button is hidden while playing.
			App.Tap(AppMain.m_GameMenu, "AudioBtn");
			App.Tap(AppMain.m_GameMenu, "PauseBtn");
			Assert.False(App.Find<Button>(AppMain.m_GameMenu, "AudioBtn").Visible);

			Assert.DoesNotContain("sound:", App.Printed(() => App.Crash(Run)));
			Assert.True(Run.m_Dead);
		}

		[Fact]
		public void PauseShowsTheMenuAndExitGoesBackToTheMainMenu()
		{
			Game Run		= App.Play("Ann");

			App.Tap(AppMain.m_GameMenu, "PauseBtn");
			Assert.True(Run.m_Paused);
			Assert.Equal("Resume", App.Find<Button>(AppMain.m_GameMenu, "PauseBtn").Text);
			Assert.True(App.Find<Button>(AppMain.m_GameMenu, "QuitBtn").Visible);

			App.Tap(AppMain.m_GameMenu, "QuitBtn");
			Assert.Null(AppMain.m_Game);

			App.Tap(AppMain.m_MainMenu, "PlayBtn");		// the main menu is shown again
			Assert.NotNull(AppMain.m_Game);
		}

		[Fact]
		public void TheScoreEntersTheTableClimbsAndIsReadBackAtTheNextStart()
		{
			Game Run		= App.Play("Ann Lee");
			List<SPEScore> Table	= AppMain.m_MainMenu.m_HighScores.m_ScoreList;
			int Lowest		= Table[Table.Count - 1].m_Score;
			// Distance is the score, so one more than the lowest entry is just enough to get into
			// the table.
			Run.m_Distance	= Lowest + 1;
			// The table is only checked after ScoreCheckTicks menu updates.
			for (int n = 0; n < GameMenu.ScoreCheckTicks; n++) AppMain.m_GameMenu.Update();

			Assert.EndsWith("AnnLee " + (Lowest + 1), AppMain.m_GameMenu.m_HiScoreText);
			Assert.True(AppMain.m_GameScene.LookUpMesh(16).GetCurrentVertexCount() > 0);

			Run.m_Distance	= 100000;
			for (int n = 0; n < GameMenu.ScoreCheckTicks; n++) AppMain.m_GameMenu.Update();
			Assert.StartsWith("Hi-Score: AnnLee 100000", AppMain.m_GameMenu.m_HiScoreText);

			App.Tap(AppMain.m_GameMenu, "PauseBtn");
			App.Tap(AppMain.m_GameMenu, "QuitBtn");
			SPEHiScoreTable Read	= SPEHiScoreTable.DeSerialize(MainMenu.HiScoreFile, new Random(1), 0, 1);
			Assert.Equal("AnnLee", Read.m_ScoreList[0].m_Name);
			Assert.Equal(100000, Read.m_ScoreList[0].m_Score);
			// The file is deleted so later tests start again from the default table.
			File.Delete(MainMenu.HiScoreFile);
		}

		[Fact]
		public void AFrameOfARunIsWrittenIntoTheWorldMeshAndDrawn()
		{
			Game Run		= App.Play("Ann");
			GameSceneManager Scene	= AppMain.m_GameScene;
			Run.Update();

			GameSceneManager Render	= Scene.PrepareScene(1) as GameSceneManager;
			Run.UpdateRender(Render);
			Scene.FinalizeScene(1);

			SPEMesh World	= Scene.LookUpMesh(1);
			// The 12 extra vertices are the ship's, matching the count that WriteMesh returns in
			// the last test.
			Assert.Equal(Run.m_GridVerticeCount + Run.m_ObjectVerticeCount + 12, World.GetCurrentVertexCount());
			// Once a frame is finalized, PrepareScene returns null until Render has drawn it.
			Assert.Null(Scene.PrepareScene(1));		// not yet drawn
			Assert.False(float.IsNaN(Scene.LookUpCamera(0).m_ProjView.ColumnW.Z));

			Scene.Render();
			Assert.True(World.isWriteAble());
			Assert.Same(Scene, Scene.PrepareScene(1));
		}

		[Fact]
		public void ANewRunDoesNotShowTheLastRunsFinalFrame()
		{
			App.Play("Ann");
			GameSceneManager Scene	= AppMain.m_GameScene;
			Scene.PrepareScene(1);
			Scene.FinalizeScene(1);

			App.Tap(AppMain.m_GameMenu, "PauseBtn");
			App.Tap(AppMain.m_GameMenu, "QuitBtn");
			App.Tap(AppMain.m_MainMenu, "PlayBtn");
			// Starting a new run throws away the finalized frame from the last run, so nothing can
			// be prepared until Render runs and resets the update count.
			Assert.Null(Scene.PrepareScene(1));

			Scene.Render();
			Assert.Equal(0, Scene.m_UpdateCount);
			Assert.NotNull(Scene.PrepareScene(1));
		}

		[Fact]
		public void TheShipLoadsThroughTheSceneManagerIntoTheWorldMesh()
		{
			App.Start();
			SPERenderObject Ship	= AppMain.m_Ship;

			// The ship draws into world mesh 1, the same mesh the run writes its grid and objects
			// into.
			Assert.Same(AppMain.m_GameScene.LookUpMesh(1), Ship.m_RenderMaterials[0].m_MeshList[0]);
			Assert.Equal(12, Ship.m_RenderMaterials[0].m_RenderList.Length);
			Assert.Equal(12, Ship.WriteMesh(Ship.Translate(Matrix4.Identity)));
		}
	}
}
