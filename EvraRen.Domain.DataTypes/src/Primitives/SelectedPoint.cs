/*
 * Describes a selected point as parallel arrays of grid point indices and float weights, where
 * weight i belongs to grid point i; for example, indices 4 and 7 with weights 0.25 and 0.75.
 */
using System;
using System.Runtime.Serialization;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract]
    public class SelectedPoint : ISelectedPoint
    {
        public SelectedPoint(int[] associatedGridPoints, float[] associatedGridPointsWeights)
        {
            if (associatedGridPoints == null)
            {
                throw new ArgumentNullException("associatedGridPoints");
            }

            if (associatedGridPointsWeights == null)
            {
                throw new ArgumentNullException("associatedGridPointsWeights");
            }

            // Both arrays must have the same non-zero length. They are kept by reference, so
            // changes the caller makes to them afterwards show through.
            LegacyContract.Requires<ArgumentException>(associatedGridPoints.Length == associatedGridPointsWeights.Length);
            LegacyContract.Requires<ArgumentException>(associatedGridPoints.Length != 0);

            AssociatedGridPoints = associatedGridPoints;
            AssociatedGridPointsWeights = associatedGridPointsWeights;
        }

        #region ISelectedPoint Members

        [DataMember(IsRequired = true)]
        public int[] AssociatedGridPoints { get; private set; }

        [DataMember(IsRequired = true)]
        public float[] AssociatedGridPointsWeights { get; private set; }

        #endregion

        #region Deserialization

        [OnDeserialized]
        private void CheckInvariants(StreamingContext c)
        {
        }

        #endregion
    }
}
