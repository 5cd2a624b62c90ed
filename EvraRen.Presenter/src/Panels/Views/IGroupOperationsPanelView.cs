using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the panel containing checkboxes for paired light scene displacement etc.
    /// </summary>
    public interface IGroupOperationsPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Only reflects the pairing state in the checkboxes; it is a display update, not a request
        /// to change pairing.
        /// </summary>
        void SetPairingActiveInUI(bool value);
    }
}
