/*
 * A perspective camera that eases its position toward a goal point on each CreateViewMatrix call,
 * builds view and projection-view matrices with Matrix4.LookAt, and can rebuild six frustum planes
 * for culling. Set the goal with SetPosition or SetViewPoint, then call CreateViewMatrix, then
 * Update(true) to copy the new matrices into the Active fields. TestPoint and TestSphere read
 * m_Frustrum, so they see the planes from the last CreateViewMatrix call made with BuildFrustrum
 * set.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;

namespace SPEngine
{
	public class SPECamera
	{
		/// <summary>
		/// Indices of the six planes in m_Frustrum.
		/// </summary>
		public const int		LEFT	= 0;
		public const int		RIGHT	= 1;
		public const int		BOTTOM	= 2;
		public const int		TOP		= 3;
		public const int		NEAR	= 4;
		public const int		FAR		= 5;
		
		/// <summary>
		/// Largest step, in world units, the camera takes toward its goal in one CreateViewMatrix
		/// call.
		/// </summary>
		public const float		MaxDistance	= 30.0f;
		
		public int				m_ID;
		
		public Matrix4			m_Projection;
		public Matrix4			m_ActiveProjView;
		public Matrix4			m_ActiveView;
		public Matrix4			m_View;
		public Matrix4			m_ProjView;
		public Vector4[]		m_Frustrum = new Vector4[6];
		public Vector3			m_Position;
		public Vector3			m_PositionTarget;
		public Vector3			m_Target;
		public Vector3			m_Up;
		
		public float			m_MoveSpeed;
		/// <summary>
		/// Half extents of the near and far planes, used to place the frustum corners; each width
		/// is the matching half-height times the aspect ratio.
		/// </summary>
		private float			m_nHeight;
		private float			m_nWidth;
		private float			m_near;
		
		private float			m_fHeight;
		private float			m_fWidth;
		private float			m_far;
		
		public SPECamera(int ID, float fov, float Aspect, float near, float far, float MoveSpeed)
		{
			m_ID			= ID;
			m_Projection	= Matrix4.Perspective(fov, Aspect, near, far);
			m_MoveSpeed		= MoveSpeed;
			
			// With fov = π/2, near = 1 and Aspect = 1.5, Tangent is 1, the near half-height 1 and
			// the half-width 1.5; fov goes to both Perspective and Tan, so it is in radians.
			float Tangent	= FMath.Tan(fov * 0.5f);
			m_nHeight		= Tangent * near;
			m_nWidth		= m_nHeight * Aspect;
			m_fHeight		= Tangent * far;
			m_fWidth		= m_fHeight * Aspect;
			m_near			= near;
			m_far			= far;
		}
		
		/// <summary>
		/// Returns (N, W), where N is the unit normal of (B−A)×(C−A) and W = −N·A, so N·P + W is
		/// the signed distance of P and is zero at A. The winding of A, B, C sets the positive
		/// side: A=(0,0,0), B=(1,0,0), C=(0,1,0) give N=(0,0,1), W=0, and (0,0,2) lies at +2. The
		/// three points must not be collinear.
		/// </summary>
		public Vector4 MakePlane(Vector3 A, Vector3 B, Vector3 C)
		{
			Vector3 Norm;
			
			Vector3 AB		= B - A;
			Vector3 AC		= C - A;
			Norm			= AB.Cross(AC);
			Norm			= Norm.Normalize();
			
			return new Vector4(Norm, -Norm.Dot(A));
		}
		
		/// <summary>
		/// Without Force only the goal changes, and CreateViewMatrix moves the camera toward it
		/// over later calls; with Force the camera jumps there at once.
		/// </summary>
		public void SetPosition(Vector3 Position, bool Force)
		{
			m_PositionTarget	= Position;
			
			if(Force) m_Position= Position;
		}
		
		public void SetViewPoint(Vector3 Position, Vector3 Target, Vector3 Up, bool Force)
		{
			m_PositionTarget	= Position;
			m_Target			= Target;
			m_Up				= Up;
			
			if(Force) m_Position= Position;
		}
		
		/// <summary>
		/// A point passes only if its signed distance is zero or more for all six planes; it fails
		/// at the first plane it lies behind.
		/// </summary>
		public bool TestPoint(Vector3 Point)
		{
			float	Distance;
			int		ID;

			for(ID = 0; ID < 6; ID++)
			{
				Distance		= Point.X * m_Frustrum[ID].X + Point.Y * m_Frustrum[ID].Y + Point.Z * m_Frustrum[ID].Z + m_Frustrum[ID].W;
				if(Distance < 0.0f)	return false;
			}
			
			return true;	//point is in frustrum
		}
		
		/// <summary>
		/// Rejects only when the center is more than Radius behind some plane, so a sphere that
		/// crosses a plane still counts as visible.
		/// </summary>
		public bool TestSphere(Vector3 CenterPoint, float Radius)
		{
			float	Distance;
			int		ID;
			
			for(ID = 0; ID < 6; ID++)
			{
				Distance		= CenterPoint.X * m_Frustrum[ID].X + CenterPoint.Y * m_Frustrum[ID].Y + CenterPoint.Z * m_Frustrum[ID].Z + m_Frustrum[ID].W;
				if(Distance < -Radius) return false;
			}

			return true;
			
		}
		
		/// <summary>
		/// Until this runs with true, m_ActiveView and m_ActiveProjView keep the matrices from an
		/// earlier call.
		/// </summary>
		public void Update(bool Updated)
		{
			if(Updated)
			{
				m_ActiveView		= m_View;
				m_ActiveProjView	= m_ProjView;
			}
			
		}
		
		public void CreateViewMatrix(bool BuildFrustrum)
		{
			// At 30 or more from the goal the camera moves 30, within m_MoveSpeed it snaps onto
			// the goal, and otherwise it moves m_MoveSpeed. With speed 2 from (0,0,0) toward
			// (5,0,0), 25 is under 900 and over 4, so it lands at (2,0,0). A zero Dir takes the
			// snap branch, so Normalize never gets a zero vector here.
			Vector3 Dir	= m_PositionTarget - m_Position;
			
			if(Dir.LengthSquared() >= MaxDistance * MaxDistance)
			{
				m_Position	+= Dir.Normalize() * (MaxDistance);
			}
			else
			{
				if(Dir.LengthSquared() <= m_MoveSpeed * m_MoveSpeed)
				{
					m_Position	= m_PositionTarget;
				}
				else
				{
					m_Position	+= Dir.Normalize() * m_MoveSpeed;
				}
			}
			
			m_View			= Matrix4.LookAt(m_Position, m_Target, m_Up);
			m_ProjView		= m_Projection * Matrix4.LookAt(m_Position, m_Target, m_Up);
			
			if(BuildFrustrum)
			{
				Vector3		Forward			= (m_Target - m_Position).Normalize();
				Vector3		Right			= m_Up.Cross(Forward);
				// Up is re-derived from Forward and Right so that it is perpendicular to Forward.
				Vector3		Up				= Forward.Cross(Right);
				
				//calculate corners
				Vector3		CenterFar		= m_Position + Forward * m_far;
				Vector3		CenterNear		= m_Position + Forward * m_near;
				
				Vector3		FarTopLeft		= CenterFar + Up * m_fHeight - Right * m_fWidth;
				Vector3		FarTopRight		= CenterFar + Up * m_fHeight + Right * m_fWidth;
				Vector3		FarBottomLeft	= CenterFar - Up * m_fHeight - Right * m_fWidth;
				Vector3		FarBottomRight	= CenterFar - Up * m_fHeight + Right * m_fWidth;
				
				Vector3		NearTopLeft		= CenterNear + Up * m_nHeight - Right * m_nWidth;
				Vector3		NearTopRight	= CenterNear + Up * m_nHeight + Right * m_nWidth;
				Vector3		NearBottomLeft	= CenterNear - Up * m_nHeight - Right * m_nWidth;
				Vector3		NearBottomRight	= CenterNear - Up * m_nHeight + Right * m_nWidth;
				
				// The corner order in each call sets which side of that plane counts as positive;
				// TestPoint and TestSphere treat negative distances as outside, so reordering
				// corners flips a plane.
				m_Frustrum[LEFT]	= MakePlane(NearTopLeft,	FarTopLeft,		FarBottomLeft);
				m_Frustrum[RIGHT]	= MakePlane(NearTopRight,	FarBottomRight,	FarTopRight);
				m_Frustrum[BOTTOM]	= MakePlane(NearBottomLeft, FarBottomLeft,	FarBottomRight);
				m_Frustrum[TOP]		= MakePlane(NearTopLeft,	FarTopRight,	FarTopLeft);
				m_Frustrum[NEAR]	= MakePlane(NearTopLeft,	NearBottomRight,NearTopRight);
				m_Frustrum[FAR]		= MakePlane(FarTopLeft,		FarTopRight,	FarBottomRight);
			}
		}
	}
}
