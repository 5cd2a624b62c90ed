/*
 * Public façade over the internal multi-camera calibrator. It rejects parameters without a grid
 * spacing, keeps the stereo flag and spacing, turns camera frames into DIC images before adding
 * them, and wraps the computed library info as a mono or stereo calibration object. It is used in
 * the same order as the inner calibrator: add images, optionally check CanCompute, then Compute.
 */
using System;
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Misc;

namespace EvraRen.Domain.Calibrations
{
	/// <summary>
	/// Represents a generic interface for calibration computation.
	/// </summary>
	public class GenericCameraCalibrator : IDisposable
	{
		#region Fields
		
		private readonly DicMultiCameraCalibrator _calibrator;

		#endregion

		#region Constructors
		
		public GenericCameraCalibrator(Boolean isStereo, CalibrationParameters pars)
		{
			if (pars == null)
			{
				throw new ArgumentNullException(nameof(pars));
			}
			// Grid spacing is checked before the native calibrator is created, so no calibrator
			// object exists when the spacing is missing.
			if (pars.GridNullableUnitDistanceMm == null)
			{
				throw new ArgumentException("grid unit distance must be present");
			}
			IsStereo = isStereo;
			GridSpacingMm = pars.GridNullableUnitDistanceMm.Value;
			_calibrator = new DicMultiCameraCalibrator(IsStereo, pars);
		}
		#endregion

		#region Properties
		
		public Boolean IsStereo { get; private set; }

		public Double GridSpacingMm { get; private set; }

		public Boolean IsCalibrated
		{
			get { return _calibrator.IsCalibrated; }
		}

		public Double[] ComputedErrors
		{
			get { return _calibrator.ImageErrors; }
		}
		
		#endregion

		#region methods
		
		public void Dispose()
		{
			_calibrator.Dispose();
		}

		/// <summary>
		/// Returns true if all images are ok.
		/// </summary>
		public Boolean AddImages(CameraFrameData[] frames)
		{
			// For stereo, frames must hold exactly two entries, and for mono exactly one, or the
			// inner calibrator throws.
			var images = frames.Select(a => a.GetDicImage()).ToArray();
			return _calibrator.AddImages(images);
		}

		public Boolean CanCompute(Boolean[] flags)
		{
			return _calibrator.CanCalibrate(flags);
		}

		public CameraCalibrationBase Compute(Boolean[] flags)
		{
			// The type argument follows IsStereo, the same flag the inner calibrator was built
			// with, so the cast inside Compute matches.
			if (IsStereo)
			{
				return new StereoCameraCalibration(_calibrator.Compute<CameraCalibration_NET.StereoCalibrationInfo>(flags));
			}
			else // Mono
			{
				return new MonoCameraCalibration(_calibrator.Compute<CameraCalibration_NET.MonoCalibrationInfo>(flags));
			}
		}
		#endregion
	}
}
