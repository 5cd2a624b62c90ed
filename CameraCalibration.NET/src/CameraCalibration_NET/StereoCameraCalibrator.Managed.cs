using System;
using System.Collections.Generic;
using System.Linq;
using DigitalImageCorrelation;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	public partial class StereoCameraCalibrator
	{
		/// <summary>
		/// A calibrator of a camera pair that finds its grid with gridFinder (which must outlive
		/// it).
		/// </summary>
		public unsafe StereoCameraCalibrator(GridFinder gridFinder, CameraCalibrationParams pars)
			: this((global::CameraCalibration.StereoCameraCalibrator *)CalibratorState.Create(gridFinder, pars, 2))
		{
		}

		private unsafe CalibratorState State => NativeObject.Get<CalibratorState>(GetNative());

		/// <summary>
		/// The errors of all left images, then those of all right images, in pixels.
		/// </summary>
		public unsafe double[] ImageErrors {
			get {
				var errors = (global::CameraCalibration.CamerasCalibrator *)GetNative();
				return global::Module1.DoubleArrayFromStd(global::Module1.StdHpFromFe(global::Module1.CamerasCalibratorGetError(errors), 0uL))
					.Concat(global::Module1.DoubleArrayFromStd(global::Module1.StdHpFromFe(global::Module1.CamerasCalibratorGetError(errors), 1uL)))
					.ToArray();
			}
		}

		/// <summary>
		/// Adds an image pair (left, right) when the grid is found in both; false (and nothing
		/// added) otherwise.
		/// </summary>
		public bool AddImagePair(DicImage left, DicImage right)
		{
			return State.AddViews(left, right);
		}

		public bool CanCalibrate(bool[] mask)
		{
			return State.CanCalibrate(mask);
		}

		public StereoCalibrationInfo Compute(bool[] mask)
		{
			CalibratorState state = State;
			int[] used = state.Selected(mask);
			var errors = new double[2][];
			var counts = new List<int>();
			RT relative = PlanarCalibration.CalibrateStereo(
				used.Select(i => state.Views[i][0]).ToList(), used.Select(i => state.Views[i][1]).ToList(),
				state.Widths, state.Heights, state.Params, out CameraInfo[] cameras, out RT[] leftPoses);
			for (int c = 0; c < 2; c++) {
				errors[c] = state.Views.Select((v, i) => {
					int k = Array.IndexOf(used, i);
					if (k < 0) {
						return PlanarCalibration.ErrorOfOtherView(cameras[c], v[c]);
					}
					return PlanarCalibration.Error(cameras[c], c == 0 ? leftPoses[k] : relative.Compose(leftPoses[k]), v[c]);
				}).ToArray();
				state.Errors[c].Values = errors[c];
			}
			double total = PlanarCalibration.TotalError(
				used.Select(i => errors[0][i]).Concat(used.Select(i => errors[1][i])),
				used.Select(i => state.Views[i][0].Px.Length).Concat(used.Select(i => state.Views[i][1].Px.Length)));
			return new StereoCalibrationInfo(cameras, relative, new CalibrationProperties(total));
		}

		/// <summary>
		/// Stereo calibration of two cameras calibrated one by one: where each stands follows from
		/// points known in 3D (mm) and seen by both (pixels, index for index).
		/// </summary>
		public static StereoCalibrationInfo CalibrateCameraPositions(CameraInfo[] cameras, PointD3D[] objectPoints, PointD[] leftImagePoints, PointD[] rightImagePoints)
		{
			if (cameras == null || cameras.Length != 2) {
				throw new ArgumentException("Two cameras are expected.", nameof (cameras));
			}
			RT left = CalibrationMath.EstimatePose(cameras[0], objectPoints, leftImagePoints);
			RT right = CalibrationMath.EstimatePose(cameras[1], objectPoints, rightImagePoints);
			double sum = 0;
			for (int i = 0; i < objectPoints.Length; i++) {
				PointD l = CalibrationMath.ProjectPoint(cameras[0], left, objectPoints[i]);
				PointD r = CalibrationMath.ProjectPoint(cameras[1], right, objectPoints[i]);
				sum += Square(l.X - leftImagePoints[i].X) + Square(l.Y - leftImagePoints[i].Y) + Square(r.X - rightImagePoints[i].X) + Square(r.Y - rightImagePoints[i].Y);
			}
			return new StereoCalibrationInfo((CameraInfo[])cameras.Clone(), right.Compose(left.Invert()),
				new CalibrationProperties(Math.Sqrt(sum / (2 * objectPoints.Length))));
		}

		private static double Square(double v)
		{
			return v * v;
		}

		private unsafe void InternalDisposeNative()
		{
			global::CameraCalibration.StereoCameraCalibrator *native_delete = m_native;
			if (native_delete != (global::CameraCalibration.StereoCameraCalibrator *)null) {
				global::Module1.CamerasCalibratorDestroy((global::CameraCalibration.CamerasCalibrator *)native_delete);
				global::Module1.@delete((void *)native_delete);
			}
			m_native = null;
		}
	}
}
