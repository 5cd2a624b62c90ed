using System;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SpinnakerNET.GUI.WinFormControls
{
    /// <summary>The property grid's drop-down for a command: Execute or Cancel.</summary>
    internal class frmCommand : UserControl
    {
        internal IWindowsFormsEditorService _wfes;

        public frmCommand()
        {
            // Starts as cancelled, so closing the drop-down any way other than Execute (Cancel, or
            // clicking away) leaves Cancelled true.
            Cancelled = true;
            Height = 30;
            Button execute = new Button { Text = "Execute", Dock = DockStyle.Left };
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Right };
            execute.Click += (s, e) => Close(false);
            cancel.Click += (s, e) => Close(true);
            Controls.Add(execute);
            Controls.Add(cancel);
        }

        public bool Cancelled { get; private set; }

        /// <summary>True once the user chose Execute.</summary>
        public bool CanExecute { get { return !Cancelled; } }

        private void Close(bool cancelled)
        {
            Cancelled = cancelled;
            // Without an editor service the click only records the choice and nothing closes.
            if (_wfes != null)
            {
                _wfes.CloseDropDown();
            }
        }
    }

    /// <summary>
    /// The property grid's drop-down for a number: a track bar and a text box kept in step; Enter
    /// or OK takes the value, Escape cancels.
    /// </summary>
    internal class frmFloat : UserControl
    {
        internal IWindowsFormsEditorService _wfes;
        internal TrackBar trackBar1 = new TrackBar { Dock = DockStyle.Top };
        internal TextBox txt_value = new TextBox { Width = 80 };
        internal Label lbl_unit = new Label { AutoSize = true };
        private float _barValue;

        public frmFloat()
        {
            // Only OK or Enter clears this, so a drop-down closed by clicking away counts as
            // cancelled.
            Cancelled = true;
            // With the default of 1, BarValue never snaps.
            Increment = 1;
            Height = 75;
            Button ok = new Button { Text = "OK", AutoSize = true };
            FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            row.Controls.Add(txt_value);
            row.Controls.Add(lbl_unit);
            row.Controls.Add(ok);
            Controls.Add(row);
            Controls.Add(trackBar1);
            trackBar1.Scroll += (s, e) => BarValue = trackBar1.Value;
            ok.Click += (s, e) => Close(false);
            txt_value.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    Close(false);
                else if (e.KeyCode == Keys.Escape)
                    Close(true);
            };
        }

        public int Min { get; set; }
        public int Max { get; set; }
        public int Increment { get; set; }
        public NodeType INodeType { get; set; }
        public bool Cancelled { get; private set; }

        /// <summary>The value shown; an integer node's value snaps to its increment from Min.</summary>
        public float BarValue
        {
            get { return _barValue; }
            set
            {
                _barValue = value;
                // Float nodes, and integer nodes with an increment of 1 or less, keep the value as
                // given.
                if (INodeType == NodeType.IIntegerNode && Increment > 1)
                {
                    // Rounds to the nearest step and sends ties to the even step: Min 3, Increment
                    // 4, value 9 gives (9 - 3) / 4 = 1.5, which rounds to 2, so the value is 3 + 2
                    // * 4 = 11.
                    _barValue = Min + (float)Math.Round((value - Min) / Increment) * Increment;
                }
                // Shown in the current culture, so the decimal separator follows the user's
                // settings.
                txt_value.Text = _barValue.ToString(CultureInfo.CurrentCulture);
            }
        }

        private void Close(bool cancelled)
        {
            Cancelled = cancelled;
            if (_wfes != null)
            {
                _wfes.CloseDropDown();
            }
        }
    }
}
