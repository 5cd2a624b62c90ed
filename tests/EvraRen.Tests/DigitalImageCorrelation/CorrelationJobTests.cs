using System;
using System.Drawing;
using System.Linq;
using CameraCalibration_NET;
using DigitalImageCorrelation;
using NUnit.Framework;
using SharedCvTypes;
using CancellationToken = DigitalImageCorrelation.CancellationToken;

namespace EvraRen.Tests.DigitalImageCorrelation
{
	/// <summary>
	/// The jobs of the correlation engine, through the calls the domain (003) makes.
	/// </summary>
	[TestFixture]
	public class CorrelationJobTests
	{
		/// <summary>
		/// Only the correlated parameters differ between tests: 21 x 21 templates, fast speed and
		/// spline interpolation.
		/// </summary>
		static CorrelationOptions2D Options(CorrelatedParameters parameters)
		{
			var options = new CorrelationOptions2D();
			options.SetCorrelationOption(new CorrelationOptions
			{
				TemplateSizeWidth = 21,
				TemplateSizeHeight = 21,
				Speed = CorrelationSpeed.Fast,
				Interpolation = CorrelationInterpolation.Spline,
				Parameters = parameters
			});
			return options;
		}

		[Test]
		public void CorrelatorFindsSubPixelShift()
		{
			// Fractional shifts, so whole-pixel matching cannot meet the 0.05 px tolerance.
			const double shiftX = 2.3, shiftY = -1.7;
			var reference = SpeckleImage.Create(160, 120, 1, (x, y) => Tuple.Create(x, y));
			// Pixel (x, y) shows the reference at (x - 2.3, y + 1.7), so the pattern moves by
			// (+2.3, -1.7).
			var shifted = SpeckleImage.Create(160, 120, 1, (x, y) => Tuple.Create(x - shiftX, y - shiftY));
			var points = new[] { new PointD(40, 40), new PointD(80.5, 60.25), new PointD(120, 80) };

			using (var options = Options(CorrelatedParameters.Translation | CorrelatedParameters.Rotation))
			using (var correlator = new SequenceCorrelator2D(reference, points, options))
			{
				var found = correlator.Compute(shifted, new CancellationToken());

				for (int i = 0; i < points.Length; i++)
				{
					Assert.IsNotNull(found[i], "point " + i + " lost");
					// A null result means the point was lost.
					var moved = found[i].MapPoint(correlator.ReferencePoints[i]);
					Assert.AreEqual(points[i].X + shiftX, moved.X, 0.05);
					Assert.AreEqual(points[i].Y + shiftY, moved.Y, 0.05);
				}
			}
		}

		[Test]
		public void StrainOfStretchedPatternIsComputed()
		{
			const double strain = 0.02, centreX = 80;
			var reference = SpeckleImage.Create(160, 120, 2, (x, y) => Tuple.Create(x, y));
			// A 2 % stretch of X about x = 80: the pattern point at x = 120 appears at 80 + 40 ·
			// 1.02 = 120.8, so Exx = 0.02 and Eyy = Exy = 0.
			var stretched = SpeckleImage.Create(160, 120, 2, (x, y) => Tuple.Create(centreX + (x - centreX) / (1 + strain), y));

			Point[] gridPoints;
			Vec3I[] triangles;
			PolygonGridGenerator.GenerateGrid(new[] { new[] { new Point(40, 30), new Point(120, 30), new Point(120, 90), new Point(40, 90) } },
				new Point[0][], 20, out gridPoints, out triangles);
			var points = gridPoints.Select(p => new PointD(p.X, p.Y)).ToArray();

			Transformation[] found;
			using (var options = Options(CorrelatedParameters.FullAffine))
			using (var correlator = new SequenceCorrelator2D(reference, points, options))
			{
				found = correlator.Compute(stretched, new CancellationToken());
			}
			// Lost points stay null, so the indices still match the grid's triangles.
			var current = points.Select((p, i) => found[i] == null ? (PointD3D?)null : ToPoint3D(found[i].MapPoint(p))).ToArray();

			using (var referencePoints = OrderedNullablePoints3D.Create(points.Select(p => (PointD3D?)ToPoint3D(p)).ToArray(), triangles))
			using (var recomputer = DeformationRecomputer.Create(referencePoints, new DeformationComputationParams()))
			{
				var tensors = recomputer.RecomputeDeformationsInXY(current).Select(d => TensorComputation.Compute(d, TensorType.BiotStrain)).ToArray();

				Assert.AreEqual(points.Length, tensors.Length);
				foreach (var tensor in tensors)
				{
					Assert.IsNotNull(tensor);
					Assert.AreEqual(strain, tensor.Exx, 0.001);
					Assert.AreEqual(0, tensor.Eyy, 0.001);
					Assert.AreEqual(0, tensor.Exy, 0.001);
					Assert.AreEqual(strain, tensor.E1, 0.001);
					// The principal direction of E1 lies along X.
					Assert.AreEqual(1, Math.Abs(tensor.DirectionE1.X), 0.01);
				}
			}
		}

