using System;
using System.Collections.Generic;


namespace EvraRen.Utilities
{
    [System.ComponentModel.ImmutableObject(true)]
    public class GenericEqualityComparer<T> : IEqualityComparer<T>
    {
        /// <summary>
        /// The constructor is protected, so instances come only from derived comparers such as
        /// EntityEqualityComparer.
        /// </summary>
        protected GenericEqualityComparer(Func<T, T, bool> comparer, Func<T, int> hashCodeEvaluatorOrNull)
        {
            if (comparer == null) throw new ArgumentNullException("comparer");
            
            _comparer = comparer;
            _hashCodeEvaluatorOrNull = hashCodeEvaluatorOrNull;
        }



        public bool Equals(T xOrNull, T yOrNull)
        {
            // Nulls are handled here, so the comparer delegate always receives two non-null
            // values.
            if (ReferenceEquals(xOrNull, yOrNull)) return true;
            if (xOrNull == null) return false;
            if (yOrNull == null) return false;

            return _comparer(xOrNull, yOrNull);
        }
        /// <summary>
        ///  Note! There is no value guarantees for derived classes that do not override the equality evaluator.
        /// </summary>
        public int GetHashCode(T obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");

            // Without an evaluator every object hashes to 0. This is consistent with any equality
            // but puts all keys in one bucket.
            if (_hashCodeEvaluatorOrNull != null) return _hashCodeEvaluatorOrNull(obj);

            return 0;
        }
        
        

        #region Prohibition of using methods of object class
        /* Prohibiting doesn't prohibit the client from using objects of this class directly, it only emphasises that it is not declared exactly in this context as an intention - a source of ambiguity. For instance, it could be using new GenericEqualityComparer<T>().Equals(objectX, objectT) instead of its proper declaration context. If it is intentional, casting to the IEqualityComparer<T> interface will always work fine (cooperative use). */

        public override bool Equals(object obj)
        {
            // Throws on purpose, so the comparer is only used through IEqualityComparer<T>.
            throw new InvalidOperationException("Do not call Equals(object) on the comparer, call Equals(T, T).");
        }
        public override int GetHashCode()
        {
            throw new InvalidOperationException("Do not call GetHashCode() on the comparer, call GetHashCode(T).");
        }

        #endregion


        private readonly Func<T, T, bool> _comparer;
        private readonly Func<T, int> _hashCodeEvaluatorOrNull;
    }
}
