/*
 * Supplies constant increments of one and two, and a null increment that makes the integrator's
 * GetNextValue return null.
 */
namespace EvraRen.Domain.HwDevices.Tests
{
    internal static class ValueProvider
    {
        internal static double? GetNullValue()
        {
            return null;
        }

        internal static double? GetOneValue()
        {
            return 1;
        }

        internal static double? GetTwoValue()
        {
            return 2;
        }
    }
}
