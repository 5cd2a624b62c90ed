/*
 * Tracks one camera's frames against a reference frame and turns the tracked pixel geometry into
 * millimetre scene data with stress values. The constructor builds correlators, trackers and crack
 * detectors from the reference data. It runs them once on the reference frame and seeds the base
 * class with the result. Each Compute call then sends a single deformed frame through the same
 * steps in a fixed order: rigid-plane correlation and motion-removal check, point and PIV
 * correlation, tensile tracking, crack detection, width tracking, the motion-removal transform,
 * and finally conversion to millimetres. _computedImageData holds the latest frame's pixel result
 * and is what SceneComputedData exposes, while CancelAsync and Dispose pass through to the owned
 * helpers.
 */
using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Trackers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.PointTypes;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation.Computers
{
	internal class MonoDataComputer : SceneDataComputer, ISceneDataComputer, IDisposable
	{
		#region Fields

		/// <summary>
		/// Private copy of the caller's coordinate system, position-locked in the constructor and
		/// used for every pixel/millimetre conversion here; released in Dispose.
		/// </summary>
		[NotNull]
		private readonly CountedRef<CoordinateSystem2D> _coordinateSystem;

		/// <summary>
		/// Present only when the reference data enables motion removal, always together with
		/// _rigidCorrelatorPx.
		/// </summary>
		[CanBeNull]
		private readonly MotionRemover _motionRemover;

		/// <summary>
		/// Created only when the reference data has a PIV field.
		/// </summary>
		[CanBeNull]
		private readonly PivPointSequenceCorrelator _pivCorrelatorPx;

		[NotNull]
		private readonly PointSequenceCorrelator _pointCorrelatorPx;

		[NotNull]
		private readonly ReferenceTrackedData _referenceInfo;

		/// <summary>
		/// Correlates the rigid-plane probe positions; null unless motion removal is active.
		/// </summary>
		[CanBeNull]
		private readonly PointSequenceCorrelator _rigidCorrelatorPx;

		[NotNull]
		private readonly TensileTracker2D[] _tensileTrackersPx;

		[NotNull]
		private readonly WidthTracker _widthTrackerPx;

		private readonly CrackDetector[] _crackDetectors;

		/// <summary>
		/// Pixel-space result for the most recent frame; replaced with a new object at the start of
		/// each Compute call.
		/// </summary>
		private ImageTrackedData _computedImageData;

		#endregion

		#region Constructor

		/// <summary>
		/// Requires non-null coordinateSystem, refFrame and measuredData. The reference frame is
		/// processed once here so the base class starts with valid scene data and stress values.
		/// </summary>
		public MonoDataComputer(
			[NotNull] ReferenceTrackedData refInfo,
			[NotNull] CountedRef<CoordinateSystem2D> coordinateSystem,
			[NotNull] CountedRef<CameraFrameData> refFrame,
			[NotNull] MeasuredData measuredData,
			IPointFilter pointFilter,
			IMeasurementCalibration measurementCalibration)
			: base(refInfo, pointFilter, measurementCalibration)
		{
			if (coordinateSystem == null)
				throw new ArgumentNullException("coordinateSystem");
			if (refFrame == null)
				throw new ArgumentNullException("refFrame");
			if (measuredData == null)
				throw new ArgumentNullException("measuredData");

			_coordinateSystem = coordinateSystem.Copy();
			_coordinateSystem.Value.PositionLocked = true;

			_referenceInfo = refInfo;

			// The reference frame's image data starts as a copy of the reference geometry.
			_computedImageData = new ImageTrackedData(refInfo, DeformedPrimitiveCategory.CopiedImagePrimitive);

			if (refInfo.IsMotionRemovalActive)
			{
				// The same rigid-plane pixel positions feed both the correlator and the motion
				// remover, so both work on one point set in one order.
				var rigidPlanePointsPx = _computedImageData.GetRigidPlaneProbes().Select(item => item.Position).ToArray();
				_rigidCorrelatorPx = new PointSequenceCorrelator(
					refFrame,
					rigidPlanePointsPx);

				_motionRemover = new MotionRemover(rigidPlanePointsPx);
			}

			_pointCorrelatorPx = new PointSequenceCorrelator(refFrame, refInfo.GetCorrelablePoints());

			var pivField = refInfo.GetPivField();
			if (pivField != null)
				_pivCorrelatorPx = new PivPointSequenceCorrelator(refFrame, pivField.GridPoints);

			var tensileTrackerInfos = refInfo.GetChainProbes();

			// One tracker per chain probe, each given single-element camera and frame arrays since
			// this computer handles one camera.
			_tensileTrackersPx = tensileTrackerInfos.Select(
				item => new TensileTracker2D(
					new[] { coordinateSystem },
					new[] { refFrame },
					item)).ToArray();

			var rigidPlaneProbesPx = refInfo.GetRigidPlaneProbes().Select(a => a.Position).ToList();

			var crackDetectionInfo = refInfo.GetCrackProbes();
			_crackDetectors = new CrackDetector[refInfo.GetCrackProbes().Length];

			var detectedCracksPx = new DoublePoint[_crackDetectors.Length];
			var crackDetectionConstraint = refInfo.GetCrackDetectionConstraint();
			// Each detector is created from its crack probe and run at once on the reference
			// frame, so the reference image data holds one detected crack per probe, in probe
			// order.
			for (int i = 0; i < _crackDetectors.Length; ++i)
			{
				_crackDetectors[i] = CrackDetector.Create(
					crackDetectionInfo[i],
					refFrame.Value,
					rigidPlaneProbesPx,
					crackDetectionConstraint);
				detectedCracksPx[i] = _crackDetectors[i].DetectCrack(refFrame.Value, rigidPlaneProbesPx);
			}

			_computedImageData.UpdateDetectedCracks(detectedCracksPx);

			// The width tracker is built from the image data's width lines and run once on the
			// reference frame; its result replaces those lines before scene data is initialized.
			_widthTrackerPx = new WidthTracker(_computedImageData.WidthLines);
			var timeStamp = measuredData.ComputationTimestampSeconds;
			var widthLinesPxLinesValid = _widthTrackerPx.TrackWidth(refFrame, _computedImageData.WidthTrackedLines);
			_computedImageData.UpdateWidthLines(widthLinesPxLinesValid);

			// Scene points reach the base class in millimetres, and the batch counts as finished
			// for the reference frame.
			ReinitializeSceneData(GetPointsMmFromImageData(), timeStamp, true);
			InitializePostCorrelationComputer(measuredData, false, coordinateSystem.Value);
			UpdateComputedPostCorrelationData(new[] { _computedImageData });
			UpdateStressValues(measuredData);
		}

		#endregion

		#region Properties

		public SceneComputedData SceneComputedData
		{
			// A new wrapper is built on each read around the current image data, so callers get
			// whatever frame was computed last.
			get { return new SceneComputedData(new[] { _computedImageData }, ComputedSceneData); }
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Converts each point of the current image data from pixels to millimetres through the
		/// locked coordinate system, keeping the order GetAllPoints returns.
		/// </summary>
		private DoublePoint[] GetPointsMmFromImageData()
		{
			var coordSystem = _coordinateSystem.Value;
			return _computedImageData.GetAllPoints(false).Select(pointPx => coordSystem.ConvertPxToMm(pointPx)).ToArray();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Accepts exactly one frame, and every tracker result is read at index 0. A null frame or
		/// an invalid motion-removal transform ends the call early with invalidated scene data.
		/// </summary>
		public void Compute(
			IList<CountedRef<CameraFrameData>> defFrameData,
			MeasuredData measuredData,
			bool batchFinished)
		{
			if (defFrameData == null || defFrameData.Count != 1)
				throw new ArgumentException("defFrameData");

			if (measuredData == null)
				throw new ArgumentNullException("measuredData");


			// Starting from a new image data object keeps the previous frame's results out of this
			// one, including on the early-exit paths.
			_computedImageData = new ImageTrackedData(_referenceInfo, DeformedPrimitiveCategory.Normal);
			var timeStamp = measuredData.ComputationTimestampSeconds;

			if (defFrameData[0] == null)
			{
				InvalidateSceneData();
				return;
			}

			// Rigid-plane correlation runs first because its positions set the rigid-body
			// transform that decides whether the rest of the frame is processed.
			if (_rigidCorrelatorPx != null && _motionRemover != null)
			{
				_rigidCorrelatorPx.Correlate(defFrameData);
				var upHoldPositions = _rigidCorrelatorPx.ComputedImagePoints[0];
				_computedImageData.UpdateMotionRemovalPoints(upHoldPositions);
				_motionRemover.SetRigidBodyPosition(upHoldPositions);

				// if the motion remover does not compute a valid result (not enough upset grip points available) -> early exit
				if (!_motionRemover.TransformMatrix.IsValid)
				{
					if (_pivCorrelatorPx != null)
						_pivCorrelatorPx.ChangeReferenceFrame(defFrameData);

					// The image data is rebuilt with a default transform matrix, dropping the
					// motion-removal points stored just above.
					_computedImageData = new ImageTrackedData(_referenceInfo, DeformedPrimitiveCategory.Normal);
					_computedImageData.MotionRemovalMatrix = new PerspectiveTransformMatrix();

					InvalidateSceneData();
					return;
				}
			}
			_pointCorrelatorPx.Correlate(defFrameData);
			_computedImageData.UpdateCorrelablePoints(_pointCorrelatorPx.ComputedImagePoints[0]);
			if (_pivCorrelatorPx != null)
			{
				_pivCorrelatorPx.Correlate(defFrameData);
				_computedImageData.UpdatePivPoints(_pivCorrelatorPx.ComputedImagePoints[0]);
			}
			// Tensile trackers report millimetres, so their points are converted back to pixels to
			// match the rest of the image data.
			var tensileTrackedPointsMm = _tensileTrackersPx.SelectMany(item => item.Compute(defFrameData)).ToArray();
			var tensileTrackedPointsPx = _coordinateSystem.Value.ConvertMmToPx(tensileTrackedPointsMm);
			_computedImageData.UpdateTensileTrackedPoints(tensileTrackedPointsPx);

			// Probe positions are read after this frame's updates, so crack detection uses current
			// positions rather than the reference ones.
			var rigidPlaneProbesPx = _computedImageData.GetRigidPlaneProbes().Select(a => a.Position).ToList();

			var detectedCracksPx = new DoublePoint[_crackDetectors.Length];
			for (var i = 0; i < _crackDetectors.Length; ++i)
			{
				detectedCracksPx[i] = _crackDetectors[i].DetectCrack(defFrameData[0].Value, rigidPlaneProbesPx);
			}
			_computedImageData.UpdateDetectedCracks(detectedCracksPx);

			var widthLinesPx = _widthTrackerPx.TrackWidth(defFrameData[0], _computedImageData.WidthTrackedLines);
			_computedImageData.UpdateWidthLines(widthLinesPx);

			// Motion removal is applied last, to all points at once, after every tracker has
			// written its pixel results; the matrix is kept with the image data.
			if (_motionRemover != null)
			{
				_computedImageData.MotionRemovalMatrix = _motionRemover.TransformMatrix;
				var allPointsInMotionRemovedSpacePx = _computedImageData.GetAllPoints(true);
				allPointsInMotionRemovedSpacePx = _motionRemover.Convert(allPointsInMotionRemovedSpacePx);
				_computedImageData.UpdateAllPoints(allPointsInMotionRemovedSpacePx, true);
			}

			// Post-correlation data and stresses are recomputed only after the scene data holds
			// this frame's millimetre points.
			ReinitializeSceneData(GetPointsMmFromImageData(), timeStamp, batchFinished);

			RecomputePostCorrelationData(measuredData);
			UpdateComputedPostCorrelationData(new[] { _computedImageData });
			UpdateStressValues(measuredData);
		}

		/// <summary>
		/// Forwards cancellation to each correlator and tracker that exists; optional ones are
		/// skipped when null.
		/// </summary>
		public void CancelAsync()
		{
			if (_rigidCorrelatorPx != null)
				_rigidCorrelatorPx.CancelAsync();
			_pointCorrelatorPx.CancelAsync();
			if (_pivCorrelatorPx != null)
				_pivCorrelatorPx.CancelAsync();

			_tensileTrackersPx.ForEach(item => item.CancelAsync());
			_widthTrackerPx.CancelAsync();
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the coordinate system copy and each owned correlator, tracker and motion
		/// remover, skipping those never created.
		/// </summary>
		public void Dispose()
		{
			_coordinateSystem.Dispose();

			if (_rigidCorrelatorPx != null)
				_rigidCorrelatorPx.Dispose();
			_pointCorrelatorPx.Dispose();
			_widthTrackerPx.Dispose();
			_tensileTrackersPx.ForEach(item => item.Dispose());

			if (_pivCorrelatorPx != null)
				_pivCorrelatorPx.Dispose();

			if (_motionRemover != null)
				_motionRemover.Dispose();
		}

		#endregion
	}
}
