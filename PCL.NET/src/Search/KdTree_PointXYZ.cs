using System;
using System.Collections.Generic;
using SharedCvTypes;

namespace PCL_NET.Search
{
	/// <summary>
	/// A kd-tree over a cloud's points for nearest-neighbour search. It copies the points, so the
	/// cloud may be disposed once it is set.
	/// </summary>
	public class KdTree_PointXYZ : IDisposable
	{
		private Point3F[] _points;
		private int[] _order;
		private int[] _axes;

		public void SetInputCloud(PointCloud_PointXYZ cloud)
		{
			if (cloud == null) throw new ArgumentNullException("cloud");
			_points = (Point3F[])cloud.Points.Clone();
			_order = new int[_points.Length];
			_axes = new int[_points.Length];
			for (int i = 0; i < _order.Length; ++i) _order[i] = i;
			Build(0, _order.Length);
		}

		/// <summary>
		/// Finds the k points nearest the query (fewer where the cloud is smaller), nearest first,
		/// with their squared distances. Returns how many were found.
		/// </summary>
		public int NearestKSearch(PointXYZ query, int k, out int[] indices, out float[] sqrDistances)
		{
			if (_points == null) throw new InvalidOperationException("No input cloud was set.");
			// The best so far, farthest first, as (squared distance, index).
			var best = new List<KeyValuePair<double, int>>();
			if (k > 0) Search(0, _order.Length, query.Point, k, best);
			best.Reverse();
			indices = new int[best.Count];
			sqrDistances = new float[best.Count];
			for (int i = 0; i < best.Count; ++i)
			{
				indices[i] = best[i].Value;
				sqrDistances[i] = (float)best[i].Key;
			}
			return best.Count;
		}

		public void Dispose()
		{
			_points = null;
			_order = null;
			_axes = null;
		}

		private static double Coordinate(Point3F point, int axis)
		{
			return axis == 0 ? point.X : axis == 1 ? point.Y : point.Z;
		}

		/// <summary>
		/// Orders _order[from, to) as a tree: the median along the axis of widest spread sits in
		/// the middle, the smaller half before it and the larger after it.
		/// </summary>
		private void Build(int from, int to)
		{
			if (to - from <= 1) return;
			int axis = 0;
			double widest = -1;
			for (int a = 0; a < 3; ++a)
			{
				double min = double.MaxValue, max = double.MinValue;
				for (int i = from; i < to; ++i)
				{
					double c = Coordinate(_points[_order[i]], a);
					min = Math.Min(min, c);
					max = Math.Max(max, c);
				}
				if (max - min > widest)
				{
					widest = max - min;
					axis = a;
				}
			}
			Array.Sort(_order, from, to - from, Comparer<int>.Create((l, r) => Coordinate(_points[l], axis).CompareTo(Coordinate(_points[r], axis))));
			int middle = (from + to) / 2;
			_axes[middle] = axis;
			Build(from, middle);
			Build(middle + 1, to);
		}

		private void Search(int from, int to, Point3F query, int k, List<KeyValuePair<double, int>> best)
		{
			if (from >= to) return;
			int middle = (from + to) / 2;
			var point = _points[_order[middle]];
			double dx = point.X - query.X, dy = point.Y - query.Y, dz = point.Z - query.Z;
			Offer(best, k, dx * dx + dy * dy + dz * dz, _order[middle]);
			if (to - from == 1) return;
			int axis = _axes[middle];
			double split = Coordinate(query, axis) - Coordinate(point, axis);
			bool lowFirst = split < 0;
			if (lowFirst) Search(from, middle, query, k, best); else Search(middle + 1, to, query, k, best);
			if (best.Count < k || split * split <= best[0].Key)
			{
				if (lowFirst) Search(middle + 1, to, query, k, best); else Search(from, middle, query, k, best);
			}
		}

		private static void Offer(List<KeyValuePair<double, int>> best, int k, double sqrDistance, int index)
		{
			if (best.Count == k)
			{
				if (sqrDistance > best[0].Key || (sqrDistance == best[0].Key && index > best[0].Value)) return;
				best.RemoveAt(0);
			}
			int at = 0;
			while (at < best.Count && (best[at].Key > sqrDistance || (best[at].Key == sqrDistance && best[at].Value > index))) ++at;
			best.Insert(at, new KeyValuePair<double, int>(sqrDistance, index));
		}
	}
}
