using System;
using System.Windows.Forms;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Group of 2 or more radio buttons. It keeps track of which radio button of the group was last clicked or changed
    /// and raises an event whenever the selected option changes.
    /// </summary>
    public class RadioButtonGroup
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="buttons">List of radio buttons.</param>
        public RadioButtonGroup(params RadioButton[] buttons)
        {
            _buttons = buttons;
            // Starts at -1 so that the first button to report in always counts as a change.
            SelectedIndex = -1;

            // attach handlers
            foreach (var btn in _buttons)
            {
                btn.Click += Button_Click;
                // Both Click and CheckedChanged go to the same handler, so one click can call it
                // twice; the index test below raises the event only once.
                btn.CheckedChanged += Button_Click;
            }
        }

        /// <summary>
        /// Raised when selected item is changed.
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Buttons in this group.
        /// </summary>
        public RadioButton[] Buttons
        {
            get { return _buttons; }
        }

        /// <summary>
        /// Currently selected item, or null if nothing is selected.
        /// </summary>
        public RadioButton SelectedItem
        {
            // Read from the live Checked states, so it can differ from SelectedIndex, which only
            // tracks the last button that raised an event.
            get { return _buttons.FirstOrDefault(item => item.Checked); }
        }

        /// <summary>
        /// Index of currently selected item or -1 if no item is selected.
        /// </summary>
        public int SelectedIndex { get; private set; }

        /// <summary>
        /// Event handler for click event of the button
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event args.</param>
        private void Button_Click(object sender, EventArgs e)
        {
            int beforeChangeIndex = SelectedIndex;

            for (int i = 0; i < _buttons.Length; i++ )
            {
                if (_buttons[i] == sender && _buttons[i].Checked)
                {
                    SelectedIndex = i;
                }
            }

            // The event fires only when the index moves; clicking the already selected button
            // again raises nothing.
            if (beforeChangeIndex != SelectedIndex)
            {
                SelectedItemChanged.SafeInvoke(this);
            }
        }

        // radio button array
        private readonly RadioButton[] _buttons;
    }
}
