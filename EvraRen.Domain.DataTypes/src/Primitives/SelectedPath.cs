/*
 * Pairs a non-empty name with an ordered snapshot of selected points. The snapshot is taken with
 * ToArray, so later changes to the source sequence do not reach it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract]
    public class SelectedPath : ISelectedPath
    {
        public SelectedPath(IEnumerable<ISelectedPoint> selectedPoints, string name)
        {
            if (selectedPoints == null)
            {
                throw new ArgumentNullException("selectedPoints");
            }

            LegacyContract.Requires<ArgumentException>(string.IsNullOrEmpty(name) == false);

            // Because Points is backed by an array, Add or Remove through the IList throws
            // NotSupportedException, though existing entries may still be replaced.
            this.Points = selectedPoints.ToArray();
            this.Name = name;
        }

        #region Properties

        [DataMember(IsRequired = true)]
        public IList<ISelectedPoint> Points { get; private set; }

        [DataMember(IsRequired = true)]
        public string Name { get; private set; }

        #endregion

        #region Deserialization

        [OnDeserialized]
        private void CheckInvariants(StreamingContext c)
        {
        }
        #endregion
    }
}
