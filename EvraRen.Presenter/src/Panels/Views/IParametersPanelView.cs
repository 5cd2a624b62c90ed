using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the panel containing settings of the displacement computation process.
    /// </summary>
    public interface IParametersPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Write-only; the view shows the values it is given and reads none back through this
        /// member.
        /// </summary>
        ComputationParameters ComputationParameters { set; }
        /// <summary>
        /// Enabling depends on all three flags together: whether a test runs, and whether the
        /// reference is locked and shown.
        /// </summary>
        void SetControlsEnabled(bool testRunning, bool referenceLocked, bool referenceShown);
    }
}
