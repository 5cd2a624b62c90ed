using System;
using System.Collections.Generic;
using System.Linq;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	public class TensileTrackerParams
	{
		public TensileTrackerParams()
		{
			RelativeRequiredSections = 0.5;
		}

		/// <summary>
		/// The share of sections (between neighbouring points) that must be tracked at both ends
		/// for the line to count as found; the missing points are then placed along it.
		/// </summary>
		public double RelativeRequiredSections { get; set; }
	}

	public class TensileTrackingOptions
	{
		public TensileTrackingOptions()
		{
			CorrelationOptions = new CorrelationOptions2D();
			TrackerParams = new TensileTrackerParams();
		}

		public CorrelationOptions2D CorrelationOptions { get; set; }

		public TensileTrackerParams TrackerParams { get; set; }
	}

	/// <summary>
	/// Tracks scene points through the images of the cameras of a scene: each camera correlates
	/// the points it sees, and the mapper turns the image points back into scene points.
	/// </summary>
	public class ScenePointTracker : IDisposable
	{
		readonly CorrelationOptions2D m_options;
		readonly ScenePointMapper m_mapper;
		SequenceCorrelator2D[] m_correlators;
		int[][] m_pointIndices;
		PointD[][] m_imagePoints;
		int m_pointCount;

		internal ScenePointTracker(CorrelationOptions2D options, ScenePointMapper mapper)
		{
			if (options == null) throw new ArgumentNullException("options");
			if (mapper == null) throw new ArgumentNullException("mapper");
			m_options = options.Clone();
			m_mapper = mapper;
		}

		/// <summary>
		/// Takes new reference images (one per camera, in the mapper's order) and scene points.
		/// </summary>
		public void ResetReferenceData(DicImage[] referenceImages, PointD3D[] referencePoints)
		{
			if (referenceImages == null) throw new ArgumentNullException("referenceImages");
			if (referencePoints == null) throw new ArgumentNullException("referencePoints");
			if (referenceImages.Length != m_mapper.CameraCount) throw new DicException("There must be one reference image for each camera.");
			DisposeCorrelators();

			m_pointCount = referencePoints.Length;
			int cameras = referenceImages.Length;
			m_correlators = new SequenceCorrelator2D[cameras];
			m_pointIndices = new int[cameras][];
			m_imagePoints = new PointD[cameras][];
			for (int c = 0; c < cameras; c++)
			{
				var image = referenceImages[c];
				var indices = new List<int>();
				var points = new List<PointD>();
				for (int i = 0; i < referencePoints.Length; i++)
				{
					var projected = m_mapper.ProjectPoint(referencePoints[i], c);
					if (projected.HasValue && projected.Value.X >= 0 && projected.Value.Y >= 0 &&
						projected.Value.X <= image.Width - 1 && projected.Value.Y <= image.Height - 1)
					{
						indices.Add(i);
						points.Add(projected.Value);
					}
				}
				m_pointIndices[c] = indices.ToArray();
				m_imagePoints[c] = points.ToArray();
				m_correlators[c] = new SequenceCorrelator2D(image, m_imagePoints[c], m_options);
			}
		}

		/// <summary>
		/// The scene points in the next images (one per camera); null where a point is lost.
		/// </summary>
		public virtual PointD3D?[] ComputeNext(DicImage[] images, CancellationToken cancellationToken)
		{
			if (images == null) throw new ArgumentNullException("images");
			if (m_correlators == null) throw new InvalidOperationException("The tracker has no reference data.");
			if (images.Length != m_correlators.Length) throw new DicException("There must be one image for each camera.");

			var perPoint = new PointD?[m_pointCount][];
			for (int i = 0; i < m_pointCount; i++) perPoint[i] = new PointD?[m_correlators.Length];
			for (int c = 0; c < m_correlators.Length; c++)
			{
				var transformations = m_correlators[c].Compute(images[c], cancellationToken);
				for (int k = 0; k < transformations.Length; k++)
				{
					if (transformations[k] != null)
					{
						perPoint[m_pointIndices[c][k]][c] = transformations[k].MapPoint(m_imagePoints[c][k]);
					}
				}
			}
			return perPoint.Select(m_mapper.ReconstructPoint).ToArray();
		}

		void DisposeCorrelators()
		{
			if (m_correlators == null) return;
			foreach (var correlator in m_correlators) correlator.Dispose();
			m_correlators = null;
		}

		public virtual void Dispose()
		{
			DisposeCorrelators();
		}
	}

	/// <summary>
	/// Tracks the points of a divided line (a tensile specimen's gauge marks). Where enough sections
	/// are tracked, lost points are placed on the line fitted to the others, keeping their share of
	/// the neighbouring sections; otherwise the whole line is lost for that image.
	/// </summary>
	internal class TensileTestingTracker : ScenePointTracker
	{
		readonly double m_relativeRequiredSections;

		internal TensileTestingTracker(TensileTrackingOptions options, ScenePointMapper mapper, DicImage[] referenceImages, DividedLine line)
			: base(options.CorrelationOptions, mapper)
		{
			m_relativeRequiredSections = options.TrackerParams == null ? 0 : options.TrackerParams.RelativeRequiredSections;
			ResetReferenceData(referenceImages, line.GeneratePoints());
		}

		public override PointD3D?[] ComputeNext(DicImage[] images, CancellationToken cancellationToken)
		{
			var points = base.ComputeNext(images, cancellationToken);
			int sections = points.Length - 1;
			if (sections <= 0) return points;
			int tracked = 0;
			for (int k = 0; k < sections; k++)
			{
				if (points[k].HasValue && points[k + 1].HasValue) tracked++;
			}
			if (tracked == 0 || tracked < m_relativeRequiredSections * sections) return new PointD3D?[points.Length];
			if (tracked == sections) return points;
			return FillAlongLine(points);
		}

		/// <summary>
		/// Places each lost point on the least-squares line of the tracked ones, between (or beyond)
		/// its tracked neighbours in proportion to the point indices.
		/// </summary>
		static PointD3D?[] FillAlongLine(PointD3D?[] points)
		{
			var known = Enumerable.Range(0, points.Length).Where(k => points[k].HasValue).ToArray();
			var centre = new Vector3(known.Average(k => points[k].Value.X), known.Average(k => points[k].Value.Y), known.Average(k => points[k].Value.Z));
			var first = ToVector(points[known.First()].Value);
			var last = ToVector(points[known.Last()].Value);
			var direction = (last - first).Normalized();
			var position = new double?[points.Length];
			foreach (var k in known) position[k] = (ToVector(points[k].Value) - centre).Dot(direction);

			var result = (PointD3D?[])points.Clone();
			for (int k = 0; k < points.Length; k++)
			{
				if (position[k].HasValue) continue;
				int before = known.Where(j => j < k).DefaultIfEmpty(-1).Max();
				int after = known.Where(j => j > k).DefaultIfEmpty(-1).Min();
				if (before < 0) { before = after; after = known.First(j => j > before); }
				else if (after < 0) { after = before; before = known.Last(j => j < after); }
				double s = position[before].Value + (position[after].Value - position[before].Value) * (k - before) / (after - before);
				var p = centre + direction * s;
				result[k] = new PointD3D(p.X, p.Y, p.Z);
			}
			return result;
		}

		static Vector3 ToVector(PointD3D p)
		{
			return new Vector3(p.X, p.Y, p.Z);
		}
	}

	public static class ScenePointTrackerFactory
	{
		/// <summary>
		/// A tracker of scene points; ResetReferenceData gives it its points.
		/// </summary>
		public static ScenePointTracker CreateSceneTracker(CorrelationOptions2D options, ScenePointMapper mapper)
		{
			return new ScenePointTracker(options, mapper);
		}

		/// <summary>
		/// A tracker of the points of a divided line, from the reference images (one per camera).
		/// </summary>
		public static ScenePointTracker CreateTensileTestingTracker(TensileTrackingOptions options, ScenePointMapper mapper,
			DicImage[] referenceImages, DividedLine dividedLine)
		{
			if (options == null) throw new ArgumentNullException("options");
			if (dividedLine == null) throw new ArgumentNullException("dividedLine");
			return new TensileTestingTracker(options, mapper, referenceImages, dividedLine);
		}
	}
}
