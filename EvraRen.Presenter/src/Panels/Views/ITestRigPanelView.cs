using EvraRen.Domain.Testers;
using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Defines a common view for pumping request information out of this view to link to the presenter.
    /// </summary>
    public interface ITestRigPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Sets the info of which rig we're using.
        /// </summary>
        string TestRigName { set; }

        /// <summary>
        /// Updates the UI in response to arrival of new sensor data.
        /// </summary>
        void ShowSensorData(SensorData sensorData);

        /// <summary>
        /// Sets the UI as enabled or not.
        /// </summary>
        void UIEnabled(bool enabled);
    }
}
