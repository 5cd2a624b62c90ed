using System;
using System.Linq;
using NUnit.Framework;
using PCL_NET;
using PCL_NET.Registration;
using PCL_NET.Search;
using SharedCvTypes;

namespace EvraRen.Tests.PatternFinding
{
	[TestFixture]
	public class PclNetTests
	{
		private static Point3F[] Cloud(Random random, int count)
		{
			// Coarse coordinates, so equal distances (ties) occur too.
			return Enumerable.Range(0, count)
				.Select(i => new Point3F(random.Next(20), random.Next(20), random.Next(5))).ToArray();
		}

		private static double SqrDistance(Point3F a, Point3F b)
		{
			double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
			return dx * dx + dy * dy + dz * dz;
		}

		private static int[] BruteForce(Point3F[] cloud, Point3F query, int k)
		{
			return Enumerable.Range(0, cloud.Length)
				.OrderBy(i => SqrDistance(cloud[i], query)).ThenBy(i => i).Take(k).ToArray();
		}

		[Test]
		public void NearestKSearchMatchesBruteForceAfterTheCloudIsDisposed()
		{
			var random = new Random(3);
			var points = Cloud(random, 400);
			var tree = new KdTree_PointXYZ();
			// The cloud is disposed before any search. The test then requires the tree to answer
			// from what it kept at SetInputCloud.
			using (var cloud = new PointCloud_PointXYZ(points))
			{
				tree.SetInputCloud(cloud);
			}

			// Fractional offsets keep queries off the integer grid, while ties between cloud
			// points can still occur.
			foreach (var query in Cloud(random, 30).Select(p => new Point3F(p.X + 0.3f, p.Y - 0.2f, p.Z)))
			{
				int[] indices;
				float[] sqrDistances;
				Assert.AreEqual(6, tree.NearestKSearch(new PointXYZ { Point = query }, 6, out indices, out sqrDistances));
				var expected = BruteForce(points, query, 6);
				// The distances must equal the brute-force ones exactly once cast to float.
				CollectionAssert.AreEqual(expected.Select(i => (float)SqrDistance(points[i], query)), sqrDistances);
				CollectionAssert.AreEqual(expected, indices);
			}
			tree.Dispose();
		}

		[Test]
		public void CorrespondencesPairEachSourcePointWithTheNearestTargetPoint()
		{
			var random = new Random(5);
			var source = Cloud(random, 80);
			var target = Cloud(random, 300);
			var cloudSource = new PointCloud_PointXYZ(source);
			var cloudTarget = new PointCloud_PointXYZ(target);
			var searchSource = new KdTree_PointXYZ();
			searchSource.SetInputCloud(cloudSource);
			var searchTarget = new KdTree_PointXYZ();
			searchTarget.SetInputCloud(cloudTarget);
			var estimation = new CorrespondenceEstimation_PointXYZ();
			estimation.SetInputSource(cloudSource);
			estimation.SetInputTarget(cloudTarget);
			estimation.SetSearchMethodSource(searchSource);
			estimation.SetSearchMethodTarget(searchTarget);

			var correspondences = estimation.DetermineCorrespondences();

			// There must be one correspondence per source point, in source order.
			CollectionAssert.AreEqual(Enumerable.Range(0, source.Length), correspondences.Select(c => c.IndexQuery));
			CollectionAssert.AreEqual(source.Select(p => BruteForce(target, p, 1)[0]), correspondences.Select(c => c.IndexMatch));
		}
	}
}
