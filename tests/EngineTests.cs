using System;
using System.IO;
using System.Linq;
using NeoSnake;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Seeker;
using SPEngine;
using Xunit;

namespace Runner.Tests
{
	public class EngineTests
	{
		static Vector4 PositionOf(SPEMesh Mesh, int Index)
		{
			// Read through reflection, as SPEMesh here is the non-generic type and the vertex list
			// lives in the generic one.
			object Vertex	= ((Array)Mesh.GetType().GetField("m_VertexList").GetValue(Mesh)).GetValue(Index);
			return (Vector4)Vertex.GetType().GetField("m_Position").GetValue(Vertex);
		}

		static string Folder()
		{
			// A new temporary folder per call, so tests never share files.
			string Path		= System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path);
			return Path;
		}

		// one triangle whose material is written into a mesh of each vertex type
		static SPESceneManager Models(out string Obj)
		{
			SPESceneManager Manager	= new SPESceneManager(new GraphicsContext());
			SPESpriteSheet Sheet	= new SPESpriteSheet(1, new Texture2D(64, 64, false, PixelFormat.Rgba));
			Sheet.MakeTile(new Vector2(32, 0), new Vector2(32, 32), 5);
			Manager.m_SpriteSheetList.Add(Sheet);
			Manager.MakeMesh(1, new SPEMesh<SPEVertex_Color>(1, 64));
			Manager.MakeMesh(1, new SPEMesh<SPEVertex_Texture>(2, 64));
			Manager.MakeMesh(1, new SPEMesh<SPEVertex_Light>(4, 64));
			Manager.MakeMesh(1, new SPEMesh<SPEVertex_Position>(8, 64));
			Manager.MakeMesh(1, new SPEMesh<SPEVertex_Simple>(16, 64));

			string Path		= Folder();
			Obj				= System.IO.Path.Combine(Path, "Tri.obj");
			File.WriteAllText(Obj, "mtllib Tri.mtl\nv 0 0 0\nv 1 0 0\nv 0 2 0\nvt 0 0\nvt 1 0\nvn 0 0 1\nvn 0 1 0\nusemtl Red\nf 1/1/1 2/2/2 3/1/1\n");
			File.WriteAllText(System.IO.Path.Combine(Path, "Tri.mtl"), "newmtl Red\nKd 1 0.5 0\nmap_TextureIdx 1 5\n" + string.Concat(new[] { 1, 2, 4, 8, 16 }.Select(ID => "map_EffectMesh " + ID + "\n")));
			return Manager;
		}

		[Fact]
		public void LoadObjReadsTheMaterialAndWritesTranslatedMeshesByFilter()
		{
			string Obj;
			SPESceneManager Manager	= Models(out Obj);
			SPERenderObject Model;
			System.Globalization.CultureInfo Culture	= System.Globalization.CultureInfo.CurrentCulture;
			// A number read with the current culture would fail on "0.5" here. Passing shows the
			// file is read independent of the machine's culture.
			System.Globalization.CultureInfo.CurrentCulture	= new System.Globalization.CultureInfo("de-DE");		// a comma for the decimal point
			try
			{
				Model	= SPERenderObject.LoadObj(Obj, Manager);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture	= Culture;
			}

			Assert.Equal(new Vector3(1, 2, 0).ToString(), Model.m_Max.ToString());
			Assert.True(Model.Translate(new Matrix4(new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(5, 0, 0, 1))));
			// Filter 1 | 4 writes 3 vertices into each of two meshes, 6 in all, and leaves mesh 2
			// empty.
			Assert.Equal(3 * 2, Model.WriteMesh(true, 1 | 4));

			SPEMesh<SPEVertex_Color> Colored	= Manager.LookUpMesh(1) as SPEMesh<SPEVertex_Color>;
			// Vertex 1 is (1, 0, 0), moved 5 along X by the translation.
			Assert.Equal(new Vector4(6, 0, 0, 1).ToString(), Colored.m_VertexList[1].m_Position.ToString());
			Assert.Equal(new Vector4(1, 0.5f, 0, 1).ToString(), Colored.m_VertexList[1].m_Color.ToString());
			// The second vertex of the face uses normal 2, which is (0, 1, 0).
			Assert.Equal(new Vector3(0, 1, 0).ToString(), (Manager.LookUpMesh(4) as SPEMesh<SPEVertex_Light>).m_VertexList[1].m_Normal.ToString());
			Assert.Equal(0, Manager.LookUpMesh(2).GetCurrentVertexCount());

			// With false, all five meshes get the triangle, 15 vertices, and the positions are not
			// moved. The tile maps U 1 to 0.5 + 1 * 0.5 = 1 and V 1 to 0 + 1 * 0.5 = 0.5.
			Assert.Equal(3 * 5, Model.WriteMesh(false));
			foreach (SPEMesh Mesh in Manager.m_MeshList)
			{
				Assert.Equal(new Vector4(0, 2, 0, 1).ToString(), PositionOf(Mesh, Mesh.GetCurrentVertexCount() - 1).ToString());
			}
			// the tile's offset and scale on the texture coordinate (1, 1 - 0)
			Assert.Equal(new Vector2(1.0f, 0.5f).ToString(), (Manager.LookUpMesh(2) as SPEMesh<SPEVertex_Texture>).m_VertexList[1].m_TexCoord.ToString());
		}

