/*
 * An attribute allowed only on fields; it attaches one integer Timeout value, fixed by its
 * constructor.
 */
using System;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TimeoutAttribute : Attribute
    {
        public TimeoutAttribute(int timeout)
        {
            Timeout = timeout;
        }

        public int Timeout { get; private set; }
    }
}
