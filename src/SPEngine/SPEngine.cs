/*
 * Loads OBJ-style meshes and their material libraries into render objects, and keeps sprite
 * sheets, tiles and frame animations. LoadObj collects positions, texture coordinates, normals and
 * per-material index triples, and resolves each material's tile and effect meshes through the
 * scene manager. It then turns each triple into a render vertex whose texture coordinate is
 * remapped into that tile's sub-rectangle. Translate writes transformed copies into the upper half
 * of the vertex and normal arrays, and WriteMesh hands each material to its meshes. Sprite sheets
 * make tiles in normalised texture space, and each SpriteInstance keeps its own frame and tick for
 * a shared animation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace SPEngine
{
	public class SPERenderObject
	{
		public Vector3[] m_VertexList;
		public Vector3[] m_NormalList;
		public SPERenderMaterial[] m_RenderMaterials;
		
		public Vector3 m_Min;
		public Vector3 m_Max;
		
		/// <summary>
		/// Returns null when the object file or a material library it names does not exist; the
		/// library is read in full at its mtllib line, so materials have to be declared before a
		/// usemtl line can find them.
		/// </summary>
		public static SPERenderObject LoadObj(String FilePath,
			SPESceneManager SM)
		{
			if(!File.Exists(FilePath)) return null;
			
			// Material library paths are taken relative to the object file's folder.
			String p_Path = Path.GetDirectoryName(FilePath) + "/";
			
			FileStream p_FS;
			StreamReader p_ReadObj;
			String p_ReadLine;
			
			List<Vector3> p_VList;
			List<Vector2> p_TCList;
			List<Vector3> p_NList;
			
			List<SPEObjectMaterial> p_MaterialList;
			SPEObjectMaterial p_CurrMaterial = null;
			
			// Min starts at the largest float and max at the smallest, so the first vertex sets
			// both bounds.
			Vector3 p_PosMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 p_PosMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			
			p_FS = File.OpenRead(FilePath);
			p_ReadObj = new StreamReader(p_FS);
			
			p_VList = new List<Vector3>(100);
			p_TCList = new List<Vector2>(100);
			p_NList = new List<Vector3>(100);
			
			p_MaterialList = new List<SPEObjectMaterial>(5);
			
			while((p_ReadLine = p_ReadObj.ReadLine()) != null)
			{
				String[] p_Segments = p_ReadLine.Split(' ');
				
				switch(p_Segments[0])
				{
					case "mtllib":
					{
						String p_MaterialFilePath = p_Path + p_Segments[1];
						
						if(!File.Exists(p_MaterialFilePath))
						{
							p_ReadObj.Close();
							p_FS.Close();
							return null;
						}
						
						FileStream p_MaterialFS;
						StreamReader p_ReadMaterialObj;
						String p_MaterialLine;
						SPEObjectMaterial p_Material = null;
						
						p_MaterialFS = File.OpenRead(p_MaterialFilePath);
						p_ReadMaterialObj = new StreamReader(p_MaterialFS);

						while((p_MaterialLine = p_ReadMaterialObj.ReadLine()) != null)
						{
							String[] p_MaterialLine_Segments =
								p_MaterialLine.Split(' ');
								
							switch(p_MaterialLine_Segments[0])
							{
								case "newmtl":
								{
									// Every Kd and map line after this one changes this latest
									// material, until the next newmtl line.
									p_Material =
										new SPEObjectMaterial(
											p_MaterialLine_Segments[1],
											100);
										
									p_MaterialList.Add(p_Material);
									break;
								}
								case "Kd":
								{
									p_Material.m_DiffuseColor =
										new Vector4(
											float.Parse(p_MaterialLine_Segments[1], CultureInfo.InvariantCulture),
											float.Parse(p_MaterialLine_Segments[2], CultureInfo.InvariantCulture),
											float.Parse(p_MaterialLine_Segments[3], CultureInfo.InvariantCulture),
											1.0f);
									break;
								}
								case "map_TextureIdx":
								{
									// Takes two values, a sprite sheet ID and a tile UID within
									// that sheet, both looked up through the scene manager.
									p_Material.m_Tile =
										SM.LookUpSpriteSheet(int.Parse(p_MaterialLine_Segments[1]))
											.LookUpTile(uint.Parse(p_MaterialLine_Segments[2]));
									break;
								}
								case "map_EffectMesh":
								{
									// Each map_EffectMesh line adds one more mesh, so one material
									// can be written into several meshes.
									p_Material.m_MeshList.Add(
										SM.LookUpMesh(int.Parse(p_MaterialLine_Segments[1])));
									break;
								}
							}
						}
	
						p_ReadMaterialObj.Close();
						p_MaterialFS.Close();
						break;
					}
					case "v":
					{
						Vector3 p_Position =
							new Vector3(
									float.Parse(p_Segments[1], CultureInfo.InvariantCulture),
									float.Parse(p_Segments[2], CultureInfo.InvariantCulture),
									float.Parse(p_Segments[3], CultureInfo.InvariantCulture));
									
						p_PosMin = Vector3.Min(p_PosMin, p_Position);
						p_PosMax = Vector3.Max(p_PosMax, p_Position);
						
						p_VList.Add(p_Position);
						break;
					}
					case "vt":
					{
						// V is flipped, so a stored 0.2 becomes 0.8.
						p_TCList.Add(
							new Vector2(
									float.Parse(p_Segments[1], CultureInfo.InvariantCulture),
									1.0f - float.Parse(p_Segments[2], CultureInfo.InvariantCulture)));
									
						break;
					}
					case "vn":
					{
						p_NList.Add(
							new Vector3(
									float.Parse(p_Segments[1], CultureInfo.InvariantCulture),
									float.Parse(p_Segments[2], CultureInfo.InvariantCulture),
									float.Parse(p_Segments[3], CultureInfo.InvariantCulture)));
									
						break;
					}
					case "usemtl":
					{
						// The first material with a matching name is chosen; an unknown name
						// leaves the previous material in use.
						for(int m = 0; m < p_MaterialList.Count; ++m)
						{
							if(p_MaterialList[m].m_Name == p_Segments[1])
							{
								p_CurrMaterial = p_MaterialList[m];
								break;
							}
						}
						break;
					}
					case "f":
					{
						// Each corner is "v/vt/vn" and is turned from one-based to zero-based, so
						// "3/5/2" adds 2, 4, 1. Corners are stored one after another without being
						// split into triangles.
						for(int i = 1; i < p_Segments.Length; ++i)
						{
							String[] p_Face = p_Segments[i].Split('/');
							
							p_CurrMaterial.m_IndexList.Add(int.Parse(p_Face[0]) - 1);
							p_CurrMaterial.m_IndexList.Add(int.Parse(p_Face[1]) - 1);
							p_CurrMaterial.m_IndexList.Add(int.Parse(p_Face[2]) - 1);
						}
						break;
					}
				}
			}
			
			p_ReadObj.Close();
			p_FS.Close();

			SPERenderObject p_ReturnObj =
				new SPERenderObject(p_VList, p_NList, p_MaterialList.Count,
					p_PosMin, p_PosMax);
			
			for(int m = 0; m < p_MaterialList.Count; ++m)
			{
				int p_RenderIndex = 0;
				SPEObjectMaterial p_ObjMaterial = p_MaterialList[m];
				
				// Each index triple becomes one render vertex, so the vertex count is the index
				// count divided by 3.
				p_ReturnObj.m_RenderMaterials[m] =
					new SPERenderMaterial(
						p_ObjMaterial.m_IndexList.Count / 3,
						p_ObjMaterial.m_MeshList,
						p_ObjMaterial.m_DiffuseColor);
				
				SPESpriteTile p_Tile = p_ObjMaterial.m_Tile;
				
				// A tile's TexCoord keeps its scale in Z and W and its offset in X and Y.
				Vector2 p_TileScale =
						new Vector2(p_Tile.m_TexCoord.Z, p_Tile.m_TexCoord.W);
				Vector2 p_TileOffset =
						new Vector2(p_Tile.m_TexCoord.X, p_Tile.m_TexCoord.Y);
				
				for(int i = 0; i < p_ObjMaterial.m_IndexList.Count; i += 3)
				{
					// The middle index of a triple picks the texture coordinate and the last picks
					// the normal. With offset (0.5, 0), scale (0.25, 0.5) and coordinate (0.4,
					// 0.8), the result is (0.6, 0.4).
					p_ReturnObj.m_RenderMaterials[m].m_RenderList[p_RenderIndex++] =
						new SPERenderVertex(
							p_ObjMaterial.m_IndexList[i],		// indice of vertex pos
							p_ObjMaterial.m_IndexList[i+2],	// indice of normal pos
							p_TileOffset + p_TCList[p_ObjMaterial.m_IndexList[i+1]] * p_TileScale);	// tex coord
				}
			}
			
			return p_ReturnObj;
		}

		public bool Translate(Matrix4 MeshMatrix)
		{
			// The lower half of each array holds the loaded data and the upper half gets the
			// transformed copy, so the source is never overwritten and calling again with a new
			// matrix starts from the same data.
			int p_Length = m_VertexList.Length / 2;
			int p_NormalLength = m_NormalList.Length / 2;
			
			for(int i = 0; i < p_Length; ++i)
			{
				m_VertexList[i+p_Length] = MeshMatrix.TransformPoint(m_VertexList[i]);
			}
			
			for(int i = 0; i < p_NormalLength; ++i)
			{
				m_NormalList[i+p_NormalLength] = MeshMatrix.TransformVector(m_NormalList[i]);
			}
			
			return true;
		}
		
		public int WriteMesh(bool Translated)
		{
			int p_Ret = 0;
			
			for(int m = 0; m < m_RenderMaterials.Length; ++m)
			{
				for(int me = 0; me < m_RenderMaterials[m].m_MeshList.Count; ++me)
				{
					int p_Return = m_RenderMaterials[m].m_MeshList[me]
						.WriteRenderMaterial(this, m_RenderMaterials[m], Translated);
						
					// Adds the material's vertex count once for every mesh that does not return
					// -1, so a 10-vertex material written into two meshes adds 20.
					p_Ret += (p_Return == -1) ? 0 : m_RenderMaterials[m].m_RenderList.Length;
				}
			}	
			
			return p_Ret;
		}
		
		public int WriteMesh(bool Translated, int FilterID)
		{
			int p_Ret = 0;
			
			for(int m = 0; m < m_RenderMaterials.Length; ++m)
			{
				for(int me = 0; me < m_RenderMaterials[m].m_MeshList.Count; ++me)
				{
					// A mesh is written only when its ID shares a bit with the filter: ID 4 passes
					// filter 6 but is skipped for filter 3.
					if((m_RenderMaterials[m].m_MeshList[me].m_ID &
						FilterID) == 0) continue;
					
					int p_Return = m_RenderMaterials[m].m_MeshList[me]
						.WriteRenderMaterial(this, m_RenderMaterials[m], Translated);
						
					p_Ret += (p_Return == -1) ? 0 : m_RenderMaterials[m].m_RenderList.Length;
				}
			}	
			
			return p_Ret;
		}
		
		public SPERenderObject(List<Vector3> VerticeList, List<Vector3> NormalList,
			int MaterialCount, Vector3 Min, Vector3 Max)
		{
			// Arrays are twice the loaded size, and the upper half stays zero until Translate
			// fills it.
			m_VertexList = new Vector3[VerticeList.Count * 2];
			m_NormalList = new Vector3[NormalList.Count * 2];
			
			for(int i = 0; i < VerticeList.Count; ++i) m_VertexList[i] = VerticeList[i];
			for(int i = 0; i < NormalList.Count; ++i) m_NormalList[i] = NormalList[i];
			
			m_RenderMaterials = new SPERenderMaterial[MaterialCount];
			
			m_Min = Min;
			m_Max = Max;
		}
	}
	
	// render engine rules
	public enum SPEMeshFlags
	{
		Updated = 1,
		Drawing = 2,
	}
	
	// spritesheet
	public class SPESpriteTile
	{
		public uint m_UID;	// allows user to look it up elsewhere
		public Vector4 m_TexCoord;	// includes the offset and scale of the tex coord
		public Vector2 m_CenterPoint;	// allows rotation point to be setup for the UV array
		public Vector2 m_Size;
		
		/// <summary>
		/// The corners come from offset plus scale: the left side uses X alone, the right side adds
		/// Z, and the top adds W.
		/// </summary>
		public Vector2 BottomLeft
		{
			get { return m_TexCoord.Xy; }
		}
		
		public Vector2 TopLeft
		{
			get { return m_TexCoord.Xy + new Vector2(0.0f, m_TexCoord.W); }
		}
		
		public Vector2 BottomRight
		{
			get { return m_TexCoord.Xy + new Vector2(m_TexCoord.Z, 0.0f); }
		}
		
		public Vector2 TopRight
		{
			get { return m_TexCoord.Xy + (m_TexCoord.Zw); }
		}
		
		public SPESpriteTile(Vector4 TexCoord, Vector2 Size,
			Vector2 CenterPoint, uint UID)
		{
			m_TexCoord = TexCoord;
			m_CenterPoint = CenterPoint;
			m_Size = Size;
			
			m_UID = UID;
		}
	}
	
	public class SPESpriteSheet
	{
		public int m_ID;
		public List<SPESpriteTile> m_SpriteList = new List<SPESpriteTile>();
		public List<SPESpriteAnimation> m_AnimationList = new List<SPESpriteAnimation>();
		
		public Texture2D m_Texture;
		
		public SPESpriteTile LookUpTile(uint ID)
		{
			for(int i = 0; i < m_SpriteList.Count; ++i)
				if(m_SpriteList[i].m_UID == ID) return m_SpriteList[i];
			return null;
		}
		
		public SPESpriteAnimation LookUpAnimation(uint ID)
		{
			for(int i = 0; i < m_AnimationList.Count; ++i)
				if(m_AnimationList[i].m_UID == ID) return m_AnimationList[i];
			return null;
		}
		
		/// <summary>
		/// Pixel position and size are divided by the texture's size, so (64, 32) with size (32,
		/// 32) on a 256x128 texture gives (0.25, 0.25, 0.125, 0.25). The tile is also added to the
		/// sheet so LookUpTile can find it.
		/// </summary>
		public SPESpriteTile MakeTile(Vector2 Position, Vector2 Size, uint UID)
		{
			SPESpriteTile p_Sprite =
				new SPESpriteTile(
					new Vector4(Position.X / m_Texture.Width, Position.Y / m_Texture.Height,
						Size.X / m_Texture.Width, Size.Y / m_Texture.Height), Size,
							Vector2.Zero,
						UID);
						
			m_SpriteList.Add(p_Sprite);
			
			return p_Sprite;
		}
		
		public SPESpriteTile MakeTile(Vector2 Position, Vector2 Size,
			Vector2 CenterPoint, uint UID)
		{
			SPESpriteTile p_Sprite =
				new SPESpriteTile(
					new Vector4(Position.X / m_Texture.Width, Position.Y / m_Texture.Height,
						Size.X / m_Texture.Width, Size.Y / m_Texture.Height), Size,
							CenterPoint,
						UID);
						
			m_SpriteList.Add(p_Sprite);
			
			return p_Sprite;
		}
		
		/// <summary>
		/// The frames play in the order they are passed.
		/// </summary>
		public SPESpriteAnimation MakeAnimation(uint UID, params SPESpriteTile[] TileList)
		{
			SPESpriteAnimation p_Anim = new SPESpriteAnimation(UID);
			foreach(SPESpriteTile Tile in TileList) p_Anim.m_Frames.Add(Tile);
			m_AnimationList.Add(p_Anim);
		
			return p_Anim;
		}
		
		public SPESpriteSheet(int ID, Texture2D Texture)
		{
			m_Texture = Texture;
			m_ID = ID;
		}
	}
	
	public class SpriteInstance
	{
		// the animation this instance uses
		private SPESpriteAnimation m_Animation;
		
		private uint m_TickRate;
		private uint m_Tick;
		private int m_Frame;
		
		// Update Tick Timer and adjust animation settings as required, rets true if looping
		public bool Update()
		{
			--m_Tick;
			if(m_Tick == 0)
			{
				m_Tick = m_TickRate;
				++m_Frame;
				
				if(m_Frame == m_Animation.m_Frames.Count)
				{
					m_Frame = 0;
					return true;
				}
			}
			
			return false;
		}
		
		// returns the sprite we should be using right now
		public SPESpriteTile GetSpriteFrame()
		{
			return m_Animation.GetSpriteFrame(this);
		}
		
		public int GetFrame() { return m_Frame; }
		public uint GetTick() { return m_Tick; }
		public uint GetTickRate() { return m_TickRate; }
		public SPESpriteAnimation GetAnimation() { return m_Animation; }
		
		public SpriteInstance(uint TickRate, SPESpriteAnimation Anim)
		{
			m_TickRate = m_Tick = TickRate;
			m_Animation = Anim;
		}
	}
	
	public class SPESpriteAnimation
	{
		public uint m_UID;
		public List<SPESpriteTile> m_Frames;
		
		/// <summary>
		/// The frame index is kept in the instance, so several instances can share one animation
		/// and each be at its own point.
		/// </summary>
		public SPESpriteTile GetSpriteFrame(SpriteInstance I)
		{
			return m_Frames[I.GetFrame()];
		}
		
		/// <summary>
		/// The new instance starts at frame 0 with a full tick count.
		/// </summary>
		public SpriteInstance NewInstance(uint TickRate)
		{
			return new SpriteInstance(TickRate, this);
		}
		
		public SPESpriteAnimation(uint UID)
		{
			m_Frames = new List<SPESpriteTile>();
			m_UID = UID;
		}
	}
}
