/*
 * Holds the Win32 WM_MOUSEACTIVATE message number and the return codes that decide whether a click
 * activates a window and is discarded.
 */
namespace EvraRen.UI.Controls
{
    internal static class NativeConstants
    {
        // Window Messages
        public const uint WM_MOUSEACTIVATE = 0x0021;

        // WM_MOUSEACTIVATE Return Codes
        public const uint MA_ACTIVATE = 0x0001;
        public const uint MA_ACTIVATEANDEAT = 0x0002;
        public const uint MA_NOACTIVATE = 0x0003;
        public const uint MA_NOACTIVATEANDEAT = 0x0004;
    }
}
