/*
 * Defines a vertex made of a four-float position, a four-float color and a two-float texture
 * coordinate, plus static helpers that write shapes into a mesh's vertex list. Each helper writes
 * a fixed run of consecutive vertices starting at a caller-given index: three per step for filled
 * circles, two per step for circle outlines, six for quads, three for triangles, two for lines and
 * one for points. The index is passed by value, so the increments inside a helper never reach the
 * caller, who must advance its own index by the count written and make sure the list is long
 * enough. WriteRenderMaterial reserves its own space through the mesh and WriteFontCharacter
 * returns the next free index. MakeVertexBuffer builds a GPU buffer whose format order matches the
 * field order of the struct.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace SPEngine
{
    /// <summary>
    /// Field order is the memory order of the vertex and must stay Position, Color, TexCoord to
    /// match the Float4, Float4, Float2 format built in MakeVertexBuffer.
    /// </summary>
    public struct SPEVertex_Simple
    {
        public Vector4 m_Position;  //Position of the geometry, in (x,y,z,w) format
        public Vector4 m_Color;    //Color of the pixel, expressed as (r,g,b,a)
        public Vector2 m_TexCoord;    //TextureCoordinates, expressed as (u,v).

        /// <summary>
        /// Sets all three fields at once; the other SetVertex overloads are the same with fewer or
        /// packed arguments.
        /// </summary>
        public void SetVertex(float x, float y, float z, float w, float r, float g, float b, float a, float u, float v)
        {
            m_Position = new Vector4(x, y, z, w);
            m_Color = new Vector4(r, g, b, a);
            m_TexCoord = new Vector2(u, v);
        }
        /// <summary>
        /// Same as the overload above but fixes w at 1.0, the usual value for a point in
        /// homogeneous coordinates, so translations in a 4x4 matrix apply to it.
        /// </summary>
        public void SetVertex(float x, float y, float z, float r, float g, float b, float a, float u, float v)
	    {
            m_Position = new Vector4(x, y, z, 1.0f);
            m_Color = new Vector4(r, g, b, a);
            m_TexCoord = new Vector2(u, v);
	    }
        public void SetVertex(Vector4 Position, Vector4 Color, Vector2 TexCoord)
	    {
            m_Position = Position;
            m_Color = Color;
            m_TexCoord = TexCoord;
	    }
        /// <summary>
        /// Widens the 3D position to four components with w = 1.0; most shape helpers below go
        /// through this overload.
        /// </summary>
        public void SetVertex(Vector3 Position, Vector4 Color, Vector2 TexCoord)
	    {
            m_Position = new Vector4(Position, 1.0f);
            m_Color = Color;
            m_TexCoord = TexCoord;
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
        public void SetTextureCoord(float u, float v)
	    {
            m_TexCoord = new Vector2(u, v);
	    }
        /// <summary>
        /// Fills a full circle as Steps separate triangles, each made of the previous rim point,
        /// the center and the current rim point, so it writes 3 * Steps vertices from index t. A
        /// Steps of zero or less writes nothing.
        /// </summary>
        public static void SetBufferTriangleCircle(SPEMesh<SPEVertex_Simple> M, int t, Vector3 Position, float Radius, Vector4 Clr, int Steps)
        {
            float DeltaTheta = 2.0f * FMath.PI / Steps;

            // Starting one step before angle 0 makes the last triangle end at the point the first
            // one began from, closing the circle. Example with Steps = 4: DeltaTheta is pi/2, the
            // start point is at -pi/2, the loop's points are at 0, pi/2, pi and 3pi/2, and 3pi/2
            // is the same direction as -pi/2.
            Vector3 PreviousPoint = new Vector3(FMath.Cos(-DeltaTheta), FMath.Sin(-DeltaTheta), 0.0f);
            Vector3 CurrentPoint;

            for (int ti = 0; ti < Steps; ti++)
            {
                CurrentPoint = new Vector3(FMath.Cos(DeltaTheta * ti), FMath.Sin(DeltaTheta * ti), 0.0f);

                // Maps the unit-circle point from the range -1..1 into texture space 0..1, so the
                // texture is laid over the circle's bounding square; for example rim point (1, 0)
                // gets (1, 0.5) and the center below gets (0.5, 0.5).
                M.m_VertexList[t++].SetVertex(Position + PreviousPoint * Radius, Clr, (new Vector2(PreviousPoint.X, PreviousPoint.Y) + 1.0f) * 0.5f);
                M.m_VertexList[t++].SetVertex(Position, Clr, new Vector2(0.5f, 0.5f));
                M.m_VertexList[t++].SetVertex(Position + CurrentPoint * Radius, Clr, (new Vector2(CurrentPoint.X, CurrentPoint.Y) + 1.0f) * 0.5f);

                PreviousPoint = CurrentPoint;
            }
        }
        /// <summary>
        /// Fills a pie slice from MinTheta to MaxTheta (radians) with Steps triangles, 3 * Steps
        /// vertices. Unlike the full circle, both end angles are on the rim: with MinTheta 0,
        /// MaxTheta pi and Steps 2, the rim points are at 0, pi/2 and pi.
        /// </summary>
        public static void SetBufferTriangleCircle(SPEMesh<SPEVertex_Simple> M, int t, Vector3 Position, float Radius, Vector4 Clr, int Steps, float MinTheta, float MaxTheta)
        {
            float DeltaTheta = (MaxTheta - MinTheta) / Steps;

            Vector3 PreviousPoint = new Vector3(FMath.Cos(MinTheta), FMath.Sin(MinTheta), 0.0f);
            Vector3 CurrentPoint;

            for (int ti = 0; ti < Steps; ti++)
            {
                // Uses ti + 1 because the start point already sits at MinTheta, so the last pass
                // lands on exactly MaxTheta.
                CurrentPoint = new Vector3(FMath.Cos(MinTheta + (ti + 1) * DeltaTheta), FMath.Sin(MinTheta + (ti + 1) * DeltaTheta), 0.0f);

                M.m_VertexList[t++].SetVertex(Position + PreviousPoint * Radius, Clr, (new Vector2(PreviousPoint.X, PreviousPoint.Y) + 1.0f) * 0.5f);
                M.m_VertexList[t++].SetVertex(Position, Clr, new Vector2(0.5f, 0.5f));
                M.m_VertexList[t++].SetVertex(Position + CurrentPoint * Radius, Clr, (new Vector2(CurrentPoint.X, CurrentPoint.Y) + 1.0f) * 0.5f);

                PreviousPoint = CurrentPoint;
            }
        }
        /// <summary>
        /// Outlines a full circle as Steps separate two-vertex segments, 2 * Steps vertices, for
        /// line-list drawing; the start one step before angle 0 closes the loop the same way as the
        /// filled circle.
        /// </summary>
        public static void SetBufferLineCircle(SPEMesh<SPEVertex_Simple> M, int l, Vector3 Position, float Radius, Vector4 Clr, int Steps)
        {
            float DeltaTheta = 2.0f * FMath.PI / Steps;

            Vector3 PreviousPoint = new Vector3(FMath.Cos(-DeltaTheta), FMath.Sin(-DeltaTheta), 0.0f);
            Vector3 CurrentPoint;

            for (int li = 0; li < Steps; li++)
            {
                CurrentPoint = new Vector3(FMath.Cos(DeltaTheta * li), FMath.Sin(DeltaTheta * li), 0.0f);

                M.m_VertexList[l++].SetVertex(Position + PreviousPoint * Radius, Clr, (new Vector2(PreviousPoint.X, PreviousPoint.Y) + 1.0f) * 0.5f);
                M.m_VertexList[l++].SetVertex(Position + CurrentPoint * Radius, Clr, (new Vector2(CurrentPoint.X, CurrentPoint.Y) + 1.0f) * 0.5f);

                PreviousPoint = CurrentPoint;
            }
        }
        /// <summary>
        /// Outlines an arc from MinTheta to MaxTheta with Steps segments, 2 * Steps vertices; the
        /// ends are not joined to the center.
        /// </summary>
        public static void SetBufferLineCircle(SPEMesh<SPEVertex_Simple> M, int l, Vector3 Position, float Radius, Vector4 Clr, int Steps, float MinTheta, float MaxTheta)
        {
            float DeltaTheta = (MaxTheta - MinTheta) / Steps;

            Vector3 PreviousPoint = new Vector3(FMath.Cos(MinTheta), FMath.Sin(MinTheta), 0.0f);
            Vector3 CurrentPoint;

            for (int li = 0; li < Steps; li++)
            {
                CurrentPoint = new Vector3(FMath.Cos(MinTheta + DeltaTheta * (li + 1)), FMath.Sin(MinTheta + DeltaTheta * (li + 1)), 0.0f);

                M.m_VertexList[l++].SetVertex(Position + PreviousPoint * Radius, Clr, (new Vector2(PreviousPoint.X, PreviousPoint.Y) + 1.0f) * 0.5f);
                M.m_VertexList[l++].SetVertex(Position + CurrentPoint * Radius, Clr, (new Vector2(CurrentPoint.X, CurrentPoint.Y) + 1.0f) * 0.5f);

                PreviousPoint = CurrentPoint;
            }
        }
        /// <summary>
        /// Writes an axis-aligned rectangle as two triangles, six vertices, with Position as the
        /// corner that gets texture (0, 0) and Position + Size as the corner that gets (1, 1). Both
        /// triangles share the diagonal from Position to Position + Size; all vertices keep
        /// Position.Z.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 Position, Vector2 Size, Vector4 Clr)
        {
            M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, 0.0f, 0.0f);
            M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, 1.0f, 1.0f);
            M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, 1.0f, 0.0f);

            M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, 0.0f, 0.0f);
            M.m_VertexList[q++].SetVertex(Position.X, Position.Y + Size.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, 0.0f, 1.0f);
            M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, 1.0f, 1.0f);
        }
        /// <summary>
        /// TexDimensions is read as a texture rectangle (X, Y, width in Z, height in W): Position
        /// gets (X, Y) and the opposite corner (X + Z, Y + W). Example: (0.5, 0, 0.5, 0.5) spans u
        /// from 0.5 to 1.0 and v from 0 to 0.5.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 Position, Vector2 Size, Vector4 Clr, Vector4 TexDimensions)
        {
            M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, TexDimensions.X, TexDimensions.Y);
            M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W);
            M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, TexDimensions.X + TexDimensions.Z, TexDimensions.Y);

            M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, TexDimensions.X, TexDimensions.Y);
            M.m_VertexList[q++].SetVertex(Position.X, Position.Y + Size.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, TexDimensions.X, TexDimensions.Y + TexDimensions.W);
            M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W);
        }
        /// <summary>
        /// Same rectangle as above, but each corner's texture coordinate is given directly; "top"
        /// is the Position.Y edge and "bottom" the Position.Y + Size.Y edge.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 Position, Vector2 Size, Vector4 Clr, Vector2 TopLeft, Vector2 TopRight, Vector2 BottomLeft, Vector2 BottomRight)
        {
            M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, TopLeft.X, TopLeft.Y);
            M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, BottomRight.X, BottomRight.Y);
            M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, TopRight.X, TopRight.Y);

            M.m_VertexList[q++].SetVertex(Position.X, Position.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, TopLeft.X, TopLeft.Y);
            M.m_VertexList[q++].SetVertex(Position.X, Position.Y + Size.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, BottomLeft.X, BottomLeft.Y);
            M.m_VertexList[q++].SetVertex(Position.X + Size.X, Position.Y + Size.Y, Position.Z, Clr.R, Clr.G, Clr.B, Clr.A, BottomRight.X, BottomRight.Y);
        }
        /// <summary>
        /// Rotated rectangle: here Position is the center, not a corner as in the unrotated
        /// overloads. Corners are built around the origin, rotated by Theta, then moved to
        /// Position; texture coordinates run 0..1 over the whole rectangle.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 Position, Vector2 Size, Vector4 Clr, float Theta)
        {
            // The rotation steps below use Theta1.X and Theta1.Y as the cosine and sine of Theta.
            Vector2 Theta1 = Vector2.Rotation(Theta);
            Vector2 HalfSize = Size * 0.5f;

            //Temporary points, will be transformed accordingly.
            Vector4 TL = new Vector4(-HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
            Vector4 TR = new Vector4(HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
            Vector4 BL = new Vector4(-HalfSize.X, HalfSize.Y, 0.0f, 1.0f);
            Vector4 BR = new Vector4(HalfSize.X, HalfSize.Y, 0.0f, 1.0f);

            //Calculate final points, translate to center
            TL = new Vector4(Position, 0.0f) + new Vector4(TL.X * Theta1.X - TL.Y * Theta1.Y, TL.Y * Theta1.X + TL.X * Theta1.Y, TL.Z, TL.W);
            TR = new Vector4(Position, 0.0f) + new Vector4(TR.X * Theta1.X - TR.Y * Theta1.Y, TR.Y * Theta1.X + TR.X * Theta1.Y, TR.Z, TR.W);
            BL = new Vector4(Position, 0.0f) + new Vector4(BL.X * Theta1.X - BL.Y * Theta1.Y, BL.Y * Theta1.X + BL.X * Theta1.Y, BL.Z, BL.W);
            BR = new Vector4(Position, 0.0f) + new Vector4(BR.X * Theta1.X - BR.Y * Theta1.Y, BR.Y * Theta1.X + BR.X * Theta1.Y, BR.Z, BR.W);

            // Triangles are TL, BL, BR and TL, BR, TR, sharing the TL to BR diagonal; the order
            // differs from the unrotated overloads but covers the same two halves.
            M.m_VertexList[q++].SetVertex(TL, Clr, new Vector2(0, 0));
            M.m_VertexList[q++].SetVertex(BL, Clr, new Vector2(0, 1));
            M.m_VertexList[q++].SetVertex(BR, Clr, new Vector2(1, 1));

            M.m_VertexList[q++].SetVertex(TL, Clr, new Vector2(0, 0));
            M.m_VertexList[q++].SetVertex(BR, Clr, new Vector2(1, 1));
            M.m_VertexList[q++].SetVertex(TR, Clr, new Vector2(1, 0));
        }
        /// <summary>
        /// Rotates about a pivot instead of the center: PivotPoint is an offset from the top-left
        /// corner in the units of Size, and Position is where the pivot ends up. A pivot of (0, 0)
        /// spins around the top-left corner; a pivot of Size / 2 gives the same result as the
        /// center overload above.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 Position, Vector2 Size, Vector4 Clr, Vector2 PivotPoint, float Theta)
        {
            Vector2 Theta1 = Vector2.Rotation(Theta);
            Vector4 TL = new Vector4(-PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
            Vector4 TR = new Vector4(Size.X - PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
            Vector4 BL = new Vector4(-PivotPoint.X, Size.Y - PivotPoint.Y, 0.0f, 1.0f);
            Vector4 BR = new Vector4(Size.X - PivotPoint.X, Size.Y - PivotPoint.Y, 0.0f, 1.0f);

            //Calculate final points, translate to center
            TL = new Vector4(Position, 0.0f) + new Vector4(TL.X * Theta1.X - TL.Y * Theta1.Y, TL.Y * Theta1.X + TL.X * Theta1.Y, TL.Z, TL.W);
            TR = new Vector4(Position, 0.0f) + new Vector4(TR.X * Theta1.X - TR.Y * Theta1.Y, TR.Y * Theta1.X + TR.X * Theta1.Y, TR.Z, TR.W);
            BL = new Vector4(Position, 0.0f) + new Vector4(BL.X * Theta1.X - BL.Y * Theta1.Y, BL.Y * Theta1.X + BL.X * Theta1.Y, BL.Z, BL.W);
            BR = new Vector4(Position, 0.0f) + new Vector4(BR.X * Theta1.X - BR.Y * Theta1.Y, BR.Y * Theta1.X + BR.X * Theta1.Y, BR.Z, BR.W);

            M.m_VertexList[q++].SetVertex(TL, Clr, new Vector2(0, 0));
            M.m_VertexList[q++].SetVertex(BL, Clr, new Vector2(0, 1));
            M.m_VertexList[q++].SetVertex(BR, Clr, new Vector2(1, 1));

            M.m_VertexList[q++].SetVertex(TL, Clr, new Vector2(0, 0));
            M.m_VertexList[q++].SetVertex(BR, Clr, new Vector2(1, 1));
            M.m_VertexList[q++].SetVertex(TR, Clr, new Vector2(1, 0));
        }
        /// <summary>
        /// Center-rotated rectangle with a texture rectangle (X, Y, width, height) instead of 0..1
        /// coordinates.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 Position, Vector2 Size, Vector4 Clr, Vector4 TexDimensions, float Theta)
        {
            Vector2 Theta1 = Vector2.Rotation(Theta);
            Vector2 HalfSize = Size * 0.5f;

            //Temporary points, will be transformed accordingly.
            Vector4 TL = new Vector4(-HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
            Vector4 TR = new Vector4(HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
            Vector4 BL = new Vector4(-HalfSize.X, HalfSize.Y, 0.0f, 1.0f);
            Vector4 BR = new Vector4(HalfSize.X, HalfSize.Y, 0.0f, 1.0f);

            //Calculate final points, translate to center
            TL = new Vector4(Position, 0.0f) + new Vector4(TL.X * Theta1.X - TL.Y * Theta1.Y, TL.Y * Theta1.X + TL.X * Theta1.Y, 0.0f, 1.0f);
            TR = new Vector4(Position, 0.0f) + new Vector4(TR.X * Theta1.X - TR.Y * Theta1.Y, TR.Y * Theta1.X + TR.X * Theta1.Y, 0.0f, 1.0f);
            BL = new Vector4(Position, 0.0f) + new Vector4(BL.X * Theta1.X - BL.Y * Theta1.Y, BL.Y * Theta1.X + BL.X * Theta1.Y, 0.0f, 1.0f);
            BR = new Vector4(Position, 0.0f) + new Vector4(BR.X * Theta1.X - BR.Y * Theta1.Y, BR.Y * Theta1.X + BR.X * Theta1.Y, 0.0f, 1.0f);

            // Texture corners follow the same TL, BL, BR / TL, BR, TR order as the positions, so
            // TL gets (X, Y) and BR gets (X + Z, Y + W).
            M.m_VertexList[q++].SetVertex(TL, Clr, new Vector2(TexDimensions.X, TexDimensions.Y));
            M.m_VertexList[q++].SetVertex(BL, Clr, new Vector2(TexDimensions.X, TexDimensions.Y + TexDimensions.W));
            M.m_VertexList[q++].SetVertex(BR, Clr, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));

            M.m_VertexList[q++].SetVertex(TL, Clr, new Vector2(TexDimensions.X, TexDimensions.Y));
            M.m_VertexList[q++].SetVertex(BR, Clr, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));
            M.m_VertexList[q++].SetVertex(TR, Clr, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y));
        }
        /// <summary>
        /// Pivot-rotated rectangle with a texture rectangle; PivotPoint and Position work as in the
        /// pivot overload above.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 Position, Vector2 Size, Vector4 Clr, Vector4 TexDimensions, Vector2 PivotPoint, float Theta)
        {
            Vector2 Theta1 = Vector2.Rotation(Theta);

            Vector4 TL = new Vector4(-PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
            Vector4 TR = new Vector4(Size.X - PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
            Vector4 BL = new Vector4(-PivotPoint.X, Size.Y - PivotPoint.Y, 0.0f, 1.0f);
            Vector4 BR = new Vector4(Size.X - PivotPoint.X, Size.Y - PivotPoint.Y, 0.0f, 1.0f);

            //Calculate final points, translate to center
            TL = new Vector4(Position, 0.0f) + new Vector4(TL.X * Theta1.X - TL.Y * Theta1.Y, TL.Y * Theta1.X + TL.X * Theta1.Y, TL.Z, TL.W);
            TR = new Vector4(Position, 0.0f) + new Vector4(TR.X * Theta1.X - TR.Y * Theta1.Y, TR.Y * Theta1.X + TR.X * Theta1.Y, TR.Z, TR.W);
            BL = new Vector4(Position, 0.0f) + new Vector4(BL.X * Theta1.X - BL.Y * Theta1.Y, BL.Y * Theta1.X + BL.X * Theta1.Y, BL.Z, BL.W);
            BR = new Vector4(Position, 0.0f) + new Vector4(BR.X * Theta1.X - BR.Y * Theta1.Y, BR.Y * Theta1.X + BR.X * Theta1.Y, BR.Z, BR.W);

            M.m_VertexList[q++].SetVertex(TL, Clr, new Vector2(TexDimensions.X, TexDimensions.Y));
            M.m_VertexList[q++].SetVertex(BL, Clr, new Vector2(TexDimensions.X, TexDimensions.Y + TexDimensions.W));
            M.m_VertexList[q++].SetVertex(BR, Clr, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));

            M.m_VertexList[q++].SetVertex(TL, Clr, new Vector2(TexDimensions.X, TexDimensions.Y));
            M.m_VertexList[q++].SetVertex(BR, Clr, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));
            M.m_VertexList[q++].SetVertex(TR, Clr, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y));
        }
        /// <summary>
        /// Center-rotated rectangle with one explicit texture coordinate per corner, for example to
        /// flip or rotate the image independently of the geometry.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 Position, Vector2 Size, Vector4 Clr,
            Vector2 TexCoordTopLeft, Vector2 TexCoordTopRight, Vector2 TexCoordBottomLeft, Vector2 TexCoordBottomRight, float Theta)
        {
            Vector2 Theta1 = Vector2.Rotation(Theta);
            Vector2 HalfSize = Size * 0.5f;
            Vector4 TL = new Vector4(-HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
            Vector4 TR = new Vector4(HalfSize.X, -HalfSize.Y, 0.0f, 1.0f);
            Vector4 BL = new Vector4(-HalfSize.X, HalfSize.Y, 0.0f, 1.0f);
            Vector4 BR = new Vector4(HalfSize.X, HalfSize.Y, 0.0f, 1.0f);

            //Calculate final points, translate to center
            TL = new Vector4(Position, 0.0f) + new Vector4(TL.X * Theta1.X - TL.Y * Theta1.Y, TL.Y * Theta1.X + TL.X * Theta1.Y, TL.Z, TL.W);
            TR = new Vector4(Position, 0.0f) + new Vector4(TR.X * Theta1.X - TR.Y * Theta1.Y, TR.Y * Theta1.X + TR.X * Theta1.Y, TR.Z, TR.W);
            BL = new Vector4(Position, 0.0f) + new Vector4(BL.X * Theta1.X - BL.Y * Theta1.Y, BL.Y * Theta1.X + BL.X * Theta1.Y, BL.Z, BL.W);
            BR = new Vector4(Position, 0.0f) + new Vector4(BR.X * Theta1.X - BR.Y * Theta1.Y, BR.Y * Theta1.X + BR.X * Theta1.Y, BR.Z, BR.W);

            M.m_VertexList[q++].SetVertex(TL, Clr, TexCoordTopLeft);
            M.m_VertexList[q++].SetVertex(BL, Clr, TexCoordBottomLeft);
            M.m_VertexList[q++].SetVertex(BR, Clr, TexCoordBottomRight);

            M.m_VertexList[q++].SetVertex(TL, Clr, TexCoordTopLeft);
            M.m_VertexList[q++].SetVertex(BR, Clr, TexCoordBottomRight);
            M.m_VertexList[q++].SetVertex(TR, Clr, TexCoordTopRight);
        }
        /// <summary>
        /// Pivot-rotated rectangle with one explicit texture coordinate per corner.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 Position, Vector2 Size, Vector4 Clr,
            Vector2 TexCoordTopLeft, Vector2 TexCoordTopRight, Vector2 TexCoordBottomLeft, Vector2 TexCoordBottomRight, Vector2 PivotPoint, float Theta)
        {
            Vector2 Theta1 = Vector2.Rotation(Theta);
            Vector4 TL = new Vector4(-PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
            Vector4 TR = new Vector4(Size.X - PivotPoint.X, -PivotPoint.Y, 0.0f, 1.0f);
            Vector4 BL = new Vector4(-PivotPoint.X, Size.Y - PivotPoint.Y, 0.0f, 1.0f);
            Vector4 BR = new Vector4(Size.X - PivotPoint.X, Size.Y - PivotPoint.Y, 0.0f, 1.0f);

            //Calculate final points, translate to center
            TL = new Vector4(Position, 0.0f) + new Vector4(TL.X * Theta1.X - TL.Y * Theta1.Y, TL.Y * Theta1.X + TL.X * Theta1.Y, TL.Z, TL.W);
            TR = new Vector4(Position, 0.0f) + new Vector4(TR.X * Theta1.X - TR.Y * Theta1.Y, TR.Y * Theta1.X + TR.X * Theta1.Y, TR.Z, TR.W);
            BL = new Vector4(Position, 0.0f) + new Vector4(BL.X * Theta1.X - BL.Y * Theta1.Y, BL.Y * Theta1.X + BL.X * Theta1.Y, BL.Z, BL.W);
            BR = new Vector4(Position, 0.0f) + new Vector4(BR.X * Theta1.X - BR.Y * Theta1.Y, BR.Y * Theta1.X + BR.X * Theta1.Y, BR.Z, BR.W);

            M.m_VertexList[q++].SetVertex(TL, Clr, TexCoordTopLeft);
            M.m_VertexList[q++].SetVertex(BL, Clr, TexCoordBottomLeft);
            M.m_VertexList[q++].SetVertex(BR, Clr, TexCoordBottomRight);

            M.m_VertexList[q++].SetVertex(TL, Clr, TexCoordTopLeft);
            M.m_VertexList[q++].SetVertex(BR, Clr, TexCoordBottomRight);
            M.m_VertexList[q++].SetVertex(TR, Clr, TexCoordTopRight);
        }
        /// <summary>
        /// Quad from four arbitrary points taken in order around the shape, split along the A to C
        /// diagonal into A, B, C and A, C, D. A gets the texture rectangle's (X, Y), B (X + Z, Y),
        /// C (X + Z, Y + W) and D (X, Y + W). Nothing checks that the points are coplanar or
        /// convex.
        /// </summary>
        public static void SetBufferQuad(SPEMesh<SPEVertex_Simple> M, int q, Vector3 PointA, Vector3 PointB, Vector3 PointC, Vector3 PointD, Vector4 Clr, Vector4 TexDimensions)
        {
            M.m_VertexList[q++].SetVertex(PointA, Clr, new Vector2(TexDimensions.X, TexDimensions.Y));
            M.m_VertexList[q++].SetVertex(PointB, Clr, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y));
            M.m_VertexList[q++].SetVertex(PointC, Clr, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));

            M.m_VertexList[q++].SetVertex(PointA, Clr, new Vector2(TexDimensions.X, TexDimensions.Y));
            M.m_VertexList[q++].SetVertex(PointC, Clr, new Vector2(TexDimensions.X + TexDimensions.Z, TexDimensions.Y + TexDimensions.W));
            M.m_VertexList[q++].SetVertex(PointD, Clr, new Vector2(TexDimensions.X, TexDimensions.Y + TexDimensions.W));
        }
        /// <summary>
        /// Writes one triangle, three vertices, with fixed texture coordinates (0, 0), (1, 0) and
        /// (0, 1) for A, B and C.
        /// </summary>
        public static void SetBufferTri(SPEMesh<SPEVertex_Simple> M, int t, Vector3 PointA, Vector3 PointB, Vector3 PointC, Vector4 Clr)
        {
            M.m_VertexList[t++].SetVertex(PointA, Clr, new Vector2(0.0f, 0.0f));
            M.m_VertexList[t++].SetVertex(PointB, Clr, new Vector2(1.0f, 0.0f));
            M.m_VertexList[t++].SetVertex(PointC, Clr, new Vector2(0.0f, 1.0f));
        }
        public static void SetBufferTri(SPEMesh<SPEVertex_Simple> M, int t, Vector3 PointA, Vector3 PointB, Vector3 PointC, Vector4 Clr,
            Vector2 TexCoordA, Vector2 TexCoordB, Vector2 TexCoordC)
        {
            M.m_VertexList[t++].SetVertex(PointA, Clr, TexCoordA);
            M.m_VertexList[t++].SetVertex(PointB, Clr, TexCoordB);
            M.m_VertexList[t++].SetVertex(PointC, Clr, TexCoordC);
        }
        /// <summary>
        /// Writes one segment, two vertices, with texture coordinates (0, 0) and (1, 0).
        /// </summary>
        public static void SetBufferLine(SPEMesh<SPEVertex_Simple> M, int l, Vector3 PointA, Vector3 PointB, Vector4 Clr)
        {
            M.m_VertexList[l++].SetVertex(PointA, Clr, new Vector2(0.0f, 0.0f));
            M.m_VertexList[l++].SetVertex(PointB, Clr, new Vector2(1.0f, 0.0f));
        }
        public static void SetBufferLine(SPEMesh<SPEVertex_Simple> M, int l, Vector3 PointA, Vector3 PointB, Vector4 Clr,
            Vector2 TexCoordA, Vector2 TexCoordB)
        {
            M.m_VertexList[l++].SetVertex(PointA, Clr, TexCoordA);
            M.m_VertexList[l++].SetVertex(PointB, Clr, TexCoordB);
        }
        /// <summary>
        /// Writes one vertex at index p; this overload keeps the caller's w instead of forcing 1.0.
        /// </summary>
        public static void SetBufferPoint(SPEMesh<SPEVertex_Simple> M, int p, Vector4 Point, Vector4 Clr, Vector2 TexCoord)
        {
            M.m_VertexList[p].SetVertex(Point, Clr, TexCoord);
        }
        public static void SetBufferPoint(SPEMesh<SPEVertex_Simple> M, int p, Vector3 Point, Vector4 Clr)
        {
            M.m_VertexList[p].SetVertex(Point, Clr, new Vector2(0.0f, 0.0f));
        }
        public static void SetBufferPoint(SPEMesh<SPEVertex_Simple> M, int p, Vector3 Point, Vector4 Clr, Vector2 TexCoord)
        {
            M.m_VertexList[p].SetVertex(Point, Clr, TexCoord);
        }
        /// <summary>
        /// Copies one material's vertices out of a render object into the mesh as points. Space is
        /// reserved through M.PreparePointBuffer, and that call's result, the first index written,
        /// is returned; -1 from it is passed straight back with nothing written. M must actually be
        /// an SPEMesh&lt;SPEVertex_Simple&gt; for the writes through MP to work.
        /// </summary>
        public static int WriteRenderMaterial(SPEMesh M, SPERenderObject RO, SPERenderMaterial RM, bool Translated)
	    {
            // RO.m_VertexList is read as two halves, and Translated selects the second half by
            // offsetting every index by half the length. Example: with 8 vertices and Translated
            // true, a render entry with index 2 reads vertex 6.
            int TranslateVertex = (Translated == true) ? RO.m_VertexList.Length / 2: 0;

            SPEMesh<SPEVertex_Simple> MP = M as SPEMesh<SPEVertex_Simple>;

            int lEnd = M.PreparePointBuffer(RM.m_RenderList.Length);
            int l;

            // -1 from PreparePointBuffer means no space was reserved, so the method stops before
            // touching the vertex list.
            if (lEnd == -1)
                return lEnd;

            l = lEnd;

            // l walks the reserved mesh slots from lEnd to lEnd + count - 1 while i walks the
            // render list from 0; both advance once per pass, so each render entry maps to exactly
            // one vertex.
            for (int i = 0; l < lEnd + RM.m_RenderList.Length; l++)
            {
                // Position comes from the render object (w set to 1.0), color from the material's
                // diffuse color and texture coordinate from the render entry itself.
                MP.m_VertexList[l].m_Position = new Vector4(RO.m_VertexList[RM.m_RenderList[i].m_VertexIndex + TranslateVertex], 1.0f);
                MP.m_VertexList[l].m_Color = RM.m_DiffuseColor;
                MP.m_VertexList[l].m_TexCoord = RM.m_RenderList[i].m_TexCoord;

                i++;
            }

            return lEnd;
	    }
        /// <summary>
        /// Writes one glyph as a six-vertex rectangle with its top-left at Position, size
        /// Glyph.m_Size and z = 0, and returns o + 6, the next free index, so calls can be chained
        /// along a string.
        /// </summary>
        public static int WriteFontCharacter(SPEMesh M, int o, SPEGlyphTable Table, SPEGlyph Glyph, Vector2 Position, Vector4 Color)
        {
            SPEMesh<SPEVertex_Simple> MP = M as SPEMesh<SPEVertex_Simple>;
            Vector4 TL = new Vector4(Position.X, Position.Y, 0.0f, 1.0f);
            Vector4 TR = new Vector4(Position.X + Glyph.m_Size.X, Position.Y, 0.0f, 1.0f);
            Vector4 BL = new Vector4(Position.X, Position.Y + Glyph.m_Size.Y, 0.0f, 1.0f);
            Vector4 BR = new Vector4(Position.X + Glyph.m_Size.X, Position.Y + Glyph.m_Size.Y, 0.0f, 1.0f);

            // The triangles are TL, BL, TR and TR, BL, BR, split along the TR to BL diagonal,
            // unlike the quad helpers above, which split along TL to BR.
            MP.m_VertexList[o++].SetVertex(TL, Color, Glyph.TopLeft);
            MP.m_VertexList[o++].SetVertex(BL, Color, Glyph.BottomLeft);
            MP.m_VertexList[o++].SetVertex(TR, Color, Glyph.TopRight);

            MP.m_VertexList[o++].SetVertex(TR, Color, Glyph.TopRight);
            MP.m_VertexList[o++].SetVertex(BL, Color, Glyph.BottomLeft);
            MP.m_VertexList[o++].SetVertex(BR, Color, Glyph.BottomRight);

            return o;
        }
        /// <summary>
        /// Must equal the number of vertices WriteFontCharacter writes, so callers can size buffers
        /// before writing text; change both together.
        /// </summary>
        public static int FontCharacterVertexCount()
        {
            return 6;
        }
        /// <summary>
        /// Creates a buffer for Vertices vertices, with no index buffer, in the Float4 position,
        /// Float4 color, Float2 texture coordinate layout, the same order as this struct's fields.
        /// </summary>
        public static VertexBuffer MakeVertexBuffer(int Vertices)
        {
            VertexFormat[] vFormat =
                {
                    VertexFormat.Float4, //Position
                    VertexFormat.Float4, //Color
                    VertexFormat.Float2  //Texcoord
                };
            return new VertexBuffer(Vertices, vFormat);
        }
    }
}