		[Fact]
		public void LoadObjGivesNullForAMissingFileOrMaterialFile()
		{
			string Obj;
			SPESceneManager Manager	= Models(out Obj);
			// Without its material file the model is not built: the result is null, with no
			// exception.
			File.Delete(Path.Combine(Path.GetDirectoryName(Obj), "Tri.mtl"));

			Assert.Null(SPERenderObject.LoadObj(Obj, Manager));
			Assert.Null(SPERenderObject.LoadObj(Obj + ".gone", Manager));
		}

		[Fact]
		public void MeshBuffersReserveUntilFullAndResizeAfterFinished()
		{
			SPEMesh<SPEVertex_Simple> Mesh	= new SPEMesh<SPEVertex_Simple>(1, 12);

			Assert.Equal(0, Mesh.GetNextQuadBuffer());
			Assert.Equal(6, Mesh.GetNextTriBuffer());
			Assert.Equal(9, Mesh.GetNextLineBuffer());
			Assert.Equal(11, Mesh.GetNextPointBuffer());
			Assert.Equal(-1, Mesh.GetNextPointBuffer());
			Mesh.ClearBuffer();
			// Two triangles take 6 vertices and three lines another 6. A line circle of one line
			// then finds no room.
			Assert.Equal(0, Mesh.GetNextTriangleCircleBuffer(2));
			Assert.Equal(6, Mesh.GetNextLineCircleBuffer(3));
			Assert.Equal(-1, Mesh.GetNextLineCircleBuffer(1));
			Mesh.ClearBuffer();
			// A triangle buffer of 2 ends at 6 and a line buffer of 2 ends at 10. Three points
			// would need 13 vertices, while two fit from 10.
			Assert.Equal(0, Mesh.PrepareTriangleBuffer(2));
			Assert.Equal(6, Mesh.PrepareLineBuffer(2));
			Assert.Equal(-1, Mesh.PreparePointBuffer(3));
			Assert.Equal(10, Mesh.PreparePointBuffer(2));

			// A new maximum only takes effect at Finished: 3 quads of 6 give 18.
			Mesh.SetNewMaxQuadCount(3);
			Assert.Equal(12, Mesh.GetMaxVertexCount());
			Mesh.Finished();
			Assert.Equal(18, Mesh.GetMaxVertexCount());
			Assert.Equal(18, Mesh.m_VertexList.Length);
		}

		[Fact]
		public void DrawingUploadsOnlyWhatWasMarkedUpdated()
		{
			GraphicsContext Graphics	= new GraphicsContext();
			SPEMesh<SPEVertex_Simple> Mesh	= new SPEMesh<SPEVertex_Simple>(1, 12);

			// A mesh marked updated cannot be written again until Draw has used it.
			Assert.False(Mesh.BeginDraw(Graphics, true));
			Mesh.MarkUpdated();
			Assert.False(Mesh.isWriteAble());
			Assert.False(Mesh.BeginDraw(Graphics, false));
			Mesh.Draw(Graphics, DrawMode.Triangles, true);
			Assert.True(Mesh.isWriteAble());
		}

