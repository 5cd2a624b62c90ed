/*
 * Lets the user give imported frames acquisition times from either a fixed frame rate or the
 * timestamps in a chosen project file. The constructor builds a frame-rate provider from the
 * numeric box, groups the two radio buttons and pairs each with the control it enables.
 * TimestampSource then returns the provider that matches the checked button. Browsing builds a
 * TimestampImportSource and compares its timestamp count with ImageCount, so ImageCount should be
 * set before the user browses.
 */
using System;
using System.Windows.Forms;
using EvraRen.Domain.Repository.Import;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Wizards.Controls
{
	public partial class TimestampFileSelector : UserControl
	{
		public TimestampFileSelector()
		{
			InitializeComponent();
		    _fpsTimestampSource = new FpsTimestampProvider((double) _fpsNum.Value);
		    _imageTimingRadioButtonGroup = new RadioButtonGroup(new RadioButton[] {_fpsRdBtn, _timestampFileRdBtn});
		    // Entry i must match radio button i in the group, because the selection handler
		    // enables only the control whose index equals SelectedIndex.
		    _imageTimingPropertyButtons = new Control[] {_fpsNum, _timestampPanel};
            RegisterUIEvents();
		}

		public ITimestampProvider TimestampSource
		{
			// Returns null while the file option is checked but no file has been accepted, or
			// after the last chosen file was rejected.
			get { return _fpsRdBtn.Checked ? _fpsTimestampSource : _legacyProjectDataSource; }
		}

	    public bool ImportSensorDataIfAvailable
	    {
	        get { return _includeSensorDataChb.Checked; }
	    }

	    public int ImageCount { get; set; }

		private void RegisterUIEvents()
		{
			_browseTimestampFile.Click += BrowseTimestampFile_Click;
			_imageTimingRadioButtonGroup.SelectedItemChanged += ImageTimingRadioButtonGroup_CheckedChanged;
			_fpsNum.ValueChanged += Fps_ValueChanged;
		    _cameraIndexNum.ValueChanged += CameraIndexNum_ValueChanged;
		}

        private void BrowseTimestampFile_Click(object sender, EventArgs e)
		{
			var resultPath = String.Empty;
			if (_inputTimestampFile.ShowDialog() == DialogResult.OK)
			{
				// Assigned even when the file is rejected, so a refused file drops any earlier
				// accepted source and the path label is emptied.
				_legacyProjectDataSource = CreateTimestampImportSource(_inputTimestampFile.FileName);
			    if (_legacyProjectDataSource != null)
			        resultPath = _inputTimestampFile.FileName;
			}
			_timestampFilePath.Text = resultPath;
		}


		private TimestampImportSource CreateTimestampImportSource(string timestampFilePath)
		{
			Cursor.Current = Cursors.WaitCursor;
			_errorProvider.SetError(_timestampFilePath, string.Empty);

		    // The camera index is read once here; later changes reach the source through
		    // CameraIndexNum_ValueChanged.
		    var result = new TimestampImportSource(timestampFilePath, (int) _cameraIndexNum.Value);
		    
		    var timestampCount = result.TimestampCount;
			if (timestampCount == 0)
			{
                MessageReporter.ShowWarnMessage(UiStrings.timestampsNotFound, UiStrings.timestampsNotFoundTitle);
                _errorProvider.SetError(_timestampFilePath, UiStrings.timestampsNotFound);
				result = null;
			}
			else if (timestampCount < ImageCount)
			{
				// Example: 90 timestamps for 100 images asks whether to go on; answering No
				// discards the source.
				var msg = String.Format(UiStrings.timestampsFound, timestampCount) + " " + UiStrings.frameCountExceedsTimestamps;

				var answer = MessageReporter.ShowYesNoQuestion(msg, UiStrings.timestampsFoundTitle);

				if (answer == DialogResult.No)
				{
					result = null;
				}
			}
			else if (timestampCount > ImageCount)
			{
				var msg = String.Format(UiStrings.timestampsFound, timestampCount) + " " + UiStrings.timestampsExceedFrameCount;

				var answer = MessageReporter.ShowYesNoQuestion(msg, UiStrings.timestampsFoundTitle);

				if (answer == DialogResult.No)
				{
				    result = null;
				}
			}
			else
			{
				// The inner Format inserts the count into the found message, and the outer Format
				// fills any placeholder in the appended text with the count again.
				MessageReporter.ShowInfoMessage(String.Format(String.Format(UiStrings.timestampsFound, timestampCount) + " " + UiStrings.timestampsMatchFrameCount, timestampCount), UiStrings.timestampsFoundTitle);
			}

		    // Enabled and pre-checked only when an accepted source has sensor data; otherwise the
		    // box is unchecked and disabled.
		    _includeSensorDataChb.Enabled = _includeSensorDataChb.Checked = result != null && result.SensorDataCount > 0;

		    return result;
		}

		private void ImageTimingRadioButtonGroup_CheckedChanged(object sender, EventArgs e)
		{
			for (var i = 0; i < _imageTimingPropertyButtons.Length; i++)
				_imageTimingPropertyButtons[i].Enabled = _imageTimingRadioButtonGroup.SelectedIndex == i;

			// Camera index and sensor options are shown only while the timestamp file option is
			// selected.
			_cameraIndexLbl.Visible = _cameraIndexNum.Visible = _cameraIndexLongLbl.Visible =
				_includeSensorDataLbl.Visible = _includeSensorDataChb.Visible =
					_imageTimingRadioButtonGroup.SelectedItem == _timestampFileRdBtn;
        }

        /// <summary>
        /// The cast holds because the constructor assigns a FpsTimestampProvider to this field and
        /// nothing else assigns it.
        /// </summary>
        private void Fps_ValueChanged(object sender, EventArgs e)
		{
			((FpsTimestampProvider) _fpsTimestampSource).ChangeFPS((double) _fpsNum.Value);
		}

        private void CameraIndexNum_ValueChanged(object sender, EventArgs e)
	    {
            if(_legacyProjectDataSource != null)
                _legacyProjectDataSource.SetPreferredSourceCameraIndex((int)_cameraIndexNum.Value);
        }
	}
}
