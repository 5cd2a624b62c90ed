using System;
using System.Collections.Generic;
using System.Linq;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	public class GaussSmoothingFilterParameters
	{
		/// <summary>
		/// Standard deviation of the Gauss weights, in the units of the points' positions.
		/// </summary>
		public double Sigma { get; set; }
	}

	/// <summary>
	/// Gauss smoothing of values given at the points of a triangle mesh: each value becomes the
	/// Gauss-weighted mean of the values of the points connected to it within three sigma. Missing
	/// values stay missing and take no part.
	/// </summary>
	public partial class SmoothingFilter
	{
		double m_sigma;

		SmoothingFilter(double sigma)
		{
			m_sigma = sigma;
		}

		public static SmoothingFilter Create(GaussSmoothingFilterParameters parameters)
		{
			if (parameters == null) throw new ArgumentNullException("parameters");
			return new SmoothingFilter(parameters.Sigma);
		}

		public double?[] Filter(OrderedNullablePoints3D points, ICollection<double?> values)
		{
			if (points == null) throw new ArgumentNullException("points");
			if (values == null) throw new ArgumentNullException("values");
			var positions = points.Points.ToArray();
			var input = values.ToArray();
			if (input.Length != positions.Length) throw new DicException("There must be one value for each point.");
			var result = (double?[])input.Clone();
			if (!(m_sigma > 0)) return result;

			var adjacency = Mesh.Adjacency(positions.Length, points.Triangles);
			double reach = 3 * m_sigma;
			for (int i = 0; i < positions.Length; i++)
			{
				if (!input[i].HasValue || !positions[i].HasValue) continue;
				var centre = positions[i].Value;
				double sum = 0, weights = 0;
				var visited = new HashSet<int> { i };
				var queue = new Queue<int>();
				queue.Enqueue(i);
				while (queue.Count > 0)
				{
					int j = queue.Dequeue();
					double d2 = Distance2(centre, positions[j].Value);
					if (input[j].HasValue)
					{
						double w = Math.Exp(-d2 / (2 * m_sigma * m_sigma));
						sum += w * input[j].Value;
						weights += w;
					}
					foreach (var k in adjacency[j])
					{
						if (positions[k].HasValue && visited.Add(k) && Distance2(centre, positions[k].Value) <= reach * reach)
						{
							queue.Enqueue(k);
						}
					}
				}
				result[i] = sum / weights;
			}
			return result;
		}

		static double Distance2(PointD3D a, PointD3D b)
		{
			double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
			return dx * dx + dy * dy + dz * dz;
		}

		unsafe void dispose_unsafe()
		{
			m_native = null;
		}
	}
}
