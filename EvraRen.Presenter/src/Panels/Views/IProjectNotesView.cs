using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the panel displaying the project notes.
    /// </summary>
    public interface IProjectNotesView : IPanelView, IDisposable
    {
        /// <summary>
        /// The flag tells whether the notes text holds RTF markup or plain text.
        /// </summary>
        void SetProjectNotes(string notes, bool rtfFormatted);
    }
}
