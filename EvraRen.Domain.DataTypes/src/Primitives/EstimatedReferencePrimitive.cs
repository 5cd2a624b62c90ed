/*
 * Keeps one optional perspective transform estimate per slot, stored on CommonSource so that a
 * decorator reads and writes the same array as the primitive it wraps. Files holding the older
 * non-nullable array are converted after deserialization, with invalid matrices becoming null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract]
    public abstract class EstimatedReferencePrimitive<TThisType> : DecorableReferencePrimitive<TThisType>, IEstimated,
        ICorrelationEstimated
        where TThisType : EstimatedReferencePrimitive<TThisType>
    {
        [DataMember(Name = "EstimatesV2")]
        private PerspectiveTransformMatrix?[] _estimates;
        [DataMember(Name = "Estimates")]
        private PerspectiveTransformMatrix[] _legacyEstimates;

        /// <summary>
        /// Only non-decorating primitives allocate the array; the decorating constructor leaves it
        /// to CommonSource.
        /// </summary>
        protected EstimatedReferencePrimitive(int numberOfEstimates)
        {
            ReinitEstimates(numberOfEstimates);
        }

        protected EstimatedReferencePrimitive(TThisType primitiveToDecorate) : base(primitiveToDecorate)
        {
        }

        public IReadOnlyList<PerspectiveTransformMatrix?> Estimates
        {
            get
            {
                return CommonSource._estimates;
            }
        }

        /// <summary>
        /// Writes through CommonSource, so on a decorator it reaches the estimates that Estimates
        /// returns.
        /// </summary>
        public void SetEstimate(int index, PerspectiveTransformMatrix? value)
        {
            CommonSource._estimates[index] = value;
        }



        /// <summary>
        /// Enqueues every slot in index order, null entries included, so queue positions stay
        /// aligned with slot indexes.
        /// </summary>
        public virtual void AppendCorrelationEstimates(Queue<PerspectiveTransformMatrix?> queue)
        {
            foreach (var item in Estimates)
            {
                queue.Enqueue(item);
            }
        }

        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {

            // Clearing the legacy array afterwards keeps the conversion from running again on the
            // same instance.
            if (CommonSource._legacyEstimates != null)
            {
                CommonSource._estimates = CommonSource._legacyEstimates
                    .Select(
                        item =>
                        {
                            return item.IsValid ? (PerspectiveTransformMatrix?)item : null;
                        })
                    .ToArray();
                CommonSource._legacyEstimates = null;
            }
        }

        /// <summary>
        /// Keeps the existing array, and its estimates, when the length already matches; otherwise
        /// it replaces the array with all-null slots. For example, 4 slots reinitialised to 4 keep
        /// their estimates, while 4 slots reinitialised to 5 lose all four.
        /// </summary>
        protected void ReinitEstimates(int numberOfEstimates)
        {
            if (_estimates != null && _estimates.Length == numberOfEstimates)
                return;

            _estimates = new PerspectiveTransformMatrix?[numberOfEstimates];
        }

        #region Invariant
        [ContractInvariantMethod]
        void ObjectInvariant()
        {
            // Requires at least one slot on the shared array.
            LegacyContract.Invariant(CommonSource._estimates.Length > 0, "_estimates.Length > 0");
        }
        #endregion
    }
}
