using System;

namespace CameraCalibration_NET
{
	/// <summary>
	/// Pinhole camera matrix [fx 0 cx; 0 fy cy; 0 0 1] in pixels (no skew).
	/// </summary>
	public class CameraMatrix
	{
		public CameraMatrix(double focalLengthX, double focalLengthY, double centerX, double centerY)
		{
			FocalLengthX = focalLengthX;
			FocalLengthY = focalLengthY;
			CenterX = centerX;
			CenterY = centerY;
		}

		public double FocalLengthX { get; }
		public double FocalLengthY { get; }
		public double CenterX { get; }
		public double CenterY { get; }
	}

	/// <summary>
	/// Radial lens distortion: a normalized point (x, y) at r^2 = x^2 + y^2 is seen at
	/// (x, y) * (1 + K1 r^2 + K2 r^4 + K3 r^6).
	/// </summary>
	public class RadialDistortionCoefficients
	{
		public RadialDistortionCoefficients(double k1, double k2, double k3)
		{
			K1 = k1;
			K2 = k2;
			K3 = k3;
		}

		public double K1 { get; }
		public double K2 { get; }
		public double K3 { get; }
	}

	/// <summary>
	/// Intrinsic calibration of one camera: its matrix and its radial distortion.
	/// </summary>
	public class CameraInfo
	{
		public CameraInfo(CameraMatrix cameraMatrix, RadialDistortionCoefficients radialDistortionCoefficients)
		{
			CameraMatrix = cameraMatrix ?? throw new ArgumentNullException(nameof (cameraMatrix));
			RadialDistortionCoefficients = radialDistortionCoefficients ?? throw new ArgumentNullException(nameof (radialDistortionCoefficients));
		}

		public CameraMatrix CameraMatrix { get; }
		public RadialDistortionCoefficients RadialDistortionCoefficients { get; }
	}

	/// <summary>
	/// Quality figures of a computed calibration.
	/// </summary>
	public class CalibrationProperties
	{
		public CalibrationProperties(double reprojectionError)
		{
			ReprojectionError = reprojectionError;
		}

		/// <summary>
		/// Root mean square distance, in pixels, between the found grid points and the grid
		/// projected through the calibration.
		/// </summary>
		public double ReprojectionError { get; }
	}

	/// <summary>
	/// What a calibrator computes.
	/// </summary>
	public class CameraCalibrationParams
	{
		/// <summary>
		/// How many radial coefficients (K1..K3) are computed, 0 to 3; the others stay 0.
		/// </summary>
		public uint NumberOfCalibratedDistortions { get; set; } = 2;

		/// <summary>
		/// When set, the camera matrix from the closed-form estimate is kept and only the
		/// distortion (and the grid positions) are fitted.
		/// </summary>
		public bool CalibrateOnlyDistortions { get; set; }
	}

	/// <summary>
	/// How a grid finder separates the grid from the background: by local contrast, or by one
	/// global threshold.
	/// </summary>
	public enum GridFindingMethod
	{
		Contrast = 0,
		Binarisation = 1
	}
}
