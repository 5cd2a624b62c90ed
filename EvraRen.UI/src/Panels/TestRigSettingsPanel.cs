using System.Drawing;
using System.Windows.Forms;
using EvraRen.Domain.Testers;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Edits one test rig preset: its name and, in a property grid, its specimen, general,
    /// preload, cycle and channel supervision parameters. The edits stay in a copy until the
    /// caller takes them with <see cref="GetEditedPreset"/>.
    /// </summary>
    public class TestRigSettingsPanel : UserControl
    {
        private readonly PropertyGrid _propertyGrid;
        private readonly ErrorProvider _errorProvider;
        private TestRigPreset _editedPreset = new TestRigPreset();

        public TestRigSettingsPanel()
        {
            PresetName = new TextBox { Dock = DockStyle.Fill };
            _propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, PropertySort = PropertySort.Categorized };
            _errorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 2 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.Controls.Add(new Label { Text = "Name", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(PresetName, 1, 0);
            table.Controls.Add(_propertyGrid, 0, 1);
            table.SetColumnSpan(_propertyGrid, 2);
            Controls.Add(table);
            Size = new Size(400, 400);
        }

        /// <summary>
        /// The name box; the presets dialog validates its text as the user types.
        /// </summary>
        public TextBox PresetName { get; private set; }

        /// <summary>
        /// Shows a copy of the preset for editing.
        /// </summary>
        public void LoadPresetSettings(TestRigPreset preset)
        {
            _editedPreset = (TestRigPreset)preset.Clone();
            PresetName.Text = _editedPreset.Name;
            _propertyGrid.SelectedObject = _editedPreset;
            PresetNameValidationSucceeded();
        }

        public void PresetNameValidationFailed(string message)
        {
            _errorProvider.SetError(PresetName, message);
        }

        public void PresetNameValidationSucceeded()
        {
            _errorProvider.SetError(PresetName, string.Empty);
        }

        /// <summary>
        /// The edited copy, named as the name box says.
        /// </summary>
        public TestRigPreset GetEditedPreset()
        {
            var preset = (TestRigPreset)_editedPreset.Clone();
            preset.Name = PresetName.Text;
            return preset;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _errorProvider.Dispose();
            base.Dispose(disposing);
        }
    }
}
