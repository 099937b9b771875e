/*
 * Builds position-only vertices and writes shapes into an SPEMesh vertex list, starting at a
 * caller-given index. Circles, arcs, quads, triangles, lines and points become triangle-list or
 * line-list vertices. The static writers call SetVertex on entries of M.m_VertexList and advance a
 * local index, so the caller must already have sized the list to hold every vertex written.
 * WriteRenderMaterial and WriteFontCharacter convert a general SPEMesh with an "as" cast.
 * MakeVertexBuffer creates a buffer whose single Float4 attribute matches the one Vector4 field.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace SPEngine
{
	/// <summary>
	/// Vertex layout with one homogeneous position and no color or texture data, so one Float4 per
	/// vertex describes it.
	/// </summary>
	public struct SPEVertex_Position
	{
		/// <summary>
		/// The overloads taking three components set w to 1, which makes the stored value a point,
		/// not a direction.
		/// </summary>
		public Vector4 m_Position;

		public void		SetVertex(float x, float y, float z, float w)
			{
				m_Position = new Vector4(x, y, z, w);
			
			}
		public void SetVertex(float x, float y, float z)
			{
				m_Position = new Vector4(x, y, z, 1.0f);
		
			}
		public void SetVertex(Vector4 Position)
			{
				m_Position = Position;
			
			}
		public void SetVertex(Vector3 Position)
			{
				m_Position = new Vector4(Position, 1.0f);
		
			}

		public void	SetPosition(float x, float y, float z, float w)
			{
				m_Position = new Vector4(x, y, z, w);
			
			}
		public void SetPosition(float x, float y, float z)
			{
				m_Position = new Vector4(x, y, z, 1.0f);
		
			}

		/// <summary>
		/// Writes Steps pie-slice triangles as three vertices each (previous rim point, centre,
		/// next rim point), filling indices t to t+3*Steps-1. PreCalc starts at angle -OneStep,
		/// which is the same rim point as (Steps-1)*OneStep, so the first slice closes the ring
		/// onto the last one.
		/// </summary>
		public static void 	SetBufferTriangleCircle(SPEMesh<SPEVertex_Position> M, int t, Vector3 Position, float Radius, int Steps)
		{
			// For example, Steps = 4 gives OneStep = pi/2, and the slices run -pi/2 to 0, 0 to
			// pi/2, pi/2 to pi, and pi to 3pi/2.
			float	OneStep	= 	(2.0f * (float)Math.PI) / Steps;
			Vector3 PreCalc	= 	new Vector3(FMath.Cos(-OneStep), FMath.Sin(-OneStep), 0);
			
			for(int i = 0; i < Steps; i++)
			{
				Vector3 PostCalc = new Vector3(FMath.Cos(OneStep * i), FMath.Sin(OneStep * i), 0);
				
				M.m_VertexList[t].SetVertex(Position + PreCalc * Radius);
				t++;

				M.m_VertexList[t].SetVertex(Position);
				t++;

				M.m_VertexList[t].SetVertex(Position + PostCalc * Radius);
				t++;
				
				PreCalc = PostCalc;
			}
		}
		
		/// <summary>
		/// Arc variant that fans from MinTheta to MaxTheta instead of a full turn. Rim points are
		/// taken at MinTheta plus (i+1)*OneStep, so the last one lands exactly on MaxTheta.
		/// </summary>
		public static void SetBufferTriangleCircle(SPEMesh<SPEVertex_Position> M, int t, Vector3 Position, float Radius, int Steps, float MinTheta, float MaxTheta)
        {
            float OneStep = (MaxTheta - MinTheta) / Steps;
            Vector3 PreCalc = new Vector3(FMath.Cos(MinTheta), FMath.Sin(MinTheta), 0);
            for (int i = 0; i < Steps; i++)
            {
                Vector3 PostCalc = new Vector3(FMath.Cos(MinTheta + (i + 1) * OneStep), FMath.Sin(MinTheta + (i + 1) * OneStep), 0);
                M.m_VertexList[t].SetVertex(Position + PreCalc * Radius);
                t++;
                M.m_VertexList[t].SetVertex(Position);
                t++;
                M.m_VertexList[t].SetVertex(Position + PostCalc * Radius);
                t++;
                PreCalc = PostCalc;
            }
        }
		
		/// <summary>
		/// Outline version of the full circle that writes 2*Steps vertices as Steps separate
		/// segments between consecutive rim points. Like the filled version, it starts at -OneStep
		/// so the ring closes.
		/// </summary>
		public static void 	SetBufferLineCircle(SPEMesh<SPEVertex_Position> M, int l, Vector3 Position, float Radius, int Steps)
		{
			float	OneStep	= 	(2.0f * (float)Math.PI) / Steps;
			Vector3 PreCalc	= 	new Vector3(FMath.Cos(-OneStep), FMath.Sin(-OneStep), 0);
			
			for(int i = 0; i < Steps; i++)
			{
				Vector3 PostCalc = new Vector3(FMath.Cos(OneStep * i), FMath.Sin(OneStep * i), 0);
				
				M.m_VertexList[l].SetVertex(Position + PreCalc * Radius);
				l++;

				M.m_VertexList[l].SetVertex(Position + PostCalc * Radius);
				l++;
				
				PreCalc = PostCalc;
			}
		}

		/// <summary>
		/// Outline of an arc from MinTheta to MaxTheta that writes 2*Steps vertices. The ends are
		/// not joined back to the centre.
		/// </summary>
		public static void SetBufferLineCircle(SPEMesh<SPEVertex_Position> M, int l, Vector3 Position, float Radius, int Steps, float MinTheta, float MaxTheta)
		{
			float OneStep = (MaxTheta - MinTheta) / Steps;
			Vector3 PreCalc = new Vector3(FMath.Cos(MinTheta), FMath.Sin(MinTheta), 0);

			for (int i = 0; i < Steps; i++)
			{
				Vector3 PostCalc = new Vector3(FMath.Cos(MinTheta + OneStep * (i + 1)), FMath.Sin(MinTheta + OneStep * (i + 1)), 0);

				M.m_VertexList[l].SetVertex(Position + PreCalc * Radius);
				l++;
				M.m_VertexList[l].SetVertex(Position + PostCalc * Radius);
				l++;
				PreCalc = PostCalc;
			}

		}
		
		/// <summary>
		/// Axis-aligned quad with Position as its lower-left corner, written as two triangles: (P,
		/// P+Size, P+Size.X) and (P, P+Size.Y, P+Size).
		/// </summary>
		public static void	SetBufferQuad(SPEMesh<SPEVertex_Position> M, int q, Vector3 Position, Vector2 Size)
		{
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y, Position.Z);
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z);
			M.m_VertexList[q++].SetVertex(Position.X, Position.Y + Size.Y, Position.Z);
			M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z);
		}
		
		
		/// <summary>
		/// Quad centred on Position and rotated by Theta about that centre. Each corner offset (x,
		/// y) becomes (x*c - y*s, y*c + x*s), where (c, s) is the RotationCalc vector.
		/// </summary>
		public static void	SetBufferQuad(SPEMesh<SPEVertex_Position> M, int q, Vector3 Position, Vector2 Size, float Theta)
		{
			Vector2		RotationCalc	=	Vector2.Rotation(Theta);
			// For example, Size (2,4) with Theta 0 gives HalfSize (1,2), so Lb = Position +
			// (-1,-2) and Rt = Position + (1,2).
			Vector2		HalfSize		=	Size * 0.5f;
			
			Vector4 Lb = new Vector4(-HalfSize.X, -HalfSize.Y, 0, 1);
			Vector4 Rb = new Vector4(+HalfSize.X, -HalfSize.Y, 0, 1);
			Vector4 Lt = new Vector4(-HalfSize.X, +HalfSize.Y, 0, 1);
			Vector4 Rt = new Vector4(+HalfSize.X, +HalfSize.Y, 0, 1);
			
			// Position is widened with w = 0 so the sum keeps the corner's w of 1.
			Lb = new Vector4(Position, 0) + new Vector4(Lb.X * RotationCalc.X - Lb.Y * RotationCalc.Y, Lb.Y * RotationCalc.X + Lb.X * RotationCalc.Y, Lb.Z, Lb.W);
			Rb = new Vector4(Position, 0) + new Vector4(Rb.X * RotationCalc.X - Rb.Y * RotationCalc.Y, Rb.Y * RotationCalc.X + Rb.X * RotationCalc.Y, Rb.Z, Rb.W);
			Lt = new Vector4(Position, 0) + new Vector4(Lt.X * RotationCalc.X - Lt.Y * RotationCalc.Y, Lt.Y * RotationCalc.X + Lt.X * RotationCalc.Y, Lt.Z, Lt.W);
			Rt = new Vector4(Position, 0) + new Vector4(Rt.X * RotationCalc.X - Rt.Y * RotationCalc.Y, Rt.Y * RotationCalc.X + Rt.X * RotationCalc.Y, Rt.Z, Rt.W);
			
			// Triangles Lb-Lt-Rt and Lb-Rt-Rb share the Lb-Rt diagonal and wind the same way.
			M.m_VertexList[q++].SetVertex( Lb );
			M.m_VertexList[q++].SetVertex( Lt );
			M.m_VertexList[q++].SetVertex( Rt );
			
			M.m_VertexList[q++].SetVertex( Lb );
			M.m_VertexList[q++].SetVertex( Rt );
			M.m_VertexList[q++].SetVertex( Rb );
		}
		
		/// <summary>
		/// Corners are measured from PivotPoint inside the quad, so the rotation turns about the
		/// pivot and the pivot lands on Position. With PivotPoint (0,0), Lb sits at Position.
		/// </summary>
		public static void SetBufferQuad(SPEMesh<SPEVertex_Position> M, int q, Vector3 Position, Vector2 Size, Vector2 PivotPoint, float Theta)
		{
			Vector2 RotationCalc = Vector2.Rotation(Theta);
			
			Vector4 Lb = new Vector4(-PivotPoint.X, -PivotPoint.Y, 0, 1);
			Vector4 Rb = new Vector4(Size.X - PivotPoint.X, -PivotPoint.Y, 0, 1);
			Vector4 Lt = new Vector4(-PivotPoint.X, Size.Y - PivotPoint.Y, 0, 1);
			Vector4 Rt = new Vector4(Size.X - PivotPoint.X, Size.Y - PivotPoint.Y, 0, 1);
			
			Lb = new Vector4(Position, 0) + new Vector4(Lb.X * RotationCalc.X - Lb.Y * RotationCalc.Y, Lb.Y * RotationCalc.X + Lb.X * RotationCalc.Y, Lb.Z, Lb.W);
			Rb = new Vector4(Position, 0) + new Vector4(Rb.X * RotationCalc.X - Rb.Y * RotationCalc.Y, Rb.Y * RotationCalc.X + Rb.X * RotationCalc.Y, Rb.Z, Rb.W);
			Lt = new Vector4(Position, 0) + new Vector4(Lt.X * RotationCalc.X - Lt.Y * RotationCalc.Y, Lt.Y * RotationCalc.X + Lt.X * RotationCalc.Y, Lt.Z, Lt.W);
			Rt = new Vector4(Position, 0) + new Vector4(Rt.X * RotationCalc.X - Rt.Y * RotationCalc.Y, Rt.Y * RotationCalc.X + Rt.X * RotationCalc.Y, Rt.Z, Rt.W);
			
			M.m_VertexList[q++].SetVertex(Lb);
			M.m_VertexList[q++].SetVertex(Lt);
			M.m_VertexList[q++].SetVertex(Rt);
			
			M.m_VertexList[q++].SetVertex(Lb);
			M.m_VertexList[q++].SetVertex(Rt);
			M.m_VertexList[q++].SetVertex(Rb);
		}

		/// <summary>
		/// Writes three vertices starting at t. A Vector3 point gets w = 1.
		/// </summary>
		public static void	SetBufferTri(SPEMesh<SPEVertex_Position> M, int t, Vector3 PointA, Vector3 PointB, Vector3 PointC)
		{
			M.m_VertexList[t++].SetVertex(PointA);
			M.m_VertexList[t++].SetVertex(PointB);
			M.m_VertexList[t++].SetVertex(PointC);
		}

		/// <summary>
		/// Writes two vertices starting at l, forming one line-list segment.
		/// </summary>
		public static void	SetBufferLine(SPEMesh<SPEVertex_Position> M, int l, Vector3 PointA, Vector3 PointB)
		{
			M.m_VertexList[l++].SetVertex(PointA);
			M.m_VertexList[l++].SetVertex(PointB);
		}

		public static void	SetBufferPoint(SPEMesh<SPEVertex_Position> M, int p, Vector4 Point)
		{
			M.m_VertexList[p].SetVertex(Point);
		}
		public static void	SetBufferPoint(SPEMesh<SPEVertex_Position> M, int p, Vector3 Point)
		{
			M.m_VertexList[p].SetVertex(Point);
		}


		/// <summary>
		/// Copies one point per render-list entry into space reserved by PreparePointBuffer. It
		/// returns the start index, or -1 unchanged when that call gives -1, in which case nothing
		/// is written.
		/// </summary>
		public static int WriteRenderMaterial(SPEMesh M, SPERenderObject RO, SPERenderMaterial RM, bool Translated)
		{
			// When Translated, the lookup reads from the second half of RO.m_VertexList. With 10
			// source vertices, index 2 reads entry 7.
			int t = Translated ? RO.m_VertexList.Length / 2 : 0;
			
			SPEMesh<SPEVertex_Position> PMesh = M as SPEMesh<SPEVertex_Position>;
			int S = M.PreparePointBuffer(RM.m_RenderList.Length);
			
			if( S == -1 ) return 	S;
			
			for(int i = 0, Count = S; Count < S + RM.m_RenderList.Length; i++, Count++)
			{
				PMesh.m_VertexList[Count].m_Position = new Vector4(RO.m_VertexList[RM.m_RenderList[i].m_VertexIndex + t], 1.0f);
			}
			
			return S;
		}
		
		/// <summary>
		/// Writes one glyph quad of Glyph.m_Size with its lower-left corner at Position. It returns
		/// o advanced by six, so calls can be chained.
		/// </summary>
		public static int WriteFontCharacter(SPEMesh M, int o, SPEGlyphTable Table, SPEGlyph Glyph, Vector2 Position, Vector4 Color)
		{
			SPEMesh<SPEVertex_Position> PMesh = M as SPEMesh<SPEVertex_Position>;
			
			Vector4	Quad_Left_Bottom	=	new Vector4(Position.X 						, Position.Y 						, 0, 1);
			Vector4	Quad_Right_Bottom	=	new Vector4(Position.X + Glyph.m_Size.X 	, Position.Y 						, 0, 1);
			Vector4	Quad_Left_Top		=	new Vector4(Position.X 						, Position.Y + Glyph.m_Size.Y 		, 0, 1);
			Vector4 Quad_Right_Top		=	new Vector4(Position.X + Glyph.m_Size.X 	, Position.Y + Glyph.m_Size.Y 		, 0, 1);
			
			PMesh.m_VertexList[o++].SetVertex(	Quad_Left_Bottom	);
			PMesh.m_VertexList[o++].SetVertex(	Quad_Left_Top		);
			PMesh.m_VertexList[o++].SetVertex(	Quad_Right_Bottom	);
			
			PMesh.m_VertexList[o++].SetVertex(	Quad_Right_Bottom	);
			PMesh.m_VertexList[o++].SetVertex(	Quad_Left_Top		);
			PMesh.m_VertexList[o++].SetVertex(	Quad_Right_Top		);			
			
			return o;
		}
		
		/// <summary>
		/// Must match the six vertices WriteFontCharacter writes per glyph.
		/// </summary>
		public static int FontCharacterVertexCount()
		{
			return 6;
		}
		

		
		/// <summary>
		/// One Float4 per vertex, matching the Vector4 m_Position layout of this struct.
		/// </summary>
		public static VertexBuffer MakeVertexBuffer(int Vertices)
		{
			VertexFormat[]	Format	=	{VertexFormat.Float4};
			return	new 	VertexBuffer(Vertices, Format);
		}
		
		
	}
}
