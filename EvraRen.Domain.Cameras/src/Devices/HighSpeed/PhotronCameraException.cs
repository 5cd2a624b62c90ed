/*
 * Exception for high-speed camera errors. A null message becomes empty, and the second constructor
 * appends the code, shown as a PdcErrorCode value.
 */
using System;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    class PhotronCameraException: Exception
    {
        public PhotronCameraException(string msg)
            : base(msg ?? "")
        { }

        public PhotronCameraException(string msg, uint errorCode)
            : base(String.Format("{0} (code: {1})", msg, (PdcErrorCode)errorCode))
        { }
    }
}
