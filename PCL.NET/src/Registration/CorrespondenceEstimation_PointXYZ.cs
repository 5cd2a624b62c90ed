using System;
using System.Collections.Generic;
using PCL_NET.Search;

namespace PCL_NET.Registration
{
	/// <summary>
	/// Pairs each point of the source cloud with the nearest point of the target cloud.
	/// </summary>
	public class CorrespondenceEstimation_PointXYZ
	{
		private PointCloud_PointXYZ _source;
		private PointCloud_PointXYZ _target;
		private KdTree_PointXYZ _searchSource;
		private KdTree_PointXYZ _searchTarget;

		public void SetInputSource(PointCloud_PointXYZ cloud)
		{
			_source = cloud;
		}

		public void SetInputTarget(PointCloud_PointXYZ cloud)
		{
			_target = cloud;
		}

		/// <summary>
		/// The search over the source; only a reciprocal estimation would use it.
		/// </summary>
		public void SetSearchMethodSource(KdTree_PointXYZ tree)
		{
			_searchSource = tree;
		}

		/// <summary>
		/// The search over the target; it must hold the target cloud's points.
		/// </summary>
		public void SetSearchMethodTarget(KdTree_PointXYZ tree)
		{
			_searchTarget = tree;
		}

		/// <summary>
		/// One correspondence per source point, in source order, with its nearest target point;
		/// none where the target is empty.
		/// </summary>
		public Correspondence[] DetermineCorrespondences()
		{
			if (_source == null) throw new InvalidOperationException("No input source was set.");
			if (_target == null) throw new InvalidOperationException("No input target was set.");
			var tree = _searchTarget;
			if (tree == null)
			{
				tree = new KdTree_PointXYZ();
				tree.SetInputCloud(_target);
			}
			var points = _source.Points;
			var result = new List<Correspondence>(points.Length);
			for (int i = 0; i < points.Length; ++i)
			{
				int[] indices;
				float[] sqrDistances;
				tree.NearestKSearch(new PointXYZ { Point = points[i] }, 1, out indices, out sqrDistances);
				if (indices.Length > 0)
				{
					result.Add(new Correspondence { IndexQuery = i, IndexMatch = indices[0] });
				}
			}
			return result.ToArray();
		}
	}
}
