/*
 * Windows Forms dialog for browsing, creating, importing, deleting and editing graph presets, with
 * storage and the preset list handled by a lazily created presenter. Choosing a preset in the list
 * first offers to save edits to the previous one, then loads the new one into the editing
 * controls. Edits stay in the controls, a working series list and a cloned property object until
 * saved. A preset is rebuilt from them on demand and compared with the selected one to detect
 * changes. Reinitialize must run before any handler reaches Presenter.Value, and Link must be set
 * before the handlers that go through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using GraphData = EvraRen.Domain.DataTypes.GraphData;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Services;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Controls.Properties;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Dialogs
{
    public partial class GraphConfiguratorDialog : Form, IGraphConfiguratorView
    {
        /// <summary>
        /// Working copies of the selected preset's series, so adding or removing series leaves the
        /// preset untouched until saved; null until a non-null preset has been loaded.
        /// </summary>
        private List<GraphSeriesDefinition> _activeSelectedSeries;
        /// <summary>
        /// Preset currently loaded into the editor, or null; the reference that edits are compared
        /// against and saved over.
        /// </summary>
        private GraphPreset _selectedPreset;
        /// <summary>
        /// Null until Reinitialize runs; the presenter itself is built on the first access to
        /// Value.
        /// </summary>
        private Lazy<GraphConfiguratorPresenter> Presenter;

        /// <summary>
        /// Handlers are wired before anything else, and the file dialog opens in the custom presets
        /// folder and lists only files with the preset extension.
        /// </summary>
        public GraphConfiguratorDialog()
        {
            InitializeComponent();
            RegisterUIEvents();
            Icon = RegistrationManager.Instance.CurrentMapper.GraphIcon;
            AppFilePaths paths = new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
            _openFileDialog.InitialDirectory = paths.GraphCustomPresetsFolder;
            _openFileDialog.DefaultExt = paths.GraphPresetFileExtension;
            _openFileDialog.Filter = "Graph Preset file |*." + paths.GraphPresetFileExtension;
        }

        /// <summary>
        /// The cast goes by numeric value, so each DialogResult this dialog can return must have a
        /// matching EnhancedDialogResult value.
        /// </summary>
        public EnhancedDialogResult ShowModal()
        {
            return (EnhancedDialogResult)ShowDialog();
        }

        #region User Interface Methods

        /// <summary>
        /// Both unit boxes list every GraphPhysicalUnit value; rebinding a unit box raises
        /// SelectedValueChanged, which refills the matching category box.
        /// </summary>
        public void InitializeComboboxes()
        {
            // Register the available physical unit options.
            Link.RunEventHandler(() =>
            {
                _xAxisUnit.DataSource = System.Enum.GetValues(typeof(GraphData.GraphPhysicalUnit));
                _yAxisUnit.DataSource = System.Enum.GetValues(typeof(GraphData.GraphPhysicalUnit));
            });
        }

        /// <summary>
        /// An empty list locks the whole edit section; only UpdateSelectedPreset enables it again,
        /// once a preset is loaded.
        /// </summary>
        public void PopulateGraphPresetList(IReadOnlyList<GraphPreset> presets)
        {
            _activeGraphs.DataSource = presets;
            if (_activeGraphs.Items.Count == 0)
            {
                _editSectionTableLayout.Enabled = false;
            }
        }

        #endregion

        #region Dialog Events Methods

        private void RegisterUIEvents()
        {
            // KeyPreview lets the form see Escape before the focused control; setting DialogResult
            // closes the modal dialog, which goes through FormClosing and its save prompt.
            this.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    DialogResult = DialogResult.Cancel;
                }
            };

            _xAxisUnit.SelectedValueChanged += AxisUnit_SelectedValueChanged;
            _yAxisUnit.SelectedValueChanged += AxisUnit_SelectedValueChanged;
            _addSeriesBtn.Click += AddSeries_Click;
            _deleteSeriesBtn.Click += DeleteSeriesBtn_Click;
            _activeGraphs.SelectedIndexChanged += GraphPresetSelectionChanged;
            _graphName.TextChanged += ValidatePresetName;
            _deleteGraphBtn.Click += DeleteSelectedGraphPreset;
            _importGraphBtn.Click += ImportGraphPreset;
            _createNewGraphBtn.Click += CreateNewGraphPreset;
            FormClosing += GraphConfiguratorDialog_FormClosing;
        }

        /// <summary>
        /// The unit maps to a flags value, and the category box is refilled with each enum member
        /// contained in it; for flags A|B the list holds A and B, plus any zero-valued member,
        /// because HasFlag of zero is always true.
        /// </summary>
        private void AxisUnit_SelectedValueChanged(object sender, System.EventArgs e)
        {
            bool isXAxis = sender == _xAxisUnit;
            GraphData.GraphPhysicalUnit selectedValue = (GraphData.GraphPhysicalUnit) ((ComboBox) sender).SelectedItem;
            GraphData.GraphDataCategoryType availableCategories =
                GraphData.CategorizedGraphPhysicalUnit.PhysicalUnitToCategories[selectedValue];
            var availableValues =
                System.Enum.GetValues(typeof(GraphData.GraphDataCategoryType))
                    .OfType<GraphData.GraphDataCategoryType>()
                    .Where(item => availableCategories.HasFlag(item)).ToList();
            ComboBox axisVarable = isXAxis
                ? _xAxisCategory
                : _yAxisCategory;
            axisVarable.DataSource = availableValues;
        }

        /// <summary>
        /// Candidate series for each axis come from the current unit and category; cancelling the
        /// picker or choosing a series equal to one already present changes nothing. After a series
        /// is added, the axis selectors are locked so every series of the preset shares the same
        /// units and categories.
        /// </summary>
        private void AddSeries_Click(object sender, System.EventArgs e)
        {
            var availableValuesX = GetAvailableValues((GraphData.GraphPhysicalUnit) _xAxisUnit.SelectedItem,
                (GraphData.GraphDataCategoryType) _xAxisCategory.SelectedItem);
            var availableValuesY = GetAvailableValues((GraphData.GraphPhysicalUnit) _yAxisUnit.SelectedItem,
                (GraphData.GraphDataCategoryType) _yAxisCategory.SelectedItem);
            GraphSeriesDefinition newDefinition;
            using (SelectSeriesDialog selectSeriesDialog = new SelectSeriesDialog(availableValuesX, availableValuesY))
            {
                if (selectSeriesDialog.ShowDialog() == DialogResult.Cancel)
                {
                    return;
                }
                newDefinition = selectSeriesDialog.GetSeriesDefinition();
            }
            if (_activeSelectedSeries.Contains(newDefinition))
            {
                return;
            }
            _activeSelectedSeries.Add(newDefinition);
            _selectedSeries.DataSource = _activeSelectedSeries.Select(item => item.Clone()).ToList();
            IsUnitSelectorEnabled(false);
        }

        /// <summary>
        /// Appends a default-constructed identifier to the presenter's list as one more choice for
        /// the picker.
        /// </summary>
        private IReadOnlyList<GraphData.GraphDataSeriesIdentifier> GetAvailableValues(GraphData.GraphPhysicalUnit unit, GraphData.GraphDataCategoryType category)
        {
            var availableSeries = Presenter.Value.GetAvailableValues(unit, category);
            GraphData.GraphDataSeriesIdentifier emptySeries = new GraphData.GraphDataSeriesIdentifier();
            availableSeries.Add(emptySeries);
            return availableSeries;
        }

        /// <summary>
        /// All four axis selectors are always switched together.
        /// </summary>
        private void IsUnitSelectorEnabled(bool enalbed)
        {
            _xAxisUnit.Enabled = enalbed;
            _yAxisUnit.Enabled = enalbed;
            _xAxisCategory.Enabled = enalbed;
            _yAxisCategory.Enabled = enalbed;
        }

        /// <summary>
        /// SelectedIndex is -1 with no selection, which returns early; the list box is bound to
        /// clones in the same order as the working list, so its index addresses the same series.
        /// The axis selectors unlock only once the last series is removed.
        /// </summary>
        private void DeleteSeriesBtn_Click(object sender, System.EventArgs e)
        {
            int deletedElementIndex = _selectedSeries.SelectedIndex;
            if (deletedElementIndex < 0 || deletedElementIndex > _activeSelectedSeries.Count)
            {
                return;
            }
            _activeSelectedSeries.RemoveAt(deletedElementIndex);
            _selectedSeries.DataSource = _activeSelectedSeries.Select(item => item.Clone()).ToList();
            IsUnitSelectorEnabled(_activeSelectedSeries.Count == 0);
        }

        /// <summary>
        /// Pending edits are offered for saving before the new preset replaces the selection; the
        /// copy question is asked only when a preset is selected, and Yes copies its settings via
        /// AssignFrom while No gives a blank preset.
        /// </summary>
        private void CreateNewGraphPreset(object sender, System.EventArgs e)
        {
            PromptToSaveChanges();
            DialogResult result = _selectedPreset == null ? 
                DialogResult.No : 
                MessageBox.Show(UiStrings.copyGraphPreset, UiStrings.copyGraphPresetCaption, MessageBoxButtons.YesNo);

            GraphPreset newPreset = new GraphPreset();
            if (result == DialogResult.Yes)
            {
                newPreset.AssignFrom(_selectedPreset);
            }
            Presenter.Value.AddNewGraphPreset(newPreset);
            UpdateSelectedPreset(newPreset);
        }

        /// <summary>
        /// Cancelling the file dialog keeps the current selection, though the save prompt has
        /// already run.
        /// </summary>
        private void ImportGraphPreset(object sender, System.EventArgs e)
        {
            PromptToSaveChanges();
            if (_openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            GraphPreset newPreset = Presenter.Value.ImportGraphPreset(_openFileDialog.FileName);
            UpdateSelectedPreset(newPreset);
        }

        /// <summary>
        /// Nothing happens with no selection or a read-only preset. Example: with three presets and
        /// index 2 selected, a completed delete leaves a count of 2, so index 1 is selected; if the
        /// confirmation is declined the count stays 3 and the same preset is reselected; deleting
        /// the only preset gives -1 and a null selection.
        /// </summary>
        private void DeleteSelectedGraphPreset(object sender, System.EventArgs e)
        {
            if (_selectedPreset == null || _selectedPreset.IsReadOnly)
            {
                return;
            }
            int previousSelectedIndex = _activeGraphs.SelectedIndex;
            Presenter.Value.DeletePresetWithConfirmation(_selectedPreset);
            // Shift to the previous element if the last element is deleted.
            if (previousSelectedIndex == Presenter.Value.GraphPresets.Count)
            {
                --previousSelectedIndex;
            }
            UpdateSelectedPreset(previousSelectedIndex >= 0 ? Presenter.Value.GraphPresets[previousSelectedIndex] : null);
        }

        /// <summary>
        /// The prompt must come first because UpdateSelectedPreset overwrites the controls holding
        /// the unsaved edits.
        /// </summary>
        private void GraphPresetSelectionChanged(object sender, System.EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                PromptToSaveChanges();
                UpdateSelectedPreset(_activeGraphs.SelectedItem as GraphPreset);
            });
        }

        /// <summary>
        /// No prompt without changes. A read-only preset gets only a warning, while others get a
        /// Yes/No question; Yes, or OK from the warning, passes the original preset and the rebuilt
        /// one to the presenter.
        /// </summary>
        private void PromptToSaveChanges()
        {
            if (!IsPresetChanged())
            {
                return;
            }
            DialogResult shouldSave =
                _selectedPreset != null && _selectedPreset.IsReadOnly
                    ? MessageReporter.ShowWarnMessage(UiStrings.GraphConfiguratorDialog_ReadOnlyPresetModificationCannotBeSaved,
                        UIBaseResources.warningStr)
                    : MessageBox.Show(UiStrings.saveGraphConfiguratorChanges,
                        UiStrings.saveGraphConfiguratorCaption, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation);
            if (shouldSave == DialogResult.Yes || shouldSave == DialogResult.OK)
            {
                Presenter.Value.UpdateAndSaveChangesIfEditable(_selectedPreset,
                    GetEditedPreset());
            }
        }

        /// <summary>
        /// Change detection relies on GraphPreset.Equals between the rebuilt preset and the
        /// selected one; with no selection there is never a change.
        /// </summary>
        private bool IsPresetChanged()
        {
            return _selectedPreset != null && !GetEditedPreset().Equals(_selectedPreset);
        }

        /// <summary>
        /// The list is rebound to the presenter's current presets so additions and deletions show,
        /// before the selection is set. A null preset clears the selection but leaves the controls
        /// showing the previous values.
        /// </summary>
        private void UpdateSelectedPreset(GraphPreset preset)
        {
            Link.RunBlocking(() =>
            {
                _activeGraphs.DataSource = Presenter.Value.GraphPresets;
                _selectedPreset = preset;
                _activeGraphs.SelectedItem = _selectedPreset;
                if (_selectedPreset != null)
                {
                    // Series are cloned twice: the working list is independent of the preset, and
                    // the list box shows clones of the working list.
                    _activeSelectedSeries =
                        _selectedPreset.SeriesDefinitions.Select(item => item.Clone()).ToList();
                    _selectedSeries.DataSource = _activeSelectedSeries.Select(item => item.Clone()).ToList();
                    _graphName.Text = _selectedPreset.Name;
                    _xAxisUnit.SelectedItem = _selectedPreset.AxisXUnit;
                    _yAxisUnit.SelectedItem = _selectedPreset.AxisYUnit;
                    // Categories are set after units because setting a unit rebinds its category
                    // box, which would otherwise discard these values.
                    _xAxisCategory.SelectedItem = _selectedPreset.AxisXCategory;
                    _yAxisCategory.SelectedItem = _selectedPreset.AxisYCategory;
                    // A preset to edit: the section disabled while the list was empty opens again.
                    _editSectionTableLayout.Enabled = true;
                    _graphPresetOptionsTableLayout.Enabled = !_selectedPreset.IsReadOnly;
                    _deleteGraphBtn.Enabled = !_selectedPreset.IsReadOnly;
                    // The grid edits a clone of the properties, so the preset changes only when
                    // saved.
                    _graphAnnotationPg.SelectedObject = preset.Properties.Clone();
                    _graphAnnotationPg.CollapseAllGridItems();
                }
            });
        }

        /// <summary>
        /// Builds a new preset from the controls; Properties is the grid's own object and the
        /// series are the working list's objects, both taken by reference, not copied.
        /// </summary>
        private GraphPreset GetEditedPreset()
        {
            var preset = new GraphPreset
            {
                AxisXUnit = (GraphData.GraphPhysicalUnit)_xAxisUnit.SelectedItem,
                AxisYUnit = (GraphData.GraphPhysicalUnit)_yAxisUnit.SelectedItem,
                AxisXCategory = (GraphData.GraphDataCategoryType)_xAxisCategory.SelectedItem,
                AxisYCategory = (GraphData.GraphDataCategoryType)_yAxisCategory.SelectedItem,
                Name = _graphName.Text,
                Properties = (GraphProperties)_graphAnnotationPg.SelectedObject
            };
            preset.SeriesDefinitions.AddRange(_activeSelectedSeries);
            return preset;
        }

        /// <summary>
        /// An invalid name shows an error beside the name row and disables navigation, creation,
        /// import, deletion, closing, series and annotation editing, so the user cannot leave the
        /// preset while its name is invalid. The axis selectors come back only with a valid name
        /// and no series.
        /// </summary>
        private void ValidatePresetName(object sender, System.EventArgs e)
        {
            bool validPresetName = _graphName.Text.ReplaceInvalidCharacters().IsFileSystemValidName();
            string errorMessage = validPresetName
                ? string.Empty
                : string.Format(UiControlsStrings.nameChangedErrorStr, _graphName.Text);
            _errorProvider.SetError(_presetNameFlowLayout, errorMessage);
            _activeGraphs.Enabled = validPresetName;
            _createNewGraphBtn.Enabled = validPresetName;
            _deleteGraphBtn.Enabled = validPresetName;
            _importGraphBtn.Enabled = validPresetName;
            _closeBtn.Enabled = validPresetName;
            _addSeriesflowLayout.Enabled = validPresetName;
            _graphAnnotations.Enabled = validPresetName;
            IsUnitSelectorEnabled(validPresetName && _activeSelectedSeries.Count == 0);
            VetoWindowClose = !validPresetName;
        }

        /// <summary>
        /// With VetoWindowClose set, only the save prompt is skipped; this handler does not cancel
        /// the close itself.
        /// </summary>
        private void GraphConfiguratorDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (VetoWindowClose)
            {
                return;
            }
            PromptToSaveChanges();
        }
        #endregion

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        /// <summary>
        /// Must run before any handler that uses Presenter.Value.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<GraphConfiguratorPresenter>();
        }

        public void ReleaseResources()
        {
        }

        /// <summary>
        /// These explicit interface members forward to the matching Form members.
        /// </summary>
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
    }
}
