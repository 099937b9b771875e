/*
 * Defines a lit vertex layout and the callbacks SPEMesh<SPEVertex_Light> uses to allocate its GPU
 * buffer and to fill its vertex array from render materials and font glyphs. Writers reserve or
 * receive an offset into m_VertexList and write in place, and the mesh later uploads the filled
 * range. The field order must stay in step with the format list in MakeVertexBuffer.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace SPEngine
{
    /*
     *  This Mesh Vertex represents vertices with
     *   Position (x, y, z, w)
     *   Normals (x, y, z)
     *   Color (r, g, b, a)
     *   Texture (u, v)
     */
    public struct SPEVertex_Light
    {
        /// <summary>
        /// The declared order (position, color, texcoord, normal) is the memory layout that the
        /// vertex buffer formats describe.
        /// </summary>
        public Vector4 m_Position;
        public Vector4 m_Color;
        public Vector2 m_TexCoord;
        public Vector3 m_Normal;

        //--- SETTERS ---
        public void SetVertex(float x, float y, float z, float w, float nx, float ny, float nz, float r, float g, float b, float a, float u, float v)
        {
            m_Position = new Vector4(x, y, z, w);
            m_Color = new Vector4(r, g, b, a);
            m_TexCoord = new Vector2(u, v);
            m_Normal = new Vector3(nx, ny, nz);
        }
        /// <summary>
        /// The three-component position overloads fix w at 1 so the position is treated as a point
        /// under homogeneous transforms.
        /// </summary>
        public void SetVertex(float x, float y, float z, float nx, float ny, float nz, float r, float g, float b, float a, float u, float v)
        {
            m_Position = new Vector4(x, y, z, 1.0f);
            m_Color = new Vector4(r, g, b, a);
            m_TexCoord = new Vector2(u, v);
            m_Normal = new Vector3(nx, ny, nz);
        }
        public void SetVertex(Vector4 Position, Vector3 Normal, Vector4 Color, Vector2 TexCoord)
        {
            m_Position = Position;
            m_Color = Color;
            m_TexCoord = TexCoord;

            m_Normal = Normal;
        }
        public void SetVertex(Vector3 Position, Vector3 Normal, Vector4 Color, Vector2 TexCoord)
        {
            m_Position = new Vector4(Position, 1f);
            m_Color = Color;
            m_TexCoord = TexCoord;

            m_Normal = Normal;
        }

        public void SetPosition(float x, float y, float z, float w)
        {
            m_Position = new Vector4(x, y, z, w);
        }
        public void SetPosition(float x, float y, float z)
        {
            m_Position = new Vector4(x, y, z, 1f);
        }

        public void SetNormal(float nx, float ny, float nz)
        {
            m_Normal = new Vector3(nx, ny, nz);
        }

        public void SetColor(float r, float g, float b, float a)
        {
            m_Color = new Vector4(r, g, b, a);
        }

        public void SetTextureCoord(float u, float v)
        {
            m_TexCoord = new Vector2(u, v);
        }

        //--- BUFFER OPERATIONS ---
        public static void SetBufferPoint(SPEMesh<SPEVertex_Light> M, int p, Vector4 Point, Vector3 Normal, Vector4 Clr, Vector2 TexCoord)
        {
            // The array element is a variable, so calling SetVertex on it changes the stored
            // struct rather than a copy.
            M.m_VertexList[p].SetVertex(Point, Normal, Clr, TexCoord);
        }
        public static void SetBufferPoint(SPEMesh<SPEVertex_Light> M, int p, Vector3 Point, Vector3 Normal, Vector4 Clr, Vector2 TexCoord)
        {
            M.m_VertexList[p].SetVertex(Point, Normal, Clr, TexCoord);
        }

        public static int WriteRenderMaterial(SPEMesh M, SPERenderObject RO, SPERenderMaterial RM, bool Translated)
        {
            // Translated reads the second half of the object's lists: with 8 vertices p is 4, so
            // render index 1 reads vertex 5.
            int p = Translated ? (RO.m_VertexList.Length / 2) : 0;
            int n = Translated ? (RO.m_NormalList.Length / 2) : 0;

            SPEMesh<SPEVertex_Light> m = M as SPEMesh<SPEVertex_Light>;
            // Reserves one slot per render vertex. On -1 nothing is written and the caller gets
            // -1.
            int bp = M.PreparePointBuffer(RM.m_RenderList.Length);

            if (bp == -1)
                return bp;

            for (int i = bp, j = 0; i < bp + RM.m_RenderList.Length; i++, j++)
            {
                m.m_VertexList[i].m_Position = new Vector4(RO.m_VertexList[RM.m_RenderList[j].m_VertexIndex + p], 1f);
                m.m_VertexList[i].m_Normal = RO.m_NormalList[RM.m_RenderList[j].m_NormalIndex + n];
                // Every written vertex gets the material's single diffuse color.
                m.m_VertexList[i].m_Color = RM.m_DiffuseColor;
                m.m_VertexList[i].m_TexCoord = RM.m_RenderList[j].m_TexCoord;
            }

            // Returns the start offset of the written block.
            return bp;
        }

        /// <summary>
        /// Writes one glyph quad as two triangles at o without reserving space, so the caller must
        /// already have reserved FontCharacterVertexCount slots, for example through
        /// GetNextQuadBuffer. Returns o + 6 so the next character can be chained.
        /// </summary>
        public static int WriteFontCharacter(SPEMesh M, int o, SPEGlyphTable Table, SPEGlyph Glyph, Vector2 Position, Vector4 Color)
        {
            SPEMesh<SPEVertex_Light> m = M as SPEMesh<SPEVertex_Light>;

            Vector4 TL = new Vector4(Position.X, Position.Y, 0f, 1f);
            Vector4 TR = new Vector4(Position.X + Glyph.m_Size.X, Position.Y, 0f, 1f);
            // The bottom corners add the glyph height to Y, so Y grows downward in text space.
            Vector4 BL = new Vector4(Position.X, Position.Y + Glyph.m_Size.Y, 0f, 1f);
            Vector4 BR = new Vector4(Position.X + Glyph.m_Size.X, Position.Y + Glyph.m_Size.Y, 0f, 1f);

            Vector3 Normal = new Vector3(0f, 0f, 1f);

            m.m_VertexList[o++].SetVertex(TL, Normal, Color, Glyph.TopLeft);
            m.m_VertexList[o++].SetVertex(BL, Normal, Color, Glyph.BottomLeft);
            m.m_VertexList[o++].SetVertex(TR, Normal, Color, Glyph.TopRight);

            m.m_VertexList[o++].SetVertex(TR, Normal, Color, Glyph.TopRight);
            m.m_VertexList[o++].SetVertex(BL, Normal, Color, Glyph.BottomLeft);
            m.m_VertexList[o++].SetVertex(BR, Normal, Color, Glyph.BottomRight);

            return o;
        }

        public static int FontCharacterVertexCount()
        {
            return 6;
        }

        //--- CONSTRUCTION ---
        public static VertexBuffer MakeVertexBuffer(int Vertices)
        {
            // Lists the formats in field order. SPEMesh.Finished calls this when the pending
            // maximum vertex count differs from the current one.
            return new VertexBuffer(Vertices, new VertexFormat[] { VertexFormat.Float4, VertexFormat.Float4, VertexFormat.Float2, VertexFormat.Float3 });
        }
    }
}
