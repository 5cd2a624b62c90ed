/*
 * Manages test rig presets held by a TestRigPresetManager, with the settings panel showing the
 * active preset. The user can create, import, delete and switch presets. Every switch ends in
 * UpdateActivePreset, which rebinds the list and reloads the panel. Creating, importing, switching
 * and closing first run PromptToSaveChanges so panel edits can be kept. Create, import and close
 * also require a valid name, and an invalid name disables the list, so the user cannot switch away
 * from a badly named preset. _updateInProgress keeps the list's own selection events from
 * re-entering while it is rebound.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Testers;
using EvraRen.LicenseManager;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using EvraRen.UI.Properties;
using EvraRen.UI.Controls.Properties;

namespace EvraRen.UI.Dialogs
{
    public partial class TestRigPresetsDialog : Form
    {
        private readonly TestRigPresetManager PresetManager;
        /// <summary>
        /// True only while UpdateActivePreset rebinds the list, so the selection handler can ignore
        /// the events that rebinding causes.
        /// </summary>
        private bool _updateInProgress;

        public TestRigPresetsDialog(
            TestRigPresetManager presetManager,
            AppFilePaths appFilePaths)
        {
            InitializeComponent();

            if (this.IsInDesignMode()) { return; }
                       
            Icon = RegistrationManager.Instance.CurrentMapper.MainWindowIcon;

            _openFileDialog.InitialDirectory = appFilePaths.PresetsFolder;
            _openFileDialog.DefaultExt = appFilePaths.PresetsFileExtension;
            _openFileDialog.Filter = "Preset file |*." + appFilePaths.PresetsFileExtension;

            PresetManager = presetManager;

            // Runs before RegisterUIEvents, so this first load fires none of this dialog's
            // handlers.
            UpdateActivePreset(PresetManager.ActivePreset);
            
            RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            _createBtn.Click += CreateBtn_Click;
            _importBtn.Click += ImportBtn_Click;
            _deleteBtn.Click += DeleteBtn_Click;
            _presetsList.SelectedIndexChanged += PresetsList_SelectedIndexChanged;
            _testRigSettingsPanel.PresetName.TextChanged += PresetName_TextChanged;

            FormClosing += TestRigPresetsDialog_FormClosing;
        }

        private void UpdateActivePreset(TestRigPreset activePreset)
        {
            // Setting DataSource and SelectedItem raise SelectedIndexChanged. Without this flag,
            // that handler would prompt to save and call back into this method.
            _updateInProgress = true;

            PresetManager.ActivePreset = activePreset;

            _presetsList.DataSource = PresetManager.Presets;
            _presetsList.SelectedItem = activePreset;
            _testRigSettingsPanel.LoadPresetSettings(activePreset);

            _updateInProgress = false;
        }

        private bool ValidatePresetName()
        {
            var name = _testRigSettingsPanel.PresetName.Text;

            // The checks run in order and stop at the first failure: first uniqueness, then
            // validity as a file-system name. Each failure shows its own message on the panel.
            if (!PresetManager.HasUniqueName(name, PresetManager.ActivePreset))
            {
                _testRigSettingsPanel.PresetNameValidationFailed(UiStrings.presetNameAlreadyExists);         
                return false;
            }

            if (!name.IsFileSystemValidName())
            {
                var invalidNameMessage = String.Format(UiControlsStrings.nameChangedErrorStr, name);
                _testRigSettingsPanel.PresetNameValidationFailed(invalidNameMessage);
                return false;
            }

            _testRigSettingsPanel.PresetNameValidationSucceeded();
            return true;
        }

        private void PromptToSaveChanges()
        {
            // Only a difference between the panel's edited copy and the active preset prompts the
            // user, and only Yes saves it. After No, the callers load another preset into the
            // panel or close, so the edits are dropped.
            var editedPreset = _testRigSettingsPanel.GetEditedPreset();

            if (!editedPreset.Equals(PresetManager.ActivePreset) 
                && MessageBox.Show(UiStrings.savePresetSettings, 
                    UiStrings.savePresetCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
                        == DialogResult.Yes)
            {
                PresetManager.UpdateAndSaveTestRigPreset(PresetManager.ActivePreset, editedPreset);
            }
        }

        private void CreateBtn_Click(object sender, EventArgs e)
        {
            // An invalid name blocks creation before any prompt.
            if (!ValidatePresetName()) { return; }

            PromptToSaveChanges();

            TestRigPreset newPreset;

            if (MessageBox.Show(UiStrings.copyPresetSettings, UiStrings.copyPresetCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {      
                // Clones the manager's active preset, not the panel's edited copy.
                newPreset = (TestRigPreset)PresetManager.ActivePreset.Clone();   
            }
            else
            {
                newPreset = new TestRigPreset();
            }

            PresetManager.AddTestRigPreset(newPreset);
            UpdateActivePreset(newPreset);
        }

        private void ImportBtn_Click(object sender, EventArgs e)
        {
            if (!ValidatePresetName()) { return; }

            if (_openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // A null result means the file could not be loaded. The save prompt comes only
                // after a successful load, so a failed import leaves the active preset and the
                // panel unchanged.
                var newPreset = PresetManager.LoadFromFile(_openFileDialog.FileName);
                if (newPreset == null)
                {
                    MessageBox.Show(UiStrings.importTestRigPresetFailed);
                    return;
                }

                PromptToSaveChanges();

                PresetManager.AddTestRigPreset(newPreset);

                UpdateActivePreset(newPreset);
            }
        }

        private void DeleteBtn_Click(object sender, EventArgs e)
        {
            // The last remaining preset cannot be deleted.
            if (PresetManager.Presets.Count <= 1) 
            { return; }

            if (MessageBox.Show(UiStrings.deleteTestRigPreset + " " + PresetManager.ActivePreset.Name + " ?", 
                UiStrings.deleteTestRigPresetCaption, MessageBoxButtons.YesNo) == DialogResult.No)
            { return; }

            var presetToDelete = PresetManager.ActivePreset;

            // The index is taken before deletion, so the following preset moves into it. If there
            // were 3 presets and the one at index 2 is deleted, 2 presets remain; index 2 equals
            // the new count and becomes 1, the new last item.
            int nextActiveIndex = _presetsList.Items.IndexOf(presetToDelete);
            _testRigSettingsPanel.PresetName.Text = presetToDelete.Name;
            PresetManager.DeleteTestRigPreset(presetToDelete);

            if (nextActiveIndex == PresetManager.Presets.Count) 
            { nextActiveIndex = PresetManager.Presets.Count - 1; }

            UpdateActivePreset(PresetManager.Presets[nextActiveIndex]);
        }

        private void PresetsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_updateInProgress)
            { return; }

            // SelectedIndex is -1 when nothing is selected.
            if (_presetsList.SelectedIndex != -1)
            {
                var presetToSelect = _presetsList.SelectedItem as TestRigPreset;
                if (presetToSelect != null)
                {
                    PromptToSaveChanges();
                    UpdateActivePreset(presetToSelect);
                }
            }
        }

        private void PresetName_TextChanged(object sender, EventArgs e)
        {
            // The list stays disabled while the name is invalid, so the selection handler, which
            // does no name check, cannot switch presets.
            _presetsList.Enabled = ValidatePresetName();
        }

        private void TestRigPresetsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!ValidatePresetName())
            {
                // Keeps the dialog open until the name is valid.
                e.Cancel = true;
                return;
            }

            PromptToSaveChanges();
        }
    }
}
