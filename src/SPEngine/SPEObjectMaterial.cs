/*
 * Holds material data for rendering. SPEObjectMaterial groups a named material's index list with
 * its target meshes. SPERenderMaterial lists per-vertex references that a vertex type's
 * WriteRenderMaterial expands into mesh vertices.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace SPEngine
{
    public class SPEObjectMaterial
    {
        public string m_Name;
        public SPESpriteTile m_Tile;

        /*
         * References all Faces of a Material in the mother mesh M. 
         */
        public Vector4 m_DiffuseColor;
        public List<SPEMesh> m_MeshList;
        public List<int> m_IndexList;

        public SPEObjectMaterial(String Name, int Capacity)
        {
            m_Name = Name;
            m_IndexList = new List<int>(Capacity);
            m_MeshList = new List<SPEMesh>(4);
        }
    }

    /*
     * The rendering system fills up a Mesh with the vertices of all Renderables.
     */
    public class SPERenderMaterial
    {
        public SPERenderVertex[] m_RenderList;
        public List<SPEMesh> m_MeshList;
        public Vector4 m_DiffuseColor;

        public SPERenderMaterial(int VertexCount, List<SPEMesh> MeshList, Vector4 DiffuseColor)
        {
            m_MeshList = MeshList;

            // Slots start null because SPERenderVertex is a class, and each must be filled before
            // the material is written to a mesh.
            m_RenderList = new SPERenderVertex[VertexCount];

            m_DiffuseColor = DiffuseColor;
        }
    }
    public class SPERenderVertex
    {
        public Vector2 m_TexCoord;

        /// <summary>
        /// These index into the render object's normal and vertex lists. WriteRenderMaterial
        /// offsets both by half the list length when Translated is set.
        /// </summary>
        public int m_NormalIndex;
        public int m_VertexIndex;

        public SPERenderVertex(int VertexIndex, int NormalIndex, Vector2 TexCoord)
        {
            m_TexCoord = TexCoord;

            m_NormalIndex = NormalIndex;
            m_VertexIndex = VertexIndex;
        }
    }

}
