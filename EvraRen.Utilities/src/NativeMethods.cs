using System.Runtime.InteropServices;

namespace EvraRen.Utilities
{
    /// <summary>
    /// kernel32 calls. Under Mono, EvraRen.Utilities.dll.config maps kernel32 to the stand-in
    /// built from stubs/Win32Native/kernel32.c.
    /// </summary>
    internal static class NativeMethods
    {
        public const uint ES_CONTINUOUS = 0x80000000;
        public const uint ES_SYSTEM_REQUIRED = 0x00000001;

        /// <summary>
        /// Tells the system it is in use; returns the previous state, 0 on failure.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "SetThreadExecutionState")]
        public static extern uint SetThreadExecutionState(uint esFlags);
    }
}
