namespace SharedCvTypes
{
	/// <summary>
	/// Three integers (cv::Vec3i); a triangle's vertex indices A, B, C.
	/// </summary>
	public struct Vec3I
	{
		public Vec3I(int a, int b, int c)
		{
			A = a;
			B = b;
			C = c;
		}

		public int A { get; }
		public int B { get; }
		public int C { get; }
	}

	/// <summary>
	/// 2D vector in double (cv::Vec2d).
	/// </summary>
	public struct Vec2D
	{
		public Vec2D(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; }
		public double Y { get; }
	}

	/// <summary>
	/// 3D vector in float (cv::Vec3f), e.g. barycentric coordinates.
	/// </summary>
	public struct Vec3F
	{
		public Vec3F(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public float X { get; }
		public float Y { get; }
		public float Z { get; }
	}
}
