using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// Shows what the program uses of the machine (memory, threads, handles, processor time),
    /// refreshed every second while it is visible. Closing it only hides it, so the main window
    /// can show it again (Ctrl+Shift+R).
    /// </summary>
    public class SystemResourcesDialog : Form
    {
        private readonly ListView _list;
        private readonly Timer _timer;

        public SystemResourcesDialog()
        {
            _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            _list.Columns.Add("Resource", 200);
            _list.Columns.Add("Value", 160);
            Controls.Add(_list);
            // A Windows Forms timer ticks on the UI thread, so RefreshValues can touch the list
            // directly.
            _timer = new Timer { Interval = 1000 };
            _timer.Tick += (s, e) => RefreshValues();

            Text = "System resources";
            ClientSize = new Size(380, 220);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                // The list is filled at once so it is not empty for the first second. While the
                // form is hidden the timer stops and nothing is sampled.
                RefreshValues();
                _timer.Start();
            }
            else
            {
                _timer.Stop();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Only a close by the user becomes a hide. Other close reasons, such as the
            // application exiting, still close the form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void RefreshValues()
        {
            // A new Process on each tick gives fresh figures, and disposing it releases its
            // handle.
            using (Process process = Process.GetCurrentProcess())
            {
                var values = new[]
                {
                    new[] { "Working set", FormatBytes(process.WorkingSet64) },
                    new[] { "Private memory", FormatBytes(process.PrivateMemorySize64) },
                    new[] { "Virtual memory", FormatBytes(process.VirtualMemorySize64) },
                    new[] { "Managed heap", FormatBytes(GC.GetTotalMemory(false)) },
                    new[] { "Threads", process.Threads.Count.ToString(CultureInfo.CurrentCulture) },
                    new[] { "Handles", HandleCount(process).ToString(CultureInfo.CurrentCulture) },
                    new[] { "Processor time", process.TotalProcessorTime.ToString(@"hh\:mm\:ss", CultureInfo.CurrentCulture) },
                };
                // The list is rebuilt on each tick. BeginUpdate keeps it from redrawing item by
                // item.
                _list.BeginUpdate();
                _list.Items.Clear();
                foreach (var value in values)
                    _list.Items.Add(new ListViewItem(value));
                _list.EndUpdate();
            }
        }

        /// <summary>
        /// Mono counts no handles (0); on Unix the process's handles are its open file descriptors.
        /// </summary>
        private static int HandleCount(Process process)
        {
            return Directory.Exists("/proc/self/fd") ? Directory.GetFileSystemEntries("/proc/self/fd").Length : process.HandleCount;
        }

        private static string FormatBytes(long bytes)
        {
            // 1 MB is 1,048,576 bytes, so 157,286,400 bytes shows as "150.0 MB".
            return (bytes / (1024.0 * 1024.0)).ToString("0.0", CultureInfo.CurrentCulture) + " MB";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
