using System;
using System.Linq;
using DigitalImageCorrelation;
using NUnit.Framework;
using SharedCvTypes;
using CancellationToken = DigitalImageCorrelation.CancellationToken;

namespace EvraRen.Tests.DigitalImageCorrelation
{
	/// <summary>
	/// The correlation options the correlator must honour.
	/// </summary>
	[TestFixture]
	public class CorrelationRuleTests
	{
		static CorrelationOptions2D Options(int imagesBetweenResets, CorrelationLossGuard guard, CorrelatedParameters parameters = CorrelatedParameters.Translate)
		{
			var options = new CorrelationOptions2D();
			options.SetCorrelationOption(new CorrelationOptions
			{
				TemplateSizeWidth = 15,
				TemplateSizeHeight = 15,
				Speed = CorrelationSpeed.Fast,
				Interpolation = CorrelationInterpolation.Cubic,
				Parameters = parameters
			});
			options.SetIncrementalOptions(new IncrementalCorrelationOptions { ImagesBetweenReferenceImageResets = imagesBetweenResets });
			options.CorrelationLossGuard_ = guard;
			return options;
		}

		static DicImage Shifted(double x, double y)
		{
			return SpeckleImage.Create(160, 120, 4, (px, py) => Tuple.Create(px - x, py - y));
		}

		/// <summary>
		/// The pattern turned by the angle (degrees) about (80, 60) and moved by (x, y).
		/// </summary>
		static DicImage Turned(double degrees, double x, double y)
		{
			// Each pixel shows the pattern turned back about the moved centre, so the pattern
			// turns by the angle about (80, 60) and then moves by (x, y).
			double angle = degrees * Math.PI / 180, cos = Math.Cos(angle), sin = Math.Sin(angle);
			return SpeckleImage.Create(160, 120, 4, (px, py) =>
			{
				double dx = px - 80 - x, dy = py - 60 - y;
				return Tuple.Create(80 + cos * dx + sin * dy, 60 - sin * dx + cos * dy);
			});
		}

		/// <summary>
		/// With a reset after every image, the second result is found against the first result's
		/// image and must still map the first reference image into the last one.
		/// </summary>
		[Test]
		public void IncrementalResetsChainResultsToFirstReference()
		{
			var points = new[] { new PointD(80, 60), new PointD(100, 70) };
			using (var options = Options(1, CorrelationLossGuard.Disabled, CorrelatedParameters.FullAffine))
			using (var correlator = new SequenceCorrelator2D(Turned(0, 0, 0), points, options))
			{
				// With a reset after every image, this result's image becomes the reference for
				// the next one.
				correlator.Compute(Turned(8, 2.1, 1.3), new CancellationToken());
				var found = correlator.Compute(Turned(16, 4.2, 2.6), new CancellationToken());

				double angle = 16 * Math.PI / 180;
				foreach (var i in new[] { 0, 1 })
				{
					double dx = points[i].X - 80, dy = points[i].Y - 60;
					var moved = found[i].MapPoint(points[i]);
					// The centre (80, 60) goes to (84.2, 62.6), and the point's offset from it
					// turns by 16 degrees. For (100, 70) the offset is (20, 10).
					Assert.AreEqual(84.2 + Math.Cos(angle) * dx - Math.Sin(angle) * dy, moved.X, 0.05);
					Assert.AreEqual(62.6 + Math.Sin(angle) * dx + Math.Cos(angle) * dy, moved.Y, 0.05);
				}
			}
		}

		[Test]
		public void LossGuardKeepsPointWhoseTemplateIsCovered()
		{
			var point = new PointD(80, 60);
			var covered = Shifted(1.4, 0.6);
			var data = covered.Data.ToArray();
			// Flattens the 15 x 15 block 73..87 by 53..67, which is exactly the template around
			// (80, 60).
			for (int y = 53; y <= 67; y++)
				for (int x = 73; x <= 87; x++) data[y * 160 + x] = 128;
			covered = new DicImage(160, 120, data);

			using (var unguarded = Options(0, CorrelationLossGuard.Disabled))
			using (var guarded = Options(0, CorrelationLossGuard.SmallDiamond))
			using (var plain = new SequenceCorrelator2D(Shifted(0, 0), new[] { point }, unguarded))
			using (var guard = new SequenceCorrelator2D(Shifted(0, 0), new[] { point }, guarded))
			{
				// Without the guard, the covered point is lost.
				Assert.IsNull(plain.Compute(covered, new CancellationToken())[0]);

				var kept = guard.Compute(covered, new CancellationToken())[0];
				Assert.IsNotNull(kept);
				var moved = kept.MapPoint(point);
				// The guarded result still gives the uncovered shift: (80 + 1.4, 60 + 0.6).
				Assert.AreEqual(81.4, moved.X, 0.1);
				Assert.AreEqual(60.6, moved.Y, 0.1);
			}
		}
	}
}
