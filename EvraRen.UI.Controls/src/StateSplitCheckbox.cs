using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Check box drawn as a button with a split part on its right. The split part opens a context
    /// menu whose items are the states of the button; the chosen item becomes SelectedItem and its
    /// text the button's text. A click on the button part checks or clicks as usual.
    /// </summary>
    public class StateSplitCheckbox : CheckBox
    {
        private const int SplitWidth = 18;

        private ContextMenuStrip _contextMenu;
        private ToolStripItem _selectedItem;
        private bool _showSplit = true;
        private bool _mouseDownOnSplit;

        public StateSplitCheckbox(IContainer container)
        {
            if (container != null)
            {
                container.Add(this);
            }

            Appearance = Appearance.Button;
            TextAlign = ContentAlignment.MiddleCenter;
            UpdatePadding();
        }

        /// <summary>
        /// Raised when another item becomes the selected one.
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Items of the menu given to <see cref="InitializeContextMenuStrip"/>.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<ToolStripItem> Items
        {
            get
            {
                return _contextMenu == null
                    ? Enumerable.Empty<ToolStripItem>()
                    : _contextMenu.Items.Cast<ToolStripItem>();
            }
        }

        /// <summary>
        /// The current state: one of <see cref="Items"/>, shown checked in the menu.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolStripItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem == value)
                {
                    return;
                }

                _selectedItem = value;
                foreach (var menuItem in Items.OfType<ToolStripMenuItem>())
                {
                    menuItem.Checked = (menuItem == value);
                }
                if (value != null)
                {
                    Text = value.Text;
                }
                SelectedItemChanged.SafeInvoke(this);
            }
        }

        /// <summary>
        /// Whether the split part is shown; without it the menu cannot be opened.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ShowSplit
        {
            get { return _showSplit; }
            set
            {
                _showSplit = value;
                UpdatePadding();
                Invalidate();
            }
        }

        /// <summary>
        /// When set, the menu does not open while the box is checked, so the state cannot change
        /// while it is in use.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool DisableConextMenuOnChecked { get; set; }

        /// <summary>
        /// Takes the menu whose items are the states; clicking one selects it.
        /// </summary>
        public void InitializeContextMenuStrip(ContextMenuStrip contextMenu)
        {
            if (_contextMenu != null)
            {
                _contextMenu.ItemClicked -= ContextMenu_ItemClicked;
            }
            _contextMenu = contextMenu;
            if (_contextMenu != null)
            {
                _contextMenu.ItemClicked += ContextMenu_ItemClicked;
            }
        }

        private Rectangle SplitBounds
        {
            get { return new Rectangle(Width - SplitWidth, 0, SplitWidth, Height); }
        }

        private bool IsSplitActive
        {
            get { return _showSplit && _contextMenu != null && !(DisableConextMenuOnChecked && Checked); }
        }

        private void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            SelectedItem = e.ClickedItem;
        }

        private void UpdatePadding()
        {
            Padding = new Padding(0, 0, _showSplit ? SplitWidth : 0, 0);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _mouseDownOnSplit = IsSplitActive && SplitBounds.Contains(e.Location);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            _mouseDownOnSplit = false;
        }

        protected override void OnClick(EventArgs e)
        {
            // A click on the split part opens the menu and neither checks nor clicks the button.
            if (_mouseDownOnSplit)
            {
                _mouseDownOnSplit = false;
                _contextMenu.Show(this, new Point(0, Height));
                return;
            }
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            if (!_showSplit)
            {
                return;
            }

            var split = SplitBounds;
            var color = IsSplitActive ? ForeColor : SystemColors.GrayText;
            using (var pen = new Pen(color))
            using (var brush = new SolidBrush(color))
            {
                pevent.Graphics.DrawLine(pen, split.Left, split.Top + 4, split.Left, split.Bottom - 5);
                int x = split.Left + split.Width / 2;
                int y = split.Top + split.Height / 2;
                pevent.Graphics.FillPolygon(brush, new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
            }
        }
    }
}