		static PointD3D ToPoint3D(PointD p)
		{
			return new PointD3D(p.X, p.Y, 0);
		}

		// The stereo calibration that the program computed from made chessboard views of the pair
		// below: its lenses have radial distortion, which the pair has not.
		const string CalibratedPair = @"<CameraCalibration Type=""Stereo"" ReprojectionError=""0.388"">
  <Camera FocalLengthX=""500.72435712523543"" FocalLengthY=""500.63271154304221"" CenterX=""200.3893396730239"" CenterY=""147.36117683227573"" K1=""-0.14754894077219796"" K2=""2.8263936825994787"" K3=""0"" Rotation=""1 0 0 0 1 0 0 0 1"" Translation=""0 0 0"" />
  <Camera FocalLengthX=""504.28748224778519"" FocalLengthY=""504.22877184310715"" CenterX=""201.25462572112576"" CenterY=""151.9893570119645"" K1=""0.061103337504414844"" K2=""-1.7569781167683067"" K3=""0"" Rotation=""0.9741585575103836 0.0012151796524786653 0.22586196706772227 0.0011074221936610074 0.99994781026984192 -0.010156296206454675 -0.22586252111710264 0.010143967417162794 0.97410637072121942"" Translation=""-59.522912587568015 0.252410148133023 9.0791128147837661"" />
</CameraCalibration>";

		/// <summary>
		/// A speckled plane at Z = 260 mm moved by (frame, frame / 2) mm, seen by a camera at
		/// x = -30 or 30 mm turned 6.6 degrees inward (f = 500 px, no distortion, 400x300).
		/// </summary>
		static DicImage PlaneImage(int camera, int frame)
		{
			// s = 30 / sqrt(260² + 30²) ≈ 0.115, about 6.6 degrees. The sign flips for the right
			// camera, so both cameras turn inward.
			double s = (camera == 0 ? 1 : -1) * Math.Sin(Math.Atan(30 / 260.0)), c = Math.Sqrt(1 - s * s);
			return SpeckleImage.Create(400, 300, 4, (u, v) =>
			{
				// (dx, dy) is the pixel's ray for f = 500 about (200, 150), and t is the ray
				// length that reaches the plane at Z = 260.
				double dx = (u - 200) / 500.0, dy = (v - 150) / 500.0, t = 260 / (c - s * dx);
				// The pattern takes 2 units per mm about (200, 150). Camera 0's centre pixel sees
				// x = -30 + (260 / c) · s = 0.
				return Tuple.Create(2 * ((camera == 0 ? -30 : 30) + t * (c * dx + s) - frame) + 200, 2 * (t * dy - frame / 2.0) + 150);
			});
		}

