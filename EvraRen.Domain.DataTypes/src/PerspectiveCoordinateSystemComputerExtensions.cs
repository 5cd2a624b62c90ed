/*
 * Extends the perspective coordinate system computer so that lines and distances are mapped
 * through its MapPoints, which works on arrays of PointF.
 */
using System;
using System.Drawing;
using CameraCalibration_NET;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes
{
	public static class PerspectiveCoordinateSystemComputerExtensions
	{
		/// <summary>
		/// Maps line from original coordinate system of points to the coordinate system of this instance.
		/// </summary>
		public static DoubleLine Map(this PerspectiveCoordinateSystemComputer pcsc, DoubleLine line)
		{
            // An invalid line maps to a default DoubleLine without calling MapPoints.
            if (!line.IsValid)
				return new DoubleLine();
			PointF[] points = { line.StartPoint.ToPointF(), line.EndPoint.ToPointF() };
			PointF[] mapped = pcsc.MapPoints(points);
			return new DoubleLine(new DoublePoint(mapped[0]), new DoublePoint(mapped[1]));
		}

		public static double MapDistance(this PerspectiveCoordinateSystemComputer pcsc,
									  double distance,
									  DoublePoint fromWhere, SharedCvTypes.PointD inWhatDirection)
		{
            LegacyContract.Requires<ArgumentException>(fromWhere.IsValid);
			PointF from = fromWhere.ToPointF();
			// Probes the distance along inWhatDirection as given, so a non-unit vector scales the
			// probe. From (5,5) with distance 10 and direction (1,0), the points (5,5) and (15,5)
			// are mapped and their Euclidean distance is returned.
			var input = new[] { 
				from,
				new PointF((float)(from.X + distance * inWhatDirection.X), (float)(from.Y + distance * inWhatDirection.Y)) };
			PointF[] mapped = pcsc.MapPoints(input);
			return Math.Sqrt(
				Math.Pow((mapped[0].X - mapped[1].X), 2) +
				Math.Pow((mapped[0].Y - mapped[1].Y), 2));
		}
	}
}
