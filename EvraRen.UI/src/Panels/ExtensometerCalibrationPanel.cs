using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Side panel of an extensometer calibration project: one row per batch with the displacement
    /// measured from the images (average and deviation) and the reference displacement the user
    /// enters; the scene and axis to calibrate; saving the calibration to a file or to the other
    /// projects of the folder.
    /// </summary>
    public class ExtensometerCalibrationPanel : UserControl, IExtensometerCalibrationView
    {
        /// <summary>
        /// These indices follow the order of Columns.Add below. Column 0 holds the batch number.
        /// </summary>
        private const int MeasuredColumn = 1;
        private const int DeviationColumn = 2;
        private const int ReferenceColumn = 3;

        private readonly ComboBox _sceneCmb;
        private readonly ComboBox _axisCmb;
        private readonly DataGridView _grid;
        private readonly Button _saveBtn;
        private readonly Button _saveAllBtn;
        private readonly SaveFileDialog _saveDialog;
        /// <summary>
        /// Measured average of each row, in row order; null where the batch gave no value.
        /// </summary>
        private readonly System.Collections.Generic.List<double?> _measured = new System.Collections.Generic.List<double?>();
        /// <summary>
        /// This is set while this code itself fills or selects in the grid and combo boxes. The
        /// event handlers then do not pass those changes on to the presenter.
        /// </summary>
        private bool _updating;

        private Lazy<ExtensometerCalibrationPresenter> Presenter;

        public ExtensometerCalibrationPanel()
        {
            _sceneCmb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            _axisCmb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                Height = 150
            };
            _grid.Columns.Add("batch", "#");
            _grid.Columns.Add("measured", "Measured [mm]");
            _grid.Columns.Add("deviation", "Deviation [mm]");
            _grid.Columns.Add("reference", "Reference [mm]");
            // Only the reference column can be edited.
            for (int i = 0; i < ReferenceColumn; i++)
                _grid.Columns[i].ReadOnly = true;
            _saveBtn = new Button { Text = "Save...", Dock = DockStyle.Fill, Enabled = false };
            _saveAllBtn = new Button { Text = "Save to all projects", Dock = DockStyle.Fill, Enabled = false };
            // The dialog is kept for the panel's life and disposed in ReleaseResources.
            _saveDialog = new SaveFileDialog { DefaultExt = "xml", Filter = "XML (*.xml)|*.xml" };

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.Controls.Add(new Label { Text = "Scene", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(_sceneCmb, 1, 0);
            table.Controls.Add(new Label { Text = "Axis", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(_axisCmb, 1, 1);
            table.Controls.Add(_grid, 0, 2);
            table.SetColumnSpan(_grid, 2);
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.Controls.Add(_saveBtn, 0, 3);
            table.Controls.Add(_saveAllBtn, 1, 3);
            Controls.Add(table);
            Height = 260;

            // In the designer no events are hooked up, since no Link or presenter exists there.
            if (FormExtensions.IsInDesignMode())
                return;

            RegisterUiEvents();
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
            Presenter = factory.CreatePresenter<ExtensometerCalibrationPresenter>();
        }

        public void ReleaseResources()
        {
            _saveDialog.Dispose();
        }

        #region IExtensometerCalibrationView

        public double?[] MeasuredDisplacements
        {
            // This returns a copy, so callers cannot change the list kept in step with the rows.
            get { return _measured.ToArray(); }
        }

        public MeasurementCalibrationAxis CalibrationAxis
        {
            get
            {
                // With nothing selected the axis is X. The index is cast to the axis, so items
                // must stay in the order X, Y, Z.
                return _axisCmb.SelectedIndex < 0 ? MeasurementCalibrationAxis.X : (MeasurementCalibrationAxis)_axisCmb.SelectedIndex;
            }
        }

        public void EnableCalibrationSaving()
        {
            Link.RunBlocking(() => _saveBtn.Enabled = _saveAllBtn.Enabled = true);
        }

        public void ReinitSceneComboBox(int sceneCount)
        {
            Link.RunBlocking(() =>
            {
                _updating = true;
                _sceneCmb.Items.Clear();
                for (int i = 0; i < sceneCount; i++)
                    _sceneCmb.Items.Add(string.Format(CultureInfo.CurrentCulture, "Scene {0}", i));
                // With no scenes nothing is selected, and the presenter hears nothing.
                if (sceneCount > 0)
                    _sceneCmb.SelectedIndex = 0;
                _updating = false;
            });
        }

        public void ResetAxisComboBox(bool zAxisAvailable, int selectedAxisIndex)
        {
            Link.RunBlocking(() =>
            {
                _updating = true;
                _axisCmb.Items.Clear();
                _axisCmb.Items.Add(MeasurementCalibrationAxis.X);
                _axisCmb.Items.Add(MeasurementCalibrationAxis.Y);
                if (zAxisAvailable)
                    _axisCmb.Items.Add(MeasurementCalibrationAxis.Z);
                // An index past the list falls back to X: index 2 with no Z axis gives 0.
                _axisCmb.SelectedIndex = selectedAxisIndex < _axisCmb.Items.Count ? selectedAxisIndex : 0;
                _updating = false;
            });
        }

        public void AddCalibrationData(MeasuredDisplacementInfo measuredDisplacementInfo)
        {
            // The first batch gets reference 0.0, and later batches start empty.
            Link.RunBlocking(() => AddRow(measuredDisplacementInfo, _grid.Rows.Count == 0 ? 0.0 : (double?)null));
        }

        public void SetCalibrationData(MeasuredDisplacementInfo[] measuredDisplacementInfos, double?[] calibrationDisplacements)
        {
            Link.RunBlocking(() =>
            {
                ClearRows();
                for (int i = 0; i < measuredDisplacementInfos.Length; i++)
                    AddRow(measuredDisplacementInfos[i], i < calibrationDisplacements.Length ? calibrationDisplacements[i] : null);
            });
        }

        public void ClearCalibrationData()
        {
            Link.RunBlocking(() =>
            {
                ClearRows();
                // Saving stays off until EnableCalibrationSaving is called again.
                _saveBtn.Enabled = _saveAllBtn.Enabled = false;
            });
        }

        public void SelectCalibrationDataIfAble(int rowIndex)
        {
            Link.RunBlocking(() =>
            {
                // An out-of-range index, including any index on an empty grid, changes nothing.
                if (rowIndex < 0 || rowIndex >= _grid.Rows.Count)
                    return;
                // Selecting from code does not seek. Only a user's choice reaches SeekIfPossible.
                _updating = true;
                _grid.ClearSelection();
                _grid.Rows[rowIndex].Selected = true;
                _updating = false;
            });
        }

        #endregion

        private void AddRow(MeasuredDisplacementInfo info, double? reference)
        {
            _updating = true;
            // The value is added together with the row, so _measured[i] always belongs to row i.
            _measured.Add(info.AverageDisplacementMm);
            // Rows.Count before the add is the 0-based batch number.
            _grid.Rows.Add(_grid.Rows.Count, Format(info.AverageDisplacementMm), Format(info.StandardDeviation), Format(reference));
            _updating = false;
        }

        private void ClearRows()
        {
            _updating = true;
            _measured.Clear();
            _grid.Rows.Clear();
            _updating = false;
        }

        private static string Format(double? value)
        {
            // This shows up to five decimals with trailing zeros dropped: 1.2300004 gives "1.23",
            // and null gives an empty cell.
            return value.HasValue ? value.Value.ToString("0.#####", CultureInfo.CurrentCulture) : string.Empty;
        }

        private void RegisterUiEvents()
        {
            _sceneCmb.SelectedIndexChanged += (s, e) =>
            {
                // Clearing the items sets the index to -1, which is not passed on.
                if (!_updating && _sceneCmb.SelectedIndex >= 0)
                    Link.RunEventHandler(() => Presenter.Value.SetSelectedSceneIndex(_sceneCmb.SelectedIndex));
            };

            _axisCmb.SelectedIndexChanged += (s, e) =>
            {
                if (!_updating && _axisCmb.SelectedIndex >= 0)
                    Link.RunEventHandler(() => Presenter.Value.SetSelectedAxisIndex(_axisCmb.SelectedIndex));
            };

            // An entered reference value goes to the presenter; text that is no number clears it.
            _grid.CellEndEdit += (s, e) =>
            {
                if (_updating || e.ColumnIndex != ReferenceColumn)
                    return;
                var cell = _grid.Rows[e.RowIndex].Cells[ReferenceColumn];
                double parsed;
                // The value is parsed in the current culture, and the cell is rewritten in the
                // shared format. Where the period is the decimal separator, "2.50" shows as "2.5".
                double? value = double.TryParse(Convert.ToString(cell.Value, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out parsed)
                    ? parsed : (double?)null;
                cell.Value = Format(value);
                // The row index is passed as the batch index.
                Link.RunEventHandler(() => Presenter.Value.UpdateCalibrationDisplacement(e.RowIndex, value));
            };

            // Choosing a row shows the frames of its batch.
            _grid.SelectionChanged += (s, e) =>
            {
                if (_updating || _grid.SelectedRows.Count == 0)
                    return;
                int batchIndex = _grid.SelectedRows[0].Index;
                Link.RunEventHandler(() => Presenter.Value.SeekIfPossible(batchIndex));
            };

            _saveBtn.Click += (s, e) => Link.RunEventHandler(() =>
            {
                // An invalid calibration stops here, before any file dialog opens.
                if (!Presenter.Value.CheckCurrentCalibrationValidity())
                    return;
                // The file dialog opens with the presenter's suggested name.
                _saveDialog.FileName = Presenter.Value.SuggestedCalibrationFileName;
                if (_saveDialog.ShowDialog(this) == DialogResult.OK)
                    Presenter.Value.SaveCalibrationToFile(_saveDialog.FileName);
            });

            _saveAllBtn.Click += (s, e) => Link.RunEventHandler(() =>
            {
                // The && means permission is asked only once the calibration is valid.
                if (Presenter.Value.CheckCurrentCalibrationValidity() && Presenter.Value.CheckPermissionToSaveCalibrationToAllProjects())
                    Presenter.Value.SaveCalibrationToAllProjects();
            });
        }
    }
}
