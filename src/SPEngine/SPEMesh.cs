using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace SPEngine
{
    /// <summary>
    /// Base of every mesh: a fixed-size vertex store filled front to back by reserving ranges.
    /// m_NewVertexCount holds a pending size that takes effect only in Finished.
    /// </summary>
    public abstract class SPEMesh
    {
        public int m_ID;

        protected VertexBuffer m_VertexBuffer;

        protected int m_MaxVertexCount;
        /// <summary>
        /// Requested capacity. It only becomes m_MaxVertexCount, with a fresh array and
        /// VertexBuffer, the next time Finished runs.
        /// </summary>
        protected int m_NewVertexCount;
        protected int m_CurrVertexCount;

        /// <summary>
        /// Vertex count held by the VertexBuffer since the last upload. All draw calls use this,
        /// not m_CurrVertexCount, so ranges reserved after the upload are not drawn yet.
        /// </summary>
        protected int m_UploadVertexCount;

        protected SPEMeshFlags m_Flag;

        public abstract bool BeginDraw(GraphicsContext Graphics, bool Updated);
        public abstract int WriteRenderMaterial(SPERenderObject RO, SPERenderMaterial RM, bool Translated);
        public abstract int WriteFontCharacter(SPEGlyphTable Glyphs, int p, SPEGlyph Glyph, Vector2 Position, Vector4 Color);

        public abstract int FontCharacterVertexCount();
        public abstract void Finished();

        /* 
         * - BUFFER OPERATIONS - 
         * 
         * This group of functions reserves space at the end of the Mesh to write new vertex material.
         * Each call returns the offset of the reserved space or -1 once the MaxVertexCount would be passed.
         */
        public void ClearBuffer() 
        {
            // Only rewinds the write position. Old vertices stay in the array and in the
            // VertexBuffer until overwritten, marked updated and uploaded again.
            m_CurrVertexCount = 0;
        }

        /* 
         * - BUFFER OPERATIONS [CIRCLE] - 
         */
        public int GetNextLineCircleBuffer(int Steps)
        {
            int current = m_CurrVertexCount;

            // Each step is one line segment of two vertices. For example, with current 10 and 4
            // steps, 10 + 8 = 18 must not exceed the maximum.
            if (current + (Steps * 2) > m_MaxVertexCount)
                return -1;

            m_CurrVertexCount += (Steps * 2);

            return current;
        }
        public int GetNextTriangleCircleBuffer(int Steps)
        {
            int current = m_CurrVertexCount;

            // Each step is one triangle of three vertices.
            if (current + (Steps * 3) > m_MaxVertexCount)
                return -1;

            m_CurrVertexCount += (Steps * 3);

            return current;
        }

        /*
         * - BUFFER OPERATIONS [GET] - 
         * 
         * Adds a fix amount of vertices to the end of the mesh or until it has filled up the MaxVertexCount
         * After that every call returns -1, so no more buffer data can be written. This should be checked every time.
         */
        public int GetNextQuadBuffer()
        {
            int current = m_CurrVertexCount;

            // A quad is two separate triangles, so 6 vertices.
            if (current + 6 > m_MaxVertexCount)
                return -1;

            m_CurrVertexCount += 6;

            return current;
        }
        public int GetNextTriBuffer()
        {
            int current = m_CurrVertexCount;

            if (current + 3 > m_MaxVertexCount)
                return -1;

            m_CurrVertexCount += 3;

            return current;
        }
        public int GetNextLineBuffer()
        {
            int current = m_CurrVertexCount;

            if (current + 2 > m_MaxVertexCount)
                return -1;

            m_CurrVertexCount += 2;

            return current;
        }
        public int GetNextPointBuffer()
        {
            int current = m_CurrVertexCount;

            if (current + 1 > m_MaxVertexCount)
                return -1;

            m_CurrVertexCount++;

            return current;
        }

        /*
         * - BUFFER OPERATIONS [PREPARE] - 
         * 
         * Reserves space for p primitives, p times primitive Length, at the end of the mesh.
         * Returns -1 once the MaxVertexCount is passed.
         */
        public int PrepareTriangleBuffer(int Triangles)
        {
            int buffer = m_CurrVertexCount;

            if (buffer + (Triangles * 3) > m_MaxVertexCount)
                return -1;

            m_CurrVertexCount += (Triangles * 3);

            return buffer;
        }
        public int PrepareLineBuffer(int Lines)
        {
            int buffer = m_CurrVertexCount;

            if (buffer + (Lines * 2) > m_MaxVertexCount)
                return -1;

            m_CurrVertexCount += (Lines * 2);

            return buffer;
        }
        public int PreparePointBuffer(int Points)
        {
            int buffer = m_CurrVertexCount;

            if (buffer + Points > m_MaxVertexCount)
                return -1;

            m_CurrVertexCount += Points;

            return buffer;
        }

        /* 
         * - BUFFER OPERATIONS [PRESET] - 
         */
        public void SetNewMaxQuadCount(int qc)
        {
            // Only records the size. The array is not reallocated until Finished, and that
            // reallocation discards all vertex contents.
            m_NewVertexCount = qc * 6;
        }
        public void SetNewMaxTriCount(int tc)
        {
            m_NewVertexCount = tc * 3;
        }
        public void SetNewMaxLineCount(int lc)
        {
            m_NewVertexCount = lc * 2;
        }
        public void SetNewMaxCount(int vc)
        {
            m_NewVertexCount = vc;
        }

        /// <summary>
        /// Sets the write position directly with no check against m_MaxVertexCount. The caller
        /// keeps qc * 6 within GetMaxVertexCount.
        /// </summary>
        public void SetQuadBufferCount(int qc)
        {
            m_CurrVertexCount = qc * 6;
        }
        public void SetTriBufferCount(int tc)
        {
            m_CurrVertexCount = tc * 3;
        }
        public void SetLineBufferCount(int lc)
        {
            m_CurrVertexCount = lc * 2;
        }
        public void SetCurrVertexCount(int vc)
        {
            m_CurrVertexCount = vc;
        }

        /*
         * - DRAW CONTROLS - 
         * 
         * This group is used to draw the Buffer
         */
        public void Draw(GraphicsContext Graphics, DrawMode Mode, bool Updated)
        {
            // Order matters. BeginDraw uploads and binds the buffer before drawing, and Finished
            // may replace the buffer, so it must come after DrawArrays.
            BeginDraw(Graphics, Updated);
            Graphics.DrawArrays(Mode, 0, m_UploadVertexCount);
            Finished();
        }
        public void DrawPart(GraphicsContext Graphics, DrawMode Mode)
        {
            // Assumes BeginDraw has already bound this mesh's VertexBuffer on Graphics.
            Graphics.DrawArrays(Mode, 0, m_UploadVertexCount);
        }
        public void DrawPart(GraphicsContext Graphics, DrawMode Mode, int Offset, int Length)
        {
            // Offset is checked against the uploaded count only. Length is passed through
            // unchecked.
            if (Offset > m_UploadVertexCount)
                return;

            Graphics.DrawArrays(Mode, Offset, Length);
        }
        public void Draw(GraphicsContext Graphics, DrawMode Mode, int Offset, int Length, bool Updated)
        {
            BeginDraw(Graphics, Updated);
            // BeginDraw has already run, so an upload still happens. An out-of-range Offset then
            // also skips Finished, leaving a pending resize for a later draw.
            if (Offset > m_UploadVertexCount)
                return;

            Graphics.DrawArrays(Mode, Offset, Length);
            Finished();
        }
        public void DrawPart(GraphicsContext Graphics, DrawMode Mode, int Offset)
        {
            if (Offset > m_UploadVertexCount)
                return;

            // Draws the rest of the uploaded range. For example, 12 uploaded with offset 6 draws 6
            // vertices.
            Graphics.DrawArrays(Mode, Offset, m_UploadVertexCount - Offset);
        }
        public void Draw(GraphicsContext Graphics, DrawMode Mode, int Offset, bool Updated)
        {
            BeginDraw(Graphics, Updated);
            if (Offset > m_UploadVertexCount)
                return;

            Graphics.DrawArrays(Mode, Offset, m_UploadVertexCount - Offset);
            Finished();
        }

        /*
         * - SETTER / GETTER - 
         */
        public int GetCurrentVertexCount() 
        { 
            return m_CurrVertexCount; 
        }
        public int GetMaxVertexCount()
        { 
            return m_MaxVertexCount; 
        }

        public void MarkUpdated()
        {
            // While this flag is set, isWriteAble is false. The next BeginDraw with Updated true
            // clears it.
            m_Flag |= SPEMeshFlags.Updated;
        }
        public SPEMeshFlags GetFlag()
        {
            return m_Flag;
        }
        public bool isWriteAble()
        {
            return (m_Flag & SPEMeshFlags.Updated) == 0;
        }

        public SPEMesh(int ID, int MaxVertexCount)
        {
            m_ID = ID;
            // m_MaxVertexCount starts at 0, so the first Finished sees a difference and allocates.
            // A count of 0 allocates nothing.
            m_NewVertexCount = MaxVertexCount;
        }
    }

    /// <summary>
    /// Vertex store of struct T. The delegates bind T's layout, write routines and VertexBuffer
    /// format.
    /// </summary>
    public class SPEMesh<T> : SPEMesh where T: struct
    {
        public T[] m_VertexList;

        /* 
        * This Mesh holds all vertices inside a linear array of type T.
        * To make it running the calling class must implement and pass MakeVertexBuffer, WriteRenderMaterial and WriteFontCharacter.
        * 
        * These are all used to write different kind of data to the buffer, specialized on certain object types.
        */ 
        private MakeVertexBufferCallBack m_MakeVertexBuffer;
        private WriteRenderMaterialCallBack m_WriteRenderMaterial;
        private WriteFontCharacterCallBack m_WriteFontCharacter;
        private FontCharacterVertexCountCallBack m_FontCharacterVertexCount;

        //--- BUFFER OPERATIONS ---

        public void CopyTriangleBuffer(int t, T[] VertexList, int Triangles)
        {
            // Copies from the start of VertexList to offset t, normally the value returned by
            // PrepareTriangleBuffer. Array.Copy throws if either range runs past its array.
            System.Array.Copy(VertexList, 0, m_VertexList, t, Triangles * 3);
        }
        public void CopyLineBuffer(int l, T[] VertexList, int Lines)
        {
            System.Array.Copy(VertexList, 0, m_VertexList, l, Lines * 2);
        }
        public void CopyPointBuffer(int p, T[] VertexList, int Points)
        {
            System.Array.Copy(VertexList, 0, m_VertexList, p, Points);
        }


        /* 
         * - DRAW METHODS -
         */
        public override int WriteRenderMaterial(SPERenderObject RO, SPERenderMaterial RM, bool Translated)
        {
            return m_WriteRenderMaterial(this, RO, RM, Translated);
        }
        public override int WriteFontCharacter(SPEGlyphTable Glyphs, int p, SPEGlyph Glyph, Vector2 Position, Vector4 Color)
        {
            return m_WriteFontCharacter(this, p, Glyphs, Glyph, Position, Color);
        }

        public override int FontCharacterVertexCount()
        {
            return m_FontCharacterVertexCount();
        }

        /* 
         * This should be overloaded by classes extending this class.
         * It is called from all Draw methods before everything else so
         * GraphicsContext can be setup correctly and VertexBuffers can be
         * updated.
         */
        public override bool BeginDraw(GraphicsContext Graphics, bool Updated)
        {
            // Uploads only when the mesh is marked updated and the caller also allows it.
            // Otherwise the existing buffer is bound and m_UploadVertexCount stays as it was.
            if ((m_Flag & SPEMeshFlags.Updated) == SPEMeshFlags.Updated && Updated)
            {
                if (m_VertexBuffer != null)
                    m_VertexBuffer.SetVertices(m_VertexList, 0, 0, m_CurrVertexCount);

                m_UploadVertexCount = m_CurrVertexCount;

                // The bit is known to be set here, so XOR clears it and makes the mesh writable
                // again.
                m_Flag ^= SPEMeshFlags.Updated;
                Graphics.SetVertexBuffer(0, m_VertexBuffer);
                return true;
            }

            Graphics.SetVertexBuffer(0, m_VertexBuffer);
            return false;
        }

        /*
         * This should be overloaded to achieve a fixed buffer length after the mesh was rendered.
         */
        public override void Finished()
        {
            // Only m_MaxVertexCount changes here. m_CurrVertexCount and m_UploadVertexCount are
            // left as they are.
            if (m_NewVertexCount != m_MaxVertexCount)
            {
                m_MaxVertexCount = m_NewVertexCount;

                m_VertexList = new T[m_MaxVertexCount];

                // Frees the old GPU buffer before it is replaced.
                if(m_VertexBuffer != null)
                    m_VertexBuffer.Dispose();
                m_VertexBuffer = m_MakeVertexBuffer(m_MaxVertexCount);
            }
        }

        /* If the Vertex Type is known by the class, it uses a shortcut to these predefined methods.
         * To add new information to a specific Vertex, pass your method set to different constructor
         * in the subclass. 
         */
        public SPEMesh(int ID, int MaxVertexCount) : base(ID, MaxVertexCount)
        {
            // Choose Vertex Type 
            Type t = typeof(T);
            // Only these vertex types get callbacks. For any other T the delegates stay null, and
            // the constructor taking callbacks has to be used.
            if (t == typeof(SPEVertex_Simple))
            {
                m_MakeVertexBuffer = SPEVertex_Simple.MakeVertexBuffer;
                m_WriteRenderMaterial = SPEVertex_Simple.WriteRenderMaterial;
                m_WriteFontCharacter = SPEVertex_Simple.WriteFontCharacter;
                m_FontCharacterVertexCount = SPEVertex_Simple.FontCharacterVertexCount;
            }
            else if (t == typeof(SPEVertex_Light))
            {
                m_MakeVertexBuffer = SPEVertex_Light.MakeVertexBuffer;
                m_WriteRenderMaterial = SPEVertex_Light.WriteRenderMaterial;
                m_WriteFontCharacter = SPEVertex_Light.WriteFontCharacter;
                m_FontCharacterVertexCount = SPEVertex_Light.FontCharacterVertexCount;
            }
            else if (t == typeof(SPEVertex_Color))
            {
                m_MakeVertexBuffer = SPEVertex_Color.MakeVertexBuffer;
                m_WriteRenderMaterial = SPEVertex_Color.WriteRenderMaterial;
                m_WriteFontCharacter = SPEVertex_Color.WriteFontCharacter;
                m_FontCharacterVertexCount = SPEVertex_Color.FontCharacterVertexCount;
            }
            else if (t == typeof(SPEVertex_Texture))
            {
                m_MakeVertexBuffer = SPEVertex_Texture.MakeVertexBuffer;
                m_WriteRenderMaterial = SPEVertex_Texture.WriteRenderMaterial;
                m_WriteFontCharacter = SPEVertex_Texture.WriteFontCharacter;
                m_FontCharacterVertexCount = SPEVertex_Texture.FontCharacterVertexCount;
            }
            else if (t == typeof(SPEVertex_Position))
            {
                m_MakeVertexBuffer = SPEVertex_Position.MakeVertexBuffer;
                m_WriteRenderMaterial = SPEVertex_Position.WriteRenderMaterial;
                m_WriteFontCharacter = SPEVertex_Position.WriteFontCharacter;
                m_FontCharacterVertexCount = SPEVertex_Position.FontCharacterVertexCount;
            }

            // Launch first buffer allocation
            Finished();
        }

        /* To add new information to a specific Vertex pass your method set. */
        public SPEMesh(int ID, int MaxVertexCount, MakeVertexBufferCallBack MakeVertexBuffer, WriteRenderMaterialCallBack WriteRenderMaterial, WriteFontCharacterCallBack WriteFontCharacter, FontCharacterVertexCountCallBack FontCharacterVertexCount) : base(ID, MaxVertexCount)
        {
            m_MakeVertexBuffer = MakeVertexBuffer;
            m_WriteRenderMaterial = WriteRenderMaterial;
            m_WriteFontCharacter = WriteFontCharacter;
            m_FontCharacterVertexCount = FontCharacterVertexCount;

            // Launch first buffer allocation
            Finished();
        }

        /* 
         * Delegates used to grant access to SPEMesh public static methods to allocate a new VertexBuffer
         * Static methods setting the attributes for the specific Vertex type.
         */
        public delegate VertexBuffer MakeVertexBufferCallBack(int Vertices);

        // Primitives
        public delegate int WriteRenderMaterialCallBack(SPEMesh M, SPERenderObject RO, SPERenderMaterial RM, bool Translated);

        // Fonts
        public delegate int WriteFontCharacterCallBack(SPEMesh M, int p, SPEGlyphTable Table, SPEGlyph Glyph, Vector2 Position, Vector4 Color);
        public delegate int FontCharacterVertexCountCallBack();
    }
}
