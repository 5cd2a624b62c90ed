/*
 * Exception whose message is the given text followed by the uEye status in parentheses.
 */
using System;
using uEye.Defines;

namespace EvraRen.Domain.Cameras.Devices
{
    public class IDSCameraException : Exception
    {
        public IDSCameraException(string msg, Status status)
            : base(string.Format("{0} ({1})", msg, status))
        { }
    }
}
