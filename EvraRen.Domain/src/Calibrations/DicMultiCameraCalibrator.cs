/*
 * Wraps either a mono or a stereo calibrator from CameraCalibration_NET behind one API, chosen
 * once in the constructor. Both kinds share a grid finder built from the calibration parameters.
 * The caller adds images (one image per call for mono, one pair for stereo), may check
 * CanCalibrate with a mask, and then calls Compute. Compute sets IsCalibrated on success, and
 * every AddImages call clears it again. Stereo image errors are reordered so that the two cameras'
 * values alternate.
 */
using System;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Settings;

namespace EvraRen.Domain.Calibrations
{
	/// <summary>
	/// Represents an abstraction from DIC cameraCalibration library for DIC project.
	/// </summary>
	internal class DicMultiCameraCalibrator : IDisposable
	{
		#region Fields
		/// <summary>
		/// The constructor sets just one of these two calibrators and leaves the other null, so
		/// every member branches on whichever is non-null.
		/// </summary>
		private readonly CameraCalibration_NET.CameraCalibrator _monoCalibrator;
		private readonly CameraCalibration_NET.StereoCameraCalibrator _stereoCalibrator;
		/// <summary>
		/// The selected calibrator is given this grid finder, so Dispose releases it last, after
		/// that calibrator.
		/// </summary>
		private readonly CameraCalibration_NET.GridFinder _gridFinder;
		#endregion

		#region ctor

		public DicMultiCameraCalibrator(Boolean isStereo, CalibrationParameters pars)
		{
			// Full calibration is requested, not distortion-only, with the configured number of
			// radial distortion terms.
			var calibPars = new CameraCalibration_NET.CameraCalibrationParams()
				{
					NumberOfCalibratedDistortions = (UInt32)pars.RadialDistortions, 
					CalibrateOnlyDistortions = false
				};
			_gridFinder = pars.CreateGridFinder();
			if (isStereo)
			{
				_stereoCalibrator = new CameraCalibration_NET.StereoCameraCalibrator(_gridFinder, calibPars);
			}
			else
			{
				_monoCalibrator = new CameraCalibration_NET.CameraCalibrator(_gridFinder, calibPars);
			}
			IsCalibrated = false;
		}

		#endregion

		#region properties
		public Boolean IsCalibrated { get; private set; }

		public Double[] ImageErrors
		{
			get
			{
				if (_monoCalibrator != null)
				{
					return _monoCalibrator.ImageErrors;
				}
				if (_stereoCalibrator != null)
				{
					// The code reads this array as all first-camera errors followed by all
					// second-camera errors, and interleaves them per pair. For example, [L0, L1,
					// R0, R1] has length 4 and half 2: i=0 gives errors[0]=L0, i=1 gives
					// errors[0+2]=R0, i=2 gives errors[1]=L1 and i=3 gives errors[3]=R1, so the
					// result is [L0, R0, L1, R1].
					Double[] errors = _stereoCalibrator.ImageErrors;
					Double[] reordered = new Double[errors.Length];
					for (Int32 i = 0; i < reordered.Length; i++)
					{
						Int32 camIdx = i % 2;
						reordered[i] = errors[i / 2 + camIdx * (reordered.Length / 2)];
					}
					return reordered;
				}
				throw new InvalidOperationException();
			}
		}

		public Int32 ImagesCount
		{
			get
			{
				if (_monoCalibrator != null)
				{
					return _monoCalibrator.ImageCount;
				}
				if (_stereoCalibrator != null)
				{
					return _stereoCalibrator.ImagePairCount;
				}
				throw new InvalidOperationException();
			}
		}
		#endregion

		#region methods
		public void Dispose()
		{
			if (_monoCalibrator != null)
			{
				_monoCalibrator.Dispose();
			}
			if (_stereoCalibrator != null)
			{
				_stereoCalibrator.Dispose();
			}
			_gridFinder.Dispose();
		}

		/// <summary>
		/// Adds images to calibrator. If any of them fails, false is returned.
		/// </summary>
		public Boolean AddImages(params DicImage[] images)
		{
			// Any added image makes an earlier result stale, so the flag is cleared even if the
			// add then fails or throws.
			IsCalibrated = false;
			if (_monoCalibrator != null)
			{
				// The number of images must match the mode (one for mono, two for stereo);
				// otherwise the call throws.
				if (images.Length != 1)
				{
					throw new InvalidOperationException();
				}
				return _monoCalibrator.AddImage(images[0]);
			}
			else if (_stereoCalibrator != null)
			{
				if (images.Length != 2)
				{
					throw new InvalidOperationException();
				}
				return _stereoCalibrator.AddImagePair(images[0], images[1]);
			}
			throw new InvalidOperationException();
		}

		public T Compute<T>(Boolean[] mask) where T : class
		{
			var calibInfo = default(T);
			// The flag is cleared before computing, so it stays false if Compute throws or T does
			// not match.
			IsCalibrated = false;
			if (_monoCalibrator != null)
			{  
				// The cast with as gives null when T is not the info type returned by this mode,
				// which leads to the exception below.
				calibInfo = _monoCalibrator.Compute(mask) as T;
			}
			else if (_stereoCalibrator != null)
			{
				calibInfo = _stereoCalibrator.Compute(mask) as T;
			}

			if (calibInfo == null)
			{
				throw new InvalidOperationException("T must be the format of the returned calibration.");
			}
			IsCalibrated = true;
			return calibInfo;
		}

		public Boolean CanCalibrate(Boolean[] mask)
		{
			if (_monoCalibrator != null)
			{
				return _monoCalibrator.CanCalibrate(mask);
			}
			if (_stereoCalibrator != null)
			{
				return _stereoCalibrator.CanCalibrate(mask);
			}
			throw new InvalidOperationException();
		}
		#endregion
	}
}
