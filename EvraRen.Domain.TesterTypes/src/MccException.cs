using System;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Exception of the MccControl.
    /// </summary>
    public class MccException : Exception
    {
        /// <summary>
        /// Holds only a message. No inner exception or error code is kept.
        /// </summary>
        public MccException(string msg) : base(msg) { }
    }
}
