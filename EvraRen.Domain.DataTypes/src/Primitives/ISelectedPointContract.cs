/*
 * Code Contracts class for ISelectedPoint; its members return defaults and state no conditions, so
 * AssociatedGridPoints and AssociatedGridPointsWeights carry no checked requirements.
 */
using System.Diagnostics.Contracts;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [ContractClassFor(typeof(ISelectedPoint))]
    abstract class ISelectedPointContract : ISelectedPoint
    {
        #region ISelectablePoint Members

        public int[] AssociatedGridPoints
        {
            get { return default(int[]); }
        }

        public float[] AssociatedGridPointsWeights
        {
            get { return default(float[]); }
        }

        #endregion
        #region Invariant
        [ContractInvariantMethod]
        void ObjectInvariant()
        {
        }
        #endregion
    }
}
