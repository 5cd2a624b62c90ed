/*
 * Accepts stress values as an array of value-name pairs.
 */
namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IStressComputable
    {
        void SetStressValues(ValueNamePair[] stressValues);
    }
}
