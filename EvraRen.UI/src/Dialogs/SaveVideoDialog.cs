/*
 * Modal form that collects the settings for saving a range of frames as a video: output file,
 * frame range, frame rate, frame step, a computed-frames-only flag and a backwards flag. The
 * presenter fills the controls through InitPlaybackParameters and InitRangeSelection, which run on
 * the UI via Link.RunBlocking, and it supplies GetSavedFrameCount. Control events go through
 * Link.RunEventHandler. A change to range, fps, step or the computed-only flag recomputes the
 * length in seconds, and editing the length recomputes fps. Reinitialize must run before any
 * handler touches Presenter.Value, and Link must be set before the init calls.
 */
using System;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Base.Dialogs;
using EvraRen.Presenter.Base.Dialogs.Views;
using EvraRen.UI.Controls;
using EvraRen.Utilities;

namespace EvraRen.UI.Dialogs
{
    public partial class SaveVideoDialog : Form, ISaveVideoDialogView
    {
        /// <summary>
        /// Created in Reinitialize from the factory, and used only through Value inside the event
        /// and update handlers.
        /// </summary>
        private Lazy<SaveVideoDialogPresenter> Presenter;

        public SaveVideoDialog()
        {
            InitializeComponent();
            // In the designer, no handlers are attached, so Link and Presenter are never touched
            // there.
            if (FormExtensions.IsInDesignMode())
            {
                return;
            }
            _chooseVideoFile.Click += ChooseVideoFile_Click;
            _selectedRangeSlider.RangeChanged += SelectedRangeSlider_RangeChanged;
            _selectedRangeSlider.ValueChanged += SelectedRangeSlider_ValueChanged;
            _setStartBtn.Click += SetStartBtn_Click;
            _setEndBtn.Click += SetEndBtn_Click;
            _fpsNum.ValueChanged += FpsNum_ValueChanged;
            _stepNum.ValueChanged += StepNum_ValueChanged;
            _onlyComputedFramesChb.CheckedChanged += OnlyComputedFramesChb_CheckedChanged;
            _lengthNum.ValueChanged += LengthNum_ValueChanged;
            _okBtn.Click += OkBtn_Click;
        }

        public SaveVideoInfo ModalData { get; set; }

        public EnhancedDialogResult ShowModal()
        {
            // The WinForms DialogResult is cast by value to EnhancedDialogResult.
            return (EnhancedDialogResult)ShowDialog();
        }

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<SaveVideoDialogPresenter>();
        }

        public void ReleaseResources()
        {
        }

        void IWindowView.Close()
        {
            Close();
        }

        void IWindowView.Hide()
        {
            Hide();
        }

        void IWindowView.Activate()
        {
            Activate();
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        private string VideoFilePath
        {
            get { return _videoFileTxt.Text; }
            set { _videoFileTxt.Text = value; }
        }

        private int RangeStart
        {
            get { return _selectedRangeSlider.RangeStart; }
            set { _selectedRangeSlider.RangeStart = value; }
        }

        private int RangeEnd
        {
            get { return _selectedRangeSlider.RangeEnd; }
            set { _selectedRangeSlider.RangeEnd = value; }
        }

        private double FPS
        {
            get { return (double) _fpsNum.Value; }
            set { _fpsNum.SetValueSafely((decimal) value); }
        }

        /// <summary>
        /// There is no setter, so the step keeps the designer value of 1 until the user changes it.
        /// </summary>
        private int FrameStep
        {
            get { return (int) _stepNum.Value; }
        }

        private bool OnlyComputedFrames
        {
            get { return _onlyComputedFramesChb.Checked; }
            set { _onlyComputedFramesChb.Checked = value; }
        }

        private bool RecordBackwards
        {
            get { return _recordBackwardsChb.Checked; }
            set { _recordBackwardsChb.Checked = value; }
        }

        public void InitPlaybackParameters(double fps, bool computedFramesOnly, bool computedDataAvailable)
        {
            Link.RunBlocking(() =>
            {
                FPS = fps;
                OnlyComputedFrames = computedFramesOnly;
                // The checkbox keeps its checked value even when it is disabled, so a true
                // computedFramesOnly still counts when no computed data exists.
                _onlyComputedFramesChb.Enabled = computedDataAvailable;
            });
        }

        public void InitRangeSelection(int frameCount, int currentFrame, int rangeStart, int rangeEnd, bool rangeBackwards)
        {
            Link.RunBlocking(() =>
            {
                // The slider runs from 0 to frameCount - 1, so 250 frames give positions 0 to 249.
                _selectedRangeSlider.Max = frameCount - 1;
                _selectedRangeSlider.Value = currentFrame;
                RangeStart = rangeStart;
                RangeEnd = rangeEnd;
                RecordBackwards = rangeBackwards;
            });
        }

        public void SuppressSaveFunction()
        {
            // Only the table of settings is disabled; OK and Cancel sit in the separate flow panel
            // and stay usable.
            Link.RunBlocking(() => { _tableLayoutPanel.Enabled = false; });
        }

        public void UpdateVideoLength()
        {
            Link.RunBlocking(() =>
            {
                // The length is rounded up to whole seconds. For example, 100 saved frames at 30
                // fps give 3.33, which becomes 4.
                int lengthSeconds = (int) Math.Ceiling(Presenter.Value.GetSavedFrameCount(RangeStart, RangeEnd, FrameStep, OnlyComputedFrames)/FPS);
                _lengthNum.SetValueSafely(lengthSeconds);
            });
        }

        private void ChooseVideoFile_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                // OK is enabled only here, after a file name has been picked.
                if (_saveVideoDialog.ShowDialog() == DialogResult.OK)
                {
                    VideoFilePath = _saveVideoDialog.FileName;
                    _okBtn.Enabled = true;
                }
            });
        }

        private void SelectedRangeSlider_RangeChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(UpdateVideoLength);
        }

        private void SelectedRangeSlider_ValueChanged(object sender, EventArgs e)
        {
            // Moving the position thumb asks the presenter to seek to that frame. The range ends
            // are moved only by the Set buttons or by dragging the range itself.
            Link.RunEventHandler(() => { Presenter.Value.SeekToFrame(_selectedRangeSlider.Value); });
        }

        private void SetStartBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() => { RangeStart = _selectedRangeSlider.Value; });
        }

        private void SetEndBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() => { RangeEnd = _selectedRangeSlider.Value; });
        }

        private void FpsNum_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(UpdateVideoLength);
        }

        private void StepNum_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(UpdateVideoLength);
        }

        private void OnlyComputedFramesChb_CheckedChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(UpdateVideoLength);
        }

        private void LengthNum_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                // This is the reverse of UpdateVideoLength. For example, 100 frames over 4 seconds
                // give 25 fps.
                double newFps = Presenter.Value.GetSavedFrameCount(RangeStart, RangeEnd, FrameStep, OnlyComputedFrames)/(double) _lengthNum.Value;
                // The fps box has a minimum of 1. A lower result, such as 3 frames over 5 seconds
                // giving 0.6, is not applied; the length is recomputed from the current fps
                // instead.
                if (newFps >= 1)
                {
                    _fpsNum.SetValueSafely((decimal) newFps);
                }
                else
                {
                    UpdateVideoLength();
                }
            });
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                // ModalData is filled before DialogResult is set, so the caller finds it ready
                // when ShowDialog returns OK.
                ModalData = new SaveVideoInfo(VideoFilePath, RangeStart, RangeEnd, FPS, FrameStep, OnlyComputedFrames, RecordBackwards);
                DialogResult = DialogResult.OK;
            });
        }
    }
}
