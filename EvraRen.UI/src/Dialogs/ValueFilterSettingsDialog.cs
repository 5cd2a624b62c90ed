/*
 * Lets the user configure a value filter: a name, a selector function, a time window size and a
 * chosen set of series identifiers. The constructor fills the function combo box and the
 * available-values list, then wires UI events. The Filter setter or EditFilter can preload an
 * existing filter. List moves go through SelectValues and DeselectValues, and each ends by
 * refreshing which buttons are enabled. Accept closes the dialog with OK only after
 * ValidateFilterName passes, and the caller then reads Filter to build a new ValueFilter from the
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Computation.Filtering;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Dialogs
{
    public partial class ValueFilterSettingsDialog : Form
    {
        /// <summary>
        /// The series originally offered; DeselectValues checks against it so only these items go
        /// back to the available list.
        /// </summary>
        private readonly GraphDataSeriesIdentifier[] _availableSeries;
        /// <summary>
        /// Names the filter may not use, copied into a list so the current filter's own name can be
        /// removed when editing.
        /// </summary>
        private readonly List<string> _takenNames;

        public ValueFilterSettingsDialog(string[] takenNames, GraphDataSeriesIdentifier[] availableSeries)
        {
            InitializeComponent();
            // In design mode the constructor returns before any data setup, so the form can be
            // shown without real arguments.
            if (FormExtensions.IsInDesignMode())
                return;
            
            _takenNames = takenNames.ToList();
            _availableSeries = availableSeries;

            // Splits the combined selector value into its individual flags; each flag becomes one
            // combo box entry.
            var functionSelectors = FlagEnumHelpers
                .EnumerateFlags((GraphDataSelectorType)174592, true)
                .ToArray();
            _functionCmb.DataSource = functionSelectors;
            _availableSeries.ForEach(item => _availableValuesList.Items.Add(item));

            RegisterUiEvents();
            UpdateControlsAvailability();
        }

        public ValueFilter Filter
        {
            get
            {
                var name = _nameTxt.Text;
                // The combo box is a DropDownList bound to selector values, so the selected item
                // is cast straight back to the enum.
                var function = (GraphDataSelectorType)_functionCmb.SelectedItem;
                var size = (double)_windowSizeNum.Value;
                var seriesIds = _selectedValuesList.Items.OfType<GraphDataSeriesIdentifier>().ToArray();

                return new ValueFilter(name, function, size, seriesIds);
            }

            set
            {
                // Dropping the edited filter's own name means keeping it unchanged does not raise
                // the "already taken" error.
                if (_takenNames.Contains(value.Name))
                    _takenNames.Remove(value.Name);

                _nameTxt.Text = value.Name;
                _functionCmb.SelectedItem = value.Function;
                _windowSizeNum.SetValueSafely((decimal)value.FilteredTimeWindowSize);

                // Items are added to whatever is already in the selected list; nothing is cleared
                // first.
                foreach (var id in value.SeriesIdentifiers)
                {
                    _selectedValuesList.Items.Add(id);
                    if (_availableValuesList.Items.Contains(id))
                        _availableValuesList.Items.Remove(id);
                }

                UpdateControlsAvailability();
            }
        }

        private void RegisterUiEvents()
        {
            _nameTxt.TextChanged += (s, e) => ValidateFilterName();
            _availableValuesList.SelectedIndexChanged += (s, e) => UpdateControlsAvailability();
            _selectedValuesList.SelectedIndexChanged += (s, e) => UpdateControlsAvailability();
            _availableValuesList.MouseDoubleClick += (s, e) => SelectValues();
            _selectedValuesList.MouseDoubleClick += (s, e) => DeselectValues();
            _selectBtn.Click += (s, e) => SelectValues();
            _deselectBtn.Click += (s, e) => DeselectValues();
            _addAllBtn.Click += AddAllBtn_Click;
            _removeAllBtn.Click += RemoveAllBtn_Click;
            _acceptBtn.Click += AcceptBtn_Click;
        }

        public void EditFilter(ValueFilter filter)
        {
            // Does the same loading as the Filter setter: frees the filter's own name, then fills
            // the controls and moves its series across.
            _takenNames.Remove(filter.Name);

            _nameTxt.Text = filter.Name;
            _functionCmb.SelectedItem = filter.Function;
            _windowSizeNum.SetValueSafely((decimal)filter.FilteredTimeWindowSize);
            foreach (var id in filter.SeriesIdentifiers)
            {
                _selectedValuesList.Items.Add(id);
                if (_availableValuesList.Items.Contains(id))
                    _availableValuesList.Items.Remove(id);
            }

            UpdateControlsAvailability();
        }

        private void SelectValues()
        {
            // iterate in reverse in order to retain indices of remaining selected items
            foreach (int index in _availableValuesList.SelectedIndices.Cast<int>().Reverse())
            {
                // With indices 1 and 3 selected, index 3 is removed first, so index 1 still points
                // at the same item when it is reached.
                if (index >= 0 && index < _availableValuesList.Items.Count)
                {
                    _selectedValuesList.Items.Add(_availableValuesList.Items[index]);
                    _availableValuesList.Items.RemoveAt(index);
                }
            }
            UpdateControlsAvailability();
        }

        private void DeselectValues()
        {
            // iterate in reverse in order to retain indices of remaining selected items
            foreach (int index in _selectedValuesList.SelectedIndices.Cast<int>().Reverse())
            {
                if (index >= 0 && index < _selectedValuesList.Items.Count)
                {
                    // A selected identifier that is not among the originally offered series is
                    // removed outright and does not reappear as available.
                    var removed = (GraphDataSeriesIdentifier)_selectedValuesList.Items[index];
                    // only return item to 'available' list if it originally came from there
                    if (_availableSeries.Contains(removed))
                        _availableValuesList.Items.Add(removed);

                    _selectedValuesList.Items.RemoveAt(index);
                }
            }
            UpdateControlsAvailability();
        }

        /// <summary>
        /// Checks run in order: blank name, exact case-sensitive match with a taken name, then
        /// file-system validity. Only the first failure is shown, and true is returned only when
        /// every check passes and the error is cleared.
        /// </summary>
        private bool ValidateFilterName()
        {
            string filterName = _nameTxt.Text;
            if (string.IsNullOrWhiteSpace(filterName))
                _errorProvider.SetError(_nameTxt, UiStrings.nameEmptyError);
            else if (_takenNames.Any(name => name == filterName))
                _errorProvider.SetError(_nameTxt,
                    string.Format(CultureInfo.CurrentCulture, UiStrings.nameAlreadyTakenError, filterName));
            else if (!filterName.IsFileSystemValidName())
                _errorProvider.SetError(_nameTxt,
                    string.Format(CultureInfo.CurrentCulture, EvraRen.UI.Controls.Properties.UiControlsStrings.nameChangedErrorStr,
                        filterName));
            else
            {
                _errorProvider.SetError(_nameTxt, string.Empty);
                return true;
            }
            return false;
        }

        private void UpdateControlsAvailability()
        {
            // SelectedItem is non-null whenever at least one entry is selected, so the buttons
            // enable for single or multiple selections.
            _selectBtn.Enabled = _availableValuesList.SelectedItem != null;
            _deselectBtn.Enabled = _selectedValuesList.SelectedItem != null;
            _addAllBtn.Enabled = _availableValuesList.Items.Count > 0;
            _removeAllBtn.Enabled = _selectedValuesList.Items.Count > 0;
        }

        private void AddAllBtn_Click(object sender, EventArgs e)
        {
            // Selecting every entry and reusing SelectValues keeps the move logic in one place.
            for (int i = 0; i < _availableValuesList.Items.Count; i++)
                _availableValuesList.SetSelected(i, true);
            SelectValues();
        }

        private void RemoveAllBtn_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < _selectedValuesList.Items.Count; i++)
                _selectedValuesList.SetSelected(i, true);
            DeselectValues();
        }

        private void AcceptBtn_Click(object sender, EventArgs e)
        {
            // When validation fails, DialogResult stays unset and the dialog remains open with the
            // error icon showing; setting OK closes a modally shown form.
            if (ValidateFilterName())
                DialogResult = DialogResult.OK;
        }
    }
}
