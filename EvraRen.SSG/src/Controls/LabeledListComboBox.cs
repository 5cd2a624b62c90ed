using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvraRen.SSG.Controls
{
    /// <summary>
    /// A choice of the SW selection: its label (the control's Text) before a drop-down list of the
    /// choices. Items are shown through their type's converter, so an enum with
    /// DescriptionEnumConverter shows its members' [Description] texts.
    /// </summary>
    public class LabeledListComboBox : Control
    {
        private readonly Label _label = new Label { Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ComboBox _comboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };

        public LabeledListComboBox()
        {
            _comboBox.Format += ComboBox_Format;
            _comboBox.SelectedIndexChanged += (s, e) => SelectedIndexChanged?.Invoke(this, e);
            Controls.Add(_comboBox);
            Controls.Add(_label);
            Height = _comboBox.PreferredHeight + 6;
            Padding = new Padding(0, 3, 0, 3);
        }

        public event EventHandler SelectedIndexChanged;

        public List<object> DataSource
        {
            set { _comboBox.DataSource = value; }
        }

        public object SelectedItem
        {
            get { return _comboBox.SelectedItem; }
            set { _comboBox.SelectedItem = value; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            _label.Text = Text;
        }

        private static void ComboBox_Format(object sender, ListControlConvertEventArgs e)
        {
            e.Value = TypeDescriptor.GetConverter(e.ListItem).ConvertToString(e.ListItem);
        }
    }
}
