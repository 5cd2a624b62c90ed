namespace EvraRen.Domain.DataTypes.Geometry
{
    public partial struct DoublePoint
    {
        /// <summary>A valid point where both coordinates have a value, else Invalid.</summary>
        public DoublePoint(double? x, double? y)
            : this(x.HasValue && y.HasValue, x ?? 0.0, y ?? 0.0)
        {
        }

        /// <summary>A valid point where all three coordinates have a value, else Invalid.</summary>
        public DoublePoint(double? x, double? y, double? z)
            : this(x.HasValue && y.HasValue && z.HasValue, x ?? 0.0, y ?? 0.0, z ?? 0.0)
        {
        }
    }
}
