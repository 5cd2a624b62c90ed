using System;
using System.Windows.Forms;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Checked list of the members of a [Flags] enum. Checking a member sets its bits, unchecking
    /// clears them, and every item then shows whether all its bits are set; a zero member is
    /// checked only for the value zero.
    /// </summary>
    public class FlagCheckedListBox : CheckedListBox
    {
        private Type _enumType;
        private bool _isUpdatingCheckStates;

        public FlagCheckedListBox()
        {
            CheckOnClick = true;
        }

        /// <summary>
        /// The edited value. Setting it lists the members of its enum type.
        /// </summary>
        public Enum EnumValue
        {
            get { return (Enum)Enum.ToObject(_enumType, GetCurrentValue()); }
            set
            {
                Items.Clear();
                _enumType = value.GetType();
                foreach (Enum member in Enum.GetValues(_enumType))
                {
                    Items.Add(new FlagCheckedListBoxItem(Convert.ToInt32(member), member.GetDescription() ?? member.ToString()));
                }
                UpdateCheckedItems(Convert.ToInt32(value), -1);
            }
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);

            if (_isUpdatingCheckStates)
            {
                return;
            }

            var item = (FlagCheckedListBoxItem)Items[ice.Index];
            int value = GetCurrentValue();
            if (ice.NewValue == CheckState.Checked)
            {
                value = (item.Value == 0) ? 0 : value | item.Value;
            }
            else
            {
                value &= ~item.Value;
            }

            // The clicked item takes its new state from the event once this returns.
            UpdateCheckedItems(value, ice.Index);
            ice.NewValue = IsChecked(item, value) ? CheckState.Checked : CheckState.Unchecked;
        }

        private int GetCurrentValue()
        {
            int value = 0;
            foreach (FlagCheckedListBoxItem item in CheckedItems)
            {
                value |= item.Value;
            }
            return value;
        }

        private static bool IsChecked(FlagCheckedListBoxItem item, int value)
        {
            if (item.Value == 0)
            {
                return value == 0;
            }
            return (item.Value & value) == item.Value;
        }

        private void UpdateCheckedItems(int value, int skippedIndex)
        {
            _isUpdatingCheckStates = true;
            for (int i = 0; i < Items.Count; i++)
            {
                if (i != skippedIndex)
                {
                    SetItemChecked(i, IsChecked((FlagCheckedListBoxItem)Items[i], value));
                }
            }
            _isUpdatingCheckStates = false;
        }
    }
}
