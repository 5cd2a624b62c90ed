using NUnit.Framework;
using Qualato.Geometry;

namespace EvraRen.Tests.Qualato
{
	[TestFixture]
	public class GeometryTests
	{
		[Test]
		public void PointsAndSizesComputeThroughArithmetics()
		{
			Assert.AreEqual(new Point2<int>(4, -1), new Point2<int>(1, 2) + new Point2<int>(3, -3));
			var p = new Point2<double>(3.0, 4.0);
			// A 3-4-5 triangle: the length is exactly 5.
			Assert.AreEqual(5.0, p.Length, 1e-12);
			Assert.AreEqual(new Point2<double>(1.5, 2.0), p / 2.0);
			Assert.AreEqual(12, new Size2<int>(3, 4).Area);
			// A 2 x 3 matrix holds 6 elements.
			Assert.AreEqual(6, new Matrix<byte>(2, 3).Data.Length);
		}
	}
}
