/*
 * Code Contracts class for ISelectedPath; its members return default values and the empty
 * invariant method states no conditions, so it places no requirement on Name or Points.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [ContractClassFor(typeof(ISelectedPath))]
    abstract class ISelectedPathContract : ISelectedPath
    {
        #region ISelectablePath Members

        public string Name
        {
            get { return default(string); }
        }

        public System.Collections.Generic.IList<ISelectedPoint> Points
        {
            get { return default(IList<ISelectedPoint>); }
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