		[Fact]
		public void EachVertexTypeWritesShapesAndFontCharacters()
		{
			Vector4 White	= new Vector4(1, 1, 1, 1);
			SPEGlyph Glyph	= new SPEGlyph(new Vector4(0.5f, 0.25f, 0.1f, 0.2f), new Vector2(8, 0), new Vector2(8, 10), Vector2.Zero);

			SPEMesh<SPEVertex_Simple> Simple	= new SPEMesh<SPEVertex_Simple>(1, 64);
			// The quad starts at (1, 1) with size (2, 4), so vertex 1 is at (3, 5). The texture
			// rectangle at 0.5 with size 0.25 gives 0.75.
			SPEVertex_Simple.SetBufferQuad(Simple, 0, new Vector3(1, 1, 0), new Vector2(2, 4), White, new Vector4(0.5f, 0.5f, 0.25f, 0.25f));
			Assert.Equal(new Vector4(3, 5, 0, 1).ToString(), Simple.m_VertexList[1].m_Position.ToString());
			Assert.Equal(new Vector2(0.75f, 0.75f).ToString(), Simple.m_VertexList[1].m_TexCoord.ToString());

			SPEMesh<SPEVertex_Color> Color	= new SPEMesh<SPEVertex_Color>(1, 64);
			// Vertex 1 of the triangle circle is its centre, and vertex 2 is the centre plus the
			// radius, 5 + 2 along X.
			SPEVertex_Color.SetBufferTriangleCircle(Color, 0, new Vector3(5, 0, 0), 2, White, 4);
			Assert.Equal(new Vector4(5, 0, 0, 1).ToString(), Color.m_VertexList[1].m_Position.ToString());
			Assert.Equal(new Vector4(7, 0, 0, 1).ToString(), Color.m_VertexList[2].m_Position.ToString());

			SPEMesh<SPEVertex_Position> Position	= new SPEMesh<SPEVertex_Position>(1, 64);
			SPEVertex_Position.SetBufferQuad(Position, 0, Vector3.Zero, new Vector2(2, 2), FMath.PI / 2);
			Assert.Equal(1.0f, Position.m_VertexList[0].m_Position.X, 5);		// (-1, -1) turned a quarter
			Assert.Equal(-1.0f, Position.m_VertexList[0].m_Position.Y, 5);

			SPEMesh<SPEVertex_Texture> Texture	= new SPEMesh<SPEVertex_Texture>(1, 64);
			SPEVertex_Texture.SetBufferLine(Texture, 0, Vector3.Zero, new Vector3(0, 3, 0));
			Assert.Equal(new Vector2(1, 0).ToString(), Texture.m_VertexList[1].m_TexCoord.ToString());

			SPEMesh<SPEVertex_Light> Light	= new SPEMesh<SPEVertex_Light>(1, 64);
			SPEVertex_Light.SetBufferPoint(Light, 2, new Vector3(1, 2, 3), new Vector3(0, 0, 1), White, Vector2.Zero);
			Assert.Equal(new Vector4(1, 2, 3, 1).ToString(), Light.m_VertexList[2].m_Position.ToString());

			foreach (SPEMesh Mesh in new SPEMesh[] { Simple, Color, Position, Texture, Light })
			{
				// Vertex 15 is the glyph's far corner: (100, 50) plus its size (8, 10).
				Assert.Equal(16, Mesh.WriteFontCharacter(null, 10, Glyph, new Vector2(100, 50), White));
				Assert.Equal(new Vector4(108, 60, 0, 1).ToString(), PositionOf(Mesh, 15).ToString());
			}
			Assert.Equal(Glyph.BottomRight.ToString(), Texture.m_VertexList[15].m_TexCoord.ToString());
		}

		[Fact]
		public void SpriteSheetTilesAndAnimationsAreLookedUpAndLoop()
		{
			// On a 64 x 32 texture, the tile at (16, 8) of size (16, 8) covers U 0.25 .. 0.5 and V
			// 0.25 .. 0.5. An ID never made gives null.
			SPESpriteSheet Sheet	= new SPESpriteSheet(1, new Texture2D(64, 32, false, PixelFormat.Rgba));
			SPESpriteTile Tile		= Sheet.MakeTile(new Vector2(16, 8), new Vector2(16, 8), 3);
			SPESpriteTile Other		= Sheet.MakeTile(Vector2.Zero, new Vector2(8, 8), new Vector2(4, 4), 4);

			Assert.Same(Tile, Sheet.LookUpTile(3));
			Assert.Null(Sheet.LookUpTile(9));
			Assert.Equal(new Vector2(0.25f, 0.25f).ToString(), Tile.BottomLeft.ToString());
			Assert.Equal(new Vector2(0.25f, 0.5f).ToString(), Tile.TopLeft.ToString());
			Assert.Equal(new Vector2(0.5f, 0.25f).ToString(), Tile.BottomRight.ToString());
			Assert.Equal(new Vector2(0.5f, 0.5f).ToString(), Tile.TopRight.ToString());
			Assert.Equal(new Vector2(4, 4).ToString(), Other.m_CenterPoint.ToString());

			SPESpriteAnimation Animation	= Sheet.MakeAnimation(7, Tile, Other);
			Assert.Same(Animation, Sheet.LookUpAnimation(7));
			Assert.Null(Sheet.LookUpAnimation(8));

			SpriteInstance Instance	= Animation.NewInstance(2);
			Assert.False(Instance.Update());
			Assert.Same(Tile, Instance.GetSpriteFrame());
			Assert.False(Instance.Update());
			Assert.Same(Other, Instance.GetSpriteFrame());
			Assert.False(Instance.Update());
			Assert.True(Instance.Update());		// looped
			Assert.Equal(0, Instance.GetFrame());
			Assert.Equal(2u, Instance.GetTick());
		}

