/*
 * Classifies a line as the horizontal or vertical axis of a rectangle and builds evenly placed
 * cross sections that span the rectangle. The tracker uses these helpers to orient the measured
 * line and to seed its cross sections.
 */
using System;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Trackers
{
    internal static class DoubleRectangleExtensions
    {
        /// <summary>
        /// A line counts as horizontal when its X ends match the rectangle's left and right within
        /// 0.0001, and as vertical when its Y ends match top and bottom. If both match, horizontal
        /// is returned.
        /// </summary>
        public static Direction GetAxisDirection(this DoubleRectangle rect, DoubleLine axis)
        {
            var isHorizontalAxis = Math.Abs(axis.StartPoint.X - rect.TopLeft.X) < 0.0001f &&
                                   Math.Abs(axis.EndPoint.X - rect.BottomRight.X) < 0.0001f;
            var isVerticalAxis = Math.Abs(axis.StartPoint.Y - rect.TopLeft.Y) < 0.0001f &&
                                 Math.Abs(axis.EndPoint.Y - rect.BottomRight.Y) < 0.0001f;
            if (!isHorizontalAxis && !isVerticalAxis)
            {
                throw new ArgumentException("Given line is not axis of this rectangle.");
            }
            if (isHorizontalAxis)
            {
                return Direction.Horizontal;
            }

            return Direction.Vertical;
        }
        
        /// <summary>
        /// The cross-section coordinate is rounded to a whole value. For example, TopLeft.Y 10,
        /// Height 100 and relativeLoc 0.25 give a horizontal line at y 35 spanning the full width.
        /// </summary>
        public static DoubleLine GetCrossSection(this DoubleRectangle rect, double relativeLoc, Direction directionOfCrossSection)
        {
            DoublePoint start;
            DoublePoint end;
            if (directionOfCrossSection == Direction.Horizontal)
            {
                var y = Math.Round(rect.TopLeft.Y + relativeLoc * rect.Height);
                start = new DoublePoint(rect.TopLeft.X, y);
                end = new DoublePoint(rect.BottomRight.X, y);
            }
            else
            {
                var x = Math.Round(rect.TopLeft.X + relativeLoc * rect.Width);
                start = new DoublePoint(x, rect.TopLeft.Y);
                end = new DoublePoint(x, rect.BottomRight.Y);
            }

            return new DoubleLine(start, end);
        }
    }
}
