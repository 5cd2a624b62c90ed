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
            new Program().Run(args.FirstOrDefault(arg => arg.StartsWith("/I:", StringComparison.OrdinalIgnoreCase))?.Substring(3).Trim('"'));
        }
    }
}
