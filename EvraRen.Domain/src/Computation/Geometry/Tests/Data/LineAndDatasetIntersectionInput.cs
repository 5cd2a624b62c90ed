/*
 * Pairs a line equation with a point dataset as input for line-and-dataset intersection cases.
 */
using System.Drawing;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Geometry.Tests.Data
{
    public class LineAndDatasetIntersectionInput
    {
        public DoubleLineEquation Line { get; set; }
        public PointF[] Dataset { get; set; }
    }
}