		[Fact]
		public void CameraViewMovesTowardsItsTargetAndJumpsPastMaxDistance()
		{
			SPECamera Camera		= new SPECamera(0, FMath.PI / 2, 1.0f, 1.0f, 100.0f, 1.0f);

			Camera.SetViewPoint(new Vector3(0, 0, -5), new Vector3(0, 0, -50), new Vector3(0, 1, 0), false);
			Camera.CreateViewMatrix(false);
			Assert.Equal(new Vector3(0, 0, -1).ToString(), Camera.m_Position.ToString());

			Camera.SetPosition(new Vector3(0, 0, -101), false);
			Camera.CreateViewMatrix(false);
			Assert.Equal(new Vector3(0, 0, -1 - SPECamera.MaxDistance).ToString(), Camera.m_Position.ToString());

			Camera.SetPosition(new Vector3(0, 0, -31.5f), false);
			Camera.CreateViewMatrix(false);
			Assert.Equal(new Vector3(0, 0, -31.5f).ToString(), Camera.m_Position.ToString());

			// the target is seen in the middle of the screen, once the view is taken
			Vector4 Clip	= Camera.m_ProjView.Transform(new Vector4(Camera.m_Target, 1));
			Assert.Equal(0.0f, Clip.X / Clip.W, 5);
			Assert.Equal(0.0f, Clip.Y / Clip.W, 5);
			// m_ActiveProjView keeps the previous view until Update(true) takes the new one.
			Assert.NotEqual(Camera.m_ProjView.ColumnW.ToString(), Camera.m_ActiveProjView.ColumnW.ToString());
			Camera.Update(true);
			Assert.Equal(Camera.m_ProjView.ColumnW.ToString(), Camera.m_ActiveProjView.ColumnW.ToString());
		}

		[Fact]
		public void FrustumTellsPointsAndSpheresInFrontFromThoseOutside()
		{
			// A quarter turn of view with aspect 1 sees X from -5 to 5 at a depth of 5. The far
			// plane is at 100.
			SPECamera Camera		= new SPECamera(0, FMath.PI / 2, 1.0f, 1.0f, 100.0f, 1.0f);
			Camera.SetViewPoint(Vector3.Zero, new Vector3(0, 0, -10), new Vector3(0, 1, 0), true);
			Camera.CreateViewMatrix(true);

			Assert.True(Camera.TestPoint(new Vector3(0, 0, -5)));
			Assert.False(Camera.TestPoint(new Vector3(0, 0, 5)));
			Assert.False(Camera.TestPoint(new Vector3(0, 0, -101)));
			// -10 lies outside the view at that depth. The sphere at -6 with radius 2 reaches -4,
			// which is inside.
			Assert.False(Camera.TestPoint(new Vector3(-10, 0, -5)));
			Assert.True(Camera.TestSphere(new Vector3(-6, 0, -5), 2));
			Assert.False(Camera.TestSphere(new Vector3(0, 0, 5), 2));
		}

