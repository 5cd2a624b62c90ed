/*
 * Collects non-blank error messages in the order they were added, so they can be read back later
 * through a read-only view.
 */
using System;
using System.Collections.Generic;


namespace EvraRen.Utilities
{
    /// <summary>
    /// Allows to store error strings for later inspection.
    /// </summary>
    public class DeferredErrorLogger
    {
        public void Add(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage)) throw new ArgumentException("String 'errorMessage' must not be null, empty or whitespace.", "errorMessage");

            _errors.Add(errorMessage);
        }


        public IReadOnlyCollection<string> GetErrors()
        {
            // The live list itself is returned, so messages added later also show up through a
            // result obtained earlier.
            return _errors;
        }


        private readonly List<string> _errors = new List<string>();
    }
}
