/*
 * Builds a grid finder from calibration parameters: the grid type picks the finder class, the
 * detection method picks its finding method, and a finder that was already created is disposed if
 * a later step throws.
 */
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using System;
using CameraCalibration_NET;

namespace EvraRen.Domain.Calibrations
{
	static class DataTypesExtensions
	{


		public static GridFinder CreateGridFinder(this CalibrationParameters pars)
		{
			if(pars == null)
				throw new ArgumentNullException("pars");

			GridFinder gridFinder = null;

			try
			{
				double unitDistanceMm;

				// A null unit distance throws before any finder exists, so the catch below has
				// nothing to dispose and only rethrows.
				unitDistanceMm = pars.GridNullableUnitDistanceMm ?? throw new ArgumentException("GridUnitDistanceMm must be specified before using it for any type of calibrators.");

				switch(pars.GridType)
				{
					case CalibrationGridType.Chessboard:
						gridFinder = new ChessboardFinder(unitDistanceMm) { GridSize = pars.GridSize };
						break;
					case CalibrationGridType.CircleGrid:
						gridFinder = new RegularCircleGridFinder(unitDistanceMm) { GridSize = pars.GridSize, TryHarder = pars.TryHarder };
						break;
					case CalibrationGridType.EnhancedCircleGrid:
						gridFinder = new MarkedGridFinder(unitDistanceMm) { TryHarder = pars.TryHarder };
						break;
					default:
						throw new InvalidOperationException("unknown grid type");
				}

				// Both accurate methods map to contrast finding and both fast methods to
				// binarisation, so the simple or complex part of the choice does not reach the
				// finder.
				switch(pars.DetectionMethod)
				{
					case CalibrationGridDetectionMethod.AccurateComplex:
					case CalibrationGridDetectionMethod.AccurateSimple:
						gridFinder.Method = GridFindingMethod.Contrast;
						break;
					case CalibrationGridDetectionMethod.FastSimple:
					case CalibrationGridDetectionMethod.FastComplex:
						gridFinder.Method = GridFindingMethod.Binarisation;
						break;
					default:
						throw new InvalidOperationException("unknown detection method");
				}

				return gridFinder;
			}
			catch
			{
				if(gridFinder != null)
					gridFinder.Dispose();

				throw;
			}
		}
	}
}
