/*
 * Defines an exception type whose three constructors pass an optional message and inner cause to
 * Exception.
 */
using System;

namespace EvraRen.Domain.Cameras.Devices
{
    public class BaslerCameraException : Exception
    {
        public BaslerCameraException() { }

        public BaslerCameraException(string message) : base(message) { }

        /// <summary>
        /// Keeps the original failure as InnerException, so its details and stack trace remain
        /// available to handlers.
        /// </summary>
        public BaslerCameraException(string message, Exception inner) : base(message, inner) { }
    }
}
