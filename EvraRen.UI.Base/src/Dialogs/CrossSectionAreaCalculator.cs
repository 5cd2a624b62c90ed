using System;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Utilities;

namespace EvraRen.UI.Base.Dialogs {
    /// <summary>
    /// Works out a specimen's cross-section area (mm²) from its section: a rectangle of width by
    /// thickness, or a circle of a diameter. OK takes the area shown.
    /// </summary>
    public class CrossSectionAreaCalculator : Form {
        private readonly RadioButton _rectangular = new RadioButton { Text = "Rectangle", Checked = true, AutoSize = true };
        private readonly RadioButton _circular = new RadioButton { Text = "Circle", AutoSize = true };
        private readonly NumericUpDown _width = CreateInput();
        private readonly NumericUpDown _thickness = CreateInput();
        private readonly Label _thicknessLabel = new Label { Text = "Thickness [mm]", AutoSize = true };
        private readonly Label _widthLabel = new Label { Text = "Width [mm]", AutoSize = true };
        private readonly Label _area = new Label { AutoSize = true };

        public CrossSectionAreaCalculator() {
            Text = "Cross-section area";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 170);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(90, 135) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(175, 135) };
            AcceptButton = ok;
            CancelButton = cancel;

            _rectangular.Location = new Point(12, 10);
            _circular.Location = new Point(130, 10);
            _widthLabel.Location = new Point(12, 44);
            _width.Location = new Point(130, 40);
            _thicknessLabel.Location = new Point(12, 74);
            _thickness.Location = new Point(130, 70);
            _area.Location = new Point(12, 106);
            Controls.AddRange(new Control[] { _rectangular, _circular, _widthLabel, _width, _thicknessLabel, _thickness, _area, ok, cancel });

            // Radio buttons in one container uncheck each other, so the rectangle's event also
            // covers choosing the circle.
            _rectangular.CheckedChanged += (s, e) => UpdateArea();
            _width.ValueChanged += (s, e) => UpdateArea();
            _thickness.ValueChanged += (s, e) => UpdateArea();
            // Sets the labels and area text before the first show.
            UpdateArea();
        }

        /// <summary>The area of the section, mm².</summary>
        public double CrossSectionArea {
            get {
                double width = (double)_width.Value;
                return _rectangular.Checked ? width * (double)_thickness.Value : Math.PI * width * width / 4;
            }
        }

        private void UpdateArea() {
            _widthLabel.Text = _rectangular.Checked ? "Width [mm]" : "Diameter [mm]";
            // Hidden for a circle; its value is kept for a switch back.
            _thicknessLabel.Visible = _thickness.Visible = _rectangular.Checked;
            _area.Text = "Area [mm²]: " + CrossSectionArea.ToStringInUI();
        }

        private static NumericUpDown CreateInput() {
            // 0 to 100000 mm with three decimals. Zero gives an area of 0, and the largest circle
            // is about 7.85e9 mm².
            return new NumericUpDown { DecimalPlaces = 3, Minimum = 0, Maximum = 100000, Value = 1, Width = 110 };
        }
    }
}
