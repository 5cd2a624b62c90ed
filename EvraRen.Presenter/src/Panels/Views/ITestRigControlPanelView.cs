using EvraRen.Presenter.Base;
using System;
using System.Collections.Generic;
using EvraRen.Domain.Testers;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Defines a common view for pumping request information out of this view to link to the presenter.
    /// </summary>
    public interface ITestRigControlPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Assigns the collection of presets to a combo box on the view.
        /// </summary>
        void UpdatePresetListInUI(IReadOnlyList<TestRigPreset> presets, TestRigPreset activePreset);

        /// <summary>
        /// Enables UI controls relevant only during test runtime.
        /// </summary>
        void TestFinished();

        /// <summary>
        /// Enables or disables all UI controls.
        /// </summary>
        void EnableUiControls(bool enabled);

        /// <summary>
        ///  Notifies the panel that its settings may have changed, shows settings.
        /// </summary>
        void EnableSettings();
    }
}
