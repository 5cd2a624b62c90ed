using System;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Interface for a background modal dialog that performs an asynchronous task and has the ability to be canceled.
    /// </summary>
    public interface IBackgroundModalDialog : IDisposable
    {
        /// <summary>
        /// Whether the dialog is modal.
        /// </summary>
        bool Modal { get; }

        /// <summary>
        /// Dialog title.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Operation progress percentage.
        /// </summary>
        int Percentage { get; set; }

        /// <summary>
        /// Dialog result.
        /// </summary>
        DialogResult DialogResult { get; set; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns></returns>
        DialogResult ShowDialog();

        /// <summary>
        /// Brings the dialog into the foreground.
        /// </summary>
        void BringToFront();
    }
}
