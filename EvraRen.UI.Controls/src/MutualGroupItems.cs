using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Group of tool strip items of which at most one is selected: the last one clicked.
    /// Derived classes decide how the items show the selection.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public abstract class MutualGroupItems<T> where T : ToolStripItem
    {
        /// <summary>
        /// Items of the group, in the order given to the constructor.
        /// </summary>
        protected readonly T[] _buttons;

        /// <summary>
        /// Item clicked last, or null.
        /// </summary>
        protected T _selectedItem;

        /// <summary>
        /// Constructor with the items of the group.
        /// </summary>
        /// <param name="items">Items; each one's Click is handled by <see cref="Button_Click"/>.</param>
        protected MutualGroupItems(params T[] items)
        {
            _buttons = items;
            foreach (var item in _buttons)
            {
                item.Click += Button_Click;
            }
        }

        /// <summary>
        /// Items of the group.
        /// </summary>
        public IEnumerable<T> Items
        {
            get { return _buttons; }
        }

        /// <summary>
        /// Item clicked last, or null if none was clicked since the last reset.
        /// </summary>
        public T SelectedItem
        {
            get { return _selectedItem; }
        }

        /// <summary>
        /// Makes the clicked item the selected one.
        /// </summary>
        protected virtual void Button_Click(object sender, EventArgs e)
        {
            _selectedItem = sender as T;
        }
    }
}
