/*
 * Simulates and draws an endless tube runner. A ring buffer of 50 rows scrolls toward a ship that
 * steers around the inside of the tube, and each row is a circle of 16 grid points around a moving
 * center. Game.Update advances depth and angle, and once a row's depth has been passed it moves
 * the nearest row to the far end. It then bends the path toward a random target direction, fills
 * the new row with obstacles and tests the ship's slots for a hit. ProcessInput sets the steering
 * value that the next Update uses. CalculateVerticeCount has to run after every row change,
 * because UpdateRender writes exactly that many vertices into the grid mesh.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using SPEngine;

namespace Runner
{
	/// <summary>
	/// An obstacle in one grid slot. UpdateRender raises its top corners m_Height / TileRadius of
	/// the way toward the row center.
	/// </summary>
	public class GameObject
	{
		public float			m_Height;
		public Vector4			m_Color;

		public GameObject(float Height, Vector4 Color)
		{
			m_Height				= Height;
			m_Color					= Color;
		}
	}

	/// <summary>
	/// One ring of the tube. m_Matrix holds the row's axes in ColumnX/Y/Z and its center in
	/// ColumnW. m_GameObjects holds an obstacle or null per slot, with the same indexes as
	/// m_GridPoints.
	/// </summary>
	public class GameRow
	{
		public Matrix4				m_Matrix;
		public Vector4				m_Color;
		public Vector3[]			m_GridPoints;
		public GameObject[]			m_GameObjects;
		public int					m_ObjectCount;

		/// <summary>
		/// Points ColumnZ from the current center toward Target and derives the other two axes from
		/// world up. Example: center at the origin and Target (0,0,2) give Z = (0,0,1), X = up × Z
		/// = (1,0,0) and Y = Z × X = (0,1,0). ColumnW is not touched here.
		/// </summary>
		public void BuildMatrix(Vector3 Target)
		{
			Vector3 RowNormal	= (Target - m_Matrix.ColumnW.Xyz).Normalize();
			Vector3 RowTangent	= new Vector3(0.0f, 1.0f, 0.0f).Cross(RowNormal);
			Vector3 RowBitangent= RowNormal.Cross(RowTangent);

			m_Matrix.ColumnX	= new Vector4(RowTangent,	0.0f);
			m_Matrix.ColumnY	= new Vector4(RowBitangent,	0.0f);
			m_Matrix.ColumnZ	= new Vector4(RowNormal,	0.0f);
		}

		/// <summary>
		/// Takes only the three axes and keeps this row's own center. The constructor uses it for
		/// the last row, which has no next row to aim at.
		/// </summary>
		public void CopyRotationMatrix(Matrix4 Other)
		{
			m_Matrix.ColumnX	= Other.ColumnX;
			m_Matrix.ColumnY	= Other.ColumnY;
			m_Matrix.ColumnZ	= Other.ColumnZ;
		}

		/// <summary>
		/// The rows share GameObject references after this. The loop runs over this row's own
		/// array, so both rows need the same slot count; every row built by Game has TilesWide
		/// slots.
		/// </summary>
		public void Copy(GameRow Target)
		{
			m_Matrix			= Target.m_Matrix;
			m_Color				= Target.m_Color;

			for (int n = 0; n < m_GameObjects.Length; n++)
			{
				m_GameObjects[n]= Target.m_GameObjects[n];
			}

			m_ObjectCount		= Target.m_ObjectCount;
		}
		
		/// <summary>
		/// Each slot gets a height 5 obstacle with probability Percent, up to a cap of 75% of the
		/// slots (12 of 16). Once the cap is reached, the remaining slots are cleared, so at least
		/// a quarter stay empty.
		/// </summary>
		public void GenerateObjects(float Percent)
		{
			m_ObjectCount		= 0;
			for (int n = 0; n < m_GameObjects.Length; n++)
			{
				if ((float)AppMain.m_Randomizer.NextDouble() <= Percent && m_ObjectCount < (int)(m_GridPoints.Length * 0.75f))
				{
					m_GameObjects[n]	= new GameObject(5.0f, AppMain.m_ColorTable.SelectRandomColor(AppMain.m_Randomizer));
					m_ObjectCount++;
				}
				else
				{
					m_GameObjects[n]	= null;
				}
			}
		}

		/// <summary>
		/// Points sit at angles 0, ThetaStep, 2*ThetaStep and so on in the row's X/Y plane around
		/// ColumnW. With 16 slots, point 0 lies at center + X*Radius and point 4 at center +
		/// Y*Radius. Must be rerun whenever m_Matrix changes.
		/// </summary>
		public void TranslatePoints(float Radius, float ThetaStep)
		{
			float Theta				= 0.0f;
			for (int n = 0; n < m_GridPoints.Length; n++, Theta += ThetaStep)
			{
				Vector2 Circle		= Vector2.Rotation(Theta) * Radius;
				m_GridPoints[n]		= m_Matrix.ColumnW.Xyz + m_Matrix.ColumnX.Xyz * Circle.X + m_Matrix.ColumnY.Xyz * Circle.Y;
			}
		}

		/// <summary>
		/// Only the center is set here. The axes stay zero until BuildMatrix or CopyRotationMatrix
		/// runs, and the grid points stay at the origin until TranslatePoints runs.
		/// </summary>
		public GameRow(Vector3 CenterPoint, int GridCount, Vector4 Color)
		{
			m_Matrix.ColumnW		= new Vector4(CenterPoint, 0.0f);
			m_GridPoints			= new Vector3[GridCount];
			m_GameObjects			= new GameObject[GridCount];

			m_Color					= Color;
		}
	}

	public class Game
	{
		public const int			TilesWide				= 16;
		public const int			TilesDeep				= 50;

		/// <summary>
		/// The row the ship sits on. Collisions are tested against this row, and the ship is placed
		/// between it and the next row.
		/// </summary>
		public const int			ShipRow					= 4;

		public const float			TileRadius				= 10.0f;
		public const float			TilesDepth				= 2.0f;

		/// <summary>
		/// Steering step per update. Update snaps the decaying rotation to zero once it falls
		/// within half of this value.
		/// </summary>
		public const float			ShipRotationSpeed		= 0.0100530962f;
		public const float			ShipRotationDegrade		= 0.9f;

		public const float			Vertical				= 1.5f;

		public const int			MaxJumpCounter			= 30;
		public const float			RollSpeed				= 0.005f;

		public const float			InitialSpeed			= 0.75f;
		public const float			InitialRate				= 0.01f;
		
		/// <summary>
		/// Difficulty step k fires once m_Distance reaches m_Laps * 200.
		/// </summary>
		public const float			IncrementDistance		= 200.0f;

		public const float			IncrementSpeed			= 0.05f;
		public const float			IncrementRate			= 0.0025f;

		/// <summary>
		/// Half the angular width tested for collisions on each side of m_Theta.
		/// </summary>
		public const float			ShipThetaSize			= (float)Math.PI / 25.0f;
		public const float			ThetaStep				= ((float)(Math.PI * 2.0f) / TilesWide);
		/// <summary>
		/// Kept below TilesDepth, so a single row shift per Update always brings m_Depth back under
		/// TilesDepth.
		/// </summary>
		public const float			MaxSpeed				= 1.75f;

		/// <summary>
		/// Range of the random yaw change for each new target. The X pair below sets the pitch
		/// range.
		/// </summary>
		public const float			MinTargetYTheta			= -(float)Math.PI * 0.5f;
		public const float			MaxTargetYTheta			=  (float)Math.PI * 0.5f;

		public const float			MinTargetXTheta			= -(float)Math.PI * 0.25f;
		public const float			MaxTargetXTheta			=  (float)Math.PI * 0.25f;

		public SPERenderObject		m_Ship					= null;

		/// <summary>
		/// m_Rotation is the raw steering input from ProcessInput. m_ShipRotation is its decaying
		/// accumulated value, which turns m_Theta, the ship's angle around the tube, kept in [0,
		/// 2π].
		/// </summary>
		public float				m_ShipRotation			= 0.0f;
		public float				m_Rotation				= 0.0f;
		public float				m_Theta					= 0.0f;

		/// <summary>
		/// m_Depth is the progress from the ship row toward the next row, in [0, TilesDepth).
		/// m_Distance is the total travel and drives the difficulty steps.
		/// </summary>
		public float				m_Depth					= 0.0f;
		public float				m_Speed					= 0.0f;
		public float				m_Rate					= 0.0f;
		public float				m_Distance				= 0.0f;

		public Matrix4				m_ShipMatrix;

		public int					m_Laps					= 0;
		/// <summary>
		/// Set by CalculateVerticeCount. UpdateRender copies them into the m_Scene fields when it
		/// writes the mesh.
		/// </summary>
		public int					m_GridVerticeCount		= 0;
		public int					m_ObjectVerticeCount	= 0;

		public int					m_SceneGridVerticeCount	= 0;
		public int					m_SceneObjectVerticeCount= 0;

		public SPESpriteTile		m_FloorTile				= null;

		public GameRow[]			m_Rows					= null;

		/// <summary>
		/// Unit direction the path bends toward, built from the yaw and pitch in m_TargetTheta.
		/// </summary>
		public Vector3				m_TargetVector;
		public Vector2				m_TargetTheta;
		/// <summary>
		/// Color given to the row at which the target is reached. It is refreshed at each
		/// difficulty step.
		/// </summary>
		public Vector4				m_NextGridColor;
		public bool					m_Dead					= false;
		public bool					m_Finished				= false;
		public bool					m_Paused				= false;

		public ParticleEmitter		m_DeadEmitter			= null;

		/// <summary>
		/// One fixed step: steering and travel (skipped while dead or paused), row recycling,
		/// difficulty, collision, then the death effect.
		/// </summary>
		public void Update()
		{
			if (!m_Dead && !m_Paused)
			{
				// Input is added and the sum decays by 0.9 per step. With input s held, the value
				// settles at 9s (about 0.09). After release it shrinks by 0.9 per step until it
				// drops inside ±s/2, then snaps to 0.
				m_ShipRotation		= (m_ShipRotation + m_Rotation) * ShipRotationDegrade;
				if (m_ShipRotation > -ShipRotationSpeed * 0.5f && m_ShipRotation < ShipRotationSpeed * 0.5f)
				{
					m_ShipRotation	= 0.0f;
				}

				m_Theta				+= m_ShipRotation;
				// Wraps by at most one turn, which is enough because one step changes m_Theta by
				// far less than 2π.
				m_Theta				= m_Theta < 0.0f ? m_Theta + (float)(Math.PI * 2.0f) : m_Theta > (float)(Math.PI * 2.0f) ? m_Theta - (float)(Math.PI * 2.0f) : m_Theta;

				m_Distance			+= m_Speed;
				m_Depth				+= m_Speed;
			}

			// Shifts the ring buffer down by one; the nearest row object is reused as the new far
			// row.
			if (m_Depth >= TilesDepth)
			{
				m_Depth				-= TilesDepth;

				GameRow Copy		= m_Rows[0];
				for (int Row = 1; Row < TilesDeep; Row ++)
				{
					m_Rows[Row - 1]	= m_Rows[Row];
				}

				// The reused row first takes the old far row's frame and color, so BuildMatrix
				// below aims from that old center.
				Copy.Copy(m_Rows[TilesDeep - 1]);
				m_Rows[TilesDeep - 1]		= Copy;

				// The new center lies TilesDepth beyond the old far row, in a direction turned 5%
				// (IncrementSpeed) of the way from the previous row's forward axis toward
				// m_TargetVector.
				Vector3 NextNormal	= TranslateTowards(m_Rows[TilesDeep - 2].m_Matrix, m_Rows[TilesDeep - 1].m_Matrix.ColumnW.Xyz, m_TargetVector, IncrementSpeed, TilesDepth);
				
				m_Rows[TilesDeep - 1].BuildMatrix(NextNormal);
				// Set after BuildMatrix, because BuildMatrix aims from the copied old center to
				// this new one.
				m_Rows[TilesDeep - 1].m_Matrix.ColumnW	= new Vector4(NextNormal, 0.0f);

				// Squared distance between the new row's forward axis and the target direction. At
				// 0.01 or less (about 0.1 apart) the target counts as reached: the row takes the
				// pending color and a new target is chosen.
				float Distance		= m_Rows[TilesDeep - 1].m_Matrix.ColumnZ.Xyz.DistanceSquared(m_TargetVector);
				if (Distance <= InitialRate)
				{
					m_Rows[TilesDeep - 1].m_Color	= m_NextGridColor;
					GenerateNewTarget();
				}

				// Obstacles and ring points are generated only after the row's frame is final.
				m_Rows[TilesDeep - 1].GenerateObjects(m_Rate);
				m_Rows[TilesDeep - 1].TranslatePoints(TileRadius, ThetaStep);

				// UpdateRender sizes its buffers from these counts, so they have to follow every
				// shift.
				CalculateVerticeCount();
			}

			// m_Laps starts at 1, so the first step fires at distance 200 and gives rate 0.0125
			// and speed 0.8. Speed reaches MaxSpeed at the 20th step.
			if (m_Distance >= m_Laps * IncrementDistance)
			{
				m_Rate				+= IncrementRate;
				m_Speed				+= IncrementSpeed;
				
				m_NextGridColor		= AppMain.m_ColorTable.SelectRandomColor(AppMain.m_Randomizer);

				if (m_Speed > MaxSpeed)
				{
					m_Speed			= MaxSpeed;
				}

				m_Laps++;
			}

			if (!m_Dead)
			{
				CalculateShipMatrix();

				float Theta			= m_Theta - ShipThetaSize;
				float ThetaP		= m_Theta + ShipThetaSize;

				Theta				= Theta  < 0.0f ? Theta  + (float)(Math.PI * 2.0f) : Theta  > (float)(Math.PI * 2.0f) ? Theta  - (float)(Math.PI * 2.0f) : Theta;
				ThetaP				= ThetaP < 0.0f ? ThetaP + (float)(Math.PI * 2.0f) : ThetaP > (float)(Math.PI * 2.0f) ? ThetaP - (float)(Math.PI * 2.0f) : ThetaP;

				// Slot indices run opposite to theta: slot = floor((2π - angle) / ThetaStep).
				// Example: m_Theta 0.5 gives edges 0.374 and 0.626, so Space = 15 and SpacePlus =
				// 14, and slots 14 then 15 are tested.
				int Space			= (int)(((float)(Math.PI * 2.0f) - Theta) / ThetaStep);
				int SpacePlus		= (int)(((float)(Math.PI * 2.0f) - ThetaP) / ThetaStep);

				int NextSpacePlus	= (SpacePlus + 1) % TilesWide;
				// Walks from SpacePlus upward, wrapping mod TilesWide, until it reaches Space, and
				// stops at the first occupied slot in the ship row.
				while (true)
				{
					if (m_Rows[ShipRow].m_GameObjects[SpacePlus] != null)
					{
						m_Dead		= true;

						if (AppMain.m_GameMenu.m_Audio)
						{
							AppMain.m_Audio.LookUpTile(1).PlaySound();
						}

						// The explosion starts 2 units behind the ship along its forward axis.
						m_DeadEmitter.Reset(m_ShipMatrix.ColumnW.Xyz - m_ShipMatrix.ColumnZ.Xyz * 2.0f);
						break;
					}

					if (SpacePlus == Space)
					{
						break;
					}

					SpacePlus		= NextSpacePlus;
					NextSpacePlus	= (NextSpacePlus + 1) % TilesWide;
				}
			}

			if (m_Dead)
			{
				// m_Finished is set once the emitter's Update returns zero or less. AppMain.Main
				// watches this flag to end the game.
				m_Finished			= m_DeadEmitter.Update() <= 0;
			}
		}

		/// <summary>
		/// Places the ship between ShipRow and the next row by the fraction m_Depth / TilesDepth.
		/// Axes are slerped, falling back to the first row's axis when the slerp yields NaN, and
		/// the position is lerped and pushed half a unit forward. The ship is then offset 8.5
		/// around the ring at m_Theta and rolled about Z by its angle plus a banking term of
		/// m_ShipRotation * TileRadius.
		/// </summary>
		public void CalculateShipMatrix()
		{
			float Size				= 8.5f;
			float Slerp				= m_Depth / TilesDepth;

			Matrix4 Matrix1			= m_Rows[ShipRow].m_Matrix;
			Matrix4 Matrix2			= m_Rows[ShipRow + 1].m_Matrix;

			Vector2 Circle			= Vector2.Rotation(m_Theta) * Size;

			Vector3 Tangent1		= Matrix1.ColumnX.Xyz;
			Vector3 BiTangent1		= Matrix1.ColumnY.Xyz;
			Vector3 Normal1			= Matrix1.ColumnZ.Xyz;
			Vector3 Position1		= Matrix1.ColumnW.Xyz;

			Vector3 Tangent2		= Matrix2.ColumnX.Xyz;
			Vector3 BiTangent2		= Matrix2.ColumnY.Xyz;
			Vector3 Normal2			= Matrix2.ColumnZ.Xyz;
			Vector3 Position2		= Matrix2.ColumnW.Xyz;

			Vector3 Slerped			= Tangent1.Slerp(Tangent2, Slerp);
			Vector3 SlerpedB		= BiTangent1.Slerp(BiTangent2, Slerp);
			Vector3 SlerpedN		= Normal1.Slerp(Normal2, Slerp);
			Vector3 LerpedP			= Position1.Lerp(Position2, Slerp);

			Slerped					= Slerped.IsNaN() ? Tangent1 : Slerped;
			SlerpedB				= SlerpedB.IsNaN() ? BiTangent1 : SlerpedB;
			SlerpedN				= SlerpedN.IsNaN() ? Normal1 : SlerpedN;

			m_ShipMatrix			= new Matrix4(new Vector4(Slerped, 0.0f), new Vector4(SlerpedB, 0.0f), new Vector4(SlerpedN, 0.0f), new Vector4(LerpedP + (SlerpedN * 0.5f), 1.0f));
			m_ShipMatrix.ColumnW	+= new Vector4(m_ShipMatrix.ColumnX.Xyz * Circle.X - m_ShipMatrix.ColumnY.Xyz * Circle.Y, 0.0f);

			m_ShipMatrix			*= Matrix4.RotationZ(m_ShipRotation * TileRadius - m_Theta + MaxTargetYTheta);
		}

		/// <summary>
		/// Writes the tube and obstacle vertices for rows 0 to 48 into mesh 1 and aims both
		/// cameras. The number of vertices written must match the counts from the last
		/// CalculateVerticeCount.
		/// </summary>
		public void UpdateRender(GameSceneManager Scene)
		{
			SPECamera				LookAt				= Scene.LookUpCamera(0);
			SPECamera				World				= Scene.LookUpCamera(1);

			m_SceneGridVerticeCount	= m_GridVerticeCount;
			m_SceneObjectVerticeCount= m_ObjectVerticeCount;
			
			SPEMesh<SPEVertex_Simple> Grid	= Scene.LookUpMesh(1) as SPEMesh<SPEVertex_Simple>;
			// Reserves two regions: flat grid quads written from Position and obstacle boxes
			// written from ObjectPosition.
			int Position			= Grid.PreparePointBuffer(m_GridVerticeCount);
			int ObjectPosition		= Grid.PreparePointBuffer(m_ObjectVerticeCount);

			for (int a = 1; a < TilesDeep; a++)
			{
				// Far rows fade out with alpha = min((50 - a) / 10, 1): fully opaque up to a = 40,
				// 0.5 at a = 45 and 0.1 at a = 49.
				Vector4 Alpha		= new Vector4(1.0f, 1.0f, 1.0f, FMath.Min((TilesDeep - a) / TileRadius, 1.0f));
				Vector4 NormA		= m_Rows[a - 1].m_Color * Alpha;

				for (int p = 0; p < TilesWide; p++)
				{
					GameObject GameObj	= m_Rows[a - 1].m_GameObjects[p];
					Vector3 Rafter		= m_Rows[a - 1].m_GridPoints[p];
					Vector3 Lafter		= m_Rows[a - 1].m_GridPoints[(p + 1) % TilesWide];

					Vector3 Rafter2		= m_Rows[a].m_GridPoints[p];
					Vector3 Lafter2		= m_Rows[a].m_GridPoints[(p + 1) % TilesWide];

					if (GameObj != null)
					{
						// Top corners move this fraction toward each row center; height 5 gives
						// 0.5, halfway in.
						float Slerp		= GameObj.m_Height / TileRadius;

						Vector3 RafterH	= Rafter + (m_Rows[a - 1].m_Matrix.ColumnW.Xyz - Rafter) * Slerp;
						Vector3 LafterH	= Lafter + (m_Rows[a - 1].m_Matrix.ColumnW.Xyz - Lafter) * Slerp;

						Vector3 Rafter2H = Rafter2 + (m_Rows[a].m_Matrix.ColumnW.Xyz - Rafter2) * Slerp;
						Vector3 Lafter2H = Lafter2 + (m_Rows[a].m_Matrix.ColumnW.Xyz - Lafter2) * Slerp;

						Vector4 Color	= GameObj.m_Color * Alpha;

						// Four faces of six vertices each (near face, top and two sides), 24 per
						// obstacle, which matches the 4 * 6 counted in CalculateVerticeCount.
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Rafter,  Color, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, RafterH, Color, m_FloorTile.TopLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, LafterH, Color, m_FloorTile.TopRight);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Rafter,  Color, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, LafterH, Color, m_FloorTile.TopRight);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Lafter,  Color, m_FloorTile.BottomRight);

						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, RafterH, Color, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Rafter2H,Color, m_FloorTile.TopLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Lafter2H,Color, m_FloorTile.TopRight);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, RafterH, Color, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Lafter2H,Color, m_FloorTile.TopRight);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, LafterH, Color, m_FloorTile.BottomRight);

						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Rafter2, Color, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Rafter2H,Color, m_FloorTile.TopLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, RafterH, Color, m_FloorTile.TopRight);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Rafter2, Color, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, RafterH, Color, m_FloorTile.TopRight);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Rafter,  Color, m_FloorTile.BottomRight);

						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Lafter2, Color, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, LafterH, Color, m_FloorTile.TopRight);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Lafter2H,Color, m_FloorTile.TopLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Lafter2, Color, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, Lafter,  Color, m_FloorTile.BottomRight);
						SPEVertex_Simple.SetBufferPoint(Grid, ObjectPosition++, LafterH, Color, m_FloorTile.TopRight);
					}
					else
					{
						// An empty slot gets one quad, two triangles spanning this row and the
						// next.
						SPEVertex_Simple.SetBufferPoint(Grid, Position++, Rafter,  NormA, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, Position++, Rafter2, NormA, m_FloorTile.TopLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, Position++, Lafter2, NormA, m_FloorTile.TopRight);
						SPEVertex_Simple.SetBufferPoint(Grid, Position++, Rafter,  NormA, m_FloorTile.BottomLeft);
						SPEVertex_Simple.SetBufferPoint(Grid, Position++, Lafter2, NormA, m_FloorTile.TopRight);
						SPEVertex_Simple.SetBufferPoint(Grid, Position++, Lafter,  NormA, m_FloorTile.BottomRight);
					}
				}
			}

			if (!m_Dead)
			{
				// The World camera sits TileRadius above the ship along its Y axis and looks at
				// it. The LookAt camera sits 8 behind and 2 above.
				World.SetPosition(m_ShipMatrix.ColumnW.Xyz + m_ShipMatrix.ColumnY.Xyz * TileRadius, true);
				World.SetViewPoint(World.m_Position, m_ShipMatrix.ColumnW.Xyz, m_ShipMatrix.ColumnZ.Xyz, true);

				LookAt.SetViewPoint(m_ShipMatrix.ColumnW.Xyz - m_ShipMatrix.ColumnZ.Xyz * 8.0f + m_ShipMatrix.ColumnY.Xyz * 2.0f, m_ShipMatrix.ColumnW.Xyz, m_ShipMatrix.ColumnY.Xyz, true);
				LookAt.CreateViewMatrix(false);
				World.CreateViewMatrix(false);

				m_Ship.WriteMesh(m_Ship.Translate(m_ShipMatrix));
			}
			else
			{
				// While dead, only the particles are drawn.
				m_DeadEmitter.UpdateRender(Grid, LookAt);
			}
		}

		/// <summary>
		/// Each touch that is down or moving steers by which half of the screen it is on. Later
		/// touches override earlier ones, and with no touch m_Rotation stays 0.
		/// </summary>
		public void ProcessInput(List<TouchData> TouchPad, GraphicsContext Graphics)
		{
			m_Rotation					= 0.0f;

			for (int n = 0; n < TouchPad.Count; n++)
			{
				TouchData Touch			= TouchPad[n];
				// Touch coordinates are shifted by 0.5 and scaled to screen pixels.
				Vector2 Position		= new Vector2((Touch.X + 0.5f) * Graphics.Screen.Width, (Touch.Y + 0.5f) * Graphics.Screen.Height);

				if (Touch.Status == TouchStatus.Down || Touch.Status == TouchStatus.Move)
				{
					if (Position.X < Graphics.Screen.Width * 0.5f)
					{
						m_Rotation		= -ShipRotationSpeed;
					}
					else
					{
						m_Rotation		= ShipRotationSpeed;
					}
				}
			}

			if (AppMain.m_GameMenu.m_FlippedControls)
			{
				m_Rotation		= -m_Rotation;
			}
		}

		/// <summary>
		/// Returns the next row center: LastPosition plus Distance along a direction Perc of the
		/// way from Previous's forward axis to TargetVector. If the slerp yields NaN, the path
		/// continues straight along Previous's axis.
		/// </summary>
		public Vector3 TranslateTowards(Matrix4 Previous, Vector3 LastPosition, Vector3 TargetVector, float Perc, float Distance)
		{
			Vector3 Slerped			= Previous.ColumnZ.Xyz.Slerp(TargetVector, Perc);
			if (Slerped.IsNaN())
			{
				return LastPosition + Previous.ColumnZ.Xyz * Distance;
			}
			else
			{
				return LastPosition + Slerped * Distance;
			}
		}

		/// <summary>
		/// Yaw accumulates a random change in [-π/2, π/2). Pitch is replaced by a random value in
		/// [-π/4, π/4). The resulting vector has unit length.
		/// </summary>
		public void GenerateNewTarget()
		{
			Vector2 NextTheta		= new Vector2
			(
				Game.MinTargetYTheta + (float)AppMain.m_Randomizer.NextDouble() * (float)Math.PI,
				Game.MinTargetXTheta + (float)AppMain.m_Randomizer.NextDouble() * Game.MaxTargetYTheta
			);

			m_TargetTheta			= new Vector2(m_TargetTheta.X + NextTheta.X, NextTheta.Y);

			float Cos				= FMath.Cos(m_TargetTheta.Y);
			m_TargetVector			= new Vector3(FMath.Cos(m_TargetTheta.X) * Cos, FMath.Sin(m_TargetTheta.Y), FMath.Sin(m_TargetTheta.X) * Cos);
		}

		/// <summary>
		/// Covers rows 0 to TilesDeep - 2, the rows UpdateRender draws as a - 1: 6 vertices per
		/// empty slot and 24 per obstacle.
		/// </summary>
		public void CalculateVerticeCount()
		{
			m_GridVerticeCount		= 0;
			m_ObjectVerticeCount	= 0;

			for (int n = 0; n < TilesDeep - 1; n++)
			{
				for (int q = 0; q < TilesWide; q++)
				{
					GameObject Current	= m_Rows[n].m_GameObjects[q];
					if (Current == null)
					{
						m_GridVerticeCount	+= 6;
					}
					else
					{
						m_ObjectVerticeCount+= 4 * 6;
					}
				}
			}
		}

		/// <summary>
		/// Lays rows 2 units apart along +Z. Each row's frame is built once the next row exists,
		/// because the row aims at it, and the last row reuses its neighbour's axes.
		/// </summary>
		public Game(GameSceneManager Scene, SPERenderObject Ship)
		{
			m_Ship					= Ship;
			m_Rows					= new GameRow[TilesDeep];

			m_Rate					= InitialRate;
			m_Speed					= InitialSpeed;

			m_DeadEmitter			= new ParticleEmitter(MaxJumpCounter, Scene.LookUpSpriteSheet(1).LookUpTile(2));

			// Starting at 1 puts the first difficulty step at distance 200 instead of at distance
			// 0.
			m_Laps					= 1;

			m_NextGridColor			= new Vector4(0.0f, 1.0f, 1.0f, 1.0f);

			for (int Row = 0; Row < TilesDeep; Row++)
			{
				Vector3 NewPoint	= new Vector3(0.0f, 0.0f, Row * TilesDepth);

				if (Row > 0)
				{
					m_Rows[Row - 1].BuildMatrix(NewPoint);
					m_Rows[Row - 1].TranslatePoints(TileRadius, ThetaStep);
				}

				m_Rows[Row]			= new GameRow(NewPoint, TilesWide, m_NextGridColor);
			}

			m_Rows[TilesDeep - 1].CopyRotationMatrix(m_Rows[TilesDeep - 2].m_Matrix);
			m_Rows[TilesDeep - 1].TranslatePoints(TileRadius, ThetaStep);

			m_FloorTile				= Scene.LookUpSpriteSheet(1).LookUpTile(2);

			m_TargetVector			= new Vector3(0.0f, 0.0f, 1.0f);
			// A yaw of π/2 with zero pitch corresponds to (0, 0, 1), the tube's starting
			// direction, and GenerateNewTarget turns from there.
			m_TargetTheta			= new Vector2(Game.MaxTargetYTheta, 0.0f);

			GenerateNewTarget();
			CalculateVerticeCount();
		}
	}
}
