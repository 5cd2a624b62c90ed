using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// The calibration grid: its type, size, spacing, detection method and radial distortions,
    /// or read from a QR code on the shown frame. OK needs the spacing.
    /// </summary>
    public class CalibrationParametersDialog : Form, ICalibrationParametersView
    {
        private readonly ComboBox _gridType = Choices<CalibrationGridType>();
        /// <summary>
        /// Width and height run from the parameters' minimums up to 100.
        /// </summary>
        private readonly NumericUpDown _gridWidth = Number(CalibrationParameters.MinimumWidth, 100);
        private readonly NumericUpDown _gridHeight = Number(CalibrationParameters.MinimumHeight, 100);
        private readonly TextBox _unitDistanceMm = new TextBox();
        private readonly ComboBox _detectionMethod = Choices<CalibrationGridDetectionMethod>();
        private readonly NumericUpDown _radialDistortions = Number(CalibrationParameters.MinimumRadialDistortion, CalibrationParameters.MaximumRadialDistortion);
        private readonly Label _qrResult = new Label { ForeColor = Color.Red };
        private readonly ErrorProvider _errorProvider = new ErrorProvider();
        /// <summary>
        /// Must be set through ModalData before OK, which clones it.
        /// </summary>
        private CalibrationParameters _modalData;

        public CalibrationParametersDialog()
        {
            var resources = new ComponentResourceManager(typeof(CalibrationParametersDialog));
            resources.ApplyResources(_gridType, "_gridType");
            resources.ApplyResources(_gridWidth, "_gridWidth");
            resources.ApplyResources(_gridHeight, "_gridHeight");
            resources.ApplyResources(_unitDistanceMm, "_unitDistanceMm");
            resources.ApplyResources(_detectionMethod, "_detectionMethod");
            resources.ApplyResources(_radialDistortions, "_radialDistortions");
            resources.ApplyResources(_qrResult, "_qrResult");
            var detectQr = new Button();
            resources.ApplyResources(detectQr, "_detectQrBtn");
            var ok = new Button();
            resources.ApplyResources(ok, "_okBtn");
            var cancel = new Button { DialogResult = DialogResult.Cancel };
            resources.ApplyResources(cancel, "_cancelBtn");

            var table = new TableLayoutPanel { ColumnCount = 3 };
            resources.ApplyResources(table, "tableLayoutPanel1");
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            AddRow(table, "GridType", _gridType, resources, "_gridTypeLbl");
            AddRow(table, "GridWidth", _gridWidth, resources, "_gridWidthLbl");
            AddRow(table, "GridHeight", _gridHeight, resources, "_gridHeightLbl");
            AddRow(table, "GridNullableUnitDistanceMm", _unitDistanceMm, resources, "_unitDistanceMmLbl");
            AddRow(table, "DetectionMethod", _detectionMethod, resources, "_detectionMethodLbl");
            AddRow(table, "RadialDistortions", _radialDistortions, resources, "_radialDistortionsLbl");
            table.Controls.Add(detectQr, 0, table.RowCount);
            // The post-increment puts the detect button and its result in one row, then moves to
            // the next.
            table.Controls.Add(_qrResult, 1, table.RowCount++);
            table.SetColumnSpan(_qrResult, 2);
            table.Controls.Add(ok, 1, table.RowCount);
            // OK and Cancel share the last row.
            table.Controls.Add(cancel, 2, table.RowCount++);
            Controls.Add(table);

            AcceptButton = ok;
            CancelButton = cancel;
            Text = TypeDescriptor.GetProperties(typeof(ComputationSettings))["CalibrationParameters"].DisplayName;
            resources.ApplyResources(this, "$this");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;

            // Raised through the link's event runner.
            detectQr.Click += (s, e) => Link.RunEventHandler(() => DetectQRButtonClicked.SafeInvoke(this, EventArgs.Empty));
            ok.Click += (s, e) =>
            {
                double distance;
                // Parsed in the current culture, as ModalData writes it. An empty text, or a value
                // that does not parse or is negative, keeps the dialog open; zero passes.
                if (!double.TryParse(_unitDistanceMm.Text, out distance) || distance < 0)
                {
                    _errorProvider.SetError(_unitDistanceMm, UIBaseResources.fillRequiredField);
                    return;
                }
                // The clone keeps fields the dialog does not show and leaves the object handed in
                // untouched.
                var data = (CalibrationParameters)_modalData.Clone();
                data.GridType = (CalibrationGridType)_gridType.SelectedItem;
                data.GridWidth = (int)_gridWidth.Value;
                data.GridHeight = (int)_gridHeight.Value;
                data.GridNullableUnitDistanceMm = distance;
                data.DetectionMethod = (CalibrationGridDetectionMethod)_detectionMethod.SelectedItem;
                data.RadialDistortions = (int)_radialDistortions.Value;
                _modalData = data;
                // The OK button has no DialogResult of its own, so only valid input closes the
                // dialog.
                DialogResult = DialogResult.OK;
            };
        }

        private static ComboBox Choices<T>()
        {
            var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            // Obsolete enum values are left out of the choices.
            box.Items.AddRange(Enum.GetValues(typeof(T)).Cast<Enum>().Where(item => !item.IsEnumObsolete()).Cast<object>().ToArray());
            return box;
        }

        private static NumericUpDown Number(int minimum, int maximum)
        {
            return new NumericUpDown { Minimum = minimum, Maximum = maximum };
        }

        /// <summary>A row: the property's display name and its control.</summary>
        private static void AddRow(TableLayoutPanel table, string property, Control control, ComponentResourceManager resources, string labelName)
        {
            // The name must be a property of CalibrationParameters, or the descriptor lookup is
            // null.
            var label = new Label { Text = TypeDescriptor.GetProperties(typeof(CalibrationParameters))[property].DisplayName };
            resources.ApplyResources(label, labelName);
            table.Controls.Add(label, 0, table.RowCount);
            table.Controls.Add(control, 1, table.RowCount++);
            table.SetColumnSpan(control, 2);
        }

        #region ICalibrationParametersView

        public CalibrationParameters ModalData
        {
            get { return _modalData; }
            set
            {
                _modalData = value;
                // Values must lie within the controls' ranges, since a NumericUpDown throws on a
                // value outside them.
                _gridType.SelectedItem = value.GridType;
                _gridWidth.Value = value.GridWidth;
                _gridHeight.Value = value.GridHeight;
                // A missing spacing leaves the box empty, and OK then refuses until it is filled
                // in.
                _unitDistanceMm.Text = value.GridNullableUnitDistanceMm.HasValue ? value.GridNullableUnitDistanceMm.Value.ToString() : "";
                _detectionMethod.SelectedItem = value.DetectionMethod;
                _radialDistortions.Value = value.RadialDistortions;
                // Clears any error left from an earlier refusal.
                _errorProvider.Clear();
            }
        }

        public event EventHandler DetectQRButtonClicked;

        public void ReportQRDetectionResult(bool success)
        {
            // An empty text on success clears an earlier failure message.
            _qrResult.Text = success ? "" : UiStrings.parametersNotDetected;
        }

        public EnhancedDialogResult ShowModal()
        {
            // The DialogResult's number is taken as the EnhancedDialogResult.
            return (EnhancedDialogResult)ShowDialog();
        }

        #endregion

        #region IWindowView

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

        #endregion
    }
}
