/*
 * Computes 3D scene points from a stereo pair of camera frames. The constructor correlates the
 * left reference points into the right reference frame, creates one 3D tensile tracker per chain
 * probe pair, triangulates the image points to millimetres and converts them into the scene
 * coordinate system. Each Compute call repeats this for a new pair of deformed frames, then
 * refreshes post-correlation and stress data through the base class. When motion removal is
 * active, a coordinate system correlated in time is used for the conversion and disposed right
 * after it.
 */
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Trackers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraRen.Domain.Computation.Computers
{
	class StereoDataComputer:SceneDataComputer, ISceneDataComputer, IDisposable
	{
		/// <summary>
		/// Obtained through Copy in the constructor and released in Dispose.
		/// </summary>
		readonly CountedRef<CoordinateSystem3D> m_coordSystem3D;
		readonly ReferenceTrackedData m_leftReferenceData, m_rightReferenceData;
		/// <summary>
		/// Replaced by new objects on every Compute call, so SceneComputedData exposes only the
		/// latest frame pair.
		/// </summary>
		ImageTrackedData m_leftComputedData, m_rightComputedData;
		readonly StereoCorrelator m_stereoCorrelator;
		readonly StereoTriangulator m_stereoTriangulatorMm;
		readonly TensileTracker3D[] m_tensileTrackers;


		public StereoDataComputer(ReferenceTrackedData leftReferenceData, ReferenceTrackedData rightReferenceData,
			CountedRef<CoordinateSystem3D> coordSystem3D, CountedRef<CameraFrameData> leftRefFrame, CountedRef<CameraFrameData> rightRefFrame,
			StereoCameraCalibration stereoCameraCalibration, MeasuredData measuredData, IPointFilter pointFilter, IMeasurementCalibration measurementCalibration)
			: base(leftReferenceData, pointFilter, measurementCalibration)
		{
			LegacyContract.Requires<ArgumentNullException>(leftRefFrame != null, "leftRefFrame");
			LegacyContract.Requires<ArgumentNullException>(rightRefFrame != null, "rightRefFrame");
			LegacyContract.Requires<ArgumentNullException>(stereoCameraCalibration != null, "stereoCameraCalibration");
			// The left and right reference data must be distinct objects.
			LegacyContract.Requires<ArgumentException>(leftReferenceData != rightReferenceData);
			m_coordSystem3D = coordSystem3D.Copy();
			// Only the copy is changed: an enabled system with no custom points is marked fixed.
			if(m_coordSystem3D.Value.IsEnabled && m_coordSystem3D.Value.CustomPoints == null)
				m_coordSystem3D.Value.IsFixed = true; //we can also fix predefined coord systems!
			m_leftReferenceData = leftReferenceData;
			m_rightReferenceData = rightReferenceData;

			m_leftComputedData = new ImageTrackedData(leftReferenceData, DeformedPrimitiveCategory.CopiedImagePrimitive);
			m_rightComputedData = new ImageTrackedData(rightReferenceData, DeformedPrimitiveCategory.CopiedImagePrimitive);

			var usedCoordinateSystem = m_coordSystem3D.Value;
			var disposeCoordinateSystem = false;
			if(m_coordSystem3D.Value.IsMotionRemovalActive)
			{
				usedCoordinateSystem = m_coordSystem3D.Value.CorrelatePointsInTime(initialCorrelation: true, leftFrame: leftRefFrame, rightFrame: rightRefFrame);
				disposeCoordinateSystem = true;

				//update tracked data to save the correlated motion removal system
				m_leftComputedData.MotionRemovalSystem = usedCoordinateSystem.Keypoints.Left;
				m_rightComputedData.MotionRemovalSystem = usedCoordinateSystem.Keypoints.Right;
				// An inactive time-correlated system makes the constructor return here, leaving
				// the correlator, trackers and triangulator null; Compute then only invalidates
				// the scene data, and CancelAsync and Dispose skip the nulls.
				if(!usedCoordinateSystem.IsActive)
				{
					usedCoordinateSystem.Dispose();
					return; //No scene data at all
				}
			}

			var leftPoints = leftReferenceData.GetCorrelablePoints();
			var leftEstimates = leftReferenceData.GetCorrelationEstimates();

			m_stereoCorrelator = new StereoCorrelator(
				leftPoints,
				leftEstimates,
				leftRefFrame,
				rightRefFrame,
				stereoCameraCalibration.Calibration);

			// Index 0 of ComputedImagePoints holds the left camera's points and index 1 the
			// right's.
			m_leftComputedData.UpdateCorrelablePoints(m_stereoCorrelator.ComputedImagePoints[0]);
			m_rightComputedData.UpdateCorrelablePoints(m_stereoCorrelator.ComputedImagePoints[1]);

			var leftChainProbes = leftReferenceData.GetChainProbes();
			var rightChainProbes = rightReferenceData.GetChainProbes();
			CountedRef<CameraFrameData>[] refFrameData = new[] { leftRefFrame, rightRefFrame };

			// Each right probe is taken by the left probe's index, so the right list must have at
			// least as many probes, in matching order.
			m_tensileTrackers = leftChainProbes.Select((item, id) => new TensileTracker3D(
				stereoCameraCalibration.Calibration,
				refFrameData,
				item,
				rightChainProbes[id]))
				.ToArray();

			// Before any deformed frame, the tensile points are the reference dividers of every
			// probe, flattened in probe order.
			m_leftComputedData.UpdateTensileTrackedPoints(
					leftReferenceData.GetChainProbes()
					.SelectMany(item => item.Dividers)
					.ToArray()); //initialize with reference data

			m_rightComputedData.UpdateTensileTrackedPoints(
					rightReferenceData.GetChainProbes()
					.SelectMany(item => item.Dividers)
					.ToArray()); //initialize with reference data

			// The triangulator must exist before GetPointsMmFromImageData, which uses it.
			m_stereoTriangulatorMm = new StereoTriangulator(stereoCameraCalibration.Calibration);
			ReinitializeSceneData(GetPointsMmFromImageData(usedCoordinateSystem), measuredData.ComputationTimestampSeconds, true);

			// The scene points are already converted at this point, so the temporary system can be
			// released.
			if(disposeCoordinateSystem)
				usedCoordinateSystem.Dispose();

			InitializePostCorrelationComputer(measuredData, true, null);
			UpdateComputedPostCorrelationData(new[] { m_leftComputedData, m_rightComputedData });
			UpdateStressValues(measuredData);
		}

		public SceneComputedData SceneComputedData
		{
			get { return new SceneComputedData(new ImageTrackedData[] { m_leftComputedData, m_rightComputedData }, ComputedSceneData); }
		}

		/// <summary>
		/// Triangulates the current left and right image points into camera-space millimetres, then
		/// converts the result into the given coordinate system.
		/// </summary>
		DoublePoint[] GetPointsMmFromImageData(CoordinateSystem3D usedCoordinateSystem)
		{
			var leftPoints = m_leftComputedData.GetAllPoints(false);
			var rightPoints = m_rightComputedData.GetAllPoints(false);

			var cameraCoordinateSystem = m_stereoTriangulatorMm.Triangulate(leftPoints, rightPoints);

			// Use Scene Coordinate transformation for unified measurement across all captured images            
			return usedCoordinateSystem.Convert(cameraCoordinateSystem);
		}

		public void Compute(IList<CountedRef<CameraFrameData>> defFrameData, MeasuredData measuredData, bool batchFinished)
		{
			// Exactly two frames are required: index 0 is left and index 1 is right.
			if(defFrameData == null || defFrameData.Count != 2)
				throw new ArgumentException("defFrameData");

			// New tracked data is created before the null checks, so an invalidated result still
			// holds reference-based data rather than the previous frame's.
			m_leftComputedData = new ImageTrackedData(m_leftReferenceData, DeformedPrimitiveCategory.CopiedImagePrimitive);
			m_rightComputedData = new ImageTrackedData(m_rightReferenceData, DeformedPrimitiveCategory.CopiedImagePrimitive);

			// A null correlator means the constructor returned early, so no scene data can be
			// computed.
			if(defFrameData[0] == null || defFrameData[1] == null || m_stereoCorrelator == null)
			{
				InvalidateSceneData();
				return;
			}

			var usedCoordinateSystem = m_coordSystem3D.Value;
			var disposeCoordinateSystem = false;
			if(m_coordSystem3D.Value.IsMotionRemovalActive)
			{
				// Unlike the constructor, this passes initialCorrelation false and correlates
				// against the deformed frames.
				usedCoordinateSystem = m_coordSystem3D.Value.CorrelatePointsInTime(initialCorrelation: false, leftFrame: defFrameData[0], rightFrame: defFrameData[1]);
				disposeCoordinateSystem = true;

				//update tracked data to save the correlated motion removal system
				m_leftComputedData.MotionRemovalSystem = usedCoordinateSystem.Keypoints.Left;
				m_rightComputedData.MotionRemovalSystem = usedCoordinateSystem.Keypoints.Right;
				if(!usedCoordinateSystem.IsActive)
				{
					InvalidateSceneData();
					usedCoordinateSystem.Dispose();
					return;
				}
			}

			m_stereoCorrelator.Correlate(defFrameData);
			m_leftComputedData.UpdateCorrelablePoints(m_stereoCorrelator.ComputedImagePoints[0]);
			m_rightComputedData.UpdateCorrelablePoints(m_stereoCorrelator.ComputedImagePoints[1]);

			// One slot per tracker; each tracker fills its slot through out parameters, and the
			// slots are then flattened in tracker order.
			var leftTensileTrackedPts = new DoublePoint[m_tensileTrackers.Length][];
			var rightTensileTrackedPts = new DoublePoint[m_tensileTrackers.Length][];

			m_tensileTrackers.ForEach(
				(item, id) => item.Compute(defFrameData: defFrameData,
					leftImagePtsPx: out leftTensileTrackedPts[id],
					rightImagePtsPx: out rightTensileTrackedPts[id]));

			m_leftComputedData.UpdateTensileTrackedPoints(leftTensileTrackedPts.SelectMany(item => item).ToArray());
			m_rightComputedData.UpdateTensileTrackedPoints(rightTensileTrackedPts.SelectMany(item => item).ToArray());

			// batchFinished is passed through here, whereas the constructor always passes true.
			ReinitializeSceneData(GetPointsMmFromImageData(usedCoordinateSystem), measuredData.ComputationTimestampSeconds, batchFinished);

			if(disposeCoordinateSystem)
				usedCoordinateSystem.Dispose();

			// Recompute the post correlation data out of newly computed 3D data
			RecomputePostCorrelationData(measuredData);

			UpdateComputedPostCorrelationData(new[] { m_leftComputedData, m_rightComputedData });
			UpdateStressValues(measuredData);
		}

		public void CancelAsync()
		{
			// The constructor sets m_coordSystem3D before any early return, so only the helpers
			// that can stay null are checked.
			m_coordSystem3D.Value.CancelAsync();
			if(m_stereoCorrelator != null)
				m_stereoCorrelator.CancelAsync();
			if(m_tensileTrackers != null)
				m_tensileTrackers.ForEach(item => item.CancelAsync());
		}

		public void Dispose()
		{
			// Releases the copied coordinate system reference; the other helpers are disposed only
			// when the constructor created them.
			m_coordSystem3D.Dispose();
			if(m_stereoCorrelator != null)
				m_stereoCorrelator.Dispose();
			if(m_tensileTrackers != null)
				m_tensileTrackers.ForEach(item => item.Dispose());
			if(m_stereoTriangulatorMm != null)
				m_stereoTriangulatorMm.Dispose();
		}
	}
}
