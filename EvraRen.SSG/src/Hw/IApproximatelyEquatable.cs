/*
 * Equality within a tolerance, given as epsilon, instead of exact equality.
 */
namespace EvraRen.SSG.Hw
{
    internal interface IApproximatelyEquatable
    {
        bool ApproximatelyEquals(object obj, double epsilon);
    }
}
