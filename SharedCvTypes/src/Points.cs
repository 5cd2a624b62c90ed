using System;

namespace SharedCvTypes
{
	/// <summary>
	/// 2D point with double coordinates (cv::Point2d).
	/// </summary>
	public struct PointD
	{
		public PointD(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; }
		public double Y { get; }
	}

	/// <summary>
	/// 3D point with double coordinates (cv::Point3d).
	/// </summary>
	public struct PointD3D
	{
		public PointD3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; }
		public double Y { get; }
		public double Z { get; }
	}

	/// <summary>
	/// 3D point with float coordinates (cv::Point3f).
	/// </summary>
	public struct Point3F
	{
		public Point3F(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public float X { get; }
		public float Y { get; }
		public float Z { get; }
	}

	/// <summary>
	/// Point with unsigned integer coordinates, e.g. a grid position.
	/// </summary>
	public struct IntPointU
	{
		public IntPointU(uint x, uint y)
		{
			X = x;
			Y = y;
		}

		public uint X { get; }
		public uint Y { get; }
	}
}
