/*
 * A modal view that runs a download of frame ranges through a presenter and reports its progress.
 * InitParameters must be given a non-empty list before the dialog is shown. On Shown, the
 * presenter is prepared from the first range's size. The proceed button starts the download and
 * then disables itself. That enabled state is how FormClosing tells whether a download is running,
 * and so whether to close with Cancel or with Abort. ShowInfo, UpdateProgress and
 * NotifyDownloadFinished are the view's entry points for summary data, progress and completion.
 */
using EvraRen.Domain.DataTypes;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Dialogs
{
    public partial class HighSpeedDownloadDialog : Form, IHighSpeedDownloadView, IModalDialog
    {
        /// <summary>
        /// Set only by InitParameters and null until then; the Shown handler throws if it is still
        /// null.
        /// </summary>
        private IReadOnlyList<RangeI> _frameRangesToDownload;

        #region MVP

        /// <summary>
        /// Assigned in Reinitialize, so Reinitialize must run before the dialog is shown or the
        /// proceed button is clicked.
        /// </summary>
        private Lazy<HighSpeedDownloadPresenter> Presenter;

        #endregion


        public HighSpeedDownloadDialog()
        {
            InitializeComponent();

            // Returns early in the designer, so no handlers are attached there.
            if (this.IsInDesignMode()) { return; }

            RegisterUIEvents();
        }

        public EnhancedDialogResult ShowModal()
        {
            // The enum cast keeps the numeric value of the Forms DialogResult.
            return (EnhancedDialogResult)ShowDialog();
        }

        // -- event handlers --
        private void RegisterUIEvents()
        {
            Shown += (s, e) => Link.RunEventHandler(() =>
            {
                if (_frameRangesToDownload == null)
                {
                    throw new InvalidOperationException("InitParameters() must be called.");
                }
                // Only the first range is used here, and one is added to its RangeSize: a
                // RangeSize of 9 is passed as 10.
                Presenter.Value.PrepareForDownload(_frameRangesToDownload[0].RangeSize + 1);
            });

            FormClosing += (s, e) => Link.RunEventHandler(() =>
            {
                // An OK result, set by NotifyDownloadFinished, closes untouched. An enabled
                // proceed button means nothing was started, so the result is Cancel. A disabled
                // one means a download was started, so it is aborted and the result is Abort.
                if (DialogResult != DialogResult.OK)
                {
                    if (_proceedBtn.Enabled)
                    { DialogResult = DialogResult.Cancel; }
                    else 
                    {
                        Presenter.Value.AbortDownload();
                        DialogResult = DialogResult.Abort; 
                    }
                }
            });

            _proceedBtn.Click += (s, e) => Link.RunEventHandler(() =>
            {
                Cursor = Cursors.AppStarting;

                Presenter.Value.StartDownload(_frameRangesToDownload);

                // Disabled only after StartDownload returns; FormClosing reads this to decide
                // between Cancel and Abort.
                _proceedBtn.Enabled = false;
            });
        }


        // -- IView --
        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }
        bool IView.Enabled { get => Enabled; set => Enabled = value; }
        
        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<HighSpeedDownloadPresenter>();
        }

        public void ReleaseResources()
        {
        }

        // -- IWindowView --
        void IWindowView.Close() => this.Close();
        void IWindowView.Hide() => this.Hide();
        void IWindowView.Activate() => this.Activate();


        // -- IHighSpeedDownloadView --
        public void InitParameters(IReadOnlyList<RangeI> framesRangesToDownload)
        {
            // Rejecting null and empty lists here is what lets the Shown handler index element 0.
            if (framesRangesToDownload == null)
            { throw new ArgumentNullException(); }
            if (framesRangesToDownload.Count == 0)
            { throw new ArgumentException("Non-empty range must be present."); }

            _frameRangesToDownload = framesRangesToDownload;
        }

        public void NotifyDownloadFinished()
        {
            // Called on the downloader's thread: the dialog closes on the UI thread, whose closing
            // releases the presenter and with it the downloader, which cannot end itself.
            this.InvokeIfRequired(() => DialogResult = DialogResult.OK, true);
        }

        public void ShowInfo(int cameraCount, int frameCount, double totalMbToDownload)
        {
            _selectedFramesTxt.Text = frameCount.ToString();
            _cameraCountTxt.Text = cameraCount.ToString();
            // One decimal place: 12.34 is shown as 12.3 MB, with the decimal separator of the
            // current culture.
            _dataAmountTxt.Text = String.Format("{0:0.0} MB", totalMbToDownload);
        }

        public void UpdateProgress(int progressPercentage, int remainingTimeSeconds)
        {
            Link.RunBlocking(() => 
            {
                // The value must lie within the bar's Minimum to Maximum range, or the ProgressBar
                // setter throws ArgumentOutOfRangeException.
                _progressBar.Value = progressPercentage;
                // A zero or negative remaining time shows the unknown text instead of a time.
                _estDownloadTimeTxt.Text = remainingTimeSeconds > 0 ? 
                    FormatEstimatedTime(remainingTimeSeconds) : UiStrings.unknownStr;
            });
        }

        private static string FormatEstimatedTime(long remainingTimeSeconds)
        {
            var minSecFormat = EvraRen.Presenter.Base.Properties.PresenterBaseStrings.minSecFormat;
            // Splits seconds into minutes and seconds: 125 is passed as 2 and 5 to the format
            // string.
            return string.Format(minSecFormat, remainingTimeSeconds / 60, remainingTimeSeconds % 60);
        }
    }
}
