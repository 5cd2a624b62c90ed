using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Helpers for forms and controls: design-time detection, calls on the UI thread and window
    /// styles.
    /// </summary>
    public static class FormExtensions
    {
        private const int CS_NOCLOSE = 0x200;

        /// <summary>
        /// True while the code runs inside the forms designer, where constructors must not reach
        /// licences, presenters or devices.
        /// </summary>
        public static bool IsInDesignMode()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return true;
            }
            using (var process = Process.GetCurrentProcess())
            {
                return process.ProcessName.Equals("devenv", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// True while the control is hosted by the designer, or the code runs inside it.
        /// </summary>
        public static bool IsInDesignMode(this Control control)
        {
            for (var c = control; c != null; c = c.Parent)
            {
                if (c.Site != null && c.Site.DesignMode)
                {
                    return true;
                }
            }
            return IsInDesignMode();
        }

        /// <summary>
        /// Runs the action on the control's UI thread: directly when already there, else through
        /// Invoke, or BeginInvoke when <paramref name="async"/> is set.
        /// </summary>
        public static void InvokeIfRequired(this Control control, Action action, bool async = false)
        {
            if (control.InvokeRequired)
            {
                if (async)
                {
                    control.BeginInvoke(action);
                }
                else
                {
                    control.Invoke(action);
                }
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Returns the parameters with the window class style that disables the close button.
        /// </summary>
        public static CreateParams WithoutCloseButton(this CreateParams createParams)
        {
            createParams.ClassStyle |= CS_NOCLOSE;
            return createParams;
        }
    }
}
