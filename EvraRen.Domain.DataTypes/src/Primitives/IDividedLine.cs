using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>A line divided into segments by points between its ends.</summary>
    public interface IDividedLine : ILine
    {
        DoublePoint[] Dividers { get; set; }

        /// <summary>The end points and the dividers.</summary>
        DoublePoint[] GetAllPoints();
    }

    /// <summary>A rectangle placed along a line (the neck gauge).</summary>
    public interface IDividedRectangle
    {
        DoubleRectangle Rectangle { get; }
        bool LineIsHorizontal { get; }
    }
}
