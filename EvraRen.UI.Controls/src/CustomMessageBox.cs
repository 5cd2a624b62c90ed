/*
 * Shows a modal, always-on-top dialog built from a MessageBoxInfo and returns the typed result of
 * the button the user chose. Show checks the info, copies its title, icon, message and check box
 * into the form, and adds one button per item. It fits the window height to the layout table once
 * shown and then runs ShowDialog. Each button keeps its item in Tag and records it when clicked.
 * After closing, OK and Cancel map to the accept and cancel items, any other result falls back to
 * the last clicked item, and the check box state comes back alongside.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    public class CustomMessageBox : Form
    {
        CustomIconControl _iconBox;
        private CheckBox _checkBox;
        private FlowLayoutPanel _buttonPanel;
        private TableLayoutPanel tableLayoutPanel1;
        private Label _messageLabel;
        /// <summary>
        /// Tag of the most recently clicked button, a ButtonItem of the T that Show was called
        /// with; read only when the dialog closed with neither OK nor Cancel.
        /// </summary>
        private object _lastClickedButton;

        #region Construction
        /// <summary>
        /// Private, so instances come only from Show, which fills and disposes them.
        /// </summary>
        private CustomMessageBox()
        {
            InitializeComponent();
        }
        #endregion

        #region Interface
        public static CustomDialogResult<T> Show<T>(MessageBoxInfo<T> info) where T : struct, IConvertible
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // A modal form closed from its close box reports DialogResult.Cancel, so a cancel item
            // must exist for that result to map to something.
            if (info.GetCancelButton() == null)
            {
                throw new ArgumentException("Exactly one cancel button must be set.");
            }

            using (var dialog = new CustomMessageBox())
            {
                dialog.SetWindowProperties(info);
                dialog.AddAllButtons(info.Buttons);
                // The table autosizes to its content, so once the form is shown its height is set
                // to the table's height plus a fixed 40 pixels.
                dialog.Shown += (b, c) => { dialog.Height = dialog.tableLayoutPanel1.Height + 40; };

                // Buttons that are neither accept nor cancel carry DialogResult.Ignore, which also
                // ends the modal loop.
                var res = dialog.ShowDialog();
                
                MessageBoxInfo<T>.ButtonItem item = null;

                if (res == DialogResult.OK)
                {
                    item = info.GetAcceptButton();
                }
                else if (res == DialogResult.Cancel)
                {
                    item = info.GetCancelButton();
                }

                if (item != null)
                {
                    return new CustomDialogResult<T>(item.Result, dialog.IsChecked);
                }
                else
                {
                    // Reached for DialogResult.Ignore; the button's Click handler has already run
                    // before ShowDialog returns, so _lastClickedButton holds that button's item.
                    return new CustomDialogResult<T>(dialog.GetLastClickButtonResult<T>(), dialog.IsChecked);
                }
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Column 0 holds the icon across rows 0 and 1, and column 1 holds the message in row 0 and
        /// the check box in row 1. The button panel spans both columns in row 2.
        /// SetWindowProperties replaces the placeholder texts.
        /// </summary>
        private void InitializeComponent()
        {
            this._messageLabel = new System.Windows.Forms.Label();
            this._checkBox = new System.Windows.Forms.CheckBox();
            this._buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._iconBox = new EvraRen.UI.Controls.CustomIconControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _messageLabel
            // 
            this._messageLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._messageLabel.AutoSize = true;
            this._messageLabel.Location = new System.Drawing.Point(75, 15);
            this._messageLabel.Margin = new System.Windows.Forms.Padding(3, 15, 3, 20);
            this._messageLabel.Name = "_messageLabel";
            this._messageLabel.Size = new System.Drawing.Size(74, 13);
            this._messageLabel.TabIndex = 0;
            this._messageLabel.Text = "Message Text";
            // 
            // _checkBox
            // 
            this._checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._checkBox.AutoSize = true;
            this._checkBox.Location = new System.Drawing.Point(75, 51);
            this._checkBox.Name = "_checkBox";
            this._checkBox.Size = new System.Drawing.Size(99, 17);
            this._checkBox.TabIndex = 3;
            this._checkBox.Text = "CheckBox Text";
            this._checkBox.UseVisualStyleBackColor = true;
            // 
            // _buttonPanel
            // 
            this._buttonPanel.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel1.SetColumnSpan(this._buttonPanel, 2);
            this._buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._buttonPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this._buttonPanel.Location = new System.Drawing.Point(0, 71);
            this._buttonPanel.Margin = new System.Windows.Forms.Padding(0);
            this._buttonPanel.Name = "_buttonPanel";
            this._buttonPanel.Size = new System.Drawing.Size(359, 40);
            this._buttonPanel.TabIndex = 2;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this._iconBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._buttonPanel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._checkBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._messageLabel, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(359, 111);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // _iconBox
            // 
            this._iconBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._iconBox.IconType = EvraRen.UI.Controls.CustomIcon.Question;
            this._iconBox.Location = new System.Drawing.Point(20, 19);
            this._iconBox.Margin = new System.Windows.Forms.Padding(20, 3, 20, 3);
            this._iconBox.Name = "_iconBox";
            this.tableLayoutPanel1.SetRowSpan(this._iconBox, 2);
            this._iconBox.Size = new System.Drawing.Size(32, 32);
            this._iconBox.TabIndex = 1;
            this._iconBox.TabStop = false;
            // 
            // CustomMessageBox
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(359, 111);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Header Text";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Helper Methods
        private bool IsChecked
        {
            get { return _checkBox.Checked; }
        }

        /// <summary>
        /// The check box is hidden when its text is null, empty or whitespace.
        /// </summary>
        private void SetWindowProperties<T>(MessageBoxInfo<T> buttons) where T : struct, IConvertible
        {
            Text = buttons.Title;
            _iconBox.IconType = buttons.Icon;
            _messageLabel.Text = buttons.Message;
            _checkBox.Text = buttons.CheckBoxText;
            _checkBox.Checked = buttons.CheckBoxChecked;
            _checkBox.Visible = buttons.CheckBoxVisible;
        }

        /// <summary>
        /// Items are added from last to first into a right-to-left flow panel, so list order reads
        /// left to right: for A, B, C, C lands at the right edge first and A ends leftmost. The
        /// accept button gets TabIndex 0 and the others i + 20, so tabbing starts at accept and
        /// then follows list order. AcceptButton and CancelButton bind Enter and Esc.
        /// </summary>
        private void AddAllButtons<T>(IList<MessageBoxInfo<T>.ButtonItem> items) where T : struct, IConvertible
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var btn = CreateButton(items[i]);
                _buttonPanel.Controls.Add(btn);

                switch (items[i].Type)
                {
                    case ActionButtonType.AcceptOnEnterDefault:
                        btn.DialogResult = DialogResult.OK;
                        AcceptButton = btn;
                        btn.TabIndex = 0;
                        break;
                    case ActionButtonType.CancelOnEsc:
                        btn.DialogResult = DialogResult.Cancel;
                        CancelButton = btn;
                        btn.TabIndex = i + 20;
                        break;
                    default:
                        btn.DialogResult = DialogResult.Ignore;
                        btn.TabIndex = i + 20;
                        break;
                }
                
                // Left and bottom margins stay 0; only top and right spacing is set.
                btn.Margin = new Padding { Top = 8, Right = 10 };
                btn.Click += Button_Click;
            }
        }

        /// <summary>
        /// If a setter throws, the button is disposed before rethrowing; on success the caller owns
        /// it and adds it to the panel.
        /// </summary>
        private static Button CreateButton<T>(MessageBoxInfo<T>.ButtonItem item) where T : struct, IConvertible
        {
            var b = new Button();
            try
            {
                b.Anchor = AnchorStyles.None;
                b.AutoSize = true;
                b.Text = item.Label;
                b.Tag = item;
                b.UseVisualStyleBackColor = true;
                return b;
            }
            catch
            {
                b.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The cast back to ButtonItem needs the same T that built the buttons in Show.
        /// </summary>
        private T GetLastClickButtonResult<T>() where T : struct, IConvertible
        {
            return ((MessageBoxInfo<T>.ButtonItem)_lastClickedButton).Result;
        }
        #endregion

        #region Event Handlers
        void Button_Click(object sender, EventArgs e)
        {
            // Tag holds the ButtonItem set in CreateButton.
            _lastClickedButton = ((Button) sender).Tag;
        }
        #endregion
    }
}
