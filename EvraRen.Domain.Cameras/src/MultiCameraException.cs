/*
 * Declares an exception type derived from Exception, offering the usual empty, message and
 * inner-exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace EvraRen.Domain.Cameras
{
    [Serializable]
    public class MultiCameraException : Exception
    {
        public MultiCameraException() { }

        public MultiCameraException(string message) : base(message) { }

        public MultiCameraException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Rebuilds the exception from serialized data, working together with the Serializable
        /// attribute.
        /// </summary>
        protected MultiCameraException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
