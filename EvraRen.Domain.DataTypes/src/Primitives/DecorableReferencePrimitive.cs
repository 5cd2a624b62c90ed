/*
 * Gives a primitive class a typed CommonSource that points at the primitive it decorates or, when
 * it decorates nothing, at itself, so subclass members reach shared state through one path either
 * way. The decorating constructor also passes the target to the base class.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract]
    public abstract class DecorableReferencePrimitive<TThisType> : ReferencePrimitiveBase
        where TThisType : DecorableReferencePrimitive<TThisType>
    {
        [DataMember]
        protected TThisType CommonSource { get; private set; }

        // ReSharper disable once SuggestBaseTypeForParameter
        protected DecorableReferencePrimitive(TThisType primitiveToDecorate)
            : base(primitiveToDecorate)
        {
            LegacyContract.Requires<ArgumentNullException>(primitiveToDecorate != null, "primitiveToDecorate");

            CommonSource = primitiveToDecorate;
        }

        protected DecorableReferencePrimitive()
        {
            // Checked cast; it succeeds only when the concrete class is TThisType.
            CommonSource = (TThisType)this;
        }

        #region Invariant
        [ContractInvariantMethod]
        private void ObjectInvariant()
        {
        }
        #endregion
    }
}
