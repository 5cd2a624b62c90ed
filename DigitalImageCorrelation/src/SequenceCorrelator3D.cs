using System;
using System.Collections.Generic;
using System.Linq;
using CameraCalibration_NET;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// A point computed by a stereo correlator: its scene position (null where it is lost) and where
	/// it lies in the left and right images.
	/// </summary>
	public class ComputedPoint
	{
		public PointD3D? Position { get; internal set; }

		public PointD[] ImagePositions { get; internal set; }
	}

	/// <summary>
	/// Follows points of the left reference image through stereo image pairs: the points are first
	/// found in the right reference image (along their epipolar lines, or from the estimates given),
	/// then followed in time in each camera and triangulated with the stereo calibration. A point
	/// whose triangulation error exceeds the accepted maximum is lost.
	/// </summary>
	public class SequenceCorrelator3D : IDisposable
	{
		readonly PointD[] m_leftPoints;
		readonly PointD?[] m_rightPoints;
		readonly int[] m_rightIndices;
		readonly StereoGeometry m_geometry;
		readonly double m_maximumError;
		SequenceCorrelator2D m_left;
		SequenceCorrelator2D m_right;

		public SequenceCorrelator3D(DicImage leftReference, DicImage rightReference, PointD[] leftPoints,
			CorrelationOptions3D options, StereoCalibrationInfo calibration, CancellationToken cancellationToken,
			Transformation[] rightEstimates)
		{
			if (leftReference == null) throw new ArgumentNullException("leftReference");
			if (rightReference == null) throw new ArgumentNullException("rightReference");
			if (leftPoints == null) throw new ArgumentNullException("leftPoints");
			if (options == null) throw new ArgumentNullException("options");
			if (calibration == null) throw new ArgumentNullException("calibration");

			m_leftPoints = (PointD[])leftPoints.Clone();
			m_geometry = new StereoGeometry(calibration);
			m_maximumError = options.MaximumAcceptedTriangulationError;

			using (var stereo = new SequenceCorrelator2D(leftReference, m_leftPoints, options.Stereo, m_geometry))
			{
				ReferenceTransformations = stereo.Compute(rightReference, rightEstimates, cancellationToken);
			}
			m_rightPoints = new PointD?[m_leftPoints.Length];
			for (int i = 0; i < m_leftPoints.Length; i++)
			{
				if (ReferenceTransformations[i] != null) m_rightPoints[i] = ReferenceTransformations[i].MapPoint(m_leftPoints[i]);
			}
			m_rightIndices = Enumerable.Range(0, m_leftPoints.Length).Where(i => m_rightPoints[i].HasValue).ToArray();

			m_left = new SequenceCorrelator2D(leftReference, m_leftPoints, options.InTime);
			m_right = new SequenceCorrelator2D(rightReference, m_rightIndices.Select(i => m_rightPoints[i].Value).ToArray(), options.InTime);
			ReferencePoints3D = Triangulate(m_leftPoints.Select(p => (PointD?)p).ToArray(), m_rightPoints);
		}

		/// <summary>
		/// For each point, the transformation from the left reference image into the right one
		/// (null where it was not found there).
		/// </summary>
		public Transformation[] ReferenceTransformations { get; private set; }

		/// <summary>
		/// The points in the reference image pair.
		/// </summary>
		public ComputedPoint[] ReferencePoints3D { get; private set; }

		public ComputedPoint[] Compute(DicImage left, DicImage right, CancellationToken cancellationToken)
		{
			if (m_left == null) throw new ObjectDisposedException("SequenceCorrelator3D");
			var leftResults = m_left.Compute(left, cancellationToken);
			var rightResults = m_right.Compute(right, cancellationToken);

			var leftPoints = new PointD?[m_leftPoints.Length];
			var rightPoints = new PointD?[m_leftPoints.Length];
			for (int i = 0; i < leftPoints.Length; i++)
			{
				if (leftResults[i] != null) leftPoints[i] = leftResults[i].MapPoint(m_leftPoints[i]);
			}
			for (int k = 0; k < m_rightIndices.Length; k++)
			{
				int i = m_rightIndices[k];
				if (rightResults[k] != null) rightPoints[i] = rightResults[k].MapPoint(m_rightPoints[i].Value);
			}
			return Triangulate(leftPoints, rightPoints);
		}

		ComputedPoint[] Triangulate(PointD?[] leftPoints, PointD?[] rightPoints)
		{
			var results = new ComputedPoint[leftPoints.Length];
			for (int i = 0; i < results.Length; i++)
			{
				var result = new ComputedPoint { ImagePositions = new PointD[2] };
				if (leftPoints[i].HasValue && rightPoints[i].HasValue)
				{
					double error;
					var position = m_geometry.Triangulate(leftPoints[i].Value, rightPoints[i].Value, out error);
					if (error <= m_maximumError)
					{
						result.Position = position;
						result.ImagePositions[0] = leftPoints[i].Value;
						result.ImagePositions[1] = rightPoints[i].Value;
					}
				}
				results[i] = result;
			}
			return results;
		}

		public void Dispose()
		{
			if (m_left != null) m_left.Dispose();
			if (m_right != null) m_right.Dispose();
			m_left = m_right = null;
		}
	}
}
