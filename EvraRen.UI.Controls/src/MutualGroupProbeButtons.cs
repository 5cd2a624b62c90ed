using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Mutual group of any probe buttons. It maintains the radio-button behaviour for the buttons
    /// and defines this mutually-exclusive behaviour as a group.
    /// </summary>
    public class MutualGroupProbeButtons : MutualGroupItems<ToolStripButton>
    {
        /// <summary>
        /// Constructor with a group of buttons.
        /// </summary>
        /// <param name="buttons">List of buttons</param>
        public MutualGroupProbeButtons(params ToolStripButton[] buttons)
            : base(buttons)
        { }

        /// <summary>
        /// Enabled state. Sets it to all items. If they are not all enabled, the getter returns false.
        /// </summary>
        public bool Enabled
        {
            // Returns true for an empty group, since All is true when there are no buttons.
            get { return _buttons.All(b => b.Enabled); }

            set
            {
                foreach (var b in _buttons)
                {
                    b.Enabled = value;
                }
            }
        }

        /// <summary>
        /// When one of the buttons in our group gets clicked, we have to make it checked and uncheck all others.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Button_Click(object sender, EventArgs e)
        {
            // The base handler runs first so its selection logic sees the click before the checked
            // states below are rewritten.
            base.Button_Click(sender, e); // run logic in parent class that reacts to Click event of any radiobutton.

            // update all checked state
            foreach (ToolStripButton b in _buttons)
            {
                // The clicked button keeps whatever Checked value it already has, so a click that
                // left it unchecked leaves the whole group unchecked.
                b.Checked = ((b == sender) && b.Checked);
            }

            // throw event that we have changed
            CheckedChanged.SafeInvoke(this);
        }

        /// <summary>
        /// Unchecks all the buttons and clears the selected item. <see cref="CheckedChanged"/> event
        /// is fired.
        /// </summary>
        public void UncheckAll()
        {
            foreach (var b in _buttons)
            {
                b.Checked = false;
            }

            // Clearing the selection as well keeps it in step with the buttons, which are now all
            // unchecked.
            _selectedItem = null;
            // Raised even when nothing was checked before, so listeners may get the event with no
            // real change.
            CheckedChanged.SafeInvoke(this);
        }

        /// <summary>
        /// Radio button with corresponding <see cref="SelectedItem"/> has been changed.
        /// </summary>
        public event EventHandler CheckedChanged;
    }
}
