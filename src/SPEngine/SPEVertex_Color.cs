/*
 * A vertex made of a position and a color, both Vector4, plus static helpers that write shapes
 * into the vertex list of an SPEMesh of this type. The helpers produce triangle lists (three slots
 * per triangle), line lists (two slots per segment) or single points, starting at an index the
 * caller gives. Apart from WriteRenderMaterial, which asks the mesh for room through
 * PreparePointBuffer, callers must make sure enough slots exist past the start index.
 * WriteFontCharacter returns the next free index; the other shape writers return nothing.
 * MakeVertexBuffer declares two Float4 attributes, in the same order as the two fields.
 */
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace SPEngine
{
	//Default vertex structure for geometric primitives
	public struct SPEVertex_Color
	{
		/// <summary>
		/// The overloads that take three coordinates or a Vector3 set W to 1.0; the four-component
		/// overloads store W as given.
		/// </summary>
		public Vector4 m_Position;
		/// <summary>
		/// Stored as RGBA, in the order SetColor takes its arguments.
		/// </summary>
		public Vector4 m_Color;
		
		public void SetVertex(float x, float y, float z, float w,
				float r, float g, float b, float a)
		{
			m_Position = new Vector4(x, y, z, w);
			m_Color = new Vector4(r, g, b, a);
		}

		public void SetVertex(float x, float y, float z,
				float r, float g, float b, float a)
		{
			m_Position = new Vector4(x, y, z, 1.0f);
			m_Color = new Vector4(r, g, b, a);
		}

		public void SetVertex(Vector4 Position, Vector4 Color)
		{
			m_Position = Position;
			m_Color = Color;
		}

		/// <summary>
		/// A Vector3 is widened to a Vector4 with W = 1.0, the same as the three-float overload.
		/// </summary>
		public void SetVertex(Vector3 Position, Vector4 Color)
		{
			m_Position = new Vector4(Position, 1.0f);
			m_Color = Color;
		}

		public void SetPosition(float x, float y, float z, float w)
		{
			m_Position = new Vector4(x, y, z, w);
		}

		public void SetPosition(float x, float y, float z)
		{
			m_Position = new Vector4(x, y, z, 1.0f);
		}

		public void SetColor(float r, float g, float b, float a)
		{
			m_Color = new Vector4(r, g, b, a);
		}

		/// <summary>
		/// Fills a full disc as Steps separate triangles that all meet at the center, using 3 *
		/// Steps slots from t.
		/// </summary>
		public static void SetBufferTriangleCircle(
				SPEMesh<SPEVertex_Color> M, 
				int t,
				Vector3 Position,
				float Radius,
				Vector4 Clr,
				int Steps)
		{
			// 6.2831855 is 2π as a float; with Steps = 4 each slice spans π/2. Steps = 0 gives an
			// infinite step, but the loop then runs zero times and nothing is written.
			float ThetaStep = (6.2831855f) / Steps;
			// Starting at -ThetaStep puts PointA on the same spot as the last spoke, so the first
			// slice closes the ring. With Steps = 4 the first triangle runs from -90° to 0°.
			Vector3 PointA = new Vector3
				(FMath.Cos(-ThetaStep) , FMath.Sin(-ThetaStep), 0.0f);

			for (int i = 0; i < Steps; i++)
			{
				Vector3 PointB = new Vector3
					(FMath.Cos(ThetaStep * i), FMath.Sin(ThetaStep * i), 0.0f);

				// Each triangle is rim point A, center, rim point B; every slice keeps the same
				// order so they all share one winding.
				M.m_VertexList[t++].SetVertex(Position + PointA * Radius, Clr);
				M.m_VertexList[t++].SetVertex(Position, Clr);
				M.m_VertexList[t++].SetVertex(Position + PointB * Radius, Clr);

				PointA = PointB;
			}
		}

		/// <summary>
		/// Arc version: Steps slices from MinTheta to MaxTheta, so the wedge is closed only when
		/// the span is 2π.
		/// </summary>
		public static void SetBufferTriangleCircle(
				SPEMesh<SPEVertex_Color> M, 
				int t,
				Vector3 Position,
				float Radius,
				Vector4 Clr,
				int Steps,
				float MinTheta,
				float MaxTheta)
		{
			float ThetaStep = (MaxTheta - MinTheta) / Steps;
			Vector3 PointA = new Vector3
				(FMath.Cos(MinTheta), FMath.Sin(MinTheta), 0.0f);

			for (int i = 0; i < Steps; i++)
			{
				// Using i + 1 makes the last PointB fall exactly on MaxTheta.
				Vector3 PointB = new Vector3
					(FMath.Cos(MinTheta + (i + 1) * ThetaStep),
					 FMath.Sin(MinTheta + (i + 1) * ThetaStep), 0.0f);

				M.m_VertexList[t++].SetVertex(Position + PointA * Radius, Clr);
				M.m_VertexList[t++].SetVertex(Position, Clr);
				M.m_VertexList[t++].SetVertex(Position + PointB * Radius, Clr);

				PointA = PointB;
			}
		}

		/// <summary>
		/// Outline of a full circle as Steps separate segments, taking 2 * Steps slots from l, with
		/// the same seam start as the filled version.
		/// </summary>
		public static void SetBufferLineCircle(
				SPEMesh<SPEVertex_Color> M, 
				int l,
				Vector3 Position,
				float Radius,
				Vector4 Clr,
				int Steps)
		{
			float ThetaStep = (6.2831855f) / Steps;
			Vector3 PointA = new Vector3
				(FMath.Cos(-ThetaStep), FMath.Sin(-ThetaStep), 0.0f);

			for (int i = 0; i < Steps; i++)
			{
				Vector3 PointB = new Vector3
					(FMath.Cos(ThetaStep * i), FMath.Sin(ThetaStep * i), 0.0f);

				M.m_VertexList[l++].SetVertex(Position + PointA * Radius, Clr);
				M.m_VertexList[l++].SetVertex(Position + PointB * Radius, Clr);

				PointA = PointB;
			}
		}

		/// <summary>
		/// Arc outline: Steps segments from MinTheta to MaxTheta, with both end angles included.
		/// </summary>
		public static void SetBufferLineCircle(
				SPEMesh<SPEVertex_Color> M, 
				int l,
				Vector3 Position,
				float Radius,
				Vector4 Clr,
				int Steps,
				float MinTheta,
				float MaxTheta)
		{
			float ThetaStep = (MaxTheta - MinTheta) / Steps;
			Vector3 PointA = new Vector3
				(FMath.Cos(MinTheta), FMath.Sin(MinTheta), 0.0f);

			for (int i = 0; i < Steps; i++)
			{
				Vector3 PointB = new Vector3
					(FMath.Cos(MinTheta + ThetaStep * (i + 1)),
					 FMath.Sin(MinTheta + ThetaStep * (i + 1)), 0.0f);

				M.m_VertexList[l++].SetVertex(Position + PointA * Radius, Clr);
				M.m_VertexList[l++].SetVertex(Position + PointB * Radius, Clr);

				PointA = PointB;
			}
		}

		/// <summary>
		/// Axis-aligned quad with Position at one corner, written as two triangles that share the
		/// diagonal from Position to Position + Size. For Position (0,0) and Size (2,1) the
		/// triangles are (0,0),(2,1),(2,0) and (0,0),(0,1),(2,1), which share one winding.
		/// </summary>
		public static void SetBufferQuad(
				SPEMesh<SPEVertex_Color> M,
				int q,
				Vector3 Position,
				Vector2 Size,
				Vector4 Clr)
		{
			M.m_VertexList[q++].SetVertex(
					Position.X, 
					Position.Y, 
					Position.Z,
					Clr.R, Clr.G, Clr.B, Clr.A);

			M.m_VertexList[q++].SetVertex(
					Position.X + Size.X, 
					Position.Y + Size.Y, 
					Position.Z,
					Clr.R, Clr.G, Clr.B, Clr.A);

			M.m_VertexList[q++].SetVertex(
					Position.X + Size.X, 
					Position.Y, 
					Position.Z,
					Clr.R, Clr.G, Clr.B, Clr.A);

			M.m_VertexList[q++].SetVertex(
					Position.X, 
					Position.Y, 
					Position.Z,
					Clr.R, Clr.G, Clr.B, Clr.A);

			M.m_VertexList[q++].SetVertex(
					Position.X, 
					Position.Y + Size.Y, 
					Position.Z,
					Clr.R, Clr.G, Clr.B, Clr.A);

			M.m_VertexList[q++].SetVertex(
					Position.X + Size.X, 
					Position.Y + Size.Y, 
					Position.Z,
					Clr.R, Clr.G, Clr.B, Clr.A);
		}

		public static void SetBufferQuad(
				SPEMesh<SPEVertex_Color> M,
				int q,			//start index into buffer
				Vector3 Position, 	//position to render quad
				Vector2 Size,		//size of the quad
				Vector4 Clr,		//color of the quad
				float Theta)		//rotation
		{
			// ThetaVec's X and Y serve as cosine and sine in the 2D rotation applied to each
			// corner below.
			Vector2 ThetaVec = Vector2.Rotation(Theta);
			Vector2 HalfSize = Size * 0.5f;
			// Corners are built around the quad's center, so the rotation turns the quad about
			// Position.
			Vector4 VertA = new Vector4(-HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
			Vector4 VertB = new Vector4(HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
			Vector4 VertC = new Vector4(-HalfSize.X, HalfSize.Y, 0.0f, 1.0f);
			Vector4 VertD = new Vector4(HalfSize.X, HalfSize.Y, 0.0f, 1.0f);

			// The corner is rotated first and then moved by Position. Position gets W = 0, so the
			// corner keeps W = 1.
			VertA = new Vector4(Position, 0.0f) + new Vector4
				((VertA.X * ThetaVec.X) - (VertA.Y * ThetaVec.Y),
				 (VertA.Y * ThetaVec.X) + (VertA.X * ThetaVec.Y),
				 VertA.Z, VertA.W);

			VertB = new Vector4(Position, 0.0f) + new Vector4
				((VertB.X * ThetaVec.X) - (VertB.Y * ThetaVec.Y),
				 (VertB.Y * ThetaVec.X) + (VertB.X * ThetaVec.Y),
				 VertB.Z, VertB.W);

			VertC = new Vector4(Position, 0.0f) + new Vector4
				((VertC.X * ThetaVec.X) - (VertC.Y * ThetaVec.Y),
				 (VertC.Y * ThetaVec.X) + (VertC.X * ThetaVec.Y),
				 VertC.Z, VertC.W);

			VertD = new Vector4(Position, 0.0f) + new Vector4
				((VertD.X * ThetaVec.X) - (VertD.Y * ThetaVec.Y),
				 (VertD.Y * ThetaVec.X) + (VertD.X * ThetaVec.Y),
				 VertD.Z, VertD.W);
			
			// Two triangles A-C-D and A-D-B that share the diagonal A-D.
			M.m_VertexList[q++].SetVertex(VertA, Clr);
			M.m_VertexList[q++].SetVertex(VertC, Clr);
			M.m_VertexList[q++].SetVertex(VertD, Clr);
			M.m_VertexList[q++].SetVertex(VertA, Clr);
			M.m_VertexList[q++].SetVertex(VertD, Clr);
			M.m_VertexList[q++].SetVertex(VertB, Clr);
		}

		public static void SetBufferQuad(
				SPEMesh<SPEVertex_Color> M,
				int q,			//start index into buffer
				Vector3 Position, 	//position to render quad
				Vector2 Size,		//size of the quad
				Vector4 Clr,		//color of the quad
				Vector2 PivotPoint,	//where the position starts
				float Theta)		//rotation
		{
			Vector2 ThetaVec = Vector2.Rotation(Theta);
			// Corners are offset by -PivotPoint, so the pivot stays fixed at Position during
			// rotation. PivotPoint = Size / 2 gives the centered overload; (0,0) turns the quad
			// about corner A.
			Vector4 VertA = new Vector4
				(-PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
			Vector4 VertB = new Vector4
				(Size.X - PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
			Vector4 VertC = new Vector4
				(-PivotPoint.X, Size.Y - PivotPoint.Y, 0.0f, 1.0f);
			Vector4 VertD = new Vector4
				(Size.X - PivotPoint.X, Size.Y - PivotPoint.Y, 0.0f, 1.0f);

			VertA = new Vector4(Position, 0.0f) + new Vector4
				((VertA.X * ThetaVec.X) - (VertA.Y * ThetaVec.Y),
				 (VertA.Y * ThetaVec.X) + (VertA.X * ThetaVec.Y),
				 VertA.Z, VertA.W);

			VertB = new Vector4(Position, 0.0f) + new Vector4
				((VertB.X * ThetaVec.X) - (VertB.Y * ThetaVec.Y),
				 (VertB.Y * ThetaVec.X) + (VertB.X * ThetaVec.Y),
				 VertB.Z, VertB.W);

			VertC = new Vector4(Position, 0.0f) + new Vector4
				((VertC.X * ThetaVec.X) - (VertC.Y * ThetaVec.Y),
				 (VertC.Y * ThetaVec.X) + (VertC.X * ThetaVec.Y),
				 VertC.Z, VertC.W);

			VertD = new Vector4(Position, 0.0f) + new Vector4
				((VertD.X * ThetaVec.X) - (VertD.Y * ThetaVec.Y),
				 (VertD.Y * ThetaVec.X) + (VertD.X * ThetaVec.Y),
				 VertD.Z, VertD.W);
			
			M.m_VertexList[q++].SetVertex(VertA, Clr);
			M.m_VertexList[q++].SetVertex(VertC, Clr);
			M.m_VertexList[q++].SetVertex(VertD, Clr);
			M.m_VertexList[q++].SetVertex(VertA, Clr);
			M.m_VertexList[q++].SetVertex(VertD, Clr);
			M.m_VertexList[q++].SetVertex(VertB, Clr);
		}

		/// <summary>
		/// Takes three slots from t, in the order given, so the caller controls the winding.
		/// </summary>
		public static void SetBufferTri(
				SPEMesh<SPEVertex_Color> M,
				int t,
				Vector3 PointA,
				Vector3 PointB,
				Vector3 PointC,
				Vector4 Clr)
		{
			M.m_VertexList[t++].SetVertex(PointA, Clr);
			M.m_VertexList[t++].SetVertex(PointB, Clr);
			M.m_VertexList[t++].SetVertex(PointC, Clr);
		}
		
		/// <summary>
		/// Takes two slots from l, forming one segment in a line list.
		/// </summary>
		public static void SetBufferLine(
				SPEMesh<SPEVertex_Color> M,
				int l,
				Vector3 PointA,
				Vector3 PointB,
				Vector4 Clr)
		{
			M.m_VertexList[l++].SetVertex(PointA, Clr);
			M.m_VertexList[l++].SetVertex(PointB, Clr);
		}

		/// <summary>
		/// Writes a single slot, and W is kept as given.
		/// </summary>
		public static void SetBufferPoint(
				SPEMesh<SPEVertex_Color> M,
				int p,
				Vector4 Point,
				Vector4 Clr)
		{
			M.m_VertexList[p].SetVertex(Point,Clr);
		}

		public static void SetBufferPoint(
				SPEMesh<SPEVertex_Color> M,
				int p,
				Vector3 Point,
				Vector4 Clr)
		{
			M.m_VertexList[p].SetVertex(Point, Clr);
		}

		/// <summary>
		/// Copies a material's indexed positions into slots the mesh reserves, giving each the
		/// material's diffuse color. Returns the first slot written, or -1 when PreparePointBuffer
		/// returns -1, in which case nothing is written.
		/// </summary>
		public static int WriteRenderMaterial(
				SPEMesh M,
				SPERenderObject RO,
				SPERenderMaterial RM,
				bool Translated)
		{
			//if Translated, read from upper half of vertex 
			//and index array
			int TranslatedOffset =
				(Translated == true) ? (RO.m_VertexList.Length / 2) : (0);

			//cast the mesh
			SPEMesh<SPEVertex_Color> C = M as SPEMesh<SPEVertex_Color>;

			//write out the points, prepare for fill
			int o = M.PreparePointBuffer(RM.m_RenderList.Length);

			//if the draw was not filled return
			if (o == -1)
				return o;

			//write out the material
			for (int i = o; i < (o + RM.m_RenderList.Length); i++)
			{
				// Each render entry picks a vertex of the render object, shifted into the upper
				// half when Translated, and gets W = 1. With 8 vertices and Translated set, entry
				// index 1 reads element 5.
				C.m_VertexList[i].m_Position = 
					new Vector4
					(RO.m_VertexList
					 [RM.m_RenderList[i - o].m_VertexIndex 
					 + TranslatedOffset], 1.0f);

				// Every vertex of the material gets the same diffuse color, so a material draws in
				// one flat color.
				C.m_VertexList[i].m_Color = RM.m_DiffuseColor;
			}

			return o;
		}

		/// <summary>
		/// Writes one glyph as six vertices from slot o and returns o + 6, so calls can be chained
		/// along a string.
		/// </summary>
		public static int WriteFontCharacter(
				SPEMesh M,
				int o,
				SPEGlyphTable Table,
				SPEGlyph Glyph,
				Vector2 Position,
				Vector4 Color)
		{
			//cast the mesh
			SPEMesh<SPEVertex_Color> C = M as SPEMesh<SPEVertex_Color>;

			//write out the font character
			Vector4 A = new Vector4(Position.X, Position.Y, 0.0f, 1.0f);
			// Position is one corner of the glyph box, which extends by m_Size in +X and +Y.
			Vector4 B = new Vector4
				(Position.X + Glyph.m_Size.X, Position.Y, 0.0f, 1.0f);
			Vector4 C1 = new Vector4
				(Position.X, Position.Y + Glyph.m_Size.Y, 0.0f, 1.0f);
			Vector4 D = new Vector4
				(Position.X + Glyph.m_Size.X, 
				 Position.Y + Glyph.m_Size.Y, 0.0f, 1.0f);

			// Two triangles A-C1-B and B-C1-D that share the diagonal B-C1.
			C.m_VertexList[o++].SetVertex(A, Color);
			C.m_VertexList[o++].SetVertex(C1, Color);
			C.m_VertexList[o++].SetVertex(B, Color);
			C.m_VertexList[o++].SetVertex(B, Color);
			C.m_VertexList[o++].SetVertex(C1, Color);
			C.m_VertexList[o++].SetVertex(D, Color);

			return o;
		}

		/// <summary>
		/// Must stay equal to the number of writes in WriteFontCharacter, since callers size
		/// buffers with it.
		/// </summary>
		public static int FontCharacterVertexCount()
		{
			return 6;
		}

		/// <summary>
		/// Each vertex takes two Float4 attributes, position then color, matching the field order
		/// of the struct.
		/// </summary>
		public static VertexBuffer MakeVertexBuffer(int Vertices)
		{
			return new VertexBuffer(Vertices, 
					VertexFormat.Float4, VertexFormat.Float4);
		}
	}
}
