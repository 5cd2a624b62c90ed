/*
 * Two-camera calibration built on the generic calibration base over StereoCalibrationInfo. It can
 * be created from computed info, loaded from XML by path or by scene id, or derived from two mono
 * calibrations plus matching point sets. A base calibration is kept alongside the active
 * Calibration, which is the base cropped to the current AOIs when all of them are non-empty. Save
 * writes only the base, so AOI crops are not persisted, and Clone copies both.
 */
using System;
using System.Linq;
using System.Drawing;
using EvraRen.Domain.DataTypes;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using EvraRen.Utilities.DomainTools;
using SharedCvTypes;

namespace EvraRen.Domain.Calibrations
{
	public class StereoCameraCalibration : CameraCalibration<CameraCalibration_NET.StereoCalibrationInfo>
	{
		private StereoCameraCalibration(int id, CameraCalibration_NET.StereoCalibrationInfo cameraInfo, CameraCalibration_NET.StereoCalibrationInfo baseCameraInfo)
			: base(id, baseCameraInfo)
		{
			// Used only by Clone: Calibration is set apart from the base so that a cloned
			// AOI-cropped state survives.
			Calibration = cameraInfo ?? throw new ArgumentNullException(nameof(cameraInfo));
		}
		
		internal StereoCameraCalibration(CameraCalibration_NET.StereoCalibrationInfo cameraInfo)
			: base(cameraInfo)
		{
		}

		internal StereoCameraCalibration(Int32 id, SceneFilePaths paths)
			: base(id, paths.GetCameraCalibrationXmlFilePath(id))
		{
		}

		public StereoCameraCalibration(String xmlFilePath)
			: base(xmlFilePath)
		{
		}

		public StereoCameraCalibration(MonoCameraCalibration leftCalib, MonoCameraCalibration rightCalib, PointD[] leftPoints, PointD[] rightPoints, PointD3D[] objectPoints)
			: base(CalibrateCameraPositions(leftCalib, rightCalib, objectPoints, leftPoints, rightPoints))
		{
		}

		#region CameraCalibrationBase overrides

		protected override Int32 CameraCount { get { return 2; } }

		public override Double ReprojectionError { get { return Calibration.Properties.ReprojectionError; } }

		public override ProjectUniqueIdType UniqueIdType { get { return ProjectUniqueIdType.StereoCalibration; } }

		protected override Boolean CanFitAoi(Rectangle[] aois)
		{
			// Each AOI is checked against the camera of the same index in the base calibration.
			return CanFitAoi(aois[0], BaseCalibration.Cameras[0]) && CanFitAoi(aois[1], BaseCalibration.Cameras[1]);
		}

		protected override void ApplyAoiCorrection(Rectangle[] aoiCorrection)
		{
			// The correction replaces the base itself, so later ChangeAoi crops are made from the
			// corrected base.
			BaseCalibration = BaseCalibration.CreateAoiCalibration(aoiCorrection);
		}

		protected override void ChangeAoi(Rectangle[] newRoi)
		{
			// Cropping happens only when every rectangle is non-empty; if any AOI is empty, the
			// full base calibration is used.
			Calibration = newRoi.All(item => !item.IsEmpty) ? BaseCalibration.CreateAoiCalibration(newRoi) : BaseCalibration;
		}

		[System.Diagnostics.DebuggerHidden]
		protected override CameraCalibration_NET.StereoCalibrationInfo LoadDic(String xmlFilePath)
		{
			// A missing file and any load exception both end in the same FileNotFoundException,
			// and DebuggerHidden keeps the debugger from stepping into this method.
			try
			{
				if (System.IO.File.Exists(xmlFilePath))
				{
					return CameraCalibration_NET.StereoCalibrationInfo.Load(xmlFilePath);
				}
			}
			catch
			{
				// ignored
			}

			throw new System.IO.FileNotFoundException("Specified camera calibration file failed to load.");
		}

		public override void Save(String xmlFilePath)
		{
			BaseCalibration.Save(xmlFilePath);      // AOI cannot be saved
		}

		public override Object Clone()
		{
			return new StereoCameraCalibration(Id, Calibration.Clone(), BaseCalibration.Clone());
		}
		#endregion

		/// <summary>
		/// Checks that all inputs are non-null, that there are at least four object points, and
		/// that each image point array matches the object points in length. The library then
		/// computes the camera positions from camera 0 of each mono calibration.
		/// </summary>
		private static CameraCalibration_NET.StereoCalibrationInfo CalibrateCameraPositions(MonoCameraCalibration leftCalib, MonoCameraCalibration rightCalib, PointD3D[] objectPoints, PointD[] leftImagePoints, PointD[] rightImagePoints)
		{
			if (leftCalib == null)
			{
				throw new ArgumentNullException(nameof(leftCalib));
			}
			if (rightCalib == null)
			{
				throw new ArgumentNullException(nameof(rightCalib));
			}
			if (objectPoints == null)
			{
				throw new ArgumentNullException(nameof(objectPoints));
			}
			if (leftImagePoints == null)
			{
				throw new ArgumentNullException(nameof(leftImagePoints));
			}
			if (rightImagePoints == null)
			{
				throw new ArgumentNullException(nameof(rightImagePoints));
			}
			LegacyContract.Requires<ArgumentException>(objectPoints.Length >= 4);
			LegacyContract.Requires<ArgumentException>(objectPoints.Length == leftImagePoints.Length);
			LegacyContract.Requires<ArgumentException>(objectPoints.Length == rightImagePoints.Length);

			return CameraCalibration_NET.StereoCameraCalibrator.CalibrateCameraPositions(
				new[] {leftCalib.Calibration.Cameras[0], rightCalib.Calibration.Cameras[0]}, objectPoints,
				leftImagePoints, rightImagePoints);
		}
	}
}
