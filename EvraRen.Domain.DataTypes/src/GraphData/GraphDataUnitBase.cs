using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>One value of one graph data series in one frame.</summary>
    public abstract class GraphDataUnitBase
    {
        protected GraphDataUnitBase(double? dataValue, GraphDataCategoryType category)
        {
            DataValue = dataValue;
            Category = category;
        }

        /// <summary>The value; null where none could be measured.</summary>
        public double? DataValue { get; private set; }

        public GraphDataCategoryType Category { get; private set; }

        public abstract GraphDataSeriesIdentifier SeriesIdentifier { get; }

        /// <summary>Whether the series is shown and given out.</summary>
        public abstract bool Enabled { get; }

        /// <summary>The series name as shown (its alias, if it has one).</summary>
        public string SeriesName
        {
            get { return SeriesIdentifier.ToString(); }
        }

        public GraphPhysicalUnit PhysicalUnit
        {
            get { return SeriesIdentifier.PhysicalUnit; }
        }

        /// <summary>The point this value makes on a graph against the given x value.</summary>
        public virtual DoublePoint GetDataPoint(double? xValue)
        {
            return new DoublePoint(xValue, DataValue);
        }

        public override string ToString()
        {
            return SeriesName;
        }
    }
}
