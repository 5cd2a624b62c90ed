/*
 * Callback signatures for unmanaged code using cdecl. One reports an updater message, and the
 * other reports an action, an address, and global and current percent.
 */
using System;
using System.Runtime.InteropServices;

namespace SpinnakerNET.GUI.WPFControls
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int UpdatorMessageEventHandler(
       string message);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int UpdatorProgressEventHandler(
        string action,
        UInt32 address,
        int globalPercent,
        int currentPercent);
}
