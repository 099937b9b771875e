// Stand-in for the PSM SDK's maths (Sce.PlayStation.Core), which can't be had here:
// only the members that Runner calls, doing the real maths.
using System;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public static readonly Vector2 Zero = new Vector2(0.0f, 0.0f);

		public Vector2(float X, float Y)
		{
			this.X = X;
			this.Y = Y;
		}

		public static Vector2 Rotation(float Angle)
		{
			return new Vector2(FMath.Cos(Angle), FMath.Sin(Angle));
		}

		public static Vector2 operator +(Vector2 A, Vector2 B) { return new Vector2(A.X + B.X, A.Y + B.Y); }
		public static Vector2 operator +(Vector2 A, float B) { return new Vector2(A.X + B, A.Y + B); }
		public static Vector2 operator -(Vector2 A, Vector2 B) { return new Vector2(A.X - B.X, A.Y - B.Y); }
		public static Vector2 operator *(Vector2 A, Vector2 B) { return new Vector2(A.X * B.X, A.Y * B.Y); }
		public static Vector2 operator *(Vector2 A, float B) { return new Vector2(A.X * B, A.Y * B); }
		public static Vector2 operator /(Vector2 A, float B) { return new Vector2(A.X / B, A.Y / B); }

		public override string ToString() { return "(" + X + ", " + Y + ")"; }
	}

	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public static readonly Vector3 Zero = new Vector3(0.0f, 0.0f, 0.0f);

		public Vector3(float X, float Y, float Z)
		{
			this.X = X;
			this.Y = Y;
			this.Z = Z;
		}

		public float Dot(Vector3 B) { return X * B.X + Y * B.Y + Z * B.Z; }
		public float LengthSquared() { return Dot(this); }
		public float DistanceSquared(Vector3 B) { return (this - B).LengthSquared(); }
		public Vector3 Normalize() { return this / (float)Math.Sqrt(LengthSquared()); }
		public Vector3 Lerp(Vector3 B, float T) { return this + (B - this) * T; }
		public bool IsNaN() { return float.IsNaN(X) || float.IsNaN(Y) || float.IsNaN(Z); }

		public Vector3 Cross(Vector3 B)
		{
			return new Vector3(Y * B.Z - Z * B.Y, Z * B.X - X * B.Z, X * B.Y - Y * B.X);
		}

		// spherical interpolation of two directions; NaN where the angle between them is 0 (no answer)
		public Vector3 Slerp(Vector3 B, float T)
		{
			float Angle		= (float)Math.Acos(Normalize().Dot(B.Normalize()));
			float Sin		= (float)Math.Sin(Angle);

			return this * ((float)Math.Sin((1.0f - T) * Angle) / Sin) + B * ((float)Math.Sin(T * Angle) / Sin);
		}

		public static Vector3 Min(Vector3 A, Vector3 B) { return new Vector3(Math.Min(A.X, B.X), Math.Min(A.Y, B.Y), Math.Min(A.Z, B.Z)); }
		public static Vector3 Max(Vector3 A, Vector3 B) { return new Vector3(Math.Max(A.X, B.X), Math.Max(A.Y, B.Y), Math.Max(A.Z, B.Z)); }

		public static Vector3 operator +(Vector3 A, Vector3 B) { return new Vector3(A.X + B.X, A.Y + B.Y, A.Z + B.Z); }
		public static Vector3 operator -(Vector3 A, Vector3 B) { return new Vector3(A.X - B.X, A.Y - B.Y, A.Z - B.Z); }
		public static Vector3 operator *(Vector3 A, Vector3 B) { return new Vector3(A.X * B.X, A.Y * B.Y, A.Z * B.Z); }
		public static Vector3 operator *(Vector3 A, float B) { return new Vector3(A.X * B, A.Y * B, A.Z * B); }
		public static Vector3 operator /(Vector3 A, float B) { return new Vector3(A.X / B, A.Y / B, A.Z / B); }

		public override string ToString() { return "(" + X + ", " + Y + ", " + Z + ")"; }
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float X, float Y, float Z, float W)
		{
			this.X = X;
			this.Y = Y;
			this.Z = Z;
			this.W = W;
		}

		public Vector4(Vector3 Xyz, float W) : this(Xyz.X, Xyz.Y, Xyz.Z, W)
		{
		}

		public float R { get { return X; } }
		public float G { get { return Y; } }
		public float B { get { return Z; } }
		public float A { get { return W; } }

		public Vector2 Xy { get { return new Vector2(X, Y); } }
		public Vector2 Zw { get { return new Vector2(Z, W); } }
		public Vector3 Xyz { get { return new Vector3(X, Y, Z); } }

		public static Vector4 operator +(Vector4 A, Vector4 B) { return new Vector4(A.X + B.X, A.Y + B.Y, A.Z + B.Z, A.W + B.W); }
		public static Vector4 operator -(Vector4 A, Vector4 B) { return new Vector4(A.X - B.X, A.Y - B.Y, A.Z - B.Z, A.W - B.W); }
		public static Vector4 operator *(Vector4 A, Vector4 B) { return new Vector4(A.X * B.X, A.Y * B.Y, A.Z * B.Z, A.W * B.W); }
		public static Vector4 operator *(Vector4 A, float B) { return new Vector4(A.X * B, A.Y * B, A.Z * B, A.W * B); }

		public override string ToString() { return "(" + X + ", " + Y + ", " + Z + ", " + W + ")"; }
	}

	// column-major: a point p is transformed as ColumnX * p.X + ColumnY * p.Y + ColumnZ * p.Z + ColumnW * p.W
	public struct Matrix4
	{
		public Vector4 ColumnX;
		public Vector4 ColumnY;
		public Vector4 ColumnZ;
		public Vector4 ColumnW;

		public static readonly Matrix4 Identity = new Matrix4(
			new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 0, 0, 1));

		public Matrix4(Vector4 ColumnX, Vector4 ColumnY, Vector4 ColumnZ, Vector4 ColumnW)
		{
			this.ColumnX = ColumnX;
			this.ColumnY = ColumnY;
			this.ColumnZ = ColumnZ;
			this.ColumnW = ColumnW;
		}

		public Vector4 Transform(Vector4 V)
		{
			return ColumnX * V.X + ColumnY * V.Y + ColumnZ * V.Z + ColumnW * V.W;
		}

		public Vector3 TransformPoint(Vector3 V) { return Transform(new Vector4(V, 1.0f)).Xyz; }
		public Vector3 TransformVector(Vector3 V) { return Transform(new Vector4(V, 0.0f)).Xyz; }

		public static Matrix4 operator *(Matrix4 A, Matrix4 B)
		{
			return new Matrix4(A.Transform(B.ColumnX), A.Transform(B.ColumnY), A.Transform(B.ColumnZ), A.Transform(B.ColumnW));
		}

		// System.Numerics holds the transpose of this matrix (rows for columns)
		public Matrix4 Inverse()
		{
			System.Numerics.Matrix4x4 Inverted;
			System.Numerics.Matrix4x4.Invert(new System.Numerics.Matrix4x4(
				ColumnX.X, ColumnX.Y, ColumnX.Z, ColumnX.W,
				ColumnY.X, ColumnY.Y, ColumnY.Z, ColumnY.W,
				ColumnZ.X, ColumnZ.Y, ColumnZ.Z, ColumnZ.W,
				ColumnW.X, ColumnW.Y, ColumnW.Z, ColumnW.W), out Inverted);

			return new Matrix4(
				new Vector4(Inverted.M11, Inverted.M12, Inverted.M13, Inverted.M14),
				new Vector4(Inverted.M21, Inverted.M22, Inverted.M23, Inverted.M24),
				new Vector4(Inverted.M31, Inverted.M32, Inverted.M33, Inverted.M34),
				new Vector4(Inverted.M41, Inverted.M42, Inverted.M43, Inverted.M44));
		}

		public static Matrix4 RotationZ(float Angle)
		{
			float Cos = FMath.Cos(Angle);
			float Sin = FMath.Sin(Angle);

			return new Matrix4(new Vector4(Cos, Sin, 0, 0), new Vector4(-Sin, Cos, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 0, 0, 1));
		}

		public static Matrix4 Perspective(float FovY, float Aspect, float Near, float Far)
		{
			float Focal = 1.0f / FMath.Tan(FovY * 0.5f);

			return new Matrix4(
				new Vector4(Focal / Aspect, 0, 0, 0),
				new Vector4(0, Focal, 0, 0),
				new Vector4(0, 0, (Far + Near) / (Near - Far), -1),
				new Vector4(0, 0, 2.0f * Far * Near / (Near - Far), 0));
		}

		public static Matrix4 Ortho(float Left, float Right, float Bottom, float Top, float Near, float Far)
		{
			return new Matrix4(
				new Vector4(2.0f / (Right - Left), 0, 0, 0),
				new Vector4(0, 2.0f / (Top - Bottom), 0, 0),
				new Vector4(0, 0, -2.0f / (Far - Near), 0),
				new Vector4(-(Right + Left) / (Right - Left), -(Top + Bottom) / (Top - Bottom), -(Far + Near) / (Far - Near), 1));
		}

		public static Matrix4 LookAt(Vector3 Eye, Vector3 Target, Vector3 Up)
		{
			Vector3 Forward	= (Target - Eye).Normalize();
			Vector3 Side	= Forward.Cross(Up).Normalize();
			Vector3 NewUp	= Side.Cross(Forward);

			return new Matrix4(
				new Vector4(Side.X, NewUp.X, -Forward.X, 0),
				new Vector4(Side.Y, NewUp.Y, -Forward.Y, 0),
				new Vector4(Side.Z, NewUp.Z, -Forward.Z, 0),
				new Vector4(-Side.Dot(Eye), -NewUp.Dot(Eye), Forward.Dot(Eye), 1));
		}
	}

	public static class FMath
	{
		public const float PI = (float)Math.PI;

		public static float Sin(float X) { return (float)Math.Sin(X); }
		public static float Cos(float X) { return (float)Math.Cos(X); }
		public static float Tan(float X) { return (float)Math.Tan(X); }
		public static float Floor(float X) { return (float)Math.Floor(X); }
		public static float Min(float A, float B) { return Math.Min(A, B); }
	}
}
