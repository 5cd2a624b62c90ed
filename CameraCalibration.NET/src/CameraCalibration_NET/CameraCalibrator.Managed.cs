using System;
using System.Collections.Generic;
using System.Linq;
using DigitalImageCorrelation;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	public partial class CameraCalibrator
	{
		/// <summary>
		/// A calibrator of one camera that finds its grid with gridFinder (which must outlive it).
		/// </summary>
		public unsafe CameraCalibrator(GridFinder gridFinder, CameraCalibrationParams pars)
			: this((global::CameraCalibration.CameraCalibrator *)CalibratorState.Create(gridFinder, pars, 1))
		{
		}

		private unsafe CalibratorState State => NativeObject.Get<CalibratorState>(GetNative());

		/// <summary>
		/// Adds an image when its grid is found; false (and nothing added) when it is not.
		/// </summary>
		public bool AddImage(DicImage image)
		{
			return State.AddViews(image);
		}

		/// <summary>
		/// True when the images the mask selects (all when it is null) are enough to calibrate.
		/// </summary>
		public bool CanCalibrate(bool[] mask)
		{
			return State.CanCalibrate(mask);
		}

		/// <summary>
		/// Calibrates from the images the mask selects; ImageErrors then holds the error of every
		/// image added, in pixels.
		/// </summary>
		public MonoCalibrationInfo Compute(bool[] mask)
		{
			CalibratorState state = State;
			int[] used = state.Selected(mask);
			List<GridView> views = state.Views.Select(v => v[0]).ToList();
			CameraInfo camera = PlanarCalibration.Calibrate(used.Select(i => views[i]).ToList(), state.Widths[0], state.Heights[0], state.Params, out RT[] poses);
			double[] errors = views.Select((v, i) => {
				int k = Array.IndexOf(used, i);
				return k >= 0 ? PlanarCalibration.Error(camera, poses[k], v) : PlanarCalibration.ErrorOfOtherView(camera, v);
			}).ToArray();
			state.Errors[0].Values = errors;
			double total = PlanarCalibration.TotalError(used.Select(i => errors[i]), used.Select(i => views[i].Px.Length));
			return new MonoCalibrationInfo(camera, new CalibrationProperties(total));
		}
	}

	/// <summary>
	/// What a native calibrator (mono or stereo) holds: the grid views of each image (one per
	/// camera), the image sizes and the per-camera errors of the last computation.
	/// </summary>
	internal sealed class CalibratorState
	{
		/// <summary>
		/// Cells of its native block: the state, then the error lists of two cameras.
		/// </summary>
		internal const int CellCount = 3;

		private readonly GridFinder m_finder;
		private readonly int m_cameras;

		private CalibratorState(GridFinder finder, CameraCalibrationParams pars, int cameras)
		{
			m_finder = finder ?? throw new ArgumentNullException("gridFinder");
			Params = pars ?? throw new ArgumentNullException("pars");
			m_cameras = cameras;
		}

		internal static unsafe void* Create(GridFinder finder, CameraCalibrationParams pars, int cameras)
		{
			var state = new CalibratorState(finder, pars, cameras);
			void* block = NativeObject.Create(state, CellCount);
			NativeObject.Construct(block, 1, state.Errors[0]);
			NativeObject.Construct(block, 2, state.Errors[1]);
			return block;
		}

		internal readonly CameraCalibrationParams Params;
		internal readonly List<GridView[]> Views = new List<GridView[]>();
		internal readonly ErrorList[] Errors = { new ErrorList(), new ErrorList() };
		internal readonly int[] Widths = new int[2];
		internal readonly int[] Heights = new int[2];

		internal int ViewCount => Views.Count;

		/// <summary>
		/// Adds one view per camera when the grid is found in every image.
		/// </summary>
		internal bool AddViews(params DicImage[] images)
		{
			if (images.Length != m_cameras || images.Any(i => i == null)) {
				throw new ArgumentNullException("image");
			}
			var views = new GridView[m_cameras];
			for (int c = 0; c < m_cameras; c++) {
				if (Views.Count > 0 && (images[c].Width != Widths[c] || images[c].Height != Heights[c])) {
					return false;
				}
				if (!m_finder.Find(images[c], out PointD[] px, out PointD[] mm)) {
					return false;
				}
				views[c] = new GridView(px, mm);
			}
			for (int c = 0; c < m_cameras; c++) {
				Widths[c] = images[c].Width;
				Heights[c] = images[c].Height;
				// Errors stay unknown (0) until the next computation.
				Errors[c].Values = new double[Views.Count + 1];
			}
			Views.Add(views);
			return true;
		}

		internal bool CanCalibrate(bool[] mask)
		{
			if (mask != null && mask.Length != Views.Count) {
				return false;
			}
			return Enumerable.Range(0, Views.Count).Count(i => mask == null || mask[i]) >= 2;
		}

		internal int[] Selected(bool[] mask)
		{
			if (mask != null && mask.Length != Views.Count) {
				throw new ArgumentException("The mask needs one entry per image.", nameof (mask));
			}
			int[] used = Enumerable.Range(0, Views.Count).Where(i => mask == null || mask[i]).ToArray();
			if (used.Length < 2) {
				throw new InvalidOperationException("At least two images with the grid are needed to calibrate.");
			}
			return used;
		}
	}
}
