using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;

namespace SPEngine
{
	// holds what a game draws: its cameras, meshes, sprite sheets and fonts, and which meshes make up each scene.
	// A scene is written by the update thread between PrepareScene and FinalizeScene, then drawn by the renderer.
	public class SPESceneManager
	{
		public GraphicsContext m_Graphics;
		
		public List<SPECamera> m_CameraList = new List<SPECamera>();
		public List<SPEMesh> m_MeshList = new List<SPEMesh>();
		public List<SPESpriteSheet> m_SpriteSheetList = new List<SPESpriteSheet>();
		public List<SPEFont> m_FontList = new List<SPEFont>();
		public Dictionary<int, List<SPEMesh>> m_SceneList = new Dictionary<int, List<SPEMesh>>();
		
		/// <summary>
		/// Lookups scan in order: with duplicate IDs the first wins, and an unknown ID gives null.
		/// </summary>
		public SPECamera LookUpCamera(int ID)
		{
			for(int i = 0; i < m_CameraList.Count; ++i)
				if(m_CameraList[i].m_ID == ID) return m_CameraList[i];
			return null;
		}
		
		public SPEMesh LookUpMesh(int ID)
		{
			for(int i = 0; i < m_MeshList.Count; ++i)
				if(m_MeshList[i].m_ID == ID) return m_MeshList[i];
			return null;
		}
		
		public SPESpriteSheet LookUpSpriteSheet(int ID)
		{
			for(int i = 0; i < m_SpriteSheetList.Count; ++i)
				if(m_SpriteSheetList[i].m_ID == ID) return m_SpriteSheetList[i];
			return null;
		}
		
		public SPEFont LookUpFont(int ID)
		{
			for(int i = 0; i < m_FontList.Count; ++i)
				if(m_FontList[i].m_ID == ID) return m_FontList[i];
			return null;
		}
		
		// adds the mesh to the manager and to the scene it is drawn in
		public SPEMesh MakeMesh(int SceneID, SPEMesh Mesh)
		{
			// A scene's list is made with its first mesh; every mesh also goes into m_MeshList for
			// lookup.
			if(!m_SceneList.ContainsKey(SceneID))
				m_SceneList[SceneID] = new List<SPEMesh>();
			
			m_SceneList[SceneID].Add(Mesh);
			m_MeshList.Add(Mesh);
			
			return Mesh;
		}
		
		// returns the manager with the scene's meshes cleared for writing, or null while the renderer
		// has not yet taken the scene's last hand-over
		public SPESceneManager PrepareScene(int ID)
		{
			// Throws for a scene that has no mesh made yet.
			List<SPEMesh> p_Scene = m_SceneList[ID];
			
			// Checks every mesh before clearing any, so a scene is never left half cleared.
			for(int i = 0; i < p_Scene.Count; ++i)
				if(!p_Scene[i].isWriteAble()) return null;
			
			for(int i = 0; i < p_Scene.Count; ++i)
				p_Scene[i].ClearBuffer();
			
			return this;
		}
		
		// hands the scene over to the renderer
		public virtual void FinalizeScene(int ID)
		{
			// Follows a PrepareScene for the same scene that returned non-null.
			List<SPEMesh> p_Scene = m_SceneList[ID];
			
			for(int i = 0; i < p_Scene.Count; ++i)
				p_Scene[i].MarkUpdated();
		}
		
		public SPESceneManager(GraphicsContext Graphics)
		{
			m_Graphics = Graphics;
		}
	}
}
