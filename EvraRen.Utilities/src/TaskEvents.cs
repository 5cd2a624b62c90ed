using System;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Reports an exception from work that ran asynchronously.
    /// </summary>
    public class FailedEventArgs : EventArgs
    {
        public FailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// Marks a class that type discovery (e.g. of legacy project data providers) skips.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class IgnoreInDiscoveryAttribute : Attribute
    {
    }
}
