using System;
using SharedCvTypes;

namespace PCL_NET
{
	/// <summary>
	/// A point of a cloud.
	/// </summary>
	public struct PointXYZ
	{
		public Point3F Point { get; set; }
	}

	/// <summary>
	/// A cloud of 3D points; it keeps its own copy of them until disposed.
	/// </summary>
	public class PointCloud_PointXYZ : IDisposable
	{
		private Point3F[] _points;

		public PointCloud_PointXYZ(Point3F[] points)
		{
			if (points == null) throw new ArgumentNullException("points");
			_points = (Point3F[])points.Clone();
		}

		internal Point3F[] Points
		{
			get
			{
				if (_points == null) throw new ObjectDisposedException("PointCloud_PointXYZ");
				return _points;
			}
		}

		public void Dispose()
		{
			_points = null;
		}
	}

	/// <summary>
	/// A pair of points: IndexQuery in the source cloud, IndexMatch in the target cloud.
	/// </summary>
	public struct Correspondence
	{
		public int IndexQuery { get; set; }

		public int IndexMatch { get; set; }
	}
}