		[Fact]
		public void FontAtlasWrapsAtTheTextureWidthWithAPowerOfTwoHeight()
		{
			SPEFont Font			= new SPEFont(1, new SPEFontFamily(FontAlias.System), SPEFont.AsciiCharSet);
			SPEGlyphTable Table		= Font.MakeTable(2, 20, FontStyle.Regular);

			Assert.Same(Table, Font.LookUpTable(2));
			Assert.Equal(' ', Font.GetFirstGlyph());
			Assert.Equal(SPEFont.TextureWidth, Table.m_Texture.Width);
			// A power of two shares no bits with itself minus one.
			Assert.Equal(0, Table.m_Texture.Height & (Table.m_Texture.Height - 1));

			// The first glyph after the first that starts at U 0 opens a new row. The glyph before
			// it had no room for another of its width. The new row starts where that glyph's row
			// ended.
			int Wrap				= Enumerable.Range(1, Table.m_GlyphTable.Length - 1).First(i => Table.m_GlyphTable[i].m_TexCoord.X == 0);
			SPEGlyph Before			= Table.m_GlyphTable[Wrap - 1];
			Assert.True((Before.m_TexCoord.X + 2 * Before.m_TexCoord.Z) * SPEFont.TextureWidth >= SPEFont.TextureWidth);
			Assert.Equal(Before.m_TexCoord.Y + Before.m_TexCoord.W, Table.m_GlyphTable[Wrap].m_TexCoord.Y, 5);

			SPEGlyph Last			= Table.m_GlyphTable[Table.m_GlyphTable.Length - 1];
			Assert.True(Last.m_TexCoord.Y + Last.m_TexCoord.W <= 1.0f);
		}

		[Fact]
		public void DrawTextFeedsLinesSkipsUnknownCharactersAndStopsWhenFull()
		{
			// The three glyphs stand for 'A' to 'C'. Each advances 8, and a line is 12 high.
			SPEGlyphTable Table		= new SPEGlyphTable(1, new Texture2D(32, 32, false, PixelFormat.Rgba), 3, 10, FontStyle.Regular, 12);
			for (int i = 0; i < 3; i++) Table.m_GlyphTable[i] = new SPEGlyph(new Vector4(i * 0.1f, 0, 0.1f, 0.5f), new Vector2(8, 0), new Vector2(8, 12), Vector2.Zero);
			SPEMesh<SPEVertex_Simple> Mesh	= new SPEMesh<SPEVertex_Simple>(1, 64);

			// The start (10.7, 20.2) is taken as (10, 20). 'z' and the accented letter are outside
			// the table and are skipped. 3 glyphs of 6 vertices give 18. B starts at 10 + 8 and C
			// at 20 + 12. The size is the widest line, 2 * 8, by two lines, 2 * 12.
			Vector2 Size			= Table.DrawText(Mesh, new Vector2(10.7f, 20.2f), new Vector4(1, 1, 1, 1), "AB\nz\u00e9C", 'A');

			Assert.Equal(new Vector2(16, 24).ToString(), Size.ToString());
			Assert.Equal(18, Mesh.GetCurrentVertexCount());
			Assert.Equal(new Vector4(18, 20, 0, 1).ToString(), Mesh.m_VertexList[6].m_Position.ToString());
			Assert.Equal(new Vector4(10, 32, 0, 1).ToString(), Mesh.m_VertexList[12].m_Position.ToString());
			// Glyph 2 starts at U 2 * 0.1.
			Assert.Equal(new Vector2(0.2f, 0.0f).ToString(), Mesh.m_VertexList[12].m_TexCoord.ToString());

			SPEMesh<SPEVertex_Simple> Small	= new SPEMesh<SPEVertex_Simple>(1, 12);
			// 12 vertices hold two glyphs, and the rest of the text is dropped.
			Table.DrawText(Small, Vector2.Zero, new Vector4(1, 1, 1, 1), "ABCABC", 'A');
			Assert.Equal(12, Small.GetCurrentVertexCount());
		}

		[Fact]
		public void AMissingOrEmptyHiScoreFileGivesARandomTableThatIsSaved()
		{
			string Path				= System.IO.Path.Combine(Folder(), "HiScores.txt");
			// A bound of 20 is never reached. The second read has another seed and range and gives
			// the same text, so the saved file was used.
			SPEHiScoreTable Table	= SPEHiScoreTable.DeSerialize(Path, new Random(3), 10, 20);

			Assert.Equal(SPEHiScoreTable.MaxScores, Table.m_ScoreList.Count);
			Assert.All(Table.m_ScoreList, S => Assert.InRange(S.m_Score, 10, 19));
			Assert.Equal(Table.m_ScoreList.Select(S => S.m_Score).OrderByDescending(S => S), Table.m_ScoreList.Select(S => S.m_Score));
			Assert.Equal(Table.Serialize(), SPEHiScoreTable.DeSerialize(Path, new Random(4), 0, 1).Serialize());

			// a save cut short: the empty file gets a new table, a half-written line is passed over
			File.WriteAllText(Path, "");
			Assert.Equal(SPEHiScoreTable.MaxScores, SPEHiScoreTable.DeSerialize(Path, new Random(3), 10, 20).m_ScoreList.Count);
			File.WriteAllText(Path, "Ann 172\nFlut");
			Assert.Equal("Ann 172", SPEHiScoreTable.DeSerialize(Path, new Random(3), 10, 20).Serialize());
		}

