/*
 * Defines a vertex with a four-component position and a two-component texture coordinate, plus
 * static helpers that fill a mesh's vertex list with textured primitives: circles and arcs as
 * triangles or line segments, quads (axis-aligned, rotated about their centre or a pivot, or given
 * by four points), triangles, lines, points, font glyph quads and material geometry. Most helpers
 * write consecutive vertices starting at the index they are given. That index is passed by value,
 * so the caller must add the written count (3 per triangle, 2 per line, 6 per quad) to find the
 * next free slot. WriteFontCharacter instead returns the advanced index, and WriteRenderMaterial
 * gets its start index from the mesh. MakeVertexBuffer declares a vertex format whose element
 * order matches the two fields.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using System.Runtime.InteropServices;

namespace SPEngine
{
	// Default declarationd
	[StructLayout(LayoutKind.Sequential)]
	public struct SPEVertex_Texture
	{
		/// <summary>
		/// Position as x, y, z, w. It is declared first so that the sequential layout matches the
		/// Float4 element that MakeVertexBuffer lists first.
		/// </summary>
		public Vector4 m_Position;
		/// <summary>
		/// Texture coordinate (u, v), laid out right after the position to match the Float2 element
		/// in MakeVertexBuffer.
		/// </summary>
		public Vector2 m_TexCoord;

		/// <summary>
		/// The overloads below that omit w, or that take a Vector3 position, store w = 1.
		/// </summary>
		public void SetVertex(float x, float y, float z, float w, float u, float v)
		{
			m_Position = new Vector4(x, y, z, w);
			m_TexCoord = new Vector2(u, v);
		}

		public void SetVertex(float x, float y, float z, float u, float v)
		{
			m_Position = new Vector4(x, y, z, 1.0f);
			m_TexCoord = new Vector2(u, v);
		}

		public void SetVertex(Vector4 Position, Vector2 TexCoord)
		{
			m_Position = Position;
			m_TexCoord = TexCoord;
		}

		public void SetVertex(Vector3 Position, Vector2 TexCoord)
		{
			m_Position = new Vector4(Position, 1.0f);
			m_TexCoord = TexCoord;
		}

		/// <summary>
		/// Changes only the position and leaves the texture coordinate as it was.
		/// </summary>
		public void SetPosition(float x, float y, float z, float w)
		{
			m_Position = new Vector4(x, y, z, w);
		}

		public void SetPosition(float x, float y, float z)
		{
			m_Position = new Vector4(x, y, z, 1.0f);
		}

		public void SetTextureCoord(float u, float v)
		{
			m_TexCoord = new Vector2(u, v);
		}

		// Helpers
		public static void SetBufferTriangleCircle(SPEMesh<SPEVertex_Texture> M, int t, Vector3 Position, float Radius, int Steps)
		{
			// Each step is an equal slice of a full turn. The first edge starts at angle -step,
			// which is the same point as angle (Steps-1)*step, so the last slice closes the circle
			// back to angle 0. Example: Steps = 4 gives step = π/2, and the first triangle spans
			// (0,-1) to (1,0).
			float NormalizedStepRads = (2.0f*FMath.PI)/Steps;
			Vector3 VertexA = new Vector3(FMath.Cos(-NormalizedStepRads), FMath.Sin(-NormalizedStepRads), 0.0f);

			// Each pass writes one triangle of three vertices (outer A, centre, outer B), so
			// Steps*3 slots from t onward must exist in the vertex list.
			for(int i = 0; i < Steps; ++i)
			{

				Vector3 VertexB = new Vector3(FMath.Cos(NormalizedStepRads * i), FMath.Sin(NormalizedStepRads * i),0.0f);

				// The unit-circle point is mapped into texture space by (p + 1) / 2, so the
				// circle's edge touches the texture's edges. Example: (0,-1) becomes UV (0.5, 0)
				// and (1,0) becomes UV (1, 0.5).
				M.m_VertexList[t++].SetVertex(Position + VertexA*Radius, (new Vector2(VertexA.X, VertexA.Y)+1.0f)*0.5f);
				// The centre vertex always samples the middle of the texture.
				M.m_VertexList[t++].SetVertex(Position, new Vector2(0.5f, 0.5f));
				M.m_VertexList[t++].SetVertex(Position + VertexB*Radius, (new Vector2(VertexB.X, VertexB.Y)+1.0f)*0.5f);

				// The end of this slice becomes the start of the next, so each angle's cos and sin
				// is computed only once.
				VertexA = VertexB;
			}
		}

		public static void SetBufferTriangleCircle(SPEMesh<SPEVertex_Texture> M, int t, Vector3 Position, float Radius, int Steps, float MinTheta, float MaxTheta)
		{
			// The arc from MinTheta to MaxTheta is split into Steps equal slices. Example: Steps =
			// 2, MinTheta = 0, MaxTheta = π gives slices at 0, π/2 and π.
			float NormalizedStepRads = (MaxTheta-MinTheta)/Steps;
			Vector3 VertexA = new Vector3(FMath.Cos(MinTheta), FMath.Sin(MinTheta), 0.0f);

			for(int i = 0; i < Steps; ++i)
			{

				// The (i+1) makes the last slice end exactly at MaxTheta. Unlike the full-circle
				// overload, the arc is not closed back to its start.
				Vector3 VertexB = new Vector3(FMath.Cos(MinTheta + ((i+1)*NormalizedStepRads)), FMath.Sin(MinTheta + ((i+1)*NormalizedStepRads)),0.0f);

				M.m_VertexList[t++].SetVertex(Position + VertexA*Radius, (new Vector2(VertexA.X, VertexA.Y)+1.0f)*0.5f);
				M.m_VertexList[t++].SetVertex(Position, new Vector2(0.5f, 0.5f));
				M.m_VertexList[t++].SetVertex(Position + VertexB*Radius, (new Vector2(VertexB.X, VertexB.Y)+1.0f)*0.5f);

				VertexA = VertexB;
			}
		}

		/// <summary>
		/// Writes the circle outline as separate line segments of two vertices each, so 2*Steps
		/// slots are used. Angles and texture mapping follow the full-circle triangle version.
		/// </summary>
		public static void SetBufferLineCircle(SPEMesh<SPEVertex_Texture> M, int l, Vector3 Position, float Radius, int Steps)
		{
			float NormalizedStepRads = (2.0f*FMath.PI)/Steps;
			Vector3 VertexA = new Vector3(FMath.Cos(-NormalizedStepRads), FMath.Sin(-NormalizedStepRads), 0.0f);

			for(int i = 0; i < Steps; ++i)
			{

				Vector3 VertexB = new Vector3(FMath.Cos(NormalizedStepRads * i), FMath.Sin(NormalizedStepRads * i),0.0f);

				M.m_VertexList[l++].SetVertex(Position + VertexA*Radius, (new Vector2(VertexA.X, VertexA.Y)+1.0f)*0.5f);
				M.m_VertexList[l++].SetVertex(Position + VertexB*Radius, (new Vector2(VertexB.X, VertexB.Y)+1.0f)*0.5f);

				VertexA = VertexB;
			}
		}

		/// <summary>
		/// Writes the arc outline as 2*Steps line vertices running from MinTheta to MaxTheta,
		/// without closing back to the start.
		/// </summary>
		public static void SetBufferLineCircle(SPEMesh<SPEVertex_Texture> M, int l, Vector3 Position, float Radius, int Steps, float MinTheta, float MaxTheta)
		{
			float NormalizedStepRads = (MaxTheta-MinTheta)/Steps;
			Vector3 VertexA = new Vector3(FMath.Cos(MinTheta), FMath.Sin(MinTheta), 0.0f);

			for(int i = 0; i < Steps; ++i)
			{

				Vector3 VertexB = new Vector3(FMath.Cos(MinTheta+NormalizedStepRads*(i+1)), FMath.Sin(MinTheta+NormalizedStepRads*(i+1)),0.0f);

				M.m_VertexList[l++].SetVertex(Position + VertexA*Radius, (new Vector2(VertexA.X, VertexA.Y)+1.0f)*0.5f);
				M.m_VertexList[l++].SetVertex(Position + VertexB*Radius, (new Vector2(VertexB.X, VertexB.Y)+1.0f)*0.5f);

				VertexA = VertexB;
			}
		}

		/// <summary>
		/// Writes an axis-aligned quad as two triangles (top-left, bottom-right, top-right) and
		/// (top-left, bottom-left, bottom-right), six vertices in all. Here "bottom" means
		/// Position.Y + Size.Y. U runs 0→1 along X and v runs 0→1 along Y.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 Position, Vector2 Size)
		{
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, 0.0f, 0.0f);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, 1.0f, 1.0f);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y, Position.Z, 1.0f, 0.0f);
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, 0.0f, 0.0f);
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y + Size.Y, Position.Z, 0.0f, 1.0f);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, 1.0f, 1.0f);
		}

		/// <summary>
		/// TexDimensions gives the texture rectangle as origin (X, Y) and extent (Z, W). Example:
		/// (0.5, 0, 0.25, 0.5) maps u over 0.5..0.75 and v over 0..0.5.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 Position, Vector2 Size, Vector4 TexDimensions)
		{
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, TexDimensions.X, TexDimensions.Y);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y, Position.Z, TexDimensions.X + TexDimensions.Z, TexDimensions.Y );
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, TexDimensions.X, TexDimensions.Y);
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y + Size.Y, Position.Z, TexDimensions.X, TexDimensions.Y + TexDimensions.W);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W);
		}

		/// <summary>
		/// Same layout as the plain quad, but each corner takes its own texture coordinate.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 Position, Vector2 Size, Vector2 TopLeft, Vector2 TopRight, Vector2 BottomLeft, Vector2 BottomRight)
		{
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, TopLeft.X, TopLeft.Y);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, BottomRight.X, BottomRight.Y);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y, Position.Z, TopRight.X, TopRight.Y );
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, TopLeft.X, TopLeft.Y);
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y + Size.Y, Position.Z, BottomLeft.X, BottomLeft.Y);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, BottomRight.X, BottomRight.Y);
		}

		/// <summary>
		/// Writes a quad of Size that is centred on Position and rotated by Theta in the XY plane.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 Position, Vector2 Size, float Theta)
		{
			// IV is used as (cos, sin) of Theta in the rotation formula below.
			Vector2 IV = Vector2.Rotation(Theta);
			Vector2 HalfSize = Size*0.5f;

			Vector4 A = new Vector4(-HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
			Vector4 B = new Vector4( HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
			Vector4 C = new Vector4(-HalfSize.X,  HalfSize.Y, 0.0f, 1.0f);
			Vector4 D = new Vector4( HalfSize.X,  HalfSize.Y, 0.0f, 1.0f);

			// Applies x' = x·cos − y·sin and y' = y·cos + x·sin, then offsets by Position. The
			// result keeps z = Position.Z and w = 0 + 1 = 1. Example: Size (2,2) with IV = (0,1)
			// moves corner A from (-1,-1) to Position + (1,-1).
			A = new Vector4(Position,0.0f) + new Vector4((A.X*IV.X)-(A.Y*IV.Y), (A.Y*IV.X)+(A.X*IV.Y), A.Z, A.W);
			B = new Vector4(Position,0.0f) + new Vector4((B.X*IV.X)-(B.Y*IV.Y), (B.Y*IV.X)+(B.X*IV.Y), B.Z, B.W);
			C = new Vector4(Position,0.0f) + new Vector4((C.X*IV.X)-(C.Y*IV.Y), (C.Y*IV.X)+(C.X*IV.Y), C.Z, C.W);
			D = new Vector4(Position,0.0f) + new Vector4((D.X*IV.X)-(D.Y*IV.Y), (D.Y*IV.X)+(D.X*IV.Y), D.Z, D.W);

			// Writes triangles A-C-D and A-D-B. A gets UV (0,0), B gets (1,0), C gets (0,1) and D
			// gets (1,1).
			M.m_VertexList[q++].SetVertex(A, new Vector2(0.0f, 0.0f));
			M.m_VertexList[q++].SetVertex(C, new Vector2(0.0f, 1.0f));
			M.m_VertexList[q++].SetVertex(D, new Vector2(1.0f, 1.0f));
			M.m_VertexList[q++].SetVertex(A, new Vector2(0.0f, 0.0f));
			M.m_VertexList[q++].SetVertex(D, new Vector2(1.0f, 1.0f));
			M.m_VertexList[q++].SetVertex(B, new Vector2(1.0f, 0.0f));
		}

		/// <summary>
		/// PivotPoint is measured from corner A of the unrotated quad. The quad rotates about that
		/// point, and the point lands on Position. Example: Size (4,2) with pivot (0,0) puts corner
		/// A at Position; pivot (2,1) matches the centred overload.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 Position, Vector2 Size, Vector2 PivotPoint, float Theta)
		{
			Vector2 IV = Vector2.Rotation(Theta);

			Vector4 A = new Vector4(-PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
			Vector4 B = new Vector4(Size.X-PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
			Vector4 C = new Vector4(-PivotPoint.X, Size.Y-PivotPoint.Y, 0.0f, 1.0f);
			Vector4 D = new Vector4(Size.X-PivotPoint.X, Size.Y-PivotPoint.Y, 0.0f, 1.0f);

			A = new Vector4(Position,0.0f) + new Vector4((A.X*IV.X)-(A.Y*IV.Y), (A.Y*IV.X)+(A.X*IV.Y), A.Z, A.W);
			B = new Vector4(Position,0.0f) + new Vector4((B.X*IV.X)-(B.Y*IV.Y), (B.Y*IV.X)+(B.X*IV.Y), B.Z, B.W);
			C = new Vector4(Position,0.0f) + new Vector4((C.X*IV.X)-(C.Y*IV.Y), (C.Y*IV.X)+(C.X*IV.Y), C.Z, C.W);
			D = new Vector4(Position,0.0f) + new Vector4((D.X*IV.X)-(D.Y*IV.Y), (D.Y*IV.X)+(D.X*IV.Y), D.Z, D.W);

			M.m_VertexList[q++].SetVertex(A, new Vector2(0.0f, 0.0f));
			M.m_VertexList[q++].SetVertex(C, new Vector2(0.0f, 1.0f));
			M.m_VertexList[q++].SetVertex(D, new Vector2(1.0f, 1.0f));
			M.m_VertexList[q++].SetVertex(A, new Vector2(0.0f, 0.0f));
			M.m_VertexList[q++].SetVertex(D, new Vector2(1.0f, 1.0f));
			M.m_VertexList[q++].SetVertex(B, new Vector2(1.0f, 0.0f));
		}


		/// <summary>
		/// Centred rotation combined with the TexDimensions rectangle. Writing z = 0 and w = 1
		/// directly gives the same result as copying A.Z and A.W in the other overloads.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 Position, Vector2 Size, Vector4 TexDimensions, float Theta)
		{
			Vector2 IV = Vector2.Rotation(Theta);
			Vector2 HalfSize = Size*0.5f;

			Vector4 A = new Vector4(-HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
			Vector4 B = new Vector4( HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
			Vector4 C = new Vector4(-HalfSize.X,  HalfSize.Y, 0.0f, 1.0f);
			Vector4 D = new Vector4( HalfSize.X,  HalfSize.Y, 0.0f, 1.0f);

			A = new Vector4(Position,0.0f) + new Vector4((A.X*IV.X)-(A.Y*IV.Y), (A.Y*IV.X)+(A.X*IV.Y), 0.0f, 1.0f);
			B = new Vector4(Position,0.0f) + new Vector4((B.X*IV.X)-(B.Y*IV.Y), (B.Y*IV.X)+(B.X*IV.Y), 0.0f, 1.0f);
			C = new Vector4(Position,0.0f) + new Vector4((C.X*IV.X)-(C.Y*IV.Y), (C.Y*IV.X)+(C.X*IV.Y), 0.0f, 1.0f);
			D = new Vector4(Position,0.0f) + new Vector4((D.X*IV.X)-(D.Y*IV.Y), (D.Y*IV.X)+(D.X*IV.Y), 0.0f, 1.0f);


			M.m_VertexList[q++].SetVertex(A, new Vector2(TexDimensions.X, TexDimensions.Y));
			M.m_VertexList[q++].SetVertex(C, new Vector2(TexDimensions.X, TexDimensions.Y + TexDimensions.W));
			M.m_VertexList[q++].SetVertex(D, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));
			M.m_VertexList[q++].SetVertex(A, new Vector2(TexDimensions.X, TexDimensions.Y));
			M.m_VertexList[q++].SetVertex(D, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));
			M.m_VertexList[q++].SetVertex(B, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y));
		}

		/// <summary>
		/// Pivot rotation combined with the TexDimensions rectangle. Corners A, B, C and D take the
		/// rectangle's top-left, top-right, bottom-left and bottom-right.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 Position, Vector2 Size, Vector4 TexDimensions, Vector2 PivotPoint, float Theta)
		{
			Vector2 IV = Vector2.Rotation(Theta);

			Vector4 A = new Vector4( -PivotPoint.X,  -PivotPoint.Y,  0.0f, 1.0f);
			Vector4 B = new Vector4(Size.X-PivotPoint.X, -PivotPoint.Y,  0.0f, 1.0f);
			Vector4 C = new Vector4( -PivotPoint.X, Size.Y-PivotPoint.Y, 0.0f, 1.0f);
			Vector4 D = new Vector4(Size.X-PivotPoint.X, Size.Y-PivotPoint.Y, 0.0f, 1.0f);

			A = new Vector4(Position,0.0f) + new Vector4((A.X*IV.X)-(A.Y*IV.Y), (A.Y*IV.X)+(A.X*IV.Y), A.Z, A.W);
			B = new Vector4(Position,0.0f) + new Vector4((B.X*IV.X)-(B.Y*IV.Y), (B.Y*IV.X)+(B.X*IV.Y), B.Z, B.W);
			C = new Vector4(Position,0.0f) + new Vector4((C.X*IV.X)-(C.Y*IV.Y), (C.Y*IV.X)+(C.X*IV.Y), C.Z, C.W);
			D = new Vector4(Position,0.0f) + new Vector4((D.X*IV.X)-(D.Y*IV.Y), (D.Y*IV.X)+(D.X*IV.Y), D.Z, D.W);


			M.m_VertexList[q++].SetVertex(A, new Vector2(TexDimensions.X, TexDimensions.Y));
			M.m_VertexList[q++].SetVertex(C, new Vector2(TexDimensions.X, TexDimensions.Y + TexDimensions.W));
			M.m_VertexList[q++].SetVertex(D, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));
			M.m_VertexList[q++].SetVertex(A, new Vector2(TexDimensions.X, TexDimensions.Y));
			M.m_VertexList[q++].SetVertex(D, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));
			M.m_VertexList[q++].SetVertex(B, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y));
		}

		/// <summary>
		/// Centred rotation with explicit per-corner texture coordinates, using the same triangle
		/// order A-C-D and A-D-B.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 Position, Vector2 Size, Vector2 TexCoordTopLeft, Vector2 TexCoordTopRight, Vector2 TexCoordBottomLeft, Vector2 TexCoordBottomRight, float Theta)
		{
			Vector2 IV = Vector2.Rotation(Theta);
			Vector2 HalfSize = Size*0.5f;

			Vector4 A = new Vector4(-HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
			Vector4 B = new Vector4( HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
			Vector4 C = new Vector4(-HalfSize.X,  HalfSize.Y, 0.0f, 1.0f);
			Vector4 D = new Vector4( HalfSize.X,  HalfSize.Y, 0.0f, 1.0f);

			A = new Vector4(Position,0.0f) + new Vector4((A.X*IV.X)-(A.Y*IV.Y), (A.Y*IV.X)+(A.X*IV.Y), A.Z, A.W);
			B = new Vector4(Position,0.0f) + new Vector4((B.X*IV.X)-(B.Y*IV.Y), (B.Y*IV.X)+(B.X*IV.Y), B.Z, B.W);
			C = new Vector4(Position,0.0f) + new Vector4((C.X*IV.X)-(C.Y*IV.Y), (C.Y*IV.X)+(C.X*IV.Y), C.Z, C.W);
			D = new Vector4(Position,0.0f) + new Vector4((D.X*IV.X)-(D.Y*IV.Y), (D.Y*IV.X)+(D.X*IV.Y), D.Z, D.W);

			M.m_VertexList[q++].SetVertex(A, TexCoordTopLeft);
			M.m_VertexList[q++].SetVertex(C, TexCoordBottomLeft);
			M.m_VertexList[q++].SetVertex(D, TexCoordBottomRight);
			M.m_VertexList[q++].SetVertex(A, TexCoordTopLeft);
			M.m_VertexList[q++].SetVertex(D, TexCoordBottomRight);
			M.m_VertexList[q++].SetVertex(B, TexCoordTopRight);
		}

		/// <summary>
		/// Pivot rotation with explicit per-corner texture coordinates.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 Position, Vector2 Size, Vector2 TexCoordTopLeft, Vector2 TexCoordTopRight, Vector2 TexCoordBottomLeft, Vector2 TexCoordBottomRight, Vector2 PivotPoint, float Theta)
		{
			Vector2 IV = Vector2.Rotation(Theta);

			Vector4 A = new Vector4(-PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
			Vector4 B = new Vector4(Size.X-PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
			Vector4 C = new Vector4(-PivotPoint.X, Size.Y-PivotPoint.Y, 0.0f, 1.0f);
			Vector4 D = new Vector4(Size.X-PivotPoint.X, Size.Y-PivotPoint.Y, 0.0f, 1.0f);

			A = new Vector4(Position,0.0f) + new Vector4((A.X*IV.X)-(A.Y*IV.Y), (A.Y*IV.X)+(A.X*IV.Y), A.Z, A.W);
			B = new Vector4(Position,0.0f) + new Vector4((B.X*IV.X)-(B.Y*IV.Y), (B.Y*IV.X)+(B.X*IV.Y), B.Z, B.W);
			C = new Vector4(Position,0.0f) + new Vector4((C.X*IV.X)-(C.Y*IV.Y), (C.Y*IV.X)+(C.X*IV.Y), C.Z, C.W);
			D = new Vector4(Position,0.0f) + new Vector4((D.X*IV.X)-(D.Y*IV.Y), (D.Y*IV.X)+(D.X*IV.Y), D.Z, D.W);


			M.m_VertexList[q++].SetVertex(A, TexCoordTopLeft);
			M.m_VertexList[q++].SetVertex(C, TexCoordBottomLeft);
			M.m_VertexList[q++].SetVertex(D, TexCoordBottomRight);
			M.m_VertexList[q++].SetVertex(A, TexCoordTopLeft);
			M.m_VertexList[q++].SetVertex(D, TexCoordBottomRight);
			M.m_VertexList[q++].SetVertex(B, TexCoordTopRight);
		}

		/// <summary>
		/// Uses four arbitrary points in order A, B, C, D and writes triangles A-B-C and A-C-D. A
		/// gets the rectangle's top-left UV, B its top-right, C its bottom-right and D its
		/// bottom-left. All four get w = 1.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Texture> M, int q, Vector3 PointA, Vector3 PointB, Vector3 PointC, Vector3 PointD, Vector4 TexDimensions)
		{
			M.m_VertexList[q++].SetVertex(PointA, new Vector2(TexDimensions.X, TexDimensions.Y));
			M.m_VertexList[q++].SetVertex(PointB, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y));
			M.m_VertexList[q++].SetVertex(PointC, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));
			M.m_VertexList[q++].SetVertex(PointA, new Vector2(TexDimensions.X, TexDimensions.Y));
			M.m_VertexList[q++].SetVertex(PointC, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));
			M.m_VertexList[q++].SetVertex(PointD, new Vector2(TexDimensions.X, TexDimensions.Y + TexDimensions.W));
		}

		/// <summary>
		/// Default UVs put A at (0,0), B at (1,0) and C at (0,1), so the triangle samples half of
		/// the texture.
		/// </summary>
		public static void SetBufferTri(SPEMesh<SPEVertex_Texture> M, int t, Vector3 PointA, Vector3 PointB, Vector3 PointC)
		{
			M.m_VertexList[t++].SetVertex(PointA, new Vector2(0.0f, 0.0f));
			M.m_VertexList[t++].SetVertex(PointB, new Vector2(1.0f, 0.0f));
			M.m_VertexList[t++].SetVertex(PointC, new Vector2(0.0f, 1.0f));
		}

		public static void SetBufferTri(SPEMesh<SPEVertex_Texture> M, int t, Vector3 PointA, Vector3 PointB, Vector3 PointC, Vector2 TexCoordA, Vector2 TexCoordB, Vector2 TexCoordC)
		{
			M.m_VertexList[t++].SetVertex(PointA, TexCoordA);
			M.m_VertexList[t++].SetVertex(PointB, TexCoordB);
			M.m_VertexList[t++].SetVertex(PointC, TexCoordC);
		}

		/// <summary>
		/// Default UVs run along the texture's top row, from u = 0 at A to u = 1 at B.
		/// </summary>
		public static void SetBufferLine(SPEMesh<SPEVertex_Texture> M, int l, Vector3 PointA, Vector3 PointB)
		{
			M.m_VertexList[l++].SetVertex(PointA, new Vector2(0.0f, 0.0f));
			M.m_VertexList[l++].SetVertex(PointB, new Vector2(1.0f, 0.0f));
		}

		public static void SetBufferLine(SPEMesh<SPEVertex_Texture> M, int l, Vector3 PointA, Vector3 PointB, Vector2 TexCoordA,Vector2 TexCoordB)
		{
			M.m_VertexList[l++].SetVertex(PointA, TexCoordA);
			M.m_VertexList[l++].SetVertex(PointB, TexCoordB);
		}

		/// <summary>
		/// Writes one vertex at index p. The caller advances p itself.
		/// </summary>
		public static void SetBufferPoint(SPEMesh<SPEVertex_Texture> M, int p, Vector4 Point, Vector2 TexCoord)
		{
			M.m_VertexList[p].SetVertex(Point, TexCoord);
		}

		public static void SetBufferPoint(SPEMesh<SPEVertex_Texture> M, int p, Vector3 Point, Vector2 TexCoord)
		{
			M.m_VertexList[p].SetVertex(Point, TexCoord);
		}

		/// <summary>
		/// Uses texture coordinate (0,0).
		/// </summary>
		public static void SetBufferPoint(SPEMesh<SPEVertex_Texture> M, int p, Vector3 Point)
		{
			M.m_VertexList[p].SetVertex(Point, new Vector2(0.0f,0.0f));
		}
		
		// Set Material
		public static int WriteRenderMaterial(SPEMesh M,SPERenderObject RO, SPERenderMaterial RM, bool Translated)
		{
			// When Translated is set, vertex indices are read from the second half of
			// RO.m_VertexList. Example: a list of length 8 gives an offset of 4, so m_VertexIndex
			// 1 reads element 5.
			int ModelOffset = (Translated)? RO.m_VertexList.Length/2 : 0;
			// M must really be an SPEMesh<SPEVertex_Texture>. The as-cast yields null otherwise,
			// and the result is used below without a check.
			SPEMesh<SPEVertex_Texture> TargetMeshType = M as SPEMesh<SPEVertex_Texture>;
			// The mesh reserves one slot per render-list entry and returns the first index, or -1.
			// On -1 the method writes nothing and passes -1 back to the caller.
			int Offset = M.PreparePointBuffer(RM.m_RenderList.Length);

			if(Offset == -1)
			{
				return Offset;
			}

			// i walks the reserved mesh slots while r walks the render list in step with it.
			for( int i = Offset, r = 0; i < Offset + RM.m_RenderList.Length; i++, r++)
			{
				// Each model vertex is a three-component point extended with w = 1.
				TargetMeshType.m_VertexList[i].m_Position = new Vector4(RO.m_VertexList[RM.m_RenderList[r].m_VertexIndex + ModelOffset], 1.0f);
				TargetMeshType.m_VertexList[i].m_TexCoord = RM.m_RenderList[r].m_TexCoord;
			}

			return Offset;
		}

		/// <summary>
		/// Writes one glyph as a six-vertex quad at Position. Its size comes from Glyph.m_Size and
		/// its texture corners from the glyph's corner coordinates.
		/// </summary>
		public static int WriteFontCharacter(SPEMesh M, int o, SPEGlyphTable Table, SPEGlyph Glyph, Vector2 Position, Vector4 Color)
		{
			SPEMesh<SPEVertex_Texture> TargetMeshType = M as SPEMesh<SPEVertex_Texture>;

			// Y grows downward: the bottom corners sit at Position.Y plus the glyph height.
			Vector4 TopLeft = new Vector4(Position.X, Position.Y, 0.0f, 1.0f);
			Vector4 TopRight = new Vector4(Position.X + Glyph.m_Size.X, Position.Y, 0.0f, 1.0f);
			Vector4 BottomLeft = new Vector4(Position.X, Position.Y + Glyph.m_Size.Y, 0.0f, 1.0f);
			Vector4 BottomRight = new Vector4(Position.X + Glyph.m_Size.X, Position.Y + Glyph.m_Size.Y, 0.0f, 1.0f);

			// Writes triangles TopLeft-BottomLeft-TopRight and TopRight-BottomLeft-BottomRight.
			TargetMeshType.m_VertexList[o++].SetVertex(TopLeft, Glyph.TopLeft);
			TargetMeshType.m_VertexList[o++].SetVertex(BottomLeft, Glyph.BottomLeft);
			TargetMeshType.m_VertexList[o++].SetVertex(TopRight, Glyph.TopRight);
			TargetMeshType.m_VertexList[o++].SetVertex(TopRight, Glyph.TopRight);
			TargetMeshType.m_VertexList[o++].SetVertex(BottomLeft, Glyph.BottomLeft);
			TargetMeshType.m_VertexList[o++].SetVertex(BottomRight, Glyph.BottomRight);

			// Returns the index just past the six written vertices, so successive characters can
			// be chained.
			return o;
		}

		/// <summary>
		/// Must stay equal to the number of vertices WriteFontCharacter writes, so callers can
		/// reserve space for each character.
		/// </summary>
		public static int FontCharacterVertexCount()
		{
			return 6;
		}
		
		/// <summary>
		/// Builds a vertex buffer for the given vertex count. Float4 and then Float2 mirror
		/// m_Position and m_TexCoord, so the element order must follow any change to the struct's
		/// fields.
		/// </summary>
		public static VertexBuffer MakeVertexBuffer(int Vertices)
		{
			VertexFormat[] Format = new VertexFormat[2];
			Format[0] = VertexFormat.Float4;
			Format[1] = VertexFormat.Float2;

			return new VertexBuffer( Vertices, Format );
		}
	}
}
