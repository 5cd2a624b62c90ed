using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using NUnit.Framework;

namespace EvraRen.Tests.DataTypes
{
    [TestFixture]
    public class PerspectiveTransformMatrixTests
    {
        [Test]
        public void ATranslationMapsThePointAndItsReverseMapsItBack()
        {
            var from = new DoublePoint(12.5, -3);
            var to = new DoublePoint(40, 7.25);
            // CreateTranslation returns a nullable value, which is null when either point is
            // invalid.
            var there = PerspectiveTransformMatrix.CreateTranslation(from, to).Value;
            var back = PerspectiveTransformMatrix.CreateTranslation(to, from).Value;

            var point = new DoublePoint(100, 200);
            var mapped = there.MapPoint(point);
            // The shift is to - from = (27.5, 10.25), so (100, 200) maps to (127.5, 210.25).
            Assert.AreEqual(127.5, mapped.X, 1e-9);
            Assert.AreEqual(210.25, mapped.Y, 1e-9);
            var returned = back.MapPoint(mapped);
            Assert.AreEqual(point.X, returned.X, 1e-9);
            Assert.AreEqual(point.Y, returned.Y, 1e-9);

            // An invalid point gives no matrix rather than a matrix with invalid entries.
            Assert.IsNull(PerspectiveTransformMatrix.CreateTranslation(from, DoublePoint.Invalid));
        }
    }
}
