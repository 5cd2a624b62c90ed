/*
 * Internal contract over reference primitives: a read-only list of all of them, lookup by kind and
 * per-kind index, adding, removing, renaming and changing probes, and raising change events. Flags
 * report secondary status, hole entry and primitive entry, and a complex-operation flag can be
 * set.
 */
using System.Collections.ObjectModel;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    internal interface IReferenceTrackedData
    {
        ReadOnlyCollection<ReferencePrimitiveBase> AllPrimitives { get; }
        bool IsSecondary { get; }
        bool IsHoleEntryActive { get; }

        bool EnteringPrimitive { get; }

        void SetComplexOperationInProgress(bool value);

        ReferencePrimitiveBase FindPrimitiveByTypeIndex(PrimitiveType type, int primitiveIndex);
        IReadOnlyList<ReferencePrimitiveBase> FindPrimitivesByType(PrimitiveType type);

        bool AddPrimitive(ReferencePrimitiveBase primitive);
        void RemovePrimitive(PrimitiveType type, int primitiveIndex);
        void RenamePrimitive(PrimitiveType type, int primitiveIndex, string newName);

        void ChangeProbe(PrimitiveType type, int probeIndex, DoublePoint startLocation, DoublePoint endLocation,
            int endpointIndex, DoublePoint[] positionsMm);

        void RaiseDataChanged(ReferenceTrackedDataChangedEventArgs eventArgs);
    }
}
