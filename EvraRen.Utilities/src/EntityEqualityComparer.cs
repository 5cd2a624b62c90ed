using System;


namespace EvraRen.Utilities
{
    public class EntityEqualityComparer<T> : GenericEqualityComparer<T>
    {
        /// <param name="idSelector">Identifier getter function.</param>
        public EntityEqualityComparer(Func<T, string> idSelector)
            : base
            (
                (x, y) => IdsEqual(idSelector(x), idSelector(y)),
                obj    => idSelector(obj).GetHashCode()
            )
        {
            // The base lambdas capture idSelector but only call it later, so a null selector is
            // still caught here before any comparison.
            if (idSelector == null) throw new ArgumentNullException("idSelector");

            _idSelector = idSelector;
        }



        public static bool IdsEqual(string id1, string id2)
        {
            // Blank ids throw, so comparing or hashing an entity whose id is blank fails instead
            // of treating it as equal.
            if (string.IsNullOrWhiteSpace(id1)) throw new ArgumentException("Value cannot be null or whitespace.", "id1");
            if (string.IsNullOrWhiteSpace(id2)) throw new ArgumentException("Value cannot be null or whitespace.", "id2");

            // Ordinal, so the comparison is case-sensitive and culture-independent, matching
            // string.GetHashCode used for hashing.
            return string.Equals(id1, id2, StringComparison.Ordinal);
        }

        
        /// <summary>
        /// Checks if entity has the specified id. This is a less risky equivalent of Equals. For instance, an entity class can implement own Equals (without using this comparer) in too restrictive way not to equate objects that in the current context it is still desirable to determine equality for.
        /// </summary>
        public bool HasSpecifiedId(T obj, string id)
        {
            if (obj == null)                    throw new ArgumentNullException("obj");
            if (string.IsNullOrWhiteSpace(id))  throw new ArgumentException("Value cannot be null or whitespace.", "id");

            // Uses the same rule as Equals, so the result agrees with the comparer.
            return IdsEqual(_idSelector(obj), id);
        }


        private readonly Func<T, string> _idSelector;
    }
}
