using System;
using System.Linq;
using EvraRen.UI;

namespace EvraRen
{
    /// <summary>
    /// Starts the program. The project to open once the main window shows is given as
    /// /I:"&lt;file or dir&gt;", the form in which the main window starts the program again.
    /// </summary>
    static class Launcher
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The program shows windows from threads of their own (the splash screen, 032's
            // background dialogs). Mono's X11 input method code is not safe for that and crashes
            // in XFilterEvent, so under Mono the windows take their keys without an input method.
            if (Type.GetType("Mono.Runtime") != null && Environment.GetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE") == null)
                Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
            new Program().Run(args.FirstOrDefault(arg => arg.StartsWith("/I:", StringComparison.OrdinalIgnoreCase))?.Substring(3).Trim('"'));
        }
    }
}
