using System;
using System.Drawing;
using System.Linq;
using DigitalImageCorrelation;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	public abstract partial class GridFinder
	{
		internal unsafe GridFinderState State => NativeObject.Get<GridFinderState>(GetNative());

		/// <summary>
		/// Finds the grid in the image: its points in pixels and the same points on the grid in
		/// millimetres (lattice position times Spacing), row by row. False when the image shows
		/// no complete grid.
		/// </summary>
		public bool Find(DicImage image, out PointF[] pointsPx, out PointF[] pointsMm)
		{
			if (image == null) {
				throw new ArgumentNullException(nameof (image));
			}
			bool found = Find(image, out PointD[] px, out PointD[] mm);
			pointsPx = found ? px.Select(p => new PointF((float)p.X, (float)p.Y)).ToArray() : new PointF[0];
			pointsMm = found ? mm.Select(p => new PointF((float)p.X, (float)p.Y)).ToArray() : new PointF[0];
			return found;
		}

		internal bool Find(DicImage image, out PointD[] pointsPx, out PointD[] pointsMm)
		{
			GridFinderState state = State;
			if (!state.Find(image, out pointsPx, out Point[] lattice)) {
				pointsPx = pointsMm = null;
				return false;
			}
			pointsMm = lattice.Select(p => new PointD(p.X * state.Spacing, p.Y * state.Spacing)).ToArray();
			return true;
		}

		private unsafe void InternalDisposeNative()
		{
			global::CameraCalibration.GridFinder *native_delete = m_native;
			if (native_delete != (global::CameraCalibration.GridFinder *)null) {
				NativeObject.Release(native_delete, 1);
				global::Module1.@delete((void *)native_delete);
			}
			m_native = null;
		}
	}

	/// <summary>
	/// Finds the inner corners of a chessboard (GridSize of them across and down).
	/// </summary>
	public class ChessboardFinder : GridFinder
	{
		public unsafe ChessboardFinder(double unitDistanceMm)
			: base((global::CameraCalibration.GridFinder *)NativeObject.Create(new ChessboardState(unitDistanceMm)))
		{
		}

		/// <summary>
		/// Inner corners across and down.
		/// </summary>
		public Size GridSize {
			get { return ((ChessboardState)State).GridSize; }
			set { ((ChessboardState)State).GridSize = value; }
		}
	}

	/// <summary>
	/// Finds the centres of a regular grid of dark dots (GridSize of them across and down).
	/// </summary>
	public class RegularCircleGridFinder : GridFinder
	{
		public unsafe RegularCircleGridFinder(double unitDistanceMm)
			: base((global::CameraCalibration.GridFinder *)NativeObject.Create(new CircleGridState(unitDistanceMm)))
		{
		}

		public Size GridSize {
			get { return ((CircleGridState)State).GridSize; }
			set { ((CircleGridState)State).GridSize = value; }
		}

		/// <summary>
		/// When the dots are not found with the finder's method, the other method is tried too.
		/// </summary>
		public bool TryHarder {
			get { return ((CircleGridState)State).TryHarder; }
			set { ((CircleGridState)State).TryHarder = value; }
		}
	}

	/// <summary>
	/// Finds a grid of dark dots of any size in which three dots are rings (dark with a light
	/// centre) standing in an L: the corner ring is the origin, the two others lie one step along
	/// the X and Y axes, X being the one from which Y turns clockwise in the image.
	/// </summary>
	public class MarkedGridFinder : GridFinder
	{
		public unsafe MarkedGridFinder(double unitDistanceMm)
			: base((global::CameraCalibration.GridFinder *)NativeObject.Create(new MarkedGridState(unitDistanceMm)))
		{
		}

		public bool TryHarder {
			get { return ((MarkedGridState)State).TryHarder; }
			set { ((MarkedGridState)State).TryHarder = value; }
		}
	}

	/// <summary>
	/// What a native grid finder holds, and its detection.
	/// </summary>
	internal abstract class GridFinderState
	{
		protected GridFinderState(double spacing)
		{
			Spacing = spacing;
		}

		internal GridFindingMethod Method = GridFindingMethod.Contrast;
		internal readonly double Spacing;

		/// <summary>
		/// The grid points in pixels with their lattice positions, row by row.
		/// </summary>
		internal abstract bool Find(DicImage image, out PointD[] pointsPx, out Point[] lattice);

		protected static bool FindLattice(PointD[] candidates, Size size, out PointD[] pointsPx, out Point[] lattice)
		{
			pointsPx = null;
			lattice = null;
			if (size.Width < 2 || size.Height < 2 || candidates.Length < size.Width * size.Height) {
				return false;
			}
			foreach (int seed in GridDetection.Seeds(candidates, 5)) {
				if (GridDetection.OrderLattice(candidates, GridDetection.GrowLattice(candidates, seed), size, out pointsPx, out lattice)) {
					return true;
				}
			}
			return false;
		}
	}

	internal sealed class ChessboardState : GridFinderState
	{
		internal ChessboardState(double spacing) : base(spacing)
		{
		}

		internal Size GridSize;

		internal override bool Find(DicImage image, out PointD[] pointsPx, out Point[] lattice)
		{
			if (Method == GridFindingMethod.Binarisation) {
				image = Binarise(image);
			}
			// From fine to coarse: small squares need a small scale, noise a larger one.
			foreach (double sigma in new[] { 1.0, 2.0, 3.5 }) {
				PointD[] corners = GridDetection.FindChessboardCorners(image, sigma).ToArray();
				if (FindLattice(corners, GridSize, out pointsPx, out lattice)) {
					return true;
				}
			}
			pointsPx = null;
			lattice = null;
			return false;
		}

		private static DicImage Binarise(DicImage image)
		{
			double mean = image.Data.Average(b => (double)b);
			return new DicImage(image.Width, image.Height, image.Data.Select(b => b < mean ? (byte)0 : (byte)255).ToArray());
		}
	}

	internal sealed class CircleGridState : GridFinderState
	{
		internal CircleGridState(double spacing) : base(spacing)
		{
		}

		internal Size GridSize;
		internal bool TryHarder;

		internal override bool Find(DicImage image, out PointD[] pointsPx, out Point[] lattice)
		{
			foreach (GridFindingMethod method in TryHarder ? new[] { Method, 1 - Method } : new[] { Method }) {
				PointD[] centers = GridDetection.FindDarkBlobs(image, method).Select(b => b.Center).ToArray();
				if (FindLattice(centers, GridSize, out pointsPx, out lattice)) {
					return true;
				}
			}
			pointsPx = null;
			lattice = null;
			return false;
		}
	}

	internal sealed class MarkedGridState : GridFinderState
	{
		internal MarkedGridState(double spacing) : base(spacing)
		{
		}

		internal bool TryHarder;

		internal override bool Find(DicImage image, out PointD[] pointsPx, out Point[] lattice)
		{
			foreach (GridFindingMethod method in TryHarder ? new[] { Method, 1 - Method } : new[] { Method }) {
				Blob[] blobs = GridDetection.FindDarkBlobs(image, method).ToArray();
				PointD[] centers = blobs.Select(b => b.Center).ToArray();
				for (int seed = 0; seed < blobs.Length; seed++) {
					if (blobs[seed].IsRing && FindFromMarker(centers, blobs, seed, out pointsPx, out lattice)) {
						return true;
					}
				}
			}
			pointsPx = null;
			lattice = null;
			return false;
		}

		private static bool FindFromMarker(PointD[] centers, Blob[] blobs, int seed, out PointD[] pointsPx, out Point[] lattice)
		{
			pointsPx = null;
			lattice = null;
			var grid = GridDetection.GrowLattice(centers, seed);
			if (grid.Count < 9) {
				return false;
			}
			var rings = grid.Where(kv => blobs[kv.Value].IsRing).ToDictionary(kv => kv.Key, kv => kv.Value);
			var steps = new[] { new Point(1, 0), new Point(0, 1), new Point(-1, 0), new Point(0, -1) };
			foreach (Point origin in rings.Keys) {
				Point[] marked = steps.Where(s => rings.ContainsKey(new Point(origin.X + s.X, origin.Y + s.Y))).ToArray();
				if (marked.Length != 2 || marked[0].X * marked[1].X + marked[0].Y * marked[1].Y != 0) {
					continue;
				}
				PointD o = centers[rings[origin]];
				PointD a = centers[rings[new Point(origin.X + marked[0].X, origin.Y + marked[0].Y)]];
				PointD b = centers[rings[new Point(origin.X + marked[1].X, origin.Y + marked[1].Y)]];
				bool firstIsX = (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X) > 0;
				Point dx = firstIsX ? marked[0] : marked[1], dy = firstIsX ? marked[1] : marked[0];
				return GridDetection.Arrange(centers, grid, k => {
					int rx = k.X - origin.X, ry = k.Y - origin.Y;
					return new Point(rx * dx.X + ry * dx.Y, rx * dy.X + ry * dy.Y);
				}, out pointsPx, out lattice, keepOrigin: true);
			}
			return false;
		}
	}
}
