using System;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    /// <summary>
    /// Provides a base class for all classes that need to modify a certain reference data.
    /// </summary>
    public abstract class ReferenceDataModifierBase
    {
        #region Fields

        private readonly IReferenceTrackedData _referenceData;

        #endregion Fields

        #region CTors

        /// <summary>
        /// The reference data is fixed for the lifetime of the modifier; every method here edits
        /// and notifies through it.
        /// </summary>
        internal ReferenceDataModifierBase(IReferenceTrackedData referenceData)
        {
            _referenceData = referenceData;
        }

        #endregion

        #region Properties

        internal IReferenceTrackedData ReferenceData { get { return _referenceData; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the requested primitive as type T or throws an exception.
        /// </summary>
        protected T GetPrimitive<T>(Primitives.PrimitiveType type, int index)
            where T : class
        {
            // The cast yields null for a missing primitive and for one of another type alike, so
            // both cases end in the same exception.
            var p = _referenceData.FindPrimitiveByTypeIndex(type, index) as T;
            if (p == null)
                throw new NotSupportedException(
                    string.Format("The requested primitive could not be found or converted to the specified type! ({0},{1})",
                                  type,
                                  index));

            return p;
        }

        #endregion Methods
    }
}
