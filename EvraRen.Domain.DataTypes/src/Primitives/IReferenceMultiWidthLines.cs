namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IReferenceMultiWidthLines : IMultiWidthLines
    {
        // This represents validities of Width lines a Width line anchor points, i.e. the validity of
        // the whole primitive. The Width lines are not known until the probe is measured after being added 
        // to scene, but this is required before the measurement.
        bool[] WidthLinesValidities { get; }
    }
}
