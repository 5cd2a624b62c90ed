/*
 * Wraps a segment that runs mostly along one axis, tagged as horizontal or vertical, and measures
 * against it by linear interpolation along that axis. A relative location of 0 gives the start
 * point and 1 gives the end point. Signed distances and perpendicular segments are taken along the
 * other axis only, not along the true normal of the segment.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Trackers
{
    internal class AlmostOrthogonalLine
    {
        public AlmostOrthogonalLine(DoubleLine line, Direction direction)
        {
            LineDirection = direction;
            Line = line;
        }

        public DoubleLine Line { get; private set; }
        public Direction LineDirection { get; private set; }
        
        /// <summary>
        /// Builds a segment through the interpolated point, straight along the other axis. For a
        /// horizontal line it spans from Y minus negativeSideDistance to Y plus
        /// positiveSideDistance at that X.
        /// </summary>
        public DoubleLine GetPerpendicularLine(double relativeLocation, double positiveSideDistance, double negativeSideDistance)
        {
            var insidePoint = GetInsidePoint(relativeLocation);
            if (LineDirection == Direction.Horizontal)
            {
                return new DoubleLine(
                    new DoublePoint(insidePoint.X, insidePoint.Y - negativeSideDistance),
                    new DoublePoint(insidePoint.X, insidePoint.Y + positiveSideDistance));
            }

            return new DoubleLine(
                new DoublePoint(insidePoint.X - negativeSideDistance, insidePoint.Y),
                new DoublePoint(insidePoint.X + positiveSideDistance, insidePoint.Y));
        }
        
        /// <summary>
        /// Finds the point's relative location from its coordinate along the line's axis, then
        /// subtracts the line's interpolated value on the other axis. Example: a horizontal line
        /// (0,10)-(100,20) and the point (50,30) give location 0.5, a line Y of 15 and a distance
        /// of 15.
        /// </summary>
        public double SignedDistanceToPoint(DoublePoint point)
        {
            double relativeLocation;
            if (LineDirection == Direction.Horizontal)
            {
                relativeLocation = (point.X - Line.StartPoint.X)/(Line.EndPoint.X - Line.StartPoint.X);
                return point.Y - GetInsidePointY(relativeLocation);
            }
            else
            {
                relativeLocation = (point.Y - Line.StartPoint.Y)/(Line.EndPoint.Y - Line.StartPoint.Y);
                return point.X - GetInsidePointX(relativeLocation);
            }
        }
        
        private DoublePoint GetInsidePoint(double relativeLocation)
        {
            var x = GetInsidePointX(relativeLocation);
            var y = GetInsidePointY(relativeLocation);
            return new DoublePoint(x, y);
        }
        
        private double GetInsidePointY(double relativeLocation)
        {
            return (1d - relativeLocation)*Line.StartPoint.Y + relativeLocation*Line.EndPoint.Y;
        }
        
        private double GetInsidePointX(double relativeLocation)
        {
            return (1d - relativeLocation) * Line.StartPoint.X + relativeLocation * Line.EndPoint.X;
        }
    }
}