		[Fact]
		public void InsertScoreKeepsTheTableOrderedAndBounded()
		{
			// The path is never written, as the table is not saved here.
			SPEHiScoreTable Table	= new SPEHiScoreTable("unused", 0, 1);
			foreach (int Score in new[] { 30, 50, 10, 40, 20 }) Assert.True(Table.InsertScore(new SPEScore("N" + Score, Score)));
			Assert.True(Table.InsertScore(new SPEScore("Low", 5)));		// the last free place

			// The table is full: 35 fits in, and 5 drops out. 1 is below every score and is turned
			// away.
			Assert.True(Table.InsertScore(new SPEScore("Mid", 35)));
			Assert.False(Table.InsertScore(new SPEScore("Least", 1)));

			Assert.Equal("N50 50\nN40 40\nMid 35\nN30 30\nN20 20\nN10 10", Table.Serialize());
			Assert.Equal("N40 40\nMid 35", Table.Serialize(1, 2));

			// Index 4 is N20. Raised to 45, it should come second after the rebuild.
			Table.m_ScoreList[4].m_Score	= 45;
			Table.ReBuildScoreList();
			Assert.Equal("N50 50\nN20 45\nN40 40", Table.Serialize(0, 3));
		}

		[Fact]
		public void TimerFinishesOnlyOnceItsTimeHasRunWhilePlaying()
		{
			// 0.5 of a frequency of 200 is 100. Updates before Play do not count down.
			SPETimer Timer			= new SPETimer(SPETimer.MakeFrequency(0.5f, 200), 0, SPETimerFlag.None);

			Timer.Update(150);
			Assert.Equal(100, Timer.GetTimeLeft());
			// From 150 to 210 is 60, which leaves 40. At 280, 130 have passed.
			Timer.Play(150);
			Timer.Update(210);
			Assert.False(Timer.Finished());
			Assert.Equal(40, Timer.GetTimeLeft());
			Timer.Update(280);
			Assert.True(Timer.Finished());

			Timer.Reset();		// keeps what ran over
			Assert.False(Timer.Finished());
			// The 30 that ran over are taken from the next round: 100 - 30.
			Assert.Equal(70, Timer.GetTimeLeft());
			// A stopped timer ignores updates. ForceReset gives the full 100 again.
			Timer.Stop();
			Timer.Update(1000);
			Assert.Equal(70, Timer.GetTimeLeft());
			Timer.ForceReset(1000);
			Assert.Equal(100, Timer.GetTimeLeft());
			Assert.Equal(0.25f, SPETimer.MakeTime(50, 200));
		}

		[Fact]
		public void EmitterSpawnsAtItsRateInsideItsBoxAgesAndRemovesParticles()
		{
			Random Rand				= new Random(5);
			SPEParticleEmitter Emitter	= new SPEParticleEmitter(3, new Vector3(10, 0, 0), new Vector3(2, 2, 2), Vector2.Zero, new Vector2(FMath.PI, FMath.PI),
				new Vector2(1, 1), new Vector4(0, 0, 0, 1), new Vector4(1, 0, 0, 1), 2, 2, 3);

			Assert.Equal(0, Emitter.Update(Rand));
			Assert.Equal(1, Emitter.Update(Rand));
			// The particle has moved once by its unit velocity. Taking that back gives its spawn
			// point, inside the box 2 wide around X 10.
			SPEParticle Spawned		= Emitter.m_Particles[0];
			Assert.Equal(1.0f, Spawned.m_Velocity.LengthSquared(), 4);
			Vector3 Start			= Spawned.m_Position - Spawned.m_Velocity;
			Assert.InRange(Start.X, 9, 11);
			Assert.InRange(Spawned.m_Color.R, 0, 1);
			Assert.Equal(0, Spawned.m_Color.G);

			// The emitter holds at most 3 particles, so asking for 5 fills it to 3.
			Emitter.SpawnParticles(5, Rand);
			Assert.Equal(3, Emitter.m_ActiveCount);

			Emitter.m_SpawnRate		= 1000;
			Assert.Equal(3, Emitter.Update(Rand));
			Assert.Equal(2, Emitter.Update(Rand));		// the first has lived its 2 ticks
			Emitter.Update(Rand);
			Assert.Equal(0, Emitter.Update(Rand));
		}
	}
}
