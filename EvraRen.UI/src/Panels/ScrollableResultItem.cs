using System;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// One series in the results strip: its colour box, a check box that shows or hides the series,
    /// its name (editable as an alias), its current value or error, and a button that opens the
    /// IO output settings.
    /// </summary>
    public class ScrollableResultItem : UserControl
    {
        private readonly Panel _box;
        private readonly CheckBox _shown;
        private readonly TextBox _title;
        private readonly Label _value;
        private readonly Button _ioBtn;
        private readonly ToolTip _toolTip;
        private string _titleText = string.Empty;
        /// <summary>
        /// Set while Shown is assigned from code, so the check box's CheckedChanged does not raise
        /// ShownChanged for a change the user did not make.
        /// </summary>
        private bool _updating;

        public event EventHandler<AliasChangedEventArgs> AliasChanged;
        public event EventHandler ShownChanged;
        public event EventHandler IoClick;

        public ScrollableResultItem()
        {
            _toolTip = new ToolTip();
            _box = new Panel { Size = new Size(12, 12), Location = new Point(3, 7), BorderStyle = BorderStyle.FixedSingle };
            _shown = new CheckBox { Location = new Point(18, 3), Size = new Size(18, 20), Checked = true };
            _title = new TextBox { Location = new Point(38, 3), Size = new Size(104, 20), BorderStyle = BorderStyle.None };
            _value = new Label { Location = new Point(3, 26), Size = new Size(110, 20), TextAlign = ContentAlignment.MiddleRight, Font = new Font(Font.FontFamily, 10f, FontStyle.Bold) };
            _ioBtn = new Button { Location = new Point(116, 25), Size = new Size(28, 22), Text = "IO", Font = new Font(Font.FontFamily, 6.5f) };
            Size = new Size(148, 50);
            Margin = new Padding(2);
            BorderStyle = BorderStyle.FixedSingle;
            Controls.AddRange(new Control[] { _box, _shown, _title, _value, _ioBtn });

            _shown.CheckedChanged += (s, e) =>
            {
                if (!_updating)
                    ShownChanged.SafeInvoke(this, EventArgs.Empty);
            };
            _ioBtn.Click += (s, e) => IoClick.SafeInvoke(this, EventArgs.Empty);
            // The typed alias is handed on when Return is pressed or the box loses focus; the box
            // shows the series name again until the renamed series comes back.
            _title.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return)
                {
                    CommitAlias();
                    // Keeps the Return key from reaching the box as a character once the alias is
                    // handed on.
                    e.SuppressKeyPress = true;
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    // Escape drops the typed text and shows the last title again; no event is
                    // raised.
                    _title.Text = _titleText;
                }
            };
            _title.Leave += (s, e) => CommitAlias();
        }

        public string Title
        {
            get { return _titleText; }
            set
            {
                // Null is kept as an empty string, so CommitAlias always compares against a
                // string.
                _titleText = value ?? string.Empty;
                _title.Text = _titleText;
            }
        }

        public string OriginalName
        {
            // The original name lives only in the title box's tooltip, so reading it returns
            // whatever tooltip text the box has.
            get { return _toolTip.GetToolTip(_title); }
            set { _toolTip.SetToolTip(_title, value); }
        }

        public bool Shown
        {
            get { return _shown.Checked; }
            set
            {
                _updating = true;
                _shown.Checked = value;
                _updating = false;
            }
        }

        public Color BoxColor
        {
            get { return _box.BackColor; }
            set { _box.BackColor = value; }
        }

        public void SetValue(double? value)
        {
            GraphParameters graphParams = SettingsLocator.Instance.GetSettings<PresentationSettings>().GraphParameters;
            _value.ForeColor = SystemColors.ControlText;
            // Both null and NaN show as "-". Other values use the same decimal and exponent
            // settings as the graph scale.
            _value.Text = value.HasValue && !double.IsNaN(value.Value)
                ? value.Value.FormatValue(graphParams.NumberOfDecimalPlacesInScale, graphParams.UseExactNumberOfDecimalPlacesInScale, graphParams.UseSuperExponentialFormat)
                : "-";
            // Removes any error message SetError left on the value label.
            _toolTip.SetToolTip(_value, null);
        }

        public void SetError(string errorMessage)
        {
            _value.ForeColor = Color.Red;
            // "#" only marks an error; the message itself can be read from the tooltip.
            _value.Text = "#";
            _toolTip.SetToolTip(_value, errorMessage);
        }

        public void SetIOTooltip(string[] serviceNames)
        {
            // Null removes the tooltip. An empty array leaves an empty tooltip and the default
            // colour; only a non-empty list turns the button green.
            _toolTip.SetToolTip(_ioBtn, serviceNames == null ? null : string.Join(Environment.NewLine, serviceNames));
            _ioBtn.BackColor = serviceNames != null && serviceNames.Length > 0 ? Color.LightGreen : SystemColors.Control;
        }

        public void SetButtonsEnabled(bool enabled)
        {
            _ioBtn.Enabled = enabled;
            // When disabled, the title cannot be edited, but the check box stays usable.
            _title.ReadOnly = !enabled;
        }

        private void CommitAlias()
        {
            // Return commits and then Leave commits again. The text has already been reset to the
            // title by then, so the second call raises nothing.
            string alias = _title.Text.Trim();
            _title.Text = _titleText;
            // An empty or whitespace-only alias, or one equal to the current title, is dropped
            // without an event.
            if (alias.Length != 0 && alias != _titleText)
                AliasChanged.SafeInvoke(this, new AliasChangedEventArgs(alias));
        }

        protected override void Dispose(bool disposing)
        {
            // The tooltip is not among Controls, so it is not disposed with them and must be
            // disposed here.
            if (disposing)
                _toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