		[Test]
		public void StereoPointsAreFollowedWithDistortedCalibration()
		{
			// Load takes a path, so the calibration text goes through a temporary file that is
			// deleted once it is loaded.
			string path = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(path, CalibratedPair);
			var calibration = StereoCalibrationInfo.Load(path);
			System.IO.File.Delete(path);
			var points = new[] { new PointD(200, 150), new PointD(150, 120), new PointD(260, 190) };

			using (var options = new CorrelationOptions3D())
			using (var correlator = new SequenceCorrelator3D(PlaneImage(0, 0), PlaneImage(1, 0), points, options, calibration, new CancellationToken(), null))
			{
				var moved = correlator.Compute(PlaneImage(0, 4), PlaneImage(1, 4), new CancellationToken());

				for (int i = 0; i < points.Length; i++)
				{
					Assert.IsNotNull(correlator.ReferencePoints3D[i].Position, "point " + i + " not found in the right image");
					Assert.IsNotNull(moved[i].Position, "point " + i + " lost");
					var from = correlator.ReferencePoints3D[i].Position.Value;
					var to = moved[i].Position.Value;
					// (4, 2, 0) mm in the world is (3.97, 2.00, 0.46) mm in the left camera's frame.
					Assert.AreEqual(3.97, to.X - from.X, 0.05);
					Assert.AreEqual(2.00, to.Y - from.Y, 0.05);
					// Depth gets the widest tolerance because stereo triangulation is least
					// precise along the viewing direction.
					Assert.AreEqual(0.46, to.Z - from.Z, 0.15);
				}
			}
		}

		[Test]
		public void TriangulationHonoursExclusionPolygon()
		{
			// An 11 x 11 grid with spacing 10. The exclusion square holds the 25 points from 30 to
			// 70.
			var points = (from y in Enumerable.Range(0, 11) from x in Enumerable.Range(0, 11) select new Point(10 * x, 10 * y)).ToArray();
			var inclusion = new[] { new Point(0, 0), new Point(100, 0), new Point(100, 100), new Point(0, 100) };
			var exclusion = new[] { new Point(25, 25), new Point(75, 25), new Point(75, 75), new Point(25, 75) };

			using (var triangulation = TriangulationComputer.Triangulate(points, new[] { inclusion }, new[] { exclusion }))
			{
				var triangles = triangulation.GetTriangles();

				// The full grid would give 200 triangles; the hole removes some of them but far
				// from all.
				Assert.Greater(triangles.Length, 100);
				foreach (var t in triangles)
				{
					var corners = new[] { points[t.A], points[t.B], points[t.C] };
					double cx = corners.Average(p => p.X), cy = corners.Average(p => p.Y);
					// The centroid check catches triangles that span the hole using only corners
					// outside it.
					Assert.IsFalse(cx > 25 && cx < 75 && cy > 25 && cy < 75, "triangle inside the exclusion");
					Assert.IsFalse(corners.Any(p => p.X > 25 && p.X < 75 && p.Y > 25 && p.Y < 75), "triangle uses a point inside the exclusion");
				}
				// The ring of points around the hole is still meshed: a triangle touches (20, 50).
				int ringPoint = Array.IndexOf(points, new Point(20, 50));
				Assert.IsTrue(triangles.Any(t => t.A == ringPoint || t.B == ringPoint || t.C == ringPoint));
			}
		}

		[Test]
		public void PatternWithoutTextureIsUnusable()
		{
			var options = new CorrelationOptions { TemplateSizeWidth = 21, TemplateSizeHeight = 21 };
			// Uniform grey 128 has no texture to correlate.
			var flat = new DicImage(100, 100, Enumerable.Repeat((byte)128, 100 * 100).ToArray());
			var speckle = SpeckleImage.Create(100, 100, 3, (x, y) => Tuple.Create(x, y));

			Assert.AreEqual(PatternAnalyzer.Quality.Unusable, PatternAnalyzer.EstimateQuality(flat, new PointD(50, 50), options));
			Assert.AreEqual(PatternAnalyzer.Quality.Good, PatternAnalyzer.EstimateQuality(speckle, new PointD(50, 50), options));
		}
	}
}
