using System;
using System.Globalization;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Side panel of the camera synchronization box: shows the input signal frequency the box
    /// detects. The presenter keeps the box connected and its camera frame rate limit in step.
    /// </summary>
    public class SynchronizationBoxPanel : UserControl, ISynchronizationBoxView
    {
        private readonly Label _inputSignalFreqLbl;

        /// <summary>
        /// Built in Reinitialize; the presenter reports to this view from then on.
        /// </summary>
        private Lazy<SynchronizationBoxPresenter> Presenter;

        public SynchronizationBoxPanel()
        {
            _inputSignalFreqLbl = new Label { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(3), Text = UiStrings.syncBoxSignalFrequencyNotDetected };
            Controls.Add(_inputSignalFreqLbl);
            Height = 30;
        }

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<SynchronizationBoxPresenter>();
        }

        public void ReleaseResources()
        {
        }

        public void SetDetectedInputSignalFreqHz(double? signalFreqHz)
        {
            Link.RunBlocking(() =>
                _inputSignalFreqLbl.Text = signalFreqHz.HasValue
                    ? signalFreqHz.Value.ToString("0.###", CultureInfo.CurrentCulture) + " Hz"
                    : UiStrings.syncBoxSignalFrequencyNotDetected);
        }
    }
}
