/*
 * Lets the user pick values by moving strings between a sorted available list and a sorted
 * selected list, using arrow buttons, double-clicks, add-all and remove-all. SetAvailableValues
 * loads the choices and GetSelectedValues reads the result. In single mode, a move is refused with
 * a warning while the selected list already holds an item, so the user has to move that item back
 * first.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Properties;

#endregion

namespace EvraRen.UI.Panels
{
    public partial class SelectExportedDataPanel : UserControl
    {
        /// <summary>
        /// False means single mode, matching the list boxes' default SelectionMode.One until
        /// EnableMultiSelect is called.
        /// </summary>
        private bool _multiSelectEnabled = false;

        public SelectExportedDataPanel()
        {
            InitializeComponent();
            RegisterUIEvents();
        }

        /// <summary>
        /// Switching back to single mode leaves in place any items already in the selected list.
        /// </summary>
        public void EnableMultiSelect(bool enabled)
        {
            _multiSelectEnabled = enabled;
            _availableValues.SelectionMode = enabled ? SelectionMode.MultiExtended : SelectionMode.One;
            _selectedValues.SelectionMode = enabled ? SelectionMode.MultiExtended : SelectionMode.One;
        }

        public void SetAvailableValues(IReadOnlyList<string> availableValues)
        {
            // Clearing both lists first means a reload discards any earlier selection.
            _availableValues.Items.Clear();
            _selectedValues.Items.Clear();
            foreach (var channelName in availableValues)
                _availableValues.Items.Add(channelName);

            if (availableValues.Count == 1) // auto select when there is only one option
            {
                _selectedValues.Items.Add(availableValues[0]);
                _availableValues.Items.Remove(availableValues[0]);
            }
        }

        /// <summary>
        /// Returns a new list copied from the selected list, in its sorted display order.
        /// </summary>
        public IReadOnlyList<string> GetSelectedValues()
        {
            return _selectedValues.Items.Cast<string>().ToList();
        }

        private void RegisterUIEvents()
        {
            _selectButton.Click += SelectButton_Click;
            _unselectButton.Click += UnselectButton_Click;
            _selectedValues.MouseDoubleClick += SelectedValues_MouseDoubleClick;
            _availableValues.MouseDoubleClick += AvailableValues_MouseDoubleClick;
            _addAllAvailable.Click += AddAllAvailable_Click;
            _removeAllSelected.Click += RemoveAllSelected_Click;
        }

        private void AvailableValues_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            SelectValues();
        }

        private void SelectedValues_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            UnselectValues();
        }

        private void SelectButton_Click(object sender, EventArgs e)
        {
            SelectValues();
        }

        private void UnselectButton_Click(object sender, EventArgs e)
        {
            UnselectValues();
        }

        /// <summary>
        /// Marks every item and reuses UnselectValues, so every item goes back to the available
        /// list.
        /// </summary>
        private void RemoveAllSelected_Click(object sender, EventArgs e)
        {
            for (var i = 0; i < _selectedValues.Items.Count; i++)
                _selectedValues.SetSelected(i, true);

            UnselectValues();
        }

        /// <summary>
        /// In single mode each SetSelected replaces the previous selection, so only the last item
        /// stays selected and at most one value moves.
        /// </summary>
        private void AddAllAvailable_Click(object sender, EventArgs e)
        {
            for (var i = 0; i < _availableValues.Items.Count; i++)
                _availableValues.SetSelected(i, true);

            SelectValues();
        }

        private void SelectValues()
        {
            if (!_multiSelectEnabled && _selectedValues.Items.Count != 0)
            {
                MessageReporter.ShowWarnMessage(
                    UiStrings.exportSingleItemSelectionWarning, 
                    UIBaseResources.warningStr
                );
                return;
            }

            // Cast is lazy, but Reverse buffers every index before the first removal, so the loop
            // works on a snapshot rather than on the live SelectedIndices. Highest-first keeps the
            // lower indices valid: with a, b, c, d and b, d selected, d at 3 goes first, then b at
            // 1. Front to back, removing b would shift d, and index 3 would then be out of range.
            var indices = _availableValues.SelectedIndices.Cast<int>();

            foreach (var i in indices.Reverse()) // it is important both in this order as we remove items
            {
                if (i < 0 || i >= _availableValues.Items.Count) continue;

                _selectedValues.Items.Add(_availableValues.Items[i]);
                _availableValues.Items.RemoveAt(i);
            }
        }

        private void UnselectValues()
        {
            // Mirrors SelectValues in the other direction, without the single-mode check.
            var indices = _selectedValues.SelectedIndices.Cast<int>();

            foreach (var i in indices.Reverse()) // it is important both in this order as we remove items
            {
                if (i < 0 || i >= _selectedValues.Items.Count) continue;

                _availableValues.Items.Add(_selectedValues.Items[i]);
                _selectedValues.Items.RemoveAt(i);
            }
        }
    }
}
