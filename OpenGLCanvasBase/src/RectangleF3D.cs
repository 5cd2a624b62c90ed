namespace OpenGLCanvasBase
{
	/// <summary>
	/// An axis-aligned box: the corner with the smallest coordinates and the extent along each
	/// axis.
	/// </summary>
	public struct RectangleF3D
	{
		public RectangleF3D(float x, float y, float z, float sizeX, float sizeY, float sizeZ)
		{
			X = x;
			Y = y;
			Z = z;
			SizeX = sizeX;
			SizeY = sizeY;
			SizeZ = sizeZ;
		}

		public RectangleF3D(PointF3D location, PointF3D size)
			: this(location.X, location.Y, location.Z, size.X, size.Y, size.Z)
		{
		}

		public float X { get; set; }

		public float Y { get; set; }

		public float Z { get; set; }

		public float SizeX { get; set; }

		public float SizeY { get; set; }

		public float SizeZ { get; set; }
	}
}
