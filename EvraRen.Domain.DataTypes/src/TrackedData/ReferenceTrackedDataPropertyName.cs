/*
 * Names four reference tracked-data properties, from ProbePairingActive = 0 to EnteringPrimitive =
 * 3.
 */
namespace EvraRen.Domain.DataTypes.TrackedData
{
    public enum ReferenceTrackedDataPropertyName
    {
        ProbePairingActive,
        FirstProbeIndexToPair,
        ActivePrimitiveType,
        EnteringPrimitive
    }
}
