/*
 * Declares the ole32 CoCreateInstance entry point and the in-process server context flag, so a COM
 * object can be created from a class GUID and an interface GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace COMInterop
{
    class Ole32Methods
    {
        public static uint CLSCTX_INPROC_SERVER = 0x1;

        [DllImport("ole32.Dll")]
        public static extern int CoCreateInstance(
            ref System.Guid clsid,
            [MarshalAs(UnmanagedType.IUnknown)] object inner,
            uint context,
            ref System.Guid uuid,
            [MarshalAs(UnmanagedType.IUnknown)] out object rReturnedComObject);
    }
}
