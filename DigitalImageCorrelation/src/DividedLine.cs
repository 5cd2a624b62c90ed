using System;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// A straight line of equal sections around a centre: the inner dividers and the two end marks,
	/// section length apart along the direction.
	/// </summary>
	public class DividedLine
	{
		DividedLine(PointD3D centre, PointD3D direction, double sectionLength, uint innerDividers)
		{
			Centre = centre;
			Direction = direction;
			SectionLength = sectionLength;
			InnerDividers = innerDividers;
		}

		public PointD3D Centre { get; private set; }

		/// <summary>
		/// Unit direction of the line.
		/// </summary>
		public PointD3D Direction { get; private set; }

		public double SectionLength { get; private set; }

		public uint InnerDividers { get; private set; }

		public static DividedLine Create(PointD3D centre, PointD3D direction, double sectionLength, uint innerDividers)
		{
			var length = Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y + direction.Z * direction.Z);
			if (!(length > 0)) throw new DicException("The direction of a divided line must not be zero.");
			if (innerDividers > 100000) throw new DicException("Too many dividers.");
			return new DividedLine(centre, new PointD3D(direction.X / length, direction.Y / length, direction.Z / length), sectionLength, innerDividers);
		}

		/// <summary>
		/// The end marks and the dividers in order along the direction: InnerDividers + 2 points.
		/// </summary>
		public PointD3D[] GeneratePoints()
		{
			int count = (int)InnerDividers + 2;
			var points = new PointD3D[count];
			for (int k = 0; k < count; k++)
			{
				double s = (k - (count - 1) / 2.0) * SectionLength;
				points[k] = new PointD3D(Centre.X + s * Direction.X, Centre.Y + s * Direction.Y, Centre.Z + s * Direction.Z);
			}
			return points;
		}
	}
}
